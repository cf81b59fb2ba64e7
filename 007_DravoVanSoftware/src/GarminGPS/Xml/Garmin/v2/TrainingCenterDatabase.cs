/*
 * XmlSerializer mapping classes for TCX v2 documents. The root holds an activity list and a course
 * list. Activities nest laps, then tracks, then trackpoints, and courses reuse the same Track_t
 * and Position_t. Every type and the root share one namespace through Tcx.Namespace, so elements
 * in any other namespace are not bound to these members. Reference members left null are left out
 * when writing. Value-type members are always written unless they have a *Specified flag.
 */
namespace GarminGPS.Xml.Garmin.v2 {
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    // Training Center Database v2 types used by the device import and the course export, with the
    // members they use, in the schema's element order. An optional number's *Specified flag is
    // set by its setter, so a value assigned in code is written out.

    [XmlType(Namespace=Tcx.Namespace)]
    [XmlRoot("TrainingCenterDatabase", Namespace=Tcx.Namespace, IsNullable=false)]
    public class TrainingCenterDatabase_t {
        /// <summary>
        /// A single Activities element whose Activity and MultiSportSession children repeat
        /// directly inside it.
        /// </summary>
        public ActivityList_t Activities;

        /// <summary>
        /// With XmlArrayItem, the courses sit inside one Courses wrapper element, each as a Course
        /// child.
        /// </summary>
        [XmlArrayItem("Course", IsNullable=false)]
        public Course_t[] Courses;
    }

    /// <summary>
    /// Changing this constant changes which documents bind: a file in another namespace would yield
    /// no data.
    /// </summary>
    internal static class Tcx {
        public const string Namespace = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2";
    }

    [XmlType(Namespace=Tcx.Namespace)]
    public class ActivityList_t {
        [XmlElement("Activity")]
        public Activity_t[] Activity;

        [XmlElement("MultiSportSession")]
        public MultiSportSession_t[] MultiSportSession;
    }

    [XmlType(Namespace=Tcx.Namespace)]
    public class Activity_t {
        /// <summary>
        /// Id is bound as xs:dateTime, so a document whose Id text is not a date fails to
        /// deserialize.
        /// </summary>
        public DateTime Id;

        [XmlElement("Lap")]
        public ActivityLap_t[] Lap;

        public string Notes;

        [XmlAttribute]
        public Sport_t Sport;
    }

    [XmlType(Namespace=Tcx.Namespace)]
    public class MultiSportSession_t {
        /// <summary>
        /// The first activity of a multisport session is wrapped in FirstSport, and each later one
        /// in NextSport.
        /// </summary>
        public FirstSport_t FirstSport;

        [XmlElement("NextSport")]
        public NextSport_t[] NextSport;
    }

    [XmlType(Namespace=Tcx.Namespace)]
    public class FirstSport_t {
        public Activity_t Activity;
    }

    [XmlType(Namespace=Tcx.Namespace)]
    public class NextSport_t {
        public Activity_t Activity;
    }

    [XmlType(Namespace=Tcx.Namespace)]
    public class ActivityLap_t {
        public double TotalTimeSeconds;
        public double DistanceMeters;
        /// <summary>
        /// Calories has no Specified flag, so 0 is still written. A value above 65535 fails on
        /// reading.
        /// </summary>
        public ushort Calories;
        public HeartRateInBeatsPerMinute_t AverageHeartRateBpm;
        public Intensity_t Intensity;

        private byte cadence;
        /// <summary>
        /// XmlIgnore keeps the flag itself out of the XML. The serializer checks it to decide
        /// whether Cadence is written. For example, setting Cadence = 0 writes a Cadence element
        /// with 0, and clearing the flag afterwards omits it.
        /// </summary>
        [XmlIgnore]
        public bool CadenceSpecified;
        public byte Cadence {
            get { return cadence; }
            set { cadence = value; CadenceSpecified = true; }
        }

        /// <summary>
        /// Tracks repeat as sibling Track elements inside the lap, with no wrapper element.
        /// </summary>
        [XmlElement("Track")]
        public Track_t[] Track;

        public string Notes;

        [XmlAttribute]
        public DateTime StartTime;
    }

    [XmlType(Namespace=Tcx.Namespace)]
    public class Track_t {
        [XmlElement("Trackpoint")]
        public Trackpoint_t[] Trackpoint;
    }

    [XmlType(Namespace=Tcx.Namespace)]
    public class Trackpoint_t {
        /// <summary>
        /// Time is required and always written. Position may be null, as for a point recorded
        /// without a fix.
        /// </summary>
        public DateTime Time;
        public Position_t Position;

        private double altitudeMeters;
        [XmlIgnore]
        public bool AltitudeMetersSpecified;
        public double AltitudeMeters {
            get { return altitudeMeters; }
            set { altitudeMeters = value; AltitudeMetersSpecified = true; }
        }

        private double distanceMeters;
        [XmlIgnore]
        public bool DistanceMetersSpecified;
        public double DistanceMeters {
            get { return distanceMeters; }
            set { distanceMeters = value; DistanceMetersSpecified = true; }
        }

        public HeartRateInBeatsPerMinute_t HeartRateBpm;

        private byte cadence;
        [XmlIgnore]
        public bool CadenceSpecified;
        public byte Cadence {
            get { return cadence; }
            set { cadence = value; CadenceSpecified = true; }
        }

        /// <summary>
        /// Holds elements from other schemas unread, through the XmlAnyElement array of
        /// Extensions_t.
        /// </summary>
        public Extensions_t Extensions;
    }

    [XmlType(Namespace=Tcx.Namespace)]
    public class Position_t {
        public double LatitudeDegrees;
        public double LongitudeDegrees;
    }

    [XmlType(Namespace=Tcx.Namespace)]
    public class HeartRateInBeatsPerMinute_t {
        /// <summary>
        /// Held as a byte, so values from 0 to 255 are accepted. A larger number in the document
        /// fails to deserialize.
        /// </summary>
        public byte Value;
    }

    [XmlType(Namespace=Tcx.Namespace)]
    public class Extensions_t {
        [XmlAnyElement]
        public XmlElement[] Any;
    }

    [XmlType(Namespace=Tcx.Namespace)]
    public class Course_t {
        public string Name;

        [XmlElement("Lap")]
        public CourseLap_t[] Lap;

        [XmlElement("Track")]
        public Track_t[] Track;

        public string Notes;
    }

    [XmlType(Namespace=Tcx.Namespace)]
    public class CourseLap_t {
        public double TotalTimeSeconds;
        public double DistanceMeters;
        /// <summary>
        /// Begin and end positions are written only when set, because null references are omitted.
        /// </summary>
        public Position_t BeginPosition;
        public Position_t EndPosition;
        public Intensity_t Intensity;
    }
}
