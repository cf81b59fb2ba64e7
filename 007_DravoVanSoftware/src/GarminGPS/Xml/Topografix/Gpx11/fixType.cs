namespace GarminGPS.Xml.Topografix.Gpx11 {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.topografix.com/GPX/1/1")]
    public enum fixType {
        
        none,
        
        [System.Xml.Serialization.XmlEnumAttribute("2d")]
        Item2d,
        
        [System.Xml.Serialization.XmlEnumAttribute("3d")]
        Item3d,
        
        dgps,
        
        pps,
    }
}
