using System;
using System.Globalization;
using System.Text;

namespace DravoVanSoftware.Common.Data.Measurement
{
	/// <summary>
	/// Durations as clock text (h:mm:ss), times of day, and time unit labels.
	/// </summary>
	public class Time
	{
		/// <summary>
		/// Parts of the day in clock order, from Night to Evening; Any matches every time.
		/// Noon is another name for Day, the midday part.
		/// </summary>
		public enum TimeOfDay
		{
			Unspecified = -2,
			Any = -1,
			Night = 0,
			WakeTime = 1,
			Morning = 2,
			Day = 3,
			Afternoon = 4,
			Evening = 5,
			Noon = Day
		}

		/// <summary>
		/// Units a duration is given in. Automatic is the clock form, counted in hours.
		/// </summary>
		public enum TimeRange
		{
			Automatic,
			Milliseconds,
			Hours
		}

		/// <summary>
		/// The part of the day a clock time falls in: Night 22:00-04:59, WakeTime 05:00-07:59,
		/// Morning 08:00-10:59, Day 11:00-13:59, Afternoon 14:00-17:59, Evening 18:00-21:59.
		/// </summary>
		public static TimeOfDay FromDateTime(DateTime time)
		{
			int hour = time.Hour;
			if (hour < 5 || hour >= 22)
				return TimeOfDay.Night;
			if (hour < 8)
				return TimeOfDay.WakeTime;
			if (hour < 11)
				return TimeOfDay.Morning;
			if (hour < 14)
				return TimeOfDay.Day;
			if (hour < 18)
				return TimeOfDay.Afternoon;
			return TimeOfDay.Evening;
		}

		public static string ToString(TimeOfDay timeOfDay)
		{
			switch (timeOfDay)
			{
				case TimeOfDay.Night: return "Night";
				case TimeOfDay.WakeTime: return "Early morning";
				case TimeOfDay.Morning: return "Morning";
				case TimeOfDay.Day: return "Midday";
				case TimeOfDay.Afternoon: return "Afternoon";
				case TimeOfDay.Evening: return "Evening";
				default: return "Any";
			}
		}

		public static string LabelAbbr(TimeRange range)
		{
			switch (range)
			{
				case TimeRange.Milliseconds: return "ms";
				default: return "h";
			}
		}

		public static string LabelPlural(TimeRange range)
		{
			switch (range)
			{
				case TimeRange.Milliseconds: return "milliseconds";
				default: return "hours";
			}
		}

		/// <summary>
		/// Clock text with hours only when there is a whole hour: 45:10, 1:05:10.
		/// </summary>
		public static string ToString(TimeSpan time)
		{
			return ToString(time, "");
		}

		/// <summary>
		/// Clock text in a format of ':'-separated groups with an optional '.' fraction, e.g.
		/// "0:00:00", "0:00.00". With three groups the value is h:m:s, with two m:s (minutes may
		/// pass 59), with one s. The zeros in the first shown group are its least digits, and a
		/// first group with no zeros (":0:00") is left out while it is 0; later groups always have
		/// two digits. The fraction has as many digits as the format has after the '.', and the
		/// value is rounded to them. An empty format means ":0:00". Negative values get a '-'.
		/// </summary>
		public static string ToString(TimeSpan time, string format)
		{
			if (string.IsNullOrEmpty(format))
				format = ":0:00";
			string groupsFormat = format;
			int fractionDigits = 0;
			int dot = format.IndexOf('.');
			if (dot >= 0)
			{
				groupsFormat = format.Substring(0, dot);
				fractionDigits = format.Length - dot - 1;
			}
			string[] groups = groupsFormat.Split(':');
			if (groups.Length > 3)
				throw new FormatException("Time format '" + format + "' has more than three groups.");

			// Rounding on the whole value in units of the last fraction digit keeps carries
			// right: 59.996 s with two digits gives 1:00.00.
			long scale = 1;
			for (int i = 0; i < fractionDigits; i++)
				scale *= 10;
			long totalUnits = (long)Math.Round(Math.Abs(time.Ticks) * (double)scale / TimeSpan.TicksPerSecond, MidpointRounding.AwayFromZero);
			long fraction = totalUnits % scale;
			long totalSeconds = totalUnits / scale;

			long[] values = new long[groups.Length];
			if (groups.Length == 3)
			{
				values[0] = totalSeconds / 3600;
				values[1] = (totalSeconds / 60) % 60;
				values[2] = totalSeconds % 60;
			}
			else if (groups.Length == 2)
			{
				values[0] = totalSeconds / 60;
				values[1] = totalSeconds % 60;
			}
			else
				values[0] = totalSeconds;

			StringBuilder text = new StringBuilder();
			if (time.Ticks < 0 && totalUnits != 0)
				text.Append('-');
			bool first = true;
			for (int i = 0; i < groups.Length; i++)
			{
				int digits = groups[i].Length;
				if (first)
				{
					// An optional leading group is dropped while it is 0, unless it is the last.
					if (digits == 0 && values[i] == 0 && i < groups.Length - 1)
						continue;
					text.Append(values[i].ToString(new string('0', Math.Max(1, digits)), CultureInfo.InvariantCulture));
					first = false;
				}
				else
				{
					text.Append(':');
					text.Append(values[i].ToString(new string('0', Math.Max(2, digits)), CultureInfo.InvariantCulture));
				}
			}
			if (fractionDigits > 0)
			{
				text.Append('.');
				text.Append(fraction.ToString(new string('0', fractionDigits), CultureInfo.InvariantCulture));
			}
			return text.ToString();
		}

		/// <summary>
		/// Reads clock text: seconds, m:ss or h:mm:ss, counted from the right, with an optional
		/// fraction of a second and a leading '-'. Empty text gives zero. When positiveOnly is
		/// set a negative value throws FormatException, as does unreadable text.
		/// </summary>
		public static TimeSpan ParseTimeSpan(string text, bool positiveOnly)
		{
			string trimmed = (text ?? "").Trim();
			if (trimmed.Length == 0)
				return TimeSpan.Zero;
			bool negative = false;
			if (trimmed.StartsWith("-", StringComparison.Ordinal))
			{
				negative = true;
				trimmed = trimmed.Substring(1).Trim();
			}
			string[] groups = trimmed.Split(':');
			if (groups.Length > 3)
				throw new FormatException("Too many ':' groups in '" + text + "'.");
			double seconds = 0;
			for (int i = 0; i < groups.Length; i++)
			{
				string group = groups[i].Trim();
				double value;
				if (i == groups.Length - 1)
				{
					// Only the seconds may carry a fraction, with '.' or the culture's separator.
					group = group.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");
					value = double.Parse(group, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
				}
				else
					value = long.Parse(group, NumberStyles.None, CultureInfo.InvariantCulture);
				seconds = seconds * 60 + value;
			}
			if (negative && seconds != 0)
			{
				if (positiveOnly)
					throw new FormatException("A negative time is not allowed here.");
				seconds = -seconds;
			}
			return TimeSpan.FromTicks((long)Math.Round(seconds * TimeSpan.TicksPerSecond));
		}
	}
}
