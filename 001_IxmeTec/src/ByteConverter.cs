/*
 * Reads fixed-size numbers from byte arrays. fromLI and fromBI build a ulong from size bytes at
 * start, and each public getter casts it to its type; the float reader takes the same four
 * little-endian bytes as an IEEE single.
 */
using System;

namespace FM.Digy
{
    /// <summary>
    /// Reads numbers from a byte array at a start index: LI is little-endian (least significant
    /// byte first), BI is big-endian.
    /// </summary>
    public static class ByteConverter
    {
        /// <summary>
        /// Bit n of b, counted from the least significant bit (0..7): 1 or 0.
        /// </summary>
        public static int getBit(byte b, int n)
        {
            // For example, b = 0x05 and n = 2 gives (0x05 >> 2) & 1 = 1.
            return (b >> n) & 1;
        }

        /// <summary>
        /// start + size must not pass the array's end, or indexing throws.
        /// </summary>
        static ulong fromLI(byte[] data, int start, int size)
        {
            ulong v = 0;
            // Walks from the last byte so the first ends lowest: bytes 01 02 give 0x0201.
            for (int i = size - 1; i >= 0; i--)
                v = (v << 8) | data[start + i];
            return v;
        }

        static ulong fromBI(byte[] data, int start, int size)
        {
            ulong v = 0;
            // Bytes 01 02 give 0x0102.
            for (int i = 0; i < size; i++)
                v = (v << 8) | data[start + i];
            return v;
        }

        public static float getFloatFromLI(byte[] data, int start)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes((uint)fromLI(data, start, 4)), 0);
        }

        /// <summary>
        /// The casts keep the low bits, so bytes FF FF give -1 as a short.
        /// </summary>
        public static short getShortFromLI(byte[] data, int start) { return (short)fromLI(data, start, 2); }
        public static short getShortFromBI(byte[] data, int start) { return (short)fromBI(data, start, 2); }
        public static ushort getUshortFromLI(byte[] data, int start) { return (ushort)fromLI(data, start, 2); }
        public static ushort getUshortFromBI(byte[] data, int start) { return (ushort)fromBI(data, start, 2); }
        public static int getIntFromLI(byte[] data, int start) { return (int)fromLI(data, start, 4); }
        public static int getIntFromBI(byte[] data, int start) { return (int)fromBI(data, start, 4); }
        public static uint getUintFromLI(byte[] data, int start) { return (uint)fromLI(data, start, 4); }
        public static uint getUintFromBI(byte[] data, int start) { return (uint)fromBI(data, start, 4); }
        public static long getLongFromBI(byte[] data, int start) { return (long)fromBI(data, start, 8); }
        public static ulong getUlongFromBI(byte[] data, int start) { return fromBI(data, start, 8); }
    }
}
