/*
 * Converts objects to and from XML or binary form, writing to files, strings or memory streams,
 * and reports each outcome as a bool instead of throwing. Every serialize and deserialize method
 * catches its own exceptions, writes them through Debug.Write and returns false, and assigns its
 * ref output only after a read completes. The file and string readers for XML both parse into an
 * XmlDocument and then hand its root element to DeserializeFromXMLDocument. Binary reading goes
 * through a nested binder that limits which types may be created, and the UTF-8 helper turns the
 * serializer's byte output into a string.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace IXRAREX.Type
{
    /// <summary>
    /// Tipo di serializzazione
    /// </summary>
    public enum SerializeType
    {
        /// <summary>
        /// Plain XML: written through a StreamWriter, read by loading an XmlDocument first.
        /// </summary>
        XML,
        /// <summary>
        /// Uses BinaryFormatter in both directions; reading admits only types the binder accepts.
        /// </summary>
        BINARY,
        /// <summary>
        /// XML written through an XmlTextWriter with no indentation; only SerializeToFile has a
        /// branch for it.
        /// </summary>
        XMLStringFile,
        /// <summary>
        /// Written exactly like XML; on reading, XmlReader parses the file directly instead of
        /// building an XmlDocument, which keeps whitespace-only element content.
        /// </summary>
        XML_WITH_BLANK
    }

    /// <summary>
    /// Classe di Serializzazione
    /// </summary>
    public static class CSerialize
    {
        /// <summary>
        /// Limita i tipi ammessi in deserializzazione binaria
        /// </summary>
        private sealed class AllowedTypesBinder : SerializationBinder
        {
            /// <summary>
            /// Assembly of the requested T; together with the core library it forms the whole set
            /// of assemblies BindToType accepts.
            /// </summary>
            private readonly System.Reflection.Assembly _allowedAssembly;

            public AllowedTypesBinder(System.Reflection.Assembly allowedAssembly)
            {
                _allowedAssembly = allowedAssembly;
            }

            /// <summary>
            /// Resolves the recorded assembly-qualified name without throwing, then rejects it
            /// unless it lives in T's assembly or in the assembly that defines object. For example,
            /// a stored List of strings resolves to the core library and passes, while a type from
            /// any third assembly, or a name that cannot be loaded (null here), raises
            /// SerializationException, which DeserializeFromFile turns into false.
            /// </summary>
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                var type = System.Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || (type.Assembly != _allowedAssembly && type.Assembly != typeof(object).Assembly))
                    throw new SerializationException("Type not allowed: " + typeName);
                return type;
            }
        }

        /// <summary>
        /// Metodo Generico per Serializzazione
        /// </summary>
        /// <typeparam name="T">Tipo Oggetto</typeparam>
        /// <param name="pathFile">Percorso serlizzazione </param>
        /// <param name="serType">Tipo di Serializzazione</param>
        /// <param name="obj">Oggetto da serializzare</param>
        /// <returns>Bool se OK</returns>
        public static bool SerializeToFile<T>(string pathFile, SerializeType serType, T obj)
        {
            XmlSerializer xmlSer = null;
            StreamWriter stream = null;

            // Each branch opens its own writer, serializes and closes the writer in finally, so a
            // failure still releases the file handle; false comes only from a catch, and every
            // branch that finishes reaches the final return true.
            switch (serType)
            {
                case SerializeType.BINARY:
                    BinaryFormatter binFormatter = null;
                    FileStream file = null;
                    try
                    {
                        // The File streaming context is what ISerializable types and serialization
                        // callbacks of obj receive as their context.
                        binFormatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.File));
                        // FileMode.Create truncates an existing file, so a failure during
                        // Serialize leaves a partial file rather than the previous content.
                        file = new FileStream(pathFile, FileMode.Create);
                        binFormatter.Serialize(file, obj);
                    }
                    catch (Exception e)
                    {
                        // Debug.Write is compiled in only for DEBUG builds, so in a release build
                        // the caller learns of a failure solely from the false return.
                        Debug.Write("FENNOVIOError - " + e.Source + " - " + e.Message);
                        return false;
                    }
                    finally
                    {
                        if (file != null)
                        {
                            file.Close();
                            file.Dispose();
                        }
                        file = null;
                        binFormatter = null;
                    }
                    break;
                case SerializeType.XML:
                // Both values write identically; they differ only when read back in
                // DeserializeFromFile.
                case SerializeType.XML_WITH_BLANK:
                    try
                    {
                        xmlSer = new XmlSerializer(typeof(T));
                        // StreamWriter(path) overwrites any existing file and writes UTF-8, and
                        // XmlSerializer given a TextWriter indents its output.
                        stream = new StreamWriter(pathFile);
                        xmlSer.Serialize(stream, obj);
                    }
                    catch (Exception e)
                    {
                        Debug.Write("FENNOVIOError - " + e.Source + " - " + e.Message);
                        return false;
                    }
                    finally
                    {
                        if (stream != null)
                        {
                            stream.Close();
                            stream.Dispose();
                        }
                        stream = null;
                        xmlSer = null;
                    }
                    break;
                case SerializeType.XMLStringFile:
                    XmlTextWriter xmlWriter = null;
                    try
                    {
                        xmlSer = new XmlSerializer(typeof(T));
                        // Given an XmlWriter, the serializer leaves formatting to it, and
                        // XmlTextWriter defaults to no indentation, so the whole document lands on
                        // one line, unlike the XML branch.
                        xmlWriter = new XmlTextWriter(pathFile, Encoding.UTF8);
                        xmlSer.Serialize(xmlWriter, obj);
                    }
                    catch (Exception e)
                    {
                        Debug.Write("FENNOVIOError - " + e.Source + " - " + e.Message);
                        return false;
                    }
                    finally
                    {
                        if (xmlWriter != null)
                        {
                            xmlWriter.Close();
                        }
                        xmlWriter = null;
                        xmlSer = null;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Metodo Generico per Deserializzazione da File
        /// </summary>
        /// <typeparam name="T">Tipo Oggetto da Deserializzare</typeparam>
        /// <param name="pathFile">Percorso Oggetto serlizzato</param>
        /// <param name="serType">Tipo di Serializzazione</param>
        /// <param name="obj">Oggetto Deserializzato</param>
        /// <returns>Bool se OK</returns>
        public static bool DeserializeFromFile<T>(string pathFile, SerializeType serType, ref T obj)
        {
            // On any false return the caller's previous value of obj stays in place, because the
            // assignment happens only after a complete read and cast.
            switch (serType)
            {
                case SerializeType.BINARY:
                    var file = default(FileStream);
                    BinaryFormatter binFormatter = null;
                    try
                    {
                        // FileShare.Read lets other readers open the file at the same time but
                        // blocks writers until finally closes it.
                        file = new FileStream(pathFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                        binFormatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.File));
                        // The binder must be set before Deserialize so every type named in the
                        // stream is checked; a cast to T that fails after binding still ends in
                        // the catch.
                        binFormatter.Binder = new AllowedTypesBinder(typeof(T).Assembly);
                        obj = (T)binFormatter.Deserialize(file);
                    }
                    catch (Exception e)
                    {
                        Debug.Write("FENNOVIOError - " + e.Source + " - " + e.Message);
                        return false;
                    }
                    finally
                    {
                        if (file != null)
                        {
                            file.Close();
                            file.Dispose();
                        }
                        file = null;
                        binFormatter = null;
                    }
                    break;
                case SerializeType.XML:
                    try
                    {
                        var doc = new XmlDocument();
                        // Without a resolver, DTDs and external entities referenced by the file
                        // are not fetched.
                        doc.XmlResolver = null;
                        // Load keeps the default PreserveWhitespace of false, so whitespace-only
                        // text nodes are dropped and an element holding only blanks reaches the
                        // serializer as empty.
                        doc.Load(pathFile);
                        // A document that does not map to T returns false with obj unchanged.
                        if (!DeserializeFromXMLDocument(doc, ref obj))
                            return false;
                    }
                    catch (Exception e)
                    {
                        Debug.Write("FENNOVIOError - " + e.Source + " - " + e.Message);
                        return false;
                    }
                    break;
                case SerializeType.XML_WITH_BLANK:
                    XmlSerializer xmlSer = null;
                    XmlReader reader = null;
                    try
                    {
                        xmlSer = new XmlSerializer(typeof(T));
                        // Default XmlReader settings keep whitespace nodes and refuse a DTD, and
                        // the serializer reads straight from the file instead of an in-memory
                        // document.
                        reader = XmlReader.Create(pathFile);
                        obj = (T)xmlSer.Deserialize(reader);
                    }
                    catch (Exception e)
                    {
                        Debug.Write("FENNOVIOError - " + e.Source + " - " + e.Message);
                        return false;
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            // The reader created from a path owns the file stream, so closing it
                            // also closes the file.
                            reader.Close();
                        }
                        reader = null;
                        xmlSer = null;
                    }
                    break;
            }


            return true;
        }

        /// <summary>
        /// Metodo Generico per Serializzazione su Stringa
        /// </summary>
        /// <typeparam name="T">Tipo Oggetto</typeparam>
        /// <param name="str">Stringa serializzata</param>
        /// <param name="obj">Oggetto da serializzare</param>
        /// <returns>Bool se OK</returns>
        public static bool SerializeToXMLString<T>(ref string str, T obj)
        {
            // The serializer writes into memory and the bytes are then decoded as UTF-8; str is
            // assigned only on success and its incoming value is never read.
            var stream = new MemoryStream();
            XmlSerializer xmlSer = null;
            try
            {
                xmlSer = new XmlSerializer(typeof(T));
                xmlSer.Serialize(stream, obj);
                str = UTF8ByteArrayToString(stream.ToArray());
            }
            catch (Exception e)
            {
                Debug.Write("FENNOVIOError - " + e.Source + " - " + e.Message);
                return false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
                stream = null;
                xmlSer = null;
            }

            return true;
        }

        /// <summary>
        /// Metodo Generico per De-Serializzazione da Memory Stream
        /// </summary>
        /// <typeparam name="T">Tipo Oggetto da de-serializzare</typeparam>
        /// <param name="memStream">Oggetto Stream da de-serializzare</param>
        /// <param name="obj">Oggetto de-serializzato</param>
        /// <returns>Bool se Ok</returns>
        public static bool DeserializeFromStream<T>(MemoryStream memStream, ref T obj)
        {
            XmlSerializer xmlSer = null;
            try
            {
                // Reads from the stream's current position, so a stream just written must be
                // rewound first; the stream is neither closed nor disposed and stays with the
                // caller.
                xmlSer = new XmlSerializer(typeof(T));
                obj = (T)xmlSer.Deserialize(memStream);
            }
            catch (Exception e)
            {
                Debug.Write("FENNOVIOError - " + e.Source + " - " + e.Message);
                return false;
            }
            finally
            {
                xmlSer = null;
            }
            return true;
        }

        /// <summary>
        /// Metodo Generico per De-Serializzazione da Stringa
        /// </summary>
        /// <typeparam name="T">Tipo Oggetto da de-serializzare</typeparam>
        /// <param name="str">Stringa da de-serializzare</param>
        /// <param name="obj">Oggetto de-serializzato</param>
        /// <returns>Bool se Ok</returns>
        public static bool DeserializeFromXMLString<T>(string str, ref T obj)
        {
            try
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                // A false from DeserializeFromXMLDocument is raised as an exception so that this
                // catch returns false; the failure is then written to Debug twice, once in each
                // method.
                doc.LoadXml(str);
                if (!DeserializeFromXMLDocument(doc, ref obj))
                    throw new InvalidDataException("DeserializeFromXMLDocument failed");
            }
            catch (Exception e)
            {
                Debug.Write("FENNOVIOError - " + e.Source + " - " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Metodo Generico per De-Serializzazione da Stringa
        /// </summary>
        /// <typeparam name="T">Tipo Oggetto da de-serializzare</typeparam>
        /// <param name="str">Stringa da de-serializzare</param>
        /// <param name="obj">Oggetto de-serializzato</param>
        /// <returns>Bool se Ok</returns>
        public static bool DeserializeFromXMLStringUTF16<T>(string str, ref T obj)
        {
            // A .NET string is already UTF-16, so no byte conversion is needed and parsing is
            // identical to DeserializeFromXMLString.
            return DeserializeFromXMLString(str, ref obj);
        }

        /// <summary>
        /// Metodo Generico per De-Serializzazione da XML File
        /// </summary>
        /// <typeparam name="T">Tipo Oggetto da de-serializzare</typeparam>
        /// <param name="doc">Oggetto xml da De-Serializzare</param>
        /// <param name="obj">Oggetto De-Serializzato</param>
        /// <returns>Bool se Ok</returns>
        public static bool DeserializeFromXMLDocument<T>(XmlDocument doc, ref T obj)
        {
            XmlSerializer xmlSer = null;
            XmlReader reader = null;

            try
            {
                // A document that was never loaded has no root element, and XmlNodeReader needs
                // one to start from.
                if (doc.DocumentElement == null)
                    throw new InvalidDataException("Missing DocumentElement");

                // Reading from the root element skips the XML declaration and prolog; the root's
                // name and namespace must match what XmlSerializer expects for T, otherwise
                // Deserialize throws and the method returns false.
                reader = new XmlNodeReader(doc.DocumentElement);
                xmlSer = new XmlSerializer(typeof(T));
                obj = (T)xmlSer.Deserialize(reader);
            }
            catch (Exception e)
            {
                Debug.Write("FENNOVIOError - " + e.Source + " - " + e.Message);
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                reader = null;
                xmlSer = null;
            }

            return true;
        }

        /// <summary>
        /// Metodo Utility per passare da array di bytes a stringa
        /// </summary>
        /// <param name="characters">Array di byte</param>
        /// <returns>Stringa</returns>
        private static string UTF8ByteArrayToString(byte[] characters)
        {
            // UTF8Encoding built with no arguments replaces invalid byte sequences with U+FFFD
            // instead of throwing.
            var encoding = new UTF8Encoding();
            var constructedString = encoding.GetString(characters);
            return constructedString;
        }

        /// <summary>
        /// Metodo Utility per passare da stringa a array di bytes
        /// </summary>
        /// <param name="pXmlString">Stringa in input</param>
        /// <returns>Array di Bytes</returns>
        private static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            // GetBytes never emits a byte-order mark.
            var encoding = new UTF8Encoding();
            var byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// Metodo Utility per passare da stringa a array di bytes
        /// </summary>
        /// <param name="pXmlString">Stringa in input</param>
        /// <returns>Array di Bytes</returns>
        public static byte[] StringToUTF16ByteArray(string pXmlString)
        {
            // UnicodeEncoding defaults to little-endian, two bytes per UTF-16 code unit, with no
            // byte-order mark from GetBytes; for example "AB" becomes the four bytes 41 00 42 00.
            var encoding = new UnicodeEncoding();
            var byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }
    }
}
