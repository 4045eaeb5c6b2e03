/*
 * Models a Producibility element: an OverallState attribute and a flat list of
 * FunctionalCodeErrors child elements. XmlSerializer reads and writes the public __ fields. The
 * list members forward to the FunctionalCodeErrorsCollection property, which creates an empty list
 * when the field is null, so a new Producibility can take Add calls at once.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Runtime.InteropServices;
namespace SolmeTor {
    /// <summary>
    /// Definition of type 'Producibility'.
    /// </summary>
    [System.Serializable]
	[System.Xml.Serialization.XmlType(TypeName="Producibility")]
	public class Producibility {
		/// <summary>
		/// DataType integer on a string field makes XmlSerializer treat OverallState as xs:integer
		/// while keeping it as text, so the value is never converted to a numeric type in this
		/// class and a null field writes no attribute.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="OverallState", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __OverallState;
		
		/// <summary>
		/// Each FunctionalCodeErrors item is written as its own element directly under
		/// Producibility, with no wrapping element around the list.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(FunctionalCodeErrors), ElementName="FunctionalCodeErrors", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public FunctionalCodeErrorsCollection __FunctionalCodeErrorsCollection;

        [DispId(-4)]
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.FunctionalCodeErrorsCollection.GetEnumerator();
        }

        public FunctionalCodeErrors Add(FunctionalCodeErrors obj)
        {
            return this.FunctionalCodeErrorsCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FunctionalCodeErrors this[int index]
        {
            get { return this.FunctionalCodeErrorsCollection[index]; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count
        {
            get { return this.FunctionalCodeErrorsCollection.Count; }
        }

        public void Clear() { this.FunctionalCodeErrorsCollection.Clear(); }

        public FunctionalCodeErrors Remove(int index)
        {
            // Captures the item at index, removes it by reference, and returns it.
            FunctionalCodeErrors obj = this.FunctionalCodeErrorsCollection[index];
            this.FunctionalCodeErrorsCollection.Remove(obj);
            return obj;
        }
        public void Remove(Object obj)
        {
            this.FunctionalCodeErrorsCollection.Remove(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string OverallState
        {
          get
          {
              return __OverallState;
          }
          set
          {
              __OverallState = value;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FunctionalCodeErrorsCollection FunctionalCodeErrorsCollection
        {
            // Lazily creates the list on read; a null assigned through the setter is replaced by
            // an empty list next time.
            get { if (__FunctionalCodeErrorsCollection == null) __FunctionalCodeErrorsCollection = new FunctionalCodeErrorsCollection(); return __FunctionalCodeErrorsCollection; }
            set { __FunctionalCodeErrorsCollection = value; }
        }
    
		public Producibility()
		{
        }
	}
}
