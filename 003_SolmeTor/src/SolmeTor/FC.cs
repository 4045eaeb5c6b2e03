/*
 * Holds one FC element: GAN and PN string attributes plus the element's text content.
 * XmlSerializer fills and reads the public __ fields. The same-named properties are XmlIgnore
 * pass-throughs that add no checks, so a property and its field always hold the same value.
 */
using System;
using System.Xml.Serialization;
namespace SolmeTor {
    /// <summary>
    /// Definition of type 'FC'.
    /// </summary>
    [System.Serializable]
	[System.Xml.Serialization.XmlType(TypeName="FC")]
	public class FC {
		/// <summary>
		/// Optional string attribute: a null __GAN writes no GAN attribute, and an FC read without
		/// one leaves it null.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="GAN", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __GAN;
		
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="PN", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __PN;
		
		/// <summary>
		/// XmlText takes the character content between the FC tags; a null value writes no text,
		/// leaving only the attributes.
		/// </summary>
		[System.Xml.Serialization.XmlTextAttribute(DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __MixedValue;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string GAN
        {
          get
          {
              return __GAN;
          }
          set
          {
              __GAN = value;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string PN
        {
          get
          {
              return __PN;
          }
          set
          {
              __PN = value;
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
    
		public FC() {}
	}
}
