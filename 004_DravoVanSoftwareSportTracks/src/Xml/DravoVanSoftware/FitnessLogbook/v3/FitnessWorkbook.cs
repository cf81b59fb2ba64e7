/*
 * XmlSerializer classes for one logbook file. A FitnessWorkbook holds repeated AthleteLog
 * elements; each pairs an Athlete with its Activity elements. An Activity nests total objects
 * (Duration, Distance, Elevation, HeartRate, Cadence, Power, Calories), wrapped lists of laps,
 * markers, equipment and pauses, and a Track of points timed from the track's own StartTime. Lap
 * reuses the same total classes, so a change to one of them changes both the activity and lap
 * markup. Every type carries Ns.Uri, so each element and type maps into that one namespace.
 */
namespace DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v3
{
    using System;
    using System.Xml.Serialization;

    // Fitness logbook v3 file classes: written by FitnessLogConvert, read by FitlogV3Importer.
    // A value type is written only when its matching ...Specified flag is set.

    /// <summary>Root of a v3 logbook file: one log per athlete.</summary>
    [XmlType(AnonymousType = true, Namespace = Ns.Uri)]
    [XmlRoot(Namespace = Ns.Uri, IsNullable = false)]
    public class FitnessWorkbook
    {
        /// <summary>
        /// XmlElement on an array writes each AthleteLog directly under the root with no wrapper
        /// element; a null array writes nothing.
        /// </summary>
        [XmlElement("AthleteLog")]
        public AthleteLog[] AthleteLog;
    }

    /// <summary>
    /// A const, because attribute arguments such as Namespace = Ns.Uri need a compile-time
    /// constant. A file whose elements use any other namespace URI will not match these types when
    /// read.
    /// </summary>
    internal static class Ns
    {
        public const string Uri = "http://www.dravovansoftware.com/xmlschemas/FitnessLogbook/v3";
    }

    [XmlType(Namespace = Ns.Uri)]
    public class AthleteLog
    {
        public Athlete Athlete;

        [XmlElement("Activity")]
        public Activity[] Activity;
    }

    /// <summary>The athlete of a log, by logbook reference id and name.</summary>
    [XmlType(Namespace = Ns.Uri)]
    public class Athlete
    {
        [XmlAttribute]
        public string Id;
        [XmlAttribute]
        public string Name;
    }

    /// <summary>One activity with its totals, laps, track and pauses.</summary>
    [XmlType(Namespace = Ns.Uri)]
    public class Activity
    {
        /// <summary>
        /// Reference-type children are elements left out when null, and XmlSerializer writes them
        /// in field declaration order.
        /// </summary>
        public Metadata Metadata;
        public Duration Duration;
        public Distance Distance;
        public Elevation Elevation;
        public HeartRate HeartRate;
        public Cadence Cadence;
        public Power Power;
        public Calories Calories;
        public string Notes;
        public string Name;

        /// <summary>
        /// XmlArrayItem gives a Laps wrapper element holding Lap children; IsNullable = false skips
        /// null entries rather than writing them as nil.
        /// </summary>
        [XmlArrayItem("Lap", IsNullable = false)]
        public Lap[] Laps;

        /// <summary>
        /// Written as a DistanceMarkers wrapper element with Marker children.
        /// </summary>
        [XmlArrayItem("Marker", IsNullable = false)]
        public Marker[] DistanceMarkers;

        public Intensity Intensity;
        public Weather Weather;
        public Category Category;
        public Location Location;

        /// <summary>
        /// Written as an EquipmentUsed wrapper element with EquipmentItem children.
        /// </summary>
        [XmlArrayItem("EquipmentItem", IsNullable = false)]
        public EquipmentItem[] EquipmentUsed;

        public Track Track;

        /// <summary>
        /// The pauses sit in a TrackClock wrapper element, one Pause child each.
        /// </summary>
        [XmlArrayItem("Pause", IsNullable = false)]
        public Pause[] TrackClock;

        /// <summary>
        /// This value type has no Specified flag, so it is always written, even when left at
        /// DateTime.MinValue.
        /// </summary>
        [XmlAttribute]
        public DateTime StartTime;

        /// <summary>
        /// A string attribute is left out when null.
        /// </summary>
        [XmlAttribute]
        public string Id;
    }

    /// <summary>When and by what the activity was made.</summary>
    [XmlType(Namespace = Ns.Uri)]
    public class Metadata
    {
        [XmlAttribute]
        public string Source;

        [XmlAttribute]
        public DateTime Created;
        /// <summary>
        /// On reading, the serializer sets this flag only when the Created attribute is present;
        /// when it is false, Created stays at DateTime.MinValue.
        /// </summary>
        [XmlIgnore]
        public bool CreatedSpecified;

        [XmlAttribute]
        public DateTime Modified;
        [XmlIgnore]
        public bool ModifiedSpecified;
    }

    [XmlType(Namespace = Ns.Uri)]
    public class Duration
    {
        /// <summary>
        /// Decimal keeps the written digits exactly, so 3600.5 reads back as 3600.5 with no binary
        /// rounding.
        /// </summary>
        [XmlAttribute]
        public decimal TotalSeconds;
        [XmlIgnore]
        public bool TotalSecondsSpecified;
    }

    [XmlType(Namespace = Ns.Uri)]
    public class Distance
    {
        [XmlAttribute]
        public decimal TotalMeters;
        [XmlIgnore]
        public bool TotalMetersSpecified;
    }

    [XmlType(Namespace = Ns.Uri)]
    public class Elevation
    {
        [XmlAttribute]
        public decimal AscendMeters;
        [XmlIgnore]
        public bool AscendMetersSpecified;
        [XmlAttribute]
        public decimal DescendMeters;
        [XmlIgnore]
        public bool DescendMetersSpecified;
    }

    [XmlType(Namespace = Ns.Uri)]
    public class HeartRate
    {
        [XmlAttribute]
        public decimal AverageBPM;
        [XmlIgnore]
        public bool AverageBPMSpecified;
        [XmlAttribute]
        public decimal MaximumBPM;
        [XmlIgnore]
        public bool MaximumBPMSpecified;
    }

    [XmlType(Namespace = Ns.Uri)]
    public class Cadence
    {
        [XmlAttribute]
        public decimal AverageRPM;
        [XmlIgnore]
        public bool AverageRPMSpecified;
        [XmlAttribute]
        public decimal MaximumRPM;
        [XmlIgnore]
        public bool MaximumRPMSpecified;
    }

    [XmlType(Namespace = Ns.Uri)]
    public class Power
    {
        [XmlAttribute]
        public decimal AverageWatts;
        [XmlIgnore]
        public bool AverageWattsSpecified;
        [XmlAttribute]
        public decimal MaximumWatts;
        [XmlIgnore]
        public bool MaximumWattsSpecified;
    }

    [XmlType(Namespace = Ns.Uri)]
    public class Calories
    {
        [XmlAttribute]
        public decimal TotalCal;
        [XmlIgnore]
        public bool TotalCalSpecified;
    }

    /// <summary>A lap: start, duration, its own totals and swim lengths.</summary>
    [XmlType(Namespace = Ns.Uri)]
    public class Lap
    {
        public Distance Distance;
        public Elevation Elevation;
        public HeartRate HeartRate;
        public Cadence Cadence;
        public Power Power;
        public Calories Calories;
        public string Notes;

        [XmlArrayItem("PoolLength", IsNullable = false)]
        public PoolLength[] PoolLengths;

        /// <summary>
        /// Neither StartTime nor DurationSeconds has a flag, so both are always written; an unset
        /// duration appears as "0".
        /// </summary>
        [XmlAttribute]
        public DateTime StartTime;

        [XmlAttribute]
        public decimal DurationSeconds;

        /// <summary>
        /// Written as "true" or "false", and only when RestSpecified is set.
        /// </summary>
        [XmlAttribute]
        public bool Rest;
        [XmlIgnore]
        public bool RestSpecified;
    }

    /// <summary>One length of a swimming pool.</summary>
    [XmlType(Namespace = Ns.Uri)]
    public class PoolLength
    {
        [XmlAttribute]
        public DateTime StartTime;

        [XmlAttribute]
        public decimal DurationSeconds;

        [XmlAttribute]
        public decimal DistanceMeters;
        [XmlIgnore]
        public bool DistanceMetersSpecified;

        [XmlAttribute]
        public decimal StrokeCount;
        [XmlIgnore]
        public bool StrokeCountSpecified;

        /// <summary>
        /// Enum values are written by member name, such as "Breaststroke"; a name not in StrokeType
        /// makes the read fail.
        /// </summary>
        [XmlAttribute]
        public StrokeType StrokeType;
        [XmlIgnore]
        public bool StrokeTypeSpecified;
    }

    [XmlType(Namespace = Ns.Uri)]
    public enum StrokeType
    {
        Freestyle,
        Backstroke,
        Breaststroke,
        Butterfly,
        Drill,
        Mixed,
    }

    /// <summary>A distance marker, in meters.</summary>
    [XmlType(Namespace = Ns.Uri)]
    public class Marker
    {
        /// <summary>
        /// The field name is the attribute name, so it stays lower case in the file.
        /// </summary>
        [XmlAttribute]
        public decimal dist;
    }

    /// <summary>Intensity number as text, with an optional description.</summary>
    [XmlType(Namespace = Ns.Uri)]
    public class Intensity
    {
        /// <summary>
        /// The number is kept as text; nothing here parses it.
        /// </summary>
        [XmlAttribute]
        public string Value;

        /// <summary>
        /// XmlText collects the element's text content into this array instead of a child element.
        /// </summary>
        [XmlText]
        public string[] Text;
    }

    [XmlType(Namespace = Ns.Uri)]
    public class Weather
    {
        /// <summary>
        /// No Specified flag: Temp is always written and is 0 when unset.
        /// </summary>
        [XmlAttribute]
        public decimal Temp;

        /// <summary>
        /// Names such as "ScatterClouds" appear in the file exactly as the WeatherCondition members
        /// are spelled.
        /// </summary>
        [XmlAttribute]
        public WeatherCondition Conditions;
        [XmlIgnore]
        public bool ConditionsSpecified;

        [XmlText]
        public string[] Text;
    }

    [XmlType(Namespace = Ns.Uri)]
    public enum WeatherCondition
    {
        Clear,
        ScatterClouds,
        PartClouds,
        MostClouds,
        Overcast,
        Clouds,
        Haze,
        ChanceRain,
        LightRain,
        Rain,
        HeavyRain,
        ChanceThunder,
        Thunder,
        Snow,
    }

    /// <summary>Activity category, by reference id and name.</summary>
    [XmlType(Namespace = Ns.Uri)]
    public class Category
    {
        /// <summary>
        /// A reference id with a display name, as in Athlete and EquipmentItem.
        /// </summary>
        [XmlAttribute]
        public string Id;
        [XmlAttribute]
        public string Name;
    }

    [XmlType(Namespace = Ns.Uri)]
    public class Location
    {
        [XmlAttribute]
        public string Name;
    }

    /// <summary>Equipment used, by reference id and name.</summary>
    [XmlType(Namespace = Ns.Uri)]
    public class EquipmentItem
    {
        [XmlAttribute]
        public string Id;
        [XmlAttribute]
        public string Name;
    }

    /// <summary>Track points, timed in seconds from StartTime.</summary>
    [XmlType(Namespace = Ns.Uri)]
    public class Track
    {
        /// <summary>
        /// Each point is a pt element repeated directly under Track, with no wrapper.
        /// </summary>
        [XmlElement("pt")]
        public pt[] pt;

        /// <summary>
        /// The base time for every point's tm offset.
        /// </summary>
        [XmlAttribute]
        public DateTime StartTime;
    }

    /// <summary>One track point; each value is there only when its flag is set.</summary>
    [XmlType(Namespace = Ns.Uri)]
    public class pt
    {
        /// <summary>
        /// Seconds after Track.StartTime; with a StartTime of 10:00:00, tm 90.5 means 10:01:30.5.
        /// It has no flag, so it is always written.
        /// </summary>
        [XmlAttribute]
        public decimal tm;

        /// <summary>
        /// Latitude and longitude carry separate flags, so each can be present without the other.
        /// </summary>
        [XmlAttribute]
        public decimal lat;
        [XmlIgnore]
        public bool latSpecified;

        [XmlAttribute]
        public decimal lon;
        [XmlIgnore]
        public bool lonSpecified;

        [XmlAttribute]
        public decimal ele;
        [XmlIgnore]
        public bool eleSpecified;

        [XmlAttribute]
        public decimal dist;
        [XmlIgnore]
        public bool distSpecified;

        /// <summary>
        /// Every value from here down follows the same pattern: an attribute written only when its
        /// flag is set, and on reading the flag is set only when the attribute is present.
        /// </summary>
        [XmlAttribute]
        public decimal hr;
        [XmlIgnore]
        public bool hrSpecified;

        [XmlAttribute]
        public decimal cadence;
        [XmlIgnore]
        public bool cadenceSpecified;

        [XmlAttribute]
        public decimal power;
        [XmlIgnore]
        public bool powerSpecified;

        [XmlAttribute]
        public decimal temp;
        [XmlIgnore]
        public bool tempSpecified;

        [XmlAttribute]
        public decimal vo;
        [XmlIgnore]
        public bool voSpecified;

        [XmlAttribute]
        public decimal gct;
        [XmlIgnore]
        public bool gctSpecified;

        [XmlAttribute]
        public decimal lp;
        [XmlIgnore]
        public bool lpSpecified;

        [XmlAttribute]
        public decimal thb;
        [XmlIgnore]
        public bool thbSpecified;

        [XmlAttribute]
        public decimal smo2;
        [XmlIgnore]
        public bool smo2Specified;
    }

    /// <summary>A timer pause.</summary>
    [XmlType(Namespace = Ns.Uri)]
    public class Pause
    {
        /// <summary>
        /// Both times are always written; a Pause covers the span from StartTime to EndTime.
        /// </summary>
        [XmlAttribute]
        public DateTime StartTime;
        [XmlAttribute]
        public DateTime EndTime;
    }
}
