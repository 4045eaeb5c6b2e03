/*
 * Feeds the "TK-102" worker its message forms, both in one stream and split across reads: a
 * "##,imei:" login, "imei:" reports carrying the device's own date and time, GPRMC sentences
 * tagged with the IMEI, and a bare 16-byte "imei;" heartbeat. The tests check the answers and the
 * stored records. They also check that a device time too far from now is not kept, and that
 * numbers parse the same under a culture whose currency separator differs.
 */
using System;
using System.Text;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>TK-102: "##,imei:" login, "imei:" reports, GPRMC reports and 16-byte heartbeats.</summary>
    public class TK102Tests
    {
        [Fact]
        public void AnswersLoginAndHeartbeatAndDecodesBothReportForms()
        {
            // The report time is built from the clock, one minute back, so it falls within the
            // accepted window; old is two hours back, well outside it.
            DateTime now = DateTime.UtcNow.AddMinutes(-1), old = now.AddHours(-2);
            // Drops the fraction of a second because the report carries only whole seconds and
            // MTDate must compare equal.
            now = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
            string login = "##,imei:359587010124900,A;";
            // A speed of 10.00 knots is expected back as 10 × 1.852 = 18.52.
            string report = $"imei:359587010124900,tracker,{now:yyMMddHHmm},,F,{now:HHmmss}.000,A,5545.1234,N,03737.5678,E,10.00,;";
            string stale = $"imei:359587010124900,tracker,{old:yyMMddHHmm},,F,{old:HHmmss}.000,V,5545.1234,N,03737.5678,E,0,;";
            string gprmc = "2403151345,+79001234567,GPRMC,134501.000,A,3352.1280,S,07040.1580,W,5.00,270.00,150324,,,A*62,F,imei:359587010124900,07,150.0,F:4.10V,0\r";

            var h = new DecoderHost("TK-102");
            Assert.Equal("TK-102 359587010124900", h.Identify(Encoding.ASCII.GetBytes(login)));
            // The last 16 bytes, 15 digits and ";", are the heartbeat.
            h.Feed(login + report + stale + gprmc + "359587010124900;");
            Assert.Equal(new[] { "LOAD", "**,imei:359587010124900,C,30s", "ON" }, h.Texts);

            Assert.Equal(3, h.Records.Count);
            var r = h.Records[0];
            Assert.Equal("359587010124900", r.IMEI);
            Assert.Equal(now, r.MTDate);
            Assert.Equal(5, V(r, "sat"));
            Assert.Equal(55 + 45.1234 / 60, V(r, "lat"), 9);
            Assert.Equal(37 + 37.5678 / 60, V(r, "lon"), 9);
            Assert.Equal(18.52, V(r, "speed"), 9);
            // a device time more than 30 minutes off is dropped
            Assert.Equal(DateTime.MinValue, h.Records[1].MTDate);
            // The stale record is still stored, but with neither a time nor satellites.
            Assert.Equal(0, V(h.Records[1], "sat"));

            r = h.Records[2];
            Assert.Equal("359587010124900", r.IMEI);
            Assert.Equal(new DateTime(2024, 3, 15, 13, 45, 1), r.MTDate);
            Assert.Equal(-(33 + 52.128 / 60), V(r, "lat"), 9);
            Assert.Equal(-(70 + 40.158 / 60), V(r, "lon"), 9);
            // 5.00 knots gives 9.26, the field 07 gives the satellites, and "F:4.10V" gives intpwr
            // 4.1.
            Assert.Equal(9.26, V(r, "speed"), 9);
            Assert.Equal(270, V(r, "angle"));
            Assert.Equal(7, V(r, "sat"));
            Assert.Equal(4.1, V(r, "intpwr"));
        }

        [Fact]
        public void ReportsSplitOverTwoReadsAreDecodedWhole()
        {
            string report = "imei:359587010124900,tracker,2403151345,,F,134501.000,A,5545.1234,N,03737.5678,E,10.00,;";
            string gprmc = "2403151345,+79001234567,GPRMC,134501.000,A,3352.1280,S,07040.1580,W,5.00,270.00,150324,,,A*62,F,imei:359587010124900,07,150.0,F:4.10V,0\r";
            var h = new DecoderHost("TK-102");
            // Cuts the "imei:" report after 60 characters and the GPRMC sentence after 80, so each
            // read ends in the middle of a message.
            h.Feed(report.Substring(0, 60));
            h.Feed(report.Substring(60) + gprmc.Substring(0, 80));
            h.Feed(gprmc.Substring(80));

            Assert.Equal(2, h.Records.Count);
            Assert.Equal(37 + 37.5678 / 60, V(h.Records[0], "lon"), 9);
            Assert.Equal(18.52, V(h.Records[0], "speed"), 9);
            Assert.Equal(-(70 + 40.158 / 60), V(h.Records[1], "lon"), 9);
            Assert.Equal(4.1, V(h.Records[1], "intpwr"));
        }

        [Fact]
        public void CoordinatesAreReadUnderACultureWhoseCurrencySeparatorDiffers()
        {
            var h = new DecoderHost("TK-102");
            // This GPRMC sentence stops right after its IMEI, with no satellite or power fields.
            h.FeedUnderAnotherCurrencySeparator(Encoding.ASCII.GetBytes("imei:359587010124900,tracker,2403151345,,F,134501.000,A,5545.1234,N,03737.5678,E,10.00,;"
                + "2403151345,+79001234567,GPRMC,134501.000,A,3352.1280,S,07040.1580,W,5.00,270.00,150324,,,A*62,F,imei:359587010124900\r"));
            Assert.Equal(2, h.Records.Count);
            Assert.Equal(55 + 45.1234 / 60, V(h.Records[0], "lat"), 9);
            Assert.Equal(-(33 + 52.128 / 60), V(h.Records[1], "lat"), 9);
        }
    }
}
