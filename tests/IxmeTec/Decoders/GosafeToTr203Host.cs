using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxmeTec;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>
    /// The host's part for the GOSAFE..TR203 decoder tests: the registry identifies the first
    /// bytes, a worker is taken by name with its delegates set, and what it hands back is kept.
    /// </summary>
    class GosafeToTr203Host
    {
        public readonly SupportedProtocols Registry = new SupportedProtocols();
        public readonly Tworker W;
        public readonly List<MTInfo> Records = new List<MTInfo>();
        /// <summary>Answers sent to the device, read as Texts or Hex.</summary>
        public readonly List<byte[]> Answers = new List<byte[]>();
        /// <summary>Texts, commands from the terminal and sent commands, in order.</summary>
        public readonly List<string> Events = new List<string>();

        public GosafeToTr203Host(string name)
        {
            Registry.InitializeProtocols();
            W = Registry.getProtocol(name);
            W.ObjectId = 6;
            W.OnToDB = (mt, pref) => Records.Add(mt);
            W.OnAnswer = a => Answers.Add(a);
            W.OnText = (oid, tw, text) => Events.Add("text " + text);
            W.OnKomFromTerminal = (oid, tw) => Events.Add("kom");
            W.OnKomSended = (oid, kom, tw) => Events.Add("sent " + kom.Message);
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

        public void Feed(byte[] data) { W.ProcessData(data, data.Length); }
        public void Feed(string text) { Feed(Encoding.ASCII.GetBytes(text)); }

        public IEnumerable<string> Texts { get { return Answers.Select(a => Encoding.ASCII.GetString(a)); } }
        public IEnumerable<string> Hex { get { return Answers.Select(a => BitConverter.ToString(a)); } }

        public static double V(MTInfo m, string key) { return (double)m.Sensors[key]; }

        /// <summary>Bytes from hex digits, spaces ignored: "AA 01 ..".</summary>
        public static byte[] H(string hex)
        {
            hex = hex.Replace(" ", "");
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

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
