using System.Drawing;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.MapServer.Terraserver.MapProvider;
using DravoVanSoftware.SportTracks.Plugin.Mapping;
using DravoVanSoftware.SportTracks.Services.GoogleMaps;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.Tests.ImportExport;
using Xunit;

namespace DravoVanSoftware.Tests.Maps
{
    [Collection("Application instance")]
    public class ZoomToFitTests
    {
        /// <summary>
        /// Fit to window shows a 1.1 km wide track inside a 420 px map, neither off-screen nor
        /// shrunk below half the map, on the street map and on Terraserver's topographic map,
        /// whose zoom levels follow a table of metres per pixel.
        /// </summary>
        [Fact]
        public void FittedTrackFillsTheMapOnStreetAndTopographicMaps()
        {
            IGPSBounds bounds = new GPSBounds(new GPSLocation(47.665f, -122.313f), new GPSLocation(47.661f, -122.298f));
            foreach (TiledImageMapControl map in new TiledImageMapControl[] {
                new TiledImageMapControl(GoogleMapsServer.Instance.MapTileProviders[0]),
                new TiledImageMapControl(new MapProviderTileProvider(new TopoMapProvider())) })
            {
                map.Size = new Size(420, 420);
                map.SetLocation(bounds.Center, map.ComputeZoomToFit(bounds));

                Point nw = map.MapProjection.GPSToPixel(map.Center, map.Zoom, bounds.NorthWest);
                Point se = map.MapProjection.GPSToPixel(map.Center, map.Zoom, bounds.SouthEast);
                Assert.InRange(nw.X, -210, 0);
                Assert.InRange(se.X, 0, 210);
                Assert.InRange(se.X - nw.X, 200, 420);
                map.Dispose();
            }
        }

        /// <summary>
        /// Fit to window with a selected activity that has no GPS track and whose route is not
        /// displayed leaves the map alone instead of failing.
        /// </summary>
        [Fact]
        public void FitToWindowSkipsSelectedActivityWithoutTrack()
        {
            ImportFixture fixture = new ImportFixture();
            IActivity noTrack = fixture.Logbook.Activities.Add(new System.DateTime(2026, 3, 14, 12, 0, 0, System.DateTimeKind.Utc));
            using (RouteControl control = new RouteControl())
            {
                control.SelectedItems = new IRouteControlSelection[] { new RouteControlSelection(new RouteControlItem(false, noTrack)) };
                control.FitToWindow();
            }
        }
    }
}
