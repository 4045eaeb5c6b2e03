/*
 * Drives the "ShtrihM" worker with text packets. A login packet is answered with an ACS line that
 * carries the worker's pass and an xor checksum. A data packet stores one record from its GPRMC,
 * GPIOP and ODM lines and is answered "$RCD<end>". A $MSG packet in code page 1251 becomes a text
 * event, even when its first read ends after three bytes and a data packet follows it in the same
 * read.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;
using static Tests.IxmeTec.Decoders.DecoderHost;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>ShtrihM: "$TACHO"/"$MSG" packets of CR LF lines ended by "$&lt;end&gt;".</summary>
    public class ShtrihMTests
    {
        [Fact]
        public void AnswersTheLoginStoresAReadingAndPassesAMessageOn()
        {
            const string head = "$TACHORUS,00012345,2,1,3.5,9600,0*00\r\n";
            string login = head + "$ATN,1234*00\r\n$<end>\r\n";
            string data = head + "$GPRMC,134501,A,5545.1234,N,03737.5678,E,10.0,90.0,150324*00\r\n"
                + "$GPIOP,10000101,0,12.5,100,200,3.5*00\r\n$ODM,123.4*00\r\n$<end>\r\n";
            byte[] msg = Encoding.GetEncoding(1251).GetBytes("$MSG,\"Диспетчер\",\"Заедьте на базу\"*00\r\n$<end>\r\n");

            var h = new DecoderHost("ShtrihM");
            // The identifier is reported as 12345, while records keep the header's 00012345 with
            // its leading zeros.
            Assert.Equal("ShtrihM 12345", h.Identify(Encoding.ASCII.GetBytes(login)));
            // pass is set before the login is fed because the expected login answer carries it.
            h.W.pass = "secret";
            h.Feed(login + data);
            h.Feed(msg);
            string acs = "ACS,00000000464F5254,secret";
            // The checksum is the xor of the bytes between "$" and "*", written as two lowercase
            // hex digits; the $MSG packet adds no answer.
            Assert.Equal(new[] { "$" + acs + "*" + Xor(Encoding.ASCII.GetBytes(acs)).ToString("x2") + "\r\n$<end>\r\n", "$RCD<end>\r\n" }, h.Texts);
            Assert.Equal(new[] { "text Диспетчер Заедьте на базу" }, h.Events);

            var r = Assert.Single(h.Records);
            Assert.Equal("00012345", r.IMEI);
            Assert.Equal(new DateTime(2024, 3, 15, 13, 45, 1), r.MTDate);
            Assert.Equal(5, V(r, "sat"));
            Assert.Equal(55 + 45.1234 / 60, V(r, "lat"), 9);
            Assert.Equal(37 + 37.5678 / 60, V(r, "lon"), 9);
            Assert.Equal(18.52, V(r, "speed"), 9);
            Assert.Equal(90, V(r, "angle"));
            Assert.Equal(new double[] { 1, 1, 0, 1, 0 }, new[] { V(r, "bb"), V(r, "di1"), V(r, "di2"), V(r, "di3"), V(r, "di7") });
            Assert.Equal(new[] { 12.5, 3.5, 100, 200 }, new[] { V(r, "ai1"), V(r, "ai2"), V(r, "lls1"), V(r, "lls2") });
            // The odometer value 123.4 is expected back as 123.4 × 100 = 12340.
            Assert.Equal(12340, V(r, "dist"), 9);
        }

        [Fact]
        public void AShortMessageSplitEarlyIsPassedOnAndThePacketAfterItRead()
        {
            const string msg = "$MSG,\"A\",\"hi\"*00\r\n$<end>\r\n";
            string data = "$TACHORUS,00012345,2,1,3.5,9600,0*00\r\n$GPRMC,134501,A,5545.1234,N,03737.5678,E,10.0,90.0,150324*00\r\n"
                + "$GPIOP,10000101,0,12.5,100,200,3.5*00\r\n$ODM,123.4*00\r\n$<end>\r\n";
            var h = new DecoderHost("ShtrihM");
            // The first read holds only "$MS", too little to tell which kind of packet it is.
            h.Feed(msg.Substring(0, 3));
            h.Feed(msg.Substring(3) + data);
            Assert.Equal(new[] { "text A hi" }, h.Events);
            Assert.Equal(new[] { "$RCD<end>\r\n" }, h.Texts);
            Assert.Single(h.Records);
            // and alone
            h.Feed(msg);
            Assert.Equal(new[] { "text A hi", "text A hi" }, h.Events);
        }
    }
}
