using System;
using System.Linq;
using System.Text;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    public class ASCTests
    {
        /// <summary>
        /// The identity frame, an ASC5 and an ASC6 record and a command answer in one read: the
        /// registry names ASC and the serial; both records carry it and their fields; the answer's
        /// text reaches the host. A command goes out at once as ASCII with CR LF.
        /// </summary>
        [Fact]
        public void IdentityAsc5Asc6AndAnswerFramesAreDecodedAndCommandsGoOutAtOnce()
        {
            byte[] ident = Bytes((ushort)0, (byte)0x42, (byte)3, "356000000000001", Zeros(47));
            byte[] asc5 = Bytes((ushort)0, (byte)0x42, (byte)1, Zeros(4), (ushort)0x0101, Zeros(4),
                Zeros(10), (ushort)1500,                          // ai6..ai2, ai1 (mV)
                (byte)0x01, (ushort)12500, (ushort)4100, (byte)0, // do, extpwr, intpwr, valid
                9 * 3600 + 30 * 60 + 5, 150324,                  // seconds of the day, ddmmyy
                55.75f, 37.625f, 150.4f, 60.6f, 90.2f, 1.5f, (byte)0x53, (byte)0);
            byte[] asc6 = Bytes((ushort)0, (byte)42, (byte)0x84, Zeros(3), (ushort)0x0800,
                55.5f, 37.5f, (ushort)1805, (ushort)605, (byte)0, (ushort)120, (byte)20, (byte)0x45,
                1710495065u, (ushort)12000, (ushort)3900,
                Zeros(2), (byte)0x02, (byte)0x81,                 // block 0x04: do, di
                123456u);                                         // block 0x80: distance
            byte[] answer = Bytes((ushort)0, (byte)0x84, "OUT1=1", Zeros(126));

            var host = new DecoderHost("ASC");
            Assert.Equal("ASC 356000000000001", host.Identify(ident));
            host.Feed(Bytes(ident, asc5, asc6, answer));

            Assert.Equal(2, host.Records.Count);
            MTInfo a = host.Records[0], b = host.Records[1];
            Assert.All(host.Records, r => Assert.Equal("356000000000001", r.IMEI));
            Assert.Equal(new DateTime(2024, 3, 15, 9, 30, 5), a.MTDate);
            Assert.Equal(new[] { 55.75, 37.625, 150, 61, 90, 8, 1.5, 4.1, 12.5, 1, 1.5, 1, 1, 0 },
                new[] { "lat", "lon", "alt", "speed", "angle", "sat", "hdop", "intpwr", "extpwr", "do1", "ai1", "restart", "di1", "di2" }.Select(k => V(a, k)));
            Assert.Equal(new DateTime(2024, 3, 15, 9, 31, 5), b.MTDate);
            Assert.Equal(new[] { 55.5, 37.5, 180.5, 60.5, 120, 9, 12, 3.9, 1, 1, 1, 1, 0, 123456 },
                new[] { "lat", "lon", "angle", "speed", "alt", "sat", "extpwr", "intpwr", "di21", "do2", "di1", "di8", "di2", "dist" }.Select(k => V(b, k)));
            Assert.EndsWith("OUT1=1", Assert.Single(host.Events));
            Assert.Empty(host.Answers);

            Assert.True(host.W.SendCommand(new Tmsg { Uid = 1, Message = "OUT1 ON" }));
            Assert.True(host.W.SendCommand(new Tmsg { Uid = 2, Message = "" }));
            Assert.Equal("OUT1 ON\r\n", Encoding.ASCII.GetString(Assert.Single(host.Answers)));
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

            var host = new DecoderHost("ASC");
            host.Feed(Bytes(ident, asc5));

            MTInfo a = Assert.Single(host.Records);
            Assert.Equal("12345678", a.IMEI);
            Assert.Equal(55.75, V(a, "lat"));
        }
    }
}
