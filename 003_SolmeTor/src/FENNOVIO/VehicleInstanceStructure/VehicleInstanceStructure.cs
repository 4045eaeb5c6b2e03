/*
 * Maps an XML vehicle-instance document onto plain objects that
 * System.Xml.Serialization.XmlSerializer can read and write. The serializer reads and writes only
 * the public double-underscore fields. Each matching property is marked XmlIgnore and is a
 * hand-written accessor over its field. Child-object properties create an empty child the first
 * time they are read. Because of that, reading a property can change the XML that is written
 * later. List-like types wrap a typed collection whose items appear as repeated elements directly
 * inside the wrapper element. In Ecu, the bool and enum attributes are written only when a
 * companion Specified flag is true.
 */
namespace FENNOVIO.VehicleInstanceStructure {
    using System.Collections;
    using System;
    using System.Xml.Serialization;
    
    /// <summary>
    /// Root of the document: XmlRoot makes the serializer read and write a top-level element named
    /// VehicleInstance. Six string fields become attributes and seven object fields become child
    /// elements; the serializer writes a child element only when its field is non-null. The CA1507
    /// suppression only affects code analysis and has no runtime effect.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1507:UseNamesThatAreSpecificToTheType")]
    [Serializable()]
    [XmlRoot(ElementName="VehicleInstance", IsNullable=false)]
    public class VehicleInstance {
        /// <summary>
        /// The double-underscore fields are the members the serializer binds to. EditorBrowsable
        /// Advanced hides them from some IntelliSense settings so callers tend to use the
        /// properties instead. Changing an XML attribute or element name means editing the
        /// attribute on the field, not on the property.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="ver", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __ver;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="Revision", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __Revision;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="idFamily", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __idFamily;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="vehicleArchetypePN", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __vehicleArchetypePN;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="description", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __description;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="oldManagement", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __oldManagement;
        
        /// <summary>
        /// IsNullable=false means a null field produces no VehicleData element at all rather than
        /// one marked xsi:nil. Qualified form puts the element in the surrounding XML namespace,
        /// while the Unqualified attributes above carry no namespace prefix.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(VehicleData), ElementName="VehicleData", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public VehicleData __VehicleData;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(ElectronicEquipment), ElementName="ElectronicEquipment", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public ElectronicEquipment __ElectronicEquipment;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(AdditionalData), ElementName="AdditionalData", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public AdditionalData __AdditionalData;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(FCSList), ElementName="FCSList", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public FCSList __FCSList;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(VehicleInformation), ElementName="VehicleInformation", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public VehicleInformation __VehicleInformation;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(CCMList), ElementName="CCMList", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public CCMList __CCMList;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(GenericDataList), ElementName="GenericDataList", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public GenericDataList __GenericDataList;
        
        /// <summary>
        /// Plain pass-through with no checks; any string, including null, is stored as given.
        /// Deserialization writes __ver directly and never runs this setter, so logic added here
        /// would not run for loaded documents.
        /// </summary>
        [XmlIgnore()]
        public string ver {
            get {
                return this.__ver;
            }
            set {
                this.__ver = value;
            }
        }
        
        [XmlIgnore()]
        public string Revision {
            get {
                return this.__Revision;
            }
            set {
                this.__Revision = value;
            }
        }
        
        [XmlIgnore()]
        public string idFamily {
            get {
                return this.__idFamily;
            }
            set {
                this.__idFamily = value;
            }
        }
        
        [XmlIgnore()]
        public string vehicleArchetypePN {
            get {
                return this.__vehicleArchetypePN;
            }
            set {
                this.__vehicleArchetypePN = value;
            }
        }
        
        [XmlIgnore()]
        public string description {
            get {
                return this.__description;
            }
            set {
                this.__description = value;
            }
        }
        
        [XmlIgnore()]
        public string oldManagement {
            get {
                return this.__oldManagement;
            }
            set {
                this.__oldManagement = value;
            }
        }
        
        /// <summary>
        /// Never returns null. On a fresh instance the first read stores a new empty VehicleData in
        /// __VehicleData. Example: an instance loaded from XML with no VehicleData element, then
        /// read through this property once, serializes with an empty VehicleData element that the
        /// input did not have.
        /// </summary>
        [XmlIgnore()]
        public VehicleData VehicleData {
            get {
                if ((this.__VehicleData == null)) {
                    this.__VehicleData = new VehicleData();
                }
                return this.__VehicleData;
            }
            // Assigning null removes the element from the next serialization, but the next read
            // through the getter creates an empty object again. The reference is stored as is, so
            // one object set on two parents is written under both.
            set {
                this.__VehicleData = value;
            }
        }
        
        /// <summary>
        /// Same create-on-read rule as VehicleData. Code that only wants to test whether the
        /// element was present must check __ElectronicEquipment for null, because this getter would
        /// create the element.
        /// </summary>
        [XmlIgnore()]
        public ElectronicEquipment ElectronicEquipment {
            get {
                if ((this.__ElectronicEquipment == null)) {
                    this.__ElectronicEquipment = new ElectronicEquipment();
                }
                return this.__ElectronicEquipment;
            }
            set {
                this.__ElectronicEquipment = value;
            }
        }
        
        [XmlIgnore()]
        public AdditionalData AdditionalData {
            get {
                if ((this.__AdditionalData == null)) {
                    this.__AdditionalData = new AdditionalData();
                }
                return this.__AdditionalData;
            }
            set {
                this.__AdditionalData = value;
            }
        }
        
        [XmlIgnore()]
        public FCSList FCSList {
            get {
                if ((this.__FCSList == null)) {
                    this.__FCSList = new FCSList();
                }
                return this.__FCSList;
            }
            set {
                this.__FCSList = value;
            }
        }
        
        [XmlIgnore()]
        public VehicleInformation VehicleInformation {
            get {
                if ((this.__VehicleInformation == null)) {
                    this.__VehicleInformation = new VehicleInformation();
                }
                return this.__VehicleInformation;
            }
            set {
                this.__VehicleInformation = value;
            }
        }
        
        [XmlIgnore()]
        public CCMList CCMList {
            get {
                if ((this.__CCMList == null)) {
                    this.__CCMList = new CCMList();
                }
                return this.__CCMList;
            }
            set {
                this.__CCMList = value;
            }
        }
        
        /// <summary>
        /// Last of the create-on-read child accessors on the root. Reading every property of a
        /// sparse instance, for example while walking it for display, fills in all seven child
        /// elements before the next save.
        /// </summary>
        [XmlIgnore()]
        public GenericDataList GenericDataList {
            get {
                if ((this.__GenericDataList == null)) {
                    this.__GenericDataList = new GenericDataList();
                }
                return this.__GenericDataList;
            }
            set {
                this.__GenericDataList = value;
            }
        }
    }
    
    /// <summary>
    /// Holds five text child elements. XmlType names the schema type; only VehicleInstance is
    /// marked as a document root.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1507:UseNamesThatAreSpecificToTheType")]
    [Serializable()]
    [XmlType(TypeName="VehicleData")]
    public class VehicleData {
        /// <summary>
        /// Text content of a child element named VIN. A null value leaves the element out, and an
        /// empty string writes an empty element, so the two round-trip differently.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(ElementName="VIN", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string __VIN;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(ElementName="VAN", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string __VAN;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(ElementName="PIC", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string __PIC;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(ElementName="EngineType", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string __EngineType;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(ElementName="PlantId", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string __PlantId;
        
        /// <summary>
        /// Unchecked accessor; no format or length rule is enforced for VIN or the other strings in
        /// this class.
        /// </summary>
        [XmlIgnore()]
        public string VIN {
            get {
                return this.__VIN;
            }
            set {
                this.__VIN = value;
            }
        }
        
        [XmlIgnore()]
        public string VAN {
            get {
                return this.__VAN;
            }
            set {
                this.__VAN = value;
            }
        }
        
        [XmlIgnore()]
        public string PIC {
            get {
                return this.__PIC;
            }
            set {
                this.__PIC = value;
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
        public string PlantId {
            get {
                return this.__PlantId;
            }
            set {
                this.__PlantId = value;
            }
        }
    }

    /// <summary>
    /// Holds a single optional EcuList child element.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1507:UseNamesThatAreSpecificToTheType")]
    [Serializable()]
    [XmlType(TypeName="ElectronicEquipment")]
    public class ElectronicEquipment {
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(EcuList), ElementName="EcuList", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public EcuList __EcuList;
        
        /// <summary>
        /// Reading this getter creates the EcuList element for the next write, even if the list
        /// stays empty.
        /// </summary>
        [XmlIgnore()]
        public EcuList EcuList {
            get {
                if ((this.__EcuList == null)) {
                    this.__EcuList = new EcuList();
                }
                return this.__EcuList;
            }
            set {
                this.__EcuList = value;
            }
        }
    }
    
    /// <summary>
    /// Collection-like wrapper whose members each delegate to EcuCollection. Because every member
    /// goes through the lazy EcuCollection property, none of them sees a null collection.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1507:UseNamesThatAreSpecificToTheType")]
    [Serializable()]
    [XmlType(TypeName="EcuList")]
    public class EcuList {
        /// <summary>
        /// XmlElement on a collection member makes the serializer write each item as its own Ecu
        /// element directly inside EcuList, with no extra wrapper element for the collection. An
        /// empty collection writes no Ecu elements.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(Ecu), ElementName="Ecu", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public EcuCollection __EcuCollection;
        
        /// <summary>
        /// DispId -4 is the COM new-enumerator identifier, so COM clients can use For Each on this
        /// object. C# foreach also works because it finds this public GetEnumerator by pattern. The
        /// enumerator comes straight from the inner collection.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        public System.Collections.IEnumerator GetEnumerator() {
            return this.EcuCollection.GetEnumerator();
        }
        
        /// <summary>
        /// Returns whatever EcuCollection.Add returns. Duplicate or null handling is left to that
        /// collection.
        /// </summary>
        public Ecu Add(Ecu obj) {
            return this.EcuCollection.Add(obj);
        }
        
        /// <summary>
        /// Read-only indexer: items can be read and removed by position but not replaced through
        /// this wrapper. Out-of-range handling is up to the inner collection.
        /// </summary>
        [XmlIgnore()]
        public Ecu this[int index] {
            get {
                return this.EcuCollection[index];
            }
        }

        /// <summary>
        /// Reading Count on a list that has no collection yet creates one first.
        /// </summary>
        [XmlIgnore()]
        public int Count {
            get {
                return this.EcuCollection.Count;
            }
        }

        /// <summary>
        /// Empties the inner collection but keeps the same object, so code holding a reference to
        /// EcuCollection sees the change.
        /// </summary>
        public void Clear() {
            this.EcuCollection.Clear();
        }

        /// <summary>
        /// Removes by position and hands back the removed Ecu so the caller can reattach it
        /// elsewhere.
        /// </summary>
        public Ecu Remove(int index) {
             // The lookup runs before the removal, so if the indexer throws for a bad index
             // nothing is removed. Removal then goes by the object found, not by position.
             Ecu obj = this.EcuCollection[index];
             this.EcuCollection.Remove(obj);
             return obj;
        }
        
        /// <summary>
        /// Takes object rather than Ecu, so any value compiles here. What a non-Ecu or absent value
        /// does is up to EcuCollection.Remove.
        /// </summary>
        public void Remove(object obj) {
             this.EcuCollection.Remove(obj);
        }
        
        /// <summary>
        /// Shared entry point for every member above; it creates the collection on first use so
        /// Add, Count and GetEnumerator work on a freshly constructed or loaded list.
        /// </summary>
        [XmlIgnore()]
        public EcuCollection EcuCollection {
            get {
                if ((this.__EcuCollection == null)) {
                    this.__EcuCollection = new EcuCollection();
                }
                return this.__EcuCollection;
            }
            // Replaces the whole collection by reference. Later changes through either the wrapper
            // or the original reference affect the same object.
            set {
                this.__EcuCollection = value;
            }
        }
    }
    
    /// <summary>
    /// One Ecu element. It is mostly attributes, plus an optional Instance child element. Three
    /// value-typed attributes use Specified flags so that they can be absent in XML.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1507:UseNamesThatAreSpecificToTheType")]
    [Serializable()]
    [XmlType(TypeName="Ecu")]
    public class Ecu {
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="idesom", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __idesom;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="idecucs", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __idecucs;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="description", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __description;
        
        /// <summary>
        /// DataType boolean writes xs:boolean text such as true or false. A bool cannot be null, so
        /// without the companion flag below the serializer would write this attribute every time.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="isMounted", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="boolean")]
        public bool __isMounted;
        
        /// <summary>
        /// The serializer pairs a member named X with a bool named XSpecified. When this is false,
        /// isMounted is left out of the output. On read, the serializer sets it true only when the
        /// attribute is present. If the attribute is missing, __isMounted stays false, so this flag
        /// is the only way to tell absent from false.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlIgnore()]
        public bool __isMountedSpecified;
        
        /// <summary>
        /// Same optional-boolean pairing as isMounted, through __isOptionalSpecified.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="isOptional", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="boolean")]
        public bool __isOptional;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlIgnore()]
        public bool __isOptionalSpecified;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="dataModelFC", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __dataModelFC;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="enableFC", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __enableFC;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="code", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __code;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="idecudiag", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __idecudiag;
        
        /// <summary>
        /// Enum-typed attribute. The enum's values and their XML text come from enEcuToolType, and
        /// an unknown text fails deserialization as it does for any enum the serializer maps.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="ecutooltype", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public enEcuToolType __ecutooltype;
        
        /// <summary>
        /// Controls whether ecutooltype is written, as with the other Specified flags. A fresh Ecu
        /// has it false, so the enum's default value is not emitted unless set through the
        /// property.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlIgnore()]
        public bool __ecutooltypeSpecified;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="eoldiagnostic", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __eoldiagnostic;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="csdiagnostic", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __csdiagnostic;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="eolprogramming", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __eolprogramming;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="csprogramming", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __csprogramming;
        
        /// <summary>
        /// Optional nested Instance element; a null field writes no element.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(Instance), ElementName="Instance", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public Instance __Instance;
        
        [XmlIgnore()]
        public string idesom {
            get {
                return this.__idesom;
            }
            set {
                this.__idesom = value;
            }
        }
        
        [XmlIgnore()]
        public string idecucs {
            get {
                return this.__idecucs;
            }
            set {
                this.__idecucs = value;
            }
        }
        
        [XmlIgnore()]
        public string description {
            get {
                return this.__description;
            }
            set {
                this.__description = value;
            }
        }
        
        /// <summary>
        /// The getter returns false both when the attribute was absent and when it said false;
        /// check __isMountedSpecified to tell them apart.
        /// </summary>
        [XmlIgnore()]
        public bool isMounted {
            get {
                return this.__isMounted;
            }
            set {
                this.__isMounted = value;
                // Setting the property always marks it specified, so assigning false writes
                // isMounted="false" instead of omitting it. Writing __isMounted directly skips
                // this, and the value is then dropped on save unless the flag is set by hand.
                this.__isMountedSpecified = true;
            }
        }
        
        /// <summary>
        /// Same pattern as isMounted: any assignment, including false, makes the attribute appear
        /// in the next write.
        /// </summary>
        [XmlIgnore()]
        public bool isOptional {
            get {
                return this.__isOptional;
            }
            set {
                this.__isOptional = value;
                this.__isOptionalSpecified = true;
            }
        }
        
        [XmlIgnore()]
        public string dataModelFC {
            get {
                return this.__dataModelFC;
            }
            set {
                this.__dataModelFC = value;
            }
        }
        
        [XmlIgnore()]
        public string enableFC {
            get {
                return this.__enableFC;
            }
            set {
                this.__enableFC = value;
            }
        }
        
        [XmlIgnore()]
        public string code {
            get {
                return this.__code;
            }
            set {
                this.__code = value;
            }
        }
        
        [XmlIgnore()]
        public string idecudiag {
            get {
                return this.__idecudiag;
            }
            set {
                this.__idecudiag = value;
            }
        }
        
        /// <summary>
        /// Setting this marks the attribute as present for the next write. There is no way through
        /// the property to make it absent again; clear __ecutooltypeSpecified instead.
        /// </summary>
        [XmlIgnore()]
        public enEcuToolType ecutooltype {
            get {
                return this.__ecutooltype;
            }
            set {
                this.__ecutooltype = value;
                this.__ecutooltypeSpecified = true;
            }
        }
        
        [XmlIgnore()]
        public string eoldiagnostic {
            get {
                return this.__eoldiagnostic;
            }
            set {
                this.__eoldiagnostic = value;
            }
        }
        
        [XmlIgnore()]
        public string csdiagnostic {
            get {
                return this.__csdiagnostic;
            }
            set {
                this.__csdiagnostic = value;
            }
        }
        
        [XmlIgnore()]
        public string eolprogramming {
            get {
                return this.__eolprogramming;
            }
            set {
                this.__eolprogramming = value;
            }
        }
        
        [XmlIgnore()]
        public string csprogramming {
            get {
                return this.__csprogramming;
            }
            set {
                this.__csprogramming = value;
            }
        }
        
        /// <summary>
        /// Create-on-read like the root's children: reading Instance on an Ecu loaded without one
        /// adds an empty Instance element to later output.
        /// </summary>
        [XmlIgnore()]
        public Instance Instance {
            get {
                if ((this.__Instance == null)) {
                    this.__Instance = new Instance();
                }
                return this.__Instance;
            }
            set {
                this.__Instance = value;
            }
        }
    }
    
    /// <summary>
    /// Part-number data for one ECU as four string attributes, plus three optional child elements:
    /// AccessInfo, EcuIdentification and MemoryLayout.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1507:UseNamesThatAreSpecificToTheType")]
    [Serializable()]
    [XmlType(TypeName="Instance")]
    public class Instance {
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="pn", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __pn;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="dataModelPn", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __dataModelPn;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="pnrevision", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __pnrevision;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="dataModelPnRevision", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __dataModelPnRevision;
        
        /// <summary>
        /// A null field writes no AccessInfo element; the getter below fills it on first read.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(AccessInfo), ElementName="AccessInfo", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public AccessInfo __AccessInfo;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(EcuIdentification), ElementName="EcuIdentification", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public EcuIdentification __EcuIdentification;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(MemoryLayout), ElementName="MemoryLayout", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public MemoryLayout __MemoryLayout;
        
        [XmlIgnore()]
        public string pn {
            get {
                return this.__pn;
            }
            set {
                this.__pn = value;
            }
        }
        
        [XmlIgnore()]
        public string dataModelPn {
            get {
                return this.__dataModelPn;
            }
            set {
                this.__dataModelPn = value;
            }
        }
        
        [XmlIgnore()]
        public string pnrevision {
            get {
                return this.__pnrevision;
            }
            set {
                this.__pnrevision = value;
            }
        }
        
        [XmlIgnore()]
        public string dataModelPnRevision {
            get {
                return this.__dataModelPnRevision;
            }
            set {
                this.__dataModelPnRevision = value;
            }
        }
        
        [XmlIgnore()]
        public AccessInfo AccessInfo {
            get {
                if ((this.__AccessInfo == null)) {
                    this.__AccessInfo = new AccessInfo();
                }
                return this.__AccessInfo;
            }
            set {
                this.__AccessInfo = value;
            }
        }
        
        [XmlIgnore()]
        public EcuIdentification EcuIdentification {
            get {
                if ((this.__EcuIdentification == null)) {
                    this.__EcuIdentification = new EcuIdentification();
                }
                return this.__EcuIdentification;
            }
            set {
                this.__EcuIdentification = value;
            }
        }
        
        [XmlIgnore()]
        public MemoryLayout MemoryLayout {
            get {
                if ((this.__MemoryLayout == null)) {
                    this.__MemoryLayout = new MemoryLayout();
                }
                return this.__MemoryLayout;
            }
            set {
                this.__MemoryLayout = value;
            }
        }
    }
    
    /// <summary>
    /// Single-child holder that gives CommLinks its own AccessInfo element in the XML.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1507:UseNamesThatAreSpecificToTheType")]
    [Serializable()]
    [XmlType(TypeName="AccessInfo")]
    public class AccessInfo {
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(CommLinks), ElementName="CommLinks", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public CommLinks __CommLinks;
        
        [XmlIgnore()]
        public CommLinks CommLinks {
            get {
                if ((this.__CommLinks == null)) {
                    this.__CommLinks = new CommLinks();
                }
                return this.__CommLinks;
            }
            set {
                this.__CommLinks = value;
            }
        }
    }

    /// <summary>
    /// Wrapper over CommLinkCollection with the same members and delegation as EcuList, so the
    /// notes there on enumeration, lazy creation and removal order apply here.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1507:UseNamesThatAreSpecificToTheType")]
    [Serializable()]
    [XmlType(TypeName="CommLinks")]
    public class CommLinks {
        /// <summary>
        /// Items are written as repeated CommLink elements directly inside CommLinks, with no
        /// further wrapper.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(CommLink), ElementName="CommLink", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public CommLinkCollection __CommLinkCollection;
        
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        public System.Collections.IEnumerator GetEnumerator() {
            return this.CommLinkCollection.GetEnumerator();
        }
        
        public CommLink Add(CommLink obj) {
            return this.CommLinkCollection.Add(obj);
        }
        
        [XmlIgnore()]
        public CommLink this[int index] {
            get {
                return this.CommLinkCollection[index];
            }
        }

        [XmlIgnore()]
        public int Count {
            get {
                return this.CommLinkCollection.Count;
            }
        }

        public void Clear() {
            this.CommLinkCollection.Clear();
        }

        /// <summary>
        /// Looks up the CommLink first and removes it by reference afterward, so a failing lookup
        /// leaves the collection unchanged.
        /// </summary>
        public CommLink Remove(int index) {
             CommLink obj = this.CommLinkCollection[index];
             this.CommLinkCollection.Remove(obj);
             return obj;
        }
        
        public void Remove(object obj) {
             this.CommLinkCollection.Remove(obj);
        }
        
        [XmlIgnore()]
        public CommLinkCollection CommLinkCollection {
            get {
                if ((this.__CommLinkCollection == null)) {
                    this.__CommLinkCollection = new CommLinkCollection();
                }
                return this.__CommLinkCollection;
            }
            set {
                this.__CommLinkCollection = value;
            }
        }
    }
    
    /// <summary>
    /// One communication link: a busType attribute and an optional CommLinkSpecs child holding
    /// key/value items.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1507:UseNamesThatAreSpecificToTheType")]
    [Serializable()]
    [XmlType(TypeName="CommLink")]
    public class CommLink {
        /// <summary>
        /// Free-form string; nothing here restricts which bus names are accepted.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="busType", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __busType;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(CommLinkSpecs), ElementName="CommLinkSpecs", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public CommLinkSpecs __CommLinkSpecs;
        
        [XmlIgnore()]
        public string busType {
            get {
                return this.__busType;
            }
            set {
                this.__busType = value;
            }
        }
        
        /// <summary>
        /// Reading this on a CommLink without specs adds an empty CommLinkSpecs element to later
        /// output.
        /// </summary>
        [XmlIgnore()]
        public CommLinkSpecs CommLinkSpecs {
            get {
                if ((this.__CommLinkSpecs == null)) {
                    this.__CommLinkSpecs = new CommLinkSpecs();
                }
                return this.__CommLinkSpecs;
            }
            set {
                this.__CommLinkSpecs = value;
            }
        }
    }

    /// <summary>
    /// A third wrapper with the same shape as EcuList, here over Item entries.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1507:UseNamesThatAreSpecificToTheType")]
    [Serializable()]
    [XmlType(TypeName="CommLinkSpecs")]
    public class CommLinkSpecs {
        /// <summary>
        /// Each entry becomes an Item element directly inside CommLinkSpecs. Nothing here enforces
        /// unique keys, so two Items with the same key both round-trip.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(Item), ElementName="Item", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public ItemCollection __ItemCollection;
        
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        public System.Collections.IEnumerator GetEnumerator() {
            return this.ItemCollection.GetEnumerator();
        }
        
        public Item Add(Item obj) {
            return this.ItemCollection.Add(obj);
        }
        
        [XmlIgnore()]
        public Item this[int index] {
            get {
                return this.ItemCollection[index];
            }
        }

        [XmlIgnore()]
        public int Count {
            get {
                return this.ItemCollection.Count;
            }
        }

        public void Clear() {
            this.ItemCollection.Clear();
        }

        /// <summary>
        /// Returns the removed Item after a lookup that runs before the removal, as in the other
        /// wrappers.
        /// </summary>
        public Item Remove(int index) {
             Item obj = this.ItemCollection[index];
             this.ItemCollection.Remove(obj);
             return obj;
        }
        
        public void Remove(object obj) {
             this.ItemCollection.Remove(obj);
        }
        
        [XmlIgnore()]
        public ItemCollection ItemCollection {
            get {
                if ((this.__ItemCollection == null)) {
                    this.__ItemCollection = new ItemCollection();
                }
                return this.__ItemCollection;
            }
            set {
                this.__ItemCollection = value;
            }
        }
    }
    
    /// <summary>
    /// One key/value pair stored as two string attributes; both may be null, in which case that
    /// attribute is omitted.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1507:UseNamesThatAreSpecificToTheType")]
    [Serializable()]
    [XmlType(TypeName="Item")]
    public class Item {
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="key", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __key;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlAttribute(AttributeName="value", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string __value;
        
        [XmlIgnore()]
        public string key {
            get {
                return this.__key;
            }
            set {
                this.__key = value;
            }
        }
        
        /// <summary>
        /// A property named value is legal C#; inside its setter the bare word value still means
        /// the incoming parameter.
        /// </summary>
        [XmlIgnore()]
        public string value {
            get {
                return this.__value;
            }
            set {
                // Here value is the setter's implicit parameter, not this property, so the
                // assignment stores the new string in the field rather than reading the property
                // back.
                this.__value = value;
            }
        }
    }

    /// <summary>
    /// Holds one optional FCList child element for an ECU's Instance.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1507:UseNamesThatAreSpecificToTheType")]
    [Serializable()]
    [XmlType(TypeName="EcuIdentification")]
    public class EcuIdentification {
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [XmlElement(Type=typeof(FCList), ElementName="FCList", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public FCList __FCList;
        
        /// <summary>
        /// Create-on-read like the other child accessors: reading FCList on an identification
        /// loaded without it makes the next write include an FCList element.
        /// </summary>
        [XmlIgnore()]
        public FCList FCList {
            get {
                if ((this.__FCList == null)) {
                    this.__FCList = new FCList();
                }
                return this.__FCList;
            }
            set {
                this.__FCList = value;
            }
        }
    }
}
