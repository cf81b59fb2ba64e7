using System;
using System.Xml.Serialization;

namespace DravoVanSoftware.SportTracks.Xml.Garmin.v2
{
	// Training Center Database v2 (.tcx) classes read by FileImporter_TCX, beside the history
	// folder and enum classes of this folder.

	/// <summary>Root of a .tcx file.</summary>
	[XmlType(Namespace = Tcx.Ns)]
	[XmlRoot("TrainingCenterDatabase", Namespace = Tcx.Ns, IsNullable = false)]
	public class TrainingCenterDatabase_t
	{
		public ActivityList_t Activities;
	}

	internal static class Tcx
	{
		public const string Ns = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2";
	}

	/// <summary>Single-sport activities and multi-sport sessions.</summary>
	[XmlType(Namespace = Tcx.Ns)]
	public class ActivityList_t
	{
		[XmlElement("Activity")]
		public Activity_t[] Activity;

		[XmlElement("MultiSportSession")]
		public MultiSportSession_t[] MultiSportSession;
	}

	[XmlType(Namespace = Tcx.Ns)]
	public class MultiSportSession_t
	{
		public FirstSport_t FirstSport;

		[XmlElement("NextSport")]
		public NextSport_t[] NextSport;

	}

	[XmlType(Namespace = Tcx.Ns)]
	public class FirstSport_t
	{
		public Activity_t Activity;
	}

	[XmlType(Namespace = Tcx.Ns)]
	public class NextSport_t
	{
		public Activity_t Activity;
	}

	/// <summary>An activity: its laps, notes and sport.</summary>
	[XmlType(Namespace = Tcx.Ns)]
	public class Activity_t
	{
		[XmlElement("Lap")]
		public ActivityLap_t[] Lap;

		public string Notes;

		[XmlAttribute]
		public Sport_t Sport;
	}

	/// <summary>A lap with its totals and recorded tracks.</summary>
	[XmlType(Namespace = Tcx.Ns)]
	public class ActivityLap_t
	{
		public double TotalTimeSeconds;

		public double DistanceMeters;

		public ushort Calories;

		public HeartRateInBeatsPerMinute_t AverageHeartRateBpm;

		public Intensity_t Intensity;

		public byte Cadence;
		[XmlIgnore]
		public bool CadenceSpecified;

		[XmlElement("Track")]
		public Track_t[] Track;

		public string Notes;

		[XmlAttribute]
		public DateTime StartTime;
	}

	[XmlType(Namespace = Tcx.Ns)]
	public class Track_t
	{
		[XmlElement("Trackpoint")]
		public Trackpoint_t[] Trackpoint;
	}

	/// <summary>One recorded sample; each value is there only when given.</summary>
	[XmlType(Namespace = Tcx.Ns)]
	public class Trackpoint_t
	{
		public DateTime Time;

		public Position_t Position;

		public double AltitudeMeters;
		[XmlIgnore]
		public bool AltitudeMetersSpecified;

		public double DistanceMeters;
		[XmlIgnore]
		public bool DistanceMetersSpecified;

		public HeartRateInBeatsPerMinute_t HeartRateBpm;

		public byte Cadence;
		[XmlIgnore]
		public bool CadenceSpecified;

		public Extensions_t Extensions;
	}

	[XmlType(Namespace = Tcx.Ns)]
	public class Position_t
	{
		public double LatitudeDegrees;

		public double LongitudeDegrees;
	}

	/// <summary>Heart rate in beats per minute.</summary>
	[XmlType(Namespace = Tcx.Ns)]
	public class HeartRateInBeatsPerMinute_t : HeartRateValue_t
	{
		public byte Value;
	}

	/// <summary>A week of the history, by its first day.</summary>
	[XmlType(Namespace = Tcx.Ns)]
	public class Week_t
	{
		[XmlAttribute(DataType = "date")]
		public DateTime StartDay;
	}
}
