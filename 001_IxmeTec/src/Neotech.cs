/*
 * Handles a text protocol of ';'-separated records that end at '\r'. checkProtocol finds a login
 * record in a first chunk and takes its IMEI. ProcessData appends bytes to Buff, cuts out each
 * '\r'-terminated record and passes the MTInfo from Razbor_TR10 to ToDB. Razbor_TR10 picks the
 * record type from the prefix of the first field and sends the matching acknowledgement through
 * SendAnswer. For the two data types it also maps fixed field positions to sensors.
 */
using System;
using System.Text;
using FM;
using Digy = FM.Digy;
using System.Globalization;

namespace IxmeTec
{
    public class Neotech : Tworker
    {

        /// <summary>
        /// ru-RU culture with '.' forced as the decimal separator. DateTime.Parse therefore reads
        /// the built "dd.mm.yy hh:mm:ss" day first, and numbers written with a point parse.
        /// </summary>
        CultureInfo cult = new CultureInfo("ru-RU");
        public Neotech()
        {
            Name = "Neotech-TR10";
            cult.NumberFormat.NumberDecimalSeparator = ".";
        }


        public override Tworker getNew()
        {
            return new Neotech();
        }

        /// <summary>
        /// Scans each offset for the bytes 35, 76, 35, with at least 20 bytes available from that
        /// offset. Offsets 3 to 17 become _IMEI with every ';' left out, and the first match
        /// returns true.
        /// </summary>
        public override bool checkProtocol(byte[] data, int len, out string _IMEI)
        {
            _IMEI = "";

            int cnt = 0;
            int l = 0;
            while (cnt < len)
            {
                l++;
                if (cnt + 19 < len)
                {
                    if (data[cnt] == 35 && data[cnt + 1] == 76 && data[cnt + 2] == 35)
                    {
                        for (int i = 3; i <= 17; i++)
                        {
                            if (Convert.ToChar(data[cnt + i]) != ';')
                                _IMEI += Convert.ToChar(data[cnt + i]);
                        }
                        return true;
                    }
                }
                cnt++;
                if (l > len)
                    cnt = len;


            }

            return false;
        }

        public override int ProcessData(byte[] data, int len)
        {
            Buff.add(data, 0, len);

            // Limits the loop to one pass per byte just received; unparsed bytes stay in Buff for
            // the next call.
            int trycnt = len;
            try
            {
                while (Buff.BuffHaveData() && trycnt > 0)
                {
                    trycnt--;
                    if (Buff.getLength() > 3)
                    {
                        // A buffer of 3 bytes or fewer cannot hold a whole packet ("#P#" and its
                        // '\r'), so it is held back until more bytes arrive.
                        if (Buff.getByte(0) == 35 )
                        {
                            // A record whose first byte is 35 is read up to its '\r'. Any other
                            // first byte goes to NextByteStartSection() so the search moves on.
                            string str = "";
                            int j = 0;
                            StringBuilder sb = new StringBuilder();
                            while (j < Buff.getLength() && Convert.ToChar(Buff.getByte(j)) != '\r')
                            {
                                sb.Append(Convert.ToChar(Buff.getByte(j++)));
                            }
                            str = sb.ToString();
                            // Only a record whose '\r' has arrived is parsed, and j + 1 moves past
                            // that '\r'. Otherwise the method returns and the partial record waits
                            // in Buff.
                            if (Convert.ToChar(Buff.getByte(j)) == '\r')
                            {
                                MTInfo info = Razbor_TR10(str);
                                ToDB(info);
                                Buff.NextByteStartSection(j + 1);
                            }
                            else return 0;
                        }
                        else
                            Buff.NextByteStartSection();
                    }
                    else
                        return 0;
                }
            }
            catch (Exception ex)
            {
                this.ToLog("Ошибка обработки принятых данных", ex);
                // An exception empties the whole buffer, so a bad record cannot make every later
                // call fail the same way.
                Buff.clear();
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Each MTInfo starts with sos 0 and the server time in UTC. Types L, P and M only send
        /// their acknowledgement and fall through to return that near-empty MTInfo. Types D and SD
        /// return from inside their branches, and any exception is logged and gives null.
        /// </summary>
        MTInfo Razbor_TR10(string Paket)
        {
            MTInfo rez = new MTInfo();
            rez.SRVDate = DateTime.Now.ToUniversalTime();
            rez.addSensor("sos", 0);
                        
            try
            {
                string[] sVals = Paket.Split(';');
                //Packet for Register
                if (sVals[0][0] == '#' && sVals[0][1] == 'L' && sVals[0][2] == '#')
                {
                        // The login record sets the worker's own IMEI from the rest of the first
                        // field; rez.IMEI is left unset.
                        IMEI = sVals[0].Substring(3);
                        string strl = "#AL#1";
                        // Each acknowledgement string is copied character by character into single
                        // bytes before it is passed to SendAnswer.
                        byte[] datal = new byte[strl.Length];
                        for (int i = 0; i < strl.Length; i++)
                            datal[i] = Convert.ToByte(strl[i]);
                        SendAnswer(datal);

                }
                //Packet for Pulse
                if (sVals[0][0] == '#' && sVals[0][1] == 'P' && sVals[0][2] == '#')
                {
                        string strp = "#AP#1";
                        byte[] datap = new byte[strp.Length];
                        for (int i = 0; i < strp.Length; i++)
                            datap[i] = Convert.ToByte(strp[i]);
                        SendAnswer(datap);
                }
                //Packet for notification massage
                if (sVals[0][0] == '#' && sVals[0][1] == 'M' && sVals[0][2] == '#')
                {
                        string strm = "#AM#1";
                        byte[] datam = new byte[strm.Length];
                        for (int i = 0; i < strm.Length; i++)
                            datam[i] = Convert.ToByte(strm[i]);
                        SendAnswer(datam);
                }
                //Packet for Data Information
                if (sVals[0][0] == '#' && sVals[0][1] == 'D' && sVals[0][2] == '#')
                {
                    string dt = "";
                    // The date comes from characters 3–8 of the first field and the time from the
                    // six digits of the second, joined in two-digit groups. MTDate stays unset
                    // when the day or month group is 00.
                    dt = sVals[0].Substring(3, 2) + "." + sVals[0].Substring(5, 2) + "." + sVals[0].Substring(7, 2) + " "
                        + sVals[1].Substring(0, 2) + ":" + sVals[1].Substring(2, 2) + ":" + sVals[1].Substring(4, 2);
                    if (int.Parse(dt.Substring(0, 2)) > 0 && int.Parse(dt.Substring(3, 2)) > 0)
                        rez.MTDate = DateTime.Parse(dt, cult);

                    double lat = 0;
                    // Latitude needs more than 8 characters: "5544.6025" gives 55 + 44.6025/60 ≈
                    // 55.7434, with index 4 skipped as the point. The minutes string uses the
                    // current culture's separator so that double.Parse accepts it. "NA" or a
                    // shorter value gives 0.
                    if (sVals[2] != "NA" && sVals[2].Length > 8)
                        lat = Int32.Parse(sVals[2].Substring(0, 2)) + double.Parse(sVals[2].Substring(2, 2) + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + sVals[2].Substring(5, 4)) / 60.0f;
                    else
                        lat = 0;
                    // A hemisphere field starting with 'S' negates the latitude; an empty field
                    // leaves it positive.
                    if (sVals[3].Length > 0 && sVals[3][0] == 'S')
                        lat *= -1;
                    rez.addSensor("lat", lat);

                    double lon = 0;
                    // Longitude has three degree digits and needs more than 9 characters:
                    // "03736.1234" gives 37 + 36.1234/60 ≈ 37.6021, and 'W' negates it.
                    if (sVals[4] != "NA" && sVals[4].Length > 9)
                        lon = Int32.Parse(sVals[4].Substring(0, 3)) + double.Parse(sVals[4].Substring(3, 2) + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + sVals[4].Substring(6, 4)) / 60.0f;
                    else
                        lon = 0;
                    if (sVals[5].Length > 0 && sVals[5][0] == 'W')
                        lon *= -1;
                    rez.addSensor("lon", lon);
                        
                    if (sVals[6] != "NA" && sVals[6].Length > 0)
                        rez.addSensor("speed", double.Parse(sVals[6], cult.NumberFormat));
                    else
                        rez.addSensor("speed", 0);
                    if (sVals[7] != "NA" && sVals[7].Length > 0)
                        rez.addSensor("angle", double.Parse(sVals[7], cult.NumberFormat));
                    else
                        rez.addSensor("angle", 0);
                    if (sVals[8] != "NA" && sVals[8].Length > 0)
                        rez.addSensor("alt", double.Parse(sVals[8], cult.NumberFormat));
                    else
                        rez.addSensor("alt", 0);

                    // The satellite count is kept only when both lat and lon are non-zero, so a
                    // record without coordinates reports 0 even if the count field is filled.
                    if (sVals[9]!= "NA" && sVals[9].Length>0 && lat !=0 && lon !=0)
                        rez.addSensor("sat", byte.Parse(sVals[9]));
                    else
                        rez.addSensor("sat", 0);

                    if (sVals[10] != "NA" && sVals[10].Length > 0)
                        rez.addSensor("hdop", double.Parse(sVals[10], cult.NumberFormat));

                    if (sVals[11] != "NA" && sVals[11].Length > 0)
                    {
                        // Field 11 is parsed as one byte, and getBit on bits 0 to 7 gives di1 to
                        // di8 in order.
                        byte sByte = Byte.Parse(sVals[11]);
                        rez.addSensor("di1", Digy.ByteConverter.getBit(sByte, 0));
                        rez.addSensor("di2", Digy.ByteConverter.getBit(sByte, 1));
                        rez.addSensor("di3", Digy.ByteConverter.getBit(sByte, 2));
                        rez.addSensor("di4", Digy.ByteConverter.getBit(sByte, 3));

                        rez.addSensor("di5", Digy.ByteConverter.getBit(sByte, 4));
                        rez.addSensor("di6", Digy.ByteConverter.getBit(sByte, 5));
                        rez.addSensor("di7", Digy.ByteConverter.getBit(sByte, 6));
                        rez.addSensor("di8", Digy.ByteConverter.getBit(sByte, 7));
                    }

                    // Field 13 is a comma list mapped by position to ai1, ai2 and so on. An empty
                    // or unparsable entry is skipped but still uses its number, so ",3.5" gives
                    // only ai2 = 3.5.
                    if (sVals[13] != "NA" && sVals[13].Length > 0)
                    {
                        string[] analog = sVals[13].Split(',');
                        for (int i = 0; i < analog.Length; i++)
                        {
                            try
                            {
                                if (analog[i].Length > 0)
                                    rez.addSensor("ai" + (i + 1), double.Parse(analog[i], cult.NumberFormat));
                            }
                            catch
                            {
                            }

                        }
                    }

                    if (sVals[15] != "NA" && sVals[15].Length > 0)
                    {
                        // Field 15 is a comma list of name:…:value entries, and only the first and
                        // third parts are read. Entries with fewer than three parts, unknown names
                        // or bad values are skipped. "cnt"/"cnt1" and "freq"/"freq1" share a
                        // sensor, and "pwrext:x:12.5" gives extpwr 12.5.
                        string[] statusvar = sVals[15].Split(',');
                        for (int i = 0; i < statusvar.Length; i++)
                        {
                            string[] svar = statusvar[i].Split(':');
                            if (svar.Length < 3)
                                continue;
                            try
                            {
                                switch (svar[0])
                                {
                                    case "cnt":
                                    case "cnt1":
                                        rez.addSensor("cnt1", int.Parse(svar[2]));
                                        break;
                                    case "cnt2":
                                        rez.addSensor("cnt2", int.Parse(svar[2]));
                                        break;
                                    case "pwrext":
                                        rez.addSensor("extpwr", double.Parse(svar[2], cult.NumberFormat));
                                        break;
                                    case "freq":
                                    case "freq1":
                                        rez.addSensor("freq1", int.Parse(svar[2]));
                                        break;
                                    case "freq2":
                                        rez.addSensor("freq2", int.Parse(svar[2]));
                                        break;

                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    // "#AD#1" is sent only after every field above has parsed; an exception
                    // earlier skips the reply and returns null.
                    string str = "#AD#1";
                    byte[] data = new byte[str.Length];
                    for (int i = 0; i < str.Length; i++)
                        data[i] = Convert.ToByte(str[i]);
                    SendAnswer(data);

                    return rez;
                }
                //Packet for Standard Data
                if (sVals[0][0] == '#' && sVals[0][1] == 'S' && sVals[0][2] == 'D' && sVals[0][3] == '#')
                {
                    string dt = "";
                    dt = sVals[0].Substring(4, 2) + "." + sVals[0].Substring(6, 2) + "." + sVals[0].Substring(8, 2) + " "
                        + sVals[1].Substring(0, 2) + ":" + sVals[1].Substring(2, 2) + ":" + sVals[1].Substring(4, 2);
                    if (int.Parse(dt.Substring(3, 2)) > 0)
                        rez.MTDate = DateTime.Parse(dt, cult);

                    double lat = 0;
                    if (sVals[2] != "NA" && sVals[2].Length > 8)
                        lat = Int32.Parse(sVals[2].Substring(0, 2)) + double.Parse(sVals[2].Substring(2, 2) + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + sVals[2].Substring(5, 4)) / 60.0f;
                    else
                        lat = 0;
                    if (sVals[3].Length > 0 && sVals[3][0] == 'S')
                        lat *= -1;
                    rez.addSensor("lat", lat);

                    double lon = 0;
                    if (sVals[4] != "NA" && sVals[4].Length > 9)
                        lon = Int32.Parse(sVals[4].Substring(0, 3)) + double.Parse(sVals[4].Substring(3, 2) + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + sVals[4].Substring(6, 4)) / 60.0f;
                    else
                        lon = 0;
                    if (sVals[5].Length > 0 && sVals[5][0] == 'W')
                        lon *= -1;
                    rez.addSensor("lon", lon);

                    if (sVals[6] != "NA" && sVals[6].Length > 0)
                        rez.addSensor("speed", double.Parse(sVals[6], cult.NumberFormat));
                    else
                        rez.addSensor("speed", 0);
                    if (sVals[7] != "NA" && sVals[7].Length > 0)
                        rez.addSensor("angle", double.Parse(sVals[7], cult.NumberFormat));
                    else
                        rez.addSensor("angle", 0);
                    if (sVals[8] != "NA" && sVals[8].Length > 0)
                        rez.addSensor("alt", double.Parse(sVals[8], cult.NumberFormat));
                    else
                        rez.addSensor("alt", 0);

                    if (sVals[9] != "NA" && sVals[9].Length > 0 && lat != 0 && lon != 0)
                        rez.addSensor("sat", byte.Parse(sVals[9]));
                    else
                        rez.addSensor("sat", 0);

                    string str = "#ASD#1";
                    byte[] data = new byte[str.Length];
                    for (int i = 0; i < str.Length; i++)
                        data[i] = Convert.ToByte(str[i]);
                    SendAnswer(data);

                    return rez;
                }
            }
            catch (Exception ex)
            {
                ToLog("razbor_neotech_tr10 error", ex);
                return null;
            }

            return rez;
        }
    }
}
