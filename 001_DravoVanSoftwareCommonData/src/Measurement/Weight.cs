using System;

namespace DravoVanSoftware.Common.Data.Measurement
{
	/// <summary>
	/// Body and equipment weight in kilograms or pounds.
	/// </summary>
	public class Weight
	{
		/// <summary>
		/// Weight units. Kilograms is another name for Kilogram.
		/// </summary>
		public enum Units
		{
			Kilogram,
			Pound,
			Kilograms = Kilogram
		}

		/// <summary>
		/// Kilograms in one pound (exact by definition).
		/// </summary>
		private const double KilogramsPerPound = 0.45359237;

		public static double Convert(double value, Units from, Units to)
		{
			if (from == to)
				return value;
			return from == Units.Pound ? value * KilogramsPerPound : value / KilogramsPerPound;
		}

		public static string LabelAbbr(Units units)
		{
			return units == Units.Pound ? "lb" : "kg";
		}

		/// <summary>
		/// Singular unit name with a capital, e.g. "Kilogram".
		/// </summary>
		public static string LabelCap(Units units)
		{
			return units == Units.Pound ? "Pound" : "Kilogram";
		}

		private static string LabelPlural(Units units)
		{
			return units == Units.Pound ? "pounds" : "kilograms";
		}

		/// <summary>
		/// The number with one decimal, without a unit.
		/// </summary>
		public static string ToString(double value, Units units)
		{
			return ToString(value, units, "");
		}

		/// <summary>
		/// Formats a value already in the given units ("N1u" gives "72.5 kg").
		/// </summary>
		public static string ToString(double value, Units units, string format)
		{
			return UnitText.Format(value, format, 1, LabelAbbr(units), LabelPlural(units));
		}

		/// <summary>
		/// Reads a typed weight and returns kilograms. A bare number is in the units passed in;
		/// "kg", "lb", "lbs" and the unit names select their unit. Empty text gives NaN; an
		/// unreadable number or unknown unit throws FormatException.
		/// </summary>
		public static double ParseWeightKilograms(string text, Units units)
		{
			if (text == null || text.Trim().Length == 0)
				return double.NaN;
			string number, unitText;
			UnitText.Split(text, out number, out unitText);
			switch (unitText)
			{
				case "":
					break;
				case "kg":
				case "kgs":
				case "kilogram":
				case "kilograms":
					units = Units.Kilogram;
					break;
				case "lb":
				case "lbs":
				case "pound":
				case "pounds":
					units = Units.Pound;
					break;
				default:
					throw new FormatException("Unknown weight unit '" + unitText + "'.");
			}
			return Convert(UnitText.ParseNumber(number), units, Units.Kilogram);
		}
	}
}
