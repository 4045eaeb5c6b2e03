/*
 * Declares delegate types whose signatures carry decoded MTInfo records, reply bytes, connection
 * closes, log lines, and terminal commands and text tied to a Tworker. Further delegates cover
 * photo files that are created, appended to and renamed by object id.
 */
using System;

namespace IxmeTec
{
    public delegate void ToDBDelegate(MTInfo _MTInfo, string proto_pref);
    public delegate void TWanswerDelegate(Byte[] _paket);
    public delegate void TWcloseConnDelegate();
    public delegate void LogTWDelegate(string imei, string text, string ex);
    public delegate void KomFromTerminal(UInt64 oid, Tworker tworker);
    public delegate void KomSendedToTerminal(UInt64 oid, Tmsg command, Tworker tworker);
    public delegate void TextFromTerminal(UInt64 oid, Tworker tworker, string text);
    public delegate string GetFileStringPhotoDelegate(UInt64 object_id, string file_name);
    public delegate void ToNewPhotoDelegate(UInt64 object_id, DateTime dt, string file_name, int size);
    public delegate void ToAppendPhotoDelegate(UInt64 object_id, string file_name, int offset, Byte[] data, int start, int len);
    public delegate void ToReNamePhotoDelegate(UInt64 object_id, string old_file_name, string new_file_name, DateTime dt, bool EXIFdatetime);

}
