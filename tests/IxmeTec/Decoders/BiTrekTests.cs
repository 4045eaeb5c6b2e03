/*
 * Runs the BiTrek worker through DecoderHost on a handshake and on codec-8 and codec-7 batches,
 * some of them split across reads. The tests check that nothing is stored until a batch is whole
 * and that records come out oldest first with their sensors. They also check that the handshake is
 * answered 01 and each batch with its record count in four big-endian bytes.
 */
using System;
using System.Linq;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    public class BiTrekTests
    {
        /// <summary>Four zero bytes, the 32-bit big-endian length of data, data, a 4-byte trailer.</summary>
        static byte[] Batch(params object[] data)
        {
            byte[] d = Bytes(data);
            // The length counts only the data, so a 20-byte data part makes a 32-byte batch.
            return Bytes(Zeros(4), BE(d.Length), d, Zeros(4));
        }

        /// <summary>
        /// The handshake, which FM4 (tried first) shares, is answered with 01; a codec-8 batch is stored only once whole, oldest
        /// record first, and answered with its count; so is a codec-7 batch with its masks.
        /// </summary>
        [Fact]
        public void HandshakeAndBatchesOfBothCodecs()
        {
            byte[] hello = Bytes((byte)0, (byte)0x0F, "352094080000001");
            // The newest record comes first, 60000 ms after the other one. Longitude precedes
            // latitude in units of 1e-7 degree, so 376173000 gives 37.6173. The 1-, 2- and 4-byte
            // IO groups carry ids 01, 42 and C7, read as di1, extpwr (12500 gives 12.5) and dist.
            byte[] codec8 = Batch((byte)8, (byte)2,
                BE(1710495065000L), (byte)1, BE(376173000), BE(557558000), BE((short)150), BE((ushort)90), (byte)9, BE((ushort)60),
                (byte)0, (byte)3, (byte)1, (byte)0x01, (byte)1, (byte)1, (byte)0x42, BE((short)12500), (byte)1, (byte)0xC7, BE(123456), (byte)0,
                BE(1710495005000L), (byte)0, BE(376000000), BE(557000000), Zeros(7), Zeros(6),
                (byte)2);

            var host = new DecoderHost("BiTrek");
            // Identify would return only the first worker to match, so the BiTrek entry is looked
            // for in checkProtocols' full list.
            Assert.Contains(host.Registry.checkProtocols(hello, hello.Length), p => p.Proto == "BiTrek" && p.IMEI == "352094080000001");
            byte[] first = Bytes(hello, codec8);
            // This is all but the last four bytes, so the batch is incomplete and nothing may be
            // stored yet.
            host.Feed(first.Take(first.Length - 4).ToArray());
            Assert.Empty(host.Records);
            host.Feed(first.Skip(first.Length - 4).ToArray());

            Assert.Equal(2, host.Records.Count);
            MTInfo a = host.Records[0], b = host.Records[1];
            Assert.All(host.Records, r => Assert.Equal("352094080000001", r.IMEI));
            Assert.Equal(new DateTime(2024, 3, 15, 9, 30, 5), a.MTDate);
            Assert.Equal(new DateTime(2024, 3, 15, 9, 31, 5), b.MTDate);
            Assert.Equal(new[] { 55.7, 37.6 }, new[] { V(a, "lat"), V(a, "lon") });
            Assert.Equal(new[] { 1, 55.7558, 37.6173, 150, 90, 9, 60, 1, 12.5, 123456 },
                new[] { "act", "lat", "lon", "alt", "angle", "sat", "speed", "di1", "extpwr", "dist" }.Select(k => V(b, k)));
            Assert.Equal(new[] { new byte[] { 1 }, new byte[] { 0, 0, 0, 2 } }, host.Answers);

            DateTime t1 = DateTime.UtcNow.Date.AddDays(-1).AddHours(9), t0 = t1.AddMinutes(-1);
            uint s1 = (uint)(t1 - new DateTime(2007, 1, 1)).TotalSeconds, s0 = s1 - 60;
            // Priority 2 sits in the top two bits of the newer record's time, and its angle byte
            // 64 of 256 steps gives 90 degrees. The older record carries only coordinates.
            host.Feed(Batch((byte)7, (byte)2,
                BE((2u << 30) | s1), (byte)0x07, (byte)0x7D, BE(55.75f), BE(37.625f), (byte)64, (byte)60, (byte)9, Zeros(4), (byte)31,
                (byte)1, (byte)1, (byte)87, (byte)1, (byte)20, BE((ushort)15),
                BE(s0), (byte)0x01, (byte)0x01, BE(55.5f), BE(37.5f),
                (byte)2));

            Assert.Equal(4, host.Records.Count);
            MTInfo c = host.Records[2], d = host.Records[3];
            Assert.Equal(new[] { t0, t1 }, new[] { c.MTDate, d.MTDate });
            Assert.Equal(new[] { 0, 0, 55.5, 37.5 }, new[] { "act", "sos", "lat", "lon" }.Select(k => V(c, k)));
            Assert.Equal(new[] { 2, 1, 55.75, 37.625, 90, 60, 9, 100, 87, 1.5 },
                new[] { "act", "sos", "lat", "lon", "angle", "speed", "sat", "gsm", "bat", "hdop" }.Select(k => V(d, k)));
            Assert.Equal(new byte[] { 0, 0, 0, 2 }, host.Answers.Last());
        }

        /// <summary>A batch whose first bytes end a segment after the handshake is kept until the rest comes.</summary>
        [Fact]
        public void BatchBeginningAfterHandshakeWaitsForItsRest()
        {
            byte[] batch = Batch((byte)8, (byte)1, BE(1710495005000L), (byte)0, BE(376000000), BE(557000000), Zeros(7), Zeros(6), (byte)1);
            var host = new DecoderHost("BiTrek");
            // The 10 batch bytes are its zero header, length, codec and count, so every record
            // arrives in the second read.
            host.Feed(Bytes((byte)0, (byte)0x0F, "352094080000001", batch.Take(10).ToArray()));
            host.Feed(batch.Skip(10).ToArray());

            Assert.Equal(new DateTime(2024, 3, 15, 9, 30, 5), Assert.Single(host.Records).MTDate);
            Assert.Equal(new[] { new byte[] { 1 }, new byte[] { 0, 0, 0, 1 } }, host.Answers);
        }
    }
}
