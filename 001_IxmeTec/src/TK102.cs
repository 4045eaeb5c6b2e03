/*
 * Handles a tracker that talks in text: a login line, a position report that starts with the
 * identifier and ends with ';', and a longer GPRMC-style report ended by a carriage return.
 * checkProtocol finds the identifier in any of the three. ProcessData buffers reads in Buff and
 * answers the login with LOAD plus a configuration command. It stores each report as an MTInfo
 * from Razbor_TK102 or Razbor_TK102v2 and answers a 16-byte message with ON. The shared culture
 * makes '.' the decimal separator for speed, course and date parsing.
 */
namespace IxmeTec
{
    using System;
    using System.Globalization;
    using System.Text;

    public class TK102 : Tworker
    {
        private CultureInfo cult = new CultureInfo("ru-RU");

        public TK102()
        {
            this.Name = "TK-102";
            this.cult.NumberFormat.NumberDecimalSeparator = ".";
        }

        public override bool checkProtocol(byte[] data, int len, out string _IMEI)
        {
            _IMEI = "";
            int index = 0;
            int loop = 0;
            while (index < len)
            {
                loop++;
                // Login form: a fixed eight-byte prefix, the fifteen identifier characters at 8 to
                // 22, and ',', 'A', ';' at 23 to 25, with 26 bytes needed from index.
                if (((((index + 25) < len) && (data[index] == 0x23)) && (((data[index + 1] == 0x23) && (data[index + 2] == 0x2c)) && ((data[index + 3] == 0x69) &&
                        (data[index + 4] == 0x6d) && (data[index + 5] == 0x65) && (data[index + 6] == 0x69) && (data[index + 7] == 0x3a) &&
                        (data[index + 23] == ',') && (data[index + 24] == 'A') && (data[index + 25] == ';')))))
                {
                    for (int i = 8; i <= 22; i++)
                    {
                        _IMEI = _IMEI + Convert.ToChar(data[index + i]).ToString();
                    }
                    return true;
                }
                // Short report form: a five-byte prefix, the identifier at 5 to 19 and a fixed
                // byte at 20.
                if (((index + 20) < len) && (((data[index] == 0x69) && (data[index + 1] == 0x6d)) && (((data[index + 2] == 0x65) && (data[index + 3] == 0x69)) && ((data[index + 4] == ':')
                     && (data[index + 20] == ',')))))
                {
                    for (int i = 5; i <= 19; i++)
                    {
                        _IMEI = _IMEI + Convert.ToChar(data[index + i]).ToString();
                    }
                    return true;
                }
                // GPRMC form: byte 10 or 12 from index must match. The rest of the data is then
                // lowercased and searched for both markers anywhere after index.
                if (((((index + 31) < len)) && ((data[index + 10] == 0x2c) || (data[index + 12] == 0x2c))))
                {
                    string text = "";
                    StringBuilder builder = new StringBuilder();
                    for (int k = index; k < len; k++)
                    {
                        builder.Append(Convert.ToChar(data[k]));
                    }
                    text = builder.ToString().ToLower();
                    if (text.Contains(",gprmc,") && text.Contains(",imei:") && (text.IndexOf(",imei:") + 21 <= text.Length))
                    {
                        // Takes exactly 15 characters after ",imei:"; a shorter tail is no match.
                        _IMEI = text.Substring(text.IndexOf(",imei:") + 6, 15);
                        return true;
                    }
                }
                index++;
                if (loop > len)
                {
                    index = len;
                }
            }
            return false;
        }

        public override Tworker getNew()
        {
            return new TK102();
        }

        public override int ProcessData(byte[] data, int len)
        {
            // Reads build up in Buff, and attempts allows one pass per newly read byte.
            base.Buff.add(data, 0, len);
            int attempts = len;
            try
            {
                while (base.Buff.BuffHaveData() && (attempts > 0))
                {
                    attempts--;
                    // startSection records where this pass began, so the check at the end can tell
                    // whether any branch consumed data.
                    int startSection = base.Buff.getStartSection();
                    // The branches below are separate ifs, not else-ifs. One pass can consume a
                    // login and then a report right behind it, with each test seeing the buffer
                    // front left by the one before.
                    if (((base.Buff.getLength() >= 26) && (base.Buff.getByte(0) == 0x23)) &&
                        (((((base.Buff.getByte(1) == 0x23) && (base.Buff.getByte(2) == 0x2c)) && ((base.Buff.getByte(3) == 0x69) &&
                        (base.Buff.getByte(4) == 0x6d) && (base.Buff.getByte(5) == 0x65) && (base.Buff.getByte(6) == 0x69) &&
                        (base.Buff.getByte(7) == 0x3a))) && ((base.Buff.getByte(23) == 0x2c) && (base.Buff.getByte(24) == 0x41))) && (base.Buff.getByte(25) == 0x3b)))
                    {
                        // The login is answered with LOAD, then with the command C,30s addressed
                        // to the identifier just read, and its 26 bytes are consumed.
                        this.TK102SendConfirmA();
                        string text = "";
                        for (int i = 8; i <= 22; i++)
                        {
                            text = text + Convert.ToChar(base.Buff.getByte(i)).ToString();
                        }
                        this.TK102SendCommand(text, "C,30s");
                        base.Buff.NextByteStartSection(0x1a);
                    }
                    if ((((base.Buff.getLength() > 20) && (base.Buff.getByte(0) == 0x69)) && (((base.Buff.getByte(1) == 0x6d) &&
                        (base.Buff.getByte(2) == 0x65)) && (((base.Buff.getByte(3) == 0x69) && (base.Buff.getByte(4) == 0x3a)) &&
                        (base.Buff.getByte(20) == 0x2c)))))
                    {
                        string text = "";
                        int index = 0;
                        StringBuilder builder = new StringBuilder();
                        // Reads up to ';'; if none has arrived yet, the report is incomplete and
                        // waits for more data.
                        while ((index < base.Buff.getLength()) && (Convert.ToChar(base.Buff.getByte(index)) != ';'))
                        {
                            builder.Append(Convert.ToChar(base.Buff.getByte(index++)));
                        }
                        text = builder.ToString();
                        if (Convert.ToChar(base.Buff.getByte(index)) != ';') return 0;
                        MTInfo info = this.Razbor_TK102(text);
                        this.ToDB(info);
                        base.Buff.NextByteStartSection(index + 1);
                    }
                    // Only byte 10 or 12 is tested here. Razbor_TK102v2 returns null for a line
                    // without GPRMC, and the line is consumed all the same.
                    if (((base.Buff.getLength() > 31) && ((base.Buff.getByte(10) == 0x2c) || (base.Buff.getByte(12) == 0x2c))))
                    {
                        string text = "";
                        int index = 0;
                        StringBuilder builder = new StringBuilder();
                        // A GPRMC report runs up to the carriage return, which is skipped together
                        // with the text; without it the report waits for more data.
                        while ((index < base.Buff.getLength()) && (Convert.ToChar(base.Buff.getByte(index)) != '\r'))
                        {
                            builder.Append(Convert.ToChar(base.Buff.getByte(index++)));
                        }
                        text = builder.ToString();
                        if (Convert.ToChar(base.Buff.getByte(index)) != '\r') return 0;
                        MTInfo info2 = this.Razbor_TK102v2(text);
                        this.ToDB(info2);
                        base.Buff.NextByteStartSection(index + 1);
                    }
                    // A buffer whose byte 15 is 0x3B is taken as a 16-byte message and answered
                    // with ON.
                    if (base.Buff.getLength() >= 0x10 && base.Buff.getByte(0x0F) == 0x3B)
                    {
                        this.TK102SendConfirmOn();
                        base.Buff.NextByteStartSection(0x10);
                    }
                    // A single byte is dropped only when no branch moved the front during this
                    // pass.
                    if ((base.Buff.getLength() > 0x00) && (base.Buff.getStartSection() == startSection))
                    {//защита от бесконечной петли
                        base.Buff.NextByteStartSection();
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are logged, clear the whole buffer and return 0.
                base.ToLog("Ошибка обработки принятых данных", exception);
                base.Buff.clear();
                return 0;
            }
            return 0;
        }

        private void TK102SendConfirmA()
        {
            try
            {
                // Sent as bare ASCII with no terminator, as are ON and the command below.
                string s = "LOAD";
                byte[] tdb = new byte[s.Length];
                for (int i = 0; i < s.Length; i++)
                    tdb[i] = Convert.ToByte(s[i]);
                base.SendAnswer(tdb);
            }
            catch (Exception exception)
            {
                base.ToLog("TK102sendAnswer error", exception);
            }
        }

        private void TK102SendConfirmOn()
        {
            try
            {
                string s = "ON";
                byte[] tdb = new byte[s.Length];
                for (int i = 0; i < s.Length; i++)
                    tdb[i] = Convert.ToByte(s[i]);
                base.SendAnswer(tdb);
            }
            catch (Exception exception)
            {
                base.ToLog("TK102sendAnswer error", exception);
            }
        }

        private void TK102SendCommand(string iimei, string com)
        {
            try
            {
                // An identifier of 123456789012345 with C,30s gives **,imei:123456789012345,C,30s.
                string s = string.Format("**,imei:{0},{1}",iimei, com);
                byte[] tdb = new byte[s.Length];
                for (int i = 0; i < s.Length; i++)
                    tdb[i] = Convert.ToByte(s[i]);
                base.SendAnswer(tdb);
            }
            catch (Exception exception)
            {
                base.ToLog("TK102SendCommand error", exception);
            }
        }

        /// <summary>
        /// Parses the report split on commas. Field 0 holds the identifier after a five-character
        /// prefix, 2 the date, 5 the time, 6 the fix status, 7 and 8 latitude and hemisphere, 9 and
        /// 10 longitude and hemisphere, and 11 speed. A missing field or bad number logs the error
        /// and returns null.
        /// </summary>
        private MTInfo Razbor_TK102(string Paket)
        {
            MTInfo info = new MTInfo();
            info.SRVDate = DateTime.Now.ToUniversalTime();
            try
            {
                string[] strArray = Paket.Split(new char[] { ',' });
                info.IMEI = strArray[0].Substring(5);
                // Fix status A gives sat 5, and any other value gives 0.
                if (strArray[6] == "A")
                    info.addSensor("sat", 5.0);
                else
                    info.addSensor("sat", 0.0);
                try
                {
                    string dateText = "";
                    // Field 2 is read as two-digit year, month and day and rebuilt day first, and
                    // field 5 as hours, minutes and seconds. A zero day skips parsing. A parsed
                    // time more than 30 minutes from the UTC clock becomes DateTime.MinValue, and
                    // a parse error leaves MTDate unchanged.
                    dateText = strArray[2].Substring(4, 2) + "." + strArray[2].Substring(2, 2) + "." + strArray[2].Substring(0, 2) +
                        " " + strArray[5].Substring(0, 2) + ":" + strArray[5].Substring(2, 2) + ":" + strArray[5].Substring(4, 2);
                    if (int.Parse(dateText.Substring(0, 2)) > 0)
                        info.MTDate = DateTime.Parse(dateText, this.cult);
                    if (Math.Abs((DateTime.Now.ToUniversalTime()- info.MTDate).TotalMinutes) > 30)
                    {
                        info.MTDate = DateTime.MinValue;
                    }
                }
                catch
                {
                }

                int sign = 1;
                
                if (strArray[10] == "W")
                    sign = -1;

                // Longitude is three degree digits plus minutes built from characters 3-4 and 6-9
                // joined with the current culture's separator, which double.Parse then also uses.
                // 03730.0000 gives 37 + 30.0000/60 = 37.5, negated for W. A field of two
                // characters or fewer stores 0.
                if (strArray[9].Length>2)
                    info.addSensor("lon", sign * (int.Parse(strArray[9].Substring(0, 3)) + 
                        (double.Parse(strArray[9].Substring(3, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + strArray[9].Substring(6, 4)) / 60.0)));
                else
                    info.addSensor("lon", 0);

                sign = 1;
                if (strArray[8] == "S")
                    sign = -1;

                // Latitude follows the same rule with two degree digits: 5545.1234 gives 55 +
                // 45.1234/60 ≈ 55.7521, negated for S.
                if (strArray[7].Length > 2)
                    info.addSensor("lat", sign * (int.Parse(strArray[7].Substring(0, 2)) + 
                        (double.Parse(strArray[7].Substring(2, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + strArray[7].Substring(5, 4)) / 60.0)));
                else
                    info.addSensor("lat", 0);
                

                // Speed is the field value multiplied by 1.852.
                info.addSensor("speed", double.Parse(strArray[11], this.cult.NumberFormat) * 1.852);
            }
            catch (Exception exception)
            {
                base.ToLog("razbor_tk102 error", exception);
                return null;
            }
            return info;
        }

        /// <summary>
        /// Parses the GPRMC-style line split on commas. Field 2 must contain GPRMC, and the
        /// identifier is in field 16 or 17 after a five-character prefix; without it the record is
        /// dropped. Field 3 is the time, 4 the fix status, 5 to 8 latitude and longitude with their
        /// hemispheres, 9 speed, 10 course and 11 the date.
        /// </summary>
        private MTInfo Razbor_TK102v2(string Paket)
        {
            MTInfo info = new MTInfo();
            info.SRVDate = DateTime.Now.ToUniversalTime();
            try
            {
                string[] strArray = Paket.Split(new char[] { ',' });
                if (!strArray[2].Contains("GPRMC"))
                    return null;
                if (strArray[16].Contains("imei"))
                    info.IMEI = strArray[16].Substring(5);
                else
                    if (strArray[17].Contains("imei"))
                        info.IMEI = strArray[17].Substring(5);
                if (info.IMEI == "")
                    return null;
                if (strArray[4] == "A")
                    info.addSensor("sat", 5.0);
                else
                    info.addSensor("sat", 0.0);

                try
                {
                    string dateText = "";
                    // Field 11 is read as two-digit day, month and year. Unlike Razbor_TK102, no
                    // 30-minute window is applied to the result.
                    dateText = strArray[11].Substring(0, 2) + "." + strArray[11].Substring(2, 2) + "." + strArray[11].Substring(4, 2) +
                        " " + strArray[3].Substring(0, 2) + ":" + strArray[3].Substring(2, 2) + ":" + strArray[3].Substring(4, 2);
                    if (int.Parse(dateText.Substring(0, 2)) > 0)
                        info.MTDate = DateTime.Parse(dateText, this.cult);
                }
                catch
                {
                }

                int sign = 1;
                
                if (strArray[8] == "W")
                    sign = -1;

                // Coordinates use the same degree-and-minute rule as in Razbor_TK102.
                if (strArray[7].Length > 2)
                    info.addSensor("lon", sign * (int.Parse(strArray[7].Substring(0, 3)) +
                        (double.Parse(strArray[7].Substring(3, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + strArray[7].Substring(6, 4)) / 60.0)));
                else
                    info.addSensor("lon", 0);

                sign = 1;
                if (strArray[6] == "S")
                    sign = -1;

                if (strArray[5].Length > 2) 
                    info.addSensor("lat", sign * (int.Parse(strArray[5].Substring(0, 2)) + 
                        (double.Parse(strArray[5].Substring(2, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + strArray[5].Substring(5, 4)) / 60.0)));
                else
                    info.addSensor("lat", 0);

                // Empty speed or course fields are left out rather than stored as 0.
                if (strArray[9].Length > 0)
                    info.addSensor("speed", double.Parse(strArray[9], this.cult.NumberFormat) * 1.852);
                if (strArray[10].Length > 0)
                    info.addSensor("angle", double.Parse(strArray[10], this.cult.NumberFormat));

                // With more than 19 fields, k marks the identifier field. With a valid fix, field
                // k+1 adds sat as a count. Field k+3, minus its first two characters and any 'V',
                // gives intpwr, so a field of ab12.5V yields 12.5.
                if (strArray.Length >19)
                {
                    int k = 16;
                    if (strArray[16].Contains("imei"))
                        k = 16;
                    else if (strArray[17].Contains("imei"))
                        k = 17;

                    if (strArray[4] == "A")
                        info.addSensor("sat", (double)byte.Parse(strArray[k+1]));
                    info.addSensor("intpwr", double.Parse(strArray[k+ 3].Substring(2).Replace("V", ""), this.cult.NumberFormat));
                }
            }
            catch (Exception exception)
            {
                base.ToLog("razbor_tk102v2 error", exception);
                return null;
            }
            return info;
        }
    }
      
}
