using System;

namespace DravoVanSoftware.Common.Data.Measurement
{
	/// <summary>
	/// Temperatures in degrees Celsius or Fahrenheit.
	/// </summary>
	public class Temperature
	{
		/// <summary>
		/// Temperature units. Celcius is another spelling of Celsius.
		/// </summary>
		public enum Units
		{
			Celsius,
			Fahrenheit,
			Celcius = Celsius
		}

		public static double Convert(double value, Units from, Units to)
		{
			if (from == to)
				return value;
			return from == Units.Celsius ? value * 9 / 5 + 32 : (value - 32) * 5 / 9;
		}

		/// <summary>
		/// Unit symbol, "°C" or "°F".
		/// </summary>
		public static string Label(Units units)
		{
			return units == Units.Fahrenheit ? "°F" : "°C";
		}

		/// <summary>
		/// Formats a value already in the given units; "u" or "U" append the symbol, and an
		/// empty number format gives one decimal ("u" gives "21.5 °C").
		/// </summary>
		public static string ToString(double value, Units units, string format)
		{
			return UnitText.Format(value, format, 1, Label(units), Label(units));
		}

		/// <summary>
		/// Reads a typed temperature and returns degrees Celsius. A bare number is in the units
		/// passed in; a trailing "C", "°C", "F" or "°F" selects the unit. Empty text gives NaN;
		/// an unreadable number or unknown unit throws FormatException.
		/// </summary>
		public static float ParseTemperatureCelsiusText(string text, Units units)
		{
			if (text == null || text.Trim().Length == 0)
				return float.NaN;
			string number, unitText;
			UnitText.Split(text, out number, out unitText);
			switch (unitText.TrimStart('°', ' '))
			{
				case "":
					break;
				case "c":
				case "celsius":
					units = Units.Celsius;
					break;
				case "f":
				case "fahrenheit":
					units = Units.Fahrenheit;
					break;
				default:
					throw new FormatException("Unknown temperature unit '" + unitText + "'.");
			}
			return (float)Convert(UnitText.ParseNumber(number), units, Units.Celsius);
		}
	}
}
