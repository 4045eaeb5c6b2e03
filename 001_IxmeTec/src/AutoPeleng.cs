using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Globalization;

namespace IxmeTec
{
   /// <summary>
   /// Протокол для датчика координат в резерве по сотовой сети (специально разработанного для работы с экспедиторами и тягачами)
   /// </summary>
    public class AutoPeleng : Tworker 
    { 
        /// <summary>
        /// Numbers are parsed with this culture; the decimal separator is forced to a dot because
        /// the device sends values like "5117.52430" and the ru-RU default separator is a comma.
        /// </summary>
        private CultureInfo cult = new CultureInfo("ru-RU");
        public AutoPeleng()
        {
            this.Name = "Autopeleng";
            this.proto_pref = "ap";
            cult.NumberFormat.NumberDecimalSeparator = ".";
        }
        public override Tworker getNew()
        {
            return new AutoPeleng();
        }
        /// <summary>
        /// Scans the received bytes for a '#' that starts a message, then reads the device number
        /// up to the first comma. The check passes only if the number has at most 15 characters and
        /// commas follow it at offsets 7, 14 and 16, which matches ",YYMMDD,HHNNSS,C," in the
        /// sample messages.
        /// </summary>
        public override bool checkProtocol(byte[] data, int len, out string _IMEI)
        {
            _IMEI = "";
            int i = 0;
            int t = 0;
            while (i < len) 
            { 
                t++;
                // The message must have more than 20 bytes left after '#'; otherwise the scan
                // moves on to the next byte.
                if ((i + 20 < len) && (data[i] == '#'))
                {
                    int a = i + 1;
                    while ((a < len) && (Convert.ToChar(data[a]) != ','))
                    {
                        _IMEI += Convert.ToChar(data[a++]).ToString();
                    }
                    if (_IMEI.Length > 15) return false;
                    // Stops before the fixed-offset checks read past len.
                    if (a + 16 >= len) return false;
                    if (data[a + 7] != ',') return false;
                    if (data[a + 14] != ',') return false;
                    if (data[a + 16] != ',') return false;
                    return true;
                }
                i++;
                // The counter t caps the loop at len passes as a second guard against looping
                // forever.
                if (t > len) i = len;
            }
            return false;
        }
        /// <summary>
        /// Appends the new bytes to the buffer and cuts out messages that start with '#'. A message
        /// ends at the next '#' or at CR LF. The loop runs at most len times, so each call does
        /// bounded work.
        /// </summary>
        public override int ProcessData(byte[] data, int len)
        {
            Buff.add(data, 0, len);
            int timeout = len;
            try
            {
                while ((Buff.BuffHaveData()) && (timeout > 0))
                {
                    timeout--;
                    if ((Buff.getLength() > 20) && (Buff.getByte(0) == '#'))
                    {
                        string paket = "";
                        int i = 0;
                        int k = 0;
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        while (i < Buff.getLength())
                        {//проверяем все допустимые варианты окончания посылки (char 35, char 13 char 10 для анонимного пакета)
                            // A '#' after the first byte starts the next message, so the current
                            // one ends before it.
                            if ((i > 0) && (Buff.getByte(i) == '#'))
                            {
                                break;
                            }
                            if ((i + 1 < Buff.getLength()) && (Buff.getByte(i) == 0x0D) && (Buff.getByte(i + 1) == 0x0A))
                            {//если это байт 13 и следующий байт 10
                                break;
                            }
                            if (Buff.getByte(i) == ',') k++;
                            sb.Append(Convert.ToChar(Buff.getByte(i++)));
                        }
                        paket = sb.ToString();
                        // A complete message has 14 or 16 commas before its terminator; that is 15
                        // or 17 fields after Split. With no terminator yet the call returns and
                        // leaves the buffer untouched, so a message still arriving is read again on
                        // the next call; a terminated message with another count is dropped.
                        if ((k == 14) || (k == 16))
                        {
                            MTInfo mt = Razbor_AutoPeleng(paket);
                            ToDB(mt);
                        }
                        else if (i == Buff.getLength())
                            return 0;//сообщение пришло не полностью, выходим
                        // Drops the message, but not its terminator; the terminator is skipped one
                        // byte at a time on later passes.
                        Buff.NextByteStartSection(i);
                    }
                    else
                        Buff.NextByteStartSection();
                }
            }
            catch (Exception e)
            {
                ToLog("Ошибка обработки принятых данных", e);
                Buff.clear();
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Разбор посылки Autopeleng
        /// Посылка идет в виде текста:
        /// #TTTTTTTTTTTTTTT,YYMMDD,HHNNSS,C,BBMM.mmmmss,B,LLLMM.mmmmss,L,SSS,RR,AA…A,II,FFFFF,UU,CC,zzzz,TTTT,
        /// EEEE,MMMM,###
        /// где:
        /// "#" - индивидуальный код устройства ТТТТТТТТТТТТТТТ;
        /// YYMMDD - дата (YY-последние две цифры года);
        /// HHNNSS - время по Гринвичу;
        /// BBMM,mmmmss,В - широта и ее признак северной (N) или (S) южной широты; 
        /// LLLMM,mmmmss,L - долгота и ее признак восточной (E) или (W) западной долготы;
        /// SSS - скорость;
        /// ### - окончание сообщения.
        /// </summary>
        /// <param name="Paket"></param>
        /// <returns></returns>
        private MTInfo Razbor_AutoPeleng(string Paket)
        {
            // Returns null when the time or any field cannot be parsed; the caller passes that
            // null straight to ToDB.
            MTInfo info = new MTInfo();
            info.SRVDate = DateTime.Now.ToUniversalTime();
            try
            {
                //0              1     2       3 4        5 6          7 8   9   10    11   12    13  14  15     16
                //#TTTTTTTTTTTTTTT,YYMMDD,HHNNSS,С,BBMM.mmmmss,B,LLLMM.mmmmss,L,SSS,RR,AA…A,II,FFFFF,UU,CC,zzzz,TTTT,EEEE,MMMM,###
                //#359346011070235,130726,101124,3,5117.52430,N, 04549.8720,E,  0,20,0000000000000001,2A,00000,18,E7,0000,0067,0097,0000,###
                //#359346011070235,130726,161606,3,5121.78195,N, 05013.9711,E,abc,21,C5400520020010010000,4A,00000,34,97,11F4,009C,0058,0000,###
                //
                string[] ss = Paket.Split(',');
                // Drops the leading '#' from the first field to get the device number.
                info.IMEI = ss[0].Substring(1);
                bool vsat = false;
                // Status "3" is treated as a valid fix. There is no satellite count, so "sat" is
                // set to 5 for valid messages and 0 otherwise.
                if (ss[3] == "3")//посылки валидные, не аварийные
                    vsat = true;
                else
                    vsat = false;
                //время/gps
                try
                {
                    string sdt = "";
                    // Builds "DD.MM.YY HH:NN:SS" from the YYMMDD and HHNNSS fields, e.g.
                    // "130726","101124" gives "26.07.13 10:11:24", which is parsed in the ru-RU
                    // culture.
                    sdt = ss[1].Substring(4, 2) + "." + ss[1].Substring(2, 2) + "." + ss[1].Substring(0, 2) + " " + ss[2].Substring(0, 2) + ":" + ss[2].Substring(2, 2) + ":" + ss[2].Substring(4, 2);
                    // A day of "00" falls back to the server's current UTC time instead of
                    // the device time.
                    if (int.Parse(sdt.Substring(0, 2)) > 0) //в день бывали сбои даты
                        info.MTDate = DateTime.Parse(sdt, cult);
                    else
                        info.MTDate = DateTime.Now.ToUniversalTime();
                }
                catch
                {
                    return null;//если сбой в времени (например с датами)
                }
                //координаты
                double lon = 0;
                // Degrees are the first three characters; minutes are two digits plus the four
                // fraction digits after the dot. For example, "04549.8720" gives 45 + 49.8720/60 ≈
                // 45.8312. A leading space such as " 04549.8720" is trimmed first. The
                // separator comes from the current culture so the text parses there.
                ss[6] = ss[6].Trim();
                if (ss[6].Length > 2) //5 для минут, 1 до точки, 1 после точки и 6 положение после точки для секунд
                    lon = int.Parse(ss[6].Substring(0, 3)) + double.Parse(ss[6].Substring(3, 2) + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + ss[6].Substring(6, 4)) / 60;
                else
                    lon = 0;
                // West longitude and (below) south latitude are stored as negative values.
                if (ss[7] == "W") lon *= -1;
                info.addSensor("lon", lon);

                double lat = 0;
                // Latitude has two degree digits, e.g. "5117.52430" gives 51 + 17.5243/60 ≈
                // 51.2921. Only four fraction digits are read.
                if (ss[4].Length > 2)//5 для минут, 1 до точки, 1 после точки и 6 положение после точки для секунд
                    lat = int.Parse(ss[4].Substring(0, 2)) + double.Parse(ss[4].Substring(2, 2) + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + ss[4].Substring(5, 4)) / 60;
                else
                    lat = 0;
                if (ss[5] == "S") lat *= -1;
                info.addSensor("lat", lat);

                //скорость
                if (ss[8].Length > 0)
                    info.addSensor("speed", double.Parse(ss[8], cult.NumberFormat));
                else
                    info.addSensor("speed", 0);
                //спутники
                if (vsat)
                {
                    info.addSensor("sat", 5);
                }
                else
                    info.addSensor("sat", 0);
                //датчики
                //aux - (внешнее питание) 8 8-битное целое без знака, единица = 0.1В
                if (ss[9].Length > 0)
                {
                    // Short hex values are padded on the left so that Substring(0,2) cannot go out
                    // of range. Only the first byte is used, in units of 0.1 V, e.g. "20" gives
                    // 32/10 = 3.2.
                    if (ss[9].Length < 2) ss[9] = ss[9].PadLeft(2, '0');
                    info.addSensor("extpwr", Convert.ToByte(ss[9].Substring(0,2), 16) / 10.0);
                }
                //ain1 - дополнительное питание (10-битный аналоговый вход)
                if (ss[10].Length > 0)
                {
                    // Reads the first four hex digits as a big-endian 16-bit value and divides by
                    // 100, e.g. "0067" gives 103/100 = 1.03. A longer field such as
                    // "0000000000000001" only has its first four digits read.
                    if (ss[10].Length < 4) ss[10] = ss[10].PadLeft(4, '0');
                    byte[] myintd = new byte[2];
                    for (int j = 0; j < myintd.Length; j++) myintd[j] = Convert.ToByte(ss[10].Substring(j * 2, 2), 16);
                    double val = myintd[0] * 256 + myintd[1];
                    info.addSensor("a1", val / 100);
                }
                //dinp - компенсированные цифровые входы, передается как 8-битное беззнаковое целое. Каждый бит кодирует состояние одного цифрового входа
                //b0 – формирователь импульсов тахографа (по данному входу включается*счетчик флуктуаций)
                //b1 – дверь
                //b2 – перегрузка
                //b3 – задний ход
                //b4 – открытие ворот
                //b5 – ключ зажигания
                //b6 – цифровой выход (0 – замкнуто, 1- разомкнуто) 
                if (ss[11].Length > 0)
                {
                    if (ss[11].Length < 2) ss[11] = ss[11].PadLeft(2, '0');
                    // Only bits 0 to 6 are mapped; the sensor names do not follow bit order, e.g.
                    // bit 5 is "di1" and bit 4 is "di2".
                    byte val = Convert.ToByte(ss[11].Substring(0, 2), 16);
                    if (FM.Digy.ByteConverter.getBit(val, 0) == 1)
                        info.addSensor("di3", 1);
                    else
                        info.addSensor("di3", 0);
                    if (FM.Digy.ByteConverter.getBit(val, 1) == 1)
                        info.addSensor("di4", 1);
                    else
                        info.addSensor("di4", 0);
                    if (FM.Digy.ByteConverter.getBit(val, 2) == 1)
                        info.addSensor("di5", 1);
                    else
                        info.addSensor("di5", 0);
                    if (FM.Digy.ByteConverter.getBit(val, 3) == 1)
                        info.addSensor("di6", 1);
                    else
                        info.addSensor("di6", 0);
                    if (FM.Digy.ByteConverter.getBit(val, 4) == 1)
                        info.addSensor("di2", 1);
                    else
                        info.addSensor("di2", 0);
                    if (FM.Digy.ByteConverter.getBit(val, 5) == 1)
                        info.addSensor("di1", 1);
                    else
                        info.addSensor("di1", 0);
                    if (FM.Digy.ByteConverter.getBit(val, 6) == 1)
                        info.addSensor("do2", 1);
                    else
                        info.addSensor("do2", 0);
                }
                //fre - частотный вход тахографа (скорость на тахографе)
                if (ss[12].Length > 0)
                {
                    try
                    {
                        // A non-numeric frequency is skipped without dropping the rest of the
                        // message.
                        info.addSensor("freq1", int.Parse(ss[12]));
                    }
                    catch
                    {
                        ;
                    }
                }
                //th - Температура встроенного термодатчика
                if (ss[13].Length > 0)
                {
                    if (ss[13].Length < 2) ss[13] = ss[13].PadLeft(2, '0');
                    // Parsed as a signed byte, so values 0x80 to 0xFF become negative
                    // temperatures, e.g. "E7" gives -25.
                    info.addSensor("therm", Convert.ToSByte(ss[13].Substring(0, 2), 16));
                }
                //cnt - Счетчик (потерь связи)
                if (ss[14].Length > 0)
                {
                    if (ss[14].Length < 2) ss[14] = ss[14].PadLeft(2, '0');
                    info.addSensor("cnt1", Convert.ToByte(ss[14].Substring(0, 2), 16));
                }
                //cnt - Счетчик (Пробег)
                if ((ss.Length == 17) && (ss[15].Length > 0))
                {
                    if (ss[15].Length < 2) ss[15] = ss[15].PadLeft(2, '0');
                    info.addSensor("cnt2", Convert.ToByte(ss[15].Substring(0, 2), 16));
                }
                //ain2 - дополнительное питание (10-битный аналоговый вход)
                if ((ss.Length == 17) && (ss[16].Length > 0))
                {
                    if (ss[16].Length < 4) ss[16] = ss[16].PadLeft(4, '0');
                    byte[] myintd = new byte[2];
                    for (int j = 0; j < myintd.Length; j++) myintd[j] = Convert.ToByte(ss[16].Substring(j * 2, 2), 16);
                    double val = myintd[0] * 256 + myintd[1];
                    info.addSensor("a2", val / 100);
                }
            }
            catch (Exception e)
            {
                ToLog("razbor_autopeleng error", e);
                return null;//если не смогли разобрать - то null
            }
            return info;
        }
    }
}
