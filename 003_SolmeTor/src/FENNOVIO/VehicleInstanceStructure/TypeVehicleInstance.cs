/*
 * Provides typed list classes, each an ArrayList subclass narrowed to one element type by typed
 * Add, Insert and Remove methods and an indexer that hides the base one. All twelve follow one
 * pattern: Add returns its argument, a parameterless Add appends a freshly constructed element,
 * and the indexer casts the stored object back to the element type. Being plain ArrayLists
 * underneath, they keep insertion order, allow duplicates and null, and grow as needed.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Xml.Schema;
using System.ComponentModel;
namespace FENNOVIO.VehicleInstanceStructure
{
	[System.SerializableAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class VehicleInformationFCListFcPnCollection : ArrayList
	{
		public VehicleInformationFCListFcPn Add(VehicleInformationFCListFcPn obj)
		{
			base.Add(obj); return obj;
		}

		public VehicleInformationFCListFcPn Add()
		{
			return this.Add(new VehicleInformationFCListFcPn());
		}

		public void Insert(int index, VehicleInformationFCListFcPn obj)
		{
			// Index may run from 0 to Count inclusive, and Count appends. Later items shift up by
			// one, and any other index throws ArgumentOutOfRangeException.
			base.Insert(index, obj);
		}

		public void Remove(VehicleInformationFCListFcPn obj)
		{
			// Removes only the first element equal to obj and shifts later ones down. An absent
			// element is ignored.
			base.Remove(obj);
		}

		public new VehicleInformationFCListFcPn this[int index]
		{
			get
			{
				// A null entry returns null. An entry of another type, which only the inherited
				// untyped Add can store, throws InvalidCastException.
				return ((VehicleInformationFCListFcPn)(base[index]));
			}
			set
			{
				base[index] = value;
			}
		}

	}
	[System.SerializableAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class GenericDataCollection : ArrayList
	{

		public GenericData Add(GenericData obj)
		{
			base.Add(obj); return obj;
		}

		public GenericData Add()
		{
			// Needs GenericData's parameterless constructor, and the new element holds whatever
			// defaults that constructor sets.
			return this.Add(new GenericData());
		}

		public void Insert(int index, GenericData obj)
		{
			base.Insert(index, obj);
		}

		public void Remove(GenericData obj)
		{
			base.Remove(obj);
		}

		public new GenericData this[int index]
		{
			get
			{
				return ((GenericData)(base[index]));
			}
			set
			{
				// Replaces an existing slot only. An index equal to Count throws rather than
				// appending.
				base[index] = value;
			}
		}

	}
	[System.SerializableAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class FCSCollection : ArrayList
	{
		public FCS Add(FCS obj)
		{
			base.Add(obj); return obj;
		}

		public FCS Add()
		{
			return this.Add(new FCS());
		}

		public void Insert(int index, FCS obj)
		{
			base.Insert(index, obj);
		}

		public void Remove(FCS obj)
		{
			base.Remove(obj);
		}

		/// <summary>
		/// Hiding with new means code that holds this list as ArrayList or IList reaches the
		/// untyped object indexer instead of this one.
		/// </summary>
		public new FCS this[int index]
		{
			get
			{
				return ((FCS)(base[index]));
			}
			set
			{
				base[index] = value;
			}
		}

	}
	[System.SerializableAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class CCMCollection : ArrayList
	{
		public CCM Add(CCM obj)
		{
			base.Add(obj); return obj;
		}

		public CCM Add()
		{
			return this.Add(new CCM());
		}

		public void Insert(int index, CCM obj)
		{
			base.Insert(index, obj);
		}

		/// <summary>
		/// Chosen for CCM arguments. A call with an object-typed argument binds to
		/// ArrayList.Remove(object) instead, with the same effect.
		/// </summary>
		public void Remove(CCM obj)
		{
			base.Remove(obj);
		}

		public new CCM this[int index]
		{
			get
			{
				return ((CCM)(base[index]));
			}
			set
			{
				base[index] = value;
			}
		}

	}
	[System.SerializableAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class EcuMemoryItemCollection : ArrayList
	{
		public EcuMemoryItem Add(EcuMemoryItem obj)
		{
			base.Add(obj); return obj;
		}

		public EcuMemoryItem Add()
		{
			// Each call appends a distinct new EcuMemoryItem, so two calls add two elements.
			return this.Add(new EcuMemoryItem());
		}

		public void Insert(int index, EcuMemoryItem obj)
		{
			base.Insert(index, obj);
		}

		public void Remove(EcuMemoryItem obj)
		{
			base.Remove(obj);
		}

		public new EcuMemoryItem this[int index]
		{
			get
			{
				return ((EcuMemoryItem)(base[index]));
			}
			set
			{
				base[index] = value;
			}
		}

	}
	[System.SerializableAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class FcPnListFcPnCollection : ArrayList
	{
		public FcPnListFcPn Add(FcPnListFcPn obj)
		{
			base.Add(obj); return obj;
		}

		public FcPnListFcPn Add()
		{
			return this.Add(new FcPnListFcPn());
		}

		public void Insert(int index, FcPnListFcPn obj)
		{
			base.Insert(index, obj);
		}

		public void Remove(FcPnListFcPn obj)
		{
			base.Remove(obj);
		}

		public new FcPnListFcPn this[int index]
		{
			get
			{
				return ((FcPnListFcPn)(base[index]));
			}
			set
			{
				base[index] = value;
			}
		}

	}
	[System.SerializableAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class EcuCollection : ArrayList
	{
		public Ecu Add(Ecu obj)
		{
			base.Add(obj); return obj;
		}

		public Ecu Add()
		{
			// Returns the appended Ecu so the caller can fill it in after it is already in the
			// list.
			return this.Add(new Ecu());
		}

		public void Insert(int index, Ecu obj)
		{
			base.Insert(index, obj);
		}

		public void Remove(Ecu obj)
		{
			base.Remove(obj);
		}

		public new Ecu this[int index]
		{
			get
			{
				return ((Ecu)(base[index]));
			}
			set
			{
				base[index] = value;
			}
		}

	}
	[System.SerializableAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class CommLinkCollection : ArrayList
	{
		public CommLink Add(CommLink obj)
		{
			base.Add(obj); return obj;
		}

		public CommLink Add()
		{
			return this.Add(new CommLink());
		}

		public void Insert(int index, CommLink obj)
		{
			base.Insert(index, obj);
		}

		public void Remove(CommLink obj)
		{
			base.Remove(obj);
		}

		public new CommLink this[int index]
		{
			get
			{
				return ((CommLink)(base[index]));
			}
			set
			{
				base[index] = value;
			}
		}

	}
	[System.SerializableAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class ItemCollection : ArrayList
	{
		public Item Add(Item obj)
		{
			// Duplicates are kept: adding one Item twice gives two entries, which Remove takes out
			// one at a time.
			base.Add(obj); return obj;
		}

		public Item Add()
		{
			return this.Add(new Item());
		}

		public void Insert(int index, Item obj)
		{
			base.Insert(index, obj);
		}

		public void Remove(Item obj)
		{
			base.Remove(obj);
		}

		public new Item this[int index]
		{
			get
			{
				return ((Item)(base[index]));
			}
			set
			{
				base[index] = value;
			}
		}

	}
	[System.SerializableAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class DataItemCollection : ArrayList
	{
		public DataItem Add(DataItem obj)
		{
			base.Add(obj); return obj;
		}

		public DataItem Add()
		{
			return this.Add(new DataItem());
		}

		public void Insert(int index, DataItem obj)
		{
			base.Insert(index, obj);
		}

		public void Remove(DataItem obj)
		{
			base.Remove(obj);
		}

		public new DataItem this[int index]
		{
			get
			{
				return ((DataItem)(base[index]));
			}
			set
			{
				base[index] = value;
			}
		}

	}
	[System.SerializableAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class FcPnCollection : ArrayList
	{
		public FcPn Add(FcPn obj)
		{
			base.Add(obj); return obj;
		}

		public FcPn Add()
		{
			return this.Add(new FcPn());
		}

		public void Insert(int index, FcPn obj)
		{
			base.Insert(index, obj);
		}

		public void Remove(FcPn obj)
		{
			base.Remove(obj);
		}

		public new FcPn this[int index]
		{
			get
			{
				return ((FcPn)(base[index]));
			}
			set
			{
				base[index] = value;
			}
		}

	}
	[System.SerializableAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class AdditionalCollection : ArrayList
	{
		public Additional Add(Additional obj)
		{
			base.Add(obj); return obj;
		}

		/// <summary>
		/// Appends at the end, so the new element's index is the previous Count, e.g. 3 for a list
		/// that held three.
		/// </summary>
		public Additional Add()
		{
			return this.Add(new Additional());
		}

		public void Insert(int index, Additional obj)
		{
			base.Insert(index, obj);
		}

		public void Remove(Additional obj)
		{
			base.Remove(obj);
		}

		public new Additional this[int index]
		{
			get
			{
				return ((Additional)(base[index]));
			}
			set
			{
				base[index] = value;
			}
		}

	}
}
