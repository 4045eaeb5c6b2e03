/*
 * Decodes comma-separated text packets that start with "SKr" and end at '!'. All received bytes
 * collect in Buff, so a packet split over several receives is finished later. ProcessData takes a
 * complete packet, turns it into an MTInfo with Razbor_Sky203 and stores it. It then answers with
 * an XOR checksum as two lowercase hex characters and removes the packet from the buffer.
 * checkProtocol only checks the same prefix and takes the identifier from fixed offsets.
 */
using System;
using System.Net.Sockets;
using System.Linq;
using System.Text;
using System.Globalization;
namespace IxmeTec
{
    public class Sky203 : Tworker
    {
        public Sky203()
        {
            Name = "SkyAndroid";
            // ru-RU with "." as the decimal separator lets double.Parse(..., cult.NumberFormat)
            // read "12.5", while dates are still read day first.
            cult.NumberFormat.NumberDecimalSeparator = ".";
        }

        public override Tworker getNew()
        {
            return new Sky203();
        }

        //версия протокола 2.0.3
        CultureInfo cult = new CultureInfo("ru-RU");
        /// <summary>
        /// It needs more than 18 bytes after the offset and "SKr" at 0..2. It then copies bytes
        /// 4..18 without commas, e.g. "SKr,123456789012345,..." gives the 15 characters at offsets
        /// 4 to 18. The characters are not checked to be digits.
        /// </summary>
        public override bool checkProtocol(byte[] data, int len, out string _IMEI)
        {
            _IMEI = "";
            int i = 0, cl = 0;
            while (i < len)
            {
                cl++;
                if ((i + 18) < len)
                {
                    if (data[i] == (byte)'S' && data[i + 1] == (byte)'K' && data[i + 2] == (byte)'r')
                    {
                        for (uint j = 4; j <= 18; j++)
                        {
                            if (Convert.ToChar(data[i + j]) != ',') _IMEI += Convert.ToChar(data[i + j]).ToString();
                        }
                        return true;
                    }

                }
                i++;
                if (cl > len) i = len;
            }
            return false;
        }

        /// <summary>
        /// Always returns 0, because the data is already held in Buff. l caps the loop at len
        /// passes per call, and whatever is left stays in Buff for the next call.
        /// </summary>
        public override int ProcessData(byte[] data, int len)
        {
                Buff.add(data, 0, len);//складываем в буфер сборно, чтобы не потерять при разборе битых пакетов
            int l = len;
            try
            {
                while (Buff.BuffHaveData()&&l>0)
                {
                    l--;
                    //старт пакета запроса даных или ответа
                    if (Buff.getLength() > 16 && Buff.getByte(0) == (byte)'S' && Buff.getByte(1) == (byte)'K' && Buff.getByte(2) == (byte)'r')
                    {
                        string text = "";
                        int i = 0;
                        StringBuilder sb = new StringBuilder();
                        while (i<Buff.getLength() && Convert.ToChar(Buff.getByte(i)) != '!')
                        {
                            sb.Append(Convert.ToChar(Buff.getByte(i++)));
                        }
                        text = sb.ToString();

                        // With no '!' yet the packet is incomplete. Returning here keeps the
                        // partial packet in Buff until more bytes arrive.
                        if (Convert.ToChar(Buff.getByte(i)) != '!') return 0;

                        //разбор пакета с координатами
                        MTInfo uinfo = Razbor_Sky203(text);
                        ToDB(uinfo);

                        byte[] _tot;
                        // The XOR covers the packet minus its last three characters, which hold
                        // the two hex checksum digits compared below and the character before
                        // them.
                        Buff.getPaket((i - 3), out _tot);
                        byte y = CRC.CRCxor(_tot, 0, i - 3);

                        //отправка ответа
                        string cxor = y.ToString("X2").ToLower();
                        byte[] cans = new byte[cxor.Length];
                        for (int k = 0; k < cxor.Length; k++) cans[k] = Convert.ToByte(cxor[k]);
                        SendAnswer(cans);

                        //проверяем корректность контрольной суммы
                        if (text[text.Length - 2] != cxor[0] || text[text.Length - 1] != cxor[1])
                        {
                            ToLog("bad crc skyandroid");
                        }
                        Buff.NextByteStartSection(i);//удяляем пакет, возможно есть еще
                    }
                    else
                        Buff.NextByteStartSection();
                }
           
            }
            catch (Exception ex)
            {
                // Any exception clears the whole buffer, losing any partial packet.
                ToLog("Ошибка обработки принятых данных", ex);
                Buff.clear();
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Fields by index: 1 identifier, 2 state, 4 flag, 6 fix, 7 time hhmmss, 8 date ddmmyy, 9
        /// lat, 10 lon, 11 alt, 12 speed, 13 angle, 14 satellites, 15 hdop, 16 bat, 17 hex inputs,
        /// 18..19 analog, 20 gsm. sos starts at 0. An odd flag sets act 4 and sos 1, and an even
        /// positive flag sets act 1.
        /// </summary>
        MTInfo Razbor_Sky203(string Paket)
        {
            MTInfo uinfo = new MTInfo();
            uinfo.SRVDate = DateTime.Now.ToUniversalTime();
            uinfo.addSensor("sos", 0);
            try
            {
                string[] paks = Paket.Split(',');

                uinfo.IMEI = paks[1];
                int i;
                if (int.TryParse(paks[2],out i)) //GPSState от 1 до 15
                   uinfo.addSensor("state", i);
                //I-"N"; II-"R"; IV-"S"; K-"SOS"; L-"(1|2|4)";
                if (int.TryParse(paks[4],out i)) if (i > 0)//Flag от 1 до 4
                    {
                        if ((i & 1) == 1) { uinfo.addSensor("act", 4); uinfo.addSensor("sos", 1); }
                        else uinfo.addSensor("act", 1);
                    }

                if (paks[0][2] == 'r')
                {
                    bool validGPS = false; 
                    if (paks[6] == "3") validGPS = true; else validGPS = false;

                    //время
                    try
                    {
                        string dt = "";
                        // This builds "dd.MM.yy HH:mm:ss". Day 00 leaves MTDate unset, and a parse
                        // failure returns null, dropping the whole packet.
                        dt = paks[8].Substring(0,2) + "." + paks[8].Substring(2, 2) + "." + paks[8].Substring(4, 2) + " " +
                            paks[7].Substring(0,2) + ":" + paks[7].Substring(2, 2) + ":" + paks[7].Substring(4, 2);
                        if (int.Parse(dt.Substring(0, 2)) > 0)
                            uinfo.MTDate = DateTime.Parse(dt, cult);
                    }
                    catch
                    { return null; }
                    

                    double lon=0;
                    // The format is a hemisphere letter, then degrees and minutes: the offset-6
                    // character is skipped and four fraction digits follow. Example: "E03730.5000"
                    // gives 37 + 30.5/60 = 37.5083. The joined text is parsed with the current
                    // culture's separator.
                    if (paks[10].Length>2) lon=int.Parse(paks[10].Substring(1,3)) + double.Parse(paks[10].Substring(4,2)+CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + paks[10].Substring(7, 4)) / 60;
                    else lon=0;
                      if (paks[10][0] == 'W') lon *= -1;
                    uinfo.addSensor("lon", lon);

                    double lat=0;
                    // For latitude the degrees have two digits, e.g. "N5530.0000" gives 55.5. 'S'
                    // and 'W' make the value negative.
                    if (paks[9].Length > 2) lat = int.Parse(paks[9].Substring(1, 2)) + double.Parse(paks[9].Substring(3, 2) + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + paks[9].Substring(6, 4)) / 60;
                    else lat=0;
                    if (paks[9][0] == 'S') lat *= -1;
                    uinfo.addSensor("lat", lat);

                    if (paks[11].Length > 0) uinfo.addSensor("alt", double.Parse(paks[11], cult.NumberFormat));
                    else uinfo.addSensor("alt", 0);

                    // Speed is multiplied by 1.852, e.g. 10 becomes 18.52.
                    if (paks[12].Length > 0) uinfo.addSensor("speed", double.Parse(paks[12], cult.NumberFormat) * 1.852);
                    else uinfo.addSensor("speed", 0);

                    if (paks[13].Length > 0) uinfo.addSensor("angle", double.Parse(paks[13], cult.NumberFormat));
                    else uinfo.addSensor("angle", 0);

                    if (validGPS)
                    {
                        // Satellites are reported only when field 6 is "3". Otherwise 0.
                        if (paks[14].Length > 0) uinfo.addSensor("sat", Byte.Parse(paks[14]));
                        else uinfo.addSensor("sat", 0);
                    }
                    else uinfo.addSensor("sat", 0);

                    if (paks[15].Length > 0) uinfo.addSensor("hdop", double.Parse(paks[15], cult.NumberFormat));
                    if (paks[16].Length > 0) uinfo.addSensor("bat", double.Parse(paks[16], cult.NumberFormat));
                    if (paks[17].Length > 0) 
                    {
                        try
                        {
                            // The hex text is padded to four digits, e.g. "1A" gives 0x001A, which
                            // sets di2, di4 and di5. Bad hex is ignored, and then no di sensors
                            // are added.
                            UInt16 io = Convert.ToUInt16(paks[17].PadLeft(4, '0'), 16);
                            if ((io & 0x01) > 0) uinfo.addSensor("di1", 1); else uinfo.addSensor("di1", 0);
                            if ((io & 0x02) > 0) uinfo.addSensor("di2", 1); else uinfo.addSensor("di2", 0);
                            if ((io & 0x04) > 0) uinfo.addSensor("di3", 1); else uinfo.addSensor("di3", 0);
                            if ((io & 0x08) > 0) uinfo.addSensor("di4", 1); else uinfo.addSensor("di4", 0);
                            if ((io & 0x10) > 0) uinfo.addSensor("di5", 1); else uinfo.addSensor("di5", 0);
                            if ((io & 0x20) > 0) uinfo.addSensor("di6", 1); else uinfo.addSensor("di6", 0);
                            if ((io & 0x40) > 0) uinfo.addSensor("di7", 1); else uinfo.addSensor("di7", 0);
                            if ((io & 0x80) > 0) uinfo.addSensor("di8", 1); else uinfo.addSensor("di8", 0);
                            if ((io & 0x100) > 0) uinfo.addSensor("di9", 1); else uinfo.addSensor("di9", 0);
                            if ((io & 0x200) > 0) uinfo.addSensor("di10", 1); else uinfo.addSensor("di10", 0);
                            if ((io & 0x400) > 0) uinfo.addSensor("di11", 1); else uinfo.addSensor("di11", 0);
                            if ((io & 0x800) > 0) uinfo.addSensor("di12", 1); else uinfo.addSensor("di12", 0);
                        }
                        catch { }

                     }
                    // Analog fields are divided by 100, e.g. "1250" gives 12.5.
                    if (paks[18].Length > 0) { double dval = double.Parse(paks[18], cult.NumberFormat); dval/=100; uinfo.addSensor("ai1", dval); }
                    if (paks[19].Length > 0) { double dval = double.Parse(paks[19], cult.NumberFormat); dval/=100; uinfo.addSensor("ai2", dval); }
                    // gsm is the text before '*' in the last field.
                    if (paks[20].Contains("*"))
                    {
                        string[] pak = paks[20].Split('*');
                        if (pak[0].Length > 0) uinfo.addSensor("gsm", double.Parse(pak[0], cult.NumberFormat));
                    }
                    
                }
            }
            catch (Exception e)
            {
                // Any parse error logs and returns null.
                ToLog("razbor_sky203 error", e);
                return null;
            }
            return uinfo;
        }
    }
}
