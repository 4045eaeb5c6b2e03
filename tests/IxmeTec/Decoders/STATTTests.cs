/*
 * Builds STATT frames by hand and feeds them to a DecoderHost for the "STATT" worker. The tests
 * check identification, the positions stored from tag 7 and the input tags beside them, and a
 * single "TCP OK" answer for each complete frame. Frames cut at different points must be held
 * until they are whole. A frame whose position has no valid date must still be answered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>STATT: 0xAA 0x01 frames of tagged fields, each answered "TCP OK".</summary>
    public class STATTTests
    {
        /// <summary>Tag 7: packed time, fix and sats, 28-bit lat/lon in 1/600000 degree, speed, angle, distance.</summary>
        static byte[] Pos(DateTime t, int lat, int lon, int speed, int angle, uint dist)
        {
            // Packs the date low bits first: 6 bits of seconds, 6 of minutes, 5 of hours, 5 of
            // day, 4 of month and 7 of the two-digit year. For 13:45:01 on 15.03.24 the bytes are
            // 65, 219, 222, 96 and 200; the last byte also holds 9 satellites (9 << 3) and the top
            // bit.
            int y = t.Year % 100;
            // Latitude and longitude are 28-bit: three bytes each carry the low 24 bits, and one
            // byte holds the top four bits of both, latitude high, so 33450000 >> 24 = 1 and
            // 22500000 >> 24 = 1 give 0x11. The low bytes of angle and speed follow, and their
            // high bits share the last byte.
            return new byte[] { 7, (byte)(t.Second | (t.Minute & 3) << 6), (byte)(t.Minute >> 2 | (t.Hour & 0xF) << 4),
                (byte)(t.Hour >> 4 | t.Day << 1 | (t.Month & 3) << 6), (byte)(t.Month >> 2 | (y & 0x3F) << 2), (byte)(y >> 6 | 9 << 3 | 0x80),
                (byte)lat, (byte)(lat >> 8), (byte)(lat >> 16), (byte)lon, (byte)(lon >> 8), (byte)(lon >> 16), (byte)(lat >> 24 << 4 | lon >> 24),
                (byte)angle, (byte)speed, (byte)(speed >> 8 | angle >> 8 << 4) }.Concat(BitConverter.GetBytes(dist)).ToArray();
        }

        static byte[] Frame(params byte[][] tags)
        {
            var body = new List<byte> { 1, 0x39, 0x30, 0, 0, 2, 0 };   // tag 1 (number 12345), tag 2 (zero, then the IMEI)
            body.AddRange(Encoding.ASCII.GetBytes("123456789012345"));
            foreach (var t in tags) body.AddRange(t);
            // The header is 0xAA, 1 and the body length as two bytes, low first; the length counts
            // the 22 bytes of tags 1 and 2 plus every tag given.
            return new byte[] { 0xAA, 1, (byte)body.Count, (byte)(body.Count >> 8) }.Concat(body).ToArray();
        }

        [Fact]
        public void DecodesEachPositionOfAFrameAndAnswersEveryFrame()
        {
            var t1 = new DateTime(2024, 3, 15, 13, 45, 1);
            // Each tag 7 here is 20 bytes: the tag, five date bytes, seven coordinate bytes, three
            // for angle and speed, and four of distance.
            byte[] frame = Frame(Pos(t1, 33450000, 22500000, 100, 266, 5000), H("08 8220"),
                Pos(t1.AddMinutes(1), 33456000, 22506000, 0, 0, 5100), H("0A 010234040560"));
            var h = new DecoderHost("STATT");
            Assert.Equal("STATT 123456789012345", h.Identify(frame));
            // a frame not all here waits for the rest
            h.Feed(frame.Take(40).ToArray());
            Assert.Empty(h.Answers);
            h.Feed(frame.Skip(40).ToArray());
            Assert.Equal(new[] { "TCP OK\r\n" }, h.Texts);

            Assert.Equal(2, h.Records.Count);
            var r = h.Records[0];
            Assert.Equal("123456789012345", r.IMEI);
            Assert.Equal(t1, r.MTDate);
            Assert.Equal(9, V(r, "sat"));
            // 33450000 / 600000 = 55.75 and 22500000 / 600000 = 37.5.
            Assert.Equal(55.75, V(r, "lat"));
            Assert.Equal(37.5, V(r, "lon"));
            Assert.Equal(18.52, V(r, "speed"), 9);
            Assert.Equal(266, V(r, "angle"));
            Assert.Equal(5000, V(r, "dist"));
            Assert.Equal(new double[] { 1, 0, 1, 0, 1, 0 }, new[] { "di1", "di2", "di4", "di3", "do1", "do2" }.Select(k => V(r, k)));
            r = h.Records[1];
            Assert.Equal(t1.AddMinutes(1), r.MTDate);
            Assert.Equal("123456789012345", r.IMEI);
            Assert.Equal(55.76, V(r, "lat"));
            Assert.Equal(new double[] { 1026, 769, 5, 1540 }, new[] { "ai1", "ai2", "ai3", "ai4" }.Select(k => V(r, k)));

            // a position with no valid date stores nothing, but the frame is still answered
            byte[] bad = Frame(new byte[] { 7 }.Concat(new byte[19]).ToArray());
            // Tag 7 followed by 19 zero bytes gives day 0 and month 0, so no date can be made from
            // it.
            h.Feed(bad);
            Assert.Equal(2, h.Records.Count);
            // One answer for the first frame and one for this one.
            Assert.Equal(2, h.Answers.Count);
        }

        [Fact]
        public void AFrameSplitInsideItsHeaderWaitsForTheRest()
        {
            byte[] frame = Frame(Pos(new DateTime(2024, 3, 15, 13, 45, 1), 33450000, 22500000, 100, 266, 5000));
            var h = new DecoderHost("STATT");
            // Only the four header bytes and the first body byte arrive in the first read.
            h.Feed(frame.Take(5).ToArray());
            h.Feed(frame.Skip(5).ToArray());
            Assert.Equal(new[] { "TCP OK\r\n" }, h.Texts);
            Assert.Equal(55.75, V(Assert.Single(h.Records), "lat"));
        }
    }
}
