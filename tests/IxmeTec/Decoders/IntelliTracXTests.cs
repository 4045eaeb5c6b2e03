/*
 * Checks the three kinds of IntelliTrac-X input seen through DecoderHost. Comma-separated reports
 * ended by CR become records, with longitude before latitude. 8-byte frames starting FA F8 are
 * echoed back unchanged. Lines starting with '$' are passed on as events. checkProtocol is also
 * called directly, to read the id from a binary frame, including one behind leading bytes. The
 * last test checks that a '$' reply cut between two reads is passed on only once its CR arrives.
 */
using System;
using System.Linq;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>IntelliTrac-X: CR-ended text reports, 8-byte 0xFA 0xF8 frames, "$" replies.</summary>
    public class IntelliTracXTests
    {
        [Fact]
        public void DecodesReportsEchoesBinaryFramesAndPassesRepliesOn()
        {
            // Fields: id, yyyyMMddHHmmss time, lon, lat, speed, angle, alt, sats, then the fields
            // behind the act/bb, input, output and analog assertions below.
            string report = "1000000001,20240315134501,37.618423,55.751244,12,90,150,7,1,5,2,1.25,0.5\r";
            var h = new DecoderHost("IntelliTrac-X");
            Assert.Equal("IntelliTrac-X 1000000001", h.Identify(System.Text.Encoding.ASCII.GetBytes(report)));
            byte[] bin = H("FAF8 0001 01CA9A3B");
            // The id is the frame's last four bytes read little-endian: 01CA9A3B is 0x3B9ACA01 =
            // 1000000001.
            Assert.Equal("1000000001", new IntelliTracX().checkProtocol(bin, 8, out string id) ? id : null);

            h.Feed(bin);
            h.Feed(report + "1000000001,20240315134601,37.62,55.76,0,0,0,0,0,0,0,0,0\r$OK\r\n$MSG hello\r");
            // The binary frame is sent back byte for byte as the only binary answer.
            Assert.Equal(BitConverter.ToString(bin), Assert.Single(h.AnswersHex));
            // "$OK" yields the "kom" event, and the "$MSG" line is passed on whole as text.
            Assert.Equal(new[] { "kom", "text $MSG hello" }, h.Events);
            Assert.Equal(2, h.Records.Count);
            var r = h.Records[0];
            Assert.Equal("1000000001", r.IMEI);
            Assert.Equal(new DateTime(2024, 3, 15, 13, 45, 1), r.MTDate);
            Assert.Equal(37.618423, V(r, "lon"));
            Assert.Equal(55.751244, V(r, "lat"));
            Assert.Equal(12, V(r, "speed"));
            Assert.Equal(90, V(r, "angle"));
            Assert.Equal(150, V(r, "alt"));
            Assert.Equal(7, V(r, "sat"));
            Assert.Equal(new double[] { 1, 1 }, new[] { V(r, "act"), V(r, "bb") });
            Assert.Equal(new double[] { 1, 0, 1, 0 }, new[] { V(r, "di1"), V(r, "di2"), V(r, "di3"), V(r, "di8") });
            Assert.Equal(new double[] { 0, 1 }, new[] { V(r, "do1"), V(r, "do2") });
            Assert.Equal(new[] { 1.25, 0.5 }, new[] { V(r, "ai1"), V(r, "ai2") });
            // The second report, with zeros throughout, gives bb 0.
            Assert.Equal(0, V(h.Records[1], "bb"));

            // a command goes out at once with CR LF and is reported sent
            Assert.True(h.W.SendCommand(new Tmsg { Message = "$ST+SPEED=0000,80" }));
            Assert.Equal("$ST+SPEED=0000,80\r\n", h.Texts.Last());
            Assert.Equal("sent $ST+SPEED=0000,80", h.Events.Last());
            Assert.True(h.W.CanSendCommand());
        }

        [Fact]
        public void BinaryFrameAfterLeadingBytesGivesItsOwnId()
        {
            byte[] bin = H("FAF8 0001 01CA9A3B");
            // Two CR LF bytes precede two copies of the frame, so the id must still be read from
            // the first FA F8.
            byte[] data = H("0D0A", bin, bin);
            Assert.Equal("1000000001", new IntelliTracX().checkProtocol(data, data.Length, out string id) ? id : null);
        }

        [Fact]
        public void ReplySplitOverTwoReadsIsPassedOnWhole()
        {
            var h = new DecoderHost("IntelliTrac-X");
            h.Feed("$MSG he");
            h.Feed("llo\r");
            // "$MSG he" has no CR, so nothing is passed on until "llo\r" completes it.
            Assert.Equal(new[] { "text $MSG hello" }, h.Events);
        }
    }
}
