/*
 * Receives comma-separated ASCII records that begin with "$AV," and end with '*', two hex checksum
 * digits and CR LF. It checks an XOR checksum over the bytes between '$' and '*' and turns each
 * valid record into an MTInfo that is passed to ToDB. checkProtocol finds the first such record in
 * a raw block and reports its third field as the device identifier. ProcessData appends incoming
 * bytes to the inherited Buff, takes complete records from its front and hands each to
 * Razbor_ARNAVI, which picks a field layout by the version field (V2, V3, V4, V5, V5SD or V7SD);
 * it answers with an "RCPTOK" line once at least one record was accepted. When saveonoff is 1,
 * ToSave and ToSave2 append every received and sent block to log files, the second one per device,
 * renaming a file once it passes 3,000,000 bytes.
 */
using System;
using System.Text;
using FM;
using FM.Digy;

namespace IxmeTec
{
  /// <summary>
  /// Name, Buff, saveonoff, POST, ToLog, ToDB and SendAnswer used below are not declared in this
  /// class and come from Tworker or elsewhere.
  /// </summary>
  public class ARNAVI : Tworker
  {
    /// <summary>
    /// Culture used for every numeric parse that passes cult.NumberFormat and for DateTime.Parse of
    /// the "dd.mm.yy hh:mm:ss" strings built in Razbor_ARNAVI; ru-RU gives the day-first order
    /// those strings use.
    /// </summary>
    private System.Globalization.CultureInfo cult = new System.Globalization.CultureInfo("ru-RU");


    public ARNAVI()
    {
      Name = "ARNAVI";

      // ru-RU normally expects a decimal comma, so without this a field such as "12.5" would fail
      // to parse with cult.NumberFormat.
      cult.NumberFormat.NumberDecimalSeparator = ".";
    }

    /// <summary>
    /// Returns a fresh instance with its own culture object; nothing is copied from this instance.
    /// </summary>
    public override Tworker getNew()
    {
      return new ARNAVI();
    }

    /// <summary>
    /// Tries each "$AV," within the first len bytes in turn; the first one whose XOR checksum
    /// matches and whose text splits into more than two comma fields sets _IMEI to field 2 and
    /// returns true. Example: "$AV,V2,12345,..." splits into "$AV", "V2", "12345", ..., so _IMEI is
    /// "12345". With no match _IMEI stays empty and the result is false.
    /// </summary>
    public override bool checkProtocol(byte[] data, int len, out string _IMEI)
    {
      _IMEI = "";
      int i = 0;
      int timeoutcounter = 0;
      while (i < len)
      {
        timeoutcounter++;
        // The len > i + 3 test keeps the four-byte prefix match inside the received length.
        if ((len > (i + 3)) && (data[i] == '$') && (data[i + 1] == 'A') && (data[i + 2] == 'V') && (data[i + 3] == ','))
        {
          // c starts on the '$' itself so sb holds the record from its first byte, while the '$'
          // is left out of the checksum below.
          int c = i  ;
          // Seeded with the first byte after '$', then XORed with each following byte up to, not
          // including, '*'. Example: for "$AV,*" it is 0x41 ^ 0x56 ^ 0x2C = 0x3B, so the digits
          // must read "3B".
          byte check = 0;
          string ss = "";

          System.Text.StringBuilder sb = new StringBuilder();

          // The loop stops at '*' or two bytes before len, and data[c + 1] and data[c + 2] are
          // then read as the two hex checksum digits.
          while (c < (len - 2))
          {
             sb.Append(Convert.ToChar( data[c]));
            if (data[c] == '*') break;
            if (data[c] == '$')
            {
            }
            else
              if (c == (i + 1)) check = data[c];
              else
                check = (byte)(check ^ data[c]);
            c++;
            
          }
          
          // When a '*' was found, ss ends with it, so the last comma field of the split below
          // carries it.
          ss = sb.ToString();

          string sss = "";
          // The two bytes right after the stop position are read as the checksum digits;
          // Convert.ToByte with base 16 throws on non-hex characters, and this method does not
          // catch that.
          sss += Convert.ToChar(data[c + 1]);
          sss += Convert.ToChar(data[c + 2]);
            byte CSrcv = 0;
            CSrcv = Convert.ToByte(sss, 16);


          // On a mismatch the scan resumes one byte after this '$', so a later record in the same
          // block can still match.
          if (check == Convert.ToByte(sss, 16))
          {
            string[] splPaket;
            splPaket = ss.Split(',');
            // More than two fields are needed so that index 2 exists.
            if ((splPaket != null) && (splPaket.Length > 2))
            {
              _IMEI = splPaket[2];
              return true;
            }
            else
              return false;
          }
        }
        i ++;

        // Safety stop: after len passes the scan is abandoned.
        if (timeoutcounter > len)
        {
          i = len;
        }
      }
      return false;

    }

    /// <summary>
    /// Appends the new bytes to Buff and then, while it holds more than five bytes, either moves
    /// past a front that is not "$AV," or tries to take one whole record from the front. A return
    /// of 0 from an incomplete record leaves Buff as it is, while a bad checksum, an exception or a
    /// nested '$' clears or moves it. The finally block runs on every return path, so the reply is
    /// sent even when the loop ends early after a valid record.
    /// </summary>
    public override int ProcessData(byte[] data, int len)
    {

      // Raw logging comes before any parsing, so data that later fails is still recorded.
      ToSave(data, len, "rcv");
      // Names the per-device log in ToSave2; it stays "unknown" until a record parses and supplies
      // its IMEI.
      string post = "unknown";

      Buff.add(data, 0, len);

      // Limits the loop to as many passes as Buff had bytes after the append, so the loop ends
      // even if a pass consumes nothing.
      int ll = Buff.getLength();
      int howmushrecords = 0;

      try
      {
        // Fewer than six buffered bytes wait for the next call; the front test reads the four-byte
        // "$AV," prefix.
        while ((Buff.BuffHaveData()) && 
          (Buff.getLength() > 5)    
          &&
           (ll>0)
          )
        {
                ll--;
          // Otherwise Buff is advanced with NextByteStartSection() and the front is tested again
          // on the next pass.
          if ((Buff.getByte(0) == '$') && (Buff.getByte(1) == 'A') && (Buff.getByte(2) == 'V') && (Buff.getByte(3) == ','))
          {
            byte check = 0;
            // Index 1 is the first byte after '$', the same checksum start that checkProtocol
            // uses.
            int c = 1  ;
            try
            {
              // Walks towards '*' within the buffered bytes; if the data runs out first, c equals
              // the buffer length and the CR test below returns 0 to wait for more.
              while ((Buff.BuffHaveData())&&(Buff.getLength() > c))
              {
               
                if (Buff.getByte(c) == '*') break;
                // A second '$' before '*' means the current record is cut off by a new one. Buff
                // is moved to that '$', the rest is handled by a recursive call with no new bytes,
                // and anything still left afterwards is cleared. The recursive call does its own
                // logging and may send its own "RCPTOK".
                if (Buff.getByte(c) == '$')
                {
                  Buff.NextByteStartSection(c);
                  ProcessData(new byte[0], 0);
                  
                  if (Buff.BuffHaveData()) Buff.clear();
                  return 0;
                }
                else
                  if (c == 1) check = Buff.getByte(1);
                  else check = (byte)(check ^ Buff.getByte(c));
                c++;
              }

              // A record is complete only when a CR sits three bytes after '*', behind the two
              // checksum digits. Example: with '*' at c = 80, the buffer must be longer than 83
              // and byte 83 must be 13; otherwise the method returns 0 and keeps Buff for the next
              // call.
              if ((Buff.getLength() <= (c+3) )|| (Buff.getByte(c + 3) != (byte)13)) return 0;
            }
            catch
            {
              // Any failure while reading the buffer drops all buffered bytes.
              Buff.clear();
              return 0;
            }

            

            string ss = "";
            ss += Convert.ToChar(Buff.getByte(c + 1));
            ss += Convert.ToChar(Buff.getByte(c + 2));

            // Non-hex digits make Convert.ToByte throw; the outer catch logs that and clears Buff.
            if (check == Convert.ToByte(ss, 16))
            {
              
              // Counted as soon as the checksum matches, so a record that Razbor_ARNAVI rejects
              // still triggers the reply.
              howmushrecords++;

              string Paket = "";
              int jj = 0;
              System.Text.StringBuilder sb = new StringBuilder();

              // Copies the record from its '$' up to the CR LF; the copy includes '*' and the two
              // checksum digits, so the last comma field ends with them.
              while ((jj < Buff.getLength())&&
                (!((Buff.getByte(jj)==0x0D)&&(Buff.getByte(jj+1)==0x0A)))
                )
              {
                sb.Append(Convert.ToChar(Buff.getByte(jj++)));

              }

              Paket = sb.ToString();

              // A null result (unknown version, short record, bad number or date) is dropped here;
              // the record is still consumed below.
              MTInfo item = Razbor_ARNAVI(Paket);
              if (item != null)
              {
                ToDB(item);
                    post = item.IMEI;

              }
              // jj + 2 skips the CR LF, so the next pass starts on the byte after the record.
              Buff.NextByteStartSection(jj+2);

            }
            else {Buff.clear(); return 0;}
          }
          else
            Buff.NextByteStartSection();
        }
      }
      catch (Exception ex)
      {
        ToLog("Ошибка обработки принятых данных", ex);
        Buff.clear();
        return 0;
      }
      finally
      {
        // The per-device raw log receives the block under the IMEI of the last parsed record, or
        // under "unknown".
        ToSave2(data, len, "rcv", post);

        // One reply line is sent per call, whatever the number of records counted; nested calls
        // send their own.
        if (howmushrecords > 0)
        {
          ///Отвечаем на каждое корректное сообщение
          string ss = "RCPTOK";
          // "RCPTOK" plus CR LF gives an 8-byte answer; each character is stored as its byte
          // value.
          byte[] bb = new byte[ss.Length + 2];
          for (int i = 0; i < ss.Length; i++) bb[i] = Convert.ToByte(ss[i]);

          bb[ss.Length] = (byte)13;
          bb[ss.Length + 1] = (byte)10;

          ToSave(bb, bb.Length, "snd");
          ToSave2(bb, bb.Length, "snd", post);
          // Because this runs in finally, it also follows the early returns inside the try.
          SendAnswer(bb);
        }
      }

      return 0;
    }

    /// <summary>
    /// Appends one line per call to a log under the base folder's raw subfolder, named from
    /// StringConverter.StringToSearch(POST) or "empty" when that is blank. Nothing happens unless
    /// saveonoff is 1, and any I/O error goes to ToLog and is swallowed so it cannot break packet
    /// handling.
    /// </summary>
    private void ToSave(byte[] data, int len, string text)
    {
      try
      {
        if (saveonoff != 1) return;

        string po = @"c:\jsmith\";
        string fileName = FM.Digy.StringConverter.StringToSearch(POST);

        if (fileName == "")
          fileName = "empty";

        string data_path = po + @"raw\" + fileName + @"\";

        if (!System.IO.Directory.Exists(data_path))
        {
          System.IO.Directory.CreateDirectory(data_path);
        }

        fileName = data_path + @"\" + fileName + ".log";

        if (System.IO.File.Exists(fileName))
        {
          System.IO.FileInfo fi = new System.IO.FileInfo(fileName);
          // A log above 3,000,000 bytes is renamed with a UTC timestamp and a "save" suffix, and
          // the StreamWriter below then starts a new file under the old name.
          if (fi.Length > 3000000)
          {
            fi.MoveTo(fileName + @"." + DateTime.UtcNow.ToString("yyyy-MM-dd@HH.mm.ss") + "save");
          }
        }

        // Append mode with AutoFlush writes each line through at once.
        using (System.IO.StreamWriter w = new System.IO.StreamWriter(fileName, true, Encoding.UTF8))
        {
          w.AutoFlush = true;
          w.Write(DateTime.UtcNow.ToString("yyyy-MM-dd@HH.mm.ss") + "[" + text + "] ");

          // Each byte is written as the char with the same code, so control bytes such as CR
          // appear raw and bytes from 0x80 up become two-byte UTF-8 sequences in the file.
          for (int i = 0; i < len; i++)
          {
            w.Write(((char)data[i]).ToString());
          }
          w.WriteLine("");
          w.Close();
        }
      }
      catch (Exception ex)
      {

        ToLog("ARN Выброс из ToSave", ex);
      }

    }

    /// <summary>
    /// Logs like ToSave but into an "identified" subfolder, one file per value of ime, so traffic
    /// can be followed per device.
    /// </summary>
    private void ToSave2(byte[] data, int len, string text, string ime)
    {
      try
      {

        if (saveonoff != 1) return;

        string po = @"c:\jsmith\";
        string fileName = FM.Digy.StringConverter.StringToSearch(POST);

        if (fileName == "")
          fileName = "empty";

        string data_path = po + @"raw\" + fileName + @"\identified\";

        if (!System.IO.Directory.Exists(data_path))
        {
          System.IO.Directory.CreateDirectory(data_path);
        }

        fileName = data_path + ime + ".log";

        // The file must resolve inside data_path and be longer than it; an ime such as "..\x"
        // resolves to the parent folder and is logged and skipped. Since data_path ends with a
        // separator, a sibling folder such as "identified2" does not pass the prefix test.
        string baseFull = System.IO.Path.GetFullPath(data_path);
        string fileFull = System.IO.Path.GetFullPath(fileName);
        if (!fileFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase) || fileFull.Length <= baseFull.Length)
        {
          ToLog("ARN ToSave2: недопустимое имя файла", new ArgumentException(ime));
          return;
        }

        if (System.IO.File.Exists(fileName))
        {
          System.IO.FileInfo fi = new System.IO.FileInfo(fileName);
          if (fi.Length > 3000000)
          {
            fi.MoveTo(fileName + @"." + DateTime.UtcNow.ToString("yyyy-MM-dd@HH.mm.ss") + "save");
          }
        }

        using (System.IO.StreamWriter w = new System.IO.StreamWriter(fileName, true, System.Text.Encoding.UTF8))
        {
          w.AutoFlush = true;
          w.Write(DateTime.UtcNow.ToString("yyyy-MM-dd@HH.mm.ss") + "[" + text + "] ");

          for (int i = 0; i < len; i++)
          {
            w.Write(((char)data[i]).ToString());
          }
          w.WriteLine("");
          w.Close();
        }
      }
      catch (Exception ex)
      {

        ToLog("ARN Выброс из ToSave2", ex);
      }

    }

    /// <summary>
    /// Splits the record at commas, where field 0 is "$AV", field 1 the version and field 2 the
    /// IMEI, and fills an MTInfo with the layout of that version. It returns null for an unknown
    /// version, when the date or time cannot be built or parsed, or, after logging, when any other
    /// field is missing or fails to parse.
    /// </summary>
    private MTInfo Razbor_ARNAVI(string Paket)
    {

      MTInfo item = new MTInfo();

      try
      {
        string[] splPaket;

        splPaket = Paket.Split(',');
        // V2 layout: 4 external and 5 internal voltage, 6 lls1, 7 state, 8 di4 flag, 9
        // input/output bits, 10 freq1, 11 cnt1, 13 satellites, 14 time, 15 latitude, 16 longitude,
        // 17 speed, 18 course, 19 date, 20 bb.
        if (splPaket[1] == "V2")
        {
          item.IMEI = splPaket[2];

          //1 Пакеты состояния и Пакеты данных 

          double tmpvar;
          if (splPaket[5].Length > 0)
          {
            // Voltages arrive in hundredths: raw "1250" becomes 12.5. In V2 only a result of at
            // least 2.5 is stored, so raw "200" gives no intpwr.
            tmpvar = double.Parse(splPaket[5], cult.NumberFormat) / 100;
                if (tmpvar >= 2.5) item.addSensor("intpwr", tmpvar);
          }

          // A value starting with '-' is treated as absent and no lls1 is stored.
          if (splPaket[6].Length > 0 && splPaket[6][0] != '-')
            item.addSensor("lls1", double.Parse(splPaket[6], cult.NumberFormat));

          if (splPaket[7].Length > 0)
            item.addSensor("state", (double)Int32.Parse(splPaket[7], cult.NumberFormat));

          // extpwr is read only when field 8 is exactly "1"; any other value gives di4 = 0 and no
          // extpwr.
          if (splPaket[8] == "1") { item.addSensor("di4", 1); if (splPaket[4].Length > 0) item.addSensor("extpwr", double.Parse(splPaket[4], cult.NumberFormat) / 100); }
          else { item.addSensor("di4", 0); }
          

          // byte.Parse throws for values above 255, which sends the whole record to the outer
          // catch and null.
          byte st = 0;
          if (splPaket[9].Length > 0)
            st = byte.Parse(splPaket[9], cult.NumberFormat);

          // Bits 1, 2, 3 and 7 of field 9, as numbered by ByteConverter.getBit, become di3, di2,
          // di1 and do1; all four are stored every time, as 0 when the field is empty.
          if (ByteConverter.getBit(st, 1) == 1) item.addSensor("di3", 1); else item.addSensor("di3", 0);
          if (ByteConverter.getBit(st, 2) == 1) item.addSensor("di2", 1); else item.addSensor("di2", 0);
          if (ByteConverter.getBit(st, 3) == 1) item.addSensor("di1", 1); else item.addSensor("di1", 0);
          if (ByteConverter.getBit(st, 7) == 1) item.addSensor("do1", 1); else item.addSensor("do1", 0);

          if (splPaket[10].Length > 0)
            item.addSensor("freq1", double.Parse(splPaket[10], cult.NumberFormat));
          if (splPaket[11].Length > 0)
            item.addSensor("cnt1", double.Parse(splPaket[11], cult.NumberFormat));

          if (splPaket[13].Length > 0)
              item.addSensor("sat", (double)Int32.Parse(splPaket[13], cult.NumberFormat));

          try
          {
            string dt = "";
            // The ddmmyy date field and hhmmss time field are rebuilt as "dd.mm.yy hh:mm:ss" for
            // the day-first ru-RU parse; a field shorter than six characters makes Substring throw
            // and the record returns null.
            dt = splPaket[19].Substring(0, 2) + "." + splPaket[19].Substring(2, 2) + "." + splPaket[19].Substring(4, 2) + " " + splPaket[14].Substring(0, 2) + ":" + splPaket[14].Substring(2, 2) + ":" + splPaket[14].Substring(4, 2);
            
                // A day of 00 is not taken as a device time, and the current UTC time is used
                // instead.
                if (Int32.Parse(dt.Substring(0,2))>0)
                    item.MTDate = DateTime.Parse(dt, cult);
                else
                    item.MTDate = DateTime.Now.ToUniversalTime();
          }
          catch 
          {
            return null;
          }

          double lon = 0;
          if (splPaket[16].Length >= 11)
          {
            // Longitude is dddmm.mmmm with E or W at index 10. Minutes are joined with the current
            // culture's decimal separator because this double.Parse uses the current culture.
            // Example: "01230.0000W" gives 12 + 30.0/60 = 12.5, negated to -12.5.
            lon = int.Parse(splPaket[16].Substring(0, 3)) + double.Parse(splPaket[16].Substring(3, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + splPaket[16].Substring(6, 4)) / 60;
            if (splPaket[16][10] == 'W') lon *= -1;
          }
          else
            lon = 0;

          item.addSensor("lon", lon);

          double lat = 0;
          if (splPaket[15].Length >= 10)
          {
            // Latitude is ddmm.mmmm with N or S at index 9. Example: "4515.0000S" gives 45 +
            // 15.0/60 = 45.25, negated to -45.25.
            lat = int.Parse(splPaket[15].Substring(0, 2)) + double.Parse(splPaket[15].Substring(2, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + splPaket[15].Substring(5, 4)) / 60;
            if (splPaket[15][9] == 'S') lat *= -1;
          }
          else
            lat = 0;
          item.addSensor("lat", lat);

          // Speed is multiplied by 1.852, the knots-to-km/h factor, so 10 becomes 18.52.
          if (splPaket[17].Length > 0)
            item.addSensor("speed", double.Parse(splPaket[17], cult.NumberFormat) * 1.852);
          else
            item.addSensor("speed", 0);

          if (splPaket[18].Length > 0)
            item.addSensor("angle", double.Parse(splPaket[18], cult.NumberFormat));
          else
            item.addSensor("angle", 0);

            try
            {
                // bb is 1 when the field starts with "SF", else 0; a missing or one-character
                // field throws, and the empty catch leaves bb unset without rejecting the record.
                if (splPaket[20][0] == 'S' && splPaket[20][1] == 'F')
                    item.addSensor("bb", 1);
                else
                    item.addSensor("bb", 0);
            }
            catch { }


          return item;
        }
        //версия протокола 3
        if (splPaket[1] == "V3")
        {
          // V3 layout: as V2 up to field 11, then 12 freq2, 13 cnt2, 15 satellites, 16 time, 17
          // latitude, 18 longitude, 19 speed, 20 course, 21 date, 22 ai1, 23 cnt3, 24 therm1, 25
          // bb.
          item.IMEI = splPaket[2];


              // Unlike V2, intpwr is stored whatever its value.
              if (splPaket[5].Length > 0)
              item.addSensor("intpwr", double.Parse(splPaket[5], cult.NumberFormat) / 100);

              if (splPaket[6].Length > 0 && splPaket[6][0] != '-')
                  item.addSensor("lls1", double.Parse(splPaket[6], cult.NumberFormat));

              if (splPaket[7].Length > 0)
                  item.addSensor("state", (double)Int32.Parse(splPaket[7], cult.NumberFormat));

              if (splPaket[8] == "1") { item.addSensor("di4", 1); if (splPaket[4].Length > 0) item.addSensor("extpwr", double.Parse(splPaket[4], cult.NumberFormat) / 100); }
              else { item.addSensor("di4", 0); }


              byte st = 0;
              if (splPaket[9].Length > 0)
                  st = byte.Parse(splPaket[9], cult.NumberFormat);

              if (ByteConverter.getBit(st, 1) == 1) item.addSensor("di3", 1); else item.addSensor("di3", 0);
              if (ByteConverter.getBit(st, 2) == 1) item.addSensor("di2", 1); else item.addSensor("di2", 0);
              if (ByteConverter.getBit(st, 3) == 1) item.addSensor("di1", 1); else item.addSensor("di1", 0);
              if (ByteConverter.getBit(st, 7) == 1) item.addSensor("do1", 1); else item.addSensor("do1", 0);

              if (splPaket[10].Length > 0)
                  item.addSensor("freq1", double.Parse(splPaket[10], cult.NumberFormat));
              if (splPaket[11].Length > 0)
                  item.addSensor("cnt1", double.Parse(splPaket[11], cult.NumberFormat));
              if (splPaket[12].Length > 0)
                  item.addSensor("freq2", double.Parse(splPaket[12], cult.NumberFormat));
              if (splPaket[13].Length > 0)
                  item.addSensor("cnt2", double.Parse(splPaket[13], cult.NumberFormat));

              if (splPaket[15].Length > 0)
                  item.addSensor("sat", (double)Int32.Parse(splPaket[15], cult.NumberFormat));

          try
          {
            string dt = "";
            dt = splPaket[21].Substring(0, 2) + "." + splPaket[21].Substring(2, 2) + "." + splPaket[21].Substring(4, 2) + " " + splPaket[16].Substring(0, 2) + ":" + splPaket[16].Substring(2, 2) + ":" + splPaket[16].Substring(4, 2);
            
                if (Int32.Parse(dt.Substring(0,2))>0)
                item.MTDate = DateTime.Parse(dt, cult);
                else
                    item.MTDate = DateTime.Now.ToUniversalTime();
                
          }
          catch 
          {
            return null;
          }

          double lon = 0;
          if (splPaket[18].Length >= 11)
          {
            lon = int.Parse(splPaket[18].Substring(0, 3)) + double.Parse(splPaket[18].Substring(3, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + splPaket[18].Substring(6, 4)) / 60;
            if (splPaket[18][10] == 'W') lon *= -1;
          }
          else
            lon = 0;

          item.addSensor("lon", lon);

          double lat = 0;
          if (splPaket[17].Length >= 10)
          {
            lat = int.Parse(splPaket[17].Substring(0, 2)) + double.Parse(splPaket[17].Substring(2, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + splPaket[17].Substring(5, 4)) / 60;
            if (splPaket[17][9] == 'S') lat *= -1;
          }
          else
            lat = 0;
          item.addSensor("lat", lat);

          if (splPaket[19].Length > 0)
            item.addSensor("speed", double.Parse(splPaket[19], cult.NumberFormat) * 1.852);
          else
            item.addSensor("speed", 0);

          if (splPaket[20].Length > 0)
            item.addSensor("angle", double.Parse(splPaket[20], cult.NumberFormat));
          else
            item.addSensor("angle", 0);

          // ai1 arrives in hundredths like the voltages: 350 becomes 3.5.
          if (splPaket[22].Length > 0) item.addSensor("ai1", (double.Parse(splPaket[22], cult.NumberFormat))/100.0);
          if (splPaket[23].Length > 0) item.addSensor("cnt3", (double.Parse(splPaket[23], cult.NumberFormat)));
          if (splPaket[24].Length > 0) {

              double dd = 0;
              dd = (double.Parse(splPaket[24], cult.NumberFormat));
              // Raw values above 32700 other than 32767 are folded to negatives by subtracting
              // 32768, 32767 stores nothing, and the result is halved. Examples: 50 gives 25.0;
              // 32766 gives -2, then -1.0.
              if (dd != 32767.0 && dd > 32700.0) { dd -= 32768.0; };
              if (dd != 32767.0)
              item.addSensor("therm1", dd / 2.0);
          }


            try
          {
                if (splPaket[25][0] == 'S' && splPaket[25][1] == 'F')
                    item.addSensor("bb", 1);
                else
                    item.addSensor("bb", 0);
          }
          catch { }


          return item;

        }

        //версия протокола 4
        if (splPaket[1] == "V4")
        {
          // V4 layout: as V3 up to field 13, then 15 satellites, 16 and 17 summed as altitude, 18
          // time, 19 latitude, 20 longitude, 21 speed, 22 course, 23 date, 24 ai1, 25 cnt3, 26
          // therm1, 27 bb.
          item.IMEI = splPaket[2];

          if (splPaket[5].Length > 0)
            item.addSensor("intpwr", double.Parse(splPaket[5], cult.NumberFormat) / 100);

          if (splPaket[6].Length > 0 && splPaket[6][0] != '-')
                  item.addSensor("lls1", double.Parse(splPaket[6], cult.NumberFormat));

          if (splPaket[7].Length > 0)
            item.addSensor("state", (double)Int32.Parse(splPaket[7], cult.NumberFormat));

            if (splPaket[8] == "1") { item.addSensor("di4", 1); if (splPaket[4].Length > 0) item.addSensor("extpwr", double.Parse(splPaket[4], cult.NumberFormat) / 100); }
            else { item.addSensor("di4", 0); }


            byte st = 0;
            if (splPaket[9].Length > 0)
                st = byte.Parse(splPaket[9], cult.NumberFormat);

            if (ByteConverter.getBit(st, 1) == 1) item.addSensor("di3", 1); else item.addSensor("di3", 0);
            if (ByteConverter.getBit(st, 2) == 1) item.addSensor("di2", 1); else item.addSensor("di2", 0);
            if (ByteConverter.getBit(st, 3) == 1) item.addSensor("di1", 1); else item.addSensor("di1", 0);
            if (ByteConverter.getBit(st, 7) == 1) item.addSensor("do1", 1); else item.addSensor("do1", 0);

            if (splPaket[10].Length > 0)
                item.addSensor("freq1", double.Parse(splPaket[10], cult.NumberFormat));
            if (splPaket[11].Length > 0)
                item.addSensor("cnt1", double.Parse(splPaket[11], cult.NumberFormat));
            if (splPaket[12].Length > 0)
                item.addSensor("freq2", double.Parse(splPaket[12], cult.NumberFormat));
            if (splPaket[13].Length > 0)
                item.addSensor("cnt2", double.Parse(splPaket[13], cult.NumberFormat));

            if (splPaket[15].Length > 0)
                item.addSensor("sat", (double)Int32.Parse(splPaket[15], cult.NumberFormat));


          try
          {
            string dt = "";
            dt = splPaket[23].Substring(0, 2) + "." + splPaket[23].Substring(2, 2) + "." + splPaket[23].Substring(4, 2) + " " + splPaket[18].Substring(0, 2) + ":" + splPaket[18].Substring(2, 2) + ":" + splPaket[18].Substring(4, 2);
            
                if (Int32.Parse(dt.Substring(0,2))>0)
                item.MTDate = DateTime.Parse(dt, cult);
                else
                    item.MTDate = DateTime.Now.ToUniversalTime();
          }
          catch 
          {
            return null;
          }

          // Altitude is field 16 plus field 17 when present; an empty field 16 stores 0 and
          // ignores field 17. Example: "150" and "2.5" give 152.5.
          if (splPaket[16].Length > 0)
          {
            double alt = double.Parse(splPaket[16],cult.NumberFormat);
            if (splPaket[17].Length > 0)
              alt = alt + double.Parse(splPaket[17], cult.NumberFormat);

            item.addSensor("alt", alt);
          }
          else
            item.addSensor("alt", 0);

          double lon = 0;
          if (splPaket[20].Length >= 11)
          {
            lon = int.Parse(splPaket[20].Substring(0, 3)) + double.Parse(splPaket[20].Substring(3, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + splPaket[20].Substring(6, 4)) / 60;
            if (splPaket[20][10] == 'W') lon *= -1;
          }
          else
            lon = 0;

          item.addSensor("lon", lon);

          double lat = 0;
          if (splPaket[19].Length >= 10)
          {
            lat = int.Parse(splPaket[19].Substring(0, 2)) + double.Parse(splPaket[19].Substring(2, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + splPaket[19].Substring(5, 4)) / 60;
            if (splPaket[19][9] == 'S') lat *= -1;
          }
          else
            lat = 0;
          item.addSensor("lat", lat);

          if (splPaket[21].Length > 0)
            item.addSensor("speed", double.Parse(splPaket[21], cult.NumberFormat) * 1.852);

          else
            item.addSensor("speed", 0);

          if (splPaket[22].Length > 0)
            item.addSensor("angle", double.Parse(splPaket[22], cult.NumberFormat));
          else
            item.addSensor("angle", 0);

          if (splPaket[24].Length > 0) item.addSensor("ai1", (double.Parse(splPaket[24], cult.NumberFormat)) / 100.0);
          if (splPaket[25].Length > 0) item.addSensor("cnt3", (double.Parse(splPaket[25], cult.NumberFormat)));

          if (splPaket[26].Length > 0)
          {

              double dd = 0;
              dd = (double.Parse(splPaket[26], cult.NumberFormat));
              if (dd != 32767.0 && dd > 32700.0) { dd -= 32768.0; };
              if (dd != 32767.0)
                  item.addSensor("therm1", dd / 2.0);
          }

            try
            {
                if (splPaket[27][0] == 'S' && splPaket[27][1] == 'F')
                    item.addSensor("bb", 1);
                else
                    item.addSensor("bb", 0);
            }
            catch { }

          return item;

        }

        //версия протокола 5
        if (splPaket[1] == "V5")
        {
          // V5 layout: as V4 but one place later from satellites on: 16 satellites, 17 and 18
          // altitude, 19 time, 20 latitude, 21 longitude, 22 speed, 23 course, 24 date, 25 ai1, 26
          // cnt3, 27 therm1, 28 bb.
          item.IMEI = splPaket[2];
          if (splPaket[5].Length > 0)
            item.addSensor("intpwr", double.Parse(splPaket[5], cult.NumberFormat) / 100);

          if (splPaket[6].Length > 0 && splPaket[6][0] != '-')
                  item.addSensor("lls1", double.Parse(splPaket[6], cult.NumberFormat));

          if (splPaket[7].Length > 0)
            item.addSensor("state", (double)Int32.Parse(splPaket[7], cult.NumberFormat));

            if (splPaket[8] == "1") { item.addSensor("di4", 1); if (splPaket[4].Length > 0) item.addSensor("extpwr", double.Parse(splPaket[4], cult.NumberFormat) / 100); }
            else { item.addSensor("di4", 0); }


            byte st = 0;
            if (splPaket[9].Length > 0)
                st = byte.Parse(splPaket[9], cult.NumberFormat);

            if (ByteConverter.getBit(st, 1) == 1) item.addSensor("di3", 1); else item.addSensor("di3", 0);
            if (ByteConverter.getBit(st, 2) == 1) item.addSensor("di2", 1); else item.addSensor("di2", 0);
            if (ByteConverter.getBit(st, 3) == 1) item.addSensor("di1", 1); else item.addSensor("di1", 0);
            if (ByteConverter.getBit(st, 7) == 1) item.addSensor("do1", 1); else item.addSensor("do1", 0);

            if (splPaket[10].Length > 0)
                item.addSensor("freq1", double.Parse(splPaket[10], cult.NumberFormat));
            if (splPaket[11].Length > 0)
                item.addSensor("cnt1", double.Parse(splPaket[11], cult.NumberFormat));
            if (splPaket[12].Length > 0)
                item.addSensor("freq2", double.Parse(splPaket[12], cult.NumberFormat));
            if (splPaket[13].Length > 0)
                item.addSensor("cnt2", double.Parse(splPaket[13], cult.NumberFormat));

            if (splPaket[16].Length > 0)
                item.addSensor("sat", (double)Int32.Parse(splPaket[16], cult.NumberFormat));


          try
          {
            string dt = "";
            dt = splPaket[24].Substring(0, 2) + "." + splPaket[24].Substring(2, 2) + "." + splPaket[24].Substring(4, 2) + " " + splPaket[19].Substring(0, 2) + ":" + splPaket[19].Substring(2, 2) + ":" + splPaket[19].Substring(4, 2);
            
                if (Int32.Parse(dt.Substring(0,2))>0)
                item.MTDate = DateTime.Parse(dt, cult);
                else
                    item.MTDate = DateTime.Now.ToUniversalTime();
          }
          catch 
          {
            return null;
          }

          if (splPaket[17].Length > 0)
          {
            double alt = double.Parse(splPaket[17],cult.NumberFormat);
            if (splPaket[18].Length > 0)
              alt = alt + double.Parse(splPaket[18], cult.NumberFormat);

            item.addSensor("alt", alt);
          }
          else
            item.addSensor("alt", 0);

          double lon = 0;
          if (splPaket[21].Length >= 11)
          {
            lon = int.Parse(splPaket[21].Substring(0, 3)) + double.Parse(splPaket[21].Substring(3, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + splPaket[21].Substring(6, 4)) / 60;
            if (splPaket[21][10] == 'W') lon *= -1;
          }
          else
            lon = 0;

          item.addSensor("lon", lon);

          double lat = 0;
          if (splPaket[20].Length >= 10)
          {
            lat = int.Parse(splPaket[20].Substring(0, 2)) + double.Parse(splPaket[20].Substring(2, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + splPaket[20].Substring(5, 4)) / 60;
            if (splPaket[20][9] == 'S') lat *= -1;
          }
          else
            lat = 0;
          item.addSensor("lat", lat);

          if (splPaket[22].Length > 0)
            item.addSensor("speed", double.Parse(splPaket[22], cult.NumberFormat) * 1.852);
          else
            item.addSensor("speed", 0);

          if (splPaket[23].Length > 0)
            item.addSensor("angle", double.Parse(splPaket[23], cult.NumberFormat));
          else
            item.addSensor("angle", 0);

          if (splPaket[25].Length > 0)
            item.addSensor("ai1", (double.Parse(splPaket[25], cult.NumberFormat))/100.0);
          if (splPaket[26].Length > 0)
            item.addSensor("cnt3", (double.Parse(splPaket[26], cult.NumberFormat)));
          if (splPaket[27].Length > 0)
          {

              double dd = 0;
              dd = (double.Parse(splPaket[27], cult.NumberFormat));
              if (dd != 32767.0 && dd > 32700.0) { dd -= 32768.0; };
              if (dd != 32767.0)
                  item.addSensor("therm1", dd / 2.0);
          }


            try
            {
                if (splPaket[28][0] == 'S' && splPaket[28][1] == 'F')
                    item.addSensor("bb", 1);
                else
                    item.addSensor("bb", 0);
            }
            catch { }



          return item;

        }

        //версия протокола 5 SD - пакет сохраненных данных
        if (splPaket[1] == "V5SD")
        {
          // V5SD layout: 4 time, 6 intpwr, 7 lls1, 8 bits, 9 freq2, 10 cnt2, 11 freq1, 12 cnt1, 13
          // cnt3, 14 ai1, 18 therm1, 20 bb; no coordinates, speed, course or di4 are read.
          item.IMEI = splPaket[2];
          if (splPaket[4].Length > 0)
          {
            // Field 4 is a count of seconds added to this starting point, so 3600 gives one hour
            // later; uint.Parse rejects negative values, and an empty field leaves MTDate as
            // MTInfo set it.
            item.MTDate = new DateTime(1970, 1, 1, 0, 0, 0);
            item.MTDate = item.MTDate.AddSeconds(Convert.ToDouble(uint.Parse(splPaket[4])));
          }

          if (splPaket[6].Length > 0)
            item.addSensor("intpwr", double.Parse(splPaket[6], cult.NumberFormat) / 100);
          if (splPaket[7].Length > 0 && splPaket[7][0] != '-')
            item.addSensor("lls1", double.Parse(splPaket[7], cult.NumberFormat));


          byte st = 0;
          if (splPaket[8].Length > 0)
            st = byte.Parse(splPaket[8], cult.NumberFormat);

          if (ByteConverter.getBit(st, 1) == 1) item.addSensor("di3", 1); else item.addSensor("di3", 0);
          if (ByteConverter.getBit(st, 2) == 1) item.addSensor("di2", 1); else item.addSensor("di2", 0);
          if (ByteConverter.getBit(st, 3) == 1) item.addSensor("di1", 1); else item.addSensor("di1", 0);
          if (ByteConverter.getBit(st, 7) == 1) item.addSensor("do1", 1); else item.addSensor("do1", 0);

            if (splPaket[9].Length > 0)
                item.addSensor("freq2", double.Parse(splPaket[9], cult.NumberFormat));
            if (splPaket[10].Length > 0)
                item.addSensor("cnt2", double.Parse(splPaket[10], cult.NumberFormat));

            if (splPaket[11].Length > 0)
                item.addSensor("freq1", double.Parse(splPaket[11], cult.NumberFormat));
            if (splPaket[12].Length > 0)
                item.addSensor("cnt1", double.Parse(splPaket[12], cult.NumberFormat));

            if (splPaket[13].Length > 0)
                item.addSensor("cnt3", double.Parse(splPaket[13], cult.NumberFormat));
            if (splPaket[14].Length > 0)
                item.addSensor("ai1", double.Parse(splPaket[14], cult.NumberFormat) / 100.0);


          if (splPaket[18].Length > 0)
          {

                  double dd = 0;
                  dd = (double.Parse(splPaket[18], cult.NumberFormat));
                  if (dd != 32767.0 && dd > 32700.0) { dd -= 32768.0; };
                  if (dd != 32767.0)
                      item.addSensor("therm1", dd / 2.0);

          }

            try
            {
                if (splPaket[20][0] == 'S' && splPaket[20][1] == 'F')
                    item.addSensor("bb", 1);
                else
                    item.addSensor("bb", 0);
            }
            catch { }


          return item;

        }

        //версия протокола 7 SD - пакет сохраненных данных в системе автомобиля
        if (splPaket[1] == "V7SD")
        {
          // V7SD layout: 4 time, 5 latitude, 6 longitude, 7 speed, 8 course, 9 date, 13 to 16 lls1
          // to lls4, 18 bb; no voltages, inputs or counters are read.
          item.IMEI = splPaket[2];

            double lon = 0;
            if (splPaket[6].Length >= 11)
            {
                lon = int.Parse(splPaket[6].Substring(0, 3)) + double.Parse(splPaket[6].Substring(3, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + splPaket[6].Substring(6, 4)) / 60;
                if (splPaket[6][10] == 'W') lon *= -1;
            }
            else
                lon = 0;

            item.addSensor("lon", lon);

            double lat = 0;
            if (splPaket[5].Length >= 10)
            {
                lat = int.Parse(splPaket[5].Substring(0, 2)) + double.Parse(splPaket[5].Substring(2, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + splPaket[5].Substring(5, 4)) / 60;
                if (splPaket[5][9] == 'S') lat *= -1;
            }
            else
                lat = 0;
            item.addSensor("lat", lat);

            if (splPaket[7].Length > 0)
                item.addSensor("speed", double.Parse(splPaket[7], cult.NumberFormat) * 1.852);
            else
                item.addSensor("speed", 0);

            if (splPaket[8].Length > 0)
                item.addSensor("angle", double.Parse(splPaket[8], cult.NumberFormat));
            else
                item.addSensor("angle", 0);

            // Each of the four levels is skipped on its own when empty or starting with '-'.
            if (splPaket[13].Length > 0 && splPaket[13][0] != '-')
                item.addSensor("lls1", double.Parse(splPaket[13], cult.NumberFormat));

            if (splPaket[14].Length > 0 && splPaket[14][0] != '-')
                item.addSensor("lls2", double.Parse(splPaket[14], cult.NumberFormat));

            if (splPaket[15].Length > 0 && splPaket[15][0] != '-')
                item.addSensor("lls3", double.Parse(splPaket[15], cult.NumberFormat));

            if (splPaket[16].Length > 0 && splPaket[16][0] != '-')
                item.addSensor("lls4", double.Parse(splPaket[16], cult.NumberFormat));

            try
            {
                string dt = "";
                // Same ddmmyy and hhmmss formats as the other versions, with the date in field 9
                // and the time in field 4.
                dt = splPaket[9].Substring(0, 2) + "." + splPaket[9].Substring(2, 2) + "." + splPaket[9].Substring(4, 2) + " " + splPaket[4].Substring(0, 2) + ":" + splPaket[4].Substring(2, 2) + ":" + splPaket[4].Substring(4, 2);
                if (Int32.Parse(dt.Substring(0, 2)) > 0)
                    item.MTDate = DateTime.Parse(dt, cult);
                else
                    item.MTDate = DateTime.Now.ToUniversalTime();
            }
            catch
            {
                return null;
            }

            try
            {
                if (splPaket[18][0] == 'S' && splPaket[18][1] == 'F')
                    item.addSensor("bb", 1);
                else
                    item.addSensor("bb", 0);
            }
            catch { }



          return item;

        }







      }
      catch (Exception ex)
      {
        // Missing fields and failed number parses outside the inner date and bb blocks end here.
        ToLog("Razbor_ARNAVI error", ex);
        return null;
      }
      // Reached when field 1 matches none of the versions above.
      return null;

    }
  }
}
