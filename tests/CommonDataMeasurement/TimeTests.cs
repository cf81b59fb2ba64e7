/*
 * Checks Time: writing a TimeSpan as clock text under a format, parsing clock text back, round
 * trips between the two, and placing a clock hour in a part of the day.
 */
using System;
using DravoVanSoftware.Common.Data.Measurement;
using Xunit;

namespace DravoVanSoftware.Tests.CommonDataMeasurement
{
    public class TimeTests
    {
        /// <summary>
        /// With an empty format, times under an hour show minutes:seconds and longer times show
        /// hours that do not roll over into days. The number of digits in each part of a format
        /// sets its padding. A format with no hours field lets the minutes exceed 59. Rounding
        /// carries over, so 299.996 s becomes 5:00.00. A trailing "." drops the fraction, and
        /// negative times get a leading minus.
        /// </summary>
        [Theory]
        [InlineData(2710, "", "45:10")]
        [InlineData(3910, "", "1:05:10")]
        [InlineData(90061, "", "25:01:01")]
        [InlineData(310, "0:0:00", "0:05:10")]
        [InlineData(3910, "00:0:00", "01:05:10")]
        [InlineData(4500, "0:00", "75:00")]
        [InlineData(299.996, "0:00.00", "5:00.00")]
        [InlineData(65.4, "0:00.", "1:05")]
        [InlineData(-2710, "", "-45:10")]
        public void ToStringFollowsTheClockFormat(double seconds, string format, string expected)
        {
            // Building the time from ticks keeps fractional seconds such as 299.996.
            Assert.Equal(expected, Time.ToString(TimeSpan.FromTicks((long)(seconds * TimeSpan.TicksPerSecond)), format));
        }

        /// <summary>
        /// Groups are counted from the right: seconds, then minutes, then hours. A lone number is
        /// seconds, the seconds may have a fraction, and empty text is zero.
        /// </summary>
        [Theory]
        [InlineData("1:05:10", 3910)]
        [InlineData("45:10", 2710)]
        [InlineData("30", 30)]
        [InlineData("5:00.25", 300.25)]
        [InlineData("", 0)]
        [InlineData("-1:00", -60)]
        public void ParseCountsGroupsFromTheRight(string text, double seconds)
        {
            Assert.Equal(seconds, Time.ParseTimeSpan(text, false).TotalSeconds, 6);
        }

        [Fact]
        public void ParseRejectsNegativeWhenPositiveOnlyAndBadText()
        {
            // With positiveOnly true a negative time throws; non-digits and four groups throw
            // whatever the flag.
            Assert.Throws<FormatException>(() => Time.ParseTimeSpan("-1:00", true));
            Assert.Throws<FormatException>(() => Time.ParseTimeSpan("1:x0", false));
            Assert.Throws<FormatException>(() => Time.ParseTimeSpan("1:2:3:4", false));
        }

        [Theory]
        [InlineData(59)]
        [InlineData(3599)]
        [InlineData(36061)]
        public void FormattedTimeParsesBack(int seconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            // Text written with the default format parses back to exactly the same time.
            Assert.Equal(time, Time.ParseTimeSpan(Time.ToString(time), true));
        }

        /// <summary>
        /// Each row checks half past the hour, and both 3 and 23 fall in Night.
        /// </summary>
        [Theory]
        [InlineData(3, Time.TimeOfDay.Night)]
        [InlineData(23, Time.TimeOfDay.Night)]
        [InlineData(6, Time.TimeOfDay.WakeTime)]
        [InlineData(9, Time.TimeOfDay.Morning)]
        [InlineData(12, Time.TimeOfDay.Noon)]
        [InlineData(15, Time.TimeOfDay.Afternoon)]
        [InlineData(19, Time.TimeOfDay.Evening)]
        public void ClockTimesFallInTheirPartOfTheDay(int hour, Time.TimeOfDay expected)
        {
            Assert.Equal(expected, Time.FromDateTime(new DateTime(2020, 5, 1, hour, 30, 0)));
        }
    }
}
