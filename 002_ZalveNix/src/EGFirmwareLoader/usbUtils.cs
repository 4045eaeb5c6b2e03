/*
 * Finds the attached devices this loader works with, by two routes. A WMI query over all Windows
 * plug-and-play entities is used to spot a DFU-mode device by its description. A LibUsbDotNet scan
 * by vendor and product id wraps each match in a usbZenrerexDevice named from its serial string.
 * Each lookup swallows exceptions and returns what it found so far, so an empty list or null can
 * mean either no match or a failed scan.
 */
using LibUsbDotNet;
using LibUsbDotNet.Main;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EGFirmwareLoader
{
    public class usbUtils
    {
        #region skip

        /// <summary>
        /// Returns every Win32_PnPEntity, not only USB devices; a missing property comes back null,
        /// which the string casts pass through, so any of the three fields may be null.
        /// </summary>
        public static List<USBDeviceInfo> GetUSBDevices()
        {
            List<USBDeviceInfo> devices = new List<USBDeviceInfo>();

            using (var searcher = new System.Management.ManagementObjectSearcher(@"Select * From Win32_PnPEntity"))
            {
                using (var collection = searcher.Get())
                {
                    foreach (var device in collection)
                    {
                        devices.Add(new USBDeviceInfo(
                        (string)device.GetPropertyValue("DeviceID"),
                        (string)device.GetPropertyValue("PNPDeviceID"),
                        (string)device.GetPropertyValue("Description")
                        ));

                    }
                    collection.Dispose();
                }
            }
            
            return devices;
        }

        /// <summary>
        /// Both finders match the same vendor id and differ only in product id; getZenrerexDevices
        /// scans with both.
        /// </summary>
        public static UsbDeviceFinder usbFinderZenrerex111 = new UsbDeviceFinder(0x0483, 0xF111);
        public static UsbDeviceFinder usbFinderZenrerex112 = new UsbDeviceFinder(0x0483, 0xF112);

        /// <summary>
        /// Static and shared by every device object; connect and disconnect in usbZenrerexDevice
        /// overwrite it, so it holds only the latest failure text.
        /// </summary>
        public static string lastError = string.Empty;

        #endregion

        /// <summary>
        /// The name is the text after the first '!' in the serial string, so "X!unit7" gives
        /// "unit7", "a!b!c" gives "b!c" and a serial without '!' gives an empty name. An exception
        /// on any entry ends the loop and returns the devices gathered before it.
        /// </summary>
        public static List<usbZenrerexDevice> parseFromListRegisties(UsbRegDeviceList lst)
        {
            List<usbZenrerexDevice> devices=new List<usbZenrerexDevice>();
            try{
            foreach (UsbRegistry usbRegistry in lst)
            {
                string[] buf;
                string name="";
                buf = usbRegistry.Device.Info.SerialString.Split(new char[] { '!' }, 2);
                if (buf.Length < 2) name = ""; else name = buf[1];
                usbZenrerexDevice dev = new usbZenrerexDevice();
                dev.device = usbRegistry.Device;
                dev.name = name;
                dev.registry=usbRegistry;
                devices.Add(dev);
            }
            }
            catch
            {
            }
            return devices;
        }
        
        /// <summary>
        /// Product 0xF112 matches are added before 0xF111 ones, so getZenrerexDevice, which takes
        /// the first entry, prefers them.
        /// </summary>
        public static List<usbZenrerexDevice> getZenrerexDevices()
        {
            List<usbZenrerexDevice> devices = new List<usbZenrerexDevice>();
            try
            {
                UsbRegDeviceList allDevices = UsbDevice.AllDevices;
                UsbRegDeviceList deviceList = allDevices.FindAll(usbFinderZenrerex112);
                devices.AddRange(parseFromListRegisties(deviceList));
                deviceList = allDevices.FindAll(usbFinderZenrerex111);//111
                devices.AddRange(parseFromListRegisties(deviceList));

            }
            catch(Exception)
            {
            }

            return devices;
        }

        public static usbZenrerexDevice getZenrerexDevice()
        {
          List<usbZenrerexDevice> devices=getZenrerexDevices();
          if (devices.Count > 0)
              return devices[0];
          return null;
        }

        /// <summary>
        /// Matching is case-sensitive: a description needs both "DFU" and "Mode", and if several
        /// match the last one wins, as it does for the "ZENREREX" out value. A null description
        /// throws inside the try and that entry is skipped.
        /// </summary>
        public static USBDeviceInfo getDFUDevice(out USBDeviceInfo zenrerex_device)
        {
            USBDeviceInfo dfu_device=null;
            zenrerex_device = null;
            List<USBDeviceInfo> devices=GetUSBDevices();
            foreach(USBDeviceInfo dev in devices)
            {
                try
                {
                    if (dev.Description.Contains("DFU") && dev.Description.Contains("Mode"))
                        dfu_device = dev;
                    if (dev.Description.Contains("ZENREREX"))
                        zenrerex_device = dev;
                }
                catch { }
            }
            return dfu_device;
        }


    }
    public class USBDeviceInfo
    {
        public USBDeviceInfo(string deviceID, string pnpDeviceID, string description)
        {
            DeviceID = deviceID;
            PnpDeviceID = pnpDeviceID;
            Description = description;
        }
        public string DeviceID { get; private set; }
        public string PnpDeviceID { get; private set; }
        public string Description { get; private set; }

        public override string ToString()
        {
            return string.Format("DeviceId: {0}\r\nPnpDeviceID: {1}\r\nDescription: {2}", DeviceID, PnpDeviceID, Description);
        }
    }
}
