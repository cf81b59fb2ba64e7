/*
 * Imports the sample GPX run and shows it in a 1000-pixel-square tiled map backed by the
 * Terraserver aerial provider. It puts a direction arrows layer on a stub route control over that
 * map, then centres and zooms the map to the track's bounds. The test fails if any of this throws,
 * and it requires the fitted zoom to be below 4.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.MapServer.Terraserver.MapProvider;
using DravoVanSoftware.SportTracks.Plugin.Mapping;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl;
using DravoVanSoftware.Tests.ImportExport;
using Xunit;

namespace DravoVanSoftware.Tests.Maps
{
    /// <summary>
    /// A short activity shown on a Terraserver map: zooming the map to fit it redraws the route's
    /// direction arrows, which are placed by projecting the track a few zoom levels finer.
    /// </summary>
    [Collection("Application instance")]
    public class TerraserverRouteArrowsTests
    {
        [Fact]
        public void FittingAShortRouteOnTerraserverMapDrawsItsArrows()
        {
            ImportFixture fixture = new ImportFixture();
            IActivity run = Assert.Single(fixture.Import(FileImporterTests.Importer("gpx"), RunGpx()));
            TiledImageMapControl map = new TiledImageMapControl(new MapProviderTileProvider(new AerialMapProvider()));
            map.Size = new Size(1000, 1000);
            TestRouteControl control = new TestRouteControl
            {
                MapControl = map,
                Items = new IRouteControlItem[] { new RouteControlItem(true, run) },
                SelectedItems = new List<IRouteControlSelection>(),
                Visible = true
            };
            // The layer is built with null as its first argument and the stub control as its
            // second; the test keeps no reference to it.
            new RouteDirectionArrowsLayer(null, control);

            List<IGPSPoint> points = new List<IGPSPoint>();
            foreach (ITimeValueEntry<IGPSPoint> entry in run.GPSRoute)
                points.Add(entry.Value);
            IGPSBounds bounds = GPSBounds.FromGPSPoints(points);
            // The zoom comes from ComputeZoomToFit on the bounds of every track point.
            map.SetLocation(bounds.Center, map.ComputeZoomToFit(bounds));

            Assert.True(map.Zoom < 4);
        }

        /// <summary>
        /// Resolves the sample file relative to this source file's folder, not the build output.
        /// </summary>
        private static string RunGpx([CallerFilePath] string source = "")
        {
            return Path.Combine(Path.GetDirectoryName(source), "..", "ImportExport", "Data", "run.gpx");
        }
    }
}
