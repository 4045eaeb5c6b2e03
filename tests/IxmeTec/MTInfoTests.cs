/*
 * Checks MTInfo's comma-separated text line both ways (GetStr and GetMTI), its sensor-name look-up
 * and its reduced GetStrFm4 line, then a TCamServer record read from a byte buffer at a start
 * offset. Each test builds its own input and shares no state with the others. The first test swaps
 * the thread culture and restores it in finally.
 */
using System;
using System.Globalization;
using System.Threading;
using IxmeTec;
using Xunit;

namespace Tests.IxmeTec
{
    /// <summary>The MTInfo text line and sensor look-up; the TCamServer record.</summary>
    public class MTInfoTests
    {
        [Fact]
        public void GetStrAndGetMTIRoundTripUnderACommaCulture()
        {
            // Saved so the finally can restore it; otherwise later tests on this thread would run
            // under ru-RU.
            var old = Thread.CurrentThread.CurrentCulture;
            // ru-RU uses a comma as its decimal separator. A culture-bound number format would
            // split 55.125 across two fields of the line, so the asserts show that GetStr writes a
            // point whatever the culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                var mt = new MTInfo { MTid = 42, MTDate = new DateTime(2024, 3, 5, 6, 7, 8), SRVDate = new DateTime(2024, 3, 5, 6, 7, 30) };
                mt.addSensor("lat", 55.125);
                mt.addSensor("speed", 36);
                mt.addSensor("driver", "Ivanov, I.");
                string line = mt.GetStr();
                Assert.StartsWith("42,2024-03-05 06:07:08,2024-03-05 06:07:30,", line);
                Assert.Contains("lat=55.125", line);
                // A string sensor is written with "==" and its commas turned into "|", so the
                // value can't break the comma split. GetMTI undoes both, as the driver check after
                // the round trip shows.
                Assert.Contains("driver==Ivanov| I.", line);

                var back = MTInfo.GetMTI(line);
                Assert.Equal(42UL, back.MTid);
                Assert.Equal(mt.MTDate, back.MTDate);
                Assert.Equal(mt.SRVDate, back.SRVDate);
                Assert.Equal(55.125, back.getSensorValue("lat"));
                Assert.Equal(36, back.getSensorValue("speed"));
                Assert.Equal("Ivanov, I.", back.StringSensors["driver"]);
            }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }

        [Fact]
        public void SensorNameFallsBackBetweenKeyAndKey1()
        {
            var mt = new MTInfo();
            mt.addSensor("ai", 5);
            mt.addSensor("di1", 1);
            mt.addSensor("fuel2", 30);
            // A name falls back only between key and key + "1": "ai1" finds "ai" and "di" finds
            // "di1", but "ai2" finds nothing and "fuel" doesn't find "fuel2". A missing name gives
            // NaN, not an exception.
            Assert.Equal(5, mt.getSensorValue("ai1"));
            Assert.Equal(1, mt.getSensorValue("di"));
            Assert.True(double.IsNaN(mt.getSensorValue("ai2")));
            Assert.True(double.IsNaN(mt.getSensorValue("fuel")));
        }

        [Fact]
        public void GetStrFm4LeavesOutPositionAndIsEmptyWithNothingElse()
        {
            var mt = new MTInfo();
            // An empty MTInfo gives "", and so do lat and speed alone, so position sensors are
            // left out. Other sensors are written as name=value.
            Assert.Equal("", mt.GetStrFm4());
            mt.addSensor("lat", 55.125);
            mt.addSensor("speed", 36);
            Assert.Equal("", mt.GetStrFm4());
            mt.addSensor("fuel", 30);
            Assert.Equal("fuel=30", mt.GetStrFm4());
        }

        [Fact]
        public void TCamServerReadsItsLittleEndianRecord()
        {
            // Packs year minus 1980 from bit 25, month from bit 21, day from bit 16, hour from bit
            // 11, minute from bit 5, and seconds halved in the low bits: 44 gives 2024 and 4 gives
            // 8 s, as the time_32 assert expects.
            uint time = (44u << 25) | (3u << 21) | (5u << 16) | (6u << 11) | (7u << 5) | 4u;
            byte[] data = new byte[24];
            // Fields start at offset 3, the start passed to the constructor. They are a 4-byte
            // serial at 3, the camera address byte at 7, time at 8, a 2-byte shot number at 12,
            // 4-byte size at 14, 4-byte page address at 18 and 2-byte page size at 22, ending
            // exactly at byte 24.
            BitConverter.GetBytes(0x01020304u).CopyTo(data, 3);
            data[7] = 2;
            BitConverter.GetBytes(time).CopyTo(data, 8);
            // 513 is 0x0201 and 256 is 0x0100, so a reader with the wrong byte order would get 258
            // and 1 and fail.
            BitConverter.GetBytes((ushort)513).CopyTo(data, 12);
            BitConverter.GetBytes(70000u).CopyTo(data, 14);
            BitConverter.GetBytes(0x10u).CopyTo(data, 18);
            BitConverter.GetBytes((ushort)256).CopyTo(data, 22);

            var cam = new TCamServer(data, 3);
            Assert.Equal(0x01020304u, cam.ser_num);
            Assert.Equal(2, cam.addr_cam);
            Assert.Equal(new DateTime(2024, 3, 5, 6, 7, 8), cam.time_32);
            Assert.Equal(513, cam.num_shot);
            Assert.Equal(70000u, cam.size);
            Assert.Equal(0x10u, cam.page_addr);
            Assert.Equal(256, cam.page_size);
        }
    }
}
