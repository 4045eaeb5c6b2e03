/*
 * Turns a byte stream from a tracking terminal into MTInfo records and sends the terminal its
 * replies. checkProtocol recognises the first packet by its three header bytes and stores the IMEI
 * found in it. ProcessData joins any held-over tail in PrevDat to each new chunk and cuts whole
 * packets out by their declared length. It checks each packet's AA 55 trailer or its CRC, passes
 * it to Razbor_Zenrerex_v3_1 and hands the result to ToDB. Replies go out through V3sendAnswer,
 * which attaches a command queued in LastKom by SendCommand and then clears it. PrevDat and
 * LastKom belong to the instance, so the chunks of one stream must reach the same instance in the
 * order received.
 */
using System;
using System.IO;
using System.Reflection;
using System.Globalization;

namespace IxmeTec
{
    /// <summary>
    /// Protocol handler built on Tworker: the overridden methods are its entry points, and the
    /// private methods serve ProcessData.
    /// </summary>
    public class Zenrerex_v3_1_obsolete:Tworker
    {

       /// <summary>
       /// Text of the command waiting to be sent. SendCommand sets it. It is emptied by
       /// CancelCommand, by a text message from the terminal and after V3sendAnswer has sent it.
       /// While it is empty, packet replies are two bytes long.
       /// </summary>
       string LastKom = "";
       /// <summary>
       /// Written into command replies as two uppercase hex digits.
       /// </summary>
       byte Zenrerex3cmdNum = 0;


	    /// <summary>
	    /// Start of a packet whose declared length ran past the end of the buffer. ProcessData puts
	    /// it in front of the next chunk and sets it back to null once it has been copied.
	    /// </summary>
	    byte[] PrevDat = null;

        public Zenrerex_v3_1_obsolete()
            : base()
        {
        
            Name = "ZENREREX-111-obsolete";

        }

        /// <summary>
        /// Returns a new instance whose PrevDat and LastKom start empty, so no buffered bytes or
        /// queued command carry over from this one.
        /// </summary>
        public override Tworker getNew()
        {
            return new Zenrerex_v3_1_obsolete();
        }

        /// <summary>
        /// Returns true when the buffer starts with one of two headers, whose second byte is 02 or
        /// 04. For the 02 header the declared length must fit in len, and the AA 55 trailer must
        /// sit just before the final packet byte. For the 04 header only the length is checked,
        /// because ProcessData checks the checksum of those packets. On success the IMEI is read
        /// and also stored in the IMEI member.
        /// </summary>
        public override bool checkProtocol(byte[] data, int len, out string _IMEI)
        {
            _IMEI = "";

            // len above 13 makes sure bytes 6 to 13, which hold the IMEI, are present. data.Length
            // >= len keeps every read within the array.
            if (len > 13 && data.Length >= len)
            {
                if (data[0] == 0xda && data[1] == 0x02 && data[2] == 0x0B)
                {
                    // Big-endian length of the whole packet, counted from the first header byte:
                    // bytes 0x00 0x2A give 42.
                    int PacketLen = data[3] * 256 + data[4];
                
                    // The length must be at least 3 so that PacketLen - 3 is a valid index; the
                    // trailer then takes the third and second last bytes.
                    if (PacketLen >= 3 && PacketLen <= len)
                        if (data[PacketLen - 3] == 0xAA && data[PacketLen - 2] == 0x55)
                        {
                            // Eight BCD bytes give sixteen digits, and Substring(1) drops the
                            // first one, leaving fifteen. A first byte of 0x03 gives "03", of
                            // which only "3" remains.
                            string StrImei = ConvertBCDtoStr(data[6]) + ConvertBCDtoStr(data[7]) + ConvertBCDtoStr(data[8]) + ConvertBCDtoStr(data[9]) + ConvertBCDtoStr(data[10]) + ConvertBCDtoStr(data[11]) + ConvertBCDtoStr(data[12]) + ConvertBCDtoStr(data[13]);
                            _IMEI = StrImei.Substring(1);

                            // Also stored on the instance, because Razbor_Zenrerex_v3_1 uses IMEI
                            // as the default for each record.
                            IMEI = _IMEI;

                            return true;

                        }
                }
                if (data[0] == 0xDA && data[1] == 0x04 && data[2] == 0x0b)
                {
                    int PackLen = data[3] * 256 + data[4];

                    if (PackLen <= len)
                    {
                        string StrImei = ConvertBCDtoStr(data[6]) + ConvertBCDtoStr(data[7]) + ConvertBCDtoStr(data[8]) + ConvertBCDtoStr(data[9]) + ConvertBCDtoStr(data[10]) + ConvertBCDtoStr(data[11]) + ConvertBCDtoStr(data[12]) + ConvertBCDtoStr(data[13]);
                        _IMEI = StrImei.Substring(1);

                        IMEI = _IMEI;

                        return true;

                        }
                }
            }
            return false;
        }

        /// <summary>
        /// Parses data[0..len) together with any held-over tail and returns the position reached in
        /// the combined buffer, or 0 when an exception escapes the main loop. Whole packets are
        /// parsed, stored and answered, and a text message goes to RecivedText. A trailing
        /// incomplete packet is kept in PrevDat for the next call. A malformed packet draws the 21
        /// 21 reply, and the rest of the buffer is dropped.
        /// </summary>
        public override int ProcessData(byte[] data, int len)
        {
            // Dat holds the bytes to parse, the held-over tail first and then the new data; Len is
            // its length.
            byte[] Dat = new byte[6];

			int Len=len;

	try
	{
			// Example: a 10-byte tail and a 30-byte chunk give a 40-byte Dat with Len 40, with the
			// tail first.
			if(PrevDat!=null)
			{
				Dat=new byte[PrevDat.Length+len];

				for(int j=0;j<PrevDat.Length;j++) Dat[j]=PrevDat[j];
				for(int j=0;j<len;j++) Dat[j+PrevDat.Length]=data[j];

				Len=PrevDat.Length+len;
				// Cleared at once so that the same tail is not joined twice.
				PrevDat=null;
			}
			else
			{
				Dat=new byte[len];

				for(int j=0;j<len;j++) Dat[j]=data[j];
			}
         }
           catch (Exception e1)
            {
                // The error is logged, and parsing goes on with whatever Dat and Len hold at that
                // point.
                ToLog("Zenrerex_v3_1: Ошибка в склейке", e1);
            }

	// i is the read position in Dat. k counts loop passes, and once k exceeds Len the loop is
	// ended.
	int i=0;
	int k=0;

	try
	{
	while (i < Len)
	{
         k++;
        //FLEX 2.0
            if (i + 5 < Len && Dat[i] == 0xda && (Dat[i + 1] == 2 || Dat[i + 1] == 4) && Dat[i + 2] == 11)
            {
				int PacketLen = Dat[i + 3] * 256 + Dat[i + 4];

                // A declared length below 3 cannot hold a packet. The terminal gets 21 21, and
                // setting i to Len drops the rest of the buffer instead of looping on a packet
                // that would not advance.
                if (PacketLen < 3)
                {
                    PrevDat = null;
					V3sendAnswer(Dat,0,0);
					i = Len;
                }
                else if (i + PacketLen <= Len)
                {

					// Type 02 packets are accepted by their AA 55 trailer. The else below belongs
					// to the trailer test, so a type 04 packet skips both branches and reaches the
					// checksum test further down.
					if(Dat[i+1]==2)// формат flex 2.4
					if (Dat[i + PacketLen - 3] == 0xAA && Dat[i + PacketLen - 2] == 0x55)
                    {
                        PrevDat = null;

                        try
							{
							byte[] NewDat=new byte[PacketLen];

							// The whole packet: the parser's body limit of len - 3 leaves out the
							// AA 55 trailer and the packet number, as it leaves out the checksum
							// and the packet number of 04 packets.
							for(int j=0;j<PacketLen;j++) NewDat[j]=Dat[i+j];

							// A null from the parser, which it returns on any decoding failure, is
							// handed to ToDB unchanged.
							MTInfo mti1 = Razbor_Zenrerex_v3_1(NewDat);
							ToDB(mti1);

							// Only the last packet of a run is answered: the reply goes out when
							// the packet ends the buffer or fewer than 9 bytes follow it. Example:
							// Len 100, i 40 and PacketLen 55 give 95 + 9 = 104 > 100, so a reply
							// is sent. The reply echoes the packet's last byte.
							if (i + PacketLen == Len || i + PacketLen + 9 > Len)
							V3sendAnswer(Dat, i, PacketLen);

							}
						catch(Exception e2)
							{
							ToLog("Ошибка обработки пакета",e2);
							}
                    }
                    else // Если формат не верный, то затыкаем
                    {
                        // With no trailer, the terminal gets 21 21, and setting i to Len drops
                        // everything after this point.
                        PrevDat = null;
						V3sendAnswer(Dat,0,0);
						i = Len;
                    }
 

					// i < Len skips this test after the discard above; i then equals Len, and
					// Dat[i + 1] would be out of range.
					if(i < Len && Dat[i+1]==4) // формат flex 2.0
					{
                        PrevDat = null;

						try
						{
						// Parsed from a private copy, because the checksum bytes are zeroed before
						// the CRC is computed.
						byte[] NewDat=new byte[PacketLen];

						for (int j = 0; j < PacketLen; j++) NewDat[j] = Dat[i + j];

						// The stored checksum is little-endian in the third and second last bytes:
						// 0x34 followed by 0x12 gives 0x1234.
						ushort ePackCRC = (UInt16)(NewDat[PacketLen - 3] + (NewDat[PacketLen - 2] * 256));
						// The CRC is computed over the copy with both checksum bytes set to zero,
						// so they are cleared first.
						NewDat[PacketLen - 3] = 0;
						NewDat[PacketLen - 2] = 0;
						ushort CalcCRC = CRC.CRC_16(NewDat, 0, PacketLen - 1);

						if (ePackCRC == CalcCRC)
                        {
							MTInfo mti1;

							NewDat[PacketLen - 3] = 0;
							NewDat[PacketLen - 2] = 0;

							mti1 = Razbor_Zenrerex_v3_1(NewDat);
							ToDB(mti1);
                        
                            // Same reply rule as for type 02 packets. NewDat starts at the packet,
                            // so offset 0 with PacketLen points at its last byte.
                            if (i + PacketLen == Len || i + PacketLen + 9 > Len)
                            V3sendAnswer(NewDat, 0, PacketLen);
						}
                        else
                        {
							// On a checksum mismatch the terminal gets 21 21 and the rest of the
							// buffer is dropped.
							V3sendAnswer(Dat,0,0);
							i = Len;
						}
						}
						catch(Exception e3)
						{
							// An exception here is logged and i still advances by PacketLen, so
							// the next packet is tried.
							ToLog("Ошибка обработки пакета",e3);
						}
                    
					}


                    // Moves past the packet for both types, whether or not the packet was parsed.
                    i += PacketLen;
                }
                else
                {
                    // The packet is not complete yet. Its bytes from i to the end are kept in
                    // PrevDat and the loop ends, so the next ProcessData call starts from this
                    // packet.
                    PrevDat=new byte[Len-i];
					for(int j=i;j<Len;j++) PrevDat[j-i]=Dat[j];
					i=Len;
				}
            }
	    else
		{
		//Текстовые сообщения от терминала
			if(i+7<=Len)
			if(Dat[i]==0x43 && Dat[i+1]==0x4D && Dat[i+2]==0x44 && Dat[i+3]==0x40)
			{
				// A text message from the terminal starts with a four-byte marker. Its text begins
				// seven bytes in and runs until a 0x23 byte or the end of the buffer.
				int k1=7;
				string Msg="";

                while (i + k1 < Len && Dat[i + k1] != 0x23)
                    //Добавляем символы в строку, пока они не закончятся, не закончится буфер или не закончится сообщение
                {
                    // Each byte becomes one char with the same code.
                    Msg += ((char)Dat[i + k1++]).ToString();
                }

				// i is left on the 0x23 byte, which the next pass skips with i++. A queued command
				// is dropped once the terminal sends text.
				RecivedText(Msg);
				i+=k1;

				LastKom="";
			}else i++;

		}
		// Ends the loop once it has made more passes than there are bytes.
		if(k>Len) { i=Len; }
	

        }	// While (i < Len)

     }
           catch (Exception e4)
            {
                ToLog("Ошибка обработки принятых данных", e4);
				// Returns 0 when parsing fails with an exception.
				return 0;
            }
         return i; // Done
     }

	#region V3 answers

		/// <summary>
		/// Sends the reply for a packet. i == 0 together with Len == 0 means the input was rejected
		/// and sends the two bytes 21 21; a real packet cannot give that pair, because its length
		/// is at least 3. Otherwise the reply carries the packet's last byte, Dat[i + Len - 1]. It
		/// is sent as 0x23 plus that byte when no command waits, or inside a command string when
		/// LastKom is set.
		/// </summary>
		private void V3sendAnswer(byte[] Dat,int i,int Len)
		{


			//Если пакет не опознан...
			try
			{
			if(i==0 && Len==0)
				{
                    SendAnswer(new byte[] { 0x21, 0x21 });
					return;
				}

			if(string.IsNullOrEmpty(LastKom)) SendAnswer(new byte[] {0x23,Dat[i+Len-1]});
			else
				{
				// Example: last byte 0x07 and LastKom "X" give "#", the char 0x07, "CMD@00$X#",
				// the text of pass and a closing zero char.
				string answ=string.Format("#{0}CMD@{1}${2}#{3}{4}",(char)(Dat[i+Len-1]),Zenrerex3cmdNum.ToString("X2"),LastKom,pass,(char)(0));
				byte[] SendData=System.Text.Encoding.ASCII.GetBytes(answ);
				// ASCII encoding turns chars above 0x7F into '?', so the raw last byte is written
				// back into position 1.
				SendData[1]=(Dat[i+Len-1]);
				SendAnswer(SendData);
				// The command is sent once. Zenrerex3cmdNum is never changed in the code shown, so it
				// is always "00".
				LastKom="";
				}

			}
			catch(Exception e4)
			{
				ToLog("V3sendAnswer error",e4);
			}
		
		}

	#endregion V3 answers		


		/// <summary>
		/// Appends one line to ml3log.txt in the directory of the running assembly, creating the
		/// file first if needed. Every exception is swallowed, so logging cannot stop the caller.
		/// </summary>
		private void ToL(string str)
		{
	        try
            {
                String app = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string fn;
                FileStream f;


                fn = app + System.IO.Path.DirectorySeparatorChar + "ml3log.txt";


                if (!File.Exists(fn))
                    f = File.Create(fn);
                else
                    f = new FileStream(fn, FileMode.Append);

                StreamWriter s = new StreamWriter(f);
                s.WriteLine(str);



                // Closing the writer flushes the line to the file.
                s.Close();
                f.Close();
            }
				catch{}
        }


        /// <summary>
        /// Only queues the command: the message goes out with the next packet reply and replaces
        /// any command still waiting. Returns true without checking anything.
        /// </summary>
        public override bool SendCommand(Tmsg command)
        {
			// Подготовить строку
			LastKom=command.Message;
			return true;
        }

        /// <summary>
        /// Drops a queued command that has not been sent yet.
        /// </summary>
        public override bool CancelCommand()
        {
            LastKom = "";

            return true;
        }



        #region Конвертер из BCD в односимвольную строку 0..9
        /// <summary>
        /// Turns a byte into decimal digits, one number per nibble, high nibble first: 0x59 gives
        /// "59". A nibble above 9 gives two digits, so 0xAB gives "1011", which is four characters
        /// long.
        /// </summary>
        private static string ConvertBCDtoStr(byte BCD)
        {
            string result = "";
            string bitStr = "";

            // Получить 8-битное представление байта
            bitStr = Convert.ToString(BCD, 2);
            // Pads to eight bits so that the two nibbles are the first and the last four
            // characters.
            while (bitStr.Length < 8)
            {
                bitStr = "0" + bitStr;
            }
            result = Convert.ToInt32(bitStr.Substring(0, 4), 2).ToString() + Convert.ToInt32(bitStr.Substring(4), 2).ToString();

            return result;
        }
        #endregion




        #region Разбор протоколов Zenrerex v3.1

        /// <summary>
        /// Decodes one whole packet, header included, into an MTInfo, or returns null on any
        /// failure. After the header and the packet type come blocks; each is a type byte (1F, 2F,
        /// 3F, 4F or 5F), a count byte and that many bytes of fields. Each field begins with a byte
        /// whose high nibble picks its kind and whose low nibble holds a length, an id or a value.
        /// A field that reads no bytes, an unlisted block type, fields that use more bytes than
        /// their count, or any exception all give null.
        /// </summary>
        private MTInfo Razbor_Zenrerex_v3_1(byte[] data)
        {
			int i;
            MTInfo rez = new MTInfo();
            // Time of receipt on the server, in UTC; MTDate is set from the packet.
            rez.SRVDate = DateTime.Now.ToUniversalTime();
            // Defaults to the IMEI stored by checkProtocol; packet types 5D and 5E overwrite it.
            rez.IMEI = IMEI;


            // Подтверждение попадания в разбор пакета..
            if (data[1] == 0x02 || data[1] == 0x04) { } else return null;


            try
            {
                // Declared packet length, big-endian. The block loop stops three bytes before its
                // end.
                int len = data[3] * 256 + data[4];
                if (len > data.Length) { return null; }
                // Byte 5 is the packet type.
                int di = 5;

                //FLEX 2.4
                if (data[1] == 0x02)
                    switch (data[5])
                    {
                        // Types 5D and 5E carry the IMEI in bytes 6 to 13, so di is moved past
                        // them.
                        case 0x5D:// ініціалізаційний пакет FLEX 2; 1 байт - тип пакету; 6 байт - IMEI;
							{
                            string StrImei = ConvertBCDtoStr(data[6]) + ConvertBCDtoStr(data[7]) + ConvertBCDtoStr(data[8]) + ConvertBCDtoStr(data[9]) + ConvertBCDtoStr(data[10]) + ConvertBCDtoStr(data[11]) + ConvertBCDtoStr(data[12]) + ConvertBCDtoStr(data[13]);
                            rez.IMEI = StrImei.Substring(1);
                            di += 8;
							}
                            break;

                        case 0x5E: // ініціалізаційний пакет з вказівкою захищеного режиму; 1 байт - тип пакету; 6 байт - IMEI;
							{
							// Types 5E and 5B both set bb to 1.
							rez.addSensor("bb", 1);
							string StrImei = ConvertBCDtoStr(data[6]) + ConvertBCDtoStr(data[7]) + ConvertBCDtoStr(data[8]) + ConvertBCDtoStr(data[9]) + ConvertBCDtoStr(data[10]) + ConvertBCDtoStr(data[11]) + ConvertBCDtoStr(data[12]) + ConvertBCDtoStr(data[13]);
	                        rez.IMEI = StrImei.Substring(1);
		                    di += 8;
							}
                            break;

                        case 0x5A: // односимвольне SMS повідомлення; 1 байт - тип пакету; 1 байт - код повідомлення;
                            break;
                        case 0x5B: // односимвольне SMS повідомлення від терміналу; універсальний тип для однобайтового повідомлення;  1 байт - тип пакету; 1 байт - код повідомлення;
                            rez.addSensor("bb", 1);
                            break;
                    }
                //FLEX 2.0
                if (data[1] == 0x04)
                    switch (data[5])
                    {
                        case 0x5D:// ініціалізаційний пакет FLEX 2; 1 байт - тип пакету; 6 байт - IMEI;
                            string f4StrImei = ConvertBCDtoStr(data[6]) + ConvertBCDtoStr(data[7]) + ConvertBCDtoStr(data[8]) + ConvertBCDtoStr(data[9]) + ConvertBCDtoStr(data[10]) + ConvertBCDtoStr(data[11]) + ConvertBCDtoStr(data[12]) + ConvertBCDtoStr(data[13]);
                            rez.IMEI = f4StrImei.Substring(1);
                            di += 8;
                            break;

                        case 0x5E: // ініціалізаційний пакет з вказівкою захищеного режиму; 1 байт - тип пакету; 6 байт - IMEI;
                            rez.addSensor("bb", 1);
                            string f4StrImei2 = ConvertBCDtoStr(data[6]) + ConvertBCDtoStr(data[7]) + ConvertBCDtoStr(data[8]) + ConvertBCDtoStr(data[9]) + ConvertBCDtoStr(data[10]) + ConvertBCDtoStr(data[11]) + ConvertBCDtoStr(data[12]) + ConvertBCDtoStr(data[13]);
                            rez.IMEI = f4StrImei2.Substring(1);
                            di += 8;
                            break;

                        case 0x5A: // односимвольне SMS повідомлення; 1 байт - тип пакету; 1 байт - код повідомлення;
                            break;
                        case 0x5B: // односимвольне SMS повідомлення від терміналу; універсальний тип для однобайтового повідомлення;  1 байт - тип пакету; 1 байт - код повідомлення;
                            rez.addSensor("bb", 1);
                            break;
                    }

                // Steps past the last header byte, so the blocks of a 5D or 5E packet start at 14
                // and those of other types at 6.
                di++;
				// len - 3 keeps the trailer or checksum and the packet number out of block
				// parsing.
				while (di < (len - 3))
				{
				    // Position at the start of this block. It is compared after the switch to
				    // catch a block that moved nothing.
				    int otladka = di;
                    switch (data[di])
                    {
                        #region bdt1 (31h)
                        // Block 1F holds times and the caseopen, state, act, intpwr and extpwr
                        // values. Field offsets i count from the first field byte. At the end, di
                        // is moved by the count byte, not by the bytes the fields used.
                        case 0x1F:
							di++;
                            int packdatacnt1 = data[di++];

							for (i = 0; i < packdatacnt1; )
							{
                                int otladka2 = i;
                                // The switch tests the whole byte for the BCD date codes 16, A6
                                // and B6 and the seconds codes 0E, A4 and B4. None of those bytes
                                // matches a high-nibble test below, so a date field is never read
                                // twice.
                                byte InfoType = (byte)((data[di + i] & 0xF0) >> 4);
                                switch (data[di + i])
                                {
                                    case 0x16:
                                        i++;

                                        // Six BCD bytes form day.month.&&year hour:min:sec, where
                                        // "&&" marks the place for a century.
                                        string datetime = ConvertBCDtoStr(data[di + i++]) + "." + // day
                                        ConvertBCDtoStr(data[di + i++]) + ".&&" + // month
                                        ConvertBCDtoStr(data[di + i++]) + " " + // year
                                        ConvertBCDtoStr(data[di + i++]) + ":" + // hour
                                        ConvertBCDtoStr(data[di + i++]) + ":" + // mins
                                        ConvertBCDtoStr(data[di + i++]); // secs
                                        try
                                        {
                                            // The four chars from "&&" onward are the marker plus
                                            // the two year digits. Years below 90 get 20 in place
                                            // of the marker; other years keep two digits, which
                                            // the ru-RU culture then interprets.
                                            string year = datetime.Substring(datetime.LastIndexOf("&&"), 4).Replace("&&", "");
                                            int intyear = -1;
                                            if (int.TryParse(year, out intyear))
                                            {
                                                if (intyear < 90) datetime = datetime.Replace("&&", "20");
                                            }

                                            datetime = datetime.Replace("&&", "");

                                            // ru-RU rules read the day first.
                                            rez.MTDate = DateTime.Parse(datetime, CultureInfo.CreateSpecificCulture("ru-RU"));
                                        }
                                        catch
                                        {
                                            // A date that does not parse discards the whole
                                            // record.
                                            rez.MTDate = DateTime.Now.ToUniversalTime();
                                            return null;
                                        }
                                        break;

                                    case 0x0E:
                                        i++;
                                        // Four bytes, least significant first, give the seconds
                                        // since the Unix epoch: 10 0E 00 00 gives 3600, one hour
                                        // past it.
                                        long seconds = (long)(data[di + i++] + data[di + i++] * 256 + data[di + i++] * 256 * 256) + (long)(data[di + i++] * 256 * 256 * 256);
                                        rez.MTDate = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(seconds);
                                        break;

                                    case 0xA6:
                                        i++;

                                        string datetime1 = ConvertBCDtoStr(data[di + i++]) + "." + // day
                                        ConvertBCDtoStr(data[di + i++]) + ".&&" + // month
                                        ConvertBCDtoStr(data[di + i++]) + " " + // year
                                        ConvertBCDtoStr(data[di + i++]) + ":" + // hour
                                        ConvertBCDtoStr(data[di + i++]) + ":" + // mins
                                        ConvertBCDtoStr(data[di + i++]); // secs
                                        try
                                        {
                                            string year = datetime1.Substring(datetime1.LastIndexOf("&&"), 4).Replace("&&", "");
                                            int intyear = -1;
                                            if (int.TryParse(year, out intyear))
                                            {
                                                if (intyear < 90) datetime1 = datetime1.Replace("&&", "20");
                                            }

                                            datetime1 = datetime1.Replace("&&", "");

                                            rez.MTDate = DateTime.Parse(datetime1, CultureInfo.CreateSpecificCulture("ru-RU"));
                                        }
                                        catch
                                        {
                                            return null;
                                        }
                                        break;

                                    case 0xA4:
                                        i++;
                                        long seconds1 = (long)(data[di + i++] + data[di + i++] * 256 + data[di + i++] * 256 * 256) + (long)(data[di + i++] * 256 * 256 * 256);
                                        rez.MTDate = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(seconds1);
                                        break;

                                    case 0xB6:
                                        i++;

                                        string datetime2 = ConvertBCDtoStr(data[di + i++]) + "." + // day
                                        ConvertBCDtoStr(data[di + i++]) + ".&&" + // month
                                        ConvertBCDtoStr(data[di + i++]) + " " + // year
                                        ConvertBCDtoStr(data[di + i++]) + ":" + // hour
                                        ConvertBCDtoStr(data[di + i++]) + ":" + // mins
                                        ConvertBCDtoStr(data[di + i++]); // secs
                                        try
                                        {
                                            string year = datetime2.Substring(datetime2.LastIndexOf("&&"), 4).Replace("&&", "");
                                            int intyear = -1;
                                            if (int.TryParse(year, out intyear))
                                            {
                                                if (intyear < 90) datetime2 = datetime2.Replace("&&", "20");
                                            }

                                            datetime2 = datetime2.Replace("&&", "");

                                            rez.MTDate = DateTime.Parse(datetime2, CultureInfo.CreateSpecificCulture("ru-RU"));
                                        }
                                        catch
                                        {
                                            return null;
                                        }
                                        break;

                                    case 0xB4:
                                        i++;
                                        long seconds2 = (long)(data[di + i++] + data[di + i++] * 256 + data[di + i++] * 256 * 256) + (long)(data[di + i++] * 256 * 256 * 256);
                                        rez.MTDate = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(seconds2);
                                        break;
                                }
                                // Kind 2: the low nibble is the caseopen value, and the field is
                                // one byte in all.
                                if (InfoType == 0x02)
                                {
                                    rez.addSensor("caseopen", (data[di + i] & 0x0F));
                                    i++;
                                }
                                // Kind 3: the low nibble gives 1 to 4 value bytes, least
                                // significant first, so 0x32 0x34 0x12 gives state 0x1234. Any
                                // other length reads only the header byte.
                                if (InfoType == 0x03)
                                {
                                    byte VarLen = (byte)(data[di + i++] & 0x0F);
                                    if (VarLen == 1)
                                    {
                                        rez.addSensor("state", data[di + i++]);
                                    }
                                    if (VarLen == 2)
                                    {
                                        rez.addSensor("state", (data[di + i++] + data[di + i++] * 256));
                                    }
                                    if (VarLen == 3)
                                    {
                                        rez.addSensor("state", (data[di + i++] + data[di + i++] * 256 + data[di + i++] * 256 * 256));
                                    }
                                    if (VarLen == 4)
                                    {
                                        rez.addSensor("state", (data[di + i++] + data[di + i++] * 256 + data[di + i++] * 256 * 256 + data[di + i++] * 256 * 256 * 256));
                                    }
                                }
                                if (InfoType == 0x04)
                                {
                                    byte VarLen = (byte)(data[di + i++] & 0x0F);
                                    if (VarLen == 1)
                                    {
                                        rez.addSensor("act", data[di + i++]);
                                    }
                                    if (VarLen == 2)
                                    {
                                        rez.addSensor("act", (data[di + i++] + data[di + i++] * 256));
                                    }
                                    if (VarLen == 3)
                                    {
                                        rez.addSensor("act", (data[di + i++] + data[di + i++] * 256 + data[di + i++] * 256 * 256));
                                    }
                                    if (VarLen == 4)
                                    {
                                        rez.addSensor("act", (data[di + i++] + data[di + i++] * 256 + data[di + i++] * 256 * 256 + data[di + i++] * 256 * 256 * 256));
                                    }


                                }
                                // Kind 5 with length 2 holds two BCD bytes, a whole part and
                                // hundredths: 0x12 0x34 gives 12.34. Other lengths read only the
                                // header byte; kind 6 has the same form.
                                if (InfoType == 0x05)
                                {
                                    byte VarLen = (byte)(data[di + i++] & 0x0F);
                                    if (VarLen == 2)
                                    {
                                        double iPwr = int.Parse(ConvertBCDtoStr(data[di + i++]));
                                        iPwr += (double.Parse(ConvertBCDtoStr(data[di + i++])) / 100);
                                        rez.addSensor("intpwr", iPwr);
                                    }
                                }
                                if (InfoType == 0x06)
                                {
                                    byte VarLen = (byte)(data[di + i++] & 0x0F);
                                    if (VarLen == 2)
                                    {
                                        double iPwr = int.Parse(ConvertBCDtoStr(data[di + i++]));
                                        iPwr += (double.Parse(ConvertBCDtoStr(data[di + i++])) / 100);
                                        rez.addSensor("extpwr", iPwr);
                                    }
                                }
                                // Kind 7 is skipped; its low nibble says how many value bytes to
                                // pass over.
                                if (InfoType == 0x07)
                                {
                                    byte VarLen = (byte)(data[di + i++] & 0x0F);
                                    if (VarLen == 1) { i++; }
                                    if (VarLen == 2) { i++; i++; }
                                    if (VarLen == 3) { i++; i++; i++; }
                                    if (VarLen == 4) { i++; i++; i++; i++; }

                                }
                                // A field that read no bytes, such as one of an unknown kind, ends
                                // the parse with null.
                                if (otladka2 == i) { return null; }
                            }
							// The fields used more bytes than the count the block declared.
							if(packdatacnt1<i) { return null; }
							di+=packdatacnt1;
                            break;
                        #endregion

                        #region bdt2 (fix 2F)
                        // Block 2F holds the time and the lat, lon, speed, angle, alt, mdop, dist,
                        // vissat and sat values. Kinds 2 and 3 read only their header byte.
                        case 0x2f:
							di++;
                            int packdatacnt2 = data[di++];
							for(i=0;i<packdatacnt2;)
							{
                    			int otladka3=i;
								byte InfoType=(byte)((data[di+i]&0xF0)>>4);
							    if(InfoType==0x01)
							    {
									byte ConstID=(byte)(data[di+i++]&0x0F);
									// A BCD date without the century handling of block 1F. If it
									// does not parse, MTDate keeps its earlier value.
									if(ConstID==0x06)
									{
						string datetime = ConvertBCDtoStr(data[di+i++])+"."+ // day
									ConvertBCDtoStr(data[di+i++])+"."+ // month
									ConvertBCDtoStr(data[di+i++])+" "+ // year
									ConvertBCDtoStr(data[di+i++])+":"+ // hour
									ConvertBCDtoStr(data[di+i++])+":"+ // mins
									ConvertBCDtoStr(data[di+i++]); // secs
					
										try
										{
											rez.MTDate=DateTime.Parse(datetime,CultureInfo.CreateSpecificCulture("ru-RU"));
										}
										catch
										{
										}
									}
									if(ConstID==0x04)
									{
									// Same little-endian seconds count as in block 1F.
									long seconds=(long)(data[di+i++]+data[di+i++]*256+data[di+i++]*256*256)+(long)(data[di+i++]*256*256*256);

									rez.MTDate=new DateTime(1970,1,1,0,0,0).AddSeconds(seconds);
									}
							    }
							    if(InfoType==0x02)
							    {
									byte ConstID=(byte)(data[di+i++]&0x0F);
							    }
							    if(InfoType==0x03)
							    {
									byte ConstID=(byte)(data[di+i++]&0x0F);

							    }
							    if(InfoType==0x04)
							    {
									byte ConstID=(byte)(data[di+i++]&0x0F);
									// BCD coordinates. Latitude is a sign byte (high nibble 1
									// means negative), a degree byte, then minutes as two digits,
									// a decimal separator and four more digits. Example: 00, 50,
									// 27 50 00 gives 50 + 27.5/60, about 50.458.
									if(ConstID==0x01)
									{
										int Sign1=1;
										if((data[di+i++]&0xF0)==0x10) Sign1=-1;

										double val1=0;

												val1=double.Parse(ConvertBCDtoStr(data[di+i++]));	// Degs

												string vl1=ConvertBCDtoStr(data[di+i++]); 
												// The minutes string is built with the current
												// culture's number separator so that double.Parse,
												// which uses the current culture, accepts it.
												vl1+=CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
												vl1+=ConvertBCDtoStr(data[di+i++]); 
												vl1+=ConvertBCDtoStr(data[di+i++]); // Mins

												val1+=(double.Parse(vl1)/60);

												rez.addSensor("lat",val1*Sign1);

										Sign1=1;
										if((data[di+i]&0xF0)==0x10) Sign1=-1;


												// Longitude has no separate sign byte: its sign is
												// in the high nibble and its first degree digit in
												// the low nibble of the same byte, so 01 23 gives
												// "0123", 123 degrees.
												string vl2=ConvertBCDtoStr((byte)(data[di+i++]&0x0F)); 
												vl2+=ConvertBCDtoStr(data[di+i++]);	// Degs

												double val2=double.Parse(vl2);
	
												string vl3=ConvertBCDtoStr(data[di+i++]); 
												vl3+=CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
												vl3+=ConvertBCDtoStr(data[di+i++]); 
												vl3+=ConvertBCDtoStr(data[di+i++]);	// Mins

												val2+=(double.Parse(vl3)/60);

												rez.addSensor("lon",val2*Sign1);

												string vl4=ConvertBCDtoStr(data[di+i++]); 
												vl4+=ConvertBCDtoStr(data[di+i++]);

												// Four BCD digits in tenths: 01 23 gives 12.3. Angle
												// uses the same form.
												rez.addSensor("speed",(double.Parse(vl4))/10);

												string vl5=ConvertBCDtoStr(data[di+i++]); 
												vl5+=ConvertBCDtoStr(data[di+i++]);

												rez.addSensor("angle",(double.Parse(vl5))/10);

												// Two bytes, high byte first, minus 1000: 04 4C
												// gives 1100 - 1000 = 100.
												rez.addSensor("alt",(data[di+i++]*256+data[di+i++]-1000));

									}
									if(ConstID==0x02)
									{
										// Float coordinates are in DDMM.mmm form. For example,
										// 5027.5 gives 50 + 27.5/60. The minutes keep the sign
										// of the value, so -5027.5 gives -50 - 27.5/60.
										float fCoord=BitConverter.ToSingle(new byte[] { data[di + i++], data[di + i++], data[di + i++], data[di + i++] },0);
										int Degs=(int)(fCoord/100);
										fCoord=fCoord-Degs*100;
										rez.addSensor("lat",(double)(Degs+fCoord/60));

										fCoord=BitConverter.ToSingle(new byte[] { data[di + i++], data[di + i++], data[di + i++], data[di + i++] },0);
										Degs=(int)(fCoord/100);
										fCoord=fCoord-Degs*100;
										rez.addSensor("lon",(double)(Degs+fCoord/60));

										// Speed in tenths. For example, 123 gives 12.3.
										rez.addSensor("speed",(double)(BitConverter.ToUInt16(new byte[] { data[di + i++], data[di + i++] },0)/10.0));
										rez.addSensor("angle",(double)BitConverter.ToUInt16(new byte[] { data[di + i++], data[di + i++] },0));
										rez.addSensor("alt",(double)BitConverter.ToInt16(new byte[] { data[di + i++], data[di + i++] },0));
									}
							    }
                                if (InfoType == 0x0a)
                                {
                                    byte ConstID = (byte)(data[di + i++] & 0x0F);
                                    // One byte, or two big-endian bytes, in tenths: 0x2F gives
                                    // 4.7.
                                    if (ConstID == 0x01) { rez.addSensor("mdop", (data[di + i++] / 10.0)); }
                                    if (ConstID == 0x02) { rez.addSensor("mdop", ((data[di + i++] * 256 + data[di + i++]) / 10.0)); }

                                }
                                if (InfoType == 0x06)
                                {
                                    byte ConstID = (byte)(data[di + i++] & 0x0F);
                                    if (ConstID == 0x00)
                                    {
                                     float dist=BitConverter.ToSingle(new byte[] { data[di + i++], data[di + i++] ,data[di + i++], data[di + i++] },0);

                                        rez.addSensor("dist", dist);
                                    }
                                }
                                if (InfoType == 0x0C || InfoType == 0x0D)
                                {
                                    // Satellite counts are the low five bits of the field byte
                                    // itself: 0xC8 gives 8.
                                    rez.addSensor("vissat", (byte)(data[di + i++] & 0x1F));
                                }
                                if (InfoType == 0x0E || InfoType == 0x0F)
                                {
                                    rez.addSensor("sat", (byte)(data[di + i++] & 0x1F));
                                }


								if(otladka3==i) { return null; }
							}
							if(packdatacnt2<i) { return null; }
							di+=packdatacnt2;
                            break;
                        #endregion

                        #region bdt3 (fix 3F)
                        // Block 3F holds the net, gsm, wifi and cellid values. Kind 2 is skipped
                        // by the length in its low nibble.
                        case 0x3F:
							di++;
                            int packdatacnt3 = data[di++];

							for(i=0;i<packdatacnt3;)
							{
                    			int otladka4=i;
								byte InfoType=(byte)((data[di+i]&0xF0)>>4);
							    if(InfoType==0x01)
							    {
									byte ConstID=(byte)(data[di+i++]&0x0F);
									if(ConstID==0x04) rez.addSensor("net",1);
									if(ConstID==0x06) rez.addSensor("net",2);
							    }
							    if(InfoType==0x02)
							    {
									byte ConstID=(byte)(data[di+i++]&0x0F);
									if(ConstID==0x01) { i++; }
									if(ConstID==0x02) { i++;i++; }
									if(ConstID==0x03) { i++;i++;i++; }
									if(ConstID==0x04) { i++;i++;i++;i++;}
							    }
							    if(InfoType==0x0C || InfoType==0x0D)
							    {
									// The low five bits are scaled to a percentage of 31: 31 gives
									// 100, and 15 gives about 48.4.
									rez.addSensor("gsm",(double)((((double)(data[di+i++]&0x1F)))*100/31));
							    }
							    if(InfoType==0x03)
							    {
									byte ConstID=(byte)(data[di+i++]&0x0F);
									if(ConstID==0x01)
									{
										// Read as a signed byte, so 0xC4 gives -60.
										rez.addSensor("wifi",(sbyte)(data[di+i++]));
									}
							    }
							    if(InfoType==0x04)
							    {
									// Базовая станция
									byte Block=(byte)(data[di+i++]&0x0F);
									int MobileBS=data[di+i++]+data[di+i++]*0x100; // 2 бт, mobile base station, значимые байты младшие вначале
									int LocAreaCode=data[di+i++]+data[di+i++]*0x100; // 2 бт, Location Area Code, значимые байты младшие вначале
									int CellID=data[di+i++]+data[di+i++]*0x100; // 2 бт, значимые байты младшие вначале
                                    int BSIC = data[di + i++] + data[di + i++] * 0x100; // 2 бт, Базовая станция стандарта 3G - код сети

                                    // The low nibble of the field byte is the block number. The
                                    // sensor cellid plus that number is added only when at least
                                    // one value is non-zero, written as "a,b,c,d".
                                    if (MobileBS > 0 || LocAreaCode > 0 || CellID > 0 || BSIC >0)
                                    {
                                        string strBs = String.Format("{0},{1},{2},{3}", MobileBS, LocAreaCode, CellID, BSIC);

										rez.addSensor("cellid"+Block,strBs);
									}
							    }

							if(otladka4==i) { return null; }
							}
							if(packdatacnt3<i) { return null; }
							di+=packdatacnt3;
                            break;
                        #endregion

                        #region bdt4 (fix 4F)
                        // Block 4F holds the di, do, therm and ai values.
                        case 0x4F:
							di++;
                            int packdatacnt4 = data[di++];

							for(i=0;i<packdatacnt4;)
							{
                    			int otladka5=i;
								byte InfoType=(byte)((data[di+i]&0xF0)>>4);
							    if(InfoType==0x01)
							    {
									// For kinds 1 and 2 the low nibble is the number of bytes, 1
									// to 4. Later bytes go in front of the bit string, so the
									// first byte holds the lowest numbers, and the loop walks the
									// string from its end. One byte 0x05 gives di1 = 1, di2 = 0,
									// di3 = 1, and di4 to di8 all 0.
									byte ConstID=(byte)(data[di+i++]&0x0F);
									if(ConstID==0x01)
									{
									string x=""; x=Convert.ToString(data[di+i++],2); while(x.Length<8) x="0"+x;

									for(int k=7;k>=0;k--)
										{
										if(x[k]=='1') rez.addSensor("di"+(8-k),1);
										else rez.addSensor("di"+(8-k),0);

										}
									}
									if(ConstID==0x02)
									{
									string x=""; x=Convert.ToString(data[di+i++],2); while(x.Length<8) x="0"+x;
									string y=""; y=Convert.ToString(data[di+i++],2); while(y.Length<8) y="0"+y;
									x=y+x;

									for(int k=15;k>=0;k--)
										{
										if(x[k]=='1') rez.addSensor("di"+(16-k),1);
										else rez.addSensor("di"+(16-k),0);

										}
									}
									if(ConstID==0x03)
									{
									string x=""; x=Convert.ToString(data[di+i++],2); while(x.Length<8) x="0"+x;
									string y=""; y=Convert.ToString(data[di+i++],2); while(y.Length<8) y="0"+y;
									x=y+x;
									y=""; y=Convert.ToString(data[di+i++],2); while(y.Length<8) y="0"+y;
									x=y+x;

									for(int k=23;k>=0;k--)
										{
										if(x[k]=='1') rez.addSensor("di"+(24-k),1);
										else rez.addSensor("di"+(24-k),0);

										}
									}
									if(ConstID==0x04)
									{
									string x=""; x=Convert.ToString(data[di+i++],2); while(x.Length<8) x="0"+x;
									string y=""; y=Convert.ToString(data[di+i++],2); while(y.Length<8) y="0"+y;
									x=y+x;
									y=""; y=Convert.ToString(data[di+i++],2); while(y.Length<8) y="0"+y;
									x=y+x;
									y=""; y=Convert.ToString(data[di+i++],2); while(y.Length<8) y="0"+y;
									x=y+x;

									for(int k=31;k>=0;k--)
										{
										if(x[k]=='1') rez.addSensor("di"+(32-k),1);
										else rez.addSensor("di"+(32-k),0);

										}
									}
							    }
							    if(InfoType==0x02)
							    {
									byte ConstID=(byte)(data[di+i++]&0x0F);
									if(ConstID==0x01)
									{
									string x=""; x=Convert.ToString(data[di+i++],2); while(x.Length<8) x="0"+x;

									for(int k=7;k>=0;k--)
										{
										if(x[k]=='1') rez.addSensor("do"+(8-k),1);
										else rez.addSensor("do"+(8-k),0);

										}
									}
									if(ConstID==0x02)
									{
									string x=""; x=Convert.ToString(data[di+i++],2); while(x.Length<8) x="0"+x;
									string y=""; y=Convert.ToString(data[di+i++],2); while(y.Length<8) y="0"+y;
									x=y+x;

									for(int k=15;k>=0;k--)
										{
										if(x[k]=='1') rez.addSensor("do"+(16-k),1);
										else rez.addSensor("do"+(16-k),0);

										}
									}
									if(ConstID==0x03)
									{
									string x=""; x=Convert.ToString(data[di+i++],2); while(x.Length<8) x="0"+x;
									string y=""; y=Convert.ToString(data[di+i++],2); while(y.Length<8) y="0"+y;
									x=y+x;
									y=""; y=Convert.ToString(data[di+i++],2); while(y.Length<8) y="0"+y;
									x=y+x;

									for(int k=23;k>=0;k--)
										{
										if(x[k]=='1') rez.addSensor("do"+(24-k),1);
										else rez.addSensor("do"+(24-k),0);

										}
									}
									if(ConstID==0x04)
									{
									string x=""; x=Convert.ToString(data[di+i++],2); while(x.Length<8) x="0"+x;
									string y=""; y=Convert.ToString(data[di+i++],2); while(y.Length<8) y="0"+y;
									x=y+x;
									y=""; y=Convert.ToString(data[di+i++],2); while(y.Length<8) y="0"+y;
									x=y+x;
									y=""; y=Convert.ToString(data[di+i++],2); while(y.Length<8) y="0"+y;
									x=y+x;

									for(int k=31;k>=0;k--)
										{
										if(x[k]=='1') rez.addSensor("do"+(32-k),1);
										else rez.addSensor("do"+(32-k),0);

										}
									}
							    }
							    if(InfoType==0x03)
							    {
									byte Block=(byte)(data[di+i++]&0x0F);
									// A signed byte, so negative values come through: 0xF6 gives
									// -10.
									double Therm=(sbyte)(data[di+i++]);
									 rez.addSensor("therm"+Block,Therm);
							        }
							    if(InfoType==0x0C || InfoType==0x0D)
							    {
									byte Block=(byte)(data[di+i++]&0x1F);
									// Two BCD bytes in hundredths, so 0x12 0x34 gives 12.34,
									// stored as ai plus the low five bits.
									string val=ConvertBCDtoStr(data[di+i++])+ConvertBCDtoStr(data[di+i++]);
									double Volt=(double.Parse(val))/100;
									 rez.addSensor("ai"+Block,Volt);
							    }
							    if(InfoType==0x0E || InfoType==0x0F)
							    {
							        byte Block=(byte)(data[di+i++]&0x1F);
									float fVal=BitConverter.ToSingle(new byte[] { data[di + i++], data[di + i++] ,data[di + i++], data[di + i++] },0);

									 rez.addSensor("ai"+Block,fVal);
								}
							if(otladka5==i) { return null; }
							}
							if(packdatacnt4<i) { return null; }
							di+=packdatacnt4;
                            break;
                        #endregion

                        #region bdt5 (fix 5F)
                        // Block 5F holds the cnt, rfid and lls values.
                        case 0x5f:
							di++;
                            int packdatacnt5 = data[di++];

							for(i=0;i<packdatacnt5;)
							{
                    			int otladka6=i;
								byte InfoType=(byte)((data[di+i]&0xF0)>>4);
							    if(InfoType==0x01)
							    {
									byte ConstID=(byte)(data[di+i++]&0x0F);
									if(ConstID<10)
									{
										// Ids 0 to 9 carry a length byte and then that many value
										// bytes, least significant first. Length 2 with 10 27
										// gives 16 + 39 * 256 = 10000, stored as cnt plus the id.
										int len1=data[di+i++];
										ulong Val=0;
										for(int j=0;j<len1;j++) Val+=(ulong)((Math.Pow(256,j))*data[di+i++]);
										rez.addSensor("cnt"+ConstID,(double)Val);
									}
									// Id 0x0A is read the same way into rfid.
									if(ConstID==0x0a)
									{
										int len1=data[di+i++];
										ulong Val=0;
										for(int j=0;j<len1;j++) Val+=((ulong)Math.Pow(256,j))*data[di+i++];

										rez.addSensor("rfid",Val);
									}
							    }
							    if(InfoType==0x02)
							    {
									byte ConstID=(byte)(data[di+i++]&0x0F);
									// Kind 2 is skipped: a length byte and then that many bytes.
									int len2=data[di+i++];
									i+=len2;
							    }
							    if(InfoType==0x03)
							    {
									byte ConstID=(byte)(data[di+i++]&0x0F);
									if(ConstID==5)
									{
										// Two bytes, least significant first.
										rez.addSensor("lls",(data[di+i++]+data[di+i++]*256));
									}
							    }
							    if(InfoType==0x04)
							    {
									// Kind 4 stores two bytes, least significant first, as lls
									// plus the low nibble.
									byte ConstID=(byte)(data[di+i++]&0x0F);
rez.addSensor("lls"+ConstID,((data[di+i++]+data[di+i++]*256)));
							    }
							if(otladka6==i) { return null; }
							}
							if(packdatacnt5<i) { return null; }
							di+=packdatacnt5;
                            break;
                        #endregion
                        // An unknown block byte moves nothing, so the check below returns null.
                        default:
                            break;
                    }// switch

					
				// A block that made no progress ends the parse with null.
				if(otladka==di) { return null; }
				}// while
			}
			catch(Exception e)
			{
				// Index errors from short or malformed data end up here as null.
				ToLog("razbor_zenrerex_v3_1 error", e);
				return null;
			}

			return rez;
        }
        #endregion


    }
}
