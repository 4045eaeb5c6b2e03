using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZalveNix
{
    static class Program
    {
        /// <summary>
        /// Set by the language button under Mono: Main starts the program anew once its window has
        /// closed.
        /// </summary>
        public static bool restart = false;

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
            // Under Mono the language button asks for this instead of Application.Restart, which
            // would start a new process and end this one: whoever started the program (a shell,
            // xvfb-run) would stop waiting and take the ICCID server or the display away from the
            // restarted window. Here this process becomes the new one.
            if (restart)
                execvp("mono", new[] { "mono" }.Concat(Environment.GetCommandLineArgs()).Concat(new string[] { null }).ToArray());
        }

        [DllImport("libc", SetLastError = true)]
        static extern int execvp(string file, string[] argv);
    }
}
