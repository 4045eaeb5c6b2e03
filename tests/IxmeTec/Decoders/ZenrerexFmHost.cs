using System;
using System.Collections.Generic;
using System.Linq;
using IxmeTec;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>
    /// The host's part for the ZENREREX and Teltonika decoder tests: the registry identifies the
    /// first bytes and the host hands the id to a worker taken by name; what the worker hands
    /// back is kept.
    /// </summary>
    class ZenrerexFmHost
    {
        public readonly SupportedProtocols Registry = new SupportedProtocols();
        public readonly Tworker W;
        public readonly List<MTInfo> Records = new List<MTInfo>();
        public readonly List<byte[]> Answers = new List<byte[]>();
        /// <summary>Sent commands, command confirmations and texts, in order.</summary>
        public readonly List<string> Events = new List<string>();

        public ZenrerexFmHost(string name) : this((Tworker)null, name) { }

        public ZenrerexFmHost(Tworker w, string name = null)
        {
            Registry.InitializeProtocols();
            W = w ?? Registry.getProtocol(name);
            W.OnToDB = (mt, pref) => Records.Add(mt);
            W.OnAnswer = a => Answers.Add(a);
            W.OnKomSended = (oid, kom, tw) => Events.Add("sent " + kom.Message);
            W.OnKomFromTerminal = (oid, tw) => Events.Add("done");
            W.OnText = (oid, tw, text) => Events.Add("text " + text);
        }

        /// <summary>The registry's name and id for these first bytes; the id goes to the worker.</summary>
        public string Identify(byte[] first)
        {
            string id = Registry.checkProtocol(first, first.Length, out Tworker tw);
            W.IMEI = id;
            return tw.Name + " " + id;
        }

        public void Feed(params byte[] data) { W.ProcessData(data, data.Length); }

        public static double V(MTInfo m, string key) { return Convert.ToDouble(m.Sensors[key]); }

        /// <summary>Hex pairs, spaces ignored, joined with byte arrays in order.</summary>
        public static byte[] H(params object[] parts)
        {
            return parts.SelectMany(p => p as byte[] ?? Enumerable.Range(0, ((string)p).Replace(" ", "").Length / 2)
                .Select(i => Convert.ToByte(((string)p).Replace(" ", "").Substring(2 * i, 2), 16))).ToArray();
        }

        public static string Hex(byte[] b) { return BitConverter.ToString(b).Replace("-", " "); }
    }
}
