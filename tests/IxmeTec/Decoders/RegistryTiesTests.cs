/*
 * Tests SupportedProtocols from two sides. After a full InitializeProtocols, checkProtocols on a
 * frame must return every protocol whose sniffer accepts it, with the identifier each one reads,
 * in registration order. InitializeProtocols with one display name must register only the class
 * behind that name, which is then found again by the Name of a fresh instance.
 */
using System;
using System.Linq;
using System.Text;
using IxmeTec;
using Xunit;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>The registry as a whole: every sniffer that accepts a frame is listed; each display name registers its class.</summary>
    public class RegistryTiesTests
    {
        [Fact]
        public void CheckProtocolsListsEveryProtocolWhoseSnifferAcceptsTheFrame()
        {
            var sp = new SupportedProtocols();
            sp.InitializeProtocols();
            // Flattens each match to "Proto IMEI" so a whole result compares as one string array;
            // the frame's full length is passed as the count of bytes to sniff.
            Func<byte[], string[]> found = f => sp.checkProtocols(f, f.Length).Select(p => p.Proto + " " + p.IMEI).ToArray();

            Assert.Equal(new[] { "GOSAFE 865112022009726" },
                found(Encoding.ASCII.GetBytes("*GS02,865112022009726,gps:311224080100;A;N5545.0746;E03737.1054;12.5;90.5#")));
            Assert.Equal(new[] { "TK-102 359587010124900" }, found(Encoding.ASCII.GetBytes("##,imei:359587010124900,A;")));
            // the Teltonika handshake is also Novacom's and BiTrek's, listed in registration order
            byte[] hello = new byte[] { 0, 0x0F }.Concat(Encoding.ASCII.GetBytes("123456789012345")).ToArray();
            // The handshake is a two-byte length, 0x000F = 15 read high byte first, then 15 ASCII
            // digits; all four matching protocols read the same identifier from it.
            Assert.Equal(new[] { "Teltonika-FM4", "Teltonika-FM1", "Novacom", "BiTrek" }.Select(n => n + " 123456789012345"), found(hello));
        }

        [Theory]
        [InlineData("ZENREREX-300", typeof(Zenrerex_V2))]
        [InlineData("ZENREREX-111", typeof(Zenrerex_v3_2))]
        [InlineData("TR-203", typeof(TR203))]
        [InlineData("ASC", typeof(ASC))]
        [InlineData("ADM", typeof(ADM))]
        [InlineData("Teltonika-FM4", typeof(FM4))]
        [InlineData("Teltonika-FM1", typeof(FM1))]
        [InlineData("Autopeleng", typeof(AutoPeleng))]
        [InlineData("GOSAFE", typeof(GOSAFE))]
        [InlineData("AutoGraph", typeof(AutoGraph))]
        [InlineData("GalileoSky", typeof(GalileoSky))]
        [InlineData("Granit", typeof(Granit))]
        [InlineData("IntelliTrac-A1", typeof(IntelliTracA1))]
        [InlineData("STATT", typeof(STATT))]
        [InlineData("DT20", typeof(DT20))]
        [InlineData("AVL", typeof(AVL))]
        [InlineData("TK-102", typeof(TK102))]
        [InlineData("IntelliTrac-X", typeof(IntelliTracX))]
        [InlineData("ShtrihM", typeof(ShtrihM))]
        [InlineData("SkyWave", typeof(SkyWave))]
        [InlineData("GT20", typeof(GT20))]
        [InlineData("SkyAndroid", typeof(Sky203))]
        [InlineData("Novacom", typeof(Novacom))]
        [InlineData("ARNAVI", typeof(ARNAVI))]
        [InlineData("BiTrek", typeof(BiTrek))]
        [InlineData("Neotech-TR10", typeof(Neotech))]
        public void InitializeProtocolsByDisplayNameRegistersTheClassItNames(string display, Type type)
        {
            var sp = new SupportedProtocols();
            sp.InitializeProtocols(display);
            // Looks the class up by the Name of a fresh instance rather than by the display name
            // passed to InitializeProtocols.
            string name = ((Tworker)Activator.CreateInstance(type)).Name;
            Assert.IsType(type, sp.getProtocol(name));
            // A second, different protocol must be absent, which shows that only the named class
            // was registered; GOSAFE is the probe except when GOSAFE itself is under test, where
            // DT20 takes its place.
            Assert.Null(sp.getProtocol(type == typeof(GOSAFE) ? "DT20" : "GOSAFE"));
        }
    }
}
