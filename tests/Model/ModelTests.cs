/*
 * Tests the logbook model without the main window: saving and reopening a logbook, rotating
 * backups, writing and reading system preferences, the calorie methods and the job manager's
 * scheduling. Each test gets its own temporary folder, created in the constructor and deleted in
 * Dispose. The constructor installs an Application object built without running its constructor,
 * with only its license status set, so code that reads the application instance finds one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Algorithm.CalorieCalculation;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.IO;
using DravoVanSoftware.SportTracks.Jobs;
using DravoVanSoftware.SportTracks.Util;
using Xunit;

namespace DravoVanSoftware.Tests.Model
{
    /// <summary>
    /// The logbook model, its file and backups, the preferences file, the calorie methods and the
    /// job manager, without the main window: the application object is one in its trial state.
    /// </summary>
    [Collection("Application instance")]
    public class ModelTests : ApplicationInstanceScope
    {
        /// <summary>
        /// A new folder name for each instance; xunit makes one instance per test.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "model-tests-" + Guid.NewGuid().ToString("N"));

        public ModelTests()
        {
            Directory.CreateDirectory(folder);
            ApplicationConfiguration.LoadConfiguration();
            // GetUninitializedObject allocates the Application without calling any constructor;
            // only licenseStatus is then set, by reflection, to a new LicenseInfo.
            Application app = (Application)FormatterServices.GetUninitializedObject(typeof(Application));
            typeof(Application).GetField("licenseStatus", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(app, new Licensing.LicenseInfo());
            SetInstance(app);
        }

        public override void Dispose()
        {
            // The base scope is disposed first, then the folder is removed.
            base.Dispose();
            // Clearing attributes first keeps a read-only file from stopping the recursive delete.
            foreach (string file in Directory.GetFiles(folder))
                File.SetAttributes(file, FileAttributes.Normal);
            Directory.Delete(folder, true);
        }

        private static DateTime Utc(int hour)
        {
            // Returns yesterday's UTC date at the given hour; Utc(8), for example, is 08:00 UTC
            // yesterday. For hours below 24 this is always in the past.
            return DateTime.SpecifyKind(DateTime.UtcNow.Date.AddDays(-1).AddHours(hour), DateTimeKind.Utc);
        }

        [Fact]
        public void LogbookSavedAndOpenedKeepsItsData()
        {
            Logbook logbook = new Logbook();
            // Save and Open both go through FileLocation, so it is set before anything is saved.
            logbook.FileLocation = Path.Combine(folder, "test.logbook3");
            DateTime start = Utc(8);

            logbook.Athlete.Name = "Kim";
            logbook.Athlete.InfoEntries.EntryForDate(start.Date).WeightKilograms = 71.5f;

            // The category is created and then nested under the first root category; a second
            // subcategory is added through SubCategories.
            ActivityCategory intervals = new ActivityCategory(logbook, "Intervals");
            intervals.Parent = logbook.ActivityCategories[0];
            logbook.ActivityCategories[0].SubCategories.Add().Name = "Hills";

            IZoneCategory zones = logbook.HeartRateZones.Add();
            zones.Name = "Mine";

            IEquipmentItem shoes = logbook.Equipment.Add();
            shoes.Brand = "Acme";
            shoes.Model = "Runner";
            IEquipmentItem insoles = logbook.Equipment.Add();
            insoles.Brand = "Soft";
            // PartOf links the insoles to the shoes; after loading, it must point at the very same
            // loaded object.
            insoles.PartOf = shoes;

            IActivity activity = logbook.Activities.Add(start);
            activity.Name = "Track session";
            activity.Category = intervals;
            activity.Notes = "8 x 400";
            activity.TotalCalories = 640;
            activity.Weather.TemperatureCelsius = 12.5f;
            activity.EquipmentUsed.Add(shoes);
            activity.DistanceMarkersMeters.Add(1000);
            // A pause from minute 20 to minute 22; only its upper bound is checked after loading.
            activity.TimerPauses.Add(new ValueRange<DateTime>(start.AddMinutes(20), start.AddMinutes(22)));
            activity.GPSRoute = new GPSRoute2();
            activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries2();
            // Sixty samples, 10 s apart, with latitude, elevation and heart rate each rising by a
            // step per sample.
            for (int i = 0; i < 60; i++)
            {
                activity.GPSRoute.Add(start.AddSeconds(10 * i), new GPSPoint(47.5f + i * 0.0001f, 8.2f, 400 + i));
                activity.HeartRatePerMinuteTrack.Add(start.AddSeconds(10 * i), 120 + i);
            }
            ILapInfo lap = activity.Laps.Add(start.AddMinutes(5), TimeSpan.FromSeconds(90));
            lap.TotalDistanceMeters = 400;
            lap.Rest = true;

            IRoute route = logbook.Routes.Add();
            route.Name = "Lake loop";
            // The route's track is a GPSRoute2 built from the activity's track.
            route.GPSRoute = new GPSRoute2(activity.GPSRoute);

            Assert.True(LogbookIO.Save(logbook));
            JobResults results;
            // Open takes the path, null and an out parameter for the job results.
            Logbook loaded = LogbookIO.Open(logbook.FileLocation, null, out results);

            // The job results must finish with Ok before any data is compared.
            Assert.Equal(JobResults.FinishStatusType.Ok, results.FinishStatus);
            Assert.Equal(logbook.ReferenceId, loaded.ReferenceId);
            Assert.Equal("Kim", loaded.Athlete.Name);
            Assert.Equal(71.5f, loaded.Athlete.InfoEntries.LastEntryAsOfDate(start).WeightKilograms);
            Assert.Equal(logbook.HeartRateZones.Select(z => z.Name), loaded.HeartRateZones.Select(z => z.Name));
            // The Hills subcategory must come back exactly once under the first root category.
            Assert.Single(loaded.ActivityCategories[0].SubCategories, c => c.Name == "Hills");

            IActivity back = Assert.Single(loaded.Activities);
            Assert.Equal(activity.ReferenceId, back.ReferenceId);
            Assert.Equal(start, back.StartTime);
            Assert.Equal("Track session", back.Name);
            Assert.Equal("8 x 400", back.Notes);
            Assert.Equal(intervals.ReferenceId, back.Category.ReferenceId);
            Assert.Equal(ActivityCategory.FullCategoryPath(intervals), ActivityCategory.FullCategoryPath(back.Category));
            Assert.Equal(640, back.TotalCalories);
            Assert.Equal(12.5f, back.Weather.TemperatureCelsius);
            Assert.Equal(new float[] { 1000 }, back.DistanceMarkersMeters);
            Assert.Equal(start.AddMinutes(22), Assert.Single(back.TimerPauses).Upper);
            Assert.Equal(60, back.GPSRoute.Count);
            // Latitude is compared to four decimal places only.
            Assert.Equal(activity.GPSRoute[59].Value.LatitudeDegrees, back.GPSRoute[59].Value.LatitudeDegrees, 4);
            Assert.Equal(activity.HeartRatePerMinuteTrack.Select(e => e.Value), back.HeartRatePerMinuteTrack.Select(e => e.Value));
            ILapInfo lapBack = Assert.Single(back.Laps);
            Assert.Equal(start.AddMinutes(5), lapBack.StartTime);
            Assert.Equal(400, lapBack.TotalDistanceMeters);
            Assert.True(lapBack.Rest);

            // Both equipment items come back and are matched by ReferenceId, not by their order.
            Assert.Equal(2, loaded.Equipment.Count);
            IEquipmentItem shoesBack = loaded.Equipment.Single(e => e.ReferenceId == shoes.ReferenceId);
            IEquipmentItem insolesBack = loaded.Equipment.Single(e => e.ReferenceId == insoles.ReferenceId);
            Assert.Same(shoesBack, insolesBack.PartOf);
            // The equipment item's name is its brand and model joined by a space.
            Assert.Equal("Acme Runner", Assert.Single(back.EquipmentUsed).Name);
            // The shoes must list the loaded activity as the only one they were used with.
            Assert.Same(back, Assert.Single(shoesBack.ActivitiesUsedWith));

            IRoute routeBack = Assert.Single(loaded.Routes);
            Assert.Equal("Lake loop", routeBack.Name);
            Assert.Equal(60, routeBack.GPSRoute.Count);
        }

        [Fact]
        public void BackupKeepsTheConfiguredNumberOfCopiesDroppingTheOldest()
        {
            Logbook logbook = new Logbook();
            logbook.FileLocation = Path.Combine(folder, "book.logbook3");
            LogbookIO.Save(logbook);
            for (int i = 0; i < 4; i++)
            {
                string old = Path.Combine(folder, "book~backup-0" + i + ".logbook3");
                File.WriteAllText(old, "old");
                // Write times of 10, 9, 8 and 7 days ago make copy 00 the oldest and 03 the
                // newest.
                File.SetLastWriteTime(old, DateTime.Now.AddDays(-10 + i));
            }

            // With four old copies plus the new one and a limit of 3, the two oldest, 00 and 01,
            // must go.
            LogbookIO.Backup("", logbook, 3);

            // Only this logbook's backup names are counted, sorted by name.
            string[] backups = Directory.GetFiles(folder, "book~backup-*.logbook3").Select(Path.GetFileName).OrderBy(n => n).ToArray();
            Assert.Equal(3, backups.Length);
            Assert.Contains("book~backup-02.logbook3", backups);
            Assert.Contains("book~backup-03.logbook3", backups);
            // The new copy's name sorts after the kept ones, and its content equals the saved
            // logbook file.
            Assert.Equal(File.ReadAllText(logbook.FileLocation), File.ReadAllText(Path.Combine(folder, backups[2])));
        }

        [Fact]
        public void PreferencesWrittenAndReadBackKeepTheirValues()
        {
            SystemPreferences preferences = new SystemPreferences(ApplicationConfiguration.Instance);
            preferences.DataFileSettings.NumBackupCopies = 7;
            preferences.DataFileSettings.BackupFolder = folder;
            preferences.RouteSettings.RouteWidth = 5;
            preferences.AnalysisSettings.IncludePaused = true;
            preferences.AnalysisSettings.PowerSmoothingSeconds = 12;
            preferences.AddFilenameToLogbookMru(Path.Combine(folder, "a.logbook3"));

            XmlDocument xmlDoc = new XmlDocument();
            XmlElement root = xmlDoc.CreateElement("SystemPreferences");
            // WriteXml fills the element before it is appended as the document root; the file is
            // then saved and read back from disk.
            preferences.WriteXml(xmlDoc, root);
            xmlDoc.AppendChild(root);
            string file = Path.Combine(folder, "Preferences.System.xml");
            xmlDoc.Save(file);

            XmlDocument read = new XmlDocument();
            read.Load(file);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(read.NameTable);
            // ReadXml is given a namespace manager with the prefix ns bound to this namespace URN,
            // and null as its first argument.
            nsmgr.AddNamespace("ns", "urn:uuid:D0EB2ED5-49B6-44e3-B13C-CF15BE7DD7DD");
            SystemPreferences loaded = new SystemPreferences(ApplicationConfiguration.Instance);
            loaded.ReadXml(null, read, nsmgr, read.DocumentElement);

            Assert.Equal(7, loaded.DataFileSettings.NumBackupCopies);
            Assert.Equal(folder, loaded.DataFileSettings.BackupFolder);
            Assert.Equal(5, loaded.RouteSettings.RouteWidth);
            Assert.True(loaded.AnalysisSettings.IncludePaused);
            Assert.Equal(12, loaded.AnalysisSettings.PowerSmoothingSeconds);
            // The file added to the most-recently-used list must come back first.
            Assert.Equal(Path.Combine(folder, "a.logbook3"), loaded.LogbookMru[0]);
        }

        [Fact]
        public void EachCalorieMethodGivesItsEnergyForTenKilometresInAnHourAtSeventyKilograms()
        {
            Logbook logbook = new Logbook();
            DateTime start = Utc(9);
            logbook.Athlete.InfoEntries.EntryForDate(start.Date).WeightKilograms = 70;
            IActivity activity = logbook.Activities.Add(start);
            // The activity has no track, so only the entered 10 km and one hour, with
            // UseEnteredData set, describe its effort.
            activity.UseEnteredData = true;
            activity.TotalDistanceMetersEntered = 10000;
            activity.TotalTimeEntered = TimeSpan.FromHours(1);

            var expected = new Dictionary<ICalorieCalculationMethod, int>
            {
                { new Running(), 1211 }, { new Kayaking(), 741 }, { new RowingMachine(), 524 },
                { new StairStep(), 493 }, { new Skating(), 140 }, { new Cycling(), 280 },
                { new Swimming(), 770 }, { new Skiing(), 1050 },
            };
            // Each method must give exactly its expected whole number of calories for a 70 kg
            // athlete.
            foreach (var pair in expected)
                Assert.Equal(pair.Value, pair.Key.CalculateCaloriesExpended(logbook.Athlete, activity, ""));
        }

        private class CountingJob : IJob
        {
            public int Runs;
            public string Name { get { return "Count"; } }
            /// <summary>
            /// Counts runs, so the test can tell whether the manager has run the job yet.
            /// </summary>
            public void Run(IJobMonitor monitor) { Runs++; }
            public JobResults Results { get { return new JobResults(JobResults.FinishStatusType.Ok); } }
        }

        [Fact]
        public void JobRunThroughTheManagerReportsItsResult()
        {
            string notALogbook = Path.Combine(folder, "notes.logbook3");
            // The file holds text that is not XML, so loading it must end in an XmlException.
            File.WriteAllText(notALogbook, "not xml");
            LoadLogbook load = new LoadLogbook(notALogbook);
            CountingJob later = new CountingJob();

            // With true, the load job has already run when ScheduleJob returns; with false, the
            // counting job waits until RunScheduledJobs, as the counts of 0 and then 1 show.
            JobManager.Instance.ScheduleJob(load, new JobOptions(JobOptions.RunModeType.ForegroundSilent), true);
            JobManager.Instance.ScheduleJob(later, new JobOptions(JobOptions.RunModeType.ForegroundSilent), false);

            Assert.Equal(JobResults.FinishStatusType.ErrorException, load.Results.FinishStatus);
            Assert.IsAssignableFrom<XmlException>(load.Results.ErrorException);
            Assert.Equal(0, later.Runs);
            JobManager.Instance.RunScheduledJobs();
            Assert.Equal(1, later.Runs);
        }
    }
}
