/*
 * Models an FCS_Vehicle element as a flat list of FCSv child elements. XmlSerializer reads and
 * writes the public __FCSvCollection field. The enumerator, Add, indexer, Count, Clear and Remove
 * members go through the FCSvCollection property, which creates an empty list when the field is
 * null, so a fresh FCS_Vehicle can be filled with Add immediately.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Runtime.InteropServices;
namespace SolmeTor {
    /// <summary>
    /// Definition of type 'FCS_Vehicle'.
    /// </summary>
    [System.Serializable]
	[System.Xml.Serialization.XmlType(TypeName="FCS_Vehicle")]
	public class FCS_Vehicle {
		/// <summary>
		/// Each FCSv item is written as its own FCSv element directly under FCS_Vehicle, with no
		/// wrapping element around the list.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(FCSv), ElementName="FCSv", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public FCSvCollection __FCSvCollection;

        [DispId(-4)]
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.FCSvCollection.GetEnumerator();
        }

        public FCSv Add(FCSv obj)
        {
            return this.FCSvCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FCSv this[int index]
        {
            get { return this.FCSvCollection[index]; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count
        {
            get { return this.FCSvCollection.Count; }
        }

        public void Clear() { this.FCSvCollection.Clear(); }

        public FCSv Remove(int index)
        {
            // Looks the item up by position, then removes it by reference, so the caller gets back
            // the object that stood at index.
            FCSv obj = this.FCSvCollection[index];
            this.FCSvCollection.Remove(obj);
            return obj;
        }
        public void Remove(Object obj)
        {
            this.FCSvCollection.Remove(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FCSvCollection FCSvCollection
        {
            // A null field, from a new instance or from the setter, becomes an empty list on the
            // next read, which keeps the forwarding members from dereferencing null.
            get { if (__FCSvCollection == null) __FCSvCollection = new FCSvCollection(); return __FCSvCollection; }
            set { __FCSvCollection = value; }
        }
    
		public FCS_Vehicle()
		{
        }
	}
}
