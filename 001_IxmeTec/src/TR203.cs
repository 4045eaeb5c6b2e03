/*
 * Handles a comma-separated ASCII tracker protocol whose packets begin with a "GS" header and a
 * type letter and end with '!'. checkProtocol finds the first header in a raw block and takes the
 * ID from it. ProcessData appends each block to the inherited Buff and cuts complete packets off
 * its front. Each packet becomes an MTInfo through Razbor_Tr203 and then goes to ToDB, and a
 * packet carrying a positive "act" value also gets a fixed reply.
 */
using System;
using System.Text;
using System.Collections;

namespace IxmeTec
{
    public class TR203 : Tworker
    {
        System.Globalization.CultureInfo cult = new System.Globalization.CultureInfo("ru-RU");

        public TR203()
        {
            Name = "TR-203";
            // With ru-RU's own comma separator, dot-decimal fields such as 12.5 would fail to
            // parse.
            cult.NumberFormat.NumberDecimalSeparator = ".";
            CanChangeProto = true;
        }
        public override Tworker getNew()
        {
            return new TR203();
        }
        public override bool checkProtocol(Byte[] data, int len, out string _IMEI)
        {
            _IMEI = "";
            int i = 0, ch = 0;
            while (i < len)
            {
                ch++;

                // A packet starts with the ASCII bytes "GS" followed by 'i' (info) or 'r' (data);
                // at least 19 bytes must be present from that point.
                if ((i + 18 < len) && (data[i] == 0x47) && (data[i + 1] == 0x53) && ((data[i + 2] == 0x69) || (data[i + 2] == 0x72)))
                {
                    // Offsets 4 to 18 cover 15 characters and commas are dropped, so the result is
                    // exactly the ID only when the ID has 15 characters.
                    for (int j = 4; j <= 18; j++)
                        if (Convert.ToChar(data[i + j]) != ',')
                            _IMEI += Convert.ToChar(data[i + j]).ToString();

                    return true;
                }
                i++;
                if (ch > len) i = len;
            }
            return false;
        }
        /// <summary>
        /// Returns 0 on every path. Received bytes stay in Buff, so a packet split across blocks is
        /// completed on a later call.
        /// </summary>
        public override int ProcessData(Byte[] data, int len)
        {
            Buff.add(data, 0, len);
            // i starts at len and drops by one per pass, which caps this call at len passes
            // however the buffer moves.
            int i = len;
            try
            {
                while (Buff.BuffHaveData() && i > 0)
                {
                    i--;
                    // Needs more than 16 buffered bytes and a header at the buffer start;
                    // otherwise the no-argument NextByteStartSection() is called before the next
                    // pass.
                    if ((Buff.getLength() > 16) && (Buff.getByte(0) == 0x47) && (Buff.getByte(1) == 0x53) && ((Buff.getByte(2) == 0x69) || (Buff.getByte(2) == 0x72)))
                    {
                        string paket = "";
                        int i2 = 0;
                        StringBuilder str = new StringBuilder();
                        // Collects characters up to, but not including, the first '!'.
                        while ((i2 < Buff.getLength()) && (Convert.ToChar(Buff.getByte(i2)) != '!'))
                        {
                            str.Append(Convert.ToChar(Buff.getByte(i2++)));
                        }
                        paket = str.ToString();
                        // If no '!' has arrived yet, the packet is incomplete. The method returns
                        // without calling NextByteStartSection and leaves the bytes in Buff for
                        // the next call.
                        if (Convert.ToChar(Buff.getByte(i2)) != '!') return 0;

                        // A null result from Razbor_Tr203 still goes to ToDB; the reply check
                        // below skips it.
                        MTInfo tp = Razbor_Tr203(paket);
                        ToDB(tp);

                        if (tp != null)
                        {
                            foreach (DictionaryEntry sensor in tp.Sensors)
                            {
                                if (sensor.Key.ToString() == "act")
                                {
                                    if ((double)sensor.Value > 0)
                                    {
                                        // Any positive "act" sensor triggers this fixed reply. It
                                        // is built with the worker's IMEI, not the packet's S[1],
                                        // and each char becomes one byte.
                                        string s = "GSC," + IMEI + ",Ni*QQ!";
                                        byte[] sb = new byte[s.Length];
                                        for (int ib = 0; ib < s.Length; ib++) sb[ib] = Convert.ToByte(s[ib]);
                                        SendAnswer(sb);
                                    }
                                }
                            }
                        }
                        // Called with the index of '!' once the packet has been handled.
                        Buff.NextByteStartSection(i2);
                    }
                    else Buff.NextByteStartSection();
                }
            }
            catch (Exception ex)
            {
                ToLog("Ошибка обработки принятых данных", ex);
                // Any exception discards all buffered bytes, including a partial packet.
                Buff.clear();
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Splits a packet at commas and fills an MTInfo by field position; the third character of
        /// S[0] picks the kind and S[1] is the ID. sos starts at 0 so that every returned packet
        /// has it. A missing field or a malformed number outside the guarded sub-blocks logs the
        /// error and returns null.
        /// </summary>
        MTInfo Razbor_Tr203(String Paket)
        {
            MTInfo paket = new MTInfo();
            paket.SRVDate = DateTime.Now.ToUniversalTime();
            paket.addSensor("sos", 0);
            try
            {
                String[] S;
                S = Paket.Split(new char[] { ',' });//raspilivaetsa v stroke sootvetstvenno protokoly
                paket.IMEI = S[1];

                if (S[0][2] == 'r') //сообщения с data
                {
                    int vl = 0;
                    if (int.TryParse(S[2], out vl)) paket.addSensor("state", vl);//состояние

                    // S[4] is an event mask. A positive odd value gives act 4 and sos 1, a
                    // positive even value gives act 1, and zero or an unparsable value adds no
                    // act.
                    if (int.TryParse(S[4], out vl)) if(vl > 0) { if ((vl & 1) == 1) { paket.addSensor("act", 4); paket.addSensor("sos", 1); } else paket.addSensor("act", 1); }//событие

                    bool kanu = false;//те или нет данные с Навигацией
                    // Satellites are taken from S[14] only when S[6] is exactly "3".
                    if (S[6] == "3") kanu = true; else kanu = false;

                    try
                    {
                        String st = "";
                        // Date ddmmyy and time hhmmss are joined, so 150324 and 093015 give
                        // 15.03.24 09:30:15. A day of 00 leaves MTDate unset, and a malformed date
                        // drops the whole packet.
                        st = S[7].Substring(0, 2) + "." + S[7].Substring(2, 2) + "." + S[7].Substring(4, 2) + " " + S[8].Substring(0, 2) + ":" + S[8].Substring(2, 2) + ":" + S[8].Substring(4, 2);
                        if (int.Parse(st.Substring(0, 2)) > 0) paket.MTDate = DateTime.Parse(st, cult);//data
                    }
                    catch
                    {
                        return null;
                    }

                    double ld;
                    // Longitude such as E03730.1234 has degrees in characters 1-3, whole minutes
                    // in 4-5 and the minute fraction in 7-10, rejoined with the current culture's
                    // separator: 37 + 30.1234/60 = 37.502057. A leading W makes it negative.
                    if (S[9].Length > 2) ld = int.Parse(S[9].Substring(1, 3)) + double.Parse(S[9].Substring(4, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + S[9].Substring(7, 4)) / 60;
                    else ld = 0;
                    if (S[9][0] == 'W') ld *= -1;
                    paket.addSensor("lon", ld);//долгота

                    double la;
                    // Latitude has two degree digits: N5545.6789 gives 55 + 45.6789/60 =
                    // 55.761315. A leading S makes it negative.
                    if (S[10].Length > 2) la = int.Parse(S[10].Substring(1, 2)) + double.Parse(S[10].Substring(3, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + S[10].Substring(6, 4)) / 60;
                    else la = 0;
                    if (S[10][0] == 'S') la *= -1;
                    paket.addSensor("lat", la);//широта

                    //alt
                    if (S[11].Length > 0) paket.addSensor("alt", double.Parse(S[11], cult.NumberFormat));
                    else paket.addSensor("alt", 0);//высота
                    //spd
                    if (S[12].Length > 0) paket.addSensor("speed", double.Parse(S[12], cult.NumberFormat) * 1.852);
                    else paket.addSensor("speed", 0);//скорость
                    
                    //angle
                    if (S[13].Length > 0) paket.addSensor("angle", double.Parse(S[13], cult.NumberFormat)); else paket.addSensor("angle", 0);//курс

                    //nsat
                    if (kanu)
                    {
                        // Byte.Parse accepts only 0 to 255; a larger or non-numeric value throws
                        // and drops the packet.
                        if (S[14].Length > 0) paket.addSensor("sat", Byte.Parse(S[14]));//кол-во спутников
                        else paket.addSensor("sat", 0);
                    }
                    else paket.addSensor("sat", 0);

                    //hdop
                    if (S[15].Length > 0) paket.addSensor("hdop", double.Parse(S[15], cult.NumberFormat));//учитываемая достоверность

                    //battery
                    if (S[16].Contains("*"))
                    {
                        // With a '*' in S[16], only the text before it is the battery value and
                        // the cell fields are not read.
                        String[] S_p = S[16].Split(new char[] { '*' });
                        if (S_p[0].Length > 0) RazborBat(paket, S_p[0]);
                    }
                    else
                    {
                        if (S[16].Length > 0) RazborBat(paket, S[16]);

                        if (S.Length >= 21)
                        {//MCC[17],MNC[18],Cell[19],LAC[20]
                            try
                            {
                                 // MCC and MNC are decimal, while Cell and LAC are hexadecimal;
                                 // 250, 1, 1A2B, 3C give cellid "250,1,6699,60". Any parse error
                                 // here only leaves out cellid.
                                 int MCC = int.Parse(S[17]);
                                 int MNC = int.Parse(S[18]);
                                 int Cell = Convert.ToInt32(S[19], 16);
                                 int LAC = 0;
                                if (S[20].Contains("*"))
                                {
                                    String[] S_p = S[20].Split(new char[] { '*' });
                                    if (S_p[0].Length > 0) LAC = Convert.ToInt32(S_p[0], 16);
                                }
                                else LAC = Convert.ToInt32(S[20], 16);

                                // cellid is left out only when MCC, MNC and Cell are all at most 0
                                // and LAC is not positive.
                                if (!((MCC <= 0) && (MNC <= 0) && (Cell <= 0)) || (LAC > 0))
                                {
                                    String cid = String.Format("{0},{1},{2},{3}", MCC, MNC, Cell, LAC);
                                    paket.addSensor("cellid", cid);
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                }
                // Info packets add nothing beyond the ID, SRVDate and sos.
                if (S[0][2] == 'i')//сообщения Info
                {

                }
            }
            catch (Exception ex)
            {
                ToLog("razbor_tr203 error", ex);
                return null;
            }
            return paket;
        }

        /// <summary>
        /// Adds bat from a dot-decimal string. A value that fails to parse is skipped and the rest
        /// of the packet is unaffected.
        /// </summary>
        void RazborBat(MTInfo paket, String sb)
        {
            try
            {
                paket.addSensor("bat", double.Parse(sb, cult.NumberFormat));
            }
            catch
            {
            }
        }
    }
}
