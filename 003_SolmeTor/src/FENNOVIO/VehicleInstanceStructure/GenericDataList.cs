/*
 * Maps a GenericDataList XML element to a sequence of GenericData entries, each carrying value,
 * type, name and revision as string attributes. GenericDataList creates its GenericDataCollection
 * on first access. It hands enumeration, indexing, count, add and removal on to that collection.
 * Only the double-underscore fields take part in XML serialization. The same-named properties are
 * XmlIgnore accessors over those fields.
 */
namespace FENNOVIO.VehicleInstanceStructure { 
	using System;
	using System.Xml.Serialization;
	using System.ComponentModel;

	[System.Serializable, XmlTypeAttribute("GenericDataList")]
	public class GenericDataList {
		
		/// <summary>
		/// Because Type is set on a collection field, XmlSerializer writes each item as a
		/// GenericData element directly inside GenericDataList, with no extra wrapper element.
		/// </summary>
		[XmlElement("GenericData", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, Type=typeof(GenericData))]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public GenericDataCollection __GenericDataCollection;

		/// <summary>
		/// DispId -4 is the COM DISPID_NEWENUM slot, which lets COM clients enumerate the list.
		/// </summary>
		[System.Runtime.InteropServices.DispId(-4)]
		public System.Collections.IEnumerator GetEnumerator() {
			return GenericDataCollection.GetEnumerator();
		}

		public GenericData Add(GenericData obj) {
			return GenericDataCollection.Add(obj);
		}

		[XmlIgnore]
		public GenericData this[int index] {
			get { return GenericDataCollection[index]; }
		}

		[XmlIgnore]
		public int Count {
			get { return GenericDataCollection.Count; }
		}

		public void Clear() { GenericDataCollection.Clear(); }

		/// <summary>
		/// Reads by index first, so an index the collection rejects fails before anything changes.
		/// The removal itself goes by object, not by position.
		/// </summary>
		public GenericData Remove(int index) {
			GenericData obj = GenericDataCollection[index];
			GenericDataCollection.Remove(obj);
			return obj;
		}

		public void Remove(object obj) { GenericDataCollection.Remove(obj); }

		[XmlIgnore]
		public GenericDataCollection GenericDataCollection {
			get {
				// Every member above goes through this getter. They all work on an empty list even
				// when the field was never read from XML or was set to null.
				if ((__GenericDataCollection == null)) {
					__GenericDataCollection = new GenericDataCollection();
				}
				return __GenericDataCollection;
			}
			set {
				__GenericDataCollection = value;
			}
		}
	}
	
	[System.Serializable, XmlTypeAttribute("GenericData")]
	public class GenericData {
		
		[XmlAttribute("value", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __value;

		[XmlAttribute("type", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __type;

		[XmlAttribute("name", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __name;

		[XmlAttribute("revision", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __revision;

		[XmlIgnore]
		public string value {
			get {
				return __value;
			}
			set {
				__value = value;
			}
		}

		[XmlIgnore]
		public string type {
			get {
				return __type;
			}
			set {
				__type = value;
			}
		}

		[XmlIgnore]
		public string name {
			get {
				return __name;
			}
			set {
				__name = value;
			}
		}

		[XmlIgnore]
		public string revision {
			get {
				return __revision;
			}
			set {
				__revision = value;
			}
		}
	}

}
