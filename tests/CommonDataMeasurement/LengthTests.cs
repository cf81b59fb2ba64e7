/*
 * Checks Length: converting between units, writing values as text with a unit, reading text back
 * into metres, equality, and picking a large unit for each measuring system. The invariant culture
 * base fixes "." as the decimal point and "," as the group separator.
 */
using System;
using DravoVanSoftware.Common.Data.Measurement;
using Xunit;

namespace DravoVanSoftware.Tests.CommonDataMeasurement
{
    public class LengthTests : InvariantCultureTest
    {
        /// <summary>
        /// Each row gives the metres in one unit. The test converts 1 unit to metres, converts
        /// back, and also converts to miles.
        /// </summary>
        [Theory]
        [InlineData(Length.Units.Kilometer, 1000)]
        [InlineData(Length.Units.Mile, 1609.344)]
        [InlineData(Length.Units.Foot, 0.3048)]
        [InlineData(Length.Units.Yard, 0.9144)]
        [InlineData(Length.Units.Inch, 0.0254)]
        [InlineData(Length.Units.Centimeter, 0.01)]
        [InlineData(Length.Units.Millimeter, 0.001)]
        [InlineData(Length.Units.NauticalMile, 1852)]
        public void ConvertUsesMetresPerUnitBothWays(Length.Units units, double meters)
        {
            Assert.Equal(meters, Length.Convert(1, units, Length.Units.Meter), 9);
            Assert.Equal(1, Length.Convert(meters, Length.Units.Meter, units), 9);
            Assert.Equal(meters / 1609.344, Length.Convert(1, units, Length.Units.Mile), 9);
        }

        [Fact]
        public void ToStringFormatTakesNumberFormatAndUnitLetter()
        {
            // "N2" sets the number format and the trailing "u" adds the short unit name.
            Assert.Equal("12.35 km", Length.ToString(12.345, Length.Units.Kilometer, "N2u"));
            // "U" gives the long unit name. Used alone, it keeps the unit's default of two
            // decimals for kilometres.
            Assert.Equal("12.35 kilometers", Length.ToString(12.345, Length.Units.Kilometer, "U"));
            // The long name is singular for a value of 1.
            Assert.Equal("1.00 mile", Length.ToString(1, Length.Units.Mile, "U"));
            // The default precision depends on the unit: feet get no decimals, and thousands are
            // grouped.
            Assert.Equal("1,235 ft", Length.ToString(1234.6, Length.Units.Foot, "u"));
            // With no format only the number is written.
            Assert.Equal("3.10", Length.ToString(3.1, Length.Units.Mile));
            Assert.Equal("125", Length.ToString(125.4, Length.Units.Meter, "N0"));
        }

        [Fact]
        public void ParseReadsBareNumbersInGivenUnitsAndSuffixesInTheirOwn()
        {
            Length.Units units = Length.Units.Mile;
            // A bare number is read in the units passed in, and those units are left as they are.
            Assert.Equal(3 * 1609.344, Length.ParseDistanceMeters("3", ref units), 6);
            Assert.Equal(Length.Units.Mile, units);

            // Surrounding spaces and the case of the suffix are ignored, and the unit found is
            // written back through ref.
            Assert.Equal(5500, Length.ParseDistanceMeters(" 5.5 KM ", ref units), 6);
            Assert.Equal(Length.Units.Kilometer, units);

            // A plural unit name and a group separator are accepted too.
            Assert.Equal(30.48, Length.ParseDistanceMeters("100 feet", ref units), 6);
            Assert.Equal(Length.Units.Foot, units);

            Assert.Equal(1500, Length.ParseDistanceMeters("1,500m", ref units), 6);
            Assert.Equal(Length.Units.Meter, units);
        }

        [Fact]
        public void ParseGivesNaNForEmptyAndThrowsForBadText()
        {
            Length.Units units = Length.Units.Kilometer;
            // Blank text gives NaN rather than an exception.
            Assert.True(double.IsNaN(Length.ParseDistanceMeters("  ", ref units)));
            // An unknown unit, or a unit with no number, throws FormatException and leaves the ref
            // units unchanged.
            Assert.Throws<FormatException>(() => Length.ParseDistanceMeters("5 parsecs", ref units));
            Assert.Throws<FormatException>(() => Length.ParseDistanceMeters("km", ref units));
            Assert.Equal(Length.Units.Kilometer, units);
        }

        [Theory]
        [InlineData(Length.Units.Kilometer, "N2u")]
        [InlineData(Length.Units.Mile, "U")]
        [InlineData(Length.Units.Yard, "u")]
        [InlineData(Length.Units.NauticalMile, "N3U")]
        public void FormattedTextParsesBackToTheSameDistance(Length.Units units, string format)
        {
            // The distance is converted to the row's units, written with the format, then parsed
            // back. Each format shows a unit, so the parsed units must match.
            double meters = 4321.0;
            string text = Length.ToString(Length.Convert(meters, Length.Units.Meter, units), units, format);
            Length.Units parsedUnits = Length.Units.Meter;
            double parsed = Length.ParseDistanceMeters(text, ref parsedUnits);
            Assert.Equal(units, parsedUnits);
            // Accurate to half of the last shown digit.
            int decimals = format.StartsWith("N") ? format[1] - '0' : Length.DefaultDecimalPrecision(units);
            // The error allowed is half the last shown digit. For example, "N2u" writes 4.32 km;
            // reading it back gives 4320 m, which is 0.001 km off and within 0.005.
            Assert.InRange(Math.Abs(Length.Convert(parsed - meters, Length.Units.Meter, units)), 0, 0.5 * Math.Pow(10, -decimals));
        }

        [Fact]
        public void LengthsAreEqualOnlyWithSameValueAndUnits()
        {
            Assert.True(new Length(1, Length.Units.Kilometer) == new Length(1, Length.Units.Kilometer));
            // Equality compares the value and the units, not the length in metres, so 1 km is not
            // equal to 1000 m.
            Assert.True(new Length(1, Length.Units.Kilometer) != new Length(1000, Length.Units.Meter));
            // Feet and Foot count as the same units.
            Assert.True(new Length(1, Length.Units.Feet) == new Length(1, Length.Units.Foot));
            // Comparing with null gives false and does not throw.
            Assert.False(new Length(1, Length.Units.Mile) == null);
        }

        [Fact]
        public void LargeUnitsFollowTheMeasurementSystem()
        {
            // Metric units map to kilometres, feet and yards to miles, and nautical miles stay as
            // they are.
            Assert.Equal(Length.Units.Kilometer, Length.LargeUnits(Length.Units.Meter));
            Assert.Equal(Length.Units.Kilometer, Length.LargeUnits(Length.Units.Centimeter));
            Assert.Equal(Length.Units.Mile, Length.LargeUnits(Length.Units.Foot));
            Assert.Equal(Length.Units.Mile, Length.LargeUnits(Length.Units.Yard));
            Assert.Equal(Length.Units.NauticalMile, Length.LargeUnits(Length.Units.NauticalMile));
        }
    }
}
