namespace FENNOVIO.Settings {
    using System.Xml.Serialization;


    public struct Declarations {
        public const string SchemaVersion = "";
    }
}
