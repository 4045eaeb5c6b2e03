/*
 * Defines XML-mapped data classes: a VehicleData list of VDItem entries with revision marks, and
 * an EcusRels list of EcuRels entries, each holding Rel values. Each class keeps its XML content
 * in public double-underscore fields that carry the serializer attributes, while same-named
 * properties marked XmlIgnore wrap those fields for code, so nothing is written twice. The
 * container classes expose list-like members that forward to a typed collection created on first
 * access.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.ComponentModel;
#pragma warning disable 1591
namespace SolmeTor
{
    /// <summary>
    /// Serialized under the XML type name VehicleData; Revision and LastRevision become attributes,
    /// and each item becomes a repeated VDItem child element.
    /// </summary>
    [Serializable()]
    [System.Xml.Serialization.XmlType(TypeName = "VehicleData")]
    public class VD
    {

        /// <summary>
        /// Unqualified form writes the attribute without a namespace prefix; a null value omits the
        /// attribute entirely.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Revision", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, DataType = "string")]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __Revision;

        /// <summary>
        /// Kept as a separate attribute from Revision; nothing in this class compares the two.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "LastRevision", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, DataType = "string")]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __LastRevision;

        /// <summary>
        /// Because XmlElement sits on a collection member, items are written as sibling VDItem
        /// elements directly under the parent, with no wrapping list element.
        /// </summary>
        [System.Xml.Serialization.XmlElement(Type = typeof(VDItem), ElementName = "VDItem", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        public VDItemCollection __VDItemCollection;

        /// <summary>
        /// -4 is the standard COM dispatch id for a new enumerator, letting COM clients iterate the
        /// items; in C#, the public GetEnumerator alone lets foreach run over a VD even though VD
        /// implements no interface.
        /// </summary>
        [DispId(-4)]
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.VDItemCollection.GetEnumerator();
        }

        /// <summary>
        /// Goes through the lazily created collection, so Add works on a freshly constructed
        /// instance whose field is still null.
        /// </summary>
        public VDItem Add(VDItem obj)
        {
            return this.VDItemCollection.Add(obj);
        }

        /// <summary>
        /// Read-only; replacing an item means removing it and adding another.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public VDItem this[int index]
        {
            get
            {
                return this.VDItemCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int Count
        {
            get
            {
                return this.VDItemCollection.Count;
            }
        }

        /// <summary>
        /// Empties the existing collection object, so any other reference to that collection sees
        /// the change.
        /// </summary>
        public void Clear()
        {
            this.VDItemCollection.Clear();
        }

        /// <summary>
        /// Reads the item at index, then passes that same object to the collection's Remove and
        /// returns it.
        /// </summary>
        public VDItem Remove(int index)
        {
            VDItem obj = this.VDItemCollection[index];
            this.VDItemCollection.Remove(obj);
            return obj;
        }

        /// <summary>
        /// An untyped removal through ArrayList.Remove(object). This only works while
        /// VDItemCollection derives from ArrayList. An object that is not in the list is ignored.
        /// </summary>
        public void Remove(object obj)
        {
            this.VDItemCollection.Remove(obj);
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Revision
        {
            get
            {
                return this.__Revision;
            }
            set
            {
                this.__Revision = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string LastRevision
        {
            get
            {
                return this.__LastRevision;
            }
            set
            {
                this.__LastRevision = value;
            }
        }

        /// <summary>
        /// Creates an empty collection on first read, so callers never get null; the setter accepts
        /// null, and the next read then replaces it with a fresh empty collection.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public VDItemCollection VDItemCollection
        {
            get
            {
                if ((this.__VDItemCollection == null))
                    this.__VDItemCollection = new VDItemCollection();
                return this.__VDItemCollection;
            }
            set
            {
                this.__VDItemCollection = value;
            }
        }
    }

    /// <summary>
    /// One named entry with type, value, revision and change mark, all kept as strings and written
    /// as attributes of a VDItem element; no conversion or check is applied.
    /// </summary>
    [Serializable()]
    [System.Xml.Serialization.XmlType(TypeName = "VDItem")]
    public class VDItem
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Name", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __Name;

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Type", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __Type;

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Value", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __Value;

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Revision", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __Revision;

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Changed", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __Changed;

        /// <summary>
        /// The properties mirror the fields one to one; only the double-underscore fields reach the
        /// XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Name
        {
            get
            {
                return this.__Name;
            }
            set
            {
                this.__Name = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Type
        {
            get
            {
                return this.__Type;
            }
            set
            {
                this.__Type = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Value
        {
            get
            {
                return this.__Value;
            }
            set
            {
                this.__Value = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Revision
        {
            get
            {
                return this.__Revision;
            }
            set
            {
                this.__Revision = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Changed
        {
            get
            {
                return this.__Changed;
            }
            set
            {
                this.__Changed = value;
            }
        }
    }

    /// <summary>
    /// Root list of EcuRels entries, written as repeated EcuRels child elements; it has no
    /// attributes of its own.
    /// </summary>
    [Serializable()]
    [System.Xml.Serialization.XmlType(TypeName = "EcusRels")]
    public class EcusRels
    {
        [System.Xml.Serialization.XmlElement(Type = typeof(EcuRels), ElementName = "EcuRels", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        public EcuRelsCollection __EcuRelsCollection;

        /// <summary>
        /// Same COM enumerator id and foreach pattern as VD.
        /// </summary>
        [DispId(-4)]
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.EcuRelsCollection.GetEnumerator();
        }

        public EcuRels Add(EcuRels obj)
        {
            return this.EcuRelsCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnore]
        public EcuRels this[int index]
        {
            get
            {
                return this.EcuRelsCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int Count
        {
            get
            {
                return this.EcuRelsCollection.Count;
            }
        }

        public void Clear()
        {
            this.EcuRelsCollection.Clear();
        }

        /// <summary>
        /// Same lookup-then-remove sequence as VD.Remove(int).
        /// </summary>
        public EcuRels Remove(int index)
        {
            EcuRels obj = this.EcuRelsCollection[index];
            this.EcuRelsCollection.Remove(obj);
            return obj;
        }

        /// <summary>
        /// Relies on EcuRelsCollection being an ArrayList underneath.
        /// </summary>
        public void Remove(object obj)
        {
            this.EcuRelsCollection.Remove(obj);
        }

        /// <summary>
        /// Lazily created like VD.VDItemCollection, so every forwarding member above works on a
        /// fresh instance.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public EcuRelsCollection EcuRelsCollection
        {
            get
            {
                if ((this.__EcuRelsCollection == null))
                    this.__EcuRelsCollection = new EcuRelsCollection();
                return this.__EcuRelsCollection;
            }
            set
            {
                this.__EcuRelsCollection = value;
            }
        }
    }

    /// <summary>
    /// One Ecu attribute plus its Rel children; the Ecu value is a free string that nothing in
    /// these classes checks.
    /// </summary>
    [Serializable()]
    [System.Xml.Serialization.XmlType(TypeName = "EcuRels")]
    public class EcuRels
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Ecu", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __Ecu;

        /// <summary>
        /// Rel items appear as repeated Rel child elements inside each EcuRels element.
        /// </summary>
        [System.Xml.Serialization.XmlElement(Type = typeof(Rel), ElementName = "Rel", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        public RelCollection __RelCollection;

        [DispId(-4)]
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.RelCollection.GetEnumerator();
        }

        public Rel Add(Rel obj)
        {
            return this.RelCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnore]
        public Rel this[int index]
        {
            get
            {
                return this.RelCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int Count
        {
            get
            {
                return this.RelCollection.Count;
            }
        }

        public void Clear()
        {
            this.RelCollection.Clear();
        }

        /// <summary>
        /// Reads the item at index and passes that same object to the collection's Remove.
        /// </summary>
        public Rel Remove(int index)
        {
            Rel obj = this.RelCollection[index];
            this.RelCollection.Remove(obj);
            return obj;
        }

        /// <summary>
        /// Untyped: the argument goes to the collection's Remove without a cast, so any object can
        /// be passed.
        /// </summary>
        public void Remove(object obj)
        {
            this.RelCollection.Remove(obj);
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Ecu
        {
            get
            {
                return this.__Ecu;
            }
            set
            {
                this.__Ecu = value;
            }
        }

        /// <summary>
        /// Created on first read, like the other collection properties.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public RelCollection RelCollection
        {
            get
            {
                if ((this.__RelCollection == null))
                    this.__RelCollection = new RelCollection();
                return this.__RelCollection;
            }
            set
            {
                this.__RelCollection = value;
            }
        }

    }

    /// <summary>
    /// Holds one string, written as the Value attribute of a Rel element.
    /// </summary>
    [Serializable()]
    [System.Xml.Serialization.XmlType(TypeName = "Rel")]
    public class Rel
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Value", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __Value;

        [System.Xml.Serialization.XmlIgnore]
        public string Value
        {
            get
            {
                return this.__Value;
            }
            set
            {
                this.__Value = value;
            }
        }
    }

}
#pragma warning restore 1591
