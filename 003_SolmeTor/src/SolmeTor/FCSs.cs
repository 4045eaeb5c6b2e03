/*
 * Models an FCSs element as a flat list of FCS child elements. XmlSerializer uses the public
 * __FCSCollection field. All list members forward to the FCSCollection property, whose getter
 * creates an empty list when the field is null, so Count reads 0 and Add works on an FCSs that was
 * never given a list.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Runtime.InteropServices;
namespace SolmeTor {
    /// <summary>
    /// Definition of type 'FCSs'.
    /// </summary>
    [System.Serializable]
	[System.Xml.Serialization.XmlType(TypeName="FCSs")]
	public class FCSs {
		/// <summary>
		/// XmlElement on the collection writes items as repeated FCS siblings directly inside FCSs,
		/// without a wrapper element.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(FCS), ElementName="FCS", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public FCSCollection __FCSCollection;

        [DispId(-4)]
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.FCSCollection.GetEnumerator();
        }

        public FCS Add(FCS obj)
        {
            return this.FCSCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FCS this[int index]
        {
            get { return this.FCSCollection[index]; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count
        {
            get { return this.FCSCollection.Count; }
        }

        public void Clear() { this.FCSCollection.Clear(); }

        public FCS Remove(int index)
        {
            // The item at index is captured before removal by reference and returned to the
            // caller.
            FCS obj = this.FCSCollection[index];
            this.FCSCollection.Remove(obj);
            return obj;
        }
        public void Remove(Object obj)
        {
            this.FCSCollection.Remove(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FCSCollection FCSCollection
        {
            // Lazily creates the list; assigning null through the setter leaves the next read with
            // a fresh empty list.
            get { if (__FCSCollection == null) __FCSCollection = new FCSCollection(); return __FCSCollection; }
            set { __FCSCollection = value; }
        }
    
		public FCSs()
		{
        }
	}
}
