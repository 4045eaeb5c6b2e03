/*
 * Checks the program's start in two ways: a full window start with no terminal, and Config.load on
 * its own against an empty temporary folder. The second test redirects Config's private static
 * fileName and baseName by reflection and restores them in finally. It clears the SQLite pools
 * before deleting the folder, so that pooled connections release the base file.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZalveNix;

namespace Tests.ZalveNix
{
    /// <summary>
    /// The program's start. MainForm and Config share static state (MainForm.cfg, the paths
    /// beside the exe), so these tests run one after another.
    /// </summary>
    [Collection("ZalveNix")]
    public class StartTests
    {
        [Fact]
        public void WindowOpensAndSearchesWhileNoTerminalIsAttached()
        {
            ProgramHost.Reset();
            using (var program = ProgramHost.Start())
            {
                string searching = program.Resource("Searching");
                // The text must differ from its key, so the status compared below is the program's
                // text and not the bare key.
                Assert.NotEqual("Searching", searching);
                Assert.True(program.WaitFor(f => program.Text("statusLabel") == searching), "no search status");
                // The caption ends in " v." and the version; IntegrationModeTests uses this
                // caption as the base of the result file's name.
                Assert.EndsWith(" v." + program.Form.GetCurrentVersion(), program.Get(f => f.Text));
            }
            // Checked after the window has closed: the start alone creates the base, even with no
            // terminal.
            Assert.True(File.Exists(Path.Combine(ProgramHost.Folder, "base.db3")));
        }

        [Fact]
        public void ConfigLoadCreatesTheBaseAndReadsTheSettings()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zalvenix-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            // load is pointed at the temporary folder through Config's private static paths; the
            // old values are kept for the finally block.
            FieldInfo fileName = typeof(Config).GetField("fileName", BindingFlags.NonPublic | BindingFlags.Static);
            FieldInfo baseName = typeof(Config).GetField("baseName", BindingFlags.NonPublic | BindingFlags.Static);
            object oldFile = fileName.GetValue(null), oldBase = baseName.GetValue(null);
            fileName.SetValue(null, Path.Combine(dir, "settings.cfg"));
            baseName.SetValue(null, Path.Combine(dir, "base.db3"));
            try
            {
                // An empty folder: the base is created with its table, the defaults hold.
                var cfg = new Config();
                // load returns false with no settings.cfg, yet it still creates base.db3 with an
                // empty autos table.
                Assert.False(cfg.load());
                Assert.True(File.Exists(Path.Combine(dir, "base.db3")));
                using (SQLiteConnection conn = Config.getConnection())
                using (var cmd = new SQLiteCommand("select count(*) from autos", conn))
                    Assert.Equal(0L, (long)cmd.ExecuteScalar());
                Assert.True(cfg.needColor);
                Assert.Equal("ru-RU", cfg.localization);

                // One line has no "=": load still returns true and reads the other keys.
                File.WriteAllLines(Path.Combine(dir, "settings.cfg"), new[]
                {
                    "car_body=True", "car_body_length=7", "not a setting", "start_vin=XTA2111",
                    "locale=en", "need_color=False", "show_info=False", "show_selftests=True", "save_pass=False",
                });
                cfg = new Config();
                Assert.True(cfg.load());
                // car_body maps to needKuzov, car_body_length to kuzov_length, locale to
                // localization, show_selftests to showSelfTestResultsAndDeviceInfo and save_pass
                // to savePasswordForTerminals.
                Assert.True(cfg.needKuzov);
                Assert.Equal(7, cfg.kuzov_length);
                Assert.Equal("XTA2111", cfg.startVIN);
                Assert.Equal("en", cfg.localization);
                Assert.False(cfg.needColor);
                Assert.True(cfg.showSelfTestResultsAndDeviceInfo);
                Assert.False(cfg.savePasswordForTerminals);
            }
            finally
            {
                fileName.SetValue(null, oldFile);
                baseName.SetValue(null, oldBase);
                SQLiteConnection.ClearAllPools();
                Directory.Delete(dir, true);
            }
        }
    }
}
