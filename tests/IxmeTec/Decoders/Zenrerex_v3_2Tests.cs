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
    /// ZENREREX-111: DA frames of sections (0x02 with AA 55 trailer, 0x04 with CRC_16), answered
    /// "#" + packet number; commands ride on the answer; "CMD@..#" texts from the terminal.
    /// </summary>
    public class Zenrerex_v3_2Tests
    {
        /// <summary>
        /// 0x02, type 93 with the IMEI; 1F: date 17.05.24 10:20:30, intpwr 4.15, extpwr 12.60;
        /// 2F: fix, lat 55°45.1234', lon 37°36.5678', speed 60.5, angle 180.5, alt 150, sat 7,
        /// vissat 9; 4F: di3 di1; packet 11. Zenrerex_v3_1_obsolete reads the same frame.
        /// </summary>
        internal const string F02 = "DA 02 0B 00 3A 5D 0351234567890123 1F 0D 16 170524 102030 52 0415 62 1260"
            + " 2F 14 23 41 00 55 45 1234 00 37 36 5678 0605 1805 047E E7 C9 4F 02 11 05 AA 55 11";

        /// <summary>0x04, type 90; 1F: date 17.05.24 10:21:30; 3F: gsm 31; CRC; packet 12.</summary>
        internal static byte[] F04() { return WithCrc(H("DA 04 0B 00 15 5A 1F 07 16 170524 102130 3F 01 DF 0000 12")); }

        /// <summary>CRC_16 over the frame but its last byte, the CRC slot zero, stored low byte first.</summary>
        internal static byte[] WithCrc(byte[] f)
        {
            ushort c = CRC.CRC_16(f, 0, f.Length - 1);
            f[f.Length - 3] = (byte)c;
            f[f.Length - 2] = (byte)(c >> 8);
            return f;
        }

        [Fact]
        public void DecodesBothFrameKindsAndTextAndSendsTheCommandWithTheAnswer()
        {
            var h = new DecoderHost("ZENREREX-111");
            Assert.Equal("ZENREREX-111 351234567890123", h.Identify(H(F02)));
            h.Feed(H(F02));
            Assert.True(h.W.SendCommand(new Tmsg { Uid = 1, Message = "OUT 1" }));
            Assert.False(h.W.CanSendCommand());
            h.Feed(F04());
            h.Feed(H("434D4440303024", Encoding.GetEncoding(1251).GetBytes("Выход 1 вкл#")));

            Assert.Equal(2, h.Records.Count);
            MTInfo a = h.Records[0], b = h.Records[1];
            Assert.All(h.Records, r => Assert.Equal("351234567890123", r.IMEI));
            Assert.Equal(new DateTime(2024, 5, 17, 10, 20, 30), a.MTDate);
            Assert.Equal(55 + 45.1234 / 60, V(a, "lat"), 9);
            Assert.Equal(37 + 36.5678 / 60, V(a, "lon"), 9);
            Assert.Equal(new[] { 0, 4.15, 12.6, 60.5, 180.5, 150, 7, 9, 1, 0, 1 },
                new[] { "bb", "intpwr", "extpwr", "speed", "angle", "alt", "sat", "vissat", "di1", "di2", "di3" }.Select(k => V(a, k)));
            Assert.Equal(new DateTime(2024, 5, 17, 10, 21, 30), b.MTDate);
            Assert.Equal(new[] { 0.0, 100, 0 }, new[] { "bb", "gsm", "sat" }.Select(k => V(b, k)));

            Assert.Equal(new[] { "23 11", "23 12 " + Hex(Encoding.ASCII.GetBytes("CMD@00$OUT 1#\0")) }, h.Answers.Select(Hex));
            Assert.Equal(new[] { "sent OUT 1", "text Выход 1 вкл" }, h.Events);
            Assert.True(h.W.CanSendCommand());
        }

        [Fact]
        public void BadTrailerOrCrcIsRefusedAndCancelledCommandStaysBack()
        {
            var h = new DecoderHost("ZENREREX-111");
            h.W.SendCommand(new Tmsg { Uid = 1, Message = "OUT 1" });
            Assert.True(h.W.CancelCommand());
            byte[] badTrailer = H(F02), badCrc = F04();
            badTrailer[badTrailer.Length - 2] = 0x56;
            badCrc[badCrc.Length - 3] ^= 1;

            h.Feed(badTrailer);
            h.Feed(badCrc);
            Assert.Empty(h.Records);
            h.Feed(F04());

            Assert.Single(h.Records);
            Assert.Equal(new[] { "21 21", "21 21", "23 12" }, h.Answers.Select(Hex));
            Assert.Empty(h.Events);
        }

        /// <summary>
        /// getMessage writes 0x04 frames (IMEI in the first; a south/west position in the gadget
        /// format, di16 in the inputs); a second worker decodes them, and its answer to the last
        /// frame is what checkMessageAnswer accepts.
        /// </summary>
        [Fact]
        public void EncodedRecordsDecodeBackAndTheLastAnswerConfirmsThem()
        {
            var fix = new MTInfo { IMEI = "351234567890123", MTDate = new DateTime(2024, 5, 17, 10, 20, 30) };
            var keys = new[] { "lat", "lon", "speed", "angle", "alt", "sat", "vissat", "dist", "state", "act", "intpwr", "extpwr",
                "gsm", "di1", "di2", "di3", "di16", "do1", "do2", "ai1", "therm1", "cnt1", "lls1", "rfid1" };
            var vals = new[] { -33.865, -70.65, 60, 90, 150, 7, 9, 12.5, 3, 2, 4.15, 12.6, 100, 1, 0, 1, 1, 1, 0, 12.34, 21, 300, 528, 123456 };
            for (int i = 0; i < keys.Length; i++) fix.addSensor(keys[i], vals[i]);
            var nofix = new MTInfo { IMEI = fix.IMEI, MTDate = fix.MTDate.AddMinutes(1) };
            nofix.addSensor("sat", 2);
            nofix.addSensor("bb", 1);
            Tworker enc = new Zenrerex_v3_2();

            byte[] msg = enc.getMessage(new List<MTInfo> { fix, nofix });
            var h = new DecoderHost("ZENREREX-111");
            Assert.Equal("ZENREREX-111 351234567890123", h.Identify(msg));
            h.Feed(msg);

            Assert.Equal(2, h.Records.Count);
            MTInfo a = h.Records[0], b = h.Records[1];
            Assert.Equal(fix.MTDate, a.MTDate);
            Assert.Equal(vals, keys.Select(k => Math.Round(V(a, k), 5)));
            Assert.Equal(0, V(a, "bb"));
            Assert.Equal(nofix.MTDate, b.MTDate);
            Assert.Equal(new[] { 1.0, 0 }, new[] { "bb", "sat" }.Select(k => V(b, k)));   // no fix: sat 0, no position
            Assert.False(b.Sensors.ContainsKey("lat"));
            Assert.Equal("351234567890123", b.IMEI);

            // the change of "bb" answers the first frame too; only the answer to the last confirms
            Assert.Equal(new[] { "23 00", "23 01" }, h.Answers.Select(Hex));
            Assert.Equal(new[] { false, true }, h.Answers.Select(x => enc.checkMessageAnswer(x, x.Length)));
        }

        /// <summary>
        /// The BCD position reads under a culture whose currency separator is not its number
        /// separator.
        /// </summary>
        [Fact]
        public void BcdPositionUnderAnotherCurrencySeparator()
        {
            var h = new DecoderHost("ZENREREX-111");
            h.Identify(H(F02));
            h.FeedUnderAnotherCurrencySeparator(H(F02));

            MTInfo a = Assert.Single(h.Records);
            Assert.Equal(55 + 45.1234 / 60, V(a, "lat"), 9);
            Assert.Equal(37 + 36.5678 / 60, V(a, "lon"), 9);
        }
    }
}
