/*
 * Runs the program against a temporary copy of the working folder in two ways and checks the files
 * it leaves there once its window has closed. The theory's flag chooses both how the folder is
 * passed (bare, or after -workingFolder:) and whether ProgramHost.Reset plugs in a simulated
 * terminal before the start. With the terminal, the test waits for the IMEI, picks the first color
 * and writes, then checks the record's details and the operations_result entry. Without one, it
 * checks the error record and the result file named after the window caption.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace Tests.ZalveNix
{
    /// <summary>
    /// Started with a working folder (a copy of data/SolmeTor/workingFolder), the program puts
    /// the folder's VIN in the VIN box and writes the record and result files when it closes.
    /// </summary>
    [Collection("ZalveNix")]
    public class IntegrationModeTests
    {
        const string Vin = "WMAR25ZZ7KC012345";

        static XElement Read(string path) => XDocument.Load(path).Root;

        /// <summary>
        /// "-workingFolder:dir" (not CS mode) with the terminal written: OK and the record's
        /// details; "dir" alone (CS mode) with no terminal: ERROR with TerminalNotConnected.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WorkingFolder_VinShownAndFilesWrittenOnClose(bool csMode)
        {
            // A fresh GUID-named folder for each run keeps the two theory cases apart. The finally
            // block removes it even when an assertion fails.
            string dir = Path.Combine(Path.GetTempPath(), "zalvenix-wf-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            foreach (var f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "SolmeTor", "workingFolder")))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            // Reset has to come before Start. It clears the files beside the exe and points the
            // program at the terminal file; null leaves no terminal attached.
            ProgramHost.Reset(terminal: csMode ? null : "imei=861234567890123\nbuildtime=Sep 12 2016 11:30:00\n");
            string exeName;
            try
            {
                using (var program = ProgramHost.Start(csMode ? dir : "-workingFolder:" + dir))
                {
                    Assert.True(program.WaitFor(f => program.Text("VINtextBox") == Vin), "no VIN from the folder");
                    // MainForm gives SolmeTor its caption (with version) as the exe name.
                    exeName = program.Get(f => f.Text);
                    if (!csMode)
                    {
                        Assert.True(program.WaitFor(f => program.Text("IMEItextBox") == "861234567890123"), "no terminal");
                        program.Do(f => ((ComboBox)ProgramHost.Find(f, "colorsComboBox")).SelectedIndex = 0);
                        Assert.True(program.WaitFor(f => ProgramHost.Find(f, "writeParamsbutton").Enabled), "Write not enabled");
                        program.Do(f => ((Button)ProgramHost.Find(f, "writeParamsbutton")).PerformClick());
                        Assert.True(program.StatusIs("writeSuccessfull"), "not written");
                    }
                }

                // The record files are read only after the using block, because the program writes
                // them when its window closes. In CS mode the record has a fixed name; otherwise
                // exactly one OPXML_*.dat must exist, and Assert.Single both checks that and
                // returns its path.
                var op = Read(Path.Combine(dir, csMode ? "OPXML_ZENREREX.dat" : Assert.Single(Directory.GetFiles(dir, "OPXML_*.dat"))))
                    .Element("Assembly").Element("Operations").Element("Operation");
                // The two cases differ in Execution and Result only; Validity is 1 in both.
                Assert.Equal(csMode ? "00000000000000000004" : "00000000000000000000", op.Element("Execution").Value);
                Assert.Equal(csMode ? "20" : "00", op.Element("Result").Value);
                Assert.Equal("1", op.Element("Validity").Value);
                if (csMode)
                {
                    // The caption read before closing is the base of the result file's name.
                    var result = Read(Path.Combine(dir, exeName + "_result.xml"));
                    Assert.Equal("ERROR", result.Element("Result").Value);
                    Assert.Equal("00000000000000000004", result.Element("Info").Element("ErrorInfo").Element("ErrorCode").Value);
                }
                else
                {
                    // The details are keyed by each element's text, with its DataValue attribute
                    // as the value; ToDictionary throws if a key repeats.
                    var details = op.Element("OPDetails").Elements("OPDetailsData").ToDictionary(d => d.Value, d => (string)d.Attribute("DataValue"));
                    // WMAR25 fills MAN, Lion's Intercity, bus (Class M3), diesel.
                    Assert.Equal("861234567890123", details["imei_code"]);
                    Assert.Contains("(M3)", details["vehicle_type"]);
                    Assert.Equal("MAN", details["vehicle_brand"]);
                    Assert.Equal("Lion's Intercity", details["model"]);
                    var entry = Assert.Single(Read(Path.Combine(dir, "operations_result.xml")).Elements("EOLOperation"));
                    Assert.Equal("OK", (string)entry.Attribute("result"));
                    Assert.StartsWith("OPXML_", (string)entry.Attribute("trkfile"));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
