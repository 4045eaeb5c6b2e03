/*
 * Reads a tracker's binary stream in two frame types, turns each position record into an MTInfo,
 * stores it through ToDB and sends back a checksummed confirmation. checkProtocol scans a block of
 * bytes for either six-byte header to learn the device number. ProcessData appends every read to
 * the shared Buff and takes whole frames off its front. A 39-byte frame carries one record. A
 * 145-byte frame carries six 20-byte point blocks under one start time, and each block is rebuilt
 * into the 39-byte layout so that the single parser Razbor_Granit handles both. Razbor_Granit also
 * copies the device number into the worker's IMEI.
 */
namespace IxmeTec
{
    using System;
    
    public class Granit : Tworker
    {
        public Granit()
        {
            this.Name = "Granit";
            this.proto_pref = "granit";
        }

        /// <summary>
        /// Tries every offset and stops at the first one where either header starts with at least
        /// 13 bytes left (index + 12 &lt; len). The device number is the ushort at header offset 8,
        /// written as a decimal string. Example: a header at offset 3 in a 20-byte read passes (15
        /// &lt; 20), and the number comes from bytes 11 and 12. When no offset qualifies, the
        /// result is false and _IMEI stays empty.
        /// </summary>
        public override bool checkProtocol(byte[] data, int len, out string _IMEI)
        {
            _IMEI = "";
            int index = 0;
            int loop = 0;
            while (index < len)
            {
                // loop counts passes, and once it exceeds len the scan is forced to end.
                loop++;
                if ((((index + 12) < len) && ((((data[index] == 0x2b) && (data[index + 1] == 0x52)) && ((data[index + 2] == 0x52) &&
                    (data[index + 3] == 0x43))) && ((data[index + 4] == 0x42) && (data[index + 5] == 0x7e)))))
                {
                    uint deviceId = FM.Digy.ByteConverter.getUshortFromLI(data, index + 8);
                    _IMEI = deviceId.ToString();
                    return true;
                }
                if ((((index + 12) < len) && ((((data[index] == 0x2b) && (data[index + 1] == 0x44)) && ((data[index + 2] == 0x44) &&
                   (data[index + 3] == 0x41))) && ((data[index + 4] == 0x54) && (data[index + 5] == 0x7e)))))
                {
                    uint deviceId = FM.Digy.ByteConverter.getUshortFromLI(data, index + 8);
                    _IMEI = deviceId.ToString();
                    return true;
                }

                index++;
                if (loop > len)
                {
                    index = len;
                }

            }
            return false;
        }

        public override Tworker getNew()
        {
            return new Granit();
        }

        public override int ProcessData(byte[] data, int len)
        {
            // Each read is appended to Buff first, so a frame split across reads is completed on a
            // later call. attempts caps the loop at one pass per newly read byte.
            base.Buff.add(data, 0, len);
            int attempts = len;
            try
            {
                while (base.Buff.BuffHaveData() && (attempts > 0))
                {
                    attempts--;
                    // Short frame: 39 bytes (0x27), which must end in 13 and 10 at offsets 37 and
                    // 38.
                    if ((((base.Buff.getLength() > 5) && (base.Buff.getByte(0) == 0x2b)) && (((base.Buff.getByte(1) == 0x52) &&
                        (base.Buff.getByte(2) == 0x52)) && (((base.Buff.getByte(3) == 0x43) && (base.Buff.getByte(4) == 0x42)) && 
                        (base.Buff.getByte(5) == 0x7e)))))
                    {
                        // A frame whose header is here but not yet all of its bytes waits for the
                        // next read.
                        if (base.Buff.getLength() <= 0x26) return 0;
                        byte[] tdb;
                        // tdb receives the frame's 39 bytes. The buffer front moves only through
                        // the NextByteStartSection calls below.
                        base.Buff.getPaket(0x27, out tdb);

                        // A wrong terminator drops everything buffered, not just this frame, and
                        // ends the call.
                        if ((base.Buff.getByte(37) != 13) || (base.Buff.getByte(38) != 10))
                        {
                            base.Buff.clear();
                            return 0;
                        }
                        // The frame's XOR checksum is carried as two uppercase hex characters at
                        // offsets 35 and 36, so a checksum of 0x3A must arrive as the bytes '3'
                        // and 'A'. On a match the record is stored, confirmed and all 39 bytes
                        // consumed. On a mismatch only one byte is skipped, so a later header can
                        // still be found.
                        byte crc = CRC.CRCxor(tdb, 0, 34);
                        if (crc.ToString("X2") == System.Convert.ToChar(base.Buff.getByte(35)).ToString() + System.Convert.ToChar(base.Buff.getByte(36)).ToString())
                        {
                            MTInfo info = this.Razbor_Granit(tdb);
                            this.ToDB(info);
                            this.Granit39SendConfirm(tdb);
                            base.Buff.NextByteStartSection(0x27);
                        }
                        else
                        {
                            base.Buff.NextByteStartSection();
                        }
                    }
                    else
                        if ((((base.Buff.getLength() > 5) && (base.Buff.getByte(0) == 0x2b)) && (((base.Buff.getByte(1) == 0x44) &&
                            (base.Buff.getByte(2) == 0x44)) && (((base.Buff.getByte(3) == 0x41) && (base.Buff.getByte(4) == 0x54)) &&
                            (base.Buff.getByte(5) == 0x7e)))))
                        {
                            // Long frame: 145 bytes (offsets 0 to 0x90). The call returns and
                            // waits until all of them are buffered.
                            if (base.Buff.getLength() <= 0x90) return 0;
                            // Byte 10 must be 4. Any other value, a bad terminator at 0x8F and
                            // 0x90, or an empty first block discards the whole buffer unconfirmed.
                            if (Buff.getByte(10) != 4)
                            {
                                Buff.clear();
                                return 0;
                            }

                            if ((base.Buff.getByte(0x8f) != 13) || (base.Buff.getByte(0x90) != 10))
                            {
                                base.Buff.clear();
                                return 0;
                            }
                            // Bytes 20, 21 and 34 are offsets 2, 3 and 16 of the first point
                            // block, which starts at 18. 0xFE in all three marks that block as
                            // empty.
                            if (Buff.getByte(20) == 0xfe && Buff.getByte(21) == 0xfe && Buff.getByte(34) == 0xfe)
                            {
                                base.Buff.clear();
                                return 0;
                            }

                            // tdb is built in the 39-byte layout. The long-frame header stays at 0
                            // to 5, so Razbor_Granit reports bb = 1. The device number goes to 8
                            // and 9, the frame's start time (bytes 14 to 17) to 10 to 13, and a
                            // 20-byte point block to 14 to 33. No checksum or terminator is filled
                            // in, because Razbor_Granit reads no further than offset 33.
                            byte[] tdb = new byte[0x27];
                            uint step = 14;
                            tdb[0] = 0x2b;
                            tdb[1] = 0x44;
                            tdb[2] = 0x44;
                            tdb[3] = 0x41;
                            tdb[4] = 0x54;
                            tdb[5] = 0x7e;
                            tdb[6] = 0x1a;
                            tdb[7] = 0;
                            tdb[8] = base.Buff.getByte(8);
                            tdb[9] = base.Buff.getByte(9);
                            tdb[10] = base.Buff.getByte(14);
                            tdb[11] = base.Buff.getByte(15);
                            tdb[12] = base.Buff.getByte(0x10);
                            tdb[13] = base.Buff.getByte(0x11);
                            for (int i = 0; i <= 19; i++)
                                tdb[i + 14] = base.Buff.getByte(i + 0x12);

                            MTInfo info2 = this.Razbor_Granit(tdb);
                            this.ToDB(info2);

                            // time is the first block's time, and step is the 16-bit value at
                            // bytes 138 and 139, low byte first. Each later block gets the
                            // previous time plus step: a start of 1000 with step 30 gives 1000,
                            // 1030, 1060, 1090, 1120 and 1150.
                            uint time = FM.Digy.ByteConverter.getUintFromLI(tdb, 10);
                            step = base.Buff.getByte(138 ) + (uint)base.Buff.getByte(139 ) * 0x100;
                            for (int i = 0; i <= 19; i++)
                                tdb[i + 14] = base.Buff.getByte(i + 0x26);
                            time += step;
                            // The advanced time is written back into tdb with its lowest byte at
                            // 10 and its highest at 13.
                            tdb[13] = (byte)((time & Convert.ToUInt32("FF000000", 16)) >> 24);
                            tdb[12] = (byte)((time & Convert.ToUInt32("FF0000", 16)) >> 16);
                            tdb[11] = (byte)((time & Convert.ToUInt32("FF00", 16)) >> 8);
                            tdb[10] = (byte)(time & Convert.ToUInt32("FF", 16));

                            // An empty block (0xFE at block offsets 2, 3 and 16, which land at tdb
                            // 16, 17 and 30) is not stored. Its time step is still counted, so the
                            // blocks after it keep their own times.
                            if (tdb[16] == 0xfe && tdb[17] == 0xfe && tdb[30] == 0xfe)
                            {
                            }
                            else
                            {
                                MTInfo info3 = this.Razbor_Granit(tdb);
                                this.ToDB(info3);
                            }

                            // Blocks three to six start at 0x3A, 0x4E, 0x62 and 0x76, 20 bytes
                            // apart, and repeat the same copy, time step and empty check.
                            for (int i = 0; i <= 19; i++)
                                tdb[i + 14] = base.Buff.getByte(i + 0x3A);
                            time += step;
                            tdb[13] = (byte)((time & Convert.ToUInt32("FF000000", 16)) >> 24);
                            tdb[12] = (byte)((time & Convert.ToUInt32("FF0000", 16)) >> 16);
                            tdb[11] = (byte)((time & Convert.ToUInt32("FF00", 16)) >> 8);
                            tdb[10] = (byte)(time & Convert.ToUInt32("FF", 16));
                            
                            if (tdb[16] == 0xfe && tdb[17] == 0xfe && tdb[30] == 0xfe)
                            {
                            }
                            else
                            {
                                MTInfo info4 = this.Razbor_Granit(tdb);
                                this.ToDB(info4);
                            }

                            for (int i = 0; i <= 19; i++)
                                tdb[i + 14] = base.Buff.getByte(i + 0x4E);
                            time += step;
                            tdb[13] = (byte)((time & Convert.ToUInt32("FF000000", 16)) >> 24);
                            tdb[12] = (byte)((time & Convert.ToUInt32("FF0000", 16)) >> 16);
                            tdb[11] = (byte)((time & Convert.ToUInt32("FF00", 16)) >> 8);
                            tdb[10] = (byte)(time & Convert.ToUInt32("FF", 16));

                            if (tdb[16] == 0xfe && tdb[17] == 0xfe && tdb[30] == 0xfe)
                            {
                            }
                            else
                            {
                                MTInfo info5 = this.Razbor_Granit(tdb);
                                this.ToDB(info5);
                            }

                            for (int i = 0; i <= 19; i++)
                                tdb[i + 14] = base.Buff.getByte(i + 0x62);
                            time += step;
                            tdb[13] = (byte)((time & Convert.ToUInt32("FF000000", 16)) >> 24);
                            tdb[12] = (byte)((time & Convert.ToUInt32("FF0000", 16)) >> 16);
                            tdb[11] = (byte)((time & Convert.ToUInt32("FF00", 16)) >> 8);
                            tdb[10] = (byte)(time & Convert.ToUInt32("FF", 16));
                            if (tdb[16] == 0xfe && tdb[17] == 0xfe && tdb[30] == 0xfe)
                            {
                            }
                            else
                            {
                                MTInfo info6 = this.Razbor_Granit(tdb);
                                this.ToDB(info6);
                            }

                            for (int i = 0; i <= 19; i++)
                                tdb[i + 14] = base.Buff.getByte(i + 0x76);
                            time += step;
                            tdb[13] = (byte)((time & Convert.ToUInt32("FF000000", 16)) >> 24);
                            tdb[12] = (byte)((time & Convert.ToUInt32("FF0000", 16)) >> 16);
                            tdb[11] = (byte)((time & Convert.ToUInt32("FF00", 16)) >> 8);
                            tdb[10] = (byte)(time & Convert.ToUInt32("FF", 16));

                            if (tdb[16] == 0xfe && tdb[17] == 0xfe && tdb[30] == 0xfe)
                            {
                            }
                            else
                            {
                                MTInfo info7 = this.Razbor_Granit(tdb);
                                this.ToDB(info7);
                            }

                            // The confirmation carries the frame's packet number from bytes 12 and
                            // 13, plus the device number still in tdb 8 and 9, since only offsets
                            // 10 to 33 were rewritten. After it, all 145 bytes are consumed.
                            byte[] packetNum = new byte[2];
                            packetNum[0] = base.Buff.getByte(0x0c);
                            packetNum[1] = base.Buff.getByte(0x0d);
                            this.Granit126SendConfirm(tdb, packetNum);
                            base.Buff.NextByteStartSection(145);
                    }
                    else
                        base.Buff.NextByteStartSection();
                }
            }
            catch (Exception exception)
            {
                // An exception anywhere in the loop is logged, empties the buffer and ends the
                // call. The method returns 0 on every path.
                base.ToLog("Ошибка обработки принятых данных", exception);
                base.Buff.clear();
                return 0;
            }
            return 0;
        }
        #region Granit39SendConfirm
        /// <summary>
        /// Otvet paketa granit 39
        /// </summary>
        private void Granit39SendConfirm(byte[] tdb)
        {
            try
            {
                // The 21-byte reply is an eight-character prefix, the bytes 6 and 0, the record's
                // four time bytes, the device number, '*', the XOR checksum as two hex characters,
                // and 13 10. Exceptions are logged here, not thrown, so a failed reply does not
                // reach ProcessData's handler and clear the buffer.
                byte[] answBytes = new byte[21];
                answBytes[0] = System.Convert.ToByte('B');
                answBytes[1] = System.Convert.ToByte('B');
                answBytes[2] = System.Convert.ToByte('+');
                answBytes[3] = System.Convert.ToByte('U');
                answBytes[4] = System.Convert.ToByte('G');
                answBytes[5] = System.Convert.ToByte('R');
                answBytes[6] = System.Convert.ToByte('C');
                answBytes[7] = System.Convert.ToByte('~');
                answBytes[8] = 6;
                answBytes[9] = 0;
                answBytes[10] = tdb[10];
                answBytes[11] = tdb[11];
                answBytes[12] = tdb[12];
                answBytes[13] = tdb[13];
                answBytes[14] = tdb[8];
                answBytes[15] = tdb[9];
                answBytes[16] = System.Convert.ToByte('*');


                // X2 keeps a leading zero, so a checksum of 0x07 is sent as '0' and '7'.
                byte n = CRC.CRCxor(answBytes, 0, 16);
                string hex = n.ToString("X2");
                answBytes[17] = System.Convert.ToByte(hex[0]);
                answBytes[18] = System.Convert.ToByte(hex[1]);
                answBytes[19] = (byte)13;
                answBytes[20] = (byte)10;

                this.SendAnswer(answBytes);

            }
            catch (Exception ex)
            {
                this.ToLog("Granit39Answer error", ex);
            }
        }
        #endregion
        #region Granit126SendConfirm
        /// <summary>
        /// Otvet paketa granit 126
        /// </summary>
        private void Granit126SendConfirm(byte[] tdb, byte[] packetNum)
        {
            try
            {
                // The 19-byte reply to a long frame has the same shape as the 21-byte one. It has
                // 4 at byte 8 and the two packet-number bytes in place of the four time bytes.
                byte[] answBytes = new byte[19];
                answBytes[0] = System.Convert.ToByte('B');
                answBytes[1] = System.Convert.ToByte('B');
                answBytes[2] = System.Convert.ToByte('+');
                answBytes[3] = System.Convert.ToByte('A');
                answBytes[4] = System.Convert.ToByte('R');
                answBytes[5] = System.Convert.ToByte('C');
                answBytes[6] = System.Convert.ToByte('F');
                answBytes[7] = System.Convert.ToByte('~');
                answBytes[8] = 4;
                answBytes[9] = 0;
                answBytes[10] = packetNum[0];
                answBytes[11] = packetNum[1];
                answBytes[12] = tdb[8];
                answBytes[13] = tdb[9];
                answBytes[14] = System.Convert.ToByte('*');


                // 14 is the index of '*' here, just as 16 is in the 21-byte reply.
                byte n = CRC.CRCxor(answBytes, 0, 14);
                string hex = n.ToString("X2");
                answBytes[15] = System.Convert.ToByte(hex[0]);
                answBytes[16] = System.Convert.ToByte(hex[1]);
                answBytes[17] = (byte)13;
                answBytes[18] = (byte)10;

                this.SendAnswer(answBytes);

            }
            catch (Exception ex)
            {
                this.ToLog("Granit126Answer error", ex);
            }
        }
        #endregion

        /// <summary>
        /// Turns a record in the 39-byte layout into an MTInfo. It starts from the worker's current
        /// IMEI, replaces it with the device number from bytes 8 and 9, and writes that back to the
        /// worker. Any exception is logged and yields null, which is then what ProcessData hands to
        /// ToDB.
        /// </summary>
        private MTInfo Razbor_Granit(byte[] data)
        {
            MTInfo info = new MTInfo();
            info.IMEI = IMEI;
            info.SRVDate = DateTime.Now.ToUniversalTime();
            try
            {
                // bb is 1 only for records that carry the long-frame header.
                if ((data[1] == 0x44) && ((data[2] == 0x44) && (data[3] == 0x41)) && (data[4] == 0x54))
                {
                    info.addSensor("bb", 1.0);
                }
                else
                    info.addSensor("bb", 0.0);
                info.IMEI = FM.Digy.ByteConverter.getUshortFromLI(data, 8).ToString();
                IMEI = info.IMEI;

                try
                {
                    // Bytes 10 to 13 are seconds added to the start instant built on the next
                    // line. A result more than 182 days from the server clock, in either
                    // direction, or one that fails to convert, becomes DateTime.MinValue.
                    uint UT = FM.Digy.ByteConverter.getUintFromLI(data, 10);
                    DateTime dtPrev = new DateTime(1970, 1, 1, 0, 0, 0);
                    info.MTDate = dtPrev.AddSeconds(UT);
                    if (Math.Abs((DateTime.Now - info.MTDate).TotalDays) > 182)
                    { info.MTDate = DateTime.MinValue; }
                }
                catch
                {
                    info.MTDate = DateTime.MinValue;
                }

                // Byte 14 holds the flag bits tested further down. The high nibble of byte 15 is
                // the satellite count, so 0x93 gives 9.
                int flags = data[14];
                info.addSensor("sat", (double)((byte)((data[15] & 240) >> 4)));
                // Longitude is whole degrees in byte 16 plus thousandths of a minute in bytes 18
                // and 19, low byte first. Bytes 0x30 and 0x75 give 30000, which is 30.000 minutes,
                // so degree 37 becomes 37.5.
                double lon = data[18] + (data[19] * 0x100);
                lon = (double)(lon / 1000.0);
                lon = (double)(lon / 60.0);
                lon += data[16];
                info.addSensor("lon", lon);
                // Latitude uses byte 17 and bytes 20 and 21 in the same way.
                double lat = data[20] + (data[21] * 0x100);
                lat = (double)(lat / 1000.0);
                lat = (double)(lat / 60.0);
                lat += data[17];
                info.addSensor("lat", lat);
                info.addSensor("speed", (double)(data[22] * 1.852));
                int angle = data[0x17];
                info.addSensor("dist", (double)(data[0x18] + (data[0x19] * 0x100)));
                // Each analog input is 10 bits: a low byte at 26 to 29 and two high bits packed in
                // byte 30, with ai4 in bits 7-6 down to ai1 in bits 1-0, divided by 100. Example:
                // byte 29 = 0x10 with byte 30 = 0x40 gives 256 + 16 = 272, so ai4 = 2.72.
                int adc = data[0x1d] + (((data[30] & 0xc0) >> 6) * 0x100);
                info.addSensor("ai4", ((double)adc) / 100.0);
                adc = data[0x1c] + (((data[30] & 0x30) >> 4) * 0x100);
                info.addSensor("ai3", ((double)adc) / 100.0);
                adc = data[0x1b] + (((data[30] & 12) >> 2) * 0x100);
                info.addSensor("ai2", ((double)adc) / 100.0);
                adc = data[0x1a] + ((data[30] & 3) * 0x100);
                info.addSensor("ai1", ((double)adc) / 100.0);
                // Altitude is byte 31 times 10, and act is byte 33 unchanged.
                info.addSensor("alt", (double)(data[0x1f] * 10));
                info.addSensor("act", (double)data[0x21]);
                // In the flag byte, bit 1 sets sos, and a clear bit 7, 4 or 5 adds sat again as 0.
                // Bit 6 adds 256 to the course byte, so course 0x2C with bit 6 set gives 300.
                if ((flags & 0x80) == 0)
                    info.addSensor("sat", 0.0);
                if ((flags & 2) > 0)
                    info.addSensor("sos", 1.0);
                else
                    info.addSensor("sos", 0.0);
                if ((flags & 0x10) == 0)
                {
                    info.addSensor("sat", 0.0);
                }
                if ((flags & 0x20) == 0)
                {
                    info.addSensor("sat", 0.0);
                }
                if ((flags & 0x40) > 0)
                    info.addSensor("angle", (double)(angle + 0x100));
                else
                    info.addSensor("angle", (double)angle);
                // Coordinates outside longitude 1 to 180 or latitude 20 to 70 also add sat as 0.
                if ((lon < 1.0) || (lat < 20.0) || (lon > 180.0) || (lat > 70.0))
                    info.addSensor("sat", 0.0);
            }
            catch (Exception exception)
            {
                base.ToLog("razbor_Granit error", exception);
                return null;
            }
            return info;
        }

        public override bool SendCommand(Tmsg command)
        {
            // The command text is sent as ASCII with "\r\n" appended and then marked sent through
            // KomSended. A null or empty message sends nothing, yet true is returned either way.
            if (!string.IsNullOrEmpty(command.Message))
            {
                string s = command.Message + "\r\n";
                byte[] tdb = System.Text.Encoding.ASCII.GetBytes(s);
                this.SendAnswer(tdb);
                KomSended(command);
            }
            return true;
        }
    }
}
