namespace DravoVanSoftware.SportTracks.Xml.Bryton {
	using System;
	using System.Xml.Serialization;

	// Classes of the device's .bdx file read by FileImporter_BDX: a GPX 1.1 document whose track is
	// one list of segments and whose extensions hold the sensor log (ssrlog) and the laps.

	/// <summary>Root of a .bdx file.</summary>
	[XmlType(Namespace = Bdx.Ns)]
	[XmlRoot("gpx", Namespace = Bdx.Ns, IsNullable = false)]
	public class gpxType {
		[XmlArrayItem("trkseg", IsNullable = false)]
		public trksegType[] trk;

		public gpxextendedType extensions;
	}

	internal static class Bdx {
		public const string Ns = "http://www.topografix.com/GPX/1/1";
	}

	[XmlType(Namespace = Bdx.Ns)]
	public class trksegType {
		[XmlElement("trkpt")]
		public wptType[] trkpt;
	}

	/// <summary>A track point.</summary>
	[XmlType(Namespace = Bdx.Ns)]
	public class wptType {
		public decimal ele;
		[XmlIgnore]
		public bool eleSpecified;

		public DateTime time;
		[XmlIgnore]
		public bool timeSpecified;

		[XmlAttribute]
		public decimal lat;

		[XmlAttribute]
		public decimal lon;
	}

	/// <summary>The sensor log, in segments of timed points, and the laps.</summary>
	[XmlType(Namespace = Bdx.Ns)]
	public class gpxextendedType {
		[XmlArrayItem("logseg", IsNullable = false)]
		[XmlArrayItem("logpt", IsNullable = false, NestingLevel = 1)]
		public logptType[][] ssrlog;

		public lapsType laps;
	}

	/// <summary>One sensor sample: heart rate, cadence and power as text.</summary>
	[XmlType(Namespace = Bdx.Ns)]
	public class logptType {
		public string hrm;

		public string cad;

		public string pwr;

		[XmlAttribute]
		public DateTime time;
	}

	/// <summary>The activity summary and its laps.</summary>
	[XmlType(Namespace = Bdx.Ns)]
	public class lapsType {
		public lapType summary;

		[XmlElement("lap")]
		public lapType[] lap;
	}

	/// <summary>A lap (or the summary): start, distance and time as text, climb and calories.</summary>
	[XmlType(Namespace = Bdx.Ns)]
	public class lapType {
		public DateTime start;
		[XmlIgnore]
		public bool startSpecified;

		public string distance;

		public string rtime;

		public double altgain;
		[XmlIgnore]
		public bool altgainSpecified;

		public double altloss;
		[XmlIgnore]
		public bool altlossSpecified;

		public double calorie;
		[XmlIgnore]
		public bool calorieSpecified;
	}
}
