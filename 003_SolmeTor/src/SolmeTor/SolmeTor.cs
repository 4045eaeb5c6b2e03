/*
 * Defines data classes mapped to XML through XmlSerializer attributes: wrapper classes that each
 * hold one typed collection, and item classes carrying attributes, text and child elements. Every
 * wrapper member reaches its collection through a lazily creating property, so callers never meet
 * a null collection, while the public __-prefixed field is what the serializer reads and writes.
 * Item properties are marked XmlIgnore and only front those fields. Value-type fields have a
 * matching __xxxSpecified flag; in this code only the property setters raise it, and it decides
 * whether the value is written. Production composes further lazily created child objects.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.ComponentModel;

namespace SolmeTor {
    /// <summary>
    /// Wrapper whose serialized form is a flat run of OPDetailsData elements. Every member goes
    /// through the OPDetailsDataCollection property, so the list exists before any call uses it.
    /// </summary>
    [System.Serializable()]
    [System.Xml.Serialization.XmlType(TypeName="OPDetails")]
    public class OPDetails {
        /// <summary>
        /// The serializer reads and writes this field, not the property. XmlElement on a collection
        /// field writes each item as its own OPDetailsData element with no wrapping list element.
        /// With IsNullable=false a null field writes nothing at all rather than an xsi:nil element.
        /// EditorBrowsable Advanced hides the field from default IntelliSense listings.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("OPDetailsData", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, Type=typeof(OPDetailsData))]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OPDetailsDataCollection __OPDetailsDataCollection;

        /// <summary>
        /// DispId -4 is the COM DISPID_NEWENUM slot, so COM clients can walk the items with For
        /// Each through this enumerator.
        /// </summary>
        [System.Runtime.InteropServices.DispId(-4)]
        public IEnumerator GetEnumerator() {
            return this.OPDetailsDataCollection.GetEnumerator();
        }

        /// <summary>
        /// Returns whatever the collection's own Add returns. Going through the property means the
        /// first Add on a fresh or deserialized-empty wrapper creates the list instead of failing
        /// on null.
        /// </summary>
        public OPDetailsData Add(OPDetailsData obj) {
            return this.OPDetailsDataCollection.Add(obj);
        }

        /// <summary>
        /// XmlIgnore keeps the indexer and Count from being treated as serializable data; only the
        /// field carries content.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public OPDetailsData this[int index] {
            get {
                return this.OPDetailsDataCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int Count {
            get {
                return this.OPDetailsDataCollection.Count;
            }
        }

        public void Clear() {
            this.OPDetailsDataCollection.Clear();
        }

        /// <summary>
        /// Reads the item at the index first, then removes it through the collection's
        /// Remove(object). Removal therefore follows the collection's own matching of that object,
        /// not the position. The removed item is handed back to the caller.
        /// </summary>
        public OPDetailsData Remove(int index) {
            OPDetailsData obj = this.OPDetailsDataCollection[index];
            this.OPDetailsDataCollection.Remove(obj);

            return obj;
        }

        /// <summary>
        /// Passes the object straight to the collection; what happens when it is absent or of
        /// another type depends on that collection.
        /// </summary>
        public void Remove(object obj) {
            this.OPDetailsDataCollection.Remove(obj);
        }

        /// <summary>
        /// Lazy accessor that every wrapper member relies on. Assigning null is allowed: the next
        /// get builds a new empty collection. An empty collection and a null field both serialize
        /// to no OPDetailsData elements.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public OPDetailsDataCollection OPDetailsDataCollection {
            get {
                if ((this.__OPDetailsDataCollection == null)) {
                    this.__OPDetailsDataCollection = new OPDetailsDataCollection();
                }
                return this.__OPDetailsDataCollection;
            }
            set {
                this.__OPDetailsDataCollection = value;
            }
        }
    }

    /// <summary>
    /// One item: two string attributes plus the element's own text content.
    /// </summary>
    [System.Serializable()]
    [System.Xml.Serialization.XmlType(TypeName="OPDetailsData")]
    public class OPDetailsData {
        /// <summary>
        /// Attributes are Unqualified, so they are written without a namespace prefix, whereas the
        /// wrapper's item elements are namespace-qualified.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName="DataFC", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __DataFC;

        [System.Xml.Serialization.XmlAttribute(AttributeName="DataValue", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __DataValue;

        /// <summary>
        /// XmlText maps the element's inner text to this field, so on reading &lt;OPDetailsData
        /// DataFC="x"&gt;abc&lt;/OPDetailsData&gt; it receives "abc".
        /// </summary>
        [System.Xml.Serialization.XmlText(DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __MixedValue;

        /// <summary>
        /// The public properties are XmlIgnore so each value is serialized once, through its field,
        /// not a second time through the property.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string DataFC {
            get {
                return this.__DataFC;
            }
            set {
                this.__DataFC = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string DataValue {
            get {
                return this.__DataValue;
            }
            set {
                this.__DataValue = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string MixedValue {
            get {
                return this.__MixedValue;
            }
            set {
                this.__MixedValue = value;
            }
        }
    }

    /// <summary>
    /// Same wrapper pattern as OPDetails, for OPProMonData items written as a flat run of
    /// OPProMonData elements.
    /// </summary>
    [System.Serializable()]
    [System.Xml.Serialization.XmlType(TypeName="OPProMon")]
    public class OPProMon {
        /// <summary>
        /// Null or empty both yield no OPProMonData elements on output.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("OPProMonData", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, Type=typeof(OPProMonData))]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OPProMonDataCollection __OPProMonDataCollection;

        [System.Runtime.InteropServices.DispId(-4)]
        public IEnumerator GetEnumerator() {
            return this.OPProMonDataCollection.GetEnumerator();
        }

        /// <summary>
        /// The getter used here creates the collection if needed, so Add works on a fresh instance.
        /// </summary>
        public OPProMonData Add(OPProMonData obj) {
            return this.OPProMonDataCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnore]
        public OPProMonData this[int index] {
            get {
                return this.OPProMonDataCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int Count {
            get {
                return this.OPProMonDataCollection.Count;
            }
        }

        public void Clear() {
            this.OPProMonDataCollection.Clear();
        }

        /// <summary>
        /// Fetches by index, then removes through the collection's Remove(object), returning the
        /// fetched item.
        /// </summary>
        public OPProMonData Remove(int index) {
            OPProMonData obj = this.OPProMonDataCollection[index];
            this.OPProMonDataCollection.Remove(obj);

            return obj;
        }

        public void Remove(object obj) {
            this.OPProMonDataCollection.Remove(obj);
        }

        /// <summary>
        /// Setting null is safe for later calls: the next get replaces it with an empty collection.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public OPProMonDataCollection OPProMonDataCollection {
            get {
                if ((this.__OPProMonDataCollection == null)) {
                    this.__OPProMonDataCollection = new OPProMonDataCollection();
                }
                return this.__OPProMonDataCollection;
            }
            set {
                this.__OPProMonDataCollection = value;
            }
        }
    }

    /// <summary>
    /// Item with a DataValue attribute and text content.
    /// </summary>
    [System.Serializable()]
    [System.Xml.Serialization.XmlType(TypeName="OPProMonData")]
    public class OPProMonData {
        [System.Xml.Serialization.XmlAttribute(AttributeName="DataValue", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __DataValue;

        /// <summary>
        /// Receives the element's inner text when read, and is written back as text.
        /// </summary>
        [System.Xml.Serialization.XmlText(DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __MixedValue;

        [System.Xml.Serialization.XmlIgnore]
        public string DataValue {
            get {
                return this.__DataValue;
            }
            set {
                this.__DataValue = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string MixedValue {
            get {
                return this.__MixedValue;
            }
            set {
                this.__MixedValue = value;
            }
        }
    }

    /// <summary>
    /// Wrapper whose XML is a flat list of OPError elements.
    /// </summary>
    [System.Serializable()]
    [System.Xml.Serialization.XmlType(TypeName="OPErrors")]
    public class OPErrors {
        /// <summary>
        /// Only this field is serialized; the members below all reach it through the lazy
        /// OPErrorCollection property.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("OPError", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, Type=typeof(OPError))]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OPErrorCollection __OPErrorCollection;

        [System.Runtime.InteropServices.DispId(-4)]
        public IEnumerator GetEnumerator() {
            return this.OPErrorCollection.GetEnumerator();
        }

        public OPError Add(OPError obj) {
            return this.OPErrorCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnore]
        public OPError this[int index] {
            get {
                return this.OPErrorCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int Count {
            get {
                return this.OPErrorCollection.Count;
            }
        }

        public void Clear() {
            this.OPErrorCollection.Clear();
        }

        /// <summary>
        /// The returned error is the one that was at the index before removal.
        /// </summary>
        public OPError Remove(int index) {
            OPError obj = this.OPErrorCollection[index];
            this.OPErrorCollection.Remove(obj);

            return obj;
        }

        public void Remove(object obj) {
            this.OPErrorCollection.Remove(obj);
        }

        /// <summary>
        /// Lazily created on first access; a null assignment is replaced on the next read.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public OPErrorCollection OPErrorCollection {
            get {
                if ((this.__OPErrorCollection == null)) {
                    this.__OPErrorCollection = new OPErrorCollection();
                }
                return this.__OPErrorCollection;
            }
            set {
                this.__OPErrorCollection = value;
            }
        }
    }

    /// <summary>
    /// Error item: description and numeric type as attributes, plus text content.
    /// </summary>
    [System.Serializable()]
    [System.Xml.Serialization.XmlType(TypeName="OPError")]
    public class OPError {
        [System.Xml.Serialization.XmlAttribute(AttributeName="ErrDescription", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __ErrDescription;

        /// <summary>
        /// DataType short maps to xs:short, so an ErrType attribute must fit 16 bits (-32768 to
        /// 32767) to be read.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName="ErrType", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="short")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public short __ErrType;

        /// <summary>
        /// XmlSerializer pairs a bool named &lt;member&gt;Specified with that member: while false,
        /// ErrType is left out of the output even if __ErrType holds a value. It starts false, so a
        /// new error writes no ErrType until the property is set.
        /// </summary>
        [XmlIgnore()]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool __ErrTypeSpecified;

        [System.Xml.Serialization.XmlText(DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __MixedValue;

        [XmlIgnore()]
        public string ErrDescription {
            get {
                return this.__ErrDescription;
            }
            set {
                this.__ErrDescription = value;
            }
        }

        /// <summary>
        /// The setter raises __ErrTypeSpecified, so any assignment, even 0, makes the attribute
        /// appear. Writing __ErrType directly leaves the flag untouched and the value unwritten.
        /// </summary>
        [XmlIgnore()]
        public short ErrType {
            get {
                return this.__ErrType;
            }
            set {
                this.__ErrType = value;
                this.__ErrTypeSpecified = true;
            }
        }

        [XmlIgnore()]
        public string MixedValue {
            get {
                return this.__MixedValue;
            }
            set {
                this.__MixedValue = value;
            }
        }
    }

    /// <summary>
    /// Wrapper serialized as a flat list of OPControl elements.
    /// </summary>
    [System.Serializable()]
    [System.Xml.Serialization.XmlType(TypeName="OPControls")]
    public class OPControls {
        /// <summary>
        /// Written as repeated OPControl elements only; a null field produces none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("OPControl", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, Type=typeof(OPControl))]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OPControlCollection __OPControlCollection;

        [System.Runtime.InteropServices.DispId(-4)]
        public IEnumerator GetEnumerator() {
            return this.OPControlCollection.GetEnumerator();
        }

        public OPControl Add(OPControl obj) {
            return this.OPControlCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnore]
        public OPControl this[int index] {
            get {
                return this.OPControlCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int Count {
            get {
                return this.OPControlCollection.Count;
            }
        }

        public void Clear() {
            this.OPControlCollection.Clear();
        }

        /// <summary>
        /// Removal goes by object after an index lookup; the removed control is returned.
        /// </summary>
        public OPControl Remove(int index) {
            OPControl obj = this.OPControlCollection[index];
            this.OPControlCollection.Remove(obj);

            return obj;
        }

        public void Remove(object obj) {
            this.OPControlCollection.Remove(obj);
        }

        /// <summary>
        /// Creates the collection on first read, so enumeration, Count and Clear never see null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public OPControlCollection OPControlCollection {
            get {
                if ((this.__OPControlCollection == null)) {
                    this.__OPControlCollection = new OPControlCollection();
                }
                return this.__OPControlCollection;
            }
            set {
                this.__OPControlCollection = value;
            }
        }
    }

    /// <summary>
    /// Control item: description and result attributes plus integer text content, two of them gated
    /// by Specified flags.
    /// </summary>
    [System.Serializable()]
    [System.Xml.Serialization.XmlType(TypeName="OPControl")]
    public class OPControl {
        [System.Xml.Serialization.XmlAttribute(AttributeName="OPControlDesc", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __OPControlDesc;

        /// <summary>
        /// Result attribute typed xs:int; omitted on output unless __ResultSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName="Result", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="int")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public int __Result;

        /// <summary>
        /// False by default, so Result = 0 from construction is not written; the Result setter
        /// raises it.
        /// </summary>
        [XmlIgnore()]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool __ResultSpecified;

        [System.Xml.Serialization.XmlAttribute(AttributeName="ResultDesc", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __ResultDesc;

        /// <summary>
        /// The element's text is read and written as xs:int rather than a string, so non-numeric
        /// text cannot be read into this field.
        /// </summary>
        [System.Xml.Serialization.XmlText(DataType="int")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public int __MixedValue;

        /// <summary>
        /// Gates the integer text by the Specified naming rule; in this code only the MixedValue
        /// setter raises it.
        /// </summary>
        [XmlIgnore()]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool __MixedValueSpecified;

        [XmlIgnore()]
        public string OPControlDesc {
            get {
                return this.__OPControlDesc;
            }
            set {
                this.__OPControlDesc = value;
            }
        }

        /// <summary>
        /// Assigning Result, whatever the value, makes the attribute serializable.
        /// </summary>
        [XmlIgnore()]
        public int Result {
            get {
                return this.__Result;
            }
            set {
                this.__Result = value;
                this.__ResultSpecified = true;
            }
        }

        [XmlIgnore()]
        public string ResultDesc {
            get {
                return this.__ResultDesc;
            }
            set {
                this.__ResultDesc = value;
            }
        }

        /// <summary>
        /// Assigning MixedValue makes the text content serializable; writing __MixedValue directly
        /// does not.
        /// </summary>
        [XmlIgnore()]
        public int MixedValue {
            get {
                return this.__MixedValue;
            }
            set {
                this.__MixedValue = value;
                this.__MixedValueSpecified = true;
            }
        }
    }

    /// <summary>
    /// Wrapper serialized as a flat list of Deliberation elements.
    /// </summary>
    [System.Serializable()]
    [System.Xml.Serialization.XmlType(TypeName="Deliberations")]
    public class Deliberations {
        /// <summary>
        /// Each item becomes a Deliberation element; null or empty writes nothing.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Deliberation", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, Type=typeof(Deliberation))]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public DeliberationCollection __DeliberationCollection;

        [System.Runtime.InteropServices.DispId(-4)]
        public IEnumerator GetEnumerator() {
            return this.DeliberationCollection.GetEnumerator();
        }

        public Deliberation Add(Deliberation obj) {
            return this.DeliberationCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnore]
        public Deliberation this[int index] {
            get {
                return this.DeliberationCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int Count {
            get {
                return this.DeliberationCollection.Count;
            }
        }

        public void Clear() {
            this.DeliberationCollection.Clear();
        }

        /// <summary>
        /// Returns the item found at the index and removes it through the collection's object-based
        /// Remove.
        /// </summary>
        public Deliberation Remove(int index) {
            Deliberation obj = this.DeliberationCollection[index];
            this.DeliberationCollection.Remove(obj);

            return obj;
        }

        public void Remove(object obj) {
            this.DeliberationCollection.Remove(obj);
        }

        /// <summary>
        /// Lazy accessor shared by every member of this wrapper; assigning null is tolerated.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public DeliberationCollection DeliberationCollection {
            get {
                if ((this.__DeliberationCollection == null)) {
                    this.__DeliberationCollection = new DeliberationCollection();
                }
                return this.__DeliberationCollection;
            }
            set {
                this.__DeliberationCollection = value;
            }
        }
    }

    /// <summary>
    /// One deliberation record: a SessionID attribute and child elements for time, configuration,
    /// protocol, type and result.
    /// </summary>
    [System.Serializable()]
    [System.Xml.Serialization.XmlType(TypeName="Deliberation")]
    public class Deliberation {
        [System.Xml.Serialization.XmlAttribute(AttributeName="SessionID", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __SessionID;

        /// <summary>
        /// Written as xs:dateTime. Together with the flag below it is omitted until marked
        /// specified.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("TimeStamp", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, DataType="dateTime")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public System.DateTime __TimeStamp;

        /// <summary>
        /// Remains false after construction even though the constructor fills in a time, so a new
        /// Deliberation writes no TimeStamp until TimeStamp or TimeStampUtc is assigned.
        /// </summary>
        [XmlIgnore()]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool __TimeStampSpecified;

        /// <summary>
        /// Reference-typed elements have no Specified flag; a null string is simply omitted because
        /// IsNullable is false.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("WSTConfiguration", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __WSTConfiguration;

        [System.Xml.Serialization.XmlElementAttribute("ProtocolNumber", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __ProtocolNumber;

        [System.Xml.Serialization.XmlElementAttribute("DeliberationType", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __DeliberationType;

        /// <summary>
        /// Int element gated by __OperationTypeSpecified, so an unset 0 is not written.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("OperationType", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, DataType="int")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public int __OperationType;

        [XmlIgnore()]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool __OperationTypeSpecified;

        /// <summary>
        /// Result element, likewise gated: only written once the Result property has been assigned.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Result", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, DataType="int")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public int __Result;

        [XmlIgnore()]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool __ResultSpecified;

        /// <summary>
        /// Omitted when null, written as an element when set, even to an empty string.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ResultDescription", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __ResultDescription;


        /// <summary>
        /// Seeds the timestamp with the current local time so reads never see DateTime.MinValue,
        /// but leaves the Specified flag false.
        /// </summary>
        public Deliberation() {
            this.__TimeStamp = System.DateTime.Now;
        }

        [XmlIgnore()]
        public string SessionID {
            get {
                return this.__SessionID;
            }
            set {
                this.__SessionID = value;
            }
        }

        /// <summary>
        /// Assigning stores the value as given, whatever its Kind, and marks it for output.
        /// </summary>
        [XmlIgnore()]
        public System.DateTime TimeStamp {
            get {
                return this.__TimeStamp;
            }
            set {
                this.__TimeStamp = value;
                this.__TimeStampSpecified = true;
            }
        }

        /// <summary>
        /// UTC view of the stored local value. The getter converts with ToUniversalTime and the
        /// setter converts back with ToLocalTime. On a machine at UTC+2, setting 10:00 of Kind Utc
        /// stores 12:00 local, and the getter returns 10:00 again. A value of Kind Local passed to
        /// the setter is kept unchanged.
        /// </summary>
        [XmlIgnore()]
        public System.DateTime TimeStampUtc {
            get {
                return this.__TimeStamp.ToUniversalTime();
            }
            set {
                this.__TimeStamp = value.ToLocalTime();
                this.__TimeStampSpecified = true;
            }
        }

        [XmlIgnore()]
        public string WSTConfiguration {
            get {
                return this.__WSTConfiguration;
            }
            set {
                this.__WSTConfiguration = value;
            }
        }

        [XmlIgnore()]
        public string ProtocolNumber {
            get {
                return this.__ProtocolNumber;
            }
            set {
                this.__ProtocolNumber = value;
            }
        }

        [XmlIgnore()]
        public string DeliberationType {
            get {
                return this.__DeliberationType;
            }
            set {
                this.__DeliberationType = value;
            }
        }

        /// <summary>
        /// Any assignment, 0 included, marks OperationType for output.
        /// </summary>
        [XmlIgnore()]
        public int OperationType {
            get {
                return this.__OperationType;
            }
            set {
                this.__OperationType = value;
                this.__OperationTypeSpecified = true;
            }
        }

        /// <summary>
        /// The setter raises __ResultSpecified, so the Result element is written afterwards.
        /// </summary>
        [XmlIgnore()]
        public int Result {
            get {
                return this.__Result;
            }
            set {
                this.__Result = value;
                this.__ResultSpecified = true;
            }
        }

        [XmlIgnore()]
        public string ResultDescription {
            get {
                return this.__ResultDescription;
            }
            set {
                this.__ResultDescription = value;
            }
        }
    }

    /// <summary>
    /// Wrapper serialized as a flat list of Production elements.
    /// </summary>
    [System.Serializable()]
    [System.Xml.Serialization.XmlType(TypeName="Productions")]
    public class Productions {
        /// <summary>
        /// Each item is written as a Production element; null produces none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Production", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, Type=typeof(Production))]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public ProductionCollection __ProductionCollection;

        [System.Runtime.InteropServices.DispId(-4)]
        public IEnumerator GetEnumerator() {
            return this.ProductionCollection.GetEnumerator();
        }

        public Production Add(Production obj) {
            return this.ProductionCollection.Add(obj);
        }

        [System.Xml.Serialization.XmlIgnore]
        public Production this[int index] {
            get {
                return this.ProductionCollection[index];
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int Count {
            get {
                return this.ProductionCollection.Count;
            }
        }

        public void Clear() {
            this.ProductionCollection.Clear();
        }

        /// <summary>
        /// Index lookup first, then object-based removal; the removed production is returned.
        /// </summary>
        public Production Remove(int index) {
            Production obj = this.ProductionCollection[index];
            this.ProductionCollection.Remove(obj);

            return obj;
        }

        public void Remove(object obj) {
            this.ProductionCollection.Remove(obj);
        }

        /// <summary>
        /// Lazy accessor behind every member here; a null assignment is replaced on the next read.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ProductionCollection ProductionCollection {
            get {
                if ((this.__ProductionCollection == null)) {
                    this.__ProductionCollection = new ProductionCollection();
                }
                return this.__ProductionCollection;
            }
            set {
                this.__ProductionCollection = value;
            }
        }
    }

    /// <summary>
    /// Production record: F44Type attribute, timestamp, identifiers, binary payload and several
    /// nested child objects that are created lazily.
    /// </summary>
    [System.Serializable()]
    [System.Xml.Serialization.XmlType(TypeName="Production")]
    public class Production {
        /// <summary>
        /// Written as an attribute without a namespace prefix.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName="F44Type", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __F44Type;

        /// <summary>
        /// Same timestamp rule as Deliberation: the constructor fills it, but it is written only
        /// after a property assignment marks it specified.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("TimeStamp", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, DataType="dateTime")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public System.DateTime __TimeStamp;

        [XmlIgnore()]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool __TimeStampSpecified;

        [System.Xml.Serialization.XmlElementAttribute("ProtocolNumber", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __ProtocolNumber;

        /// <summary>
        /// Nested child object serialized as a SequenceID element; null omits the element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("SequenceID", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, Type=typeof(SequenceID))]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SequenceID __SequenceID;

        /// <summary>
        /// hexBinary writes each byte as two hex digits, so bytes 0x0A and 0xFF become the text
        /// 0AFF. A null array omits the element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("F44Data", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, DataType="hexBinary")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public byte[] __F44Data;

        [System.Xml.Serialization.XmlElementAttribute("EngineTheoreticalNumber", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __EngineTheoreticalNumber;

        [System.Xml.Serialization.XmlElementAttribute("EngineTypeDescription", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __EngineTypeDescription;

        [System.Xml.Serialization.XmlElementAttribute("EngineType", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __EngineType;

        [System.Xml.Serialization.XmlElementAttribute("EnginePartNumber", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __EnginePartNumber;

        [System.Xml.Serialization.XmlElementAttribute("MarketCode", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, DataType="string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __MarketCode;

        /// <summary>
        /// Nested list objects written as FCPNs, FCSs, FCPs, Additionals and ECUList elements, each
        /// omitted while its field is null.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("FCPNs", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, Type=typeof(FCPNs))]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public FCPNs __FCPNs;

        [System.Xml.Serialization.XmlElementAttribute("FCSs", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, Type=typeof(FCSs))]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public FCSs __FCSs;

        [System.Xml.Serialization.XmlElementAttribute("FCPs", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, Type=typeof(FCPs))]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public FCPs __FCPs;

        [System.Xml.Serialization.XmlElementAttribute("Additionals", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, Type=typeof(Additionals))]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public Additionals __Additionals;

        /// <summary>
        /// A null ECUList writes no element; once created by the getter it is written.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ECUList", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, Type=typeof(ECUList))]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public ECUList __ECUList;


        /// <summary>
        /// Sets a local current-time default; __TimeStampSpecified stays false until a setter runs.
        /// </summary>
        public Production() {
            this.__TimeStamp = System.DateTime.Now;
        }

        [XmlIgnore()]
        public string F44Type {
            get {
                return this.__F44Type;
            }
            set {
                this.__F44Type = value;
            }
        }

        [XmlIgnore()]
        public System.DateTime TimeStamp {
            get {
                return this.__TimeStamp;
            }
            set {
                this.__TimeStamp = value;
                this.__TimeStampSpecified = true;
            }
        }

        /// <summary>
        /// Converts between the stored local time and UTC. At UTC-5, setting 15:00 Utc stores 10:00
        /// local, and the getter returns 15:00 Utc.
        /// </summary>
        [XmlIgnore()]
        public System.DateTime TimeStampUtc {
            get {
                return this.__TimeStamp.ToUniversalTime();
            }
            set {
                this.__TimeStamp = value.ToLocalTime();
                this.__TimeStampSpecified = true;
            }
        }

        [XmlIgnore()]
        public string ProtocolNumber {
            get {
                return this.__ProtocolNumber;
            }
            set {
                this.__ProtocolNumber = value;
            }
        }

        /// <summary>
        /// Reading this property creates an empty SequenceID when none exists. After that the field
        /// is non-null, so the element is written even if nothing else was set.
        /// </summary>
        [XmlIgnore()]
        public SequenceID SequenceID {
            get {
                if ((this.__SequenceID == null)) {
                    this.__SequenceID = new SequenceID();
                }
                return this.__SequenceID;
            }
            set {
                this.__SequenceID = value;
            }
        }

        /// <summary>
        /// Returns the same array reference that is stored, so changes made through it alter this
        /// production's payload.
        /// </summary>
        [XmlIgnore()]
        public byte[] F44Data {
            get {
                return this.__F44Data;
            }
            set {
                this.__F44Data = value;
            }
        }

        [XmlIgnore()]
        public string EngineTheoreticalNumber {
            get {
                return this.__EngineTheoreticalNumber;
            }
            set {
                this.__EngineTheoreticalNumber = value;
            }
        }

        [XmlIgnore()]
        public string EngineTypeDescription {
            get {
                return this.__EngineTypeDescription;
            }
            set {
                this.__EngineTypeDescription = value;
            }
        }

        [XmlIgnore()]
        public string EngineType {
            get {
                return this.__EngineType;
            }
            set {
                this.__EngineType = value;
            }
        }

        [XmlIgnore()]
        public string EnginePartNumber {
            get {
                return this.__EnginePartNumber;
            }
            set {
                this.__EnginePartNumber = value;
            }
        }

        [XmlIgnore()]
        public string MarketCode {
            get {
                return this.__MarketCode;
            }
            set {
                this.__MarketCode = value;
            }
        }

        /// <summary>
        /// Like SequenceID, merely reading the property creates the child, which turns an absent
        /// FCPNs element into a written one.
        /// </summary>
        [XmlIgnore()]
        public FCPNs FCPNs {
            get {
                if ((this.__FCPNs == null)) {
                    this.__FCPNs = new FCPNs();
                }
                return this.__FCPNs;
            }
            set {
                this.__FCPNs = value;
            }
        }

        [XmlIgnore()]
        public FCSs FCSs {
            get {
                if ((this.__FCSs == null)) {
                    this.__FCSs = new FCSs();
                }
                return this.__FCSs;
            }
            set {
                this.__FCSs = value;
            }
        }

        [XmlIgnore()]
        public FCPs FCPs {
            get {
                if ((this.__FCPs == null)) {
                    this.__FCPs = new FCPs();
                }
                return this.__FCPs;
            }
            set {
                this.__FCPs = value;
            }
        }

        /// <summary>
        /// Lazily created on first read; after that an Additionals element is serialized.
        /// </summary>
        [XmlIgnore()]
        public Additionals Additionals {
            get {
                if ((this.__Additionals == null)) {
                    this.__Additionals = new Additionals();
                }
                return this.__Additionals;
            }
            set {
                this.__Additionals = value;
            }
        }

        /// <summary>
        /// First read creates an empty ECUList, so code that only inspects it still causes the
        /// element to appear on output.
        /// </summary>
        [XmlIgnore()]
        public ECUList ECUList {
            get {
                if ((this.__ECUList == null)) {
                    this.__ECUList = new ECUList();
                }
                return this.__ECUList;
            }
            set {
                this.__ECUList = value;
            }
        }
    }
}
