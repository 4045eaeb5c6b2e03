/*
 * Drives the ZalveNix main form end to end through ProgramHost. Each test resets the settings and
 * the simulated terminal's file, starts the program, works its controls by name through Find, and
 * polls with WaitFor or StatusIs until the form or base.db3 shows the result.
 * ProgramHost.SetTerminal swaps the terminal's file while the program runs, which covers
 * unplugging, a second terminal, repeated requests and duplicate VINs. All tests sit in the
 * "ZalveNix" xUnit collection, so they run one at a time and do not race on the static host state.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZalveNix;
using static Tests.ZalveNix.ProgramHost;

namespace Tests.ZalveNix
{
    /// <summary>
    /// Connecting, reading, VIN entry, writing, self-test, state poll and unplugging: MainForm runs
    /// the terminal jobs against the simulated ZENREREX-112EG, whose file each test sets; results
    /// are read from the form and base.db3.
    /// </summary>
    [Collection("ZalveNix")]
    public class TerminalTests
    {
        /// <summary>
        /// Vin has 17 characters. Its first seven, Z7C2236, are the prefix whose lookup the VIN
        /// rules test checks.
        /// </summary>
        const string Imei = "861234567890123", Vin = "Z7C22362345678901";

        /// <summary>The terminal's file: this IMEI, a build the program does not warn about, more lines.</summary>
        static string Terminal(string imei, params string[] lines) =>
            "imei=" + imei + "\nbuildtime=Sep 12 2016 11:30:00\n" + string.Join("\n", lines) + "\n";

        /// <summary>
        /// PerformClick runs on the form's thread through Do. The cast throws if the named control
        /// is not a Button.
        /// </summary>
        static void Click(ProgramHost p, string button) => p.Do(f => ((Button)Find(f, button)).PerformClick());

        /// <summary>
        /// The bit is the suffix of the check box name, so energy values are read as the sum of the
        /// checked bits. For example, energy_type=5 checks boxes 1 and 4 and leaves 2 clear.
        /// </summary>
        static bool Checked(MainForm f, int bit) => ((CheckBox)Find(f, "cbVehiclePropusion" + bit)).Checked;

        /// <summary>Connects, then enters the VIN as a scanner does and picks the first colour.</summary>
        static void Fill(ProgramHost p, string imei)
        {
            // Fill waits for both the IMEI and the ready status before typing, so the VIN is
            // entered only after the connection has settled.
            string ready = p.Resource("readyForWrite");
            Assert.True(p.WaitFor(f => Find(f, "IMEItextBox").Text == imei && Find(f, "statusLabel").Text == ready), "IMEI not read");
            p.Do(f => Find(f, "VINtextBox").Text = Vin);
            p.Do(f => ((ComboBox)Find(f, "colorsComboBox")).SelectedIndex = 0);
            // This fails whenever any field rule still rejects the form, which makes Fill a check
            // on the VIN's prefix fill as well.
            Assert.True(p.WaitFor(f => Find(f, "writeParamsbutton").Enabled), "Write not enabled");
        }

        /// <summary>base.db3's records: imei, vin, car_type, car_energy, car_mark, selftest_res.</summary>
        static List<string[]> Records()
        {
            var rows = new List<string[]>();
            // Each call opens a new connection, so every WaitFor poll that calls Records queries
            // the table afresh.
            using (SQLiteConnection conn = Config.getConnection())
            using (var cmd = new SQLiteCommand("select imei, vin, car_type, car_energy, car_mark, selftest_res from autos", conn))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                    rows.Add(Enumerable.Range(0, 6).Select(i => r.IsDBNull(i) ? null : r.GetString(i)).ToArray());
            return rows;
        }

        [Fact]
        public void ConnectReadsTheImeiAndWarnsAboutAnOldBuild()
        {
            // This build time is earlier than the Sep 12 2016 build that Terminal writes, and it
            // should raise the oldCBUILD box.
            ProgramHost.Reset(terminal: "imei=" + Imei + "\nbuildtime=Jul 30 2016 10:00:00\n");
            using (var program = ProgramHost.Start())
            {
                Assert.True(program.StatusIs("readyForWrite"), "not ready");
                Assert.Equal(Imei, program.Text("IMEItextBox"));
                // AnswerMessageBox closes the open box and hands back its text, which must be the
                // old-build warning.
                Assert.Equal(program.Resource("oldCBUILD"), ProgramHost.AnswerMessageBox());
            }
        }

        [Fact]
        public void ReadButtonShowsVinVehicleTypeAndEnergyType()
        {
            // WMAR fills a bus (M3) with diesel; the terminal's N1 (3) and petrol + CNG (1 + 4) replace them.
            ProgramHost.Reset(terminal: Terminal(Imei, "vin=WMAR25ZZ7KC012345", "vehicle_type=3", "energy_type=5"));
            using (var program = ProgramHost.Start())
            {
                Assert.True(program.StatusIs("readyForWrite"), "not ready");
                Click(program, "readParamsbutton");
                // A single predicate checks the VIN, vehicle type index 3, and energy bits 1 and 4
                // with 2 clear, so no earlier partial state can pass.
                Assert.True(program.WaitFor(f => Find(f, "VINtextBox").Text == "WMAR25ZZ7KC012345"
                    && ((ComboBox)Find(f, "vehicleTypeComboBox")).SelectedIndex == 3
                    && Checked(f, 1) && Checked(f, 4) && !Checked(f, 2)), "not read");
                Assert.True(program.StatusIs("readyForWrite"));
            }
        }

        [Fact]
        public void VinRulesPrefixFillAndWriteEnabledOnlyWhenEveryFieldPasses()
        {
            ProgramHost.Reset(new[] { "car_body=True", "car_body_length=9" }, Terminal(Imei));
            using (var program = ProgramHost.Start())
            {
                Assert.True(program.StatusIs("readyForWrite"), "not ready");
                // OnKeyPress is protected, so it is called through reflection. Handled set to true
                // after the call means the key was refused.
                MethodInfo onKeyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
                Func<char, bool> refused = ch => program.Get(f =>
                {
                    var e = new KeyPressEventArgs(ch);
                    onKeyPress.Invoke(Find(f, "VINtextBox"), new object[] { e });
                    return e.Handled;
                });
                Assert.False(refused('z'));
                Assert.True(refused('I'));
                Assert.True(refused('-'));

                Func<string, bool> writeEnabled = vin => program.Get(f => { Find(f, "VINtextBox").Text = vin; return Find(f, "writeParamsbutton").Enabled; });
                // Sixteen characters leave write disabled, but the box stays White rather than
                // being marked as an error.
                Assert.False(writeEnabled(Vin.Substring(0, 16)));
                Assert.Equal(Color.White, program.Get(f => Find(f, "VINtextBox").BackColor));
                // Z7C2236: Mercedes-Benz NCV3, bus (M2), diesel, body WDB906 (6 of the 9 characters asked).
                Assert.False(writeEnabled(Vin));
                Assert.Equal(new[] { "Mercedes-Benz", "223623", "WDB906", "1" }, program.Get(f => new[] {
                    Find(f, "markaTextBox").Text, Find(f, "modelTextBox").Text, Find(f, "kuzovTextBox").Text,
                    ((ComboBox)Find(f, "vehicleTypeComboBox")).SelectedIndex.ToString() }));
                // The prefix alone sets diesel (bit 2) and not bit 1.
                Assert.True(program.Get(f => Checked(f, 2) && !Checked(f, 1)));
                Assert.Equal(Color.LightCoral, program.Get(f => Find(f, "kuzovTextBox").BackColor));
                program.Do(f => Find(f, "kuzovTextBox").Text = "WDB906123");
                Assert.False(program.Get(f => Find(f, "writeParamsbutton").Enabled)); // no colour yet
                program.Do(f => ((ComboBox)Find(f, "colorsComboBox")).SelectedIndex = 0);
                Assert.True(program.Get(f => Find(f, "writeParamsbutton").Enabled));
                // This is a full 17-character VIN with a refused letter at the end. It disables
                // write and colours the box LightCoral.
                Assert.False(writeEnabled("Z7C2236234567890I"));
                Assert.Equal(Color.LightCoral, program.Get(f => Find(f, "VINtextBox").BackColor));
            }
        }

        /// <summary>
        /// With the state poll on and a log that scrolls, the duplicate box stays open past a poll
        /// (its answer waits, the command timeout writes to the log): the box still answers.
        /// </summary>
        [Fact]
        public void WriteChainSavesTheRecordAndASecondTerminalWithTheSameVinReplacesIt()
        {
            // The show_selftests setting turns on the state poll that this test needs running
            // while the box is open.
            ProgramHost.Reset(new[] { "show_selftests=True" }, Terminal(Imei));
            using (var program = ProgramHost.Start())
            {
                Fill(program, Imei);
                program.Do(f => ((CheckBox)Find(f, "cbVehiclePropusion4")).Checked = true); // diesel + CNG
                Click(program, "writeParamsbutton");
                Assert.True(program.StatusIs("writeSuccessfull"), "not written");
                Assert.True(program.WaitFor(f => Records().Count == 1), "no record");
                Assert.Equal(new[] { Imei, Vin, "1", "6", "Mercedes-Benz" }, Records()[0].Take(5));

                // The written values are the terminal's now (the prefix alone gives diesel only).
                program.Do(f => Find(f, "VINtextBox").Text = "");
                Click(program, "readParamsbutton");
                Assert.True(program.WaitFor(f => Find(f, "VINtextBox").Text == Vin && Checked(f, 2) && Checked(f, 4)), "not read back");

                // The second terminal has a new IMEI but gets the same VIN from Fill, so the write
                // finds the saved record.
                ProgramHost.SetTerminal(Terminal("861234567890999"));
                Fill(program, "861234567890999");
                Click(program, "writeParamsbutton");
                // The question names the stored record's VIN and the first terminal's IMEI after a
                // CRLF.
                string question = program.Resource("duplicateRecordQuestion") + "\r\n VIN=" + Vin + ", IMEI=" + Imei;
                Assert.True(WaitForMonoForm("MessageBoxForm") != null, "no box");
                Thread.Sleep(15000);   // a poll, then the command timeout's resends
                Assert.Equal(question, ProgramHost.AnswerMessageBox());
                // There is still one row, now carrying the second IMEI, so the record was replaced
                // and not added.
                Assert.True(program.WaitFor(f => Records().Count == 1 && Records()[0][0] == "861234567890999"), "not replaced");
            }
        }

        /// <summary>A refused write shows its own error and ends the chain: nothing is saved.</summary>
        [Theory]
        [InlineData(113, "saveVINError")]
        [InlineData(114, "saveVehicleTypeError")]
        [InlineData(115, "saveEnergyTypeError")]
        public void RefusedWriteShowsItsErrorAndStopsTheChain(int id, string error)
        {
            // fail_write makes the simulated terminal refuse the write with this id.
            ProgramHost.Reset(terminal: Terminal(Imei, "fail_write=" + id));
            using (var program = ProgramHost.Start())
            {
                // The three messages must differ, or the status check could not tell which write
                // failed.
                Assert.Equal(3, new[] { "saveVINError", "saveVehicleTypeError", "saveEnergyTypeError" }.Select(k => program.Resource(k)).Distinct().Count());
                Fill(program, Imei);
                Click(program, "writeParamsbutton");
                Assert.True(program.StatusIs(error), "no " + error);
                // After 2 s the status still shows the error, so no later write in the chain
                // replaced it.
                Thread.Sleep(2000);
                Assert.Equal(program.Resource(error), program.Text("statusLabel"));
                Assert.Empty(Records());
            }
        }

        [Fact]
        public void BadCrcAnswerIsIgnoredAndTheRequestRepeated()
        {
            // The energy type's answers leave with a wrong CRC: the prefix's diesel stays shown,
            // also past a state poll, which leaves the request waiting to be asked again.
            ProgramHost.Reset(new[] { "show_selftests=True" }, Terminal(Imei, "vin=" + Vin, "vehicle_type=1", "energy_type=1", "bad_crc=115"));
            using (var program = ProgramHost.Start())
            {
                Assert.True(program.StatusIs("readyForWrite"), "not ready");
                Click(program, "readParamsbutton");
                Assert.True(program.StatusIs("requestEnergySource"), "energy type not asked");
                // The wait spans a state poll. Diesel must still be shown, and the status must
                // still be on the energy request.
                Thread.Sleep(6000);
                Assert.True(program.Get(f => Checked(f, 2) && !Checked(f, 1)));
                Assert.Equal(program.Resource("requestEnergySource"), program.Text("statusLabel"));

                // Once the bad_crc line is gone, the repeated request is answered, so petrol
                // replaces diesel and the read finishes.
                ProgramHost.SetTerminal(Terminal(Imei, "vin=" + Vin, "vehicle_type=1", "energy_type=1"));
                Assert.True(program.WaitFor(f => Checked(f, 1) && !Checked(f, 2)), "not asked again");
                Assert.True(program.StatusIs("readyForWrite"));
            }
        }

        [Fact]
        public void SelfTestOnIgnitionAndByButtonFillsTheLabelsAndTheRecord()
        {
            ProgramHost.Reset(new[] { "show_selftests=True" },
                Terminal(Imei, "state.di3=1", "selftest=00 01 00 00 02 00 00 00 00 00 00 00 00 00 00 03"));
            using (var program = ProgramHost.Start())
            {
                string failed = program.Resource("selftestError"), ok = program.Resource("selftestOk");
                // The self-test starts without a click because the file sets state.di3=1.
                Assert.True(program.WaitFor(f => Find(f, "selftestInfoLabel").Text == failed, 30), "no self-test on ignition");
                Assert.Equal(new[] { "PASSED", "FAILED", "FAILED", "PASSED", "FAILED" }, program.Get(f =>
                    new[] { "selfTestCRC", "selfTestGSM", "selfTestGPSAnt", "selfTestMic", "selfTestSpk" }.Select(n => Find(f, n).Text).ToArray()));

                Fill(program, Imei);
                Click(program, "writeParamsbutton");
                // selftest_res stores the failed tests joined by colons, in the order of the
                // FAILED labels above.
                Assert.True(program.WaitFor(f => Records().Count == 1 && Records()[0][5] == "GSM:GPS_ANT:SPK"), "failures not stored");

                ProgramHost.SetTerminal(Terminal(Imei, "state.di3=1", "selftest=00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00"));
                Thread.Sleep(1000); // the program lists its device (the file is read again) every 0.5 s
                Assert.True(program.WaitFor(f => Find(f, "startSelfTestButton").Enabled));
                Click(program, "startSelfTestButton");
                Assert.True(program.WaitFor(f => Find(f, "selftestInfoLabel").Text == ok && Find(f, "selfTestGSM").Text == "PASSED"), "no self-test by button");
                // A clean run replaces the stored failures in the same record with ALL_OK.
                Assert.True(program.WaitFor(f => Records()[0][5] == "ALL_OK"), "result not stored");
            }
        }

        [Fact]
        public void StatePollShowsTimeSatellitesPowerAndIgnition()
        {
            ProgramHost.Reset(new[] { "show_selftests=True" }, Terminal(Imei, "state.time=2024-05-06 07:08:09",
                "state.sat=7", "state.vissat=9", "state.extpwr=12.6", "state.intpwr=2.5", "state.di3=0"));
            using (var program = ProgramHost.Start())
            {
                Assert.True(program.WaitFor(f => Find(f, "timeLabel").Text != "", 30), "no state");
                // The terminal's time is taken as UTC and shown in local time. Satellites show as
                // "sat / vissat", e.g. "7 / 9", and voltages get the V resource text.
                Assert.Equal(program.Get(f => new[] {
                        new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc).ToLocalTime().ToString(), "7 / 9",
                        12.6.ToString() + " " + f.getResourceText("V"), 2.5.ToString() + " " + f.getResourceText("V"), f.getResourceText("Off") }),
                    program.Get(f => new[] { "timeLabel", "satLabel", "pwrLabel", "butLabel", "ignLabel" }.Select(n => Find(f, n).Text).ToArray()));
                // External power shows green here, while the 2.5 V internal power and ignition off
                // (state.di3=0) show LightCoral.
                Assert.Equal(new[] { Color.Green, Color.LightCoral, Color.LightCoral },
                    program.Get(f => new[] { "pwrLabel", "butLabel", "ignLabel" }.Select(n => Find(f, n).ForeColor).ToArray()));
            }
        }

        [Fact]
        public void UnpluggedTerminalClearsTheFormAndAnotherOneIsFound()
        {
            ProgramHost.Reset(terminal: Terminal(Imei));
            using (var program = ProgramHost.Start())
            {
                Fill(program, Imei);
                // A null file unplugs the terminal. The form must go back to searching, clear the
                // IMEI and VIN, and disable write.
                ProgramHost.SetTerminal(null);
                Assert.True(program.StatusIs("Searching"), "not searching");
                Assert.Equal(new[] { "", "", "False" }, program.Get(f => new[] {
                    Find(f, "IMEItextBox").Text, Find(f, "VINtextBox").Text, Find(f, "writeParamsbutton").Enabled.ToString() }));

                ProgramHost.SetTerminal(Terminal("861234567890999"));
                // Another IMEI appearing proves the search resumed and read the new terminal.
                Assert.True(program.WaitFor(f => Find(f, "IMEItextBox").Text == "861234567890999"), "not found again");
                Assert.True(program.StatusIs("readyForWrite"));
            }
        }
    }
}
