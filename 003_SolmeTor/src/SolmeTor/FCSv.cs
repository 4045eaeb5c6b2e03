/*
 * Holds one FCSv element made only of attributes: Ambiguous, Name, Type, Value and Changed, each
 * stored as a string. XmlSerializer reads and writes the public __ fields. The properties are
 * XmlIgnore pass-throughs with no conversion or checks, so every value travels as raw text in both
 * directions.
 */
using System;
using System.Xml.Serialization;
namespace SolmeTor {
    /// <summary>
    /// Definition of type 'FCSv'.
    /// </summary>
    [System.Serializable]
	[System.Xml.Serialization.XmlType(TypeName="FCSv")]
	public class FCSv {
		/// <summary>
		/// These five attributes give no DataType, which for string fields means plain xs:string;
		/// each is optional and is left out of the output when null.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Ambiguous", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __Ambiguous;
		
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Name", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __Name;
		
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Type", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __Type;
		
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Value", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __Value;
		
		/// <summary>
		/// Changed is kept as text like the others; nothing here converts it to another type, so
		/// any string the XML holds is accepted on read.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Changed", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __Changed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Ambiguous
        {
          get
          {
              return __Ambiguous;
          }
          set
          {
              __Ambiguous = value;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Name
        {
          get
          {
              return __Name;
          }
          set
          {
              __Name = value;
          }
        }

        /// <summary>
        /// The Type property holds an XML attribute value; the property itself is marked XmlIgnore,
        /// so only __Type reaches the serializer.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Type
        {
          get
          {
              return __Type;
          }
          set
          {
              __Type = value;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Value
        {
          get
          {
              return __Value;
          }
          set
          {
              __Value = value;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Changed
        {
          get
          {
              return __Changed;
          }
          set
          {
              __Changed = value;
          }
        }
    
		public FCSv() {}
	}
}
