using System;
using System.Linq;
using System.Text;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    public class ADMTests
    {
        /// <summary>
        /// ADM shares its identity frame with ASC, which the registry tries first; checkProtocols
        /// lists ADM too. One read with the identity frame, an ASC5 record, a FLEX record with its
        /// analog and fuel blocks and a command answer; then a photo in two reads, ended by the
        /// device's end frame, whose time is answered; a command goes out at once.
        /// </summary>
        [Fact]
        public void RecordsAnswersPhotoInPiecesAndCommand()
        {
            byte[] ident = Bytes((ushort)0, (byte)0x42, (byte)3, "862000000000002", Zeros(47));
            byte[] asc5 = Bytes((ushort)0, (byte)0x42, (byte)1, Zeros(28),
                9 * 3600 + 30 * 60 + 5, 150324, 55.75f, 37.625f, 0f, 60.6f, 0f, 0f, (byte)0x53, (byte)0);
            byte[] flex = Bytes((ushort)0, (byte)55, (byte)0x28, Zeros(3), (ushort)0x0001,
                55.5f, 37.5f, (ushort)1805, (ushort)605, (byte)0, (ushort)120, (byte)15, (byte)0x45,
                1710495065u, (ushort)12000, (ushort)3900,
                (ushort)1234, (ushort)5000, Zeros(8),             // block 0x08: ai1..ai6
                (ushort)800, Zeros(4), (byte)0xFB, (byte)20, (byte)0); // block 0x20: lls1..3, therm1..3
            byte[] answer = Bytes((ushort)0, (byte)0x84, "OUT1=1 OUT2=0", Zeros(116));

            var host = new DecoderHost("ADM");
            Assert.Contains(host.Registry.checkProtocols(ident, ident.Length), p => p.Proto == "ADM" && p.IMEI == "862000000000002");
            host.Feed(Bytes(ident, asc5, flex, answer));

            Assert.Equal(2, host.Records.Count);
            MTInfo a = host.Records[0], b = host.Records[1];
            Assert.All(host.Records, r => Assert.Equal("862000000000002", r.IMEI));
            Assert.Equal(new DateTime(2024, 3, 15, 9, 30, 5), a.MTDate);
            Assert.Equal(new[] { 55.75, 37.625, 61, 8 }, new[] { "lat", "lon", "speed", "sat" }.Select(k => V(a, k)));
            Assert.Equal(new DateTime(2024, 3, 15, 9, 31, 5), b.MTDate);
            Assert.Equal(new[] { 55.5, 37.5, 180.5, 60.5, 120, 9, 1.5, 12, 3.9, 1, 1.234, 1234, 5, 800, 800, -5, 20 },
                new[] { "lat", "lon", "angle", "speed", "alt", "sat", "hdop", "extpwr", "intpwr", "restart", "ai1", "rfid4", "ai2", "lls1", "rfid1", "therm1", "therm2" }.Select(k => V(b, k)));
            Assert.Equal("text \u0084OUT1=1 OUT2=0", Assert.Single(host.Events));

            host.Events.Clear();
            byte[] begin = Bytes((ushort)0, (byte)0x10, (byte)0x0A, (byte)0, (ushort)0, (byte)0x01, 1710495005u, 10u);
            byte[] end = Bytes((ushort)0, (byte)0x10, (byte)0x0A, (byte)1, Zeros(3), 1710495005u, 0u);
            host.Feed(Bytes(begin, new byte[] { 0xAA, 0xBB, 0xCC, 0xDD }));
            host.Feed(Bytes(new byte[] { 0xEE, 0xFF, 0x00, 0x11, 0x22, 0x33 }, end));
            Assert.Equal(3, host.Events.Count);
            Assert.Matches(@"^new 7_01\.jpg\S* 2024-03-15 09:30:05 10$", host.Events[0]);
            Assert.Matches(@"^append 7_01\.jpg\S* 0 AA-BB-CC-DD$", host.Events[1]);
            Assert.Matches(@"^append 7_01\.jpg\S* 4 EE-FF-00-11-22-33$", host.Events[2]);
            Assert.Equal("1710495005", Encoding.ASCII.GetString(Assert.Single(host.Answers)));

            Assert.True(host.W.SendCommand(new Tmsg { Uid = 1, Message = "OUT1 ON" }));
            Assert.Equal("OUT1 ON\r\n", Encoding.ASCII.GetString(host.Answers.Last()));
            Assert.Equal("sent OUT1 ON", host.Events.Last());
            Assert.True(host.W.CanSendCommand());
        }

        /// <summary>
        /// An identity frame whose serial is shorter than its field and padded with zeros: the
        /// serial ends at the padding and the record after the frame is still read.
        /// </summary>
        [Fact]
        public void SerialEndsAtItsPaddingAndTheNextFrameIsRead()
        {
            byte[] ident = Bytes((ushort)0, (byte)0x42, (byte)3, "12345678", Zeros(7), Zeros(47));
            byte[] asc5 = Bytes((ushort)0, (byte)0x42, (byte)1, Zeros(28),
                9 * 3600 + 30 * 60 + 5, 150324, 55.75f, 37.625f, 0f, 0f, 0f, 0f, (byte)0, (byte)0);

            var host = new DecoderHost("ADM");
            host.Feed(Bytes(ident, asc5));

            MTInfo a = Assert.Single(host.Records);
            Assert.Equal("12345678", a.IMEI);
            Assert.Equal(55.75, V(a, "lat"));
        }
    }
}
