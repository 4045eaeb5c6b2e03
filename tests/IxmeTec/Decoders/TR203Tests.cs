/*
 * Tests the "TR-203" worker on "GSr" position records and a "GSi" info record fed in one read. The
 * record with an event is answered "GSC,imei,Ni*QQ!" and the others are not. Position fields come
 * longitude before latitude and date before time. The tests also check that a header cut before
 * the full serial is no match and that coordinates parse under another currency separator.
 */
using System;
using System.Linq;
using System.Text;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>TR-203: "GSr,..!" text records; an event record is answered "GSC,imei,Ni*QQ!".</summary>
    public class TR203Tests
    {
        [Fact]
        public void DecodesRecordsWithCellAndBatteryAndAnswersEvents()
        {
            string r1 = "GSr,123456789012345,1,0,2,0,3,150324,134501,E03737.5678,N5545.1234,150,10.0,90,7,1.2,3.9,250,01,1A2B,3C4D*00!";
            string r2 = "GSr,123456789012345,0,0,0,0,2,150324,134601,W07040.1580,S3352.1280,0,0,0,4,,3.7*00!";
            var h = new DecoderHost("TR-203");
            Assert.Equal("TR-203 123456789012345", h.Identify(Encoding.ASCII.GetBytes(r1)));
            h.Feed(r1 + "GSi,123456789012345,info*00!" + r2);
            // Only r1, whose event field is set, is answered; the GSi record and r2 get no answer.
            Assert.Equal(new[] { "GSC,123456789012345,Ni*QQ!" }, h.Texts);

            Assert.Equal(3, h.Records.Count);
            var r = h.Records[0];
            Assert.Equal("123456789012345", r.IMEI);
            Assert.Equal(new DateTime(2024, 3, 15, 13, 45, 1), r.MTDate);
            Assert.Equal(new double[] { 1, 1, 0 }, new[] { V(r, "state"), V(r, "act"), V(r, "sos") });
            Assert.Equal(37 + 37.5678 / 60, V(r, "lon"), 9);
            Assert.Equal(55 + 45.1234 / 60, V(r, "lat"), 9);
            Assert.Equal(150, V(r, "alt"));
            Assert.Equal(18.52, V(r, "speed"), 9);
            Assert.Equal(90, V(r, "angle"));
            Assert.Equal(7, V(r, "sat"));
            Assert.Equal(1.2, V(r, "hdop"));
            Assert.Equal(3.9, V(r, "bat"));
            // The cell fields 250, 01, 1A2B and 3C4D are expected as 250, 1, 6699 and 15437, with
            // the last two read as hex.
            Assert.Equal("250,1,6699,15437", r.StringSensors["cellid"]);

            // an info record carries only sos; a record with no event is not answered
            Assert.Equal(new[] { "sos" }, h.Records[1].Sensors.Keys.Cast<string>());
            r = h.Records[2];
            // With its event field 0, r2 stores no act at all rather than act 0.
            Assert.False(r.Sensors.ContainsKey("act"));
            // Its count field holds 4, but sat is expected as 0.
            Assert.Equal(0, V(r, "sat"));
            Assert.Equal(-(70 + 40.158 / 60), V(r, "lon"), 9);
            Assert.Equal(-(33 + 52.128 / 60), V(r, "lat"), 9);
            Assert.Equal(3.7, V(r, "bat"));
        }

        [Fact]
        public void HeaderNearTheEndOfTheChunkIsNoMatch()
        {
            byte[] chunk = Encoding.ASCII.GetBytes("GSr,1234567890123");   // 17 bytes, the serial not all there
            // With only 13 of the 15 digits present, checkProtocol must answer false.
            Assert.False(new TR203().checkProtocol(chunk, chunk.Length, out _));
        }

        [Fact]
        public void CoordinatesAreReadUnderACultureWhoseCurrencySeparatorDiffers()
        {
            var h = new DecoderHost("TR-203");
            h.FeedUnderAnotherCurrencySeparator(Encoding.ASCII.GetBytes("GSr,123456789012345,1,0,0,0,3,150324,134501,E03737.5678,N5545.1234,150,10.0,90,7,1.2,3.9*00!"));
            var r = Assert.Single(h.Records);
            Assert.Equal(37 + 37.5678 / 60, V(r, "lon"), 9);
            Assert.Equal(55 + 45.1234 / 60, V(r, "lat"), 9);
        }
    }
}
