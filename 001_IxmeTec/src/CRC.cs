namespace IxmeTec
{
    /// <summary>
    /// Checksums the decoders check, each over length bytes of data from start.
    /// </summary>
    public static class CRC
    {
        /// <summary>
        /// Reflected CRC-16 with polynomial 0xA001 (0x8005) and no final xor, from init.
        /// </summary>
        static ushort crc16A001(byte[] data, int start, int length, ushort init)
        {
            ushort crc = init;
            for (int i = start; i < start + length; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }

        /// <summary>CRC-16 (CRC-16/ARC): polynomial 0x8005 reflected, init 0 (ZENREREX frames).</summary>
        public static ushort CRC_16(byte[] data, int start, int length)
        {
            return crc16A001(data, start, length, 0);
        }

        /// <summary>CRC-16/MODBUS: polynomial 0x8005 reflected, init 0xFFFF (GalileoSky, GT20).</summary>
        public static ushort CRC_16_Modbus(byte[] data, int start, int length)
        {
            return crc16A001(data, start, length, 0xFFFF);
        }

        /// <summary>Teltonika's CRC-16/IBM: the Modbus routine started from 0 (FM4).</summary>
        public static ushort CRC_16_ModbusTeltonika(byte[] data, int start, int length)
        {
            return crc16A001(data, start, length, 0);
        }

        /// <summary>The same over a receive buffer, start counted from its start section.</summary>
        public static ushort CRC_16_ModbusTeltonika(TBuff buff, int start, int length)
        {
            byte[] p;
            buff.getPaket(length, start, out p);
            return CRC_16_ModbusTeltonika(p, 0, length);
        }

        /// <summary>Dallas/Maxim 1-Wire CRC-8: polynomial 0x31 reflected (0x8C), init 0 (AutoGraph).</summary>
        public static byte CRC_1wire(byte[] data, int start, int length)
        {
            byte crc = 0;
            for (int i = start; i < start + length; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++)
                    crc = (crc & 1) != 0 ? (byte)((crc >> 1) ^ 0x8C) : (byte)(crc >> 1);
            }
            return crc;
        }

        /// <summary>Sum of the bytes kept in 16 bits (DT20).</summary>
        public static ushort CRCwordSumm(byte[] data, int start, int length)
        {
            ushort sum = 0;
            for (int i = start; i < start + length; i++)
                sum += data[i];
            return sum;
        }

        /// <summary>Xor of the bytes (Granit, Sky203).</summary>
        public static byte CRCxor(byte[] data, int start, int length)
        {
            byte x = 0;
            for (int i = start; i < start + length; i++)
                x ^= data[i];
            return x;
        }
    }
}
