using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZalveNix;

namespace Tests.ZalveNix
{
    /// <summary>
    /// Runs MainForm as the program does (its own STA thread and message loop, under Xvfb) and
    /// lets a test act on it. The program keeps its files beside the running exe
    /// (Application.StartupPath: in a test run, the test host's folder), so Reset clears them
    /// first. Every test that starts MainForm is in the "ZalveNix" collection: one at a time.
    /// </summary>
    public sealed class ProgramHost : IDisposable
    {
        public static string Folder => Application.StartupPath;
        public MainForm Form { get; private set; }
        readonly Thread thread;
        Exception error;

        /// <summary>
        /// Clears what the program leaves beside the exe (settings, base, passwords, FAW, logins),
        /// writes settings.cfg from the given lines (none: no file), ships colors.txt, and sets the
        /// simulated terminal's file (null: no terminal attached).
        /// </summary>
        public static void Reset(string[] settings = null, string terminal = null)
        {
            SQLiteConnection.ClearAllPools();
            foreach (var f in new[] { "settings.cfg", "base.db3", "inf.cfg", "errors_imeis.txt" })
                File.Delete(Path.Combine(Folder, f));
            foreach (var d in new[] { "info", "FAW", "Results" })
                if (Directory.Exists(Path.Combine(Folder, d))) Directory.Delete(Path.Combine(Folder, d), true);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "colors.txt"), Path.Combine(Folder, "colors.txt"), true);
            if (settings != null)
                File.WriteAllLines(Path.Combine(Folder, "settings.cfg"), settings);
            SetTerminal(terminal);
            MainForm.cfg = new Config(); // static: the settings of the run before would stay without a file
        }

        /// <summary>Plugs in (or, with null, unplugs) the simulated terminal with these key=value lines.</summary>
        public static void SetTerminal(string terminal)
        {
            string path = Path.Combine(Path.GetTempPath(), "zalvenix-terminal.txt");
            if (terminal == null)
                File.Delete(path);
            else
            {
                File.WriteAllText(path + ".new", terminal);
                if (File.Exists(path)) File.Delete(path);
                File.Move(path + ".new", path);
            }
            Environment.SetEnvironmentVariable("ZENREREX_TERMINAL", path);
        }

        public static ProgramHost Start(params string[] args) => new ProgramHost(args);

        ProgramHost(string[] args)
        {
            var shown = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                try
                {
                    Form = new MainForm(args);
                    Form.Shown += (s, e) => shown.Set();
                    Application.Run(Form);
                }
                catch (Exception ex)
                {
                    error = ex;
                    shown.Set();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(shown.Wait(TimeSpan.FromSeconds(30)), "the window did not open");
            Assert.Null(error);
        }

        public T Get<T>(Func<MainForm, T> f) => (T)Form.Invoke(f, Form);

        public void Do(Action<MainForm> a) => Form.Invoke(a, Form);

        public Control Find(string name) => Get(f => f.Controls.Find(name, true)[0]);

        public string Text(string control) => Get(f => f.Controls.Find(control, true)[0].Text);

        /// <summary>Polls (on the form's thread) until the condition holds; false on timeout.</summary>
        public bool WaitFor(Func<MainForm, bool> condition, int seconds = 20)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                if (Get(condition)) return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>Waits for an open form of type T other than MainForm (a dialog) and returns it.</summary>
        public T WaitForDialog<T>(int seconds = 20) where T : Form
        {
            T found = null;
            WaitFor(f => (found = Application.OpenForms.OfType<T>().FirstOrDefault(x => x != f)) != null, seconds);
            return found;
        }

        /// <summary>
        /// Waits for an open form of Mono's internal type with this name (e.g. a message box, a file
        /// dialog) and returns it; null on timeout. Needs no free form thread.
        /// </summary>
        static Form WaitForMonoForm(string typeName, int seconds)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                try
                {
                    Form found = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType().Name == typeName && x.Visible);
                    if (found != null) return found;
                }
                catch (InvalidOperationException) { } // the list changed while read
                Thread.Sleep(100);
            }
            return null;
        }

        static object Field(object o, string name, Type type = null) =>
            (type ?? o.GetType()).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        /// <summary>
        /// Waits for a message box (also while the program's start or a click is still busy), presses
        /// its OK and returns its text; null when none shows.
        /// </summary>
        public static string AnswerMessageBox(int seconds = 20)
        {
            Form box = WaitForMonoForm("MessageBoxForm", seconds);
            if (box == null) return null;
            string text = (string)Field(box, "msgbox_text");
            box.Invoke((Action)(() => box.DialogResult = DialogResult.OK));
            while (box.Visible) Thread.Sleep(50);
            return text;
        }

        /// <summary>Waits for a file dialog and answers it with this file name (null: Cancel).</summary>
        public static void AnswerFileDialog(string fileName, int seconds = 20)
        {
            Form form = WaitForMonoForm("DialogForm", seconds);
            Assert.True(form != null, "no file dialog");
            var dialog = (FileDialog)Field(form, "owner");
            form.Invoke((Action)(() =>
            {
                ((ComboBox)Field(dialog, "fileNameComboBox", typeof(FileDialog))).Text = fileName ?? "";
                ((Button)Field(dialog, fileName == null ? "cancelButton" : "openSaveButton", typeof(FileDialog))).PerformClick();
            }));
        }

        /// <summary>Clicks a button of the window or of a dialog without waiting for the click's end.</summary>
        public static void Click(Form form, string button) =>
            form.BeginInvoke((Action)(() => ((Button)form.Controls.Find(button, true)[0]).PerformClick()));

        /// <summary>Closes a dialog and waits until its ShowDialog has returned.</summary>
        public void CloseDialog(Form dialog)
        {
            dialog.Invoke((Action)dialog.Close);
            Assert.True(WaitFor(f => !dialog.Modal), "the dialog did not close");
        }

        /// <summary>Closes the window (as the user does) and stops its timers.</summary>
        public void Dispose()
        {
            if (thread.IsAlive)
                Form.BeginInvoke((Action)(() => Form.Close()));
            Assert.True(thread.Join(TimeSpan.FromSeconds(30)), "the window did not close");
            // The program's timers outlive the window (the program's process ends with it). They are
            // stopped, not disposed (a running one re-arms itself), twice: a re-armed one stops too.
            for (int pass = 0; pass < 2; pass++, Thread.Sleep(200))
                foreach (FieldInfo timer in typeof(MainForm).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                    .Where(f => f.FieldType == typeof(System.Threading.Timer)))
                    ((System.Threading.Timer)timer.GetValue(Form))?.Change(-1, -1);
            SQLiteConnection.ClearAllPools();
        }
    }
}
