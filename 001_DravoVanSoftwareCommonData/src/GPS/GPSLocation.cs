using System;
using System.Globalization;

namespace DravoVanSoftware.Common.Data.GPS
{
	/// <inheritdoc cref="IGPSLocation"/>
	public class GPSLocation : IGPSLocation
	{
		/// <summary>
		/// How locations are shown. The short names are the same units under the names the map
		/// layers use.
		/// </summary>
		public enum Units
		{
			DecimalDegrees,
			DegreesDecimalMinutes,
			DegreesMinutesSeconds,
			/// <summary>Degrees, minutes and seconds with decimal seconds.</summary>
			DDMMSSsss,
			UTM,
			Mgrs,
			DDMMmmm = DegreesDecimalMinutes,
			DDMMSS = DegreesMinutesSeconds,
			Utm = UTM
		}

		private float latitudeDegrees;
		private float longitudeDegrees;

		public GPSLocation(float latitudeDegrees, float longitudeDegrees)
		{
			this.latitudeDegrees = latitudeDegrees;
			this.longitudeDegrees = longitudeDegrees;
		}

		public float LatitudeDegrees
		{
			get { return latitudeDegrees; }
		}

		public float LongitudeDegrees
		{
			get { return longitudeDegrees; }
		}

		/// <summary>
		/// "latitude, longitude" in the given format. "+n" writes signed decimal degrees with n
		/// decimals (for example "+3" gives "+47.123, -8.457"). "mn" writes hemisphere, degrees,
		/// minutes and seconds rounded to 10^n seconds ("m0" whole seconds, "m-1" tenths).
		/// </summary>
		public static string ToString(IGPSLocation location, string format)
		{
			if (location == null)
				return "";
			int precision = 0;
			if (format != null && format.Length > 1)
				int.TryParse(format.Substring(1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out precision);
			if (format != null && format.StartsWith("m"))
			{
				return (location.LatitudeDegrees < 0 ? "S " : "N ") + AbsoluteDegreeToString(location.LatitudeDegrees, true, -precision) + ", " +
					(location.LongitudeDegrees < 0 ? "W " : "E ") + AbsoluteDegreeToString(location.LongitudeDegrees, true, -precision);
			}
			string number = "+0." + new string('0', Math.Max(0, precision)) + ";-0." + new string('0', Math.Max(0, precision));
			return location.LatitudeDegrees.ToString(number, CultureInfo.InvariantCulture) + ", " +
				location.LongitudeDegrees.ToString(number, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Degrees as text. With minutesSeconds the absolute value is written as degrees, minutes
		/// and seconds and the precision picks the last part: -2 degrees only ("47°"), -1 up to
		/// minutes ("47°07'"), 0 whole seconds ("47°07'24\"") and above 0 that many decimals of
		/// a second. Otherwise the value is written in decimal with that many decimals.
		/// </summary>
		public static string AbsoluteDegreeToString(float degrees, bool minutesSeconds, int precision)
		{
			if (!minutesSeconds)
				return degrees.ToString("F" + Math.Max(0, precision), CultureInfo.InvariantCulture);
			double value = Math.Abs((double)degrees);
			if (precision <= -2)
				return Math.Round(value).ToString("0", CultureInfo.InvariantCulture) + "°";
			if (precision == -1)
			{
				long totalMinutes = (long)Math.Round(value * 60);
				return (totalMinutes / 60).ToString(CultureInfo.InvariantCulture) + "°" + (totalMinutes % 60).ToString("00", CultureInfo.InvariantCulture) + "'";
			}
			double scale = Math.Pow(10, precision);
			double totalSeconds = Math.Round(value * 3600 * scale) / scale;
			long whole = (long)Math.Floor(totalSeconds);
			double seconds = totalSeconds - whole + whole % 60;
			string secondsFormat = precision > 0 ? "00." + new string('0', precision) : "00";
			return (whole / 3600).ToString(CultureInfo.InvariantCulture) + "°" + (whole / 60 % 60).ToString("00", CultureInfo.InvariantCulture) + "'" +
				seconds.ToString(secondsFormat, CultureInfo.InvariantCulture) + "\"";
		}
	}
}
