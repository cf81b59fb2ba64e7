/*
 * Tests of ActivityInfo on one built activity. They check how pauses and stopped time are taken
 * out of time, distance and averages, and how cadence cutoffs, heart-rate zones, recorded and
 * distance laps, and climbing are computed. Activities and settings are Fake proxies that answer
 * only the members set on them. The builders are internal so HeartRateAndCacheTests can reuse the
 * same activity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using Xunit;

namespace DravoVanSoftware.Tests.CommonDataFitness
{
    /// <summary>
    /// One activity of 600 s, tracks sampled every 10 s: 3 m/s for 200 s, a timer pause to
    /// 300 s in which the distance still drifts 100 m, stopped to 400 s, then 3 m/s again.
    /// Heart rate 120 before the pause, 200 while paused or stopped, 150 after.
    /// </summary>
    public class ActivityInfoTests
    {
        /// <summary>
        /// A fixed UTC start, so every sample time is an exact offset in seconds.
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2020, 1, 1, 10, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Returns the Fake rather than the object, so a test can set more members, such as entered
        /// data, laps or cadence, before building an ActivityInfo.
        /// </summary>
        internal static Fake<IActivity> Activity()
        {
            DistanceDataTrack distance = new DistanceDataTrack();
            NumericTimeDataSeries heartRate = new NumericTimeDataSeries();
            double meters = 0;
            for (int s = 0; s <= 600; s += 10)
            {
                distance.Add(T0.AddSeconds(s), (float)meters);
                // Each value is written before its interval is added. Intervals add 30 m (3 m/s)
                // outside 200–400 s, 10 m during the pause, and 0 while stopped. The totals are
                // 20·30 + 10·10 + 20·30 = 1300 m.
                meters += s < 200 || s >= 400 ? 30 : s < 300 ? 10 : 0;
                if (s < 600)
                    heartRate.Add(T0.AddSeconds(s), s < 200 ? 120 : s < 400 ? 200 : 150);
            }
            ValueRangeSeries<DateTime> pauses = new ValueRangeSeries<DateTime>();
            pauses.Add(new ValueRange<DateTime>(T0.AddSeconds(200), T0.AddSeconds(300)));
            // At 0.5 m/s as the stopped threshold, the 0 m/s stretch from 300 to 400 s counts as
            // stopped, while the paused drift is handled as a pause.
            IActivityCategory category = new Fake<IActivityCategory>().Set("StoppedMetersPerSecond", 0.5f).Object;
            return new Fake<IActivity>()
                .Set("StartTime", T0).Set("HasStartTime", true).Set("Category", category)
                .Set("DistanceMetersTrack", distance).Set("HeartRatePerMinuteTrack", heartRate)
                .Set("TimerPauses", pauses).Set("DistanceMarkersMeters", new List<float>());
        }

        internal static IAnalysisSettings Settings(bool includeStopped, int cadenceCutoff)
        {
            return new Fake<IAnalysisSettings>().Set("IncludeStopped", includeStopped).Set("IncludePaused", false)
                .Set("CadenceCutoff", cadenceCutoff).Object;
        }

        [Fact]
        public void TimeLeavesOutPausesAndStoppedTimeUnlessIncluded()
        {
            IActivity activity = Activity().Object;

            ActivityInfo moving = new ActivityInfo(activity, Settings(false, 0));
            // 600 s minus 100 s paused minus 100 s stopped gives 400 s. The pause and the stop are
            // next to each other, so the first non-moving range ends at 400 s.
            Assert.Equal(TimeSpan.FromSeconds(400), moving.Time);
            Assert.Equal(TimeSpan.FromSeconds(100), moving.StoppedTime);
            Assert.Equal(T0.AddSeconds(600), moving.EndTime);
            Assert.Equal(T0.AddSeconds(400), moving.NonMovingTimes[0].Upper);

            ActivityInfo withStopped = new ActivityInfo(activity, Settings(true, 0));
            // Counting stopped time leaves only the pause out, so the time is 500 s and the
            // non-moving range ends at 300 s.
            Assert.Equal(TimeSpan.FromSeconds(500), withStopped.Time);
            Assert.Equal(T0.AddSeconds(300), withStopped.NonMovingTimes[0].Upper);
        }

        [Fact]
        public void DistanceLeavesOutPausedDistanceOrTakesEnteredData()
        {
            Fake<IActivity> fake = Activity();
            ActivityInfo info = new ActivityInfo(fake.Object, Settings(false, 0));
            // 1300 m recorded minus the 100 m drifted while paused gives 1200 m. The actual
            // distance track keeps the full 1300, and 1200 m over 400 s is 3 m/s.
            Assert.Equal(1200, info.DistanceMeters, 3);
            Assert.Equal(1200, info.DistanceMetersNonPaused, 3);
            Assert.Equal(1300, info.ActualDistanceMetersTrack[info.ActualDistanceMetersTrack.Count - 1].Value, 3);
            Assert.Equal(3, info.AverageSpeedMetersPerSecond, 3);

            // With UseEnteredData, the entered distance and time replace the ones from the track.
            fake.Set("UseEnteredData", true).Set("TotalDistanceMetersEntered", 5000f)
                .Set("TotalTimeEntered", TimeSpan.FromMinutes(25));
            ActivityInfo entered = new ActivityInfo(fake.Object, Settings(false, 0));
            Assert.Equal(5000, entered.DistanceMeters, 3);
            Assert.Equal(TimeSpan.FromMinutes(25), entered.Time);
        }

        [Fact]
        public void AveragesUseMovingSamplesAtOrAboveTheCutoff()
        {
            Fake<IActivity> fake = Activity();
            NumericTimeDataSeries cadence = new NumericTimeDataSeries();
            for (int s = 0; s < 600; s += 10)
                cadence.Add(T0.AddSeconds(s), s % 20 == 0 ? 0 : 90);
            fake.Set("CadencePerMinuteTrack", cadence);

            ActivityInfo info = new ActivityInfo(fake.Object, Settings(false, 10));
            // Only moving samples count: 200 s at 120 and 200 s at 150 average to 135, and the 200
            // readings from the pause and the stop are left out of the maximum too.
            Assert.Equal(135, info.AverageHeartRate, 3);
            Assert.Equal(150, info.MaximumHeartRate, 3);
            Assert.Equal(90, info.AverageCadence, 3);
            Assert.Equal(45, new ActivityInfo(fake.Object, Settings(false, 0)).AverageCadence, 3);
        }

        [Fact]
        public void ZoneTimesSplitTheMovingTimeByValue()
        {
            IZoneCategory zones = ZoneCategory(Zone("Easy", 0, 130), Zone("Hard", 130, 250));
            ActivityInfo info = new ActivityInfo(Activity().Object, Settings(false, 0));

            // The result lists the given zones plus a final total entry, and asking again with the
            // same category returns the same object.
            ZoneCategoryInfo category = info.HeartRateZoneInfo(zones);
            Assert.Equal(3, category.Zones.Count);
            ZoneInfo easy = category.Zones[0], hard = category.Zones[1], total = category.Zones[2];
            Assert.Equal(TimeSpan.FromSeconds(200), easy.TotalTime);
            // The last heart-rate sample is at 590 s, so the time at 150 runs from 400 to 590 s:
            // 190 s and 190·3 = 570 m.
            Assert.Equal(TimeSpan.FromSeconds(190), hard.TotalTime);
            Assert.Equal(600, easy.TotalDistanceMeters, 3);
            Assert.Equal(570, hard.TotalDistanceMeters, 3);
            Assert.Equal(150, hard.AverageHeartRate, 3);
            Assert.Same(total, easy.TotalInfo);
            Assert.Same(total, total.TotalInfo);
            Assert.Equal(TimeSpan.FromSeconds(390), total.TotalTime);
            // Percent is the zone's share of the total time, 200 of 390 s.
            Assert.Equal(200.0 / 390, easy.Percent, 6);
            Assert.Same(category, info.HeartRateZoneInfo(zones));
        }

        [Fact]
        public void RecordedLapsStepOverPausesAndAddUpByKind()
        {
            List<ILapInfo> laps = new List<ILapInfo>();
            // NaN meters leaves the lap with no distance of its own, so it is taken from the
            // track: 150 s at 3 m/s is 450 m.
            laps.Add(Lap(T0, 150, float.NaN, false));
            // 150 s of lap time from 150 s steps over the 100 s pause and ends at 400 s. Only 50 s
            // of it moved, which is 150 m, and the elapsed time without the pause is 300 s.
            laps.Add(Lap(T0.AddSeconds(150), 150, float.NaN, true));
            // The lap's own 650 m wins over the track. It starts at 450 + 150 = 600 m and is
            // linked to the lap before it, and lap numbers start at 1.
            laps.Add(Lap(T0.AddSeconds(400), 200, 650, false));
            IActivityLaps activityLaps = new Fake<IActivityLaps>().Set("Count", laps.Count)
                .Set("Item", new Func<int, ILapInfo>(delegate(int i) { return laps[i]; })).Object;
            ActivityInfo info = new ActivityInfo(Activity().Set("Laps", activityLaps).Object, Settings(false, 0));

            IList<LapDetailInfo> details = info.RecordedLapDetailInfo;
            Assert.Equal(3, details.Count);
            Assert.Equal(450, details[0].LapDistanceMeters, 3);
            Assert.Equal(T0.AddSeconds(400), details[1].EndTime);
            Assert.Equal(150, details[1].LapDistanceMeters, 3);
            Assert.Equal(TimeSpan.FromSeconds(300), details[1].EndElapsed);
            Assert.Equal(650, details[2].LapDistanceMeters, 3);
            Assert.Equal(600, details[2].StartDistanceMeters, 3);
            Assert.Same(details[1], details[2].PriorLap);
            Assert.Equal(3, details[2].LapNumber);

            // Active laps add up to 150 + 200 s and 450 + 650 m, and the rest lap is totalled on
            // its own.
            Assert.Equal(TimeSpan.FromSeconds(350), info.ActiveLapsTotalDetail.LapElapsed);
            Assert.Equal(1100, info.ActiveLapsTotalDetail.LapDistanceMeters, 3);
            Assert.Equal(TimeSpan.FromSeconds(150), info.RestLapsTotalDetail.LapElapsed);
            Assert.True(info.RestLapsTotalDetail.Rest);
        }

        [Fact]
        public void DistanceLapsSplitTheMovingDistance()
        {
            ActivityInfo info = new ActivityInfo(Activity().Object, Settings(false, 0));

            // 1200 moving metres split into 500, 500 and a 200 m remainder. 500 m at 3 m/s takes
            // 166.667 s, and the last lap ends at the 400 s of moving time.
            IList<LapDetailInfo> laps = info.DistanceLapDetailInfo(500);
            Assert.Equal(3, laps.Count);
            Assert.Equal(500, laps[1].LapDistanceMeters, 3);
            Assert.Equal(200, laps[2].LapDistanceMeters, 3);
            Assert.Equal(1200, laps[2].EndDistanceMeters, 3);
            Assert.Equal(166.667, laps[1].LapElapsed.TotalSeconds, 2);
            Assert.Equal(400, laps[2].EndElapsed.TotalSeconds, 2);
        }

        [Fact]
        public void ClimbLeavesOutGainsInAFlatZone()
        {
            DistanceDataTrack distance = new DistanceDataTrack();
            NumericTimeDataSeries elevation = new NumericTimeDataSeries();
            float height = 100;
            // Samples 100 m apart: the height rises 1 m per step up to 105 m at 50 s, then falls 5
            // m per step to 80 m.
            for (int s = 0; s <= 100; s += 10)
            {
                distance.Add(T0.AddSeconds(s), s * 10);
                elevation.Add(T0.AddSeconds(s), height);
                height += s < 50 ? 1 : -5;
            }
            IActivity activity = new Fake<IActivity>().Set("StartTime", T0).Set("DistanceMetersTrack", distance)
                .Set("ElevationMetersTrack", elevation).Set("TimerPauses", new ValueRangeSeries<DateTime>()).Object;
            IZoneCategory climbZones = ZoneCategory(Zone("Up", 2, float.PositiveInfinity), Zone("Flat", -2, 2),
                Zone("Down", float.NegativeInfinity, -2));
            // Null settings are accepted for this test.
            ActivityInfo info = new ActivityInfo(activity, null);

            Assert.Equal(5, info.TotalAscendingMeters(null), 3);
            Assert.Equal(-25, info.TotalDescendingMeters(null), 3);
            // A 1 m rise per 100 m is a grade of 1, inside Flat's -2 to 2, so no climb is counted.
            // A -5 grade falls in Down and keeps all 25 m.
            Assert.Equal(0, info.TotalAscendingMeters(climbZones), 3);
            Assert.Equal(-25, info.TotalDescendingMeters(climbZones), 3);
            // A 20 m net drop over 1000 m gives -0.02, and the steepest rise is 1 m per 100 m,
            // 0.01.
            Assert.Equal(-0.02, info.AverageGrade, 4);
            Assert.Equal(0.01, info.MaximumGrade, 4);
        }

        internal static INamedLowHighZone Zone(string name, float low, float high)
        {
            return new Fake<INamedLowHighZone>().Set("Name", name).Set("Low", low).Set("High", high).Object;
        }

        internal static IZoneCategory ZoneCategory(params INamedLowHighZone[] zones)
        {
            return new Fake<IZoneCategory>().Set("Zones", new List<INamedLowHighZone>(zones)).Object;
        }

        /// <summary>
        /// Lap data is answered as given, and a NaN distance means the lap recorded none.
        /// </summary>
        private static ILapInfo Lap(DateTime start, int seconds, float meters, bool rest)
        {
            return new Fake<ILapInfo>().Set("StartTime", start).Set("TotalTime", TimeSpan.FromSeconds(seconds))
                .Set("TotalDistanceMeters", meters).Set("Rest", rest).Object;
        }
    }
}
