/*
 * Keeps a running log of operation results in an operations_result.xml file inside a given folder.
 * OperationsResult loads that file when it is built, or creates it empty, and then holds the
 * EOLOperations tree in memory. Each SetOperationResult call appends one EOLOperation and rewrites
 * the whole file. SetOperationsResult swaps in a complete collection and rewrites the file. The
 * public methods catch failures and report them as false or null; only the constructor throws.
 * EOLOperations, EOLOperationCollection and EOLOperation define the XML shape: an EOLOperations
 * root holding EOLOperation elements whose data sits in attributes.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.IO;

namespace Operations_Result
{
    public class OperationsResult
    {
        private string _resultPath = null;

        private EOLOperations _operationResult = null;

        private string _filePath = null;

        /// <summary>
        /// The file name is fixed. Every instance pointed at the same folder reads and writes the
        /// same file, and copies keep this name.
        /// </summary>
        private string _fileName = "operations_result.xml";


        public OperationsResult(string path)
        {
            _resultPath = path;

            // The folder must already exist. The constructor throws rather than creating it, so no
            // instance is produced for a missing path.
            DirectoryInfo dir = new DirectoryInfo(path);
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Path not Found! " + path);
            }

            _filePath = Path.Combine(path, _fileName);

            // Loading an existing file makes new results append to earlier ones instead of
            // replacing them. Otherwise an empty EOLOperations is written straight away, before
            // any result is recorded.
            if (File.Exists(_filePath))
            {
                IXRAREX.Type.CSerialize.DeserializeFromFile<EOLOperations>(_filePath, IXRAREX.Type.SerializeType.XML, ref _operationResult);
            }
            else
            {
                _operationResult = new EOLOperations();
                IXRAREX.Type.CSerialize.SerializeToFile<EOLOperations>(_filePath, IXRAREX.Type.SerializeType.XML, _operationResult);
            }

        }

        /// <summary>
        /// These shorter overloads all funnel into the seven-argument version, passing null for
        /// every argument they leave out.
        /// </summary>
        public bool SetOperationResult(string name, string resultOp, string ecu, string trkfile)
        {
            return SetOperationResult(name, null, resultOp, ecu, trkfile, null, null);
        }

        public bool SetOperationResult(string name, string resultOp, string ecu, string trkfile, string shortname)
        {
            return SetOperationResult(name, null, resultOp, ecu, trkfile, null, shortname);
        }

        public bool SetOperationResult(string name, string description, string resultOp, string ecu, string trkfile, string info)
        {
            return SetOperationResult(name, description, resultOp, ecu, trkfile, info, null);
        }

        /// <summary>
        /// Appends one record and then rewrites the complete list, so the file holds every result
        /// added so far. Any exception, including one raised while writing, gives false. In that
        /// case the record already added in memory stays there.
        /// </summary>
        public bool SetOperationResult(string name, string description, string resultOp, string ecu, string trkfile, string info,string shortname)
        {
            bool bSetOperationResultRes = false;

            try
            {
                // Turns a null tree into an exception that the catch below converts to false.
                if (_operationResult == null)
                    throw new NullReferenceException("OperationResult is NULL! ");

                EOLOperation eolOp = new EOLOperation();
                // A non-null shortname replaces name. For example, name "Flash" with shortname
                // "FL" stores "FL", while a null shortname stores "Flash". The uploaded attribute
                // is not set on this path.
                eolOp.name = shortname ?? name;
                eolOp.description = description;
                eolOp.result = resultOp;
                eolOp.ecu = ecu;
                eolOp.trkfile = trkfile;
                eolOp.info = info;
                _operationResult.Add(eolOp);

                IXRAREX.Type.CSerialize.SerializeToFile<EOLOperations>(_filePath, IXRAREX.Type.SerializeType.XML, _operationResult);

                bSetOperationResultRes = true;

                return bSetOperationResultRes;
            }
            catch (Exception)
            {
                return bSetOperationResultRes;
            }
        }

        /// <summary>
        /// Copies the file on disk, not the tree in memory, so the copy reflects the last completed
        /// write. The copy keeps the name operations_result.xml and overwrites any file of that
        /// name at the destination. A missing folder or any I/O error returns false.
        /// </summary>
        public bool CopyOperationsResultsFile(string destinationFolder)
        {
            try
            {
                if (_operationResult == null)
                    throw new NullReferenceException("OperationResult is NULL! ");

                if (!Directory.Exists(destinationFolder))
                    throw new DirectoryNotFoundException("CopyOperationsResultsFile [" + destinationFolder + "]");

                File.Copy(_filePath, Path.Combine(destinationFolder, Path.GetFileName(_filePath)), true);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the live collection, not a copy. A caller's changes alter the in-memory state
        /// but reach the file only when a later Set call rewrites it. Returns null when the tree
        /// itself is null.
        /// </summary>
        public EOLOperationCollection GetOperationsResult()
        {
            try
            {
                if (_operationResult == null)
                    throw new NullReferenceException("OperationResult is NULL! ");

                return _operationResult.EOLOperationCollection;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Replaces every stored record with the given collection and rewrites the file. A null
        /// argument, or any failure while writing, returns false.
        /// </summary>
        public bool SetOperationsResult(EOLOperationCollection EOLOperationCollection)
        {


            try
            {
                if (EOLOperationCollection == null)
                    throw new NullReferenceException("OperationResult is NULL! ");

                _operationResult.EOLOperationCollection = EOLOperationCollection;
                IXRAREX.Type.CSerialize.SerializeToFile<EOLOperations>(_filePath, IXRAREX.Type.SerializeType.XML, _operationResult);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }                
    }

    /// <summary>
    /// An ArrayList with typed Add, Insert, Remove and indexer members. The inherited object-based
    /// Add is still callable, and reading an element of another type through the typed indexer
    /// throws InvalidCastException.
    /// </summary>
    [System.Serializable, System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class EOLOperationCollection : System.Collections.ArrayList
    {

        public EOLOperation Add(EOLOperation obj)
        {
            base.Add(obj);
            return obj;
        }

        public EOLOperation Add() { return Add(new EOLOperation()); }

        public void Insert(int index, EOLOperation obj) { base.Insert(index, obj); }

        public void Remove(EOLOperation obj) { base.Remove(obj); }

        public EOLOperation this[int index]
        {
            get { return ((EOLOperation)(base[index])); }
            set { base[index] = value; }
        }
    }

    [System.Serializable, XmlRootAttribute(ElementName = "EOLOperations", IsNullable = false)]
    public class EOLOperations
    {

        /// <summary>
        /// Each item is written as an EOLOperation element directly under the EOLOperations root,
        /// with no wrapper element around the collection.
        /// </summary>
        [XmlElement("EOLOperation", Form = System.Xml.Schema.XmlSchemaForm.None, IsNullable = false, Type = typeof(EOLOperation))]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public EOLOperationCollection __EOLOperationCollection;

        /// <summary>
        /// Uses the COM DISPID_NEWENUM id, so COM clients can enumerate the operations.
        /// </summary>
        [System.Runtime.InteropServices.DispId(-4)]
        public System.Collections.IEnumerator GetEnumerator()
        {
            return EOLOperationCollection.GetEnumerator();
        }

        public EOLOperation Add(EOLOperation obj)
        {
            return EOLOperationCollection.Add(obj);
        }

        [XmlIgnore]
        public EOLOperation this[int index]
        {
            get { return EOLOperationCollection[index]; }
        }

        [XmlIgnore]
        public int Count
        {
            get { return EOLOperationCollection.Count; }
        }

        public void Clear() { EOLOperationCollection.Clear(); }

        /// <summary>
        /// Looks the item up by index, then removes the first element equal to it. An out-of-range
        /// index throws ArgumentOutOfRangeException from the ArrayList indexer before anything is
        /// removed.
        /// </summary>
        public EOLOperation Remove(int index)
        {
            EOLOperation obj = EOLOperationCollection[index];
            EOLOperationCollection.Remove(obj);
            return obj;
        }

        public void Remove(object obj) { EOLOperationCollection.Remove(obj); }

        [XmlIgnore]
        public EOLOperationCollection EOLOperationCollection
        {
            get
            {
                // Creating the list on first access keeps Count, Add and enumeration valid on a
                // tree read from a file with no EOLOperation elements.
                if ((__EOLOperationCollection == null))
                {
                    __EOLOperationCollection = new EOLOperationCollection();
                }
                return __EOLOperationCollection;
            }
            set
            {
                __EOLOperationCollection = value;
            }
        }
    }

    [System.Serializable, XmlRootAttribute(ElementName = "EOLOperation", IsNullable = false)]
    public class EOLOperation
    {

        /// <summary>
        /// Only these double-underscore fields are serialized, as attributes. XmlSerializer leaves
        /// out an attribute whose string is null.
        /// </summary>
        [XmlAttribute("name", Form = System.Xml.Schema.XmlSchemaForm.None, DataType = "string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __name;

        [XmlAttribute("description", Form = System.Xml.Schema.XmlSchemaForm.None, DataType = "string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __description;

        [XmlAttribute("result", Form = System.Xml.Schema.XmlSchemaForm.None, DataType = "string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __result;

        [XmlAttribute("ecu", Form = System.Xml.Schema.XmlSchemaForm.None, DataType = "string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __ecu;

        [XmlAttribute("uploaded", Form = System.Xml.Schema.XmlSchemaForm.None, DataType = "string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __uploaded;

        [XmlAttribute("trkfile", Form = System.Xml.Schema.XmlSchemaForm.None, DataType = "string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __trkfile;

        [XmlAttribute("info", Form = System.Xml.Schema.XmlSchemaForm.None, DataType = "string")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string __info;

        [XmlIgnore]
        public string name
        {
            get
            {
                return __name;
            }
            set
            {
                __name = value;
            }
        }

        [XmlIgnore]
        public string description
        {
            get
            {
                return __description;
            }
            set
            {
                __description = value;
            }
        }

        [XmlIgnore]
        public string result
        {
            get
            {
                return __result;
            }
            set
            {
                __result = value;
            }
        }

        [XmlIgnore]
        public string ecu
        {
            get
            {
                return __ecu;
            }
            set
            {
                __ecu = value;
            }
        }

        [XmlIgnore]
        public string uploaded
        {
            get
            {
                return __uploaded;
            }
            set
            {
                __uploaded = value;
            }
        }

        [XmlIgnore]
        public string trkfile
        {
            get
            {
                return __trkfile;
            }
            set
            {
                __trkfile = value;
            }
        }

        [XmlIgnore]
        public string info
        {
            get
            {
                return __info;
            }
            set
            {
                __info = value;
            }
        }

        /// <summary>
        /// name and result start as empty strings, so those two attributes are written even when
        /// the caller never sets them. The other attributes stay null and are omitted until given a
        /// value.
        /// </summary>
        public EOLOperation()
        {
            name = string.Empty;
            result = string.Empty;
        }
    }
}
