/*
 * Talks to one device over a pair of endpoints. connect opens the device and starts the endpoint
 * reader, whose DataReceived handler feeds each byte through a state machine that frames packets
 * starting with 0x7E. Complete frames pass a CRC-8 check and go to UserDataProcess (type 1:
 * parameter values and write results) or DebugDataProcess (type 2: tagged debug lines), which
 * report through the public delegate fields. Outgoing requests are wrapped by SendUserCommand in
 * the same frame layout with a trailing CRC. The parser fields carry state from byte to byte, so
 * bytes must arrive in order, and disconnect tears everything down and clears device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LibUsbDotNet;
using LibUsbDotNet.LibUsb;
using LibUsbDotNet.Main;
using System.Threading;

namespace EGFirmwareLoader
{
    public class usbZenrerexDevice
    {
        /// <summary>
        /// Text after '!' in the USB serial string; connect uses it to check that the device is
        /// still attached.
        /// </summary>
        public string name;

        /// <summary>
        /// Callbacks for the owner; each is invoked through a wrapper that skips a null delegate
        /// and swallows anything it throws, so a failing handler cannot stop the receive loop.
        /// </summary>
        public addToLogInDir toLog_event;
        public ZenrerexWriteParamResult WriteParamResult_event;
        public DebugLineAddDelegate DebugLineAdd_event;
        public UserDataReadParamResultDelegate UserDataReadParamResult_event;

        /// <summary>
        /// Set by usbUtils.parseFromListRegisties before connect; disconnect sets it to null.
        /// </summary>
        public UsbDevice device = null;
        public UsbRegistry registry = null;

        public bool isConnect = false; 
        /// <summary>
        /// True only while disconnect runs.
        /// </summary>
        public bool usb_closing_process = false;

        private UsbEndpointReader USBreader; 
        private UsbEndpointWriter USBwriter;

        /// <summary>
        /// Device replies arrive on endpoint 1 IN and commands go out on endpoint 3 OUT.
        /// </summary>
        private ReadEndpointID readEndPoint = ReadEndpointID.Ep01;
        private WriteEndpointID writeEndPoint = WriteEndpointID.Ep03;

        /// <summary>
        /// Receive state: 0 waits for 0x7E, 1 takes the type byte, 2 the first header byte, 3 the
        /// low length byte, 4 the debug high length byte, and 5 collects payload bytes and then the
        /// CRC.
        /// </summary>
        private int rcv_state = 0;
        private int packet_id = 0;
        private int debug_id = 0;
        private int length_hi=0;
        /// <summary>
        /// Payload bytes still to collect in state 5; the byte that arrives once it reaches 0 is
        /// the CRC.
        /// </summary>
        private int length = 0;
        /// <summary>
        /// Bytes of the frame being assembled, 0x7E included, because the CRC check runs over the
        /// whole frame.
        /// </summary>
        List<byte> packet = new List<byte>();
        const int DEBUG_STATE_SIZE = 0x16;

        void AddToLog(string msg)
        {
            try
            {
                if (toLog_event != null)
                    toLog_event(msg);
            }
            catch { }
        }

        void zenrerexWriteParamResult(int id, int result)
        {
            try
            {
                if (WriteParamResult_event != null)
                    WriteParamResult_event(id, result);
            }
            catch { }

        }

        void UserDataReadParamResult(int id, string str)
        {
            try
            {
                if (UserDataReadParamResult_event != null)
                    UserDataReadParamResult_event(id, str);
            }
            catch { }

        }

        public bool connect() 
        {
            try 
            { 
                // Re-enumerates and looks for a device with the same name; the handle then opened
                // is this object's own device, not the one just found.
                List<usbZenrerexDevice> lst=usbUtils.getZenrerexDevices();
                bool ok=false;
                foreach (usbZenrerexDevice dev in lst)
                    if (dev.name == this.name)
                    {
                        ok=true;
                        break;
                    }
                if(!ok)
                {
                    usbUtils.lastError = "Указанное устройство в данный момент не подключено!";
                    AddToLog("Указанное устройство в данный момент не подключено!");
                    return false;
                }
                device.Open();
               
                // SetConfiguration and ClaimInterface are only available when the backend exposes
                // the whole device through IUsbDevice; otherwise the open handle is used as is.
                IUsbDevice wholeUsbDevice = device as IUsbDevice; 
                if (wholeUsbDevice != null) 
                { 
                    wholeUsbDevice.SetConfiguration(1); 
                    wholeUsbDevice.ClaimInterface(0); 
                }
                USBreader = device.OpenEndpointReader(readEndPoint);
                USBwriter = device.OpenEndpointWriter(writeEndPoint);
                
                // Setting DataReceivedEnabled starts the reader's background read loop, so
                // OnRxEndPointData and every callback it reaches run on that thread, not the
                // caller's.
                USBreader.DataReceived += (OnRxEndPointData);
                USBreader.DataReceivedEnabled = true;
                // UsbErrorEvent is static, so each connected object adds its own handler, which
                // disconnect or halfdisconnect removes.
                UsbDevice.UsbErrorEvent += (OnUsbError);
                isConnect = true;
                return true;
            }
              catch (Exception ex)
            {
                usbUtils.lastError = ex.Message;
                AddToLog("usbZenrerexDevice connect error: " + ex.ToString());
                // The handle opened above is not left open.
                if (device.IsOpen)
                    device.Close();
            }
            return false;
        }

        public void disconnect()
        {
            try
            {
                // Stays true for the whole teardown and is cleared on both the success path and
                // the error path.
                usb_closing_process = true;
                if (device.IsOpen && isConnect)
                {
                    isConnect = false;
                    // The handler is removed before Abort so that no data arriving during shutdown
                    // reaches the parser; Abort stops pending transfers before the endpoints are
                    // disposed.
                    if (USBreader != null)
                    {
                        USBreader.DataReceived -= (OnRxEndPointData);
                        USBreader.Abort();
                        USBreader.Dispose();
                        USBreader = null;
                    }
                    if (USBwriter != null)
                    {
                        USBwriter.Abort();
                        USBwriter.Dispose();
                        USBwriter = null;
                    }
                    device.ActiveEndpoints.Clear();
                    IUsbDevice wholeUsbDevice = device as IUsbDevice;
                    if (wholeUsbDevice != null)
                    {
                        wholeUsbDevice.ReleaseInterface(0);
                    }
                    device.Close();
                }

                // Runs even when the device was not open, so device is null afterwards and this
                // object needs a fresh device from usbUtils before it can connect again.
                device = null;
                UsbDevice.UsbErrorEvent -= (OnUsbError);            
                // Exit is a static, library-wide call rather than one for this device only.
                UsbDevice.Exit();
                AddToLog("USb close success");
                usb_closing_process = false;
            }
            catch (Exception ex)
            {
                usbUtils.lastError = "Ошибка закрытия USB порта: " + ex.ToString();
                AddToLog("Ошибка закрытия USb порта -" + ex.ToString());
                usb_closing_process = false;
            }
        }

        /// <summary>
        /// Each byte is parsed on its own; an exception resets the state machine to waiting for
        /// 0x7E, and the rest of the buffer is still parsed.
        /// </summary>
        private void OnRxEndPointData(object sender, EndpointDataEventArgs e)
        {
            for (int i = 0; i < e.Count; i++)
            {
                try
                {
                    ProcessNextByte(e.Buffer[i]);
                }
                catch (Exception ex) 
                {
                    AddToLog("rcverror: " + ex.ToString());
                    packet.Clear();
                    rcv_state = 0;
                }
            }
        }

        const int MAX_LENGTH = 1024;
        /// <summary>
        /// Frames start with 0x7E and a type byte, followed by a header that depends on the type.
        /// Type 1 or 4 has two length bytes whose big-endian value counts the payload plus 2, so
        /// 0x00 0x05 means 3 payload bytes, then the CRC, for 8 bytes in all. Type 2 has a debug
        /// kind byte and then the same two length bytes, except kind 0x15, which ends after one
        /// more byte. Type 3 is a fixed 25-byte frame. Any other type is dropped, and bytes outside
        /// a frame are ignored until the next 0x7E.
        /// </summary>
        private void ProcessNextByte(byte buf) 
        {
            if (buf == 0x7E && rcv_state == 0) 
            {
                rcv_state = 1;
                packet.Add(buf);
                return;
            }
            if (rcv_state == 1) 
            {
                packet_id = buf;
                packet.Add(buf);
                rcv_state = 2;
                return;
            }
            if (rcv_state == 2) 
            {
                //User data
                if (packet_id == 1 || packet_id == 4)
                {
                    length_hi = buf;
                    packet.Add(buf);
                    rcv_state = 3;
                    return;
                }
                // Debug data
                if (packet_id == 2)
                {
                    debug_id = buf;
                    packet.Add(buf);
                    rcv_state = 4;
                    return;
                }
                //overfrow packet
                if (packet_id == 3)
                {
                    // Fixed size: this byte, 21 more and one final byte complete the frame.
                    length = 21;
                    packet.Add(buf);
                    rcv_state = 5;
                    return;
                }
                packet.Clear();
                rcv_state = 0;
                return;
            }
            if(length>0 && rcv_state == 5)
            {
                packet.Add(buf);
                length--;
                return;
            }
            // Only types 1 and 2 are handed on; frames of other types are collected and then
            // cleared here.
            if (length == 0 && rcv_state == 5)
            {
                packet.Add(buf);
                if (packet_id == 1)
                {
                    this.UserDataProcess(packet);
                }
                if (packet_id == 2)
                {
                    this.DebugDataProcess(packet, DateTime.Now);
                }
                packet.Clear();
                rcv_state = 0;
                return;
            }
            if (rcv_state == 3) 
            {
                // The length field counts 2 more than the payload. A field below 2 gives a
                // negative length and, like one above MAX_LENGTH, drops the frame; a field of
                // exactly 2 means no payload, only the CRC.
                length = length_hi * 256 + buf-2;
                if(length>MAX_LENGTH || length<0)
                {
                    AddToLog(String.Format("Error length recived - {0}",length.ToString()));
                    packet.Clear();
                    rcv_state = 0;
                    return;
                }
                packet.Add(buf);
                rcv_state = 5;
                return;
            }
            if (rcv_state == 4)
            {
                // Kind 0x15 frames are only four bytes: 0x7E, 0x02, 0x15 and this last byte, which
                // is checked as the CRC.
                if (debug_id == 0x15)
                {
                    length = 0;
                    packet.Add(buf);
                    this.DebugDataProcess(packet, DateTime.Now);
                    packet.Clear();
                    rcv_state = 0;
                    return;
                }
                // For other kinds this byte is the high length byte, and state 3 reads the low one
                // as for type 1.
                length_hi = buf;
                packet.Add(buf);
                rcv_state = 3;
            }

        }

        /// <summary>
        /// The payload starts at index 4. The first byte's 0x40 bit marks a two-byte id whose high
        /// part is the low six bits, so 0x41 0x07 gives id 0x107, while 0x05 alone gives id 5. Its
        /// 0x80 bit marks a write result; otherwise the rest up to the CRC is a read value.
        /// </summary>
        private void UserDataProcess(List<byte> packet) 
        {

            if (!crc_chek(packet))
            {
                AddToLog("UPacket CRC Error \r\n");
                return;
            }
            int offset=4;
            int id=0;
            byte id_hibit = packet[offset];
            if ((id_hibit & 0x40) == 0x40)
            {
                id = (id_hibit & 0x3f) * 256 + packet[offset + 1];
                offset += 2;
            }
            else
            {
                id = id_hibit & 0x3f;
                offset += 1; 
            }

            if ((id_hibit & 0x80) == 0x80)
            {
                // For a write result the status is the last byte before the CRC, wherever the id
                // ends.
                offset = packet.Count;
                try { zenrerexWriteParamResult(id, packet[offset-2]); }
                catch { }
            }
            else
            {
                string mode_str = "b";
                string value_str = "";
                int value = 0;
                // Counts the value bytes, leaving out the trailing CRC.
                int data_len = packet.Count - offset - 1;

                // The format is chosen by id: text for a few ids, little-endian words for 0x72,
                // 0x73 and 0x8c, a full hex string for 0x10b, and hex of one byte otherwise.
                bool is_text = id == 0x71 | id == 0xb8 | id == 0x107 | id == 0x7f | id == 0x120;
                if (is_text)
                    mode_str = "s";
                if (id == 0x72 | id == 0x73 | id == 0x8c)
                    mode_str = "w";
                if (id == 0x10b)
                    mode_str = "b2";

                for (int i = 0; i < data_len; i++)
                {
                    if (mode_str == "s")
                    {
                        // Text stops at a 0 or 0xFF byte; each byte becomes the char with that
                        // code.
                        if (packet[offset] == 0 || packet[offset] == 0xff)
                            break;
                        value_str += ((char)packet[offset]).ToString();
                    }
                    if (mode_str == "b")
                    {
                        // Overwritten on each pass, so only the last value byte is reported, as
                        // two hex digits.
                        value_str = packet[offset].ToString("X2");
                    }
                    if (mode_str == "b2")
                    {
                        value_str += packet[offset].ToString("X2");
                    }
                    if (mode_str == "w")
                    {
                        // The first byte is the low byte and each later one adds 256 times itself,
                        // so 0x34 0x12 gives 4660; a single byte leaves the text empty.
                        if (i == 0)
                            value = packet[offset];
                        else
                        {
                            value = value + 256 * packet[offset];
                            value_str = value.ToString();
                        }
                    }
                    offset++;
                }
                UserDataReadParamResult(id, value_str);
            }
        }

        /// <summary>
        /// The frame is 0x7E, 0x02, kind, two big-endian length bytes L, then payload up to index
        /// L+2 with the CRC at L+3. Byte 5 names the task and byte 6 starts the kind-specific
        /// fields. The kind is checked before byte 5 is read because a 0x15 frame is only four
        /// bytes long.
        /// </summary>
        public void DebugDataProcess(List<byte> packet,DateTime time) 
        {
            if (!crc_chek(packet))
            {
                AddToLog("CRC Error \r\n");
                return;
            }

            string task = "";

            if (packet[2] == 0x15)//send buffer overflow
            {
                AddToLog("buffer overflow");
                return;
            }

            // Unknown task codes leave the task name empty.
            switch (packet[5])
            {
                case 0x01: task = "MASTER"; break;
                case 0x02: task = "GSM"; break;
                case 0x03: task = "GPS"; break;
                case 0x04: task = "IO"; break;
                case 0x05: task = "BB"; break;
                case 0x06: task = "Serial0"; break;
                case 0x07: task = "Serial1"; break;
                case 0x08: task = "Serial2"; break;
                case 0x09: task = "Serial3"; break;
                case 0x0a: task = "USER"; break;
            }

            int length = packet[3] *256 + packet[4];


            if (packet[2] == 0x11)
            {
                #region Indexed String
                // The name is packet[6] bytes from index 7, and the text fills the rest, L-4-name
                // bytes, up to the CRC; with L = 12 and a 3-byte name the text is bytes 10 to 14.
                // The guard keeps that count from going negative. Both are decoded with Windows
                // code page 1251, and line breaks become spaces so the entry stays on one line.
                int name_length = packet[6];
                if (name_length + 4 > length) return;

                string text_name = Encoding.GetEncoding(1251).GetString(packet.ToArray(), 7, name_length);
                string data_string = Encoding.GetEncoding(1251).GetString(packet.ToArray(), 7 + name_length, length - 7 - name_length + 3);
                data_string=data_string.Replace("\r", " ");
                data_string = data_string.Replace("\n", " ");
                DebugLineAdd(task, text_name, data_string, time,"","");
                #endregion
            }
          

            if (packet[2] == 0x10)
            {
                #region Indexed Message
                // The message id is big-endian in bytes 6 and 7, and the text runs from byte 8 up
                // to the CRC.
                int msg_id = packet[6] * 256 + packet[7];
                string sig_id = "";
                string data_string = Encoding.GetEncoding(1251).GetString(packet.ToArray(), 8, length - 5);
                data_string=data_string.Replace("\r", " ");
                data_string = data_string.Replace("\n", " ");
                #endregion
            }

            if (packet[2] == 0x12)
            {
                #region Message
                string msg_id = "";
                string text_string = "";
                // Hex dump of the bytes from index 8 up to the CRC.
                for (int i = 0; i < length - 5; i++)
                    text_string += packet[i + 8].ToString("x2") + " ";
                #endregion
            }

            if (packet[2] == 0x13)
            {
                #region Hex data String
                int name_length = packet[6];
                // This guard compares with the frame size, not with L; the bytes after the name,
                // up to the CRC, become space-separated hex.
                if (name_length + 7 > packet.Count) return;
                string text_name = Encoding.GetEncoding(1251).GetString(packet.ToArray(), 7, name_length);
                string data_string = "";
                for (int i = 0; i < length - 7 - name_length + 3; i++)
                    data_string += packet[i + 7 + name_length].ToString("x2") + " ";
                DebugLineAdd(task, text_name, data_string, time,"","");
                #endregion
            }

            if (packet[2] == 0x14)//SIGNAL
            {
                #region SIGNAL
                string task_cmd = "SIG_CMD";
                string reserved = "";
                // The signal id is little-endian in bytes 6 and 7, so 0x13 0x00 is 19, and it is
                // reported as decimal under the type SIG_CMD.
                int sig_id = packet[7] * 256 + packet[6];
                string data_string = (packet[7] * 256 + packet[6] ).ToString();
                // Except for signals 19 and 20, bytes 8 to 11 are printed highest first as one hex
                // value, and when L exceeds 7, bytes 12 to 15 follow in stored order.
                if (sig_id == 19 || sig_id == 20)
                    reserved = "";
                else
                    reserved = packet[11].ToString("x2")
                                        + packet[10].ToString("x2")
                                        + packet[9].ToString("x2")
                                        + packet[8].ToString("x2");
                if (length > 7)
                    reserved = reserved + " : " + packet[12].ToString("x2")
                                                + packet[13].ToString("x2")
                                                + packet[14].ToString("x2")
                                                + packet[15].ToString("x2");

                DebugLineAdd(task, task_cmd, data_string, time,"","");
                #endregion
            }

            if (packet[2] == 0x16)//State packed
            {
                #region State packed
                string task_cmd = "";
                string data_string_num_list = "";

                // The payload is L-5 bytes from index 8: 1, 2 or 4 bytes become a little-endian
                // unsigned number, and any other size becomes space-separated hex.
                if (length - 5 == 1)
                    data_string_num_list += packet[8].ToString();
                else
                    if (length - 5 == 2)
                        data_string_num_list += ((UInt16)(packet[8] + packet[9] * 0x100)).ToString();
                    else
                        if (length - 5 == 4)
                            data_string_num_list += ((UInt32)(packet[8] + packet[9] * 0x100
                                + packet[10] * 0x100 * 0x100
                                + packet[11] * 0x100 * 0x100 * 0x100)).ToString();
                        else
                        {
                            for (int i = 0; i < length - 5; i++)
                                data_string_num_list += packet[i + 8].ToString("x2") + " ";
                        }
                #endregion
            }

            if (packet[2] == 0x17)
            {
                #region Unsigned int String
                int name_length = packet[6];
                if (name_length + 7 > packet.Count) return;
                string text_name = Encoding.GetEncoding(1251).GetString(packet.ToArray(), 7, name_length);
                string data_string = "";
                uint num = 0;
                // Value length and start are as in the string kinds: L-4-name bytes from index
                // name+7. Bytes are little-endian, so 0x10 0x27 gives 10000; an empty value is
                // "0", and sizes other than 1, 2 or 4 are shown as hex.
                int len = length - 7 - name_length + 3;
                int index = name_length+4+3;
                if (len == 0)
                    data_string = "0";
                else
                    if (len == 1)
                    {
                        num = Convert.ToUInt32(packet[index]);
                        data_string += num.ToString();
                    }
                    else
                        if (len == 2)
                        {
                            num = Convert.ToUInt32(packet[index])
                                  + Convert.ToUInt32(packet[index + 1]) * 0x100;
                            data_string += num.ToString();
                        }
                        else
                            if (len == 4)
                            {
                                num = Convert.ToUInt32(packet[index])
                                    + Convert.ToUInt32(packet[index + 1]) * 0x100
                                    + Convert.ToUInt32(packet[index + 2]) * 0x100 * 0x100
                                    + Convert.ToUInt32(packet[index + 3]) * 0x100 * 0x100 * 0x100;

                                data_string += num.ToString();
                            }

                            else
                            {
                                for (int i = 0; i < len; i++)
                                    data_string += packet[i + index].ToString("x2") + " ";
                            }
                DebugLineAdd(task, text_name, data_string, time,"","");
                #endregion
            }

            if (packet[2] == 0x18)
            {
                #region Signed int String
                int name_length = packet[6];
                if (name_length + 7 > packet.Count) return;
                string text_name = Encoding.GetEncoding(1251).GetString(packet.ToArray(), 7, name_length);
                string data_string = "";
                int num = 0;
                int len = length - 7 - name_length + 3;
                int index = name_length + 4 + 3;
                if (len == 0)
                    data_string = "0";
                else
                    if (len == 1)
                    {
                        // A single byte is read as signed, so 0xFF gives -1. Two and four bytes go
                        // through BitConverter, which follows the host's byte order, so 0x18 0xFC
                        // gives -1000 on a little-endian machine. Other sizes leave the text
                        // empty.
                        num = (sbyte)(packet[index]);
                        data_string += num.ToString();
                    }
                    else
                        if (len == 2)
                        {
                            num = BitConverter.ToInt16(packet.ToArray(), index);
                            data_string += num.ToString();
                        }
                        else
                            if (len == 4)
                            {
                                num = BitConverter.ToInt32(packet.ToArray(), index);
                                data_string += num.ToString();
                            }
                DebugLineAdd(task, text_name, data_string, time,"","");
                #endregion
            }

            if (packet[2] == 0x19)
            {
                #region 2-Signed int List String
                int name_length = packet[6];
                if (name_length + 7 > packet.Count) return;
                string text_name = Encoding.GetEncoding(1251).GetString(packet.ToArray(), 7, name_length);
                string data_string = "";
                int len = length - 7 - name_length + 3;
                int index = name_length + 4 + 3;
                // Reads 2-byte signed values from index name+7 to the end of the value, each
                // followed by a comma.
                for (int i = index; i < index + len; i = i + 2)
                     data_string += BitConverter.ToInt16(packet.ToArray(), i).ToString() + ",";
                #endregion
            }
            

            if (packet[2] == 0x1a)
            {
                #region 4-Signed int List String
                int name_length = packet[6];
                if (name_length + 7 > packet.Count) return;
                string text_name = Encoding.GetEncoding(1251).GetString(packet.ToArray(), 7, name_length);
                string data_string = "";
                int len = length - 7 - name_length + 3;
                int index = name_length + 4 + 3;
                // Same as the 2-byte list, with 4-byte values.
                for (int i = index; i < index + len; i = i + 4)
                    data_string += BitConverter.ToInt32(packet.ToArray(), i).ToString() + ",";
                #endregion
            }
        }

        void DebugLineAdd(string task, string type, string msg, DateTime now,
                                                string msg_id, string sig_id)
        {
            try
            {
                if (DebugLineAdd_event != null)
                    DebugLineAdd_event(task, type, msg, now, msg_id, sig_id);
            }
            catch { }
        }



        /// <summary>
        /// Bitwise reflected CRC-8 with polynomial 0x8C and start value 0, run over the whole frame
        /// including its last byte. When that byte is the CRC of the bytes before it, the result is
        /// 0, so a zero result means the frame is intact.
        /// </summary>
        bool crc_chek(List<byte> packet)
        {
            byte cr = 0x00;
            for (int i = 0; i < packet.Count; i++)
            {
                cr = (byte)(cr ^ packet[i]);
                for (int j = 0; j < 8; j++)
                {
                    if ((cr & 0x01) > 0)
                        cr = (byte)((cr >> 1) ^ 0x8c);
                    else
                        cr = (byte)((cr >> 1));
                }
            }
            if (cr == 0) 
                return true;
            else 
                return false;
        }

         /// <summary>
         /// Same loop as crc_chek, but returns the value for SendUserCommand to append.
         /// </summary>
         byte crc_calculate(List<byte> packet)
        {
            byte cr = 0x00;
            for (int i = 0; i < packet.Count; i++)
            {
                cr = (byte)(cr ^ packet[i]);
                for (int j = 0; j < 8; j++)
                {
                    if ((cr & 0x01) > 0)
                        cr = (byte)((cr >> 1) ^ 0x8c);
                    else
                        cr = (byte)((cr >> 1));
                }
            }
            return cr;
        }
         /// <summary>
         /// Sends the text as parameter 261 (0x105) with the 0x40 two-byte-id and 0x80 flags, so
         /// the data starts 0xC1 0x05, followed by each char cut to its low 8 bits and a 0
         /// terminator.
         /// </summary>
         public void send_at_cmd(string cmd)
         {
             List<byte> data = new List<byte>();
             int parid = 261;
             byte hibit = (byte)(parid / 256);
             hibit = (byte)(hibit | 0x40 | 0x80);
             data.Add(hibit);
             data.Add((byte)(parid % 256));
             for (int i = 0; i < cmd.Length; i++)
                 data.Add((byte)(cmd[i]));
             data.Add(0);
             SendUserCommand(data);
         }

         /// <summary>
         /// Requests parameter 0x10f, waits one second, then detaches the receive and error
         /// handlers while leaving the device open.
         /// </summary>
         public void Reset()
         {
             requestParam(0x10f);
             Thread.Sleep(1000);
             halfdisconnect();
         }

        

         /// <summary>
         /// The id always goes out in two-byte form with 0x40 and 0x80 set, then a 0 byte: id 0x10f
         /// gives 0xC1 0x0F 0x00.
         /// </summary>
         public void requestParam(int id)
         {
             List<byte> data = new List<byte>();
             byte hibit = (byte)(id / 256);
             hibit = (byte)(hibit | 0x40 | 0x80);

             data.Add(hibit);
             data.Add((byte)(id % 256));
             data.Add(0);
             SendUserCommand(data);

         }

         /// <summary>
         /// Ids below 0x40 are sent as one byte with no flags, larger ones in the two-byte form
         /// with 0x40; no value follows.
         /// </summary>
         public void GetButtonClick(int index)
         {
              List<byte> data = new List<byte>();
              int parid = index;
              if(parid<0x40)
                data.Add((byte)(parid));
              else
              {
                  byte hibit = (byte)(parid / 256);
                  hibit |= 0x40;
                  data.Add(hibit);
                  data.Add((byte)(parid % 256));
              }
             SendUserCommand(data);
         }

         /// <summary>
         /// Uses the same id encoding with 0x80 added. Type "s" appends each char cut to 8 bits and
         /// a 0. Type "w" parses val as an unsigned 16-bit number and sends it low byte first; text
         /// outside 0 to 65535 throws out of this method. Any other type sends only the id.
         /// </summary>
         public void SetButtonClick(int index, string val, string val_type)
         {
             List<byte> data = new List<byte>();
             int parid = index;
             if (parid < 0x40)
                 data.Add((byte)(parid|0x80));
             else
             {
                 byte hibit = (byte)(parid / 256);
                 hibit = (byte)(hibit | 0x40 | 0x80 );
                 data.Add(hibit);
                 data.Add((byte)(parid % 256));
             }
             if (val_type == "s")
             {
                 for (int i = 0; i < val.Length; i++)
                     data.Add((byte)(val[i]));
                 data.Add(0);
             }
             if (val_type == "w")
             {
                 UInt16 ct = 0;
                 ct = Convert.ToUInt16(val);
                 data.Add((byte)(ct % 256));
                 data.Add((byte)(ct / 256));
             }
             SendUserCommand(data);
         }

         

         /// <summary>
         /// Needs a prior successful connect, since USBreader is used directly; the endpoints and
         /// the device stay open and isConnect is unchanged.
         /// </summary>
         public void halfdisconnect()
         {
             USBreader.DataReceived -= (OnRxEndPointData);
             UsbDevice.UsbErrorEvent -= (OnUsbError);
         }


         /// <summary>
         /// Frames data as 0x7E, 0x01, a big-endian length of data plus 2, the data, then the CRC
         /// of all of that; for 3 data bytes the frame starts 0x7E 0x01 0x00 0x05. Nothing is sent
         /// when the device is null or closed, and write errors, with a 2000 ms timeout, are only
         /// logged.
         /// </summary>
         public void SendUserCommand(List<byte> data)
         {
             List<byte> buf = new List<byte>();
             buf.Add(0x7e);
             buf.Add(0x01);
             buf.Add((byte)((data.Count + 0x02) / 256));
             buf.Add((byte)((data.Count + 0x02) % 256));
             for (int i = 0; i < data.Count; i++)
             {
                 buf.Add(data[i]);
             }
             buf.Add(crc_calculate(buf));
             if (device == null) return;
             if (!device.IsOpen) return;


             try
             {
                 int bytesWritten;
                 USBwriter.Write(buf.ToArray(), 2000, out bytesWritten); 
             }
             catch (Exception ex) 
             {
                 AddToLog("SendUserCommand error: " + ex.ToString());
             }
         }

         private void OnUsbError(object sender, UsbError e)
         {
             AddToLog("OnUsbError - " + e.ToString());
         }
    }

}
