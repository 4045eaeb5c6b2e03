/*
 * Decodes a binary tracker protocol and turns its position and sensor tags into MTInfo records for
 * ToDB. A frame is a type byte, a two-byte body length, a tag stream, and a CRC-16/Modbus over
 * everything before the checksum. checkProtocol checks a connection's first frame and learns the
 * identifier. ProcessData then gathers bytes in Buff, cuts out whole frames, parses data frames,
 * hands photo chunks to ToAppendPhoto and ToEndPhoto, and replies with three bytes that echo the
 * frame's checksum. Razbor_GalileoSky, the tag walker both paths share, keeps the IMEI and term_id
 * fields current, and SendCommand writes both into outgoing command frames.
 */
using System;

namespace IxmeTec
{
    public class GalileoSky : Tworker
    {
        /// <summary>
        /// Terminal number from the latest 0x04 tag; it stays 0 until one is parsed, and
        /// SendCommand writes only its low 16 bits into command frames.
        /// </summary>
        int term_id = 0;
        /// <summary>
        /// Counter for outgoing commands; SendCommand increments it before building the frame, so
        /// the first command carries 2, and all four of its bytes are sent low byte first.
        /// </summary>
        int comm_num = 1; 
        /// <summary>
        /// Command currently being sent; CanSendCommand reports true only while this is null.
        /// SendCommand sets and clears it within one call, and CancelCommand clears it as well.
        /// </summary>
        Tmsg LastKom = null;

        public GalileoSky()
            : base()
        {
            Name = "GalileoSky";
        }

        /// <summary>
        /// Returns a fresh instance, so term_id, comm_num and LastKom start from their initial
        /// values instead of being shared with this one.
        /// </summary>
        public override Tworker getNew()
        {
            return new GalileoSky();
        }

        /// <summary>
        /// Accepts the data only when it begins with a complete 0x01 frame whose checksum matches;
        /// the identifier comes from that frame's 0x03 tag. A valid checksum returns true even when
        /// no identifier is found, and _IMEI is then empty.
        /// </summary>
        public override bool checkProtocol(byte[] data, int len, out String _IMEI)
        {
            _IMEI = "";
            if ((len >= 3) && (data[0] == 0x01))
            {
                // Body length is the second byte plus the third byte with its top bit cleared,
                // times 256. Bytes 0x1A 0x80 give 26 + 0 * 256 = 26, so the whole frame needs 31
                // bytes.
                int dataLen = data[1] + (data[2] & 0x7F) * 256;
                // A frame is 3 header bytes, the body and 2 checksum bytes; shorter data is
                // rejected here, not waited for.
                if (len >= 3 + dataLen + 2)
                {
                    // The checksum follows the body, low byte first, and covers the header and
                    // body together (dataLen + 3 bytes).
                    int crc = FM.Digy.ByteConverter.getUshortFromLI(data, dataLen + 3);
                    if (crc == CRC.CRC_16_Modbus(data, 0, dataLen + 3))
                    {
                        // With checkIMEI set, the walker returns as soon as it reads a 0x03 tag
                        // and never calls ToDB, so probing stores nothing. It yields null if
                        // parsing throws.
                        MTInfo MT = Razbor_GalileoSky(data, len, true);
                        if (MT != null) _IMEI = MT.IMEI;
                        // The IMEI field is overwritten even with an empty string, and later
                        // parses start every MTInfo from it.
                        IMEI = _IMEI;
                        return true;
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Appends the received bytes to Buff and consumes every complete frame it can reach; an
        /// incomplete frame stays in Buff for the next call. The result is always 0.
        /// </summary>
        public override int ProcessData(byte[] data, int len)
        {
            Buff.add(data, 0, len);
            // Each loop pass decrements limit, so one call makes at most len passes, one per
            // skipped byte or handled frame. Setting limit to 0 stops the loop early.
            int limit = len;

            try
            {
                while ((Buff.BuffHaveData()) && (limit > 0))
                {
                    limit--;
                    // Only the type bytes 0x01, 0x04, 0x05, 0x06 and 0x07 start a frame. Any other
                    // first byte is dropped one at a time until a type byte lines up. With fewer
                    // than 3 bytes buffered, the first byte is dropped as well.
                    if ((Buff.getLength() >= 3) && ((Buff.getByte(0) == 0x01) || (Buff.getByte(0) == 0x04) || (Buff.getByte(0) == 0x05) || (Buff.getByte(0) == 0x06) || (Buff.getByte(0) == 0x07)))
                    { 
                        // Same length rule as in checkProtocol, read from the buffer instead of an
                        // array.
                        int dataLen = Buff.getByte(1) + (Buff.getByte(2) & 0x7F) * 256;
                        // Without all 3 + dataLen + 2 bytes, the loop stops and the partial frame
                        // waits in Buff.
                        if (Buff.getLength() >= 3 + dataLen + 2)
                        {
                            byte[] packet;
                            // packet receives the whole frame, dataLen + 5 bytes including the
                            // header and the checksum that the confirmation echoes.
                            Buff.getPaket(dataLen + 5, out packet);
                            int crc = FM.Digy.ByteConverter.getUshortFromLI(packet, dataLen + 3);
                            // A mismatch goes to the else branch, which discards the whole buffer.
                            if (crc == CRC.CRC_16_Modbus(packet, 0, dataLen + 3))
                            {
                                // Type 0x01 carries telemetry tags. Razbor_GalileoSky stores each
                                // earlier record of the frame itself. The last record comes back
                                // here and is stored only when it has a timestamp.
                                if (Buff.getByte(0) == 0x01)
                                {
                                    MTInfo MT = Razbor_GalileoSky(packet, dataLen + 5, false);
                                    if (MT != null && MT.MTDate > DateTime.MinValue) ToDB(MT);
                                    
                                }
                                // Types 0x04 and 0x07 carry photo data and are handled the same
                                // way: a body of exactly one byte ends the photo, and any longer
                                // body is appended.
                                if (Buff.getByte(0) == 0x04)
                                {
                                    if (dataLen == 1)
                                    {
                                        ToEndPhoto(true);
                                    }
                                    else
                                    {
                                        // The chunk is read straight from the buffer's backing
                                        // array. The frame start plus 4 skips the 3 header bytes
                                        // and the first body byte, and dataLen - 1 bytes follow,
                                        // ending just before the checksum.
                                        ToAppendPhoto(Buff.deprecated_buff, Buff.getStartSection() + 4, dataLen - 1);
                                    }
                                }
                                if (Buff.getByte(0) == 0x07)
                                {
                                    if (dataLen == 1)
                                    {
                                        ToEndPhoto(true);
                                    }
                                    else
                                    {
                                        ToAppendPhoto(Buff.deprecated_buff, Buff.getStartSection() + 4, dataLen - 1);
                                    }
                                }

                                // 0x04 and 0x06 frames get no reply, 0x07 frames get the photo
                                // confirmation, and 0x01 and 0x05 frames get the ordinary one.
                                // Both confirmations receive the checksum's offset, dataLen + 3.
                                if (Buff.getByte(0) == 0x04)
                                { }
                                else if (Buff.getByte(0) == 0x06)
                                { }
                                else
                                {
                                    if (Buff.getByte(0) == 0x07) GalileoSkySendConfirmPhoto(packet, dataLen + 3);
                                    else GalileoSkySendConfirm(packet, dataLen + 3);
                                }
                                // Moves past this whole frame, dataLen + 5 bytes, so the next pass
                                // starts at the following frame.
                                Buff.NextByteStartSection(dataLen + 5);
                            }
                            else
                            {
                                // On a checksum mismatch, all buffered data is discarded,
                                // including any frames behind this one, and the loop ends without
                                // resynchronising byte by byte.
                                Buff.clear();
                                limit = 0;
                            }
                        }
                        else limit = 0;
                    }
                    else
                        Buff.NextByteStartSection();
                }
            }
            catch (Exception error)
            {
                // Any exception while splitting or parsing is logged and clears the buffer,
                // dropping everything buffered.
                ToLog("Ошибка обработки принятых данных", error);
                Buff.clear();
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Replies with 0x02 followed by the two bytes at start. Callers point start at the
        /// received frame's checksum, so the device gets its own checksum back, low byte first.
        /// Send failures are logged, not rethrown.
        /// </summary>
        void GalileoSkySendConfirm(byte[] data, int start)
        {
            try
            {
                SendAnswer(new byte[] {0x02,data[start],data[start + 1]});
            }
            catch (Exception error)
            {
                ToLog("GalileoSkySendAnswer error", error);
            }
        }

        /// <summary>
        /// Same three-byte reply as GalileoSkySendConfirm but led by 0x07; ProcessData uses it for
        /// 0x07 photo frames.
        /// </summary>
        void GalileoSkySendConfirmPhoto(byte[] data, int start)
        {
            try
            {
                SendAnswer(new byte[] { 0x07, data[start], data[start + 1] });
            }
            catch (Exception error)
            {
                ToLog("GalileoSkySendAnswer error", error);
            }
        }

        /// <summary>
        /// Walks one frame's tag stream and returns its last record. Tags start after the 3-byte
        /// header, and the walk stops before the 2 checksum bytes at the end of len. With checkIMEI
        /// false, each closed record that has a timestamp goes to ToDB. With checkIMEI true, closed
        /// records are dropped and the walk ends at the first 0x03 tag.
        /// </summary>
        MTInfo Razbor_GalileoSky(byte[] data, int len, bool checkIMEI)
        {
            MTInfo MT = new MTInfo();
            // Each new record starts with the identifier known so far; a 0x03 tag later in the
            // frame replaces it.
            MT.IMEI = IMEI;
            byte pack_id=0;
            try
            {
                int i = 3;
                while (i < len - 2)
                {
                    // A tag number lower than the previous one starts a new record. After 0x20,
                    // 0x30 and 0x33, a following 0x20 closes the first record and opens a fresh
                    // MTInfo.
                    if (pack_id > data[i])
                    {
                        // The closed record is stored only outside probing and only if it got a
                        // timestamp; otherwise it is dropped.
                        if ((MT != null) && (MT.MTDate > DateTime.MinValue) && (!checkIMEI)) ToDB(MT);
                        MT = new MTInfo();
                        MT.IMEI = IMEI;
                    }
                    pack_id = data[i];

                    // Each case reads its value and advances i by that value's size; i has already
                    // moved past the tag byte.
                    switch (data[i++])
                    {
                        // 0x01 and 0x02 carry a one-byte value that is skipped.
                        case 0x01:
                        case 0x02:
                            i++;
                             break;
                        case 0x03:
                            // Fifteen bytes become the identifier, one character per byte. Both
                            // this record and the IMEI field are updated, and the field feeds
                            // later records, later frames and SendCommand.
                            MT.IMEI = "";
                            IMEI = "";
                            for (int j = 0; j < 15; j++) IMEI += Convert.ToChar(data[j + i]);
                            MT.IMEI = IMEI;

                            // While probing, parsing stops here and the record is returned with
                            // just the identifier.
                            if (checkIMEI) return MT;
                            i += 15;
                            break;
                        case 0x04:
                            // Kept in the instance field for later SendCommand frames, not in the
                            // record.
                            term_id = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                            i += 2;
                            break;
                        case 0x10:
                            i += 2;
                            break;
                        case 0x20:
                            // Four bytes, low byte first, count seconds from 1970-01-01 00:00:00.
                            // Bytes 10 0E 00 00 give 3600, one hour after that start. The
                            // resulting DateTime has unspecified kind.
                            long datetime = (long)(data[i++] + data[i++] * 256 + data[i++] * 256 * 256) + (long)(data[i++] * 256 * 256 * 256);
                            DateTime startDate = new DateTime(1970, 1, 1, 0, 0, 0);
                            MT.MTDate = startDate.AddSeconds(datetime);
                            break;
                        case 0x30:
                            // When the upper four bits are zero, the lower four are the satellite
                            // count; otherwise the count is recorded as 0.
                            if ((data[i] & 0xF0) == 0)
                            {
                                MT.addSensor("sat", (double)(data[i] & 0x0F));
                            }
                            else MT.addSensor("sat", 0);
                            i++;
                            // Latitude and longitude are signed 32-bit little-endian values in
                            // millionths of a degree, so 55123456 becomes 55.123456; negative
                            // values stay negative.
                            int lat = FM.Digy.ByteConverter.getIntFromLI(data, i);
                            i += 4;
                            MT.addSensor("lat", lat / 1000000.0);
                            lat = FM.Digy.ByteConverter.getIntFromLI(data, i);
                            i += 4;
                            MT.addSensor("lon", lat / 1000000.0);
                            break;
                        case 0x33:
                            // Speed and course are unsigned 16-bit values in tenths, so 605
                            // becomes 60.5.
                            MT.addSensor("speed", FM.Digy.ByteConverter.getUshortFromLI(data, i) / 10.0);
                            i += 2;
                            MT.addSensor("angle", FM.Digy.ByteConverter.getUshortFromLI(data, i) / 10.0);
                            i += 2;
                            break;
                        case 0x34:
                            // Altitude is read as a signed 16-bit value and stored unscaled.
                            MT.addSensor("alt", FM.Digy.ByteConverter.getShortFromLI(data, i));
                            i += 2;
                            break;
                        case 0x35:
                            // One byte in tenths, so 12 becomes 1.2.
                            MT.addSensor("hdop", data[i++] / 10.0);
                            break;
                        case 0x40:
                            // The first byte's bits 0 to 7 become di40 to di47, and the second
                            // byte's bits become di48 to di55.
                            for (byte j = 0; j < 8; j++)  MT.addSensor("di" + (j + 40).ToString(), FM.Digy.ByteConverter.getBit(data[i], j));
                            i++;
                            for (byte j = 0; j < 8; j++)  MT.addSensor("di" + (j + 48).ToString(), FM.Digy.ByteConverter.getBit(data[i], j));
                            // Bits 4 and 5 of the second byte form a level from 0 to 3, scaled by
                            // 33. 0x20 gives level 2 and a value of 66, and the largest value is
                            // 99.
                            MT.addSensor("gsm",(((data[i]& 0x30) >> 4) * 33));
                            i++;
                            break;
                        case 0x41:
                            // Unsigned 16-bit value divided by 1000, so 12500 becomes 12.5; intpwr
                            // uses the same scaling.
                            MT.addSensor("extpwr", FM.Digy.ByteConverter.getUshortFromLI(data, i) / 1000.0);
                            i += 2;
                            break;
                        case 0x42:
                            MT.addSensor("intpwr", FM.Digy.ByteConverter.getUshortFromLI(data, i) / 1000.0);
                            i += 2;
                            break;
                        case 0x43:
                            // Signed byte, so 0xF6 is stored as -10.
                            MT.addSensor("temppcb",(SByte)data[i++]);
                            break;
                        case 0x44:
                            // 0x44 is skipped along with its four bytes.
                            i += 4;
                            break;
                        case 0x45:
                            // The first byte's bits become do1 to do8 and the second byte's become
                            // do9 to do16.
                            for (int j = 0; j < 8; j++) MT.addSensor("do" + (j + 1).ToString(), FM.Digy.ByteConverter.getBit(data[i], j));
                            i ++;
                            for (int j = 0; j < 8; j++) MT.addSensor("do" + (j+9).ToString(), FM.Digy.ByteConverter.getBit(data[i], j));
                            i ++;
                            break;
                        case 0x46:
                            // Two bytes give inputs di0 to di15, low byte first.
                            for (int j = 0; j < 8; j++) MT.addSensor("di" + j.ToString(), FM.Digy.ByteConverter.getBit(data[i], j));
                            i ++;
                            for (int j = 0; j < 8; j++) MT.addSensor("di" + (j+8).ToString(), FM.Digy.ByteConverter.getBit(data[i], j));
                            i ++;
                            break;
                        case 0x50:
                            {
                                // One unsigned 16-bit value is stored under three names: divided
                                // by 1000 as ai1, and unscaled as freq1 and cnt1. 3300 gives 3.3,
                                // 3300 and 3300. Tags 0x51 to 0x57 do the same for channels 2 to
                                // 8.
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("ai1", adc / 1000.0);
                                MT.addSensor("freq1", adc);
                                MT.addSensor("cnt1", adc);
                                i += 2;
                            }
                            break;
                       case 0x51:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("ai2", adc / 1000.0);
                                MT.addSensor("freq2", adc);
                                MT.addSensor("cnt2", adc);
                                i += 2;
                            }
                            break;
                        case 0x52:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("ai3", adc / 1000.0);
                                MT.addSensor("freq3", adc);
                                MT.addSensor("cnt3", adc);
                                i += 2;
                            }
                            break;
                        case 0x53:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("ai4", adc / 1000.0);
                                MT.addSensor("freq4", adc);
                                MT.addSensor("cnt4", adc);
                                i += 2;
                            }
                            break;
                        case 0x54:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("ai5", adc / 1000.0);
                                MT.addSensor("freq5", adc);
                                MT.addSensor("cnt5", adc);
                                i += 2;
                            }
                            break;
                        case 0x55:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("ai6", adc / 1000.0);
                                MT.addSensor("freq6", adc);
                                MT.addSensor("cnt6", adc);
                                i += 2;
                            }
                            break;
                        case 0x56:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("ai7", adc / 1000.0);
                                MT.addSensor("freq7", adc);
                                MT.addSensor("cnt7", adc);
                                i += 2;
                            } 
                            break;
                        case 0x57:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("ai8", adc / 1000.0);
                                MT.addSensor("freq8", adc);
                                MT.addSensor("cnt8", adc);
                                i += 2;
                            }
                            break;
                        case 0x58:
                            // Unsigned 16-bit readings stored unscaled.
                            MT.addSensor("lls1", FM.Digy.ByteConverter.getUshortFromLI(data, i));
                            i += 2;
                            break;
                        case 0x59:
                            MT.addSensor("lls2", FM.Digy.ByteConverter.getUshortFromLI(data, i));
                            i += 2;
                            break;
                        case 0x70:
                            i++;
                            // The first of the two value bytes is skipped. The second is stored as
                            // a signed byte unless it equals 0x80 (-128), which leaves therm1
                            // unset. Tags 0x71 to 0x77 repeat this for therm2 to therm8.
                            if (data[i] != 0x80) MT.addSensor("therm1", (SByte)data[i]);
                            i++;
                            break;
                        case 0x71:
                            i++;
                            if (data[i] != 0x80) MT.addSensor("therm2", (SByte)data[i]);
                            i++;
                            break;
                        case 0x72:
                            i++;
                            if (data[i] != 0x80) MT.addSensor("therm3", (SByte)data[i]);
                            i++;
                            break;
                        case 0x73:
                            i++;
                            if (data[i] != 0x80) MT.addSensor("therm4", (SByte)data[i]);
                            i++;
                            break;
                        case 0x74:
                            i++;
                            if (data[i] != 0x80) MT.addSensor("therm5", (SByte)data[i]);
                            i++;
                            break;
                        case 0x75:
                            i++;
                            if (data[i] != 0x80) MT.addSensor("therm6", (SByte)data[i]);
                            i++;
                            break;
                        case 0x76:
                            i++;
                            if (data[i] != 0x80) MT.addSensor("therm7", (SByte)data[i]);
                            i++;
                            break;
                        case 0x77:
                            i++;
                            if (data[i] != 0x80) MT.addSensor("therm8", (SByte)data[i]);
                            i++;
                            break;
                        case 0x90:
                            // Unsigned 32-bit value stored unscaled.
                            MT.addSensor("rfid", FM.Digy.ByteConverter.getUintFromLI(data, i));
                            i += 4;
                            break;
                        case 0xC0:
                            // Unsigned 32-bit value times 0.5, so 1000 becomes 500.
                            MT.addSensor("can_drt", FM.Digy.ByteConverter.getUintFromLI(data, i) *0.5);
                            i += 4;
                            break; 
                        case 0xC1:
                            // Four bytes. The first is multiplied by 0.4 (250 gives 100). The
                            // second has 40 subtracted (90 gives 50) and is stored only when
                            // nonzero. The last two are an unsigned 16-bit value times 0.125 (8000
                            // gives 1000).
                            MT.addSensor("can_tank1", data[i++] * 0.4);
                            if (data[i] > 0) MT.addSensor("can_eng_temp", (double)data[i] - 40.0);
                            i ++;
                            MT.addSensor("can_rpm", FM.Digy.ByteConverter.getUshortFromLI(data, i) * 0.125);
                            i += 2; 
                            break;
                        case 0xC2:
                            // Unsigned 32-bit value times 0.005, so 200000 becomes 1000.
                            MT.addSensor("can_dist", FM.Digy.ByteConverter.getUintFromLI(data, i) * 0.005);
                            i += 4;
                            break; 
                        case 0xC3:
                            // 0xC3 is skipped with its four bytes.
                            i += 4;
                            break; 
                        case 0xC4:
                            // Tags 0xC4 to 0xD2 each carry one unsigned byte, stored unscaled as
                            // can1 to can15.
                            MT.addSensor("can1", data[i++]);
                            break;
                        case 0xC5:
                            MT.addSensor("can2", data[i++]);
                            break;
                        case 0xC6:
                            MT.addSensor("can3", data[i++]);
                            break;
                        case 0xC7:
                            MT.addSensor("can4", data[i++]);
                            break;
                        case 0xC8:
                            MT.addSensor("can5", data[i++]);
                            break;
                        case 0xC9:
                            MT.addSensor("can6", data[i++]);
                            break;
                        case 0xCA:
                            MT.addSensor("can7", data[i++]);
                            break;
                        case 0xCB:
                            MT.addSensor("can8", data[i++]);
                            break;
                        case 0xCC:
                            MT.addSensor("can9", data[i++]);
                            break;
                        case 0xCD:
                            MT.addSensor("can10", data[i++]);
                            break;
                        case 0xCE:
                            MT.addSensor("can11", data[i++]);
                            break;
                        case 0xCF:
                            MT.addSensor("can12", data[i++]);
                            break;
                        case 0xD0:
                            MT.addSensor("can13", data[i++]);
                            break;
                        case 0xD1:
                            MT.addSensor("can14", data[i++]);
                            break;
                        case 0xD2:
                            MT.addSensor("can15", data[i++]);
                            break;
                        case 0xD3:
                            // rfid2 and, under 0xD4, dist are unsigned 32-bit values stored
                            // unscaled.
                            MT.addSensor("rfid2", FM.Digy.ByteConverter.getUintFromLI(data, i) );
                            i += 4;
                            break;
                        case 0xD4:
                            MT.addSensor("dist", FM.Digy.ByteConverter.getUintFromLI(data, i));
                            i += 4;
                            break; 
                        case 0xD5:
                            // 0xD5 carries one byte that is skipped.
                            i ++;
                            break; 
                        case 0xD6:
                            // Tags 0xD6 to 0xDA carry unsigned 16-bit values, stored as can16 to
                            // can20.
                            MT.addSensor("can16", FM.Digy.ByteConverter.getUshortFromLI(data, i));
                            i += 2;
                            break; 
                        case 0xD7:
                            MT.addSensor("can17", FM.Digy.ByteConverter.getUshortFromLI(data, i));
                            i += 2;
                            break; 
                        case 0xD8:
                            MT.addSensor("can18", FM.Digy.ByteConverter.getUshortFromLI(data, i));
                            i += 2;
                            break; 
                        case 0xD9:
                            MT.addSensor("can19", FM.Digy.ByteConverter.getUshortFromLI(data, i));
                            i += 2;
                            break; 
                        case 0xDA:
                            MT.addSensor("can20", FM.Digy.ByteConverter.getUshortFromLI(data, i));
                            i += 2;
                            break; 
                        case 0xDB:
                            // The same 32-bit value is stored twice: divided by 100 as can_mh
                            // (12345 gives 123.45) and unscaled as can21.
                            MT.addSensor("can_mh", FM.Digy.ByteConverter.getUintFromLI(data, i) / 100.0);
                            MT.addSensor("can21", FM.Digy.ByteConverter.getUintFromLI(data, i));
                            i += 4;
                            break; 
                        case 0xDC:
                            // Tags 0xDC to 0xDF carry unsigned 32-bit values, stored as can22 to
                            // can25.
                            MT.addSensor("can22", FM.Digy.ByteConverter.getUintFromLI(data, i));
                            i += 4;
                            break; 
                        case 0xDD:
                            MT.addSensor("can23", FM.Digy.ByteConverter.getUintFromLI(data, i));
                            i += 4;
                            break; 
                        case 0xDE:
                            MT.addSensor("can24", FM.Digy.ByteConverter.getUintFromLI(data, i));
                            i += 4;
                            break;
                        case 0xDF:
                            MT.addSensor("can25", FM.Digy.ByteConverter.getUintFromLI(data, i));
                            i += 4;
                            break;
                        // Tags read past without being recorded: 0x80 to 0x87 take three bytes.
                        case 0x80:
                        case 0x81:
                        case 0x82:
                        case 0x83:
                        case 0x84:
                        case 0x85:
                        case 0x86:
                        case 0x87:
                            i += 3;
                            break;
                        // 0x88 and 0x8A to 0x8C take one byte; 0x89 is not listed and falls to the
                        // default case.
                        case 0x88:
                        case 0x8A:
                        case 0x8B:
                        case 0x8C:
                            i ++;
                            break;
                        // Tags 0x60 to 0x62 carry two-byte values for lls3 to lls5.
                        case 0x60:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("lls3", adc);
                                i += 2;
                            }
                            break;
                        case 0x61:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("lls4", adc);
                                i += 2;
                            }
                            break;
                        case 0x62:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("lls5", adc);
                                i += 2;
                            }
                            break;
                        case 0x63:
                            {
                                // From 0x63 to 0x6F the value is three bytes: the first two are
                                // read as lls6 to lls18, and the third is skipped.
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data,i);
                                MT.addSensor("lls6", adc);
                                i += 3;
                            }
                            break;
                        case 0x64:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("lls7", adc);
                                i += 3;
                            }
                            break;
                        case 0x65:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("lls8", adc);
                                i += 3;
                            }
                            break;
                        case 0x66:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("lls9", adc);
                                i += 3;
                            }
                            break;
                        case 0x67:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("lls10", adc);
                                i += 3;
                            }
                            break;
                        case 0x68:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("lls11", adc);
                                i += 3;
                            }
                            break;
                        case 0x69:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("lls12", adc);
                                i += 3;
                            }
                            break;
                        case 0x6A:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("lls13", adc);
                                i += 3;
                            }
                            break;
                        case 0x6B:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("lls14", adc);
                                i += 3;
                            }
                            break;
                        case 0x6C:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("lls15", adc);
                                i += 3;
                            }
                            break;
                        case 0x6D:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("lls16", adc);
                                i += 3;
                            }
                            break;
                        case 0x6E:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("lls17", adc);
                                i += 3;
                            }
                            break;
                        case 0x6F:
                            {
                                ushort adc = FM.Digy.ByteConverter.getUshortFromLI(data, i);
                                MT.addSensor("lls18", adc);
                                i += 3;
                            }
                            break;
                        // Unrecorded tags: 0xA0 to 0xAF take one byte each.
                        case 0xA0:
                        case 0xA1:
                        case 0xA2:
                        case 0xA3:
                        case 0xA4:
                        case 0xA5:
                        case 0xA6:
                        case 0xA7:
                        case 0xA8:
                        case 0xA9:
                        case 0xAA:
                        case 0xAB:
                        case 0xAC:
                        case 0xAD:
                        case 0xAE:
                        case 0xAF:
                            i ++;
                            break;
                        // 0xB0 to 0xB9 take two bytes each.
                        case 0xB0:
                        case 0xB1:
                        case 0xB2:
                        case 0xB3:
                        case 0xB4:
                        case 0xB5:
                        case 0xB6:
                        case 0xB7:
                        case 0xB8:
                        case 0xB9:
                            i += 2;
                            break;
                        // 0xF0 to 0xF9 take four bytes each.
                        case 0xF0:
                        case 0xF1:
                        case 0xF2:
                        case 0xF3:
                        case 0xF4:
                        case 0xF5:
                        case 0xF6:
                        case 0xF7:
                        case 0xF8:
                        case 0xF9:
                            i += 4;
                            break;
                        case 0x5A:
                            {
                                // A 32-bit value stored as cnt5, the same name that 0x54 writes.
                                uint adc = FM.Digy.ByteConverter.getUintFromLI(data, i);
                                MT.addSensor("cnt5", adc);
                                i += 4;
                            }
                            break;
                        case 0x5B:
                            // 0x5B, 0x47 and 0xE0 skip four bytes, 0x5C skips sixty-eight, and
                            // 0x5D skips three.
                            i += 4;
                            break;
                        case 0x47:
                            i += 4;
                            break;
                        case 0x5C:
                            i += 68;
                            break;
                        case 0x5D:
                            i += 3;
                            break;
                        case 0xE0:
                            i += 4;
                            break;
                        case 0xE1:
                            string str = "";
                            // Variable-length text: one length byte, then that many bytes
                            // converted one per character and passed to RecivedText. A length of 5
                            // consumes 6 bytes.
                            int n = data[i++];
                            for (int j = 0; j < n; j++) str += Convert.ToChar(data[i++]);
                            RecivedText(str);
                            break;
                        default:
                            // Unlisted tags are stepped over as if their value were one byte.
                            i ++;
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, such as a read past the end of data, discards the record being
                // built and returns null. Records already passed to ToDB stay stored.
                return null;
            }
            // The last record is returned without being stored; the caller decides whether to keep
            // it.
            return MT;
        }


        /// <summary>
        /// Builds a frame with the identifier (tag 0x03), terminal id (0x04), command number (0xE0)
        /// and text (0xE1), reusing an ASCII string as the buffer. The "0000", "0000000000" and
        /// "00" padding reserves header, tag and CRC slots that are then overwritten. The length
        /// field is text length + 26: the 29 bytes before the text minus the 3-byte header, as
        /// ProcessData reads an incoming frame's body length.
        /// </summary>
        public override bool SendCommand(Tmsg command)
        {
            // A null or empty message sends nothing, but the method still returns true.
            if (!String.IsNullOrEmpty(command.Message))
            {
                LastKom = command;
                comm_num ++;
                // The fixed offsets below assume IMEI is exactly 15 ASCII characters, so "0000"
                // plus the identifier puts tag 0x04 at index 19. For the message "STATUS", the
                // string is 4 + 15 + 10 + 6 + 2 = 37 bytes.
                string kom = "0000" + IMEI + "0000000000" + command.Message+"00";
                byte[] data = System.Text.Encoding.ASCII.GetBytes(kom);
                data[0] = 0x01; //Преамбула
                // For "STATUS" this is 6 + 26 = 32, which is 37 minus the 3-byte header and the
                // 2-byte checksum; it is written low byte first.
                data[1] = (byte)(command.Message.Length + 26);
                data[2] = (byte)((command.Message.Length + 26) >> 8);
                data[3] = 0x03; 
                data[19] = 0x04;
                // Terminal number at indices 20 and 21, low byte first.
                data[20] = (byte)term_id;
                data[21] = (byte)(term_id >> 8);
                data[22] = 0xE0; //Идентификатор дополнительных данных (E0 – Additional Data)
                // The counter fills indices 23 to 26, low byte first.
                data[23] = (byte)comm_num;
                data[24] = (byte)(comm_num >> 8);
                data[25] = (byte)(comm_num >> 16);
                data[26] = (byte)(comm_num >> 24);
                data[27] = 0xE1; //Текстовое сообщение
                // This one-byte field holds only the low byte of the message length.
                data[28] = (byte)command.Message.Length;
                // The checksum covers every byte except its own two and is written low byte first,
                // matching how incoming checksums are read.
                int crc = CRC.CRC_16_Modbus(data, 0, data.Length-2);
                data[data.Length - 2] = (byte)crc;
                data[data.Length - 1] = (byte)(crc >> 8);
                SendAnswer(data);
                // KomSended gets the command right after SendAnswer. LastKom is cleared at once,
                // so CanSendCommand is true again when this returns.
                KomSended(LastKom);

                LastKom = null;
            }
            return true; 
        }

        /// <summary>
        /// Drops the pending command, so CanSendCommand returns true again; the result is always
        /// true.
        /// </summary>
        public override bool CancelCommand()
        {
            LastKom = null;
            return true;
        }

        /// <summary>
        /// True only when no command is held in LastKom.
        /// </summary>
        public override bool CanSendCommand()
        {
            if (LastKom == null) return true;
            else return false;
        }
    
    }
}
