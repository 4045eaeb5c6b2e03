/*
 * Decodes a tracker stream with the same handshake and codec-8 batch framing as BiTrek into MTInfo
 * records, using its own IO id table. ProcessData buffers bytes in Buff, answers the handshake and
 * sizes each record. Razbor_Novacom then decodes the record, and Razbor_Novacom_value maps its IO
 * entries to sensors. Records are stored oldest first, and the batch is confirmed with its count.
 * A codec byte other than 8 is skipped like a stray byte, and IO values whose bytes are all 0xFF
 * are treated as absent.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Data.SqlClient;

using FM.Digy;

namespace IxmeTec
{
    public class Novacom : Tworker
    {
        public Novacom()
        {
            Name = "Novacom";
        }
        public override Tworker getNew()
        {
            return new Novacom();
        }
        /// <summary>
        /// Performs the same test as BiTrek's handshake check: 0x00 0x0F then 15 ASCII digits. The
        /// IMEI field is set only when all 15 are digits.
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
        /// Appends the new bytes to Buff and consumes complete handshakes and batches from its
        /// front. The loop is capped at one pass per received byte. It always returns 0, and any
        /// exception reaching the outer catch empties Buff.
        /// </summary>
        public override int ProcessData(byte[] data, Int32 len)
        {
            Buff.add(data, 0, len);
            int conn=len;
            try
            {
                while ((Buff.BuffHaveData()) && (conn > 0))
                {
                    conn--;
                    // The handshake is acknowledged with the byte 1, and its 17 bytes are dropped
                    // before the batch test in the same pass; the IMEI bytes are not checked for
                    // digits here.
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
                    if ((Buff.getLength() > 15) && (Buff.getByte(0) == 0) && (Buff.getByte(1) == 0x00) && (Buff.getByte(2) == 0x00) && (Buff.getByte(3) == 0x00))
                    {
                        // The body length comes big-endian from bytes 5–7; byte 4 is ignored, so
                        // 00 00 01 2C gives 300.
                        Int32 clength = Buff.getByte(5) * 256 * 256 + Buff.getByte(6) * 256 + Buff.getByte(7);
                        // Byte 8 must be 8; any other value is skipped like a byte that starts no
                        // header.
                        if ((Buff.getLength()) > 15 && (Buff.getByte(8) == 8))
                        {
                            // The batch needs 8 header bytes, clength body bytes and 4 trailing
                            // bytes, 312 in total for clength 300. Until then conn = 0 ends the
                            // loop and keeps Buff for the next call.
                            if (clength + 12 <= Buff.getLength())
                            {
                                Byte paketscount = Buff.getByte(9);
                                //оборачивем пакеты
                                List<MTInfo> pakets = new List<MTInfo>();
                                Int32 shift = 0;
    			                // There is no 0xFF stop and no per-record catch here. Any sizing
    			                // or copy failure reaches the outer catch, which clears Buff and
    			                // sends no confirmation.
    			                for (int i = 1; i <= paketscount; i++)
								{
                                    // len_header walks to the record's last byte from 9+shift. 27
                                    // fixed bytes lead to the first count, then groups of 2, 3, 5
                                    // and 9 bytes per entry, each with a count byte except the
                                    // last. With all counts zero the record is 30 bytes long.
                                    int len_header = 27;
                                    Int32 len_paket = Buff.getByte(9 + shift + len_header);
                                    if (len_paket > 0) len_paket *= 2;
                                    len_header += len_paket + 1;
                                    len_paket = Buff.getByte(9 + shift + len_header);
                                    if (len_paket > 0) len_paket *= 3;
                                    len_header += len_paket + 1;
                                    len_paket = Buff.getByte(9 + shift + len_header);
                                    if (len_paket > 0) len_paket *= 5;
                                    len_header += len_paket + 1;
                                    len_paket = Buff.getByte(9 + shift + len_header);
                                    if (len_paket > 0) len_paket *= 9;
                                    len_header += len_paket;

                                    Byte[] paket;
                                    // Takes len_header+1 bytes starting one byte before the
                                    // record, so paket indices equal offsets from 9+shift;
                                    // paket[0] is then set to 8.
                                    Buff.getPaket(len_header + 1, 9 + shift, out paket);
                                    shift += len_header;
                                    paket[0] = 8;

                                    MTInfo dcstruct = Razbor_Novacom(paket);
                                    if (dcstruct != null) pakets.Add(dcstruct);
								}
								//пакеты упакованы, отправляем в базу
                                ReversePaketsAnd2DB(pakets);
								//удаляем упакованнные пакеты из буфера
                                Buff.NextByteStartSection(clength + 12);
                                // The confirmation follows storage, and storage errors are only
                                // logged, so the batch is acknowledged either way.
                                FM4SendConfirm(paketscount);
                            }
                            else
                            {
                                conn = 0;
                            }

    			        }
                        else
                            Buff.NextByteStartSection();
                    }
                    else if (Buff.getLength() >= 17)
                    {
                        // Bytes that start neither a handshake nor a batch are discarded one at a
                        // time until a header lines up; fewer than a handshake's 17 bytes wait for
                        // more input.
                        Buff.NextByteStartSection();
                    }
                    else
                        conn = 0;
                }
            }
            catch (Exception e56)
            {
                ToLog("Ошибка обработки принятых данных", e56);
                Buff.clear();
                return 0;
            }

            return 0;
        }
        /// <summary>
        /// Reverses the list when the first record is newer than the second, so 12:05, 12:00, 11:55
        /// are stored as 11:55, 12:00, 12:05. An exception is logged and stops the remaining
        /// writes.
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
                ToLog("Ошибка реверсирования данных Novacom", exp);
            }
        }

        /// <summary>
        /// Acknowledges with 00 00 00 n, the count as a 4-byte big-endian number. Send errors are
        /// logged, not raised.
        /// </summary>
        void FM4SendConfirm(Byte paketscount)
        {
            try
            {
                SendAnswer(new Byte[] { 0, 0, 0, paketscount });
            }
            catch (Exception e1)
            {
                ToLog("NovacomSendAnswer error", e1);
            }
        }

        /// <summary>
        /// Decodes a record at the fixed indices ProcessData aligned, stamping UTC server time and
        /// the IMEI. Any exception returns null, so nothing is stored for that record.
        /// </summary>
        MTInfo Razbor_Novacom(Byte[] data)
        {
            MTInfo dcstruct = new MTInfo();

            dcstruct.SRVDate = DateTime.Now.ToUniversalTime();
            dcstruct.IMEI = IMEI;

            try
            {

                //масштабирование времени
                try
                {
                    // Bytes 3–8 form a 48-bit big-endian millisecond count; integer division
                    // truncates it to seconds after 1970-01-01.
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
                // Coordinates are signed 32-bit big-endian values scaled by 10^-7, so 02 FA F0 80
                // gives 5.0. Altitude is signed through the Int16 cast, so FF FF gives -1.
                lon = data[13] + (data[12] << 8) + (data[11] << 16) + (data[10] << 24);
                lon /= 10000000L;
                dcstruct.addSensor("lon", lon);
                lat = data[17] + (data[16] << 8) + (data[15] << 16) + (data[14] << 24);
                lat /= 10000000L;
                dcstruct.addSensor("lat", lat);
                dcstruct.addSensor("alt", data[19] + ((Int16)(data[18] << 8)));
                dcstruct.addSensor("angle", data[21] + data[20] * 256);
                dcstruct.addSensor("sat", data[22]);
                dcstruct.addSensor("speed", data[24] + data[23] * 256);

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
                            if (data[s+1] != 255)
                                Razbor_Novacom_value(data[s], Bit8Value, ref dcstruct);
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
                            Int64 Bit16Value = ByteConverter.getShortFromBI(data, s + 1);
                            if ((data[s + 2] == 255) && (data[s + 1] == 255))
                            { }
                            else
                                Razbor_Novacom_value(data[s], Bit16Value, ref dcstruct);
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
                            Int64 Bit32Value = ByteConverter.getIntFromBI(data, s + 1);
                            if ((data[s + 4] == 255) && (data[s + 3] == 255) && (data[s + 2] == 255) && (data[s + 1] == 255))
                            { }
                            else
                                Razbor_Novacom_value(data[s], Bit32Value, ref dcstruct);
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
                            Int64 Bit64Value = ByteConverter.getLongFromBI(data, s + 1);
                            if ((data[s + 8] == 255) && (data[s + 7] == 255) && (data[s + 6] == 255) && (data[s + 5] == 255) && (data[s + 4] == 255) && (data[s + 3] == 255) && (data[s + 2] == 255) && (data[s + 1] == 255))
                            { }
                            else
                                Razbor_Novacom_value(data[s], Bit64Value, ref dcstruct);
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
            catch (Exception e3)
            {
                return null;
            }

            return dcstruct;
        }

        /// <summary>
        /// Maps Novacom IO ids to sensor names; ids not listed add nothing. Analog inputs are
        /// divided by 1000, so 12345 gives 12.345, and temppcb is divided by 10, so 253 gives 25.3.
        /// </summary>
        void Razbor_Novacom_value(Byte ID, Int64 Value, ref MTInfo paket)
        {
            switch (ID)
            {
            // Id 0 with value 0 records zero satellites; any other value for this id adds nothing.
            case 0x00:
                {
                    if (Value == 0)
                        paket.addSensor("sat", 0);
                    else
                    {
                    }
                } break;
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
            case 0x15:
                {
                    // Signal is stored as received, with no scaling.
                    paket.addSensor("gsm", Value);

                } break;
            case 0x42:
                {
                    // Supply values are divided by 1000 with no sign correction, so 12500 gives
                    // 12.5.
                    paket.addSensor("extpwr", Value / 1000.0);
                } break;
            case 0x43:
                {
                    paket.addSensor("intpwr", Value / 1000.0);
                } break;
            case 0x46:
                {
                    paket.addSensor("temppcb", Value / 10.0);
                } break;
            case 0x4C:
                {
                    paket.addSensor("cnt1", Value);
                } break;
            case 0x4E:
                {
                    paket.addSensor("rfid", Value);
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
            case 0x1C:
                {
                    paket.addSensor("lls1", Value);
                } break;
            case 0xE4:
                {
                    paket.addSensor("cnt2", Value);
                } break;
            case 0xE5:
                {
                    paket.addSensor("cnt3", Value);
                } break;
            case 0xE6:
                {
                    paket.addSensor("cnt4", Value);
                } break;
            }
        }

    }
}
