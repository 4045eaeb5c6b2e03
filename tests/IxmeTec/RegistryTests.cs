/*
 * Exercises SupportedProtocols. After InitializeProtocols, it returns the IMEI a recognised frame
 * carries together with the worker that recognised it. getProtocol makes a new worker on each
 * call. A plug-in compiled at run time into a Protocols folder beside the IxmeTec assembly is
 * found both by name and when identifying data. The plug-in test creates that folder and deletes
 * it with its contents in finally, so later SupportedProtocols instances can't load the plug-in.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Text;
using IxmeTec;
using Microsoft.CSharp;
using Xunit;

namespace Tests.IxmeTec
{
    /// <summary>SupportedProtocols identifies a frame, hands out workers, loads plug-ins.</summary>
    public class RegistryTests
    {
        [Fact]
        public void IdentifiesAFrameAndHandsOutAFreshWorkerByName()
        {
            var sp = new SupportedProtocols();
            sp.InitializeProtocols();
            byte[] frame = DT20Tests.Frame(123456, 1700000000);

            Tworker proto;
            // checkProtocol returns the IMEI as a string and hands out the matching worker through
            // proto; checkProtocols lists every match, here exactly one.
            Assert.Equal("123456", sp.checkProtocol(frame, frame.Length, out proto));
            Assert.Equal("DT20", proto.Name);
            var found = Assert.Single(sp.checkProtocols(frame, frame.Length));
            Assert.Equal("DT20", found.Proto);

            Tworker w1 = sp.getProtocol("DT20"), w2 = sp.getProtocol("DT20");
            Assert.IsType<DT20>(w1);
            // Each getProtocol call makes a distinct worker, also distinct from the one
            // checkProtocol gave. An unknown name gives null rather than throwing.
            Assert.NotSame(w1, w2);
            Assert.NotSame(proto, w1);
            Assert.Null(sp.getProtocol("NoSuchProtocol"));

            byte[] noise = Encoding.ASCII.GetBytes("hello, nobody speaks this");
            sp.checkProtocol(noise, noise.Length, out proto);
            // Data no worker accepts still yields a worker, a plain Tworker rather than null.
            Assert.Equal(typeof(Tworker), proto.GetType());
        }

        /// <summary>
        /// The plug-in must be the class Protocols.Protocol deriving from Tworker. It accepts data
        /// longer than four bytes that begins with "PLUG" and reports the IMEI "77".
        /// </summary>
        const string PluginSource = @"
namespace Protocols
{
    public class Protocol : IxmeTec.Tworker
    {
        public Protocol() { Name = ""TestPlug""; }
        public override IxmeTec.Tworker getNew() { return new Protocol(); }
        public override bool checkProtocol(byte[] data, int len, out string _IMEI)
        {
            _IMEI = ""77"";
            return len > 4 && data[0] == (byte)'P' && data[1] == (byte)'L' && data[2] == (byte)'U' && data[3] == (byte)'G';
        }
    }
}";

        [Fact]
        public void LoadsAPluginFromTheProtocolsFolder()
        {
            string ixme = typeof(Tworker).Assembly.Location;
            string folder = Path.Combine(Path.GetDirectoryName(ixme), "Protocols");
            string dll = Path.Combine(folder, "TestPlug.dll");
            Directory.CreateDirectory(folder);
            try
            {
                // Compiled against the IxmeTec assembly under a .tmp name and moved to
                // TestPlug.dll only after compiling succeeded, so a failed build never sits in the
                // folder under the .dll name.
                var options = new CompilerParameters(new[] { ixme }, dll + ".tmp");
                var result = new CSharpCodeProvider().CompileAssemblyFromSource(options, PluginSource);
                // On failure the compiler output becomes the assertion message.
                Assert.False(result.Errors.HasErrors, string.Join("\n", result.Output.Cast<string>()));
                File.Move(dll + ".tmp", dll);

                // A fresh SupportedProtocols finds the plug-in by name even without
                // InitializeProtocols.
                Tworker byName = new SupportedProtocols().getProtocol("TestPlug");
                Assert.Equal("Protocols.Protocol", byName.GetType().FullName);

                var sp = new SupportedProtocols();
                // InitializeProtocols's result names the plug-in, and checkProtocol then routes
                // "PLUG" data to it.
                Assert.Contains("TestPlug", sp.InitializeProtocols());
                byte[] data = Encoding.ASCII.GetBytes("PLUG data");
                Tworker proto;
                Assert.Equal("77", sp.checkProtocol(data, data.Length, out proto));
                Assert.Equal("TestPlug", proto.Name);
            }
            finally { Directory.Delete(folder, true); }
        }
    }
}
