using System;
using System.Linq;
using System.Text;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    public class AutoGraphTests
    {
        const uint Serial = 100123;

        /// <summary>'$', total length, serial, type, packet number, 8 bytes, body, 1-Wire CRC.</summary>
        static byte[] Frame(byte type, byte number, params object[] body)
        {
            byte[] b = Bytes(body);
            byte[] f = Bytes((byte)0x24, b.Length + 20, Serial, type, number, Zeros(8), b);
            return Bytes(f, CRC.CRC_1wire(f, 0, f.Length));
        }

        /// <summary>A 16-byte record: time (month 31 days, year 12 months from 2009) and flags, 8 data bytes, inputs, ignition, CRC.</summary>
        static byte[] Record(DateTime t, bool data, byte[] eight, byte di)
        {
            uint time = (uint)((t.Year - 2009) * 32140800 + (t.Month - 1) * 2678400 + (t.Day - 1) * 86400 + (int)t.TimeOfDay.TotalSeconds);
            byte[] r = Bytes(time | (data ? 0x80000000u : 0), eight, di, (byte)3, (byte)1);
            return Bytes(r, CRC.CRC_1wire(r, 0, 15));
        }

        /// <summary>
        /// A frame of three records, the first two of one time, is two records and one DATA
        /// ACCEPT with its number; a frame with a bad CRC is neither stored nor answered; a
        /// photo's pages (TCamServer) are begun and appended at their addresses, each answered.
        /// </summary>
        [Fact]
        public void RecordsOfOneTimeAreJoinedAndPhotoPagesAppended()
        {
            DateTime t = DateTime.UtcNow.Date.AddDays(-1).AddHours(9);
            byte[] frame = Frame(0, 5,
                Record(t, false, Bytes(66900000, 45150000 | 0x20000000), 0x05),
                Record(t, true, new byte[] { 0x04, 0x44, 0x01, 45, 0, 150, 0, 0x01 }, 0x05),
                Record(t.AddMinutes(1), false, Bytes(66600000, 45000000 | 0x20000000), 0));

            var host = new DecoderHost("AutoGraph");
            Assert.Equal("AutoGraph " + Serial, host.Identify(frame));
            host.Feed(frame);

            Assert.Equal(2, host.Records.Count);
            MTInfo a = host.Records[0], b = host.Records[1];
            Assert.All(host.Records, r => Assert.Equal(Serial.ToString(), r.IMEI));
            Assert.Equal(new[] { t, t.AddMinutes(1) }, new[] { a.MTDate, b.MTDate });
            Assert.Equal(new[] { 55.75, 37.625, 59.94, 90, 150, 1, 0, 1, 1 },
                new[] { "lat", "lon", "speed", "angle", "alt", "di1", "di2", "di3", "di9" }.Select(k => Math.Round(V(a, k), 6)));
            Assert.Equal(new[] { 55.5, 37.5, 5, 0 }, new[] { "lat", "lon", "sat", "di1" }.Select(k => Math.Round(V(b, k), 6)));
            Assert.Equal("DATA ACCEPT=5\r\n", Encoding.ASCII.GetString(Assert.Single(host.Answers)));

            byte[] bad = Frame(0, 6, Record(t, false, Bytes(66900000, 45150000 | 0x20000000), 0));
            bad[bad.Length - 1] ^= 0xFF;
            host.Feed(bad);
            Assert.Equal(2, host.Records.Count);
            Assert.Single(host.Answers);

            uint shot = (44u << 25) | (3 << 21) | (15 << 16) | (9 << 11) | (30 << 5) | 2; // 2024-03-15 09:30:04
            host.Feed(Frame(5, 7, Serial, (byte)0, shot, (ushort)12, 6u, 0u, (ushort)4, new byte[] { 0xAA, 0xBB, 0xCC, 0xDD }));
            host.Feed(Frame(5, 8, Serial, (byte)0, shot, (ushort)12, 6u, 4u, (ushort)2, new byte[] { 0xEE, 0xFF }));
            Assert.Equal(3, host.Events.Count);
            Assert.Matches(@"^new 7_12\.jpg\S* 2024-03-15 09:30:04 6$", host.Events[0]);
            Assert.Matches(@"^append 7_12\.jpg\S* 0 AA-BB-CC-DD$", host.Events[1]);
            Assert.Matches(@"^append 7_12\.jpg\S* 4 EE-FF$", host.Events[2]);
            Assert.Equal(new[] { "DATA ACCEPT=7\r\n", "DATA ACCEPT=8\r\n" }, host.Answers.Skip(1).Select(x => Encoding.ASCII.GetString(x)));
        }

        /// <summary>A record whose position is zero, though flagged as found, has no satellites.</summary>
        [Fact]
        public void ZeroPositionIsNoFix()
        {
            DateTime t = DateTime.UtcNow.Date.AddDays(-1).AddHours(9);
            var host = new DecoderHost("AutoGraph");
            host.Feed(Frame(0, 5, Record(t, false, Bytes(0, 0x20000000), 0)));

            MTInfo r = Assert.Single(host.Records);
            Assert.Equal(new[] { 0.0, 0, 0 }, new[] { "lat", "lon", "sat" }.Select(k => V(r, k)));
        }

        /// <summary>A stray '$' whose length field is zero is stepped over, and the frame after it is stored and answered.</summary>
        [Fact]
        public void StrayStartWithZeroLengthIsSkipped()
        {
            DateTime t = DateTime.UtcNow.Date.AddDays(-1).AddHours(9);
            var host = new DecoderHost("AutoGraph");
            host.Feed(Bytes((byte)0x24, 0, 0x44332211, (byte)0, Frame(0, 6, Record(t, false, Bytes(66900000, 45150000 | 0x20000000), 0))));

            Assert.Equal(t, Assert.Single(host.Records).MTDate);
            Assert.Equal("DATA ACCEPT=6\r\n", Encoding.ASCII.GetString(Assert.Single(host.Answers)));
        }
    }
}
