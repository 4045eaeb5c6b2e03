/*
 * Holds one FCP element, an FCPValue string attribute and the element's text, for XmlSerializer,
 * which uses the public __ fields while the XmlIgnore properties simply read and write those
 * fields.
 */
using System;
using System.Xml.Serialization;
namespace SolmeTor {
    /// <summary>
    /// Definition of type 'FCP'.
    /// </summary>
    [System.Serializable]
	[System.Xml.Serialization.XmlType(TypeName="FCP")]
	public class FCP {
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="FCPValue", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __FCPValue;
		
		/// <summary>
		/// Maps to the text inside the FCP element rather than to an attribute or child element; a
		/// null value writes no text.
		/// </summary>
		[System.Xml.Serialization.XmlTextAttribute(DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __MixedValue;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string FCPValue
        {
          get
          {
              return __FCPValue;
          }
          set
          {
              __FCPValue = value;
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
    
		public FCP() {}
	}
}
