// Stand-in for the USB-CAN adapter that hands frames to the program. No device is here, so it
// reads them from a text file, one frame a line: channel, R (received) or T (sent), ID in hex,
// Len, data bytes in hex, in the host's conventions (an ID of 0x20000000 or more is extended,
// a Len of 16 or more is a remote frame of length Len - 16).
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace DBC
{
    public class CANAdapter
    {
        readonly string path;

        public CANAdapter(string path)
        {
            this.path = path;
        }

        /// <summary>Delivers the file's frames once, in order, on a background thread.</summary>
        public void Start(Action<DBC_Rec.TPCANMsg, bool, byte> deliver)
        {
            string[] lines = File.ReadAllLines(path);
            Thread thread = new Thread(() =>
            {
                foreach (string line in lines)
                {
                    string[] f = line.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (f.Length < 4)
                    {
                        continue;
                    }
                    DBC_Rec.TPCANMsg msg = new DBC_Rec.TPCANMsg();
                    msg.ID = UInt32.Parse(f[2], NumberStyles.HexNumber);
                    msg.Len = byte.Parse(f[3]);
                    msg.data = new byte[8];
                    for (int i = 4; i < f.Length && i < 12; i++)
                    {
                        msg.data[i - 4] = byte.Parse(f[i], NumberStyles.HexNumber);
                    }
                    Thread.Sleep(100);
                    deliver(msg, f[1].ToUpperInvariant() == "R", byte.Parse(f[0]));
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
