/*
 * Checks MinMaxAvgRange from the algorithm class, which is aliased as Statistics to tell it apart
 * from the data class of the same name. Over a time range it gives the minimum, maximum, first and
 * last values and a time-weighted average, leaving paused time out of the average.
 */
using System;
using DravoVanSoftware.Common.Data;
using Xunit;
using Statistics = DravoVanSoftware.Common.Data.Algorithm.NumericTimeDataSeries;

namespace DravoVanSoftware.Tests.CommonDataMeasurement
{
    public class NumericTimeDataSeriesTests
    {
        [Fact]
        public void RangeAverageWeighsStretchesByMovingTime()
        {
            DateTime start = new DateTime(2020, 5, 1, 10, 0, 0, DateTimeKind.Utc);
            DravoVanSoftware.Common.Data.NumericTimeDataSeries series = new DravoVanSoftware.Common.Data.NumericTimeDataSeries();
            series.Add(start, 10);
            series.Add(start.AddSeconds(60), 20);
            series.Add(start.AddSeconds(120), 40);
            ValueRangeSeries<DateTime> pauses = new ValueRangeSeries<DateTime>();
            pauses.Add(new ValueRange<DateTime>(start.AddSeconds(60), start.AddSeconds(120)));
            float min, max, first, last, avg;

            // The entries are 10 at 0 s, 20 at 60 s and 40 at 120 s. The 60–120 s stretch is
            // paused, so only the first stretch, with mean (10 + 20) / 2 = 15, weighs in the
            // average. The value 40 still counts for max and last.
            Statistics.MinMaxAvgRange(series, start, start.AddSeconds(120), pauses, float.NaN, out min, out max, out first, out last, out avg);
            Assert.Equal(new[] { 10f, 40f, 10f, 40f, 15f }, new[] { min, max, first, last, avg });

            // Ends between entries are interpolated; the range is clipped to the series.
            Statistics.MinMaxAvgRange(series, start.AddSeconds(30), start.AddSeconds(500), null, float.NaN, out min, out max, out first, out last, out avg);
            // 30 s interpolates to 15 and the end is clipped to the last entry at 120 s.
            Assert.Equal(new[] { 15f, 40f, 15f, 40f }, new[] { min, max, first, last });
            // The average weights 30 s at mean 17.5 and 60 s at mean 30: (525 + 1800) / 90 ≈
            // 25.83.
            Assert.Equal((30 * 17.5 + 60 * 30) / 90, avg, 4);

            Statistics.MinMaxAvgRange(series, start.AddSeconds(200), start.AddSeconds(300), null, float.NaN, out min, out max, out first, out last, out avg);
            // A range wholly after the series gives NaN outputs rather than an exception.
            Assert.True(float.IsNaN(avg) && float.IsNaN(min) && float.IsNaN(first));
        }
    }
}
