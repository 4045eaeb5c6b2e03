/*
 * Frames a byte stream of 54-byte packets that start with 0x1D or 0x2D and may carry trailing
 * 0x1E-marked extra blocks, then decodes their mostly BCD fields into an MTInfo of named sensors.
 * ProcessData appends input to Buff, frames packets from the buffered bytes, and parses each one
 * with Razbor_Zenrerex_v2, which calls Razbor_1E once per extra block. Parsed results go to ToDB,
 * and V2sendAnsver then answers the packet. checkProtocol is a separate probe that looks for a
 * packet start near the front of the data and extracts a 15-digit IMEI. One pending command byte
 * is shared: SendCommand sets it, the next answer carries it and clears it, and a 0x0C 0x00 pair
 * in the stream also clears it.
 */
using System;

namespace IxmeTec
{
    public class Zenrerex_V2 : Tworker
    {
        /// <summary>
        /// Used only to parse the packet's time string; numeric fields are parsed with the current
        /// culture instead.
        /// </summary>
        System.Globalization.CultureInfo cult = new System.Globalization.CultureInfo("ru-RU");
        /// <summary>
        /// Pending command byte, where 0xFF means none. SendCommand fills it from two decimal
        /// characters, so it is at most 99 and can never equal 0xFF.
        /// </summary>
        byte kom = 0xFF;
        /// <summary>
        /// The command message waiting to be reported through KomSended once its byte has gone out;
        /// while it is set, CanSendCommand returns false.
        /// </summary>
        Tmsg MsqKom = null;
        public Zenrerex_V2()
            : base()
        {
            // Set here, so every instance made through getNew carries the same name.
            Name = "ZENREREX-300";
        }
        #region Tworker Members

        public override Tworker getNew()
        {
            // Each instance has its own kom and MsqKom, so pending-command state is not shared
            // between the objects this returns.
            return new Zenrerex_V2();
        }

        /// <summary>
        /// Returns true for the first offset that passes every check, and _IMEI then holds 15
        /// digits.
        /// </summary>
        public override bool checkProtocol(byte[] data, int len, out string _IMEI)
        {
            _IMEI = "";
            // ost is the candidate start offset. p counts iterations and, through the check at the
            // end of the loop, stops the scan once it passes len.
            int ost = 0, p = 0;
            // Only offsets 0 to 9 are tried. Reaching len also stops the loop, so a buffer shorter
            // than 10 bytes is scanned to its end.
            while (ost < 10 && ost != len)
            {
                p++;
                // A candidate needs a 0x1D or 0x2D start byte and at least 54 bytes from that
                // offset, the same fixed body that ProcessData frames.
                if (ost + 54 <= len && (data[0 + ost] == 0x1D || data[0 + ost] == 0x2D))
                {
                    // The high nibble of byte 1 must be zero; that leading digit is the one
                    // Substring(1) drops below.
                    if ((data[1 + ost] & 0xF0) > 0) return false;
                    // When bytes 54 and 55 both exist, the body must be followed either by another
                    // 0x1D or 0x2D start or by 0x00 then 0x1E. Anything else returns false at
                    // once, without trying the next offset.
                    if (len > ost + 55)
                    {//проверка далее..
                        if (data[54 + ost] == 0x00 && data[55 + ost] != 0x1E) return false;
                        if (data[54 + ost] == 0x1D || data[54 + ost] == 0x2D)
                        {
                        }
                        else
                        {
                            if (data[54 + ost] == 0x00 && data[55 + ost] == 0x1E)
                            {
                            }
                            else return false;
                        }
                    }
                    // Bytes 1 to 8 hold 16 BCD digits, and any nibble above 9 rejects the data.
                    // For example, 0x03 0x56 at the front gives "0356".
                    for (int t = 1; t < 9; t++)
                    {
                        if (((data[t + ost] & 0xF0) >> 4) > 9) return false;
                        if ((data[t + ost] & 0x0F) > 9) return false;
                        _IMEI += ConvertBCDtoStr(data[t + ost]);
                    }
                    // Dropping the first digit leaves 15 of the 16.
                    _IMEI = _IMEI.Substring(1);
                    return true;
                }
                ost++;
                if (p > len) ost = len;
            }
            // No offset among the first ten matched.
            return false;
        }

       
        /// <summary>
        /// Returns the number of bytes consumed. Bytes from a packet that does not fit completely
        /// are not consumed and wait in Buff for more data, which is read after them.
        /// </summary>
        public override int ProcessData(byte[] data, int len)
        {
            // Buff.getLength() bytes are read back from Buff after the append, so a packet split
            // across calls is framed from its first byte. From here on, offsets index this array
            // and not the caller's data.
            Buff.add(data, 0, len);
            Buff.getPaket(Buff.getLength(), out data);
            // len now counts the buffered bytes, which can include bytes kept from earlier calls.
            len = data.Length;
            // p bounds the number of iterations in the same way as in checkProtocol.
            int ost=0,p=0;
            while (ost < len)
            {
                p++;
                // This is the same start-byte and 54-byte test as in checkProtocol, but no digit
                // checks are made here.
                if (ost + 54 <= len && (data[0 + ost] == 0x1D || data[0 + ost] == 0x2D))
                {//попался нормальный пакет
                    int rlen = 0x36;//54
                    // The extra blocks follow the body as [0x1E][length][content]. The first
                    // length sits at byte 56 and its content starts at 57. For example, length 10
                    // gives rlen 67. If another 0x1E at 67 has length 8, rlen becomes 77.
                    // A read that ends on the 0x00 before the first marker also looks for it, so
                    // the packet waits for its blocks.
                    if ((ost + 56 <= len && data[55 + ost] == 0x1E) || (ost + 55 == len && data[54 + ost] == 0x00))
                    {//есть доп поле
                        try
                        {
                            // c limits how many further blocks are counted. After the decrement
                            // the loop runs while c >= 0, which allows up to five blocks after the
                            // first.
                            int c = 5;
                            byte dlina = data[56 + ost];
                            rlen = 57 + dlina;
                            c--;
                            // A following block is counted when its marker is inside the buffer.
                            while (ost + rlen < len && c >= 0 && data[rlen + ost] == 0x1E)
                            {
                                dlina = data[rlen + ost + 1];
                                rlen += (dlina + 2);
                                c--;
                            }
                        }
                        // A marker or length byte not here yet: the packet waits for the rest.
                        catch { rlen = len - ost + 1; }
                    }
                    // If the blocks claim more bytes than were received, the packet waits for the
                    // rest.
                    if (rlen + ost > len) break;
                    // The framed packet is copied out, so the parser and the answer both see
                    // exactly rlen bytes beginning at the start byte.
                    byte[] tdb = new byte[rlen];
                    for (int t = 0; t < rlen; t++) tdb[t] = data[ost + t];
                    // A null result means nothing is stored: a bad time, 0xFF at byte 9, or a
                    // parse error all give null.
                    MTInfo mti=Razbor_Zenrerex_v2(tdb);
                    if (mti != null) ToDB(mti);
                    // Every framed packet is answered whether or not it parsed, and any pending
                    // command rides on this answer.
                    V2sendAnsver(tdb);
                    ost += rlen;
                }
                else if (data[0 + ost] == 0x1D || data[0 + ost] == 0x2D) break;//the packet has not all arrived yet
                else
                {//пакет мусор.. убегем 3 начала
                    // Outside a packet, the pair 0x0C 0x00 is taken as the reply to a sent
                    // command: RecivedKom is called and the pending byte is cleared. Every other
                    // byte is skipped one at a time.
                    if (ost + 2 <= len && data[0 + ost] == 0x0C && data[1 + ost] == 0x00)
                    {//подтверждение выполнение команды
                        RecivedKom();
                        ost += 2;
                        kom = 0xFF;
                    }
                    else ost++;
                }
                // Each iteration either advances ost or breaks, so this guard ends the loop only
                // once p passes len.
                if (p > len) ost = len;
            }
            // ost counts from the start of the buffered array. It goes to
            // Buff.NextByteStartSection and is returned as the consumed count.
            Buff.NextByteStartSection(ost);
            return ost;
        }
        /// <summary>
        /// Посылает ответ на пакет
        /// можно использовать и для отправки команды
        /// </summary>
        private void V2sendAnsver(byte[] tdb)
        {
            try
            {
                // The plain answer is 11 bytes: pass characters in bytes 0 to 7, the packet's
                // start byte, packet byte 53, and a 0x00.
                byte[] td = new byte[11];
                // Only the first 8 characters of pass are used, and a shorter pass is padded with
                // 0xFF. Convert.ToByte throws for a character above 255; the catch below then logs
                // and nothing is sent.
                int _plen = pass.Length;
                if (_plen>8) _plen=8;
                for (int t = 0; t < _plen; t++) td[t] = Convert.ToByte(pass[t]);
                for (int t = _plen; t < 8; t++) td[t] = 0xFF;
                td[8] = tdb[0];
                td[9] = tdb[53];
                td[10] = 0x00;
                // With a command pending, the answer grows to 22 bytes: the pass block, 0x0C 0x0C,
                // the command byte, and then the full 11-byte answer starting at byte 11.
                if (kom != 0xFF)
                {
                    byte[] td2 = new byte[22];
                    for (int t = 0; t < _plen; t++) td2[t] = Convert.ToByte(pass[t]);
                    for (int t = _plen; t < 8; t++) td2[t] = 0xFF;
                    td2[8] = 0x0C;
                    td2[9] = 0x0C;
                    td2[10] = kom;
                    // kom is cleared before sending, so the command goes out with one answer only.
                    kom = 0xFF;
                    for (int t = 11; t < 22; t++) td2[t] = td[t - 11];
                    SendAnswer(td2);
                    // MsqKom is reported through KomSended and released, which lets CanSendCommand
                    // accept the next command.
                    if (MsqKom != null)
                    {
                        KomSended(MsqKom);
                        MsqKom = null;
                    }
                }
                else SendAnswer(td);
            }
            catch (Exception e) { ToLog("V2sendAnswer error", e); }
        }
        
        /// <summary>
        /// Writes the two nibbles as decimal numbers, high nibble first: 0x47 gives "47" and 0x05
        /// gives "05". There is no range check, so a nibble above 9 becomes two characters, for
        /// example 0x3F gives "315"; some callers check nibbles before calling.
        /// </summary>
        private static String ConvertBCDtoStr(byte BCD)
        {
            String tmp = "";
            String txt2 = "";
            txt2 = Convert.ToString(BCD, 2);
            while (txt2.Length < 8)
                txt2 = "0" + txt2;
            tmp = Convert.ToInt32(txt2.Substring(0, 4), 2).ToString() + Convert.ToInt32(txt2.Substring(4), 2).ToString();
            return tmp;
        }
        /// <summary>
        /// Обработчик пакета
        /// </summary>
        private MTInfo Razbor_Zenrerex_v2(byte[] data)
        {

            // Reads fields at fixed offsets from a packet of at least 54 bytes. Any exception
            // inside the try, such as parsing non-digit text, is logged and returns null.
            MTInfo mti = new MTInfo();
            mti.SRVDate = DateTime.Now.ToUniversalTime();
            try
            {
                String IMEI = "";
                int znak; byte b; int i; double dbl_tmp,dbl_tmp2;
                String s = "", m = "", h = "", YY = "", MM = "", DD = "";
                String k = "";
                // The start byte itself is reported: bb is 1 for 0x2D and 0 otherwise.
                if (data[0] == 0x2D) mti.addSensor("bb", 1);
                else mti.addSensor("bb", 0);
                //imei
                IMEI = "";
                // This is the same 16-digit read as in checkProtocol, but without digit checks;
                // the last 15 digits are kept.
                for (int t = 1; t < 9; t++)
                    IMEI += ConvertBCDtoStr(data[t]);
                mti.IMEI = IMEI.Substring(1);

                // A byte 9 of 0xFF drops the packet; otherwise its two digits become act.
                if (data[9] == 0xFF) return null;
                b=byte.Parse(ConvertBCDtoStr(data[9]));
                mti.addSensor("act", b);
                // A byte 10 of 0x01 makes lat negative. Byte 11 gives the whole part, and bytes 12
                // to 14 give a four-decimal minutes value divided by 60. For example, 0x55 then
                // 0x12 0x34 0x56 gives 55 + 12.3456 / 60 = 55.20576.
                znak = 1;
                if (data[10] == 0x01) znak = -1;
                dbl_tmp = 0;
                dbl_tmp = double.Parse(ConvertBCDtoStr(data[11]));
                IMEI = ConvertBCDtoStr(data[12]);
                // The separator comes from the current culture, the same one double.Parse uses, so
                // the text reads as a decimal fraction under any culture.
                IMEI += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                IMEI += ConvertBCDtoStr(data[13]);
                IMEI += ConvertBCDtoStr(data[14]);
                dbl_tmp += (double.Parse(IMEI) / 60.0);
                mti.addSensor("lat", dbl_tmp * znak);

                // A high nibble of 1 in byte 15 makes lon negative. Its low nibble goes through
                // ConvertBCDtoStr as a two-character string with a leading 0, then byte 16
                // follows. So 0x13 0x74 gives "0374", which means -(374 + minutes / 60).
                znak = 1;
                i = (data[15] & 0xF0); i >>= 4;
                if (i == 1) znak = -1;
                i = (data[15] & 0x0F);
                IMEI = ConvertBCDtoStr((byte)i);
                IMEI += ConvertBCDtoStr(data[16]);
                dbl_tmp2 = double.Parse(IMEI);
                IMEI = ConvertBCDtoStr(data[17]);
                IMEI += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                IMEI += ConvertBCDtoStr(data[18]);
                IMEI += ConvertBCDtoStr(data[19]);
                dbl_tmp2 += (double.Parse(IMEI) / 60.0);
                mti.addSensor("lon", dbl_tmp2 * znak);
                
                // Bytes 20 to 25 give six two-digit groups, joined in byte order as "a.b.c d:e:f"
                // and parsed below with cult.
                YY = ConvertBCDtoStr(data[20]);
                MM = ConvertBCDtoStr(data[21]);
                DD = ConvertBCDtoStr(data[22]);
                h = ConvertBCDtoStr(data[23]);
                m = ConvertBCDtoStr(data[24]);
                s = ConvertBCDtoStr(data[25]);
                IMEI = YY + "." + MM + "." + DD + " " + h + ":" + m + ":" + s;

                byte _sat=0;
                try
                {
                    // The top three bits of byte 35 select sat: 0 gives 2, 1 gives 3, 2 gives 1, 3
                    // gives 0, and 4 to 7 leave 0. Only the time parse here can throw, and its
                    // failure returns null.
                    i = (data[35] & 0xE0);
                    i >>=5;
                    if (i == 0) _sat = 2;
                    if (i == 1) _sat = 3;
                    if (i == 2) _sat = 1;
                    if (i == 3) _sat = 0;
                    mti.MTDate = DateTime.Parse(IMEI, cult);
                }
                catch
                {
                    mti.MTDate = DateTime.Now.ToUniversalTime();
                    return null;
                
                }
             
                // Speed and angle each take four digits from two bytes, with the separator after
                // the third: 0x01 0x23 gives "012.3", which is 12.3.
                IMEI = ConvertBCDtoStr(data[26]);
                IMEI += ConvertBCDtoStr(data[27]);
                IMEI = IMEI.Insert(3, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                mti.addSensor("speed", double.Parse(IMEI));

                IMEI = ConvertBCDtoStr(data[28]);
                IMEI += ConvertBCDtoStr(data[29]);
                IMEI = IMEI.Insert(3, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                mti.addSensor("angle", double.Parse(IMEI));

                // Altitude uses the same sign nibble as lon. The low nibble of byte 30 and bytes
                // 31 and 32 give six characters, the first always 0.
                znak = 1;
                i = (data[30] & 0xF0); i >>= 4;
                if (i == 1) znak = -1;
                i = (data[30] & 0x0F);
                IMEI = ConvertBCDtoStr((byte)i);
                IMEI += ConvertBCDtoStr(data[31]);
                IMEI += ConvertBCDtoStr(data[32]);
                mti.addSensor("alt", double.Parse(IMEI)* znak);
                
                //количество видимых спутников
                mti.addSensor("vissat", (double)byte.Parse(ConvertBCDtoStr(data[33])));
                
                // Byte 34 is read only when the mapping above gave 3, which happens only for
                // selector value 1; otherwise sat is the mapped value itself.
                if (_sat >= 3)                
                    mti.addSensor("sat", (double)byte.Parse(ConvertBCDtoStr(data[34])));
                else mti.addSensor("sat", _sat);
                //признак состояния навигационного орудия
                i = (data[35] & 0x1F);
                // These are the low five bits of byte 35, the bits the sat selector does not use.
                mti.addSensor("state", (byte)i);
                //уровень сигнала сети 0-31, 99 - неизвестно
                if (data[36] == 0x63)
                {//if 99
                }
                else
                {
                    // Byte 36 is used as a plain binary number, not BCD, and scaled so that 31
                    // gives 100 and 15 gives about 48.39.
                    mti.addSensor("gsm", data[36] * 100d/31);
                }

                //бинарное состояние входов выводов
                k = "";
                // Byte 38 gives di1 to di8, least significant bit first, because k[7] is bit 0 of
                // the zero-padded binary string. For example, 0x05 sets di1 and di3.
                k = Convert.ToString(data[38], 2);
                while (k.Length < 8) k = "0" + k;
                i = 1;
                for (int t = 7; t >= 0; t--)
                {
                    if (k[t] == '1') mti.addSensor("di" + (i++).ToString(), 1);
                    else mti.addSensor("di" + (i++).ToString(), 0);
                }

                k = "";
                // Only the two lowest bits of byte 37 are used: bit 0 for di9 and bit 1 for di10.
                k = Convert.ToString(data[37], 2);
                while (k.Length < 8) k = "0" + k;
                if (k[7] == '1') mti.addSensor("di9", 1);
                else mti.addSensor("di9", 0);
                if (k[6] == '1') mti.addSensor("di10", 1);
                else mti.addSensor("di10", 0);

                //аналоговые входы
                k = ConvertBCDtoStr(data[39]);
                // Each analog value is four digits from two bytes, with the separator after the
                // second: 0x12 0x34 gives 12.34. ai1 to ai4 take bytes 39 to 46 in pairs.
                k += ConvertBCDtoStr(data[40]);
                k = k.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                mti.addSensor("ai1", double.Parse(k));

                k = ConvertBCDtoStr(data[41]);
                k += ConvertBCDtoStr(data[42]);
                k = k.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                mti.addSensor("ai2", double.Parse(k));

                k = ConvertBCDtoStr(data[43]);
                k += ConvertBCDtoStr(data[44]);
                k = k.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                mti.addSensor("ai3", double.Parse(k));

                k = ConvertBCDtoStr(data[45]);
                k += ConvertBCDtoStr(data[46]);
                k = k.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                mti.addSensor("ai4", double.Parse(k));

                //бинар do
                k = "";
                // Outputs follow the input layout: byte 48 gives do1 to do8, and bits 0 and 1 of
                // byte 47 give do9 and do10.
                k = Convert.ToString(data[48], 2);
                while (k.Length < 8) k = "0" + k;
                i = 1;
                for (int t = 7; t >= 0; t--)
                {
                    if (k[t] == '1') mti.addSensor("do" + (i++).ToString(), 1);
                    else mti.addSensor("do" + (i++).ToString(), 0);
                }

                k = "";
                k = Convert.ToString(data[47], 2);
                while (k.Length < 8) k = "0" + k;
                if (k[7] == '1') mti.addSensor("do9", 1);
                else mti.addSensor("do9", 0);
                if (k[6] == '1') mti.addSensor("do10", 1);
                else mti.addSensor("do10", 0);
                                
                //напряжение питания
                k = ConvertBCDtoStr(data[49]);
                // Power values use the analog format, with bytes 49 and 50 for intpwr and bytes 51
                // and 52 for extpwr.
                k += ConvertBCDtoStr(data[50]);
                k = k.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                mti.addSensor("intpwr", double.Parse(k));

                k = ConvertBCDtoStr(data[51]);
                k += ConvertBCDtoStr(data[52]);
                k = k.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                mti.addSensor("extpwr", double.Parse(k));

                //дополнительные поля
                if (data.Length > 56 && data[55] == 0x1E)
                {
                    // Extra blocks are decoded only when the 0x1E marker is at byte 55 and the
                    // length byte at 56 exists. If the first block would run past the array,
                    // decoding stops and the sensors already added are kept. count allows up to
                    // four more blocks, each laid out as marker, length, content.
                    int count = 4;
                    int len = data[56];
                    int pos = 57 + len;
                    if (len + 57 > data.Length) return mti;
                    Razbor_1E(data, 57, len, ref mti);
                    // The marker and length byte of each further block must lie inside the array;
                    // if its content runs short, Razbor_1E's own catch handles it.
                    while (pos + 1 < data.Length && count > 0 && data[pos] == 0x1E)
                    {
                        len = data[pos + 1];
                        Razbor_1E(data, pos + 2, len, ref mti);
                        pos += (2 + len);
                        count--;
                    }
                }
            }
            catch (Exception er)
            {
                ToLog("razbor_zenrerex_v2 error", er);
                return null;
            }
            return mti;
        }

        /// <summary>
        /// start points at the block's type byte, and each field is read at a fixed offset from it.
        /// Sensors are added as each field decodes, and any exception ends the block silently,
        /// keeping what was added so far.
        /// </summary>
        void Razbor_1E(byte[] data, int start, int len, ref MTInfo paket)
        {
            byte type = 0;
            try
            {
                type = data[start];
                // This check runs before the switch, so it applies to every type, including 0x04.
                if (data[start + 1] == 0xFF) return;//нет данных
                string Imei="";
                int val1, val2; string s;
                bool has_error; //число получено без ошибки
                int sens_no, s_no;
                long lval;
                int intval;
                int h_pos;
                byte len1;
                switch (type)
                {
                    case 0x01://CAN1 данные 8 байт
                        if (data[start + 1] == 0xFF) return;//нет данных
                        // can_speed is three digits: the low nibble of byte 1 and both nibbles of
                        // byte 2. The high nibble of byte 1 is ignored, so 0x01 0x23 gives 123.
                        // Any checked nibble above 9 skips the value.
                        val1 = (data[start + 1] & 0xF0) >> 4;
                        val2 = (data[start + 1] & 0x0F);
                        s = "";
                        if (val2 > 9) { }
                        else
                        {
                            s = val2.ToString();
                            val1 = (data[start + 2] & 0xF0) >> 4;
                            val2 = (data[start + 2] & 0x0F);
                            if (val1 > 9 || val2 > 9) { }
                            else
                            {
                                s += val1.ToString() + val2.ToString();
                                try
                                {
                                    paket.addSensor("can_speed", int.Parse(s));
                                }
                                catch { }
                            }
                        }
                        //GAS_SENSOR
                        s = "";
                        // can_gas uses the same three-digit layout in bytes 3 and 4.
                        val1 = (data[start + 3] & 0xF0) >> 4;
                        val2 = (data[start + 3] & 0x0F);
                        if (val2 > 9) { }
                        else
                        {
                            s = val2.ToString();
                            val1 = (data[start + 4] & 0xF0) >> 4;
                            val2 = (data[start + 4] & 0x0F);
                            if (val1 > 9 || val2 > 9) { }
                            else
                            {
                                s += val1.ToString() + val2.ToString();
                                try
                                {
                                    paket.addSensor("can_gas", int.Parse(s));
                                }
                                catch { }
                            }
                        }
                        //FULL_FUEL_EXPENSE
                        s = "";//8 байт + 4.2
                        // can_drt takes ten unchecked digits from bytes 5 to 9, then a separator
                        // only if byte 10's high nibble is 0xF, then its low nibble as one
                        // decimal. For example, 0x00 0x00 0x01 0x23 0x45 0xF6 gives 0000012345.6,
                        // which is 12345.6. Text that does not parse skips the value.
                        val1 = (data[start + 5] & 0xF0) >> 4;
                        val2 = (data[start + 5] & 0x0F);
                        s = val1.ToString() + val2.ToString();
                        val1 = (data[start + 6] & 0xF0) >> 4;
                        val2 = (data[start + 6] & 0x0F);
                        s += val1.ToString() + val2.ToString();
                        val1 = (data[start + 7] & 0xF0) >> 4;
                        val2 = (data[start + 7] & 0x0F);
                        s += val1.ToString() + val2.ToString();
                        val1 = (data[start + 8] & 0xF0) >> 4;
                        val2 = (data[start + 8] & 0x0F);
                        s += val1.ToString() + val2.ToString();
                        val1 = (data[start + 9] & 0xF0) >> 4;
                        val2 = (data[start + 9] & 0x0F);
                        s += val1.ToString() + val2.ToString();
                        val1 = (data[start + 10] & 0xF0) >> 4;
                        val2 = (data[start + 10] & 0x0F);
                        if (val1 != 0x0F) { }
                        else s += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        if (val2 > 9) { }
                        else s += val2.ToString();
                        try
                        {
                            paket.addSensor("can_drt",double.Parse(s));
                        }
                        catch { }
                        //TANK_LEVEL
                        s = "";
                        // can_tank1 uses the three-digit layout in bytes 11 and 12.
                        val1 = (data[start + 11] & 0xF0) >> 4;
                        val2 = (data[start + 11] & 0x0F);
                        if (val2 > 9) { }
                        else
                        {
                            s = val2.ToString();
                            val1 = (data[start + 12] & 0xF0) >> 4;
                            val2 = (data[start + 12] & 0x0F);
                            if (val1 > 9 || val2 > 9) { }
                            else
                            {
                                s += val1.ToString() + val2.ToString();
                                try
                                {
                                    paket.addSensor("can_tank1", int.Parse(s));
                                }
                                catch { }
                            }
                        }
                        //RPM speed of rotation crankshaft
                        s = "";
                        // can_rpm is four digits from bytes 13 and 14, with every nibble checked.
                        val1 = (data[start + 13] & 0xF0) >> 4;
                        val2 = (data[start + 13] & 0x0F);
                        if (val1 > 9 || val2 > 9) { }
                        else
                        {
                            s = val1.ToString() + val2.ToString();
                            val1 = (data[start + 14] & 0xF0) >> 4;
                            val2 = (data[start + 14] & 0x0F);
                            if (val1 > 9 || val2 > 9) { }
                            else
                            {
                                s += val1.ToString() + val2.ToString();
                                try
                                {
                                    paket.addSensor("can_rpm", int.Parse(s));
                                }
                                catch { }
                            }
                        }
                        //WEIGHT1
                        s = "";
                        // has_error starts true and any bad nibble clears it; the value is added
                        // only while it is still true. Byte 15's low nibble is the sensor number,
                        // so 2 gives can_weight2. The value is five digits from byte 16's low
                        // nibble and bytes 17 and 18, then a required 0xF high nibble in byte 19
                        // as the separator, then one decimal from its low nibble.
                        has_error=true;
                        sens_no = 0;
                        s_no = 0;
                        val1 = (data[start + 15] & 0xF0) >> 4;
                        val2 = (data[start + 15] & 0x0F);
                        if (val2 > 9) has_error=false;
                        else sens_no = val2;
                        val1 = (data[start + 16] & 0xF0) >> 4;
                        val2 = (data[start + 16] & 0x0F);
                        if (val1 > 9) has_error = false;
                        else s_no = val1;
                        if (val2 > 9) has_error = false;
                        else s = val2.ToString();
                        val1 = (data[start + 17] & 0xF0) >> 4;
                        val2 = (data[start + 17] & 0x0F);
                        if (val1 > 9 || val2 > 9) has_error = false;
                        else s += val1.ToString() + val2.ToString();
                        val1 = (data[start + 18] & 0xF0) >> 4;
                        val2 = (data[start + 18] & 0x0F);
                        if (val1 > 9 || val2 > 9) has_error = false;
                        else s += val1.ToString() + val2.ToString();
                        val1 = (data[start + 19] & 0xF0) >> 4;
                        val2 = (data[start + 19] & 0x0F);
                        if (val1 != 0x0F) has_error = false;
                        else s += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        if (val2 > 9) has_error = false;
                        else s += val2.ToString();
                        if (has_error)
                        {
                            try
                            {
                                paket.addSensor("can_weight"+sens_no.ToString(), double.Parse(s));
                            }
                            catch { }
                        }
                        //FUEL_FLOW_1
                        s = "";
                        // can_mh takes eight digits from bytes 20 to 23, plus one more from byte
                        // 24's high nibble when it is 9 or less. A separator is added only when
                        // byte 24's low nibble is 0xF, and two digits from byte 25 follow.
                        val1 = (data[start + 20] & 0xF0) >> 4;
                        val2 = (data[start + 20] & 0x0F);
                        s = val1.ToString() + val2.ToString();
                        val1 = (data[start + 21] & 0xF0) >> 4;
                        val2 = (data[start + 21] & 0x0F);
                        s += val1.ToString() + val2.ToString();
                        val1 = (data[start + 22] & 0xF0) >> 4;
                        val2 = (data[start + 22] & 0x0F);
                        s += val1.ToString() + val2.ToString();
                        val1 = (data[start + 23] & 0xF0) >> 4;
                        val2 = (data[start + 23] & 0x0F);
                        s += val1.ToString() + val2.ToString();
                        val1 = (data[start + 24] & 0xF0) >> 4;
                        val2 = (data[start + 24] & 0x0F);
                        if (val1 > 9) { }
                        else s += val1.ToString();
                        if (val2 != 0x0F) { }
                        else s += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        val1 = (data[start + 25] & 0xF0) >> 4;
                        val2 = (data[start + 25] & 0x0F);
                        s += val1.ToString() + val2.ToString();
                        try
                        {
                            paket.addSensor("can_mh", double.Parse(s));
                        }
                        catch { }
                        //Re-FUEL/DRAIN
                        s = "";
                        // can_dist takes eight digits from bytes 26 to 29, then a separator when
                        // byte 30's high nibble is 0xF, one digit from its low nibble, and two
                        // from byte 31.
                        val1 = (data[start + 26] & 0xF0) >> 4;
                        val2 = (data[start + 26] & 0x0F);
                        s = val1.ToString() + val2.ToString();
                        val1 = (data[start + 27] & 0xF0) >> 4;
                        val2 = (data[start + 27] & 0x0F);
                        s += val1.ToString() + val2.ToString();
                        val1 = (data[start + 28] & 0xF0) >> 4;
                        val2 = (data[start + 28] & 0x0F);
                        s += val1.ToString() + val2.ToString();
                        val1 = (data[start + 29] & 0xF0) >> 4;
                        val2 = (data[start + 29] & 0x0F);
                        s += val1.ToString() + val2.ToString();
                        val1 = (data[start + 30] & 0xF0) >> 4;
                        val2 = (data[start + 30] & 0x0F);
                        if (val1 != 0x0F) { }
                        else s += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        if (val2 > 9) { }
                        else s += val2.ToString();
                        val1 = (data[start + 31] & 0xF0) >> 4;
                        val2 = (data[start + 31] & 0x0F);
                        s += val1.ToString() + val2.ToString();
                        try
                        {
                            paket.addSensor("can_dist", double.Parse(s));
                        }
                        catch { }
                        //ENG_TEMP
                        val1 = (data[start + 36] & 0xF0) >> 4;
                        val2 = (data[start + 36] & 0x0F);
                        s = "";
                        if (val1 == 14) s = "-";
                        if (val2 < 10)
                        {
                            s += val2.ToString();
                            val1 = (data[start + 37] & 0xF0) >> 4;
                            val2 = (data[start + 37] & 0x0F);
                            if (val1 > 9 || val2 > 9) { }
                            else
                            {
                                s += val1.ToString() + val2.ToString();
                                try
                                {
                                    paket.addSensor("can_eng_temp", int.Parse(s));
                                }
                                catch { }
                            }
                        }
                        break;
                    case 0x02://2 счетчик оборотов на ведущей оси
                        if (data[start + 1] == 0xFF) return;//нет данных
                        lval = 0;
                        // Six bytes form a big-endian count, so 00 00 00 01 00 02 gives 65538.
                        // Types 0x03, 0x0A and 0x0B use the same layout for cnt2, cnt3 and cnt4.
                        lval = ((long)data[start + 1] << 40) + ((long)data[start + 2] << 32) + ((long)data[start + 3] << 24) + (data[start + 4] << 16) + (data[start + 5] << 8) + data[start + 6];
                        paket.addSensor("cnt1", (double)lval);
                        break;
                    case 0x03://3 счетчик оборотов на валу коробки
                        if (data[start + 1] == 0xFF) return;//нет данных
                        lval = 0;
                        lval = ((long)data[start + 1] << 40) + ((long)data[start + 2] << 32) + ((long)data[start + 3] << 24) + (data[start + 4] << 16) + (data[start + 5] << 8) + data[start + 6];
                        paket.addSensor("cnt2", (double)lval);
                        break;

                    case 0x04://4 фильтр restart без данных
                        paket.addSensor("restart", 1);
                        break;

                    case 0x05://5 LLS FUEL
                        if (data[start + 1] == 0xFF) return;//нет данных
                        // Two bytes are read little-endian, byte 2 low and byte 3 high: 0x10 0x02
                        // gives 528. Byte 1 is only tested for 0xFF.
                        intval = data[start + 3] * 256 + data[start + 2];
                        paket.addSensor("lls1", (double)intval);
                        break;
                    case 0x06://6 LLS TKM
                        if (data[start + 1] == 0xFF) return;//нет данных
                        //TANK_LEVEL
                        s = "";
                        // This repeats type 0x01's tank and weight layouts, moved to bytes 1 and 2
                        // and bytes 3 to 7, and writes the same can_tank1 and can_weight keys.
                        val1 = (data[start + 1] & 0xF0) >> 4;
                        val2 = (data[start + 1] & 0x0F);
                        if (val2 > 9) { }
                        else
                        {
                            s = val2.ToString();
                            val1 = (data[start + 2] & 0xF0) >> 4;
                            val2 = (data[start + 2] & 0x0F);
                            if (val1 > 9 || val2 > 9) { }
                            else
                            {
                                s += val1.ToString() + val2.ToString();
                                try
                                {
                                    paket.addSensor("can_tank1", int.Parse(s));
                                }
                                catch { }
                            }
                        }
                        //WEIGHT1
                        s = "";
                        has_error = true;
                        sens_no = 0;
                        s_no = 0;
                        val1 = (data[start + 3] & 0xF0) >> 4;
                        val2 = (data[start + 3] & 0x0F);
                        if (val2 > 9) has_error = false;
                        else sens_no = val2;
                        val1 = (data[start + 4] & 0xF0) >> 4;
                        val2 = (data[start + 4] & 0x0F);
                        if (val1 > 9) has_error = false;
                        else s_no = val1;
                        if (val2 > 9) has_error = false;
                        else s = val2.ToString();
                        val1 = (data[start + 5] & 0xF0) >> 4;
                        val2 = (data[start + 5] & 0x0F);
                        if (val1 > 9 || val2 > 9) has_error = false;
                        else s += val1.ToString() + val2.ToString();
                        val1 = (data[start + 6] & 0xF0) >> 4;
                        val2 = (data[start + 6] & 0x0F);
                        if (val1 > 9 || val2 > 9) has_error = false;
                        else s += val1.ToString() + val2.ToString();
                        val1 = (data[start + 7] & 0xF0) >> 4;
                        val2 = (data[start + 7] & 0x0F);
                        if (val1 != 0x0F) has_error = false;
                        else s += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        if (val2 > 9) has_error = false;
                        else s += val2.ToString();
                        if (has_error)
                        {
                            try
                            {
                                paket.addSensor("can_weight" + sens_no.ToString(), double.Parse(s));
                            }
                            catch { }
                        }
                        break;
                    case 0x07://7 уровень топлива в текстовом виде
                        if (data[start + 1] == 0xFF) return;//нет данных
                        s = "";
                        h_pos = -1;
                        // Bytes 1 to 5 are read as five characters, and h_pos keeps the position
                        // of the last h or H. If that position is after the first, the text before
                        // the first h is parsed as hex, padded to two characters: "1Fh  " gives
                        // 31. A value above FF throws and adds nothing.
                        for (int t = 0; t < 5; t++)
                        {
                            s += Convert.ToChar(data[start + 1 + t]).ToString();
                            if (s[t] == 'h' || s[t] == 'H') h_pos = t;
                        }
                        if (h_pos > 0)
                        {//шестнадцатеричное значение
                            string[] parts = s.Split('H', 'h');
                            if (parts[0].Length == 0) parts[0] = "00";
                            if (parts[0].Length == 1) parts[0] = "0" + parts[0];
                            paket.addSensor("can_tank1", (double)Convert.ToByte(parts[0], 16));
                        }
                        else
                        {
                            // Otherwise the part of the trimmed text before any comma is parsed as
                            // an integer: "123,4" gives 123.
                            s = s.Trim();
                            string[] parts = s.Split(',');
                            paket.addSensor("can_tank1", (double)int.Parse(parts[0]));
                        }
                        break;
                    case 0x09://№9 APM-300 TAG RFID
                        if (data[start + 1] == 0xFF) return;//нет данных
                        // The byte after the type must be 1 to 3. A single tag of eight digits
                        // from bytes 2 to 5 becomes rfid1.
                        len1=data[start + 1];
                        if (len1 > 3) return;//нет данных, тестируется только 3 ключа
                        if (len1 == 0) return;
                        Imei="";
                        Imei += ConvertBCDtoStr(data[start + 2]);
                        Imei += ConvertBCDtoStr(data[start + 3]);
                        Imei += ConvertBCDtoStr(data[start + 4]);
                        Imei += ConvertBCDtoStr(data[start + 5]);
                        paket.addSensor("rfid1", long.Parse(Imei));
                        break;
                    case 0x0A://10 счетчик оборотов двигателя
                        if (data[start + 1] == 0xFF) return;//нет данных
                        lval=0;
                        lval = ((long)data[start + 1] << 40) + ((long)data[start + 2] << 32) + ((long)data[start + 3] << 24) + (data[start + 4] << 16) + (data[start + 5] << 8) + data[start + 6];
                        paket.addSensor("cnt3", (double)lval);
                        break;
                    case 0x0B://11 счетчик моточасов
                        if (data[start + 1] == 0xFF) return;//нет данных
                        lval = 0;
                        lval = ((long)data[start + 1] << 40) + ((long)data[start + 2] << 32) + ((long)data[start + 3] << 24) + (data[start + 4] << 16) + (data[start + 5] << 8) + data[start + 6];
                        paket.addSensor("cnt4", (double)lval);
                        break;
                }
            }
            catch { }//вообще здесь быть не должно, если что.. ищем куда пропускать..
        }


        /// <summary>
        /// Nothing is sent here; the byte waits for the next answer. It comes from the first two
        /// characters read as a decimal byte, so "05" gives 5. Substring or byte.Parse throws when
        /// the message is shorter than two characters or those characters do not parse, and the
        /// exception reaches the caller.
        /// </summary>
        public override bool SendCommand(Tmsg command)
        {
            MsqKom = command;
            kom = byte.Parse(command.Message.Substring(0,2));
            return true;
        }

        public override bool CancelCommand()
        {
            // Drops the pending byte and message, so the next answer goes out in its 11-byte form.
            kom = 0xFF;
            MsqKom = null;
            return true;
        }

        public override bool CanSendCommand()
        {
            // Only one command can wait at a time. MsqKom is cleared when the command rides an
            // answer or when it is cancelled.
            if (MsqKom == null) return true;
            else return false;
        }

        #endregion
    }
}
