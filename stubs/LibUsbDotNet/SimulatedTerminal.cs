// Stand-in, not a device and not its firmware: a plain simulated ZENREREX-112EG terminal behind the
// LibUsbDotNet stand-in, written from the frames 002_ZalveNix's usbZenrerexDevice builds and parses.
//
// Its file: the path in the environment variable ZENREREX_TERMINAL, else zenrerex-terminal.txt
// beside the exe (the application's base directory). The file is read again at every device
// listing. No file, or attached=0: no device is listed. When its text changes the terminal starts
// anew from the file (to the program the same device while the name stays, another one when the
// name changes); while the text stays the same it keeps what was written to it. Write the file
// whole (e.g. to a temporary file, then move it).
//
// Lines key=value; blank lines and lines starting with '#' are skipped. Keys:
//   attached=0|1                  (1 when missing)
//   name=<text>                   serial string "ZENREREX-112EG!<name>" (the IMEI when missing)
//   imei=, vin=, ecall_test_number=                text parameters 184, 113, 127
//                                 (vin is XTA21110000000001 when missing)
//   vehicle_type=, energy_type=, post_test_registration_time=   16-bit parameters 114, 115, 140
//   password=<text>               AUTH_E (288) reads FAIL until this is written to it, else OK
//   buildtime=<text>              answer to "cbuild": MASTER "BUILDTIME" line, e.g. Jul 30 2016 10:00:00
//   selftest=<text>               answer to "csft", a second later: "#SELF TEST RESULT" line
//   state.time=yyyy-MM-dd HH:mm:ss   READ_STATE (267) record time, UTC (now when missing)
//   state.<sensor>=<number>       READ_STATE record sensors, e.g. state.sat, state.vissat,
//                                 state.extpwr, state.intpwr, state.di3
//   fail_write=<id>[,<id>...]     writes of these parameter ids are refused (result 0, not kept)
//   bad_crc=<id>[,<id>...]        answers about these ids leave with a wrong CRC
// Other parameters hold what was last written to them and answer empty before that.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using IxmeTec;

namespace LibUsbDotNet.LibUsb
{
    public class SimulatedTerminal
    {
        internal const int Vid = 0x0483, Pid = 0xF112;
        const int AT_CMD = 261, READ_STATE = 267, AUTH_E = 288;
        const byte TASK_MASTER = 0x01, DEBUG_INDEXED_STRING = 0x11;
        const int SelfTestMs = 1000;

        static readonly object sync = new object();
        static string lastText;
        static volatile SimulatedTerminal current;

        /// <summary>File keys of the parameters it starts with: id, and 's' text or 'w' 16-bit.</summary>
        static readonly Tuple<string, int, char>[] parameters =
        {
            Tuple.Create("imei", 184, 's'), Tuple.Create("vin", 113, 's'),
            Tuple.Create("vehicle_type", 114, 'w'), Tuple.Create("energy_type", 115, 'w'),
            Tuple.Create("ecall_test_number", 127, 's'), Tuple.Create("post_test_registration_time", 140, 'w'),
        };

        readonly Dictionary<string, string> file = new Dictionary<string, string>();
        readonly Dictionary<int, byte[]> values = new Dictionary<int, byte[]>();
        readonly Zenrerex_v3_2 stateEncoder = new Zenrerex_v3_2();
        bool passwordGiven;

        SimulatedTerminal(string text)
        {
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("#") || eq < 0) continue;
                file[line.Substring(0, eq).Trim().ToLowerInvariant()] = line.Substring(eq + 1).Trim();
            }
            foreach (Tuple<string, int, char> p in parameters)
            {
                string v = Get(p.Item1, p.Item1 == "vin" ? "XTA21110000000001" : null);
                if (v == null) continue;
                ushort w = p.Item3 == 'w' ? ushort.Parse(v, CultureInfo.InvariantCulture) : (ushort)0;
                values[p.Item2] = p.Item3 == 's' ? Text(v) : new byte[] { (byte)w, (byte)(w >> 8) };
            }
        }

        internal static List<SimulatedTerminal> Attached()
        {
            string path = Environment.GetEnvironmentVariable("ZENREREX_TERMINAL");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "zenrerex-terminal.txt");
            string text = File.Exists(path) ? File.ReadAllText(path) : null;
            lock (sync)
            {
                if (text != lastText)
                {
                    lastText = text;
                    SimulatedTerminal t = text == null ? null : new SimulatedTerminal(text);
                    current = t != null && t.Get("attached", "1") != "0" ? t : null;
                }
                return current == null ? new List<SimulatedTerminal>() : new List<SimulatedTerminal> { current };
            }
        }

        internal bool Present { get { return current == this; } }

        internal static SimulatedTerminal Find(string serial)
        {
            SimulatedTerminal t = current;
            return t != null && t.SerialString == serial ? t : null;
        }

        internal string SerialString { get { return "ZENREREX-112EG!" + Get("name", Get("imei", "")); } }

        /// <summary>
        /// Takes one frame 7E 01 [len hi] [len lo] [id] [value] [CRC] as usbZenrerexDevice sends it
        /// (len = id and value bytes + 2; an id below 0x40 in one byte, else two with 0x40 set in
        /// the first; 0x80 in the first marks a write) and answers through send. A frame with a
        /// wrong length or CRC is ignored.
        /// </summary>
        internal void Receive(byte[] frame, Action<byte[]> send)
        {
            if (frame.Length < 6 || frame[0] != 0x7E || frame[1] != 0x01
                || frame[2] * 256 + frame[3] != frame.Length - 3 || CRC.CRC_1wire(frame, 0, frame.Length) != 0)
                return;
            byte first = frame[4];
            int idLength = (first & 0x40) != 0 ? 2 : 1;
            int id = idLength == 2 ? (first & 0x3f) * 256 + frame[5] : first & 0x3f;
            byte[] idBytes = frame.Skip(4).Take(idLength).ToArray();
            byte[] value = frame.Skip(4 + idLength).Take(frame.Length - 5 - idLength).ToArray();
            lock (values)
            {
                if ((first & 0x80) != 0)
                    Write(id, idBytes, value, send);
                else
                    send(UserFrame(id, idBytes.Concat(Read(id))));
            }
        }

        byte[] Read(int id)
        {
            byte[] value;
            if (id == AUTH_E)
                return Text(Get("password", "") != "" && !passwordGiven ? "FAIL" : "OK");
            if (id == READ_STATE)
                return State() ?? new byte[0];
            return values.TryGetValue(id, out value) ? value : new byte[0];
        }

        /// <summary>
        /// The acknowledgement repeats the id (0x80 set) and ends with the result byte: the id's
        /// low byte when the write was taken, 0 when refused. "cbuild" and "csft" written to
        /// parameter 261 are answered with debug lines.
        /// </summary>
        void Write(int id, byte[] idBytes, byte[] value, Action<byte[]> send)
        {
            string text = new string(value.TakeWhile(b => b != 0).Select(b => (char)b).ToArray());
            bool ok = !Ids("fail_write").Contains(id);
            if (id == AUTH_E)
            {
                ok = ok && text == Get("password", "");
                passwordGiven |= ok;
            }
            else if (ok)
                values[id] = value;
            send(UserFrame(id, idBytes.Concat(new[] { ok ? (byte)id : (byte)0 })));

            if (id == AT_CMD && text == "cbuild" && Get("buildtime", null) != null)
                send(DebugLine("BUILDTIME", Get("buildtime", null)));
            if (id == AT_CMD && text == "csft" && Get("selftest", null) != null)
            {
                byte[] line = DebugLine("#SELF TEST RESULT", Get("selftest", null));
                Task.Delay(SelfTestMs).ContinueWith(_ => { if (Present) send(line); });
            }
        }

        /// <summary>
        /// Its state as the ZENREREX-111 record frame that IxmeTec's Zenrerex_v3_2 writes for a
        /// record: the IMEI, the time and the state.* sensors (digital inputs off unless set).
        /// </summary>
        byte[] State()
        {
            string time = Get("state.time", null);
            MTInfo record = new MTInfo
            {
                IMEI = Get("imei", ""),
                MTDate = time == null ? DateTime.UtcNow
                    : DateTime.ParseExact(time, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
            };
            record.addSensor("di", 0);
            foreach (KeyValuePair<string, string> kv in file)
                if (kv.Key.StartsWith("state.") && kv.Key != "state.time")
                    record.addSensor(kv.Key.Substring(6), double.Parse(kv.Value, CultureInfo.InvariantCulture));
            return stateEncoder.getMessage(new List<MTInfo> { record });
        }

        /// <summary>7E 01 [len hi] [len lo] [payload] [CRC], len = payload + 2.</summary>
        byte[] UserFrame(int id, IEnumerable<byte> payload)
        {
            List<byte> frame = new List<byte> { 0x7E, 0x01, 0, 0 };
            frame.AddRange(payload);
            frame[2] = (byte)((frame.Count - 2) >> 8);
            frame[3] = (byte)(frame.Count - 2);
            byte crc = CRC.CRC_1wire(frame.ToArray(), 0, frame.Count);
            frame.Add(Ids("bad_crc").Contains(id) ? (byte)~crc : crc);
            return frame.ToArray();
        }

        /// <summary>
        /// Debug frame 7E 02 11 [len hi] [len lo] [task] [name length] [name] [text] [CRC], the
        /// "indexed string" line; len = 4 + name + text, task 01 is MASTER, texts in code page 1251.
        /// </summary>
        static byte[] DebugLine(string name, string text)
        {
            Encoding cp1251 = Encoding.GetEncoding(1251);
            byte[] n = cp1251.GetBytes(name), t = cp1251.GetBytes(text);
            int length = 4 + n.Length + t.Length;
            List<byte> frame = new List<byte> { 0x7E, 0x02, DEBUG_INDEXED_STRING, (byte)(length >> 8), (byte)length, TASK_MASTER, (byte)n.Length };
            frame.AddRange(n);
            frame.AddRange(t);
            frame.Add(CRC.CRC_1wire(frame.ToArray(), 0, frame.Count));
            return frame.ToArray();
        }

        /// <summary>A text value as the program writes one: a byte per char, then 0.</summary>
        static byte[] Text(string s) { return s.Select(c => (byte)c).Concat(new byte[] { 0 }).ToArray(); }

        string Get(string key, string fallback)
        {
            string v;
            return file.TryGetValue(key, out v) ? v : fallback;
        }

        List<int> Ids(string key)
        {
            return Get(key, "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToList();
        }
    }
}
