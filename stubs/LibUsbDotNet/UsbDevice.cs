// Stand-in for the LibUsbDotNet package (not served by NuGet here), not the real library: only
// the members that 002_ZalveNix's usbUtils and usbZenrerexDevice call. No USB device is opened;
// the one device it lists is the simulated ZENREREX-112EG of LibUsbDotNet.LibUsb.SimulatedTerminal.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using LibUsbDotNet.LibUsb;
using LibUsbDotNet.Main;

namespace LibUsbDotNet
{
    /// <summary>
    /// A handle on a listed device. Frames written to its writer go to the terminal; the
    /// terminal's answers come back through its reader.
    /// </summary>
    public class UsbDevice
    {
        UsbEndpointReader reader;

        internal UsbDevice(string serial) { Info = new UsbDeviceInfo(serial); }

        public static event EventHandler<UsbError> UsbErrorEvent;

        /// <summary>Lists the simulated terminal while its file says it is attached.</summary>
        public static UsbRegDeviceList AllDevices
        {
            get { return new UsbRegDeviceList(SimulatedTerminal.Attached()); }
        }

        /// <summary>The real one shuts the USB library down; here there is nothing to shut.</summary>
        public static void Exit() { }

        public UsbDeviceInfo Info { get; private set; }
        public bool IsOpen { get; private set; }
        public List<UsbEndpointBase> ActiveEndpoints { get; } = new List<UsbEndpointBase>();

        public bool Open() { IsOpen = true; return true; }
        public bool Close() { IsOpen = false; return true; }

        public UsbEndpointReader OpenEndpointReader(ReadEndpointID id)
        {
            reader = new UsbEndpointReader();
            ActiveEndpoints.Add(reader);
            return reader;
        }

        public UsbEndpointWriter OpenEndpointWriter(WriteEndpointID id)
        {
            UsbEndpointWriter writer = new UsbEndpointWriter(this);
            ActiveEndpoints.Add(writer);
            return writer;
        }

        /// <summary>Goes to the attached terminal with this handle's serial string.</summary>
        internal void Send(byte[] frame)
        {
            SimulatedTerminal terminal = SimulatedTerminal.Find(Info.SerialString);
            if (terminal == null)
            {
                EventHandler<UsbError> handler = UsbErrorEvent;
                if (handler != null) handler(this, new UsbError("Write: the device is no longer attached"));
                return;
            }
            terminal.Receive(frame, answer => { UsbEndpointReader r = reader; if (r != null) r.Post(answer); });
        }
    }

    /// <summary>A whole-device handle; the simulated device's handles are not one.</summary>
    public interface IUsbDevice
    {
        bool SetConfiguration(byte config);
        bool ClaimInterface(int interfaceID);
        bool ReleaseInterface(int interfaceID);
    }

    public abstract class UsbEndpointBase : IDisposable
    {
        public virtual void Abort() { }
        public void Dispose() { Abort(); }
    }

    /// <summary>
    /// Raises DataReceived on its own thread, once reads are enabled, with each frame the terminal
    /// sends, a few milliseconds after it was sent (the time a device takes to answer).
    /// </summary>
    public class UsbEndpointReader : UsbEndpointBase
    {
        const int AnswerDelayMs = 20;
        readonly BlockingCollection<byte[]> frames = new BlockingCollection<byte[]>();
        Thread thread;

        public event EventHandler<EndpointDataEventArgs> DataReceived;

        public bool DataReceivedEnabled
        {
            get { return thread != null; }
            set
            {
                if (!value || thread != null) return;
                thread = new Thread(Run) { IsBackground = true, Name = "UsbEndpointReader" };
                thread.Start();
            }
        }

        internal void Post(byte[] frame)
        {
            try { frames.Add(frame); }
            catch (InvalidOperationException) { } // aborted
        }

        void Run()
        {
            foreach (byte[] frame in frames.GetConsumingEnumerable())
            {
                Thread.Sleep(AnswerDelayMs);
                if (frames.IsAddingCompleted) return;
                EventHandler<EndpointDataEventArgs> handler = DataReceived;
                if (handler != null) handler(this, new EndpointDataEventArgs(frame, frame.Length));
            }
        }

        public override void Abort() { frames.CompleteAdding(); }
    }

    public class UsbEndpointWriter : UsbEndpointBase
    {
        readonly UsbDevice device;

        internal UsbEndpointWriter(UsbDevice device) { this.device = device; }

        public void Write(byte[] buffer, int timeout, out int transferLength)
        {
            transferLength = buffer.Length;
            device.Send(buffer);
        }
    }

    public class UsbError : EventArgs
    {
        readonly string description;

        internal UsbError(string description) { this.description = description; }

        public override string ToString() { return description; }
    }
}
