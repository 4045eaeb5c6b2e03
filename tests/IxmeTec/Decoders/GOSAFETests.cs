/*
 * Drives GOSAFE text messages through a DecoderHost and checks identification, the decoded fields,
 * buffering across reads and that nothing is ever answered. The first test feeds a data-less
 * heartbeat, one whole message and the first 60 characters of a second message in one read. It
 * then feeds the rest, so a second record can appear only once the closing '#' has arrived. The
 * second test checks that a field without a colon is passed over while the fields around it still
 * decode.
 */
using System;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>GOSAFE: "*GS02,imei,name:value,...#" text messages, nothing answered.</summary>
    public class GOSAFETests
    {
        [Fact]
        public void DecodesGpsCellAndAdcFieldsAndWaitsForTheTerminator()
        {
            var h = new DecoderHost("GOSAFE");
            string first = "*GS02,865112022009726,gps:311224080100;A;N5545.0746;E03737.1054;12.5;90.5,cll:250023003136993,mgr:1500,adc:0;12.25;1;24.5#";
            string second = "*GS02,865112022009726,gps:010125101500;V;S3352.128;W07040.158;0;0,cll:101500010125;250;01;1234;5678#";
            Assert.Equal("GOSAFE 865112022009726", h.Identify(System.Text.Encoding.ASCII.GetBytes(first)));

            // a heartbeat with no data is skipped; the second message waits for its '#'
            h.Feed("*GS02,865112022009726#" + first + second.Substring(0, 60));
            // Only the first message is complete at this point: the heartbeat yields no record,
            // and the cut-off second message yields none until its '#' arrives.
            var r = Assert.Single(h.Records);
            h.Feed(second.Substring(60));
            Assert.Equal(2, h.Records.Count);
            Assert.Empty(h.Answers);

            Assert.Equal("865112022009726", r.IMEI);
            Assert.Equal(new DateTime(2024, 12, 31, 8, 1, 0), r.MTDate);
            Assert.Equal(5, V(r, "sat"));
            // Latitude is degrees plus minutes over 60: N5545.0746 gives 55 + 45.0746 / 60,
            // compared to nine decimal places.
            Assert.Equal(55 + 45.0746 / 60, V(r, "lat"), 9);
            Assert.Equal(37 + 37.1054 / 60, V(r, "lon"), 9);
            Assert.Equal(12.5, V(r, "speed"));
            Assert.Equal(90.5, V(r, "angle"));
            Assert.Equal(1500, V(r, "dist"));
            Assert.Equal(12.25, V(r, "extpwr"));
            Assert.Equal(24.5, V(r, "temppcb"));
            Assert.Equal("250023003136993", r.StringSensors["cellid"]); // the plain cell field keeps the gps time

            r = h.Records[1];
            Assert.Equal(new DateTime(2025, 1, 1, 10, 15, 0), r.MTDate);
            Assert.Equal(0, V(r, "sat"));
            // The S and W hemisphere letters make the values negative: S3352.128 gives -(33 +
            // 52.128 / 60).
            Assert.Equal(-(33 + 52.128 / 60), V(r, "lat"), 9);
            Assert.Equal(-(70 + 40.158 / 60), V(r, "lon"), 9);
            // The cll field with several parts loses its leading part, and the remaining
            // semicolon-separated parts are expected joined with commas.
            Assert.Equal("250,01,1234,5678", r.StringSensors["cellid"]);
        }

        [Fact]
        public void SkipsAFieldWithoutAColonAndKeepsTheReport()
        {
            var h = new DecoderHost("GOSAFE");
            // The trailing "gfs;255;65535" field has no colon, yet the gps and mgr fields before
            // it must still decode into one record.
            h.Feed("*GS02,865112022009726,gps:311224080100;A;N5545.0746;E03737.1054;12.5;90.5,mgr:1500,gfs;255;65535#");
            var r = Assert.Single(h.Records);
            Assert.Equal(55 + 45.0746 / 60, V(r, "lat"), 9);
            Assert.Equal(1500, V(r, "dist"));
        }
    }
}
