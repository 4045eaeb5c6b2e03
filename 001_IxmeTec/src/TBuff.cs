using System;

namespace IxmeTec
{
    /// <summary>
    /// Receive buffer of a Tworker. Bytes are held in deprecated_buff from index 0; the start
    /// section is the index of the first unread byte. getByte, the indexer, getPaket and getLength
    /// count from the start section; NextByteStartSection moves it forward; add drops the bytes
    /// already read, so after add the start section is 0.
    /// </summary>
    public class TBuff
    {
        public byte[] deprecated_buff = new byte[0];
        int start = 0;  // first unread byte in deprecated_buff
        int count = 0;  // bytes held in deprecated_buff

        public void add(byte[] data, int start, int len)
        {
            int rest = count - this.start;
            if (rest + len > deprecated_buff.Length)
            {
                byte[] nb = new byte[Math.Max(rest + len, deprecated_buff.Length * 2)];
                Array.Copy(deprecated_buff, this.start, nb, 0, rest);
                deprecated_buff = nb;
            }
            else
                Array.Copy(deprecated_buff, this.start, deprecated_buff, 0, rest);
            Array.Copy(data, start, deprecated_buff, rest, len);
            this.start = 0;
            count = rest + len;
        }

        public bool BuffHaveData() { return getLength() > 0; }

        /// <summary>Bytes from the start section on.</summary>
        public int getLength() { return count - start; }

        /// <summary>All bytes held, those before the start section included.</summary>
        public int getBuffLength() { return count; }

        public int getStartSection() { return start; }

        /// <summary>
        /// Byte i counted from the start section; outside the held bytes it is 0, because the
        /// text decoders look one byte past what they collected for their terminator.
        /// </summary>
        public byte getByte(int i)
        {
            return i >= 0 && i < getLength() ? deprecated_buff[start + i] : (byte)0;
        }

        public byte this[int i] { get { return getByte(i); } }

        /// <summary>A copy of len bytes from the start section; the start section stays.</summary>
        public void getPaket(int len, out byte[] p) { getPaket(len, 0, out p); }

        /// <summary>A copy of len bytes from offset bytes after the start section, read as getByte.</summary>
        public void getPaket(int len, int offset, out byte[] p)
        {
            p = new byte[len];
            for (int i = 0; i < len; i++) p[i] = getByte(offset + i);
        }

        public void NextByteStartSection() { NextByteStartSection(1); }

        /// <summary>Moves the start section n bytes on, at most to the end of the held bytes.</summary>
        public void NextByteStartSection(int n)
        {
            start = Math.Min(start + Math.Max(n, 0), count);
        }

        public void clear() { start = 0; count = 0; }
    }
}
