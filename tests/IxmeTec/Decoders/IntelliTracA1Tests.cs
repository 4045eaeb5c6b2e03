/*
 * Checks IntelliTrac-A1 binary framing through DecoderHost. Each frame is a 2-byte message type
 * and a header holding the IMEI, followed by a payload. An IO message (type 0007) decodes into one
 * record with position, motion, inputs, outputs, analogs, counters and power. A contact message
 * (type 0008) is acknowledged but yields no record. The last part checks that an IO frame split
 * over two reads is decoded once, with one acknowledgement.
 */
using System;
using System.Linq;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>IntelliTrac-A1: binary frames of 16-byte header plus payload, each acknowledged.</summary>
    public class IntelliTracA1Tests
    {
        /// <summary>
        /// Reversing BitConverter's bytes gives the big-endian form the payload uses.
        /// </summary>
        static byte[] BE(int v) { return Enumerable.Reverse(BitConverter.GetBytes(v)).ToArray(); }

        [Fact]
        public void DecodesAnIoMessageAndOnlyAcknowledgesAContactMessage()
        {
            byte[] head = H("0002 0000 7048 860D DF79");   // 0002, then the IMEI as a big-endian 64-bit value
            byte[] io = H("0007").Concat(head).Concat(H("0002 0042 0D2D01 18030F")).Concat(BE(5575124)).Concat(BE(3761842))
                .Concat(H("FFFE70 01F4 0384")).Concat(BE(123456)).Concat(H("0C 09 0103 00 2EE0 0D48")).Concat(new byte[12])
                .Concat(BE(1)).Concat(BE(2)).Concat(BE(3)).Concat(BE(4)).Concat(H("30D4 1004")).ToArray();
            Assert.Equal(82, io.Length);
            // The contact message has the same header but a short payload, so only its
            // acknowledgement is expected.
            byte[] contact = H("0008").Concat(head).Concat(H("00AB 0006")).Concat(new byte[6]).ToArray();
            byte[] both = io.Concat(contact).ToArray();

            var h = new DecoderHost("IntelliTrac-A1");
            Assert.Equal("IntelliTrac-A1 123456789012345", h.Identify(both));
            h.Feed(both);
            // Each acknowledgement is 00, the message type, then 00 03 00 00.
            Assert.Equal(new[] { "00-07-00-03-00-00", "00-08-00-03-00-00" }, h.AnswersHex);
            var r = Assert.Single(h.Records);
            Assert.Equal("123456789012345", r.IMEI);
            Assert.Equal(new DateTime(2024, 3, 15, 13, 45, 1), r.MTDate);
            Assert.Equal(2, V(r, "status"));
            // Coordinates are big-endian integers in hundred-thousandths of a degree: 5575124
            // gives 55.75124.
            Assert.Equal(55.75124, V(r, "lat"), 9);
            Assert.Equal(37.61842, V(r, "lon"), 9);
            // FFFE70, read as a signed 24-bit value, is -400.
            Assert.Equal(-400, V(r, "alt"));
            Assert.Equal(180, V(r, "speed"));
            Assert.Equal(90, V(r, "angle"));
            Assert.Equal(123456, V(r, "dist"));
            Assert.Equal(1.2, V(r, "hdop"), 6);
            Assert.Equal(9, V(r, "sat"));
            Assert.Equal(new double[] { 1, 0, 1, 1, 0 }, new[] { V(r, "di1"), V(r, "di2"), V(r, "di5"), V(r, "do1"), V(r, "do2") });
            Assert.Equal(new double[] { 12, 3.4 }, new[] { V(r, "ai1"), V(r, "ai2") });
            Assert.Equal(new double[] { 1, 2, 3, 4 }, new[] { V(r, "cnt1"), V(r, "cnt2"), V(r, "cnt3"), V(r, "cnt4") });
            Assert.Equal(12.5, V(r, "extpwr"));
            Assert.Equal(4.1, V(r, "intpwr"));
            Assert.Equal(1, V(r, "di6"));

            // a frame split over two reads is decoded once its rest has come
            h = new DecoderHost("IntelliTrac-A1");
            // The 40-byte first piece holds the header but not the whole payload, so the decoder
            // must wait for the rest.
            h.Feed(io.Take(40).ToArray());
            h.Feed(io.Skip(40).ToArray());
            Assert.Equal(123456, V(Assert.Single(h.Records), "dist"));
            Assert.Equal(new[] { "00-07-00-03-00-00" }, h.AnswersHex);
        }
    }
}
