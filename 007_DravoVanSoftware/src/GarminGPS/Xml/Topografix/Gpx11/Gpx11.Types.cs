namespace GarminGPS.Xml.Topografix.Gpx11 {
    using System.Xml;
    using System.Xml.Serialization;

    // GPX 1.1 types used by the device import, with the members it reads.

    /// <summary>Information about the file; its contents are not read.</summary>
    [XmlType(Namespace="http://www.topografix.com/GPX/1/1")]
    public class metadataType {
    }

    /// <summary>A route; its contents are not read.</summary>
    [XmlType(Namespace="http://www.topografix.com/GPX/1/1")]
    public class rteType {
    }

    /// <summary>A track: an ordered list of segments.</summary>
    [XmlType(Namespace="http://www.topografix.com/GPX/1/1")]
    public class trkType {
        [XmlElement("trkseg")]
        public trksegType[] trkseg;
    }

    /// <summary>A waypoint or track point: position, elevation, time and extensions.</summary>
    [XmlType(Namespace="http://www.topografix.com/GPX/1/1")]
    public class wptType {
        public decimal ele;

        [XmlIgnore]
        public bool eleSpecified;

        public System.DateTime time;

        [XmlIgnore]
        public bool timeSpecified;

        public extensionsType extensions;

        [XmlAttribute]
        public decimal lat;

        [XmlAttribute]
        public decimal lon;
    }

    /// <summary>Elements of other schemas, such as heart rate and cadence of a track point.</summary>
    [XmlType(Namespace="http://www.topografix.com/GPX/1/1")]
    public class extensionsType {
        [XmlAnyElement]
        public XmlElement[] Any;
    }
}
