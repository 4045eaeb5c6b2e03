/*
 * Reads the binary IntelliTrac A1 protocol, in which each frame has a 16-byte header whose bytes
 * 14–15 give the body length and whose offset 4 holds the IMEI number. checkProtocol finds the
 * first plausible frame in raw data and returns its IMEI. ProcessData takes whole frames from the
 * shared Buff, parses each with Razbor_IT_A1, passes the result to ToDB and acknowledges the frame
 * with A1sendAnswer. Razbor_IT_A1 reads fixed offsets for time, position, motion and inputs. It
 * adds counters, power readings and a level reading only for certain status codes and frame
 * lengths.
 */
using System;
using System.Net.Sockets;
using System.Globalization;

namespace IxmeTec
{
   /// <summary>
   /// Протокол для датчиков IntelliTrac A1
   /// </summary>
    public class IntelliTracA1 : Tworker 
    { 
        private CultureInfo cult = new CultureInfo("ru-RU");
        public IntelliTracA1()
        {
            this.Name = "IntelliTrac-A1";
            cult.NumberFormat.NumberDecimalSeparator = ".";
        }
        public override Tworker getNew()
        {
            return new IntelliTracA1();
        }
        public override bool checkProtocol(byte[] data, int len, out string _IMEI)
        {
            _IMEI = "";
            int i = 0;
            int t = 0;
            while (i < len) 
            { 
                t++;
                // A frame start needs bytes 2–3 equal to 0x00 0x02 and zero bytes at offsets 4 and
                // 12, checked only when at least 22 bytes are available from i.
                if ((i + 22 <= len) && (data[i + 2] == 0x00) && (data[i + 3] == 0x02) && (data[i + 4] == 0x00) && (data[i + 12] == 0x00))
                {
                    int le = FM.Digy.ByteConverter.getUshortFromBI(data, i + 14);
                    // The body length must be at least 6, and the 16-byte header plus the body
                    // must fit within len; a length of 48, for example, needs 64 bytes from i.
                    // Otherwise the search moves on by one byte.
                    if (le < 6 || i + le + 16 > len)
                    {//не вышло, дальше ищем
                        i++;
                        continue;
                    }
                    // When bytes follow the frame, they must themselves begin with a header of the
                    // same shape, which makes it less likely that a chance match inside binary
                    // data is accepted. A frame that ends exactly at len needs no such check.
                    if (i + le + 16 < len)
                    {// если есть дополнительные байты после сообщения
                        if (i + le + 16 + 22 <= len && //длина пакета после возможна
                            data[i + le + 16 + 2] == 0x00 && data[i + le + 16 + 3] == 0x02 && //идентификтор
                            data[i + le + 16 + 4] == 0x00 && data[i + le + 16 + 12] == 0x00)//нулевые байты
                        { //проверка строки прошла
                        }
                        else
                        {
                            i++;
                            continue;
                        }
                    }
                    ulong imei = FM.Digy.ByteConverter.getUlongFromBI(data, i + 4);
                    // The IMEI number is written in decimal and left-padded with zeros to 15
                    // digits.
                    _IMEI = imei.ToString().PadLeft(15, '0');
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
            // timeout limits the loop to as many passes as the new chunk has bytes. Bytes not
            // handled in this call stay in Buff for the next one.
            int timeout = len;
            try
            {
                while ((Buff.BuffHaveData()) && (timeout > 0))
                {
                    timeout--;
                    if ((Buff.getLength() >= 22) && (Buff.getByte(2) == 0x00) && (Buff.getByte(3) == 0x02) && (Buff.getByte(4) == 0x00) && (Buff.getByte(12) == 0x00))
                    {
                        // Bytes 14–15 hold the body length, high byte first: 0x00 0x30 gives 48.
                        // The whole frame is that length plus the 16 header bytes, here 64.
                        int length = Buff.getByte(14) * 256 + Buff.getByte(15);
                        // A length under 6 cannot be a frame, so this start is treated as noise
                        // and one byte is dropped.
                        if (length < 6)
                        {
                            Buff.NextByteStartSection();
                            continue;
                        }
                        else length += 16;
                        // If the frame is longer than the bytes buffered, it waits for the rest.
                        if (length > Buff.getLength()) //если длина сообщения больше длины буфера, то ждём остаток
                        {
                            return 0;
                        }
                        byte[] bpaket;
                        // The frame is copied out before the buffer is advanced, so bpaket stays
                        // usable for the reply and for the parser.
                        Buff.getPaket(length, out bpaket);
                        // A frame whose byte 13 is 0xAB is only acknowledged and skipped, and no
                        // record is stored for it.
                        if (Buff.getByte(13) == 0xAB)
                        {//Conntact server, надо проигнорить и ответить
                            Buff.NextByteStartSection(length);
                            A1sendAnswer(bpaket);
                            continue;
                        }
                        MTInfo TD = Razbor_IT_A1(bpaket);
                        ToDB(TD);
                        // Every frame that reaches this point is acknowledged, even when
                        // Razbor_IT_A1 returned null.
                        A1sendAnswer(bpaket);
                        Buff.NextByteStartSection(length);
                        continue;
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
        /// метод отправки ответа A1 датчику на свой ход
        /// </summary>
        /// <param name="tdb"></param>
        private void A1sendAnswer(byte[] tdb, byte _msg = 0x00)
        {
            try
            {
                // The reply is six bytes: the frame's first two bytes echoed back, then 0x00 0x03
                // 0x00 and _msg, which is 0x00 for every call here. A send error is only logged,
                // so buffer processing continues.
                SendAnswer(new byte[] { tdb[0], tdb[1], 0x00, 0x03, 0x00, _msg });//формирование и отправка пакета подтверждения
            }
            catch (Exception ex) 
            { 
                ToLog("A1sendAnswer error", ex);
            }
        }

        /// <summary>
        /// Разбор посылки IntelliTrac-A1 (текста MTInfo)
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private MTInfo Razbor_IT_A1(byte[] data)
        {
            MTInfo info = new MTInfo();
            info.SRVDate = DateTime.Now.ToUniversalTime();
            try
            {
                ulong imei = FM.Digy.ByteConverter.getUlongFromBI(data, 4);
                info.IMEI = imei.ToString().PadLeft(15, '0');
                int status, u;
                byte b, sat;
                //время
                try
                {
                    // The time bytes are 16 hour, 17 minute, 18 second, 19 year, 20 month and 21
                    // day. A year byte of 13 becomes 2013 and 95 becomes 1995. Out-of-range values
                    // give DateTime.MinValue instead of failing the frame.
                    int yy = data[19];
                    if (yy < 90) yy += 2000; else yy += 1900;
                    info.MTDate = new DateTime(yy, data[20], data[21], data[16], data[17], data[18]);
                }
                catch
                {
                    info.MTDate = DateTime.MinValue;
                }
                // The status code selects which of the optional fields further down are read.
                status = FM.Digy.ByteConverter.getUshortFromBI(data, 12);
                info.addSensor("status", (double)status);//статус
                // Latitude and longitude are signed integers in 1/100000 of a degree, so 5550000
                // gives 55.5.
                info.addSensor("lat", FM.Digy.ByteConverter.getIntFromBI(data, 22) * 0.00001);//координаты
                info.addSensor("lon", FM.Digy.ByteConverter.getIntFromBI(data, 26) * 0.00001);
                u = FM.Digy.ByteConverter.getUshortFromBI(data, 33);
                // Speed is scaled by 0.36 and rounded, so 250 gives 90. Angle is scaled by 0.1 and
                // rounded to even, so 1805 gives 180.5 and then 180.
                info.addSensor("speed", Math.Round(u * 0.36));//скорость
                info.addSensor("angle", Math.Round(FM.Digy.ByteConverter.getUshortFromBI(data, 35) * 0.1));//угол
                b = 0x00;
                // Altitude is a 24-bit signed big-endian value at 30..32. It fills the top three
                // bytes of an Int32 (so its sign carries) and is divided by 256 to undo the shift.
                u = BitConverter.ToInt32(new byte[] { b, data[32], data[31], data[30] }, 0);//высота
                info.addSensor("alt", Math.Round(u / 256.0));
                info.addSensor("dist", (double)FM.Digy.ByteConverter.getIntFromBI(data, 37));//пройденное расстояние
                // hdop is one byte in tenths, so 12 gives 1.2. Byte 42 is the satellite count,
                // stored as is unless it is set to zero further down.
                info.addSensor("hdop", (data[41] * 0.1));//hdop
                sat = data[42];
                // In the input word, bit 0 is di5, bits 1–4 are di1–di4 and bits 8–10 are do1–do3.
                // For example 0x0103 sets di1, di5 and do1 to 1 and all the others to 0.
                u = FM.Digy.ByteConverter.getUshortFromBI(data, 43);//цифровые входы/выходы
                if ((u & 0x0002) > 0) info.addSensor("di1", 1); else info.addSensor("di1", 0);
                if ((u & 0x0004) > 0) info.addSensor("di2", 1); else info.addSensor("di2", 0);
                if ((u & 0x0008) > 0) info.addSensor("di3", 1); else info.addSensor("di3", 0);
                if ((u & 0x0010) > 0) info.addSensor("di4", 1); else info.addSensor("di4", 0);
                if ((u & 0x0001) > 0) info.addSensor("di5", 1); else info.addSensor("di5", 0);
                if ((u & 0x0100) > 0) info.addSensor("do1", 1); else info.addSensor("do1", 0);
                if ((u & 0x0200) > 0) info.addSensor("do2", 1); else info.addSensor("do2", 0);
                if ((u & 0x0400) > 0) info.addSensor("do3", 1); else info.addSensor("do3", 0);
                //Аналоговые входы
                info.addSensor("ai1", Math.Round(FM.Digy.ByteConverter.getUshortFromBI(data, 46) * 0.001, 3));//AIN1
                // Both analogue inputs are in thousandths and rounded to 3 places, so 12345 gives
                // 12.345.
                info.addSensor("ai2", Math.Round(FM.Digy.ByteConverter.getUshortFromBI(data, 48) * 0.001, 3)); 
                // 172 - parking message
                // 173 - Move message
                //178 - DIN1 On
                //160 - Data message of Analog input
                //166 - Trip event
                //167 - Daily trip event
                //168 - Weekly trip event
                //169 - Graphical trip event
                //175 - Engine is off
                //176 - Engine is on
                if (status == 172 || status == 173 || status == 178 || status == 160 || status == 166 || status == 167 || status == 168 || status == 169 || status == 175 || status == 176) sat = 0x00;//нет доп. спутников
                // For the event statuses listed above, the satellite byte is replaced with 0
                // before it is stored.
                info.addSensor("sat", (double)sat);//доп. спутники
                // Status 2 or 11 with at least 78 bytes carries four 32-bit counters at 62, 66, 70
                // and 74. With at least 82 bytes, power readings in thousandths follow at 78 and
                // 80.
                if (data.Length >= 78 && ((status == 2) || (status == 11))) //IO message или LLS
                { //есть внутренние счетчики импульсов
                    info.addSensor("cnt1", FM.Digy.ByteConverter.getUintFromBI(data, 62));//counter 1
                    info.addSensor("cnt2", FM.Digy.ByteConverter.getUintFromBI(data, 66));//counter 2
                    info.addSensor("cnt3", FM.Digy.ByteConverter.getUintFromBI(data, 70));//counter 3
                    info.addSensor("cnt4", FM.Digy.ByteConverter.getUintFromBI(data, 74));//counter 4
                    if (data.Length >= 82)
                    {
                        double ext = FM.Digy.ByteConverter.getUshortFromBI(data, 78) * 0.001;
                        double inner = FM.Digy.ByteConverter.getUshortFromBI(data, 80) *0.001;
                        info.addSensor("extpwr", ext);
                        info.addSensor("intpwr", inner);
                    }
                }
                // In frames of 66 bytes or more, the analogue-event statuses carry external and
                // internal power at 62 and 64, in thousandths. Statuses 2 and 11 are not in that
                // list, so the two power branches never both run for one frame.
                if (data.Length < 66)
                { //нет дополнительных датчиков (короткое сообщение)
                }
                else if (status == 160 || status == 166 || status == 167 || status == 168 ||
                    status == 169 || status == 175 || status == 176)
                {//Data messages of Analog input message inputs 0 and 1
                    double ext = FM.Digy.ByteConverter.getUshortFromBI(data, 62) * 0.001;//AIN0-внешний вход
                    double inner = FM.Digy.ByteConverter.getUshortFromBI(data, 64) * 0.001;//AIN1-внутренний вход
                    info.addSensor("extpwr", ext);
                    info.addSensor("intpwr", inner);
                }
                // di6 is added as 1 for every frame, and for status 179 an entry of 0 is added
                // after it.
                info.addSensor("di6", 1);//по умолчанию присоединен
                if (status == 179)
                {
                    info.addSensor("di6", 0);
                }
                // Status 195 carries a level reading at 66 when the frame has 68 bytes, and power
                // readings at 68 and 70 when it has 72.
                if (status == 195)//LLS
                {
                    if (data.Length >= 68)
                    {
                        double lls = FM.Digy.ByteConverter.getUshortFromBI(data, 66);
                        info.addSensor("lls", lls);
                        if (data.Length >= 72)
                        {
                            double ext = FM.Digy.ByteConverter.getUshortFromBI(data, 68) * 0.001;
                            double inner = FM.Digy.ByteConverter.getUshortFromBI(data, 70) * 0.001;
                            info.addSensor("extpwr", ext);
                            info.addSensor("intpwr", inner);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any error while reading the frame is logged through ToLog, and the whole frame
                // yields null.
                ToLog("Razbor_IT_A1 error", e);
                return null;//если не смогли разобрать - то null
            }
            return info;
        }
    }
}
