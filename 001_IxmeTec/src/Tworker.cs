using System;
using System.Collections.Generic;

namespace IxmeTec
{
    /// <summary>
    /// Base of every protocol decoder, and the bare worker the registry hands out when no protocol
    /// matches: it matches nothing, consumes nothing and refuses commands. A host (the tracking
    /// server) takes one per connection, sets ObjectId and the delegates it wants, and feeds it
    /// the received bytes with ProcessData; an unset delegate does nothing.
    /// </summary>
    public class Tworker
    {
        public string Name = "";
        public string proto_pref = "";
        public string IMEI = "";
        public TBuff Buff = new TBuff();
        public bool CanChangeProto = false;
        public bool ProtocolUseConfirm = false;
        /// <summary>Password sent with commands.</summary>
        public string pass = "";
        /// <summary>1 turns on ARNAVI's raw log, kept per POST.</summary>
        public int saveonoff = 0;
        public string POST = "";

        /// <summary>Id of the connection's object, handed to the keyed delegates.</summary>
        public UInt64 ObjectId = 0;
        public ToDBDelegate OnToDB;
        public TWanswerDelegate OnAnswer;
        public LogTWDelegate OnLog;
        public KomFromTerminal OnKomFromTerminal;
        public KomSendedToTerminal OnKomSended;
        public TextFromTerminal OnText;
        public GetFileStringPhotoDelegate OnGetFileStringPhoto;
        public ToNewPhotoDelegate OnNewPhoto;
        public ToAppendPhotoDelegate OnAppendPhoto;
        public ToReNamePhotoDelegate OnReNamePhoto;

        public virtual Tworker getNew() { return new Tworker(); }
        public virtual bool checkProtocol(byte[] data, int len, out string _IMEI) { _IMEI = ""; return false; }
        public virtual int ProcessData(byte[] data, int len) { return 0; }
        public virtual bool SendCommand(Tmsg command) { return false; }
        public virtual bool CancelCommand() { return false; }
        public virtual bool CanSendCommand() { return false; }
        public virtual byte[] getMessage(List<MTInfo> pakets) { return null; }
        public virtual byte[] getFirstMessage(string IMEI) { return null; }
        public virtual bool checkMessageAnswer(byte[] data, int len) { return false; }

        protected void ToDB(MTInfo info) { if (OnToDB != null) OnToDB(info, proto_pref); }
        protected void SendAnswer(byte[] paket) { if (OnAnswer != null) OnAnswer(paket); }
        protected void ToLog(string text) { if (OnLog != null) OnLog(IMEI, text, ""); }
        protected void ToLog(string text, Exception ex) { if (OnLog != null) OnLog(IMEI, text, ex == null ? "" : ex.ToString()); }
        protected void RecivedText(string text) { if (OnText != null) OnText(ObjectId, this, text); }
        protected void RecivedKom() { if (OnKomFromTerminal != null) OnKomFromTerminal(ObjectId, this); }
        protected void KomSended(Tmsg command) { if (OnKomSended != null) OnKomSended(ObjectId, command, this); }

        // The photo being received: begun under the name the host makes of the device's name and
        // appended to in pieces; ending it hands it to the host to rename (by its EXIF date if asked).
        string photoFile = null;
        DateTime photoDate;
        int photoOffset = 0;

        protected void ToNewPhoto(DateTime dt, string file_name, int size)
        {
            string name = OnGetFileStringPhoto != null ? OnGetFileStringPhoto(ObjectId, file_name) : file_name;
            photoFile = name;
            photoDate = dt;
            photoOffset = 0;
            if (OnNewPhoto != null) OnNewPhoto(ObjectId, dt, photoFile, size);
        }

        /// <summary>A piece with no photo begun (GalileoSky) begins one named by the time.</summary>
        protected void ToAppendPhoto(byte[] data, int start, int len)
        {
            ToAppendPhoto(data, start, len, photoOffset);
        }

        protected void ToAppendPhoto(byte[] data, int start, int len, int offset)
        {
            if (photoFile == null)
                ToNewPhoto(DateTime.UtcNow, DateTime.UtcNow.ToString("yyyyMMdd_HHmmss") + ".jpg", 0);
            if (OnAppendPhoto != null) OnAppendPhoto(ObjectId, photoFile, offset, data, start, len);
            photoOffset = offset + len;
        }

        /// <summary>EXIFdatetime asks the host to date the photo from its EXIF data.</summary>
        protected void ToEndPhoto(bool EXIFdatetime)
        {
            if (photoFile == null) return;
            if (OnReNamePhoto != null) OnReNamePhoto(ObjectId, photoFile, photoFile, photoDate, EXIFdatetime);
            photoFile = null;
        }
    }
}
