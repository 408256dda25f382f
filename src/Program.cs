using System;
using System.Windows.Forms;

namespace DalveVo
{
    static class Program
    {
        // set from logging.cfg when the main window loads; turns on the diagnostic log events
        public static bool TpKeepLog = false;
        // the one way the forms reach the TL3
        public static TpFunctions TpFcns;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            TpFcns = new TpFunctions();
            Application.Run(new Form1());
        }
    }
}
