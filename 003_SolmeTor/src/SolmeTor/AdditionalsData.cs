/*
 * Holds one AdditionalsData entry for XmlSerializer: a DataValue attribute plus the element's own
 * text content. The serializer reads and writes the public __ fields, while the DataValue and
 * MixedValue properties are plain pass-throughs marked XmlIgnore so neither value is serialized a
 * second time.
 */
using System;
using System.Xml.Serialization;
namespace SolmeTor {
    /// <summary>
    /// Definition of type 'AdditionalsData'.
    /// </summary>
    [System.Serializable]
	[System.Xml.Serialization.XmlType(TypeName="AdditionalsData")]
	public class AdditionalsData {
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="DataValue", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __DataValue;
		
		/// <summary>
		/// XmlText maps this field to the character content of the element, so an element with
		/// DataValue attribute x and inner text y yields __DataValue x and __MixedValue y.
		/// </summary>
		[System.Xml.Serialization.XmlTextAttribute(DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __MixedValue;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string DataValue
        {
          get
          {
              return __DataValue;
          }
          set
          {
              __DataValue = value;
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
    
		public AdditionalsData() {}
	}
}
