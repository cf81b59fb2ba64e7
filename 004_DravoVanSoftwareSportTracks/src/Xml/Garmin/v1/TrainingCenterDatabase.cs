/*
 * XML serialization classes for Training Center Database v1 history files. The root holds a
 * History with Running, Biking and Other folders, plus a MultiSport folder. Folders nest inside
 * folders and hold runs or multi-sport sessions. A run holds laps, each lap holds tracks, and each
 * track holds trackpoints. Optional value-type fields carry ...Specified flags that the serializer
 * sets only when the element is present.
 */
using System;
using System.Xml.Serialization;

namespace DravoVanSoftware.SportTracks.Xml.Garmin.v1
{
	// Training Center Database v1 (.hst history) classes read by FileImporter_HST, beside the enum
	// classes of this folder.

	/// <summary>Root of a .hst file.</summary>
	[XmlType(Namespace = Tcx.Ns)]
	[XmlRoot("TrainingCenterDatabase", Namespace = Tcx.Ns, IsNullable = false)]
	public class TrainingCenterDatabase_t
	{
		public History_t History;
	}

	internal static class Tcx
	{
		/// <summary>
		/// Elements in any other namespace do not match these classes, so this string must equal
		/// the file's xmlns exactly.
		/// </summary>
		public const string Ns = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v1";
	}

	/// <summary>The history, one folder per sport.</summary>
	[XmlType(Namespace = Tcx.Ns)]
	public class History_t
	{
		public HistoryFolder_t Running;

		public HistoryFolder_t Biking;

		public HistoryFolder_t Other;

		public MultiSportFolder_t MultiSport;
	}

	[XmlType(Namespace = Tcx.Ns)]
	public class HistoryFolder_t
	{
		/// <summary>
		/// Folders can nest to any depth, so finding every Run means walking Folder recursively.
		/// </summary>
		[XmlElement("Folder")]
		public HistoryFolder_t[] Folder;

		[XmlElement("Run")]
		public Run_t[] Run;
	}

	[XmlType(Namespace = Tcx.Ns)]
	public class MultiSportFolder_t
	{
		[XmlElement("Folder")]
		public MultiSportFolder_t[] Folder;

		[XmlElement("MultiSportSession")]
		public MultiSportSession_t[] MultiSportSession;
	}

	[XmlType(Namespace = Tcx.Ns)]
	public class MultiSportSession_t
	{
		/// <summary>
		/// The first sport's run comes first; the NextSport runs follow in document order.
		/// </summary>
		public FirstSport_t FirstSport;

		[XmlElement("NextSport")]
		public NextSport_t[] NextSport;
	}

	[XmlType(Namespace = Tcx.Ns)]
	public class FirstSport_t
	{
		public Run_t Run;
	}

	[XmlType(Namespace = Tcx.Ns)]
	public class NextSport_t
	{
		public Run_t Run;
	}

	/// <summary>A recorded run: its laps and notes.</summary>
	[XmlType(Namespace = Tcx.Ns)]
	public class Run_t
	{
		[XmlElement("Lap")]
		public ActivityLap_t[] Lap;

		public string Notes;
	}

	/// <summary>A lap with its totals and recorded tracks.</summary>
	[XmlType(Namespace = Tcx.Ns)]
	public class ActivityLap_t
	{
		public double TotalTimeSeconds;

		public double DistanceMeters;

		/// <summary>
		/// Calories has no flag and reads as 0 when missing. A value outside 0 to 65535 does not
		/// fit a ushort.
		/// </summary>
		public ushort Calories;

		/// <summary>
		/// A byte holds 0 to 255 bpm. The flag is false when the element is missing.
		/// </summary>
		public byte AverageHeartRateBpm;
		[XmlIgnore]
		public bool AverageHeartRateBpmSpecified;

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
		/// <summary>
		/// Time has no flag, and Position stays null for a point recorded without a fix.
		/// </summary>
		public DateTime Time;

		public Position_t Position;

		/// <summary>
		/// Altitude and distance are used only where their flags are true; otherwise they read as
		/// 0.
		/// </summary>
		public double AltitudeMeters;
		[XmlIgnore]
		public bool AltitudeMetersSpecified;

		public double DistanceMeters;
		[XmlIgnore]
		public bool DistanceMetersSpecified;

		public byte HeartRateBpm;
		[XmlIgnore]
		public bool HeartRateBpmSpecified;

		public byte Cadence;
		[XmlIgnore]
		public bool CadenceSpecified;
	}

	[XmlType(Namespace = Tcx.Ns)]
	public class Position_t
	{
		public double LatitudeDegrees;

		public double LongitudeDegrees;
	}
}
