using System;
using System.Linq;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;
using static Tests.IxmeTec.Decoders.FM4Tests;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>Teltonika-FM1: the FM4 login and codec 8 batches, coordinates in two's complement.</summary>
    public class FM1Tests
    {
        [Fact]
        public void DecodesACodec8BatchSplitOverTwoReadsOldestFirstAndAnswersTheCount()
        {
            var h = new DecoderHost("Teltonika-FM1");
            // FM4 (first, so checkProtocol's pick) and others read the same login; FM1 is listed with the IMEI
            Assert.Contains("Teltonika-FM1 " + Imei, h.Registry.checkProtocols(Login, Login.Length).Select(p => p.Proto + " " + p.IMEI));
            // R2 a minute older, south and west: lon -37.625, lat -55.75
            byte[] batch = Batch(8, R1, "0000018F861147A4 00 E992E170 DEC539A0 FFCE 0000 03 0000 00 00 00 00 00 00");

            h.Feed(H(Login, batch.Take(60).ToArray()));
            Assert.Empty(h.Records);
            h.Feed(batch.Skip(60).ToArray());

            Assert.Equal(2, h.Records.Count);
            MTInfo old = h.Records[0], a = h.Records[1];
            Assert.All(h.Records, r => Assert.Equal(Imei, r.IMEI));
            Assert.Equal(new DateTime(2024, 5, 17, 10, 20, 30), old.MTDate);
            Assert.Equal(new[] { -55.75, -37.625, -50, 3 }, new[] { "lat", "lon", "alt", "sat" }.Select(k => V(old, k)));
            Assert.Equal(new DateTime(2024, 5, 17, 10, 21, 30), a.MTDate);
            Assert.Equal(new[] { 55.75, 37.625, 150, 90, 7, 60, 1, 1, 80, 12.6, 21.5, 123456, 123456789012, 0 },
                new[] { "lat", "lon", "alt", "angle", "sat", "speed", "act", "di1", "gsm", "extpwr", "therm1", "dist", "rfid", "shake_lvl" }
                .Select(k => V(a, k)));
            Assert.Equal(new[] { "01", "00 00 00 02" }, h.Answers.Select(Hex));
        }

        /// <summary>
        /// Reads that end inside the login, inside a batch's first 16 bytes and just before its
        /// last 12 bytes wait for the rest; a codec 7 batch before it is stepped over.
        /// </summary>
        [Fact]
        public void PartsOfTheLoginAndOfABatchWaitAndAnotherCodecIsSteppedOver()
        {
            var h = new DecoderHost("Teltonika-FM1");
            byte[] other = Batch(7, R2), all = H(Login, other, Batch(8, R2, R1));
            int[] cuts = { 0, 10, Login.Length + other.Length + 10, all.Length - 12, all.Length };
            for (int i = 1; i < cuts.Length; i++) h.Feed(all.Skip(cuts[i - 1]).Take(cuts[i] - cuts[i - 1]).ToArray());

            Assert.Equal(2, h.Records.Count);
            Assert.All(h.Records, r => Assert.Equal(Imei, r.IMEI));
            Assert.Equal(123456789012, V(h.Records[1], "rfid"));
            Assert.Equal(new[] { "01", "00 00 00 02" }, h.Answers.Select(Hex));
        }
    }
}
