/*
 * Recognises a binary tracker protocol, acknowledges its frames, turns each record into an MTInfo
 * and passes it to ToDB; it also turns "COM3 " messages into a command frame for the device.
 * checkProtocol scans raw input for a 22- or 23-byte login frame, takes the IMEI from it and sets
 * protocolNumber. ProcessData appends input to the inherited Buff and resynchronises one byte at a
 * time until a header passes its CRC-16 Modbus check. It then sends a 3-byte ack for each login or
 * data frame, and walks the frame's records. Each record's bytes, prefixed with 0xAA, go to
 * Razbor_NaviSet0 or Razbor_NaviSet1 depending on protocolNumber.
 */
using FM.Digy;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace IxmeTec {
	public class GT20 : Tworker {
		CultureInfo cult = new CultureInfo("ru-RU");
		/// <summary>
		/// Takes the value 0 or 1. It is set by checkProtocol and again at the start of every
		/// ProcessData call, and it selects the frame sizes, the record layout and which parser is
		/// used.
		/// </summary>
		int protocolNumber = 0;

		public GT20() : base() {
			Name = "GT20";
			cult.NumberFormat.NumberDecimalSeparator = ".";
			CanChangeProto = false;
		}

		/// <summary>
		/// Returns a separate worker, so protocolNumber and the parse state of one connection do
		/// not mix with another's.
		/// </summary>
		public override Tworker getNew() {
			return new GT20();
		}

		/// <summary>
		/// Tries every start offset j until a login frame is found. A first byte of 0x12 is a
		/// length of 18, giving 18 + 2 header + 2 CRC = 22 bytes; 0x13 gives 23. On no match it
		/// returns false and _IMEI stays empty.
		/// </summary>
		public override bool checkProtocol(byte[] data, int len, out string _IMEI) {
			_IMEI = "";
			int j = 0;

			for (int i = 1; j < len; i++) {
				// Low two bits of the second byte must be clear. The CRC covers the first 20 bytes
				// and sits in the two bytes right after them; on a CRC mismatch scanning goes on
				// at j + 1.
				if (j + 22 <= len && data[j] == 0x12 && (data[j + 1] & 0x03) == 0) {
					int crc = ByteConverter.getUshortFromLI(data, j + 20);
					if (crc == CRC.CRC_16_Modbus(data, j, 20)) {
						// IMEI is the 15 bytes at offsets 4 through 18, each taken as one
						// character.
						for (int k = 4; k <= 18; k++)
							_IMEI += Convert.ToChar(data[j + k]);
						protocolNumber = 0;
						return true;
					}
				} else if (j + 23 <= len && data[j] == 0x13 && (data[j + 1] & 0x03) == 0) {
					// Same check for the 23-byte form: the CRC covers 21 bytes and is stored at j
					// + 21.
					int crc = ByteConverter.getUshortFromLI(data, j + 21);
					if (crc == CRC.CRC_16_Modbus(data, j, 21)) {
						for (int k=4;k<=18;k++)
						 _IMEI += Convert.ToChar(data[j + k]);						
						protocolNumber = 1;
						return true;
					}
				}
				j++;
				// i runs one ahead of j, so this only forces the end once more than len passes
				// have been made.
				if (i > len) j = len;
			}
			return false;
		}

		/// <summary>
		/// Функция обработки пакета, если функция возвращает значение больше 0 - это количество байт, 
		/// ранее принятых, после обработки пакета
		/// </summary>
		public override int ProcessData(byte[] data, int len) {			
			// New bytes are appended after any bytes left over from earlier calls, so a frame
			// split across reads is completed here.
			Buff.add(data, 0, len);
			// every byte held, the earlier reads' included, put back below while no packet is complete
			byte[] received;
			Buff.getPaket(Buff.getLength(), out received);
			// Zero means the buffer start is expected to be a new frame header; otherwise it holds
			// the record number of the last record read inside the current frame.
			uint lastnumPaket = 0;
			int lenPaket = 0;
			// Counts bytes consumed in this call: skipped bytes plus record lengths. It is
			// compared with defLen + 2 to detect the last record of a frame.
			int lenAll = 0;
			// Extra bytes taken by optional fields. A protocol-0 Data Array record reuses the
			// value left by the frame's first record.
			int ol = 0;
			// Protocol 0 field masks read from buffer offsets 4 and 5 of the first record, kept
			// for later records of the same frame.
			byte xx = 0;
			byte xy = 0;
			// Frame size without its CRC, that is lenPac + 4 with the header counted. It stays 0
			// until some header passes the CRC check, which drives the restore at the end.
			int sttByte = 0;
			// Field widths for the seven protocol-1 groups, one entry per mask bit. Group 6 has
			// three variable widths filled per record.
			int[][] lengthExt = new int[7][];
			BitArray exts = new BitArray(0);
			//Определяем тип девайса
			if (((Buff.getByte(1) & 0x30) >> 4) == 1)
				protocolNumber = 1;
			else
				protocolNumber = 0;
			// Limits the loop to as many steps as new bytes arrived, even if the buffer holds
			// more.
			int attempts = len;
			byte[][][] exd = new byte[0][][];
			List<byte> SN = new List<byte>();
			// Length field of the first frame: the low nibble of byte 1 is the high part and byte
			// 0 the low part. For example 0x1F, 0x00 gives 31.
			int defLen = ((Buff.getByte(1) & 0x0F) << 8 | Buff.getByte(0) & 255);
			try {
				while (Buff.BuffHaveData() && attempts > 0) {
					attempts--;
					// Re-read every pass because NextByteStartSection moves the buffer start.
					int lenPac = ((Buff.getByte(1) & 0x0F) << 8 | Buff.getByte(0) & 255);
					//Начало нового пакета					
					if(lastnumPaket==0){
						//блок с данными
						int pr1 = ((Buff.getByte(1) & 0x0F) << 8 | Buff.getByte(0) & 255) + 4;                        
                        byte[] dt = null;
						// Reads header, body and CRC: 2 + length + 2 bytes, so pr1 - 2 bytes are
						// covered by the CRC.
						Buff.getPaket(pr1, out dt);
						//получили crc в блоке данных
						int crcIntBlock = ByteConverter.getUshortFromLI(dt, pr1 - 2);
						//сравнили crc полученный и рассчитанный
						if (crcIntBlock != CRC.CRC_16_Modbus(dt, 0, pr1 - 2) || crcIntBlock == 0) {
							// A wrong or zero CRC drops just one byte, so the next pass tries a
							// header at the following offset.
							Buff.NextByteStartSection();
							lenAll++;
							continue;
						}
						//начало блока с данными
						sttByte = lenPac + 4;
					}

					//проверяем блок с данными, получен ли пакет AVL Data Packet
					if (lastnumPaket == 0 && 
						((Buff.getLength() >= 22 && lenPac == 18 && Buff.getByte(0) == 18 && Buff.getByte(1) == 0 && protocolNumber == 0)
						|| (Buff.getLength() >= 23 && lenPac == 19 && Buff.getByte(0) == 19 && (Buff.getByte(1) & 0x03) == 0 && protocolNumber == 1))) {
							// Login frame: the IMEI again comes from offsets 4 to 18.
							IMEI = String.Empty;
						for(int j1=4;j1<=18;j1++) IMEI += Convert.ToChar(Buff.getByte(j1));
						byte[] dt=null;
						// Header plus body without the CRC (20 or 21 bytes); the CRC computed over
						// them is echoed back in the ack.
						Buff.getPaket(lenPac+2, out dt);
						ushort crcack = CRC.CRC_16_Modbus(dt, 0, dt.Length);
						byte[] tt = BitConverter.GetBytes(crcack);
						// Ack layout: 0x01, then the two CRC bytes in BitConverter byte order.
						byte[] ba=new byte[3];
						ba[0]=1;
						ba[1]=tt[0];
						ba[2]=tt[1];
						SendAnswer(ba);
						//чистим в буфере Imei и crc
						Buff.NextByteStartSection(22 + protocolNumber);						
					} else
						//проверяем блок с данными, получен ли пакет AVL Data Packet c 2я блоками
						if ((lenPac == sttByte - 4 && (Buff.getByte(1) & 0x40) > 0) || (int)(lastnumPaket + 1) == (Buff.getByte(1) << 8 | Buff.getByte(0) & 255)) {                //Второй пакет							
							//проверяем crc первого пакета и отсылаем ack если он правильный
						if (lastnumPaket == 0 || lenPac == sttByte - 4) {							
							// Ack for a data frame, again the CRC over the frame minus its own CRC
							// bytes. A later record is accepted at the outer check only when its
							// first two bytes equal lastnumPaket + 1.
							byte[] dt = null;							
							Buff.getPaket(sttByte - 2, out dt);
							ushort cc = CRC.CRC_16_Modbus(dt, 0, dt.Length);
							byte[] mt = BitConverter.GetBytes(cc);
							byte[] ba = new byte[3];
							ba[0] = 1;
							ba[1] = mt[0];
							ba[2] = mt[1];
							SendAnswer(ba);							
						}
						//далее работем с блоком данных
						int ij = 0;
						// ij is the read position inside the record. A continuing record starts
						// with its 2-byte number at offset 0, so ij = 1. A first record reads its
						// number from bytes 7 and 6 (protocol 0) or 6 and 5 (protocol 1).
						if (lastnumPaket != 0) {
							ij = 1;
							lastnumPaket = (uint)Buff.getByte(1) << 8 | Buff.getByte(0) & 255u;
						} else {
							ij = 7;
							lastnumPaket = (uint)Buff.getByte(ij - protocolNumber) << 8 | Buff.getByte(ij - 1 - protocolNumber) & 255u;
						}
						if (protocolNumber == 0) {							
							// Each mask bit adds its field's byte width. These widths must match
							// the bytes Razbor_NaviSet0 steps over. For example xx = 0x03 and xy =
							// 0 give ol = 1 + 4 = 5 and lenPaket = 33.
							if (lastnumPaket == 0 || lenPac == sttByte - 4) { // AVL Data						
								ol = 0;
								ij++;
								xx = Buff.getByte(4);
								xy = Buff.getByte(5);
								if ((xx & 0x01) > 0) ol++;
								if ((xx & 0x02) > 0) ol += 4;
								if ((xx & 0x04) > 0) ol++;
								if ((xx & 0x08) > 0) ol += 2;
								if ((xx & 0x10) > 0) ol += 4;
								if ((xx & 0x20) > 0) ol += 4;
								if ((xx & 0x40) > 0) ol += 4;
								if ((xx & 0x80) > 0) ol += 4;
								if ((xy & 0x01) > 0) ol += 4;
								if ((xy & 0x02) > 0) ol += 4;
								if ((xy & 0x04) > 0) ol += 6;
								if ((xy & 0x08) > 0) ol += 4;
								if ((xy & 0x10) > 0) ol += 4;
								if ((xy & 0x20) > 0) ol += 2;
								if ((xy & 0x40) > 0) ol += 4;
								if ((xy & 0x80) > 0) ol += 8;
								lenPaket = 28+ol;								
							} else { // Data Array								
								ij++;
								lastnumPaket = (uint)Buff.getByte(1) << 8 | Buff.getByte(0) & 255u;
								// A Data Array record has no masks of its own. Its length is 22 +
								// ol, with ol from the frame's first record.
								lenPaket = 22 + protocolNumber + ol;
							}
						} else {
							 //AVL Data Packet с двухблоками
							ol = 0;
							// Only a first record (ij still 7) reads the group mask at offset 4
							// and loads the width tables; a continuing record just moves ij to 2.
							if (ij == 7) {
								xx = Buff.getByte(4);								
								exts = new BitArray(new byte[] { xx });
								lengthExt[0] = new int[] { 0x01, 0x02, 0x02, 0x01, 0x04, 0x02, 0x04, 0x06 };
								lengthExt[1] = new int[] { 0x02, 0x02, 0x02, 0x02, 0x02, 0x02, 0x02, 0x02 };
								lengthExt[2] = new int[] { 0x01, 0x06, 0x02, 0x02, 0x04, 0x02, 0x01, 0x01 };
								lengthExt[3] = new int[] { 0x02, 0x02, 0x02, 0x12, 0x01, 0x01, 0x02, 0x02 };
								lengthExt[4] = new int[] { 0x04, 0x04, 0x04, 0x02, 0x02, 0x02, 0x02, 0x02 };
								lengthExt[5] = new int[] { 0x01, 0x03, 0x04, 0x04, 0x02, 0x1A, 0x04, 0x04 };
								lengthExt[6] = new int[] { 0x01, 0x01, 0x01 };
							}
							else
								ij++;
							// Allocated for every record, so a group or field that is absent stays
							// null for Razbor_NaviSet1.
							exd = new byte[lengthExt.Length][][];							
							for (int i = 0; i < lengthExt.Length; i++) {
								if (exts[i]) {
									exd[i] = new byte[8][];
									ol++;
									// Each present group is preceded by its own field mask byte.
									// With ij = 7 the first mask is read at 14 + 7 + 1 = 22, and
									// its fields start right after it.
									BitArray layer = new BitArray(new byte[] { Buff.getByte(14 + ij + ol) });
									for (int il = 0; il < layer.Count; il++) {
										//Переменная длины
										if (i == 6) {
											// Group 6 widths depend on the byte at the field's
											// position. Field 0 is 1 + 2 per set bit and field 1
											// is 1 + 4 per set bit. For example 0x05 has two bits
											// set, so field 0 is 1 + 4 = 5 bytes.
											if (il == 0) lengthExt[6][0] = 1 + getLengthBytes(Buff.getByte(15 + ij + ol), 0x02);
											if (il == 1) lengthExt[6][1] = 1 + getLengthBytes(Buff.getByte(15 + ij + ol), 0x04);
											// Field 2 is 2 bytes plus a 16-bit length read from
											// its first two bytes.
											if (il == 2) lengthExt[6][2] = 2+ByteConverter.getUshortFromLI(new byte[2] { Buff.getByte(15 + ij + ol), Buff.getByte(16 + ij + ol) }, 0);
										}
										if (layer[il]) {
											// Copies the field's bytes into exd[group][field]. ol
											// then grows by the width, so the next field or group
											// mask is read after it.
											Buff.getPaket(lengthExt[i][il], 15 + ij + ol, out exd[i][il]);											
											ol += lengthExt[i][il];
										}
									}
								}
							}
							// Record end measured from the buffer start, covering the fixed part,
							// the group masks and the fields.
							lenPaket = 15 + ij + ol;
						}
						
						//Начало пакета
						SN.Clear();
						// Parsers check for this marker byte. The record bytes follow it, so
						// Paket[1] is the buffer byte at ij.
						SN.Add(0xAA);
						//AVL Data Packet
						if (protocolNumber == 0) {
							// Protocol 0 copies everything up to the record end. For the 33-byte
							// example with ij = 8, that is 25 bytes after the marker.
							while (ij < lenPaket) {
								SN.Add(Buff.getByte(ij));
								ij++;
							}
						}
						int stpak = ij;
						//AVL Data Packet с двухблоками
						if (protocolNumber == 1) {							
							// Protocol 1 copies only the 15 fixed bytes: status, time, coordinates
							// and speed. Optional fields travel in exd instead.
							while (ij < 15 + stpak) {
								SN.Add(Buff.getByte(ij));
								ij++;
							}
						}
						MTInfo mtInfo;
						if (protocolNumber == 1) {
							mtInfo = Razbor_NaviSet1(SN.ToArray(), exd);
						} else {
							mtInfo = Razbor_NaviSet0(SN.ToArray(), xx, xy);
						}
						// The parsers return null when they catch an error while reading.
						ToDB(mtInfo);
						
						lenAll += lenPaket;						
						// Length field plus the 2 header bytes reached means this was the frame's
						// last record. Adding 2 skips the CRC: for defLen 31 and one 33-byte
						// record, 35 bytes are dropped. Resetting lastnumPaket makes the next pass
						// expect a new header.
						if (defLen == lenAll - 2) {
							lenPaket = lenPaket + 2;							
							lastnumPaket = 0; 
						}
						Buff.NextByteStartSection(lenPaket);
					} else {						
						// Neither a login frame nor a next record here, so one byte is skipped and
						// counted.
						Buff.NextByteStartSection();
						lenAll++;
					}
				}	
			} catch(Exception ex){
                // Any exception inside the loop discards everything buffered, including partial
                // frames.
                ToLog("Ошибка обработки принятых данных", ex);
                Buff.clear();
                return 0;
            }
			// sttByte is still 0 only when no header passed the CRC check. The bytes are then kept
			// whole for the next call, since getPaket may have taken them out.
			if (sttByte == 0) {
				Buff.clear();
				Buff.add(received, 0, received.Length);
			}
			// Returns 0 on every path.
			return 0;
		}		

		/// <summary>
		/// p always points at the last byte consumed. Each optional block either increments p and
		/// reads Paket[p], or reads p + 1 onward and then adds its width, so blocks must stay in
		/// mask-bit order. A missing 0xAA marker yields an MTInfo holding only the IMEI; an
		/// exception yields null.
		/// </summary>
		private MTInfo Razbor_NaviSet0(byte[] Paket, byte mask1, byte mask2) {
			MTInfo mt = new MTInfo();
			mt.IMEI = IMEI;
			try {
				if (Paket.Length > 0 && Paket[0] == 0xAA) {
					//Дата первого пакета 1 байт младш бит, 4 байта дата в сек с01.01.1970 
					uint mtUnixTime = ((uint)Paket[4] << 24 | (uint)Paket[3] << 16 | (uint)Paket[2] << 8 | (uint)Paket[1] & 255);
					DateTime ddt = new DateTime(1970, 1, 1);
					mt.MTDate = ddt.AddSeconds(mtUnixTime);
					
					//координаты мобильного объекта. Широта с учетом знака: значения от -90000000 до +90000000
					double lat = 0;
					// Signed 32-bit little-endian microdegrees. For example 55750000 becomes
					// 55.75.
					lat = (double)((Paket[9] << 24 | Paket[8] << 16 | Paket[7] << 8 | Paket[6] & 255) / (double)1000000);
					mt.addSensor("lat", lat);
					//ДОЛГОТА
					double lon = 0;
					lon = (double)((Paket[13] << 24 | Paket[12] << 16 | Paket[11] << 8 | Paket[10] & 255) / (double)1000000);
					mt.addSensor("lon", lon);
					
					byte counSAT = Paket[5];
					// The count is the low nibble, stored only when the high nibble is zero and
					// the fix is not 0,0.
					if ((Paket[5] >> 4) == 0 && !(lat == 0 && lon == 0))
						mt.addSensor("sat", (double)(counSAT & 0x0F));

					double speed = 0;
					// Units of 0.1: a raw 523 becomes 52.3.
					speed = (double)((Paket[15] << 8 | Paket[14] & 255) * 0.1);
					mt.addSensor("speed", speed);
					//угол
					double Azimuth = 0;
					Azimuth = (double)((Paket[17] << 8 | Paket[16] & 255) * 0.1);
					mt.addSensor("angle", Azimuth);
					//высота
					double Alt = 0;
					Alt = (double)((Paket[19] << 8 | Paket[18] & 255));
					mt.addSensor("alt", Alt);
					//HDOP
					double HDOP = 0;
					HDOP = (double)((Paket[20] * 0.1));
					mt.addSensor("hdop", HDOP);
					// Index of the last fixed byte; optional fields begin at Paket[21].
					int p = 20;
					if ((mask1 & 0x01) > 0) {	// Binary state
						p++;
						byte pr1 = 0;
						pr1 = Paket[p];
						// state1 and state7 are inverted (a set bit gives 0), bb is added only
						// when its bit is set, and bit 0x80 is not read.
						if ((pr1 & 0x01) > 0)
							mt.addSensor("state1", 0);
						else
							mt.addSensor("state1", 1);
						if ((pr1 & 0x02) > 0)
							mt.addSensor("state2", 1);
						else
							mt.addSensor("state2", 0);
						if ((pr1 & 0x04) > 0)
							mt.addSensor("state3", 1);
						else
							mt.addSensor("state3", 0);
						if ((pr1 & 0x08) > 0)
							mt.addSensor("state4", 1);
						else
							mt.addSensor("state4", 0);
						if ((pr1 & 0x10) > 0)
							mt.addSensor("state5", 1);
						else
							mt.addSensor("state5", 0);
						if ((pr1 & 0x20) > 0)
							mt.addSensor("bb", 1);
						if ((pr1 & 0x40) > 0)
							mt.addSensor("state7", 0);
						else
							mt.addSensor("state7", 1);
					}
					if ((mask1 & 0x02) > 0) {	// Power
					//внешнее напряжение, /1000
						double extern_ = 0;	
						// Millivolts as little-endian u16 divided by 1000. For example 12450
						// becomes 12.45.
						extern_ = (double)((Paket[p + 2] << 8 | Paket[p + 1] & 255) / 1000d);
						mt.addSensor("extpwr", extern_);
					//внутреннее напряжение, /1000
						double intrn = 0;
						intrn = (double)((Paket[p + 4] << 8 | Paket[p + 3] & 255) / 1000d);
						mt.addSensor("intpwr", intrn);
						p += 4;
					}
					if ((mask1 & 0x04) > 0) {	//Temperature
						p++;
						//Температура внутри терминала
						byte Temterminal = 0;
						Temterminal = Paket[p];
						// Read as an unsigned byte, so values run from 0 to 255.
						mt.addSensor("temppcb", (double)Temterminal);
					}
					if ((mask1 & 0x08) > 0) {	// Digital Input
						p++;
						byte diygit = 0;
						diygit = Paket[p];
						if ((diygit & 0x01) > 0)
							mt.addSensor("di1", 1);
						else
							mt.addSensor("di1", 0);
						if ((diygit & 0x02) > 0)
							mt.addSensor("di2", 1);
						else
							mt.addSensor("di2", 0);
						if ((diygit & 0x04) > 0)
							mt.addSensor("di3", 1);
						else
							mt.addSensor("di3", 0);
						if ((diygit & 0x08) > 0)
							mt.addSensor("di4", 1);
						else
							mt.addSensor("di4", 0);
						if ((diygit & 0x10) > 0)
							mt.addSensor("di5", 1);
						else
							mt.addSensor("di5", 0);
						if ((diygit & 0x20) > 0)
							mt.addSensor("di6", 1);
						else
							mt.addSensor("di6", 0);
						if ((diygit & 0x40) > 0)
							mt.addSensor("di7", 1);
						else
							mt.addSensor("di7", 0);
						if ((diygit & 0x80) > 0)
							mt.addSensor("di8", 1);
						else
							mt.addSensor("di8", 0);
						// The digital input block is two bytes wide, and this step skips the
						// second byte.
						p++;
					}
					if ((mask1 & 0x10) > 0) {	//Analog Input 1
						double analog1 = 0;
						analog1 = (double)((Paket[p + 2] << 8 | Paket[p + 1] & 255) / 1000d);
						mt.addSensor("ai1", analog1);
						double analog2 = 0;
						analog2 = (double)((Paket[p + 4] << 8 | Paket[p + 3] & 255) / 1000d);
						mt.addSensor("ai2", analog2);
						p += 4;
					}
					if ((mask1 & 0x20) > 0) {
						double analog3 = 0;
						analog3 = (double)((Paket[p + 2] << 8 | Paket[p + 1] & 255) / 1000d);
						mt.addSensor("ai3", analog3);
						double analog4 = 0;
						analog4 = (double)((Paket[p + 4] << 8 | Paket[p + 3] & 255) / 1000d);
						mt.addSensor("ai4", analog4);
						p += 4;
					}
					if ((mask1 & 0x40) > 0) {
						double analog5 = 0;
						analog5 = (double)((Paket[p + 2] << 8 | Paket[p + 1] & 255) / 1000d);
						mt.addSensor("ai5", analog5);
						double analog6 = 0;
						analog6 = (double)((Paket[p + 4] << 8 | Paket[p + 3] & 255) / 1000d);
						mt.addSensor("ai6", analog6);
						p += 4;
					}
					if ((mask1 & 0x80) > 0) {
						double analog7 = 0;
						analog7 = (double)((Paket[p + 2] << 8 | Paket[p + 1] & 255) / 1000d);
						mt.addSensor("ai7", analog7);
						double analog8 = 0;
						analog8 = (double)((Paket[p + 4] << 8 | Paket[p + 3] & 255) / 1000d);
						mt.addSensor("ai8", analog8);
						p += 4;
					}
					if ((mask2 & 0x01) > 0) {	//1wire
						p++;
						//температура 1
						byte wireTemp1 = 0;
						wireTemp1 = Paket[p];
						mt.addSensor("therm1", (double)wireTemp1);
						p++;
						//температура 2
						byte wireTemp2 = 0;
						wireTemp2 = Paket[p];
						mt.addSensor("therm2", (double)wireTemp2);
						p++;
						//температура 3
						byte wireTemp3 = 0;
						wireTemp3 = Paket[p];
						mt.addSensor("therm3", (double)wireTemp3);
						p++;
						//температура 4
						byte wireTemp4 = 0;
						wireTemp4 = Paket[p];
						mt.addSensor("therm4", (double)wireTemp4);
					}
					if ((mask2 & 0x02) > 0) {
						p++;
						//температура 5
						byte wireTemp5 = 0;
						wireTemp5 = Paket[p];
						mt.addSensor("therm5", (double)wireTemp5);
						p++;
						//температура 6
						byte wireTemp6 = 0;
						wireTemp6 = Paket[p];
						mt.addSensor("therm6", (double)wireTemp6);
						p++;
						//температура 7
						byte wireTemp7 = 0;
						wireTemp7 = Paket[p];
						mt.addSensor("therm7", (double)wireTemp7);
						p++;
						//температура 8
						byte wireTemp8 = 0;
						wireTemp8 = Paket[p];
						mt.addSensor("therm8", (double)wireTemp8);
					}
					if ((mask2 & 0x04) > 0) {	//RFID
						// Six little-endian bytes; p is then advanced by 6 to match.
						ulong rfid = (ulong)Paket[p + 6] << 40 | (ulong)Paket[p + 5] << 32 | (ulong)Paket[p + 4] << 24 | (ulong)Paket[p + 3] << 16 | (ulong)Paket[p + 2] << 8 | Paket[p + 1];
						mt.addSensor("rfid", (double)rfid);
						p += 6;
					}
					if ((mask2 & 0x08) > 0) {	//Frequency
						//Частота с LLS 1 и 2, Гц
						double freq1 = (double)(Paket[p + 2] << 8 | Paket[p + 1] & 255);
						mt.addSensor("freq1", freq1);
						mt.addSensor("cnt1", freq1);
						double freq2 = (double)(Paket[p + 4] << 8 | Paket[p + 3] & 255);
						mt.addSensor("freq2", freq2);
						mt.addSensor("cnt2", freq2);
						p += 4;
					}
					if ((mask2 & 0x10) > 0) {	//LLS
						//5.1.	u16 Значение топливоуровнемера с LSS 1. 
						double lls1 = (double)(Paket[p + 2] << 8 | Paket[p + 1] & 255);
						mt.addSensor("lls1", lls1);
						//5.2.	u16 Значение топливоуровнемера с LSS 2. 
						double lls2 = (double)(Paket[p + 4] << 8 | Paket[p + 3] & 255);
						mt.addSensor("lls2", lls2);
						p += 4;
					}
					if ((mask2 & 0x20) > 0) {	//LLS temperature
						//5.3.	u8 Температура LSS 1. 
						p++;
						byte lls1Tm = 0;
						lls1Tm = Paket[p];
						mt.addSensor("thermlls1", (double)lls1Tm);
						//5.4.	u8 Температура LSS 2.
						p++;
						byte lls2Tm = 0;
						lls2Tm = Paket[p];
						mt.addSensor("thermlls2", (double)lls2Tm);
					}
					if ((mask2 & 0x40) > 0) {	//FMS Standard
						//6.1.	u8 Уровень топлива по FMS /0.4
						p++;
						byte fuelLvl = 0;
						fuelLvl = Paket[p];
						mt.addSensor("can_tank", (double)(fuelLvl * 0.4));
						//6.2.	u16 Обороты двигателя (RPM)
						double engSpeed = (double)(Paket[p + 2] << 8 | Paket[p + 1] & 255);
						mt.addSensor("can_rpm", engSpeed);
						p += 3;
						//6.3.	u8 Температура охлаждающей жидкости двигателя
						byte coolTmp = 0;
						coolTmp = Paket[p];
						mt.addSensor("can_eng_temp", (double)coolTmp);
					}
					if ((mask2 & 0x80) > 0) {	//Driven distance
						//6.4.	u32 Полный пробег ТС
						uint MIL = (uint)(Paket[p + 4] << 24 | Paket[p + 3] << 16 | Paket[p + 2] << 8 | Paket[p + 1] & 255);
						// Raw total distance halved; the speedometer value below is scaled by
						// 0.005, so a raw 2000 becomes 10.
						mt.addSensor("can_drt", (double)MIL / 2);
						p += 4;
						//6.5.	u32 Пробег по спидометру
						uint odometr = (uint)(Paket[p + 4] << 24 | Paket[p + 3] << 16 | Paket[p + 2] << 8 | Paket[p + 1] & 255);
						mt.addSensor("can_dist", (double)odometr * 0.005);
						p += 4;
					}
					// Also drops the satellite count when only latitude is zero.
					if (mt.getSensorValue("lat") == (double)0)
						mt.delSensVal("sat");
					return mt;
				}
				return mt;
			} catch (Exception e) {
				ToLog("Ошибка Razbor_NaviSet0", e);
				return null;
			}
		}

		/// <summary>
		/// The fixed part is in Paket after the 0xAA marker: status byte 1, time 2 to 5, latitude 6
		/// to 9, longitude 10 to 13 and speed 14 to 15. Optional values come from
		/// ext[group][field], where null marks an absent group or field. Error handling and return
		/// values match Razbor_NaviSet0.
		/// </summary>
		private MTInfo Razbor_NaviSet1(byte[] Paket, byte[][][] ext) {
			MTInfo mt = new MTInfo();
			mt.IMEI = IMEI;
			try {
				if (Paket.Length > 0 && Paket[0] == 0xAA) {
					uint mtUnixTime = ((uint)Paket[5] << 24 | (uint)Paket[4] << 16 | (uint)Paket[3] << 8 | (uint)Paket[2] & 255);
					DateTime ddt = new DateTime(1970, 1, 1);
					mt.MTDate = ddt.AddSeconds(mtUnixTime);
					
					double lat = (double)((Paket[9] << 24 | Paket[8] << 16 | Paket[7] << 8 | Paket[6] & 255) / (double)1000000);
					mt.addSensor("lat", lat);
					
					double lon = (double)((Paket[13] << 24 | Paket[12] << 16 | Paket[11] << 8 | Paket[10] & 255) / (double)1000000);
					mt.addSensor("lon", lon);
					
					mt.addSensor("speed", (double)((Paket[15] << 8 | Paket[14] & 255) * 0.1));
					
					byte pr1 = Paket[1];
					if ((pr1 & 0x01) > 0)
						mt.addSensor("state1", 0);
					else
						mt.addSensor("state1", 1);
					if ((pr1 & 0x02) > 0)
						mt.addSensor("state2", 1);
					else
						mt.addSensor("state2", 0);
					if ((pr1 & 0x04) > 0)
						mt.addSensor("state3", 1);
					else
						mt.addSensor("state3", 0);
					if ((pr1 & 0x08) > 0)
						mt.addSensor("state4", 1);
					else
						mt.addSensor("state4", 0);
					if ((pr1 & 0x10) > 0)
						mt.addSensor("state5", 1);
					else
						mt.addSensor("state5", 0);
					if ((pr1 & 0x20) > 0)
						mt.addSensor("bb", 1);
					if ((pr1 & 0x40) > 0)
						mt.addSensor("state7", 0);
					else
						mt.addSensor("state7", 1);
					// Group 0 widths are 1, 2, 2, 1, 4, 2, 4 and 6 bytes, following lengthExt[0];
					// field 7 is not read.
					if (ext[0] != null) {
						if (ext[0][0] != null)
							if ((ext[0][0][0] >> 4) == 0 && !(lat == 0 && lon == 0))
								mt.addSensor("sat", (double)(ext[0][0][0] & 0x0F));
						if (ext[0][1] != null)
							mt.addSensor("angle", (double)((ext[0][1][1] << 8 | ext[0][1][0] & 255) * 0.1));
						if (ext[0][2] != null)
							mt.addSensor("alt", (double)(ext[0][2][1] << 8 | ext[0][2][0] & 255));
						if (ext[0][3] != null)
							mt.addSensor("hdop", (double)(ext[0][3][0] * 0.1));
						if (ext[0][4] != null) {
							mt.addSensor("extpwr", (double)((ext[0][4][1] << 8 | ext[0][4][0] & 255) / 1000d));
							mt.addSensor("intpwr", (double)((ext[0][4][3] << 8 | ext[0][4][2] & 255) / 1000d));
						}
						if (ext[0][5] != null) {
							// Byte 0 bits give di1 to di8 and byte 1 bits give do1 to do8, least
							// significant bit first.
							for (int i = 0; i < 8; i++) mt.addSensor("di" + (i + 1), (double)(ext[0][5][0] >> i & 1));
							for (int i = 0; i < 8; i++) mt.addSensor("do"+(i+1), (double)(ext[0][5][1] >> i & 1));
						}
						if (ext[0][6] != null) {
							mt.addSensor("dist", (double)(ext[0][6][3] << 24 | ext[0][6][2] << 16 | ext[0][6][1] << 8 | ext[0][6][0] & 255));
						}
					}
					if (ext[1] != null) {
						// Up to eight 2-byte inputs, named ai1 to ai8 by field index and scaled by
						// 1/1000.
						for (int i = 0; i < ext[1].Length; i++)
							if (ext[1][i] != null)
								mt.addSensor("ai" + (i + 1), (double)((ext[1][i][1] << 8 | ext[1][i][0] & 255) / 1000d));
					}
					if (ext[2] != null) {
						if (ext[2][0] != null)
							mt.addSensor("temppcb", ext[2][0][0]);
						if (ext[2][1] != null)
							mt.addSensor("rfid", (double)((ulong)ext[2][1][5] << 40 | (ulong)ext[2][1][4] << 32 | (ulong)ext[2][1][3] << 24 | (ulong)ext[2][1][2] << 16 | (ulong)ext[2][1][1] << 8 | ext[2][1][0]));
						if (ext[2][2] != null) {
							mt.addSensor("therm1", ext[2][2][0]);
							mt.addSensor("therm2", ext[2][2][1]);
						}
						if (ext[2][3] != null) {
							mt.addSensor("therm3", ext[2][3][0]);
							mt.addSensor("therm4", ext[2][3][1]);
						}
						if (ext[2][4] != null) {
							mt.addSensor("therm5", ext[2][4][0]);
							mt.addSensor("therm6", ext[2][4][1]);
							mt.addSensor("therm7", ext[2][4][2]);
							mt.addSensor("therm8", ext[2][4][3]);
						}
						if (ext[2][5] != null)
							mt.addSensor("can_mh", (double)(short)(ext[2][5][1] << 8 | ext[2][5][0] & 255));
					}
					if (ext[3] != null) {
						if (ext[3][0] != null)
							mt.addSensor("lls1", (double)(ext[3][0][1] << 8 | ext[3][0][0] & 255));
						if (ext[3][1] != null)
							mt.addSensor("lls2", (double)(ext[3][1][1] << 8 | ext[3][1][0] & 255));

						// Fields 2 and 3 of group 3 are not read.
						if (ext[3][4] != null)
							mt.addSensor("thermlls1", ext[3][4][0]);
						if (ext[3][5] != null)
							mt.addSensor("thermlls2", ext[3][5][0]);
						if (ext[3][6] != null) {
							mt.addSensor("freq1", (double)(ext[3][6][1] << 8 | ext[3][6][0] & 255));
							mt.addSensor("cnt1", (double)(ext[3][6][1] << 8 | ext[3][6][0] & 255));
						}
						if (ext[3][7] != null) {
							mt.addSensor("freq2", (double)(ext[3][7][1] << 8 | ext[3][7][0] & 255));
							mt.addSensor("cnt2", (double)(ext[3][7][1] << 8 | ext[3][7][0] & 255));
						}
					}
					if (ext[4] != null) {
						if (ext[4][0] != null) {
							// One 4-byte field holds fuel level, RPM and coolant temperature, in
							// that order.
							mt.addSensor("can_tank", (double)(ext[4][0][0] * 0.4));
							mt.addSensor("can_rpm", (double)(ext[4][0][2] << 8 | ext[4][0][1] & 255));
							mt.addSensor("can_eng_temp", (double)ext[4][0][3]);
						}
						if (ext[4][1] != null)
							mt.addSensor("can_drt", (double)((uint)(ext[4][1][3] << 24 | ext[4][1][2] << 16 | ext[4][1][1] << 8 | ext[4][1][0] & 255) * 0.5));
						if (ext[4][2] != null)
							mt.addSensor("can_dist", (double)((uint)(ext[4][2][3] << 24 | ext[4][2][2] << 16 | ext[4][2][1] << 8 | ext[4][2][0] & 255) * 0.001));
						if (ext[4][3] != null)
							mt.addSensor("can_weight1", (double)(ext[4][3][1] << 8 | ext[4][3][0] & 255));
						if (ext[4][4] != null)
							mt.addSensor("can_weight2", (double)(ext[4][4][1] << 8 | ext[4][4][0] & 255));
						if (ext[4][5] != null)
							mt.addSensor("can_weight3", (double)(ext[4][5][1] << 8 | ext[4][5][0] & 255));
						if (ext[4][6] != null)
							mt.addSensor("can_weight4", (double)(ext[4][6][1] << 8 | ext[4][6][0] & 255));
						if (ext[4][7] != null)
							mt.addSensor("can_weight5", (double)(ext[4][7][1] << 8 | ext[4][7][0] & 255));
					}
					// Only field 0 of group 5 is read, and group 6 is not read here.
					if (ext[5] != null) {
						if (ext[5][0] != null)
							mt.addSensor("can_speed", (double)ext[5][0][0]);
					}
					if (mt.getSensorValue("lat") == (double)0)
						mt.delSensVal("sat");
					return mt;
				}
				return mt;
			} catch (Exception e) {
				ToLog("Ошибка Razbor_NaviSet1", e);
				return null;
			}
		}

		/// <summary>
		/// Counts the set bits of b and multiplies by k. For example 0x05 with k = 2 gives 4.
		/// </summary>
		public int getLengthBytes(byte b, int k) {
			BitArray er = new BitArray(new byte[] { b });
			int l = 0;
			for (int i = 0; i < er.Count; i++)
				if (er[i]) l++;
			return l * k;
		}

		/// <summary>
		/// Only messages starting with "COM3 " are handled; others return true without sending. The
		/// frame is 0x02, 0x04, four bytes from a dot-separated value, a 16-bit time low byte
		/// first, then the CRC low byte first.
		/// </summary>
		public override bool SendCommand(Tmsg command) {
			if (!String.IsNullOrEmpty(command.Message) && command.Message.StartsWith("COM3 ")) {
				string[] com = command.Message.Split(new char[] { ',' });
				string sendcommand = "";
				string resetime = "";
				if (com.Length < 2) {
					KomSended(command);
					return false;
				}
				// With three comma parts the second is the dotted value and the third the time.
				// Otherwise the dotted value is the text after the space in the first part, and
				// the time is the second part.
				if (com.Length == 3) {
					sendcommand = com[1];
					resetime = com[2];
				}
				else {
					sendcommand = com[0];
					if (sendcommand.Contains(" ")) sendcommand = sendcommand.Split(new char[] { ' ' })[1];
					resetime = com[1];
				}
				if (!sendcommand.Contains(".")) {
					KomSended(command);
					return false;
				}
				byte[] sendBytes = new byte[10];
				sendBytes[0] = 0x02;
				sendBytes[1] = 0x04;
				com = sendcommand.Split(new char[] { '.' });
				ushort time;
				// Any part that fails to parse reports the command as done via KomSended and
				// returns false without sending.
				if (com.Length < 4 || !byte.TryParse(com[0], out sendBytes[2]) || !byte.TryParse(com[1], out sendBytes[3])
					|| !byte.TryParse(com[2], out sendBytes[4]) || !byte.TryParse(com[3], out sendBytes[5]) || !ushort.TryParse(resetime, out time)) {
					KomSended(command);
					return false;
				}
				// For example a time of 300 (0x012C) is sent as 0x2C, then 0x01.
				sendBytes[6] = (byte)(time & 255);
				sendBytes[7] = (byte)(time >> 8);
				// The CRC covers the first 8 bytes and fills the last two.
				int crc = CRC.CRC_16_Modbus(sendBytes, 0, sendBytes.Length - 2);
				sendBytes[sendBytes.Length - 2] = (byte)(crc & 255);
				sendBytes[sendBytes.Length - 1] = (byte)(crc >> 8);
				SendAnswer(sendBytes);
				KomSended(command);
			}
			return true;
		}
	}
}
