using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using IxmeTec;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>
    /// The host's part for the decoder tests: the registry identifies the first bytes and the host
    /// hands the id to a worker taken by name, with every delegate set; what the worker hands back
    /// is kept.
    /// </summary>
    class DecoderHost
    {
        public readonly SupportedProtocols Registry = new SupportedProtocols();
        public readonly Tworker W;
        public readonly List<MTInfo> Records = new List<MTInfo>();
        /// <summary>Answers sent to the device, also read as Texts or AnswersHex.</summary>
        public readonly List<byte[]> Answers = new List<byte[]>();
        /// <summary>Texts, commands from the terminal, sent commands and photo calls, in order.</summary>
        public readonly List<string> Events = new List<string>();

        public DecoderHost(string name) : this((Tworker)null, name) { }

        public DecoderHost(Tworker w, string name = null)
        {
            Registry.InitializeProtocols();
            W = w ?? Registry.getProtocol(name);
            W.ObjectId = 7;
            W.OnToDB = (mt, pref) => Records.Add(mt);
            W.OnAnswer = a => Answers.Add(a);
            W.OnText = (oid, tw, text) => Events.Add("text " + text);
            W.OnKomFromTerminal = (oid, tw) => Events.Add("kom");
            W.OnKomSended = (oid, kom, tw) => Events.Add("sent " + kom.Message);
            W.OnGetFileStringPhoto = (oid, file) => oid + "_" + file;
            W.OnNewPhoto = (oid, dt, file, size) => Events.Add($"new {file} {dt:yyyy-MM-dd HH:mm:ss} {size}");
            W.OnAppendPhoto = (oid, file, offset, data, start, len) => Events.Add($"append {file} {offset} {BitConverter.ToString(data, start, len)}");
            W.OnReNamePhoto = (oid, file, newFile, dt, exif) => Events.Add($"end {file} {newFile} {exif}");
        }

        /// <summary>
        /// The registry's checkProtocol on these first bytes: name and id; the id is given to the
        /// worker, as the example host does.
        /// </summary>
        public string Identify(byte[] first)
        {
            string id = Registry.checkProtocol(first, first.Length, out Tworker tw);
            W.IMEI = id;
            return tw.Name + " " + id;
        }

        public void Feed(params byte[] data) { W.ProcessData(data, data.Length); }
        public void Feed(string text) { Feed(Encoding.ASCII.GetBytes(text)); }

        /// <summary>
        /// Feeds the bytes under a culture whose currency separator is not its number separator
        /// (a ru-RU copy: number ",", currency "."), then gives the thread its culture back.
        /// </summary>
        public void FeedUnderAnotherCurrencySeparator(byte[] data)
        {
            var culture = (CultureInfo)CultureInfo.GetCultureInfo("ru-RU").Clone();
            culture.NumberFormat.CurrencyDecimalSeparator = ".";
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Feed(data);
            }
            finally { Thread.CurrentThread.CurrentCulture = saved; }
        }

        public IEnumerable<string> Texts { get { return Answers.Select(a => Encoding.ASCII.GetString(a)); } }
        public IEnumerable<string> AnswersHex { get { return Answers.Select(a => BitConverter.ToString(a)); } }

        public static double V(MTInfo m, string key) { return Convert.ToDouble(m.Sensors[key]); }

        /// <summary>Hex pairs, spaces ignored, joined with byte arrays in order.</summary>
        public static byte[] H(params object[] parts)
        {
            return parts.SelectMany(p => p as byte[] ?? Enumerable.Range(0, ((string)p).Replace(" ", "").Length / 2)
                .Select(i => Convert.ToByte(((string)p).Replace(" ", "").Substring(2 * i, 2), 16))).ToArray();
        }

        public static string Hex(byte[] b) { return BitConverter.ToString(b).Replace("-", " "); }

        /// <summary>
        /// Concatenates parts: a byte as is, a long as 8 bytes, an int/uint as 4, a short/ushort as
        /// 2 and a float as 4, all little-endian; a string as ASCII; a byte array as is.
        /// </summary>
        public static byte[] Bytes(params object[] parts)
        {
            var b = new List<byte>();
            foreach (object p in parts)
            {
                switch (p)
                {
                    case byte x: b.Add(x); break;
                    case int x: b.AddRange(BitConverter.GetBytes(x)); break;
                    case uint x: b.AddRange(BitConverter.GetBytes(x)); break;
                    case long x: b.AddRange(BitConverter.GetBytes(x)); break;
                    case short x: b.AddRange(BitConverter.GetBytes(x)); break;
                    case ushort x: b.AddRange(BitConverter.GetBytes(x)); break;
                    case float x: b.AddRange(BitConverter.GetBytes(x)); break;
                    case string x: b.AddRange(Encoding.ASCII.GetBytes(x)); break;
                    case byte[] x: b.AddRange(x); break;
                    default: throw new ArgumentException(p.GetType().Name);
                }
            }
            return b.ToArray();
        }

        /// <summary>The bytes reversed: a little-endian value made big-endian.</summary>
        public static byte[] BE(object part) { return Enumerable.Reverse(Bytes(part)).ToArray(); }

        public static byte[] Zeros(int n) { return new byte[n]; }

        public static byte Xor(IEnumerable<byte> b) { return b.Aggregate((byte)0, (x, y) => (byte)(x ^ y)); }

        /// <summary>CRC-16/MODBUS (0xA001 reflected, from 0xFFFF), written here from its definition.</summary>
        public static ushort Modbus(IEnumerable<byte> data)
        {
            ushort crc = 0xFFFF;
            foreach (byte d in data)
            {
                crc ^= d;
                for (int i = 0; i < 8; i++) crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }
    }
}
