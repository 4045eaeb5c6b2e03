/*
 * Wraps a list of AdditionalsData items for XmlSerializer, which reads and writes them through the
 * public __AdditionalsDataCollection field as repeated AdditionalsData elements. The enumerator,
 * Add, indexer, Count, Clear and both Remove members all forward to the AdditionalsDataCollection
 * property. That property's getter creates an empty list on first use, so callers can add items
 * without allocating anything first.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Runtime.InteropServices;
namespace SolmeTor {
    /// <summary>
    /// Definition of type 'Additionals'.
    /// </summary>
    [System.Serializable]
	[System.Xml.Serialization.XmlType(TypeName="Additionals")]
	public class Additionals {
		/// <summary>
		/// XmlElement on a collection field, with no wrapper element, writes each item as a sibling
		/// AdditionalsData element directly under this one; IsNullable=false means no xsi:nil
		/// marker is written for null items.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(AdditionalsData), ElementName="AdditionalsData", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public AdditionalsDataCollection __AdditionalsDataCollection;

        /// <summary>
        /// DispId -4 marks this as the COM new-enum member, so COM clients can run a for-each over
        /// the items.
        /// </summary>
        [DispId(-4)]
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.AdditionalsDataCollection.GetEnumerator();
        }

        public AdditionalsData Add(AdditionalsData obj)
        {
            return this.AdditionalsDataCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public AdditionalsData this[int index]
        {
            get { return this.AdditionalsDataCollection[index]; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count
        {
            get { return this.AdditionalsDataCollection.Count; }
        }

        public void Clear() { this.AdditionalsDataCollection.Clear(); }

        public AdditionalsData Remove(int index)
        {
            // Looks the item up by position and then removes it by reference, so the object handed
            // back is the one that stood at index.
            AdditionalsData obj = this.AdditionalsDataCollection[index];
            this.AdditionalsDataCollection.Remove(obj);
            return obj;
        }
        public void Remove(Object obj)
        {
            this.AdditionalsDataCollection.Remove(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public AdditionalsDataCollection AdditionalsDataCollection
        {
            // A null field, whether from a fresh instance or from assigning null through the
            // setter, is replaced by an empty list on the next read, so the forwarding members
            // above never dereference null.
            get { if (__AdditionalsDataCollection == null) __AdditionalsDataCollection = new AdditionalsDataCollection(); return __AdditionalsDataCollection; }
            set { __AdditionalsDataCollection = value; }
        }
    
		public Additionals()
		{
        }
	}
}
