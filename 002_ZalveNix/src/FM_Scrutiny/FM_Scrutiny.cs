using System;
using IxmeTec;

namespace FM_Scrutiny
{
    /// <summary>
    /// Reads the terminal's answer to READ_STATE, its own ZENREREX-111 frame, the way a host does:
    /// IxmeTec's Zenrerex_v3_2 takes the bytes (ProcessData) and hands over the record (ToDB),
    /// from which Terminal_Paket is filled.
    /// </summary>
    public class FM_Scrutiny
    {
        /// <summary>
        /// Returns true with tp filled when the packet gave a record; false with tp null otherwise.
        /// </summary>
        public bool Razbor(byte[] packet, out Terminal_Paket tp)
        {
            tp = null;
            if (packet == null)
                return false;

            MTInfo record = null;
            Zenrerex_v3_2 worker = new Zenrerex_v3_2();
            string imei;
            if (!worker.checkProtocol(packet, packet.Length, out imei))
                return false;
            worker.OnToDB = delegate(MTInfo info, string proto_pref) { if (record == null) record = info; };
            worker.ProcessData(packet, packet.Length);
            if (record == null)
                return false;

            tp = new Terminal_Paket(record);
            return true;
        }
    }

    /// <summary>
    /// The terminal's state from one record: time, satellites, power and digital inputs.
    /// </summary>
    public class Terminal_Paket
    {
        public DateTime Time;
        /// <summary>Null when the packet carries no satellite data.</summary>
        public GPSData GPSData;
        public TerminalInfo TerminalInfo;
        public IOData IOData;

        public Terminal_Paket(MTInfo record)
        {
            Time = DateTime.SpecifyKind(record.MTDate, DateTimeKind.Utc);
            double visible = record.getSensorValue("vissat");
            double tracked = record.getSensorValue("sat");
            // The decoder adds sat=0 to every record; vissat only comes with satellite data.
            if (!Double.IsNaN(visible) || tracked > 0)
                GPSData = new GPSData(Double.IsNaN(visible) ? 0 : (int)visible, Double.IsNaN(tracked) ? 0 : (int)tracked);
            TerminalInfo = new TerminalInfo(record.getSensorValue("extpwr"), record.getSensorValue("intpwr"));
            IOData = new IOData(record);
        }
    }

    public class GPSData
    {
        public int VisibleSatellites;
        public int TrackedSatellites;

        public GPSData(int visible, int tracked)
        {
            VisibleSatellites = visible;
            TrackedSatellites = tracked;
        }
    }

    public class TerminalInfo
    {
        /// <summary>Volts; NaN when the record has no such value.</summary>
        public double ExtPower;
        public double IntPower;

        public TerminalInfo(double extPower, double intPower)
        {
            ExtPower = extPower;
            IntPower = intPower;
        }
    }

    public class IOData
    {
        MTInfo record;

        public IOData(MTInfo record)
        {
            this.record = record;
        }

        /// <summary>
        /// Digital input n (di&lt;n&gt; of the record) is on.
        /// </summary>
        public bool getDigitInputValue(int n)
        {
            return record.getSensorValue("di" + n) == 1;
        }
    }
}
