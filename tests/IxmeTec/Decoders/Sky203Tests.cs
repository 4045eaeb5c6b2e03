/*
 * Checks that the "SkyAndroid" worker splits "SKr,...*cs!" records fed in one read, answers each
 * one with its checksum text and stores a record for each body. The second record adds south/west
 * signs and empty trailing fields.
 */
using System;
using System.Text;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>SkyAndroid (Sky203): "SKr,..*cs!" text records, each answered with its xor.</summary>
    public class Sky203Tests
    {
        /// <summary>
        /// Two lowercase hex digits of the xor of every body byte, the same text the worker is
        /// expected to send back.
        /// </summary>
        static string Cs(string body) { return Xor(Encoding.ASCII.GetBytes(body)).ToString("x2"); }

        [Fact]
        public void DecodesRecordsAndAnswersEachWithItsChecksum()
        {
            string b1 = "SKr,123456789012345,1,0,1,0,3,134501,150324,N5545.1234,E03737.5678,150,10.0,90,7,1.2,3.9,0105,1250,300,15";
            string b2 = "SKr,123456789012345,2,0,2,0,2,134601,150324,S3352.1280,W07040.1580,0,0,0,4,,,,,,";
            var h = new DecoderHost("SkyAndroid");
            Assert.Equal("SkyAndroid 123456789012345", h.Identify(Encoding.ASCII.GetBytes(b1)));
            h.Feed(b1 + "*" + Cs(b1) + "!" + b2 + "*" + Cs(b2) + "!");
            Assert.Equal(new[] { Cs(b1), Cs(b2) }, h.Texts);

            Assert.Equal(2, h.Records.Count);
            var r = h.Records[0];
            Assert.Equal("123456789012345", r.IMEI);
            Assert.Equal(new DateTime(2024, 3, 15, 13, 45, 1), r.MTDate);
            Assert.Equal(new double[] { 1, 4, 1 }, new[] { V(r, "state"), V(r, "act"), V(r, "sos") });
            Assert.Equal(55 + 45.1234 / 60, V(r, "lat"), 9);
            Assert.Equal(37 + 37.5678 / 60, V(r, "lon"), 9);
            Assert.Equal(150, V(r, "alt"));
            Assert.Equal(18.52, V(r, "speed"), 9);
            Assert.Equal(90, V(r, "angle"));
            Assert.Equal(7, V(r, "sat"));
            Assert.Equal(1.2, V(r, "hdop"));
            Assert.Equal(3.9, V(r, "bat"));
            Assert.Equal(new double[] { 1, 0, 1, 1, 0 }, new[] { V(r, "di1"), V(r, "di2"), V(r, "di3"), V(r, "di9"), V(r, "di12") });
            // The fields 1250 and 300 are expected as 12.5 and 3, the raw value divided by 100.
            Assert.Equal(new[] { 12.5, 3 }, new[] { V(r, "ai1"), V(r, "ai2") });
            Assert.Equal(15, V(r, "gsm"));

            r = h.Records[1];
            // Although the second record's count field holds 4, its sat is expected as 0.
            Assert.Equal(new double[] { 1, 0, 0 }, new[] { V(r, "act"), V(r, "sos"), V(r, "sat") });
            // S and W make the degrees negative: S3352.1280 gives -(33 + 52.128 / 60).
            Assert.Equal(-(33 + 52.128 / 60), V(r, "lat"), 9);
            Assert.Equal(-(70 + 40.158 / 60), V(r, "lon"), 9);
        }
    }
}
