using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>
    /// Teltonika-FM4: login 00 0F + IMEI answered 01; batches 00000000, length, codec 8 or 7,
    /// records, count, CRC; answered with the count.
    /// </summary>
    public class FM4Tests
    {
        internal const string Imei = "356307042441013";
        internal static readonly byte[] Login = H("000F", Encoding.ASCII.GetBytes(Imei));

        /// <summary>
        /// Codec 8: 10:21:30.500, priority 1, lon 37.625, lat 55.75, alt 150, angle 90, sat 7,
        /// speed 60; IO di1 1, gsm 4; extpwr 12600, therm1 215; dist 123456; rfid 123456789012.
        /// </summary>
        internal const string R1 = "0000018F86123204 01 166D1E90 213AC660 0096 005A 07 003C 00 06"
            + " 02 0101 1504 02 423138 4800D7 01 C70001E240 01 4E0000001CBE991A14";

        /// <summary>A minute older, south and west as FM4 reads them (top bit), alt -50, sat 3, no IO.</summary>
        internal const string R2 = "0000018F861147A4 00 966D1E90 A13AC660 FFCE 0000 03 0000 00 00 00 00 00 00";

        /// <summary>Header, codec, count, records, count again, CRC over codec..count in the tail's last two bytes.</summary>
        internal static byte[] Batch(byte codec, params string[] records)
        {
            byte[] body = H(new[] { new[] { codec, (byte)records.Length } }.Concat(records.Select(r => H(r)))
                .Concat(new[] { new[] { (byte)records.Length } }).ToArray<object>());
            ushort crc = CRC.CRC_16_ModbusTeltonika(body, 0, body.Length);
            return H("00000000", Enumerable.Reverse(BitConverter.GetBytes(body.Length)).ToArray(), body, "0000", new[] { (byte)(crc >> 8), (byte)crc });
        }

        /// <summary>Codec 7: priority 2, a day ago, GPS block (lat, lon floats, speed 60, sat 7), IO 221 = 05.</summary>
        static string R7(DateTime t)
        {
            return ((uint)(t - new DateTime(2007, 1, 1)).TotalSeconds | 0x80000000).ToString("X8") + " 03 19 425F0000 42168000 3C 07 01 DD05";
        }

        [Fact]
        public void DecodesCodec8AndCodec7BatchesOldestFirstAndAnswersTheCount()
        {
            var h = new DecoderHost("Teltonika-FM4");
            Assert.Equal("Teltonika-FM4 " + Imei, h.Identify(Login));
            h.Feed(H(Login, Batch(8, R1, R2)));     // login and batch in one read, newest record first
            DateTime day = DateTime.UtcNow.Date.AddDays(-1);
            h.Feed(Batch(7, R7(day)));

            Assert.Equal(3, h.Records.Count);
            MTInfo old = h.Records[0], a = h.Records[1], c = h.Records[2];
            Assert.All(h.Records, r => Assert.Equal(Imei, r.IMEI));
            Assert.Equal(new DateTime(2024, 5, 17, 10, 20, 30), old.MTDate);
            Assert.Equal(new[] { -55.75, -37.625, -50, 3, 0 }, new[] { "lat", "lon", "alt", "sat", "act" }.Select(k => V(old, k)));
            Assert.Equal(new DateTime(2024, 5, 17, 10, 21, 30), a.MTDate);
            Assert.Equal(new[] { 55.75, 37.625, 150, 90, 7, 60, 1, 1, 80, 12.6, 21.5, 123456, 123456789012, 0 },
                new[] { "lat", "lon", "alt", "angle", "sat", "speed", "act", "di1", "gsm", "extpwr", "therm1", "dist", "rfid", "shake_lvl" }
                .Select(k => V(a, k)));
            Assert.Equal(day, c.MTDate);
            Assert.Equal(new[] { 55.75, 37.625, 60, 7, 2, 1, 1, 0, 1 },
                new[] { "lat", "lon", "speed", "sat", "act", "sos", "di1", "di2", "di3" }.Select(k => V(c, k)));
            Assert.Equal(new[] { "01", "00 00 00 02", "00 00 00 01" }, h.Answers.Select(Hex));
        }

        [Fact]
        public void BadCrcDropsTheReadAndStaleCodec7RecordIsAnsweredNotStored()
        {
            var h = new DecoderHost("Teltonika-FM4");
            h.Identify(Login);
            byte[] bad = Batch(8, R2);
            bad[bad.Length - 1] ^= 1;
            h.Feed(H(bad, Batch(8, R2)));            // the good batch behind it goes too
            Assert.Empty(h.Answers);
            h.Feed(Batch(7, R7(new DateTime(2007, 1, 2))));
            Assert.Empty(h.Records);
            Assert.Equal("00 00 00 01", Hex(Assert.Single(h.Answers)));
        }

        /// <summary>
        /// Reads that end inside the login and inside a batch's first 16 bytes wait for the rest;
        /// a codec 12 frame (a command's answer) before the batch is stepped over.
        /// </summary>
        [Fact]
        public void PartsOfTheLoginAndOfABatchWaitAndAnotherCodecIsSteppedOver()
        {
            var h = new DecoderHost("Teltonika-FM4");
            byte[] other = Batch(12, "06 00000004 4F4B2121"), all = H(Login, other, Batch(8, R1, R2));
            int[] cuts = { 0, 10, Login.Length + other.Length + 10, all.Length };
            for (int i = 1; i < cuts.Length; i++) h.Feed(all.Skip(cuts[i - 1]).Take(cuts[i] - cuts[i - 1]).ToArray());

            Assert.Equal(2, h.Records.Count);
            Assert.All(h.Records, r => Assert.Equal(Imei, r.IMEI));
            Assert.Equal(new[] { "01", "00 00 00 02" }, h.Answers.Select(Hex));
        }

        /// <summary>getFirstMessage and getMessage decode back in a second worker; its answers confirm them.</summary>
        [Fact]
        public void EncodedRecordsDecodeBackAndTheAnswersConfirmThem()
        {
            var fix = new MTInfo { IMEI = Imei, MTDate = new DateTime(2024, 5, 17, 10, 20, 30) };
            var keys = new[] { "lat", "lon", "alt", "angle", "speed", "sat", "gsm", "extpwr", "intpwr", "ai1", "di1", "di2", "therm1",
                "dist", "cnt1", "lls1", "can_rpm", "rfid", "shake_lvl" };
            var vals = new[] { 55.75, -37.625, 150, 90, 60, 7, 80, 12.5, 4.25, 1.5, 1, 0, 21.5, 123456, 300, 528, 1500, 123456789012, 3 };
            for (int i = 0; i < keys.Length; i++) fix.addSensor(keys[i], vals[i]);
            var nofix = new MTInfo { IMEI = Imei, MTDate = fix.MTDate.AddMinutes(1) };
            foreach (var kv in new Dictionary<string, double> { { "lat", 55.5 }, { "lon", 37.5 }, { "speed", 40 }, { "angle", 45 }, { "sat", 3 } })
                nofix.addSensor(kv.Key, kv.Value);
            Tworker enc = new FM4();

            byte[] first = enc.getFirstMessage(Imei), msg = enc.getMessage(new List<MTInfo> { fix, nofix });
            var h = new DecoderHost("Teltonika-FM4");
            Assert.Equal("Teltonika-FM4 " + Imei, h.Identify(first));
            h.Feed(first);
            h.Feed(msg);

            Assert.Equal(2, h.Records.Count);
            Assert.Equal(fix.MTDate, h.Records[0].MTDate);
            Assert.Equal(vals, keys.Select(k => V(h.Records[0], k)));
            Assert.Equal(nofix.MTDate, h.Records[1].MTDate);
            Assert.Equal(new[] { 55.5, 37.5, 0, 0, 0 }, new[] { "lat", "lon", "speed", "angle", "sat" }.Select(k => V(h.Records[1], k)));
            Assert.Equal(new[] { "01", "00 00 00 02" }, h.Answers.Select(Hex));
            Assert.All(h.Answers, x => Assert.True(enc.checkMessageAnswer(x, x.Length)));
            Assert.False(enc.checkMessageAnswer(H("00000003"), 4));
        }
    }
}
