/*
 * Starts the ZalveNix program through ProgramHost and answers each dialog MainForm opens: the
 * terminal password dialog, the settings dialog, the from-CSV import, and also the texts shown
 * under each locale. Each test first calls ProgramHost.Reset with the settings lines and terminal
 * text it needs. Controls are read and set through Invoke on the form's own thread. Outcomes are
 * checked in the UI, settings.cfg, the password file under info and the autos table. Several tests
 * start the program twice, so the second start must follow what the first one stored. The xUnit
 * collection keeps these tests from running in parallel with each other.
 */
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZalveNix;
using static Tests.ZalveNix.ProgramHost;

namespace Tests.ZalveNix
{
    /// <summary>
    /// Terminal password, settings dialog, language button, from-CSV dialog:
    /// each dialog opened from MainForm and answered as the user does.
    /// </summary>
    [Collection("ZalveNix")]
    public class DialogJobsTests
    {
        /// <summary>
        /// The IMEI also names the password file under info.
        /// </summary>
        const string Imei = "861234567890123";
        static readonly CultureInfo Ru = new CultureInfo("ru-RU");
        /// <summary>
        /// One key=value per line; password=1234 is the one the terminal accepts, and 9999 is
        /// refused. more appends extra lines, such as a VIN the terminal already holds.
        /// </summary>
        static string Terminal(string name, string more = "") =>
            "name=" + name + "\nimei=" + Imei + "\nbuildtime=Sep 12 2016 11:30:00\npassword=1234\n" + more;
        static string SettingsFile => Path.Combine(ProgramHost.Folder, "settings.cfg");
        static string PasswordFile => Path.Combine(ProgramHost.Folder, "info", Imei);

        /// <summary>
        /// Dialog controls belong to the dialog's UI thread, so reads and writes go through Invoke,
        /// which blocks until they are done.
        /// </summary>
        static string TextOf(Form dialog, string control) => (string)dialog.Invoke((Func<string>)(() => Find(dialog, control).Text));
        static void Type(Form dialog, string control, string text) => dialog.Invoke((Action)(() => Find(dialog, control).Text = text));

        /// <summary>Waits for the terminal, enters a VIN (its prefix fills the rest) and a colour, presses Write.</summary>
        static void Write(ProgramHost p, string vin)
        {
            Assert.True(p.StatusIs("readyForWrite"), "not ready");
            // A colour is picked because the default settings ask for one.
            p.Do(f => { Find(f, "VINtextBox").Text = vin; ((ComboBox)Find(f, "colorsComboBox")).SelectedIndex = 0; });
            // Waits for Write to enable rather than checking only once.
            Assert.True(p.WaitFor(f => Find(f, "writeParamsbutton").Enabled), "Write not enabled");
            ProgramHost.Click(p.Form, "writeParamsbutton");
        }

        /// <summary>The VINs of base.db3's records.</summary>
        static string Records()
        {
            // group_concat over an empty table gives NULL, so this returns null when nothing is
            // stored and the VINs joined by commas otherwise.
            using (SQLiteConnection conn = Config.getConnection())
            using (var cmd = new SQLiteCommand("select group_concat(vin) from autos", conn))
                return cmd.ExecuteScalar() as string;
        }

        [Fact]
        public void PasswordRefusedAskedAcceptedStoredAndReused()
        {
            ProgramHost.Reset(terminal: Terminal("z6"));
            using (var program = ProgramHost.Start())
            {
                Write(program, "WMAR1234567890123");
                // AUTH_E answers FAIL: asked. An empty password is refused in the dialog.
                PasswordForm first = WaitForDialog<PasswordForm>();
                Assert.NotNull(first);
                ProgramHost.Click(first, "okButton");
                string empty = program.Resource("EmptyPassword");
                // The dialog stays open and shows the empty-password text. Until polls because the
                // label changes on the dialog's thread.
                Assert.True(Until(() => TextOf(first, "infoLabel") == empty), "empty password taken");
                // A wrong one is written, refused, and the dialog comes back saying so; Cancel leaves the write unstarted.
                Type(first, "passwordTextBox", "9999");
                ProgramHost.Click(first, "okButton");
                PasswordForm again = WaitForDialog<PasswordForm>(first);
                Assert.NotNull(again);
                Assert.Equal(program.Resource("InvalidPassword"), TextOf(again, "infoLabel"));
                ProgramHost.Click(again, "cancelButton");
                // The pause gives the program time to act wrongly before the test checks that the
                // status is unchanged and nothing was stored.
                Thread.Sleep(2000);
                Assert.Equal(program.Resource("readyForWrite"), program.Text("statusLabel"));
                Assert.Null(Records());
                // The right one: AUTH_E answers OK, the write chain goes on, the password is kept encrypted.
                ProgramHost.Click(program.Form, "writeParamsbutton");
                PasswordForm third = WaitForDialog<PasswordForm>(again);
                Assert.NotNull(third);
                Type(third, "passwordTextBox", "1234");
                ProgramHost.Click(third, "okButton");
                Assert.True(program.StatusIs("writeSuccessfull"), "not written");
                Assert.True(program.WaitFor(f => Records() == "WMAR1234567890123"), "no record");
                // The file doesn't hold the plain password, yet CryptUtils reads 1234 back from
                // it.
                Assert.NotEqual("1234", File.ReadAllText(PasswordFile));
                Assert.Equal("1234", CryptUtils.GetPasswordForTerminal(Imei));
            }
            // Next time (the terminal starts anew: FAIL again) the stored password is sent unasked; the
            // terminal's record is replaced.
            ProgramHost.SetTerminal(Terminal("z6", "vin=WMAR1234567890123\n"));
            using (var program = ProgramHost.Start())
            {
                // No dialog is answered here, so reaching writeSuccessfull proves the stored
                // password was sent.
                Write(program, "WMAR1234567890124");
                Assert.True(program.StatusIs("writeSuccessfull"), "stored password not used");
                // Only the new VIN remains, so the old row was replaced rather than a second row
                // added.
                Assert.True(program.WaitFor(f => Records() == "WMAR1234567890124"), "record not replaced");
            }
        }

        [Fact]
        public void SettingsDialogShowsAndSavesTheSettingsAndTheNextStartFollowsThem()
        {
            ProgramHost.Reset(terminal: Terminal("z9"));
            using (var program = ProgramHost.Start())
            {
                ProgramHost.Click(program.Form, "button1");
                settingsForm dialog = WaitForDialog<settingsForm>();
                Assert.NotNull(dialog);
                // It shows the current values (the defaults: no settings file yet), then each is changed.
                Assert.Equal(new object[] { false, 9m, "", true, false, true }, (object[])dialog.Invoke((Func<object[]>)(() => new object[] {
                    ((CheckBox)Find(dialog, "needKuzovCheckBox")).Checked, ((NumericUpDown)Find(dialog, "kuzovLengthNumericUpDown")).Value,
                    Find(dialog, "startVinTextBox").Text, ((CheckBox)Find(dialog, "needColorCheckBox")).Checked,
                    ((CheckBox)Find(dialog, "showSelfTestsCheckBox")).Checked, ((CheckBox)Find(dialog, "savePassCheckBox")).Checked })));
                dialog.Invoke((Action)(() =>
                {
                    ((CheckBox)Find(dialog, "needKuzovCheckBox")).Checked = true;
                    ((NumericUpDown)Find(dialog, "kuzovLengthNumericUpDown")).Value = 7;
                    Find(dialog, "startVinTextBox").Text = "WMAR";
                    ((CheckBox)Find(dialog, "needColorCheckBox")).Checked = false;
                    ((CheckBox)Find(dialog, "showSelfTestsCheckBox")).Checked = true;
                    ((CheckBox)Find(dialog, "savePassCheckBox")).Checked = false;
                }));
                // OK saves and closes the dialog; Until waits for it to hide.
                ProgramHost.Click(dialog, "okButton");
                Assert.True(Until(() => !dialog.Visible), "dialog not closed");
            }
            // Read after the program has been disposed at the end of the using.
            string[] saved = File.ReadAllLines(SettingsFile);
            // locale=ru-RU is present though the locale was never changed, so the current locale
            // is saved with the rest.
            foreach (string line in new[] { "car_body=True", "car_body_length=7", "start_vin=WMAR", "locale=ru-RU", "need_color=False", "show_selftests=True", "save_pass=False" })
                Assert.Contains(line, saved);

            ProgramHost.Reset(saved, Terminal("z9"));
            using (var program = ProgramHost.Start())
            {
                Assert.True(program.StatusIs("readyForWrite"), "not ready");
                // The saved VIN prefix is already in the VIN box at start.
                Assert.Equal("WMAR", program.Text("VINtextBox"));
                // groupBox8 lying inside the client width counts as the self-test panel being
                // shown.
                Assert.True(program.Get(f => Find(f, "kuzovTextBox").Visible && Find(f, "groupBox8").Left < f.ClientSize.Width), "body number or self-test panel hidden");
                // A body number of 7 is asked, no colour: with six characters Write stays off.
                program.Do(f => { Find(f, "VINtextBox").Text = "WMAR1234567890123"; Find(f, "kuzovTextBox").Text = "123456"; });
                Assert.False(program.Get(f => Find(f, "writeParamsbutton").Enabled));
                // Seven characters match the length set. With need_color off no colour is chosen,
                // yet Write enables.
                program.Do(f => Find(f, "kuzovTextBox").Text = "1234567");
                Assert.True(program.Get(f => Find(f, "writeParamsbutton").Enabled));
                ProgramHost.Click(program.Form, "writeParamsbutton");
                PasswordForm pf = WaitForDialog<PasswordForm>();
                Assert.NotNull(pf);
                Type(pf, "passwordTextBox", "1234");
                ProgramHost.Click(pf, "okButton");
                Assert.True(program.StatusIs("writeSuccessfull"), "not written");
            }
            // With save_pass=False, a successful write with a typed password leaves no password
            // file.
            Assert.False(File.Exists(PasswordFile), "password stored");
        }

        /// <summary>
        /// The language button saves the other locale and restarts the program (a new process,
        /// tried by hand): a start with each locale shows its texts.
        /// </summary>
        [Fact]
        public void AStartWithEachLocaleShowsItsTexts()
        {
            // Expected texts are read from MainForm's own resources for each culture, so the test
            // follows the translations rather than fixing them.
            var resources = new ComponentResourceManager(typeof(MainForm));
            string[] texts = { "groupBox1", "label1", "writeParamsbutton", "readParamsbutton", "fromCSVbutton", "button1", "uploadButton" };
            foreach (string lang in new[] { "en", "ru-RU" })
            {
                // Only a locale line is given; no terminal is set up.
                ProgramHost.Reset(new[] { "locale=" + lang });
                using (var program = ProgramHost.Start())
                {
                    var culture = new CultureInfo(lang);
                    Assert.Equal(texts.Select(t => resources.GetString(t + ".Text", culture)), texts.Select(program.Text));
                    // The third vehicle type is compared literally in both languages.
                    Assert.Equal(lang == "en" ? "Class M3" : "Автобус (Class M3)", program.Get(f => ((ComboBox)Find(f, "vehicleTypeComboBox")).Items[2]));
                    // The language button shows the current locale.
                    Assert.Equal(lang == "en" ? "En" : "Ru", program.Text("langButton"));
                }
            }
        }

        [Fact]
        public void CsvLinesStoredWithBrandAndModelFromTheVinAndBadLinesReported()
        {
            // Default settings are used, whose locale is ru-RU, hence the resource strings read
            // with Ru below.
            ProgramHost.Reset();
            string csv = Path.Combine(Path.GetTempPath(), "zalvenix-import.csv");
            File.WriteAllLines(csv, new[] {
                "Дата;IMEI;VIN;Тип ТС;Тип энергоносителя",
                "13.12.2025 10:00:00;861234567890001;Z7C223600L0000001;2;2",
                "13.12.2025 10:05:00;861234567890002;XWFZ1234567890002;5;1",
                "13.12.2025 10:10:00;861234567890003;XWFZ12345678900I3;5;1",
                "13.12.2025 10:15:00;861234567890004;XWFZ123;5;1",
                "861234567890005;XWFZ1234567890005",
            });
            try
            {
                using (var program = ProgramHost.Start())
                {
                    ProgramHost.Click(program.Form, "fromCSVbutton");
                    parseFromCSVForm dialog = WaitForDialog<parseFromCSVForm>();
                    Assert.NotNull(dialog);
                    ProgramHost.Click(dialog, "chooseButton");
                    // The dialog's file chooser is answered with the CSV path.
                    ProgramHost.AnswerFileDialog(csv);
                    var res = new ComponentResourceManager(typeof(parseFromCSVForm));
                    Func<string, object, string> text = (key, arg) => string.Format(res.GetString(key, Ru), arg);
                    // The expected report lists the counts first (2 stored, 3 refused), then each
                    // refused line with its reason, joined by CRLF.
                    string expected = string.Join("\r\n", text("storedLines", 2), text("refusedLines", 3),
                        string.Format(res.GetString("lineRefused", Ru), 4, text("badVinChar", 'I')),
                        string.Format(res.GetString("lineRefused", Ru), 5, res.GetString("badVinLength", Ru)),
                        string.Format(res.GetString("lineRefused", Ru), 6, res.GetString("badFormat", Ru)));
                    Assert.True(Until(() => TextOf(dialog, "resultTextBox") == expected), "result: " + TextOf(dialog, "resultTextBox"));
                    dialog.Invoke((Action)dialog.Close);
                }
                // Only the two valid lines were stored, read in IMEI order. Brand and model come
                // from each VIN, since the CSV has no such columns.
                using (SQLiteConnection conn = Config.getConnection())
                using (var cmd = new SQLiteCommand("select imei || ';' || vin || ';' || car_type || ';' || car_energy || ';' || car_mark || ';' || car_model from autos order by imei", conn))
                using (var r = cmd.ExecuteReader())
                {
                    Assert.True(r.Read());
                    Assert.Equal("861234567890001;Z7C223600L0000001;2;2;Mercedes-Benz;223600", r.GetString(0));
                    Assert.True(r.Read());
                    Assert.Equal("861234567890002;XWFZ1234567890002;5;1;SYRIRO;D60", r.GetString(0));
                    Assert.False(r.Read());
                }
            }
            finally
            {
                // The CSV is removed even when an assertion failed.
                File.Delete(csv);
            }
        }
    }
}
