namespace DravoVanSoftware.SportTracks.Xml.Peaksware.Pwx10 {
    using System;
    using System.Xml.Serialization;

    // PWX 1.0 root and workout classes read by FileImporter_PWX, beside the summary, segment and
    // sample classes of pwxWorkout.cs.

    /// <summary>Root of a .pwx file: its workouts.</summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.peaksware.com/PWX/1/0")]
    [XmlRoot(Namespace = "http://www.peaksware.com/PWX/1/0", IsNullable = false)]
    public partial class pwx {

        [XmlElement("workout")]
        public pwxWorkout[] workout;

        public pwxExtension extension;
    }

    /// <summary>One workout: start time, sport, comment, summary, segments (laps) and samples.</summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.peaksware.com/PWX/1/0")]
    public partial class pwxWorkout {

        public sportTypes sportType;

        [XmlIgnore]
        public bool sportTypeSpecified;

        public string cmt;

        public DateTime time;

        [XmlIgnore]
        public bool timeSpecified;

        public summaryData summarydata;

        [XmlElement("segment")]
        public pwxWorkoutSegment[] segment;

        [XmlElement("sample")]
        public pwxWorkoutSample[] sample;

        public pwxWorkoutExtension extension;
    }

    [XmlType(Namespace = "http://www.peaksware.com/PWX/1/0")]
    public enum sportTypes {
        Swim,
        Bike,
        Run,
        Walk,
        [XmlEnum("Physical Therapy")]
        PhysicalTherapy,
        Strength,
        Brick,
        Crosstrain,
        Race,
        [XmlEnum("Day Off")]
        DayOff,
        [XmlEnum("Mountain Bike")]
        MountainBike,
        [XmlEnum("XC Ski")]
        XCSki,
        Rowing,
        Other,
        Custom,
    }
}
