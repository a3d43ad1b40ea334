using System;
using System.Windows.Forms;

namespace RmtClient
{
    static class Program
    {
        /// <summary>
        /// The remote keypad client starts with its main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}
