/*
 * Decodes a binary tracker protocol whose frames begin 0xAA 0x01, followed by a two-byte length,
 * low byte first, and a tag stream from byte 4 onward. checkProtocol recognises the first frame
 * and takes the identifier from it. ProcessData gathers bytes in Buff, cuts out each complete
 * frame, passes it to Razbor_STATT, stores dated records through ToDB, and acknowledges every
 * frame with a text line. Razbor_STATT opens a new position record at each tag 7 and fills it from
 * the tags that follow.
 */
using System;

namespace IxmeTec
{
    public class STATT : Tworker
    {

        public STATT()
            : base()
        {
            Name = "STATT";
            proto_pref = "statt";
        }

        /// <summary>
        /// Returns a fresh instance for a new connection, with its own name and prefix.
        /// </summary>
        public override Tworker getNew()
        {
            return new STATT();
        }

        /// <summary>
        /// Requires at least 9 bytes with 0xAA, 0x01 and tag 1 at byte 4, plus the whole frame the
        /// length promises. The identifier is the 15-character text when tag 2 follows, otherwise
        /// the number after tag 1.
        /// </summary>
        public override bool checkProtocol(byte[] data, int len, out String _IMEI)
        {
            _IMEI = "";
            if ((len >= 9) && (data[0] == 0xAA) && (data[1] == 0x01) && (data[4] == 0x01))
            {
                // The frame is 4 bytes plus this length, so 0x15 0x00 means 21 + 4 = 25 bytes.
                int dataLen = data[2] + data[3] * 256;
                if (len >= dataLen + 4)
                {
                    uint IMEIn = FM.Digy.ByteConverter.getUintFromLI(data, 5);
                    // Tag 2 at byte 9 with a zero byte after it means bytes 11 to 25 hold 15 ASCII
                    // characters.
                    if ((len >= 26) && (data[9] == 0x02) && (data[10] == 0x00))
                    {
                        for (int i = 11; i < 26; i++) _IMEI += ((char)data[i]).ToString();
                        IMEI = _IMEI;
                        return true;
                    }
                    else
                    {
                        // Otherwise the 32-bit number after tag 1 is used in decimal, so bytes 39
                        // 30 00 00 give "12345".
                        _IMEI = IMEIn.ToString();
                        IMEI = _IMEI;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Appends the received bytes to Buff and handles every complete frame it can reach, at
        /// most len loop passes per call; incomplete frames wait for the next call. The result is
        /// always 0.
        /// </summary>
        public override int ProcessData(byte[] data, int len)
        {
            Buff.add(data, 0, len);
            int limit = len;

            try  
            {
                while ((Buff.BuffHaveData()) && (limit>0))
                {
                    limit --;
                    // The header must match before the length is trusted. Otherwise the buffer
                    // moves on one byte to find the next frame; fewer than 9 bytes wait for more.
                    if ((Buff.getLength() >= 9) && (Buff.getByte(0) == 0xAA) && (Buff.getByte(1) == 0x01) && (Buff.getByte(4) == 0x01))
                    {
                        // Same length rule as checkProtocol; a shorter buffer stops the loop so
                        // more bytes can arrive.
                        int dataLen = Buff.getByte(2) + Buff.getByte(3) * 256;
                        if (Buff.getLength() >= dataLen + 4)
                        {
                            byte[] packet;
                            // packet holds the whole frame, dataLen + 4 bytes, and Razbor_STATT
                            // walks all of it.
                            Buff.getPaket(dataLen + 4, out packet);
                            MTInfo MT = Razbor_STATT(packet);
                            // Earlier records of the frame are stored inside Razbor_STATT; only
                            // the last one is stored here, and only if it has a timestamp.
                            if (MT != null && MT.MTDate > DateTime.MinValue) ToDB(MT);

                            // The acknowledgement is sent for every complete frame, even when
                            // parsing returned null.
                            STATTSendConfirm();
                            Buff.NextByteStartSection(dataLen + 4);
                        }
                        else limit = 0;
                    }
                    else if (Buff.getLength() >= 9)
                        Buff.NextByteStartSection();
                    else limit = 0;
                }
            }
            catch (Exception error)
            {
                ToLog("Ошибка обработки принятых данных", error);
                Buff.clear();
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Sends the ASCII text "TCP OK" followed by CR and LF, eight bytes in all; send failures
        /// are only logged.
        /// </summary>
        void STATTSendConfirm()
        {
            try
            {
                string kom = "TCP OK";
                byte[] temp = new byte[kom.Length + 2];
                for (int i = 0; i < kom.Length; i++) temp[i] = Convert.ToByte(kom[i]);
                temp[kom.Length] = 0x0D;
                temp[kom.Length+1] = 0x0A;
                SendAnswer(temp);
            }
            catch (Exception error)
            {
                ToLog("STATTSendConfirm error", error);
            }
        }

        /// <summary>
        /// Walks the tag stream from byte 4 to the end of the frame and returns its last record.
        /// Any exception, including an invalid packed date, returns null. Records already passed to
        /// ToDB stay stored.
        /// </summary>
        MTInfo Razbor_STATT(byte[] data)
        {
            MTInfo MT = new MTInfo();
            MT.IMEI = IMEI;
            try
            {
                int i = 4;
                while (i < data.Length)
                {
                    switch (data[i++])
                    {
                        case 1:
                             i += 4;
                             break;
                        case 2:
                             // A zero first byte means the next 15 bytes are the identifier text.
                             // The IMEI field is then set from the record either way, and 16 bytes
                             // are consumed.
                             if (data[i] == 0)
                             {
                                MT.IMEI = "";
                                for (int j = 1; j < 16; j++) MT.IMEI += Convert.ToChar(data[j + i]);
                             }
                             IMEI = MT.IMEI;
                             i += 16;
                             break;
                        case 3:
                             i += 8;
                             break;
                        case 7:
                            // Each tag 7 is a new position: a record that already has a timestamp
                            // is stored and replaced before this one is filled.
                            if ((MT != null) && (MT.MTDate > DateTime.MinValue))
                            {
                                ToDB(MT);
                                MT = new MTInfo();
                                MT.IMEI = IMEI;
                            }
                            // Bit 7 of the fifth byte marks a valid fix, and bits 3 to 6 then hold
                            // the satellite count; otherwise the count is recorded as 0.
                            if ((data[i+4] & 0x80) > 0)
                                MT.addSensor("sat", (double)((data[i + 4] >> 3) & 0x0F));
                            else
                                MT.addSensor("sat", 0);
                            // The date and time are bit-packed over five bytes: seconds in bits 0
                            // to 5 of the first byte, with minute, hour, day, month and year each
                            // made of bits split across neighbouring bytes.
                            int day = (data[i + 2] >> 1) & 0x1f;
                            int month = (((int)data[i + 2] >> 6) & 0x03) + ((data[i + 3] & 0x03) << 2);
                            int year =(((int)data[i + 3] >> 2) & 0x3f) + ((data[i + 4] & 0x01) <<6);
                            // A two-digit year below 90 is taken as 2000s, otherwise 1900s, so 5
                            // gives 2005 and 95 gives 1995.
                            if (year < 90) year += 2000;
                            else year += 1900;
                            int hour = (((int)data[i + 1] >> 4) & 0x0f) + ((data[i+2] & 0x01) <<4);
                            int minute = (((int)data[i] >> 6) & 0x03) + ((data[i + 1] & 0x0f) << 2);
                            int second = ((int)data[i] & 0x3F);
                            MT.MTDate = new DateTime(year, month, day, hour, minute, second);
                            // Longitude and latitude are 28-bit values, each sharing byte 11 (one
                            // nibble each), divided by 600000, so 33000000 becomes 55.0.
                            int val = data[i + 8] + (data[i + 9] << 8) + (data[i + 10] << 16) + ((data[i + 11] & 0xf) << 24);
                            int val1 = data[i + 5] + (data[i + 6] << 8) + (data[i + 7] << 16) + ((((data[i + 11] >> 4) & 0x0F)) << 24);
                            MT.addSensor("lon", val / 600000.0 );
                            MT.addSensor("lat", val1 / 600000.0 );
                            val = data[i + 13] + ((data[i + 14] & 0x0F) << 8);
                            // 12-bit value in tenths, scaled by 1.852; 540 becomes 100.008.
                            MT.addSensor("speed", val * 1.852 / 10.0 );
                            val = data[i + 12] + ((((int)data[i + 14] >> 4) & 0x0F) << 8);
                            MT.addSensor("angle", val );
                            // Distance is an unsigned 32-bit value after the other fields; this
                            // tag consumes 19 bytes in all.
                            MT.addSensor("dist", (double)FM.Digy.ByteConverter.getUintFromLI(data, i + 15));
                            
                            i += 19;
                            break;
                        case 8:
                            // Inputs and outputs come from fixed bits of two bytes. Tag 9 reads
                            // the same bits but consumes four bytes.
                            MT.addSensor("di1", (double)FM.Digy.ByteConverter.getBit(data[i],1));
                            MT.addSensor("di2", (double)FM.Digy.ByteConverter.getBit(data[i], 2));
                            MT.addSensor("di4", (double)FM.Digy.ByteConverter.getBit(data[i], 7));
                            MT.addSensor("di3", (double)FM.Digy.ByteConverter.getBit(data[i+1], 7));
                            MT.addSensor("do1", (double)FM.Digy.ByteConverter.getBit(data[i+1], 5));
                            MT.addSensor("do2", (double)FM.Digy.ByteConverter.getBit(data[i+1], 6));
                            i += 2;
                            break;
                        case 9:
                            MT.addSensor("di1", (double)FM.Digy.ByteConverter.getBit(data[i], 1));
                            MT.addSensor("di2", (double)FM.Digy.ByteConverter.getBit(data[i], 2));
                            MT.addSensor("di4", (double)FM.Digy.ByteConverter.getBit(data[i], 7));
                            MT.addSensor("di3", (double)FM.Digy.ByteConverter.getBit(data[i + 1], 7));
                            MT.addSensor("do1", (double)FM.Digy.ByteConverter.getBit(data[i + 1], 5));
                            MT.addSensor("do2", (double)FM.Digy.ByteConverter.getBit(data[i + 1], 6));
                            i += 4;
                            break;
                        case 10:
                            // Four 12-bit values are packed into six bytes. Bytes 0x34 0x12 0x5A
                            // give ai1 = 0x12 + (0xA << 8) = 2578 and ai2 = 0x34 + (0x5 << 8) =
                            // 1332.
                            MT.addSensor("ai1", (double)(data[i + 1] + ((data[i + 2] & 0x0f) << 8)) );
                            MT.addSensor("ai2", (double)(data[i] + ((((int)data[i + 2] >> 4) & 0x0f) << 8)) );
                            MT.addSensor("ai3", (double)(data[i + 4] + ((data[i + 5] & 0x0f) << 8)) );
                            MT.addSensor("ai4", (double)(data[i + 3] + ((((int)data[i + 5] >> 4) & 0x0f ) << 8)) );
                            i += 6;
                            break;
                        case 11:
                            MT.addSensor("ai5", FM.Digy.ByteConverter.getUshortFromLI(data, i));
                            MT.addSensor("ai6", FM.Digy.ByteConverter.getUshortFromLI(data, i + 2));
                            i += 4;
                            break;
                        case 17:
                            // Variable length: a 16-bit length one byte in, after which the whole
                            // block is skipped; a length of 10 skips 13 bytes.
                            int len = FM.Digy.ByteConverter.getUshortFromLI(data, i + 1);
                            i += len + 3;
                            break;
                        case 18:
                            // Tag 18 skips 11 bytes, while tag 19 and unlisted tags skip one.
                            i += 11;
                            break;
                        case 19:
                            i++;
                            break;
                        default:
                            i ++;
                            break;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            return MT;
        }

    }
}
