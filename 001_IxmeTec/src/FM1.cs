/*
 * Decodes a binary tracker protocol that arrives over a stream. checkProtocol recognises a device
 * by an opening login of the bytes 0 and 15 followed by 15 ASCII digits. ProcessData then collects
 * the incoming chunks in the inherited Buff and cuts them into login and data frames. Each
 * complete data frame is split into records: Razbor_FM1 decodes each record into an MTInfo,
 * Razbor_FM1_value names its IO elements, and the batch goes to ToDB oldest first. Only then is
 * the frame dropped from Buff and acknowledged with its record count. Every decoded record is
 * stamped with the IMEI field that either login path sets, so records decoded before any login
 * carry whatever IMEI holds at that time.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace IxmeTec
{
    /// <summary>
    /// The parser state lives in the inherited Buff and IMEI members, and getNew returns a fresh
    /// FM1 whose constructor sets Name.
    /// </summary>
    public class FM1 : Tworker
    {

        public FM1()
            : base()
        {
            this.Name = "Teltonika-FM1";
        }
        public override Tworker getNew()
        {
            return new FM1();
        }


        /// <summary>
        /// Accepts only a buffer of at least 17 bytes that starts with 0, 15 and whose next 15
        /// bytes are all ASCII digits. The IMEI of 15 characters is stored both in the out
        /// parameter and in the IMEI field. On a non-digit it returns false, leaves the field
        /// unchanged, and leaves _IMEI holding only the digits read so far.
        /// </summary>
        public override bool checkProtocol(byte[] data, int len, out string _IMEI)
        {
            _IMEI = "";

            if (len >= 17 && data[0] == 0 && data[1] == 15)
            {
                for (int i = 2; i <= 16; i++)
                {
                    if ((data[i] < 0x30) || (data[i] > 0x39)) { return false; }
                    _IMEI += ((char)data[i]).ToString();
                }
                this.IMEI = _IMEI;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Appends the new chunk to Buff, then loops over whatever frames the buffer now starts
        /// with; bytes left over stay in Buff for the next call. PacketTotal limits the loop to len
        /// passes, so a buffer that neither advances nor empties cannot loop forever, and each
        /// branch that cannot make progress sets it to 0 to stop. The method returns 0 on every
        /// path.
        /// </summary>
        public override int ProcessData(byte[] data, int len)
        {
            Buff.add(data, 0, len);
            int PacketTotal = len;

            try
            {

                while (Buff.BuffHaveData() && (PacketTotal > 0))
                {
                    PacketTotal--;

                    // CheckID
                    if ((Buff.getLength() >= 17) && (Buff.getByte(0) == 0) && (Buff.getByte(1) == 15))
                    {
                        // A login in mid-stream is answered with the single byte 0x01 and its 17
                        // bytes are removed; unlike checkProtocol, this path does not check that
                        // the characters are digits. The pass does not end here, so a data frame
                        // that follows in the same buffer is tested right below.
                        IMEI = "";
                        for (int i = 2; i <= 16; i++)
                        {
                            IMEI += ((char)Buff.getByte(i)).ToString();
                        }
                        SendAnswer(new byte[] { 0x01 });
                        Buff.NextByteStartSection(17);
                    }

                    // FM4?
                    if ((Buff.getLength() > 15) && (Buff.getByte(0) == 0) && (Buff.getByte(1) == 0) && (Buff.getByte(2) == 0) && (Buff.getByte(3) == 0))
                    {
                        // A data frame starts with four zero bytes, and bytes 5 to 7 give its data
                        // length as a 24-bit big-endian number; byte 4 is not read. For bytes 5..7
                        // = 00 01 2C the length is 300, so the whole frame takes 300 + 12 = 312
                        // bytes, and that many must be in Buff before parsing starts.
                        int DataLegth = (Buff.getByte(5) * 256 * 256) + (Buff.getByte(6) * 256) + Buff.getByte(7);
                        if ((Buff.getLength() > 15) && (Buff.getByte(8) == 0x08))
                        {
                            if (DataLegth + 12 <= Buff.getLength())
                            {
                                // Byte 9 holds the record count, and the first record starts at
                                // byte 10.
                                int count = Buff.getByte(9);

                                List<MTInfo> _pakets = new List<MTInfo>();

                                int index = 0;
                                // Each record's size is found by walking its four IO groups from
                                // the record base 9 + index. Offset 27 holds the count of 1-byte
                                // elements, and each element is an ID byte plus its value, hence
                                // the multipliers 2, 3, 5 and 9; each count byte adds 1. A record
                                // with no IO elements gives 27 + 1 + 1 + 1 = 30, so index moves on
                                // by 30.
                                for (int i = 1; i <= count; i++)
                                {
                                    int HaveSize = 27;
                                    int RecordSize = Buff.getByte(9 + index + HaveSize);
                                    // A count byte of 0xFF ends the loop at once. The records
                                    // decoded so far are still saved, and the frame is still
                                    // removed and confirmed with the full count from byte 9.
                                    if (RecordSize == 0xFF) { break; };
                                    if (RecordSize > 0) RecordSize *= 2;
                                    HaveSize = HaveSize + RecordSize + 1;

                                    RecordSize = Buff.getByte(9 + index + HaveSize);
                                    if (RecordSize == 0xFF) { break; };
                                    if (RecordSize > 0) RecordSize *= 3;
                                    HaveSize = HaveSize + RecordSize + 1;

                                    RecordSize = Buff.getByte(9 + index + HaveSize);
                                    if (RecordSize == 0xFF) { break; };
                                    if (RecordSize > 0) RecordSize *= 5;
                                    HaveSize = HaveSize + RecordSize + 1;

                                    RecordSize = Buff.getByte(9 + index + HaveSize);
                                    if (RecordSize == 0xFF) { break; };
                                    if (RecordSize > 0) RecordSize *= 9;
                                    HaveSize = HaveSize + RecordSize;

                                    // RecordBody spans HaveSize + 1 bytes from base 9 + index, so
                                    // its indexes match the offsets Razbor_FM1 reads. Its byte 0
                                    // is the byte just before the record: the count byte for the
                                    // first record, and the last byte of the previous record after
                                    // that. That byte is overwritten with 0x08, and Razbor_FM1
                                    // never reads it.
                                    byte[] RecordBody = null;
                                    Buff.getPaket(HaveSize + 1, 9 + index, out RecordBody);
                                    index += HaveSize;

                                    RecordBody[0] = 0x08;

                                    // A null result, from a bad timestamp or an index past the
                                    // end, is dropped rather than saved.
                                    MTInfo _MTInfo = Razbor_FM1(RecordBody);
                                    if (_MTInfo != null) _pakets.Add(_MTInfo);
                                } // раскладка на пакеты

                                // Records are written before the frame is removed from Buff and
                                // before the device gets its confirmation.
                                ReversePaketsAnd2DB(_pakets);
                                Buff.NextByteStartSection(DataLegth + 12);
                                FM4SendConfirm((byte)count);
                            } // DataLeght
                            else
                            {
                                // The frame is not complete yet, so the loop stops and the bytes
                                // wait for the next call.
                                PacketTotal = 0;
                            } // DataLeght
                        } // 0x08
                        else
                            Buff.NextByteStartSection();
                    }
                    else
                    {
                        // Fewer than 17 bytes may be a login or the first bytes of a frame still
                        // arriving, so they wait for the next call.
                        if (Buff.getLength() < 17) PacketTotal = 0;
                        else Buff.NextByteStartSection();
                    }

                }
            }
            catch (Exception e)
            {
                // Any exception here throws away every buffered byte, including a partial frame,
                // after it is logged.
                ToLog("Ошибка обработки принятых данных", e);
                Buff.clear();
                return 0;
            }

            return 0;
        }

        /// <summary>
        /// Sends records to ToDB in ascending time, judging the order from the first two records
        /// only: if the first is newer, the whole list is written backwards. For example, 10:02,
        /// 10:01, 10:00 is written as 10:00, 10:01, 10:02. A list whose first two dates are equal
        /// or ascending is written as it is. An exception is logged and stops the writing, and
        /// records already written stay written.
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
                List<MTInfo> writes = null;
                if (pakets[0].MTDate > pakets[1].MTDate)
                {
                    writes = new List<MTInfo>();
                    for (int i = (pakets.Count - 1); i >= 0; i--)
                    {
                        writes.Add(pakets[i]);
                    }
                }
                else writes = pakets;

                if (writes == null) return;
                foreach (MTInfo m in writes)
                {
                    ToDB(m);
                }
            }
            catch (Exception e)
            {
                ToLog("Ошибка реверсирования данных FM1", e);
            }
        }

        /// <summary>
        /// Acknowledges a frame with four bytes whose last byte is the count, so 3 records send 00
        /// 00 00 03. Send errors are logged and not passed on, so ProcessData carries on.
        /// </summary>
        private void FM4SendConfirm(byte reclen)
        {
            try
            {
                SendAnswer(new byte[] { 0x00, 0x00, 0x00, reclen });
            }
            catch (Exception e)
            {
                ToLog("Fm4sendAnswer error", e);
            }
        }
        /// <summary>
        /// Decodes one record copy from ProcessData into an MTInfo, stamping the server receive
        /// time in UTC next to the device time. Any exception, including an index past the end of
        /// data, returns null, so a malformed record is dropped rather than partly filled.
        /// </summary>
        private MTInfo Razbor_FM1(byte[] data)
        {
            MTInfo MTInfoBody = new MTInfo();
            MTInfoBody.SRVDate = DateTime.Now.ToUniversalTime();
            MTInfoBody.IMEI = IMEI;

            try
            {
                //Timestamp
                try
                {
                    // Builds the time from bytes 3 to 8 as a big-endian millisecond count,
                    // ignoring bytes 1 and 2, then truncates it to whole seconds after 1970-01-01.
                    // Bytes 3..8 = 00 00 00 00 03 E8 give 1000 ms, which becomes 1970-01-01
                    // 00:00:01.
                    Int64 tmpi;
                    tmpi = (Int64)data[7];
                    Int64 timestamp = data[8] + tmpi * 0x100;
                    tmpi = (Int64)data[6];
                    timestamp = timestamp + tmpi * 0x100 * 0x100;
                    tmpi = (Int64)data[5];
                    timestamp = timestamp + tmpi * 0x100 * 0x100 * 0x100;
                    tmpi = (Int64)data[4];
                    timestamp = timestamp + tmpi * 0x100 * 0x100 * 0x100 * 0x100;
                    tmpi = (Int64)data[3];
                    timestamp = timestamp + tmpi * 0x100 * 0x100 * 0x100 * 0x100 * 0x100;
                    timestamp /= 1000;
                    DateTime D1 = new DateTime(1970, 01, 01, 0, 0, 0);
                    MTInfoBody.MTDate = D1.AddSeconds(timestamp);
                }
                catch (Exception)
                {
                    return null;
                }

                MTInfoBody.addSensor("act", data[9]);

                // Byte 10 shifted by 24 lands in the int sign bit, so the four big-endian bytes
                // form a signed value and negative coordinates stay negative. The value is then
                // divided by 10^7, so 05 F5 E1 00 = 100000000 gives 10.0.
                double tmpl = (double)(data[13] + (data[12] << 8) + (data[11] << 16) + (data[10] << 24));
                tmpl /= 10000000;
                MTInfoBody.addSensor("lon", tmpl);

                tmpl = (double)(data[17] + (data[16] << 8) + (data[15] << 16) + (data[14] << 24));
                tmpl /= 10000000;
                MTInfoBody.addSensor("lat", tmpl);


                // Altitude is read as a signed 16-bit value, so FF FE gives -2. Angle (bytes
                // 20..21) and speed (bytes 23..24) are unsigned and big-endian, and bytes 25 and
                // 26 are not read.
                MTInfoBody.addSensor("alt", (double)((Int16)(data[19] + (Int16)(data[18] << 8))));
                MTInfoBody.addSensor("angle", (double)data[21] + ((double)data[20] * (double)256));
                MTInfoBody.addSensor("sat", (double)data[22]);
                MTInfoBody.addSensor("speed", (double)data[24] + ((double)data[23] * (double)256));

                // Every record gets shake_lvl = 0 here; an element with ID 0xFD passes shake_lvl
                // to addSensor again with the reported value.
                MTInfoBody.addSensor("shake_lvl", 0);

                try
                {
                    // The IO groups are read in the same order ProcessData used to size the
                    // record: values of 1, 2, 4 and 8 bytes. Each group is a count byte followed
                    // by ID/value pairs, and both branches step past the count byte, so an empty
                    // group takes one byte.
                    int i = 27;
                    byte count = data[i];
                    if (count > 0)
                    {
                        i++;
                        for (int k = 0; k < count; k++)
                        {
                            long tmpi = data[i + 1];
                            Razbor_FM1_value(data[i], tmpi, ref MTInfoBody);
                            i += 2;
                        }
                    }
                    else i++;

                    byte count2 = data[i];
                    if (count2 > 0)
                    {
                        i++;
                        for (int k = 0; k < count2; k++)
                        {
                            // ByteConverter reads the value from the byte after the ID, and the
                            // steps of 3, 5 and 9 skip the ID plus the value.
                            Int64 tmpi = FM.Digy.ByteConverter.getShortFromBI(data, i + 1);
                            Razbor_FM1_value(data[i], tmpi, ref MTInfoBody);
                            i += 3;
                        }
                    }
                    else i++;

                    byte count4 = data[i];
                    if (count4 > 0)
                    {
                        i++;
                        for (int k = 0; k < count4; k++)
                        {
                            Int64 tmpi = FM.Digy.ByteConverter.getIntFromBI(data, i + 1);
                            Razbor_FM1_value(data[i], tmpi, ref MTInfoBody);
                            i += 5;
                        }
                    }
                    else i++;

                    byte count8 = data[i];
                    if (count8 > 0)
                    {
                        i++;
                        for (int k = 0; k < count8; k++)
                        {
                            Int64 tmpi = FM.Digy.ByteConverter.getLongFromBI(data, i + 1);
                            Razbor_FM1_value(data[i], tmpi, ref MTInfoBody);
                            i += 9;
                        }
                    }
                    else i++;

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

            return MTInfoBody;
        }

        /// <summary>
        /// Maps an element ID to a sensor on paket, scaling some values. IDs 9, 0x42, 0x43 and 0x57
        /// are divided by 1000, 0x48 and 0x53 by 10, and 0x71 and 0x72 by 100, while 0x15 is
        /// multiplied by 20; for example, 0x42 with 12500 stores 12.5. Cases that only break drop
        /// the value. An ID with no case is stored under a fixed prefix followed by its decimal
        /// number, so ID 250 ends in "250".
        /// </summary>
        private void Razbor_FM1_value(Byte ID, Int64 Value, ref MTInfo paket)
        {
            switch (ID)
            {
                case 1: paket.addSensor("di1", Value); break;
                case 2: paket.addSensor("di2", Value); break;
                case 3: paket.addSensor("di3", Value); break;
                case 4: paket.addSensor("di4", Value); break;
                // Some names are fed by two IDs: 5 and 0x6F both give can_eng_temp, 6 and 0x55
                // can_rpm, 7 and 0x52 can_gas, and 8 and 0x51 can_speed. For can_dist, 0x0A stores
                // the raw value and 0x57 stores it divided by 1000.
                case 5: paket.addSensor("can_eng_temp", Value); break;
                case 6: paket.addSensor("can_rpm", Value); break;
                case 7: paket.addSensor("can_gas", Value); break;
                case 8: paket.addSensor("can_speed", Value); break;
                case 9: paket.addSensor("ai1", Value / 1000.0); break;
                case 0x0A: paket.addSensor("can_dist", Value); break;
                case 0x0B: break;//iccid1
                case 0x13: break;//iccid2
                case 0x15: paket.addSensor("gsm", Value * 20); break;
                case 0x42: paket.addSensor("extpwr", (double)Value / 1000.0); break;
                case 0x43: paket.addSensor("intpwr", (double)Value / 1000.0); break;
                case 0x46: break; // MOVEMENT
                case 0x48: { paket.addSensor("therm1", Value / 10.0); break; } //TEMPERATURE 1 (< FW 3.00.04) x0.1°C
                case 0x49: break; // TEMPERATURE 2 (< FW 3.00.04) x0.1°C
                case 0x4A: break; // TEMPERATURE 3 (< FW 3.00.04) x0.1°C
                case 0x6A: {
                        paket.addSensor("therm10", Value);
                        break;
                    } // TEMPERATURE_0
                case 0x4C: break; // ADC 2 x100 mV
                case 0x4E: {
                        // BitConverter lays Value out in the platform's byte order before
                        // ByteConverter reads it back as unsigned. The mask then keeps the low 56
                        // bits, so 0x0100000000000001 becomes 0x1, while rfid keeps the raw value.
                        byte[] ToInt64 = BitConverter.GetBytes(Value);
                        UInt64 rfid88 = FM.Digy.ByteConverter.getUlongFromBI(ToInt64, 0);
                        rfid88 &= (UInt64)0xFFFFFFFFFFFFFF;
                        paket.addSensor("rfid", Value);
                        paket.addSensor("rfid88", rfid88);
                        break;
                    } // IBUTTON 
                case 0xCF: paket.addSensor("rfid2", Value); break;
                case 0x51: paket.addSensor("can_speed", Value); break; // Speedometr
                case 0x52: paket.addSensor("can_gas", Value); break; // Gas pedal
                case 0x53: paket.addSensor("can_drt", Value / 10.0); break; // Fuel consumed
                case 0x54: paket.addSensor("can_tank2", Value); break; // Tank2 Fuel Level
                case 0x55: paket.addSensor("can_rpm", Value); break; // RPM
                case 0x57: paket.addSensor("can_dist", Value / 1000.0); break; // Total Mileage
                case 0x59: paket.addSensor("can_tank1", Value); break; // Tank1 Fuel remain
                case 0x6F: paket.addSensor("can_eng_temp", Value); break; // Engine Temperature
                case 0x71: paket.addSensor("ai10", Value / 100.0); break; // ADC 3 
                case 0x72: paket.addSensor("ai11", Value / 100.0); break; // ADC 4 
                case 0x93: break; // Battery voltage (accurate) (mV)
                case 0x94: break; // Battery current (accurate) (mА)
                case 0x95: break; // Engine Coolant Temperature (°C)
                case 0x96: break; // Fuel level (%)
                case 0x97: break; // Fuel Rate (li/h)
                case 0x98: break; // Odometer (m)
                case 0x99: break; // DTC
                case 0x9A: break; // Parameter ID (PID)
                case 0x64: break; // DigIn Status
                case 0x65: break; // Axis X
                case 0xC7: paket.addSensor("dist", Value); break; // TOTALODOMETER
                case 0xC8: break; // MOVESENSOR
                case 0xC9: paket.addSensor("lls1", Value); break; // LLS 1 ULTRASONIC
                case 0xCA: paket.addSensor("therm11", Value); break; // LLS 1 ULTRASONIC TEMPERATURE
                case 0xCB: paket.addSensor("lls2", Value); break; // LLS 2 ULTRASONIC
                case 0xCC: paket.addSensor("therm12", Value); break; // LLS 2 ULTRASONIC TEMPERATURE
                case 0xD2: paket.addSensor("lls3", Value); break; // LLS 3 ULTRASONIC
                case 0xD3: paket.addSensor("therm13", Value); break; // LLS 3 ULTRASONIC TEMPERATURE
                case 0xD4: paket.addSensor("lls4", Value); break; // LLS 4 ULTRASONIC
                case 0xD5: paket.addSensor("therm14", Value); break; // LLS 4 ULTRASONIC TEMPERATURE
                case 0xD6: paket.addSensor("lls5", Value); break; // LLS 5 ULTRASONIC
                case 0xD7: paket.addSensor("therm15", Value); break; // LLS 5 ULTRASONIC TEMPERATURE
                case 0xEF:
                    paket.addSensor("di12", Value);
                    break; // DigIn12
                case 0xF0: paket.addSensor("di10", Value); break; // DigIn10
                case 0xF7: paket.addSensor("di11", Value); break; // DigIn11
                case 0xF8: break; // AfterCrash Event
                case 0xFD:
                    paket.addSensor("shake_lvl", Value);
                    break; // Vibration
                default:
                    {
                        paket.addSensor("teltonika" + ID, Value);
                        break;
                    }
            }
        }


    } //  public class FM1 : Tworker
}
