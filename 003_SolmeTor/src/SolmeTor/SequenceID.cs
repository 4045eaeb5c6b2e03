/*
 * Holds a SequenceID as four child elements: SequenceNumber, Line, SequenceDate and CDA.
 * XmlSerializer uses the public __ fields. The date is optional through a Specified flag, and
 * SequenceDateUtc offers the same stored value converted to and from UTC. The constructor fills
 * the date with the current local time but does not mark it specified.
 */
using System;
using System.Xml.Serialization;
namespace SolmeTor {
    /// <summary>
    /// Definition of type 'SequenceID'.
    /// </summary>
    [System.Serializable]
	[System.Xml.Serialization.XmlType(TypeName="SequenceID")]
	public class SequenceID {
		/// <summary>
		/// Mapped as xs:integer but held as a string, so the number is carried as text and never
		/// parsed here.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(ElementName="SequenceNumber", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="integer")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __SequenceNumber;
		
		[System.Xml.Serialization.XmlElementAttribute(ElementName="Line", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __Line;
		
		/// <summary>
		/// DataType date makes the serializer write only the calendar date part, so any time of day
		/// in this field is lost on a round trip and comes back as midnight.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(ElementName="SequenceDate", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="date")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public System.DateTime __SequenceDate;
		
		/// <summary>
		/// The constructor does not raise this flag even though it gives __SequenceDate a value, so
		/// a new SequenceID writes no SequenceDate element until SequenceDate or SequenceDateUtc is
		/// assigned or one is read from XML.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public bool __SequenceDateSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(ElementName="CDA", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __CDA;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string SequenceNumber
        {
          get
          {
              return __SequenceNumber;
          }
          set
          {
              __SequenceNumber = value;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Line
        {
          get
          {
              return __Line;
          }
          set
          {
              __Line = value;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.DateTime SequenceDate
        {
          get
          {
              return __SequenceDate;
          }
          set
          {
              __SequenceDate = value;
              __SequenceDateSpecified = true;
          }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.DateTime SequenceDateUtc
        {
          get
          {
              // Converts on each read; ToUniversalTime treats a Local or Unspecified value as
              // local time, so in a zone two hours ahead of UTC a date read back as midnight comes
              // out as 22:00 of the previous day.
              return __SequenceDate.ToUniversalTime();
          }
          set
          {
              // ToLocalTime shifts a Utc value by the local offset, treats an Unspecified one as
              // UTC and keeps a Local one; in a zone two hours ahead, UTC 23:30 becomes 01:30
              // local and is written under the next calendar date.
              __SequenceDate = value.ToLocalTime();
              __SequenceDateSpecified = true;
          }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string CDA
        {
          get
          {
              return __CDA;
          }
          set
          {
              __CDA = value;
          }
        }
    
		public SequenceID()
		{
            #region Initialize optional DateTime fields
            // DateTime.Now carries Local kind and a time of day, which the date-only element would
            // drop if this value were ever written.
            __SequenceDate = System.DateTime.Now;
			#endregion
        }
	}
}
