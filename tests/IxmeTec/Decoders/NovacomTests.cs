/*
 * Checks the Novacom flow through DecoderHost. An identity handshake (a 16-bit length and the
 * ASCII IMEI) is answered with 01. After it, a batch is a header with a data length, a codec byte,
 * a record count, big-endian records, the count repeated and a 4-byte tail. The batch is answered
 * with its count as four bytes. The tests check that records come out oldest first, that a batch
 * waits until it is complete, and that a batch of another codec is skipped so the next one can be
 * read.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>Novacom: an identity handshake, then batches of records answered with their count.</summary>
    public class NovacomTests
    {
        /// <summary>
        /// Takes the low n little-endian bytes and reverses them, giving an n-byte big-endian
        /// value; this also holds for negative numbers in two's complement.
        /// </summary>
        static byte[] BE(long v, int n) { return BitConverter.GetBytes(v).Take(n).Reverse().ToArray(); }

        static readonly byte[] Hello = new byte[] { 0, 0x0F }.Concat(Encoding.ASCII.GetBytes("123456789012345")).ToArray();

        /// <summary>One record with a 16-bit external power of 12500, behind the given codec byte.</summary>
        static byte[] OneRecordBatch(byte codec)
        {
            // Record: 8-byte milliseconds time, priority 0, then longitude and latitude in
            // ten-millionths of a degree (376184230 gives 37.618423).
            byte[] rec = BE(1700000000000, 8).Concat(new byte[] { 0 }).Concat(BE(376184230, 4)).Concat(BE(557512440, 4))
                .Concat(H("0000 0000 00 0000 00 01 00 01 4230D4 00 00")).ToArray();
            // 0x24 = 36 counts the codec, the count, the 33-byte record and the closing count
            // byte; four more bytes follow.
            return H("00000000 00 000024").Concat(new byte[] { codec, 1 }).Concat(rec).Concat(H("01 0000ABCD")).ToArray();
        }

        [Fact]
        public void AnswersTheHandshakeAndStoresABatchInTimeOrder()
        {
            byte[] hello = new byte[] { 0, 0x0F }.Concat(Encoding.ASCII.GetBytes("123456789012345")).ToArray();
            // newer record first: priority 1, alt -20, 8-bit di1 and 16-bit external power
            byte[] newer = BE(1700000060000, 8).Concat(new byte[] { 1 }).Concat(BE(376184230, 4)).Concat(BE(557512440, 4))
                .Concat(H("FFEC 005A 09 003C 00 02 01 0101 01 4230D4 00 00")).ToArray();
            // older record: a 32-bit counter and a 64-bit RFID
            byte[] older = BE(1700000000000, 8).Concat(new byte[] { 0 }).Concat(BE(-706693000, 4)).Concat(BE(-338688000, 4))
                .Concat(H("0000 0000 00 0000 00 02 00 00 01 4C000003E8 01 4E0000000000003039")).ToArray();
            // 0x52 = 82 covers codec, count, both records (79 bytes) and the closing count; 8 + 82
            // + 4 = 94.
            byte[] batch = H("00000000 00 000052 08 02").Concat(newer).Concat(older).Concat(H("02 0000ABCD")).ToArray();
            Assert.Equal(94, batch.Length);

            var h = new DecoderHost("Novacom");
            // The identity is checked on the whole protocol registry: the Novacom candidate must
            // carry the IMEI from the handshake.
            Assert.Contains(h.Registry.checkProtocols(hello, hello.Length), p => p.Proto == "Novacom" && p.IMEI == "123456789012345");
            h.Feed(hello);
            // a batch not yet all here waits for the rest
            h.Feed(batch.Take(50).ToArray());
            Assert.Empty(h.Records);
            h.Feed(batch.Skip(50).ToArray());
            // The handshake is answered with 01, and the batch with its record count 2 as four
            // big-endian bytes.
            Assert.Equal(new[] { "01", "00-00-00-02" }, h.AnswersHex);

            Assert.Equal(2, h.Records.Count);
            // The older record comes out first even though it was second in the batch, so records
            // are stored in time order.
            var r = h.Records[0];
            Assert.Equal("123456789012345", r.IMEI);
            // 1700000000000 milliseconds after 1970 is 2023-11-14 22:13:20.
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20), r.MTDate);
            Assert.Equal(-70.6693, V(r, "lon"), 9);
            Assert.Equal(-33.8688, V(r, "lat"), 9);
            Assert.Equal(1000, V(r, "cnt1"));
            Assert.Equal(12345, V(r, "rfid"));
            r = h.Records[1];
            Assert.Equal(new DateTime(2023, 11, 14, 22, 14, 20), r.MTDate);
            Assert.Equal(1, V(r, "act"));
            Assert.Equal(37.618423, V(r, "lon"), 9);
            Assert.Equal(55.751244, V(r, "lat"), 9);
            // FFEC is -20 as a signed 16-bit value.
            Assert.Equal(-20, V(r, "alt"));
            Assert.Equal(90, V(r, "angle"));
            Assert.Equal(9, V(r, "sat"));
            Assert.Equal(60, V(r, "speed"));
            Assert.Equal(1, V(r, "di1"));
            Assert.Equal(12.5, V(r, "extpwr"));
        }

        [Fact]
        public void ABatchWaitsForItsHeaderAndItsLastBytes()
        {
            byte[] batch = OneRecordBatch(8);
            var h = new DecoderHost("Novacom");
            h.Feed(Hello);
            h.Feed(batch.Take(10).ToArray());
            // all of the data length is here, but not the last record's value, count and CRC
            h.Feed(batch.Skip(10).Take(29).ToArray());
            Assert.Empty(h.Records);
            h.Feed(batch.Skip(39).ToArray());
            Assert.Equal(new[] { "01", "00-00-00-01" }, h.AnswersHex);
            Assert.Equal(12.5, V(Assert.Single(h.Records), "extpwr"));
        }

        [Fact]
        public void ABatchOfAnotherCodecIsSkippedAndTheNextOneRead()
        {
            var h = new DecoderHost("Novacom");
            h.Feed(Hello);
            // The batch with codec 0x10 gets neither a record nor an answer; its length is used to
            // skip to the codec 8 batch behind it.
            h.Feed(OneRecordBatch(0x10).Concat(OneRecordBatch(8)).ToArray());
            Assert.Equal(new[] { "01", "00-00-00-01" }, h.AnswersHex);
            Assert.Equal(12.5, V(Assert.Single(h.Records), "extpwr"));
        }
    }
}
