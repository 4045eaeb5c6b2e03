/*
 * Models an FCPs element as a flat list of FCP child elements. XmlSerializer uses the public
 * __FCPCollection field. All list operations here forward to the FCPCollection property, whose
 * getter creates an empty list when the field is null, so callers never allocate it themselves and
 * Count reads 0 rather than failing on a fresh object.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Runtime.InteropServices;
namespace SolmeTor {
    /// <summary>
    /// Definition of type 'FCPs'.
    /// </summary>
    [System.Serializable]
	[System.Xml.Serialization.XmlType(TypeName="FCPs")]
	public class FCPs {
		/// <summary>
		/// XmlElement on the collection field writes the items as repeated FCP siblings directly
		/// inside FCPs, without a wrapping element.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(FCP), ElementName="FCP", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public FCPCollection __FCPCollection;

        [DispId(-4)]
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.FCPCollection.GetEnumerator();
        }

        public FCP Add(FCP obj)
        {
            return this.FCPCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FCP this[int index]
        {
            get { return this.FCPCollection[index]; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count
        {
            get { return this.FCPCollection.Count; }
        }

        public void Clear() { this.FCPCollection.Clear(); }

        public FCP Remove(int index)
        {
            // Reads the item at index before removing it by reference, so the removed item is
            // returned to the caller.
            FCP obj = this.FCPCollection[index];
            this.FCPCollection.Remove(obj);
            return obj;
        }
        public void Remove(Object obj)
        {
            this.FCPCollection.Remove(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FCPCollection FCPCollection
        {
            // Lazily creates the list; a null assigned through the setter is replaced by an empty
            // list on the next read.
            get { if (__FCPCollection == null) __FCPCollection = new FCPCollection(); return __FCPCollection; }
            set { __FCPCollection = value; }
        }
    
		public FCPs()
		{
        }
	}
}
