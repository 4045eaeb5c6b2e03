using System;
using System.Linq;
using System.Threading.Tasks;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    public class DT20Tests
    {
        static byte[] Position(byte type, uint id, uint time, float lat, float lon, ushort speed, ushort angle, byte flags)
        {
            return Bytes(type, id, Zeros(4), time, lat, lon, speed, angle, (ushort)0, (byte)0, Zeros(10),
                type == 2 ? new[] { flags } : new byte[0]);
        }

        /// <summary>
        /// One frame with a type-1 position, a type-8 and a type-7 block that carry none, and a
        /// type-2 position with its SOS byte: the registry names DT20 and the id, each position
        /// is its own record, the other blocks are stepped over, and nothing is answered.
        /// </summary>
        [Fact]
        public void PositionBlocksOfOneFrameAreRecordsAndOtherBlocksAreSkipped()
        {
            byte[] payload = Bytes(
                Position(1, 5001, 1700000000, 55.75f, 37.625f, 250, 0, 0),
                (byte)8, Zeros(14),
                (byte)7, Zeros(10), "TEXT",
                Position(2, 5001, 1700000060, 55.5f, 37.5f, 0, 270, 1));
            byte[] frame = Bytes("DT", (byte)payload.Length, (ushort)0, payload);
            frame = Bytes(frame, CRC.CRCwordSumm(frame, 0, frame.Length));

            var host = new DecoderHost("DT20");
            Assert.Equal("DT20 5001", host.Identify(frame));
            host.Feed(frame);

            Assert.Equal(2, host.Records.Count);
            MTInfo a = host.Records[0], b = host.Records[1];
            Assert.Equal(new[] { "5001", "5001" }, new[] { a.IMEI, b.IMEI });
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20), a.MTDate);
            Assert.Equal(new DateTime(2023, 11, 14, 22, 14, 20), b.MTDate);
            Assert.Equal(new[] { 55.75, 37.625, 90, 180, 0 }, new[] { V(a, "lat"), V(a, "lon"), Math.Round(V(a, "speed"), 6), V(a, "angle"), V(a, "sos") });
            Assert.Equal(new[] { 55.5, 37.5, 0, 90, 1 }, new[] { V(b, "lat"), V(b, "lon"), V(b, "speed"), V(b, "angle"), V(b, "sos") });
            Assert.Empty(host.Answers);
        }

        /// <summary>
        /// A type-7 block ended by a type-8 block, a zero byte between blocks and a type-7 block
        /// that runs to the checksum: both positions are records and the frame is done with.
        /// </summary>
        [Fact]
        public void TypeSevenAndZeroBytesEndWhereTheNextBlockStarts()
        {
            byte[] payload = Bytes(
                Position(1, 5001, 1700000000, 55.75f, 37.625f, 250, 0, 0),
                (byte)7, Zeros(10), "TEXT", (byte)8, (byte)3, Zeros(13), (byte)0,
                Position(2, 5001, 1700000060, 55.5f, 37.5f, 0, 270, 1),
                (byte)7, Zeros(10), "TEXT");
            byte[] frame = Bytes("DT", (byte)payload.Length, (ushort)0, payload);
            frame = Bytes(frame, CRC.CRCwordSumm(frame, 0, frame.Length));

            var host = new DecoderHost("DT20");
            Assert.True(Task.Run(() => host.Feed(frame)).Wait(5000));

            Assert.Equal(2, host.Records.Count);
            Assert.Equal(new[] { 55.5, 37.5, 90, 1 }, new[] { "lat", "lon", "angle", "sos" }.Select(k => V(host.Records[1], k)));
        }
    }
}
