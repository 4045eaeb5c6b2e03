/*
 * Drives SolmeTor's Integration through InitializeApplication and ExitApplication the way its
 * caller does. Each test works on its own temporary copy of the sample working folder and then
 * reads the XML files left there. In CS mode the outcome goes to the caption's _result.xml,
 * otherwise to operations_result.xml. A successful exit also writes an OPXML_*.dat record, whose
 * fields are checked against the sample data. Separate tests cover OperationsResult appending
 * entries across instances and CSerialize's binary and XML round trips, including the input each
 * refuses.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AppResults = FENNOVIO.Type.AppResults;
using Result = FENNOVIO.Type.Result;
using IXRAREX.Type;
using Operations_Result;
using SolmeTor;
using Xunit;

namespace Tests.SolmeTor
{
    /// <summary>
    /// Integration driven the way MainForm drives it, on copies of
    /// data/SolmeTor/workingFolder.
    /// </summary>
    public class IntegrationTests
    {
        const string Caption = "ZalveNix v.1.0"; // MainForm passes its caption as the exe name
        /// <summary>
        /// OkCode is twenty zeros and stands for success. NotWrittenCode is the execution code
        /// passed on failure and the one CSerialize round-trips.
        /// </summary>
        const string OkCode = "00000000000000000000", NotWrittenCode = "00000000000000000005";

        /// <summary>
        /// Each call makes a new folder named by a fresh GUID under the temp path, so no test sees
        /// another's files. With withFiles false the folder stays empty, for tests that create
        /// their files themselves.
        /// </summary>
        static string NewFolder(bool withFiles = true)
        {
            var dir = Path.Combine(Path.GetTempPath(), "solmetor-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            var data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "SolmeTor", "workingFolder");
            if (withFiles)
                foreach (var f in Directory.GetFiles(data))
                    File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            return dir;
        }

        /// <summary>
        /// Returns the root element, so callers read its children directly.
        /// </summary>
        static XElement Read(string dir, string name) => XDocument.Load(Path.Combine(dir, name)).Root;

        [Fact]
        public void InitializeApplication_ReadsTheWorkingFolder()
        {
            // The second argument turns CS mode on or off.
            var integration = new Integration(NewFolder(), false, Caption);
            Assert.True(integration.InitializeApplication(out var message), message);
            // These values come from the sample files copied in by NewFolder.
            Assert.Equal("WMAR25ZZ7KC012345", integration.Vin);
            Assert.Equal("en", integration.Language);
            Assert.Equal("12", integration.StationSerialNumber);
        }

        /// <summary>
        /// A missing working folder: the failure's record can't be made there and throws out of the
        /// catch; MainForm.fillBraritiaVINFromXML catches and shows it.
        /// </summary>
        [Fact]
        public void InitializeApplication_ThrowsOnAMissingWorkingFolder()
        {
            var dir = NewFolder();
            // The path stays well-formed but no longer exists when Integration uses it.
            Directory.Delete(dir, true);
            var e = Assert.Throws<DirectoryNotFoundException>(() => new Integration(dir, true, Caption).InitializeApplication(out var message));
            Assert.StartsWith("Path not Found!", e.Message);
        }

        [Theory]
        [InlineData("missing file", false, "Error - File not Found")]
        [InlineData("settings not XML", true, "Error - File not Valid")]
        [InlineData("vehicle of another root", false, "Error - File not Valid")]
        public void InitializeApplication_FailsWithMessage(string setup, bool csMode, string expected)
        {
            // For "missing file" nothing is copied, so the folder exists but is empty.
            var dir = NewFolder(setup != "missing file");
            // Plain key=value text is not XML. "<Settings />" in VehicleInstance.xml is
            // well-formed XML of the wrong root, and both are reported as not valid.
            if (setup == "settings not XML") File.WriteAllText(Path.Combine(dir, "InputParameters.xml"), "key=value");
            if (setup == "vehicle of another root") File.WriteAllText(Path.Combine(dir, "VehicleInstance.xml"), "<Settings />");

            // With the folder present, failure comes back as false plus a message rather than as
            // an exception.
            Assert.False(new Integration(dir, csMode, Caption).InitializeApplication(out var message));
            Assert.StartsWith(expected, message);
            if (csMode) // the NOTSET result is written before any check
                Assert.Equal("NOTSET", Read(dir, Caption + "_result.xml").Element("Result").Value);
            if (setup == "vehicle of another root") // settings were read, so the failure is recorded
                Assert.Equal("NOT OK", (string)Read(dir, "operations_result.xml").Element("EOLOperation").Attribute("result"));
        }

        /// <summary>
        /// The four rows cover both modes, both ExitApplication overloads, and success as well as
        /// failure.
        /// </summary>
        [Theory]
        [InlineData(false, false, true)]
        [InlineData(true, false, false)]
        [InlineData(false, true, false)]
        [InlineData(true, true, true)]
        public void ExitApplication_WritesRecordAndResult(bool csMode, bool dictionaries, bool success)
        {
            var dir = NewFolder();
            var integration = new Integration(dir, csMode, Caption);
            Assert.True(integration.InitializeApplication(out var message), message);
            var code = success ? OkCode : NotWrittenCode;
            // As MainForm.writeBraritiaReportFile: success only with OK, not valid while parameters are not written.
            var written = dictionaries
                ? integration.ExitApplication(success, code, !success,
                    new Dictionary<string, string> { { "imei_code", "861234567890123" } },
                    new Dictionary<string, string> { { "promon_step", "7" } }, out message)
                : integration.ExitApplication(success, code, !success, "861234567890123",
                    "M3", "MAN", "Lion's Intercity", "White", "ICE", out message);
            Assert.True(written, message);

            // Either mode leaves exactly one record file.
            var record = Path.GetFileName(Assert.Single(Directory.GetFiles(dir, "OPXML_*.dat")));
            // CS mode uses the fixed name OPXML_ZENREREX.dat. Otherwise the name holds a
            // 36-character GUID, so each exit gets a new file.
            Assert.Matches(csMode ? "^OPXML_ZENREREX\\.dat$" : "^OPXML_[0-9a-f-]{36}\\.dat$", record);
            // Assembly fields come from the copied VehicleInstance.xml and settings.
            var assembly = Read(dir, record).Element("Assembly");
            Assert.Equal("WMAR25ZZ7KC012345", assembly.Element("UniqueNumber").Value);
            Assert.Equal("0123456", assembly.Element("AssemblyNumber").Value);
            Assert.Equal("41", assembly.Element("ProductionPlantID").Value);
            Assert.Equal("3", assembly.Element("Revision").Value);
            var op = assembly.Element("Operations").Element("Operation");
            Assert.Equal("4711", op.Element("ECU").Element("ECUID").Value); // the Ecu whose code is " ERA "
            Assert.Equal("12", op.Element("Workstation").Element("SerialNumber").Value);
            Assert.Equal("7", op.Element("Workstation").Element("WorkstationType").Value);
            Assert.Equal("41", op.Element("Workstation").Element("PlantID").Value);
            Assert.Equal("ERA_CFG", op.Element("OpType").Value);
            // On success Validity is 1 and Result 00; on failure 102 and 20. Execution repeats the
            // code passed in.
            Assert.Equal(success ? "1" : "102", op.Element("Validity").Value);
            Assert.Equal(success ? "00" : "20", op.Element("Result").Value);
            Assert.Equal(code, op.Element("Execution").Value);
            // Each OPDetailsData holds its key as text and its value in DataValue. ToDictionary
            // throws on a repeated key, so a key written twice fails the test.
            var details = op.Element("OPDetails").Elements("OPDetailsData").ToDictionary(d => d.Value, d => (string)d.Attribute("DataValue"));
            Assert.Equal("861234567890123", details["imei_code"]);
            // Only the dictionary overload writes an OPProMon section, from its second dictionary.
            // The string overload stores its five values under fixed detail keys instead.
            if (dictionaries)
                Assert.Equal("7", (string)op.Element("OPProMon").Element("OPProMonData").Attribute("DataValue"));
            else
            {
                Assert.Equal(new[] { "M3", "MAN", "Lion's Intercity", "White", "ICE" },
                    new[] { "vehicle_type", "vehicle_brand", "model", "vehicle_color", "type_of_energy" }.Select(k => details[k]));
                Assert.Null(op.Element("OPProMon"));
            }

            if (csMode)
            {
                var result = Read(dir, Caption + "_result.xml");
                Assert.Equal(success ? "OK" : "ERROR", result.Element("Result").Value);
                // On success the Info element is absent and ?. yields null; on failure ErrorCode
                // repeats the code passed in.
                Assert.Equal(success ? null : code, (string)result.Element("Info")?.Element("ErrorInfo").Element("ErrorCode"));
                // CS mode writes no operations_result.xml at all.
                Assert.False(File.Exists(Path.Combine(dir, "operations_result.xml")));
            }
            else
            {
                // Outside CS mode there is a single entry, named ZENREREX for the ECU ERA, and its
                // trkfile names the record file.
                var entry = Assert.Single(Read(dir, "operations_result.xml").Elements("EOLOperation"));
                Assert.Equal(success ? "OK" : "NOT OK", (string)entry.Attribute("result"));
                Assert.Equal("ZENREREX", (string)entry.Attribute("name"));
                Assert.Equal("ERA", (string)entry.Attribute("ecu"));
                Assert.Equal(record, (string)entry.Attribute("trkfile"));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ExitApplication_PlantIdNotNumber_WritesError(bool csMode)
        {
            var dir = NewFolder();
            var vehicle = Path.Combine(dir, "VehicleInstance.xml");
            // A non-numeric plant id still passes InitializeApplication; it only fails once
            // ExitApplication builds the record.
            File.WriteAllText(vehicle, File.ReadAllText(vehicle).Replace("<PlantId>41<", "<PlantId>P41<"));
            var integration = new Integration(dir, csMode, Caption);
            Assert.True(integration.InitializeApplication(out var message), message);

            Assert.False(integration.ExitApplication(true, OkCode, false, "861234567890123", "M3", "MAN", "Lion's Intercity", "White", "ICE", out message));
            Assert.NotEmpty(message);
            // The failure leaves no record file behind.
            Assert.Empty(Directory.GetFiles(dir, "OPXML_*.dat"));
            if (csMode)
            {
                var result = Read(dir, Caption + "_result.xml");
                Assert.Equal("ERROR", result.Element("Result").Value);
                // The written error description is the same message returned through out.
                Assert.Equal(message, result.Element("Info").Element("ErrorInfo").Element("ErrorDescription").Value);
            }
            else // the caller's outcome stays, without a record file
                Assert.Equal("", (string)Assert.Single(Read(dir, "operations_result.xml").Elements("EOLOperation")).Attribute("trkfile"));
        }

        /// <summary>The record file can't be written (a folder stands under its CS-mode name): an error, not success.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ExitApplication_RecordNotWritten_WritesError(bool dictionaries)
        {
            var dir = NewFolder();
            // A directory named like the CS-mode record makes writing that file fail.
            Directory.CreateDirectory(Path.Combine(dir, "OPXML_ZENREREX.dat"));
            var integration = new Integration(dir, true, Caption);
            Assert.True(integration.InitializeApplication(out var message), message);

            // Both overloads fail the same way, even when given empty dictionaries.
            Assert.False(dictionaries
                ? integration.ExitApplication(true, OkCode, false, new Dictionary<string, string>(), new Dictionary<string, string>(), out message)
                : integration.ExitApplication(true, OkCode, false, "861234567890123", "M3", "MAN", "Lion's Intercity", "White", "ICE", out message));
            // The message ends with the record's file name.
            Assert.Equal("Error - File not Written OPXML_ZENREREX.dat", message);
            Assert.Equal("ERROR", Read(dir, Caption + "_result.xml").Element("Result").Value);
        }

        [Fact]
        public void OperationsResult_AppendsToTheFileAlreadyThere()
        {
            var dir = NewFolder(false);
            // Each call uses a new OperationsResult on the same folder. The empty folder makes the
            // first call create the file, and the second and third have to read it and append.
            Assert.True(new OperationsResult(dir).SetOperationResult("ZENREREX", "NOT OK", "ERA", "", "ZENREREX"));
            Assert.True(new OperationsResult(dir).SetOperationResult("ZENREREX", "OK", "ERA", "OPXML_1.dat", "ZENREREX"));
            Assert.True(new OperationsResult(dir).SetOperationResult("ERA", "OK", "ERA", "OPXML_2.dat")); // no short name: the name is kept
            var operations = new OperationsResult(dir).GetOperationsResult().Cast<EOLOperation>();
            // Entries come back in the order written, with the first one's empty trkfile kept as
            // given.
            Assert.Equal(new[] { "ZENREREX|NOT OK|", "ZENREREX|OK|OPXML_1.dat", "ERA|OK|OPXML_2.dat" }, operations.Select(o => o.name + "|" + o.result + "|" + o.trkfile));
        }

        [Fact]
        public void CSerialize_EachSerializeType()
        {
            var dir = NewFolder(false);
            // Info and ErrorInfo exist right after construction, since ErrorCode is set on them
            // directly.
            var written = new AppResults { Result = Result.ERROR };
            written.Info.ErrorInfo.ErrorCode = NotWrittenCode;

            var bin = Path.Combine(dir, "result.bin");
            AppResults read = null;
            Assert.True(CSerialize.SerializeToFile(bin, SerializeType.BINARY, written));
            // read starts null and is filled through ref.
            Assert.True(CSerialize.DeserializeFromFile(bin, SerializeType.BINARY, ref read));
            Assert.Equal(NotWrittenCode, read.Info.ErrorInfo.ErrorCode);

            // The binder admits only T's assembly and the core library: a System.dll type is refused.
            var foreign = Path.Combine(dir, "foreign.bin");
            object refused = null;
            Assert.True(CSerialize.SerializeToFile(foreign, SerializeType.BINARY, new StringCollection { "x" }));
            // Refusal shows as false with the ref left null, not as an exception.
            Assert.False(CSerialize.DeserializeFromFile(foreign, SerializeType.BINARY, ref refused));
            Assert.Null(refused);

            var xml = Path.Combine(dir, "result.xml");
            read = null;
            // A file written as XMLStringFile reads back both as XML_WITH_BLANK and as XML.
            Assert.True(CSerialize.SerializeToFile(xml, SerializeType.XMLStringFile, written));
            Assert.True(CSerialize.DeserializeFromFile(xml, SerializeType.XML_WITH_BLANK, ref read));
            Assert.Equal(Result.ERROR, read.Result);
            read = null;
            Assert.True(CSerialize.DeserializeFromFile(xml, SerializeType.XML, ref read));
            Assert.Equal(NotWrittenCode, read.Info.ErrorInfo.ErrorCode);

            var blank = Path.Combine(dir, "blank.xml");
            read = null;
            Assert.True(CSerialize.SerializeToFile(blank, SerializeType.XML_WITH_BLANK, written));
            Assert.True(CSerialize.DeserializeFromFile(blank, SerializeType.XML_WITH_BLANK, ref read));
            Assert.Equal(NotWrittenCode, read.Info.ErrorInfo.ErrorCode);

            // Well-formed XML of another root does not map to AppResults.
            File.WriteAllText(xml, "<Settings />");
            Assert.False(CSerialize.DeserializeFromFile(xml, SerializeType.XML, ref read));
        }
    }
}
