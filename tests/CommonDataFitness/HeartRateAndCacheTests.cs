/*
 * Tests of the HeartRate percent and text helpers, and of ActivityInfoCache. The athlete is a Fake
 * whose info entry fixes resting and maximum heart rate. The cache tests reuse the
 * ActivityInfoTests activity and check when an info object is reused or rebuilt. They also check
 * that clearing the cache drops its subscription.
 */
using System;
using System.ComponentModel;
using DravoVanSoftware.Common.Data.Fitness;
using Xunit;

namespace DravoVanSoftware.Tests.CommonDataFitness
{
    public class HeartRateAndCacheTests
    {
        private static IAthlete Athlete(float resting, float maximum)
        {
            IAthleteInfoEntry entry = new Fake<IAthleteInfoEntry>().Set("RestingHeartRatePerMinute", resting)
                .Set("MaximumHeartRatePerMinute", maximum).Object;
            // The delegate answers the same entry for every date.
            IAthleteInfoEntries entries = new Fake<IAthleteInfoEntries>()
                .Set("LastEntryAsOfDate", new Func<DateTime, IAthleteInfoEntry>(delegate(DateTime date) { return entry; })).Object;
            return new Fake<IAthlete>().Set("InfoEntries", entries).Object;
        }

        [Fact]
        public void PercentIsOfMaximumOrOfReserve()
        {
            IAthlete athlete = Athlete(60, 180);

            Assert.Equal(75, HeartRate.ToPercent(135, athlete, HeartRate.PercentTypes.PercentOfMax), 3);
            // Percent of reserve is (135 − 60)/(180 − 60) = 62.5, while percent of maximum is
            // 135/180 = 75.
            Assert.Equal(62.5, HeartRate.ToPercent(135, athlete, HeartRate.PercentTypes.PercentOfReserve), 3);
            Assert.Equal(0, HeartRate.ToPercent(50, athlete, HeartRate.PercentTypes.Reserve), 3);
            // An unknown resting rate, or no percent type, gives NaN.
            Assert.True(float.IsNaN(HeartRate.ToPercent(135, Athlete(float.NaN, 180), HeartRate.PercentTypes.OfReserve)));
            Assert.True(float.IsNaN(HeartRate.ToPercent(135, athlete, HeartRate.PercentTypes.None)));

            // 150 is (150 − 60)/120 = 75% of reserve, and the unit and percent are added to the
            // text.
            Assert.Equal("150 bpm (75%)", HeartRate.ToString(150, athlete, HeartRate.PercentTypes.PercentOfReserve, true, false));
            Assert.Equal("135", HeartRate.ToString(135, null, HeartRate.PercentTypes.PercentOfMax, false, true));
            Assert.Equal("", HeartRate.ToString(float.NaN, athlete, HeartRate.PercentTypes.PercentOfMax, false, true));
        }

        [Fact]
        public void CacheKeepsAnInfoUntilTheActivityOrTheSettingsChange()
        {
            Fake<IActivity> fake = ActivityInfoTests.Activity();
            IActivity activity = fake.Object;
            // Instance is a single static cache, so it holds Options and infos from one test to
            // the next.
            ActivityInfoCache cache = ActivityInfoCache.Instance;
            cache.Options = ActivityInfoTests.Settings(false, 0);

            ActivityInfo first = cache.GetInfo(activity);
            Assert.Same(first, cache.GetInfo(activity));
            Assert.Equal(TimeSpan.FromSeconds(400), first.Time);

            ((PropertyChangedEventHandler)fake.Handler("PropertyChanged"))(activity, new PropertyChangedEventArgs("Name"));
            ActivityInfo second = cache.GetInfo(activity);
            Assert.NotSame(first, second);

            // New options change the result: counting stopped time gives 500 s.
            cache.Options = ActivityInfoTests.Settings(true, 0);
            Assert.Equal(TimeSpan.FromSeconds(500), cache.GetInfo(activity).Time);

            // Clearing removes the cache's subscription, so no handler is left on the fake.
            cache.ClearAllInfo();
            Assert.Null(fake.Handler("PropertyChanged"));
        }
    }
}
