/*
 * Checks how Speed writes a rate as text. Speed is given as reference distances per hour and pace
 * as time per reference distance, and the reference can be a multiple such as 5 km. Labels name
 * the rate with its distance. The invariant culture base keeps "." as the decimal point.
 */
using System;
using DravoVanSoftware.Common.Data.Measurement;
using Xunit;

namespace DravoVanSoftware.Tests.CommonDataMeasurement
{
    public class SpeedTests : InvariantCultureTest
    {
        private static readonly Length Kilometer = new Length(1, Length.Units.Kilometer);
        private static readonly Length Mile = new Length(1, Length.Units.Mile);

        [Fact]
        public void SpeedIsReferenceDistancesPerHour()
        {
            TimeSpan fiftyMinutes = TimeSpan.FromMinutes(50);
            // 10 km in 50 minutes is 10 / (50 / 60) = 12 km per hour.
            Assert.Equal("12.00", Speed.ToString(10000, fiftyMinutes, Speed.Units.Speed, Kilometer, ""));
            // 10000 m is 6.2137 miles, and 6.2137 / 0.8333 h ≈ 7.456, which is shown as 7.46.
            Assert.Equal("7.46", Speed.ToString(10000, fiftyMinutes, Speed.Units.PerHour, Mile, ""));
            // With a 5 km reference the speed is 12 / 5 = 2.4 five-kilometre units per hour.
            Assert.Equal("2.4", Speed.ToSpeedString(10000, fiftyMinutes, new Length(5, Length.Units.Kilometer), "0.0"));
            // A zero duration gives empty text.
            Assert.Equal("", Speed.ToSpeedString(10000, TimeSpan.Zero, Kilometer, ""));
        }

        [Fact]
        public void PaceIsTimePerReferenceDistance()
        {
            TimeSpan fiftyMinutes = TimeSpan.FromMinutes(50);
            // 50 minutes over 10 km is 5:00 per kilometre.
            Assert.Equal("5:00", Speed.ToString(10000, fiftyMinutes, Speed.Units.Pace, Kilometer, ""));
            // 50 minutes over 6.2137 miles is 8.047 minutes, or 8:02.8, which is shown as 8:03.
            Assert.Equal("8:03", Speed.ToString(10000, fiftyMinutes, Speed.Units.Minutes, Mile, ""));
            // The pace per 5 km is 25 minutes, shown with hundredths by the format.
            Assert.Equal("25:00.00", Speed.ToPaceString(10000, fiftyMinutes, new Length(5, Length.Units.Kilometer), "0:00.00"));
            // 1 m/s shown over one second, as callers pass a rate.
            Assert.Equal("16:40", Speed.ToPaceString(1, TimeSpan.FromSeconds(1), Kilometer, ""));
            // A zero distance gives empty text.
            Assert.Equal("", Speed.ToPaceString(0, fiftyMinutes, Kilometer, ""));
        }

        [Fact]
        public void LabelsNameTheRateAndItsDistance()
        {
            // The third argument, when left out, gives short labels such as "km/h" and "mph".
            Assert.Equal("km/h", Speed.Label(Speed.Units.Speed, Kilometer));
            Assert.Equal("mph", Speed.Label(Speed.Units.Speed, Mile));
            Assert.Equal("min/km", Speed.Label(Speed.Units.Pace, Kilometer, false));
            // A reference distance other than 1 is written into the label.
            Assert.Equal("min/5 km", Speed.Label(Speed.Units.Pace, new Length(5, Length.Units.Kilometer)));
            // true gives the long wording.
            Assert.Equal("minutes per mile", Speed.Label(Speed.Units.Pace, Mile, true));
            Assert.Equal("kilometers per hour", Speed.Label(Speed.Units.Speed, Kilometer, true));
        }
    }
}
