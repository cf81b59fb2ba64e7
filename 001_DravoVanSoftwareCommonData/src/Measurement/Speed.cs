using System;

namespace DravoVanSoftware.Common.Data.Measurement
{
	/// <summary>
	/// Speed (distance per hour) and pace (time per distance), both over a reference distance
	/// such as 1 km or 1 mile.
	/// </summary>
	public class Speed
	{
		/// <summary>
		/// Whether a rate shows as a speed or a pace. PerHour, MilesPerHour and MetersPerSecond
		/// are other names for Speed; PerKilometer and Minutes for Pace. The distance unit comes
		/// from the reference Length, not from this value.
		/// </summary>
		public enum Units
		{
			Speed,
			Pace,
			PerHour = Speed,
			MilesPerHour = Speed,
			MetersPerSecond = Speed,
			PerKilometer = Pace,
			Minutes = Pace
		}

		/// <summary>
		/// Short label such as "km/h", "mph", "min/km" or "min/5 km".
		/// </summary>
		public static string Label(Units units, Length distance)
		{
			return Label(units, distance, false);
		}

		/// <summary>
		/// Label of a speed or pace over the given distance; fullNames spells the units out
		/// ("kilometers per hour", "minutes per kilometer").
		/// </summary>
		public static string Label(Units units, Length distance, bool fullNames)
		{
			string distanceText;
			if (distance.Value == 1)
				distanceText = fullNames ? Length.Label(distance.ValueUnits) : Length.LabelAbbr(distance.ValueUnits);
			else
				distanceText = distance.Value.ToString() + " " +
					(fullNames ? Length.LabelPlural(distance.ValueUnits) : Length.LabelAbbr(distance.ValueUnits));

			if (units == Units.Pace)
				return fullNames ? "minutes per " + distanceText : "min/" + distanceText;
			if (fullNames)
				return (distance.Value == 1 ? Length.LabelPlural(distance.ValueUnits) : distanceText) + " per hour";
			if (distance.Value == 1 && distance.ValueUnits == Length.Units.Mile)
				return "mph";
			return distanceText + "/h";
		}

		/// <summary>
		/// The rate of covering distanceMeters in duration, as a speed or a pace over the
		/// reference distance; format is passed on to ToSpeedString or ToPaceString.
		/// </summary>
		public static string ToString(double distanceMeters, TimeSpan duration, Units units, Length distance, string format)
		{
			if (units == Units.Pace)
				return ToPaceString(distanceMeters, duration, distance, format);
			return ToSpeedString(distanceMeters, duration, distance, format);
		}

		/// <summary>
		/// Reference distances per hour, as a number in format ("" gives two decimals). No time,
		/// or a value that is not finite, gives an empty string.
		/// </summary>
		public static string ToSpeedString(double distanceMeters, TimeSpan duration, Length distance, string format)
		{
			if (duration.Ticks <= 0 || distance.Value == 0)
				return "";
			double distances = Length.Convert(distanceMeters, Length.Units.Meter, distance.ValueUnits) / distance.Value;
			double speed = distances / duration.TotalHours;
			if (double.IsNaN(speed) || double.IsInfinity(speed))
				return "";
			return speed.ToString(string.IsNullOrEmpty(format) ? "N2" : format);
		}

		/// <summary>
		/// Time per reference distance as clock text in the Time format ("" gives m:ss, or
		/// h:mm:ss from one hour). No distance gives an empty string.
		/// </summary>
		public static string ToPaceString(double distanceMeters, TimeSpan duration, Length distance, string format)
		{
			double distances = Length.Convert(distanceMeters, Length.Units.Meter, distance.ValueUnits) / distance.Value;
			if (!(distances > 0) || double.IsInfinity(distances))
				return "";
			double seconds = duration.TotalSeconds / distances;
			if (double.IsNaN(seconds) || Math.Abs(seconds) >= TimeSpan.MaxValue.TotalSeconds / 2)
				return "";
			return Time.ToString(TimeSpan.FromTicks((long)Math.Round(seconds * TimeSpan.TicksPerSecond)), format);
		}
	}
}
