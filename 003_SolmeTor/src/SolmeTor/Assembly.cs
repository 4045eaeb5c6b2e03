/*
 * Defines the XML shape of an assembly record for XmlSerializer: an Assembly element with scalar
 * identifiers and nested child objects, plus the Operation, ECU, Workstation, Details and
 * DetailsData types found beneath Operations. Every serialized value lives in a public
 * double-underscore field that carries the XML attribute. The same-named property is marked
 * XmlIgnore and only wraps that field, so the serializer and callers share one storage slot.
 * Value-type fields are paired with a bool Specified field that the property setter raises, and
 * that flag decides whether the element is written. Getters for child objects create an empty
 * instance on first read, so touching a child makes it appear in the output.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
using FENNOVIO.VehicleInstanceStructure;

namespace SolmeTor  {
	/// <summary>
	/// Root record whose elements are all namespace-qualified. Because IsNullable is false, a null
	/// field is left out of the output rather than written as a nil element.
	/// </summary>
	[Serializable, XmlType(TypeName="Assembly")]
	public class Assembly {
		[XmlElement(ElementName="UniqueNumber", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __UniqueNumber;

		[XmlElement(ElementName="AssemblyNumber", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __AssemblyNumber;

		[XmlElement(ElementName="AssemblyType", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __AssemblyType;

		/// <summary>
		/// Declared as xs:integer in the schema but held as a string, since xs:integer has no fixed
		/// range; the text is carried through as written.
		/// </summary>
		[XmlElement(ElementName="AssemblyModel", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="integer"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __AssemblyModel;

		/// <summary>
		/// A value type cannot be null, so whether ProductionPlantID is written depends only on
		/// __ProductionPlantIDSpecified below.
		/// </summary>
		[XmlElement(ElementName="ProductionPlantID", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="short"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.Int16 __ProductionPlantID;
		/// <summary>
		/// XmlSerializer pairs a public bool named &lt;member&gt;Specified with that member. A
		/// false flag omits the element on write, and reading a document that contains the element
		/// sets the flag to true. Assigning __ProductionPlantID directly leaves the flag untouched.
		/// </summary>
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.Boolean __ProductionPlantIDSpecified;

		[XmlElement(ElementName="ProductionType", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __ProductionType;

		/// <summary>
		/// Child objects are written only when non-null. Reading the Operations property below
		/// creates one, so after any read an Operations element appears in the output, empty if
		/// nothing was added.
		/// </summary>
		[XmlElement(Type=typeof(Operations), ElementName="Operations", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public Operations __Operations;

		[XmlElement(Type=typeof(Deliberations), ElementName="Deliberations", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public Deliberations __Deliberations;

		[XmlElement(Type=typeof(Productions), ElementName="Productions", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public Productions __Productions;

		[XmlElement(Type=typeof(Producibility), ElementName="Producibility", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public Producibility __Producibility;
		
		[XmlElement(Type = typeof(FCS_Vehicle), ElementName = "FCS_Vehicle", IsNullable = false, Form = XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)]
		public FCS_Vehicle __FCS_Vehicle;

		[XmlElement(Type=typeof(VehicleData), ElementName="VehicleData", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public VehicleData __VehicleData;

		[XmlElement(Type=typeof(EcusRels), ElementName="EcusRels", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public EcusRels __EcusRels;

		/// <summary>
		/// No DataType is given, so the default string mapping applies to Attachment and Revision.
		/// </summary>
		[XmlElement(ElementName="Attachment", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __Attachment;

		[XmlElement(ElementName="Revision", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __Revision;
		
		#region Class-level Declarations
		/// <summary>
		/// Pass-through properties marked XmlIgnore, so the serializer emits each value once, from
		/// the field, and not a second time from the property.
		/// </summary>
		[XmlIgnore]
		public System.String UniqueNumber {
			get { return __UniqueNumber; }
			set { __UniqueNumber = value;}
		}
		[XmlIgnore]
		public System.String AssemblyNumber {
			get { return __AssemblyNumber; }
			set { __AssemblyNumber = value;}
		}
		[XmlIgnore]
		public System.String AssemblyType {
			get { return __AssemblyType; }
			set { __AssemblyType = value;}
		}
		[XmlIgnore]
		public System.String AssemblyModel {
			get { return __AssemblyModel; }
			set { __AssemblyModel = value;}
		}
		[XmlIgnore]
		public System.Int16 ProductionPlantID {
			get { return __ProductionPlantID; }
			// Raising the flag here means any value set through the property is written, including
			// 0. Without it, a plant ID of 0 and an unset one could not be told apart.
			set { __ProductionPlantID = value; __ProductionPlantIDSpecified = true;}
		}
		[XmlIgnore]
		public System.String ProductionType {
			get { return __ProductionType; }
			set { __ProductionType = value;}
		}
		[XmlIgnore]
		public Operations Operations {
			// Lazy creation lets a caller write assembly.Operations.Add(op) without constructing
			// Operations first. Assigning null clears the field, and the next read builds a fresh
			// empty instance.
			get { if (__Operations==null) __Operations = new Operations();
				return __Operations; }
			set { __Operations = value;}
		}
		[XmlIgnore]
		public Deliberations Deliberations {
			get { if (__Deliberations==null) __Deliberations = new Deliberations();
				return __Deliberations; }
			set { __Deliberations = value;}
		}
		[XmlIgnore]
		public Productions Productions {
			get { if (__Productions==null) __Productions = new Productions();
				return __Productions; }
			set { __Productions = value;}
		}
		[XmlIgnore]
		public Producibility Producibility {
			get { if (__Producibility==null) __Producibility = new Producibility();
				return __Producibility; }
			set { __Producibility = value;}
		}
		[XmlIgnore]
		public FCS_Vehicle FCS_Vehicle {
			get { if (__FCS_Vehicle == null) __FCS_Vehicle = new FCS_Vehicle();
				return __FCS_Vehicle; }
			set { __FCS_Vehicle = value;}
		}
		[XmlIgnore]
		public VehicleData VehicleData {
			get { if (__VehicleData==null) __VehicleData = new VehicleData();
				return __VehicleData; }
			set { __VehicleData = value;}
		}
		[XmlIgnore]
		public EcusRels EcusRels {
			get { if (__EcusRels==null) __EcusRels = new EcusRels();
				return __EcusRels; }
			set { __EcusRels = value;}
		}
		[XmlIgnore]
		public System.String Attachment {
			get { return __Attachment; }
			set { __Attachment = value;}
		}
		[XmlIgnore]
		public System.String Revision {
			get { return __Revision; }
			set { __Revision = value;}
		}
		#endregion
	}

	/// <summary>
	/// Wrapper element whose items are serialized through __OperationCollection.
	/// </summary>
	[Serializable, XmlType(TypeName="Operations")]
	public class Operations {
		/// <summary>
		/// Because the collection field carries XmlElement rather than XmlArray, each item becomes
		/// a sibling Operation element directly inside Operations, with no extra container. Type
		/// tells the serializer which class each Operation element maps to.
		/// </summary>
		[XmlElement(Type=typeof(Operation), ElementName="Operation", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public OperationCollection __OperationCollection;
		#region ICollection Support
		/// <summary>
		/// DispId(-4) is the COM DISPID_NEWENUM, which lets COM automation clients enumerate the
		/// items with For Each.
		/// </summary>
		[System.Runtime.InteropServices.DispId(-4)] 
		public System.Collections.IEnumerator GetEnumerator()
		{return OperationCollection.GetEnumerator();}
		#endregion
		
		#region IList Support
		/// <summary>
		/// Every member below goes through the OperationCollection property rather than the field,
		/// so the backing collection is created on first use and none of them meets a null field.
		/// </summary>
		public Operation Add(Operation obj) {return OperationCollection.Add(obj);}
		#endregion
		#region Class-level Declarations
		[XmlIgnore] 
		public Operation this[int index] { get {return OperationCollection[index];}}
		[XmlIgnore] 
		public int Count {get {return OperationCollection.Count;}}
		/// <summary>
		/// Clear empties the items but keeps the collection object. If this Operations instance is
		/// still attached to an Assembly, it is then written as an empty element.
		/// </summary>
		public void Clear() {OperationCollection.Clear();}
		/// <summary>
		/// Fetches the item at index first, then removes that object and returns it, so the caller
		/// gets back exactly what was taken out.
		/// </summary>
		public Operation Remove(int index) { Operation temp = OperationCollection[index]; OperationCollection.Remove(temp); return temp;}
		public void Remove(object obj) {OperationCollection.Remove(obj);}
		[XmlIgnore] 
		public OperationCollection OperationCollection {
			get { if (__OperationCollection==null) __OperationCollection = new OperationCollection();
				return __OperationCollection; }
			set { __OperationCollection = value;}
		}
		#endregion
	}

	/// <summary>
	/// One operation record. SessionID, WSTConfiguration, F44Type and F44ProtocolNumber are XML
	/// attributes written without a namespace prefix (Unqualified); the rest are qualified child
	/// elements.
	/// </summary>
	[Serializable, XmlType(TypeName="Operation")]
	public class Operation {
		[XmlAttribute(AttributeName="SessionID", Form=XmlSchemaForm.Unqualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __SessionID;

		[XmlAttribute(AttributeName="WSTConfiguration", Form=XmlSchemaForm.Unqualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __WSTConfiguration;

		[XmlAttribute(AttributeName="F44Type", Form=XmlSchemaForm.Unqualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __F44Type;
		
		[XmlAttribute(AttributeName="F44ProtocolNumber", Form=XmlSchemaForm.Unqualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __F44ProtocolNumber;

		[XmlElement(Type=typeof(ECU), ElementName="ECU", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public ECU __ECU;

		[XmlElement(Type=typeof(Workstation), ElementName="Workstation", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public Workstation __Workstation;
		
		/// <summary>
		/// The constructor fills this xs:dateTime with the current local time, but
		/// __TimeStampSpecified stays false until a setter runs or a document supplies the element.
		/// A freshly built Operation therefore writes no TimeStamp.
		/// </summary>
		[XmlElement(ElementName="TimeStamp", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="dateTime"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.DateTime __TimeStamp;
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Advanced)] public System.Boolean __TimeStampSpecified;

		[XmlElement(ElementName="OpType", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __OpType;

		/// <summary>
		/// unsignedByte maps to Byte, so values range from 0 to 255. The element is written only
		/// when __ToDeliverSpecified is true.
		/// </summary>
		[XmlElement(ElementName="ToDeliver", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="unsignedByte"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.Byte __ToDeliver;
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Advanced)] public System.Boolean __ToDeliverSpecified;

		[XmlElement(ElementName="OperatorName", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __OperatorName;

		/// <summary>
		/// Same 0 to 255 range and the same Specified rule as ToDeliver.
		/// </summary>
		[XmlElement(ElementName="Validity", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="unsignedByte"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.Byte __Validity;
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Advanced)] public System.Boolean __ValiditySpecified;

		/// <summary>
		/// Details, OPDetails and OPProMon are separate child elements. Like the other
		/// object-valued members, each is omitted while null and created empty by its property
		/// getter.
		/// </summary>
		[XmlElement(Type=typeof(Details), ElementName="Details", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public Details __Details;

		[XmlElement(Type=typeof(OPDetails), ElementName="OPDetails", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public OPDetails __OPDetails;

		[XmlElement(Type=typeof(OPProMon), ElementName="OPProMon", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public OPProMon __OPProMon;

		[XmlElement(ElementName="Result", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __Result;

		[XmlElement(ElementName="Execution", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __Execution;

		[XmlElement(ElementName="PrintLabel", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __PrintLabel;

		[XmlElement(Type=typeof(OPErrors), ElementName="OPErrors", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public OPErrors __OPErrors;

		[XmlElement(Type=typeof(OPControls), ElementName="OPControls", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public OPControls __OPControls;

		[XmlElement(ElementName="Report", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __Report;

		[XmlElement(ElementName="ExtendedInfo", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __ExtendedInfo;

		#region Class-level Declarations
		[XmlIgnore]
		public System.String SessionID {
			get { return __SessionID; }
			set { __SessionID = value;}
		}
		[XmlIgnore]
		public System.String WSTConfiguration {
			get { return __WSTConfiguration; }
			set { __WSTConfiguration = value;}
		}
		[XmlIgnore]
		public System.String F44Type {
			get { return __F44Type; }
			set { __F44Type = value;}
		}
		[XmlIgnore]
		public System.String F44ProtocolNumber {
			get { return __F44ProtocolNumber; }
			set { __F44ProtocolNumber = value;}
		}
		/// <summary>
		/// As with Assembly's children, reading ECU or Workstation creates an empty instance that
		/// will then be serialized as an empty element.
		/// </summary>
		[XmlIgnore]
		public ECU ECU {
			get { if (__ECU==null) __ECU = new ECU();
				return __ECU; }
			set { __ECU = value;}
		}
		[XmlIgnore]
		public Workstation Workstation {
			get { if (__Workstation==null) __Workstation = new Workstation();
				return __Workstation; }
			set { __Workstation = value;}
		}
		[XmlIgnore]
		public System.DateTime TimeStamp {
			get { return __TimeStamp; }
			// The setter raises __TimeStampSpecified so the value is written, even when it equals
			// the value the constructor stored.
			set { __TimeStamp = value; __TimeStampSpecified = true;}
		}

		/// <summary>
		/// Views the same stored value in UTC, converting on the way in and out. Example on a
		/// machine at UTC+2: setting 10:00 UTC stores 12:00 local, and reading returns 10:00 UTC
		/// again. A value of Unspecified kind is taken as UTC by the setter and as local by the
		/// getter.
		/// </summary>
		[XmlIgnore]
		public System.DateTime TimeStampUtc
		{
			get {
					return __TimeStamp.ToUniversalTime(); 
				}
			set { 
				// Writing through this path also marks the element as specified, just as the
				// TimeStamp setter does.
				__TimeStamp = value.ToLocalTime(); 
				__TimeStampSpecified = true;
			}
		}
		[XmlIgnore]
		public System.String OpType {
			get { return __OpType; }
			set { __OpType = value;}
		}
		[XmlIgnore]
		public System.Byte ToDeliver {
			get { return __ToDeliver; }
			set { __ToDeliver = value; __ToDeliverSpecified = true;}
		}
		[XmlIgnore]
		public System.String OperatorName {
			get { return __OperatorName; }
			set { __OperatorName = value;}
		}
		[XmlIgnore]
		public System.Byte Validity {
			get { return __Validity; }
			set { __Validity = value; __ValiditySpecified = true;}
		}
		[XmlIgnore]
		public Details Details {
			get { if (__Details==null) __Details = new Details();
				return __Details; }
			set { __Details = value;}
		}
		[XmlIgnore]
		public OPDetails OPDetails {
			get { if (__OPDetails==null) __OPDetails = new OPDetails();
				return __OPDetails; }
			set { __OPDetails = value;}
		}
		[XmlIgnore]
		public OPProMon OPProMon {
			get { if (__OPProMon==null) __OPProMon = new OPProMon();
				return __OPProMon; }
			set { __OPProMon = value;}
		}
		[XmlIgnore]
		public System.String Result {
			get { return __Result; }
			set { __Result = value;}
		}
		[XmlIgnore]
		public System.String Execution {
			get { return __Execution; }
			set { __Execution = value;}
		}
		[XmlIgnore]
		public System.String PrintLabel {
			get { return __PrintLabel; }
			set { __PrintLabel = value;}
		}
		[XmlIgnore]
		public OPErrors OPErrors {
			get { if (__OPErrors==null) __OPErrors = new OPErrors();
				return __OPErrors; }
			set { __OPErrors = value;}
		}
		[XmlIgnore]
		public OPControls OPControls {
			get { if (__OPControls==null) __OPControls = new OPControls();
				return __OPControls; }
			set { __OPControls = value;}
		}
		[XmlIgnore]
		public System.String Report {
			get { return __Report; }
			set { __Report = value;}
		}
		[XmlIgnore]
		public System.String ExtendedInfo {
			get { return __ExtendedInfo; }
			set { __ExtendedInfo = value;}
		}
		#endregion
		/// <summary>
		/// Seeds the timestamp, so a new object reports the time it was built rather than
		/// DateTime.MinValue. The field is not marked for output.
		/// </summary>
		public Operation() {
			__TimeStamp = System.DateTime.Now; 
		}
	}

	/// <summary>
	/// ECU description nested in an Operation. CF is its only attribute, and ECUID is its only
	/// value-type member, hence the only one with a Specified flag.
	/// </summary>
	[Serializable, XmlType(TypeName="ECU")]
	public class ECU {
		
		[XmlAttribute(AttributeName="CF", Form=XmlSchemaForm.Unqualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __CF;

		[XmlElement(ElementName="ECUType", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __ECUType;

		[XmlElement(ElementName="ECUClass", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __ECUClass;

		[XmlElement(ElementName="ECUManufacturer", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __ECUManufacturer;

		[XmlElement(ElementName="ECUApplication", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __ECUApplication;

		/// <summary>
		/// xs:int maps to Int32. A value of 0 is written only if it was set through ECUID or read
		/// from a document.
		/// </summary>
		[XmlElement(ElementName="ECUID", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="int"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.Int32 __ECUID;
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.Boolean __ECUIDSpecified;

		[XmlElement(ElementName="ECUCODE", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __ECUCODE;

		#region Class-level Declarations
		[XmlIgnore]
		public System.String CF {
			get { return __CF; }
			set { __CF = value;}
		}
		[XmlIgnore]
		public System.String ECUType {
			get { return __ECUType; }
			set { __ECUType = value;}
		}
		[XmlIgnore]
		public System.String ECUClass {
			get { return __ECUClass; }
			set { __ECUClass = value;}
		}
		[XmlIgnore]
		public System.String ECUManufacturer {
			get { return __ECUManufacturer; }
			set { __ECUManufacturer = value;}
		}
		[XmlIgnore]
		public System.String ECUApplication {
			get { return __ECUApplication; }
			set { __ECUApplication = value;}
		}
		[XmlIgnore]
		public System.Int32 ECUID {
			get { return __ECUID; }
			set { __ECUID = value; __ECUIDSpecified = true;}
		}
		[XmlIgnore]
		public System.String ECUCODE {
			get { return __ECUCODE; }
			set { __ECUCODE = value;}
		}
		#endregion
	}

	/// <summary>
	/// All three members are shorts (xs:short, -32768 to 32767), each with its own Specified flag.
	/// A Workstation created by the lazy getter but never filled therefore writes an empty
	/// Workstation element.
	/// </summary>
	[Serializable, XmlType(TypeName="Workstation")]
	public class Workstation {
		[XmlElement(ElementName="SerialNumber", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="short"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.Int16 __SerialNumber;
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Advanced)] public System.Boolean __SerialNumberSpecified;

		[XmlElement(ElementName="WorkstationType", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="short"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.Int16 __WorkstationType;
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Advanced)] public System.Boolean __WorkstationTypeSpecified;

		[XmlElement(ElementName="PlantID", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="short"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.Int16 __PlantID;
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Advanced)] public System.Boolean __PlantIDSpecified;

		#region Class-level Declarations
		[XmlIgnore]
		public System.Int16 SerialNumber {
			get { return __SerialNumber; }
			set { __SerialNumber = value; __SerialNumberSpecified = true;}
		}
		[XmlIgnore]
		public System.Int16 WorkstationType {
			get { return __WorkstationType; }
			set { __WorkstationType = value; __WorkstationTypeSpecified = true;}
		}
		[XmlIgnore]
		public System.Int16 PlantID {
			get { return __PlantID; }
			set { __PlantID = value; __PlantIDSpecified = true;}
		}
		#endregion
	}

	/// <summary>
	/// Same wrapper pattern as Operations: each item is written as a repeated DetailsData element
	/// directly inside Details, and all access goes through the lazily created
	/// DetailsDataCollection.
	/// </summary>
	[Serializable, XmlType(TypeName="Details")]
	public class Details {
		[XmlElement(Type=typeof(DetailsData), ElementName="DetailsData", IsNullable=false, Form=XmlSchemaForm.Qualified), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public DetailsDataCollection __DetailsDataCollection;
		#region ICollection Support
		[System.Runtime.InteropServices.DispId(-4)] 
		public System.Collections.IEnumerator GetEnumerator()
		{return DetailsDataCollection.GetEnumerator();}
		#endregion
		
		#region IList Support
		public DetailsData Add(DetailsData obj) {return DetailsDataCollection.Add(obj);}
		#endregion
		#region Class-level Declarations
		[XmlIgnore] 
		public DetailsData this[int index] { get {return DetailsDataCollection[index];}}
		[XmlIgnore] 
		public int Count {get {return DetailsDataCollection.Count;}}
		public void Clear() {DetailsDataCollection.Clear();}
		/// <summary>
		/// Like Operations.Remove(int), this looks up the item first, removes that object and
		/// returns it.
		/// </summary>
		public DetailsData Remove(int index) { DetailsData temp = DetailsDataCollection[index]; DetailsDataCollection.Remove(temp); return temp;}
		public void Remove(object obj) {DetailsDataCollection.Remove(obj);}
		[XmlIgnore] 
		public DetailsDataCollection DetailsDataCollection {
			// Created on first access, so Add, Count, Clear and the indexer all work on a new
			// Details instance without any setup.
			get { if (__DetailsDataCollection==null) __DetailsDataCollection = new DetailsDataCollection();
				return __DetailsDataCollection; }
			set { __DetailsDataCollection = value;}
		}
		#endregion
	}

	/// <summary>
	/// One labelled value. DataValue, DataLabel and DataFc are all strings, so any of them left
	/// null is simply omitted on write.
	/// </summary>
	[Serializable, XmlType(TypeName="DetailsData")]
	public class DetailsData {
		[XmlElement(ElementName="DataValue", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __DataValue;

		[XmlElement(ElementName="DataLabel", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __DataLabel;

		[XmlElement(ElementName="DataFc", IsNullable=false, Form=XmlSchemaForm.Qualified, DataType="string"), EditorBrowsable(EditorBrowsableState.Advanced)] 
		public System.String __DataFc;

		#region Class-level Declarations
		[XmlIgnore]
		public System.String DataValue {
			get { return __DataValue; }
			set { __DataValue = value;}
		}
		[XmlIgnore]
		public System.String DataLabel {
			get { return __DataLabel; }
			set { __DataLabel = value;}
		}
		[XmlIgnore]
		public System.String DataFc {
			get { return __DataFc; }
			set { __DataFc = value;}
		}
		#endregion
	}
}
