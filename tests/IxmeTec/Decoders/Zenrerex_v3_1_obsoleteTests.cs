/*
 * Tests Zenrerex_v3_1_obsolete, made directly, on the DA frames and helpers borrowed from
 * Zenrerex_v3_2Tests: a 0x02 frame with the AA 55 trailer, a 0x04 frame checked by CRC_16, and
 * "CMD@..#" text. Each good frame is answered 0x23 with its packet number, and a queued command is
 * appended once to the next answer. A bad trailer or CRC is answered 21 21 and stores nothing. A
 * frame split across reads is stored only when it is whole.
 */
using System;
using System.Linq;
using System.Text;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;
using static Tests.IxmeTec.Decoders.Zenrerex_v3_2Tests;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>
    /// ZENREREX-111-obsolete (not registered, so made directly): the same DA frames as
    /// ZENREREX-111, a tail kept for the next read; the command rides on the answer once.
    /// </summary>
    public class Zenrerex_v3_1_obsoleteTests
    {
        [Fact]
        public void DecodesBothFrameKindsAndTextAndSendsTheCommandWithTheAnswer()
        {
            var h = new DecoderHost(new Zenrerex_v3_1_obsolete());
            byte[] f02 = H(F02);
            // checkProtocol is called on the worker itself and reads the IMEI from F02.
            Assert.True(h.W.checkProtocol(f02, f02.Length, out string imei));
            Assert.Equal("351234567890123", imei);
            h.Feed(f02);
            // The command is queued after F02 has been answered, so only F04's answer carries it.
            Assert.True(h.W.SendCommand(new Tmsg { Uid = 1, Message = "OUT 1" }));
            h.Feed(F04());
            h.Feed(Encoding.ASCII.GetBytes("CMD@00$OK#"));

            Assert.Equal(2, h.Records.Count);
            MTInfo a = h.Records[0], b = h.Records[1];
            Assert.All(h.Records, r => Assert.Equal("351234567890123", r.IMEI));
            Assert.Equal(new DateTime(2024, 5, 17, 10, 20, 30), a.MTDate);
            Assert.Equal(55 + 45.1234 / 60, V(a, "lat"), 9);
            Assert.Equal(37 + 36.5678 / 60, V(a, "lon"), 9);
            Assert.Equal(new[] { 4.15, 12.6, 60.5, 180.5, 150, 7, 9, 1, 0, 1 },
                new[] { "intpwr", "extpwr", "speed", "angle", "alt", "sat", "vissat", "di1", "di2", "di3" }.Select(k => V(a, k)));
            Assert.Equal(new DateTime(2024, 5, 17, 10, 21, 30), b.MTDate);
            Assert.Equal(100, V(b, "gsm"));

            // Each answer is 0x23 then the packet number, 0x11 and 0x12, taken from each frame's
            // last byte; the command text follows with a trailing zero byte.
            Assert.Equal(new[] { "23 11", "23 12 " + Hex(Encoding.ASCII.GetBytes("CMD@00$OUT 1#\0")) }, h.Answers.Select(Hex));
            // The terminal's "CMD@00$OK#" becomes a text event; sending the command adds no event
            // here.
            Assert.Equal(new[] { "text OK" }, h.Events);
        }

        [Fact]
        public void SplitFrameWaitsBadTrailerOrCrcIsRefusedAndCancelledCommandStaysBack()
        {
            var h = new DecoderHost(new Zenrerex_v3_1_obsolete());
            h.W.SendCommand(new Tmsg { Uid = 1, Message = "OUT 1" });
            Assert.True(h.W.CancelCommand());
            byte[] f02 = H(F02), badTrailer = H(F02), badCrc = F04();
            // F02 ends with AA 55 11, so this turns the trailer's 55 into 56.
            badTrailer[badTrailer.Length - 2] = 0x56;
            // WithCrc puts the CRC's low byte three bytes from the end; flipping its lowest bit
            // makes the check fail.
            badCrc[badCrc.Length - 3] ^= 1;

            // 30 bytes stop short of F02's end, so nothing is stored until the rest arrives.
            h.Feed(f02.Take(30).ToArray());
            Assert.Empty(h.Records);
            h.Feed(f02.Skip(30).ToArray());
            Assert.Single(h.Records);
            h.Feed(badTrailer);
            h.Feed(badCrc);

            Assert.Single(h.Records);
            // The cancelled command rides on none of the answers.
            Assert.Equal(new[] { "23 11", "21 21", "21 21" }, h.Answers.Select(Hex));
        }

        /// <summary>
        /// A south/west position in the float (gadget) format, DDMM.mmmm, keeps the minutes on the
        /// degrees' side; the BCD position reads under a culture whose currency separator is not
        /// its number separator.
        /// </summary>
        [Fact]
        public void FloatPositionSouthWestAndBcdPositionUnderAnotherCurrencySeparator()
        {
            var h = new DecoderHost(new Zenrerex_v3_1_obsolete());
            // Read as DDMM.mmmm, -3351.9 is -(33 + 51.9 / 60) = -33.865 and -7039 is -(70 + 39 /
            // 60) = -70.65; the float values are compared to four places.
            h.Feed(WithCrc(H("DA 04 0B 00 23 5A 1F 07 16 170524 102030 2F 0F 42",
                Bytes(-3351.9f, -7039f, (ushort)600, (ushort)90, (short)150), "0000 13")));
            h.FeedUnderAnotherCurrencySeparator(H(F02));

            Assert.Equal(2, h.Records.Count);
            Assert.Equal(-33.865, V(h.Records[0], "lat"), 4);
            Assert.Equal(-70.65, V(h.Records[0], "lon"), 4);
            Assert.Equal(55 + 45.1234 / 60, V(h.Records[1], "lat"), 9);
            Assert.Equal(37 + 36.5678 / 60, V(h.Records[1], "lon"), 9);
        }
    }
}
