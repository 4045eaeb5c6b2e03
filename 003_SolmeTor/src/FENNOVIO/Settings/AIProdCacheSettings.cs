/*
 * Models a settings XML document whose root element, Settings, holds a flat run of add elements,
 * each with key and value attributes. Settings owns one addCollection, created on first access,
 * and hands enumeration, indexing, counting, adding and removal on to it. XmlSerializer writes
 * only the public double-underscore fields; the friendly properties are marked XmlIgnore so
 * nothing is written twice.
 */
namespace FENNOVIO.Settings { 

	using System;
	using System.ComponentModel;
	using System.Xml.Serialization;

	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class addCollection : System.Collections.ArrayList {
		
		/// <summary>
		/// Returns the object it stores, so a caller can add an item and keep a reference to it in
		/// one expression.
		/// </summary>
		public @add Add(@add obj) {
			base.Add(obj);
			return obj;
		}

		public @add Add() { return Add(new @add()); }

		public void Insert(int index, @add obj) { base.Insert(index, obj); }

		public void Remove(@add obj) { base.Remove(obj); }

		public @add this[int index] {
			get { return ((@add)(base[index])); }
			set { base[index] = value; }
		}
	}

	[System.Serializable, XmlRootAttribute(ElementName="Settings", IsNullable=false)]
	public class Settings {
		
		[XmlElement("add", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, Type=typeof(@add))]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public addCollection __addCollection;

		[System.Runtime.InteropServices.DispId(-4)]
		public System.Collections.IEnumerator GetEnumerator() {
			return addCollection.GetEnumerator();
		}

		public @add Add(@add obj) {
			return addCollection.Add(obj);
		}

		[XmlIgnore]
		public @add this[int index] {
			get { return addCollection[index]; }
		}

		[XmlIgnore]
		public int Count {
			get { return addCollection.Count; }
		}

		public void Clear() { addCollection.Clear(); }

		public @add Remove(int index) {
			@add obj = addCollection[index];
			addCollection.Remove(obj);
			return obj;
		}

		public void Remove(object obj) { addCollection.Remove(obj); }

		[XmlIgnore]
		public addCollection addCollection {
			get {
				// Creating the list here means a document read with no add elements still gives an
				// empty, non-null collection. Every forwarding member above relies on that.
				if ((__addCollection == null)) {
					__addCollection = new addCollection();
				}
				return __addCollection;
			}
			set {
				__addCollection = value;
			}
		}
	}
	
	[System.Serializable, XmlTypeAttribute("add")]
	public class @add {
		
		[XmlAttribute("key", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __key;

		[XmlAttribute("value", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __value;

		[XmlIgnore]
		public string key {
			get {
				return __key;
			}
			set {
				__key = value;
			}
		}

		[XmlIgnore]
		public string value {
			get {
				return __value;
			}
			set {
				__value = value;
			}
		}
	}
}
