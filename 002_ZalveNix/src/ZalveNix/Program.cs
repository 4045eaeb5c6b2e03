using System;
using System.Windows.Forms;

namespace ZalveNix
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application. The start arguments go to MainForm
        /// (checkStartupParams).
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(args));
        }
    }
}
