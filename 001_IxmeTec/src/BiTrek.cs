/*
 * Decodes a tracker's binary TCP stream into MTInfo records and stores them. ProcessData adds
 * incoming bytes to the inherited Buff. A 17-byte handshake sets the IMEI that later records are
 * stamped with. Each batch whose length header is fully buffered is split into records, which
 * Razbor_FM4 decodes for codec byte 8 and Razbor_GH12 for codec byte 7. ReversePaketsAnd2DB writes
 * them oldest first, and FM4SendConfirm acknowledges the batch with its record count;
 * Razbor_FM4_value and CheckNegative turn IO entries into named, scaled sensors. Input that is not
 * yet complete stays in Buff until a later call adds to it.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Data.SqlClient;

using FM.Digy;

namespace IxmeTec
{
    /// <summary>
    /// getNew returns a fresh instance, so the IMEI field and the Buff contents that ProcessData
    /// carries between calls are held per instance.
    /// </summary>
    public class BiTrek:Tworker
    {
        public BiTrek()
        {
            Name = "BiTrek";
        }
        public override Tworker getNew()
        {
            return new BiTrek();
        }
        /// <summary>
        /// Accepts only data that starts with 0x00 0x0F followed by 15 ASCII digits (bytes 48–57),
        /// which become a 15-character IMEI. Any non-digit rejects the handshake, and the out value
        /// then keeps the digits read before the bad byte. The IMEI field is set only on success.
        /// </summary>
        public override bool checkProtocol(Byte[] data, int len, out String _IMEI)
        {
            _IMEI = "";
            if ((len >= 17) && (data[0] == 0) && (data[1] == 0x0F))
            {
                for (int i = 2; i <= 16; i++)
                {
                    if ((data[i] < 48) || (data[i] > 57)) return false;
                    _IMEI = _IMEI + ((Char)data[i]);
                }
                IMEI = _IMEI;
                return true;
            }
            else return false;
        }
        /// <summary>
        /// Appends the new bytes to Buff, then repeatedly takes complete handshakes and batches off
        /// its front, answering through SendAnswer as it goes. It always returns 0. Partial data is
        /// left in Buff for the next call.
        /// </summary>
        public override int ProcessData(byte[] data, Int32 len)
        {
            Buff.add(data, 0, len);
            // conn limits the loop to one pass per received byte, so a buffer front that no branch
            // consumes still ends the call instead of looping forever.
            int conn=len;
            try
            {
                while ((Buff.BuffHaveData()) && (conn > 0))
                {
                    conn--;
                    // Unlike checkProtocol, this branch does not check that the IMEI bytes are
                    // digits. The single byte 1 acknowledges the handshake, and the 17 bytes are
                    // consumed before the batch test below runs in the same pass.
                    if ((Buff.getLength() >= 17) && (Buff.getByte(0) == 0) && (Buff.getByte(1) == 0x0F))
                    {
                        // IMEI
                        IMEI = "";
                        for (int i = 2; i <= 16; i++)
                        {
                            IMEI = IMEI + ((Char)Buff.getByte(i));
                        }
                        SendAnswer(new Byte[] { 1 });
                        Buff.NextByteStartSection(17);
                    }
                    // A batch starts with four zero bytes, then a length field at bytes 4–7, a
                    // codec byte at 8 and a record count at 9; records begin at byte 10.
                    if ((Buff.getLength() > 15) && (Buff.getByte(0) == 0) && (Buff.getByte(1) == 0x00) && (Buff.getByte(2) == 0x00) && (Buff.getByte(3) == 0x00))
                    {
                        // Reads the body length big-endian from bytes 5–7 only; byte 4 is ignored.
                        // Example: bytes 4–7 = 00 00 01 2C give 300.
                        Int32 clength = Buff.getByte(5) * 256 * 256 + Buff.getByte(6) * 256 + Buff.getByte(7);

                        // A whole batch is 8 header bytes, clength body bytes and 4 trailing
                        // bytes. Until all clength+12 bytes are buffered (312 for clength 300) the
                        // method returns and leaves Buff untouched, so the next call retries from
                        // the same header.
                        if (Buff.getLength() < clength + 8 + 4)
                            return 0;

                        if ((Buff.getLength()) > 15 && (Buff.getByte(8) == 8))
                        {
                            if (clength <= Buff.getLength())
                            {
                                // The count is echoed back in the confirmation even when some
                                // records decode to null or the loop stops early.
                                Byte paketscount = Buff.getByte(9);
                                //оборачивем пакеты
                                List<MTInfo> pakets = new List<MTInfo>();
                                // shift is the total length of the records already taken; each
                                // record's offsets are counted from buffer byte 9+shift.
                                Int32 shift = 0;
                                for (int i = 1; i <= paketscount; i++)
                                {
                                    Byte[] paket;
                                    MTInfo dcstruct;
                                    try
                                    {
                                        // len_header walks to the record's last byte, counted from
                                        // 9+shift. Offset 27 is the count byte of the 1-byte IO
                                        // group, matching index 27 in Razbor_FM4. If every group
                                        // count is 0, len_header ends at 27+1+1+1 = 30, so the
                                        // record spans buffer bytes 10..39.
                                        int len_header = 27;
                                        Int32 len_paket = Buff.getByte(9 + shift + len_header);
                                        // A count byte of 0xFF stops reading further records. The
                                        // records decoded so far are still stored, and the whole
                                        // batch is still removed and confirmed.
                                        if (len_paket == 0xFF)
                                        {
                                            break;
                                        }
                                        // Each entry in this group is an id plus one value byte,
                                        // hence 2 bytes per entry; the +1 steps over the count
                                        // byte itself. Example: count 3 adds 7.
                                        if (len_paket > 0) len_paket *= 2;
                                        len_header += len_paket + 1;
                                        len_paket = Buff.getByte(9 + shift + len_header);
                                        if (len_paket == 0xFF)
                                        {
                                            break;
                                        }
                                        // Entries here are an id plus a 2-byte value, 3 bytes
                                        // each.
                                        if (len_paket > 0) len_paket *= 3;
                                        len_header += len_paket + 1;
                                        len_paket = Buff.getByte(9 + shift + len_header);
                                        if (len_paket == 0xFF)
                                        {
                                            break;
                                        }
                                        // Entries here are an id plus a 4-byte value, 5 bytes
                                        // each.
                                        if (len_paket > 0) len_paket *= 5;
                                        len_header += len_paket + 1;
                                        len_paket = Buff.getByte(9 + shift + len_header);
                                        if (len_paket == 0xFF)
                                        {
                                            break;
                                        }
                                        // Entries here are an id plus an 8-byte value, 9 bytes
                                        // each.
                                        if (len_paket > 0) len_paket *= 9;
                                        // No +1 here: len_header must end on the record's last
                                        // byte, because shift advances by exactly this amount.
                                        len_header += len_paket;

                                        // Takes len_header+1 bytes starting one byte before the
                                        // record, so paket index k equals offset k from 9+shift,
                                        // which are the fixed indices Razbor_FM4 reads. paket[0]
                                        // is the count byte for the first record and the previous
                                        // record's last byte afterwards, and it is then set to 8.
                                        // In the all-zero example the copy covers bytes 9..39, and
                                        // the next starts at 39.
                                        Buff.getPaket(len_header + 1, 9 + shift, out paket);
                                        shift += len_header;
                                        paket[0] = 8;
                                    }
                                    catch
                                    {
                                        // If sizing or copying throws, Buff is emptied and the
                                        // full count is confirmed anyway. Records already decoded
                                        // from this batch are dropped without being stored.
                                        Buff.clear();
                                        FM4SendConfirm(paketscount);
                                        return 0;
                                    }
                                    // A null result drops only that record; the count sent back
                                    // does not change.
                                    dcstruct = Razbor_FM4(paket);
                                    if (dcstruct != null) pakets.Add(dcstruct);
                                }
								//пакеты упакованы, отправляем в базу
                                ReversePaketsAnd2DB(pakets);
								//удаляем упакованнные пакеты из буфера
                                Buff.NextByteStartSection(clength + 12);
                                // The confirmation follows storage, and ReversePaketsAnd2DB logs
                                // rather than throws, so the batch is acknowledged even when
                                // storing fails.
                                FM4SendConfirm(paketscount);
                            }
                            else
                            {
                                conn = 0;
                            }

    			        }
                        else if ((Buff.getLength()) > 15 && (Buff.getByte(8) == 7))
                        {
                            if (clength <= Buff.getLength())
                            {
                                Byte paketscount = Buff.getByte(9);
                                //оборачивем пакеты
                                List<MTInfo> pakets = new List<MTInfo>();
                                Int32 shift = 0;
    			                // This loop has no per-record catch, so a sizing or copy failure
    			                // reaches the outer catch, which clears Buff and sends no
    			                // confirmation.
    			                for (int i = 1; i <= paketscount; i++)
								{
                                    // len_header again marks the record's last byte from 9+shift.
                                    // Offsets 1–4 hold the timestamp, and offset 5 holds a flags
                                    // byte whose bits 0–3 select which optional sections follow.
                                    int len_header = 5;
                                    Int32 len_paket = Buff.getByte(9 + shift + len_header);
                                    if ((len_paket & 1) > 0)
                                    {
                                        len_header += 1;
                                        // The field sizes added for each mask bit (8, 2, 1, 1, 1,
                                        // 4, 1, 4) equal what Razbor_GH12 consumes for the same
                                        // bits. Example: mask 0x03 adds 10 bytes.
                                        Byte basemask = Buff.getByte(9 + shift + len_header);
                                        if ((basemask & 0x01) > 0) len_header += 8; //GPS
                                        if ((basemask & 0x02) > 0) len_header += 2; //Speed
                                        if ((basemask & 0x04) > 0) len_header += 1; //angle
                                        if ((basemask & 0x08) > 0) len_header += 1; //height
                                        if ((basemask & 0x10) > 0) len_header += 1; //satnum
                                        if ((basemask & 0x20) > 0) len_header += 4; //MNC
                                        if ((basemask & 0x40) > 0) len_header += 1; //GSM
                                        if ((basemask & 0x80) > 0) len_header += 4;
                                    }
                                    if ((len_paket & 2) > 0)
                                    {
                                        // The count byte sits just after len_header, hence the +1
                                        // in the read. As in codec 8, entries take 2, 3 or 5
                                        // bytes, so count 2 here adds 2*2+1 = 5.
                                        Int32 mask_length = Buff.getByte(9 + shift + len_header + 1);
                                        if (mask_length > 0) mask_length *= 2;
                                        len_header += mask_length + 1;
                                    }
                                    if ((len_paket & 4) > 0)
                                    {
                                        Int32 mask_length = Buff.getByte(9 + shift + len_header + 1);
                                        if (mask_length > 0) mask_length *= 3;
                                        len_header += mask_length + 1;
                                    }
                                    if ((len_paket & 8) > 0)
                                    {
                                        Int32 mask_length = Buff.getByte(9 + shift + len_header + 1);
                                        if (mask_length > 0) mask_length *= 5;
                                        len_header += mask_length + 1;
                                    }

                                    Byte[] paket;
                                    // Starts 2 bytes earlier than the codec-8 copy and takes 2
                                    // more bytes, so paket[3..6] hold the timestamp and paket[7]
                                    // the flags as Razbor_GH12 expects. The first three bytes are
                                    // then set to 7, 0, 0.
                                    Buff.getPaket(len_header + 3, 9 + shift - 2, out paket);
                                    shift += len_header;
                                    paket[0] = 7;
                                    paket[1] = 0;
                                    paket[2] = 0;

                                    MTInfo dcstruct = Razbor_GH12(paket);
                                    if (dcstruct != null) pakets.Add(dcstruct);
								}
								//пакеты упакованы, отправляем в базу
                                ReversePaketsAnd2DB(pakets);
								//удаляем упакованнные пакеты из буфера
                                Buff.NextByteStartSection(clength + 12);
                                FM4SendConfirm(paketscount);
                            }
                            else
                            {
                                conn = 0;
                            }

    			        }
                    }
                    else if ((Buff.getLength() < 17) && (Buff.getByte(0) == 0))
                    {
                        // The start of a handshake or batch; the rest comes with the next data.
                        conn = 0;
                    }
                    else
                    {
                        // A front byte that starts neither a handshake nor a batch goes to
                        // NextByteStartSection() so the scan can realign on a later header.
                        Buff.NextByteStartSection();
                    }
                }
            }
            catch (Exception e56)
            {
                // Any exception reaching here empties Buff, so decoding restarts cleanly from the
                // next bytes received.
                ToLog("Ошибка обработки принятых данных", e56);
                Buff.clear();
                return 0;
            }

            return 0;
        }
        /// <summary>
        /// Stores records oldest first. When the first record is newer than the second, the whole
        /// list is reversed, so times 12:05, 12:00, 11:55 are written as 11:55, 12:00, 12:05. Only
        /// the first two dates are compared. An exception is logged and ends the loop, and records
        /// written before it stay stored.
        /// </summary>
        void ReversePaketsAnd2DB(List<MTInfo> pakets)
        {
            try
            {
                if (pakets.Count == 0) return;
                if (pakets.Count == 1) { ToDB(pakets[0]); return; }
                List<MTInfo> source = null;
                if (pakets[0].MTDate > pakets[1].MTDate)
                {
                    source = new List<MTInfo>();
                    for (int i = pakets.Count - 1; i >= 0; i--)
                    {
                        source.Add(pakets[i]);
                    }
                }
                else source = pakets;
                if (source == null) return;
                foreach (MTInfo paket in source)
                {
                    ToDB(paket);
                }
            }
            catch (Exception exp)
            {
                ToLog("Ошибка реверсирования данных BiTrek", exp);
            }
        }

        /// <summary>
        /// Acknowledges a batch with 00 00 00 n, the count as a 4-byte big-endian number; a Byte
        /// keeps n at 255 or below. Send errors are logged rather than raised, so ProcessData
        /// continues.
        /// </summary>
        void FM4SendConfirm(Byte paketscount)
        {
            try
            {
                SendAnswer(new Byte[] { 0, 0, 0, paketscount });
            }
            catch (Exception e1)
            {
                ToLog("Fm4sendAnswer error", e1);
            }
        }

        /// <summary>
        /// Decodes one codec-8 record at the fixed indices ProcessData aligned, stamping UTC server
        /// time and the current IMEI. Any exception makes it return null, so a partly filled record
        /// is never stored.
        /// </summary>
        MTInfo Razbor_FM4(Byte[] data)
        {
            MTInfo dcstruct = new MTInfo();

            dcstruct.SRVDate = DateTime.Now.ToUniversalTime();
            dcstruct.IMEI = IMEI;

            try
            {
                //масштабирование времени
                try
                {
                    // Builds a 48-bit big-endian millisecond count from bytes 3–8; bytes 1–2 are
                    // not included. Integer division turns it into whole seconds after 1970-01-01,
                    // so 1,999 ms becomes 1 s. The DateTime is built without a DateTimeKind.
                    Int64 paso = data[7];
                    Int64 timestamp = data[8] + paso * 256;
                    paso = data[6];
                    timestamp += paso * 256 * 256;
                    paso = data[5];
                    timestamp += paso * 256 * 256 * 256;
                    paso = data[4];
                    timestamp += paso * 256 * 256 * 256 * 256;
                    paso = data[3];
                    timestamp += paso * 256 * 256 * 256 * 256 * 256;

                    timestamp /= 1000L;
                    DateTime Epoch = new DateTime(1970, 1, 1);

                    dcstruct.MTDate = Epoch.AddSeconds(timestamp);
                }
                catch
                {
                    return null;
                }
                dcstruct.addSensor("act", data[9]);

                Double lon, lat;
                // The shifts produce a signed 32-bit big-endian value: a top byte of 0x80 or more
                // gives a negative coordinate. Dividing by 10^7 scales it, so bytes 02 FA F0 80
                // (50,000,000) give 5.0.
                lon = data[13] + (data[12] << 8) + (data[11] << 16) + (data[10] << 24);
                lon /= 10000000L;
                dcstruct.addSensor("lon", lon);
                lat = data[17] + (data[16] << 8) + (data[15] << 16) + (data[14] << 24);
                lat /= 10000000L;
                dcstruct.addSensor("lat", lat);
                // Casting the shifted high byte to Int16 makes the altitude signed: FF FF gives
                // -256+255 = -1, and 00 64 gives 100.
                dcstruct.addSensor("alt", data[19] + ((Int16)(data[18] << 8)));
                // Angle and speed are unsigned 16-bit big-endian values, and satellites is a
                // single byte.
                dcstruct.addSensor("angle", data[21] + data[20] * 256);
                dcstruct.addSensor("sat", data[22]);
                dcstruct.addSensor("speed", data[24] + data[23] * 256);
                dcstruct.addSensor("shake_lvl", 0);

                Byte reason = data[26];
                try
                {
                    //8bit
                    int s = 27;
                    Byte Bit8Count = data[s];
                    if (Bit8Count > 0)
                    {
                        s++;
                        for (int i = 0; i < Bit8Count; i++)
                        {
                            Int64 Bit8Value = data[s + 1];
                            Razbor_FM4_value(data[s], Bit8Value, ref dcstruct);
                            s += 2;
                        }
                    }
                    else s++;

                    //16bit
                    Byte Bit16Count = data[s];
                    if (Bit16Count > 0)
                    {
                        s++;
                        for (int i = 0; i < Bit16Count; i++)
                        {
                            Int64 Bit16Value = ByteConverter.getShortFromBI(data, s+1);
                            Razbor_FM4_value(data[s], Bit16Value, ref dcstruct);
                            s += 3;
                        }
                    }
                    else s++;

                    //32bit
                    Byte Bit32Count = data[s];
                    if (Bit32Count > 0)
                    {
                        s++;
                        for (int i = 0; i < Bit32Count; i++)
                        {
                            Int64 Bit32Value = ByteConverter.getIntFromBI(data, s+1);
                            Razbor_FM4_value(data[s], Bit32Value, ref dcstruct);
                            s += 5;
                        }
                    }
                    else s++;

                    //64bit
                    Byte Bit64Count = data[s];
                    if (Bit64Count > 0)
                    {
                        s++;
                        for (int i = 0; i < Bit64Count; i++)
                        {
                            Int64 Bit64Value = ByteConverter.getLongFromBI(data, s+1);
                            Razbor_FM4_value(data[s], Bit64Value, ref dcstruct);
                            s += 9;
                        }
                    }
                    else s++;
                }
                catch (Exception e55)
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                return null;
            }

            return dcstruct;
        }

        /// <summary>
        /// Decodes one codec-7 record. Its optional sections are read in a fixed order as their
        /// flag bits allow, with i tracking the position. It returns null on any exception or when
        /// the date is implausible.
        /// </summary>
        MTInfo Razbor_GH12(Byte[] data)
        {
            MTInfo dcstruct = new MTInfo();

            dcstruct.SRVDate = DateTime.Now.ToUniversalTime();
            dcstruct.IMEI = IMEI;

            try
            {
                //масштабирование времени
                try
                {
                    // A 30-bit count of seconds since 2007-01-01; the top 2 bits of byte 3 hold the
                    // reason code instead.
                    Int64 timestamp = data[6] + data[5] * 256 + data[4] * 256 * 256 + (data[3]&0x3f) * 256 * 256 * 256;
                    DateTime Epoch = new DateTime(2007, 1, 1);
                    dcstruct.MTDate = Epoch.AddSeconds(timestamp);

                    // Records dated more than 360 days before or after the server's local clock
                    // return null and are not stored.
                    if (Math.Abs((DateTime.Now - dcstruct.MTDate).TotalDays) > 360)
                    {
                        return null;
                    }
                }
                catch
                {
                    return null;
                }
                // The top two bits of byte 3 are the reason code. Example: 0x85 gives reason 2 (so
                // sos is 1), while its low bits 0x05 become the top of the timestamp.
                Byte ReasonCode = (Byte)((data[3] & 0xC0) >> 6);
                dcstruct.addSensor("act", ReasonCode);
                if (ReasonCode == 2) dcstruct.addSensor("sos", 1);
                else dcstruct.addSensor("sos", 0);
                Byte nav_mask = data[7];
                int i = 8;
                if ((nav_mask & 0x01) > 0)
                {
                    Byte nav_mask2 = data[i++];
                    if ((nav_mask2 & 0x01) > 0)
                    {
                        // Latitude and longitude are big-endian 4-byte floats. The bytes are
                        // reversed before BitConverter.ToSingle, which reads in host byte order.
                        dcstruct.addSensor("lat", BitConverter.ToSingle(new Byte[] { data[i + 3], data[i + 2], data[i + 1], data[i + 0] }, 0));
                        i += 4;
                        dcstruct.addSensor("lon", BitConverter.ToSingle(new Byte[] { data[i + 3], data[i + 2], data[i + 1], data[i + 0] }, 0));
                        i += 4;
                    }
                    if ((nav_mask2 & 0x02) > 0)
                    {
                        // The altitude is a signed big-endian 16-bit value.
                        dcstruct.addSensor("alt", BitConverter.ToInt16(new Byte[] { data[i + 1], data[i + 0] }, 0));
                        i += 2;
                    }
                    if ((nav_mask2 & 0x04) > 0)
                    {
                        // Heading comes in 256 steps: 64 gives 90.0 and 255 gives about 358.6.
                        dcstruct.addSensor("angle", data[i++] * 360.0 / 256.0);
                    }
                    if ((nav_mask2 & 0x08) > 0)
                    {
                        dcstruct.addSensor("speed", data[i++]);
                    }
                    if ((nav_mask2 & 0x10) > 0)
                    {
                        dcstruct.addSensor("sat", data[i++]);
                    }
                    // LAC and cell id, 4 bytes as in the length pass, are skipped.
                    if ((nav_mask2 & 0x20) > 0)
                    {
                        i += 4;
                    }
                    if ((nav_mask2 & 0x40) > 0)
                    {
                        // Signal is scaled so that 31 (0x1F) gives 100; 15 gives about 48.4.
                        dcstruct.addSensor("gsm", (data[i++]*100.0)/0x1F);
                    }
                    if ((nav_mask2 & 0x80) > 0)
                    {
                        // This is a 4-byte big-endian value. C# evaluates the operands left to
                        // right, so the four i++ reads come in byte order.
                        dcstruct.addSensor("mnc", data[i++] * 256 * 256 * 256 + data[i++] * 256 * 256 + data[i++] * 256 + data[i++]);
                    }
                }
                if ((nav_mask & 0x02) > 0)
                {
                    // Only id 1 is stored, as bat. Other entries are read just to keep i aligned.
                    Byte count = data[i++];
                    if (count > 0)
                    {
                        for (int j = 0; j < count; j++)
                        {
                            Byte Sensor_ID = data[i++];
                            Byte Sensor_Value = data[i++];
                            if (Sensor_ID == 1) dcstruct.addSensor("bat", Sensor_Value);
                        }
                    }
                }
                if ((nav_mask & 0x04) > 0)
                {
                    // Only id 20 is stored, as hdop in tenths: 15 gives 1.5.
                    Byte count = data[i++];
                    if (count > 0)
                    {
                        for (int j = 0; j < count; j++)
                        {
                            Byte Sensor_ID = data[i++];
                            Int32 Sensor_Value = data[i++]*256 + data[i++];
                            if (Sensor_ID == 20) dcstruct.addSensor("hdop", Sensor_Value/10.0);
                        }
                    }
                }
                if ((nav_mask & 0x08) > 0)
                {
                    // Entries are consumed to keep i aligned; no sensor is recorded for them.
                    Byte count = data[i++];
                    if (count > 0)
                    {
                        for (int j = 0; j < count; j++)
                        {
                            Byte Sensor_ID = data[i++];
                            Int32 Sensor_Value = (Int32)(data[i++] * 256 * 256 * 256 + data[i++] * 256 * 256 + data[i++] * 256 + data[i++]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return null;
            }

            return dcstruct;
        }

        /// <summary>
        /// Maps an IO id to a sensor name and scale. Ids not listed add nothing. Examples: ai 12345
        /// gives 12.345, temppcb 253 gives 25.3, and therm11 65 gives 25.
        /// </summary>
        void Razbor_FM4_value(Byte ID, Int64 Value, ref MTInfo paket)
        {
            switch (ID)
            {
                case 0x01:
                    {
                        paket.addSensor("di1", Value);
                    } break;
                case 0x02:
                    {
                        paket.addSensor("di2", Value);
                    } break;
                case 0x03:
                    {
                        paket.addSensor("di3", Value);
                    } break;
                case 0x04:
                    {
                        paket.addSensor("di4", Value);
                    } break;
                case 0x05:
                    {
                        paket.addSensor("di5", Value);
                    } break;
                case 0x06:
                    {
                        paket.addSensor("di6", Value);
                    } break;
                case 0x07:
                    {
                        paket.addSensor("di7", Value);
                    } break;

                case 0x09:
                    {
                        paket.addSensor("ai1", (Value / 1000.0));
                    }
                    break;
                case 0x0A:
                    {
                        paket.addSensor("ai2", (Value / 1000.0));
                    } break;
                case 0x0B:
                    {
                        paket.addSensor("ai3", (Value / 1000.0));
                    } break;
                case 0x13:
                    {
                        paket.addSensor("ai4", (Value / 1000.0));
                    } break;
                case 0x15:
                    {
                        // Signal is multiplied by 20, so 5 gives 100.
                        paket.addSensor("gsm", Value * 20);

                    } break;
                // Питание
                case 0x42:
                    {
                        // Supply values pass through CheckNegative before the /1000 scaling, so
                        // 12500 gives 12.5.
                        paket.addSensor("extpwr", CheckNegative(Value) / 1000.0);
                    } break;
                case 0x43:
                    {
                        paket.addSensor("intpwr", CheckNegative(Value) / 1000.0);
                    } break;
                // Модем
                case 0x46:
                    {
                        paket.addSensor("temppcb", Value / 10.0);
                    } break;
                case 0x48:
                    {
                        paket.addSensor("therm1",Value / 10.0);
                    } break;
                case 0x49:
                    {
                        paket.addSensor("therm2", Value / 10.0);
                    } break;
                case 0x4A:
                    {
                        paket.addSensor("therm3", Value / 10.0);
                    } break;

                case 0x4C:
                    {
                        paket.addSensor("cnt1", Value);
                    } break;
                case 0x88:
                    {
                        paket.addSensor("cnt2", Value);
                    } break;
                case 0x89:
                    {
                        paket.addSensor("cnt3", Value);
                    } break;
                case 0x4E:
                    {
                        paket.addSensor("rfid1", Value);
                    } break;
                case 0x87:
                    {
                        paket.addSensor("rfid2", Value);
                    } break;
                case 0x69:
                    {
                        paket.addSensor("rfid3", Value);
                    } break;
                case 0x9D:
                    {
                        paket.addSensor("rfid4", Value);
                    } break;

                case 0x64:
                    {
                        paket.addSensor("lls1", Value);
                    } break;
                case 0x65:
                    {
                        paket.addSensor("lls2", Value);
                    } break;
                case 0x70:
                    {
                        paket.addSensor("lls11", Value);
                    } break;
                case 0x71:
                    {
                        paket.addSensor("lls12", Value);
                    } break;
                case 0x66:
                    {
                        paket.addSensor("therm11", Value-40);
                    } break;
                case 0x67:
                    {
                        paket.addSensor("therm12", Value - 40);
                    } break;
                case 0x7F:
                    {
                        paket.addSensor("therm13", Value - 40);
                    } break;
                case 0x80:
                    {
                        paket.addSensor("therm14", Value - 40);
                    } break;
                    
                case 0x81:
                    {
                        paket.addSensor("lls4", Value);
                    } break;
                case 0x82:
                    {
                        paket.addSensor("lls5", Value);
                    } break;
                case 0x83:
                    {
                        paket.addSensor("lls14", Value);
                    } break;
                case 0x84:
                    {
                        paket.addSensor("lls15", Value);
                    } break;
                case 0xC7:
                    {
                        paket.addSensor("dist", CheckNegative(Value));
                    } break;
                case 0xCB:
                    {
                        // This id writes the same name as 0x65, and 0x6A–0x6C below write
                        // therm1–therm3 unscaled under the names that 0x48–0x4A scale by 10.
                        paket.addSensor("lls2", Value);
                    } break;

                case 0x6A:
                    {
                        paket.addSensor("therm1", Value);
                    } break;
                case 0x6B:
                    {
                        paket.addSensor("therm2", Value);
                    } break;
                case 0x6C:
                    {
                        paket.addSensor("therm3", Value);
                    } break;
                case 0x6D:
                    {
                        paket.addSensor("therm4", Value);
                    } break;
                case 0x6E:
                    {
                        paket.addSensor("therm5", Value);
                    } break;
                case 0x7D:
                    {
                        paket.addSensor("freq1", Value);
                    } break;
                case 0x7E:
                    {
                        paket.addSensor("freq2", Value);
                    } break;
                // One value is recorded under two names.
                case 0x9B:
                    {
                        paket.addSensor("freq3", Value);
                        paket.addSensor("cnt4", Value);
                    } break;

                case 0x91:
                    {
                        paket.addSensor("can1", Value);
                    } break;
                case 0x92:
                    {
                        paket.addSensor("can2", Value);
                    } break;
                case 0x93:
                    {
                        paket.addSensor("can3", Value);
                    } break;
                case 0x94:
                    {
                        paket.addSensor("can4", Value);
                    } break;
                case 0x95:
                    {
                        paket.addSensor("can5", Value);
                    } break;
                case 0x96:
                    {
                        paket.addSensor("can6", Value);
                    } break;
                case 0x97:
                    {
                        paket.addSensor("can7", Value);
                    } break;
                case 0x98:
                    {
                        paket.addSensor("can8", Value);
                    } break;
                case 0x99:
                    {
                        paket.addSensor("can9", Value);
                    } break;

                case 0xAD:
                    {
                        paket.addSensor("can_speed", CheckNegative(Value));
                    } break;
                case 0xB6:
                    {
                        // The value is expressed as a percentage of 255: 255 gives 100 and 128
                        // gives about 50.2.
                        paket.addSensor("can_gas", CheckNegative(Value) * 100 / 255);
                    } break;
                case 0xB0:
                    {
                        paket.addSensor("can_tank", CheckNegative(Value) * 100 / 255);
                    } break;
                case 0xD2:
                    {
                        // A raw value of 8000 gives 2000.
                        paket.addSensor("can_rpm", CheckNegative(Value) / 4);
                    } break;
                case 0xDD:
                    {
                        paket.addSensor("can_drt", Value / 10.0);
                    } break;
                case 0xDC:
                    {
                        paket.addSensor("can_dist", Value);
                    } break;
                case 0xAB:
                    {
                        // A byte reported as -56 becomes 200 through CheckNegative, then 160 after
                        // the offset.
                        paket.addSensor("can_eng_temp", CheckNegative(Value) - 40);
                    } break;
            }
        }

        /// <summary>
        /// Reads a negative value as an unsigned 8- or 16-bit number: -56 gives 200 and -1000 gives
        /// 64536. Since -1 is at least -128, it gives 255 whatever its width. Values below -32768
        /// are returned unchanged, and non-negative values pass through.
        /// </summary>
        Double CheckNegative(Int64 Value)
        {
            if (Value >= 0) return Value;
            else
            {
                try
                {
                    if (Value >= -128) return 256 + Value;
                    if (Value >= -32768) return 65536 + Value;
                }
                catch
                {
                }
                return Value;
            }
        }
    }
}
