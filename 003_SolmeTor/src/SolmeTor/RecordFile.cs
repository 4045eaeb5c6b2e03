/*
 * Supplies the typed list classes for the record-file XML model, plus the Assemblies root type.
 * Each *Collection class derives from ArrayList and adds Add, Insert, Remove and an indexer typed
 * to one element class. Callers get the casts done for them, while XmlSerializer still treats each
 * class as an ordinary collection. Assemblies maps the XML root Assemblies to a sequence of
 * Assembly elements. It keeps them in an AssemblyCollection created on first access and hands
 * enumeration, indexing, counting, adding and removal on to it.
 */
namespace SolmeTor { 

	using System;
	using System.ComponentModel;
	using System.Xml.Serialization;

	/// <summary>
	/// EditorBrowsable Advanced keeps the class out of the editor's default member lists. It does
	/// not change runtime behaviour.
	/// </summary>
	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class OPDetailsDataCollection : System.Collections.ArrayList {
		
		/// <summary>
		/// Returns the argument unchanged so a caller can add an item and keep a reference in one
		/// step. ArrayList accepts null, so a null item is stored as well.
		/// </summary>
		public OPDetailsData Add(OPDetailsData obj) {
			base.Add(obj);
			return obj;
		}

		/// <summary>
		/// Builds an OPDetailsData with its parameterless constructor, stores it and hands it back
		/// for the caller to fill in.
		/// </summary>
		public OPDetailsData Add() { return Add(new OPDetailsData()); }

		/// <summary>
		/// index may run from 0 to Count inclusive. Count appends, and any value outside that range
		/// throws ArgumentOutOfRangeException.
		/// </summary>
		public void Insert(int index, OPDetailsData obj) { base.Insert(index, obj); }

		/// <summary>
		/// Removes the first element that Equals obj. It does nothing when no element matches.
		/// </summary>
		public void Remove(OPDetailsData obj) { base.Remove(obj); }

		public OPDetailsData this[int index] {
			// The cast throws InvalidCastException if an element of another type was stored
			// through the inherited object-based members. A null element comes back as null.
			get { return ((OPDetailsData)(base[index])); }
			set { base[index] = value; }
		}
	}

	/// <summary>
	/// Follows the same typed-wrapper pattern, for Production items.
	/// </summary>
	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class ProductionCollection : System.Collections.ArrayList {
		
		public Production Add(Production obj) {
			base.Add(obj);
			return obj;
		}

		public Production Add() { return Add(new Production()); }

		public void Insert(int index, Production obj) { base.Insert(index, obj); }

		public void Remove(Production obj) { base.Remove(obj); }

		public Production this[int index] {
			get { return ((Production)(base[index])); }
			set { base[index] = value; }
		}
	}

	/// <summary>
	/// The typed indexer hides ArrayList's object indexer. Code holding this list through an
	/// ArrayList reference therefore gets untyped elements and no cast check.
	/// </summary>
	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class FCCollection : System.Collections.ArrayList {
		
		public FC Add(FC obj) {
			base.Add(obj);
			return obj;
		}

		public FC Add() { return Add(new FC()); }

		public void Insert(int index, FC obj) { base.Insert(index, obj); }

		public void Remove(FC obj) { base.Remove(obj); }

		public FC this[int index] {
			get { return ((FC)(base[index])); }
			set { base[index] = value; }
		}
	}

	/// <summary>
	/// Insert shifts the element at index and everything after it up by one. For example, inserting
	/// x at 1 into [a, b] gives [a, x, b].
	/// </summary>
	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class OPControlCollection : System.Collections.ArrayList {
		
		public OPControl Add(OPControl obj) {
			base.Add(obj);
			return obj;
		}

		public OPControl Add() { return Add(new OPControl()); }

		public void Insert(int index, OPControl obj) { base.Insert(index, obj); }

		public void Remove(OPControl obj) { base.Remove(obj); }

		public OPControl this[int index] {
			get { return ((OPControl)(base[index])); }
			set { base[index] = value; }
		}
	}

	/// <summary>
	/// Remove(ECUS) is an overload beside ArrayList.Remove(object), not an override. The static
	/// type of the argument picks which one runs, and both remove the first equal element.
	/// </summary>
	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class ECUSCollection : System.Collections.ArrayList {
		
		public ECUS Add(ECUS obj) {
			base.Add(obj);
			return obj;
		}

		public ECUS Add() { return Add(new ECUS()); }

		public void Insert(int index, ECUS obj) { base.Insert(index, obj); }

		public void Remove(ECUS obj) { base.Remove(obj); }

		public ECUS this[int index] {
			get { return ((ECUS)(base[index])); }
			set { base[index] = value; }
		}
	}

	/// <summary>
	/// The indexer setter accepts null. Assigning null empties a slot without shrinking the list,
	/// and a later typed read returns null.
	/// </summary>
	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class ECUSECUCollection : System.Collections.ArrayList {
		
		public ECUSECU Add(ECUSECU obj) {
			base.Add(obj);
			return obj;
		}

		public ECUSECU Add() { return Add(new ECUSECU()); }

		public void Insert(int index, ECUSECU obj) { base.Insert(index, obj); }

		public void Remove(ECUSECU obj) { base.Remove(obj); }

		public ECUSECU this[int index] {
			get { return ((ECUSECU)(base[index])); }
			set { base[index] = value; }
		}
	}

	/// <summary>
	/// Setting through the indexer requires an index below Count. It replaces an existing element
	/// and never appends.
	/// </summary>
	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class OperationCollection : System.Collections.ArrayList {
		
		public Operation Add(Operation obj) {
			base.Add(obj);
			return obj;
		}

		public Operation Add() { return Add(new Operation()); }

		public void Insert(int index, Operation obj) { base.Insert(index, obj); }

		public void Remove(Operation obj) { base.Remove(obj); }

		public Operation this[int index] {
			get { return ((Operation)(base[index])); }
			set { base[index] = value; }
		}
	}

	/// <summary>
	/// Enumeration, Count and Clear come from ArrayList unchanged; only element access is typed.
	/// </summary>
	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class RelCollection : System.Collections.ArrayList {
		
		public Rel Add(Rel obj) {
			base.Add(obj);
			return obj;
		}

		public Rel Add() { return Add(new Rel()); }

		public void Insert(int index, Rel obj) { base.Insert(index, obj); }

		public void Remove(Rel obj) { base.Remove(obj); }

		public Rel this[int index] {
			get { return ((Rel)(base[index])); }
			set { base[index] = value; }
		}
	}

	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class EcuRelsCollection : System.Collections.ArrayList {
		
		public EcuRels Add(EcuRels obj) {
			base.Add(obj);
			return obj;
		}

		public EcuRels Add() { return Add(new EcuRels()); }

		public void Insert(int index, EcuRels obj) { base.Insert(index, obj); }

		public void Remove(EcuRels obj) { base.Remove(obj); }

		public EcuRels this[int index] {
			get { return ((EcuRels)(base[index])); }
			set { base[index] = value; }
		}
	}

	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class VDItemCollection : System.Collections.ArrayList {
		
		public VDItem Add(VDItem obj) {
			base.Add(obj);
			return obj;
		}

		public VDItem Add() { return Add(new VDItem()); }

		public void Insert(int index, VDItem obj) { base.Insert(index, obj); }

		public void Remove(VDItem obj) { base.Remove(obj); }

		public VDItem this[int index] {
			get { return ((VDItem)(base[index])); }
			set { base[index] = value; }
		}
	}

	/// <summary>
	/// Follows the same pattern, for FCS items. Its element type differs from FCSvCollection's and
	/// FCCollection's, so items from those lists do not pass this indexer's cast.
	/// </summary>
	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class FCSCollection : System.Collections.ArrayList {
		
		public FCS Add(FCS obj) {
			base.Add(obj);
			return obj;
		}

		public FCS Add() { return Add(new FCS()); }

		public void Insert(int index, FCS obj) { base.Insert(index, obj); }

		public void Remove(FCS obj) { base.Remove(obj); }

		public FCS this[int index] {
			get { return ((FCS)(base[index])); }
			set { base[index] = value; }
		}
	}

	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class OPErrorCollection : System.Collections.ArrayList {
		
		public OPError Add(OPError obj) {
			base.Add(obj);
			return obj;
		}

		public OPError Add() { return Add(new OPError()); }

		public void Insert(int index, OPError obj) { base.Insert(index, obj); }

		public void Remove(OPError obj) { base.Remove(obj); }

		public OPError this[int index] {
			get { return ((OPError)(base[index])); }
			set { base[index] = value; }
		}
	}

	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class FCSvCollection : System.Collections.ArrayList {
		
		public FCSv Add(FCSv obj) {
			base.Add(obj);
			return obj;
		}

		public FCSv Add() { return Add(new FCSv()); }

		public void Insert(int index, FCSv obj) { base.Insert(index, obj); }

		public void Remove(FCSv obj) { base.Remove(obj); }

		public FCSv this[int index] {
			get { return ((FCSv)(base[index])); }
			set { base[index] = value; }
		}
	}

	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class DetailsDataCollection : System.Collections.ArrayList {
		
		public DetailsData Add(DetailsData obj) {
			base.Add(obj);
			return obj;
		}

		public DetailsData Add() { return Add(new DetailsData()); }

		public void Insert(int index, DetailsData obj) { base.Insert(index, obj); }

		public void Remove(DetailsData obj) { base.Remove(obj); }

		public DetailsData this[int index] {
			get { return ((DetailsData)(base[index])); }
			set { base[index] = value; }
		}
	}

	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class FCPCollection : System.Collections.ArrayList {
		
		public FCP Add(FCP obj) {
			base.Add(obj);
			return obj;
		}

		public FCP Add() { return Add(new FCP()); }

		public void Insert(int index, FCP obj) { base.Insert(index, obj); }

		public void Remove(FCP obj) { base.Remove(obj); }

		public FCP this[int index] {
			get { return ((FCP)(base[index])); }
			set { base[index] = value; }
		}
	}

	/// <summary>
	/// Add() calls the Deliberation parameterless constructor, so that type needs one for this
	/// overload to build.
	/// </summary>
	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class DeliberationCollection : System.Collections.ArrayList {
		
		public Deliberation Add(Deliberation obj) {
			base.Add(obj);
			return obj;
		}

		public Deliberation Add() { return Add(new Deliberation()); }

		public void Insert(int index, Deliberation obj) { base.Insert(index, obj); }

		public void Remove(Deliberation obj) { base.Remove(obj); }

		public Deliberation this[int index] {
			get { return ((Deliberation)(base[index])); }
			set { base[index] = value; }
		}
	}

	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class OPProMonDataCollection : System.Collections.ArrayList {
		
		public OPProMonData Add(OPProMonData obj) {
			base.Add(obj);
			return obj;
		}

		public OPProMonData Add() { return Add(new OPProMonData()); }

		public void Insert(int index, OPProMonData obj) { base.Insert(index, obj); }

		public void Remove(OPProMonData obj) { base.Remove(obj); }

		public OPProMonData this[int index] {
			get { return ((OPProMonData)(base[index])); }
			set { base[index] = value; }
		}
	}

	/// <summary>
	/// Assembly resolves inside this namespace, not to System.Reflection.Assembly, because
	/// System.Reflection is not imported.
	/// </summary>
	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class AssemblyCollection : System.Collections.ArrayList {
		
		public Assembly Add(Assembly obj) {
			base.Add(obj);
			return obj;
		}

		public Assembly Add() { return Add(new Assembly()); }

		public void Insert(int index, Assembly obj) { base.Insert(index, obj); }

		public void Remove(Assembly obj) { base.Remove(obj); }

		public Assembly this[int index] {
			get { return ((Assembly)(base[index])); }
			set { base[index] = value; }
		}
	}

	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class FunctionalCodeErrorsCollection : System.Collections.ArrayList {
		
		public FunctionalCodeErrors Add(FunctionalCodeErrors obj) {
			base.Add(obj);
			return obj;
		}

		public FunctionalCodeErrors Add() { return Add(new FunctionalCodeErrors()); }

		public void Insert(int index, FunctionalCodeErrors obj) {
			base.Insert(index, obj);
		}

		public void Remove(FunctionalCodeErrors obj) { base.Remove(obj); }

		public FunctionalCodeErrors this[int index] {
			get { return ((FunctionalCodeErrors)(base[index])); }
			set { base[index] = value; }
		}
	}

	[System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public class AdditionalsDataCollection : System.Collections.ArrayList {
		
		public AdditionalsData Add(AdditionalsData obj) {
			base.Add(obj);
			return obj;
		}

		public AdditionalsData Add() { return Add(new AdditionalsData()); }

		public void Insert(int index, AdditionalsData obj) { base.Insert(index, obj); }

		public void Remove(AdditionalsData obj) { base.Remove(obj); }

		public AdditionalsData this[int index] {
			get { return ((AdditionalsData)(base[index])); }
			set { base[index] = value; }
		}
	}

	[System.Serializable, XmlRootAttribute(ElementName="Assemblies", IsNullable=false)]
	public class Assemblies {
		
		/// <summary>
		/// XmlSerializer fills this field directly when reading. It writes each Assembly as a
		/// sibling element under the Assemblies root, with no wrapper element.
		/// </summary>
		[XmlElement("Assembly", Form=System.Xml.Schema.XmlSchemaForm.Qualified, IsNullable=false, Type=typeof(Assembly))]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public AssemblyCollection __AssemblyCollection;

		/// <summary>
		/// Uses the COM DISPID_NEWENUM id, so COM clients can enumerate the assemblies.
		/// </summary>
		[System.Runtime.InteropServices.DispId(-4)]
		public System.Collections.IEnumerator GetEnumerator() {
			return AssemblyCollection.GetEnumerator();
		}

		public Assembly Add(Assembly obj) {
			return AssemblyCollection.Add(obj);
		}

		[XmlIgnore]
		public Assembly this[int index] {
			get { return AssemblyCollection[index]; }
		}

		[XmlIgnore]
		public int Count {
			get { return AssemblyCollection.Count; }
		}

		public void Clear() { AssemblyCollection.Clear(); }

		/// <summary>
		/// Reads by index, then removes the first element equal to that item. An out-of-range index
		/// throws before the list changes.
		/// </summary>
		public Assembly Remove(int index) {
			Assembly obj = AssemblyCollection[index];
			AssemblyCollection.Remove(obj);
			return obj;
		}

		public void Remove(object obj) { AssemblyCollection.Remove(obj); }

		[XmlIgnore]
		public AssemblyCollection AssemblyCollection {
			get {
				// Creating the collection here keeps every forwarding member working on an empty
				// Assemblies document, and after the field has been set to null.
				if ((__AssemblyCollection == null)) {
					__AssemblyCollection = new AssemblyCollection();
				}
				return __AssemblyCollection;
			}
			set {
				__AssemblyCollection = value;
			}
		}
	}
}
