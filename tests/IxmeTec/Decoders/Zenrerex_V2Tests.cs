using System;
using System.Linq;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>ZENREREX-300: 54-byte BCD packets (0x1D, 0x2D with extra 0x1E blocks), 11-byte answers.</summary>
    public class Zenrerex_V2Tests
    {
        // imei, act, lat 55°45.1234', lon 37°36.5678', 17.05.24 10:20:30, speed 12.3, angle 180.5,
        // alt 123, vissat 9, sat 7 (fix 3D), state 2, gsm 31, di10 di3 di1, ai1 12.34, do9 do8,
        // intpwr 4.15, extpwr 12.60, packet 07
        const string A = "1D 0351234567890123 01 00 55 45 1234 00 37 36 5678 170524 102030 0123 1805 000123 09 07 22 1F"
            + " 02 05 1234 000000000000 01 80 0415 1260 07";
        // south, west, alt -50, no fix (sat 1), gsm unknown (99), then block 1E: LLS 05 -> lls1 528
        const string B = "2D 0351234567890123 02 01 33 52 0000 10 70 39 0000 170524 102130 0000 0000 100050 04 03 41 63"
            + " 00 00 0000 000000000000 00 00 0415 1260 08 00 1E 04 05011002";

        [Fact]
        public void DecodesBothPacketKindsAndSendsTheQueuedCommandWithTheNextAnswer()
        {
            var h = new DecoderHost("ZENREREX-300");
            Assert.Equal("ZENREREX-300 351234567890123", h.Identify(H(A, B)));
            h.W.pass = "1234";
            Assert.True(h.W.SendCommand(new Tmsg { Uid = 1, Message = "05" }));
            Assert.False(h.W.CanSendCommand());

            h.Feed(H(A, B, "0C 00"));   // two packets, then the terminal's command confirmation

            Assert.Equal(2, h.Records.Count);
            MTInfo a = h.Records[0], b = h.Records[1];
            Assert.All(h.Records, r => Assert.Equal("351234567890123", r.IMEI));
            Assert.Equal(new DateTime(2024, 5, 17, 10, 20, 30), a.MTDate);
            Assert.Equal(55 + 45.1234 / 60, V(a, "lat"), 9);
            Assert.Equal(37 + 36.5678 / 60, V(a, "lon"), 9);
            Assert.Equal(new[] { 0, 1, 12.3, 180.5, 123, 9, 7, 2, 100, 1, 0, 1, 1, 0, 12.34, 1, 1, 0, 4.15, 12.6 },
                new[] { "bb", "act", "speed", "angle", "alt", "vissat", "sat", "state", "gsm", "di1", "di2", "di3", "di10", "di9",
                    "ai1", "do8", "do9", "do10", "intpwr", "extpwr" }.Select(k => V(a, k)));
            Assert.Equal(new DateTime(2024, 5, 17, 10, 21, 30), b.MTDate);
            Assert.Equal(-(33 + 52 / 60.0), V(b, "lat"), 9);
            Assert.Equal(-(70 + 39 / 60.0), V(b, "lon"), 9);
            Assert.Equal(new[] { 1.0, -50, 1, 1, 528 }, new[] { "bb", "alt", "sat", "state", "lls1" }.Select(k => V(b, k)));
            Assert.False(b.Sensors.ContainsKey("gsm"));

            // the command frame (password, 0C 0C, code) rides ahead of the first answer
            Assert.Equal(new[] { "31 32 33 34 FF FF FF FF 0C 0C 05 31 32 33 34 FF FF FF FF 1D 07 00",
                "31 32 33 34 FF FF FF FF 2D 08 00" }, h.Answers.Select(Hex));
            Assert.Equal(new[] { "sent 05", "kom" }, h.Events);
            Assert.True(h.W.CanSendCommand());
        }

        [Fact]
        public void InvalidPacketIsAnsweredButNotStoredAndCancelledCommandStaysBack()
        {
            var h = new DecoderHost("ZENREREX-300");
            h.W.SendCommand(new Tmsg { Uid = 1, Message = "07" });
            Assert.True(h.W.CancelCommand());
            Assert.True(h.W.CanSendCommand());

            byte[] bad = H(A);
            bad[9] = 0xFF;              // invalid record marker
            h.Feed(bad);

            Assert.Empty(h.Records);
            Assert.Equal("FF FF FF FF FF FF FF FF 1D 07 00", Hex(Assert.Single(h.Answers)));
            Assert.Empty(h.Events);
        }

        [Fact]
        public void PacketSplitOverReadsWaitsForItsRest()
        {
            var h = new DecoderHost("ZENREREX-300");
            byte[] a = H(A), b = H(B, "1E 02 04 01");   // B with a second block: restart
            h.Feed(a.Take(30).ToArray());
            // B's reads end on its 0x00, on its first marker, inside its first block, on its second marker
            int[] cuts = { 55, 56, 58, 62, b.Length };
            h.Feed(a.Skip(30).Concat(b.Take(cuts[0])).ToArray());
            for (int i = 1; i < cuts.Length; i++) h.Feed(b.Skip(cuts[i - 1]).Take(cuts[i] - cuts[i - 1]).ToArray());

            Assert.Equal(2, h.Records.Count);
            Assert.Equal(55 + 45.1234 / 60, V(h.Records[0], "lat"), 9);
            Assert.Equal(new[] { 528.0, 1 }, new[] { "lls1", "restart" }.Select(k => V(h.Records[1], k)));
            Assert.Equal(new[] { "FF FF FF FF FF FF FF FF 1D 07 00", "FF FF FF FF FF FF FF FF 2D 08 00" }, h.Answers.Select(Hex));
        }

        [Fact]
        public void PacketIsReadUnderACultureWhoseCurrencySeparatorDiffers()
        {
            var h = new DecoderHost("ZENREREX-300");
            h.FeedUnderAnotherCurrencySeparator(H(A));
            var r = Assert.Single(h.Records);
            Assert.Equal(new[] { 55 + 45.1234 / 60, 37 + 36.5678 / 60, 12.3, 12.34, 4.15 },
                new[] { "lat", "lon", "speed", "ai1", "intpwr" }.Select(k => V(r, k)));
        }
    }
}
