/*
 * Decodes a binary tracker stream. checkProtocol recognises a connection by an identification
 * frame that carries a 15-digit serial. ProcessData walks each received block and, using the
 * header bytes at offsets 2 and 3, dispatches fixed-size identification, text-reply and ASC5
 * frames and variable-length ASC6 frames. The identification frame sets IMEI on the worker, and
 * both parsers stamp that stored value onto every MTInfo they build, so a data frame is tagged
 * with whatever IMEI held when it was parsed. Parsed packets go to ToDB, and parse errors are
 * logged and yield null.
 */
using System;
using System.Text;

namespace IxmeTec
{
    public class ASC : Tworker
    {
        /// <summary>
        /// ru-RU culture, used only to read the day.month.year text that RazborASC5 builds from the
        /// frame date.
        /// </summary>
        System.Globalization.CultureInfo cult = new System.Globalization.CultureInfo("ru-RU");
        /// <summary>
        /// Holds the command being sent; it is non-null only while SendCommand is running, and
        /// CanSendCommand reads it.
        /// </summary>
        Tmsg LastKom = null;

        public ASC()
        {
            Name = "ASC";
        }
        public override Tworker getNew()
        {
            return new ASC();
        }
        /// <summary>
        /// Scans byte by byte for the first identification header and returns its serial through
        /// _IMEI; with no header it returns false and _IMEI stays empty.
        /// </summary>
        public override bool checkProtocol(Byte[] data, int len, out string _IMEI)
        {
            _IMEI = "";
            // ch counts iterations and grows in step with i, so the loop still ends once i reaches
            // len.
            int i = 0, ch = 0;
            while (i < len)
            {
                ch++;

                // At least 34 bytes must remain. The first offset whose bytes 2 and 3 are 0x42 and
                // 0x03 decides the result, even if its serial turns out invalid.
                if (((i + 34) <= len) && (data[i + 2] == 0x42) && (data[i + 3] == 0x03))
                {
                    // Bytes 4 to 18 give 15 characters, and each must be an ASCII digit (48 to
                    // 57). One non-digit rejects the stream without trying later offsets.
                    for (int j = 4; j <= 18; j++)
                    {
                        if (data[i + j] < 48) return false;
                        if (data[i + j] > 57) return false;
                        _IMEI += Convert.ToChar(data[i + j]).ToString();
                    }
                    return true;
                }
                i++;
                if (ch > len) i = len;
            }
            return false;
        }
        /// <summary>
        /// At each position the frame shapes are tried in a fixed order; a match is consumed whole,
        /// otherwise one byte is skipped. A frame only partly present at the end is stepped over
        /// byte by byte, not kept. No step moves i past len, so the returned count always equals
        /// len.
        /// </summary>
        public override int ProcessData(Byte[] data, int len)
        {
            int i = 0;
            while (i < len)
            {
                // Identification frame: this needs 66 bytes here, though checkProtocol accepts the
                // same header with 34.
                if (((i + 66) <= len) && (data[i + 2] == 0x42) && (data[i + 3] == 0x03))
                {//запрос IMEI
                    // IMEI is cleared first, so a frame whose byte 4 is not a digit leaves it
                    // empty for the packets that follow.
                    IMEI = "";
                    int j = 4;
                    while (j <= 18)
                    {
                        // The serial ends at the first non-digit.
                        if ((data[i + j] < 48) || (data[i + j] > 57)) { break; }
                        else IMEI += Convert.ToChar(data[i + j]).ToString();
                        j++;
                    }
                    i += 66;//IMEI
                }
                else if (((i + 132) <= len) && (data[i + 2] == 0x84))
                {//команда Ответ - данные /также могут быть в конце данных
                    // Text reply: characters are taken from offset 2 up to the first zero byte or
                    // the end of the 132-byte block, one char per byte. This test runs before the
                    // variable-length one, so a 0x84 frame is read as text even when its byte 3
                    // would also pass that test.
                    int j = 2;
                    string sa = "";
                    while ((j < 132) && (data[i + j] != 0)) {
                        sa += Convert.ToChar(data[i + j++]).ToString();
                    }

                    RecivedText(sa);
                    i += 132;
                }
                else if (((i + 66) <= len) && (data[i + 2] == 0x42) && (data[i + 3] == 0x01))
                {//Данные ASC5
                    // ASC5 data: the 66 bytes are copied out so that RazborASC5 can index them
                    // from 0.
                    byte[] B_D = new byte[66];
                    for (int j = 0; j < 66; j++) B_D[j] = data[i + j];
                    ToDB(RazborASC5(B_D));
                    i += 66;
                }
                else if (((i + 34) <= len) && (data[i + 2] >= 34) && ((i + data[i + 2]) <= len) && ((data[i + 3] & 3) == 0))
                {
                    // ASC6 data: byte 2 is the frame length, which must be at least 34 and fit in
                    // the block, and byte 3 must have its two low bits clear. For example, byte 2
                    // = 50 copies 50 bytes and advances i by 50.
                    byte[] B_D = new byte[data[i + 2]];
                    for (int j = 0; j < data[i + 2]; j++) B_D[j] = data[i + j];
                    ToDB(RazborASC6(B_D));
                    i += data[i + 2];
                }
                else i++;
            }
            return i;
        }
        /// <summary>
        /// Decodes a 66-byte ASC5 frame at fixed offsets into an MTInfo. Multi-byte integers are
        /// little-endian, and floats are read by BitConverter.ToSingle in the machine's byte order.
        /// Any exception outside the date block logs the error and returns null.
        /// </summary>
        MTInfo RazborASC5(byte[] data)
        {
            MTInfo paket = new MTInfo();
            paket.IMEI = IMEI;
            // SRVDate is the server's receive time in UTC and does not depend on the device clock.
            paket.SRVDate = DateTime.Now.ToUniversalTime();
            try
            {
                String st = "";
                int j1, k1;
                double lc;


                try
                {//date
                    // Bytes 36-39 hold the date as a decimal number whose digits are ddmmyy. A
                    // one-digit day loses its leading zero, so 10524 is padded to 010524 and
                    // becomes 01.05.24.
                    int date = data[36] + data[37] * 256 + data[38] * 256 * 256 + data[39] * 256 * 256 * 256;//дата в формате ддммгг

                    string day = date.ToString();
                    // Only one zero is added. A value under 10000 stays too short, Substring
                    // throws, and the catch sets MTDate to MinValue.
                    if (day.Length < 6) day = "0" + day;
                    st = day.Substring(0, 2) + "." + day.Substring(2, 2) + "." + day.Substring(4, 2);
                    date = data[32] + data[33] * 256 + data[34] * 256 * 256 + data[35] * 256 * 256 * 256;//время в секундах от начала суток


                    // ru-RU reads the text as day.month.year. The seconds from bytes 32-35 are
                    // then added, so 3600 gives 01:00:00.
                    paket.MTDate = DateTime.Parse(st, cult);
                    paket.MTDate = paket.MTDate.AddSeconds(date);
                    // A time more than 12 hours ahead of the server's UTC clock that falls in
                    // January or February of a year divisible by 4 is moved back one day; other
                    // times are kept as decoded.
                    if (((paket.MTDate - DateTime.UtcNow).TotalHours > 12))
                        if ((paket.MTDate.Year % 4 == 0) && ((paket.MTDate.Month == 1) || (paket.MTDate.Month == 2))) paket.MTDate = paket.MTDate.AddDays(-1);
                }
                catch
                {
                    // A failure while building the date leaves MinValue and does not drop the
                    // packet.
                    paket.MTDate = DateTime.MinValue;
                }

                //lat
                paket.addSensor("lat", BitConverter.ToSingle(new byte[] { data[40], data[41], data[42], data[43]}, 0));
                //lon
                paket.addSensor("lon", BitConverter.ToSingle(new byte[] { data[44], data[45], data[46], data[47]}, 0));
                //spd
                lc = BitConverter.ToSingle(new byte[] { data[52], data[53], data[54], data[55]}, 0);
                // Speed, angle and altitude are rounded to whole numbers. Math.Round sends halves
                // to the even neighbour, so 12.5 becomes 12.
                paket.addSensor("speed", Math.Round(lc));
                //angle
                lc = BitConverter.ToSingle(new byte[] { data[56], data[57], data[58], data[59]}, 0);
                paket.addSensor("angle", Math.Round(lc));
                //alt 
                lc = BitConverter.ToSingle(new byte[] { data[48], data[49], data[50], data[51]}, 0);
                paket.addSensor("alt", Math.Round(lc));
                //nsat
                j1 = (data[64] & 0xF0) >> 4;
                k1 = data[64] & 0x0F;

                if (data[31] == 0)
                    paket.addSensor("sat", j1 + k1);
                else
                {
                    paket.addSensor("sat", 0);
                }
                //hdop
                paket.addSensor("hdop", BitConverter.ToSingle(new byte[] { data[60], data[61], data[62], data[63]}, 0));//учитываемая достоверность
                //bat
                lc = data[29] + data[30] * 256d;
                // Power values are 16-bit little-endian numbers divided by 1000. For example,
                // bytes 0x30, 0x75 give 30000 and so 30.0.
                paket.addSensor("intpwr", lc / 1000);
                //power
                lc = data[27] + data[28] * 256d;
                paket.addSensor("extpwr", lc / 1000);


                // Bits 0 to 5 of byte 26 map to do1 to do6, each reported as 1 or 0.
                if ((data[26] & 1) > 0) paket.addSensor("do1", 1);
                else paket.addSensor("do1", 0);
                if ((data[26] & 2) > 0) paket.addSensor("do2", 1);
                else paket.addSensor("do2", 0);
                if ((data[26] & 4) > 0) paket.addSensor("do3", 1);
                else paket.addSensor("do3", 0);
                if ((data[26] & 8) > 0) paket.addSensor("do4", 1);
                else paket.addSensor("do4", 0);
                if ((data[26] & 16) > 0) paket.addSensor("do5", 1);
                else paket.addSensor("do5", 0);
                if ((data[26] & 32) > 0) paket.addSensor("do6", 1);
                else paket.addSensor("do6", 0);

                //AD1
                lc = data[24] + data[25] * 256d;
                // The six analog inputs come from descending offsets, ai1 at 24-25 down to ai6 at
                // 14-15, each divided by 1000.
                paket.addSensor("ai1", (lc) / 1000);
                //AD2
                lc = data[22] + data[23] * 256d;
                paket.addSensor("ai2", ((lc) / 1000));
                //AD3
                lc = data[20] + data[21] * 256d;
                paket.addSensor("ai3", ((lc) / 1000));
                //AD4
                lc = data[18] + data[19] * 256d;
                paket.addSensor("ai4", (lc) / 1000);
                //AD5
                lc = data[16] + data[17] * 256d;
                paket.addSensor("ai5", (lc) / 1000);
                //AD6
                lc = data[14] + data[15] * 256d;
                paket.addSensor("ai6", (lc) / 1000);

                // Bytes 8-9 form a 16-bit word. Bit 0 is restart, and bits 8 to 13 (the low six
                // bits of byte 9) give di1 to di6.
                j1 = (data[8] + data[9] * 256);
                if ((j1 & 1) > 0)
                    paket.addSensor("restart", 1);
                else paket.addSensor("restart", 0);
                if ((j1 & 256) > 0) paket.addSensor("di1", 1);
                else paket.addSensor("di1", 0);
                if ((j1 & 512) > 0) paket.addSensor("di2", 1);
                else paket.addSensor("di2", 0);
                if ((j1 & 1024) > 0) paket.addSensor("di3", 1);
                else paket.addSensor("di3", 0);
                if ((j1 & 2048) > 0) paket.addSensor("di4", 1);
                else paket.addSensor("di4", 0);
                if ((j1 & 4096) > 0) paket.addSensor("di5", 1);
                else paket.addSensor("di5", 0);
                if ((j1 & 8192) > 0) paket.addSensor("di6", 1);
                else paket.addSensor("di6", 0);
            }
            catch (Exception ex)
            {
                ToLog("razbor_asc5 error", ex);
                return null;
            }
            return paket;
        }


        /// <summary>
        /// Decodes a variable-length ASC6 frame: a fixed 34-byte part, then optional blocks whose
        /// presence is flagged by bits 2 to 7 of byte 3. Blocks are read in flag-bit order through
        /// the running offset i2, so each block present shifts the ones after it. Speed and angle
        /// are 16-bit values in tenths. An exception outside the date and CAN parts, such as a
        /// frame shorter than its flags require, logs the error and returns null.
        /// </summary>
        MTInfo RazborASC6(byte[] data)
        {
            MTInfo paket = new MTInfo();
            paket.IMEI = IMEI;
            paket.SRVDate = DateTime.Now.ToUniversalTime();
            try
            {
                int j1, k1;
                int reg;
                double lc;
                int i2 = 0;
                int dcount;
                int DInLength;

                try
                {//date
                    // Bytes 26-29 hold an unsigned Unix time in seconds; for example, 86400 gives
                    // one day after the epoch.
                    uint utime = BitConverter.ToUInt32(new byte[] {data[26], data[27], data[28], data[29]}, 0);
                    DateTime d1970 = new DateTime(1970, 1, 1, 0, 0, 0);
                    paket.MTDate = d1970.AddSeconds(utime);
                    // Unless byte 4 is 0xE0, a time in January or February of a year divisible by
                    // 4 is moved back one day.
                    if ((data[4] != 0xE0) && (paket.MTDate.Year % 4 == 0) && ((paket.MTDate.Month == 1) || (paket.MTDate.Month == 2)))
                        paket.MTDate = paket.MTDate.AddDays(-1);
                    
                }
                catch
                {
                    paket.MTDate = DateTime.MinValue;
                }
                //lat
                paket.addSensor("lat", BitConverter.ToSingle(new byte[] { data[9], data[10], data[11], data[12]}, 0));
                //lon
                paket.addSensor("lon", BitConverter.ToSingle(new byte[] { data[13], data[14], data[15], data[16]}, 0));
                //spd
                paket.addSensor("speed", BitConverter.ToUInt16(new byte[] { data[19], data[20]}, 0) / 10d);
                //angle
                paket.addSensor("angle", BitConverter.ToUInt16(new byte[] { data[17], data[18] }, 0) / 10d);
                //alt 
                paket.addSensor("alt", BitConverter.ToUInt16(new byte[] { data[22], data[23]}, 0));
                //nsat
                j1 = (data[25] & 0xF0) >> 4;
                // As in ASC5, byte 25 holds two 4-bit satellite counts that are summed below.
                k1 = data[25] & 0x0F;
                // Bytes 7-8 form a status word. Bit 0 is restart and bit 5 forces the satellite
                // count to 0; di21 is bit 3 of byte 8, which is bit 11 of this word.
                reg = data[7] + data[8] * 256;//регистр 0x0A3

                if ((reg & 1) > 0)
                    paket.addSensor("restart", 1);
                else paket.addSensor("restart", 0);

                if ((data[8] & 0x08) > 0) paket.addSensor("di21", 1);
                else paket.addSensor("di21", 0);

                if ((reg & 32) == 0)
                    paket.addSensor("sat", j1 + k1);
                else
                {
                    paket.addSensor("sat", 0);
                }
                //hdop
                paket.addSensor("hdop", (int)data[24] / 10d);//учитываемая достоверность
                //bat
                lc = data[32] + data[33] * 256d;
                // hdop comes from byte 24 in tenths. Both power values are 16-bit little-endian
                // numbers divided by 1000: intpwr from bytes 32-33 and extpwr from bytes 30-31.
                paket.addSensor("intpwr", lc / 1000);
                //power
                lc = data[30] + data[31] * 256d;
                paket.addSensor("extpwr", lc / 1000);

                // Optional blocks start right after the fixed part. The 34-byte minimum that
                // ProcessData checks covers every fixed offset up to 33.
                i2 = 34;

                // Flag bit 2 adds a 4-byte block. Its first two bytes are skipped, the third gives
                // do1 to do4 from bits 0-3, and the fourth gives di1 to di8 from bits 0-7.
                if ((data[3] & 4) == 4)
                {//DI,DO
                    if ((data[i2 + 2] & 1) > 0) paket.addSensor("do1", 1);
                    else paket.addSensor("do1", 0);

                    if ((data[i2 + 2] & 2) > 0) paket.addSensor("do2", 1);
                    else paket.addSensor("do2", 0);

                    if ((data[i2 + 2] & 4) > 0) paket.addSensor("do3", 1);
                    else paket.addSensor("do3", 0);

                    if ((data[i2 + 2] & 8) > 0) paket.addSensor("do4", 1);
                    else paket.addSensor("do4", 0);

                    if ((data[i2 + 3] & 1) > 0) paket.addSensor("di1", 1);
                    else paket.addSensor("di1", 0);

                    if ((data[i2 + 3] & 2) > 0) paket.addSensor("di2", 1);
                    else paket.addSensor("di2", 0);

                    if ((data[i2 + 3] & 4) > 0) paket.addSensor("di3", 1);
                    else paket.addSensor("di3", 0);

                    if ((data[i2 + 3] & 8) > 0) paket.addSensor("di4", 1);
                    else paket.addSensor("di4", 0);

                    if ((data[i2 + 3] & 0x10) > 0) paket.addSensor("di5", 1);
                    else paket.addSensor("di5", 0);

                    if ((data[i2 + 3] & 0x20) > 0) paket.addSensor("di6", 1);
                    else paket.addSensor("di6", 0);

                    if ((data[i2 + 3] & 0x40) > 0) paket.addSensor("di7", 1);
                    else paket.addSensor("di7", 0);

                    if ((data[i2 + 3] & 0x80) > 0) paket.addSensor("di8", 1);
                    else paket.addSensor("di8", 0);

                    i2 += 4;
                }

                if ((data[3] & 8) == 8)
                {//AD
                    // Operands are evaluated left to right, so the first i2++ reads the low byte
                    // and the second the high byte. This block takes 12 bytes.
                    lc = data[i2++] + data[i2++] * 256d;
                    paket.addSensor("ai1", (lc / 1000));
                    lc = data[i2++] + data[i2++] * 256d;
                    paket.addSensor("ai2", (lc / 1000));
                    lc = data[i2++] + data[i2++] * 256d;
                    paket.addSensor("ai3", (lc / 1000));
                    lc = data[i2++] + data[i2++] * 256d;
                    paket.addSensor("ai4", (lc / 1000));
                    lc = data[i2++] + data[i2++] * 256d;
                    paket.addSensor("ai5", (lc / 1000));
                    lc = data[i2++] + data[i2++] * 256d;
                    paket.addSensor("ai6", (lc / 1000));
                }

                if ((data[3] & 0x10) == 0x10)
                {//счётчики
                    // Array initializer elements are also evaluated in order, so each counter
                    // takes four consecutive bytes, passed to BitConverter in stream order.
                    paket.addSensor("cnt1", BitConverter.ToUInt32(new byte[] {data[i2++], data[i2++], data[i2++], data[i2++]}, 0));
                    paket.addSensor("cnt2", BitConverter.ToUInt32(new byte[] { data[i2++], data[i2++], data[i2++], data[i2++]}, 0));
                }

                if ((data[3] & 0x20) == 0x20)
                {//1 wire
                    // The 1-wire block takes 9 bytes: three 16-bit values, then three temperatures
                    // read as signed bytes, so 0xF6 gives -10.
                    paket.addSensor("lls1", BitConverter.ToUInt16(new byte[] {data[i2++], data[i2++]}, 0));
                    paket.addSensor("lls2", BitConverter.ToUInt16(new byte[] { data[i2++], data[i2++]}, 0));
                    paket.addSensor("lls3", BitConverter.ToUInt16(new byte[] { data[i2++], data[i2++]}, 0));
                    paket.addSensor("therm1", (int)(sbyte)data[i2++]);
                    paket.addSensor("therm2", (int)(sbyte)data[i2++]);
                    paket.addSensor("therm3", (int)(sbyte)data[i2++]);
                }

                if ((data[3] & 0x40) == 0x40)
                {//CAN
                    try
                    {
                        // The first CAN byte counts itself, so DInLength is the number of entry
                        // bytes after it and dcount marks where they start.
                        DInLength = data[i2++] - 1;
                        dcount = i2;
                        while (i2 < dcount + DInLength)
                        {
                            try
                            {
                                // Each entry begins with a tag. The low 6 bits plus 1 give the
                                // sensor index, and the top 2 bits select a 1, 2, 4 or 8-byte
                                // value; tag 0x45 yields can6 as a 16-bit value.
                                int Col = (data[i2] & 0x3F) + 1;
                                int Type = (data[i2] & 0xc0) >> 6;
                                i2++;
                                if (Type == 0) paket.addSensor("can" + Col, data[i2++]);
                                if (Type == 1) paket.addSensor("can" + Col, BitConverter.ToUInt16(new byte[] { data[i2++], data[i2++] }, 0));
                                if (Type == 2) paket.addSensor("can" + Col, BitConverter.ToUInt32(new byte[] { data[i2++], data[i2++], data[i2++], data[i2++] }, 0));
                                if (Type == 3) paket.addSensor("can" + Col, BitConverter.ToUInt64(new byte[] {data[i2++], data[i2++], data[i2++], data[i2++], data[i2++], data[i2++], data[i2++], data[i2++]}, 0));
                            }
                            catch
                            {
                                // If an entry reads past the end of the frame, i2 jumps to the
                                // declared block end, so the loop stops and the entries already
                                // added remain.
                                i2 = dcount + DInLength;
                            }
                        }
                    }
                    catch
                    {

                    }
                }

                if ((data[3] & 0x80) == 0x80)
                {//Пройденное расстояние
                    // Distance is the last block and is read as a 32-bit unsigned value after
                    // every other flagged block.
                    paket.addSensor("dist", BitConverter.ToUInt32(new byte[] { data[i2++], data[i2++], data[i2++], data[i2++]}, 0));
                }


            }
            catch (Exception ex)
            {
                ToLog("razbor_asc6 error", ex);
                return null;
            }
            return paket;
        }
        /// <summary>
        /// Appends CR LF to a non-empty message and ASCII-encodes it, which turns non-ASCII
        /// characters into '?'. It then sends the bytes and reports them through KomSended. An
        /// empty or null message sends nothing, yet true is returned either way.
        /// </summary>
        public override bool SendCommand(Tmsg command)
        {
            if (!String.IsNullOrEmpty(command.Message))
            {
                // LastKom is set only for the length of the send. If SendAnswer or KomSended
                // throws, it stays set and CanSendCommand reports false until CancelCommand clears
                // it.
                LastKom = command;
                String komm = command.Message + "\r\n";
                byte[] kom1 = Encoding.ASCII.GetBytes(komm);
                SendAnswer(kom1);
                KomSended(LastKom);
                LastKom = null;
            }
            return true;
        }

        public override bool CancelCommand()
        {
            // Clears any command held in LastKom, so CanSendCommand returns true again.
            LastKom = null;
            return true;
        }
        public override bool CanSendCommand()
        {
            // False only while a command is held in LastKom.
            if (LastKom == null) return true;
            else return false;
        }
    }
}
