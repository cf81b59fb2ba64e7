/*
 * Checks the pause helpers. TimeNotPaused measures the time between two instants minus any part
 * that falls in a pause. AddTimeAndPauses goes forward from a start by a given amount of unpaused
 * time, stepping over pauses. The loop at the end checks that each helper undoes the other for
 * every whole minute from 0 to 14.
 */
using System;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Algorithm;
using Xunit;

namespace DravoVanSoftware.Tests.CommonDataMeasurement
{
    public class DateTimeRangeSeriesTests
    {
        private static readonly DateTime Start = new DateTime(2020, 5, 1, 10, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets freshly built pauses.
        /// </summary>
        private readonly ValueRangeSeries<DateTime> pauses = new ValueRangeSeries<DateTime>();

        public DateTimeRangeSeriesTests()
        {
            // Pauses from 2 to 4 and from 10 to 11 minutes after the start.
            pauses.Add(new ValueRange<DateTime>(Start.AddMinutes(2), Start.AddMinutes(4)));
            pauses.Add(new ValueRange<DateTime>(Start.AddMinutes(10), Start.AddMinutes(11)));
        }

        [Fact]
        public void TimeNotPausedLeavesOutThePausedParts()
        {
            // 12 minutes less the 2-minute and 1-minute pauses leaves 9.
            Assert.Equal(TimeSpan.FromMinutes(9), DateTimeRangeSeries.TimeNotPaused(Start, Start.AddMinutes(12), pauses));
            // Only the 2–3 minute part of the first pause lies inside 0–3.
            Assert.Equal(TimeSpan.FromMinutes(2), DateTimeRangeSeries.TimeNotPaused(Start, Start.AddMinutes(3), pauses));
            // 3–5 overlaps the pause up to minute 4, which leaves 1 minute.
            Assert.Equal(TimeSpan.FromMinutes(1), DateTimeRangeSeries.TimeNotPaused(Start.AddMinutes(3), Start.AddMinutes(5), pauses));
            // An end before the start gives zero, not a negative span.
            Assert.Equal(TimeSpan.Zero, DateTimeRangeSeries.TimeNotPaused(Start.AddMinutes(5), Start, pauses));
        }

        [Fact]
        public void AddTimeAndPausesStepsOverPausesAndInvertsTimeNotPaused()
        {
            // Reaching the start of a pause exactly stops there, at minute 2, not after the pause.
            Assert.Equal(Start.AddMinutes(2), DateTimeRangeSeries.AddTimeAndPauses(Start, TimeSpan.FromMinutes(2), pauses));
            // Two minutes reach the pause, the pause runs from 2 to 4, and one more minute ends at
            // 5.
            Assert.Equal(Start.AddMinutes(5), DateTimeRangeSeries.AddTimeAndPauses(Start, TimeSpan.FromMinutes(3), pauses));
            Assert.Equal(Start.AddMinutes(12), DateTimeRangeSeries.AddTimeAndPauses(Start, TimeSpan.FromMinutes(9), pauses));
            // Starting inside a pause, counting begins at minute 4, when the pause ends.
            Assert.Equal(Start.AddMinutes(5), DateTimeRangeSeries.AddTimeAndPauses(Start.AddMinutes(3), TimeSpan.FromMinutes(1), pauses));
            for (int minutes = 0; minutes < 15; minutes++)
            {
                DateTime end = DateTimeRangeSeries.AddTimeAndPauses(Start, TimeSpan.FromMinutes(minutes), pauses);
                Assert.Equal(TimeSpan.FromMinutes(minutes), DateTimeRangeSeries.TimeNotPaused(Start, end, pauses));
            }
        }
    }
}
