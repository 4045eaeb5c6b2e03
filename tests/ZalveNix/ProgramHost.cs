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
            // Mono's file dialog opens in the folder it used last (~/.mono/mwf_config); one since
            // deleted, as an earlier clone's, opens it behind an error box that nothing answers.
            string dialogMemory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono", "mwf_config");
            if (File.Exists(dialogMemory)) File.Delete(dialogMemory);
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

        /// <summary>The control of this name on a form (the window or a dialog).</summary>
        public static Control Find(Form form, string name) => form.Controls.Find(name, true)[0];

        public Control Find(string name) => Get(f => Find(f, name));

        public string Text(string control) => Get(f => Find(f, control).Text);

        /// <summary>The program's text for this key in its current language.</summary>
        public string Resource(string key) => Get(f => f.getResourceText(key));

        /// <summary>Waits until the status shows the program's text for this key.</summary>
        public bool StatusIs(string key, int seconds = 20)
        {
            string text = Resource(key);
            return WaitFor(f => Find(f, "statusLabel").Text == text, seconds);
        }

        /// <summary>Polls (on the test's thread) until the condition holds; false on timeout.</summary>
        public static bool Until(Func<bool> condition, int seconds = 20)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100))
                if (condition()) return true;
            return false;
        }

        /// <summary>Polls (on the form's thread) until the condition holds; false on timeout.</summary>
        public bool WaitFor(Func<MainForm, bool> condition, int seconds = 20) => Until(() => Get(condition), seconds);

        /// <summary>
        /// Waits for a shown form that fits (a dialog, also one on the terminal's thread, or Mono's
        /// message box or file dialog) and returns it; null on timeout. Needs no free form thread.
        /// </summary>
        static Form WaitForForm(Func<Form, bool> fits, int seconds)
        {
            Form found = null;
            Until(() =>
            {
                try { found = Application.OpenForms.Cast<Form>().FirstOrDefault(x => fits(x) && x.Visible); }
                catch (InvalidOperationException) { } // the list changed while read
                return found != null;
            }, seconds);
            return found;
        }

        /// <summary>A shown dialog of type T other than the one given; null on timeout.</summary>
        public static T WaitForDialog<T>(Form not = null, int seconds = 20) where T : Form =>
            (T)WaitForForm(x => x is T && x != not, seconds);

        public static Form WaitForMonoForm(string typeName, int seconds = 20) => WaitForForm(x => x.GetType().Name == typeName, seconds);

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
            box.BeginInvoke((Action)(() => box.DialogResult = DialogResult.OK));
            Assert.True(Until(() => !box.Visible), "the box stays open");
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
            form.BeginInvoke((Action)(() => ((Button)Find(form, button)).PerformClick()));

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
