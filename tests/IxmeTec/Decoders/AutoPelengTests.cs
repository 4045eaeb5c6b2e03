using System;
using System.Linq;
using System.Text;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    public class AutoPelengTests
    {
        /// <summary>
        /// A 17-field and a 15-field message (date YYMMDD) are records; a message with another
        /// field count is not. Autopeleng answers nothing.
        /// </summary>
        [Fact]
        public void MessagesWithFifteenOrSeventeenFieldsAreRecords()
        {
            byte[] messages = Encoding.ASCII.GetBytes(
                "#359346011070235,240315,093005,3,5117.52430,N,04549.8720,E,60,20,0067,2A,00120,E7,05,0A00,0097\r\n" +
                "#359346011070235,240315,093105,1,5117.52430,S,04549.8720,W,0,20,0067,2A,00120,E7,05\r\n");

            var host = new DecoderHost("Autopeleng");
            Assert.Equal("Autopeleng 359346011070235", host.Identify(messages));
            host.Feed(messages);

            Assert.Equal(2, host.Records.Count);
            MTInfo a = host.Records[0], b = host.Records[1];
            Assert.Equal(new[] { "359346011070235", "359346011070235" }, new[] { a.IMEI, b.IMEI });
            Assert.Equal(new DateTime(2024, 3, 15, 9, 30, 5), a.MTDate);
            Assert.Equal(new[] { 51.292072, 45.8312, 60, 5, 3.2, 1.03, 1, 0, 1, 0, 1, 0, 120, -25, 5, 10, 1.51 },
                new[] { "lat", "lon", "speed", "sat", "extpwr", "a1", "di1", "di2", "di4", "di5", "di6", "do2", "freq1", "therm", "cnt1", "cnt2", "a2" }.Select(k => Math.Round(V(a, k), 6)));
            Assert.Equal(new DateTime(2024, 3, 15, 9, 31, 5), b.MTDate);
            Assert.Equal(new[] { -51.292072, -45.8312, 0 }, new[] { "lat", "lon", "sat" }.Select(k => Math.Round(V(b, k), 6)));
            Assert.False(b.Sensors.ContainsKey("cnt2"));

            host.Feed(Encoding.ASCII.GetBytes("#359346011070235,240315,093205,3,5117.52430,N,04549.8720,E,60,20,0067,2A,00120,E7,05,0A00\r\n"));
            Assert.Equal(2, host.Records.Count);
            Assert.Empty(host.Answers);
        }

        /// <summary>
        /// A whole message of another field count (the 20-field form ending in ###) is dropped and
        /// the next one is read; a longitude with a leading space is read as without it.
        /// </summary>
        [Fact]
        public void OtherFieldCountIsDroppedAndLongitudeMayLeadWithASpace()
        {
            var host = new DecoderHost("Autopeleng");
            host.Feed("#359346011070235,130726,101124,3,5117.52430,N, 04549.8720,E,  0,20,0000000000000001,2A,00000,18,E7,0000,0067,0097,0000,###\r\n" +
                "#359346011070235,240315,093105,3,5117.52430,N, 04549.8720,E,  0,20,0067,2A,00120,E7,05\r\n");

            MTInfo m = Assert.Single(host.Records);
            Assert.Equal(new DateTime(2024, 3, 15, 9, 31, 5), m.MTDate);
            Assert.Equal(new[] { 51.292072, 45.8312 }, new[] { "lat", "lon" }.Select(k => Math.Round(V(m, k), 6)));
        }
    }
}
