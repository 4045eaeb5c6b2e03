/*
 * Declares the result values that XML reads and writes by name, with NOTSET as zero for an outcome
 * not yet known.
 */
namespace FENNOVIO.Type {
    using System.Xml.Serialization;


    [System.SerializableAttribute()]
    public enum Result {
        
        [System.Xml.Serialization.XmlEnumAttribute("NOTSET")]
        NOTSET = 0,
        
        [System.Xml.Serialization.XmlEnumAttribute("OK")]
        OK = 1,
        
        [System.Xml.Serialization.XmlEnumAttribute("ERROR")]
        ERROR = 2,
    }
}
