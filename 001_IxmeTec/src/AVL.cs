/*
 * Parses a text protocol whose records start with two bytes of 36, have byte 124 at offset 19 and
 * end at '\r'. checkProtocol finds such a header in a first chunk and takes its IMEI. ProcessData
 * appends incoming bytes to Buff, cuts out each complete record and hands the MTInfo built by
 * Razbor_AVL to ToDB. Razbor_AVL splits a record on '|', splits the second field on ',' and maps
 * fixed positions to named sensors.
 */
using System;
using System.Text;
using FM;
using System.Globalization;

namespace IxmeTec
{
    public class AVL : Tworker    {

        /// <summary>
        /// ru-RU culture with its decimal separator set to '.' in the constructor. DateTime.Parse
        /// then reads the built date day first, and numeric fields written with a point still
        /// parse.
        /// </summary>
        CultureInfo cult = new CultureInfo("ru-RU");
        public AVL() 
        {
            Name = "AVL";
            cult.NumberFormat.NumberDecimalSeparator = ".";
        }


        public override Tworker getNew()
        {
            return new AVL(); 
        }

        /// <summary>
        /// Tries every start offset cnt, and a header needs at least 21 bytes from cnt. On the
        /// first match the 15 bytes at offsets 4 to 18 become _IMEI and the method returns true.
        /// With no match _IMEI stays empty and it returns false.
        /// </summary>
        public override bool checkProtocol(byte[] data, int len,out string _IMEI) 
        {
            _IMEI =""; 

            int cnt = 0;
            int l = 0;
            while (cnt < len)
            {
                l++;
                if (cnt + 20 < len)
                {
                    if (data[cnt] == 36 && data[cnt + 1] == 36 && data[cnt + 19] == 124)
                    {
                        for (int i = 4; i <= 18; i++)
                        {
                            _IMEI += Convert.ToChar(data[cnt + i]);                            
                        }
                        return true; 
                    }
                }
                cnt++;
                if (l > len)
                    cnt = len;


            }

            return false; 
        }

        public override int ProcessData(byte[] data, int len)
        {
            Buff.add (data, 0, len);

            // Caps the loop at one pass per byte just received, so a call always ends; whatever is
            // left stays in Buff for the next call.
            int trycnt = len;
            try
            {
                while (Buff.BuffHaveData () && trycnt > 0)
                {
                    trycnt--;
                    if (Buff.getLength () > 20)
                    {
                        if (Buff.getByte (0) == 36 && Buff.getByte (1) == 36 && Buff.getByte (19) == 124)
                        {
                            string str = "";
                            int j = 0;
                            StringBuilder sb = new StringBuilder();
                            // Collects characters up to, but not including, the '\r' that ends a
                            // record.
                            while (j < Buff.getLength() && Convert.ToChar(Buff.getByte(j)) != '\r')
                            {
                                sb.Append(Convert.ToChar(Buff.getByte(j ++)));
                            }                   
                            str = sb.ToString();                                     
                            // Only a record whose '\r' has arrived is parsed, and j + 1 moves past
                            // that '\r'. A record still missing its end makes the method return
                            // and wait for more data.
                            if (Convert.ToChar(Buff.getByte(j)) == '\r')
                            {
                                MTInfo info = Razbor_AVL(str);
                                ToDB(info);
                                Buff.NextByteStartSection(j+1);
                            }
                            else return 0;
                        }
                        else
                            Buff.NextByteStartSection();
                    }
                    else
                        Buff.NextByteStartSection();
                }
            }
            catch (Exception ex)
            {
                this.ToLog("Ошибка обработки принятых данных", ex);
                // Any exception empties the buffer, so the next call starts fresh instead of
                // failing again on the same bytes.
                Buff.clear();
                return 0;
            }
            return 0;
        }
        
        /// <summary>
        /// The whole body sits in one try block, so any missing or malformed field logs the error
        /// and returns null.
        /// </summary>
        MTInfo Razbor_AVL(string Paket)
        { 
            MTInfo rez = new MTInfo();
            rez.SRVDate = DateTime.Now.ToUniversalTime();
            try
            {                
                string[] sVals = Paket.Split('|');
                // The first field without its first four characters is the IMEI, and the first two
                // characters of the second field are read as a hex byte.
                rez.IMEI = sVals[0].Substring(4);
                rez.addSensor("act", Convert.ToByte(sVals[1].Substring(0, 2), 16));
                
                string[] loc = sVals[1].Substring(2).Split(',');

                // Fix status "A" reports 5 satellites and anything else 0; a failed date parse
                // below also adds a sat value of 0.
                if (loc[2] == "A")                
                    rez.addSensor("sat", 5);
                else
                    rez.addSensor("sat", 0);

                try
                {
                    string dt = "";
                    // The date comes from loc[9] and the time from loc[1], each made of two-digit
                    // groups, joined as dd.mm.yy hh:mm:ss. A day group of 00 leaves MTDate unset.
                    dt = loc[9].Substring(0, 2) + "." + loc[9].Substring(2, 2) + "." + loc[9].Substring(4, 2) + " "
                        + loc[1].Substring(0, 2) + ":" + loc[1].Substring(2, 2) + ":" + loc[1].Substring(4, 2);
                    if (int.Parse(dt.Substring(0, 2)) > 0)
                        rez.MTDate = DateTime.Parse(dt, cult);
                }
                catch
                {
                    rez.addSensor("sat", 0);
                }
                int znak = 1;
                if (loc[6] == "W")
                    znak = -1;
                // Degrees then decimal minutes: for "03723.1234" this gives 37 + 23.1234/60 ≈
                // 37.3854, and "W" negates it. The minutes string uses the current culture's
                // separator so that double.Parse reads it under any locale.
                if (loc[5].Length > 2)
                    rez.addSensor("lon", znak * (Int32.Parse(loc[5].Substring(0, 3)) + double.Parse(loc[5].Substring(3, 2) + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + loc[5].Substring(6, 4)) / 60.0f));
                else
                    rez.addSensor("lon", 0);
                znak = 1;
                if (loc[4] == "S")                
                    znak = -1;                
                // Latitude has two degree digits: "5545.6789" gives 55 + 45.6789/60 ≈ 55.7613, and
                // "S" negates it.
                if (loc[3].Length > 2)
                    rez.addSensor("lat", znak * (Int32.Parse(loc[3].Substring(0, 2)) + double.Parse(loc[3].Substring(2, 2) + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + loc[3].Substring(5, 4)) / 60.0f));
                else
                    rez.addSensor("lat", 0);
                // Multiplying by 1.852 converts knots to km/h, so 10 becomes 18.52.
                if (loc[7].Length > 0)
                    rez.addSensor("speed", double.Parse(loc[7], cult.NumberFormat) * 1.852);
                else                    
                    rez.addSensor("speed", 0);
                if (loc[8].Length > 0)
                    rez.addSensor("angle", double.Parse(loc[8], cult.NumberFormat));
                else
                    rez.addSensor("angle", 0);
                //sats
                if (sVals[3].Length>0)
                    rez.addSensor("hdop", double.Parse(sVals[3], cult.NumberFormat));
                //dio
                if (sVals[5][0]=='0') rez.addSensor("sos",1); else rez.addSensor("sos",0);
                // As with sos, each of the first twelve characters of field 5 is an inverted flag:
                // '0' gives 1 and any other character gives 0.
                if (sVals[5][1] == '0') rez.addSensor("di5", 1); else rez.addSensor("di5", 0);
                if (sVals[5][2] == '0') rez.addSensor("di6", 1); else rez.addSensor("di6", 0);
                if (sVals[5][3] == '0') rez.addSensor("di7", 1); else rez.addSensor("di7", 0);
                if (sVals[5][4] == '0') rez.addSensor("di1", 1); else rez.addSensor("di1", 0);
                if (sVals[5][5] == '0') rez.addSensor("di2", 1); else rez.addSensor("di2", 0);
                if (sVals[5][6] == '0') rez.addSensor("di3", 1); else rez.addSensor("di3", 0);
                if (sVals[5][7] == '0') rez.addSensor("di4", 1); else rez.addSensor("di4", 0);

                if (sVals[5][8] == '0') rez.addSensor("do1", 1); else rez.addSensor("do1", 0);
                if (sVals[5][9] == '0') rez.addSensor("do2", 1); else rez.addSensor("do2", 0);
                if (sVals[5][10] == '0') rez.addSensor("do3", 1); else rez.addSensor("do3", 0);
                if (sVals[5][11] == '0') rez.addSensor("do4", 1); else rez.addSensor("do4", 0);

                //external power
                if (sVals[7].Length==8)
                {
                    // Characters 1–3 and 4–7 are hundredths, so "04201234" gives intpwr 4.20 and
                    // extpwr 12.34. Character 0 is not read.
                    rez.addSensor("intpwr", double.Parse(sVals[7].Substring(1,3), cult.NumberFormat)/100);
                    rez.addSensor("extpwr", double.Parse(sVals[7].Substring(4, 4), cult.NumberFormat)/100);
                }
                //External analog inputs
                if (sVals[8].Length == 8)
                {
                    rez.addSensor("ai1", double.Parse(sVals[8].Substring(0, 4), cult.NumberFormat)/100);
                    rez.addSensor("ai2", double.Parse(sVals[8].Substring(4, 4), cult.NumberFormat)/100);
                }
                //Additional analog inputs
                if (sVals[9].Length == 8)
                {                                    
                }
                //Build in-temperature
                if (sVals[10].Length == 4)
                {
                    // Tenths come from characters 1–3, a leading '1' adds 100 and a leading '-'
                    // negates. So "-125" gives -12.5 and "1050" gives 105.0. A result of zero is
                    // not recorded.
                    double tmp =double.Parse(sVals[10].Substring(1, 3), cult.NumberFormat)/10;
                    if (sVals[10][0]=='1') tmp+=100; 
                    if (sVals[10][0]=='-') tmp*=-1; 
                    if (tmp!=0) rez.addSensor("ai3",tmp);       
                }
                if (sVals[11].Length > 0)
                {
                }
            }
            catch (Exception ex)
            {
                ToLog("razbor_avl error", ex);
                return null;
            }
           
            return rez;
        }
        
        
    }
}
