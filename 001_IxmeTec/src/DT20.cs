/*
 * Reads a binary protocol whose packets start with bytes 68 and 84 and carry a three-byte length
 * dlen in bytes 2 to 4, lowest byte first. Each packet ends with a two-byte checksum, so it is
 * dlen + 7 bytes in all. checkProtocol verifies the checksum of a first chunk and reads the IMEI
 * as a number at offset 6. ProcessData cuts verified packets out of Buff for Razbor_DT20, which
 * walks the typed blocks and sends one MTInfo per position block to ToDB.
 */
using System;
using FM;
using Digy = FM.Digy;
namespace IxmeTec
{
    public class DT20 : Tworker
    {
        public DT20() { Name = "DT20"; proto_pref = "dt20"; }



        public override  Tworker getNew()
        {
            return new DT20(); 
        }

        public override bool checkProtocol(byte[] data, int len,out string _IMEI) 
        {
            _IMEI =""; 
            if (len>7) 
            {
                if (data[0] == 68 && data[1] == 84)
                {
                    // For example, bytes 2 to 4 of 16, 0, 0 give dlen = 16: a 23-byte packet with
                    // its checksum at offsets 21–22, computed over bytes 0 to 20.
                    int dlen = data[2] + data[3] * 256 + data[4] * 256 * 256;
                    if (len >= dlen + 7)
                    {
                        int sum = Digy.ByteConverter.getUshortFromLI(data, dlen + 5);
                        if (sum == CRC.CRCwordSumm(data, 0, dlen + 5))
                        {
                            _IMEI = Digy.ByteConverter.getUintFromLI(data, 6).ToString(); 
                            return true;
                        }
                    }
                }
            }
            return false; 
        }
        public override int ProcessData(byte[] data, int len)
        {
            Buff.add (data, 0, len);
            int trycnt = len;
            try
            {
                while (Buff.BuffHaveData () && trycnt > 0)
                {
                    trycnt--;
                    // Too few bytes for a header, or for the whole packet below, sets trycnt to 0.
                    // The loop then ends and the bytes wait in Buff for more data.
                    if (Buff.getLength () >= 7)
                    {
                        if (Buff.getByte (0) == 68 && Buff.getByte (1) == 84)
                        {
                            int dlen = Buff.getByte (2) + Buff.getByte (3) * 256 + Buff.getByte (4) * 256 * 256;
                            if (Buff.getLength () >= dlen + 7)
                            {
                                byte[] rdata = null;
                                Buff.getPaket (dlen + 7,out rdata );
                                int sum = Digy.ByteConverter.getUshortFromLI (rdata, dlen + 5);
                                // On a checksum mismatch the buffer moves on by a single byte to
                                // look for the next header, rather than skipping the whole claimed
                                // length.
                                if (sum == CRC.CRCwordSumm (rdata, 0, dlen + 5))
                                {
                                    Razbor_DT20 (rdata, dlen + 7);
                                    Buff.NextByteStartSection (dlen + 7);
                                } else
                                    Buff.NextByteStartSection ();
                            } else
                                trycnt = 0;
                        } else
                            Buff.NextByteStartSection();
                    }
                    else
                        trycnt = 0;
                }
            } catch (Exception ex)
            {
                this.ToLog ("Ошибка обработки принятых данных", ex);
                Buff.clear();
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Records go to ToDB inside the loop. The value returned is the fresh MTInfo made after
        /// the last record, or null on any exception, such as a read past the array. ProcessData
        /// does not use it.
        /// </summary>
        MTInfo Razbor_DT20(byte[] data, int len)
        {
            MTInfo rez = new MTInfo();
            rez.IMEI = IMEI;
            try
            {
                // Blocks start right after the length header, and the walk stops 7 bytes before
                // len.
                int st = 5;

                while (st < len - 7)
                {
                    //каждый блок
                    if (data[st] == 1 || data[st] == 2 || data[st] == 3 || data[st] == 4 || data[st] == 5)
                    {
                        // A position block is laid out from st as follows: the type byte; a number
                        // at st+1 used as IMEI; Unix seconds at st+9; lat and lon floats at st+13
                        // and st+17; speed, course and distance; an input byte at st+27; and five
                        // analog values from st+28.
                        rez.IMEI = Digy.ByteConverter.getUintFromLI(data, st + 1).ToString();
                        System.DateTime st2 = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                        rez.MTDate = st2.AddSeconds(Digy.ByteConverter.getUintFromLI(data, st + 9));
                        rez.addSensor("sat", 5);
                        rez.addSensor("lat", Digy.ByteConverter.getFloatFromLI(data, st + 13));
                        rez.addSensor("lon", Digy.ByteConverter.getFloatFromLI(data, st + 17));
                        // A raw value of 150 gives 150 × 3.6 / 10 = 54.
                        rez.addSensor("speed", Digy.ByteConverter.getUshortFromLI(data, st + 21)*3.6/10);
                        // The course is shifted by 180 and wrapped into 0–359, so a raw 200 gives
                        // 380 − 360 = 20.
                        int tmplong = Digy.ByteConverter.getUshortFromLI(data, st + 23) + 180;
                        if (tmplong >= 360)
                            tmplong -= 360;
                        rez.addSensor("angle", tmplong);
                        rez.addSensor("dist", Digy.ByteConverter.getUshortFromLI(data, st + 25)*100);
                        for (int i = 0; i < 8; i++)
                            rez.addSensor("di"+(i + 1), Digy.ByteConverter.getBit(data[st + 27], i));
                        rez.addSensor("ai1", Digy.ByteConverter.getUshortFromLI(data, st + 28));
                        rez.addSensor("ai2", Digy.ByteConverter.getUshortFromLI(data, st + 30));
                        rez.addSensor("ai3", Digy.ByteConverter.getUshortFromLI(data, st + 32));
                        rez.addSensor("ai4", Digy.ByteConverter.getUshortFromLI(data, st + 34));
                        rez.addSensor("ai5", Digy.ByteConverter.getUshortFromLI(data, st + 36));
                        rez.addSensor("sos", 0);
                        // Only type 2 is read for an extra byte at st+38, whose bit 0 sets sos. A
                        // type 1 block is 38 bytes long and the other position types are 39.
                        if (data[st] == 2)
                        {
                            if (Digy.ByteConverter.getBit(data[st+38],0)==1)
                                rez.addSensor("sos", 1);
                        }

                        ToDB(rez);
                        rez = new MTInfo();
                        rez.IMEI = "";
                        if (data[st] == 1)
                            st += 38;
                        else
                            st += 39;
                    }
                    // These type checks run one after another in the same pass, so each tests the
                    // byte at st as already moved by the checks above it.
                    if (data[st] == 6)
                        st += 39;
                    if (data[st] == 8)
                        st += 15;
                    // A type-7 block has no fixed length. It ends at the first byte of 8 or less
                    // found from st+11 onward, and that byte is taken as the next block type;
                    // without one the block runs up to the checksum.
                    if (data[st] == 7)
                    {
                        int next = len - 2;
                        for (int i=st+11;i<len-2;i++)
                        {
                            if (data[i]<=8)
                            {
                                next = i;
                                break;
                            }
                        }                        
                        st = next;
                    }
                    // An unknown type byte (0 or above 8) is skipped one byte at a time, which
                    // keeps the loop moving forward.
                    if (data[st] > 8 || data[st] == 0)
                        st++;
                }
            } catch (Exception)
            {
                return null; 
            }
            return rez;
        }
    }
}
