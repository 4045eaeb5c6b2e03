/*
 * Decodes binary telemetry from tracking devices that arrives in two frame shapes, and turns each
 * group of records into MTInfo packets handed to ToDB. checkProtocol scans raw bytes for a binary
 * frame with a valid length and checksum, or for a hex-text frame, and reports the device number.
 * ProcessData appends each read to the inherited Buff and cuts whole frames from its head. It
 * splits their fixed-size records into groups sharing one timestamp, passes each group to a
 * Razbor_* parser, and sends a text acknowledgement after each frame it parses. The imei field
 * links the two methods: checkProtocol sets it, and ProcessData uses it to decide how far to skip
 * a frame whose checksum fails. Camera frames go to the inherited photo methods instead of ToDB.
 */
using System; 
using System.Text;
using FM.Digy;
using System.Globalization;
using System.Reflection;

namespace IxmeTec
{
    public class AutoGraph : Tworker
    {
        private CultureInfo cult = new CultureInfo("ru-RU");
        /// <summary>
        /// Set only when checkProtocol accepts a binary frame; ProcessData compares it with the
        /// device number of a frame whose checksum fails. It is separate from the inherited IMEI,
        /// which the text-frame path sets.
        /// </summary>
        private string imei;

        public AutoGraph()
        {
            Name = "AutoGraph";
            proto_pref = "agv7";
            cult.NumberFormat.NumberDecimalSeparator = ".";
        }

        /// <summary>
        /// Builds a new worker with the same constructor settings; its imei field stays null until
        /// its own checkProtocol accepts a binary frame.
        /// </summary>
        public override Tworker getNew()
        {
            return new AutoGraph();
        }

        //Проверка массива байт
        //true - если наще протокол
        public override bool checkProtocol(byte[] data, int len, out string _IMEI)
        {
            // Slides a window over the first len bytes and returns true at the first offset where
            // either frame shape checks out, filling _IMEI from that frame; if nothing matches,
            // _IMEI stays empty and false is returned.
            _IMEI = "";
            int position = 0;
            int loop = 0;

            while (position < len)
            {
                loop++;
                // Binary frame: byte 0 must be 0x24 and byte 9 must be 0x00, 0x02 or 0x05, the
                // three types ProcessData handles; position + 20 < len ensures the header bytes
                // read here and below exist.
                if ((position + 20 < len) && data[position] == 0x24 &&
                    (
                    data[position + 9] == 0x00 ||
                    data[position + 9] == 0x02 ||
                    data[position + 9] == 0x05
                    ))
                {
                    // Bytes 1..4 after the start hold the whole frame length, including the
                    // trailing checksum byte.
                    int dlina = ByteConverter.getIntFromLI(data, position + 1);
                    // A length of 19 or less cannot hold the header, and the frame must lie fully
                    // within the first len bytes; otherwise this offset is rejected and the scan
                    // goes on.
                    if (dlina > 19 && len >= position + dlina)
                    {
                        // The checksum covers every byte but the last; for dlina = 40 it runs over
                        // bytes 0..38 and is compared with byte 39.
                        byte crc = CRC.CRC_1wire(data, position, dlina - 1);
                        if (crc == data[position + dlina - 1])
                        {
                            // The device number is read as an unsigned value from bytes 5..8 and
                            // also kept in imei for the checksum-failure path of ProcessData.
                            _IMEI = ByteConverter.getUintFromLI(data, position + 5).ToString();
                            imei = _IMEI;
                            return true;
                        }
                    }
                }
                //телефон
                if ((position + 26 < len) && data[position] == 0x23 && data[position + 1] == 0x23 && data[position + 7] == '@' && data[position + 16] == 'L')
                {
                    // Text frame: bytes 17..24 are eight hex characters that give the payload
                    // length in bytes.
                    string s = "";

                    for (int i = 17; i <= 24; i++)
                        s += Convert.ToChar(data[position + i]);

                    // s always has eight characters, so dl gets four bytes; a non-hex character
                    // makes Convert.ToByte throw out of this method.
                    byte[] dl = new byte[s.Length / 2];
                    for (int i =0; i < dl.Length; i++)
                        dl[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);

                    int dlina = ByteConverter.getIntFromLI(dl, 0);
                    // The payload follows a 26-byte header at two hex characters per byte, so the
                    // frame needs 26 + 2*dlina bytes; for dlina = 24 that is 74. The long cast
                    // keeps the product from overflowing int.
                    if (dlina >= 0 && len >= position + (long)dlina * 2 + 26)
                    {
                        // Here the device number is the five characters at bytes 2..6 taken as
                        // text, and imei is left unchanged; no checksum is tested for this shape.
                        for (int i = 2; i <= 6; i++)
                            _IMEI += Convert.ToChar(data[position + i]);

                        return true;
                    }
                }

                // Advancing one byte at a time lets a frame that starts inside the buffer still be
                // found.
                position++;
                if (loop > len) position = len;
            }
            return false;
        }
                
        public override int ProcessData(byte[] data, int len)
        {
            // New bytes join any partial frame left in Buff by earlier calls, so a frame split
            // across reads is parsed once its tail arrives.
            Buff.add(data, 0, len);
            // loop bounds the passes to the size of this read; setting it to 0 below ends the loop
            // while an incomplete frame waits in Buff for more bytes.
            int loop = len;
            try
            {
                while (Buff.BuffHaveData() && loop > 0)
                {
                    loop--;
                    // Bufflen records the buffer length so that the end of the pass can tell
                    // whether anything was consumed.
                    int Bufflen = Buff.getLength();
                    // Same binary-frame test as checkProtocol, applied to the head of the buffer.
                    if (Buff.getLength() > 20 && Buff.getByte(0) == 0x24 &&
                        (
                        Buff.getByte(9) == 0x00 ||
                        Buff.getByte(9) == 0x02 ||
                        Buff.getByte(9) == 0x05
                        ))
                    {
                        // The four length bytes are copied into a small array because the
                        // converter reads from a byte array.
                        int dl = ByteConverter.getIntFromLI(new byte[4] { Buff.getByte(1), Buff.getByte(2), Buff.getByte(3), Buff.getByte(4) }, 0);
                        // A valid length longer than the buffered bytes stops the loop to wait for
                        // more input (the else-if below). A length of 19 or less falls through to
                        // the text-frame test and, if that fails too, to the one-byte step at the
                        // end.
                        if (dl > 19 && Buff.getLength() >= dl)
                        {
                            byte[] dt;
                            Buff.getPaket(dl, out dt);
                            // dt is the frame copy from getPaket; its last byte is compared with
                            // the checksum of the bytes before it.
                            byte crc = CRC.CRC_1wire(dt, 0, dl - 1);
                            if (crc == dt[dl - 1])
                            {
                                // Type 0x00: after the 19-byte header the payload is a run of
                                // 16-byte records, then the checksum byte.
                                if (Buff.getByte(9) == 0x00)
                                {
                                    // i is the buffer offset of the current group's first record,
                                    // and j is the number of records already in that group.
                                    int i = 19, j = 1;
                                    while (i < dl - 1)
                                    {
                                        // A candidate record is compared only if it starts before
                                        // the checksum byte.
                                        if (i + 16 * j < dl - 1)
                                        {
                                            // Records join the group while their first four bytes
                                            // match the group's first record, with byte 3 masked
                                            // to its low six bits. Those are exactly the bits
                                            // Razbor_AGv7_data decodes into the timestamp, so a
                                            // group holds records taken in the same second.
                                            if (((Buff.getByte(i + 3) & 0x3F) == (Buff.getByte(i + 16 * j + 3) & 0x3F)) &&
                                                    Buff.getByte(i + 2) == Buff.getByte(i + 16 * j + 2) &&
                                                    Buff.getByte(i + 1) == Buff.getByte(i + 16 * j + 1) &&
                                                    Buff.getByte(i + 0) == Buff.getByte(i + 16 * j + 0))
                                            {
                                                j++;
                                                continue;
                                            }
                                        }
                                        // Builds a mini frame from a 7-byte header plus the j
                                        // grouped records, the layout Razbor_AGv7 expects: device
                                        // number at bytes 3..6, records from byte 7. A group of
                                        // two records gives 2*16 + 7 = 39 bytes.
                                        byte[] tmp = new byte[j * 16 + 7];

                                        // Bytes 5..8 of the received frame, which hold the device
                                        // number, become bytes 3..6 of the mini frame.
                                        tmp[0] = 0x24; tmp[1] = 0xA7; tmp[2] = 0xA7; tmp[3] = Buff.getByte(5); tmp[4] = Buff.getByte(6);
                                        tmp[5] = Buff.getByte(7); tmp[6] = Buff.getByte(8);
                                        // q - 7 + i maps mini-frame positions back to buffer
                                        // offsets; with i = 19 and j = 2, buffer bytes 19..50 fill
                                        // positions 7..38.
                                        for (int q = 7; q < 7 + j * 16; q++)
                                            tmp[q] = Buff.getByte(q - 7 + i);

                                        bool newP = false;
                                        if (Buff.getByte(9) == 0x02)
                                            newP = true;

                                        // Each group becomes one MTInfo, so several records with
                                        // one timestamp reach ToDB as a single entry.
                                        ToDB(Razbor_AGv7(tmp, newP));

                                        // Jumps past the whole group so the next group starts at
                                        // the first record that did not match.
                                        i += j * 16;
                                        j = 1;
                                    }
                                    // The acknowledgement echoes byte 10 of the frame and is sent
                                    // only after every group has gone to ToDB.
                                    AGv7SendConfirm(Buff.getByte(10));
                                    // NextByteStartSection gets the whole frame length, and
                                    // continue skips the one-byte step at the end of the pass,
                                    // which is meant only for passes that consumed nothing.
                                    Buff.NextByteStartSection(dl);
                                    continue;
                                }

                                // Type 0x02: a single fixed-layout frame that Razbor_AGv7_1Type2
                                // parses whole.
                                if (Buff.getByte(9) == 0x02)
                                {
                                    // Frames under 46 bytes are passed over with no ToDB call and
                                    // no acknowledgement.
                                    if (dl < 46)
                                    {
                                        Buff.NextByteStartSection(dl);
                                        continue;
                                    }

                                    // The whole frame, header included, is copied because
                                    // Razbor_AGv7_1Type2 reads the device number from byte 5 and
                                    // its fields from byte 19 on.
                                    byte[] tmp = new byte[dl];
                                    for (int i = 0; i < dl; i++)
                                        tmp[i] = Buff.getByte(i);

                                    ToDB(Razbor_AGv7_1Type2(tmp));

                                    AGv7SendConfirm(Buff.getByte(10));
                                    Buff.NextByteStartSection(dl);
                                    continue;
                                }

                                // Type 0x05: one page of a camera image.
                                if (Buff.getByte(9) == 0x05)
                                {
                                    byte[] tmp = new byte[dl];
                                    for (int i = 0; i < dl; i++)
                                        tmp[i] = Buff.getByte(i);

                                    // TCamServer reads its fields starting at offset 19 of the
                                    // frame.
                                    TCamServer CamServer = new TCamServer(tmp, 19);
                                    // A page at address 0 opens a new photo, named from the shot
                                    // number with a .jpg suffix and sized from the header. Every
                                    // page, the first included, is then appended.
                                    if (CamServer.page_addr == 0) ToNewPhoto(CamServer.time_32, CamServer.num_shot + ".jpg", (int)CamServer.size);
                                    // Page bytes start at offset 0x28 of the frame and are written
                                    // at page_addr.
                                    ToAppendPhoto(tmp, 0x28, (int)CamServer.page_size, (int)CamServer.page_addr);

                                    // Acknowledges with byte 10 of the frame copy, as the other
                                    // types do.
                                    AGv7SendConfirm(tmp[10]);
                                    Buff.NextByteStartSection(dl);
                                    continue;
                                }
                            }
                            else
                            {
                                // On checksum failure, if the header's device number equals imei,
                                // NextByteStartSection is given the frame length. Otherwise it is
                                // called with no length, and the 0x24 byte is treated as not
                                // starting a frame.
                                if (Buff.getLength() > 9)
                                {
                                    // tmp receives the header bytes that carry the device number,
                                    // read below as an unsigned value.
                                    byte[] tmp; Buff.getPaket(4, 5, out tmp);
                                    string tIMEI = ByteConverter.getUintFromLI(tmp, 0).ToString();
                                    if (tIMEI == imei)
                                        Buff.NextByteStartSection(dl);
                                    else
                                        Buff.NextByteStartSection();
                                }
                                else
                                    Buff.NextByteStartSection();
                            }
                        }
                        else if (dl > 19)
                            loop = 0;
                    }

                    //Телефоны
                    if (Buff.getLength() > 26 && Buff.getByte(0) == 0x23 && Buff.getByte(1) == 0x23 && Buff.getByte(7) == (byte)'@' && Buff.getByte(16) == (byte)'L')
                    {
                        // Text frame: bytes 17..24 are eight hex characters giving the payload
                        // length in bytes.
                        string s = "";
                        for (int i = 17; i <= 24; i++)
                        {
                            s += Convert.ToChar(Buff.getByte(i));
                        }
                        // Four bytes, because the length field is always eight hex characters.
                        byte[] b = new byte[4];
                        try
                        {
                            // A non-hex character throws; the frame cannot be measured, so the
                            // whole buffer is cleared and the call returns.
                            for (int i = 0; i < 4; i++)
                                b[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
                        }
                        catch
                        {
                            ToLog("Битые данные (длина)");
                            Buff.clear();
                            return 0;
                        }
                        // If the hex decodes to a length of 36, the frame spans 26 + 72 = 98
                        // buffered bytes.
                        int len2 = ByteConverter.getIntFromLI(b, 0);
                        // A negative length, meaning the top bit is set, cannot be used, so the
                        // buffer is discarded.
                        if (len2 < 0)
                        {
                            ToLog("Битые данные (длина)");
                            Buff.clear();
                            return 0;
                        }
                        // If the payload is not all buffered yet, the else branch sets loop to 0
                        // and waits for more input.
                        if (Buff.getLength() >= (long)len2 * 2 + 26)
                        {
                            // The inherited IMEI is set from the five characters at bytes 2..6.
                            // Razbor_AGv2 copies it into each packet, so it must be set before
                            // parsing.
                            IMEI = "";
                            for (int i = 2; i <= 6; i++)
                                IMEI += Convert.ToChar(Buff.getByte(i));

                            // dt receives the decoded payload, where each two hex characters from
                            // byte 26 on make one byte.
                            byte[] dt = new byte[len2];
                            string str = "";
                            System.Text.StringBuilder sb = new System.Text.StringBuilder(len2 * 2);

                            for (int i = 26; i < 26 + len2 * 2; i++)
                                sb.Append(Convert.ToChar(Buff.getByte(i)));
                            str = sb.ToString();

                            // A bad hex pair discards the whole buffer, not just this frame.
                            try
                            {
                                for (int i = 0; i < dt.Length; i++)
                                    dt[i] = Convert.ToByte(str.Substring(i * 2, 2), 16);
                            }
                            catch
                            {
                                ToLog("Битые данные");
                                Buff.clear();
                                return 0;
                            }
                            // Same grouping as type 0x00 but over 12-byte records: i2 is the group
                            // start in dt, and j is its record count.
                            int i2 = 0, j = 1;
                            while (i2 < len2 - 1)
                            {
                                // The candidate's byte 3 must lie before the last payload byte.
                                if (i2 + 3 + 12 * j < len2 - 1)
                                {
                                    // The key is bytes 0..2 plus the low two bits of byte 3, the
                                    // bits Razbor_AGv2_data turns into time, day and month.
                                    if (((dt[i2 + 3] & 0x03) == (dt[i2 + 3 + 12 * j] & 0x03)) &&
                                            dt[i2 + 2] == dt[i2 + 2 + 12 * j] &&
                                            dt[i2 + 1] == dt[i2 + 1 + 12 * j] &&
                                            dt[i2 + 0] == dt[i2 + 0 + 12 * j])
                                    {
                                        j++;
                                        continue;
                                    }
                                }
                                // Mini frame: three header bytes, then the grouped records;
                                // Razbor_AGv2 parses from offset 3 in 12-byte steps, so one record
                                // gives 15 bytes.
                                byte[] tmp = new byte[j * 12 + 3];

                                tmp[0] = 0x24; tmp[1] = 0xA2; tmp[2] = 0xA2;
                                for (int q = 3; q < 3 + j * 12; q++)
                                    tmp[q] = dt[q - 3 + i2];

                                ToDB(Razbor_AGv2(tmp));

                                // Skips the group; for len2 = 36 with no matching records, groups
                                // start at 0, 12 and 24.
                                i2 += j * 12;
                                j = 1;
                            }

                            // One plain acknowledgement covers the whole text frame.
                            AGv2SendConfirm();
                            // The consumed size is the 26-byte header plus two characters per
                            // payload byte.
                            Buff.NextByteStartSection(len2 + 26);
                        }
                        else
                            loop = 0;
                    }
                    // If the pass neither consumed bytes nor stopped to wait, the head byte
                    // matched no frame shape and is stepped over. Without this step, the loop
                    // would retest the same byte until loop ran out.
                    if (loop > 0 && Bufflen == Buff.getLength())
                        Buff.NextByteStartSection();
                }
            }
            catch (Exception ex)
            {
                // Any unexpected exception is logged and Buff is cleared, discarding every
                // buffered byte.
                ToLog("Ошибка обработки принятых данных", ex);
                Buff.clear();
                return 0;
            }

            // The return value is 0 on every path.
            return 0;
        }

        #region Отпрака ответов

        /// <summary>
        /// Sends the ASCII text "DATA ACCEPT=" followed by p in decimal and CR LF; for p = 7 that
        /// is 15 bytes. Failures are logged and not rethrown, so a send error does not stop frame
        /// processing.
        /// </summary>
        private void AGv7SendConfirm(byte p)
        {
            try
            {
                string ToSend = "DATA ACCEPT=" + p.ToString();

                byte[] tmp = new byte[ToSend.Length + 2];
                // Each character becomes its byte value; the text is all ASCII, so one character
                // gives one byte.
                for (int i = 0; i < ToSend.Length; i++)
                    tmp[i] = Convert.ToByte(ToSend[i]);

                tmp[ToSend.Length] = 0x0D;
                tmp[ToSend.Length + 1] = 0x0A;

                SendAnswer(tmp);
            }
            catch (Exception ex)
            {
                ToLog("AGv7SendConfirm error", ex);
            }
        }

        /// <summary>
        /// The same reply without a number, used on the text-frame path.
        /// </summary>
        private void AGv2SendConfirm()
        {
            try
            {
                string ToSend = "DATA ACCEPT";

                byte[] tmp = new byte[ToSend.Length + 2];
                for (int i = 0; i < ToSend.Length; i++)
                    tmp[i] = Convert.ToByte(ToSend[i]);

                tmp[ToSend.Length] = 0x0D;
                tmp[ToSend.Length + 1] = 0x0A;

                SendAnswer(tmp);
            }
            catch (Exception ex)
            {
                ToLog("AGv2SendConfirm error", ex);
            }
        }
        #endregion

        #region Разбор данных

        /// <summary>
        /// Builds one MTInfo from a mini frame made in ProcessData: the device number from bytes
        /// 3..6, then each 16-byte record from byte 7, fed by Razbor_AGv7_data into the same
        /// packet. On an exception the packet becomes null, and null is what ProcessData passes to
        /// ToDB.
        /// </summary>
        private MTInfo Razbor_AGv7(byte[] data, bool newProtocol)
        {
            MTInfo paket = new MTInfo();

            try
            {
                paket.IMEI = ByteConverter.getUintFromLI(data, 3).ToString();
                try
                {
                    int i = 7;
                    while (i < data.Length)
                    {
                        Razbor_AGv7_data(data, i, ref paket, newProtocol);
                        i += 16;
                    }
                }
                catch (Exception ex) { paket = null; ToLog("Razbor_AGv7 error 2", ex); }
            }
            catch (Exception ex) { paket = null; ToLog("Razbor_AGv7 error", ex); }

            return paket;
        }
        /// <summary>
        /// Decodes one 16-byte record at offset i into paket. The timestamp comes from bytes 0..3;
        /// then, depending on bit 7 of byte 3, either coordinates or an extended value whose kind
        /// byte 4 selects. Digital inputs from bytes 12 and 14 are added in both cases. Any
        /// exception is swallowed, leaving whatever was added up to that point.
        /// </summary>
        private void Razbor_AGv7_data(byte[] data, int i, ref MTInfo paket, bool newProtocol)
        {
            try
            {
                // A partial record at the end of the mini frame is ignored.
                if (i + 16 > data.Length)
                    return;

                data[i + 13] |= 0x01;
                data[i + 13] |= 0x02;

                // A record whose byte 15 does not match the checksum of bytes 0..14 adds nothing.
                if (data[i + 15] != CRC.CRC_1wire(data, i, 15))
                    return;

                //Дата
                try
                {
                    // If bit 6 of byte 3 is set, the record is skipped entirely.
                    if ((data[i + 3] & 0x40) > 0)
                        return;

                    // time32 is a 30-bit count of seconds, little-endian in bytes 0..3 with the
                    // top two bits of byte 3 masked off.
                    int time32 = (data[3 + i] & 0x3F) * 256 * 256 * 256 + data[2 + i] * 256 * 256 + data[1 + i] * 256 + data[0 + i];
                    int second = time32 % 60;
                    int minute = (time32 / 60) % 60;
                    int hour = (time32 / 3600) % 24;
                    // The calendar math assumes 31-day months and 12-month years counted from
                    // 2009: 2678400 = 31*86400 and 32140800 = 12*2678400. time32 = 32140800 gives
                    // 2010-01-01 00:00:00, and time32 = 4752000 (55 days) gives month 2, day 25.
                    int day = (time32 / 86400) % 31 + 1;
                    int month = (time32 / 2678400) % 12 + 1;
                    int year = time32 / 32140800 + 2009;
                    // An impossible date such as 31 February makes DateTime throw, and the catch
                    // stores DateTime.MinValue; dates more than 360 days from now get the same
                    // value.
                    paket.MTDate = new DateTime(year, month, day, hour, minute, second);
                    if (Math.Abs((DateTime.Now - paket.MTDate).TotalDays) > 360)
                    {
                        paket.MTDate = DateTime.MinValue;
                    }
                }
                catch
                {
                    paket.MTDate = DateTime.MinValue;
                }

                // Bit 7 of byte 3 clear: a position record.
                if ((data[i + 3] & 0x80) == 0)
                {
                    // Coordinates are taken only if bits 5..7 of byte 11 are non-zero; otherwise
                    // just sat = 0 is added.
                    if ((data[i + 11] >> 5 & 7) > 0)
                    {
                        // Latitude is 28 bits from bytes 4..7, stored as raw * 0.00005 / 60, so
                        // raw 66,000,000 becomes 55.0.
                        int lat = (data[i + 7] & 0x0F) * 256 * 256 * 256 + data[i + 6] * 256 * 256 + data[i + 5] * 256 + data[i + 4];
                        paket.addSensor("lat", ((double)lat * 0.00005) / 60);

                        // Longitude uses 29 bits from bytes 8..11 on the same scale.
                        int lon = (data[i + 11] & 0x1F) * 256 * 256 * 256 + data[i + 10] * 256 * 256 + data[i + 9] * 256 + data[i + 8];
                        paket.addSensor("lon", ((double)lon * 0.00005) / 60);

                        // sat is set to a fixed 5 when either coordinate is non-zero, and to 0 for
                        // a zero position.
                        if (lat == 0 && lon == 0)
                            paket.addSensor("sat", 0);
                        else
                            paket.addSensor("sat", 5);
                    }
                    else
                        paket.addSensor("sat", 0);
                }
                
                string di = "";
                // Byte 12 is written in binary and padded to eight characters, so di[7] is bit 0
                // and bit k becomes input di(k+1). For 0x05 the text is "00000101", giving di1 =
                // 1, di2 = 0, di3 = 1 and the rest 0.
                di = Convert.ToString(data[i + 12], 2);
                for (; di.Length < 8; )
                    di = "0" + di;

                for (int j = 7; j >= 0; j--)
                {
                    if (di[j] == '1')
                        paket.addSensor("di" + (8 - j), 1);
                    else
                        paket.addSensor("di" + (8 - j), 0);
                }

                // Bit 0 of byte 14 feeds both di9 and can_ign.
                if ((data[i + 14] & 0x01) > 0)
                {
                    paket.addSensor("di9", 1); paket.addSensor("can_ign", 1);
                }
                else
                {
                    paket.addSensor("di9", 0); paket.addSensor("can_ign", 0);
                }

                // Extended record: byte 4 selects the layout of bytes 5..11, and some layouts use
                // byte 8 as a flag or mode byte.
                if ((data[i + 3] & 128) == 128)
                {
                    int tmp = 0, tmp2 = 0;
                    string FC = "cnt", FC2 = "cnt";

                    // Counter names can become "freq" only when newProtocol is true: a mode of 3
                    // in bits 2-3 of byte 8 renames the first value, and one in bits 4-5 renames
                    // the second.
                    if (newProtocol)
                    {
                        //Возвращаем тип для двух старших битов:
                        int cntmode = (data[i + 8] & 0x0C) >> 2;
                        if (cntmode == 0x03)
                            FC = "freq";
                        cntmode = (data[i + 8] & 0x30) >> 4;
                        if (cntmode == 0x03)
                            FC2 = "freq";
                    }


                    switch (data[i + 4])
                    {
                        case 0x01:
                            // ai1 and ai2 are 10-bit values: byte 5 or byte 9 plus the low two
                            // bits of the byte after it.
                            tmp = (data[i + 6] & 0x03) * 256 + data[i + 5];
                            paket.addSensor("ai1", tmp * 0.0098);
                            tmp = (data[i + 10] & 0x03) * 256 + data[i + 9];
                            paket.addSensor("ai2", tmp * 0.0235);
                            // extpwr is 10 bits: the low nibble of byte 7 forms the upper four and
                            // the upper six bits of byte 6 the lower six. Devices numbered below
                            // 78650 use the smaller scale, so raw 400 gives 6.8 there and 14.0
                            // otherwise.
                            tmp = ((data[i + 7] & 0x0F) << 6) + ((data[i + 6] & 0xFC) >> 2);
                            if (Convert.ToUInt64(paket.IMEI) < 78650) //Для обратной совместимости                            
                                paket.addSensor("extpwr", tmp * 0.017);                                                       
                            else
                                paket.addSensor("extpwr", tmp * 0.035);                            
                            tmp = (data[i + 8]);
                            paket.addSensor("intpwr", tmp * 0.07);
                            break;

                        case 0x02:
                            // Counter pairs are two 24-bit values from bytes 5..7 and 9..11, with
                            // byte 8 left out; types 2, 3, 5 and 7 number them 1/2, 3/4, 5/6 and
                            // 7/8.
                            tmp = data[i + 7] * 256 * 256 + data[i + 6] * 256 + data[i + 5];
                            tmp2 = data[i + 11] * 256 * 256 + data[i + 10] * 256 + data[i + 9];
                            paket.addSensor(FC + "1", tmp);
                            paket.addSensor(FC2 + "2", tmp2);
                            break;
                        case 0x03:
                            tmp = data[i + 7] * 256 * 256 + data[i + 6] * 256 + data[i + 5];
                            tmp2 = data[i + 11] * 256 * 256 + data[i + 10] * 256 + data[i + 9];
                            paket.addSensor(FC + "3", tmp);
                            paket.addSensor(FC2 + "4", tmp2);
                            break;
                        case 0x05:
                            tmp = data[i + 7] * 256 * 256 + data[i + 6] * 256 + data[i + 5];
                            tmp2 = data[i + 11] * 256 * 256 + data[i + 10] * 256 + data[i + 9];
                            paket.addSensor(FC + "5", tmp);
                            paket.addSensor(FC2 + "6", tmp2);
                            break;
                        case 0x07:
                            tmp = data[i + 7] * 256 * 256 + data[i + 6] * 256 + data[i + 5];
                            tmp2 = data[i + 11] * 256 * 256 + data[i + 10] * 256 + data[i + 9];
                            paket.addSensor(FC + "7", tmp);
                            paket.addSensor(FC2 + "8", tmp2);
                            break;
                        case 0x06:
                            // The identifier is 48 bits from bytes 5, 6, 7, 9, 10 and 11, skipping
                            // byte 8, built in ulong so shifts past 31 bits do not wrap.
                            ulong rfid = ((ulong)data[i + 11] << 40) + ((ulong)data[i + 10] << 32) + ((ulong)data[i + 9] << 24) +
                                         ((ulong)data[i + 7] << 16) + ((ulong)data[i + 6] << 8) + data[i + 5];
                            paket.addSensor("rfid", rfid);
                            break;

                        case 0x04:
                            // Speed is 14 bits times 0.185, so raw 1000 gives 185.
                            tmp = (data[i + 6] & 0x3F) * 256 + data[i + 5];
                            paket.addSensor("speed", tmp * 0.185);
                            // Angle is 9 bits, byte 7 shifted left once plus bit 7 of byte 6, so
                            // it ranges 0..511.
                            tmp = (data[i + 7] << 1) + ((data[i + 6] & 0x80) >> 7);
                            paket.addSensor("angle", tmp);
                            // Altitude is the 15-bit whole part from bytes 9..10 plus byte 8 times
                            // 0.004; byte 10 = 0x01, byte 9 = 0x2C and byte 8 = 250 give 300 + 1.0
                            // = 301.
                            tmp = (data[i + 10] & 0x7F) * 256 + data[i + 9];
                            paket.addSensor("alt", tmp + data[i + 8] * 0.004);
                            // The satellite count comes from the low three bits of byte 7 and bit
                            // 7 of byte 6. It is not added over a sat of 0 already set by an
                            // earlier record of the same packet, and a zero count is not added.
                            tmp = ((data[i + 7] & 0x07) << 1) + ((data[i + 6] & 0x80) >> 7);
                            if (paket.Sensors["sat"] != null && (double)paket.Sensors["sat"] == 0) { }
                            else
                            {
                                if (tmp > 0)
                                    paket.addSensor("sat", (byte)tmp);
                            }
                            // hdop keeps bits 0 and 4..7 of byte 11.
                            paket.addSensor("hdop", data[i + 11] & 0xF1);
                            break;
                        case 0x08:
                            // Four 12-bit level values share bytes 5..7 and 9..11. The first is
                            // byte 5 plus the low nibble of byte 6, and the second is byte 7 plus
                            // the high nibble of byte 6; the other two follow the same pattern in
                            // bytes 9..11. Bits 0..3 of byte 8 say which of the four are present.
                            tmp = (data[i + 6] & 0x0F) * 256 + data[i + 5];
                            if ((data[i + 8] & 0x01) > 0)
                            {
                                paket.addSensor("lls1", tmp);
                            }
                            tmp = (data[i + 7] << 4) + ((data[i + 6] & 0xF0) >> 4);
                            if ((data[i + 8] & 0x02) > 0)
                            {
                                paket.addSensor("lls2", tmp);
                            }
                            tmp = (data[i + 10] & 0x0F) * 256 + data[i + 9];
                            if ((data[i + 8] & 0x04) > 0)
                            {
                                // lls3 alone is also left out when its value is zero.
                                if (tmp > 0)
                                    paket.addSensor("lls3", tmp);
                            }
                            tmp = (data[i + 11] << 4) + ((data[i + 10] & 0xF0) >> 4); ;
                            if ((data[i + 8] & 0x08) > 0)
                            {
                                paket.addSensor("lls4", tmp);
                            }
                            break;
                        case 0x09:
                            // Same packing as type 0x08, for levels 5..8.
                            tmp = (data[i + 6] & 0x0F) * 256 + data[i + 5];
                            if ((data[i + 8] & 0x01) > 0)
                            {
                                paket.addSensor("lls5", tmp);
                            }
                            tmp = (data[i + 7] << 4) + ((data[i + 6] & 0xF0) >> 4);
                            if ((data[i + 8] & 0x02) > 0)
                            {
                                paket.addSensor("lls6", tmp);
                            }
                            tmp = (data[i + 10] & 0x0F) * 256 + data[i + 9];
                            if ((data[i + 8] & 0x04) > 0)
                            {
                                paket.addSensor("lls7", tmp);
                            }
                            tmp = (data[i + 11] << 4) + ((data[i + 10] & 0xF0) >> 4); ;
                            if ((data[i + 8] & 0x08) > 0)
                            {
                                paket.addSensor("lls8", tmp);
                            }
                            break;

                        case 0x24:
                            // Temperatures use the same 12-bit packing scaled as raw/16 - 55, so
                            // raw 1280 gives 25.0 and raw 0 gives -55.
                            tmp = (data[i + 6] & 0x0F) * 256 + data[i + 5];
                            //temperature
                            paket.addSensor("therm1", (tmp / 16.0) - 55);
                            tmp = (data[i + 7] << 4) + ((data[i + 6] & 0xF0) >> 4);
                            paket.addSensor("therm2", (tmp / 16.0) - 55);
                            tmp = (data[i + 10] & 0x0F) * 256 + data[i + 9];
                            paket.addSensor("therm3", (tmp / 16.0) - 55);
                            tmp = (data[i + 11] << 4) + ((data[i + 10] & 0xF0) >> 4);
                            paket.addSensor("therm4", (tmp / 16.0) - 55);


                            // temppcb is byte 8 minus 100, so 125 gives 25.
                            paket.addSensor("temppcb", data[i + 8] - 100);
                            break;

                        case 0x25:
                            // Same layout as 0x24 for sensors 5..8, without temppcb.
                            tmp = (data[i + 6] & 0x0F) * 256 + data[i + 5];
                            //temperature
                            paket.addSensor("therm5", (tmp / 16.0) - 55);
                            tmp = (data[i + 7] << 4) + ((data[i + 6] & 0xF0) >> 4);
                            paket.addSensor("therm6", (tmp / 16.0) - 55);
                            tmp = (data[i + 10] & 0x0F) * 256 + data[i + 9];
                            paket.addSensor("therm7", (tmp / 16.0) - 55);
                            tmp = (data[i + 11] << 4) + ((data[i + 10] & 0xF0) >> 4);
                            paket.addSensor("therm8", (tmp / 16.0) - 55);
                            break;

                        case 0x0A:
                            // CAN speed is added only below 250; can_drt is added only when the
                            // 24-bit value is neither 0 nor all ones, and it is halved.
                            if (data[i + 5] < 250) paket.addSensor("can_speed", data[i + 5]);
                            paket.addSensor("can_gas", data[i + 7] * 0.4);
                            tmp = data[i + 11] * 256 * 256 + data[i + 10] * 256 + data[i + 9];
                            if (tmp > 0 && tmp < 0xFFFFFF)
                                paket.addSensor("can_drt", tmp / 2.0);
                            break;
                        case 0x0B:
                            // Six tank levels from bytes 5, 6, 7, 9, 10 and 11, each times 0.4, so
                            // 250 gives 100.
                            paket.addSensor("can_tank1", data[i + 5] * 0.4);
                            paket.addSensor("can_tank2", data[i + 6] * 0.4);
                            paket.addSensor("can_tank3", data[i + 7] * 0.4);
                            paket.addSensor("can_tank4", data[i + 9] * 0.4);
                            paket.addSensor("can_tank5", data[i + 10] * 0.4);
                            paket.addSensor("can_tank6", data[i + 11] * 0.4);
                            break;
                        case 0x0C:
                            // Engine speed is byte 5 times 32; the 24-bit counter is dropped when
                            // all ones (0xFFFFFF).
                            paket.addSensor("can_rpm", data[i + 5] * 32);
                            tmp = data[i + 11] * 256 * 256 + data[i + 10] * 256 + data[i + 9];
                            if (tmp < 0xFFFFFF)
                                paket.addSensor("can_mh", tmp * 0.05);
                            break;
                        case 0x0D:
                            // 255 in byte 5 is left out; other values are shifted by -40, so 130
                            // gives 90.
                            if (data[i + 5] < 255)
                                paket.addSensor("can_eng_temp", data[i + 5] - 40);
                            break;
                        case 0x0E:
                            // Distance is 32 bits from bytes 5, 6, 7 and 9; byte 9 is multiplied
                            // as long because a value of 128 or more shifted by 24 would overflow
                            // int. Raw 1,000,000 gives 5000.
                            long dist = data[i + 9] * 256L * 256L * 256L + data[i + 7] * 256 * 256 + data[i + 6] * 256 + data[i + 5];
                            paket.addSensor("can_dist", dist * 0.005);
                            break;
                    }
                }
            }
            catch (Exception) { }
        }

        //Старый протокол
        private MTInfo Razbor_AGv2(byte[] data)
        {
            // Builds one MTInfo from a text-frame mini frame. The device number is the inherited
            // IMEI set in ProcessData, and each 12-byte record from offset 3 is folded in by
            // Razbor_AGv2_data; an exception nulls the packet.
            MTInfo paket = new MTInfo();

            paket.IMEI = IMEI;
            try
            {
                try
                {
                    int i = 3;
                    while (i < data.Length)
                    {
                        Razbor_AGv2_data(data, i, ref paket);
                        i += 12;
                    }
                }
                catch (Exception ex) { paket = null; ToLog("Razbor_AGv2 error 2", ex); }
            }
            catch (Exception ex) { paket = null; ToLog("Razbor_AGv2 error", ex); }

            return paket;
        }
        /// <summary>
        /// Decodes one 12-byte record. Unlike the 16-byte layout, it has no checksum and carries no
        /// year, and bit 3 of byte 3 chooses between coordinates and an extended value.
        /// </summary>
        private void Razbor_AGv2_data(byte[] data, int i, ref MTInfo paket)
        {
            try
            {
                try
                {
                    // Records with bit 6 of byte 3 clear add nothing, the opposite test from the
                    // 16-byte record.
                    if ((data[i + 3] & 0x40) == 0)
                        return;                   

                    // Seconds of the day are 17 bits, bytes 0..1 plus bit 0 of byte 2, so 45296
                    // gives 12:34:56.
                    int time32 = (data[2 + i] & 0x01) * 256 * 256 + data[1 + i] * 256 + data[0 + i];
                    int s = time32 % 60;
                    int mm = (time32 / 60) % 60;
                    int h = (time32 / 3600) % 24;
                    // Day is five bits (the low two of byte 3 above the top three of byte 2), and
                    // month is four bits from bits 1..4 of byte 2. A day or month of 0, or a day
                    // past the month's end, makes DateTime throw, and MinValue is stored.
                    int d = ((data[3 + i] & 0x03) << 3) + ((data[2 + i] & 0xE0) >> 5);
                    int mn = (data[2 + i] & 0x1E) >> 1;
                    // The year is always the current year.
                    int y = DateTime.Now.Year;
                    paket.MTDate = new DateTime(y, mn, d, h, mm, s);
                    if (Math.Abs((DateTime.Now - paket.MTDate).TotalDays) > 360)
                    {
                        paket.MTDate = DateTime.MinValue;
                    }
                }
                catch
                {
                    paket.MTDate = DateTime.MinValue;
                }

                if ((data[i + 3] & 0x08) > 0)
                {
                    // Coordinates are 32-bit values with the low nibble of bytes 4 and 8 masked
                    // off, since those nibbles carry other data. The value divided by 10,000,000
                    // gives whole degrees, and the remainder is divided by 6,000,000; 553,000,000
                    // gives 55 + 3,000,000/6,000,000 = 55.5.
                    int itmp = data[i + 7] * 256 * 256 * 256 + data[i + 6] * 256 * 256 + data[i + 5] * 256 + (data[i + 4] & 0xF0);
                    int dgr = (int)(itmp / 10000000);
                    double lat = dgr + ((itmp - dgr * 10000000) / 6000000.0);
                    paket.addSensor("lat", lat);

                    itmp = data[i + 11] * 256 * 256 * 256 + data[i + 10] * 256 * 256 + data[i + 9] * 256 + (data[i + 8] & 0xF0);
                    dgr = (int)(itmp / 10000000);
                    double lon = dgr + ((itmp - dgr * 10000000) / 6000000.0);
                    paket.addSensor("lon", lon);

                    if (lat == 0 && lon == 0)
                        paket.addSensor("sat", 0);
                    else
                        paket.addSensor("sat", 5);
                }
                else
                    paket.addSensor("sat", 0);

                // di3..di6 come from the low nibble of byte 4 and di1, di2 from bits 5 and 4 of
                // byte 3, in every record.
                if ((data[i + 4] & 0x01) > 0) paket.addSensor("di3", 1); else paket.addSensor("di3", 0);
                if ((data[i + 4] & 0x02) > 0) paket.addSensor("di4", 1); else paket.addSensor("di4", 0);
                if ((data[i + 4] & 0x04) > 0) paket.addSensor("di5", 1); else paket.addSensor("di5", 0);
                if ((data[i + 4] & 0x08) > 0) paket.addSensor("di6", 1); else paket.addSensor("di6", 0);

                if ((data[i + 3] & 0x20) > 0) paket.addSensor("di1", 1); else paket.addSensor("di1", 0);
                if ((data[i + 3] & 0x10) > 0) paket.addSensor("di2", 1); else paket.addSensor("di2", 0);

                // Extended record when bit 3 of byte 3 is clear; byte 4 selects the layout, and
                // its low nibble was also just read as inputs.
                if ((data[i + 3] & 0x08) == 0)
                {
                    int tmp = 0, tmp2 = 0;
                    switch (data[i + 4])
                    {
                        case 0x01:
                            // Same 10-bit packing as the 16-byte layout, but with a single extpwr
                            // scale and no intpwr.
                            tmp = (data[i + 6] & 0x03) * 256 + data[i + 5];
                            paket.addSensor("ai1", tmp * 0.0098);
                            tmp = (data[i + 10] & 0x03) * 256 + data[i + 9];
                            paket.addSensor("ai2", tmp * 0.0235);
                            tmp = ((data[i + 7] & 0x0F) << 6) + ((data[i + 6] & 0xFC) >> 2);
                            paket.addSensor("extpwr", tmp * 0.017);
                            break;

                        case 0x02:
                            tmp = data[i + 7] * 256 * 256 + data[i + 6] * 256 + data[i + 5];
                            tmp2 = data[i + 11] * 256 * 256 + data[i + 10] * 256 + data[i + 9];
                            paket.addSensor("cnt1", tmp);
                            paket.addSensor("cnt2", tmp2);
                            break;
                        case 0x03:
                            tmp = data[i + 7] * 256 * 256 + data[i + 6] * 256 + data[i + 5];
                            tmp2 = data[i + 11] * 256 * 256 + data[i + 10] * 256 + data[i + 9];
                            paket.addSensor("cnt3", tmp);
                            paket.addSensor("cnt4", tmp2);
                            break;

                        case 0x06:
                            ulong rfid = ((ulong)data[i + 11] << 40) + ((ulong)data[i + 10] << 32) + ((ulong)data[i + 9] << 24) +
                                         ((ulong)data[i + 7] << 16) + ((ulong)data[i + 6] << 8) + data[i + 5];
                            paket.addSensor("rfid", rfid);
                            break;

                        case 0x04:
                            tmp = (data[i + 6] & 0x3F) * 256 + data[i + 5];
                            paket.addSensor("speed", tmp * 0.185);
                            tmp = (data[i + 7] << 1) + ((data[i + 6] & 0x80) >> 7);
                            paket.addSensor("angle", tmp);
                            // Altitude here is 12 bits with no fraction, and no satellite count or
                            // hdop is added.
                            tmp = (data[i + 10] & 0x0F) * 256 + data[i + 9];
                            paket.addSensor("alt", tmp);
                            break;
                        case 0x08:
                            // Level values here are 10-bit. lls1 is enabled by bit 4 of byte 7 and
                            // lls3 by bit 4 of byte 8, while lls2 and lls4 both depend on bit 5 of
                            // byte 8.
                            tmp = (data[i + 6] & 0x03) * 256 + data[i + 5];
                            if ((data[i + 7] & 0x10) > 0)
                            {
                                paket.addSensor("lls1", tmp);
                            }
                            tmp = ((data[i + 7] & 0x0F) << 6) + ((data[i + 6] & 0xFC) >> 2);
                            if ((data[i + 8] & 0x20) > 0)
                            {
                                paket.addSensor("lls2", tmp);
                            }
                            tmp = (data[i + 10] & 0x03) * 256 + data[i + 9];
                            if ((data[i + 8] & 0x10) > 0)
                            {
                                paket.addSensor("lls3", tmp);
                            }
                            tmp = ((data[i + 11] & 0x0F) << 6) + ((data[i + 10] & 0xFC) >> 2);
                            if ((data[i + 8] & 0x20) > 0)
                            {
                                paket.addSensor("lls4", tmp);
                            }
                            break;
                        case 0x09:
                            // Same layout for levels 5..8.
                            tmp = (data[i + 6] & 0x03) * 256 + data[i + 5];
                            if ((data[i + 7] & 0x10) > 0)
                            {
                                paket.addSensor("lls5", tmp);
                            }
                            tmp = ((data[i + 7] & 0x0F) << 6) + ((data[i + 6] & 0xFC) >> 2);
                            if ((data[i + 8] & 0x20) > 0)
                            {
                                paket.addSensor("lls6", tmp);
                            }
                            tmp = (data[i + 10] & 0x03) * 256 + data[i + 9];
                            if ((data[i + 8] & 0x10) > 0)
                            {
                                paket.addSensor("lls7", tmp);
                            }
                            tmp = ((data[i + 11] & 0x0F) << 6) + ((data[i + 10] & 0xFC) >> 2);
                            if ((data[i + 8] & 0x20) > 0)
                            {
                                paket.addSensor("lls8", tmp);
                            }
                            break;

                        case 0x0A:
                            if (data[i + 5] < 250) paket.addSensor("can_speed", data[i + 5]);
                            paket.addSensor("can_gas", data[i + 7] * 0.4);
                            tmp = data[i + 11] * 256 * 256 + data[i + 10] * 256 + data[i + 9];
                            if (tmp > 0 && tmp < 0xFFFFFF)
                                paket.addSensor("can_drt", tmp / 2.0);
                            break;
                        case 0x0B:
                            paket.addSensor("can_tank1", data[i + 5] * 0.4);
                            paket.addSensor("can_tank2", data[i + 6] * 0.4);
                            paket.addSensor("can_tank3", data[i + 7] * 0.4);
                            paket.addSensor("can_tank4", data[i + 9] * 0.4);
                            paket.addSensor("can_tank5", data[i + 10] * 0.4);
                            paket.addSensor("can_tank6", data[i + 11] * 0.4);
                            break;
                        case 0x0C:
                            paket.addSensor("can_rpm", data[i + 5] * 32);
                            tmp = data[i + 11] * 256 * 256 + data[i + 10] * 256 + data[i + 9];
                            if (tmp < 0xFFFFFF)
                                paket.addSensor("can_mh", tmp * 0.05);
                            break;
                        case 0x0D:
                            if (data[i + 5] < 255)
                                paket.addSensor("can_eng_temp", data[i + 5] - 40);
                            break;
                        case 0x0E:
                            long dist = data[i + 9] * 256L * 256L * 256L + data[i + 7] * 256 * 256 + data[i + 6] * 256 + data[i + 5];
                            paket.addSensor("can_dist", dist * 0.005);
                            break;

                        case 0x24:
                            tmp = (data[i + 6] & 0x0F) * 256 + data[i + 5];
                            //temperature
                            paket.addSensor("therm1", (tmp / 16.0) - 55);
                            tmp = (data[i + 7] << 4) + ((data[i + 6] & 0xF0) >> 4);
                            paket.addSensor("therm2", (tmp / 16.0) - 55);
                            tmp = (data[i + 10] & 0x0F) * 256 + data[i + 9];
                            paket.addSensor("therm3", (tmp / 16.0) - 55);
                            tmp = (data[i + 11] << 4) + ((data[i + 10] & 0xF0) >> 4);
                            paket.addSensor("therm4", (tmp / 16.0) - 55);


                            paket.addSensor("temppcb", data[i + 8] - 100);
                            break;

                        case 0x25:
                            tmp = (data[i + 6] & 0x0F) * 256 + data[i + 5];
                            //temperature
                            paket.addSensor("therm5", (tmp / 16.0) - 55);
                            tmp = (data[i + 7] << 4) + ((data[i + 6] & 0xF0) >> 4);
                            paket.addSensor("therm6", (tmp / 16.0) - 55);
                            tmp = (data[i + 10] & 0x0F) * 256 + data[i + 9];
                            paket.addSensor("therm7", (tmp / 16.0) - 55);
                            tmp = (data[i + 11] << 4) + ((data[i + 10] & 0xF0) >> 4);
                            paket.addSensor("therm8", (tmp / 16.0) - 55);
                            break;

                        // Types 0x05 and 0x07 add nothing in this layout.
                        case 0x05:
                        case 0x07:
                            break;
                    }
                }
            }
            catch (Exception) { }
        }

        //v1.1 Type 2
        private MTInfo Razbor_AGv7_1Type2(byte[] data)
        {
            // Parses a whole type-0x02 frame into one MTInfo: the device number from bytes 5..8,
            // then one fixed record whose fields start at byte 19, with i = 1 as the shift. Unlike
            // Razbor_AGv7_data, there is no per-record checksum and no extended-value branch, and
            // speed, angle, altitude, hdop and distance are added every time.
            MTInfo paket = new MTInfo();

            try
            {
                paket.IMEI = ByteConverter.getUintFromLI(data, 5).ToString();

                int i = 1;
                try
                {
                    // If bit 6 of byte 22 is set, the method returns null in place of a packet.
                    if ((data[i + 0x15] & 0x40) > 0)
                        return null;

                    // The timestamp comes from bytes 19..22, with the same 31-day-month arithmetic
                    // as the 16-byte record.
                    int time32 = (data[21 + i] & 0x3F) * 256 * 256 * 256 + data[20 + i] * 256 * 256 + data[19 + i] * 256 + data[18 + i];
                    int second = time32 % 60;
                    int minute = (time32 / 60) % 60;
                    int hour = (time32 / 3600) % 24;
                    int day = (time32 / 86400) % 31 + 1;
                    int month = (time32 / 2678400) % 12 + 1;
                    int year = time32 / 32140800 + 2009;
                    paket.MTDate = new DateTime(year, month, day, hour, minute, second);
                    if (Math.Abs((DateTime.Now - paket.MTDate).TotalDays) > 360)
                    {
                        paket.MTDate = DateTime.MinValue;
                    }
                }
                catch
                {
                    paket.MTDate = DateTime.MinValue;
                }

                // If bit 7 of byte 22 is clear, the position fields at bytes 23..30 are read on
                // the same scale as the 16-byte record.
                if ((data[i + 0x15] & 0x80) == 0)
                {
                    if ((data[29 + i] >> 5 & 7) > 0)
                    {
                        int lat = (data[25 + i] & 0x0F) * 256 * 256 * 256 + data[24 + i] * 256 * 256 + data[23 + i] * 256 + data[22 + i];
                        paket.addSensor("lat", ((double)lat * 0.00005) / 60);

                        int lon = (data[29 + i] & 0x1F) * 256 * 256 * 256 + data[28 + i] * 256 * 256 + data[27 + i] * 256 + data[26 + i];
                        paket.addSensor("lon", ((double)lon * 0.00005) / 60);

                        // Here sat takes the count sent in byte 42 instead of a fixed value.
                        if (lat == 0 && lon == 0) paket.addSensor("sat", 0); else
                        paket.addSensor("sat", data[41 + i]);
                    }
                    else
                        paket.addSensor("sat", 0);
                }

                string di = "";
                // Inputs di1..di8 come from byte 31, with bit 0 mapped to di1.
                di = Convert.ToString(data[30 + i], 2);
                for (; di.Length < 8; )
                    di = "0" + di;

                for (int j = 7; j >= 0; j--)
                {
                    if (di[j] == '1')
                        paket.addSensor("di" + (8 - j), 1);
                    else
                        paket.addSensor("di" + (8 - j), 0);
                }

                // Bit 0 of byte 33 sets both di9 and can_ign.
                if ((data[32 + i] & 0x01) > 0)
                {
                    paket.addSensor("di9", 1); paket.addSensor("can_ign", 1);
                }
                else
                {
                    paket.addSensor("di9", 0); paket.addSensor("can_ign", 0);
                }

                paket.addSensor("hdop", data[34 + i]);
                paket.addSensor("speed", ((data[36 + i] & 0x3F) * 256 + data[35 + i]) * 0.185);
                paket.addSensor("angle", (data[37 + i] << 1) + ((data[36 + i] & 0x80) >> 7));
                // Altitude is the 16-bit whole part from bytes 40..41 plus byte 39 * 0.004.
                paket.addSensor("alt", data[40 + i] * 256 + data[39 + i] + data[38 + i] * 0.004);

                // Distance is 32 bits from bytes 43..46, computed in long, times 0.005.
                long tmp = data[45 + i] * 256L * 256L * 256L + data[44 + i] * 256 * 256 + data[43 + i] * 256 + data[42 + i];
                paket.addSensor("can_dist", tmp * 0.005);
            }
            catch (Exception ex) { paket = null; ToLog("Razbor_AGv7_1Type2 error", ex); }

            return paket;
        }
        #endregion

        //устарела
        private void ToSave(byte[] data, int len)
        {
            // Appends one line per call to a daily text file beside the running assembly, holding
            // the time, this object's hash code as eight hex digits and the first len bytes as hex
            // pairs. Any I/O error is ignored.
            try
            {
                string Fname = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +
                        System.IO.Path.DirectorySeparatorChar + "ag_log-" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
                string ToWright = "";
                for (int i = 0; i < len; i++)
                    ToWright += data[i].ToString("X2");
                string ToWright2 = "[" + DateTime.Now.ToString("HH:mm:ss") + "]";
                ToWright2 += "[" + GetHashCode().ToString("X2").PadLeft(8, '0') + "] " + ToWright;

                System.IO.File.AppendAllText(Fname, ToWright2 + Environment.NewLine);
            }
            catch (Exception) { }
        }
    }
}
