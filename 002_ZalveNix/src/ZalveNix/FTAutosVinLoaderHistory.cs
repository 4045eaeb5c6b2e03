/*
 * Data contracts for a version history: a current version plus records that carry the version
 * text, a priority and Russian and English notes. Records can be built from a DataRow.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZalveNix
{
    [DataContractAttribute]
    public class FTVersionRecord
    {
        [DataMemberAttribute]
        public string version { get; set; }
        [DataMemberAttribute]
        public FTVersionPriority priority { get; set; } = FTVersionPriority.Unknown;
        [DataMemberAttribute]
        public string textRus { get; set; }
        [DataMemberAttribute]
        public string textEng { get; set; }
        /// <summary>
        /// Reads the columns prior, text_eng, text_rus and version. A missing column or a
        /// non-numeric prior returns null instead of a partial record. The integer is cast without
        /// a range check, so 5 gives an undefined priority.
        /// </summary>
        public static FTVersionRecord Parse(System.Data.DataRow row)
        {
            FTVersionRecord res = new FTVersionRecord();
            try
            {
                res.priority = (FTVersionPriority)Convert.ToInt32(row["prior"]);
                res.textEng = row["text_eng"].ToString();
                res.textRus = row["text_rus"].ToString();
                res.version = row["version"].ToString();
            }
            catch
            {
                res = null;
            }
            return res;
        }
        public string GetPriorityText(MainForm main)
        {
            // Starts from the Optional text, so Unknown and undefined priorities display as
            // Optional.
            string text = main.getResourceText("Optional");
            switch (priority)
            {
                case FTVersionPriority.Optional:
                    text = main.getResourceText("Optional");
                    break;
                case FTVersionPriority.Recommended:
                    text = main.getResourceText("Recommended");
                    break;
            }
            return text;
        }
    }

    [DataContractAttribute]
    public class FTAutosVinLoaderHistory
    {
        [DataMemberAttribute]
        public string currentVersion { get; set; }
        [DataMemberAttribute]
        public List<FTVersionRecord> history { get; set; } = new List<FTVersionRecord>();
        [DataMemberAttribute]
        public string result = "Ok";
    }

    /// <summary>
    /// Priority of a version in the server's history; FTVersionRecord.Parse casts the server's
    /// integer to it.
    /// </summary>
    public enum FTVersionPriority
    {
        Unknown = 0,
        Optional = 1,
        Recommended = 2
    }
}
