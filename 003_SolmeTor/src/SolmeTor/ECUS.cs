/*
 * Models an ECUS element: a Scope string attribute and a sequence of child elements named ECU,
 * each held as an ECUSECU object. Every collection member forwards to the ECUCollection property,
 * whose getter creates an empty list when the field is null, so an ECUS built in code can take Add
 * calls at once.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Runtime.InteropServices;
namespace SolmeTor {
    /// <summary>
    /// Definition of type 'ECUS'.
    /// </summary>
    [System.Serializable]
	[System.Xml.Serialization.XmlType(TypeName="ECUS")]
	public class ECUS {
		/// <summary>
		/// A string attribute needs no Specified flag: when __Scope is null the serializer leaves
		/// the Scope attribute out.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Scope", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public string __Scope;
		
		/// <summary>
		/// ElementName is ECU rather than the type name, so items are read and written as ECU
		/// elements directly inside ECUS; renaming the ECUSECU type does not change the XML.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(ECUSECU), ElementName="ECU", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public ECUSECUCollection __ECUCollection;

        [DispId(-4)]
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.ECUCollection.GetEnumerator();
        }

        public ECUSECU Add(ECUSECU obj)
        {
            return this.ECUCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ECUSECU this[int index]
        {
            get { return this.ECUCollection[index]; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count
        {
            get { return this.ECUCollection.Count; }
        }

        public void Clear() { this.ECUCollection.Clear(); }

        public ECUSECU Remove(int index)
        {
            // The object at index is captured before removal by reference, so the caller gets back
            // exactly the item that held that position.
            ECUSECU obj = this.ECUCollection[index];
            this.ECUCollection.Remove(obj);
            return obj;
        }
        public void Remove(Object obj)
        {
            this.ECUCollection.Remove(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Scope
        {
          get
          {
              return __Scope;
          }
          set
          {
              __Scope = value;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ECUSECUCollection ECUCollection
        {
            // An empty list replaces a null field on read, which also covers an ECUS deserialized
            // with no ECU children.
            get { if (__ECUCollection == null) __ECUCollection = new ECUSECUCollection(); return __ECUCollection; }
            set { __ECUCollection = value; }
        }
    
		public ECUS()
		{
        }
	}
}
