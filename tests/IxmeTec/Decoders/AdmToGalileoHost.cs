using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxmeTec;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>
    /// The host's part for the ADM..GalileoSky decoder tests: the registry identifies the first
    /// bytes, a worker is taken by name with every delegate set, and what it hands back is kept.
    /// </summary>
    class AdmToGalileoHost
    {
        public readonly SupportedProtocols Registry = new SupportedProtocols();
        public readonly Tworker W;
        public readonly List<MTInfo> Records = new List<MTInfo>();
        public readonly List<byte[]> Answers = new List<byte[]>();
        /// <summary>Texts, sent commands and photo calls, in order.</summary>
        public readonly List<string> Events = new List<string>();

        public AdmToGalileoHost(string name)
        {
            Registry.InitializeProtocols();
            W = Registry.getProtocol(name);
            W.ObjectId = 7;
            W.OnToDB = (mt, pref) => Records.Add(mt);
            W.OnAnswer = a => Answers.Add(a);
            W.OnText = (oid, tw, text) => Events.Add("text " + text);
            W.OnKomSended = (oid, kom, tw) => Events.Add("sent " + kom.Message);
            W.OnGetFileStringPhoto = (oid, file) => oid + "_" + file;
            W.OnNewPhoto = (oid, dt, file, size) => Events.Add($"new {file} {dt:yyyy-MM-dd HH:mm:ss} {size}");
            W.OnAppendPhoto = (oid, file, offset, data, start, len) => Events.Add($"append {file} {offset} {BitConverter.ToString(data, start, len)}");
            W.OnReNamePhoto = (oid, file, newFile, dt, exif) => Events.Add($"end {file} {newFile} {exif}");
        }

        /// <summary>What the registry's checkProtocol says of these first bytes: the name and id.</summary>
        public string Identify(byte[] first)
        {
            string id = Registry.checkProtocol(first, first.Length, out Tworker tw);
            return tw.Name + " " + id;
        }

        public void Feed(params byte[] data) { W.ProcessData(data, data.Length); }

        public static double V(MTInfo m, string key) { return (double)m.Sensors[key]; }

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
    }
}
