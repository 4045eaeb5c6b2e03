/*
 * Describes one ECU entry purely as XML attributes: two integer identifiers, IDEcu and IDEsom, and
 * five strings. Each integer attribute carries a Specified flag that XmlSerializer consults,
 * because an int cannot be null and would otherwise always be written; the property setters raise
 * these flags. The string attributes need no flag, since a null string is left out of the output.
 */
using System;
using System.Xml.Serialization;
namespace SolmeTor {
    /// <summary>
    /// Definition of type 'ECUSECU'.
    /// </summary>
    [System.Serializable]
	[System.Xml.Serialization.XmlType(TypeName="ECUSECU")]
	public class ECUSECU {
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="IDEcu", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="int")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public int __IDEcu;
		
		/// <summary>
		/// XmlSerializer reads this flag by name to decide whether IDEcu is written, and sets it
		/// when the attribute is read. A freshly constructed ECUSECU has IDEcu 0 with this flag
		/// false, so no IDEcu attribute appears until the property is assigned.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public bool __IDEcuSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="IDEsom", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="int")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public int __IDEsom;
		
		/// <summary>
		/// Same rule for IDEsom: assigning __IDEsom directly without raising this flag means the
		/// value is not written.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public bool __IDEsomSpecified;
		
		/// <summary>
		/// TC and the string attributes that follow are copied as-is in both directions; nothing in
		/// this class checks their content or relates them to IDEcu or IDEsom.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="TC", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __TC;
		
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="ECUType", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __ECUType;
		
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="ECUClass", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __ECUClass;
		
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="ECUManufacturer", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __ECUManufacturer;
		
		/// <summary>
		/// No DataType is given here, unlike the other string attributes; for a string field the
		/// default mapping is plain xs:string, so it is serialized the same way they are.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="ErrorsToMask", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __ErrorsToMask;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int IDEcu
        {
          get
          {
              return __IDEcu;
          }
          set
          {
              __IDEcu = value;
              // Any assignment marks IDEcu as present; for example IDEcu = 0 still writes
              // IDEcu="0", whereas a new object that was never assigned writes no IDEcu at all.
              __IDEcuSpecified = true;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int IDEsom
        {
          get
          {
              return __IDEsom;
          }
          set
          {
              __IDEsom = value;
              // Mirrors IDEcu: any assignment, including 0, makes IDEsom appear in output.
              __IDEsomSpecified = true;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string TC
        {
          get
          {
              return __TC;
          }
          set
          {
              __TC = value;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string ECUType
        {
          get
          {
              return __ECUType;
          }
          set
          {
              __ECUType = value;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string ECUClass
        {
          get
          {
              return __ECUClass;
          }
          set
          {
              __ECUClass = value;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string ECUManufacturer
        {
          get
          {
              return __ECUManufacturer;
          }
          set
          {
              __ECUManufacturer = value;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string ErrorsToMask
        {
          get
          {
              return __ErrorsToMask;
          }
          set
          {
              __ErrorsToMask = value;
          }
        }
    
		public ECUSECU()
		{
        }
	}
}
