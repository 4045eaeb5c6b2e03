/*
 * Holds one FCS element: OPT and OPTCategory string attributes and the element's text.
 * XmlSerializer works on the public __ fields, and the matching properties are XmlIgnore
 * pass-throughs, so setting a property changes exactly what is written.
 */
using System;
using System.Xml.Serialization;
namespace SolmeTor {
    /// <summary>
    /// Definition of type 'FCS'.
    /// </summary>
    [System.Serializable]
	[System.Xml.Serialization.XmlType(TypeName="FCS")]
	public class FCS {
		/// <summary>
		/// Both attributes are optional strings: a null field writes no attribute, and an attribute
		/// missing on read leaves its field null.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="OPT", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __OPT;
		
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="OPTCategory", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __OPTCategory;
		
		/// <summary>
		/// XmlText binds this field to the text between the FCS tags, so the element carries both
		/// attributes and character content.
		/// </summary>
		[System.Xml.Serialization.XmlTextAttribute(DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __MixedValue;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string OPT
        {
          get
          {
              return __OPT;
          }
          set
          {
              __OPT = value;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string OPTCategory
        {
          get
          {
              return __OPTCategory;
          }
          set
          {
              __OPTCategory = value;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string MixedValue
        {
          get
          {
              return __MixedValue;
          }
          set
          {
              __MixedValue = value;
          }
        }
    
		public FCS() {}
	}
}
