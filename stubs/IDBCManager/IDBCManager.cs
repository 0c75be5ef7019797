// Stand-in for the closed, Windows-only DBC library and its C# binding (IDBCManager), which are
// not to be had here. It keeps the binding's shape (marshalable structures handed over as
// pointers) and does the library's work in C#: it parses DBC files, decodes frames into messages
// and signals, and answers J1939 transport requests through the sender callback.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace DBC
{
    public class IDBCManager
    {
        const int NameSize = 64;
        const int UnitSize = 16;
        const int ValDescSize = 64;
        const int CommentSize = 128;
        const int MaxSignals = 32;

        [StructLayout(LayoutKind.Sequential)]
        public struct DevInfo
        {
            public UInt32 nDevType;
            public UInt32 nDevIndex;
            public UInt32 nChIndex;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct Ctx
        {
            public DevInfo devinfo;
            public UInt32 owner;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct can_frame
        {
            public UInt32 can_id;
            public byte can_dlc;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] data;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ZCAN_Receive_Data
        {
            public can_frame frame;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CAN_OBJ
        {
            public UInt32 ID;
            public byte DataLen;
            public byte ExternFlag;
            public byte RemoteFlag;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] data;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct FileInfo
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 261)]
            public byte[] strFilePath;
            public byte type;
            public byte merge;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DBCSignal
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = NameSize)]
            public byte[] strName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = UnitSize)]
            public byte[] unit;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ValDescSize)]
            public byte[] strValDesc;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CommentSize)]
            public byte[] strComment;
            public double nValue;
            public UInt64 nRawValue;
            public double nMin;
            public double nMax;
            public double nFactor;
            public double nOffset;
            public UInt32 nStartBit;
            public UInt32 nLen;
            public byte is_motorola;
            public byte is_signed;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DBCMessage
        {
            public UInt32 nSignalCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxSignals)]
            public DBCSignal[] vSignals;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = NameSize)]
            public byte[] strName;
        }

        public struct J1939
        {
            public byte P;
            public byte EDP;
            public byte DP;
            public byte PF;
            public byte PS;
            public byte SA;
            public byte targrt;
            public UInt32 PGN;
            public string address;
        }

        /// <summary>What one handle holds: the loaded file's messages, its protocol and sender.</summary>
        class Database
        {
            public byte type;
            public List<Message> messages = new List<Message>();
            public int next;
            public Method.OnSend sender;
            public IntPtr ctx;
        }

        class Message
        {
            public UInt32 id;
            public bool extended;
            public DBCMessage msg;
            public List<Dictionary<UInt64, string>> valueTables = new List<Dictionary<UInt64, string>>();
            public List<string> signalNames = new List<string>();
        }

        public class Method
        {
            public delegate bool OnSend(IntPtr ctx, IntPtr frame);
            public static OnSend onSend;

            static readonly Dictionary<UInt32, Database> handles = new Dictionary<UInt32, Database>();
            static readonly Encoding gb2312 = Encoding.GetEncoding("GB2312");

            public static UInt32 DBC_Init()
            {
                lock (handles)
                {
                    UInt32 handle = (UInt32)handles.Count;
                    handles.Add(handle, new Database());
                    return handle;
                }
            }

            public static void DBC_SetSender(UInt32 hDBC, OnSend sender, IntPtr ctx)
            {
                handles[hDBC].sender = sender;
                handles[hDBC].ctx = ctx;
            }

            public static UInt32 IS_EFF(UInt32 id)
            {
                return id & 0x80000000;
            }

            public static UInt32 IS_RTR(UInt32 id)
            {
                return id & 0x40000000;
            }

            /// <summary>Loads the DBC file that the FileInfo names; type 0 is J1939, 1 plain.</summary>
            public static bool DBC_LoadFile(UInt32 hDBC, IntPtr pFileInfo)
            {
                FileInfo fi = (FileInfo)Marshal.PtrToStructure(pFileInfo, typeof(FileInfo));
                string path = gb2312.GetString(fi.strFilePath).TrimEnd('\0');
                string text;
                try
                {
                    text = File.ReadAllText(path, gb2312);
                }
                catch (Exception)
                {
                    return false;
                }
                Database db = new Database();
                db.type = fi.type;
                db.sender = handles[hDBC].sender;
                db.ctx = handles[hDBC].ctx;
                Dictionary<UInt32, Message> byId = new Dictionary<UInt32, Message>();
                Message current = null;
                foreach (string line in text.Split('\n'))
                {
                    Match m = Regex.Match(line, @"^\s*BO_\s+(\d+)\s+(\w+)\s*:");
                    if (m.Success)
                    {
                        UInt32 rawId = UInt32.Parse(m.Groups[1].Value);
                        current = new Message { id = rawId & 0x1FFFFFFF, extended = (rawId & 0x80000000) != 0 };
                        current.msg.strName = Bytes(m.Groups[2].Value, NameSize);
                        current.msg.vSignals = new DBCSignal[MaxSignals];
                        byId[rawId] = current;
                        db.messages.Add(current);
                        continue;
                    }
                    m = Regex.Match(line, @"^\s*SG_\s+(\w+)\s*\w*\s*:\s*(\d+)\|(\d+)@([01])([+-])\s*\(([^,]+),([^)]+)\)\s*\[([^|]+)\|([^\]]+)\]\s*""([^""]*)""");
                    if (m.Success && current != null && current.msg.nSignalCount < MaxSignals)
                    {
                        DBCSignal s = new DBCSignal();
                        s.strName = Bytes(m.Groups[1].Value, NameSize);
                        UInt32 start = UInt32.Parse(m.Groups[2].Value);
                        s.nLen = UInt32.Parse(m.Groups[3].Value);
                        s.is_motorola = (byte)(m.Groups[4].Value == "0" ? 1 : 0);
                        s.is_signed = (byte)(m.Groups[5].Value == "-" ? 1 : 0);
                        s.nFactor = Number(m.Groups[6].Value);
                        s.nOffset = Number(m.Groups[7].Value);
                        s.nMin = Number(m.Groups[8].Value);
                        s.nMax = Number(m.Groups[9].Value);
                        s.unit = Bytes(m.Groups[10].Value, UnitSize);
                        // The caller shifts the little-endian data (Intel) or the byte-reversed
                        // data (Motorola) right by nStartBit. A Motorola start bit names the most
                        // significant bit, counted within its byte, so it is moved to the place of
                        // the least significant bit in the byte-reversed value.
                        s.nStartBit = s.is_motorola == 1 ? (7 - start / 8) * 8 + start % 8 + 1 - s.nLen : start;
                        s.strValDesc = new byte[ValDescSize];
                        s.strComment = new byte[CommentSize];
                        current.msg.vSignals[current.msg.nSignalCount++] = s;
                        current.valueTables.Add(new Dictionary<UInt64, string>());
                        current.signalNames.Add(m.Groups[1].Value);
                    }
                }
                foreach (Match m in Regex.Matches(text, @"CM_\s+SG_\s+(\d+)\s+(\w+)\s+""([^""]*)""\s*;"))
                {
                    int i = SignalIndex(byId, m);
                    if (i >= 0)
                    {
                        byId[UInt32.Parse(m.Groups[1].Value)].msg.vSignals[i].strComment = Bytes(m.Groups[3].Value, CommentSize);
                    }
                }
                foreach (Match m in Regex.Matches(text, @"VAL_\s+(\d+)\s+(\w+)((?:\s+-?\d+\s+""[^""]*"")*)\s*;"))
                {
                    int i = SignalIndex(byId, m);
                    if (i >= 0)
                    {
                        foreach (Match v in Regex.Matches(m.Groups[3].Value, @"(-?\d+)\s+""([^""]*)"""))
                        {
                            byId[UInt32.Parse(m.Groups[1].Value)].valueTables[i][(UInt64)Int64.Parse(v.Groups[1].Value)] = v.Groups[2].Value;
                        }
                    }
                }
                handles[hDBC] = db;
                return true;
            }

            public static UInt32 DBC_GetMessageCount(UInt32 hDBC)
            {
                return (UInt32)handles[hDBC].messages.Count;
            }

            public static bool DBC_GetFirstMessage(UInt32 hDBC, IntPtr pMsg)
            {
                handles[hDBC].next = 0;
                return DBC_GetNextMessage(hDBC, pMsg);
            }

            public static bool DBC_GetNextMessage(UInt32 hDBC, IntPtr pMsg)
            {
                Database db = handles[hDBC];
                if (db.next >= db.messages.Count)
                {
                    return false;
                }
                Marshal.StructureToPtr(db.messages[db.next++].msg, pMsg, false);
                return true;
            }

            /// <summary>
            /// Finds the frame's message, by PGN of an extended frame in J1939 mode and by identifier
            /// otherwise, and writes it with each signal's raw value, physical value and value
            /// description.
            /// </summary>
            public static bool DBC_Analyse(UInt32 hDBC, IntPtr pObj, IntPtr pMsg)
            {
                Database db = handles[hDBC];
                CAN_OBJ obj = (CAN_OBJ)Marshal.PtrToStructure(pObj, typeof(CAN_OBJ));
                UInt32 id = obj.ID & 0x1FFFFFFF;
                Message found = db.messages.Find(m => db.type == 0
                    ? obj.ExternFlag == 1 && Pgn(m.id) == Pgn(id)
                    : m.id == id && m.extended == (obj.ExternFlag == 1));
                if (found == null)
                {
                    return false;
                }
                UInt64 data = 0;
                UInt64 rdata = 0;
                for (int i = 0; i < 8; i++)
                {
                    data |= (UInt64)obj.data[i] << (i * 8);
                    rdata |= (UInt64)obj.data[7 - i] << (i * 8);
                }
                DBCMessage msg = found.msg;
                msg.vSignals = (DBCSignal[])found.msg.vSignals.Clone();
                for (int i = 0; i < msg.nSignalCount; i++)
                {
                    DBCSignal s = msg.vSignals[i];
                    UInt64 mask = s.nLen >= 64 ? UInt64.MaxValue : (1UL << (int)s.nLen) - 1;
                    UInt64 raw = ((s.is_motorola == 1 ? rdata : data) >> (int)s.nStartBit) & mask;
                    // A signed value whose top bit is set is extended with ones to 64 bits.
                    double value = s.is_signed == 1 && ((raw >> (int)(s.nLen - 1)) & 1) != 0 ? (Int64)(raw | ~mask) : (double)raw;
                    s.nRawValue = raw;
                    s.nValue = s.nOffset + s.nFactor * value;
                    string desc;
                    found.valueTables[i].TryGetValue(raw, out desc);
                    s.strValDesc = Bytes(desc ?? "", ValDescSize);
                    msg.vSignals[i] = s;
                }
                Marshal.StructureToPtr(msg, pMsg, false);
                return true;
            }

            /// <summary>
            /// Takes a received frame. In J1939 mode a TP.CM RTS (PGN 0xEC00, control byte 16) is
            /// answered with a CTS for all its packets, from the RTS's destination to its source.
            /// </summary>
            public static void DBC_OnReceive(UInt32 hDBC, IntPtr pFrame)
            {
                Database db = handles[hDBC];
                can_frame rts = (can_frame)Marshal.PtrToStructure(pFrame, typeof(can_frame));
                UInt32 id = rts.can_id & 0x1FFFFFFF;
                if (db.type != 0 || IS_EFF(rts.can_id) == 0 || ((id >> 16) & 0xFF) != 0xEC || rts.can_dlc < 8 || rts.data[0] != 16 || db.sender == null)
                {
                    return;
                }
                can_frame cts = new can_frame();
                cts.can_id = 0x80000000 | (id & 0x1FFF0000) | ((id & 0xFF) << 8) | ((id >> 8) & 0xFF);
                cts.can_dlc = 8;
                cts.data = new byte[] { 17, rts.data[3], 1, 0xFF, 0xFF, rts.data[5], rts.data[6], rts.data[7] };
                IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(can_frame)));
                try
                {
                    Marshal.StructureToPtr(cts, p, false);
                    db.sender(db.ctx, p);
                }
                finally
                {
                    Marshal.FreeHGlobal(p);
                }
            }

            /// <summary>The PGN of a 29-bit identifier; PS is left out where PF is below 240.</summary>
            static UInt32 Pgn(UInt32 id)
            {
                UInt32 pgn = (id >> 8) & 0x3FFFF;
                return ((pgn >> 8) & 0xFF) < 240 ? pgn & 0x3FF00 : pgn;
            }

            static int SignalIndex(Dictionary<UInt32, Message> byId, Match m)
            {
                Message msg;
                return byId.TryGetValue(UInt32.Parse(m.Groups[1].Value), out msg) ? msg.signalNames.IndexOf(m.Groups[2].Value) : -1;
            }

            static double Number(string s)
            {
                return double.Parse(s.Trim(), CultureInfo.InvariantCulture);
            }

            /// <summary>GB2312 bytes of the text in a zero-filled buffer of the given size.</summary>
            static byte[] Bytes(string text, int size)
            {
                byte[] buffer = new byte[size];
                byte[] bytes = gb2312.GetBytes(text);
                Array.Copy(bytes, buffer, Math.Min(bytes.Length, size - 1));
                return buffer;
            }
        }
    }
}
