/*
 * Decodes a binary tracker stream into MTInfo records and receives photo files sent inside the
 * same stream. checkProtocol looks for an identification frame and pulls a 15-digit identifier
 * from it. ProcessData walks the received bytes and picks a handler from the header bytes:
 * identification, text answer, fixed 66-byte record (RazborASC5), variable-length record
 * (RazborASC6), or photo-transfer frames. The photo fields keep their values between ProcessData
 * calls, so one photo's bytes can arrive over several receives. Commands go out as ASCII lines,
 * and LastKom decides what CanSendCommand reports.
 */
using System;
using FM.Digy;
using System.Linq;
using System.Text;
using System.Globalization;
namespace IxmeTec
{
    public class ADM : Tworker
    {

        public ADM()
        {
            Name = "ADM";
        }

        public override Tworker getNew()
        {
            return new ADM();
        }
        /// <summary>
        /// The ru-RU culture reads dates in day.month.year order, which RazborASC5 relies on when
        /// it parses its built "dd.MM.yy" string.
        /// </summary>
        CultureInfo cult = new CultureInfo("ru-RU");
        
        /// <summary>
        /// Slides forward one byte at a time. At each offset it needs 34 bytes left, byte 2 equal
        /// to 'B' and byte 3 equal to 3, and then copies bytes 4 through 18 as the identifier. cl
        /// grows with every pass and is capped at len, so the scan cannot run more than len+1
        /// times.
        /// </summary>
        public override bool checkProtocol(byte[] data, int len, out string _IMEI)
        {
            _IMEI = "";
            int i = 0, cl=0;
            while (i < len)
            {
                cl++;
                if ((i + 34) <= len)
                {
                    if (data[i + 2] == (byte)'B' && data[i + 3] == 3)
                    {
                        for (uint j = 4; j <= 18; j++)
                        {
                            // A byte outside '0'..'9' (48..57) returns false for the whole call,
                            // not just for this offset, and _IMEI may already hold some digits.
                            if (data[i + j] < 48) return false;
                            if (data[i + j] > 57) return false;
                            _IMEI += Convert.ToChar(data[i + j]).ToString();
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
        /// These three fields live across calls. While photo_tek is below photo_size, incoming
        /// bytes are treated as raw photo content rather than frames.
        /// </summary>
        private bool photo_progress = false;            //флаг идет ли прием фотографии
        private uint photo_size = 0;                    //размер файла на устройстве
        private uint photo_tek = 0;                     //текущий прием

        /// <summary>
        /// Returns the offset where scanning stopped. Each branch first checks that its whole frame
        /// fits within len, so this ends equal to len. Bytes are consumed in place, and nothing is
        /// kept for the next call except the photo state.
        /// </summary>
        public override int ProcessData(byte[] data, int len)
        {
             int i = 0;
             while (i < len) //идем по всей входной последовательности
             {
                 // All remaining input, up to the number of photo bytes still missing, is
                 // appended. Example: photo_size 1000, photo_tek 900 and 300 bytes left gives tek
                 // = 300, which is cut to 100. The other 200 bytes are then scanned at i.
                 if (photo_progress && photo_size > photo_tek) //идет прием фотографии и не приняли еще все
                 {
                     //если в посылке фототрансфера есть еще один пакет следом, то просто отсекаем пакет и идем дальше
                     if ((i + 16) == len && data[i + 2] == 0x10 && data[i + 3] == 0x0A && data[i + 4] == 0) 
                     {
                         // i is not advanced, so the same 16 bytes are read again on the next pass
                         // by the start-frame branch below, which begins a new photo.
                         photo_progress = false;
                         continue;
                     }
                     // After the last photo byte, photo_progress stays true until a completion
                     // frame arrives. Until then this block and the record branches are skipped,
                     // and bytes are only checked for photo frames.
                     int tek = len - i;                     //длина оставшейся послед.
                     if (tek + photo_tek > photo_size) tek = (int)(photo_size - photo_tek); //коррекция конца
                     ToAppendPhoto(data, i, tek);           //записываем в файл
                     photo_tek += (uint)tek;                //добавляем прирост принятых
                     i += tek;
                 }
                 // Record frames are recognised only outside a photo transfer.
                 if (!photo_progress) //не идет прием фотографии
                 {
                     //идентификация трансляции
                     if ((i + 66) <= len && data[i + 2] == (byte)'B' && data[i + 3] == 3)
                     {
                         // Sets the IMEI that RazborASC5 and RazborASC6 copy into every later
                         // record. Unlike checkProtocol, a non-digit only stops the copy and keeps
                         // the digits read so far. The frame consumes 66 bytes.
                         IMEI = "";
                         for (uint j = 4; j <= 18; j++)
                         {
                             if (data[i + j] < 48 || data[i + j] > 57)
                             {
                                 break;
                             }
                             else IMEI += Convert.ToChar(data[i + j]).ToString();
                         }
                         i += 66;
                         continue; //переходим к следующему пакету
                     }

                     //выбирает ответы
                     if ((i + 132) <= len && data[i + 2] == (byte)0x84)
                     {
                         // x starts at 2, where the 0x84 marker sits, so the text begins with that
                         // byte's character. It runs to the first zero byte or 130 characters,
                         // with each byte turned into one char.
                         int x = 2;
                         string str = "";
                         while (x < 132 && data[i + x] != 0)
                         {
                             str += Convert.ToChar(data[i + x++]).ToString();
                         }
                         RecivedText(str);
                         i += 132;
                         continue;
                     }

                     //бинарные данные с ADM
                     if ((i + 66) <= len && data[i + 2] == (byte)'B' && data[i + 3] == 1)
                     {
                         // The 66 bytes are copied into a new array so RazborASC5 can index from
                         // the start of the frame.
                         byte[] asc5 = new byte[66];
                         for (int j = 0; j < 66; j++) asc5[j] = data[i+j];
                         ToDB(RazborASC5(asc5));
                         i += 66;
                         continue;
                     }

                     //Новый формат FLEX (суффиксы конвертора trabi, basikus.t01) 
                     if ((i + 34) <= len && data[i + 2] >= 34 && (i + data[i + 2]) <= len && ((data[i + 3] & 0x03) == 0x00))
                     {
                         byte[] asc6 = new byte[(int)data[i + 2]];
                         for (int j = 0; j < data[i + 2]; j++) asc6[j] = data[i + j];
                         ToDB(RazborASC6(asc6));
                         i += data[i + 2];
                         continue;
                     }
                 }

                 /*ТЕМА 'ФОТОТРАНСФЕР' - событийный фототрансфер с камерой одной моделью устройства*/
                 if ((i + 16) <= len && data[i + 2] == 0x10 && data[i + 3] == 0x0A && data[i + 4] == 0)//инициирование приема фотографии
                 {
                     photo_progress = true;
                     photo_size = ByteConverter.getUintFromLI(data, i + 12);    //размер файла на устройстве
                     photo_tek = 0;                                             //текущая позиция приема байт по нолям
                     long dt = (long)ByteConverter.getUintFromLI(data, i + 8);
                     DateTime time = new DateTime(1970,1,1,0,0,0);
                     DateTime mt = time.AddSeconds(dt);
                     ToNewPhoto(mt, data[i + 7].ToString("X2") + ".jpg", (int)photo_size);
                     i += data[i + 2];
                 }
                 /*ТЕМА 'ФОТОТРАНСФЕР' - фототрансфер завершен успешно (CRC = True)*/
                 else if ((i + 16) <= len && data[i + 2] == 0x10 && data[i + 3] == 0x0A && data[i + 4] == 0x01)
                 {
                     // Completion frame: the time field is sent back as decimal text, e.g.
                     // 1700000000 becomes the ten characters "1700000000". If getting the encoding
                     // or sending throws, it is logged, and the photo state is reset either way.
                     long dt = (long)ByteConverter.getUintFromLI(data, i + 8);
                     try
                     {
                         Encoding encoding = Encoding.GetEncoding("windows-1251");
                         SendAnswer(encoding.GetBytes(dt.ToString()));
                     }
                     catch (Exception ex)
                     {
                         ToLog("adm photo answer errror", ex);
                     }
                     photo_progress = false;                                    //запрещает потоковый прием
                     photo_size = 0;
                     photo_tek = 0;
                     i += data[i + 2];
                 }
                 else i++;
             }
           
            return i;        //обработали все из приемника
        }

        /// <summary>
        /// Reads one 66-byte frame at fixed offsets. Multi-byte integers are built low byte first
        /// with arithmetic, and floats go through BitConverter in frame byte order. On any
        /// exception it logs and returns null, dropping the partly filled record.
        /// </summary>
        MTInfo RazborASC5(byte[] data)
        {
            MTInfo uinfo = new MTInfo();
            uinfo.IMEI = IMEI;
            uinfo.SRVDate = DateTime.Now.ToUniversalTime();
            try
            {
                string str="";
                try
                {
                    // The date is a decimal number of the form ddMMyy, and bytes 32..35 hold
                    // seconds added to it. Example: 10124 gets a '0' in front, becomes "01.01.24",
                    // parses as 1 January 2024, and 3600 seconds give 01:00. A value with fewer
                    // than five digits makes Substring throw, so MTDate becomes DateTime.MinValue.
                    int tt = data[36] + data[37] * 256 + data[38] * 256 * 256 + data[39] * 256 * 256 * 256;
                    string sd = tt.ToString();
                    if (sd.Length < 6) sd = '0' + sd;
                    str = sd.Substring(0, 2) + '.' + sd.Substring(2, 2) + '.' + sd.Substring(4, 2);
                    int pm = data[32] + data[33] * 256 + data[34] * 256 * 256 + data[35] * 256 * 256 * 256;
                    uinfo.MTDate = DateTime.Parse(str, cult);
                    uinfo.MTDate = uinfo.MTDate.AddSeconds(pm);
                    // Both tests must hold: more than 12 hours ahead of UTC now, and January or
                    // February of a year divisible by 4. Only then is one day taken off. Any other
                    // future date is kept.
                    if ((uinfo.MTDate - DateTime.UtcNow).TotalHours > 12)//если дата больше текущей времени на 12 часов (перезагрузка устр-ва)
                        if (uinfo.MTDate.Year % 4 == 0 && (uinfo.MTDate.Month == 1 || uinfo.MTDate.Month == 2))//проверка на високосный год
                            uinfo.MTDate = uinfo.MTDate.AddDays(-1);//коррекция для предотвращения вылета записи по дате
                }
                catch { uinfo.MTDate = DateTime.MinValue; }

                // lat is at 40, lon at 44, alt at 48, speed at 52, angle at 56 and hdop at 60,
                // each 4 bytes. speed, angle and alt are rounded with Math.Round, which sends a .5
                // to the even neighbour (2.5 becomes 2).
                uinfo.addSensor("lat", BitConverter.ToSingle(new byte[4] { data[40], data[41], data[42], data[43] }, 0));
                uinfo.addSensor("lon", BitConverter.ToSingle(new byte[4] { data[44], data[45], data[46], data[47] }, 0));
                double ffl = BitConverter.ToSingle(new byte[4] { data[52], data[53], data[54], data[55] }, 0);
                uinfo.addSensor("speed", Math.Round(ffl));
                ffl = BitConverter.ToSingle(new byte[4] { data[56], data[57], data[58], data[59] }, 0);
                uinfo.addSensor("angle", Math.Round(ffl));
                ffl = BitConverter.ToSingle(new byte[4] { data[48], data[49], data[50], data[51] }, 0);
                uinfo.addSensor("alt", Math.Round(ffl));

                // Byte 64 holds two 4-bit counts that are added, e.g. 0x75 gives 7 + 5 = 12. The
                // sum is reported only when byte 31 is zero, otherwise 0.
                int GSatT = ((int)data[64] & 0xf0) >> 4;
                int GlonT = (int)data[64] & 0x0f;
                if (data[31] == 0x00) uinfo.addSensor("sat", GSatT + GlonT); else uinfo.addSensor("sat", 0);
                uinfo.addSensor("hdop", BitConverter.ToSingle(new byte[4] { data[60], data[61], data[62], data[63] }, 0));

                // The 16-bit values are divided by 1000. Example: bytes 0x10, 0x27 give 10000,
                // which becomes 10.0.
                ffl = ((UInt32)data[29] + (UInt32)data[30] * 256);
                uinfo.addSensor("intpwr", ffl / 1000);
                ffl = ((UInt32)data[27] + (UInt32)data[28] * 256);
                uinfo.addSensor("extpwr", ffl / 1000);

                bool valgps = false;
                //data[31] - valid GPS data, валидность GPS данных
                //0x00 - данные действительные
                //0x01 - данные не действительные

                
                if ((data[26] & 0x01) > 0) uinfo.addSensor("do1", 1); else uinfo.addSensor("do1", 0);
                if ((data[26] & 0x02) > 0) uinfo.addSensor("do2", 1); else uinfo.addSensor("do2", 0);
                if ((data[26] & 0x04) > 0) uinfo.addSensor("do3", 1); else uinfo.addSensor("do3", 0);
                if ((data[26] & 0x08) > 0) uinfo.addSensor("do4", 1); else uinfo.addSensor("do4", 0);
                if ((data[26] & 0x10) > 0) uinfo.addSensor("do5", 1); else uinfo.addSensor("do5", 0);
                if ((data[26] & 0x20) > 0) uinfo.addSensor("do6", 1); else uinfo.addSensor("do6", 0);

                // The analog inputs run backwards through the frame: ai1 is at bytes 24..25 and
                // ai6 at 14..15, each divided by 1000.
                ffl = ((UInt32)data[24] + (UInt32)data[25] * 256);
                uinfo.addSensor("ai1", ffl / 1000);
                ffl = ((UInt32)data[22] + (UInt32)data[23] * 256);
                uinfo.addSensor("ai2", ffl / 1000);
                ffl = ((UInt32)data[20] + (UInt32)data[21] * 256);
                uinfo.addSensor("ai3", ffl / 1000);
                ffl = ((UInt32)data[18] + (UInt32)data[19] * 256);
                uinfo.addSensor("ai4", ffl / 1000);
                ffl = ((UInt32)data[16] + (UInt32)data[17] * 256);
                uinfo.addSensor("ai5", ffl / 1000);
                ffl = ((UInt32)data[14] + (UInt32)data[15] * 256);
                uinfo.addSensor("ai6", ffl / 1000);
                
                // Bit 0 of the 16-bit word at bytes 8..9 gives restart, and bits 8..13 give
                // di1..di6. Every record carries all of them as 0 or 1.
                int flagsvd = (int)data[8] + (int)data[9] * 256;

                if ((flagsvd & 0x01) > 0) uinfo.addSensor("restart", 1); else uinfo.addSensor("restart", 0);

                if ((flagsvd & 0x100) > 0) uinfo.addSensor("di1", 1); else uinfo.addSensor("di1", 0);//Состояние дискретного входа 1 (лог.1)
                if ((flagsvd & 0x200) > 0) uinfo.addSensor("di2", 1); else uinfo.addSensor("di2", 0);//Состояние дискретного входа 2 (лог.1)
                if ((flagsvd & 0x400) > 0) uinfo.addSensor("di3", 1); else uinfo.addSensor("di3", 0);//Состояние дискретного входа 3 (лог.1)
                if ((flagsvd & 0x800) > 0) uinfo.addSensor("di4", 1); else uinfo.addSensor("di4", 0);//Состояние дискретного входа 4 (лог.1)
                if ((flagsvd & 0x1000) > 0) uinfo.addSensor("di5", 1); else uinfo.addSensor("di5", 0);//Состояние дискретного входа 5 (лог.1)
                if ((flagsvd & 0x2000) > 0) uinfo.addSensor("di6", 1); else uinfo.addSensor("di6", 0);//Состояние дискретного входа 6 (лог.1)
            }
            catch (Exception e)
            {
                ToLog("razbor_asc5 error", e); return null;
            }
            return uinfo;
        }

        /// <summary>
        /// The fixed part runs to offset 33. Optional blocks follow from offset 34, chosen by byte
        /// 3 bits 0x04, 0x08, 0x10, 0x20, 0x40 and 0x80 in that order. start moves past each block
        /// that is present, so where a block sits depends on which earlier bits are set. Any
        /// exception logs and returns null.
        /// </summary>
        MTInfo RazborASC6(byte[] data)
        {
            MTInfo uinfo = new MTInfo();
            uinfo.IMEI = IMEI;
            uinfo.SRVDate = DateTime.Now.ToUniversalTime();
            try
            {
                string str = "";
                try
                {
                    // Unix seconds at bytes 26..29. A time more than 12 hours ahead of UTC now is
                    // moved back 31 days (2678400 s).
                    UInt32 tt = BitConverter.ToUInt32((new byte[] { data[26], data[27], data[28], data[29] }).ToArray(),0);
                    DateTime time = new DateTime(1970, 1, 1, 0, 0, 0);
                    uinfo.MTDate = time.AddSeconds(tt);
                    if ((uinfo.MTDate - DateTime.UtcNow).TotalHours > 12)//если дата больше текущей времени на 12 часов (перезагрузка устр-ва)
                        uinfo.MTDate = uinfo.MTDate.AddSeconds(-1 * 31 * 24 * 60 * 60);//коррекция для предотвращения вылета записи по дате
                }
                catch { uinfo.MTDate = DateTime.MinValue; }
                uinfo.addSensor("lat", BitConverter.ToSingle(new byte[4] { data[9], data[10], data[11], data[12] }, 0));
                uinfo.addSensor("lon", BitConverter.ToSingle(new byte[4] { data[13], data[14], data[15], data[16] }, 0));
                // speed and angle are 16-bit values in tenths, e.g. 0x2C, 0x01 gives 300, which
                // becomes 30.0. alt is used unscaled, and hdop (byte 24) is in tenths.
                uinfo.addSensor("speed", (double)BitConverter.ToUInt16(new byte[2] { data[19], data[20] }, 0)/10);
                uinfo.addSensor("angle", (double)BitConverter.ToUInt16(new byte[2] { data[17], data[18] }, 0)/10);
                uinfo.addSensor("alt", BitConverter.ToUInt16(new byte[2] { data[22], data[23] }, 0));

                // The two nibbles of byte 25 are added, but only when bit 0x20 of the flag word is
                // clear. Otherwise sat is 0.
                int GSatT = (data[25] & 0xf0) >> 4;
                int GlonT = data[25] & 0x0f;

                int flagsvd = (int)data[7] + (int)data[8] * 256;

                if ((flagsvd & 0x01) > 0) uinfo.addSensor("restart", 1); else uinfo.addSensor("restart", 0);

                if ((flagsvd & 0x20) == 0x00) uinfo.addSensor("sat", GSatT + GlonT); else uinfo.addSensor("sat", 0);
                uinfo.addSensor("hdop", (double)data[24] / 10);

                UInt32 ffl = ((UInt32)data[32] + (UInt32)data[33] * 256);
                uinfo.addSensor("intpwr", (double)ffl / 1000);
                ffl = ((uint)data[30] + (uint)data[31] * 256);
                uinfo.addSensor("extpwr", (double)ffl / 1000);
                int start = 34;
                if ((data[3] & 0x04) == 0x04)//выходы и входы обнаружены
                {
                    // This block is 4 bytes. Bytes start and start+1 are skipped, the low 4 bits
                    // of start+2 give do1..do4, and the 8 bits of start+3 give di1..di8.
                    if ((data[start + 2] & 0x01) > 0) uinfo.addSensor("do1", 1); else uinfo.addSensor("do1", 0);//Состояние контроллера силового выхода 1
                    if ((data[start + 2] & 0x02) > 0) uinfo.addSensor("do2", 1); else uinfo.addSensor("do2", 0);//Состояние контроллера силового выхода 2
                    if ((data[start + 2] & 0x04) > 0) uinfo.addSensor("do3", 1); else uinfo.addSensor("do3", 0);//Состояние контроллера силового выхода 3
                    if ((data[start + 2] & 0x08) > 0) uinfo.addSensor("do4", 1); else uinfo.addSensor("do4", 0);//Состояние контроллера силового выхода 4

                    if ((data[start + 3] & 0x01) > 0) uinfo.addSensor("di1", 1); else uinfo.addSensor("di1", 0);  //состояние входа 1
                    if ((data[start + 3] & 0x02) > 0) uinfo.addSensor("di2", 1); else uinfo.addSensor("di2", 0);  //состояние входа 2
                    if ((data[start + 3] & 0x04) > 0) uinfo.addSensor("di3", 1); else uinfo.addSensor("di3", 0);  //состояние входа 3
                    if ((data[start + 3] & 0x08) > 0) uinfo.addSensor("di4", 1); else uinfo.addSensor("di4", 0);  //состояние входа 4
                    if ((data[start + 3] & 0x10) > 0) uinfo.addSensor("di5", 1); else uinfo.addSensor("di5", 0);  //состояние входа 5
                    if ((data[start + 3] & 0x20) > 0) uinfo.addSensor("di6", 1); else uinfo.addSensor("di6", 0);  //состояние входа 6
                    if ((data[start + 3] & 0x40) > 0) uinfo.addSensor("di7", 1); else uinfo.addSensor("di7", 0);  //состояние входа 7
                    if ((data[start + 3] & 0x80) > 0) uinfo.addSensor("di8", 1); else uinfo.addSensor("di8", 0);  //состояние входа 8
                    start += 4;
                }

                if ((data[3] & 0x08) == 0x08)//блок аналоговых значений
                {
                    // C# evaluates operands from left to right, so the first data[start++] is the
                    // low byte. The block is six 16-bit values (12 bytes). The first four are also
                    // stored unscaled as rfid4..rfid7 next to the ai value divided by 1000.
                    ffl = ((uint)data[start++] + (uint)data[start++] * 256);
                    uinfo.addSensor("ai1", (double)ffl / 1000);
                    uinfo.addSensor("rfid4", (double)ffl);

                    ffl = ((uint)data[start++] + (uint)data[start++] * 256);
                    uinfo.addSensor("rfid5", ffl);
                    uinfo.addSensor("ai2", (double)ffl / 1000);
                    ffl = ((uint)data[start++] + (uint)data[start++] * 256);
                    uinfo.addSensor("rfid6", ffl);
                    uinfo.addSensor("ai3", (double)ffl / 1000);
                    ffl = ((uint)data[start++] + (uint)data[start++] * 256);
                    uinfo.addSensor("rfid7", ffl);
                    uinfo.addSensor("ai4", (double)ffl / 1000);
                    ffl = ((uint)data[start++] + (uint)data[start++] * 256);
                    uinfo.addSensor("ai5", (double)ffl / 1000);
                    ffl = ((uint)data[start++] + (uint)data[start++] * 256);
                    uinfo.addSensor("ai6", (double)ffl / 1000);
                }

                if ((data[3] & 0x10) == 0x10)//Данные счетчиков дискретных входов
                {
                    // Two 4-byte counters, 8 bytes in all.
                    uinfo.addSensor("cnt1", BitConverter.ToUInt32((new byte[] { data[start++], data[start++], data[start++], data[start++] }).ToArray(), 0));
                    uinfo.addSensor("cnt2", BitConverter.ToUInt32((new byte[] { data[start++], data[start++], data[start++], data[start++] }).ToArray(), 0));
                }

                if ((data[3] & 0x20) == 0x20)//Показания ДУТ (Дальнейшие трансляции). Количество показаний = 3
                {
                    // Three 16-bit readings, each stored as both rfidN and llsN, then three
                    // temperature bytes (9 bytes in all). The (sbyte) cast makes the temperatures
                    // signed, e.g. 0xF6 gives -10.
                    ffl = (uint)data[start++] + (uint)(data[start++] * 256);
                    uinfo.addSensor("rfid1", (double)ffl);
                    uinfo.addSensor("lls1", (double)ffl);
                    ffl = (uint)data[start++] + (uint)(data[start++] * 256);
                    uinfo.addSensor("rfid2", (double)ffl);
                    uinfo.addSensor("lls2", (double)ffl);
                    ffl = (uint)data[start++] + (uint)(data[start++] * 256);
                    uinfo.addSensor("rfid3", (double)ffl);
                    uinfo.addSensor("lls3", (double)ffl);
                    uinfo.addSensor("therm1", (double)(sbyte)data[start++]);//Показания температурных датчиков ДУТ. Количество показаний=3
                    uinfo.addSensor("therm2", (double)(sbyte)data[start++]);
                    uinfo.addSensor("therm3", (double)(sbyte)data[start++]);
                }

                if ((data[3] & 0x40) == 0x40)//CAN данные от подключенных устройств
                {
                    // The first byte counts itself, so lendt is the number of payload bytes. In
                    // each tag byte, the low 6 bits plus one give the index, and the top two bits
                    // choose the width: 1, 2, 4 or 8 bytes. Example: 0x41 means can2 from 2 bytes.
                    // A read past the array end moves start to the block end and ends the loop.
                    int lendt = (int)(data[start++]) - 1;
                    int cstrt = start;
                    while (start < (cstrt + lendt)) //цикл для CAN данных
                    {
                        try
                        {
                            int numi = (data[start] & 0x3F) + 1;
                            int typi = ((data[start] & 0xC0) >> 6);
                            start++;
                            if (typi == 0x00) uinfo.addSensor("can" + numi, (double)data[start++]);
                            if (typi == 0x01) uinfo.addSensor("can" + numi, (double)BitConverter.ToUInt16((new byte[] { data[start++], data[start++] }).ToArray(), 0));
                            if (typi == 0x02) uinfo.addSensor("can" + numi, (double)BitConverter.ToUInt32((new byte[] { data[start++], data[start++], data[start++], data[start++] }).ToArray(), 0));
                            if (typi == 0x03) uinfo.addSensor("can" + numi, (double)BitConverter.ToUInt64((new byte[] { data[start++], data[start++], data[start++], data[start++], data[start++], data[start++], data[start++], data[start++] }).ToArray(), 0));
                        }
                        catch
                        {
                            start = cstrt + lendt;
                        }
                    }
                }

                if ((data[3] & 0x80) == 0x80)//Показания виртуального одометра
                {
                    uinfo.addSensor("dist", (double)BitConverter.ToUInt32((new byte[] { data[start++], data[start++], data[start++], data[start++] }).ToArray(), 0)); //m
                }
            }
            catch (Exception e)
            {
                ToLog("razbor_asc6 error", e); return null;
            }
            return uinfo;
        }

        /// <summary>
        /// The command is sent with "\r\n" as ASCII. LastKom is set only while sending and
        /// KomSended runs, then cleared, so CanSendCommand is true again when this returns. An
        /// empty message sends nothing and still returns true.
        /// </summary>
        public override bool SendCommand(Tmsg command)
        { 
            if (!String.IsNullOrEmpty(command.Message))
            {
                LastKom = command;
                string str = command.Message + "\r\n";
                byte[] data = System.Text.Encoding.ASCII.GetBytes(str);
                SendAnswer(data);
                KomSended(LastKom);
                LastKom = null;
            }
            return true;
        }

        /// <summary>
        /// While this is non-null, CanSendCommand reports false. CancelCommand clears it.
        /// </summary>
        Tmsg LastKom = null;
        public override bool CancelCommand()
        {
            LastKom = null;
            return true;
        }
        public override bool CanSendCommand()
        {
            if (LastKom == null) return true;
            else return false;
        }
    }
}
