/*
 * Tests the jobs that ask the ICCID server: the upload dialog, the syriro write mode and the
 * version check at start. Each test instance gets its own data folder with users, IMEI-to-ICCID
 * pairs and version lines, served by IccidServer.Server on a free loopback port. The settings
 * lines point server_url at that server and turn off the color requirement. Records are saved
 * after Start, dialogs are driven through ProgramHost's Click and Answer helpers, and several
 * tests stop the server midway to see the connection errors.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using ZalveNix;
using static Tests.ZalveNix.ProgramHost;

namespace Tests.ZalveNix
{
    /// <summary>
    /// Upload dialog, syriro mode, update check at start: the jobs that ask the
    /// ICCID server, here the stand-in (stubs/IccidServer) started in this process on a free port.
    /// </summary>
    [Collection("ZalveNix")]
    public class ServerJobsTests : IDisposable
    {
        /// <summary>
        /// Known1 and Known2 have ICCIDs in iccids.txt; Unknown has none, so it is always the
        /// record left without an ICCID.
        /// </summary>
        const string Known1 = "865905020000011", Known2 = "865905020000029", Unknown = "865905020000077";
        const string Iccid1 = "8970101000000000011", Iccid2 = "8970101000000000029";
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own server data and
        /// server.
        /// </summary>
        readonly string data = Path.Combine(Path.GetTempPath(), "zalvenix-server-" + Guid.NewGuid());
        readonly HttpListener server;
        readonly string[] settings;

        public ServerJobsTests()
        {
            Directory.CreateDirectory(data);
            File.WriteAllLines(Path.Combine(data, "users.txt"), new[] { "operator;secret" });
            File.WriteAllLines(Path.Combine(data, "iccids.txt"), new[] { Known1 + ";" + Iccid1, Known2 + ";" + Iccid2 });
            // The default versions file holds only an old entry;
            // StartShowsTheHistoryOfNewerVersionsOnly rewrites it.
            Versions("0.1;1;Старая;Old");
            // Binding to port 0 lets the system pick a free port. The listener is stopped at once
            // so the HTTP server can take that port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server = IccidServer.Server.Start(port, data);
            settings = new[] { "need_color=False", "server_url=http://127.0.0.1:" + port + "/api/Api.svc/" };
        }

        public void Dispose()
        {
            server.Close();
            Directory.Delete(data, true);
        }

        void Versions(params string[] lines) => File.WriteAllLines(Path.Combine(data, "versions.txt"), lines);

        /// <summary>A record as a write stores it (no ICCID, not uploaded), made today.</summary>
        static void Save(string imei, string vin) => Assert.True(new carInfo
        {
            imei = imei, vin = vin, car_type = "0", car_energy = "1", car_mark = "SYRIRO", car_model = "D60", car_color = "", car_body = "",
        }.saveUpdateInfo());

        /// <summary>
        /// Click posts the press without waiting, because the dialog is modal and the click would
        /// not return until it closes. The dialog is then found among the open forms, and its
        /// fields are filled on its own thread.
        /// </summary>
        static uploadForm OpenUpload(ProgramHost program, string login, string pass)
        {
            ProgramHost.Click(program.Form, "uploadButton");
            uploadForm form = ProgramHost.WaitForDialog<uploadForm>();
            Assert.NotNull(form);
            form.Invoke((Action)(() =>
            {
                Find(form, "loginTextBox").Text = login;
                Find(form, "passwordTextBox").Text = pass;
            }));
            return form;
        }

        /// <summary>Presses the dialog's run button and answers its message box.</summary>
        static string Run(uploadForm form)
        {
            ProgramHost.Click(form, "runButton");
            return ProgramHost.AnswerMessageBox(30);
        }

        [Fact]
        public void UploadSavesTheRecordsOfTheFilterWithTheirIccidsAndMarksThem()
        {
            ProgramHost.Reset(settings);
            string file = Path.Combine(data, "upload.csv"), without = Path.Combine(data, "upload_without_iccid.txt");
            using (var program = ProgramHost.Start())
            {
                // Saved after Start, once the program's start has created base.db3 again after
                // Reset deleted it.
                Save(Known1, "XWFZA1B2C3D4E5F61");
                Save(Unknown, "XWFZA1B2C3D4E5F63");
                Save(Known2, "XWFZA1B2C3D4E5F62");
                // Known2's create time is moved to an old date, so the dialog's default filter of
                // today's records leaves it out.
                using (SQLiteConnection conn = Config.getConnection())
                using (var cmd = new SQLiteCommand("update autos set create_time=@time where imei=@imei", conn))
                {
                    cmd.Parameters.AddWithValue("@time", "2020-01-01 10:00:00");
                    cmd.Parameters.AddWithValue("@imei", Known2);
                    cmd.ExecuteNonQuery();
                }

                // Today's records, only those not uploaded (the dialog's defaults).
                uploadForm form = OpenUpload(program, "operator", "secret");
                // The run first asks for a file name, then ends with a message box that also names
                // the list of IMEIs without an ICCID.
                ProgramHost.Click(form, "runButton");
                ProgramHost.AnswerFileDialog(file);
                string message = ProgramHost.AnswerMessageBox(30);
                Assert.StartsWith(program.Resource("uploadToFileSuccessfull"), message);
                Assert.Contains(without, message);

                string[] lines = File.ReadAllLines(file);
                // Header plus one row: of today's records, only Known1 has an ICCID on the server;
                // Unknown goes to the other list.
                Assert.Equal(2, lines.Length);
                Assert.StartsWith("Дата;IMEI;VIN;ICCID;", lines[0]);
                // The row holds the time, IMEI, VIN and ICCID, then the saved type, energy, mark,
                // model, color and body; the last two are empty.
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d;" + Known1 + ";XWFZA1B2C3D4E5F61;" + Iccid1 + ";0;1;SYRIRO;D60;;$", lines[1]);
                Assert.Equal(new[] { Unknown }, File.ReadAllLines(without));

                // Marked uploaded: the filter now shows only the record still without ICCID.
                Assert.Equal(new[] { Unknown }, form.Invoke((Func<string[]>)(() =>
                    ((DataTable)((DataGridView)Find(form, "dataGridView")).DataSource).Rows.Cast<DataRow>().Select(r => r["imei"].ToString()).ToArray())));
                program.CloseDialog(form);
                // inf.cfg must not hold the typed password as it stands.
                Assert.DoesNotContain("secret", File.ReadAllText(Path.Combine(ProgramHost.Folder, "inf.cfg")));
            }
        }

        [Fact]
        public void UploadAndUpdateCheckErrors()
        {
            ProgramHost.Reset(settings);
            using (var program = ProgramHost.Start())
            {
                Func<string, string> text = program.Resource;
                Save(Known1, "XWFZA1B2C3D4E5F61");
                uploadForm form = OpenUpload(program, "", "secret");
                Assert.Equal(text("loginEmpty"), Run(form));

                form.Invoke((Action)(() =>
                {
                    Find(form, "loginTextBox").Text = "operator";
                    ((DateTimePicker)Find(form, "fromDateTimePicker")).Value = DateTime.Today.AddDays(1);
                }));
                // A from date one day ahead gives errorTimeRange; it is set back to today below so
                // the later runs get past that check.
                Assert.Equal(text("errorTimeRange"), Run(form));

                form.Invoke((Action)(() =>
                {
                    ((DateTimePicker)Find(form, "fromDateTimePicker")).Value = DateTime.Today;
                    Find(form, "passwordTextBox").Text = "wrong";
                }));
                // A password that users.txt lacks makes the server refuse, which the dialog
                // reports as errorLoginPass.
                Assert.Equal(text("errorLoginPass"), Run(form));
                FTAutosVinLoaderHistory history;
                // IsLastVersion still returns true on a refused login; the refusal shows only in
                // the history's result.
                Assert.True(ICCIDHelper.IsLastVersion("0.0", "operator", "wrong", out history));
                Assert.Equal("NoAuth", history.result);

                // With the server stopped, the dialog and the version check both fail to connect.
                // They give errorServerConnect and Error, and Known1's ICCID stays empty.
                server.Stop();
                form.Invoke((Action)(() => Find(form, "passwordTextBox").Text = "secret"));
                Assert.Equal(text("errorServerConnect"), Run(form));
                Assert.True(ICCIDHelper.IsLastVersion("0.0", "operator", "secret", out history));
                Assert.Equal("Error", history.result);
                Assert.True(string.IsNullOrEmpty(uploadInfo.GetByIMEI(Known1).iccid));
                program.CloseDialog(form);
            }
        }

        [Fact]
        public void SyriroWriteSavesTheIccidToTheFawFileAndAsksAgainForTheRecordsWithout()
        {
            // The terminal reports Known1. The login is stored before Start, so the syriro write
            // reaches the server without the dialog.
            ProgramHost.Reset(settings, "imei=" + Known1 + "\n");
            ICCIDHelper.saveLoginPass("operator", "secret");
            using (var program = ProgramHost.Start("syriro"))
            {
                // In syriro mode the vehicle fields and the color choice are locked.
                foreach (string locked in new[] { "vehicleTypeComboBox", "markaTextBox", "modelTextBox", "brandsComboBox", "colorsComboBox", "groupBox4" })
                    Assert.False(program.Find(locked).Enabled, locked);
                // Two more of today's records without an ICCID; as the FAW files show, the write
                // also asks the server about them.
                Save(Known2, "XWFZA1B2C3D4E5F62");
                Save(Unknown, "XWFZA1B2C3D4E5F63");

                Assert.True(program.WaitFor(f => program.Text("IMEItextBox") == Known1), "no IMEI");
                program.Do(f => Find(f, "VINtextBox").Text = "XWFZA1B2C3D4E5F61");
                Assert.True(program.WaitFor(f => program.Find("writeParamsbutton").Enabled), "write not enabled");
                ProgramHost.Click(program.Form, "writeParamsbutton");

                // The FAW files go under year and month folders with unpadded numbers, one CSV per
                // VIN named by it.
                string faw = Path.Combine(ProgramHost.Folder, "FAW", DateTime.Now.Year.ToString(), DateTime.Now.Month.ToString());
                Func<string, string> line = n => File.ReadAllText(Path.Combine(faw, "XWFZA1B2C3D4E5F6" + n + ".csv")).Trim();
                // The wait is for the file of Unknown's VIN; line reads a file trimmed.
                Assert.True(program.WaitFor(f => File.Exists(Path.Combine(faw, "XWFZA1B2C3D4E5F63.csv")), 30), "no FAW files");
                Assert.Equal("XWFZA1B2C3D4E5F61;" + Iccid1, line("1"));
                Assert.Equal("XWFZA1B2C3D4E5F62;" + Iccid2, line("2"));
                // Unknown's line ends in an empty ICCID, since iccids.txt has none for it.
                Assert.Equal("XWFZA1B2C3D4E5F63;", line("3"));
                Assert.True(string.IsNullOrEmpty(uploadInfo.GetByIMEI(Unknown).iccid));

                // Server not running: the window's log says so.
                server.Stop();
                string connect = program.Resource("errorServerConnect");
                ProgramHost.Click(program.Form, "writeParamsbutton");
                // The second write finds no server, and the connection error text appears in the
                // log box.
                Assert.True(program.WaitFor(f => Find(f, "logRichTextBox").Text.Contains(connect), 30), "no connection error logged");
            }
        }

        [Fact]
        public void StartShowsTheHistoryOfNewerVersionsOnly()
        {
            ProgramHost.Reset(settings);
            ICCIDHelper.saveLoginPass("operator", "secret");
            // Expected text below: the line with 1 is labeled Optional and the line with 2
            // Recommended; 0.1 is older than the program and is left out, and 99.2 comes first as
            // in the file.
            Versions("0.1;1;Старая;Old", "99.2;1;Ещё новее;Newer still", "99.1;2;Новая;New");
            // The box shows while the program starts, before Start returns, so it is answered from
            // a task begun beforehand.
            Task<string> box = Task.Run(() => ProgramHost.AnswerMessageBox(30));
            string current;
            using (var program = ProgramHost.Start())
            {
                // Each entry is the version, its label in brackets and the third field of its
                // line, with a blank line between entries.
                Assert.Equal(string.Format("99.2 ({0})\r\nЕщё новее\r\n\r\n99.1 ({1})\r\nНовая",
                    program.Resource("Optional"), program.Resource("Recommended")), box.Result);
                // The running version is kept so that the second start can list it as the newest.
                current = program.Form.GetCurrentVersion();
            }

            // Only the old line and the current version remain, so nothing is newer and no box
            // shows within 2 seconds.
            Versions("0.1;1;Старая;Old", current + ";2;Эта;This one");
            using (var program = ProgramHost.Start())
                Assert.Null(ProgramHost.AnswerMessageBox(2));
        }
    }
}
