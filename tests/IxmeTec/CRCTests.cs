using System.Text;
using IxmeTec;
using Xunit;

namespace Tests.IxmeTec
{
    /// <summary>
    /// CRC's algorithms against their published check values (the CRC of the ASCII bytes
    /// "123456789"), and the plain sums against sums worked out by hand; each taken from an offset.
    /// </summary>
    public class CRCTests
    {
        [Fact]
        public void EachAlgorithmGivesItsCheckValue()
        {
            byte[] d = Encoding.ASCII.GetBytes("x123456789");
            Assert.Equal(0xBB3D, CRC.CRC_16(d, 1, 9));                    // CRC-16/ARC
            Assert.Equal(0x4B37, CRC.CRC_16_Modbus(d, 1, 9));             // CRC-16/MODBUS
            Assert.Equal(0xBB3D, CRC.CRC_16_ModbusTeltonika(d, 1, 9));    // CRC-16/IBM (ARC)
            Assert.Equal(0xA1, CRC.CRC_1wire(d, 1, 9));                   // CRC-8/MAXIM
            Assert.Equal(0x31 + 0x32 + 0x33 + 0x34 + 0x35 + 0x36 + 0x37 + 0x38 + 0x39, CRC.CRCwordSumm(d, 1, 9));   // 0x01DD
            Assert.Equal(0x31, CRC.CRCxor(d, 1, 9));                      // 31^32=03 ^33=30 ^34=04 ^35=31 ^36=07 ^37=30 ^38=08 ^39=31
        }
    }
}
