/*
 * Checks that ValueRangeSeries keeps its ranges sorted by lower bound, turns a reversed range the
 * right way round, and merges a range that overlaps several into one.
 */
using DravoVanSoftware.Common.Data;
using Xunit;

namespace DravoVanSoftware.Tests.CommonDataGPS
{
    public class ValueRangeSeriesTests
    {
        [Fact]
        public void AddKeepsRangesSortedAndJoinsOverlaps()
        {
            ValueRangeSeries<double> series = new ValueRangeSeries<double>();
            series.Add(new ValueRange<double>(50, 60));
            series.Add(new ValueRange<double>(0, 10));
            // Given as (30, 20), the range is stored with Lower 20 and Upper 30.
            series.Add(new ValueRange<double>(30, 20));
            Assert.Equal(3, series.Count);
            Assert.Equal(new[] { 0.0, 20.0, 50.0 }, new[] { series[0].Lower, series[1].Lower, series[2].Lower });
            Assert.Equal(30.0, series[1].Upper);

            // 5..55 overlaps all three ranges, so they merge into one range from the lowest lower
            // bound, 0, to the highest upper bound, 60.
            series.Add(new ValueRange<double>(5, 55));

            Assert.Equal(1, series.Count);
            Assert.Equal(0.0, series[0].Lower);
            Assert.Equal(60.0, series[0].Upper);
        }
    }
}
