using System;

namespace DravoVanSoftware.Common.Data.Measurement
{
	/// <summary>
	/// A distance in a given unit, and the conversions, labels, formatting and parsing of
	/// length units. Two lengths are equal when both value and unit match, so 1 km is not
	/// equal to 1000 m.
	/// </summary>
	public class Length
	{
		/// <summary>
		/// Length units. Feet is another name for Foot.
		/// </summary>
		public enum Units
		{
			Meter,
			Kilometer,
			Mile,
			Foot,
			Yard,
			Inch,
			Centimeter,
			Millimeter,
			NauticalMile,
			UsSurveyFoot,
			StatuteYard,
			Smoot,
			Feet = Foot
		}

		private readonly double value;
		private readonly Units valueUnits;

		public Length(double value, Units units)
		{
			this.value = value;
			this.valueUnits = units;
		}

		public double Value
		{
			get { return value; }
		}

		public Units ValueUnits
		{
			get { return valueUnits; }
		}

		public override bool Equals(object obj)
		{
			Length other = obj as Length;
			return other != null && other.value == value && other.valueUnits == valueUnits;
		}

		public override int GetHashCode()
		{
			return value.GetHashCode() ^ (int)valueUnits;
		}

		public static bool operator ==(Length a, Length b)
		{
			if (ReferenceEquals(a, b))
				return true;
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
				return false;
			return a.Equals(b);
		}

		public static bool operator !=(Length a, Length b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Metres in one of the given unit.
		/// </summary>
		private static double Meters(Units units)
		{
			switch (units)
			{
				case Units.Kilometer: return 1000;
				case Units.Mile: return 1609.344;
				case Units.Foot: return 0.3048;
				case Units.Yard: return 0.9144;
				case Units.Inch: return 0.0254;
				case Units.Centimeter: return 0.01;
				case Units.Millimeter: return 0.001;
				case Units.NauticalMile: return 1852;
				case Units.UsSurveyFoot: return 1200.0 / 3937.0;
				case Units.StatuteYard: return 0.9144;
				case Units.Smoot: return 1.7018;
				default: return 1;
			}
		}

		public static double Convert(double value, Units from, Units to)
		{
			if (from == to)
				return value;
			return value * Meters(from) / Meters(to);
		}

		/// <summary>
		/// The unit a distance in these units is counted in over longer spans, such as the
		/// distance of a pace or a speed: metric units give kilometres, imperial units miles.
		/// </summary>
		public static Units LargeUnits(Units units)
		{
			switch (units)
			{
				case Units.Mile:
				case Units.Foot:
				case Units.Yard:
				case Units.Inch:
				case Units.UsSurveyFoot:
				case Units.StatuteYard:
				case Units.Smoot:
					return Units.Mile;
				case Units.NauticalMile:
					return Units.NauticalMile;
				default:
					return Units.Kilometer;
			}
		}

		/// <summary>
		/// Decimals shown by default: two for the long units (km, mile, nautical mile), none for
		/// the others.
		/// </summary>
		public static int DefaultDecimalPrecision(Units units)
		{
			switch (units)
			{
				case Units.Kilometer:
				case Units.Mile:
				case Units.NauticalMile:
					return 2;
				default:
					return 0;
			}
		}

		public static string LabelAbbr(Units units)
		{
			switch (units)
			{
				case Units.Kilometer: return "km";
				case Units.Mile: return "mi";
				case Units.Foot: return "ft";
				case Units.Yard: return "yd";
				case Units.Inch: return "in";
				case Units.Centimeter: return "cm";
				case Units.Millimeter: return "mm";
				case Units.NauticalMile: return "nmi";
				case Units.UsSurveyFoot: return "ft (US)";
				case Units.StatuteYard: return "yd";
				case Units.Smoot: return "smoot";
				default: return "m";
			}
		}

		/// <summary>
		/// Singular unit name in lower case, e.g. "kilometer".
		/// </summary>
		public static string Label(Units units)
		{
			switch (units)
			{
				case Units.Kilometer: return "kilometer";
				case Units.Mile: return "mile";
				case Units.Foot: return "foot";
				case Units.Yard: return "yard";
				case Units.Inch: return "inch";
				case Units.Centimeter: return "centimeter";
				case Units.Millimeter: return "millimeter";
				case Units.NauticalMile: return "nautical mile";
				case Units.UsSurveyFoot: return "US survey foot";
				case Units.StatuteYard: return "statute yard";
				case Units.Smoot: return "smoot";
				default: return "meter";
			}
		}

		/// <summary>
		/// Singular unit name with a capital, e.g. "Kilometer".
		/// </summary>
		public static string LabelCap(Units units)
		{
			string label = Label(units);
			return label.Substring(0, 1).ToUpper() + label.Substring(1);
		}

		/// <summary>
		/// Plural unit name in lower case, e.g. "kilometers".
		/// </summary>
		public static string LabelPlural(Units units)
		{
			switch (units)
			{
				case Units.Foot: return "feet";
				case Units.Inch: return "inches";
				case Units.UsSurveyFoot: return "US survey feet";
				default: return Label(units) + "s";
			}
		}

		/// <summary>
		/// The number in the unit's default precision, without a unit.
		/// </summary>
		public static string ToString(double value, Units units)
		{
			return ToString(value, units, "");
		}

		/// <summary>
		/// Formats a value that is already in the given units; see the format rules of this
		/// library: "N2u" gives "12.35 km", "U" gives "12.35 kilometers" (singular for exactly 1).
		/// </summary>
		public static string ToString(double value, Units units, string format)
		{
			return UnitText.Format(value, format, DefaultDecimalPrecision(units), LabelAbbr(units),
				value == 1 ? Label(units) : LabelPlural(units));
		}

		/// <summary>
		/// Reads a typed distance and returns it in metres. A bare number is taken in the units
		/// passed in; a number followed by a unit word (abbreviation, singular or plural name,
		/// any case) is read in that unit, and units is set to it. Empty text gives NaN; an
		/// unreadable number or an unknown unit throws FormatException.
		/// </summary>
		public static double ParseDistanceMeters(string text, ref Units units)
		{
			if (text == null || text.Trim().Length == 0)
				return double.NaN;
			string number, unitText;
			UnitText.Split(text, out number, out unitText);
			Units valueUnits = units;
			if (unitText.Length > 0 && !TryParseUnits(unitText, out valueUnits))
				throw new FormatException("Unknown length unit '" + unitText + "'.");
			double value = UnitText.ParseNumber(number);
			units = valueUnits;
			return Convert(value, valueUnits, Units.Meter);
		}

		private static bool TryParseUnits(string unitText, out Units units)
		{
			foreach (Units candidate in Enum.GetValues(typeof(Units)))
			{
				if (unitText == LabelAbbr(candidate).ToLower() ||
					unitText == Label(candidate).ToLower() ||
					unitText == LabelPlural(candidate).ToLower())
				{
					units = candidate;
					return true;
				}
			}
			units = Units.Meter;
			return false;
		}
	}
}
