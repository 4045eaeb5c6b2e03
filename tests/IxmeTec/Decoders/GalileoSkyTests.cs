using System;
using System.Linq;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    public class GalileoSkyTests
    {
        /// <summary>Type byte, 16-bit body length, body, CRC-16/Modbus of all before it.</summary>
        static byte[] Frame(byte type, params object[] body)
        {
            byte[] b = Bytes(body);
            byte[] f = Bytes(type, (ushort)b.Length, b);
            return Bytes(f, CRC.CRC_16_Modbus(f, 0, f.Length));
        }

        static byte[] Ack(byte type, byte[] frame) { return new[] { type, frame[frame.Length - 2], frame[frame.Length - 1] }; }

        /// <summary>
        /// The identity frame, then two records in one frame (a lower tag starts the next), each
        /// answered with 02 and the frame's CRC; a frame with a bad CRC is neither stored nor
        /// answered; a photo in 07 frames is begun, appended at its offsets and ended, each piece
        /// answered with 07; a command goes out at once in a frame of the device's own form.
        /// </summary>
        [Fact]
        public void RecordsPhotoAndCommand()
        {
            const string imei = "868204001234567";
            byte[] ident = Frame(0x01, (byte)0x01, (byte)0x82, (byte)0x02, (byte)0x10, (byte)0x03, imei, (byte)0x04, (ushort)0x1234);
            byte[] data = Frame(0x01,
                (byte)0x20, 1710495005u, (byte)0x30, (byte)0x07, 55751244, 37617633, (byte)0x33, (ushort)605, (ushort)1805,
                (byte)0x34, (short)-15, (byte)0x35, (byte)12, (byte)0x41, (ushort)12450, (byte)0x42, (ushort)4100,
                (byte)0x20, 1710495065u, (byte)0x30, (byte)0x17, -55751244, -37617633, (byte)0x33, (ushort)0, (ushort)0);

            var host = new DecoderHost("GalileoSky");
            Assert.Equal("GalileoSky " + imei, host.Identify(ident));
            host.Feed(Bytes(ident, data));

            Assert.Equal(2, host.Records.Count);
            MTInfo a = host.Records[0], b = host.Records[1];
            Assert.Equal(new[] { imei, imei }, new[] { a.IMEI, b.IMEI });
            Assert.Equal(new DateTime(2024, 3, 15, 9, 30, 5), a.MTDate);
            Assert.Equal(new[] { 7, 55.751244, 37.617633, 60.5, 180.5, -15, 1.2, 12.45, 4.1 },
                new[] { "sat", "lat", "lon", "speed", "angle", "alt", "hdop", "extpwr", "intpwr" }.Select(k => V(a, k)));
            Assert.Equal(new DateTime(2024, 3, 15, 9, 31, 5), b.MTDate);
            Assert.Equal(new[] { 0, -55.751244, -37.617633, 0 }, new[] { "sat", "lat", "lon", "speed" }.Select(k => V(b, k)));
            Assert.Equal(new[] { Ack(0x02, ident), Ack(0x02, data) }, host.Answers);

            byte[] bad = (byte[])data.Clone();
            bad[bad.Length - 1] ^= 0xFF;
            host.Feed(bad);
            Assert.Equal(2, host.Records.Count);
            Assert.Equal(2, host.Answers.Count);

            byte[] p1 = Frame(0x07, (byte)0, (byte)0xAA, (byte)0xBB, (byte)0xCC), p2 = Frame(0x07, (byte)1, (byte)0xDD, (byte)0xEE), p3 = Frame(0x07, (byte)2);
            host.Feed(Bytes(p1, p2));
            host.Feed(p3);
            Assert.Equal(4, host.Events.Count);
            Assert.Matches(@"^new 7_\d{8}_\d{6}\.jpg\S* [-\d]+ [:\d]+ 0$", host.Events[0]);
            string file = host.Events[0].Split(' ')[1];
            Assert.Equal("append " + file + " 0 AA-BB-CC", host.Events[1]);
            Assert.Equal("append " + file + " 3 DD-EE", host.Events[2]);
            Assert.StartsWith("end " + file + " ", host.Events[3]);
            Assert.Equal(new[] { Ack(0x07, p1), Ack(0x07, p2), Ack(0x07, p3) }, host.Answers.Skip(2));

            host.Events.Clear();
            Assert.True(host.W.SendCommand(new Tmsg { Uid = 1, Message = "Out 1,1" }));
            Assert.Equal(Frame(0x01, (byte)0x03, imei, (byte)0x04, (ushort)0x1234, (byte)0xE0, 2, (byte)0xE1, (byte)7, "Out 1,1"), host.Answers.Last());
            Assert.Equal("sent Out 1,1", Assert.Single(host.Events));
            Assert.True(host.W.CanSendCommand());
        }

        /// <summary>Tags 0xDE and 0xDF in one record are two CAN values, can24 and can25.</summary>
        [Fact]
        public void CanTagsDEAndDFAreKeptApart()
        {
            var host = new DecoderHost("GalileoSky");
            host.Feed(Frame(0x01, (byte)0x20, 1710495005u, (byte)0xDE, 111u, (byte)0xDF, 222u));

            MTInfo r = Assert.Single(host.Records);
            Assert.Equal(new[] { 111.0, 222 }, new[] { "can24", "can25" }.Select(k => V(r, k)));
        }
    }
}
