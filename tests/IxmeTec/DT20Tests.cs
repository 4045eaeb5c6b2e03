using System;
using System.Collections.Generic;
using System.Linq;
using IxmeTec;
using Xunit;

namespace Tests.IxmeTec
{
    /// <summary>
    /// The receive buffer, ByteConverter and CRCwordSumm through a real decoder: a DT20 frame
    /// split over two reads is decoded once; a frame with a bad checksum is refused.
    /// </summary>
    public class DT20Tests
    {
        /// <summary>
        /// A DT20 frame as the decoder reads it: "DT", 3-byte payload length, one 38-byte type-1
        /// block, then the 16-bit byte sum of all before it, little-endian.
        /// </summary>
        internal static byte[] Frame(uint id, uint time, bool badSum = false)
        {
            var f = new List<byte> { 68, 84, 38, 0, 0, 1 };
            f.AddRange(BitConverter.GetBytes(id));
            f.AddRange(new byte[4]);
            f.AddRange(BitConverter.GetBytes(time));
            f.AddRange(BitConverter.GetBytes(55.75f));           // lat
            f.AddRange(BitConverter.GetBytes(37.5f));            // lon
            f.AddRange(BitConverter.GetBytes((ushort)100));      // speed, 0.1 m/s
            f.AddRange(BitConverter.GetBytes((ushort)200));      // angle - 180
            f.AddRange(BitConverter.GetBytes((ushort)7));        // dist / 100
            f.Add(0x05);                                         // di1, di3
            for (ushort ai = 1; ai <= 5; ai++) f.AddRange(BitConverter.GetBytes((ushort)(ai * 1000 + 1)));
            int sum = 0;
            foreach (byte b in f) sum += b;
            if (badSum) sum++;
            f.Add((byte)sum);
            f.Add((byte)(sum >> 8));
            return f.ToArray();
        }

        static List<MTInfo> Feed(params byte[][] reads)
        {
            var sp = new SupportedProtocols();
            sp.InitializeProtocols();
            Tworker w = sp.getProtocol("DT20");
            var records = new List<MTInfo>();
            w.OnToDB = (mt, pref) => records.Add(mt);
            foreach (var r in reads) w.ProcessData(r, r.Length);
            return records;
        }

        [Fact]
        public void SplitFrameIsDecodedOnceAndBadChecksumIsRefused()
        {
            byte[] frame = Frame(123456, 1700000000);
            var records = Feed(frame.Take(20).ToArray(), frame.Skip(20).ToArray());
            var r = Assert.Single(records);
            Assert.Equal("123456", r.IMEI);
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20), r.MTDate);
            Assert.Equal(55.75, r.getSensorValue("lat"));
            Assert.Equal(37.5, r.getSensorValue("lon"));
            Assert.Equal(36, r.getSensorValue("speed"), 6);
            Assert.Equal(20, r.getSensorValue("angle"));
            Assert.Equal(700, r.getSensorValue("dist"));
            Assert.Equal(new double[] { 1, 0, 1 }, new[] { r.getSensorValue("di1"), r.getSensorValue("di2"), r.getSensorValue("di3") });
            Assert.Equal(5001, r.getSensorValue("ai5"));
            // a read that ends with fewer than 7 bytes of the frame
            Assert.Single(Feed(frame.Take(4).ToArray(), frame.Skip(4).ToArray()));

            byte[] bad = Frame(123456, 1700000000, badSum: true);
            Assert.False(new DT20().checkProtocol(bad, bad.Length, out _));
            Assert.Empty(Feed(bad));
        }
    }
}
