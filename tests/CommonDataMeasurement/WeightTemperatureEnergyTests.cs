/*
 * Checks converting, formatting and parsing for Weight, Temperature and Energy. Each parse method
 * returns one fixed unit (kilograms, Celsius or kilocalories), whatever unit it is given. The unit
 * argument is used only for bare numbers; a unit written in the text overrides it, and empty text
 * gives NaN.
 */
using System;
using DravoVanSoftware.Common.Data.Measurement;
using Xunit;

namespace DravoVanSoftware.Tests.CommonDataMeasurement
{
    public class WeightTemperatureEnergyTests : InvariantCultureTest
    {
        [Fact]
        public void WeightConvertsPoundsAndKilograms()
        {
            // A pound is exactly 0.45359237 kg, so 70 kg is 70 / 0.45359237 ≈ 154.3236 lb.
            Assert.Equal(0.45359237, Weight.Convert(1, Weight.Units.Pound, Weight.Units.Kilogram), 12);
            Assert.Equal(154.3236, Weight.Convert(70, Weight.Units.Kilograms, Weight.Units.Pound), 4);
        }

        [Fact]
        public void WeightTextRoundTripsInBothUnits()
        {
            // "u" writes one decimal and the short unit: 72.46 becomes 72.5 kg.
            Assert.Equal("72.5 kg", Weight.ToString(72.46, Weight.Units.Kilogram, "u"));
            Assert.Equal(72.5, Weight.ParseWeightKilograms("72.5", Weight.Units.Kilogram), 9);
            // Written with six decimals, the pound value parses back to 72.5 kg within 5 decimal
            // places.
            Assert.Equal(72.5, Weight.ParseWeightKilograms(Weight.ToString(Weight.Convert(72.5, Weight.Units.Kilogram, Weight.Units.Pound), Weight.Units.Pound, "N6u"), Weight.Units.Kilogram), 5);
            // "lbs" in the text overrides the kilogram default: 100 × 0.45359237.
            Assert.Equal(45.359237, Weight.ParseWeightKilograms("100 lbs", Weight.Units.Kilogram), 9);
            Assert.True(double.IsNaN(Weight.ParseWeightKilograms("", Weight.Units.Pound)));
            // An unknown unit throws FormatException.
            Assert.Throws<FormatException>(() => Weight.ParseWeightKilograms("5 st", Weight.Units.Pound));
        }

        [Fact]
        public void TemperatureConvertsCelsiusAndFahrenheit()
        {
            // F = C × 9 / 5 + 32, so 100 °C is 212 °F. -40 is the same on both scales, and both
            // spellings of Celsius are accepted.
            Assert.Equal(212, Temperature.Convert(100, Temperature.Units.Celsius, Temperature.Units.Fahrenheit), 9);
            Assert.Equal(-40, Temperature.Convert(-40, Temperature.Units.Fahrenheit, Temperature.Units.Celcius), 9);
            Assert.Equal(20, Temperature.Convert(68, Temperature.Units.Fahrenheit, Temperature.Units.Celsius), 9);
        }

        [Fact]
        public void TemperatureTextParsesToCelsius()
        {
            Assert.Equal("21.5 °F", Temperature.ToString(21.46, Temperature.Units.Fahrenheit, "u"));
            // A bare 68 is read in the given Fahrenheit units: (68 − 32) × 5 / 9 = 20.
            Assert.Equal(20f, Temperature.ParseTemperatureCelsiusText("68", Temperature.Units.Fahrenheit), 4);
            Assert.Equal(20f, Temperature.ParseTemperatureCelsiusText("68 °F", Temperature.Units.Celsius), 4);
            // A unit letter right after the number, with no space, overrides the given units.
            Assert.Equal(-5f, Temperature.ParseTemperatureCelsiusText("-5C", Temperature.Units.Fahrenheit), 4);
            // Celsius text written by ToString parses back to the same value.
            Assert.Equal(20f, Temperature.ParseTemperatureCelsiusText(Temperature.ToString(20, Temperature.Units.Celsius, "u"), Temperature.Units.Fahrenheit), 4);
            Assert.True(float.IsNaN(Temperature.ParseTemperatureCelsiusText(" ", Temperature.Units.Celsius)));
        }

        [Fact]
        public void EnergyConvertsKilocaloriesAndKilojoules()
        {
            // Calorie(s) and Kilocalories convert alike, as do Joule(s) and Kilojoules: one of the
            // first is 4.184 of the second.
            Assert.Equal(4.184, Energy.Convert(1, Energy.Units.Calories, Energy.Units.Kilojoules), 9);
            Assert.Equal(4.184, Energy.Convert(1, Energy.Units.Kilocalories, Energy.Units.Joule), 9);
            Assert.Equal(100, Energy.Convert(418.4, Energy.Units.Joules, Energy.Units.Calorie), 9);
        }

        [Fact]
        public void EnergyTextParsesToKilocalories()
        {
            // Text in kilojoules gives kilocalories: 418.4 / 4.184 = 100. A written "kJ" or "kcal"
            // overrides the given units.
            Assert.Equal(100, Energy.ParseEnergyKilocalories("418.4", Energy.Units.Kilojoules), 9);
            Assert.Equal(100, Energy.ParseEnergyKilocalories("418.4 kJ", Energy.Units.Calories), 9);
            Assert.Equal(250, Energy.ParseEnergyKilocalories("250 kcal", Energy.Units.Kilojoules), 9);
            // A group separator is accepted in the number.
            Assert.Equal(1200, Energy.ParseEnergyKilocalories("1,200", Energy.Units.Calories), 9);
            Assert.True(double.IsNaN(Energy.ParseEnergyKilocalories("", Energy.Units.Calories)));
        }
    }
}
