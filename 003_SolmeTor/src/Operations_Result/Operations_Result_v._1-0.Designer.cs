namespace Operations_Result {
    using System.Xml.Serialization;


    public struct Declarations {
        public const string SchemaVersion = "";
    }
}
