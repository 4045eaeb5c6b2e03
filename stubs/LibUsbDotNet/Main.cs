// Stand-in for the LibUsbDotNet package (not served by NuGet here), not the real library: the
// LibUsbDotNet.Main types that 002_ZalveNix's usbUtils and usbZenrerexDevice call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LibUsbDotNet.LibUsb;

namespace LibUsbDotNet.Main
{
    public enum ReadEndpointID : byte { Ep01 = 0x81 }

    public enum WriteEndpointID : byte { Ep03 = 0x03 }

    public class EndpointDataEventArgs : EventArgs
    {
        internal EndpointDataEventArgs(byte[] buffer, int count) { Buffer = buffer; Count = count; }

        public byte[] Buffer { get; private set; }
        public int Count { get; private set; }
    }

    public class UsbDeviceFinder
    {
        internal readonly int vid, pid;

        public UsbDeviceFinder(int vid, int pid) { this.vid = vid; this.pid = pid; }
    }

    public class UsbDeviceInfo
    {
        internal UsbDeviceInfo(string serial) { SerialString = serial; }

        public string SerialString { get; private set; }
    }

    public class UsbRegistry
    {
        internal readonly int vid, pid;

        internal UsbRegistry(SimulatedTerminal terminal)
        {
            vid = SimulatedTerminal.Vid;
            pid = SimulatedTerminal.Pid;
            // Device is created once here from the simulated terminal's serial and is never null.
            // In LibUsbDotNet, reading Device opens the device and gives null when opening fails.
            Device = new UsbDevice(terminal.SerialString);
        }

        public UsbDevice Device { get; private set; }
    }

    public class UsbRegDeviceList : IEnumerable<UsbRegistry>
    {
        readonly List<UsbRegistry> registries;

        internal UsbRegDeviceList(IEnumerable<SimulatedTerminal> terminals)
            : this(terminals.Select(t => new UsbRegistry(t))) { }

        UsbRegDeviceList(IEnumerable<UsbRegistry> registries) { this.registries = registries.ToList(); }

        public UsbRegDeviceList FindAll(UsbDeviceFinder finder)
        {
            return new UsbRegDeviceList(registries.Where(r => r.vid == finder.vid && r.pid == finder.pid));
        }

        public IEnumerator<UsbRegistry> GetEnumerator() { return registries.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
