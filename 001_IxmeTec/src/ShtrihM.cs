/*
 * Reads ShtrihM tachograph traffic: ASCII packets of \r\n-separated lines opened by "$TACHO" or
 * "$MSG" and closed by an "end" marker. checkProtocol spots the protocol in raw bytes and takes an
 * IMEI from a fixed offset. ProcessData appends incoming bytes to the inherited Buff, cuts out
 * whole packets and does one of three things: it answers an ATN password query, passes a text
 * message to RecivedText, or has Razbor_Shtrih_M build an MTInfo from the telemetry lines, stores
 * it through ToDB and acknowledges it. Buff, pass, SendAnswer, ToDB and ToLog come from Tworker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxmeTec
{
    /// <summary>
    /// Протокол Штрихпроект
    /// </summary>
    public class ShtrihM : Tworker
    {
        /// <summary>
        /// Its decimal separator is set to "." in the constructor, so fields like "12.5" parse
        /// under ru-RU.
        /// </summary>
        System.Globalization.CultureInfo cult = new System.Globalization.CultureInfo("ru-RU");

        public ShtrihM()
        {
            Name = "ShtrihM";
            cult.NumberFormat.NumberDecimalSeparator = ".";
        }

        /// <summary>
        /// Returns a new, separate instance; SupportedProtocols hands these copies out rather than
        /// its registered object.
        /// </summary>
        public override Tworker getNew()
        {
            return new ShtrihM();
        }

        /// <summary>
        /// Slides through the bytes looking for "$TACHO" with at least 21 bytes from the match
        /// start. On a hit the eight bytes at offsets 10..17 form the IMEI with leading zeros
        /// trimmed, so "00012345" gives "12345". A miss leaves _IMEI empty and returns false.
        /// </summary>
        public override bool checkProtocol(byte[] data, int len, out string _IMEI)
        {
            _IMEI = "";
            int index = 0;
            int loop = 0;
            while (index < len)
            {
                loop++;
                if ((index + 20 < len) &&
                    (data[index + 0] == '$') && (data[index + 1] == 'T') && (data[index + 2] == 'A') && (data[index + 3] == 'C') &&
                    (data[index + 4] == 'H') && (data[index + 5] == 'O')
                    )
                {
                    for (int i = 10; i <= 17; i++)
                    {
                        _IMEI += Convert.ToChar(data[index + i]).ToString();
                    }
                    _IMEI = _IMEI.TrimStart('0');
                    return true;
                }
                index++;
                // loop counts iterations and ends the scan once it exceeds len.
                if (loop > len) index = len;
            }
            return false;
        }

        /// <summary>
        /// Packets start with "$TACHO" or "$MSG" and end at "end" near the tail; incomplete data
        /// stays in Buff until more arrives. The attempts counter caps the loop at one pass per received
        /// byte.
        /// </summary>
        public override int ProcessData(byte[] data, int len)
        {
            Buff.add(data, 0, len);
            int attempts = len;
            try
            {
                while (Buff.BuffHaveData() && (attempts > 0))
                {
                    attempts--;
                    // Seven bytes are required before the header is tested, which keeps
                    // getByte(1..5) in range.
                    if (Buff.getLength() >= 7 &&
                        Buff.getByte(0) == '$' && (
                            (Buff.getByte(1) == 'T' && Buff.getByte(2) == 'A' && Buff.getByte(3) == 'C' && Buff.getByte(4) == 'H' && Buff.getByte(5) == 'O') ||
                            (Buff.getByte(1) == 'M' && Buff.getByte(2) == 'S' && Buff.getByte(3) == 'G')
                            ))
                    {

                        string str = "";
                        int index = 0;
                        StringBuilder sb = new StringBuilder();
                        // Copies bytes until "end" sits at offsets index-6..index-4, that is "end"
                        // plus three more bytes, as in the tail "end>\r\n" of "$<end>\r\n". index
                        // is then the packet length.
                        while (index < Buff.getLength())
                        {
                            sb.Append(Convert.ToChar(Buff.getByte(index++)));
                            if ((index > 6) && (Convert.ToChar(Buff.getByte(index - 6)) == 'e') && (Convert.ToChar(Buff.getByte(index - 5)) == 'n') && (Convert.ToChar(Buff.getByte(index - 4)) == 'd'))
                                break;
                        }
                        str = sb.ToString();

                        // The copy also stops when Buff runs out, so the end test is repeated; a
                        // partial packet returns 0 with its bytes still in Buff, waiting for the
                        // rest.
                        if ((str.Length < 7) || (str[index - 6] != 'e') || (str[index - 5] != 'n') || (str[index - 4] != 'd'))
                        {
                            //в пакете нет окончания
                            return 0;
                        }

                        // A packet with no "\r\n" gives a single line, so lines[1] throws and the
                        // catch clears Buff.
                        string[] lines = System.Text.RegularExpressions.Regex.Split(str, "\r\n");
                        if (lines[1].Contains("ATN"))
                        {
                            //проверка пароля
                            string s_pass = pass;
                            // The reply is "$ACS,00000000464F5254,<pass>*cc\r\n$<end>\r\n". cc is
                            // the XOR of every byte between '$' and '*', written as two lowercase
                            // hex digits; for the two bytes 0x41 and 0x43 alone it would be "02".
                            string st = "ACS,00000000464F5254," + s_pass;
                            byte[] buf = System.Text.Encoding.ASCII.GetBytes(st);
                            byte crc = 0;
                            for (int i = 0; i < buf.Length; i++)
                                crc ^= buf[i];
                            st = "$" + st + "*" + crc.ToString("x2") + "\r\n$<end>\r\n";
                            byte[] b = new byte[st.Length];
                            for (int i = 0; i < st.Length; i++)
                                b[i] = Convert.ToByte(st[i]);
                            SendAnswer(b);
                        }
                        else if (lines[0].Contains("MSG"))
                        {
                            //русские сообщения на бегущую строку
                            List<byte> lb = new List<byte>();
                            int n__ = 0;
                            // Collects the same packet bytes again as raw bytes, because the text
                            // in str was built one char per byte and cannot hold windows-1251
                            // Cyrillic.
                            while (n__ < Buff.getLength())
                            {
                                lb.Add(Buff.getByte(n__++));
                                if ((n__ > 6) && (Convert.ToChar(Buff.getByte(n__ - 6)) == 'e') && (Convert.ToChar(Buff.getByte(n__ - 5)) == 'n') && (Convert.ToChar(Buff.getByte(n__ - 4)) == 'd'))
                                    break;
                            }
                            Encoding utf8 = Encoding.UTF8;
                            Encoding win1251 = Encoding.GetEncoding("windows-1251");

                            // Re-encodes the windows-1251 bytes as UTF-8 and decodes them, so that
                            // Cyrillic letters arrive as proper chars.
                            byte[] win1251Bytes = Encoding.Convert(win1251, utf8,lb.ToArray());
                            string utf8Lines = utf8.GetString(win1251Bytes);

                            string[] s = utf8Lines.Split(',');
                            if (s.Length >= 3)
                            {
                                // Strips the quotes from name and text: "\"AB\"" gives AB. For
                                // "\"Hi\"*5A", '*' is at 4, and the cut at 2 in the already
                                // shortened string gives Hi. The two parts are passed on joined by
                                // a space.
                                string nam = s[1].Remove(0, 1).Remove(s[1].Length - 2);
                                string txt = s[2].Remove(0, 1).Remove(s[2].IndexOf('*') - 2);
                                RecivedText(nam + " " + txt);
                            }
                        }
                        else
                        {
                            // A null result means the packet did not parse, so no "$RCD<end>\r\n"
                            // is sent, but the packet is still skipped below.
                            MTInfo mti = Razbor_Shtrih_M(lines);
                            if (mti != null)
                            {
                                ToDB(mti);
                                string st = ("$RCD<end>\r\n");
                                byte[] b = new byte[st.Length];
                                for (int i = 0; i < st.Length; i++)
                                    b[i] = Convert.ToByte(st[i]);
                                SendAnswer(b);
                            }
                        }

                        // Skips the whole handled packet; otherwise one byte is dropped to resync
                        // on the next '$', and fewer than 7 bytes wait for more.
                        Buff.NextByteStartSection(index);
                    }
                    else if (Buff.getLength() >= 7)
                        Buff.NextByteStartSection();
                    else
                        return 0;
                }
            }
            catch (Exception ex)
            {
                // After any exception everything buffered is dropped, so the next call starts from
                // an empty buffer; every path of this method returns 0.
                ToLog("Ошибка обработки принятых данных", ex);
                Buff.clear();
                return 0;
            }
            return 0;
        }
        private MTInfo Razbor_Shtrih_M(string[] lines)
        {
            MTInfo mti = new MTInfo();
            try
            {
                if (lines.Length < 5) return null;
                for (int i = 0; i < lines.Length; i++)
                {
                    int eInd = lines[i].LastIndexOf('*');
                    if (eInd >= 0)
                        lines[i] = lines[i].Remove(eInd);
                }

                //разбираем первую строку - imei, версия и тд
                string[] l1 = lines[0].Split(',');
                if (!l1[0].Contains("TACHORUS"))
                    return null;
                mti.IMEI = l1[1];
                //l1[2] - версия протокола
                //l1[3] - hardware
                //l1[4] - версия прошивки
                //l1[5] - настройка скорости СОМ
                //l1[6] - режим:
                //0 - Обычный
                //1 - Телеметрия
                //2 - Терминал
                //3 - Тахограф
                //9 - режим AutoTest

                //разбираем вторую строку RMC
                string[] l2 = lines[1].Split(',');
                if (!l2[0].Contains("GPRMC"))
                    return null;
                // Only RMC status "A" counts as a valid fix; sat then gets a fixed 5, otherwise 0.
                if (l2[2] == "A")
                    mti.addSensor("sat", 5);
                else
                    mti.addSensor("sat", 0);

                //дата
                try
                {
                    string fdate = "";
                    // Builds "dd.MM.yy HH:mm:ss" from RMC field 9 (ddmmyy) and field 1 (hhmmss,
                    // any fraction ignored) and parses it with cult. A day of 00 leaves MTDate at
                    // its default, and a short or malformed field returns null.
                    fdate = l2[9].Substring(0, 2) + "." + l2[9].Substring(2, 2) + "." + l2[9].Substring(4, 2) + " " + l2[1].Substring(0, 2) + ":" + l2[1].Substring(2, 2) + ":" + l2[1].Substring(4, 2);
                    if (int.Parse(fdate.Substring(0, 2)) > 0)
                        mti.MTDate = DateTime.Parse(fdate, cult);
                }
                catch
                {
                    return null;
                }

                //координаты
                int znak = 1;
                if (l2[6] == "W") znak = -1;
                // Longitude takes three degree digits, then two minute digits plus four decimals
                // after skipping the point: "03730.1234" gives 37 + 30.1234/60 = 37.50206, and W
                // negates it. The separator comes from CurrentCulture, which double.Parse also
                // uses here.
                if (l2[5].Length > 2)
                    mti.addSensor("lon", znak * (int.Parse(l2[5].Substring(0, 3)) + double.Parse(l2[5].Substring(3, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + l2[5].Substring(6, 4)) / 60));
                else
                    mti.addSensor("lon", 0);
                znak = 1;
                if (l2[4] == "S") znak = -1;
                // Latitude takes two degree digits: "5545.6789" gives 55 + 45.6789/60 = 55.76132,
                // and S negates it. A field of two characters or fewer stores 0. Speed is then
                // stored as knots × 1.852, so 10 gives 18.52, and course is stored as angle; both
                // are skipped when empty.
                if (l2[3].Length > 2)
                    mti.addSensor("lat", znak * (int.Parse(l2[3].Substring(0, 2)) + double.Parse(l2[3].Substring(2, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + l2[3].Substring(5, 4)) / 60));
                else
                    mti.addSensor("lat", 0);
                //скорость
                if (l2[7].Length > 0)
                    mti.addSensor("speed", double.Parse(l2[7], cult.NumberFormat) * 1.852);
                //курс
                if (l2[8].Length > 0)
                    mti.addSensor("angle", double.Parse(l2[8], cult.NumberFormat));

                //разбираем третью строку - GPIOP
                string[] l3 = lines[2].Split(',');
                // Field 1 needs at least eight digit characters, one per input: bb first, then di7
                // down to di1. Fields 3, 4, 5 and 6 are ai1, lls1, lls2 and ai2, in that order.
                if (!l3[0].Contains("GPIOP"))
                    return null;
                //состояние дискретных входов
                mti.addSensor("bb", double.Parse(l3[1].Substring(0, 1), cult.NumberFormat));//дискретный вход батареи
                mti.addSensor("di7", double.Parse(l3[1].Substring(1, 1), cult.NumberFormat));//дискретный вход DSR 2. Замок дверей грузового отделения.
                mti.addSensor("di6", double.Parse(l3[1].Substring(2, 1), cult.NumberFormat));//дискретный вход DSR 1. Замок дверей отделения для пассажиров.
                mti.addSensor("di5", double.Parse(l3[1].Substring(3, 1), cult.NumberFormat));//дискретный вход DTR 2. Датчик двигателя.
                mti.addSensor("di4", double.Parse(l3[1].Substring(4, 1), cult.NumberFormat));//дискретный вход DTR 1. Датчик прогрева.
                mti.addSensor("di3", double.Parse(l3[1].Substring(5, 1), cult.NumberFormat));//выключатель зажигания. Зажигание.
                mti.addSensor("di2", double.Parse(l3[1].Substring(6, 1), cult.NumberFormat));//тревожная кнопка.
                mti.addSensor("di1", double.Parse(l3[1].Substring(7, 1), cult.NumberFormat));//дискретный вход DCD
                //аналоговые входы
                mti.addSensor("ai1", double.Parse(l3[3], cult.NumberFormat));//аналоговый вход датчика уровня топлива 1
                mti.addSensor("ai2", double.Parse(l3[6], cult.NumberFormat));//аналоговый вход датчика уровня топлива 2
                //lls 1 2
                mti.addSensor("lls1", double.Parse(l3[4], cult.NumberFormat));
                mti.addSensor("lls2", double.Parse(l3[5], cult.NumberFormat));
                //пробег
                string[] l4 = lines[3].Split(',');
                if (!l4[0].Contains("ODM"))
                    return null;
                // The ODM value is multiplied by 100, so "12.34" stores dist 1234.
                mti.addSensor("dist", double.Parse(l4[1], cult.NumberFormat) * 100);

            }
            catch (Exception ex)
            {
                ToLog("razbor_Shtrih_M error",ex);
                return null;
            }
            return mti;
        }
    }
}
