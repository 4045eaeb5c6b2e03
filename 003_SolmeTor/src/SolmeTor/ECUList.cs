/*
 * Models an ECUList element: an optional IdEasyFamily integer attribute and a flat run of ECUS
 * child elements. XmlSerializer works on the public __ fields, and the list members forward to the
 * ECUSCollection property, which creates an empty list on first read. Setting IdEasyFamily through
 * its property also marks it as specified, and that flag is what makes the attribute appear in
 * output.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Runtime.InteropServices;
namespace SolmeTor {
    /// <summary>
    /// Definition of type 'ECUList'.
    /// </summary>
    [System.Serializable]
	[System.Xml.Serialization.XmlType(TypeName="ECUList")]
	public class ECUList {
		[System.Xml.Serialization.XmlAttributeAttribute(AttributeName="IdEasyFamily", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="int")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public int __IdEasyFamily;
		
		/// <summary>
		/// XmlSerializer pairs this flag with __IdEasyFamily by name: when false the IdEasyFamily
		/// attribute is left out on write, and on read the flag is set true when the attribute is
		/// present. Writing __IdEasyFamily directly leaves the flag untouched, so the assigned
		/// value is silently dropped on output.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public bool __IdEasyFamilySpecified;
		
		/// <summary>
		/// Items are written as repeated ECUS elements directly inside ECUList, with no wrapping
		/// element around the list.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Type=typeof(ECUS), ElementName="ECUS", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public ECUSCollection __ECUSCollection;

        [DispId(-4)]
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.ECUSCollection.GetEnumerator();
        }

        public ECUS Add(ECUS obj)
        {
            return this.ECUSCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ECUS this[int index]
        {
            get { return this.ECUSCollection[index]; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count
        {
            get { return this.ECUSCollection.Count; }
        }

        public void Clear() { this.ECUSCollection.Clear(); }

        public ECUS Remove(int index)
        {
            // Fetches by index, then removes by reference, and returns the fetched object to the
            // caller.
            ECUS obj = this.ECUSCollection[index];
            this.ECUSCollection.Remove(obj);
            return obj;
        }
        public void Remove(Object obj)
        {
            this.ECUSCollection.Remove(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int IdEasyFamily
        {
          get
          {
              return __IdEasyFamily;
          }
          set
          {
              __IdEasyFamily = value;
              // Raises the flag on every assignment, so even IdEasyFamily = 0 is written as
              // IdEasyFamily="0" rather than being omitted.
              __IdEasyFamilySpecified = true;
          }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ECUSCollection ECUSCollection
        {
            // Lazily creates the list, so an ECUList built in code can take Add calls at once and
            // a null assigned through the setter is replaced on the next read.
            get { if (__ECUSCollection == null) __ECUSCollection = new ECUSCollection(); return __ECUSCollection; }
            set { __ECUSCollection = value; }
        }
    
		public ECUList()
		{
        }
	}
}
