using System;
using System.IO;
using IxmeTec;

namespace Example
{
    /// <summary>
    /// Does the host's part for one capture file of raw bytes a device sent: the registry
    /// identifies the protocol, a worker of it decodes the bytes, and each record (GetStr) and
    /// each answer to the device (hex) is printed.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: Example.exe <capture file>");
                return 2;
            }
            byte[] data = File.ReadAllBytes(args[0]);
            var registry = new SupportedProtocols();
            registry.InitializeProtocols();
            Tworker proto;
            string imei = registry.checkProtocol(data, data.Length, out proto);
            if (proto.Name == "")
            {
                Console.WriteLine("no protocol matches");
                return 1;
            }
            Console.WriteLine("protocol " + proto.Name + ", device " + imei);

            Tworker worker = registry.getProtocol(proto.Name);
            worker.IMEI = imei;
            worker.OnToDB = (mt, pref) =>
            {
                if (mt != null)   // a refused frame comes as a null record
                    Console.WriteLine("record " + mt.GetStr());
            };
            worker.OnAnswer = p => Console.WriteLine("answer " + BitConverter.ToString(p).Replace('-', ' '));
            worker.OnText = (oid, tw, text) => Console.WriteLine("text " + text);
            worker.OnLog = (id, text, ex) => Console.WriteLine("log " + text + " " + ex);
            worker.ProcessData(data, data.Length);
            return 0;
        }
    }
}
