/*
 * Decodes and encodes binary telemetry packets. Each packet starts with 0xDA, a version byte of
 * 0x02 or 0x04 and then 0x0B, followed by a big-endian total length in bytes 3–4 and a type byte
 * (90, 91, 93 or 94) at offset 5. checkProtocol recognizes a first packet and takes the 15-digit
 * IMEI from it. ProcessData then gathers incoming bytes in Buff, cuts out complete packets, checks
 * their trailer and passes them to Razbor_Zenrerex_v3_1, which walks the sections; V3sendAnswer
 * sends the acknowledgements and attaches any command that SendCommand queued. The fields carry
 * state from one packet to the next: the pending command, a command counter, the flags that decide
 * when an earlier packet gets acknowledged, and the declared size of a photo that arrives in
 * chunks. getMessage works the other way, turning MTInfo records into version-0x04 packets, and
 * checkMessageAnswer compares each packet's trailing counter byte with the peer's reply.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.IO;
using System.Reflection;
using FM.Digy;

namespace IxmeTec
{
    /// <summary>
    /// Обработчик протокола терминалов  ФОРТ-111, ФОРТ-130, ФОРТ-320, ФОРТ-330
    /// </summary>
    public class Zenrerex_v3_2 : Tworker
    {
        /// <summary>
        /// Set by SendCommand and sent at most once. V3sendAnswer appends it to the next positive
        /// acknowledgement, reports it through KomSended and then clears it. A second SendCommand
        /// before that point replaces it without any report.
        /// </summary>
        Tmsg LastKom = null;                //сообщение которое надо отправить терминалу
        /// <summary>
        /// Written into each outgoing command as two hex digits and incremented afterwards. It is a
        /// byte, so it wraps from 255 back to 0, and the terminal sees "FF" followed by "00".
        /// </summary>
        byte Zenrerex3cmdNum = 0;               //номер сообщения
        /// <summary>
        /// Set when a type 90, 91 or 94 packet passes the CRC check, and never cleared for the life
        /// of this instance. The deferred-acknowledgement rules in ProcessData apply only once it
        /// is set.
        /// </summary>
        bool Zenrerex3v40plus = false;		//признак протокола терминалов 4.0 и выше
        /// <summary>
        /// True while the number of a type 90 or 91 packet sits in Zenrerex3LastPaketNum and that
        /// packet has not been acknowledged yet.
        /// </summary>
        bool Zenrerex3NewParavoz = false;		//признак пакета 90 с новым протоколом (с подтверждением)
        /// <summary>
        /// Describes only the packet handled just before the current one. It is reset to false
        /// whenever an end-of-buffer acknowledgement is sent.
        /// </summary>
        bool Zenrerex3LastIMEI = false;		//признак что был пакет 93
        bool Zenrerex3LastBB = false;		//признак что был пакет 91
        /// <summary>
        /// Trailing packet-number byte of the last version-0x04 packet handled. The deferred
        /// acknowledgements in ProcessData send this number back, not the number of the current
        /// packet.
        /// </summary>
        byte Zenrerex3LastPaketNum = 0;		//номер пакета  90 или 91
        /// <summary>
        /// Declared total size taken from the chunk at offset 0 of a photo. It is kept between
        /// packets so that chunks arriving in later packets can be checked against it before
        /// ToAppendPhoto.
        /// </summary>
        int Zenrerex3PhotoLen = 0;		//размер принимаемой фотографии
        /// <summary>
        /// Incremented once for every packet that getMessage builds, and written as that packet's
        /// last byte. checkMessageAnswer compares a reply with mc - 1, which is the number of the
        /// most recently built packet.
        /// </summary>
        byte mc = 0;

        /// <summary>
        /// Sets the base-class properties. All fields above keep their declared defaults, so a new
        /// instance starts with no pending command and no acknowledgement state.
        /// </summary>
        public Zenrerex_v3_2()
        {
            Name = "ZENREREX-111";
            CanChangeProto = true;
            ProtocolUseConfirm = true;
        }
        /// <summary>
        /// Returns a fresh instance, so the fields that carry state between packets start cleared
        /// instead of being shared with this one.
        /// </summary>
        public override Tworker getNew()
        {
            return new Zenrerex_v3_2();
        }

        /// <summary>
        /// Проверка принадлежности данных протоколу
        /// </summary>
        /// <param name="data">данные</param>
        /// <param name="len">длина данных</param>
        /// <param name="_IMEI">IMEI терминала</param>
        /// <returns>true - данные соответствуют протоколу</returns>
        public override bool checkProtocol(byte[] data, Int32 len, out string _IMEI)
        {
            // Cleared first so that every false result leaves an empty IMEI behind.
            _IMEI = "";
            // Version 0x02 check. The data must be longer than 13 bytes so that the eight IMEI
            // bytes at offsets 6–13 exist, and the declared length from bytes 3–4 must fit within
            // the bytes that arrived.
            if (len > 13 && data[0] == 0xda && data[1] == 0x02 && data[2] == 0x0b)
            {
                // Big-endian length: bytes 0x00 0x2A give 42. This is the length of the whole
                // packet, including its three trailing bytes.
                int hlen = data[3] * 256 + data[4];
                if (hlen >= 3 && hlen <= len)
                {
                    // A version-0x02 packet ends with 0xAA 0x55 and one packet-number byte, so the
                    // marker sits at hlen - 3 and hlen - 2. The hlen >= 3 test keeps these indexes
                    // from going negative.
                    if (data[hlen - 3] == 0xaa && data[hlen - 2] == 0x55)
                    {
                        // Eight BCD bytes become 16 decimal digits. The first digit is padding, so
                        // Substring(1) keeps 15: bytes 0x03 0x56 ... give "0356..." and then
                        // "356...". The IMEI is read here whatever type byte stands at offset 5.
                        String str = ConvertBCDtoStr(data[6]) + ConvertBCDtoStr(data[7]) + ConvertBCDtoStr(data[8]) + ConvertBCDtoStr(data[9]) + ConvertBCDtoStr(data[10]) + ConvertBCDtoStr(data[11]) + ConvertBCDtoStr(data[12]) + ConvertBCDtoStr(data[13]);
                        _IMEI = str.Substring(1);
                        // Also stored on the instance. Razbor_Zenrerex_v3_1 uses this value as the
                        // default IMEI of every decoded record.
                        IMEI = _IMEI;
                        return true;
                    }
                }
            }
            // Version 0x04 carries a CRC instead of the 0xAA 0x55 marker. Only the declared length
            // is checked here; ProcessData verifies the CRC once the whole packet is buffered.
            if (len > 13 && data[0] == 0xda && data[1] == 0x04 && data[2] == 0x0b)
            {
                int hlen = data[3] * 256 + data[4];
                if (hlen <= len)
                {
                    String str = ConvertBCDtoStr(data[6]) + ConvertBCDtoStr(data[7]) + ConvertBCDtoStr(data[8]) + ConvertBCDtoStr(data[9]) + ConvertBCDtoStr(data[10]) + ConvertBCDtoStr(data[11]) + ConvertBCDtoStr(data[12]) + ConvertBCDtoStr(data[13]);
                    _IMEI = str.Substring(1);
                    IMEI = _IMEI;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Обработка принятых данных
        /// </summary>
        /// <param name="data">данные</param>
        /// <param name="len">длина данных</param>
        /// <returns></returns>
        public override int ProcessData(byte[] data, Int32 len)
        {
            // Incoming bytes are appended to Buff first, so a packet split over several calls is
            // completed here. Everything below reads from Buff, not from data.
            Buff.add(data, 0, len);
            // Limits the loop to one pass per byte received in this call. This bounds the work
            // even when every pass only skips a single byte.
            int cnt = len;
            try
            {
                // The loop ends when Buff reports no data, when cnt runs out, or when cnt is set
                // to 0 because the next packet is not complete yet.
                while (Buff.BuffHaveData() && cnt > 0)
                {
                    cnt--;
                    bool is_zenrerex = false;
                    // A binary packet is recognized by the same three header bytes that
                    // checkProtocol tests, plus a known type byte at offset 5.
                    if (Buff.getLength() > 5 && Buff.getByte(0) == 0xda && (Buff.getByte(1) == 0x02 || Buff.getByte(1) == 0x04) && Buff.getByte(2) == 0x0b)
                    {
                        // Only types 90, 91, 93 and 94 are accepted. A valid header with any other
                        // type byte falls through to the text branch and is then dropped one byte
                        // at a time.
                        is_zenrerex = Buff.getByte(5) == 90 || Buff.getByte(5) == 91 || Buff.getByte(5) == 93 || Buff.getByte(5) == 94;
                    }
                    if (is_zenrerex)
                    {
                        // Total packet length, big-endian in bytes 3–4. A packet is handled only
                        // once all plen bytes are in Buff.
                        int plen = Buff.getByte(3) * 256 + Buff.getByte(4);
                        // A length of 5 or less cannot even hold the header and type byte. The
                        // five header bytes are dropped and scanning resumes after them.
                        if (plen <= 5)
                        {
                            Buff.NextByteStartSection(5);
                        }
                        else if (plen <= Buff.getLength())
                        {
                            if (Buff.getByte(1) == 0x02)
                            {
                                // A version-0x02 packet is validated only by the 0xAA 0x55 marker
                                // that sits before its final packet-number byte.
                                if (Buff.getByte(plen - 3) == 0xaa && Buff.getByte(plen - 2) == 0x55)
                                {
                                    try
                                    {
                                        byte[] pak;
                                        // The last byte of a packet is its number, which is echoed
                                        // back in the acknowledgement.
                                        byte np = Buff.getByte(plen - 1);
                                        Buff.getPaket(plen, out pak);
                                        if (pak.Length > 5)
                                        {
                                            ToDB(Razbor_Zenrerex_v3_1(pak));
                                            // Acknowledges now only when Buff.getBuffLength()
                                            // equals plen, or fewer than 9 bytes of
                                            // Buff.getLength() follow this packet. Otherwise the
                                            // next buffered packet is processed before any reply
                                            // is sent.
                                            if (Buff.getBuffLength() == plen || Buff.getLength() - plen < 9) V3sendAnswer(np, 1);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure inside one version-0x02 packet is logged, and
                                        // the loop still moves past that packet through
                                        // NextByteStartSection(plen) below.
                                        ToLog("Ошибка обработки пакета", ex);
                                    }
                                }
                                else
                                {
                                    // A broken marker ends framing here. A negative
                                    // acknowledgement is sent, the whole buffer is discarded and
                                    // the call returns.
                                    V3sendAnswer(0, 0);
                                    Buff.clear();
                                    return 0;
                                }
                            }
                            if (Buff.getByte(1) == 0x04)
                            {
                                try
                                {
                                    byte[] pak;
                                    byte np = Buff.getByte(plen - 1);
                                    Buff.getPaket(plen, out pak);
                                    // The CRC is stored little-endian in the two bytes before the
                                    // packet number, so 0x34 0x12 reads as 0x1234.
                                    UInt16 crc_in = (UInt16)(pak[plen - 3] + pak[plen - 2] * 256);
                                    // Both CRC bytes are zeroed before recomputing, because
                                    // getMessage computes its CRC while these bytes are still
                                    // zero. The range is plen - 1 bytes, which leaves out the
                                    // packet-number byte; getMessage appends that byte only after
                                    // computing the CRC.
                                    pak[plen - 3] = 0;
                                    pak[plen - 2] = 0;
                                    UInt16 crc_calc = CRC.CRC_16(pak, 0, plen - 1);
                                    if (crc_in == crc_calc)
                                    {
                                        MTInfo paket = Razbor_Zenrerex_v3_1(pak);
                                        // A record is stored only when parsing returned one and
                                        // its MTDate is later than DateTime.MinValue.
                                        if (paket != null && paket.MTDate > DateTime.MinValue) ToDB(paket);
                                        bool answered = false;
                                        // Types 91 and 94 carry bb = 1 in Razbor_Zenrerex_v3_1,
                                        // while types 90 and 93 carry 0.
                                        bool is_bb = (pak[5] == 91 || pak[5] == 94);
                                        // Type 93 on its own does not set this flag. A stream of
                                        // type 93 packets alone is therefore acknowledged only
                                        // through the end-of-buffer rule below.
                                        if (pak[5] == 90 || pak[5] == 91 || pak[5] == 94) Zenrerex3v40plus = true;
                                        // Deferred-acknowledgement rules, tried in order, with at
                                        // most one applied. The previous packet's number is
                                        // acknowledged when a pending 90/91 packet is followed by
                                        // a 93/94 packet, when two 93/94 packets follow each
                                        // other, or when the bb flag changes while
                                        // Buff.getStartSection() is above zero. Every rule
                                        // requires Zenrerex3v40plus.
                                        if (Zenrerex3v40plus && Zenrerex3NewParavoz && (pak[5] == 93 || pak[5] == 94))
                                        {
                                            // Acknowledges the previous packet, not this one. This
                                            // packet is recorded below, and it is answered either
                                            // by the end-of-buffer test or by a rule applied on a
                                            // later pass.
                                            V3sendAnswer(Zenrerex3LastPaketNum, 1);
                                            Zenrerex3NewParavoz = false;
                                            answered = true;
                                        }
                                        if (Zenrerex3v40plus && !answered && Zenrerex3LastIMEI && (pak[5] == 93 || pak[5] == 94))
                                        {
                                            V3sendAnswer(Zenrerex3LastPaketNum, 1);
                                            Zenrerex3NewParavoz = false;
                                            answered = true;
                                        }
                                        // Example: a type 90 packet (bb 0) followed by a type 91
                                        // packet (bb 1) fires this rule, provided
                                        // Buff.getStartSection() is above zero and neither earlier
                                        // rule has answered.
                                        if (Zenrerex3v40plus && !answered && is_bb != Zenrerex3LastBB && Buff.getStartSection() > 0)
                                        {
                                            V3sendAnswer(Zenrerex3LastPaketNum, 1);
                                            Zenrerex3NewParavoz = false;
                                            answered = true;
                                        }
                                        // A 90/91 packet that triggered no acknowledgement becomes
                                        // the pending one. It waits for a rule on a later pass or
                                        // for the end-of-buffer reply.
                                        if (Zenrerex3v40plus && !answered && (pak[5] == 90 || pak[5] == 91)) Zenrerex3NewParavoz = true;
                                        // Recorded after the rules run, so the rules above always
                                        // compare the current packet with the previous one.
                                        Zenrerex3LastIMEI = (pak[5] == 93 || pak[5] == 94);
                                        // The np of this packet becomes the number that the rules
                                        // above will acknowledge on the next pass.
                                        Zenrerex3LastPaketNum = np;
                                        Zenrerex3LastBB = is_bb;
                                        // Same end-of-buffer test as in the version-0x02 branch.
                                        // The direct reply to the current packet also settles
                                        // anything pending, so both flags are cleared.
                                        if (Buff.getBuffLength() == plen || Buff.getLength() - plen < 9)
                                        {
                                            V3sendAnswer(np, 1);
                                            Zenrerex3NewParavoz = false;
                                            Zenrerex3LastIMEI = false;
                                        }
                                    }
                                    else
                                    {
                                        // A CRC mismatch gets the negative reply; V3sendAnswer
                                        // ignores the number when i is 0. The buffer is dropped,
                                        // so framing restarts with the next data received.
                                        V3sendAnswer(np, 0);
                                        Buff.clear();
                                        return 0;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Unlike the version-0x02 branch, an exception here discards
                                    // the whole buffer and ends the call.
                                    ToLog("Ошибка обработки пакета", ex);
                                    Buff.clear();
                                    return 0;
                                }
                            }
                            // Moves past the complete packet in both versions, whether or not it
                            // parsed.
                            Buff.NextByteStartSection(plen);
                        }
                        else
                        {
                            // The packet is not fully buffered yet. Scanning stops and the partial
                            // packet stays in Buff until a later call adds the rest.
                            cnt = 0;
                        }
                    }
                    else
                    {
                        //текстовое сообщение от терминала CMD@...#
                        if (Buff.getLength() >= 7 && Buff.getByte(0) == 0x43 && Buff.getByte(1) == 0x4d && Buff.getByte(2) == 0x44 && Buff.getByte(3) == 0x40)
                        {
                            // Offset 7 skips "CMD@" and three more bytes. This matches the layout
                            // V3sendAnswer uses for commands ("CMD@", two hex digits, '$'), so the
                            // reply text starts right after it.
                            int pos = 7;
                            string text = "";
                            List<byte> txt = new List<byte>();
                            // Collects bytes up to the '#' (0x23) terminator.
                            while (Buff.getByte(pos) != 0x23 && !(Buff.getLength() < pos))
                            {
                                txt.Add(Buff.getByte(pos++));
                            }
                            // The bytes are read as windows-1251 and re-encoded to UTF-8 before
                            // decoding. The result is the same text that decoding them directly as
                            // windows-1251 would give.
                            Encoding codePage = Encoding.UTF8;
                            Encoding oldPage = Encoding.GetEncoding("windows-1251");
                            byte[] ta = Encoding.Convert(oldPage, codePage, txt.ToArray());
                            text = codePage.GetString(ta);
                            RecivedText(text);
                            // Moves the scan forward by pos bytes, which leaves it at the
                            // terminator.
                            Buff.NextByteStartSection(pos);
                        }
                        else Buff.NextByteStartSection();
                    }
                }
            }
            catch (Exception ex)
            {
                ToLog("Ошибка обработки принятых данных", ex);
                Buff.clear();
                return 0;
            }
            // Always returns 0. Results leave this method only through ToDB, RecivedText and
            // SendAnswer.
            return 0;
        }

        /// <summary>
        /// Отправка подтверждения терминалу (с командой, если она есть)
        /// </summary>
        /// <param name="NP">номер пакета</param>
        /// <param name="i">0 - ошибка, 1 - пакет принят</param>
        private void V3sendAnswer(byte NP, int i)
        {
            try
            {
                // The negative reply is the two bytes "!!" and never carries the queued command.
                // That command therefore stays in LastKom for a later positive reply.
                if (i == 0)
                {
                    SendAnswer(new byte[] { 0x21, 0x21 });
                    return;
                }
                // Plain positive reply: '#' followed by the raw packet number, for example 0x23
                // 0x07 for packet 7. checkMessageAnswer looks for the same two-byte shape in
                // replies to getMessage.
                if (LastKom == null) SendAnswer(new byte[] { 0x23, NP });
                else
                {
                    string msg = LastKom.Message;
                    // The command is encoded as windows-1251, the same code page ProcessData uses
                    // to read text replies.
                    Encoding enc = Encoding.GetEncoding("windows-1251");
                    // Layout: '#', the packet number, "CMD@", the command counter as two hex
                    // digits, '$', the text, '#', pass and a terminating zero byte. With counter
                    // 10 and text "X", the middle reads "CMD@0A$X#".
                    string cmd = String.Format("#{0}CMD@{1}${2}#{3}{4}", (char)NP, (Zenrerex3cmdNum++).ToString("X2"), msg, pass, '\0');
                    byte[] answ = enc.GetBytes(cmd);
                    // The packet number passed through the string as a char, and windows-1251 does
                    // not map every char from 0x80 to 0xFF back to the same byte. Byte 1 is
                    // therefore overwritten with the raw number.
                    answ[1] = NP;
                    SendAnswer(answ);
                    // The command is reported as sent and cleared only after SendAnswer returns.
                    // If anything above throws, the command stays queued for the next positive
                    // reply.
                    KomSended(LastKom);
                    LastKom = null;
                }
            }
            catch (Exception ex)
            {
                ToLog("V3sendAnswer error", ex);
            }
        }
        
        /// <summary>
        /// Appends one line to ml3log.txt in the directory of the executing assembly, creating the
        /// file on first use. Every exception is swallowed, so a logging failure cannot interrupt
        /// the caller.
        /// </summary>
        private static void ToL(string str)            //в лог
        {
            try
            {
                string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string filename = folder + Path.DirectorySeparatorChar + "ml3log.txt";
                FileStream fs;
                if (!File.Exists(filename))
                {
                    fs = File.Create(filename);
                }
                else
                {
                    fs = new FileStream(filename, FileMode.Append);
                }
                StreamWriter s = new StreamWriter(fs);
                s.WriteLine( str );
                s.Close();
                fs.Close();
            }
            catch { }
        }
        
                
        /// <summary>
        /// Отправка сообщения терминалу
        /// </summary>
        /// <param name="command">объект типа Tmsg содержащий текст сообщения</param>
        /// <returns>true - сообщение принято на отправку</returns>
        public override bool SendCommand(Tmsg command)
        {
            // Holds only one command. A second call before the next positive reply overwrites the
            // first, and the first is never reported.
            LastKom = command;
            return true;
        }
        /// <summary>
        /// Отмена отправки сообщения
        /// </summary>
        /// <returns>true - выполнено</returns>
        public override bool CancelCommand()
        {
            // Drops the queued command if it has not yet gone out with a reply. A command already
            // sent is unaffected.
            LastKom = null;
            return true;
        }
        /// <summary>
        /// Проверка возможности отправки сообщения
        /// </summary>
        /// <returns>true - можно отправить сообщение</returns>
        public override bool CanSendCommand()
        {
            // Free only when no command is waiting for a positive reply.
            if (LastKom == null) return true;
            return false;
        }


        /// <summary>
        /// Перевод байта в строку
        /// </summary>
        /// <param name="BCD"></param>
        /// <returns></returns>
        static private string ConvertBCDtoStr(byte BCD)
        {
            // Two hex digits of the byte. For packed BCD these are its two decimal digits (0x35
            // gives "35"). A nibble above 9 produces a letter, which the later int or double
            // parsing rejects.
            return BCD.ToString("X2");
        }
        /// <summary>
        /// Перевод байта в целое
        /// </summary>
        /// <param name="BCD"></param>
        /// <returns></returns>
        static private int ConvertBCDtoInt(byte BCD)
        {
            // High nibble times ten plus low nibble, so 0x59 gives 59. Nibbles above 9 are not
            // rejected: 0x1A gives 20.
            return ((BCD >> 4) & 0x0f) * 10 + (BCD & 0x0f);
        }
        

        /// <summary>
        /// Разбор пакета от ФОРТ-111, ФОРТ-130, ФОРТ-320, ФОРТ-330
        /// </summary>
        /// <param name="data">данные</param>
        /// <returns>объект MTInfo с информацией</returns>
        private MTInfo Razbor_Zenrerex_v3_1(byte[] data)
        {
            // Parses one complete packet. The header and type sit at offsets 0–5, types 93/94 add
            // an IMEI at offsets 6–13, and then come sections, each a marker byte, a length byte
            // and that many body bytes, until the three trailer bytes. Any structural
            // inconsistency returns null.
            MTInfo paket = new MTInfo();
            // The receive time is taken in UTC. MTDate comes only from a date subfield inside the
            // packet.
            paket.SRVDate = DateTime.Now.ToUniversalTime();
            // Defaults to the IMEI learned by checkProtocol. Types 93/94 replace it below with the
            // IMEI carried in the packet.
            paket.IMEI = IMEI;

            // Becomes true only when a 0x2F subfield 0x23 is seen. If it stays false, a sat value
            // of 0 is added at the end.
            bool sat = false;
            // Collects the text parts of a 0x6F section, which are then passed to ToNewPhoto.
            string vals = "";

            // Added up front so that act2 exists even when no 0x8F or 0xAF section reports it.
            paket.addSensor("act2", 0);
         
            // Only versions 0x02 and 0x04 are parsed. The two share the section layout and differ
            // only in their trailer.
            if (data[1] == 0x02 || data[1] == 0x04)
            {
            }
            else
            {
                return null;
            }

            try
            {
                int hlen = (data[3] * 256 + data[4]);
                // Rejects a declared length longer than the array. A read past the array end
                // inside a section throws and is caught by the outer handler.
                if (hlen > data.Length)
                {
                    return null;
                }

                // Read position in data; the value 5 points at the type byte.
                int l5f = 5;

                //Заголовок пакета
                switch ((Int32)data[5])
                {
                    // Types 93 and 94 carry the IMEI in the eight bytes after the type byte,
                    // decoded as in checkProtocol. This moves the start of the sections from
                    // offset 6 to offset 14.
                    case (93):
                        paket.addSensor("bb", 0);
                        String str_93 = ConvertBCDtoStr(data[6]) + ConvertBCDtoStr(data[7]) + ConvertBCDtoStr(data[8]) + ConvertBCDtoStr(data[9]) + ConvertBCDtoStr(data[10]) + ConvertBCDtoStr(data[11]) + ConvertBCDtoStr(data[12]) + ConvertBCDtoStr(data[13]);
                        paket.IMEI = str_93.Substring(1);
                        l5f += 8;
                        break;
                    case (94):
                        paket.addSensor("bb", 1);
                        String str_94 = ConvertBCDtoStr(data[6]) + ConvertBCDtoStr(data[7]) + ConvertBCDtoStr(data[8]) + ConvertBCDtoStr(data[9]) + ConvertBCDtoStr(data[10]) + ConvertBCDtoStr(data[11]) + ConvertBCDtoStr(data[12]) + ConvertBCDtoStr(data[13]);
                        paket.IMEI = str_94.Substring(1);
                        l5f += 8;
                        break;
                    case (90):
                        paket.addSensor("bb", 0);
                        break;
                    case (91):
                        paket.addSensor("bb", 1);
                        break;
                }
                // Steps over the type byte. Sections then start at offset 6 for types 90/91 and at
                // offset 14 for types 93/94.
                l5f++;
                // The last three bytes of a packet are its trailer: 0xAA 0x55 or the CRC, then the
                // packet number. Section parsing stops before them.
                while (l5f < hlen - 3)
                {
                    #region сектор 0x1f - Телеметрия ФОРТ

                    // Used after the switch to detect a section that consumed nothing.
                    int sect_start = l5f;
                    switch (data[l5f])
                    {
                        // Every section follows one scheme: the marker, the body length sec_cnt,
                        // then subfields whose first byte has a type in the high nibble and a
                        // length or index in the low nibble. i counts the body bytes consumed.
                        // Afterwards l5f jumps by sec_cnt, not by i, so unrecognized trailing
                        // bytes in a body are skipped.
                        case 0x1F:      //Строка для вывода текста
                            {
                                l5f++;
                                int sec_cnt = data[l5f++];
                                int i = 0;
                                while (i < sec_cnt)
                                {
                                    int sss_start = i;
                                    // High nibble of the subfield byte. The whole byte selects the
                                    // date cases in the switch, and the nibble selects the value
                                    // cases after it.
                                    byte sss_len = (byte)((data[l5f + i] & 0xf0) >> 4);
                                    // Only the date subfields are matched by their whole byte
                                    // value. Every other byte falls through to the nibble tests.
                                    switch ((Int32)(data[l5f + i]))
                                    {
                                        #region Дата GPS
                                        // Date as six BCD bytes in the order day, month, year,
                                        // hour, minute, second. Subfields 0x16, 0xA6 and 0xB6 are
                                        // decoded identically.
                                        case 0x16:
                                            {
                                                i++;
                                                try
                                                {
                                                    int year = ConvertBCDtoInt(data[l5f + i + 2]);
                                                    // Two-digit years: below 90 means the 2000s and
                                                    // anything else the 1900s. So 0x24 gives 2000 + 24,
                                                    // and 0x95 gives 1900 + 95.
                                                    if (year < 90) year += 2000;
                                                    else year += 1900;

                                                    paket.MTDate = new DateTime(year,
                                                    ConvertBCDtoInt(data[l5f + i + 1]),
                                                    ConvertBCDtoInt(data[l5f + i + 0]),
                                                    ConvertBCDtoInt(data[l5f + i + 3]),
                                                    ConvertBCDtoInt(data[l5f + i + 4]),
                                                    ConvertBCDtoInt(data[l5f + i + 5]));

                                                    i += 6;
                                                }
                                                catch
                                                {
                                                    // An impossible date, such as month 13, makes
                                                    // DateTime throw. Here that invalidates the whole
                                                    // packet, and null is returned.
                                                    paket.MTDate = DateTime.Now.ToUniversalTime();
                                                    return null;
                                                }
                                                break;
                                            }
                                        // Time as four little-endian bytes counting Unix seconds.
                                        // Bytes 0x10 0x00 0x00 0x00 give 16 seconds past the
                                        // epoch.
                                        case 0x0e:
                                            {
                                                i++;
                                                Int64 sec = (Int64)(data[l5f + i++] +
                                                     data[l5f + i++] * 256 +
                                                     data[l5f + i++] * 256 * 256) +
                                                     (Int64)(data[l5f + i++] * 256 * 256 * 256);

                                                DateTime start = new DateTime(1970, 1, 1, 0, 0, 0);
                                                paket.MTDate = start.AddSeconds(sec);
                                            }
                                            break;
                                        // Same BCD layout as 0x16. An invalid date returns null
                                        // here without setting MTDate first.
                                        case (0xa6):
                                            {
                                                i++;
                                                try
                                                {
                                                    int year = ConvertBCDtoInt(data[l5f + i + 2]);
                                                    if (year < 90) year += 2000;
                                                    else year += 1900;

                                                    paket.MTDate = new DateTime(year,
                                                    ConvertBCDtoInt(data[l5f + i + 1]),
                                                    ConvertBCDtoInt(data[l5f + i + 0]),
                                                    ConvertBCDtoInt(data[l5f + i + 3]),
                                                    ConvertBCDtoInt(data[l5f + i + 4]),
                                                    ConvertBCDtoInt(data[l5f + i + 5]));

                                                    i += 6;
                                                }
                                                catch
                                                {
                                                    return null;
                                                }
                                                break;
                                            }
                                        // Same four-byte seconds format as 0x0E.
                                        case (0xa4):
                                            {
                                                i++;
                                                Int64 sec = (Int64)(data[l5f + i++] +
                                                     data[l5f + i++] * 256 +
                                                     data[l5f + i++] * 256 * 256) +
                                                     (Int64)(data[l5f + i++] * 256 * 256 * 256)
                                                     ;

                                                DateTime start = new DateTime(1970, 1, 1, 0, 0, 0);
                                                paket.MTDate = start.AddSeconds(sec);
                                            }
                                            break;
                                        #endregion
                                        #region Дата (глонасс совмещенный)
                                        // Same BCD date layout as 0x16.
                                        case 0xb6:
                                            {
                                                    i++;
                                                    try
                                                    {
                                                        int year = ConvertBCDtoInt(data[l5f + i + 2]);
                                                        if (year < 90) year += 2000;
                                                        else year += 1900;

                                                        paket.MTDate = new DateTime(year,
                                                        ConvertBCDtoInt(data[l5f + i + 1]),
                                                        ConvertBCDtoInt(data[l5f + i + 0]),
                                                        ConvertBCDtoInt(data[l5f + i + 3]),
                                                        ConvertBCDtoInt(data[l5f + i + 4]),
                                                        ConvertBCDtoInt(data[l5f + i + 5]));

                                                        i += 6;
                                                    }
                                                    catch
                                                    {
                                                        return null;
                                                    }
                                                    break;
                                            }
                                        // Same four-byte seconds format as 0x0E.
                                        case (0xb4):
                                            {
                                                    i++;
                                                    Int64 sec = (Int64)(data[l5f + i++] +
                                                         data[l5f + i++] * 256 +
                                                         data[l5f + i++] * 256 * 256) +
                                                         (Int64)(data[l5f + i++] * 256 * 256 * 256)
                                                         ;

                                                    DateTime start = new DateTime(1970, 1, 1, 0, 0, 0);
                                                    paket.MTDate = start.AddSeconds(sec);
                                            }
                                            break;
                                        #endregion
                                    }


                                    // High nibble 2: the low nibble of this same byte is the
                                    // caseopen value, so the single byte 0x21 means 1. getMessage
                                    // writes exactly this byte.
                                    if (sss_len == 2)
                                    {
                                        paket.addSensor("caseopen", data[l5f + i] & 0x0f);
                                        i++;
                                    }
                                    // High nibble 3: the low nibble gives 1–4 following
                                    // little-endian bytes for state, so 0x32 0x2C 0x01 gives 300.
                                    // Any other length consumes only the subfield byte.
                                    if (sss_len == 3)
                                    {
                                        byte len3 = (byte)(data[l5f + i++] & 0x0f);
                                        if (len3 == 1)
                                        {
                                            paket.addSensor("state", (double)data[l5f + i++]);
                                        }
                                        if (len3 == 2)
                                        {
                                            paket.addSensor("state", (double)(data[l5f + i++] + data[l5f + i++] * 256));
                                        }
                                        if (len3 == 3)
                                        {
                                            paket.addSensor("state", (double)(data[l5f + i++] + data[l5f + i++] * 256 + data[l5f + i++] * 256 * 256));
                                        }
                                        if (len3 == 4)
                                        {
                                            paket.addSensor("state", (double)(data[l5f + i++] + data[l5f + i++] * 256 + data[l5f + i++] * 256 * 256 + data[l5f + i++] * 256 * 256 * 256));
                                        }
                                    }
                                    // High nibble 4 has the same layout as nibble 3 and fills act.
                                    if (sss_len == 4)
                                    {
                                        byte len4 = (byte)(data[l5f + i++] & 0x0f);
                                        if (len4 == 1)
                                        {
                                            paket.addSensor("act", (double)data[l5f + i++]);
                                        }
                                        if (len4 == 2)
                                        {
                                            paket.addSensor("act", (double)(data[l5f + i++] + data[l5f + i++] * 256));
                                        }
                                        if (len4 == 3)
                                        {
                                            paket.addSensor("act", (double)(data[l5f + i++] + data[l5f + i++] * 256 + data[l5f + i++] * 256 * 256));
                                        }
                                        if (len4 == 4)
                                        {
                                            paket.addSensor("act", (double)(data[l5f + i++] + data[l5f + i++] * 256 + data[l5f + i++] * 256 * 256 + data[l5f + i++] * 256 * 256 * 256));
                                        }
                                    }
                                    // High nibble 5 with length 2: two BCD bytes holding whole
                                    // volts, then hundredths. 0x24 0x10 gives 24 + 10/100 = 24.10.
                                    // A nibble above 9 makes int.Parse throw, and the outer catch
                                    // then returns null.
                                    if (sss_len == 5)
                                    {
                                        byte len5 = (byte)(data[l5f + i++] & 0x0f);
                                        if (len5 == 2)
                                        {
                                            double intpwr = int.Parse(ConvertBCDtoStr(data[l5f + i++]));
                                            intpwr += double.Parse(ConvertBCDtoStr(data[l5f + i++])) / 100.0;
                                            paket.addSensor("intpwr", intpwr);
                                        }
                                    }
                                    // High nibble 6 uses the same BCD voltage layout for extpwr.
                                    if (sss_len == 6)
                                    {
                                        byte len6 = (byte)(data[l5f + i++] & 0x0f);
                                        if (len6 == 2)
                                        {
                                            double extpwr = int.Parse(ConvertBCDtoStr(data[l5f + i++]));
                                            extpwr += double.Parse(ConvertBCDtoStr(data[l5f + i++])) / 100.0;
                                            paket.addSensor("extpwr", extpwr);
                                        }
                                    }
                                    // High nibble 7: a restart count in 1–4 little-endian bytes,
                                    // stored only when it is above zero.
                                    if (sss_len == 7)
                                    {
                                        Int32 reset_cnt = 0;
                                        byte len7 = (byte)(data[l5f + i++] & 0x0f);
                                        if (len7 == 1)
                                        {
                                            reset_cnt = (Int32)(data[l5f + i++]);
                                        }
                                        if (len7 == 2)
                                        {
                                            reset_cnt = (Int32)(data[l5f + i++] + data[l5f + i++] * 256);
                                        }
                                        if (len7 == 3)
                                        {
                                            reset_cnt = (Int32)(data[l5f + i++] + data[l5f + i++] * 256 + data[l5f + i++] * 256 * 256);
                                        }
                                        if (len7 == 4)
                                        {
                                            reset_cnt = (Int32)(data[l5f + i++] + data[l5f + i++] * 256 + data[l5f + i++] * 256 * 256 + data[l5f + i++] * 256 * 256 * 256);
                                        }
                                        if (reset_cnt > 0)
                                            paket.addSensor("restarts", (double)reset_cnt);
                                    }
                                    // A subfield that consumed nothing cannot be parsed any
                                    // further. The rest of the body is abandoned by jumping i to
                                    // its end.
                                    if (sss_start == i)
                                    {
                                        i = (Int32)sec_cnt;
                                    }
                                }
                                // i beyond sec_cnt means some subfield read past the declared
                                // body, so the packet is rejected.
                                if (sec_cnt < i)
                                {
                                    return null;
                                }

                                // Advances by the declared body length, so the next section marker
                                // is found even when some subfields were skipped.
                                l5f += sec_cnt;
                                break;
                            }
                        #endregion

                        #region сектор 0x2f - Координаты от навигационной аппаратуры

                        // Navigation section, following the same marker/length/subfield scheme.
                        // Here every subfield is chosen by its high nibble alone.
                        case 0x2F:      //Координаты от навигационной аппаратуры
                            {
                                l5f++;
                                int sec_cnt = data[l5f++];
                                int i = 0;
                                while (i < sec_cnt)
                                {
                                    int sss_start = i;
                                    byte sss_len = (byte)((data[l5f + i] & 0xf0) >> 4);

                                    // High nibble 1: a low nibble of 6 means the BCD date of 0x16,
                                    // and 4 means four little-endian seconds bytes. A bad BCD date
                                    // is ignored here instead of rejecting the packet.
                                    if (sss_len == 1)
                                    {
                                        //дата GPS
                                        byte len2F1 = (byte)(data[l5f + i++] & 0x0f);
                                        if (len2F1 == 6)
                                        {
                                            try
                                            {
                                                int year = ConvertBCDtoInt(data[l5f + i + 2]);
                                                if (year < 90) year += 2000;
                                                else year += 1900;

                                                paket.MTDate = new DateTime(year,
                                                ConvertBCDtoInt(data[l5f + i + 1]),
                                                ConvertBCDtoInt(data[l5f + i + 0]),
                                                ConvertBCDtoInt(data[l5f + i + 3]),
                                                ConvertBCDtoInt(data[l5f + i + 4]),
                                                ConvertBCDtoInt(data[l5f + i + 5]));

                                                i += 6;
                                            }
                                            catch { }
                                        }
                                        if (len2F1 == 4)
                                        {
                                            Int64 sec = (Int64)(data[l5f + i++] +
                                                 data[l5f + i++] * 256 +
                                                 data[l5f + i++] * 256 * 256) +
                                                 (Int64)(data[l5f + i++] * 256 * 256 * 256);

                                            DateTime start = new DateTime(1970, 1, 1, 0, 0, 0);
                                            paket.MTDate = start.AddSeconds(sec);
                                        }
                                    }
                                    if (sss_len == 2)
                                    {
                                        byte len2F2 = (byte)(data[l5f + i++] & 0x0f);
                                        // The byte 0x23 sets sat to true. getMessage writes 0x23
                                        // when the sat value exceeds 3, and 0x21 otherwise.
                                        if (len2F2 == 3) sat = true;
                                    }
                                    // High nibble 3 consumes only its own byte.
                                    if (sss_len == 3)
                                    {
                                        byte len2F3 = (byte)(data[l5f + i++] & 0x0f);
                                    }
                                    if (sss_len == 4)
                                    {
                                        byte len2F4 = (byte)(data[l5f + i++] & 0x0f);
                                        // Format 1 is BCD. A hemisphere byte comes first (high
                                        // nibble 1 = south), then the degrees, then the minutes as
                                        // MM.mmmm in three bytes. 0x00 0x55 0x45 0x12 0x34 gives
                                        // 55 + 45.1234/60 ≈ 55.75206.
                                        if (len2F4 == 1)
                                        {
                                            int ns = 1;
                                            if ((data[l5f + i++] & 0xf0) == 0x10) ns = -1;

                                            double lat = 0;
                                            lat = double.Parse(ConvertBCDtoStr(data[l5f + i++]));
                                            String dd = ConvertBCDtoStr(data[l5f + i++]);
                                            // The current culture's decimal separator is inserted
                                            // because double.Parse reads with the current culture.
                                            dd += CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                                            dd += ConvertBCDtoStr(data[l5f + i++]);
                                            dd += ConvertBCDtoStr(data[l5f + i++]);
                                            lat += (double)(double.Parse(dd) / 60.0);
                                            paket.addSensor("lat", (double)lat * ns);                //latitude - широта  

                                            int ew = 1;
                                            // The longitude hemisphere shares its byte with the
                                            // hundreds digit of the degrees: a high nibble of 1
                                            // means west, and the low nibble is that digit. 0x01
                                            // 0x23 gives 123 degrees.
                                            if ((data[l5f + i] & 0xf0) == 0x10) ew = -1;

                                            dd = ConvertBCDtoStr((byte)(data[l5f + i++] & 0x0f));
                                            dd += ConvertBCDtoStr(data[l5f + i++]);
                                            double lon = double.Parse(dd);
                                            dd = ConvertBCDtoStr(data[l5f + i++]);
                                            dd += CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                                            dd += ConvertBCDtoStr(data[l5f + i++]);
                                            dd += ConvertBCDtoStr(data[l5f + i++]);
                                            lon += (double)(double.Parse(dd) / 60.0);
                                            paket.addSensor("lon", (double)lon * ew);                 //longitude - долгота

                                            dd = ConvertBCDtoStr(data[l5f + i++]);
                                            dd += ConvertBCDtoStr(data[l5f + i++]);
                                            // Speed and angle are four BCD digits with one decimal
                                            // place, so 0x01 0x23 gives 12.3.
                                            paket.addSensor("speed", (double)(double.Parse(dd) / 10.0)); //speed - скорость

                                            dd = ConvertBCDtoStr(data[l5f + i++]);
                                            dd += ConvertBCDtoStr(data[l5f + i++]);
                                            paket.addSensor("angle", (double)(double.Parse(dd) / 10.0)); //angle - кус

                                            // Altitude is big-endian binary offset by 1000. 0x04
                                            // 0x4C is 1100, which is stored as 100.
                                            paket.addSensor("alt", (double)(data[l5f + i++] * 256 + data[l5f + i++] - 1000));//altitude - высота над ур. моря
                                        }
                                        // Format 2, the one getMessage writes: BitConverter
                                        // singles holding DDMM.mmmm. 5545.0 splits into 55 degrees
                                        // and 45 minutes, giving 55.75, and a negative value keeps
                                        // its sign through both parts. Speed is unsigned 16-bit in
                                        // tenths, angle is unsigned 16-bit and altitude is signed
                                        // 16-bit with no offset.
                                        if (len2F4 == 2)                           //гаджетовый формат
                                        {
                                            float f1 = BitConverter.ToSingle(new byte[] { data[l5f + i++], data[l5f + i++], data[l5f + i++], data[l5f + i++] }, 0);

                                            int x = (int)(f1 / 100);
                                            f1 = f1 - x * 100;
                                            paket.addSensor("lat", (double)(x + f1 / 60));

                                            f1 = BitConverter.ToSingle(new byte[] { data[l5f + i++], data[l5f + i++], data[l5f + i++], data[l5f + i++] }, 0);

                                            x = (int)(f1 / 100);
                                            f1 = f1 - x * 100;
                                            paket.addSensor("lon", (double)(x + f1 / 60));

                                            paket.addSensor("speed", (double)(BitConverter.ToUInt16(new byte[] { data[l5f + i++], data[l5f + i++] }, 0) / 10.0));
                                            paket.addSensor("angle", BitConverter.ToUInt16(new byte[] { data[l5f + i++], data[l5f + i++] }, 0));
                                            paket.addSensor("alt", BitConverter.ToInt16(new byte[] { data[l5f + i++], data[l5f + i++] }, 0));
                                        }

                                    }
                                    if (sss_len == 5)
                                    {
                                        byte len2F5 = (byte)(data[l5f + i++] & 0x0f);
                                        if (len2F5 == 1)
                                        {
                                            // High nibble 5: hdop in tenths, as one byte or two
                                            // big-endian bytes. 0x0C gives 1.2.
                                            paket.addSensor("hdop", (double)(data[l5f + i++] / 10.0));
                                        }
                                        if (len2F5 == 2)
                                        {
                                            paket.addSensor("hdop", (double)((data[l5f + i++] * 256 + data[l5f + i++]) / 10.0));
                                        }
                                    }
                                    // High nibble 10 uses the hdop layout for mdop.
                                    if (sss_len == 10)
                                    {
                                        byte len2F10 = (byte)(data[l5f + i++] & 0x0f);
                                        if (len2F10 == 1)
                                        {
                                            paket.addSensor("mdop", (double)(data[l5f + i++] / 10.0));
                                        }
                                        if (len2F10 == 2)
                                        {
                                            paket.addSensor("mdop", (double)((data[l5f + i++] * 256 + data[l5f + i++]) / 10.0));
                                        }
                                    }
                                    if (sss_len == 6)
                                    {
                                        // High nibble 6 with low nibble 0 is followed by a
                                        // four-byte single for dist. getMessage writes 0x60 and
                                        // the same four bytes.
                                        byte len2F6 = (byte)(data[l5f + i++] & 0x0f);
                                        if (len2F6 == 0)
                                        {
                                            float dist = BitConverter.ToSingle(new byte[] { data[l5f + i++], data[l5f + i++], data[l5f + i++], data[l5f + i++] }, 0);
                                            paket.addSensor("dist", (double)dist);
                                        }
                                    }
                                    // High nibbles 12/13 (bytes 0xC0–0xDF) carry the count in
                                    // their low five bits, so 0xCB gives vissat 11.
                                    if (sss_len == 12 || sss_len == 13)
                                    {
                                        paket.addSensor("vissat", (double)(byte)(data[l5f + i++] & 0x1F));
                                    }
                                    // High nibbles 14/15 (bytes 0xE0–0xFF) give sat the same way,
                                    // so 0xE7 gives 7.
                                    if (sss_len == 14 || sss_len == 15)
                                    {
                                        paket.addSensor("sat", (byte)(data[l5f + i++] & 0x1F));
                                    }
                                    if (sss_start == i)
                                    {
                                        i = (Int32)sec_cnt;
                                    }
                                }
                                if (sec_cnt < i)
                                {
                                    return null;
                                }

                                l5f += sec_cnt;
                                break;
                            }

                        #endregion

                        #region сектор 0x3F - Параметры GSM

                        // GSM section, following the same scheme.
                        case 0x3F:      //Параметры GSM
                            {
                                l5f++;
                                int sec_cnt = data[l5f++];
                                int i = 0;
                                while (i < sec_cnt)
                                {
                                    int sss_start = i;
                                    byte sss_len = (byte)((data[l5f + i] & 0xf0) >> 4);
                                    if (sss_len == 1)
                                    {
                                        byte len3F1 = (byte)(data[l5f + i++] & 0x0f);
                                        // High nibble 1 picks the net value from the low nibble (4
                                        // gives 1, 6 gives 2) and consumes only this byte.
                                        if (len3F1 == 4) paket.addSensor("net", 1);
                                        if (len3F1 == 6) paket.addSensor("net", 2);
                                    }
                                    if (sss_len == 2)
                                    {
                                        // High nibble 2: the low nibble says how many bytes (1–4)
                                        // to skip, and nothing is stored.
                                        byte len3F2 = (byte)(data[l5f + i++] & 0x0f);
                                        if (len3F2 == 1) { i++; }
                                        if (len3F2 == 2) { i++; i++; }
                                        if (len3F2 == 3) { i++; i++; i++; }
                                        if (len3F2 == 4) { i++; i++; i++; i++; }
                                    }
                                    if (sss_len == 12 || sss_len == 13)
                                    {
                                        // The low five bits (0–31) are scaled to a percentage: 31
                                        // gives 100, and 0xCF (15) gives about 48.4. getMessage
                                        // reverses this with val * 31 / 100.
                                        paket.addSensor("gsm", (data[l5f + i++] & 0x1F) * 100.0 / 31.0);
                                    }
                                    if (sss_len == 3)                       //wifi точки:
                                    {
                                        byte len3F3 = (byte)(data[l5f + i++] & 0x0f);
                                        if (len3F3 == 1)                      //[1 byte]			параметр 127+ rssi
                                        {
                                            // Read as a signed byte, so 0xC4 gives -60.
                                            paket.addSensor("wifi", (double)((sbyte)data[l5f + i++]));
                                        }
                                    }

                                    if (sss_len == 4)                       //locationAreaCode CellID:
                                    {
                                        // The low nibble becomes part of the sensor name (cellid1,
                                        // cellid2, ...). Four 16-bit values follow in BitConverter
                                        // byte order.
                                        byte len3F4 = (byte)(data[l5f + i++] & 0x0f);

                                        UInt16 mcc = BitConverter.ToUInt16(new byte[] { data[l5f + i++], data[l5f + i++] }, 0);
                                        UInt16 mnc = BitConverter.ToUInt16(new byte[] { data[l5f + i++], data[l5f + i++] }, 0);
                                        UInt16 lac = BitConverter.ToUInt16(new byte[] { data[l5f + i++], data[l5f + i++] }, 0);
                                        UInt16 cid = BitConverter.ToUInt16(new byte[] { data[l5f + i++], data[l5f + i++] }, 0);
                                        // The entry is skipped only when all four values are zero.
                                        // Values 1, 2, 3 and 4 produce the text "1,2,3,4".
                                        if (!(mcc <= 0 && mnc <= 0 && lac <= 0) || cid > 0)
                                        {
                                            String val = String.Format("{0},{1},{2},{3}", mcc, mnc, lac, cid);
                                            paket.addSensor("cellid" + len3F4, val);
                                        }
                                    }
                                    if (sss_start == i)
                                    {
                                        i = (Int32)sec_cnt;
                                    }
                                }
                                if (sec_cnt < i)
                                {
                                    return null;
                                }

                                l5f += sec_cnt;
                                break;
                            }
                        #endregion

                        #region sector 0x4F - Входы/Выходы
                        // Inputs/outputs section, following the same scheme.
                        case 0x4F:
                            {
                                l5f++;
                                int sec_cnt = data[l5f++];
                                int i = 0;
                                while (i < sec_cnt)
                                {
                                    int sss_start = i;
                                    byte sss_len = (byte)((data[l5f + i] & 0xf0) >> 4);
                                    if (sss_len == 1)
                                    {
                                        byte len4F1 = (byte)(data[l5f + i++] & 0x0f);

                                        // Digital inputs: the low nibble gives 1–4 bytes. Each
                                        // byte becomes an 8-character binary string, later bytes
                                        // are prepended, and the string is read from its end, so
                                        // bit 0 of the first byte is di1. A single byte 0x05 gives
                                        // di1 = 1, di2 = 0, di3 = 1 and di4–di8 = 0.
                                        if (len4F1 == 1)
                                        {
                                            String s = Convert.ToString(data[l5f + i++], 2);
                                            while (s.Length < 8)
                                            {
                                                s = "0" + s;
                                            }
                                            for (int j = 7; j >= 0; j--)
                                            {
                                                if (s[j] == '1')
                                                    paket.addSensor("di" + (8 - j).ToString(), 1);
                                                else
                                                    paket.addSensor("di" + (8 - j).ToString(), 0);
                                            }

                                        }
                                        if (len4F1 == 2)
                                        {
                                            String s = Convert.ToString(data[l5f + i++], 2);
                                            while (s.Length < 8)
                                            {
                                                s = "0" + s;
                                            }
                                            String s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            // The second byte goes in front, so with bytes 0x01
                                            // 0x80 both di1 and di16 are 1.
                                            s = s2 + s;

                                            for (int j = 15; j >= 0; j--)
                                            {
                                                if (s[j] == '1')
                                                    paket.addSensor("di" + (16 - j).ToString(), 1);
                                                else
                                                    paket.addSensor("di" + (16 - j).ToString(), 0);
                                            }

                                        }
                                        if (len4F1 == 3)
                                        {
                                            String s = Convert.ToString(data[l5f + i++], 2);
                                            while (s.Length < 8)
                                            {
                                                s = "0" + s;
                                            }
                                            String s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            for (int j = 23; j >= 0; j--)
                                            {
                                                if (s[j] == '1')
                                                    paket.addSensor("di" + (24 - j).ToString(), 1);
                                                else
                                                    paket.addSensor("di" + (24 - j).ToString(), 0);
                                            }
                                        }
                                        if (len4F1 == 4)
                                        {
                                            String s = Convert.ToString(data[l5f + i++], 2);
                                            while (s.Length < 8)
                                            {
                                                s = "0" + s;
                                            }
                                            String s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            for (int j = 31; j >= 0; j--)
                                            {
                                                if (s[j] == '1')
                                                    paket.addSensor("di" + (32 - j).ToString(), 1);
                                                else
                                                    paket.addSensor("di" + (32 - j).ToString(), 0);
                                            }
                                        }
                                    }
                                    // High nibble 2 uses the same bit layout for the outputs
                                    // do1–do32.
                                    if (sss_len == 2)
                                    {
                                        byte len4F2 = (byte)(data[l5f + i++] & 0x0f);
                                        if (len4F2 == 1)
                                        {
                                            String s = Convert.ToString(data[l5f + i++], 2);
                                            while (s.Length < 8)
                                            {
                                                s = "0" + s;
                                            }
                                            for (int j = 7; j >= 0; j--)
                                            {
                                                if (s[j] == '1')
                                                    paket.addSensor("do" + (8 - j).ToString(), 1);
                                                else
                                                    paket.addSensor("do" + (8 - j).ToString(), 0);
                                            }

                                        }
                                        if (len4F2 == 2)
                                        {
                                            String s = Convert.ToString(data[l5f + i++], 2);
                                            while (s.Length < 8)
                                            {
                                                s = "0" + s;
                                            }
                                            String s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            for (int j = 15; j >= 0; j--)
                                            {
                                                if (s[j] == '1')
                                                    paket.addSensor("do" + (16 - j).ToString(), 1);
                                                else
                                                    paket.addSensor("do" + (16 - j).ToString(), 0);
                                            }

                                        }
                                        if (len4F2 == 3)
                                        {
                                            String s = Convert.ToString(data[l5f + i++], 2);
                                            while (s.Length < 8)
                                            {
                                                s = "0" + s;
                                            }
                                            String s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            for (int j = 23; j >= 0; j--)
                                            {
                                                if (s[j] == '1')
                                                    paket.addSensor("do" + (24 - j).ToString(), 1);
                                                else
                                                    paket.addSensor("do" + (24 - j).ToString(), 0);
                                            }
                                        }
                                        if (len4F2 == 4)
                                        {
                                            String s = Convert.ToString(data[l5f + i++], 2);
                                            while (s.Length < 8)
                                            {
                                                s = "0" + s;
                                            }
                                            String s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            for (int j = 31; j >= 0; j--)
                                            {
                                                if (s[j] == '1')
                                                    paket.addSensor("do" + (32 - j).ToString(), 1);
                                                else
                                                    paket.addSensor("do" + (32 - j).ToString(), 0);
                                            }
                                        }
                                    }
                                    // High nibble 3: the low nibble is the thermometer index, and
                                    // the next byte is a signed temperature. 0x32 0xF6 gives
                                    // therm2 = -10.
                                    if (sss_len == 3)
                                    {
                                        byte len4F3 = (byte)(data[l5f + i++] & 0x0f);
                                        byte therm = len4F3;
                                        double val = (double)((sbyte)data[l5f + i++]);
                                        paket.addSensor("therm" + therm.ToString(), val);
                                    }
                                    // High nibbles 12/13: the low five bits give the index,
                                    // followed by four BCD digits in hundredths. 0xC1 0x12 0x34
                                    // gives ai1 = 12.34.
                                    if (sss_len == 12 || sss_len == 13)
                                    {
                                        byte len4F12 = (byte)(data[l5f + i++] & 0x1F);
                                        string t = ConvertBCDtoStr(data[l5f + i++]);
                                        t += ConvertBCDtoStr(data[l5f + i++]);

                                        double value = (double)Double.Parse(t) / 100.0;
                                        paket.addSensor("ai" + len4F12.ToString(), value);
                                    }
                                    // High nibbles 14/15: the low five bits give the index,
                                    // followed by a four-byte single.
                                    if (sss_len == 14 || sss_len == 15)
                                    {
                                        byte len4F12 = (byte)(data[l5f + i++] & 0x1F);
                                        byte[] val = new byte[4];
                                        val[0] = data[l5f + i++];
                                        val[1] = data[l5f + i++];
                                        val[2] = data[l5f + i++];
                                        val[3] = data[l5f + i++];
                                        float f = BitConverter.ToSingle(val, 0);
                                        paket.addSensor("ai" + len4F12.ToString(), f);
                                    }

                                    if (sss_start == i)
                                    {
                                        i = (Int32)sec_cnt;
                                    }
                                }
                                if (sec_cnt < i)
                                {
                                    return null;
                                }

                                l5f += sec_cnt;
                                break;
                            }
                        #endregion

                        #region Доп. Параметры Глонасс
                        // Additional-parameters section, following the same scheme.
                        case 0x5F: //Доп. Параметры Глонасс
                            {
                                l5f++;
                                int sec_cnt = data[l5f++];
                                int i = 0;
                                while (i < sec_cnt)
                                {
                                    int sss_start = i;
                                    byte sss_len = (byte)((data[l5f + i] & 0xf0) >> 4);
                                    if (sss_len == 1)
                                    {
                                        byte len5F1 = (byte)(data[l5f + i++] & 0x0f);

                                        // A low nibble of 0–9 names the counter cnt0–cnt9. The
                                        // next byte is the number of value bytes, which follow
                                        // little-endian. 0x11 0x02 0x10 0x27 gives cnt1 = 0x10 +
                                        // 0x27 × 256 = 10000.
                                        if(len5F1 < 10)
                                        {
                                            int val_count = data[l5f + i++];
                                            long t_cnt = 0;
                                            for(int l = 0; l < val_count; l++)
                                            {
                                                // Math.Pow(0x100, l) is 256 to the power l, which
                                                // yields little-endian order.
                                                t_cnt += (long)(Math.Pow(0x100, l) * (long)data[l5f + i++]);
                                            }

                                            paket.addSensor("cnt" + len5F1.ToString(), (double)t_cnt);
                                        }
                                        // A low nibble of 10 uses the same counted layout for
                                        // rfid1. getMessage writes its rfid value under 0x1A,
                                        // which lands here.
                                        if(len5F1 == 10)
                                        {
                                            int val_count = data[l5f + i++];
                                            UInt64 t_cnt = 0;
                                            for(int l = 0; l < val_count; l++)
                                            {
                                                // Same little-endian accumulation as above, using
                                                // UInt64 arithmetic.
                                                t_cnt += (UInt64)Math.Pow(0x100, l) * (UInt64)data[l5f + i++];
                                            }
                                            paket.addSensor("rfid1", (double)t_cnt);
                                        }
                                    }
                                    
                                    // High nibble 2 is handed to V3_parsing_can along with the
                                    // section start and the offset inside the section. The
                                    // returned offset replaces i.
                                    if (sss_len == 2)
                                    {
                                        i = V3_parsing_can(data, paket, l5f, i);
                                    }

                                    if (sss_len == 3)
                                    {
                                        byte len5F3 = (byte)(data[l5f + i++] & 0x0f);

                                        // High nibble 3 stores lls1 only when the low nibble is 5,
                                        // as two little-endian bytes. Any other length consumes
                                        // only the subfield byte.
                                        if (len5F3 == 5)
                                        {
                                            paket.addSensor("lls1", (double)(data[l5f + i++] + data[l5f + i++] * 0x100));
                                        }
                                    }

                                    // High nibble 4: the low nibble is the level-sensor index,
                                    // followed by two little-endian bytes. 0x41 0xE8 0x03 gives
                                    // lls1 = 1000.
                                    if (sss_len == 4)
                                    {
                                        byte len5F4 = (byte)(data[l5f + i++] & 0x0f);

                                        paket.addSensor("lls" + len5F4.ToString(), (double)(data[l5f + i++] + data[l5f + i++] * 0x100));
                                    }

                                    // The additional inputs dop_di use the bit layout of the 0x4F
                                    // inputs. The three-byte form pads with PadLeft but builds the
                                    // same strings.
                                    if (sss_len == 5)
                                    {
                                        byte len5F5 = (byte)(data[l5f + i++] & 0x0f);

                                        if(len5F5 == 1)
                                        {
                                            String s = Convert.ToString(data[l5f + i++], 2);
                                            while (s.Length < 8)
                                            {
                                                s = "0" + s;
                                            }
                                            for (int j = 7; j >= 0; j--)
                                            {
                                                if (s[j] == '1')
                                                    paket.addSensor("dop_di" + (8 - j).ToString(), 1);
                                                else
                                                    paket.addSensor("dop_di" + (8 - j).ToString(), 0);
                                            }
                                        }
                                        if(len5F5 == 2)
                                        {
                                            String s = Convert.ToString(data[l5f + i++], 2);
                                            while (s.Length < 8)
                                            {
                                                s = "0" + s;
                                            }
                                            String s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            for (int j = 15; j >= 0; j--)
                                            {
                                                if (s[j] == '1')
                                                    paket.addSensor("dop_di" + (16 - j).ToString(), 1);
                                                else
                                                    paket.addSensor("dop_di" + (16 - j).ToString(), 0);
                                            }
                                        }
                                        if(len5F5 == 3)
                                        {
                                            String s = Convert.ToString(data[l5f + i++], 2).PadLeft(8, '0');
                                            String s2 = Convert.ToString(data[l5f + i++], 2).PadLeft(8, '0');
                                            s = s2 + s;
                                            s2 = Convert.ToString(data[l5f + i++], 2).PadLeft(8, '0');
                                            s = s2 + s;

                                            for (int j = 23; j >= 0; j--)
                                            {
                                                if (s[j] == '1')
                                                    paket.addSensor("dop_di" + (24 - j).ToString(), 1);
                                                else
                                                    paket.addSensor("dop_di" + (24 - j).ToString(), 0);
                                            }
                                        }
                                        if(len5F5 == 4)
                                        {
                                            String s = Convert.ToString(data[l5f + i++], 2);
                                            while (s.Length < 8)
                                            {
                                                s = "0" + s;
                                            }
                                            String s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            for (int j = 31; j >= 0; j--)
                                            {
                                                if (s[j] == '1')
                                                    paket.addSensor("dop_di" + (32 - j).ToString(), 1);
                                                else
                                                    paket.addSensor("dop_di" + (32 - j).ToString(), 0);
                                            }
                                        }
                                    }
                                    // The additional outputs dop_do use the same bit layout.
                                    if (sss_len == 6)
                                    {
                                        byte len5F6 = (byte)(data[l5f + i++] & 0x0f);

                                        if (len5F6 == 1)
                                        {
                                            String s = Convert.ToString(data[l5f + i++], 2);
                                            while (s.Length < 8)
                                            {
                                                s = "0" + s;
                                            }
                                            for (int j = 7; j >= 0; j--)
                                            {
                                                if (s[j] == '1')
                                                    paket.addSensor("dop_do" + (8 - j).ToString(), 1);
                                                else
                                                    paket.addSensor("dop_do" + (8 - j).ToString(), 0);
                                            }
                                        }
                                        if (len5F6 == 2)
                                        {
                                            String s = Convert.ToString(data[l5f + i++], 2);
                                            while (s.Length < 8)
                                            {
                                                s = "0" + s;
                                            }
                                            String s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            for (int j = 15; j >= 0; j--)
                                            {
                                                if (s[j] == '1')
                                                    paket.addSensor("dop_do" + (16 - j).ToString(), 1);
                                                else
                                                    paket.addSensor("dop_do" + (16 - j).ToString(), 0);
                                            }
                                        }
                                        if (len5F6 == 3)
                                        {
                                            String s = Convert.ToString(data[l5f + i++], 2);
                                            while (s.Length < 8)
                                            {
                                                s = "0" + s;
                                            }
                                            String s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            for (int j = 23; j >= 0; j--)
                                            {
                                                if (s[j] == '1')
                                                    paket.addSensor("dop_do" + (24 - j).ToString(), 1);
                                                else
                                                    paket.addSensor("dop_do" + (24 - j).ToString(), 0);
                                            }
                                        }
                                        if (len5F6 == 4)
                                        {
                                            String s = Convert.ToString(data[l5f + i++], 2);
                                            while (s.Length < 8)
                                            {
                                                s = "0" + s;
                                            }
                                            String s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            s2 = Convert.ToString(data[l5f + i++], 2);
                                            while (s2.Length < 8)
                                            {
                                                s2 = "0" + s2;
                                            }
                                            s = s2 + s;

                                            for (int j = 31; j >= 0; j--)
                                            {
                                                if (s[j] == '1')
                                                    paket.addSensor("dop_do" + (32 - j).ToString(), 1);
                                                else
                                                    paket.addSensor("dop_do" + (32 - j).ToString(), 0);
                                            }
                                        }
                                    }
                                    // High nibble 7: the low nibble is the index, followed by a
                                    // four-byte single for dop_ai.
                                    if (sss_len == 7)
                                    {
                                        byte len5F7 = (byte)(data[l5f + i++] & 0x0f);
                                        
                                        byte[] val = new byte[4];
                                        val[0] = data[l5f + i++];
                                        val[1] = data[l5f + i++];
                                        val[2] = data[l5f + i++];
                                        val[3] = data[l5f + i++];
                                        float f = BitConverter.ToSingle(val, 0);
                                        paket.addSensor("dop_ai" + len5F7.ToString(), f);
                                    }
                                    
                                    if (sss_start == i)
                                    {
                                        i = (Int32)sec_cnt;
                                    }
                                }
                                if (sec_cnt < i)
                                {
                                    return null;
                                }

                                l5f += sec_cnt;
                                break;
                            }
                        #endregion
                        #region Параметры акз
                        // Carries a photo in chunks. Subfields set the text, total length, chunk
                        // offset and timestamp. The 0x50 subfield then takes every remaining byte
                        // of the section as the chunk, so it has to come last.
                        case 0x6F: //Параметры акз
                            {
                                l5f++;
                                int akz_cnt = data[l5f++];
                                int ddd = 0;
                                int llen = 0;
                                int lofs = 0;
                                DateTime dt = DateTime.MinValue;

                                while (ddd < akz_cnt)
                                {
                                    int akz_start = ddd;
                                    byte sec_cl = (byte)((data[l5f + ddd] & 0xf0) >> 4);
                                    if (sec_cl == 1)
                                    {
                                        // The low nibble is a character count. Each following byte
                                        // is appended to vals as the char with that code.
                                        byte dlen = (byte)(data[l5f + ddd++] & 0x0f);
                                        for (int j = 0; j < dlen; j++)
                                        {
                                            vals += Convert.ToChar(data[l5f + ddd++]);
                                        }
                                    }
                                    if (sec_cl == 2)
                                    {
                                        // Only the exact byte 0x24 is accepted. Any other byte
                                        // with high nibble 2 consumes nothing, and the guard below
                                        // then ends the section.
                                        if (data[l5f + ddd] == 0x24)
                                        {
                                            ddd++;
                                            // The total photo length is read by
                                            // ByteConverter.getIntFromLI, after which four bytes
                                            // are skipped.
                                            llen = FM.Digy.ByteConverter.getIntFromLI(data, l5f + ddd);
                                            ddd += 4;
                                        }

                                    }
                                    if (sec_cl == 3)
                                    {
                                        if (data[l5f + ddd] == 0x34)
                                        {
                                            ddd++;
                                            // Offset of this chunk within the photo, in the same
                                            // four-byte form.
                                            lofs = FM.Digy.ByteConverter.getIntFromLI(data, l5f + ddd);
                                            ddd += 4;
                                        }
                                    }
                                    if (sec_cl == 4)
                                    {
                                        if (data[l5f + ddd] == 0x44)
                                        {
                                            ddd++;

                                            // Photo time as four little-endian bytes of Unix
                                            // seconds.
                                            Int64 asec = (Int64)(data[l5f + ddd++] + data[l5f + ddd++] * 256 + data[l5f + ddd++] * 256 * 256) + (Int64)(data[l5f + ddd++] * 256 * 256 * 256);

                                            DateTime start = new DateTime(1970, 1, 1, 0, 0, 0);
                                            dt = start.AddSeconds(asec);
                                        }
                                    }
                                    if (sec_cl == 5)
                                    {
                                        if (data[l5f + ddd] == 0x50)
                                        {
                                            ddd++;
                                            // The chunk is everything left in the section body
                                            // after the 0x50 byte.
                                            int ll = akz_cnt - ddd;
                                            // Offset 0 opens a new photo. Its declared length is
                                            // kept in Zenrerex3PhotoLen, with negative lengths
                                            // turned into 0, for chunks that arrive in later
                                            // packets.
                                            if (lofs == 0)
                                            {
                                                Zenrerex3PhotoLen = llen < 0 ? 0 : llen;
                                                if (llen >= 0) ToNewPhoto(dt, vals, llen);
                                            }
                                            // A chunk is appended only when it lies inside both
                                            // the packet and the declared photo size. With size
                                            // 1000 and offset 900, a 100-byte chunk passes and a
                                            // 101-byte chunk does not.
                                            if (lofs >= 0 && ll >= 0 && ll <= data.Length - (l5f + ddd) && lofs <= Zenrerex3PhotoLen - ll)
                                                ToAppendPhoto(data, l5f + ddd, ll, lofs);
                                            ddd += ll;
                                        }
                                    }
                                    if (ddd == akz_start)
                                        ddd = akz_cnt;
                                }
                                if (akz_cnt < ddd)
                                {
                                    return null;
                                }
                                l5f += akz_cnt;
                                break;
                            }
                        #endregion
                        #region параметры CBC
                        // Satellite diagnostics. Each block holds a byte count for (satellite,
                        // SNR) pairs, the pairs themselves, a count of tracked satellites with one
                        // id byte each, and then the bad-satellite count, the antenna state and
                        // hdop.
                        case 0x7F: //параметры CBC
                            {
                                l5f++;
                                int akz_cnt = data[l5f++];
                                int ddd = 0;
                                while (ddd < akz_cnt)
                                {
                                    int akz_start = ddd;
                                    int d8 = data[l5f + ddd++];

                                    // d steps by 2 because the count is in bytes and each pair
                                    // takes two, so 0x04 means two satellites.
                                    for (int d = 0; d < d8; d += 2)
                                    {
                                        byte ssss = data[l5f + ddd++];
                                        byte tttt = data[l5f + ddd++];
                                        int tttval = -1;
                                        // SNR is BCD, and 0xFF is stored as -1. A byte with a
                                        // non-decimal nibble makes int.TryParse fail, which sets
                                        // the value to 0.
                                        if (tttt != 0xff)
                                            int.TryParse(ConvertBCDtoStr(tttt), out tttval);

                                        // Sensor names embed the satellite id as two hex digits,
                                        // for example debug_vissat_snr_12.
                                        paket.addSensor("debug_vissat_snr_" + ConvertBCDtoStr(ssss), tttval);
                                    }

                                    d8 = data[l5f + ddd++];
                                    for (int dd = 0; dd < d8; dd++)
                                    {
                                        // Each tracked satellite id becomes its own flag sensor
                                        // with the value 1.
                                        paket.addSensor("debug_trksat_" + ConvertBCDtoStr(data[l5f + ddd++]), 1);
                                    }

                                    paket.addSensor("debug_bad_sat", data[l5f + ddd++]);
                                    paket.addSensor("debug_gps_ant_state", data[l5f + ddd++]);

                                    int val1 = 99;
                                    Byte t_hdop = data[l5f + ddd++];
                                    // hdop is BCD in tenths, so 0x12 gives 1.2. For 0x99 parsing
                                    // is skipped and 99 is kept, which also reads as 9.9. A byte
                                    // TryParse rejects gives 0.
                                    if (t_hdop != 0x99)
                                        int.TryParse(ConvertBCDtoStr(t_hdop), out val1);
                                    paket.addSensor("debug_hdop", (val1 / 10.0));
                                    if (akz_start == ddd)
                                        ddd = akz_cnt;
                                }
                                if (akz_cnt < ddd)
                                {
                                    return null;
                                }
                                l5f += akz_cnt;
                                break;
                            }
                        #endregion
                        #region параметры CBC v.EXT
                        // Extended diagnostics: a type in the high nibble and a byte count in the
                        // low nibble. Known lengths are decoded and others are skipped by their
                        // count. A zero high nibble ends the section at once.
                        case 0x8F: //параметры CBC v.EXT
                            {
                                l5f++;
                                int akz_cnt = data[l5f++];
                                int ddd = 0;
                                while (ddd < akz_cnt)
                                {
                                    int akz_start = ddd;
                                    byte sec_cl = (byte)((data[l5f + ddd] & 0xf0) >> 4);
                                    if (sec_cl == 0)
                                    {
                                        ddd = akz_cnt;
                                        break;
                                    }
                                    if (sec_cl == 1)
                                    {
                                        byte dlen = (byte)(data[l5f + ddd++] & 0x0f);
                                        switch (dlen)
                                        {
                                            // Eight bytes: the x and y maximum/minimum as 16-bit
                                            // values from getShortFromLI, in hundredths, so 981
                                            // gives 9.81. The 0x0C form adds z.
                                            case 8:
                                                paket.addSensor("acc_x_max", ByteConverter.getShortFromLI(data, l5f + ddd) / 100.0);
                                                ddd += 2;
                                                paket.addSensor("acc_x_min", ByteConverter.getShortFromLI(data, l5f + ddd) / 100.0);
                                                ddd += 2;
                                                paket.addSensor("acc_y_max", ByteConverter.getShortFromLI(data, l5f + ddd) / 100.0);
                                                ddd += 2;
                                                paket.addSensor("acc_y_min", ByteConverter.getShortFromLI(data, l5f + ddd) / 100.0);
                                                ddd += 2;
                                                break;
                                            case 0xc:
                                                paket.addSensor("acc_x_max", ByteConverter.getShortFromLI(data, l5f + ddd) / 100.0);
                                                ddd += 2;
                                                paket.addSensor("acc_x_min", ByteConverter.getShortFromLI(data, l5f + ddd) / 100.0);
                                                ddd += 2;
                                                paket.addSensor("acc_y_max", ByteConverter.getShortFromLI(data, l5f + ddd) / 100.0);
                                                ddd += 2;
                                                paket.addSensor("acc_y_min", ByteConverter.getShortFromLI(data, l5f + ddd) / 100.0);
                                                ddd += 2;
                                                paket.addSensor("acc_z_max", ByteConverter.getShortFromLI(data, l5f + ddd) / 100.0);
                                                ddd += 2;
                                                paket.addSensor("acc_z_min", ByteConverter.getShortFromLI(data, l5f + ddd) / 100.0);
                                                ddd += 2;
                                                break;
                                            default:
                                                ddd += dlen;
                                                break;
                                        }
                                    }
                                    if (sec_cl == 2)
                                    {
                                        // Type 2 with one byte: asi15_max in tenths.
                                        byte dlen = (byte)(data[l5f + ddd++] & 15);
                                        if(dlen == 1)
                                        {
                                            paket.addSensor("asi15_max", (data[l5f + ddd++]) / 10.0);
                                        }
                                        else ddd += dlen;
                                    }
                                    if(sec_cl == 3)
                                    {
                                        byte dlen = (byte)(data[l5f + ddd++] & 15);
                                        // Type 3 with three bytes: three one-byte counters.
                                        if(dlen == 3)
                                        {
                                            paket.addSensor("cnt_acc", data[l5f + ddd++]);
                                            paket.addSensor("cnt_brake", data[l5f + ddd++]);
                                            paket.addSensor("cnt_acc_y", data[l5f + ddd++]);
                                        }
                                        else ddd += dlen;
                                    }
                                    if(sec_cl == 4)
                                    {
                                        byte dlen = (byte)(data[l5f + ddd++] & 0x0f);

                                        switch(dlen)
                                        {
                                            // Type 4 with two bytes overrides the act2 value
                                            // preset at the start of parsing.
                                            case 2:
                                                paket.addSensor("act2", ByteConverter.getShortFromLI(data, l5f + ddd));
                                                ddd += 2;
                                                break;
                                            default:
                                                ddd += dlen;
                                                break;
                                        }
                                    }
                                    if (sec_cl == 5)
                                    {
                                        byte dlen = (byte)(data[l5f + ddd++] & 0x0f);
                                        switch (dlen)
                                        {
                                            // Type 5 with six bytes: ai11 (16-bit), ai13 (one byte
                                            // in tenths), ai12 (16-bit), ai14 (one byte in
                                            // tenths).
                                            case 6:
                                                paket.addSensor("ai11", ByteConverter.getShortFromLI(data, l5f + ddd));
                                                ddd += 2;
                                                paket.addSensor("ai13", (data[l5f + ddd]) / 10.0);
                                                ddd += 1;
                                                paket.addSensor("ai12", ByteConverter.getShortFromLI(data, l5f + ddd));
                                                ddd += 2;
                                                paket.addSensor("ai14", (data[l5f + ddd]) / 10.0);
                                                ddd += 1;
                                                break;
                                            default:
                                                ddd += dlen;
                                                break;
                                        }
                                    }
                                    if(sec_cl == 6)
                                    {
                                        byte dlen = (byte)(data[l5f + ddd++] & 0x0f);
                                        switch (dlen)
                                        {
                                            // Type 6 with fifteen bytes: three groups, each a
                                            // 16-bit value, a byte in tenths and another 16-bit
                                            // value. They are assigned to ai15/ai18/ai21,
                                            // ai16/ai19/ai22 and ai17/ai20/ai23.
                                            case 15:
                                                paket.addSensor("ai15", ByteConverter.getShortFromLI(data, l5f + ddd));
                                                ddd += 2;
                                                paket.addSensor("ai18", (data[l5f + ddd]) / 10.0);
                                                ddd += 1;
                                                paket.addSensor("ai21", ByteConverter.getShortFromLI(data, l5f + ddd));
                                                ddd += 2;
                                                paket.addSensor("ai16", ByteConverter.getShortFromLI(data, l5f + ddd));
                                                ddd += 2;
                                                paket.addSensor("ai19", (data[l5f + ddd]) / 10.0);
                                                ddd += 1;
                                                paket.addSensor("ai22", ByteConverter.getShortFromLI(data, l5f + ddd));
                                                ddd += 2;
                                                paket.addSensor("ai17", ByteConverter.getShortFromLI(data, l5f + ddd));
                                                ddd += 2;
                                                paket.addSensor("ai20", (data[l5f + ddd]) / 10.0);
                                                ddd += 1;
                                                paket.addSensor("ai23", ByteConverter.getShortFromLI(data, l5f + ddd));
                                                ddd += 2;
                                                break;
                                            default:
                                                ddd += dlen;
                                                break;
                                        }
                                    }
                                    // Types 7 and above consume nothing, which ends the section
                                    // here.
                                    if (akz_start == ddd)
                                        ddd = akz_cnt;
                                }
                                if (akz_cnt < ddd)
                                {
                                    return null;
                                }
                                l5f += akz_cnt;
                                break;
                            }
                        #endregion
                        #region параметры v3.9 устройства
                        // Fixed layout with no subfields: a 16-bit packet id, a Unix-seconds time
                        // stored as text, then seven values read at offsets 6, 10, …, 30. If the
                        // body is too short, the read throws inside the try, values read before
                        // that are kept, and the body is still skipped by its declared length.
                        case 0x9F: //параметры v3.9 устройства
                            {
                                l5f++;
                                int akz_cnt = data[l5f++];
                                int ddd = 0;
                                try
                                {
                                    paket.addSensor("dev_PacketID", (double)(data[l5f] + data[l5f+1]*256));
                                    Int64 asec = (Int64)(data[l5f + 2] + data[l5f + 3] * 256 + data[l5f + 4] * 256 * 256) + (Int64)(data[l5f + 5] * 256 * 256 * 256);

                                    DateTime start = new DateTime(1970, 1, 1, 0, 0, 0);
                                    // DateTime.ToString uses the current culture, so the format of
                                    // this text depends on the server's settings.
                                    paket.addSensor("dev_LastTimeOVF", start.AddSeconds(asec).ToString());
                                    paket.addSensor("dev_TimeOVFCnt", (double)ByteConverter.getUintFromLI(data, l5f + 6));
                                    paket.addSensor("dev_MaxTime", (double)ByteConverter.getUintFromLI(data, l5f + 10));
                                    paket.addSensor("dev_TimeRTCOVFCnt", (double)ByteConverter.getUintFromLI(data, l5f + 14));
                                    paket.addSensor("dev_MaxRTCTime", (double)ByteConverter.getUintFromLI(data, l5f + 18));
                                    paket.addSensor("dev_MaxGPSPeriod", (double)ByteConverter.getUintFromLI(data, l5f + 22));
                                    paket.addSensor("dev_CntGPS", (double)ByteConverter.getUintFromLI(data, l5f + 26));
                                    paket.addSensor("dev_CntGPSRej", (double)ByteConverter.getUintFromLI(data, l5f + 30));
                                }
                                catch {}
                                if (akz_cnt < ddd)
                                {
                                    return null;
                                }
                                l5f += akz_cnt;
                                break;
                            }
                        #endregion
                        #region параметры v.5 устройства
                        // Layout: a status byte, a digital-input byte, one more byte, then two
                        // optional blocks. Each block is a flag byte and, when the flag is 1, a
                        // length, that many bytes, a second length and that many bytes.
                        case 0xAF: //параметры v5 устройства
                            {
                                l5f++;
                                int akz_cnt = data[l5f++];
                                int ddd = 0;
                                try
                                {
                                    bool pr_act1 = false;
                                    bool pr_act2 = false;
                                    // act1 is reported only when bits 2–3 are 10, and act2 only
                                    // when bits 6–7 are 10. 0x9A gives act1 = 2 (bits 0–1) and
                                    // act2 = 1 (bits 4–5).
                                    if ((data[l5f] & 0x0C) == 0x08)
                                        pr_act1 = true;
                                    if ((data[l5f] & 0xC0) == 0x80)
                                        pr_act2 = true;

                                    if (pr_act1)
                                        paket.addSensor("act1", (data[l5f] & 3));
                                    if (pr_act2)
                                        paket.addSensor("act2", (data[l5f] & 48) >> 4);
                                    ddd++;
                                    // Bits 0, 1, 2 and 4 of the second byte become di10–di13.
                                    paket.addSensor("di10", ByteConverter.getBit(data[l5f + ddd], 0));
                                    paket.addSensor("di11", ByteConverter.getBit(data[l5f + ddd], 1));
                                    paket.addSensor("di12", ByteConverter.getBit(data[l5f + ddd], 2));
                                    paket.addSensor("di13", ByteConverter.getBit(data[l5f + ddd], 4));
                                    // Steps over the input byte and the byte after it.
                                    ddd += 2;

                                    // The block is read only when its flag is 1 and bytes remain
                                    // after the flag. Otherwise rfid2 is stored as 0.
                                    if (data[l5f + ddd++] == 1 && akz_cnt > ddd)
                                    {
                                        try
                                        {
                                            byte len = data[l5f + ddd++];
                                            byte[] val = new byte[len];
                                            for (int i = 0; i < len; i++)
                                            {
                                                val[i] = data[l5f + ddd + i];
                                            }

                                            // The second length sits right after the first data
                                            // run. ddd is incremented after indexing, so val2
                                            // starts at offset ddd + len.
                                            byte len2 = data[l5f + ddd++ + len];
                                            byte[] val2 = new byte[len2];
                                            for (int i = 0; i < len2; i++)
                                            {
                                                val2[i] = data[l5f + ddd + len + i];
                                            }

                                            // Converting windows-1251 bytes to UTF-8 and then
                                            // decoding them gives the same text as decoding them
                                            // as windows-1251.
                                            System.Text.Encoding codePage = System.Text.Encoding.GetEncoding("UTF-8");
                                            System.Text.Encoding oldPage = System.Text.Encoding.GetEncoding("Windows-1251");
                                            if (len > 0)
                                            {
                                                try
                                                {
                                                    byte[] ta = System.Text.Encoding.Convert(oldPage, codePage, val);
                                                    // The identifier is the 11 characters starting at
                                                    // position 3 of the text, parsed as a number. Any
                                                    // failure here leaves rfid2 unset.
                                                    String s = codePage.GetString(ta).Substring(3, 11);
                                                    paket.addSensor("rfid2", (double)UInt64.Parse(s));
                                                }
                                                catch { }
                                            }
                                            if (len2 > 0)
                                            {
                                                try
                                                {
                                                    byte[] ta = System.Text.Encoding.Convert(oldPage, codePage, val2);
                                                    String s = codePage.GetString(ta);
                                                    paket.addSensor("sometext1", s);
                                                }
                                                catch { }
                                            }
                                            // Skips both data runs; the two length bytes were
                                            // already consumed by the increments above.
                                            ddd += len + len2;
                                        }
                                        catch { }
                                    }
                                    else paket.addSensor("rfid2", 0);
                                    // Second block with the same layout, feeding rfid3 and
                                    // sometext2.
                                    if (data[l5f + ddd++] == 1 && akz_cnt > ddd)
                                    {
                                        try
                                        {
                                            byte len = data[l5f + ddd++];
                                            byte[] val = new byte[len];
                                            for (int i = 0; i < len; i++)
                                            {
                                                val[i] = data[l5f + ddd + i];
                                            }

                                            byte len2 = data[l5f + ddd++ + len];
                                            byte[] val2 = new byte[len2];
                                            for (int i = 0; i < len2; i++)
                                            {
                                                val2[i] = data[l5f + ddd + len + i];
                                            }

                                            System.Text.Encoding codePage = System.Text.Encoding.GetEncoding("UTF-8");
                                            System.Text.Encoding oldPage = System.Text.Encoding.GetEncoding("Windows-1251");
                                            if (len > 0)
                                            {
                                                try
                                                {
                                                    byte[] ta = System.Text.Encoding.Convert(oldPage, codePage, val);
                                                    String s = codePage.GetString(ta).Substring(3, 11);
                                                    paket.addSensor("rfid3", (double)UInt64.Parse(s));
                                                }
                                                catch { }
                                            }
                                            if (len2 > 0)
                                            {
                                                try
                                                {
                                                    byte[] ta = System.Text.Encoding.Convert(oldPage, codePage, val2);
                                                    String s = codePage.GetString(ta);
                                                    paket.addSensor("sometext2", s);
                                                }
                                                catch { }
                                            }
                                            ddd += len + len2;
                                        }
                                        catch { }
                                    }
                                    else paket.addSensor("rfid3", 0);
                                }
                                catch { }
                                if (akz_cnt < ddd)
                                {
                                    return null;
                                }
                                l5f += akz_cnt;
                                break;
                            }
                        #endregion
                        // Unknown section markers are not skipped by their length byte; the whole
                        // packet is rejected.
                        default:
                            return null;
                    }


                    // A section that left l5f unchanged would stall the loop, so the packet is
                    // rejected instead.
                    if (l5f == sect_start)
                    {
                        return null;
                    }
                }

                if (!sat)
                {
                    paket.addSensor("sat", 0);
                }

            }
            catch (Exception ex)
            {
                // Any exception during parsing, such as an index past the array end or a failed
                // number parse, is logged and turned into null.
                ToLog("razbor_zenrerex_v3_1 error", ex);
                return null;
            }
            return paket;
        }
        /// <summary>
        /// Разбор параметров CAN v.5
        /// </summary>
        /// <param name="data">байты данных</param>
        /// <param name="paket">объект типа MTInfo с результатом разбора</param>
        /// <param name="lenD">с какого байта начинать разбор</param>
        /// <param name="l5f">смещение</param>
        /// <returns></returns>
        private static int V3_parsing_can( byte[] data, MTInfo paket, Int32 lenD, int l5f)
        {
            // CAN data: the low nibble of the first byte selects the layout, and the next byte is
            // dlen. lenD is the start of the section body and l5f the offset within it. The
            // returned offset lets the caller continue after the bytes consumed here.
            byte proto = (byte)(data[lenD + l5f++] & 0x0f);
            Int32 dlen = data[lenD + l5f++];
            // Layout 1. Both accepted dlen values read these fields in order: speed, pedal, a
            // 6-byte BCD odometer in tenths, a tank byte, 2 BCD rpm bytes, 4 weight bytes, 6 BCD
            // engine-hour bytes and 6 BCD trip bytes in hundredths, and a temperature byte. Any
            // other dlen consumes only the two header bytes.
            if (proto == 0x1)			//FMS
            {
                if (dlen == 28)
                {
                    paket.addSensor("can_speed", (double)data[lenD + l5f++]);			//[1]	скорость один байт км/ч 
                    paket.addSensor("can_gas", (double)data[lenD + l5f++]);			//[1]	педалька газа в %
                    String str = ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]);
                    // Twelve BCD digits in tenths: 0x00 0x01 0x23 0x45 0x67 0x89 gives 123456789 /
                    // 10 = 12345678.9.
                    paket.addSensor("can_drt", double.Parse(str) / 10.0);	//[6]	пробег полный
                    byte yx = data[lenD + l5f++];					//1-4 бита id топливного бака 5-8 биты =0
                    // Stored only when the byte is nonzero.
                    if (yx > 0)
                    {
                        paket.addSensor("can_tank1", (double)yx);			//[1]	уровень топлива (в данный момент только в литрах)
                    }

                    // Двигатель
                    str = ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]);
                    // Four BCD digits, so 0x12 0x50 gives 1250.
                    paket.addSensor("can_rpm", (double)int.Parse(str));			//[2]	обороты двигателя

                    // A nonzero first byte means a weight follows. Its high nibble picks the
                    // sensor name, and the next three bytes are a big-endian value in tenths: 0x10
                    // 0x00 0x01 0xF4 gives can_weight1 = 50.0. The four bytes are skipped in
                    // either case.
                    if (data[lenD + l5f] != 0)
                    {
                        try
                        {
                            Int32 val = ((data[lenD + l5f + 1]) * 256 * 256 + (data[lenD + l5f + 2]) * 256 + (data[lenD + l5f + 3]));
                            Int32 w_prefix = (Int32)((data[lenD + l5f] & 0xF0) >> 4);
                            paket.addSensor("can_weight" + w_prefix.ToString(), (double)val / 10.0);		//[3] взвешивание
                        }
                        catch { }
                        l5f++;
                        l5f++;
                        l5f++;
                        l5f++;
                    }
                    else
                    {
                        l5f++;
                        l5f++;
                        l5f++;
                        l5f++;
                    }

                    str = ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]);
                    // Engine hours and trip distance are twelve BCD digits each, in hundredths.
                    paket.addSensor("can_mh", double.Parse(str) / 100.0);		// [6] моточасы двигателя при включённом зажигании
                    str = ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]);
                    paket.addSensor("can_dist", double.Parse(str) / 100.0);	//[6]	пробег во время поездки
                    // Temperature is offset by 40, so 0x5A (90) gives 50.
                    paket.addSensor("can_eng_temp", (double)(data[lenD + l5f++] - 40));	//[1]	температура

                }
                // Same fields, in the same order, as the dlen 28 branch.
                if (dlen == 20)
                {
                    paket.addSensor("can_speed", (double)data[lenD + l5f++]);			//[1]	скорость во время данного сообщения
                    paket.addSensor("can_gas", (double)data[lenD + l5f++]);		//[1]	педалька газа в %
                    String str = ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]);
                    paket.addSensor("can_drt", double.Parse(str) / 10.0);	//[6]	пробег полный
                    byte yx = data[lenD + l5f++];					//1-4 бита id топливного бака 5-8 биты =0
                    if (yx > 0)
                    {
                        paket.addSensor("can_tank1", (double)yx);			//[1]	уровень топлива (в данный момент только в литрах)
                    }

                    // Двигатель
                    str = ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]);
                    paket.addSensor("can_rpm", (double)int.Parse(str));			//[2]	обороты двигателя

                    if (data[lenD + l5f] != 0)
                    {
                        try
                        {
                            Int32 val = ((data[lenD + l5f + 1]) * 256 * 256 + (data[lenD + l5f + 2]) * 256 + (data[lenD + l5f + 3]));
                            Int32 w_prefix = (Int32)((data[lenD + l5f] & 0xF0) >> 4);
                            paket.addSensor("can_weight" + w_prefix.ToString(), (double)val / 10.0);		//[3] взвешивание
                        }
                        catch { }
                        l5f++;
                        l5f++;
                        l5f++;
                        l5f++;
                    }
                    else
                    {
                        l5f++;
                        l5f++;
                        l5f++;
                        l5f++;
                    }

                    str = ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]);
                    paket.addSensor("can_mh", double.Parse(str) / 100.0);		// [6] моточасы двигателя при включённом зажигании
                    str = ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]) + ConvertBCDtoStr(data[lenD + l5f++]);
                    paket.addSensor("can_dist", double.Parse(str) / 100.0);	//[6]	пробег во время поездки
                    paket.addSensor("can_eng_temp", (double)(data[lenD + l5f++] - 40));	//[1]	температура
                }
            }

            // Layout 2: a bitmask byte says which fields follow, in this order. Bit 7 means speed,
            // a 16-bit little-endian rpm and temperature; bit 6 the odometer in halves; bit 5
            // engine hours in twentieths; bit 4 trip distance in two-hundredths. Bits 1–3 give the
            // number of tank bytes, and bit 0 means weights fill the rest of dlen.
            if (proto == 0x2)			//J1979
            {
                // Offset of the bitmask byte. When weights are read, dlen is counted from here.
                Int32 lenD2j = l5f;
                byte pid = (byte)((data[lenD + l5f++]));
                //Запрос по ПИДам 00

                if ((pid & 0x80) > 0)
                {
                    paket.addSensor("can_speed", (double)data[lenD + l5f++]);	//[1]	скорость во время данного сообщения
                    //по ПИДу 0С а 2 байта rpm
                    int rpm = ((data[lenD + l5f++]) + (data[lenD + l5f++]) * 256);
                    paket.addSensor("can_rpm", (double)rpm);
                    //по ТИДу 05 темп двигателя
                    paket.addSensor("can_eng_temp", (double)(data[lenD + l5f++] - 40));	//[1]	температура	- 40
                }
                //Запрос по ПИДам 10
                if ((pid & 0x40) > 0)
                {
                    UInt32 drt = (UInt32)(data[lenD + l5f++]) + (UInt32)(data[lenD + l5f++]) * 256 + (UInt32)(data[lenD + l5f++]) * 256 * 256 + (UInt32)(data[lenD + l5f++]) * 256 * 256 * 256;
                    // Four little-endian bytes, halved, so a raw 1000 gives 500.
                    paket.addSensor("can_drt", (double)drt / 2.0);		//[4]	пробег полный
                }
                if ((pid & 0x20) > 0)
                {
                    UInt32 drt = (UInt32)(data[lenD + l5f++]) + (UInt32)(data[lenD + l5f++]) * 256 + (UInt32)(data[lenD + l5f++]) * 256 * 256 + (UInt32)(data[lenD + l5f++]) * 256 * 256 * 256;
                    paket.addSensor("can_mh", (double)drt / 20.0);		//[4]	моточасы двигателя при включённом зажигании
                }
                if ((pid & 0x10) > 0)
                {
                    UInt32 drt = (UInt32)(data[lenD + l5f++]) + (UInt32)(data[lenD + l5f++]) * 256 + (UInt32)(data[lenD + l5f++]) * 256 * 256 + (UInt32)(data[lenD + l5f++]) * 256 * 256 * 256;
                    paket.addSensor("can_dist", (double)drt / 200.0);		//[4]	пробег во время поездки
                }

                // Bits 1–3 allow up to seven tank bytes, each scaled by 0.4. A bitmask of 0x06
                // means three tanks, and a tank byte of 0x64 (100) reads as 40.
                byte count_tank = (byte)((pid & 0x0E) >> 1);
                for (int i = 1; i <= count_tank; i++)
                {
                    paket.addSensor("can_tank" + i, (double)data[lenD + l5f++] * 0.4);
                }

                if ((pid & 0x01) > 0)
                {
                    Int32 next_w = 1;
                    // Reads 3-byte little-endian weights in halves, numbered from can_weight1,
                    // until dlen bytes counted from the bitmask are used up.
                    while (l5f - lenD2j < dlen)
                    {
                        try
                        {
                            Int32 val = data[lenD + l5f++] + (data[lenD + l5f++]) * 256 + (data[lenD + l5f++]) * 256 * 256;
                            paket.addSensor("can_weight" + (next_w++), (double)val / 2.0);		//[3] взвешивание
                        }
                        catch { }
                    }
                }
            }
            // The offset after the last consumed byte, still relative to lenD.
            return l5f;
        }

        /// <summary>
        /// Формирование пакета телескопа ZENREREX 111 v3.1
        /// </summary>
        /// <param name="pakets">массив пакетов для формирования</param>
        /// <returns></returns>
        public override byte[] getMessage(List<MTInfo> pakets)
        {
            // Builds one version-0x04 packet per record and concatenates them. Each packet gets a
            // header, a type byte, an optional IMEI, sections 0x1F, 0x3F, 0x2F, 0x4F and 0x5F, a
            // CRC and a counter byte. Empty sections are removed, except 0x2F, which always
            // carries the date. Any exception discards the whole batch and returns null.
            List<byte> buf = new List<byte>();
            // The IMEI written in the previous packet. The IMEI block is written only on the first
            // packet and whenever the IMEI changes.
            String lastIMEI = "";
            foreach (MTInfo paket in pakets)
            {
                try
                {
                    //необходимо вычислить длину пакета,
                    //а длина определяется собственно секциями данных,
                    //выполняем сначала их с запоминанием их длины
                    int startpaket = buf.Count;
                    //---------------- формируем секцию телеметрии
                    Double val = 0;
                    // Coordinates are sent only when sat is above 3. Otherwise the time also goes
                    // into section 0x1F, and section 0x2F gets the 0x21 subfield instead of
                    // coordinates.
                    bool send_location = false;
                    val = paket.getSensorValue("sat");
                    if (!Double.IsNaN(val))
                        if (val > 3) send_location = true;

                    double dval;

                    //Заголовок пакета
                    buf.Add(0xda); //открывающая скобка
                    buf.Add(0x04); //версия протокола
                    buf.Add(0x0b); //тип пакета
                    // Placeholders for the big-endian total length, filled in once the packet is
                    // complete.
                    buf.Add(0x00); //длина пакета
                    buf.Add(0x00);
                    dval = 0;

                    bool need_imei = false;

                    // An empty lastIMEI forces the IMEI block. It stays empty after a record
                    // without an IMEI, so the next record forces the block again.
                    if (String.IsNullOrEmpty(lastIMEI))
                    {
                        lastIMEI = paket.IMEI;
                        need_imei = true;
                    }

                    // A record whose IMEI differs from the previous one writes the IMEI block
                    // again.
                    if (!String.IsNullOrEmpty(paket.IMEI))
                    {
                        if (paket.IMEI != lastIMEI)
                        {
                            lastIMEI = paket.IMEI;
                            need_imei = true;
                        }
                    }
                    /// 93/94
                    dval = paket.getSensorValue("bb");
                    // The type bytes 0x5A, 0x5B, 0x5D and 0x5E are 90, 91, 93 and 94. bb selects
                    // between the first and second member of a pair, and need_imei selects 93/94,
                    // the types that carry the IMEI.
                    if (dval == 1)
                    {
                        if (need_imei)
                            buf.Add(0x5e);
                        else
                            buf.Add(0x5b);
                    }
                    else
                    {
                        if (need_imei)
                            buf.Add(0x5d);
                        else
                            buf.Add(0x5a);
                    }

                    // A null IMEI throws here, and the whole call then returns null.
                    String tstr = paket.IMEI.PadLeft(15, '0');
                    if (need_imei)
                    {
                        // Sixteen digits with a leading zero, packed two per byte; this is the
                        // inverse of Substring(1) in checkProtocol. "123456789012345" gives 0x01
                        // 0x23 0x45 0x67 0x89 0x01 0x23 0x45.
                        buf.Add(ConvertStrtoBCD("0" + tstr.Substring(0, 1)));
                        buf.Add(ConvertStrtoBCD(tstr.Substring(1, 2)));
                        buf.Add(ConvertStrtoBCD(tstr.Substring(3, 2)));
                        buf.Add(ConvertStrtoBCD(tstr.Substring(5, 2)));
                        buf.Add(ConvertStrtoBCD(tstr.Substring(7, 2)));
                        buf.Add(ConvertStrtoBCD(tstr.Substring(9, 2)));
                        buf.Add(ConvertStrtoBCD(tstr.Substring(11, 2)));
                        buf.Add(ConvertStrtoBCD(tstr.Substring(13, 2)));
                    }

                    //Секция "Телеметрия ФОРТ"
                    buf.Add(0x1f); //маркер секции
                    // Body length of the current section. buf[first_len] is the length byte,
                    // patched once the section is finished.
                    byte len_sec = 0;
                    int first_len = buf.Count;
                    buf.Add(0x00); //длина секции
                    // The time goes here only when coordinates are not sent. Section 0x2F below
                    // repeats it in both cases.
                    if (!send_location)
                    {
                        //Дата/Время GPS
                        buf.Add(0x16);
                        //Конвертируем в BCD
                        buf.Add(ConvertStrtoBCD(paket.MTDate.ToString("dd")));
                        buf.Add(ConvertStrtoBCD(paket.MTDate.ToString("MM")));
                        // ToString("yy") gives two digits, which Razbor_Zenrerex_v3_1 maps back to
                        // the 2000s for 00–89 and to the 1900s for 90–99.
                        buf.Add(ConvertStrtoBCD(paket.MTDate.ToString("yy")));

                        buf.Add(ConvertStrtoBCD(paket.MTDate.ToString("HH")));
                        buf.Add(ConvertStrtoBCD(paket.MTDate.ToString("mm")));
                        buf.Add(ConvertStrtoBCD(paket.MTDate.ToString("ss")));
                        len_sec += 7;
                    }
                    //подсекция "Секундомер включения зажигания"
                    val = paket.getSensorValue("caseopen");
                    if (!Double.IsNaN(val))
                    {
                        // caseopen is written as 0x21, that is value 1 in the low nibble, whatever
                        // value is stored.
                        buf.Add(0x21);
                        len_sec++;
                    }
                    //подсекция "Секундомер работы в состоянии:"
                    val = paket.getSensorValue("state");
                    if (!Double.IsNaN(val))
                    {
                        // Uses the fewest little-endian bytes that hold the integer part, with
                        // that count in the low nibble: 300 becomes 0x32 0x2C 0x01. A negative
                        // value lands in the first branch and is written as one truncated byte.
                        Int32 int_part = (Int32)val;
                        if (int_part <= 0xff)
                        {
                            buf.Add(0x31);
                            buf.Add((byte)int_part);
                            len_sec += 2;
                        }
                        if (int_part > 0xff && int_part <= 0xffff)
                        {
                            buf.Add(0x32);
                            buf.Add((byte)int_part);
                            buf.Add((byte)(int_part >> 8));
                            len_sec += 3;
                        }
                        if (int_part > 0xffff && int_part <= 0xffffff)
                        {
                            buf.Add(0x33);
                            buf.Add((byte)int_part);
                            buf.Add((byte)(int_part >> 8));
                            buf.Add((byte)(int_part >> 16));
                            len_sec += 4;
                        }
                        if (int_part > 0xffffff)
                        {
                            buf.Add(0x34);
                            buf.Add((byte)int_part);
                            buf.Add((byte)(int_part >> 8));
                            buf.Add((byte)(int_part >> 16));
                            buf.Add((byte)(int_part >> 24));
                            len_sec += 5;
                        }
                    }

                    //подсекция "Наработок моточасов:"
                    val = paket.getSensorValue("act");
                    if (!Double.IsNaN(val))
                    {
                        // act uses the same smallest-length encoding under 0x41–0x44.
                        Int32 int_part = (Int32)val;
                        if (int_part <= 0xff)
                        {
                            buf.Add(0x41);
                            buf.Add((byte)int_part);
                            len_sec += 2;
                        }
                        if (int_part > 0xff && int_part <= 0xffff)
                        {
                            buf.Add(0x42);
                            buf.Add((byte)int_part);
                            buf.Add((byte)(int_part >> 8));
                            len_sec += 3;
                        }
                        if (int_part > 0xffff && int_part <= 0xffffff)
                        {
                            buf.Add(0x43);
                            buf.Add((byte)int_part);
                            buf.Add((byte)(int_part >> 8));
                            buf.Add((byte)(int_part >> 16));
                            len_sec += 4;
                        }
                        if (int_part > 0xffffff)
                        {
                            buf.Add(0x44);
                            buf.Add((byte)int_part);
                            buf.Add((byte)(int_part >> 8));
                            buf.Add((byte)(int_part >> 16));
                            buf.Add((byte)(int_part >> 24));
                            len_sec += 5;
                        }
                    }
                    //подсекция "Внешнее питание" - в вольтах с точностью до двух знаков после запятой.
                    val = paket.getSensorValue("extpwr");
                    if (!Double.IsNaN(val))
                    {
                        //исправляем опечатки в документации - ожидаем 2 байта в BCD
                        //в сыром виде число в ВОЛЬТАХ умноженное на 100. Данные передаются начиная
                        //от старшего BCD-значения, далее - следующий старший. Например: данные o60a
                        //соответствует числу 24,1.
                        double t_intpwr = val * 100;
                        // Volts times 100, rounded, capped at 9999 and left-padded to four digits,
                        // then packed as two BCD bytes. 12.05 becomes "1205" and is written as
                        // 0x62 0x12 0x05.
                        t_intpwr = Math.Round(t_intpwr);
                        if (t_intpwr > 9999) t_intpwr = 9999;
                        String s_t_intpwr = t_intpwr.ToString();
                        while (s_t_intpwr.Length < 4)
                        {
                            s_t_intpwr = "0" + s_t_intpwr;
                        }
                        buf.Add(0x62);
                        buf.Add(ConvertStrtoBCD(s_t_intpwr.Substring(0, 2)));
                        buf.Add(ConvertStrtoBCD(s_t_intpwr.Substring(2, 2)));
                        len_sec += 3;
                    }
                    //подсекция "Внутреннее питание" - в вольтах с точностью до двух знаков после запятой.
                    val = paket.getSensorValue("intpwr");
                    if (!Double.IsNaN(val))
                    {
                        //исправляем опечатки в документации - ожидаем 2 байта в BCD
                        //в сыром виде число в ВОЛЬТАХ умноженное на 100. Данные передаются начиная
                        //от старшего BCD-значения, далее - следующий старший. Например: данные o60a
                        //соответствует числу 24,1.
                        double t_intpwr = val * 100;
                        // intpwr uses the same encoding, written under 0x52.
                        t_intpwr = Math.Round(t_intpwr);
                        if (t_intpwr > 9999) t_intpwr = 9999;
                        String s_t_intpwr = t_intpwr.ToString();
                        while (s_t_intpwr.Length < 4)
                        {
                            s_t_intpwr = "0" + s_t_intpwr;
                        }
                        buf.Add(0x52);
                        buf.Add(ConvertStrtoBCD(s_t_intpwr.Substring(0, 2)));
                        buf.Add(ConvertStrtoBCD(s_t_intpwr.Substring(2, 2)));
                        len_sec += 3;
                    }

                    // A section with no subfields has its marker and placeholder length byte
                    // removed, so the section is left out.
                    if (len_sec == 0)
                        buf.RemoveRange(first_len - 1, 2);
                    else
                        buf[first_len] = len_sec; //вставляем длину секции

                    //---------------- формируем секцию - Параметры GSM
                    buf.Add(0x3F); //маркер секции
                    len_sec = 0;
                    first_len = buf.Count;
                    buf.Add(0x00); //длина секции
                    //подсекция - WiFi точки
                    val = paket.getSensorValue("wifi");
                    if (!Double.IsNaN(val))
                    {
                        buf.Add(0x31);
                        // Written as one byte, which the parser reads back as a signed value.
                        buf.Add((byte)val);
                        len_sec += 2;
                    }
                    //подсекция - параметры GSM
                    val = paket.getSensorValue("gsm");
                    if (!Double.IsNaN(val))
                    {
                        // The percentage is scaled back to 0–31, truncated and capped. 50 gives
                        // 15.5, stored as 0xCF.
                        double t_gsm = val * 31 / 100;
                        Byte b_gsm = (byte)t_gsm; //сила гсм сигнала.
                        if (b_gsm > 31) b_gsm = 31;
                        buf.Add((byte)(0xc0 + b_gsm));
                        len_sec++;
                    }
                    if (len_sec == 0) buf.RemoveRange(first_len - 1, 2);
                    else buf[first_len] = len_sec;

                    //---------------- формируем секцию - координаты от навигационной аппаратуры
                    buf.Add(0x2F); //маркер секции
                    len_sec = 0;
                    first_len = buf.Count;
                    buf.Add(0x00); //длина секции
                    if (send_location)
                    {
                        // 0x23 is the subfield that makes the parser set sat to true.
                        buf.Add(0x23); //3
                        len_sec++;
                        // Format 2 of the coordinate subfield: 0x42, then lat, lon, speed, angle
                        // and altitude, 15 bytes counting this one.
                        buf.Add(0x42);
                        val = paket.getSensorValue("lat");
                        if (Double.IsNaN(val)) val = 0;
                        // Degrees to DDMM.mmmm: 55.75 becomes 55 × 100 + 0.75 × 60 = 5545, which
                        // the parser turns back into 55.75.
                        val = ((Int32)val) * 100 + (val - ((Int32)val)) * 60;

                        byte[] fv = BitConverter.GetBytes((float)val);
                        buf.Add(fv[0]);
                        buf.Add(fv[1]);
                        buf.Add(fv[2]);
                        buf.Add(fv[3]);

                        val = paket.getSensorValue("lon");
                        if (Double.IsNaN(val)) val = 0;
                        val = ((Int32)val) * 100 + (val - ((Int32)val)) * 60;
                        fv = BitConverter.GetBytes((float)val);
                        buf.Add(fv[0]);
                        buf.Add(fv[1]);
                        buf.Add(fv[2]);
                        buf.Add(fv[3]);

                        val = paket.getSensorValue("speed");	//speed - скорость
                        if (Double.IsNaN(val)) val = 0;
                        // Tenths in an unsigned 16-bit little-endian field, so 12.3 becomes 123.
                        val = val * 10;
                        Int32 ival = (Int32)val;
                        buf.Add((byte)(ival));
                        buf.Add((byte)(ival >> 8));

                        val = paket.getSensorValue("angle"); //angle - кус
                        if (Double.IsNaN(val)) val = 0;
                        ival = (Int32)val;
                        buf.Add((byte)(ival));
                        buf.Add((byte)(ival >> 8));

                        val = paket.getSensorValue("alt"); //altitude - высота над ур. моря
                        if (Double.IsNaN(val)) val = 0;
                        // Altitude goes out as two little-endian bytes. The parser reads them as a
                        // signed 16-bit value, so on a little-endian host -50 comes back as -50.
                        ival = (Int32)val;
                        buf.Add((byte)(ival));
                        buf.Add((byte)(ival >> 8));

                        len_sec += 15;
                    }
                    else
                    {
                        buf.Add(0x21);
                        len_sec++;
                    }
                    //дата координат
                    buf.Add(0x16);
                    buf.Add(ConvertStrtoBCD(paket.MTDate.ToString("dd")));
                    buf.Add(ConvertStrtoBCD(paket.MTDate.ToString("MM")));
                    buf.Add(ConvertStrtoBCD(paket.MTDate.ToString("yy")));

                    buf.Add(ConvertStrtoBCD(paket.MTDate.ToString("HH")));
                    buf.Add(ConvertStrtoBCD(paket.MTDate.ToString("mm")));
                    buf.Add(ConvertStrtoBCD(paket.MTDate.ToString("ss")));

                    // Seven bytes for the 0x16 date, which is always written, so this section is
                    // never removed.
                    len_sec += 7;
                    val = paket.getSensorValue("vissat");
                    if (!Double.IsNaN(val))
                    {
                        Byte sat = (byte)val;
                        // Capped at 31 because only five bits are available.
                        if (sat > 31) sat = 31;
                        buf.Add((byte)(0xc0 + sat));
                        len_sec++;
                    }
                    val = paket.getSensorValue("sat");
                    if (!Double.IsNaN(val))
                    {
                        Byte sat = (byte)val;
                        if (sat > 31) sat = 31;
                        buf.Add((byte)(0xe0 + sat));
                        len_sec++;
                    }
                    val = paket.getSensorValue("dist");
                    if (!Double.IsNaN(val))
                    {
                        // 0x60 followed by the four bytes of the single. The length nibble is 0
                        // even though four bytes follow, which is the form the parser reads.
                        buf.Add(0x60);
                        len_sec += 5;
                        byte[] fv = BitConverter.GetBytes((float)val);
                        buf.Add(fv[0]);
                        buf.Add(fv[1]);
                        buf.Add(fv[2]);
                        buf.Add(fv[3]);
                    }
                    buf[first_len] = len_sec; //вставляем длину секции

                    //---------------- формируем секцию - Входы/Выходы
                    buf.Add(0x4F); //маркер секции
                    len_sec = 0;
                    first_len = buf.Count;
                    buf.Add(0x00); //длина секции
                    // Inputs are written only when a sensor named just di exists. di1–di16 are
                    // then packed into two bytes.
                    int t_di_count = 16;
                    val = paket.getSensorValue("di");
                    if (Double.IsNaN(val)) t_di_count = 0;
                    if (t_di_count > 0)
                    {
                        //Состояния входов
                        Byte v1 = 0x00;
                        Byte v2 = 0x00;
                        buf.Add(0x12);
                        len_sec += 3;
                        for (int quit = 1; quit <= t_di_count; quit++)
                        {
                            if (quit <= 8)
                            {
                                byte tb = 0;
                                // For example, di1, di3 and di9 equal to 1 give the bytes 0x05 and
                                // 0x01.
                                if (paket.getSensorValue("di" + quit) == 1)
                                    tb = (byte)(0x0001 << (quit - 1));
                                v1 |= tb;
                            }
                            if (quit > 8 && quit <= 16)
                            {
                                byte tb = 0;
                                if (paket.getSensorValue("di" + quit) == 1)
                                    tb = (byte)(0x0001 << (quit - 9));
                                v2 |= tb;
                            }
                        }
                        buf.Add(v1); //[1]	состояния входов для каждого входа отведен 1 бит.
                        buf.Add(v2); //[1]	состояния входов для каждого входа отведен 1 бит.
                    }
                    t_di_count = 16;
                    val = paket.getSensorValue("do");
                    if (Double.IsNaN(val)) t_di_count = 0;
                    if (t_di_count > 0)
                    {
                        //Состояния выходов
                        Byte v1 = 0x00;
                        Byte v2 = 0x00;

                        buf.Add(0x22);
                        len_sec += 3;
                        // The loop starts at 0, but index 0 matches neither branch, so do1–do16
                        // are packed exactly as the inputs are.
                        for (int quit = 0; quit <= t_di_count; quit++)
                        {
                            if (quit >= 1 && quit <= 8)
                            {
                                byte tb = 0;
                                if (paket.getSensorValue("do" + (quit)) == 1)
                                    tb = (byte)(0x0001 << (quit - 1));
                                v1 |= tb;
                            }
                            if (quit > 8 && quit <= 16)
                            {
                                byte tb = 0;
                                if (paket.getSensorValue("do" + (quit)) == 1)
                                    tb = (byte)(0x0001 << (quit - 9));
                                v2 |= tb;
                            }
                        }
                        buf.Add(v1); //[1]	состояния выходов для каждого выхода отведен 1 бит.
                        buf.Add(v2); //[1]	состояния выходов для каждого выхода отведен 1 бит.

                    }

                    //Show AI1 and AI2 for all
                    for (int quit = 1; quit <= 2; quit++)
                    {
                        val = paket.getSensorValue("ai" + quit);
                        if (!Double.IsNaN(val))
                        {
                            // 0xC1 or 0xC2, then four BCD digits in hundredths, so 12.34 gives
                            // 0xC1 0x12 0x34.
                            buf.Add((byte)(0xC0 + quit));
                            len_sec += 3;
                            double d = val * 100;
                            d = Math.Round(d);
                            if (d > 9999) d = 9999;
                            String sd = d.ToString();
                            while (sd.Length < 4)
                            {
                                sd = "0" + sd;
                            }
                            buf.Add(ConvertStrtoBCD(sd.Substring(0, 2)));
                            buf.Add(ConvertStrtoBCD(sd.Substring(2, 2)));
                        }

                    }
                    //--
                    for (int quit = 1; quit <= 4; quit++)
                    {
                        val = paket.getSensorValue("therm" + quit); //температура от датчиков термометров 0000…0010 [-127…+128]
                        if (!Double.IsNaN(val))
                        {
                            // 0x31–0x34 plus the rounded temperature byte, which the parser reads
                            // back as signed.
                            buf.Add((byte)(0x30 + quit));
                            len_sec += 2;
                            buf.Add((byte)Math.Round(val));
                        }

                    }

                    // The inputs/outputs section is dropped when nothing was written to it.
                    if (len_sec == 0) buf.RemoveRange(first_len - 1, 2);
                    else buf[first_len] = len_sec; //вставляем длину секции


                    //---------------- формируем секцию - Параметры контроллера
                    buf.Add(0x5F); //маркер секции
                    len_sec = 0;
                    first_len = buf.Count;
                    buf.Add(0x00); //длина секции
                    //подсекция - дополнительные входы выходы высокой точности
                    for (int quit = 1; quit <= 4; quit++)
                    {
                        val = paket.getSensorValue("cnt" + quit);
                        if (!Double.IsNaN(val))
                        {
                            // 0x11–0x14, then a byte count and the shortest little-endian form.
                            // 10000 gives 0x11 0x02 0x10 0x27.
                            buf.Add((byte)(0x10 + quit));
                            Int64 t_val = (Int64)val;
                            if (t_val <= 0xff)
                            {
                                buf.Add(0x01);
                                buf.Add((byte)t_val);
                                len_sec += 3;
                            }
                            if (t_val > 0xff && t_val <= 0xffff)
                            {
                                buf.Add(0x02);
                                buf.Add((byte)t_val);
                                buf.Add((byte)(t_val >> 8));
                                len_sec += 4;
                            }
                            if (t_val > 0xffff && t_val <= 0xffffff)
                            {
                                buf.Add(0x03);
                                buf.Add((byte)t_val);
                                buf.Add((byte)(t_val >> 8));
                                buf.Add((byte)(t_val >> 16));
                                len_sec += 5;
                            }
                            if (t_val > 0xffffff && t_val <= 0xffffffff)
                            {
                                buf.Add(0x04);
                                buf.Add((byte)t_val);
                                buf.Add((byte)(t_val >> 8));
                                buf.Add((byte)(t_val >> 16));
                                buf.Add((byte)(t_val >> 24));
                                len_sec += 6;
                            }
                            if (t_val > 0xffffffff && t_val <= 0xffffffffff)
                            {
                                buf.Add(0x05);
                                buf.Add((byte)t_val);
                                buf.Add((byte)(t_val >> 8));
                                buf.Add((byte)(t_val >> 16));
                                buf.Add((byte)(t_val >> 24));
                                buf.Add((byte)(t_val >> 32));
                                len_sec += 7;
                            }
                            if (t_val > 0xffffffffff)
                            {
                                buf.Add(0x06);
                                buf.Add((byte)t_val);
                                buf.Add((byte)(t_val >> 8));
                                buf.Add((byte)(t_val >> 16));
                                buf.Add((byte)(t_val >> 24));
                                buf.Add((byte)(t_val >> 32));
                                buf.Add((byte)(t_val >> 40));
                                len_sec += 8;
                            }
                        }
                    }

                    val = paket.getSensorValue("rfid");
                    if(!Double.IsNaN(val))
                    {
                        // 0x1A places rfid under low nibble 10, which the parser stores as rfid1.
                        buf.Add(0x1A);
                        UInt64 t_val = (UInt64)val;
                        if (t_val <= 0xff)
                        {
                            buf.Add(0x01);
                            buf.Add((byte)t_val);
                            len_sec += 3;
                        }
                        if (t_val > 0xff && t_val <= 0xffff)
                        {
                            buf.Add(0x02);
                            buf.Add((byte)t_val);
                            buf.Add((byte)(t_val >> 8));
                            len_sec += 4;
                        }
                        if (t_val > 0xffff && t_val <= 0xffffff)
                        {
                            buf.Add(0x03);
                            buf.Add((byte)t_val);
                            buf.Add((byte)(t_val >> 8));
                            buf.Add((byte)(t_val >> 16));
                            len_sec += 5;
                        }
                        if (t_val > 0xffffff && t_val <= 0xffffffff)
                        {
                            buf.Add(0x04);
                            buf.Add((byte)t_val);
                            buf.Add((byte)(t_val >> 8));
                            buf.Add((byte)(t_val >> 16));
                            buf.Add((byte)(t_val >> 24));
                            len_sec += 6;
                        }
                        if (t_val > 0xffffffff && t_val <= 0xffffffffff)
                        {
                            buf.Add(0x05);
                            buf.Add((byte)t_val);
                            buf.Add((byte)(t_val >> 8));
                            buf.Add((byte)(t_val >> 16));
                            buf.Add((byte)(t_val >> 24));
                            buf.Add((byte)(t_val >> 32));
                            len_sec += 7;
                        }
                        if (t_val > 0xffffffffff && t_val <= 0xffffffffffff)
                        {
                            buf.Add(0x06);
                            buf.Add((byte)t_val);
                            buf.Add((byte)(t_val >> 8));
                            buf.Add((byte)(t_val >> 16));
                            buf.Add((byte)(t_val >> 24));
                            buf.Add((byte)(t_val >> 32));
                            buf.Add((byte)(t_val >> 40));
                            len_sec += 8;
                        }
                        if (t_val > 0xffffffffffff && t_val <= 0xffffffffffffff)
                        {
                            buf.Add(0x07);
                            buf.Add((byte)t_val);
                            buf.Add((byte)(t_val >> 8));
                            buf.Add((byte)(t_val >> 16));
                            buf.Add((byte)(t_val >> 24));
                            buf.Add((byte)(t_val >> 32));
                            buf.Add((byte)(t_val >> 40));
                            buf.Add((byte)(t_val >> 48));
                            len_sec += 9;
                        }
                        if (t_val > 0xffffffffffffff)
                        {
                            buf.Add(0x08);
                            buf.Add((byte)t_val);
                            buf.Add((byte)(t_val >> 8));
                            buf.Add((byte)(t_val >> 16));
                            buf.Add((byte)(t_val >> 24));
                            buf.Add((byte)(t_val >> 32));
                            buf.Add((byte)(t_val >> 40));
                            buf.Add((byte)(t_val >> 48));
                            buf.Add((byte)(t_val >> 56));
                            len_sec += 10;
                        }
                    }

                    //подсекция - дополнительные аналоговые входы выходы высокой точности
                    for (int lls = 1; lls <= 8; lls++)
                    {
                        val = paket.getSensorValue("lls" + lls);
                        if (!Double.IsNaN(val))
                        {
                            int t_val = (int)val;
                            // 0x41–0x48 plus two little-endian bytes; the parser's nibble-4 case
                            // reads them back as lls1–lls8.
                            buf.Add((byte)(0x40 + lls));
                            len_sec += 3;
                            buf.Add((byte)t_val);
                            buf.Add((byte)(t_val >> 8)); //2 байта для 9 входов вполне достаточно
                        }
                    }
                    // The 0x5F section is dropped when it is empty, like the others.
                    if (len_sec == 0) buf.RemoveRange(first_len - 1, 2);
                    else buf[first_len] = len_sec; //вставляем длину секции

                    //размер пакета
                    buf[startpaket + 3] = (byte)((buf.Count - startpaket + 3) >> 8);
                    buf[startpaket + 4] = (byte)((buf.Count - startpaket + 3));
                    //добавляем два байта под CRC
                    buf.Add(0x00);
                    buf.Add(0x00);
                    // The CRC covers the packet with its CRC bytes still zero and without the
                    // counter byte, the same range ProcessData checks. It is stored little-endian.
                    UInt16 cr = CRC.CRC_16(buf.ToArray(), startpaket, buf.Count - startpaket);
                    //запихиваем CRC в байты
                    buf[buf.Count - 2] = (byte)(cr);
                    buf[buf.Count - 1] = (byte)(cr >> 8);

                    // Packet number, echoed back by the peer. Because of the post-increment, the
                    // byte written is mc as it was before this packet, and it wraps after 255.
                    buf.Add((byte)(mc++));
                }
                catch
                {
                    return null;
                }
            }
            // Concatenation of all the packets; an empty list gives an empty array.
            return buf.ToArray();
        }

        /// <summary>
        /// Проверка пакета - является ли он подтверждением отправленных данных
        /// </summary>
        /// <param name="data">данные которые проверяем на соответствие подтверждению</param>
        /// <returns>true - данные есть подтверждение</returns>
        public override bool checkMessageAnswer(byte[] data, Int32 len)
        {
            try
            {
                // A reply is recognized by its last two bytes within len: '#' followed by the
                // number of the most recently built packet. After getMessage wrote number 7, mc is
                // 8, so a reply ending 0x23 0x07 matches. When mc has wrapped to 0, mc - 1 as a
                // byte is 255.
                if (len < 2) return false;
                if (data.Length < 2) return false;
                if (((data[len - 2] == 0x23)) && (data[len - 1] == (byte)(mc - 1))) return true;
            }
            catch (Exception ex) { ToLog("checkMessageAnswer error", ex); }
            ;
            return false;
        }

        /// <summary>
        /// Packs two decimal digits into one byte, first digit high: "24" gives 0x24, and "7" is
        /// padded to "07", giving 0x07. Only the first two characters are used, and a non-digit
        /// makes Convert.ToByte throw.
        /// </summary>
        static private byte ConvertStrtoBCD(string str)
        {
            byte res = 0;
            str = str.PadLeft(2, '0');
            byte b1 = Convert.ToByte(str[0].ToString(), 10);
            byte b2 = Convert.ToByte(str[1].ToString(), 10);
            res = (byte)(b1 << 4);
            res += b2;
            return res;
        }
    }
}
