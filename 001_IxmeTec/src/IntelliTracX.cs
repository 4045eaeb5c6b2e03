/*
 * Handles a tracker that sends both comma-separated text records, each ended by a carriage return,
 * and short binary packets. checkProtocol finds either form and takes the device identifier from
 * it. ProcessData buffers reads in Buff, stores each text record as an MTInfo built by Razbor_ITX,
 * and echoes each 8-byte binary packet back as its confirmation. Replies starting with byte 0x24
 * go to RecivedKom or RecivedText. Outgoing commands go through SendCommand, which holds the
 * command in LastKom only while sending it.
 */
namespace IxmeTec
{
    using System;
    using System.Globalization;
    using System.Text;

    public class IntelliTracX : Tworker
    {
        /// <summary>
        /// Numbers and dates are parsed with this culture after its decimal separator is set to
        /// '.', so a value such as 37.5 parses the same way on any server locale.
        /// </summary>
        private CultureInfo cult = new CultureInfo("ru-RU");
        /// <summary>
        /// Holds the command being sent. CanSendCommand refuses new commands while it is set, and
        /// both SendCommand and CancelCommand reset it to null.
        /// </summary>
        private Tmsg LastKom = null;

        public IntelliTracX()
        {
            this.Name = "IntelliTrac-X";
            this.proto_pref = "itx8";
            this.cult.NumberFormat.NumberDecimalSeparator = ".";
        }

        public override bool checkProtocol(byte[] data, int len, out string _IMEI)
        {
            _IMEI = "";
            int index = 0;
            int loop = 0;
            while (index < len)
            {
                loop++;
                // Text form: fixed bytes at offsets 0, 1, 10, 11, 12 and 25, with 26 bytes needed
                // from index. The first ten characters are the identifier.
                if (((((index + 0x19) < len) && (data[index] == 0x31)) && ((data[index + 1] == 0x30) && (data[index + 10] == 0x2c) &&
                    (data[index + 11] == 50) && (data[index + 12] == 0x30))) && ((data[index + 0x19] == 0x2c)))
                {
                    for (int i = 0; i <= 9; i++)
                        _IMEI = _IMEI + Convert.ToChar(data[index + i]).ToString();
                    return true;
                }
                // Binary form: two marker bytes with at least 8 bytes from index. If a ninth byte
                // is present it must be 0xFA or 0x31, otherwise detection fails at once without
                // trying later offsets. The identifier is the uint at offset 4, left-padded with
                // zeros to ten digits, so 12345 becomes 0000012345.
                if (((((index + 7) < len) && (data[index] == 0xfa)) && (data[index + 1] == 0xf8)))
                {
                    if (len > index + 0x08)
                    {
                        if (!(data[index + 8] == 0xfa))
                        {
                            if (!(data[index + 8] == 0x31))
                                return false;
                        }
                        if (!(data[index + 8] == 0x31))
                        {
                            if (!(data[index + 8] == 0xfa))
                                return false;
                        }
                    }
                    _IMEI = FM.Digy.ByteConverter.getUintFromLI(data, index + 4).ToString();
                    _IMEI = _IMEI.PadLeft(10, '0');
                    return true;
                }
                index++;
                if (loop > len)
                {
                    index = len;
                }
            }
            return false;
        }

        public override Tworker getNew()
        {
            return new IntelliTracX();
        }

        public override int ProcessData(byte[] data, int len)
        {
            // Reads accumulate in Buff, and attempts limits the loop to one pass per newly read
            // byte.
            base.Buff.add(data, 0, len);
            int attempts = len;
            try
            {
                while (base.Buff.BuffHaveData() && (attempts > 0))
                {
                    attempts--;
                    if (((((base.Buff.getLength() > 0x19) && (base.Buff.getByte(0) == 0x31)) && ((base.Buff.getByte(1) == 0x30) &&
                        (base.Buff.getByte(10) == 0x2c) && (base.Buff.getByte(11) == 50))) && ((base.Buff.getByte(12) == 0x30) && 
                        (base.Buff.getByte(0x19) == 0x2c))))
                    {
                        // A text record is collected up to its carriage return and consumed
                        // together with it. Without the return, the call stops and the partial
                        // record waits for the next read.
                        string text = "";
                        int index = 0;
                        StringBuilder builder = new StringBuilder();
                        while ((index < base.Buff.getLength()) && (Convert.ToChar(base.Buff.getByte(index)) != '\r'))
                        {
                            builder.Append(Convert.ToChar(base.Buff.getByte(index++)));
                        }
                        text = builder.ToString();
                        if (Convert.ToChar(base.Buff.getByte(index)) != '\r')
                        {
                            return 0;
                        }
                        MTInfo info = this.Razbor_ITX(text);
                        this.ToDB(info);
                        base.Buff.NextByteStartSection(index + 1);
                    }
                    else if ((base.Buff.getLength() >= 8) && ((base.Buff.getByte(0) == 0xfa) && (base.Buff.getByte(1) == 0xf8)))
                    {
                        // The 8-byte binary packet is sent back unchanged as its acknowledgement.
                        byte[] tdb = null;
                        base.Buff.getPaket(0x08, out tdb);
                        this.ITx8SendConfirm(tdb);
                        base.Buff.NextByteStartSection(0x08);
                    }
                    else if ((base.Buff.getLength() >= 3) && (base.Buff.getByte(0) == 0x24))
                    {
                        // A 0x24 reply whose next two bytes match is a command acknowledgement and
                        // takes 5 bytes. Any other 0x24 line is passed to RecivedText up to its
                        // carriage return.
                        if ((base.Buff.getByte(1) == 0x4f) && (base.Buff.getByte(2) == 0x4b))
                        {
                            this.RecivedKom();
                            base.Buff.NextByteStartSection(5);
                        }
                        else
                        {
                            string text = "";
                            int index = 0;
                            StringBuilder builder = new StringBuilder();
                            while ((index < base.Buff.getLength()) && (Convert.ToChar(base.Buff.getByte(index)) != '\r'))
                            {
                                builder.Append(Convert.ToChar(base.Buff.getByte(index++)));
                            }
                            text = builder.ToString();
                            if (Convert.ToChar(base.Buff.getByte(index)) != '\r')
                            {
                                return 0;
                            }
                            this.RecivedText(text);
                            base.Buff.NextByteStartSection(index + 1);
                        }
                    }
                    else
                    {
                        // Anything unrecognised drops one byte, so that a later record start can
                        // be found.
                        base.Buff.NextByteStartSection();
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are logged, clear the whole buffer and return 0, like every other path.
                base.ToLog("Ошибка обработки принятых данных", exception);
                base.Buff.clear();
                return 0;
            }
            return 0;
        }

        private void ITx8SendConfirm(byte[] tdb)
        {
            try
            {
                this.SendAnswer(tdb);
            }
            catch (Exception exception)
            {
                this.ToLog("ITx8SendConfirm error", exception);
            }
        }

        public override bool SendCommand(Tmsg command)
        {
            if (!string.IsNullOrEmpty(command.Message))
            {
                // LastKom is set only for the span of the send, so after a completed send
                // CanSendCommand is true again.
                LastKom = command;
                string s = command.Message + "\r\n";
                byte[] tdb = System.Text.Encoding.ASCII.GetBytes(s);
                this.SendAnswer(tdb);
                KomSended(LastKom);
                LastKom = null;
            }
            return true;
        }

        public override bool CancelCommand()
        {
            LastKom = null;
            return true;
        }

        public override bool CanSendCommand()
        {
            if (LastKom == null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Splits the record on commas. Field 0 is the identifier, 1 the time, 2 and 3 longitude
        /// and latitude, 4 speed, 5 course, 6 altitude, 7 satellites, 8 the reason code, 9 and 10
        /// the input and output bitmasks, and 11 and 12 the analog inputs. Too few fields or an
        /// unparsable number logs the error and returns null.
        /// </summary>
        private MTInfo Razbor_ITX(string Paket)
        {
            MTInfo info = new MTInfo();
            info.SRVDate = DateTime.Now.ToUniversalTime();
            try
            {
                string[] strArray = Paket.Split(new char[] { ',' });
                info.IMEI = strArray[0];
                // The reason code is stored as act, and bb is 1 only when it equals 1.
                int reason = int.Parse(strArray[8]);
                info.addSensor("act", (double)reason);
                if (reason == 1)
                    info.addSensor("bb", 1.0);
                else
                    info.addSensor("bb", 0.0);
                try
                {
                    string dateText = "";
                    // Field 1 is read as fourteen digits, year first, and rewritten as
                    // year.month.day hour:minute:second for the culture parser. A malformed time
                    // is ignored and leaves MTDate as MTInfo initialised it.
                    dateText = strArray[1].Substring(0, 4) + "." + strArray[1].Substring(4, 2) + "." + strArray[1].Substring(6, 2) +
                        " " + strArray[1].Substring(8, 2) + ":" + strArray[1].Substring(10, 2) + ":" + strArray[1].Substring(12, 2);
                    info.MTDate = DateTime.Parse(dateText, this.cult);
                }
                catch
                {
                }
                // A coordinate field of two characters or fewer is stored as 0.
                if (strArray[2].Length > 2)
                    info.addSensor("lon", double.Parse(strArray[2], this.cult.NumberFormat));
                else
                    info.addSensor("lon", 0);
                if (strArray[3].Length > 2)
                    info.addSensor("lat", double.Parse(strArray[3], this.cult.NumberFormat));
                else
                    info.addSensor("lat", 0);
                info.addSensor("alt", double.Parse(strArray[6], this.cult.NumberFormat));
                info.addSensor("speed", double.Parse(strArray[4], this.cult.NumberFormat));
                info.addSensor("angle", double.Parse(strArray[5], this.cult.NumberFormat));
                
                if (strArray[7].Length > 0)
                {
                    info.addSensor("sat", (double)(byte.Parse(strArray[7])));
                }
                else
                {
                    info.addSensor("sat", 0);
                }

                string inputs = "";
                // Each mask is a decimal byte turned into eight binary digits, and reading the
                // string from its end makes di1 the lowest bit. Example: 5 gives 00000101, so di1
                // and di3 are 1 and the rest are 0.
                byte bits = byte.Parse(strArray[9]);
                inputs = Convert.ToString(bits, 2);
                while (inputs.Length < 8)
                {
                    inputs = "0" + inputs;
                }
                int sensorNo = 1;
                for (int i = 7; i >= 0; i--)
                {
                    info.addSensor("di" + sensorNo++, (double)((inputs[i] == '1') ? 1 : 0));
                }
                // Outputs follow the same rule as do1 to do8.
                string outputs = "";
                bits = byte.Parse(strArray[10]);
                outputs = Convert.ToString(bits, 2);
                while (outputs.Length < 8)
                {
                    outputs = "0" + outputs;
                }
                sensorNo = 1;
                for (int j = 7; j >= 0; j--)
                {
                    info.addSensor("do" + sensorNo++, (double)((outputs[j] == '1') ? 1 : 0));
                }
                info.addSensor("ai1", double.Parse(strArray[11], this.cult.NumberFormat));
                info.addSensor("ai2", double.Parse(strArray[12], this.cult.NumberFormat));
            }
            catch (Exception exception)
            {
                base.ToLog("razbor_it_x error", exception);
                return null;
            }
            return info;
        }
    }
}
