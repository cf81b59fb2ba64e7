using System;
using System.Globalization;

namespace DravoVanSoftware.Common.Data.Measurement
{
	/// <summary>
	/// Number formatting and parsing shared by the measurement classes. A format is a .NET number
	/// format followed by an optional unit letter: "u" appends the unit's abbreviation, "U" its
	/// full name, so "N2u" gives "12.35 km". An empty number format takes the unit's default
	/// precision.
	/// </summary>
	internal static class UnitText
	{
		public static string Format(double value, string format, int defaultDecimals, string abbreviation, string fullName)
		{
			string numberFormat = format ?? "";
			string suffix = "";
			if (numberFormat.EndsWith("u", StringComparison.Ordinal))
			{
				numberFormat = numberFormat.Substring(0, numberFormat.Length - 1);
				suffix = " " + abbreviation;
			}
			else if (numberFormat.EndsWith("U", StringComparison.Ordinal))
			{
				numberFormat = numberFormat.Substring(0, numberFormat.Length - 1);
				suffix = " " + fullName;
			}
			if (numberFormat.Length == 0)
				numberFormat = "N" + defaultDecimals.ToString(CultureInfo.InvariantCulture);
			return value.ToString(numberFormat, CultureInfo.CurrentCulture) + suffix;
		}

		/// <summary>
		/// Splits typed text after its last digit into the number and a unit word, lower case
		/// and without surrounding blanks or dots: "5.5 Km." gives "5.5" and "km". Text with no
		/// digit throws FormatException.
		/// </summary>
		public static void Split(string text, out string number, out string unit)
		{
			string trimmed = text.Trim();
			int lastDigit = trimmed.LastIndexOfAny("0123456789".ToCharArray());
			if (lastDigit < 0)
				throw new FormatException("No number in '" + text + "'.");
			number = trimmed.Substring(0, lastDigit + 1);
			unit = trimmed.Substring(lastDigit + 1).Trim(' ', '.', '\t').ToLower(CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Reads a number in the current culture; group separators are allowed.
		/// </summary>
		public static double ParseNumber(string number)
		{
			return double.Parse(number, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture);
		}
	}
}
