/*
 * Checks the Neotech-TR10 line protocol through DecoderHost. Each CR-ended line starts with a type
 * tag such as #L#, #D#, #SD# or #P#, and is answered with the matching "#A..#1" text. The login
 * line sets the IMEI for later lines and also yields an empty record. Data lines give full records
 * and short-data lines give position only. The second test checks a packet whose tag itself is
 * split across reads.
 */
using System;
using IxmeTec;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>Neotech-TR10: CR-ended "#L#", "#D#", "#SD#" lines, each type acknowledged.</summary>
    public class NeotechTests
    {
        [Fact]
        public void LogsInDecodesDataAndShortDataAndAcknowledgesEach()
        {
            string login = "#L#123456789012345;NA\r";
            var h = new DecoderHost("Neotech-TR10");
            Assert.Equal("Neotech-TR10 123456789012345", h.Identify(System.Text.Encoding.ASCII.GetBytes(login)));
            // #D# fields: ddMMyy date, HHmmss time, ddmm.mmmm lat with N/S, dddmm.mmmm lon with
            // E/W, speed, angle, alt, sats, hdop, inputs, outputs, analog list and name:type:value
            // parameters.
            h.Feed(login + "#D#150324;134501;5545.1234;N;03737.5678;E;12;90;150;7;1.2;5;NA;1.5,2.25;NA;pwrext:2:12.5,cnt1:1:100\r"
                + "#SD#150324;134601;3352.1280;S;07040.1580;W;0;0;0;0\r");
            // One acknowledgement per line, in the order the lines arrived.
            Assert.Equal(new[] { "#AL#1", "#AD#1", "#ASD#1" }, h.Texts);
            Assert.Equal("123456789012345", h.W.IMEI);

            // the login's empty record is handed on as well
            Assert.Equal(3, h.Records.Count);
            // The login record carries no time, so its date stays at the DateTime default.
            Assert.Equal(default(DateTime), h.Records[0].MTDate);
            var r = h.Records[1];
            Assert.Equal(new DateTime(2024, 3, 15, 13, 45, 1), r.MTDate);
            Assert.Equal(55 + 45.1234 / 60, V(r, "lat"), 5);
            Assert.Equal(37 + 37.5678 / 60, V(r, "lon"), 5);
            Assert.Equal(12, V(r, "speed"));
            Assert.Equal(90, V(r, "angle"));
            Assert.Equal(150, V(r, "alt"));
            Assert.Equal(7, V(r, "sat"));
            Assert.Equal(1.2, V(r, "hdop"));
            // The inputs field 5 is binary 101, which sets di1 and di3 only.
            Assert.Equal(new double[] { 1, 0, 1, 0 }, new[] { V(r, "di1"), V(r, "di2"), V(r, "di3"), V(r, "di8") });
            Assert.Equal(new[] { 1.5, 2.25 }, new[] { V(r, "ai1"), V(r, "ai2") });
            Assert.Equal(12.5, V(r, "extpwr"));
            Assert.Equal(100, V(r, "cnt1"));
            // sos is expected to be 0 for this line.
            Assert.Equal(0, V(r, "sos"));
            r = h.Records[2];
            Assert.Equal(new DateTime(2024, 3, 15, 13, 46, 1), r.MTDate);
            Assert.Equal(-(33 + 52.128 / 60), V(r, "lat"), 5);
            Assert.Equal(-(70 + 40.158 / 60), V(r, "lon"), 5);
            Assert.Equal(0, V(r, "sat"));
        }

        [Fact]
        public void AcknowledgesAShortPacketAndWaitsForAPacketSplitEarly()
        {
            var h = new DecoderHost("Neotech-TR10");
            // A "#P#" packet is answered with "#AP#1" and needs no fields.
            h.Feed("#P#\r");
            Assert.Equal(new[] { "#AP#1" }, h.Texts);
            // "#SD" stops before the tag's closing '#', so nothing is acknowledged until the next
            // read completes the line.
            h.Feed("#SD");
            h.Feed("#150324;134601;3352.1280;S;07040.1580;W;0;0;0;0\r");
            Assert.Equal(new[] { "#AP#1", "#ASD#1" }, h.Texts);
            Assert.Equal(new DateTime(2024, 3, 15, 13, 46, 1), h.Records[1].MTDate);
        }
    }
}
