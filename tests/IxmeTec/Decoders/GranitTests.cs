/*
 * Builds Granit frames byte by byte and checks them through DecoderHost. "+RRCB~" frames carry one
 * 20-byte record and end in "*XX\r\n", where XX is the XOR of the body in hex. "+DDAT~" frames
 * carry six records, a time step and CR LF. The tests check identification from the two-byte id,
 * decoding of both frame kinds and the answer built for each. They also check that a DDAT frame
 * whose first record is empty goes unanswered, that a bad checksum is refused, that commands go
 * out as text, and that frames split across reads are reassembled.
 */
using System;
using System.Linq;
using System.Text;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>Granit: 39-byte "+RRCB~" frames and 145-byte "+DDAT~" frames of six records.</summary>
    public class GranitTests
    {
        /// <summary>
        /// Frame times are seconds since this instant.
        /// </summary>
        static readonly DateTime Epoch = new DateTime(1970, 1, 1);

        /// <summary>A 20-byte record: flags, sats, lon/lat degrees and minutes, speed .. act.</summary>
        static byte[] Rec(byte lonDeg, byte latDeg, ushort lonMin, ushort latMin, bool empty = false)
        {
            // Minutes are 16-bit little-endian thousandths of a minute: 30000 is 30 minutes, so
            // lon 37 + 30/60 = 37.5; latitude 45000 gives 55.75.
            var r = new byte[] { 0xF2, 0x90, lonDeg, latDeg, (byte)lonMin, (byte)(lonMin >> 8), (byte)latMin, (byte)(latMin >> 8),
                10, 10, 0x2C, 0x01, 0xF4, 0, 0, 0xFF, 0xC1, 15, 0, 3 };
            // An empty record has 0xFE in both degree bytes and at offset 16.
            if (empty) r[2] = r[3] = r[16] = 0xFE;
            return r;
        }

        static byte[] Tail(byte[] body)
        {
            // The XOR of the body is written as two uppercase hex digits after '*'.
            string x = Xor(body).ToString("X2");
            return body.Concat(Encoding.ASCII.GetBytes("*" + x + "\r\n")).ToArray();
        }

        [Fact]
        public void DecodesBothFramesAnswersThemAndRefusesABadChecksum()
        {
            // The frame time is an hour before now, in whole seconds.
            uint t = (uint)(DateTime.UtcNow.AddHours(-1) - Epoch).TotalSeconds;
            byte[] id = { 0xD2, 0x04 }, time = BitConverter.GetBytes(t);
            byte[] rrcb = Tail(Encoding.ASCII.GetBytes("+RRCB~").Concat(new byte[] { 0x1A, 0 }).Concat(id).Concat(time)
                .Concat(Rec(37, 55, 30000, 45000)).ToArray());
            // 6 + 2 + 2 + 4 + 20 = 34 body bytes, plus the 5-byte "*XX\r\n" tail, makes 39.
            Assert.Equal(39, rrcb.Length);

            var h = new DecoderHost("Granit");
            // The id bytes D2 04, read little-endian, give 0x04D2 = 1234, which is used as the
            // IMEI.
            Assert.Equal("Granit 1234", h.Identify(rrcb));
            h.Feed(rrcb);
            var r = Assert.Single(h.Records);
            Assert.Equal("1234", r.IMEI);
            Assert.Equal(Epoch.AddSeconds(t), r.MTDate);
            Assert.Equal(0, V(r, "bb"));
            Assert.Equal(9, V(r, "sat"));
            Assert.Equal(37.5, V(r, "lon"));
            Assert.Equal(55.75, V(r, "lat"));
            Assert.Equal(18.52, V(r, "speed"), 6);
            Assert.Equal(266, V(r, "angle"));
            Assert.Equal(300, V(r, "dist"));
            Assert.Equal(new[] { 5.0, 0, 0, 10.23 }, new[] { V(r, "ai1"), V(r, "ai2"), V(r, "ai3"), V(r, "ai4") });
            Assert.Equal(150, V(r, "alt"));
            Assert.Equal(3, V(r, "act"));
            Assert.Equal(1, V(r, "sos"));
            // The RRCB answer is "BB+UGRC~", 06 00, the frame's time and its id, closed by the
            // same XOR tail.
            byte[] ack = Tail(Encoding.ASCII.GetBytes("BB+UGRC~").Concat(new byte[] { 6, 0 }).Concat(time).Concat(id).ToArray());
            Assert.Equal(ack, Assert.Single(h.Answers));

            // DDAT: two records and four empty ones, the second one step (30 s) later
            Func<byte[], byte[]> ddat = recs => Encoding.ASCII.GetBytes("+DDAT~").Concat(new byte[] { 0x8B, 0 }).Concat(id)
                .Concat(new byte[] { 4, 0, 0x21, 0x00 }).Concat(time).Concat(recs)
                .Concat(new byte[] { 30, 0, 0, 0, 0, 13, 10 }).ToArray();
            // Two real records followed by four empty ones fill the six slots.
            byte[] recs2 = Rec(37, 55, 30000, 45000).Concat(Rec(38, 56, 0, 6000)).Concat(Enumerable.Repeat(Rec(0, 0, 0, 0, true), 4).SelectMany(b => b)).ToArray();
            h.Feed(ddat(recs2));
            Assert.Equal(3, h.Records.Count);
            r = h.Records[2];
            Assert.Equal(1, V(r, "bb"));
            // The second record is the first record's time plus the step byte 30 from the trailer.
            Assert.Equal(Epoch.AddSeconds(t + 30), r.MTDate);
            Assert.Equal(38, V(r, "lon"));
            Assert.Equal(56.1, V(r, "lat"), 6);
            Assert.Equal(Epoch.AddSeconds(t), h.Records[1].MTDate);
            // The DDAT answer echoes the four bytes that follow the id (04 00 21 00), then the id
            // itself.
            byte[] ack2 = Tail(Encoding.ASCII.GetBytes("BB+ARCF~").Concat(new byte[] { 4, 0, 0x21, 0 }).Concat(id).ToArray());
            Assert.Equal(ack2, h.Answers[1]);

            // an empty first record drops the DDAT frame unanswered; a bad checksum is refused
            h.Feed(ddat(Enumerable.Repeat(Rec(0, 0, 0, 0, true), 6).SelectMany(b => b).ToArray()));
            byte[] bad = (byte[])rrcb.Clone();
            // Byte 36 is the second hex digit of the checksum, so the flip makes it mismatch.
            bad[36] ^= 1;
            h.Feed(bad);
            // Neither the all-empty DDAT frame nor the bad RRCB frame added a record or an answer.
            Assert.Equal(3, h.Records.Count);
            Assert.Equal(2, h.Answers.Count);

            Assert.True(h.W.SendCommand(new Tmsg { Message = "*?V" }));
            // A command goes out as its text with CR LF appended.
            Assert.Equal("*?V\r\n", h.Texts.Last());
            Assert.Equal("sent *?V", Assert.Single(h.Events));
        }

        [Fact]
        public void WaitsForTheRestOfAFrameWhoseHeaderCameFirst()
        {
            uint t = (uint)(DateTime.UtcNow.AddHours(-1) - Epoch).TotalSeconds;
            byte[] id = { 0xD2, 0x04 }, time = BitConverter.GetBytes(t);
            byte[] rrcb = Tail(Encoding.ASCII.GetBytes("+RRCB~").Concat(new byte[] { 0x1A, 0 }).Concat(id).Concat(time)
                .Concat(Rec(37, 55, 30000, 45000)).ToArray());
            byte[] ddat = Encoding.ASCII.GetBytes("+DDAT~").Concat(new byte[] { 0x8B, 0 }).Concat(id)
                .Concat(new byte[] { 4, 0, 0x21, 0x00 }).Concat(time).Concat(Rec(38, 56, 0, 6000))
                .Concat(Enumerable.Repeat(Rec(0, 0, 0, 0, true), 5).SelectMany(b => b)).Concat(new byte[] { 30, 0, 0, 0, 0, 13, 10 }).ToArray();
            var h = new DecoderHost("Granit");
            // RRCB is cut after 10 bytes and DDAT after 60; each frame is decoded only once its
            // remaining bytes come in.
            h.Feed(rrcb.Take(10).ToArray());
            h.Feed(rrcb.Skip(10).ToArray());
            h.Feed(ddat.Take(60).ToArray());
            h.Feed(ddat.Skip(60).ToArray());
            Assert.Equal(new[] { 37.5, 38 }, h.Records.Select(r => V(r, "lon")));
            Assert.Equal(2, h.Answers.Count);
        }
    }
}
