using System;

namespace EGFirmwareLoader
{
    /// <summary>
    /// Events of usbZenrerexDevice, handed in by MainForm (configureDevice).
    /// </summary>
    public delegate void addToLogInDir(string msg);
    public delegate void ZenrerexWriteParamResult(int id, int result);
    public delegate void DebugLineAddDelegate(string task, string type, string msg, DateTime now, string msg_id, string sig_id);
    public delegate void UserDataReadParamResultDelegate(int id, string str);
}
