/*
 * Reads the GOSAFE text protocol, in which a message starts with "*GS02," followed by a
 * 15-character IMEI and ends with '#'. checkProtocol finds the first such header in raw bytes and
 * returns its IMEI. ProcessData appends incoming bytes to the shared Buff, cuts complete messages
 * out of it and hands each one to Razbor_GOSAFE, whose MTInfo goes to ToDB. Razbor_GOSAFE walks
 * the comma-separated "name:value" fields and turns gps, cll, mgr, adc, obd and ful fields into
 * time, position and sensor values. A field that fails is written with its raw text to a local log
 * file by ToL, and the rest of the message is still read; a message that fails as a whole yields
 * null.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using System.IO;

namespace IxmeTec
{
   /// <summary>
   /// Протокол для датчиков GOSAFE
   /// </summary>
    public class GOSAFE : Tworker 
    { 
        /// <summary>
        /// Russian culture with its decimal separator forced to '.', so every double.Parse that
        /// passes cult.NumberFormat reads values like "1.714" or "4.01" the same way on any
        /// machine.
        /// </summary>
        private CultureInfo cult = new CultureInfo("ru-RU");
        public GOSAFE()
        {
            Name = "GOSAFE";
            cult.NumberFormat.NumberDecimalSeparator = ".";
        }
        public override Tworker getNew()
        {
            return new GOSAFE();
        }
        /// <summary>
        /// Проверяем совместимость протокола и определяем IMEI за 1 проход
        /// *GS02,IMEI,gps:DDMMYYHHNNSS;A;N7333.1095;E02417.9159;1.714;94.22,cll:...,stt:...,mgr:...,adc:...#
        /// </summary>
        /// <param name="data"></param>
        /// <param name="len"></param>
        /// <param name="_IMEI"></param>
        /// <returns></returns>
        public override bool checkProtocol(byte[] data, int len, out string _IMEI)
        {
            _IMEI = "";
            int i = 0;
            int t = 0;
            // Moves one byte at a time, so a header that follows leading garbage is still found.
            // The first match wins, and any later headers in the same data are not examined.
            while (i < len)
            {
                t++;
                // A header counts only when all 22 bytes are present: "*GS02," at offsets 0–5, the
                // IMEI at 6–20 and a ',' or '#' at 21, which fixes the IMEI at exactly 15
                // characters. For example "*GS02,865112022009726," matches at i = 0 and yields
                // "865112022009726".
                if ((i + 22 <= len) && (data[i] == '*') && (data[i + 1] == 'G') && (data[i + 2] == 'S') && (data[i + 3] == '0') && (data[i + 4] == '2') && (data[i + 5] == ',') && ((data[i + 21] == ',') || (data[i + 21] == '#')))
                {
                    for (int a = 6; a <= 20; a++)
                    {
                        _IMEI += Convert.ToChar(data[i + a]).ToString();
                    }
                    return true;
                }
                i++;
                if (t > len) i = len;
            }
            return false;
        }
        public override int ProcessData(byte[] data, int len)
        {
            Buff.add(data, 0, len);
            // timeout limits the loop to as many passes as the new chunk has bytes, so one call
            // does at most len steps of parsing or skipping even when older bytes are still
            // buffered. Anything left over stays in Buff for the next call.
            int timeout = len;
            try
            {
                while ((Buff.BuffHaveData()) && (timeout > 0))
                {
                    timeout--;
                    // Only a buffer that starts with the full "*GS02," prefix is treated as a
                    // message; any other start falls through to the branches below.
                    if ((Buff.getLength() > 5) && (Buff.getByte(0) == '*') && (Buff.getByte(1) == 'G') && (Buff.getByte(2) == 'S') && (Buff.getByte(3) == '0') && (Buff.getByte(4) == '2') && (Buff.getByte(5) == ','))
                    {
                        // A message whose first 22 bytes are not all here yet waits for the next read.
                        if (Buff.getLength() < 22) return 0;
                        // Byte 21 is the character right after the 15-character IMEI, and it
                        // decides which form the message takes.
                        switch (Buff.getByte(21))
                        {
                            // A '#' at byte 21 means a message that holds only the IMEI, such as
                            // "*GS02,865112022009726#". Its 22 bytes are dropped and no record is
                            // produced.
                            case (byte)'#':
                                Buff.NextByteStartSection(22);
                                break;
                            // A ',' at byte 21 means data fields follow. The text is collected up
                            // to, but not including, the first '#', so a field value can never
                            // contain the terminator.
                            case (byte)',':
                                string paket = "";
                                int i = 0;
                                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                                while ((i < Buff.getLength()) && (Buff.getByte(i) != '#'))
                                {
                                    sb.Append(Convert.ToChar(Buff.getByte(i++)));
                                }
                                paket = sb.ToString();
                                // Unless the byte where the scan stopped is the '#' terminator,
                                // the call returns with the buffer unchanged, so a message that is
                                // still arriving is read again once more bytes come in.
                                if (Convert.ToChar(Buff.getByte(i)) != '#') return 0;
                                MTInfo mt = Razbor_GOSAFE(paket);
                                // mt is null when Razbor_GOSAFE could not read the message, and it
                                // is passed to ToDB either way.
                                ToDB(mt);
                                // Drops the message bytes before the terminator, which leaves the
                                // '#' as the first byte. On the next pass that byte matches no
                                // prefix and is removed by the final one-byte skip.
                                Buff.NextByteStartSection(i);
                                break;
                            // Any other byte after the IMEI means this was not a real header, so
                            // one byte is dropped and the search goes on from the next byte.
                            default:
                                Buff.NextByteStartSection();
                                break;
                        }
                    }
                    // Fewer than 6 bytes that begin "*GS02," wait for the rest.
                    else if ((Buff.getLength() <= 5) && Enumerable.Range(0, Buff.getLength()).All(k => Buff.getByte(k) == "*GS02,"[k]))
                        return 0;
                    else
                        Buff.NextByteStartSection();
                }
            }
            catch (Exception e)
            {
                // Any exception clears the whole buffer and discards partial messages, so parsing
                // starts again from the next data that arrives.
                ToLog("Ошибка обработки принятых данных GOSAFE", e);
                Buff.clear();
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// Разбор посылки протокола GOSAFE
        /// </summary>
        /// <param name="Paket"></param>
        /// <returns></returns>
        private MTInfo Razbor_GOSAFE(string Paket)
        {
            // Every field handler adds to this one MTInfo. A later field can set MTDate again; for
            // example, a cll field that carries its own time, placed after a gps field, overrides
            // the gps time.
            MTInfo info = new MTInfo();
            try
            {
                // Splitting on ',' gives "*GS02" at index 0, the IMEI at 1 and one "name:value"
                // field in each later element. Values use ';' internally, so they stay whole. A
                // message too short to have index 1 throws, and the outer catch returns null.
                string[] ss = Paket.Split(',');
                info.IMEI = ss[1];
                //*GS02,865112022009726,gps:311210080100;A;W01455.1100;S00458.9150;0.000;106.21,cll:250023003136993,stt:0;2;96;65535;0,mgr:103122656,adc:0;4.01,gfs;255;65535#
                //*GS02,865112022009726,cll:250023003136993#
                //*GS02,865112022009726,ful:0-960-0-960-0-0-0-0-1-603-604#
                for (int i = 2; i < ss.Length; i++)
                {
                    // Each field is "name:value"; one with no ':', as "gfs;255;65535", matches no
                    // name below and is skipped.
                    string name = ss[i].Split(':')[0].ToLower();
                    // When a field has no ':', IndexOf returns -1, so value becomes the whole
                    // field text.
                    string value = ss[i].Substring(ss[i].IndexOf(':') + 1);
                    switch (name)
                    {
                        case "gps":
                            // A failure anywhere in this block is logged together with the raw
                            // field, and the loop moves on to the next field. Sensors already
                            // added from this field stay in info.
                            try
                            {
                                //gps:DDMMYYHHNNSS;validity;Latitude;Longitude;Speed;Angle
                                string[] a = value.Split(';');
                                // The time stamp has the form DDMMYYHHNNSS: "311210080100" gives
                                // day 31, month 12, year 10 (read as 2010) and 08:01:00.
                                int DD = int.Parse(a[0].Substring(0, 2));
                                int MM = int.Parse(a[0].Substring(2, 2));
                                int YY = int.Parse(a[0].Substring(4, 2));
                                // Two-digit years below 90 are read as 20xx and the rest as 19xx,
                                // so 10 becomes 2010 and 95 becomes 1995.
                                if (YY < 90) YY += 2000; else YY += 1900;
                                int h = int.Parse(a[0].Substring(6, 2));
                                int m = int.Parse(a[0].Substring(8, 2));
                                int s = int.Parse(a[0].Substring(10, 2));
                                // The device time is used only when the day is non-zero and the
                                // time of day is not 00:00:00; otherwise the server's current UTC
                                // time is stored. An impossible date such as month 13 throws and
                                // lands in this field's catch.
                                if ((DD > 0) && ((h > 0) || (m > 0) || (s > 0)))
                                    info.MTDate = new DateTime(YY, MM, DD, h, m, s);
                                else
                                    info.MTDate = DateTime.Now.ToUniversalTime();
                                // sat is not a satellite count sent by the device. It is 5 when
                                // the fix flag is "A" and the time of day is non-zero, and 0
                                // otherwise.
                                if (((h > 0) || (m > 0) || (s > 0)) && (a[1] == "A")) info.addSensor("sat", 5); else info.addSensor("sat", 0);
                                if (a[2].Length > 1)
                                {
                                    // Lat/lon keep the hemisphere letter as their first character,
                                    // e.g. "N7333.1095": degrees and minutes, 73 + 33.1095/60.
                                    double lat = double.Parse(a[2].Substring(1), cult.NumberFormat);
                                    lat = Math.Truncate(lat / 100) + lat % 100 / 60;
                                    if (a[2][0] == 'S') lat *= -1;
                                    info.addSensor("lat", lat);
                                }
                                else
                                    info.addSensor("lat", 0);
                                if (a[3].Length > 1)
                                {
                                    double lon = double.Parse(a[3].Substring(1), cult.NumberFormat);
                                    // "E02417.9159" parses to 2417.9159; Truncate(24.179159) gives
                                    // 24 degrees, and 17.9159 / 60 ≈ 0.2986 is added, for about
                                    // 24.2986. Only a leading 'W' makes the value negative.
                                    lon = Math.Truncate(lon / 100) + lon % 100 / 60;
                                    if (a[3][0] == 'W') lon *= -1;
                                    info.addSensor("lon", lon);
                                }
                                else
                                    info.addSensor("lon", 0);
                                // Speed and angle are stored as sent, with no unit conversion; an
                                // empty value gives 0.
                                if (a[4].Length > 0)
                                {
                                    double speed = double.Parse(a[4], cult.NumberFormat);
                                    info.addSensor("speed", speed);
                                }
                                else
                                    info.addSensor("speed", 0);
                                if (a[5].Length > 0)
                                {
                                    double angle = double.Parse(a[5], cult.NumberFormat);
                                    info.addSensor("angle", angle);
                                }
                                else
                                    info.addSensor("angle", 0);
                            }
                            catch (Exception ex) { ToL("gps error (" + ss[i] + ")", ex); }
                            break;
                        case "cll":
                            //cellid
                            try
                            {
                                // Offsets assume "HHNNSSDDMMYY" then one separator character, then
                                // cell data from index 13. The plain cell field, digits only as in
                                // "cll:250023003136993", is the cell id alone and leaves the time
                                // as it is. Semicolons are changed to commas. A cell value holding
                                // "65535" is not stored.
                                string cellid = value;
                                if (value.Length > 13 && !char.IsDigit(value[12]))
                                {
                                    // A value such as "101124260713;25002" has ';' at index 12. It
                                    // gives 26.07.2013 10:11:24 and the cell data "25002".
                                    int DD = int.Parse(value.Substring(6, 2));
                                    int MM = int.Parse(value.Substring(8, 2));
                                    int YY = int.Parse(value.Substring(10, 2));
                                    if (YY < 90) YY += 2000; else YY += 1900;
                                    int h = int.Parse(value.Substring(0, 2));
                                    int m = int.Parse(value.Substring(2, 2));
                                    int s = int.Parse(value.Substring(4, 2));
                                    // Unlike the gps field, only the day is checked here, so a
                                    // time of 00:00:00 with a non-zero day is kept.
                                    if (DD > 0)
                                        info.MTDate = new DateTime(YY, MM, DD, h, m, s);
                                    else
                                        info.MTDate = DateTime.Now.ToUniversalTime();
                                    cellid = value.Substring(13);
                                }
                                cellid = cellid.Replace(';', ',');
                                if (!cellid.Contains("65535")) info.addSensor("cellid", cellid);
                            }
                            catch (Exception ex) { ToL("cll error (" + ss[i] + ")", ex); }
                            break;
                        case "stt":
                            try
                            {
                                string[] a = value.Split(';');
                                //stt:0;2;96;65535;0
                                //stt: Static_Navigation; GPS_Antenna_Status; Main_Battery_Percentage; External_Power_Voltage; Acc_Status
                            }
                            catch (Exception ex) { ToL("stt error (" + ss[i] + ")", ex); }
                            break;
                        case "mgr":
                            try
                            {
                                // The mileage value is parsed as a decimal number and stored
                                // unscaled: "103122656" gives a dist of 103122656.
                                info.addSensor("dist", double.Parse(value, cult.NumberFormat));
                            }
                            catch (Exception ex) { ToL("mgr error (" + ss[i] + ")", ex); }
                            break;
                        case "adc":
                            try
                            {
                                //adc:0;12.25;1;24.99;2;4.58;3;74
                                string[] a = value.Split(';');
                                // The values must come in index;value pairs, and an odd count
                                // skips the whole field. "0;12.25;1;24.99;2;4.58;3;74" gives
                                // extpwr 12.25, temppcb 24.99, intpwr 4.58 and ai 74.
                                if (a.Length % 2 == 0)
                                {
                                    int i1 = 0;
                                    while (i1 < a.Length)
                                    {
                                        // Reads the index and steps past it, so the value is then
                                        // read at i1, and the i1++ below moves on to the next
                                        // pair. Indexes other than 0–3 are stepped over together
                                        // with their value.
                                        switch (int.Parse(a[i1++]))
                                        {
                                            case 0: info.addSensor("extpwr", double.Parse(a[i1], cult.NumberFormat)); break;
                                            case 1: info.addSensor("temppcb", double.Parse(a[i1], cult.NumberFormat)); break;
                                            case 2: info.addSensor("intpwr", double.Parse(a[i1], cult.NumberFormat)); break;
                                            case 3: info.addSensor("ai", double.Parse(a[i1], cult.NumberFormat)); break;
                                        }
                                        i1++;
                                    }
                                }
                            }
                            catch (Exception ex) { ToL("adc error (" + ss[i] + ")", ex); }
                            break;
                        case "gfs":
                            //gfs:255;65535
                            break;
                        case "obd":
                            //obd:4100DF180900002C41005BE013120000005A000000061F00000C000F00000000130201180101181A0001
                            try
                            {
                                // Each pair of hex characters becomes one byte. An odd trailing
                                // character is dropped, and a non-hex pair throws into this
                                // field's catch.
                                byte[] myintd = new byte[value.Length / 2];
                                for (int j = 0; j < myintd.Length; j++) myintd[j] = Convert.ToByte(value.Substring(j * 2, 2), 16);
                                int j1 = 0;
                                // The walk looks for an 'A' (0x41) byte, which opens a record made
                                // of a one-byte code and its data. Any other byte is stepped over
                                // one at a time, and a '@', 'B' or 'C' byte (0x40, 0x42, 0x43)
                                // ends the walk. For "4100DF18..." the first bytes are 0x41 and
                                // 0x00, so code 0x00 is read and its four data bytes are skipped.
                                while (j1 < myintd.Length)
                                {
                                    if ((myintd[j1] == '@') || (myintd[j1] == 'B') || (myintd[j1] == 'C')) { break; }
                                    if (myintd[j1] == 'A')
                                    {
                                        j1++;
                                        // Reads the code and moves past it. Each case then either
                                        // skips that code's data bytes or decodes them into a
                                        // sensor. A code listed in no case skips no data, so the
                                        // next byte is read as a new start. Reading past the end
                                        // throws, which ends the walk but keeps the sensors found
                                        // so far.
                                        switch (myintd[j1++])
                                        {
                                            case 0x81:
                                            case 0x82: //B	Absolute brake switches
                                                j1 += 21; break;
                                            case 0x7F: //B	CTV, BPP,TRS, APP F
                                                j1 += 13; break;
                                            case 0x70:  //B	Peak numbers and max values
                                            case 0x78:  //B	Vehicle, BARO
                                            case 0x79:  //B	AFR, O2V
                                            case 0x7C:  //B	Intake Air Temperature
                                                j1 += 9; break;
                                            case 0x68:  //B	HCT
                                            case 0x69:  //B	CAT1
                                            case 0x75:  //B	CAT2
                                            case 0x76:  //B	NTP1
                                            case 0x7A:  //B	TRS, ITS
                                            case 0x7B:  //	APP
                                                j1 += 7; break;
                                            case 0x6D:  //B	Desired NM
                                                j1 += 6; break;
                                            case 0x64:  //B	NM, DPFT, KF
                                            case 0x66:
                                            case 0x6A:  //B	EGT_2
                                            case 0x6B:  //B	ETV, BPP
                                            case 0x6C:  //B	RAC,NGTV
                                            case 0x6E:  //B	Engine torque
                                            case 0x71:  //	AFR (alternate)
                                            case 0x72:  //	TP
                                            case 0x73:  //	THRO
                                            case 0x74:  //	THRO_ABS
                                            case 0x77:  //	GDR
                                            case 0x83:
                                                j1 += 5; break;
                                            case 0x00:
                                            case 0x01:
                                            case 0x20:
                                            case 0x24:
                                            case 0x25:
                                            case 0x26:
                                            case 0x27:
                                            case 0x28:
                                            case 0x29:
                                            case 0x2A:
                                            case 0x2B:
                                            case 0x34:
                                            case 0x35:
                                            case 0x36:
                                            case 0x37:
                                            case 0x38:
                                            case 0x39:
                                            case 0x3A:
                                            case 0x3B:
                                            case 0x40:
                                            case 0x41:
                                            case 0x4F:
                                            case 0x50:
                                            case 0x60:
                                            case 0x80:
                                            case 0xA0:
                                            case 0xC0:
                                                j1 += 4; break;
                                            case 0x67:  //B	ECT
                                            case 0x6F:  //B	AIR AFR
                                                j1 += 3; break;
                                            case 0x10:
                                            case 0x14:
                                            case 0x15:
                                            case 0x16:
                                            case 0x17:
                                            case 0x18:
                                            case 0x19:
                                            case 0x1A:
                                            case 0x1B:
                                            case 0x1F:
                                            case 0x21:
                                            case 0x22:
                                            case 0x23:
                                            case 0x31:
                                            case 0x32:
                                            case 0x3C:
                                            case 0x3D:
                                            case 0x3E:
                                            case 0x3F:
                                            case 0x42:
                                            case 0x43:
                                            case 0x44:
                                            case 0x4D:
                                            case 0x4E:
                                            case 0x53:
                                            case 0x54:
                                            case 0x55:
                                            case 0x56:
                                            case 0x57:
                                            case 0x58:
                                            case 0x59:
                                            case 0x5D:
                                            case 0x5E:
                                            case 0x63:
                                            case 0x65:
                                                j1 += 2; break;
                                            case 0x0C:  //B	Engine revolutions per unit time
                                                // C# evaluates operands left to right, so the first
                                                // byte read is the high one. Engine speed is that
                                                // two-byte value divided by 4: 0x1A, 0xF8 gives 6904
                                                // / 4 = 1726.
                                                info.addSensor("can_rpm", (myintd[j1++] * 256 + myintd[j1++]) / 4.0);
                                                break;
                                            case 0x04:
                                            case 0x06:
                                            case 0x07:
                                            case 0x08:
                                            case 0x09:
                                            case 0x0A:
                                            case 0x0B:
                                            case 0x0E:
                                            case 0x0F:
                                            case 0x12:
                                            case 0x13:
                                            case 0x1C:
                                            case 0x1D:
                                            case 0x1E:
                                            case 0x2C:
                                            case 0x2D:
                                            case 0x2E:
                                            case 0x30:
                                            case 0x33:
                                            case 0x45:
                                            case 0x46:
                                            case 0x47:
                                            case 0x48:
                                            case 0x49:
                                            case 0x4A:
                                            case 0x4B:
                                            case 0x4C:
                                            case 0x51:
                                            case 0x52:
                                            case 0x5A:
                                            case 0x5B:
                                            case 0x5C:
                                            case 0x5F:
                                            case 0x61:
                                            case 0x62:
                                            case 0x7D:
                                            case 0x7E:
                                                j1++; break;
                                            case 0x05:  //	Engine temperature
                                                // One byte offset by 40, so 0x7B (123) gives 83.
                                                info.addSensor("can_eng_temp", myintd[j1++] - 40);
                                                break;
                                            case 0x0D:  //	Calculated speed	Based on the impulses from wheel speed sensors
                                                info.addSensor("can_speed", myintd[j1++]);
                                                break;
                                            case 0x11:  //	Calculated throttle position
                                                info.addSensor("can_gas", myintd[j1++]);
                                                break;
                                            case 0x2F:  //	Fuel tank level	Percentage from 0 to 100
                                                // One byte scaled to a percentage: 0x80 (128) gives
                                                // 128 * 100 / 255 ≈ 50.2.
                                                info.addSensor("can_tank", myintd[j1++] * 100.0 / 255);
                                                break;
                                        }
                                        // continue skips the single-byte step below, because j1
                                        // already points past this record.
                                        continue;
                                    }
                                    j1++;
                                }
                            }
                            catch (Exception ex) { ToL("adc error (" + ss[i] + ")", ex); }
                            break;
                        case "ful":
                            //ful:0-960-3434-960-0-0-0-0-1-603-604 - расход топлива
                            try
                            {
                                // The whole value is parsed as one decimal number into cnt. Text
                                // that does not parse is logged to the file and adds no sensor.
                                info.addSensor("cnt", double.Parse(value, cult.NumberFormat));
                            }
                            catch (Exception ex) { ToL("ful error (" + ss[i] + ")", ex); }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Errors outside the per-field handlers, such as a missing IMEI element, are
                // logged through ToLog, and the whole message yields null.
                ToLog("razbor_GOSAFE error", e);
                return null;//если не смогли разобрать - то null
            }
            return info;
        }
        private void ToL(string str)
        {
            try
            {
                // The log file sits beside the running assembly. It is created on first use and
                // opened for append for each line written, so every field error costs one file
                // open and close.
                string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\gosefe.txt";
                FileStream f;
                if (!File.Exists(path))
                {
                    f = File.Create(path);
                }
                else
                {
                    f = new FileStream(path, FileMode.Append);
                }
                StreamWriter fstream11 = new StreamWriter(f);
                // Each line is stamped with local time in "yyyy-MM-dd HH:mm:ss" format. Any I/O
                // error is swallowed, so logging never interrupts parsing.
                fstream11.WriteLine(string.Format("[{0}] {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), str));
                fstream11.Close();
                f.Close();
            }
            catch { }
        }
        private void ToL(string Description, Exception ex)
        {
            try
            {
                // Joins the description with the exception message, the inner exception's message
                // and the stack trace, each on its own line and skipping any that are empty. A
                // null ex logs the description alone.
                string err = Description;
                if (ex != null)
                {
                    if (!string.IsNullOrEmpty(ex.Message)) err += "\r\nMessage: " + ex.Message;
                    if (ex.InnerException != null)
                    {
                        if (!string.IsNullOrEmpty(ex.InnerException.Message)) err += "\r\nInnerException.Message: " + ex.InnerException.Message;
                    }
                    if (!string.IsNullOrEmpty(ex.StackTrace)) err += "\r\nStackTrace: " + ex.StackTrace;
                }
                ToL(err);
            }
            catch { }
        }
    }
}
