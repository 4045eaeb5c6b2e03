/*
 * Models an FCPNs element as a flat list of FC child elements. XmlSerializer reads and writes the
 * public __FCCollection field. The enumerator, Add, indexer, Count, Clear and Remove members go
 * through the FCCollection property, which creates an empty list whenever the field is null, so
 * those members work on a new or emptied FCPNs without setup.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Runtime.InteropServices;
namespace SolmeTor {
    /// <summary>
    /// Definition of type 'FCPNs'.
    /// </summary>
    [System.Serializable]
	[System.Xml.Serialization.XmlType(TypeName="FCPNs")]
	public class FCPNs {
		/// <summary>
		/// Each FC item becomes its own FC element directly under FCPNs; no element wraps the list.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(FC), ElementName="FC", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public FCCollection __FCCollection;
		
		[DispId(-4)]
		public System.Collections.IEnumerator GetEnumerator() {
            return this.FCCollection.GetEnumerator();
        }
		
		public FC Add(FC obj) {
            return this.FCCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FC this[int index] 
        { 
            get { return this.FCCollection[index]; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count
        { 
            get { return this.FCCollection.Count; }
        }

		public void Clear() { this.FCCollection.Clear(); }
		
		public FC Remove(int index) {
            // Captures the item at index first, then removes it by reference, and hands that item
            // back.
            FC obj = this.FCCollection[index];
            this.FCCollection.Remove(obj);
            return obj;
        }
        public void Remove(Object obj) {
            this.FCCollection.Remove(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FCCollection FCCollection 
        { 
            // Replaces a null field with an empty list on read, so assigning null through the
            // setter effectively clears the list for later callers.
            get { if (__FCCollection == null) __FCCollection = new FCCollection(); return __FCCollection; }
            set { __FCCollection = value; }
        }
    
		public FCPNs()
		{
        }
	}
}
