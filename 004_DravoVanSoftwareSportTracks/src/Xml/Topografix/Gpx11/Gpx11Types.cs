namespace GarminGPS.Xml.Topografix.Gpx11
{
    using System.Xml;
    using System.Xml.Serialization;

    // GPX 1.1 types that the program needs beside gpxType, emailType and trksegType, which it
    // shares with parts 005/007 through a linked Gpx11.cs (see SportTracks.csproj).

    /// <summary>Information about the GPX file (written empty).</summary>
    [XmlType(Namespace = "http://www.topografix.com/GPX/1/1")]
    public class metadataType
    {
    }

    /// <summary>A waypoint, route point or track point.</summary>
    [XmlType(Namespace = "http://www.topografix.com/GPX/1/1")]
    public class wptType
    {
        /// <summary>Elevation in meters.</summary>
        public decimal ele;

        [XmlIgnore]
        public bool eleSpecified;

        /// <summary>Time of the point (UTC in the file).</summary>
        public System.DateTime time;

        [XmlIgnore]
        public bool timeSpecified;

        public extensionsType extensions;

        [XmlAttribute]
        public decimal lat;

        [XmlAttribute]
        public decimal lon;
    }

    /// <summary>An ordered list of route points leading to a destination.</summary>
    [XmlType(Namespace = "http://www.topografix.com/GPX/1/1")]
    public class rteType
    {
        public string name;

        public string cmt;

        [XmlElement(DataType = "nonNegativeInteger")]
        public string number;

        [XmlElement("rtept")]
        public wptType[] rtept;
    }

    /// <summary>A track: an ordered list of segments of points.</summary>
    [XmlType(Namespace = "http://www.topografix.com/GPX/1/1")]
    public class trkType
    {
        public string name;

        public string cmt;

        [XmlElement(DataType = "nonNegativeInteger")]
        public string number;

        [XmlElement("trkseg")]
        public trksegType[] trkseg;
    }

    /// <summary>Elements from other schemas, kept as they are.</summary>
    [XmlType(Namespace = "http://www.topografix.com/GPX/1/1")]
    public class extensionsType
    {
        [XmlAnyElement]
        public XmlElement[] Any;
    }
}
