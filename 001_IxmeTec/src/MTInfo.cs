/*
 * Holds one device fix: a numeric id, IMEI, device and server times, and numeric and text sensor
 * readings kept in two hashtables keyed by name. GetStr writes a record as one comma-separated
 * line and GetMTI parses such a line back, so the two formats must change together. GetStrFm4
 * gives only the sensor pairs without the position fields, and getSensorValue reads a numeric
 * sensor with a fallback on a trailing "1".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxmeTec
{
    public class MTInfo
    {
        public ulong MTid = 0;
        public string IMEI;
        public System.DateTime MTDate;//Время последней фиксации
        public System.DateTime SRVDate;//Время приема сообщения
        /// <summary>
        /// Holds boxed doubles put here by addSensor(string, double); getSensorValue casts them
        /// back to double.
        /// </summary>
        public Hashtable Sensors = new Hashtable();//Показания датчиков
        public Hashtable StringSensors = new Hashtable();//Показания строковых датчиков

        /// <summary>
        /// An existing key is overwritten, so each name keeps only its latest reading.
        /// </summary>
        public void addSensor(string key, double val)
        {
            Sensors[key] = val;
        }
        public void addSensor(string key, string val)
        {
            StringSensors[key] =val;
        }

        /// <summary>
        /// Tries the key as given, then one alternate name: "fuel" falls back to "fuel1" when the
        /// key ends in a non-digit, and "fuel1" falls back to "fuel" when the 1 follows a
        /// non-digit. A miss or a thrown lookup, such as a null key, gives NaN.
        /// </summary>
        public double getSensorValue(string key)
        {
            try
            {
                if (Sensors.ContainsKey(key)) return (double)Sensors[key];
                if ((key.Length > 0) && !Char.IsNumber(key[key.Length - 1]))
                {
                    if (Sensors.ContainsKey(key + "1")) return (double)Sensors[key + "1"];
                }
                if ((key.Length > 1) && key[key.Length - 1] == '1' && !Char.IsNumber(key[key.Length - 2]))
                {
                    if (Sensors.ContainsKey(key.Substring(0, key.Length - 1))) return (double)Sensors[key.Substring(0, key.Length - 1)];
                }
            }
            catch { }
            return Double.NaN;
        }

        public void delSensVal(string key)
        {
            if (Sensors.ContainsKey(key))
                Sensors.Remove(key);
        }

        /// <summary>
        /// Matched exactly, so "lat1" or "Speed" are still written by GetStrFm4.
        /// </summary>
        static List<string> excludeFM4Sensors = new List<string>() {"lat", "lon", "sat", "speed"};

        /// <summary>
        /// Writes id,device time,server time, then name=value for numbers with commas turned into
        /// dots and name==value for text with commas turned into '|', so no value can split the
        /// line. Hashtable order is not fixed, so pair order can vary between calls.
        /// </summary>
        public string GetStr()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(MTid);
            sb.Append(",");
            sb.Append(MTDate.ToString("yyyy-MM-dd HH:mm:ss"));
            sb.Append(",");
            sb.Append(SRVDate.ToString("yyyy-MM-dd HH:mm:ss"));
            foreach (DictionaryEntry de in Sensors)
            {
                sb.Append(",");
                sb.Append(de.Key.ToString());
                sb.Append("=");
                sb.Append(de.Value.ToString().Replace(',', '.'));
            }
            foreach (DictionaryEntry de in StringSensors)
            {
                sb.Append(",");
                sb.Append(de.Key.ToString());
                sb.Append("==");
                sb.Append(de.Value.ToString().Replace(',', '|'));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same pairs as GetStr but without the header and without lat, lon, sat and speed. The
        /// leading comma is cut off; with no sensors left the line is empty.
        /// </summary>
        public string GetStrFm4()
        {
            StringBuilder sb = new StringBuilder();
            foreach (DictionaryEntry de in Sensors)
            {
                if (excludeFM4Sensors.Contains(de.Key.ToString())) continue;
                sb.Append(",");
                sb.Append(de.Key.ToString());
                sb.Append("=");
                sb.Append(de.Value.ToString().Replace(',', '.'));
            }
            foreach (DictionaryEntry de in StringSensors)
            {
                if (excludeFM4Sensors.Contains(de.Key.ToString())) continue;
                sb.Append(",");
                sb.Append(de.Key.ToString());
                sb.Append("==");
                sb.Append(de.Value.ToString().Replace(',', '|'));
            }

            return (sb.Length > 0 ? sb.ToString().Substring(1) : "");

        }

        //из строки выгребает инфу
        public static MTInfo GetMTI(string line)
        {
            MTInfo mti = new MTInfo();
            // ru-RU with its decimal separator forced to "." so that numeric values such as "12.5"
            // parse as 12.5.
            System.Globalization.CultureInfo cult = new System.Globalization.CultureInfo("ru-RU");
            cult.NumberFormat.NumberDecimalSeparator = ".";
            System.Globalization.CultureInfo InvariantCult = System.Globalization.CultureInfo.InvariantCulture;
            string date_format = "yyyy-MM-dd HH:mm:ss";
            // Fields 0, 1 and 2 are the id and the two times; a missing or malformed header throws
            // out of this method.
            string[] lns = line.Split(',');
            mti.MTDate = DateTime.ParseExact(lns[1], date_format, InvariantCult);
            mti.SRVDate = DateTime.ParseExact(lns[2], date_format, InvariantCult);
            mti.MTid = ulong.Parse(lns[0]);
            for (int i = 3; i < lns.Length; i++)
            {
                // Text pairs are found by "==" and get '|' turned back into ','. A text pair with
                // an empty value or a second "==" does not split into two parts and is dropped; a
                // numeric part without '=' throws.
                if (lns[i].Contains("=="))
                {
                    string[] sss = lns[i].Split(new string[] { "==" }, StringSplitOptions.RemoveEmptyEntries);
                    if (sss.Length == 2)
                        mti.addSensor(sss[0], sss[1].Replace('|', ','));
                }
                else
                    mti.addSensor(lns[i].Split('=')[0], double.Parse(lns[i].Split('=')[1], cult.NumberFormat));
            }
            return (mti);
        }
    }
}
