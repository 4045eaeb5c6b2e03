/*
 * Feeds two CRLF-ended AVL lines through DecoderHost. It checks the registry's name and id, that a
 * line cut across two reads is stored only once whole, the sensor values taken from each line's
 * fields, and that nothing is answered.
 */
using System;
using System.Linq;
using System.Text;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    public class AVLTests
    {
        /// <summary>
        /// Two lines, the second cut over two reads: each is a record once whole; a fix west of
        /// Greenwich and north of the equator keeps its northern latitude. AVL answers nothing.
        /// </summary>
        [Fact]
        public void LinesAreRecordsOnceWhole()
        {
            byte[] lines = Encoding.ASCII.GetBytes(
                "$$AE356000000000009|AA$GPRMC,093005.000,A,5545.1200,N,03730.6000,E,10.0,45.0,150324,,*00|02.0|01.2|0.9|011111111110|20240315093005|04121250|01230456|00000000|0253|0000\r\n" +
                "$$AE356000000000009|AB$GPRMC,101500.000,V,4042.6000,N,07400.6000,W,0.0,0.0,150324,,*00|02.0|01.2|0.9|111111111111|20240315101500|04121250|01230456|00000000|-053|0000\r\n");

            var host = new DecoderHost("AVL");
            Assert.Equal("AVL 356000000000009", host.Identify(lines));
            // The first line is 169 bytes, so these 200 bytes hold it whole plus 31 bytes of the
            // second line, which must wait for the rest.
            host.Feed(lines.Take(200).ToArray());
            Assert.Single(host.Records);
            host.Feed(lines.Skip(200).ToArray());

            Assert.Equal(2, host.Records.Count);
            MTInfo a = host.Records[0], b = host.Records[1];
            Assert.Equal(new[] { "356000000000009", "356000000000009" }, new[] { a.IMEI, b.IMEI });
            Assert.Equal(new DateTime(2024, 3, 15, 9, 30, 5), a.MTDate);
            // Worked values: 5545.1200 N is 55 + 45.12/60 = 55.752, 10.0 knots is 18.52, "AA" is
            // 0xAA = 170 and "0253" is 25.3.
            Assert.Equal(new[] { 170, 5, 55.752, 37.51, 18.52, 45, 1.2, 1, 0, 0, 1, 4.12, 12.5, 1.23, 4.56, 25.3 },
                new[] { "act", "sat", "lat", "lon", "speed", "angle", "hdop", "sos", "di5", "di1", "do4", "intpwr", "extpwr", "ai1", "ai2", "ai3" }.Select(k => Math.Round(V(a, k), 6)));
            Assert.Equal(new DateTime(2024, 3, 15, 10, 15, 0), b.MTDate);
            // Status V gives 0 satellites, W makes the longitude negative, and "-053" gives -5.3.
            Assert.Equal(new[] { 171, 0, 40.71, -74.01, 0, -5.3 },
                new[] { "act", "sat", "lat", "lon", "sos", "ai3" }.Select(k => Math.Round(V(b, k), 6)));
            Assert.Empty(host.Answers);
        }
    }
}
