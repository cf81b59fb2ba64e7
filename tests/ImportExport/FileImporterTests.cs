/*
 * Runs each importer the host offers, picked by extension, on sample files of one short run and
 * checks the activities it adds to the fixture's logbook. The theory rows say which of route,
 * heart rate and lap each file holds. The facts cover failing files, finding a category by its
 * exact name, and details of single formats. Each test makes a new fixture, which puts a fresh
 * application and logbook in place.
 */
using System;
using System.Collections.Generic;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.IO.Import;
using Xunit;

namespace DravoVanSoftware.Tests.ImportExport
{
    /// <summary>
    /// Every format the import wizard offers, each on a small file of the same three-minute run:
    /// four points a minute apart from 47.000 N 8.000 E northwards, heart rate 120, 130, 140,
    /// 150, one lap of 180 s (the GPX files have no laps).
    /// </summary>
    [Collection("Application instance")]
    public class FileImporterTests
    {
        /// <summary>
        /// Start time in files that store UTC. Files that store local time say 10:00, which is
        /// turned into UTC through the machine's time zone.
        /// </summary>
        private static readonly DateTime StartUtc = new DateTime(2024, 5, 4, 8, 0, 0, DateTimeKind.Utc);
        // HRM and Suunto files hold local clock time.
        private static readonly DateTime StartLocal = new DateTime(2024, 5, 4, 10, 0, 0, DateTimeKind.Local).ToUniversalTime();

        /// <summary>
        /// Columns are the extension, the sample file, and whether the file holds a route, a
        /// heart-rate track and a lap. run10.gpx has a route alone and the HRM file has no route.
        /// </summary>
        [Theory]
        [InlineData("gpx", "run.gpx", true, true, false)]
        [InlineData("gpx", "run10.gpx", true, false, false)]
        [InlineData("tcx", "run.tcx", true, true, true)]
        [InlineData("hst", "run.hst", true, true, true)]
        [InlineData("fitlog", "run_v1.fitlog", true, true, true)]
        [InlineData("fitlog", "run_v2.fitlog", true, true, true)]
        [InlineData("fitlog", "run_v3.fitlog", true, true, true)]
        [InlineData("hrm", "run.hrm", false, true, true)]
        [InlineData("pwx", "run.pwx", true, true, true)]
        [InlineData("sml", "run.sml", true, true, true)]
        [InlineData("xml", "run_suunto.xml", true, true, true)]
        [InlineData("bdx", "run.bdx", true, true, true)]
        public void EachFormatImportsTheRun(string extension, string file, bool gps, bool heartRate, bool lap)
        {
            ImportFixture import = new ImportFixture();
            IList<IActivity> activities = import.Import(Importer(extension), ImportFixture.Sample(file));

            IActivity activity = Assert.Single(activities);
            // Only the hrm, sml and xml rows are local-time files. Comparing in UTC keeps the
            // check the same whichever kind of time the importer returns.
            DateTime start = extension == "hrm" || extension == "sml" || extension == "xml" ? StartLocal : StartUtc;
            Assert.Equal(start, activity.StartTime.ToUniversalTime());
            // The activity must also be in the logbook, so it must have come through the fixture's
            // AddActivity.
            Assert.Contains(activity, import.Logbook.Activities);
            if (gps)
            {
                Assert.Equal(4, activity.GPSRoute.Count);
                Assert.Equal(47.0, activity.GPSRoute[0].Value.LatitudeDegrees, 3);
                Assert.Equal(47.003, activity.GPSRoute[3].Value.LatitudeDegrees, 3);
                Assert.Equal(8.0, activity.GPSRoute[3].Value.LongitudeDegrees, 3);
                // Four points a minute apart span three intervals, 3 × 60 = 180 s. Latitude above
                // runs from 47.000 to 47.003 at a constant longitude.
                Assert.Equal(180.0, (double)activity.GPSRoute.TotalElapsedSeconds, 0);
            }
            else
            {
                // A file without a route may leave the route null or empty; both pass.
                Assert.True(activity.GPSRoute == null || activity.GPSRoute.Count == 0);
            }
            if (heartRate)
            {
                INumericTimeDataSeries hr = activity.HeartRatePerMinuteTrack;
                Assert.Equal(4, hr.Count);
                Assert.Equal(start, hr.StartTime.ToUniversalTime());
                Assert.Equal(120, hr[0].Value, 1);
                Assert.Equal(150, hr[3].Value, 1);
                Assert.Equal(180.0, (double)hr.TotalElapsedSeconds, 0);
            }
            if (lap)
            {
                // The single lap starts with the activity and lasts the whole 180 s.
                ILapInfo only = Assert.Single(activity.Laps);
                Assert.Equal(start, only.StartTime.ToUniversalTime());
                Assert.Equal(TimeSpan.FromSeconds(180), only.TotalTime);
            }
        }

        [Fact]
        public void EmptyOrMalformedFileImportsNothing()
        {
            ImportFixture import = new ImportFixture();
            foreach (string file in new string[] { "empty.gpx", "broken.gpx" })
            {
                // The import call must throw for each file. Added is cleared at the start of each
                // import and must stay empty.
                Assert.ThrowsAny<Exception>(() => import.Import(Importer("gpx"), ImportFixture.Sample(file)));
                Assert.Empty(import.Added);
            }
            Assert.Empty(import.Logbook.Activities);
        }

        [Fact]
        public void CategoryNamedInTheFileIsTheOneOfThatExactName()
        {
            ImportFixture import = new ImportFixture();
            IActivityCategory root = import.Logbook.ActivityCategories[0];
            // A category whose name ends in the searched name is made first, under the same root,
            // so a match by containment could return it instead of the exact one.
            new DravoVanSoftware.SportTracks.Data.ActivityCategory(import.Logbook, "Short hill repeats").Parent = root;
            IActivityCategory hills = new DravoVanSoftware.SportTracks.Data.ActivityCategory(import.Logbook, "Hill repeats");
            hills.Parent = root;
            Assert.Same(hills, DravoVanSoftware.SportTracks.Data.ActivityCategory.FindCategoryByName(import.Logbook.ActivityCategories, "Hill repeats", false));
        }

        [Fact]
        public void BdxWithOnlyLapsImportsTheLap()
        {
            ImportFixture import = new ImportFixture();
            IActivity activity = Assert.Single(import.Import(Importer("bdx"), ImportFixture.Sample("laps.bdx")));
            ILapInfo lap = Assert.Single(activity.Laps);
            Assert.Equal(StartUtc, lap.StartTime.ToUniversalTime());
            // The lap keeps its distance, 333.6 m checked to one decimal, though the file holds
            // only laps.
            Assert.Equal(333.6, lap.TotalDistanceMeters, 1);
        }

        [Fact]
        public void Hrm105WithAltitudeModeImportsElevation()
        {
            ImportFixture import = new ImportFixture();
            IActivity activity = Assert.Single(import.Import(Importer("hrm"), ImportFixture.Sample("run105.hrm")));
            Assert.Equal(4, activity.ElevationMetersTrack.Count);
            Assert.Equal(304.8, activity.ElevationMetersTrack[0].Value, 1);
        }

        [Fact]
        public void SmlPoolSwimMarksTheSwumLapActiveAndTheIdleLapRest()
        {
            ImportFixture import = new ImportFixture();
            IActivity activity = Assert.Single(import.Import(Importer("sml"), ImportFixture.Sample("pool.sml")));
            Assert.Equal(2, activity.Laps.Count);
            // The first lap is the swum one, 50 m and not rest. The second, idle lap is marked
            // rest.
            Assert.False(activity.Laps[0].Rest);
            Assert.Equal(50, activity.Laps[0].TotalDistanceMeters, 1);
            Assert.True(activity.Laps[1].Rest);
        }

        /// <summary>The importer the host offers to the wizard for the extension.</summary>
        internal static IFileImporter Importer(string extension)
        {
            // Walks every importer the host offers. A second match fails Assert.Null and no match
            // fails Assert.NotNull, so each extension must belong to exactly one importer. The
            // extension is compared as given, without a dot and case-sensitively.
            IFileImporter found = null;
            foreach (IFileImporter importer in new ExtendFileImporters().FileImporters)
            {
                if (importer.FileExtension == extension)
                {
                    Assert.Null(found);
                    found = importer;
                }
            }
            Assert.NotNull(found);
            return found;
        }
    }
}
