/*
 * XML serialization classes for GPX 1.0 files. The root holds routes made of route points and
 * tracks made of segments of track points. Each point has lat and lon attributes and optional ele
 * and time elements whose ...Specified flags show whether they were present.
 */
namespace DravoVanSoftware.SportTracks.Xml.Topografix.Gpx10
{
    using System.Xml.Serialization;

    /// <summary>A GPX 1.0 file: its tracks and routes.</summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topografix.com/GPX/1/0")]
    [XmlRoot(Namespace = "http://www.topografix.com/GPX/1/0", IsNullable = false)]
    public class gpx
    {
        [XmlElement("rte")]
        public gpxRte[] rte;

        [XmlElement("trk")]
        public gpxTrk[] trk;

        /// <summary>
        /// The version defaults to "1.0" on a new object; when reading, the file's attribute
        /// replaces it if it is present.
        /// </summary>
        [XmlAttribute]
        public string version = "1.0";

        [XmlAttribute]
        public string creator;
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.topografix.com/GPX/1/0")]
    public class gpxRte
    {
        public string name;

        public string cmt;

        [XmlElement("rtept")]
        public gpxRteRtept[] rtept;
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.topografix.com/GPX/1/0")]
    public class gpxRteRtept
    {
        /// <summary>
        /// eleSpecified is false when the element is missing, and ele then reads as 0.
        /// </summary>
        public decimal ele;

        [XmlIgnore]
        public bool eleSpecified;

        public System.DateTime time;

        [XmlIgnore]
        public bool timeSpecified;

        /// <summary>
        /// lat and lon have no flags, so a missing attribute reads as 0 degrees.
        /// </summary>
        [XmlAttribute]
        public decimal lat;

        [XmlAttribute]
        public decimal lon;
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.topografix.com/GPX/1/0")]
    public class gpxTrk
    {
        public string name;

        public string cmt;

        /// <summary>
        /// trkseg elements repeat directly inside the track; each segment is a separate run of
        /// points.
        /// </summary>
        [XmlElement("trkseg")]
        public gpxTrkseg[] trkseg;
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.topografix.com/GPX/1/0")]
    public class gpxTrkseg
    {
        [XmlElement("trkpt")]
        public gpxTrkTrksegTrkpt[] trkpt;
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.topografix.com/GPX/1/0")]
    public class gpxTrkTrksegTrkpt
    {
        public decimal ele;

        [XmlIgnore]
        public bool eleSpecified;

        /// <summary>
        /// Time is used only where timeSpecified is true; otherwise it is DateTime.MinValue.
        /// </summary>
        public System.DateTime time;

        [XmlIgnore]
        public bool timeSpecified;

        [XmlAttribute]
        public decimal lat;

        [XmlAttribute]
        public decimal lon;
    }
}
