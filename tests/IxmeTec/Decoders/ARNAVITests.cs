using System;
using System.Linq;
using System.Text;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    public class ARNAVITests
    {
        /// <summary>"$" + body + "*" + the XOR of the body in hex + CR LF.</summary>
        static byte[] Frame(string body, int spoil = 0)
        {
            byte x = 0;
            foreach (char c in body) x ^= (byte)c;
            return Encoding.ASCII.GetBytes("$" + body + "*" + ((byte)(x + spoil)).ToString("X2") + "\r\n");
        }

        /// <summary>
        /// A live V2 frame and a stored V5SD frame in one read become two records and one RCPTOK;
        /// a frame whose XOR does not match is dropped and not answered.
        /// </summary>
        [Fact]
        public void CheckedFramesAreRecordsAnsweredOnceAndABadChecksumIsDropped()
        {
            byte[] v2 = Frame("AV,V2,32768,12487,1250,410,-1,0,1,10,,,,7,093005,5545.1200N,03730.6000E,10,45,150324,SF");
            byte[] v5sd = Frame("AV,V5SD,32768,1,1710495065,,395,512,8,,,,,,250,,,,50,,XX");

            var host = new DecoderHost("ARNAVI");
            Assert.Equal("ARNAVI 32768", host.Identify(v2));
            host.Feed(Bytes(v2, v5sd));

            Assert.Equal(2, host.Records.Count);
            MTInfo a = host.Records[0], b = host.Records[1];
            Assert.Equal(new[] { "32768", "32768" }, new[] { a.IMEI, b.IMEI });
            Assert.Equal(new DateTime(2024, 3, 15, 9, 30, 5), a.MTDate);
            Assert.Equal(new[] { 55.752, 37.51, 18.52, 45, 7, 4.1, 12.5, 1, 1, 0, 1, 0, 1 },
                new[] { "lat", "lon", "speed", "angle", "sat", "intpwr", "extpwr", "di4", "di3", "di2", "di1", "state", "bb" }.Select(k => Math.Round(V(a, k), 6)));
            Assert.False(a.Sensors.ContainsKey("lls1"));
            Assert.Equal(new DateTime(2024, 3, 15, 9, 31, 5), b.MTDate);
            Assert.Equal(new[] { 3.95, 512, 1, 2.5, 25, 0 },
                new[] { "intpwr", "lls1", "di1", "ai1", "therm1", "bb" }.Select(k => V(b, k)));
            Assert.Equal("RCPTOK\r\n", Encoding.ASCII.GetString(Assert.Single(host.Answers)));

            host.Feed(Frame("AV,V2,32768,12487,1250,410,-1,0,1,10,,,,7,093105,5545.1200N,03730.6000E,10,45,150324,SF", spoil: 1));
            Assert.Equal(2, host.Records.Count);
            Assert.Single(host.Answers);
        }

        /// <summary>
        /// A read that begins with the tail of a frame cut off before it still names the device by
        /// the whole frame after it; a frame cut off by a new frame is dropped and the new frame is
        /// recorded and answered.
        /// </summary>
        [Fact]
        public void WholeFrameAfterACutFrameIsIdentifiedAndRecorded()
        {
            byte[] v2 = Frame("AV,V2,32768,12487,1250,410,-1,0,1,10,,,,7,093005,5545.1200N,03730.6000E,10,45,150324,SF");

            var host = new DecoderHost("ARNAVI");
            Assert.Equal("ARNAVI 32768", host.Identify(Bytes(v2.Skip(10).ToArray(), v2)));
            host.Feed(Bytes(v2.Take(40).ToArray(), v2));

            Assert.Equal(55.752, Math.Round(V(Assert.Single(host.Records), "lat"), 6));
            Assert.Equal("RCPTOK\r\n", Encoding.ASCII.GetString(Assert.Single(host.Answers)));
        }
    }
}
