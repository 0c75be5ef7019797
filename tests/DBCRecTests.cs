/*
 * Tests the DBC_Rec panel by feeding frames through ProcessRecData and checking the rows that
 * appear in lstSource. Each test queues its body to one background STA thread, shows a fresh panel
 * there and pumps window messages until the expected rows exist. It then checks names, PGNs,
 * addresses, decoded signal values, pause, clear, row expansion and the CTS reply to an RTS. An
 * exception on that thread is captured and rethrown on the test thread. The assembly attribute
 * turns off parallel runs, so the tests take turns on the one queue.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using DBC;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DBCRecTests
{
    /// <summary>
    /// The panels live on one thread of their own, as on the program's UI thread: Mono's
    /// Windows Forms context posts through the first thread that made a control. The panel loads
    /// j1939.dbc from the program's folder, which under the test host is the host's own folder,
    /// so the file is put there first.
    /// </summary>
    static readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();

    /// <summary>
    /// Runs once, before any test touches uiWork. The copy and the thread start happen before the
    /// first panel is shown.
    /// </summary>
    static DBCRecTests()
    {
        // Overwrite is true, so a j1939.dbc left by an earlier run does not make File.Copy throw.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "j1939.dbc"), Path.Combine(Application.StartupPath, "j1939.dbc"), true);
        Thread ui = new Thread(() =>
        {
            // CompleteAdding is never called on uiWork, so this loop blocks between items and runs
            // the queued bodies one at a time, in order, for the life of the process.
            foreach (Action work in uiWork.GetConsumingEnumerable())
            {
                work();
            }
        });
        // A background thread does not keep the test host alive once the tests end, even though
        // its loop never finishes.
        ui.IsBackground = true;
        // Windows Forms controls expect a single-threaded apartment, and the apartment must be set
        // before Start.
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
    }

    /// <summary>Shows a new panel on the UI thread, so it loads j1939.dbc, and runs the body.</summary>
    static void WithPanel(Action<DBC_Rec> body)
    {
        // Written on the UI thread and read after done.Wait. ExceptionDispatchInfo keeps the
        // original stack trace when it is rethrown at the end.
        ExceptionDispatchInfo failure = null;
        ManualResetEventSlim done = new ManualResetEventSlim();
        uiWork.Add(() =>
        {
            try
            {
                // The panel is disposed after the body, so the next test starts with a new panel
                // that loads the file again.
                using (DBC_Rec panel = new DBC_Rec())
                {
                    panel.Show();
                    body(panel);
                }
            }
            catch (Exception e)
            {
                failure = ExceptionDispatchInfo.Capture(e);
            }
            // Set after the catch, so a failing body still releases the waiting test thread. A
            // body that never returns leaves the wait below blocked, since it has no timeout.
            done.Set();
        });
        done.Wait();
        failure?.Throw();
    }

    /// <summary>
    /// Called from inside test bodies, on the UI thread. DoEvents runs the window messages queued
    /// there while the loop waits. It gives up silently after about 5000 ms; the caller's
    /// assertions then report the failure.
    /// </summary>
    static void PumpUntil(Func<bool> done)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done() && clock.ElapsedMilliseconds < 5000)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Len is the number of bytes given, and data is padded with zeros to 8. For example,
    /// Frame(0x123, 1, 2, 3) has Len 3 and data 01 02 03 00 00 00 00 00.
    /// </summary>
    static DBC_Rec.TPCANMsg Frame(uint id, params byte[] data)
    {
        DBC_Rec.TPCANMsg msg = new DBC_Rec.TPCANMsg();
        msg.ID = id;
        msg.Len = (byte)data.Length;
        msg.data = new byte[8];
        data.CopyTo(msg.data, 0);
        return msg;
    }

    /// <summary>
    /// Waits for at least `rows` rows in total, not rows with this ID. Single then throws if no
    /// row, or more than one row, has the ID.
    /// </summary>
    static DBC_Rec.CANMessage Row(DBC_Rec panel, string id, int rows)
    {
        PumpUntil(() => panel.lstSource.Count >= rows);
        return panel.lstSource.Single(m => m.ID == id);
    }

    /// <summary>
    /// Strips padding and trailing NULs, so text read from a fixed zero-filled buffer compares
    /// equal to the plain name.
    /// </summary>
    static string Cell(string text)
    {
        return text.Trim().TrimEnd('\0');
    }

    [Fact]
    public void ReceivedAndSentFramesOfTheChosenChannelBecomeRows()
    {
        WithPanel(panel =>
        {
            // 0x38F00400 is at least 0x20000000, so it goes in as an extended frame with ID
            // 0x18F00400. The same frames on channel 1 follow.
            panel.ProcessRecData(Frame(0x38F00400, 0xF1, 0x7D, 0xFF, 0x40, 0x1F, 0xFF, 0xFF, 0xFF), true, 0);
            panel.ProcessRecData(Frame(0x38F00400, 0xF1, 0x7D, 0xFF, 0x40, 0x1F, 0xFF, 0xFF, 0xFF), true, 1);
            panel.ProcessRecData(Frame(0x2C000300, 0x01, 0x40, 0x1F), false, 0);
            panel.ProcessRecData(Frame(0x2C000300, 0x01, 0x40, 0x1F), false, 1);

            // For ID 0x18F00400, PGN bits 8 to 25 give 00F004. PF 0xF0 is at least 240, so the
            // frame has no destination and Address reads source 00, "--".
            DBC_Rec.CANMessage received = Row(panel, "18F00400", 2);
            Assert.Equal(new[] { "EEC1", "00F004", "00 --", "扩展数据帧", "1", "接收", "8", "F1 7D FF 40 1F FF FF FF " },
                new[] { Cell(received.Name), received.PGN, received.Address, received.Type, received.Cnt, received.Dir, received.Len, received.Data });
            DBC_Rec.CANMessage sent = Row(panel, "0C000300", 2);
            // TSC1's ID 0x0C000300 has PF 0x00, below 240, so PS 0x03 is the destination: PGN
            // 000000 and Address "00 03".
            Assert.Equal(new[] { "TSC1", "000000", "00 03", "发送", "1" }, new[] { Cell(sent.Name), sent.PGN, sent.Address, sent.Dir, sent.Cnt });
            // After a pause and one more pump, only the two channel-0 rows exist, so the channel-1
            // frames added none.
            Thread.Sleep(100);
            Application.DoEvents();
            Assert.Equal(2, panel.lstSource.Count);
        });
    }

    [Fact]
    public void J1939SignalsDecodeAndRepeatsCount()
    {
        WithPanel(panel =>
        {
            panel.ProcessRecData(Frame(0x38F00400, 0xF1, 0x7D, 0xFF, 0x40, 0x1F, 0xFF, 0xFF, 0xFF), true, 0);
            panel.ProcessRecData(Frame(0x38FF1000, 0x12, 0x34, 0xFE, 0xFF, 0x00, 0x08, 0, 0), true, 0);
            // Both Row calls wait for two rows, one for each frame ID.
            DBC_Rec.CANMessage engine = Row(panel, "18F00400", 2);
            DBC_Rec.CANMessage prop = Row(panel, "18FF1000", 2);

            // Intel signals with a value table and a comment.
            Assert.Equal(new[] { "EngTorqueMode", "1", "Accelerator pedal" },
                new[] { Cell(engine.Childrens[1].Time), Cell(engine.Childrens[1].Name), Cell(engine.Childrens[1].ID) });
            // Bytes 3 and 4, 0x40 0x1F, read little-endian give raw 0x1F40 = 8000, which is shown
            // as 1000rpm.
            Assert.Equal(new[] { "1000rpm", "1F40", "Actual engine speed" },
                new[] { Cell(engine.Childrens[3].Name), Cell(engine.Childrens[3].PGN), Cell(engine.Childrens[3].Note) });
            // A Motorola 16-bit value from bytes 0 and 1, a signed 16-bit value and a signed
            // 12-bit one whose top bit is set.
            Assert.Equal(new[] { "4660", "1234", "48" }, new[] { Cell(prop.Childrens[1].Name), Cell(prop.Childrens[1].PGN), Cell(prop.Childrens[1].Len) });
            // Bytes 2 and 3, FE FF, give raw 0xFFFE, which reads as -2 signed and is shown as
            // -0.2degC.
            Assert.Equal("-0.2degC", Cell(prop.Childrens[2].Name));
            // Bytes 4 and 5, 00 08, give the raw 12 bits 0x800. Bit 11 is set, so the value fills
            // with ones to -2048 before scaling and is shown as -1024.
            Assert.Equal(new[] { "-1024", "800" }, new[] { Cell(prop.Childrens[3].Name), Cell(prop.Childrens[3].PGN) });

            // A second EEC1 frame: 0xF2 gives mode 2, and 0x3E80 = 16000 gives 2000rpm. The
            // existing row and its children update in place, and its count goes to 2.
            panel.ProcessRecData(Frame(0x38F00400, 0xF2, 0x7D, 0xFF, 0x80, 0x3E, 0xFF, 0xFF, 0xFF), true, 0);
            PumpUntil(() => engine.Cnt == "2");
            Assert.Equal("2", engine.Cnt);
            Assert.Equal("2000rpm", Cell(engine.Childrens[3].Name));
            Assert.Equal(new[] { "2", "Cruise control" }, new[] { Cell(engine.Childrens[1].Name), Cell(engine.Childrens[1].ID) });
            // The repeat adds no row; only the count and values change.
            Assert.Equal(2, panel.lstSource.Count);
        });
    }

    [Fact]
    public void UnknownFramesShowDashAndPlainModeMatchesByIdentifier()
    {
        WithPanel(panel =>
        {
            // 0x39FF0203 becomes extended ID 0x19FF0203. PF 0xFF is at least 240, so PS stays in
            // the PGN: 01FF02, with bit 16 set. No message in j1939.dbc has that PGN.
            panel.ProcessRecData(Frame(0x39FF0203, 1, 2), true, 0);
            // 0x123 has no 0x20000000 bit, so it goes in as a standard frame whose row ID is
            // 00000123.
            panel.ProcessRecData(Frame(0x123, 1, 2, 3), true, 0);
            // Data page 1 is bit 16 of the PGN.
            DBC_Rec.CANMessage unknown = Row(panel, "19FF0203", 2);
            Assert.Equal(new[] { "-", "01FF02" }, new[] { unknown.Name, unknown.PGN });
            // A standard frame whose PGN would be TSC1's is not taken for it in J1939 mode.
            Assert.Equal("-", Row(panel, "00000123", 2).Name);

            ((ComboBox)panel.Controls.Find("comboBox_DBCType", true)[0]).SelectedIndex = 1;
            // After selecting index 1, 0x0C000003 matches TSC1 by exact identifier. 0x0C000303,
            // which matched by PGN in J1939 mode, finds nothing. Row now waits for four rows,
            // because the earlier two remain.
            panel.ProcessRecData(Frame(0x2C000003, 1, 0x40, 0x1F), true, 0);
            panel.ProcessRecData(Frame(0x2C000303, 1, 0x40, 0x1F), true, 0);
            DBC_Rec.CANMessage exact = Row(panel, "0C000003", 4);
            // In this mode, PGN and Address show "-" even for a known message.
            Assert.Equal(new[] { "TSC1", "-", "-" }, new[] { Cell(exact.Name), exact.PGN, exact.Address });
            Assert.Equal("-", Row(panel, "0C000303", 4).Name);
        });
    }

    [Fact]
    public void PauseDropsFramesAndClearEmptiesTheList()
    {
        WithPanel(panel =>
        {
            CheckBox pause = (CheckBox)panel.Controls.Find("checkBox_Stop", true)[0];
            // While the box is checked, the frame below must leave no row.
            pause.Checked = true;
            panel.ProcessRecData(Frame(0x38F00400, 0xF1), true, 0);
            Thread.Sleep(100);
            Application.DoEvents();
            // Checked only after a pause and a pump, so an empty list shows the frame was dropped
            // rather than still on its way.
            Assert.Empty(panel.lstSource);

            pause.Checked = false;
            panel.ProcessRecData(Frame(0x38F00400, 0xF1), true, 0);
            Row(panel, "18F00400", 1);
            ((Button)panel.Controls.Find("button_DBCClear", true)[0]).PerformClick();
            // Nothing is pumped before this check, so Clear must empty the list within the click
            // itself.
            Assert.Empty(panel.lstSource);
        });
    }

    [Fact]
    public void ClickAtTheCaretOpensAndClosesTheSignals()
    {
        WithPanel(panel =>
        {
            ListView list = (ListView)panel.Controls.Find("listView1", true)[0];
            // OnMouseClick is protected, so it is called through reflection. It raises MouseClick
            // at (5, 5), the left end of the first row, and changes no selection itself.
            MethodInfo click = typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
            object[] atCaret = { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) };
            panel.ProcessRecData(Frame(0x38F00400, 0xF1, 0x7D, 0xFF, 0x40, 0x1F, 0xFF, 0xFF, 0xFF), true, 0);
            DBC_Rec.CANMessage engine = Row(panel, "18F00400", 1);
            PumpUntil(() => list.VirtualListSize == 1);
            // Selects row 0 by hand, since the reflected click does not select it.
            list.SelectedIndices.Add(0);

            click.Invoke(list, atCaret);
            // The first click opens the row: the engine row is followed by all its signal rows.
            // The second click leaves the engine row alone again.
            Assert.Equal(new[] { engine }.Concat(engine.Childrens), panel.lstSource);
            click.Invoke(list, atCaret);
            Assert.Equal(new[] { engine }, panel.lstSource);

            // A DBC loaded later with one more EEC1 signal, while the row is open, shows it.
            string more = Path.Combine(Path.GetTempPath(), "more.dbc");
            // Writes a copy of j1939.dbc to the temp folder with EngTemp inserted ahead of
            // EngineSpeed: 8 bits from bit 40 (byte 5), factor 1, offset -40.
            File.WriteAllText(more, File.ReadAllText(Path.Combine(Application.StartupPath, "j1939.dbc")).Replace(" SG_ EngineSpeed", " SG_ EngTemp : 40|8@1+ (1,-40) [-40|210] \"degC\" Body\n SG_ EngineSpeed"));
            // The row is opened again before the new file is chosen.
            click.Invoke(list, atCaret);
            panel.Controls.Find("TX_DBC", true)[0].Text = more;
            ComboBox type = (ComboBox)panel.Controls.Find("comboBox_DBCType", true)[0];
            // Moving the selection to 1 and back to 0 ends in J1939 mode after a change of
            // selection, with the new path already in TX_DBC.
            type.SelectedIndex = 1;
            type.SelectedIndex = 0;
            // Byte 5 is 0x50 = 80, and 80 - 40 = 40, so EngTemp reads 40degC. Being inserted
            // before EngineSpeed, it takes Childrens[3].
            panel.ProcessRecData(Frame(0x38F00400, 0xF1, 0x7D, 0xFF, 0x40, 0x1F, 0x50, 0xFF, 0xFF), true, 0);
            PumpUntil(() => engine.Cnt == "2");
            Assert.Equal(new[] { engine }.Concat(engine.Childrens), panel.lstSource);
            Assert.Equal(new[] { "EngTemp", "40degC" }, new[] { Cell(engine.Childrens[3].Time), Cell(engine.Childrens[3].Name) });
        });
    }

    [Fact]
    public void ReceivedRtsIsAnsweredWithCts()
    {
        WithPanel(panel =>
        {
            // TP.CM RTS from 0xF9 to 0x00: 20 bytes in 3 packets of PGN 0x00EF00.
            panel.ProcessRecData(Frame(0x3CEC00F9, 16, 20, 0, 3, 0xFF, 0x00, 0xEF, 0x00), true, 0);
            IDBCManager.CAN_OBJ cts = new IDBCManager.CAN_OBJ();
            // The reply is polled from panel.can_obj until its ID is no longer zero, for up to 5
            // seconds.
            PumpUntil(() => (cts = panel.can_obj).ID != 0);
            // The RTS ID 0x1CEC00F9 has destination 0x00 and source 0xF9. Swapping them gives
            // 0x1CECF900, and the 0x80000000 extended flag on top gives 0x9CECF900.
            Assert.Equal(0x9CECF900u, cts.ID);
            // Control byte 17, then the RTS's 3 packets, next packet 1, two 0xFF bytes and the
            // RTS's PGN bytes 00 EF 00.
            Assert.Equal(new byte[] { 17, 3, 1, 0xFF, 0xFF, 0x00, 0xEF, 0x00 }, cts.data);
            Assert.Equal(1, cts.ExternFlag);
        });
    }
}
