/*
 * Models an application's result report as a tree of XML-serializable classes. AppResults is the
 * root and holds a Result and an Info. Info groups error details, exit details, a list of output
 * files and an execution string. Each type keeps its data in a public field prefixed with two
 * underscores, which the XmlSerializer reads and writes, while a same-named property marked
 * XmlIgnore gives code access. Most object-valued properties create their target on first read.
 * Lists of files and exception records are ArrayList subclasses typed by element, wrapped by
 * container classes that forward list operations to them.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Collections;
using System.Xml.Schema;
using System.ComponentModel;
namespace FENNOVIO.Type
{
	/// <summary>
	/// Root element AppResults, with no namespace. The serializer writes Result only while
	/// __ResultSpecified is true, following its member-name-plus-Specified convention.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("AppResults", Namespace="", IsNullable=false, ElementName="AppResults")]
	[System.SerializableAttribute()]
	public class AppResults
	{
		[XmlElementAttribute("Result", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public Result __Result;
		[XmlIgnore]
		public Result Result
		{
			get { return this.__Result;}
			// Assigning through the property also marks the element as present. Writing __Result
			// directly leaves the flag as it was.
			set { __Result = value; __ResultSpecified = true;}
		}
		/// <summary>
		/// Named as __Result plus Specified, so the serializer checks it before writing that
		/// element and sets it when it reads one. XmlIgnore keeps the flag itself out of the XML.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool __ResultSpecified;
		[XmlElementAttribute(Type = typeof(Info), IsNullable = false, ElementName="Info", Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public Info __Info;

		[XmlIgnore]
		public Info Info
		{
			// Creates an empty Info on first read, so this never returns null. Once it has been
			// read, the field is non-null and an Info element is written even if nothing in it was
			// set.
			get { if (this.__Info == null) this.__Info = new Info();  return __Info;}
			set { __Info = value;}
		}

		public AppResults()
		{
			// Starting at true means the flag never suppresses Result, even before Result is
			// assigned. An object read from XML that lacks the element still reports it as
			// specified.
			this.__ResultSpecified = true;
		}
	}



	/// <summary>
	/// Its three object properties create their records on demand. Execution stays null until set,
	/// and a null string is left out of the XML because IsNullable is false.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(TypeName="Info")]
	[System.SerializableAttribute()]
	public class Info
	{
		[XmlElementAttribute(Type = typeof(ErrorInfo), IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified, ElementName="ErrorInfo")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ErrorInfo __ErrorInfo;
		[XmlIgnore]
		public ErrorInfo ErrorInfo
		{
			get { if (this.__ErrorInfo == null)  {__ErrorInfo = new ErrorInfo();} return __ErrorInfo;}
			set { __ErrorInfo = value;}
		}
		[XmlElementAttribute(Type = typeof(ExitInfo), IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified, ElementName="ExitInfo")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ExitInfo __ExitInfo;
		[XmlIgnore]
		public ExitInfo ExitInfo
		{
			get { if (this.__ExitInfo == null)  {__ExitInfo = new ExitInfo();} return __ExitInfo;}
			set { __ExitInfo = value;}
		}
		[XmlElementAttribute(Type = typeof(OutputFiles), IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified, ElementName="OutputFiles")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public OutputFiles __OutputFiles;
		[XmlIgnore]
		public OutputFiles OutputFiles
		{
			get { if (this.__OutputFiles == null)	{__OutputFiles = new OutputFiles();} return __OutputFiles;}
			set { __OutputFiles = value;}
		}
		[XmlElementAttribute("Execution", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __Execution;
		[XmlIgnore]
		public string Execution
		{
			get {return __Execution;}
			set { __Execution = value;}
		}
	}

	/// <summary>
	/// Error details: code, description, two extra text fields, two message identifiers and a
	/// holder for exception records.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(TypeName="ErrorInfo")]
	[System.SerializableAttribute()]
	public class ErrorInfo
{
		[XmlElementAttribute("ErrorCode", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __ErrorCode;
		[XmlIgnore]
		public string ErrorCode
		{
			get {return __ErrorCode;}
			set { __ErrorCode = value;}
		}
		[XmlElementAttribute("ErrorDescription", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __ErrorDescription;
		[XmlIgnore]
		public string ErrorDescription
		{
			get {return __ErrorDescription;}
			set { __ErrorDescription = value;}
		}
		[XmlElementAttribute(Type = typeof(ExceptionsInfo), IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified, ElementName="ExceptionsInfo")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ExceptionsInfo __ExceptionsInfo;
		[XmlIgnore]
		public ExceptionsInfo ExceptionsInfo
		{
			// Reading this creates an empty holder, and an empty holder is still written as an
			// empty ExceptionsInfo element.
			get { if (this.__ExceptionsInfo == null)  {__ExceptionsInfo = new ExceptionsInfo();} return __ExceptionsInfo;}
			set { __ExceptionsInfo = value;}
		}
		[XmlElementAttribute("MoreInfo1", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __MoreInfo1;
		[XmlIgnore]
		public string MoreInfo1
		{
			get {return __MoreInfo1;}
			set { __MoreInfo1 = value;}
		}
		[XmlElementAttribute("MoreInfo2", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __MoreInfo2;
		[XmlIgnore]
		public string MoreInfo2
		{
			get {return __MoreInfo2;}
			set { __MoreInfo2 = value;}
		}

		[XmlElementAttribute("UserLevelMessageID", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __UserLevelMessageID;
		[XmlIgnore]
		public string UserLevelMessageID
		{
			get {return __UserLevelMessageID;}
			set { __UserLevelMessageID = value;}
		}
		[XmlElementAttribute("UserLevelTitleMessageID", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __UserLevelTitleMessageID;
		[XmlIgnore]
		public string UserLevelTitleMessageID
		{
			get {return __UserLevelTitleMessageID;}
			set { __UserLevelTitleMessageID = value;}
		}
		/// <summary>
		/// Starting every string at empty rather than null makes the serializer write each of these
		/// elements, empty if nothing is assigned, since IsNullable=false drops only null values.
		/// ExceptionsInfo is not touched here, so it appears only after its getter or setter runs.
		/// </summary>
		public ErrorInfo()	{		
			this.ErrorCode = string.Empty;
			this.ErrorDescription = string.Empty;
			this.MoreInfo1 = string.Empty;
			this.MoreInfo2 = string.Empty;
			this.UserLevelMessageID = string.Empty;
			this.UserLevelTitleMessageID = string.Empty;
		}
	}

	/// <summary>
	/// Mirrors ErrorInfo member for member, with ExitCode and ExitDescription in place of the error
	/// fields. Its constructor likewise starts all six strings at empty.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(TypeName="ExitInfo")]
	[System.SerializableAttribute()]
	public class ExitInfo
	{
		[XmlElementAttribute("ExitCode", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __ExitCode;
		[XmlIgnore]
		public string ExitCode
		{
			get {return __ExitCode;}
			set { __ExitCode = value;}
		}
		[XmlElementAttribute("ExitDescription", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __ExitDescription;
		[XmlIgnore]
		public string ExitDescription
		{
			get {return __ExitDescription;}
			set { __ExitDescription = value;}
		}
		[XmlElementAttribute(Type = typeof(ExceptionsInfo), IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified, ElementName="ExceptionsInfo")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ExceptionsInfo __ExceptionsInfo;
		[XmlIgnore]
		public ExceptionsInfo ExceptionsInfo
		{
			get { if (this.__ExceptionsInfo == null)  {__ExceptionsInfo = new ExceptionsInfo();} return __ExceptionsInfo;}
			set { __ExceptionsInfo = value;}
		}
		[XmlElementAttribute("MoreInfo1", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __MoreInfo1;
		[XmlIgnore]
		public string MoreInfo1
		{
			get {return __MoreInfo1;}
			set { __MoreInfo1 = value;}
		}
		[XmlElementAttribute("MoreInfo2", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __MoreInfo2;
		[XmlIgnore]
		public string MoreInfo2
		{
			get {return __MoreInfo2;}
			set { __MoreInfo2 = value;}
		}

		[XmlElementAttribute("UserLevelMessageID", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified, DataType="string")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __UserLevelMessageID;
		[XmlIgnore]
		public string UserLevelMessageID
		{
			get {return __UserLevelMessageID;}
			set { __UserLevelMessageID = value;}
		}
		[XmlElementAttribute("UserLevelTitleMessageID", IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __UserLevelTitleMessageID;
		[XmlIgnore]
		public string UserLevelTitleMessageID
		{
			get {return __UserLevelTitleMessageID;}
			set { __UserLevelTitleMessageID = value;}
		}
		public ExitInfo()	{		
			this.ExitCode = string.Empty;
			this.ExitDescription = string.Empty;
			this.MoreInfo1 = string.Empty;
			this.MoreInfo2 = string.Empty;
			this.UserLevelMessageID = string.Empty;
			this.UserLevelTitleMessageID = string.Empty;
		}
	}

	/// <summary>
	/// Holds the output file list and forwards list operations to FileCollection, creating it first
	/// when needed.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("OutputFiles", Namespace="", IsNullable=false, ElementName="OutputFiles")]
	[System.SerializableAttribute()]
	public class OutputFiles
	{
		/// <summary>
		/// XmlElement on a collection field writes each entry as its own File element directly
		/// inside OutputFiles, with no wrapping element for the list.
		/// </summary>
		[XmlElementAttribute(Type = typeof(File), IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified, ElementName="File")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public FileCollection __FileCollection;
		/// <summary>
		/// DispId -4 is the COM id for the standard enumerator, so COM clients can iterate this
		/// object with their for-each construct.
		/// </summary>
		[DispIdAttribute(-4)]
		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.FileCollection.GetEnumerator();
		}
		public File Add(File obj)
		{
			return this.FileCollection.Add(obj);
		}
		[XmlIgnore]
		public File this[int index]
		{
			get
			{
				// Index must run from 0 to Count minus 1, or ArrayList throws
				// ArgumentOutOfRangeException. The indexer is read-only here; FileCollection's own
				// indexer can replace entries.
				return this.FileCollection[index];
			}
		}
		[XmlIgnore]
		public int Count
		{
			get
			{
				return this.FileCollection.Count;
			}
		}
		public void Clear()
		{
			this.FileCollection.Clear();
		}
		/// <summary>
		/// Looks the entry up and then removes by value. ArrayList removes the first entry equal to
		/// it, which for File means the same reference. If that instance also sits at a lower
		/// index, the earlier slot is the one removed.
		/// </summary>
		public File Remove(int index)
		{
			File item = this.FileCollection[index];
			this.FileCollection.Remove(item);
			return item;
		}
		/// <summary>
		/// Resolves to ArrayList.Remove(object), since the typed overload does not accept object.
		/// It does nothing when the object is absent.
		/// </summary>
		public void Remove(object obj)
		{
			this.FileCollection.Remove(obj);
		}

		[XmlIgnore]
		public FileCollection FileCollection
		{
			// Lazy creation lets Count on a fresh object return 0 instead of failing. After that,
			// an empty list is held.
			get { if (this.__FileCollection == null)  {__FileCollection = new FileCollection();} return __FileCollection;}
			set { __FileCollection = value;}
		}

	}
	[System.Xml.Serialization.XmlTypeAttribute(TypeName="File")]
	[System.SerializableAttribute()]
	public class File
{
		/// <summary>
		/// Written as an unqualified attribute of its File element, e.g. &lt;File name="out.txt"
		/// /&gt;. A null name leaves the attribute out.
		/// </summary>
		[XmlAttributeAttribute("name", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __name;
		[XmlIgnore]
		public string name
		{
			get { return __name; }
			set { __name = value; }
		}
	}

	/// <summary>
	/// One exception record: its five string details become attributes. A nested ExceptionInfo
	/// element holds another record of the same type, so records can chain to any depth.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("ExceptionInfo", Namespace="", IsNullable=false)]
	[System.SerializableAttribute()]
	public class ExceptionInfo
	{
		[XmlAttributeAttribute("Message", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __Message;
		[XmlIgnore]
		public string Message
		{
			get {return __Message;}
			set { __Message = value;}
		}
		[XmlAttributeAttribute("Source", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __Source;
		[XmlIgnore]
		public string Source
		{
			get {return __Source;}
			set { __Source = value;}
		}
		[XmlAttributeAttribute("StackTrace", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __StackTrace;
		[XmlIgnore]
		public string StackTrace
		{
			get {return __StackTrace;}
			set { __StackTrace = value;}
		}
		[XmlAttributeAttribute("TargetSite", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __TargetSite;
		[XmlIgnore]
		public string TargetSite
		{
			get {return __TargetSite;}
			set { __TargetSite = value;}
		}
		[XmlAttributeAttribute("ExceptionType", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __ExceptionType;
		[XmlIgnore]
		public string ExceptionType
		{
			get {return __ExceptionType;}
			set { __ExceptionType = value;}
		}
		[XmlElement(Type=typeof(ExceptionInfo), IsNullable=false, ElementName="ExceptionInfo", Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ExceptionInfo __ExceptionInfo;
		[XmlIgnore]
		public ExceptionInfo exceptionInfo
		{
			// Reading this creates an empty record at the end of the chain, so a loop following
			// the property never sees null. The __ExceptionInfo field is where the end of the
			// chain shows as null. A child created this way is also written as an empty nested
			// element.
			get { if (this.__ExceptionInfo == null)  {__ExceptionInfo = new ExceptionInfo();} return __ExceptionInfo;}
			set { __ExceptionInfo = value;}
		}
	}

	/// <summary>
	/// Same forwarding wrapper as OutputFiles, around ExceptionInfoCollection. Each record is
	/// written as an ExceptionInfo element directly under ExceptionsInfo.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("ExceptionsInfo", Namespace="", IsNullable=false, ElementName="ExceptionsInfo")]
	[System.SerializableAttribute()]
	public class ExceptionsInfo
	{
		[XmlElementAttribute(ElementName="ExceptionInfo", Type = typeof(ExceptionInfo), IsNullable = false, Form = System.Xml.Schema.XmlSchemaForm.Qualified)]

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ExceptionInfoCollection __ExceptionInfoCollection;
		[DispIdAttribute(-4)]
		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.ExceptionInfoCollection.GetEnumerator();
		}
		public ExceptionInfo Add(ExceptionInfo obj)
		{
			return this.ExceptionInfoCollection.Add(obj);
		}
		[XmlIgnore]
		public ExceptionInfo this[int index]
		{
			get
			{
				return this.ExceptionInfoCollection[index];
			}
		}
		[XmlIgnore]
		public int Count
		{
			get
			{
				return this.ExceptionInfoCollection.Count;
			}
		}
		public void Clear()
		{
			this.ExceptionInfoCollection.Clear();
		}
		/// <summary>
		/// Follows the same rule as OutputFiles.Remove(int): look the record up, then remove its
		/// first occurrence by reference.
		/// </summary>
		public ExceptionInfo Remove(int index)
		{
			ExceptionInfo item = this.ExceptionInfoCollection[index];
			this.ExceptionInfoCollection.Remove(item);
			return item;
		}
		public void Remove(object obj)
		{
			this.ExceptionInfoCollection.Remove(obj);
		}

		[XmlIgnore]
		public ExceptionInfoCollection ExceptionInfoCollection
		{
			get { if (this.__ExceptionInfoCollection == null)  {__ExceptionInfoCollection = new ExceptionInfoCollection();} return __ExceptionInfoCollection;}
			set { __ExceptionInfoCollection = value;}
		}
	}
	/// <summary>
	/// An ArrayList narrowed to File by typed overloads. The serializer fills a collection through
	/// a public Add that takes the type its indexer returns, which Add(File) and the File indexer
	/// supply.
	/// </summary>
	[SerializableAttribute()]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class FileCollection : ArrayList
	{
		public File Add(File obj)
		{
			// Returns the argument itself, so a caller can add an element and keep using it in one
			// expression.
			base.Add(obj); return obj;
		}

		public File Add()
		{
			// Appends a File whose name is null and returns it for filling in.
			return this.Add(new File());
		}

		public void Insert(int index, File obj)
		{
			base.Insert(index, obj);
		}

		public void Remove(File obj)
		{
			base.Remove(obj);
		}

		/// <summary>
		/// new hides ArrayList's object indexer rather than overriding it. The getter casts, so a
		/// null entry comes back as null, and an entry of another type stored through the inherited
		/// Add(object) throws InvalidCastException.
		/// </summary>
		public new File this[int index]
		{
			get
			{
				return ((File)(base[index]));
			}
			set
			{
				base[index] = value;
			}
		}

	}
	/// <summary>
	/// Same typed ArrayList pattern as FileCollection, for ExceptionInfo records.
	/// </summary>
	[SerializableAttribute()]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class ExceptionInfoCollection : ArrayList
	{
		public ExceptionInfo Add(ExceptionInfo obj)
		{
			base.Add(obj); return obj;
		}

		public ExceptionInfo Add()
		{
			// The new record has null strings, so none of its attributes is written until set.
			return this.Add(new ExceptionInfo());
		}

		public void Insert(int index, ExceptionInfo obj)
		{
			base.Insert(index, obj);
		}

		public void Remove(ExceptionInfo obj)
		{
			base.Remove(obj);
		}

		public new ExceptionInfo this[int index]
		{
			get
			{
				return ((ExceptionInfo)(base[index]));
			}
			set
			{
				base[index] = value;
			}
		}

	}
}
