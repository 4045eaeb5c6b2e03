/*
 * Decodes and encodes Teltonika FM4 traffic for a Tworker connection. ProcessData appends incoming
 * bytes to the inherited Buff. It consumes a 17-byte IMEI handshake, answering 0x01, or a
 * CRC-checked AVL frame. Codec 0x08 frames are split into records for Razbor_FM4 and codec 0x07
 * frames into records for Razbor_GH12; the resulting MTInfo objects go to ToDB oldest first, and
 * the frame is answered with its record count. For sending, getFirstMessage builds the handshake
 * and getMessage builds a codec 0x08 frame, using fillIO to size the IO values. getMessage stores
 * its record count in NumberSendedData, which checkMessageAnswer compares with the peer's reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FM.Digy;

namespace IxmeTec
{
    /// <summary>
    /// Класс обеспечивает декодирование и кодирование данных протокола Teltonika FM4
    /// </summary>
    public class FM4 : Tworker
    {
        /// <summary>
        /// Record count of the last frame built by getMessage. checkMessageAnswer accepts a reply
        /// whose fourth byte equals it.
        /// </summary>
        private byte NumberSendedData = 0;
        public FM4()
        {
            Name = "Teltonika-FM4";
        }

        /// <summary>
        /// Returns a separate FM4 object, so its IMEI and NumberSendedData start fresh and are not
        /// shared with this one.
        /// </summary>
        public override Tworker getNew()
        {
            return new FM4();
        }

        /// <summary>
        /// Recognises the opening handshake: bytes 0 and 1 are 0x00 0x0F, then 15 ASCII digits at
        /// indexes 2..16. Any non-digit returns false at once, leaving _IMEI with the digits read
        /// before it. Fewer than 17 bytes or another prefix returns false with _IMEI empty.
        /// </summary>
        public override bool checkProtocol(byte[] data, int len, out string _IMEI)
        {
            _IMEI = "";
            if (len >= 17 && data[0] == 0 && data[1] == 0x0f)
            {
                for (int i = 2; i <= 16; i++)
                {
                    if (data[i] < 0x30 || data[i] > 0x39) return false;
                    _IMEI += (char)data[i];
                }
                // Only a fully valid handshake updates the instance IMEI, which both decoders copy
                // into every record they build.
                this.IMEI = _IMEI;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Consumes as many complete messages as Buff holds and leaves partial data for the next
        /// call. Every path returns 0. An exception is logged and empties the buffer.
        /// </summary>
        public override int ProcessData(byte[] data, int len)
        {
            Buff.add(data, 0, len);
            // nCount caps the loop at one pass per received byte. Each pass consumes a frame, drops
            // one byte or stops to wait for more, so a buffer that never forms a valid frame cannot
            // loop forever.
            int nCount = len;
            try
            {
                while (Buff.BuffHaveData() && nCount > 0)
                {
                    nCount--;
                    // Handshake: 0x00 0x0F plus 15 IMEI bytes. Unlike checkProtocol, the
                    // characters are not checked to be digits here. The device gets the single
                    // byte 0x01 and the 17 bytes are dropped. There is no else, so the same pass
                    // goes on to test whatever follows for a data frame.
                    if (Buff.getLength() >= 17 && Buff.getByte(0) == 0 && Buff.getByte(1) == 0x0f)
                    {
                        IMEI = "";
                        for (int i = 2; i <= 16; i++)
                        {
                            IMEI += (char)Buff.getByte(i);
                        }

                        SendAnswer(new byte[] { 0x01 });
                        Buff.NextByteStartSection(17);

                    }

                    // AVL frame: four zero bytes, a length field, the data from offset 8 (codec
                    // byte, record count, records, count again), then four CRC bytes. The whole
                    // frame takes dataLen + 12 bytes.
                    if (Buff.getLength() > 15 && Buff.getByte(0) == 0 && Buff.getByte(1) == 0 && Buff.getByte(2) == 0 && Buff.getByte(3) == 0)
                    {
                        // Only bytes 5..7 of the four-byte length field are read, as a 24-bit
                        // big-endian number; byte 4 is not used. Example: 00 00 01 2C gives 300.
                        int dataLen = Buff.getByte(5) * 256 * 256 + Buff.getByte(6) * 256 + Buff.getByte(7);
                        // Returning here keeps the incomplete frame in Buff until more bytes
                        // arrive.
                        if (Buff.getLength() < dataLen + 8 + 4) return 0;

                        // The received CRC is the last two bytes of the four-byte CRC field. It is
                        // compared with CRC_16_ModbusTeltonika over the dataLen bytes starting at
                        // offset 8.
                        int crcEnd = Buff[dataLen + 8 + 2] * 256 + Buff[dataLen + 8 + 3];
                        int crcEvaluated = CRC.CRC_16_ModbusTeltonika(Buff, 8, dataLen);
                        if (crcEnd != crcEvaluated)
                        {
                            // On a mismatch the whole buffer is discarded, including any bytes
                            // after this frame, and nothing is acknowledged.
                            Buff.clear();
                            return 0;
                        }

                        // Codec 0x08: byte 9 is the record count and the first record starts at
                        // offset 10.
                        if (Buff.getLength() > 15 && Buff.getByte(8) == 0x08)
                        {
                            if (dataLen <= Buff.getLength())
                            {
                                byte mnt = Buff.getByte(9);

                                List<MTInfo> pakets = new List<MTInfo>();
                                // SmBeginIndex is how far the current record's base lies past
                                // offset 9. The base is the byte just before the record, so offset
                                // 27 from it is the count byte of the 1-byte IO group, as
                                // Razbor_FM4 expects.
                                int SmBeginIndex = 0;
                                for (int i = 1; i <= mnt; i++)
                                {
                                    // From base+1 a record holds an 8-byte timestamp, a priority
                                    // byte, 15 GPS bytes, two more header bytes, then four IO
                                    // groups. Each group is led by a count byte and holds entries
                                    // of an ID plus 1, 2, 4 or 8 value bytes. The multipliers 2,
                                    // 3, 5 and 9 below are those entry sizes.
                                    int startIndex = 27;
                                    int count1B = Buff.getByte(9 + SmBeginIndex + startIndex);
                                    // A count byte of 0xFF stops the record loop for this frame.
                                    // Records already decoded are still stored, and the frame is
                                    // still confirmed with mnt.
                                    if (count1B == 0xff) break;
                                    if (count1B > 0) count1B *= 2;
                                    startIndex = startIndex + count1B + 1;

                                    int count2B = Buff.getByte(9 + SmBeginIndex + startIndex);
                                    if (count2B == 0xff) break;
                                    if (count2B > 0) count2B *= 3;
                                    startIndex = startIndex + count2B + 1;
                                    int count4B = Buff.getByte(9 + SmBeginIndex + startIndex);
                                    if (count4B == 0xff) break;
                                    if (count4B > 0) count4B *= 5;
                                    startIndex = startIndex + count4B + 1;

                                    int count8B = Buff.getByte(9 + SmBeginIndex + startIndex);
                                    if (count8B == 0xff) break;
                                    if (count8B > 0) count8B *= 9;

                                    // startIndex now points at the record's last byte, counted
                                    // from the base. Example: group counts 2, 1, 0, 0 give 27+4+1
                                    // = 32, then 32+3+1 = 36, then 37, then 37. The record spans
                                    // 37 bytes and getPaket is asked for 38 bytes from the base.
                                    startIndex += (count8B);

                                    byte[] fullPaket;
                                    // The copy starts one byte early so its indexes match
                                    // Razbor_FM4, with the timestamp from index 1. Index 0 holds
                                    // the preceding byte and is overwritten with the codec number
                                    // below.
                                    Buff.getPaket(startIndex+1, 9 + SmBeginIndex, out fullPaket);

                                    // The next record's base is this record's last byte.
                                    SmBeginIndex += startIndex;

                                    fullPaket[0] = 0x08;
                                    MTInfo p = Razbor_FM4(fullPaket);
                                    // A null result, from a bad timestamp or a record running past
                                    // the copy, is left out. The frame is still confirmed with the
                                    // count from byte 9.
                                    if (p != null) pakets.Add(p);
                                }
                                ReversePaketsAnd2DB(pakets);
                                // Drops the whole frame: 4 zero bytes, 4 length bytes, dataLen
                                // data bytes and 4 CRC bytes.
                                Buff.NextByteStartSection(dataLen + 12);
                                // The acknowledgement goes out only after the records have been
                                // handed to ReversePaketsAnd2DB.
                                FM4SendConfirm(mnt);
                            }
                            else
                            {
                                nCount = 0;
                            }

                            
                        }
                        else if (Buff.getLength() > 15 && Buff.getByte(8) == 0x07)
                        {
                            if (dataLen <= Buff.getLength())
                            {
                                byte mnt = Buff.getByte(9);
                                List<MTInfo> pakets = new List<MTInfo>();

                                int SmBeginIndex = 0;
                                for (int i = 1; i <= mnt; i++)
                                {
                                    
                                    // From the base, bytes 1..4 hold timestamp and priority, and
                                    // byte 5 is the flag byte. Its bits 0x01, 0x02, 0x04 and 0x08
                                    // announce a GPS block and the 1-, 2- and 4-byte IO groups.
                                    // startIndex always points at the last byte consumed so far.
                                    int startIndex = 5;
                                    int count1B = Buff.getByte(9 + SmBeginIndex + startIndex);
                                    // The GPS block starts with a mask byte, and each mask bit
                                    // adds one field's size: 8 for latitude and longitude, 2 for
                                    // altitude, 1 each for angle, speed and satellites, 4 for LAC
                                    // and cell, 1 for signal, 4 for operator. Example: mask 0x0F
                                    // adds 8+2+1+1, so startIndex goes from 6 to 18.
                                    if ((count1B & 0x01) > 0)
                                    {
                                        startIndex++;
                                        int SystemFlag = Buff.getByte(9 + SmBeginIndex + startIndex);
                                        if ((SystemFlag & 0x01) > 0) startIndex += 8;
                                        if ((SystemFlag & 0x02) > 0) startIndex += 2;
                                        if ((SystemFlag & 0x04) > 0) startIndex += 1;
                                        if ((SystemFlag & 0x08) > 0) startIndex += 1;
                                        if ((SystemFlag & 0x10) > 0) startIndex += 1;
                                        if ((SystemFlag & 0x20) > 0) startIndex += 4;
                                        if ((SystemFlag & 0x40) > 0) startIndex += 1;
                                        if ((SystemFlag & 0x80) > 0) startIndex += 4;

                                    }
                                    // Each IO group's count byte sits right after startIndex. For
                                    // example, 3 entries in the 1-byte group move startIndex by
                                    // 3*2+1 = 7.
                                    if ((count1B & 0x02) > 0)
                                    {
                                        int count = Buff.getByte(9 + SmBeginIndex + startIndex+1);
                                        if (count > 0) count *= 2;
                                        startIndex = startIndex + count + 1;
                                    }
                                    if ((count1B & 0x04) > 0)
                                    {
                                        int count = Buff.getByte(9 + SmBeginIndex + startIndex + 1);
                                        if (count > 0) count *= 3;
                                        startIndex = startIndex + count + 1;
                                    }

                                    if ((count1B & 0x08) > 0)
                                    {
                                        int count = Buff.getByte(9 + SmBeginIndex + startIndex + 1);
                                        if (count > 0) count *= 5;
                                        startIndex = startIndex + count + 1;
                                    }
                                    byte[] fullPaket;
                                    // The copy begins two bytes before the base, so its index 7 is
                                    // the flag byte Razbor_GH12 reads. Its length, startIndex + 3,
                                    // ends on the record's last byte. The first three bytes come
                                    // from earlier data and are overwritten below.
                                    Buff.getPaket(startIndex + 3, 9 + SmBeginIndex-2, out fullPaket);

                                    SmBeginIndex += startIndex;
                                    fullPaket[0] = 0x07;
                                    fullPaket[1] = 0x00;
                                    fullPaket[2] = 0x00;

                                    // Records that Razbor_GH12 rejects, for example for a time too
                                    // far from now, are left out, but the frame is still confirmed
                                    // with the count from byte 9.
                                    MTInfo p = Razbor_GH12(fullPaket);
                                    if (p != null) pakets.Add(p);
                                }
                                ReversePaketsAnd2DB(pakets);
                                Buff.NextByteStartSection(dataLen + 12);
                                FM4SendConfirm(mnt);
                                
                            }
                            else
                            {
                                nCount = 0;
                            }

                        }
                        // A whole frame of another codec (its CRC matched) is stepped over.
                        else
                            Buff.NextByteStartSection(dataLen + 12);

                    }
                    else
                    {
                        // Fewer than 17 bytes may be a handshake or the first bytes of a frame
                        // still arriving, so they wait for the next call.
                        if (Buff.getLength() < 17) nCount = 0;
                        else Buff.NextByteStartSection();
                    }
                }
            }
            catch (Exception ee)
            {
                // Any exception while parsing drops everything buffered, so the next call starts
                // from an empty buffer.
                ToLog("Ошибка обработки принятых данных", ee);
                Buff.clear();
                return 0;
            }

            return 0;

        }

        /// <summary>
        /// Stores decoded records with ToDB in time order. Only the first two records are compared.
        /// If the first is later than the second, the whole list is stored reversed, so times
        /// 10:05, 10:03, 10:01 are stored as 10:01, 10:03, 10:05; otherwise the list keeps its
        /// order. An exception is logged and skips the records not yet stored.
        /// </summary>
        private void ReversePaketsAnd2DB(List<MTInfo> pakets)
        {
            try
            {
                if (pakets.Count == 0) return;
                if (pakets.Count == 1)
                {
                    ToDB(pakets[0]);
                    return;
                }
                List<MTInfo> p = null;
                if (pakets[0].MTDate > pakets[1].MTDate)
                {
                    p = new List<MTInfo>();
                    for (int i = pakets.Count - 1; i >= 0; i--)
                    {
                        p.Add(pakets[i]);
                    }
                }
                else p = pakets;

                if (p == null) return;

                foreach (MTInfo paket in p)
                {
                    ToDB(paket);
                }
            }
            catch (Exception eee)
            {
                ToLog("Ошибка реверсирования данных FM4", eee);
            }
        }

        /// <summary>
        /// Confirms a frame with a four-byte big-endian count whose top three bytes are zero, so 5
        /// records give 00 00 00 05. Send errors are logged rather than thrown, so ProcessData
        /// carries on with the buffer.
        /// </summary>
        private void FM4SendConfirm(byte Mnt)
        {
            try
            {
                SendAnswer(new byte[] { 0, 0, 0, Mnt });
            }
            catch (Exception ee)
            {
                ToLog("Fm4sendAnswer error", ee);
            }
        }

        /// <summary>
        /// Decodes one codec 0x08 record, copied so that index 1 is the first timestamp byte.
        /// SRVDate is the server's current UTC time. Returns null when the timestamp cannot be
        /// converted or a read runs past the array.
        /// </summary>
        private MTInfo Razbor_FM4(byte[] data)
        {
            MTInfo paket = new MTInfo();
            paket.SRVDate = DateTime.Now.ToUniversalTime();
            paket.IMEI = this.IMEI;

            try
            {
                double EastLongitude,NorthLatitude;
                byte additVal;

                try
                {
                    // The timestamp is big-endian milliseconds since the Unix epoch. Only bytes
                    // 3..8, the low 48 bits, are combined; bytes 1 and 2 are not read. Dividing by
                    // 1000 drops the milliseconds, so 1,700,000,000,123 gives 1,700,000,000
                    // seconds.
                    long val = data[7];
                    long unixTS = (data[8] + ((long)val << 8));
                    val = data[6];
                    unixTS += ((long)val << 16);
                    val = data[5];
                    unixTS += ((long)val << 24);
                    val = data[4];
                    unixTS += ((long)val << 32);
                    val = data[3];
                    unixTS += ((long)val << 40);
                    unixTS /= 1000;
                    DateTime st = new DateTime(1970, 01, 01, 0, 0, 0);
                    // AddSeconds throws for results outside the DateTime range, and the catch
                    // turns that into null.
                    paket.MTDate = st.AddSeconds(unixTS);
                }
                catch
                {
                    return null;
                }
                // Byte 9, the priority, is stored as act.
                paket.addSensor("act", data[9]);
                // Longitude is a 31-bit magnitude in ten-millionths of a degree, and the top bit
                // of byte 10 is the sign. Bytes 0E E6 B2 80 give 250000000, i.e. 25.0; with 8E as
                // the first byte the result is -25.0.
                EastLongitude = ((data[10] & 127) << 24) + (data[11] << 16) + (data[12] << 8) + (data[13]);
                EastLongitude /= 10000000;

                if ((data[10] & 128) > 0) EastLongitude *= -1;

                
                paket.addSensor("lon", EastLongitude);

                NorthLatitude = ((data[14] & 127) << 24) + (data[15] << 16) + (data[16] << 8) + (data[17]);
                NorthLatitude /= 10000000;

                if ((data[14] & 128) > 0) NorthLatitude *= -1;

                paket.addSensor("lat", NorthLatitude);

                // Altitude is signed 16-bit big-endian. Casting the shifted high byte to short
                // sign-extends it, so FF 9C gives -256 + 156 = -100.
                paket.addSensor("alt", (double)(data[19] + (short)(data[18] << 8)));
                // Angle and speed are unsigned 16-bit big-endian, so bytes 01 0E give an angle of
                // 270.
                paket.addSensor("angle", (UInt16)(data[21] + (data[20] << 8)));
                paket.addSensor("sat", data[22]);
                paket.addSensor("speed", (UInt16)(data[24] + (data[23] << 8)));

                // shake_lvl is added as 0 before the IO groups are read. IO ID 253 also adds
                // shake_lvl through Razbor_FM4_value.
                paket.addSensor("shake_lvl", 0);

                additVal = data[26];//Byte of Event IO ID

                try
                {
                    // The IO groups start at index 27, each a count byte followed by its entries,
                    // stepping 2, 3, 5 or 9 bytes per entry. After each group, paketIndex sits on
                    // the next group's count byte, whether the group was empty or not.
                    int paketIndex = 27;

                    byte IOEs = data[paketIndex];
                    if (IOEs > 0)
                    {
                        paketIndex += 1;
                        for (int i = 0; i < IOEs; i++)
                        {
                            long IOV = data[paketIndex + 1];
                            Razbor_FM4_value(data[paketIndex], IOV, ref paket);

                            paketIndex += 2;
                        }
                    }
                    else paketIndex++;



                    IOEs = data[paketIndex];
                    if (IOEs > 0)
                    {
                        paketIndex += 1;
                        for (int i = 0; i < IOEs; i++)
                        {
                            long IOV = ByteConverter.getShortFromBI(data, paketIndex + 1);
                            Razbor_FM4_value(data[paketIndex], IOV, ref paket);
                            paketIndex += 3;
                        }
                    }
                    else paketIndex++;


                    IOEs = data[paketIndex];
                    if (IOEs > 0)
                    {
                        paketIndex += 1;
                        for (int i = 0; i < IOEs; i++)
                        {
                            long IOV = ByteConverter.getIntFromBI(data, paketIndex + 1);
                            Razbor_FM4_value(data[paketIndex], IOV, ref paket);
                            paketIndex += 5;
                        }
                    }
                    else paketIndex++;


                    IOEs = data[paketIndex];
                    if (IOEs > 0)
                    {
                        paketIndex += 1;
                        for (int i = 0; i < IOEs; i++)
                        {
                            long IOV = ByteConverter.getLongFromBI(data, paketIndex + 1);
                            Razbor_FM4_value(data[paketIndex], IOV, ref paket);
                            paketIndex += 9;
                        }
                    }
                    else paketIndex++;

                }
                catch (Exception)
                {
                    return null;
                }


            }
            catch (Exception)
            {
                return null;
            }
            return paket;
        }

        /// <summary>
        /// Decodes one codec 0x07 record, copied so that indexes 3..6 hold timestamp and priority
        /// and index 7 is the flag byte. Each present block advances index by the size of its
        /// fields, so blocks are read in flag-bit order. Returns null for an unusable time or a
        /// read past the array.
        /// </summary>
        private MTInfo Razbor_GH12(byte[] data)
        {
            MTInfo paket = new MTInfo();
            paket.SRVDate = DateTime.Now.ToUniversalTime();
            paket.IMEI = this.IMEI;

            try
            {
                

                try
                {
                    // The low 30 bits of bytes 3..6 are big-endian seconds, added to the base date
                    // in st.
                    long unixTS = data[6] + (data[5] << 8) + (data[4] << 16) + ((data[3] & 0x3f) << 24);
                    DateTime st = new DateTime(2007, 01, 01, 0, 0, 0);
                    paket.MTDate = st.AddSeconds(unixTS);
                    // A record whose time is more than 360 days from the local clock, in either
                    // direction, is dropped by returning null.
                    if(Math.Abs((DateTime.Now - paket.MTDate).TotalDays) > 360)
                    {
                        return null;
                    }
                }
                catch
                {
                    return null;
                }

                // The top two bits of byte 3 give a priority of 0..3. A value of 2 also sets sos
                // to 1; any other value sets it to 0. Example: byte 0x85 gives (0x85 & 0xC0) >> 6
                // = 2.
                byte act = (byte)((data[3] & 0xc0) >> 6);
                paket.addSensor("act", act);
                if (act == 2) paket.addSensor("sos", 1); else paket.addSensor("sos", 0);

                byte dataflag = data[7];
                int index = 8;
                int MCC = 0;
                int MNC = 0;
                int LAC = 0;
                int CELLID = 0;

                if ((dataflag & 0x01) > 0)
                {
                    // The mask byte tells which GPS fields follow, in the fixed order tested
                    // below.
                    byte WATflag = data[index++];
                    if ((WATflag & 0x01) > 0)
                    {
                        // Latitude and longitude are big-endian 4-byte floats. The bytes are
                        // reversed because BitConverter reads in the machine's byte order, which
                        // yields the right value on a little-endian host.
                        byte[] lat = new byte[] { data[index+3],data[index+2],data[index+1],data[index]};
                        paket.addSensor("lat", BitConverter.ToSingle(lat,0));
                        index += 4;
                        byte[] lon = new byte[] { data[index + 3], data[index + 2], data[index + 1], data[index] };
                        paket.addSensor("lon", BitConverter.ToSingle(lon, 0));
                        index += 4;
                    }
                    if ((WATflag & 0x02) > 0)
                    {
                        // Altitude is a signed 16-bit big-endian value, reversed for BitConverter
                        // in the same way.
                        paket.addSensor("alt", BitConverter.ToInt16(new byte[] { data[index + 1], data[index] },0));
                        index += 2;
                    }
                    if ((WATflag & 0x04) > 0)
                    {
                        // Angle comes in 1/256 of a full turn: 64 gives 90.0 degrees and 255 gives
                        // about 358.6.
                        paket.addSensor("angle", data[index++] * 360.0 / 256);
                    }
                    if ((WATflag & 0x08) > 0)
                    {
                        paket.addSensor("speed", data[index++]);
                    }
                    if ((WATflag & 0x10) > 0)
                    {
                        paket.addSensor("sat", data[index++]);
                    }
                    if ((WATflag & 0x20) > 0)
                    {
                        // C# evaluates operands left to right, so each pair reads the high byte,
                        // then the low byte: 01 F4 gives 500.
                        LAC = data[index++] * 256 + data[index++];
                        CELLID = data[index++] * 256 + data[index++];
                    }
                    if ((WATflag & 0x40) > 0)
                    {
                        // Signal level 0..31 is scaled to percent: 31 gives 100 and 15 gives about
                        // 48.4.
                        paket.addSensor("gsm", data[index++] * 100.0 / 31);
                    }
                    if ((WATflag & 0x80) > 0)
                    {
                        // When the operator code is above 10000, its decimal digits are split into
                        // MCC (the first three) and MNC (the rest). For example, 24602 gives MCC
                        // 246 and MNC 2. A parse error leaves both at 0.
                        int lacID = (data[index++] * 256 * 256 * 256) + (data[index++] * 256 * 256) + (data[index++] * 256) + data[index++];
                        try
                        {
                            if (lacID > 10000)
                            {
                                string ss = lacID.ToString();
                                MCC = int.Parse(ss.Substring(0, 3));
                                MNC = int.Parse(ss.Substring(3, ss.Length - 3));
                            }
                        }
                        catch { }

                    }
                    
                }

                if ((dataflag & 0x02) > 0)
                {
                    // In the 1-byte IO group, ID 1 is the battery. ID 221 is a bitmask whose bits
                    // 0..4 become di1..di5, so 0x05 sets di1 and di3 to 1 and the rest to 0.
                    // Entries with other IDs are read and passed over.
                    byte IOECount = data[index++];
                    if (IOECount > 0)
                    {
                        for (int i = 0; i < IOECount; i++)
                        {
                            byte ioeval = data[index++];
                            byte ioevalue = data[index++];
                            if (ioeval == 1) paket.addSensor("bat", ioevalue);
                            if (ioeval == 221)
                            {
                                
                                if ((ioevalue & 0x01) > 0) paket.addSensor("di1", 1); else paket.addSensor("di1", 0);
                                if ((ioevalue & 0x02) > 0) paket.addSensor("di2", 1); else paket.addSensor("di2", 0);
                                if ((ioevalue & 0x04) > 0) paket.addSensor("di3", 1); else paket.addSensor("di3", 0);
                                if ((ioevalue & 0x08) > 0) paket.addSensor("di4", 1); else paket.addSensor("di4", 0);
                                if ((ioevalue & 0x10) > 0) paket.addSensor("di5", 1); else paket.addSensor("di5", 0);
                            }

                        }

                    }
                }

                if ((dataflag & 0x04) > 0)
                {
                    // The 2-byte IO group has big-endian values. ID 20 is in tenths (15 gives hdop
                    // 1.5) and ID 67 in thousandths (4100 gives intpwr 4.1).
                    byte IOECount = data[index++];
                    if (IOECount > 0)
                    {
                        for (int i = 0; i < IOECount; i++)
                        {
                            byte ioeval = data[index++];
                            int ioevalue = data[index++] * 256 + data[index++];
                            if (ioeval == 20) paket.addSensor("hdop", ioevalue / 10.0);
                            if (ioeval == 67) paket.addSensor("intpwr", ioevalue / 1000.0);
                            

                        }


                    }
                }

                if ((dataflag & 0x08) > 0)
                {
                    byte IOECount = data[index++];
                    if (IOECount > 0)
                    {
                        for (int i = 0; i < IOECount; i++)
                        {
                            byte ioeval = data[index++];
                            int ioevalue = data[index++] * 256 * 256 * 256 + data[index++] * 256 * 256 + data[index++] * 256 + data[index++];
                        }
                    }
                }

                // cellid is added only when MCC, MNC, LAC and cell ID are all positive, formatted
                // like "246,2,500,1234".
                if (MCC > 0 && MNC > 0 && LAC > 0 && CELLID > 0)
                {
                    string cellid = String.Format("{0},{1},{2},{3}", MCC, MNC, LAC, CELLID);
                    paket.addSensor("cellid", cellid);
                }


            }
            catch (Exception)
            {
                return null;
            }
            return paket;
        }


        /// <summary>
        /// Maps one IO element to a named sensor with its unit scaling. Analog and power values are
        /// divided by 1000 (12500 gives 12.5), temperatures by 10 (215 gives 21.5), and gsm is
        /// multiplied by 20 (4 gives 80). Several IDs share a name: 86, 138 and 213 give can_drt,
        /// with 213 divided by 10, and 100, 200 and 201 give lls1. An unlisted ID becomes
        /// "teltonika" plus its number, e.g. 240 gives "teltonika240".
        /// </summary>
        private void Razbor_FM4_value(byte ID, long Value, ref  MTInfo paket)
        {
            switch (ID)
            {
                case 1:
                    paket.addSensor("di1", Value);
                    break;
                case 2:
                    paket.addSensor("di2", Value);
                    break;
                case 3:
                    paket.addSensor("di3", Value);
                    break;
                case 4:
                    paket.addSensor("di4", Value);
                    break;
                case 5:
                    paket.addSensor("di5", Value);
                    break;
                case 6:
                    paket.addSensor("di6", Value);
                    break;
                case 9:
                    paket.addSensor("ai1", Value / 1000.0);
                    break;
                case 10:
                    paket.addSensor("ai2", Value / 1000.0);
                    break;
                case 11:
                    paket.addSensor("ai3", Value / 1000.0);
                    break;
                case 19:
                    paket.addSensor("ai4", Value / 1000.0);
                    break;
                case 21:
                    paket.addSensor("gsm", Value * 20);
                    break;
                case 66:
                    paket.addSensor("extpwr", Value / 1000.0);
                    break;
                case 67:
                    paket.addSensor("intpwr", Value / 1000.0);
                    break;
                
                case 70:
                    paket.addSensor("temppcb", Value / 10.0);
                    break;
                case 72:
                    paket.addSensor("therm1", Value / 10.0);
                    break;
                case 73:
                    paket.addSensor("therm2", Value / 10.0);
                    break;
                case 74:
                    paket.addSensor("therm3", Value / 10.0);
                    break;
                case 76:
                    paket.addSensor("cnt1", Value);
                    break;

                case 78:
                    // rfid keeps the raw value. rfid88 passes Value's machine-order bytes through
                    // ByteConverter.getUlongFromBI and keeps only the low 56 bits of the result.
                    byte[] v = BitConverter.GetBytes(Value);
                    ulong rfid88 =ByteConverter.getUlongFromBI(v,0);
                    rfid88 = rfid88 & 0x00FFFFFFFFFFFFFF;
                    paket.addSensor("rfid", Value);
                    paket.addSensor("rfid88", rfid88);
                    break;


                case 80:
                    paket.addSensor("can_speed", Value);
                    break;
                case 86:
                    paket.addSensor("can_drt", Value);
                    break;
                case 87:
                    paket.addSensor("can_tank", Value);
                    break;
                case 88:
                    paket.addSensor("can_rpm", Value);
                    break;
                case 104:
                    paket.addSensor("can_mh", Value);
                    break;
                case 112:
                    paket.addSensor("can_dist", Value);
                    break;
                case 127:
                    paket.addSensor("can_eng_temp", Value);
                    break;
                case 138:
                    paket.addSensor("can_drt", Value);
                    break;
                case 145:
                    paket.addSensor("can1", Value);
                    break;
                case 146:
                    paket.addSensor("can2", Value);
                    break;
                case 147:
                    paket.addSensor("can3", Value);
                    break;
                case 148:
                    paket.addSensor("can4", Value);
                    break;
                case 149:
                    paket.addSensor("can5", Value);
                    break;
                case 150:
                    paket.addSensor("can6", Value);
                    break;
                case 151:
                    paket.addSensor("can7", Value);
                    break;
                case 152:
                    paket.addSensor("can8", Value);
                    break;
                case 153:
                    paket.addSensor("can9", Value);
                    break;
                case 154:
                    paket.addSensor("can10", Value);
                    break;

                case 100:
                    paket.addSensor("lls1", Value);
                    break;
                case 101:
                    paket.addSensor("lls2", Value);
                    break;
                case 199:
                    paket.addSensor("dist", Value);
                    break;
                case 200:
                    paket.addSensor("lls1", Value);
                    break;
                case 201:
                    paket.addSensor("lls1", Value);
                    break;
                case 203:
                    paket.addSensor("lls2", Value);
                    break;
                case 253:
                    paket.addSensor("shake_lvl", Value);
                    break;

                case 211:
                    paket.addSensor("can_speed", Value);
                    break;
                case 213:
                    paket.addSensor("can_drt", Value/10.0);
                    break;
                case 215:
                    paket.addSensor("can_tank2", Value);
                    break;
                case 216:
                    paket.addSensor("can_rpm", Value);
                    break;
                case 217:
                    paket.addSensor("can_dist", Value);
                    break;
                case 218:
                    paket.addSensor("can_tank", Value);
                    break;

                default:
                    paket.addSensor("teltonika"+ID, Value);
                    break;
            }
        }

        /// <summary>
        /// Builds the handshake for a peer: 0x00 0x0F, then the IMEI as 15 ASCII characters
        /// left-padded with '0', so 12345 becomes 000000000012345. Longer strings are cut to their
        /// first 15 characters. On an exception, such as a null IMEI or a character above 255 that
        /// Convert.ToByte rejects, the bytes added so far are returned.
        /// </summary>
        public override byte[] getFirstMessage(string IMEI)
        {
            List<byte> answer = new List<byte>();
            try
            {
                answer.Add(0);
                answer.Add(0x0f);
                string pad_imei = IMEI.PadLeft(15, '0');
                for (int i = 0; i < 15; i++) answer.Add(Convert.ToByte(pad_imei[i]));

            }
            catch
            {

            }

            return answer.ToArray();
        }

        /// <summary>
        /// Accepts 0x01 as the reply to a handshake. It also accepts a reply of at least four bytes
        /// whose fourth byte equals the count from the last getMessage, e.g. 00 00 00 05 after five
        /// records. An exception, such as len exceeding the array, gives false.
        /// </summary>
        public override bool checkMessageAnswer(byte[] data, int len)
        {
            try
            {
                if (len >= 1 && data[0] == 0x01) return true;
                if (len >= 4 && data[3] == NumberSendedData) return true;
            }
            catch
            {

            }

            return false;
        }

        /// <summary>
        /// Encodes records as one codec 0x08 frame, in the layout ProcessData reads: zero preamble,
        /// length, codec, count, records, count again, then CRC. Returns null if any record fails
        /// to encode.
        /// </summary>
        public override byte[] getMessage(List<MTInfo> pakets)
        {
            List<byte> answer = new List<byte>();

            // Eight placeholder bytes: the zero preamble and the length field, which is filled in
            // once the body size is known.
            answer.Add(0);
            answer.Add(0);
            answer.Add(0);
            answer.Add(0);
            answer.Add(0);
            answer.Add(0);
            answer.Add(0);
            answer.Add(0);
            answer.Add(0x08);
            answer.Add((byte)(pakets.Count));
            DateTime st = new DateTime(1970, 01, 01, 0, 0, 0);
            foreach (MTInfo info in pakets)
            {
                try
                {
                    // Milliseconds since the Unix epoch, written big-endian in 8 bytes.
                    ulong ts = (ulong)(info.MTDate - st).TotalMilliseconds;
                    answer.Add((byte)(ts >> 56));
                    answer.Add((byte)(ts >> 48));
                    answer.Add((byte)(ts >> 40));
                    answer.Add((byte)(ts >> 32));
                    answer.Add((byte)(ts >> 24));
                    answer.Add((byte)(ts >> 16));
                    answer.Add((byte)(ts >> 8));
                    answer.Add((byte)(ts));

                    // Priority byte, always 0.
                    answer.Add(0);

                    double dv = info.getSensorValue("lon");
                    if (double.IsNaN(dv)) dv = 0;
                    // NaN is sent as 0. A negative coordinate sets the top bit: -37.5 gives
                    // 375000000 + 0x80000000 = 0x965A0BC0, which Razbor_FM4 decodes back to -37.5.
                    UInt32 lonVal = (UInt32)(Math.Abs(dv) * 10000000);
                    if (dv < 0) lonVal = (UInt32)((UInt32)((UInt32)lonVal + 2147483648u));

                    
                    dv = info.getSensorValue("lat");
                    if (double.IsNaN(dv)) dv = 0;
                    UInt32 latVal = (UInt32)(Math.Abs(dv) * 10000000);
                    if (dv < 0) latVal = (UInt32)((UInt32)latVal + 2147483648u);

                    answer.Add((byte)(lonVal >> 24));
                    answer.Add((byte)(lonVal >> 16));
                    answer.Add((byte)(lonVal >> 8));
                    answer.Add((byte)(lonVal));

                    answer.Add((byte)(latVal >> 24));
                    answer.Add((byte)(latVal >> 16));
                    answer.Add((byte)(latVal >> 8));
                    answer.Add((byte)(latVal));

                    dv = info.getSensorValue("alt");
                    if (double.IsNaN(dv)) dv = 0;
                    lonVal = (UInt32)dv;

                    answer.Add((byte)(lonVal >> 8));
                    answer.Add((byte)(lonVal));

                    dv = info.getSensorValue("angle");
                    if (double.IsNaN(dv)) dv = 0;
                    UInt32 angle = (UInt32)(dv);

                    dv = info.getSensorValue("speed");
                    if (double.IsNaN(dv)) dv = 0;
                    UInt32 speed = (UInt32)(dv);

                    dv = info.getSensorValue("sat");
                    if (double.IsNaN(dv)) dv = 0;

                    // With fewer than 4 satellites, the satellite count, speed and angle are all
                    // sent as 0; for example, 3 satellites at speed 60 gives zeros for all three.
                    // Latitude and longitude are still written.
                    if (dv < 4)
                    {
                        dv = 0;
                        speed = 0;
                        angle = 0;
                    }

                    lonVal = (UInt32)dv;

                    answer.Add((byte)(angle >> 8));
                    answer.Add((byte)(angle));
                    answer.Add((byte)(lonVal));
                    answer.Add((byte)(speed >> 8));
                    answer.Add((byte)(speed));

                    // The four lists hold IO entries with 1-, 2-, 4- and 8-byte values; fillIO
                    // chooses the list for each value.
                    List<IOE> b1 = new List<IOE>();
                    List<IOE> b2 = new List<IOE>();
                    List<IOE> b4 = new List<IOE>();
                    List<IOE> b8 = new List<IOE>();

                    foreach (DictionaryEntry sensor in info.Sensors)
                    {
                        try
                        {
                            // Each value is parsed from its string form, and a failed parse skips
                            // that sensor, as does a name with no case. Values are scaled back to
                            // the raw units Razbor_FM4_value divides by: extpwr 12.5 gives 12500,
                            // therm 21.5 gives 215, gsm 80 gives 4.
                            double val = double.Parse(sensor.Value.ToString());
                            switch(sensor.Key.ToString())
                            {
                                case "gsm":
                                case "gsm1":
                                    fillIO(21, (long) (val/20), b1, b2, b4, b8);
                                    break;
                                case "dist":
                                case "dist1":
                                    fillIO(199, (long)val, b1, b2, b4, b8);
                                    break;
                                case "extpwr":
                                case "extpwr1":
                                    fillIO(66, (long)(val * 1000), b1, b2, b4, b8);
                                    break;
                                case "intpwr":
                                case "intpwr1":
                                    fillIO(67, (long)(val * 1000), b1, b2, b4, b8);
                                    break;
                                case "di":
                                case "di1":
                                    fillIO(1, (byte)val, b1, b2, b4, b8);
                                    break;
                                case "di2":
                                    fillIO(2, (byte)val, b1, b2, b4, b8);
                                    break;
                                case "di3":
                                    fillIO(3, (byte)val, b1, b2, b4, b8);
                                    break;
                                case "di4":
                                    fillIO(4, (byte)val, b1, b2, b4, b8);
                                    break;
                                case "di5":
                                    fillIO(5, (byte)val, b1, b2, b4, b8);
                                    break;
                                case "di6":
                                    fillIO(6, (byte)val, b1, b2, b4, b8);
                                    break;
                                case "ai":
                                case "ai1":
                                    fillIO(9, (long)(val * 1000), b1, b2, b4, b8);
                                    break;
                                case "ai2":
                                    fillIO(10, (long)(val * 1000), b1, b2, b4, b8);
                                    break;
                                case "ai3":
                                    fillIO(11, (long)(val * 1000), b1, b2, b4, b8);
                                    break;
                                case "ai4":
                                    fillIO(19, (long)(val * 1000), b1, b2, b4, b8);
                                    break;
                                case "cnt":
                                case "cnt1":
                                    fillIO(76, (long)val, b1, b2, b4, b8);
                                    break;
                                case "lls":
                                case "lls1":
                                    fillIO(100, (long)val, b1, b2, b4, b8);
                                    break;
                                case "lls2":
                                    fillIO(101, (long)val, b1, b2, b4, b8);
                                    break;
                                case "therm":
                                case "therm1":
                                    fillIO(72, (long)(val * 10), b1, b2, b4, b8);
                                    break;
                                case "therm2":
                                    fillIO(73, (long)(val * 10), b1, b2, b4, b8);
                                    break;
                                case "therm3":
                                    fillIO(74, (long)(val * 10), b1, b2, b4, b8);
                                    break;
                                case "can":
                                case "can1":
                                    fillIO(145, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "can2":
                                    fillIO(146, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "can3":
                                    fillIO(147, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "can4":
                                    fillIO(148, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "can5":
                                    fillIO(149, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "can6":
                                    fillIO(150, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "can7":
                                    fillIO(151, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "can8":
                                    fillIO(152, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "can9":
                                    fillIO(153, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "can10":
                                    fillIO(154, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "can_speed":
                                case "can_speed1":
                                    fillIO(80, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "can_drt":
                                case "can_drt1":
                                    fillIO(86, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "can_tank":
                                case "can_tank1":
                                    fillIO(87, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "can_rpm":
                                case "can_rpm1":
                                    fillIO(88, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "can_mh":
                                case "can_mh1":
                                    fillIO(104, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "can_dist":
                                case "can_dist1":
                                    fillIO(112, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "can_eng_temp":
                                case "can_eng_temp1":
                                    fillIO(127, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "rfid":
                                case "rfid1":
                                    fillIO(78, (long)(val), b1, b2, b4, b8);
                                    break;
                                case "shake_lvl":
                                case "shake_lvl1":
                                    fillIO(253, (byte)(val), b1, b2, b4, b8);
                                    break;




                            }
                        }
                        catch
                        { 
                        }
                    }

                    // Event IO ID 0, then the total entry count, then each group's count byte
                    // followed by its entries.
                    answer.Add(0);

                    answer.Add((byte)(b1.Count + b2.Count + b4.Count + b8.Count));

                    answer.Add((byte)(b1.Count));
                    try
                    {
                        foreach (IOE b in b1)
                        {
                            try
                            {
                                answer.Add(b.id);
                                answer.Add(b.val[0]);
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {
                    }

                    answer.Add((byte)(b2.Count));
                    try
                    {
                        foreach (IOE b in b2)
                        {
                            try
                            {
                                answer.Add(b.id);
                                answer.Add(b.val[0]);
                                answer.Add(b.val[1]);
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {
                    }

                    answer.Add((byte)(b4.Count));
                    try
                    {
                        foreach (IOE b in b4)
                        {
                            try
                            {
                                answer.Add(b.id);
                                answer.Add(b.val[0]);
                                answer.Add(b.val[1]);
                                answer.Add(b.val[2]);
                                answer.Add(b.val[3]);
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {
                    }

                    answer.Add((byte)(b8.Count));
                    try
                    {
                        foreach (IOE b in b8)
                        {
                            try
                            {
                                answer.Add(b.id);
                                answer.Add(b.val[0]);
                                answer.Add(b.val[1]);
                                answer.Add(b.val[2]);
                                answer.Add(b.val[3]);
                                answer.Add(b.val[4]);
                                answer.Add(b.val[5]);
                                answer.Add(b.val[6]);
                                answer.Add(b.val[7]);
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {
                    }

                }
                catch
            {
                    return null;
                }
            }

            // The record count is repeated after the records, as in the frames ProcessData parses.
            answer.Add((byte)(pakets.Count));

            // The length covers everything from the codec byte to the repeated count, that is, all
            // bytes after the 8 header bytes.
            int dataSize = answer.Count - 8;
            answer[4] = (byte)(dataSize >> 24);
            answer[5] = (byte)(dataSize >> 16);
            answer[6] = (byte)(dataSize >> 8);
            answer[7] = (byte)(dataSize);

            // The CRC covers the same span. It is written as four bytes with the 16-bit CRC in the
            // last two, where ProcessData reads it.
            UInt16 crc = CRC.CRC_16_ModbusTeltonika(answer.ToArray(), 8, dataSize);
            answer.Add(0);
            answer.Add(0);
            answer.Add((byte)(crc >> 8));
            answer.Add((byte)(crc));

            // Kept so that checkMessageAnswer can match the peer's acknowledgement.
            NumberSendedData = (byte)pakets.Count;
            return answer.ToArray();
        }

        /// <summary>
        /// One IO entry: its ID and its value bytes, most significant first.
        /// </summary>
        class IOE
        {
            public byte id;
            public List<byte> val = new List<byte>();
        }

        /// <summary>
        /// Adds an entry to the smallest group that fits. Non-negative values below 256 go to b1,
        /// below 65536 to b2, below 2^32 to b4, and larger ones to b8. Negatives down to -128 go to
        /// b1 as one two's-complement byte (-5 gives FB) and down to -32768 to b2; smaller ones are
        /// not added. Examples: 300 gives b2 01 2C, and 70000 gives b4 00 01 11 70.
        /// </summary>
        private void fillIO(byte p, long value, List<IOE> b1,List<IOE> b2, List<IOE> b4, List<IOE> b8)
        {
            IOE b;
            if (value < 0)
            {
                if (value >= -128)
                {
                    IOE bt = new IOE();
                    bt.id = p;
                    bt.val.Add((byte)(value));
                    b1.Add(bt);
                    return;

                }
                else
                if (value >= -32768)
                {
                    short val = (short)(value);
                    IOE bt = new IOE();
                    bt.id = p;
                    bt.val.Add((byte)(val >> 8));
                    bt.val.Add((byte)(val));
                    b2.Add(bt);
                    return;

                }
                else
                {
                    return;

                }

            }
            if (value >= 4294967296L)
            {
                IOE bt = new IOE();
                bt.id = p;
                bt.val.Add((byte)(value >> 56));
                bt.val.Add((byte)(value >> 48));
                bt.val.Add((byte)(value >> 40));
                bt.val.Add((byte)(value >> 32));
                bt.val.Add((byte)(value >> 24));
                bt.val.Add((byte)(value >> 16));
                bt.val.Add((byte)(value >> 8));
                bt.val.Add((byte)(value));
                b8.Add(bt);
                return;

            }
            if (value >= 65536L)
            {
                IOE bt = new IOE();
                bt.id = p;
                bt.val.Add((byte)(value >> 24));
                bt.val.Add((byte)(value >> 16));
                bt.val.Add((byte)(value >> 8));
                bt.val.Add((byte)(value));
                b4.Add(bt);
                return;
            }
            if (value >= 256L)
            {
                IOE bt = new IOE();
                bt.id = p;
                bt.val.Add((byte)(value >> 8));
                bt.val.Add((byte)(value));
                b2.Add(bt);
                return;
            }
            b = new IOE();
            b.id = p;
            b.val.Add((byte)(value));

            b1.Add(b);
            return;
        }
    }
}
