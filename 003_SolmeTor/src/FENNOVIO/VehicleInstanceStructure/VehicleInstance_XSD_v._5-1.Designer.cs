namespace FENNOVIO.VehicleInstanceStructure {
    using System.Xml.Serialization;


    public struct Declarations {
        public const string SchemaVersion = "";
    }
    
    [System.SerializableAttribute()]
    public enum FcPnType {
        
        [System.Xml.Serialization.XmlEnumAttribute("SupplyObject")]
        SupplyObject = 0,
        
        [System.Xml.Serialization.XmlEnumAttribute("Hardware")]
        Hardware = 1,
        
        [System.Xml.Serialization.XmlEnumAttribute("Software")]
        Software = 2,
        
        [System.Xml.Serialization.XmlEnumAttribute("Information")]
        Information = 3,
    }
    
    [System.SerializableAttribute()]
    public enum enEcuToolType {
        
        [System.Xml.Serialization.XmlEnumAttribute("Programming")]
        Programming = 0,
        
        [System.Xml.Serialization.XmlEnumAttribute("Diagnostic")]
        Diagnostic = 1,
    }
}
