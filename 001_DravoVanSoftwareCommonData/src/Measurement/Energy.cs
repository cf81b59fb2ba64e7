using System;

namespace DravoVanSoftware.Common.Data.Measurement
{
	/// <summary>
	/// Energy in kilocalories (food calories) or kilojoules.
	/// </summary>
	public class Energy
	{
		/// <summary>
		/// Energy units. Calorie, Calories and Kilocalories all name the kilocalorie; Joule,
		/// Joules, Kilojoule, KiloJoule and Kilojoules all name the kilojoule.
		/// </summary>
		public enum Units
		{
			Calories,
			Kilojoules,
			Calorie = Calories,
			Kilocalories = Calories,
			Joule = Kilojoules,
			Joules = Kilojoules,
			Kilojoule = Kilojoules,
			KiloJoule = Kilojoules
		}

		/// <summary>
		/// Kilojoules in one kilocalorie (thermochemical calorie).
		/// </summary>
		private const double KilojoulesPerKilocalorie = 4.184;

		public static double Convert(double value, Units from, Units to)
		{
			if (from == to)
				return value;
			return from == Units.Calories ? value * KilojoulesPerKilocalorie : value / KilojoulesPerKilocalorie;
		}

		/// <summary>
		/// Unit symbol, "kcal" or "kJ".
		/// </summary>
		public static string Label(Units units)
		{
			return units == Units.Kilojoules ? "kJ" : "kcal";
		}

		/// <summary>
		/// Reads typed energy and returns kilocalories. A bare number is in the units passed
		/// in; "kcal", "cal", "calories", "kj" or "kilojoules" select the unit. Empty text gives
		/// NaN; an unreadable number or unknown unit throws FormatException.
		/// </summary>
		public static double ParseEnergyKilocalories(string text, Units units)
		{
			if (text == null || text.Trim().Length == 0)
				return double.NaN;
			string number, unitText;
			UnitText.Split(text, out number, out unitText);
			switch (unitText)
			{
				case "":
					break;
				case "kcal":
				case "cal":
				case "calorie":
				case "calories":
				case "kilocalorie":
				case "kilocalories":
					units = Units.Calories;
					break;
				case "kj":
				case "kilojoule":
				case "kilojoules":
					units = Units.Kilojoules;
					break;
				default:
					throw new FormatException("Unknown energy unit '" + unitText + "'.");
			}
			return Convert(UnitText.ParseNumber(number), units, Units.Calories);
		}
	}
}
