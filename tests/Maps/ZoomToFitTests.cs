using System.Drawing;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.MapServer.Terraserver.MapProvider;
using DravoVanSoftware.SportTracks.Plugin.Mapping;
using DravoVanSoftware.SportTracks.Services.GoogleMaps;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;
using Xunit;

namespace DravoVanSoftware.Tests.Maps
{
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
    }
}
