/*
 * Checks the time-indexed series. Entries store whole seconds elapsed from a start time held by
 * the series. The tests cover adding in time order, what happens when two entries share a time,
 * linear interpolation, smoothing, looking up the time on a distance track, and copying. Each test
 * builds its own series from the fixed instant T0.
 */
using System;
using DravoVanSoftware.Common.Data;
using Xunit;

namespace DravoVanSoftware.Tests.CommonDataGPS
{
    public class TimeDataSeriesTests
    {
        private static readonly DateTime T0 = new DateTime(2020, 5, 1, 10, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void AddKeepsTimeOrderAndAnEarlierTimeMovesTheStart()
        {
            NumericTimeDataSeries series = new NumericTimeDataSeries();
            series.Add(T0.AddSeconds(10), 1);
            series.Add(T0.AddSeconds(30), 3);
            // Add returns the index where the entry landed: the 20 s entry goes between the 10 s
            // and 30 s entries.
            Assert.Equal(1, series.Add(T0.AddSeconds(20), 2));

            // An entry earlier than the current start goes to index 0 and moves StartTime back to
            // it.
            Assert.Equal(0, series.Add(T0, 0));

            Assert.Equal(T0, series.StartTime);
            // The existing entries were stored as 0 and 20 from T0+10. After T0 is added they read
            // 10, 20 and 30, so they were rebased onto the new start.
            Assert.Equal(new uint[] { 0, 10, 20, 30 }, new[] { series[0].ElapsedSeconds, series[1].ElapsedSeconds, series[2].ElapsedSeconds, series[3].ElapsedSeconds });
            // EntryDateTime adds an entry's elapsed seconds to StartTime.
            Assert.Equal(T0.AddSeconds(30), series.EntryDateTime(series[3]));
            Assert.Equal(30u, series.TotalElapsedSeconds);
        }

        [Fact]
        public void SameTimeReplacesUnlessMultipleAreAllowed()
        {
            NumericTimeDataSeries series = new NumericTimeDataSeries();
            series.Add(T0, 1);
            // By default a second value at the same time overwrites the first.
            series.Add(T0, 2);
            Assert.Equal(1, series.Count);
            Assert.Equal(2f, series[0].Value);

            series.AllowMultipleAtSameTime = true;
            // Once multiple entries are allowed, the new same-time entry goes after the existing
            // one, at index 1.
            Assert.Equal(1, series.Add(T0, 3));
            Assert.Equal(2, series.Count);
            Assert.Equal(3f, series[1].Value);
        }

        [Fact]
        public void InterpolatesLinearlyInsideAndGivesNullOutside()
        {
            NumericTimeDataSeries series = new NumericTimeDataSeries();
            series.Add(T0, 10);
            series.Add(T0.AddSeconds(10), 20);

            ITimeValueEntry<float> middle = series.GetInterpolatedValue(T0.AddSeconds(2.5));
            // At 2.5 s of 10, the value is 10 + 0.25 × (20 − 10) = 12.5.
            Assert.Equal(12.5f, middle.Value);
            // The elapsed seconds are whole numbers, so 2.5 s is stored as 2 while the value keeps
            // the exact 2.5 s position.
            Assert.Equal(2u, middle.ElapsedSeconds);
            // Asking at exactly the last entry's time returns its value, so the end is inclusive.
            Assert.Equal(20f, series.GetInterpolatedValue(T0.AddSeconds(10)).Value);
            // Before the start, after the end, or on an empty series, the result is null rather
            // than a clamped value.
            Assert.Null(series.GetInterpolatedValue(T0.AddSeconds(-1)));
            Assert.Null(series.GetInterpolatedValue(T0.AddSeconds(11)));
            Assert.Null(new NumericTimeDataSeries().GetInterpolatedValue(T0));
        }

        [Fact]
        public void SmoothAveragesOverTheWindowAndReportsTheSmoothedRange()
        {
            NumericTimeDataSeries series = new NumericTimeDataSeries();
            series.Add(T0, 0);
            series.Add(T0.AddSeconds(10), 10);
            series.Add(T0.AddSeconds(20), 0);

            float min, max;
            // The expected results match the mean of the straight-line curve over 5 s either side
            // of each entry, cut at the ends. At 0 s the curve rises 0→5, so the mean is 2.5. At
            // 10 s it runs 5→10→5, so the mean is 7.5.
            INumericTimeDataSeries smoothed = series.Smooth(10, out min, out max);

            Assert.Equal(3, smoothed.Count);
            Assert.Equal(2.5f, smoothed[0].Value, 3);
            Assert.Equal(7.5f, smoothed[1].Value, 3);
            // min and max describe the smoothed values, not the source's 0 and 10.
            Assert.Equal(2.5f, min, 3);
            Assert.Equal(7.5f, max, 3);
            // Smooth returns a new series and leaves the source unchanged.
            Assert.Equal(10f, series[1].Value);
        }

        [Fact]
        public void TimeAtDistanceIsInterpolatedAndHeldAtTheEnds()
        {
            DistanceDataTrack track = new DistanceDataTrack();
            track.Add(T0, 0);
            track.Add(T0.AddSeconds(100), 500);
            track.Add(T0.AddSeconds(200), 500);
            track.Add(T0.AddSeconds(300), 1000);

            // 250 m is halfway to 500 m, so the time is halfway to 100 s.
            Assert.Equal(T0.AddSeconds(50), track.GetTimeAtDistanceMeters(250));
            // The distance stays at 500 m from 100 s to 200 s, and the earliest time at that
            // distance is returned.
            Assert.Equal(T0.AddSeconds(100), track.GetTimeAtDistanceMeters(500));
            // Distances before the first entry give the first time, and distances past the last
            // entry give the last time.
            Assert.Equal(T0, track.GetTimeAtDistanceMeters(-5));
            Assert.Equal(T0.AddSeconds(300), track.GetTimeAtDistanceMeters(2000));
        }

        [Fact]
        public void CopyDoesNotShareEntriesWithItsSource()
        {
            NumericTimeDataSeries source = new NumericTimeDataSeries();
            source.AllowMultipleAtSameTime = true;
            source.Add(T0, 1);
            source.Add(T0, 2);

            // The copy keeps both same-time entries and holds entries of its own, so setting a
            // value on it leaves the source at 1.
            NumericTimeDataSeries2 copy = new NumericTimeDataSeries2(source);
            copy.SetValueAt(0, 9);

            Assert.Equal(2, copy.Count);
            Assert.Equal(1f, source[0].Value);
        }
    }
}
