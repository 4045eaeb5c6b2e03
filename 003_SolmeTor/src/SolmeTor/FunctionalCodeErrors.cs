/*
 * Holds one FunctionalCodeErrors element: an optional integer ProducibilityType attribute, a
 * ProducibilityInfo string attribute and the element's text. XmlSerializer uses the public __
 * fields. Because an int cannot be null, ProducibilityType is paired with a Specified flag that
 * decides whether the attribute is written; the property setter raises that flag, while writing
 * the field directly does not.
 */
using System;
using System.Xml.Serialization;
namespace SolmeTor {
    /// <summary>
    /// Definition of type 'FunctionalCodeErrors'.
    /// </summary>
    [System.Serializable]
	[System.Xml.Serialization.XmlType(TypeName="FunctionalCodeErrors")]
	public class FunctionalCodeErrors {
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="ProducibilityType", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="int")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public int __ProducibilityType;
		
		/// <summary>
		/// XmlSerializer matches this flag to __ProducibilityType by name: when false the attribute
		/// is omitted on write, and on read it becomes true only if the attribute was present,
		/// which separates a missing value from an explicit 0.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public bool __ProducibilityTypeSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="ProducibilityInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __ProducibilityInfo;
		
		/// <summary>
		/// XmlText binds this field to the element's character content, alongside its two
		/// attributes.
		/// </summary>
		[System.Xml.Serialization.XmlTextAttribute(DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __MixedValue;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int ProducibilityType
        {
          get
          {
              return __ProducibilityType;
          }
          set
          {
              __ProducibilityType = value;
              // Raised on every assignment, so ProducibilityType = 0 still writes
              // ProducibilityType="0".
              __ProducibilityTypeSpecified = true;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string ProducibilityInfo
        {
          get
          {
              return __ProducibilityInfo;
          }
          set
          {
              __ProducibilityInfo = value;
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
    
		public FunctionalCodeErrors()
		{
        }
	}
}
