using System;
using System.Windows.Forms;

namespace DBC
{
    static class Program
    {
        /// <summary>
        /// Runs the panel as the window. The first argument sets mGUI ("zh" or "en"), the second
        /// names a frames file that the adapter stand-in hands to ProcessRecData once the panel
        /// has loaded.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            DBC_Rec panel = new DBC_Rec();
            if (args.Length > 0)
            {
                panel.mGUI = args[0];
            }
            if (args.Length > 1)
            {
                CANAdapter adapter = new CANAdapter(args[1]);
                panel.Shown += (sender, e) => adapter.Start(panel.ProcessRecData);
            }
            Application.Run(panel);
        }
    }
}
