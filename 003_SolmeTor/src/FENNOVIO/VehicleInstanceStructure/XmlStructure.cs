/*
 * Maps a nested XML vocabulary onto classes that XmlSerializer can read and write. List classes
 * wrap a typed collection whose items appear as repeated child elements, and leaf classes hold
 * string or enum values written as XML attributes. Every class keeps its XML data in public
 * double-underscore fields that carry the serializer attributes. It exposes XmlIgnore properties
 * over those fields, so the serializer handles each value once through the field. Getters for
 * nested objects and collections create them on first access, so callers never get null, but
 * reading such a getter can change what a later serialization writes. Two trees appear:
 * MemoryLayout through MemoryItems and EcuMemoryItem down to FcPnList and AdditionalList, and
 * VehicleInformation holding its own FCList.
 */
namespace FENNOVIO.VehicleInstanceStructure
{
    using System.Xml.Serialization;

    /// <summary>
    /// Holds a list of FcPn entries for the XML type FCList. The list members forward to the
    /// collection returned by FcPnCollection, so each of them first creates an empty collection if
    /// none exists yet.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="FCList")]
    public class FCList {
        /// <summary>
        /// The XmlElement attribute names the item type FcPn, so the serializer reads and writes
        /// each item as its own FcPn element directly inside FCList, with no wrapper element. A
        /// null field writes no FcPn elements, and IsNullable=false means null entries are not
        /// written with xsi:nil.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Type=typeof(FcPn), ElementName="FcPn", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public FcPnCollection __FcPnCollection;

        /// <summary>
        /// DispId -4 is the COM enumerator slot, so COM clients can enumerate the list. This public
        /// method also lets C# foreach walk FCList directly, but the items come back typed as
        /// object and foreach casts each one.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        public System.Collections.IEnumerator GetEnumerator() {
            return this.FcPnCollection.GetEnumerator();
        }

        /// <summary>
        /// Forwards to the collection and returns whatever the collection's Add returns.
        /// </summary>
        public FcPn Add(FcPn obj) {
            return this.FcPnCollection.Add(obj);
        }

        /// <summary>
        /// Read-only positional access that is hidden from the serializer. Index range checks are
        /// left to the collection's own indexer.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FcPn this[int index] {
            get {
                return this.FcPnCollection[index];
            }
        }

        /// <summary>
        /// Reading Count on a fresh FCList creates the empty backing collection as a side effect.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count {
            get {
                return this.FcPnCollection.Count;
            }
        }

        /// <summary>
        /// Empties the existing collection in place. A reference obtained earlier from
        /// FcPnCollection therefore sees the items disappear too.
        /// </summary>
        public void Clear() {
            this.FcPnCollection.Clear();
        }

        /// <summary>
        /// Reads the item at the index first, then passes that item to the collection's
        /// object-based Remove. This is how the caller gets back the entry that was dropped; an
        /// index outside the collection fails at the lookup before anything is removed.
        /// </summary>
        public FcPn Remove(int index) {
            FcPn item = this.FcPnCollection[index];
            this.FcPnCollection.Remove(item);
            return item;
        }

        /// <summary>
        /// Passes any object straight to the collection without a type check, so what happens with
        /// a non-FcPn argument is up to the collection.
        /// </summary>
        public void Remove(object obj) {
            this.FcPnCollection.Remove(obj);
        }

        /// <summary>
        /// Lazy accessor over __FcPnCollection that is ignored by the serializer. Every list member
        /// above goes through here rather than the field, which guarantees a non-null collection.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FcPnCollection FcPnCollection {
            get {
                if ((this.__FcPnCollection == null)) {
                    this.__FcPnCollection = new FcPnCollection();
                }
                return this.__FcPnCollection;
            }
            // Accepts null. The next get then installs a new empty collection in its place, so a
            // null assignment works as a reset to empty.
            set {
                this.__FcPnCollection = value;
            }
        }
    }
    
    /// <summary>
    /// One entry of FCList. Its data are all XML attributes: description, pn, type, code and
    /// revision.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="FcPn")]
    public class FcPn {
        /// <summary>
        /// Attributes are Unqualified, so they carry no namespace prefix. A null string is left out
        /// of the output instead of being written as an empty attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="description", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __description;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="pn", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __pn;

        /// <summary>
        /// An enum value, so it always holds something, even when the XML had no type attribute.
        /// Whether it is written depends on __typeSpecified.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="type", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public FcPnType __type;

        /// <summary>
        /// XmlSerializer pairs a bool named after a member plus "Specified" with that member. When
        /// false, the type attribute is not written; on reading, the serializer sets it true only
        /// when the attribute is present.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool __typeSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="code", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __code;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="revision", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __revision;

        /// <summary>
        /// Plain pass-through to __description. The field, not this property, is what the
        /// serializer uses.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string description {
            get {
                return this.__description;
            }
            set {
                this.__description = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string pn {
            get {
                return this.__pn;
            }
            set {
                this.__pn = value;
            }
        }

        /// <summary>
        /// Reading type while __typeSpecified is false yields the enum's default value, so callers
        /// cannot tell "absent" from "default" through this property alone.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FcPnType type {
            get {
                return this.__type;
            }
            set {
                // The setter flips __typeSpecified to true, so any value set here, including the
                // default, is written on the next serialization. Assigning __type directly skips
                // this, and that value stays unwritten until the flag is set.
                this.__type = value;
                this.__typeSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string code {
            get {
                return this.__code;
            }
            set {
                this.__code = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string revision {
            get {
                return this.__revision;
            }
            set {
                this.__revision = value;
            }
        }
        
    }

    /// <summary>
    /// Root of the memory-layout tree, holding at most one MemoryItems child element.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="MemoryLayout")]
    public class MemoryLayout {
        /// <summary>
        /// A single nested object, not a list. If the field is null, no MemoryItems element is
        /// written at all.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Type=typeof(MemoryItems), ElementName="MemoryItems", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public MemoryItems __MemoryItems;
        
        /// <summary>
        /// Returns the child, creating an empty MemoryItems on first read. For example, on a
        /// freshly built MemoryLayout, reading MemoryItems.Count alone makes the next serialization
        /// emit an empty MemoryItems element that would otherwise be absent.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public MemoryItems MemoryItems {
            get {
                if ((this.__MemoryItems == null)) {
                    this.__MemoryItems = new MemoryItems();
                }
                return this.__MemoryItems;
            }
            // Null is accepted and drops the element from output until the getter runs again and
            // recreates an empty one.
            set {
                this.__MemoryItems = value;
            }
        }
    }
    
    /// <summary>
    /// List wrapper for EcuMemoryItem entries. It follows the same forwarding pattern as FCList,
    /// with the members routed through the lazy EcuMemoryItemCollection getter.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="MemoryItems")]
    public class MemoryItems {
        /// <summary>
        /// Items are written as repeated EcuMemoryItem elements directly inside MemoryItems. An
        /// empty or null collection produces an empty MemoryItems element, provided MemoryItems
        /// itself is non-null in its parent.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Type=typeof(EcuMemoryItem), ElementName="EcuMemoryItem", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public EcuMemoryItemCollection __EcuMemoryItemCollection;

        /// <summary>
        /// COM enumerator slot; also enables foreach over MemoryItems with items typed as object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-4)] 
        public System.Collections.IEnumerator GetEnumerator() {
            return this.EcuMemoryItemCollection.GetEnumerator();
        }

        public EcuMemoryItem Add(EcuMemoryItem obj) {
            return this.EcuMemoryItemCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public EcuMemoryItem this[int index] {
            get {
                return this.EcuMemoryItemCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count {
            get {
                return this.EcuMemoryItemCollection.Count;
            }
        }

        public void Clear() {
            this.EcuMemoryItemCollection.Clear();
        }

        /// <summary>
        /// Fetches the item at the index, then removes it through the collection's object-based
        /// Remove and returns it.
        /// </summary>
        public EcuMemoryItem Remove(int index) {
            EcuMemoryItem item = this.EcuMemoryItemCollection[index];
            this.EcuMemoryItemCollection.Remove(item);
            return item;
        }

        public void Remove(object obj) {
            this.EcuMemoryItemCollection.Remove(obj);
        }
        
        /// <summary>
        /// Creates the collection on first access, so Add on a new MemoryItems works without any
        /// setup call.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public EcuMemoryItemCollection EcuMemoryItemCollection {
            get {
                if ((this.__EcuMemoryItemCollection == null)) {
                    this.__EcuMemoryItemCollection = new EcuMemoryItemCollection();
                }
                return this.__EcuMemoryItemCollection;
            }
            set {
                this.__EcuMemoryItemCollection = value;
            }
        }
    }
    
    /// <summary>
    /// One memory item, with type and name as string attributes and two optional child lists.
    /// Unlike FcPn, type here is a plain string, so no Specified flag is involved and null simply
    /// omits it.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="EcuMemoryItem")]
    public class EcuMemoryItem {
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="type", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __type;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="name", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __name;

        /// <summary>
        /// Child element FcPnList, written once. Its entries use FcPnListFcPn rather than FcPn.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Type=typeof(FcPnList), ElementName="FcPnList", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public FcPnList __FcPnList;

        /// <summary>
        /// Child element AdditionalList, written once and following the FcPnList element. If the
        /// field is null, no element is written.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Type=typeof(AdditionalList), ElementName="AdditionalList", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public AdditionalList __AdditionalList;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string type {
            get {
                return this.__type;
            }
            set {
                this.__type = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string name {
            get {
                return this.__name;
            }
            set {
                this.__name = value;
            }
        }

        /// <summary>
        /// Lazy getter. Reading it to check for entries creates an empty FcPnList, which then
        /// serializes as an empty FcPnList element.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FcPnList FcPnList {
            get {
                if ((this.__FcPnList == null)) {
                    this.__FcPnList = new FcPnList();
                }
                return this.__FcPnList;
            }
            set {
                this.__FcPnList = value;
            }
        }

        /// <summary>
        /// Same lazy pattern as FcPnList; reading it has the same side effect of adding an empty
        /// AdditionalList element to later output.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public AdditionalList AdditionalList {
            get {
                if ((this.__AdditionalList == null)) {
                    this.__AdditionalList = new AdditionalList();
                }
                return this.__AdditionalList;
            }
            set {
                this.__AdditionalList = value;
            }
        }
        
    }

    /// <summary>
    /// List of part entries inside an EcuMemoryItem. Its XML element name matches FCList's items
    /// but is mapped to a different class.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="FcPnList")]
    public class FcPnList {
        /// <summary>
        /// Items are written as repeated elements named FcPn, but read into FcPnListFcPn objects.
        /// Inside FcPnList, an FcPn element therefore becomes an FcPnListFcPn, whose type is a
        /// string.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Type=typeof(FcPnListFcPn), ElementName="FcPn", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public FcPnListFcPnCollection __FcPnCollection;

        /// <summary>
        /// COM enumerator slot; foreach over FcPnList yields FcPnListFcPn items typed as object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        public System.Collections.IEnumerator GetEnumerator() {
            return this.FcPnCollection.GetEnumerator();
        }

        public FcPnListFcPn Add(FcPnListFcPn obj) {
            return this.FcPnCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FcPnListFcPn this[int index] {
            get {
                return this.FcPnCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count {
            get {
                return this.FcPnCollection.Count;
            }
        }

        public void Clear() {
            this.FcPnCollection.Clear();
        }

        /// <summary>
        /// Looks up the item by index, then removes it through the collection by value and returns
        /// it.
        /// </summary>
        public FcPnListFcPn Remove(int index) {
            FcPnListFcPn item = this.FcPnCollection[index];
            this.FcPnCollection.Remove(item);
            return item;
        }

        public void Remove(object obj) {
            this.FcPnCollection.Remove(obj);
        }
        
        /// <summary>
        /// Creates FcPnListFcPnCollection on demand; a null assignment through the setter is undone
        /// as an empty collection on the next read.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FcPnListFcPnCollection FcPnCollection {
            get {
                if ((this.__FcPnCollection == null)) {
                    this.__FcPnCollection = new FcPnListFcPnCollection();
                }
                return this.__FcPnCollection;
            }
            set {
                this.__FcPnCollection = value;
            }
        }
    }
    
    /// <summary>
    /// Same five attributes as FcPn, but type is kept as free text. Any string in the XML is
    /// accepted here, and null leaves the attribute out.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="FcPnListFcPn")]
    public class FcPnListFcPn {
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="description", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __description;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="pn", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __pn;

        /// <summary>
        /// A plain string with no Specified companion, so unlike FcPn.__type it cannot fail to
        /// parse and is omitted simply by being null.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="type", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __type;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="code", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __code;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="revision", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __revision;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string description {
            get {
                return this.__description;
            }
            set {
                this.__description = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string pn {
            get {
                return this.__pn;
            }
            set {
                this.__pn = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string type {
            get {
                return this.__type;
            }
            set {
                this.__type = value;
            }
        }

        /// <summary>
        /// Pass-through to __code, which the serializer writes as the code attribute when non-null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string code {
            get {
                return this.__code;
            }
            set {
                this.__code = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string revision {
            get {
                return this.__revision;
            }
            set {
                this.__revision = value;
            }
        }
    }
    
    /// <summary>
    /// List of Additional entries inside an EcuMemoryItem, using the same forwarding pattern
    /// through the lazy AdditionalCollection getter.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="AdditionalList")]
    public class AdditionalList {
        /// <summary>
        /// Items are written as repeated Additional elements directly inside AdditionalList.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Type=typeof(Additional), ElementName="Additional", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public AdditionalCollection __AdditionalCollection;

        [System.Runtime.InteropServices.DispIdAttribute(-4)] 
        public System.Collections.IEnumerator GetEnumerator() {
            return this.AdditionalCollection.GetEnumerator();
        }

        public Additional Add(Additional obj) {
            return this.AdditionalCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Additional this[int index] {
            get {
                return this.AdditionalCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count {
            get {
                return this.AdditionalCollection.Count;
            }
        }

        public void Clear() {
            this.AdditionalCollection.Clear();
        }

        /// <summary>
        /// Removes by first resolving the index to an item, then passing that item to the
        /// collection's Remove.
        /// </summary>
        public Additional Remove(int index) {
            Additional item = this.AdditionalCollection[index];
            this.AdditionalCollection.Remove(item);
            return item;
        }

        public void Remove(object obj) {
            this.AdditionalCollection.Remove(obj);
        }
        
        /// <summary>
        /// Lazy collection accessor; the list members above depend on it to avoid a null
        /// collection.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public AdditionalCollection AdditionalCollection {
            get {
                if ((this.__AdditionalCollection == null)) {
                    this.__AdditionalCollection = new AdditionalCollection();
                }
                return this.__AdditionalCollection;
            }
            set {
                this.__AdditionalCollection = value;
            }
        }
    }
    
    /// <summary>
    /// Additional entry carrying a single name attribute; a null name writes an element with no
    /// attributes.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="Additional")]
    public class Additional {
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="name", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __name;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string name {
            get {
                return this.__name;
            }
            set {
                this.__name = value;
            }
        }
    }
    
    /// <summary>
    /// List wrapper of DataItem entries for the XML type AdditionalData. None of the other classes
    /// shown has a member of this type.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="AdditionalData")]
    public class AdditionalData {
        /// <summary>
        /// Items are written as repeated DataItem elements directly inside AdditionalData.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Type=typeof(DataItem), ElementName="DataItem", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public DataItemCollection __DataItemCollection;

        /// <summary>
        /// COM enumerator slot; also gives foreach support with items typed as object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        public System.Collections.IEnumerator GetEnumerator() {
            return this.DataItemCollection.GetEnumerator();
        }

        public DataItem Add(DataItem obj) {
            return this.DataItemCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DataItem this[int index] {
            get {
                return this.DataItemCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count {
            get {
                return this.DataItemCollection.Count;
            }
        }

        public void Clear() {
            this.DataItemCollection.Clear();
        }

        /// <summary>
        /// Resolves the index to an item, removes that item through the collection and returns it.
        /// </summary>
        public DataItem Remove(int index) {
            DataItem item = this.DataItemCollection[index];
            this.DataItemCollection.Remove(item);
            return item;
        }

        public void Remove(object obj) {
            this.DataItemCollection.Remove(obj);
        }
        
        /// <summary>
        /// Creates DataItemCollection on first read, so Count on a new AdditionalData returns
        /// whatever the fresh collection reports instead of failing on null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DataItemCollection DataItemCollection {
            get {
                if ((this.__DataItemCollection == null)) {
                    this.__DataItemCollection = new DataItemCollection();
                }
                return this.__DataItemCollection;
            }
            set {
                this.__DataItemCollection = value;
            }
        }
    }
    
    /// <summary>
    /// DataItem with value, name and revision as string attributes, each omitted when null.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="DataItem")]
    public class DataItem {
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="value", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __value;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="name", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __name;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="revision", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __revision;

        /// <summary>
        /// In the setter below, value is the setter's implicit parameter, not this property, so the
        /// assignment stores the incoming string and does not recurse.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string value {
            get {
                return this.__value;
            }
            set {
                this.__value = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string name {
            get {
                return this.__name;
            }
            set {
                this.__name = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string revision {
            get {
                return this.__revision;
            }
            set {
                this.__revision = value;
            }
        }
    }
    
    /// <summary>
    /// List wrapper of FCS entries, following the same lazy-collection forwarding pattern.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="FCSList")]
    public class FCSList {
        /// <summary>
        /// Items are written as repeated FCS elements directly inside FCSList.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Type=typeof(FCS), ElementName="FCS", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public FCSCollection __FCSCollection;

        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        public System.Collections.IEnumerator GetEnumerator() {
            return this.FCSCollection.GetEnumerator();
        }

        public FCS Add(FCS obj) {
            return this.FCSCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FCS this[int index] {
            get {
                return this.FCSCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count {
            get {
                return this.FCSCollection.Count;
            }
        }

        public void Clear() {
            this.FCSCollection.Clear();
        }

        /// <summary>
        /// Resolves the index to an item, removes it through the collection and returns it.
        /// </summary>
        public FCS Remove(int index) {
            FCS item = this.FCSCollection[index];
            this.FCSCollection.Remove(item);
            return item;
        }

        public void Remove(object obj) {
            this.FCSCollection.Remove(obj);
        }
        
        /// <summary>
        /// Lazy collection accessor; assigning null resets the list to empty on the next read.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FCSCollection FCSCollection {
            get {
                if ((this.__FCSCollection == null)) {
                    this.__FCSCollection = new FCSCollection();
                }
                return this.__FCSCollection;
            }
            set {
                this.__FCSCollection = value;
            }
        }
    }
    
    /// <summary>
    /// FCS entry with value, type, name and revision string attributes. All four are independent
    /// and optional in output.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="FCS")]
    public class FCS {
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="value", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __value;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="type", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __type;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="name", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __name;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="revision", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __revision;

        /// <summary>
        /// The setter's implicit value parameter is what gets stored; the property name does not
        /// shadow it inside the accessor.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string value {
            get {
                return this.__value;
            }
            set {
                this.__value = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string type {
            get {
                return this.__type;
            }
            set {
                this.__type = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string name {
            get {
                return this.__name;
            }
            set {
                this.__name = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string revision {
            get {
                return this.__revision;
            }
            set {
                this.__revision = value;
            }
        }
    }
    
    /// <summary>
    /// Root holding one FCList child element. Its class is VehicleInformationFCList, so it is
    /// separate from the standalone FCList type.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="VehicleInformation")]
    public class VehicleInformation {
        /// <summary>
        /// The element is named FCList, but the serializer fills a VehicleInformationFCList. XML
        /// written from an FCList object would be read back here as the other class.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Type=typeof(VehicleInformationFCList), ElementName="FCList", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public VehicleInformationFCList __FCList;
        
        /// <summary>
        /// Lazy getter; reading FCList on a new VehicleInformation makes the next serialization
        /// emit an empty FCList element.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public VehicleInformationFCList FCList {
            get {
                if ((this.__FCList == null)) {
                    this.__FCList = new VehicleInformationFCList();
                }
                return this.__FCList;
            }
            set {
                this.__FCList = value;
            }
        }
    }
    
    /// <summary>
    /// Same shape as FCList, with FcPn items mapped to VehicleInformationFCListFcPn.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="VehicleInformationFCList")]
    public class VehicleInformationFCList {
        /// <summary>
        /// Items are written as repeated FcPn elements directly inside the FCList element of
        /// VehicleInformation.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Type=typeof(VehicleInformationFCListFcPn), ElementName="FcPn", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public VehicleInformationFCListFcPnCollection __FcPnCollection;

        /// <summary>
        /// COM enumerator slot; foreach yields VehicleInformationFCListFcPn items typed as object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        public System.Collections.IEnumerator GetEnumerator() {
            return this.FcPnCollection.GetEnumerator();
        }

        public VehicleInformationFCListFcPn Add(VehicleInformationFCListFcPn obj) {
            return this.FcPnCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public VehicleInformationFCListFcPn this[int index] {
            get {
                return this.FcPnCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count {
            get {
                return this.FcPnCollection.Count;
            }
        }

        public void Clear() {
            this.FcPnCollection.Clear();
        }

        /// <summary>
        /// Resolves the index first, then removes that item through the collection and returns it.
        /// </summary>
        public VehicleInformationFCListFcPn Remove(int index) {
            VehicleInformationFCListFcPn item = this.FcPnCollection[index];
            this.FcPnCollection.Remove(item);
            return item;
        }

        public void Remove(object obj) {
            this.FcPnCollection.Remove(obj);
        }
        
        /// <summary>
        /// Creates the collection on demand so every list member above has a non-null target.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public VehicleInformationFCListFcPnCollection FcPnCollection {
            get {
                if ((this.__FcPnCollection == null)) {
                    this.__FcPnCollection = new VehicleInformationFCListFcPnCollection();
                }
                return this.__FcPnCollection;
            }
            set {
                this.__FcPnCollection = value;
            }
        }
    }
    
    /// <summary>
    /// Mirrors FcPn field for field, including the FcPnType enum and its Specified flag.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="VehicleInformationFCListFcPn")]
    public class VehicleInformationFCListFcPn {
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="description", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __description;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="pn", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __pn;

        /// <summary>
        /// Enum-typed attribute; without __typeSpecified set, it is not written even when it holds
        /// a non-default value.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="type", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public FcPnType __type;

        /// <summary>
        /// Serializer presence flag for __type. It is set by the serializer when the type attribute
        /// was read, and by the type property setter below.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool __typeSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="code", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __code;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="revision", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __revision;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string description {
            get {
                return this.__description;
            }
            set {
                this.__description = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string pn {
            get {
                return this.__pn;
            }
            set {
                this.__pn = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public FcPnType type {
            get {
                return this.__type;
            }
            set {
                this.__type = value;
                // Marks the type as present so it is written on the next serialization; this is
                // the only place in this class that sets the flag.
                this.__typeSpecified = true;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string code {
            get {
                return this.__code;
            }
            set {
                this.__code = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string revision {
            get {
                return this.__revision;
            }
            set {
                this.__revision = value;
            }
        }
    }

    /// <summary>
    /// List wrapper of CCM entries, following the same forwarding pattern through the lazy
    /// CCMCollection getter.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="CCMList")]
    public class CCMList {
        /// <summary>
        /// Items are written as repeated CCM elements directly inside CCMList.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Type=typeof(CCM), ElementName="CCM", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public CCMCollection __CCMCollection;

        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        public System.Collections.IEnumerator GetEnumerator() {
            return this.CCMCollection.GetEnumerator();
        }

        public CCM Add(CCM obj) {
            return this.CCMCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public CCM this[int index] {
            get {
                return this.CCMCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Count {
            get {
                return this.CCMCollection.Count;
            }
        }

        public void Clear() {
            this.CCMCollection.Clear();
        }

        /// <summary>
        /// Resolves the index to an item, removes that item through the collection and returns it.
        /// </summary>
        public CCM Remove(int index) {
            CCM item = this.CCMCollection[index];
            this.CCMCollection.Remove(item);
            return item;
        }

        public void Remove(object obj) {
            this.CCMCollection.Remove(obj);
        }
        
        /// <summary>
        /// Lazy accessor; a null backing field becomes a new empty CCMCollection on read.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public CCMCollection CCMCollection {
            get {
                if ((this.__CCMCollection == null)) {
                    this.__CCMCollection = new CCMCollection();
                }
                return this.__CCMCollection;
            }
            set {
                this.__CCMCollection = value;
            }
        }
    }

    /// <summary>
    /// CCM entry with value, type, name and revision string attributes, shaped like FCS.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="CCM")]
    public class CCM {
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="value", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __value;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="type", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __type;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="name", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __name;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="revision", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string __revision;

        /// <summary>
        /// Inside the setter, value is the implicit parameter, so the incoming string is stored in
        /// __value without touching the property again.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string value {
            get {
                return this.__value;
            }
            set {
                this.__value = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string type {
            get {
                return this.__type;
            }
            set {
                this.__type = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string name {
            get {
                return this.__name;
            }
            set {
                this.__name = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string revision {
            get {
                return this.__revision;
            }
            set {
                this.__revision = value;
            }
        }
    }
}
