/*
 * Builds GT20 frames by hand, each a body followed by its CRC-16/MODBUS, and checks the decoder
 * through DecoderHost. The tests cover identification from an IMEI frame, acknowledgement of each
 * good frame, and decoding of records whose fields are chosen by a mask. They also cover refusal
 * of a bad CRC, encoding of the COM3 command, and the RFID in both packet layouts. Finally they
 * check finding a good IMEI frame behind a corrupted one and reassembling a frame that arrives in
 * three reads. H and Modbus come from the statically imported DecoderHost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>GT20 (NaviSet): an IMEI frame, then data frames of records, each frame CRC-16/MODBUS.</summary>
    public class GT20Tests
    {
        /// <summary>
        /// The CRC goes on low byte first, then high byte, so the frame's last two bytes are the
        /// ones the acknowledgement assertions slice off.
        /// </summary>
        static byte[] WithCrc(IEnumerable<byte> body)
        {
            var b = body.ToList();
            ushort crc = Modbus(b);
            b.Add((byte)crc);
            b.Add((byte)(crc >> 8));
            return b.ToArray();
        }

        /// <summary>A record with the binary state and power fields (mask 0x03): 25 bytes.</summary>
        static IEnumerable<byte> Rec(uint time, int lat, int lon)
        {
            // Layout: 4-byte time, a satellite byte of 9, latitude and longitude in millionths of
            // a degree (55751244 gives 55.751244), then a fixed tail. In that tail, for example,
            // 7D00 is 125, read as speed 12.5, and D430 is 12500, read as 12.5 external power.
            return BitConverter.GetBytes(time).Concat(new byte[] { 9 }).Concat(BitConverter.GetBytes(lat)).Concat(BitConverter.GetBytes(lon))
                .Concat(H("7D00 8903 9600 0C 21 D430 0410"));
        }

        [Fact]
        public void AcknowledgesFramesDecodesRecordsAndSendsCommands()
        {
            byte[] imei = WithCrc(H("1200 0100").Concat(Encoding.ASCII.GetBytes("123456789012345")).Concat(new byte[] { 0 }));
            // header (length 58, flag 0x40), device, mask 03 00, first record number 1, record,
            // number 2, record
            byte[] data = WithCrc(H("3A40 0100 0300 0100").Concat(Rec(1700000000, 55751244, 37618423))
                .Concat(H("0200")).Concat(Rec(1700000060, -33868800, -70669300)));
            // 8 header bytes + 25 record bytes + 2 number bytes + 25 record bytes + 2 CRC bytes =
            // 62.
            Assert.Equal(62, data.Length);

            var h = new DecoderHost("GT20");
            Assert.Equal("GT20 123456789012345", h.Identify(imei));
            h.Feed(imei);
            h.Feed(data);
            // Each acknowledgement is 01 followed by the frame's own CRC bytes: offset 20 is the
            // CRC of the 22-byte IMEI frame (4 + 15 + 1 + 2), and offset 60 is the CRC of the
            // 62-byte data frame.
            Assert.Equal(new[] { "01-" + BitConverter.ToString(imei, 20), "01-" + BitConverter.ToString(data, 60) }, h.AnswersHex);
            Assert.Equal(2, h.Records.Count);
            var r = h.Records[0];
            Assert.Equal("123456789012345", r.IMEI);
            // 1700000000 seconds after 1970-01-01 is 2023-11-14 22:13:20; the second record, 60
            // seconds later, lands at 22:14:20.
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20), r.MTDate);
            Assert.Equal(9, V(r, "sat"));
            Assert.Equal(55.751244, V(r, "lat"));
            Assert.Equal(37.618423, V(r, "lon"));
            Assert.Equal(12.5, V(r, "speed"), 6);
            Assert.Equal(90.5, V(r, "angle"), 6);
            Assert.Equal(150, V(r, "alt"));
            Assert.Equal(1.2, V(r, "hdop"), 6);
            Assert.Equal(new double[] { 0, 0, 1, 1 }, new[] { V(r, "state1"), V(r, "state2"), V(r, "state7"), V(r, "bb") });
            Assert.Equal(12.5, V(r, "extpwr"));
            Assert.Equal(4.1, V(r, "intpwr"));
            r = h.Records[1];
            Assert.Equal(new DateTime(2023, 11, 14, 22, 14, 20), r.MTDate);
            Assert.Equal(-33.8688, V(r, "lat"));
            Assert.Equal(-70.6693, V(r, "lon"));

            // a data frame with a bad CRC is neither stored nor acknowledged
            var bad = new DecoderHost("GT20");
            // Flipping one bit of the CRC's high byte is enough for the check to fail.
            data[61] ^= 1;
            bad.Feed(data);
            Assert.Empty(bad.Records);
            Assert.Empty(bad.Answers);

            // COM3 <a.b.c.d>,<time>: 02 04, four bytes, time, CRC; one without a dotted value is
            // reported sent but not sent
            Assert.True(h.W.SendCommand(new Tmsg { Message = "COM3 1.2.3.4,60" }));
            Assert.False(h.W.SendCommand(new Tmsg { Message = "COM3 none,60" }));
            Assert.Equal(BitConverter.ToString(WithCrc(H("0204 01020304 3C00"))), h.AnswersHex.Last());
            // Three answers in all: the two frame acknowledgements and the single COM3 frame, with
            // nothing queued for the undotted value.
            Assert.Equal(3, h.Answers.Count);
            Assert.Equal(new[] { "sent COM3 1.2.3.4,60", "sent COM3 none,60" }, h.Events);
        }

        [Fact]
        public void StoresTheSixByteRfidOfBothPacketKinds()
        {
            // one record, mask 03 04: binary state, power and the RFID 11 22 33 44 55 66
            byte[] one = WithCrc(H("2540 0100 0304 0100").Concat(Rec(1700000000, 55751244, 37618423)).Concat(H("112233445566")));
            // two-block packet (flags 0x50): extension mask 04, number 1, state, time, lat, lon,
            // speed, then layer 02 with the RFID
            byte[] two = WithCrc(H("1B50 0100 04 0100 00").Concat(BitConverter.GetBytes(1700000000)).Concat(BitConverter.GetBytes(55751244))
                .Concat(BitConverter.GetBytes(37618423)).Concat(H("7D00 02 112233445566")));
            var h = new DecoderHost("GT20");
            h.Feed(one);
            var h1 = new DecoderHost("GT20");
            h1.Feed(two);
            // The six RFID bytes 11..66, read little-endian, give 0x665544332211 in both layouts.
            Assert.Equal(0x665544332211, V(Assert.Single(h.Records), "rfid"));
            Assert.Equal(0x665544332211, V(Assert.Single(h1.Records), "rfid"));
        }

        [Fact]
        public void FindsTheImeiPacketAfterOneWithABadCrc()
        {
            byte[] imei = WithCrc(H("1200 0100").Concat(Encoding.ASCII.GetBytes("123456789012345")).Concat(new byte[] { 0 }));
            byte[] bad = (byte[])imei.Clone();
            bad[21] ^= 1;
            // The corrupted copy comes first in the buffer, so identification must pass over it
            // and still find the good frame behind it.
            Assert.Equal("GT20 123456789012345", new DecoderHost("GT20").Identify(bad.Concat(imei).ToArray()));
        }

        [Fact]
        public void KeepsAPacketThatComesInThreeReads()
        {
            byte[] data = WithCrc(H("1F40 0100 0300 0100").Concat(Rec(1700000000, 55751244, 37618423)));
            var h = new DecoderHost("GT20");
            h.Feed(data.Take(10).ToArray());
            h.Feed(data.Skip(10).Take(10).ToArray());
            h.Feed(data.Skip(20).ToArray());
            Assert.Equal(55.751244, V(Assert.Single(h.Records), "lat"));
            // Offset 33 is the CRC of this 35-byte frame (8 + 25 + 2), acknowledged once the third
            // read completes it.
            Assert.Equal("01-" + BitConverter.ToString(data, 33), Assert.Single(h.AnswersHex));
        }
    }
}
