using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace DravoVanSoftware.SportTracks.Xml.Garmin.v1
{
	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.42")]
	[XmlType(Namespace = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v1")]
	public enum CoursePointType_t
	{
		Generic,
		Summit,
		Valley,
		Water,
		Food,
		Danger,
		Left,
		Right,
		Straight,
		[XmlEnum("First Aid")]
		FirstAid,
		[XmlEnum("4th Category")]
		Item4thCategory,
		[XmlEnum("3rd Category")]
		Item3rdCategory,
		[XmlEnum("2nd Category")]
		Item2ndCategory,
		[XmlEnum("1st Category")]
		Item1stCategory,
		[XmlEnum("Hors Category")]
		HorsCategory,
		Sprint,
	}

	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.42")]
	[XmlType(Namespace = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v1")]
	public enum Intensity_t
	{
		Active,
		Resting,
	}

	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.42")]
	[XmlType(Namespace = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v1")]
	public enum SensorState_t
	{
		Present,
		Absent,
	}

	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.42")]
	[XmlType(Namespace = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v1")]
	public enum SpeedType_t
	{
		Pace,
		Speed,
	}

	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.42")]
	[XmlType(Namespace = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v1")]
	public enum Sport_t
	{
		Running,
		Biking,
		Other,
	}

	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.42")]
	[XmlType(Namespace = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v1")]
	public enum TrainingType_t
	{
		Workout,
		Course,
	}

	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.42")]
	[XmlType(Namespace = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v1")]
	public enum TriggerMethod_t
	{
		Manual,
		Distance,
		Location,
		Time,
		HeartRate,
	}
}
