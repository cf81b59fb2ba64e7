/*
 * Imports the sample GPX run into a fresh logbook with its default categories and assigns the
 * first category. It then asks for the info lines of the track point 60 s after the start; at
 * least one line must have text.
 */
using System.IO;
using System.Runtime.CompilerServices;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl;
using DravoVanSoftware.Tests.ImportExport;
using Xunit;

namespace DravoVanSoftware.Tests.Maps
{
    /// <summary>
    /// A point clicked on an activity's track in the route map gets an info bubble: with the
    /// default preferences its lines are not empty.
    /// </summary>
    [Collection("Application instance")]
    public class RouteInfoBubbleTests
    {
        [Fact]
        public void ClickedActivityPointHasInfoLinesWithDefaultPreferences()
        {
            ImportFixture fixture = new ImportFixture();
            DravoVanSoftware.SportTracks.Data.Logbook.CreateDefaultActivityCategories(fixture.Logbook);
            IActivity run = Assert.Single(fixture.Import(FileImporterTests.Importer("gpx"), RunGpx()));
            run.Category = fixture.Logbook.ActivityCategories[0];
            PointSelectionInfo point = new PointSelectionInfo(new RouteControlItem(true, run), run.GPSRoute.StartTime.AddSeconds(60));

            string[] lines = point.InfoLines;

            Assert.Contains(lines, line => !string.IsNullOrEmpty(line));
        }

        /// <summary>
        /// CallerFilePath gives the path of this source file at compile time, so the sample is
        /// found in the source tree under ImportExport/Data rather than in the build output.
        /// </summary>
        private static string RunGpx([CallerFilePath] string source = "")
        {
            return Path.Combine(Path.GetDirectoryName(source), "..", "ImportExport", "Data", "run.gpx");
        }
    }
}
