/*
 * Builds one activity through the import fixture, writes it with an export action and reads it
 * back with the importer chosen for that extension, then compares the fields. The KML test instead
 * checks the document built for the globe viewer. Each export method is non-public and is called
 * by reflection. Each test gets its own temporary folder, which is made in the constructor and
 * deleted with its files in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.Actions.Activity;
using DravoVanSoftware.SportTracks.Xml.Google;
using Xunit;

namespace DravoVanSoftware.Tests.ImportExport
{
    /// <summary>
    /// An activity made here is exported by the export action and read back by the importer the
    /// wizard uses for that file type; the KML for the globe viewer is checked as it is handed over.
    /// </summary>
    [Collection("Application instance")]
    public class RoundTripTests : IDisposable
    {
        private static readonly DateTime T0 = new DateTime(2024, 6, 1, 7, 30, 0, DateTimeKind.Utc);
        /// <summary>
        /// A GUID in "N" form, 32 hex digits with no hyphens, makes the folder unique to this test
        /// instance.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "importexport-" + Guid.NewGuid().ToString("N"));

        public RoundTripTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Five minutes: a point every 30 s, heart rate 100 + s/6, two laps, a marker at 500 m
        /// and a timer pause from 120 s to 150 s.
        /// </summary>
        internal static IActivity Run(ImportFixture fixture)
        {
            // Added through the fixture, so it is in the logbook with its category set. The next
            // Import clears Added first, so the built run is never among the activities read back.
            IActivity activity = fixture.AddActivity(T0);
            activity.Name = "Lunch run";
            activity.Notes = "Out and back";
            activity.GPSRoute = new GPSRoute2();
            activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries2();
            // s takes 0, 30, …, 300, giving 11 route points and 11 heart-rate values. Latitude
            // rises 0.0006 degrees per step to 46.506, elevation goes from 500 to 530 m and heart
            // rate from 100 to 150.
            for (int s = 0; s <= 300; s += 30)
            {
                activity.GPSRoute.Add(T0.AddSeconds(s), new GPSPoint(46.5f + s * 0.00002f, 7.25f, 500 + s / 10f));
                activity.HeartRatePerMinuteTrack.Add(T0.AddSeconds(s), 100 + s / 6f);
            }
            // Two laps of 150 s each, 330 m then 340 m, back to back. The pause below lies inside
            // the first lap.
            activity.Laps.Add(T0, TimeSpan.FromSeconds(150)).TotalDistanceMeters = 330;
            activity.Laps.Add(T0.AddSeconds(150), TimeSpan.FromSeconds(150)).TotalDistanceMeters = 340;
            activity.DistanceMarkersMeters.Add(500);
            activity.TimerPauses.Add(new ValueRange<DateTime>(T0.AddSeconds(120), T0.AddSeconds(150)));
            activity.TotalCalories = 61;
            return activity;
        }

        private string Export(object action, string name)
        {
            string file = Path.Combine(folder, name);
            // The action must have a non-public instance method named Export that takes the file
            // path. Any exception it throws arrives wrapped in a TargetInvocationException.
            action.GetType().GetMethod("Export", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(action, new object[] { file });
            return file;
        }

        private static void SameRoute(IGPSRoute expected, IGPSRoute actual)
        {
            Assert.Equal(expected.Count, actual.Count);
            for (int i = 0; i < expected.Count; i++)
            {
                // Expected times are already UTC, so only the read-back times are converted.
                // Positions are compared to 5 decimals and elevation to 2.
                Assert.Equal(expected.EntryDateTime(expected[i]), actual.EntryDateTime(actual[i]).ToUniversalTime());
                Assert.Equal(expected[i].Value.LatitudeDegrees, actual[i].Value.LatitudeDegrees, 5);
                Assert.Equal(expected[i].Value.LongitudeDegrees, actual[i].Value.LongitudeDegrees, 5);
                Assert.Equal(expected[i].Value.ElevationMeters, actual[i].Value.ElevationMeters, 2);
            }
        }

        [Fact]
        public void GpxExportReadsBackTheRouteNameAndNotes()
        {
            ImportFixture fixture = new ImportFixture();
            IActivity run = Run(fixture);
            // Selection hands the action the run as its only selected item, as a view would.
            string file = Export(new ExportToGPX(new Selection(run)), "run.gpx");

            IActivity back = Assert.Single(fixture.Import(FileImporterTests.Importer("gpx"), file));
            Assert.Equal(T0, back.StartTime.ToUniversalTime());
            Assert.Equal("Lunch run", back.Name);
            Assert.Equal("Out and back", back.Notes);
            SameRoute(run.GPSRoute, back.GPSRoute);
        }

        [Fact]
        public void FitlogExportReadsBackTheWholeActivity()
        {
            ImportFixture fixture = new ImportFixture();
            IActivity run = Run(fixture);
            // One lap climbs and one falls, so the sign of the elevation change is checked as well
            // as its size.
            run.Laps[0].ElevationChangeMeters = 15;
            run.Laps[1].ElevationChangeMeters = -20;
            string file = Export(new ExportToFitlog(new Selection(run)), "run.fitlog");

            IActivity back = Assert.Single(fixture.Import(FileImporterTests.Importer("fitlog"), file));
            Assert.Equal(T0, back.StartTime.ToUniversalTime());
            Assert.Equal("Lunch run", back.Name);
            Assert.Equal("Out and back", back.Notes);
            // The category read back must be the very category object the logbook already holds,
            // not a new one.
            Assert.Same(run.Category, back.Category);
            Assert.Equal(61, back.TotalCalories, 1);
            SameRoute(run.GPSRoute, back.GPSRoute);
            Assert.Equal(run.HeartRatePerMinuteTrack.Count, back.HeartRatePerMinuteTrack.Count);
            for (int i = 0; i < run.HeartRatePerMinuteTrack.Count; i++)
                Assert.Equal(run.HeartRatePerMinuteTrack[i].Value, back.HeartRatePerMinuteTrack[i].Value, 2);
            Assert.Equal(2, back.Laps.Count);
            Assert.Equal(T0.AddSeconds(150), back.Laps[1].StartTime.ToUniversalTime());
            Assert.Equal(TimeSpan.FromSeconds(150), back.Laps[1].TotalTime);
            Assert.Equal(340, back.Laps[1].TotalDistanceMeters, 1);
            Assert.Equal(15, back.Laps[0].ElevationChangeMeters, 1);
            Assert.Equal(-20, back.Laps[1].ElevationChangeMeters, 1);
            Assert.Equal(new float[] { 500 }, back.DistanceMarkersMeters);
            IValueRange<DateTime> pause = Assert.Single(back.TimerPauses);
            Assert.Equal(T0.AddSeconds(120), pause.Lower.ToUniversalTime());
            Assert.Equal(T0.AddSeconds(150), pause.Upper.ToUniversalTime());
        }

        [Fact]
        public void FitlogExportReadsBackTheHemoglobinTracksWithoutEmptyPoints()
        {
            ImportFixture fixture = new ImportFixture();
            IActivity run = Run(fixture);
            run.TotalHemoglobinConcentrationTrack = new NumericTimeDataSeries2();
            run.SaturatedHemoglobinPercentTrack = new NumericTimeDataSeries2();
            // s takes 15, 45, …, 285, giving ten samples per track, each 15 s off the route's 30 s
            // grid. Total concentration runs from 12.15 to 14.85 and saturation from 61.5 to 88.5.
            for (int s = 15; s < 300; s += 30)
            {
                run.TotalHemoglobinConcentrationTrack.Add(T0.AddSeconds(s), 12 + s / 100f);
                run.SaturatedHemoglobinPercentTrack.Add(T0.AddSeconds(s), 60 + s / 10f);
            }
            string file = Export(new ExportToFitlog(new Selection(run)), "run.fitlog");

            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            // Every pt element in the file must carry more than one attribute. One with a single
            // attribute counts as an empty point, and its XML becomes the failure message.
            foreach (XmlNode pt in doc.SelectNodes("//*[local-name()='pt']"))
                Assert.True(pt.Attributes.Count > 1, pt.OuterXml);
            IActivity back = Assert.Single(fixture.Import(FileImporterTests.Importer("fitlog"), file));
            // Exactly ten points per track show that none were added or dropped on the way out or
            // back.
            Assert.Equal(10, back.TotalHemoglobinConcentrationTrack.Count);
            Assert.Equal(10, back.SaturatedHemoglobinPercentTrack.Count);
            for (int i = 0; i < 10; i++)
            {
                Assert.Equal(run.TotalHemoglobinConcentrationTrack[i].Value, back.TotalHemoglobinConcentrationTrack[i].Value, 2);
                Assert.Equal(run.SaturatedHemoglobinPercentTrack[i].Value, back.SaturatedHemoglobinPercentTrack[i].Value, 2);
            }
            // The track keeps its own start, 15 s after the activity's start, rather than taking
            // the activity start.
            Assert.Equal(T0.AddSeconds(15), back.SaturatedHemoglobinPercentTrack.StartTime.ToUniversalTime());
        }

        [Fact]
        public void KmlForTheGlobeViewerDrawsTheRouteLine()
        {
            ImportFixture fixture = new ImportFixture();
            IActivity run = Run(fixture);

            // The run is passed directly as a route item, and the options are left at their
            // defaults.
            XmlDocument kml = ExportToGoogleEarth.CreateDocument(new List<IGPSRouteItem> { run }, new KmlConvert.OptionsInfo());

            XmlNode line = kml.SelectSingleNode("//*[local-name()='LineString']/*[local-name()='coordinates']");
            // Coordinates are separated by a newline plus one space, so the piece count must equal
            // the route's 11 points. Any other separator would give a single piece.
            string[] points = line.InnerText.Split(new string[] { Environment.NewLine + " " }, StringSplitOptions.None);
            Assert.Equal(run.GPSRoute.Count, points.Length);
            // Each piece reads longitude first, then latitude, as KML orders them.
            string[] last = points[points.Length - 1].Split(',');
            Assert.Equal(run.GPSRoute[run.GPSRoute.Count - 1].Value.LongitudeDegrees, XmlConvert.ToSingle(last[0]), 5);
            Assert.Equal(run.GPSRoute[run.GPSRoute.Count - 1].Value.LatitudeDegrees, XmlConvert.ToSingle(last[1]), 5);
            Assert.Contains("Created by SportTracks", kml.SelectSingleNode("//*[local-name()='description']").InnerText);
        }
    }
}
