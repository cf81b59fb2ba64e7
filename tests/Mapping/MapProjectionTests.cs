/*
 * Tests the 256-pixel Mercator projection in four ways: a location projected to pixels and back
 * lands within a pixel, pixels counted from the world centre give the tile numbers tile servers
 * use, panning by a pixel offset keeps the dragged point under the mouse, and ground resolution
 * follows the Web Mercator formula. TileProjection wraps the static MercatorMapProjection calls as
 * an IMapProjection, so the MapUtils helpers can use them.
 */
using System;
using System.Drawing;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;
using Xunit;

namespace DravoVanSoftware.Tests.Mapping
{
    public class MapProjectionTests
    {
        private const int TileSize = 256;

        /// <summary>
        /// 256-pixel Mercator tiles at standard zoom levels, as the tile providers wrap it.
        /// </summary>
        private class TileProjection : IMapProjection
        {
            public Point GPSToPixel(IGPSLocation origin, double zoomLevel, IGPSLocation gps)
            {
                return MercatorMapProjection.GPSToPixel(TileSize, origin, zoomLevel, gps);
            }

            public IGPSLocation PixelToGPS(IGPSLocation origin, double zoomLevel, Point pixel)
            {
                return MercatorMapProjection.PixelToGPS(TileSize, origin, zoomLevel, pixel);
            }
        }

        [Fact]
        public void LocationToPixelAndBackStaysWithinOnePixel()
        {
            IGPSLocation origin = new GPSLocation(47.3769f, 8.5417f);
            IGPSLocation[] locations = { new GPSLocation(47.40f, 8.60f), new GPSLocation(-22.9068f, -43.1729f), new GPSLocation(64.1466f, -21.9426f) };
            foreach (double zoom in new double[] { 3, 10, 14.5, 17 })
            {
                // The world is 256·2^zoom pixels wide across 360 degrees, so at zoom 10 one pixel
                // spans 360/262144 ≈ 0.00137 degrees of longitude. A latitude pixel is never
                // larger, since Mercator stretches north-south by 1/cos(latitude).
                double degreesPerPixel = 360.0 / (TileSize * Math.Pow(2, zoom));
                foreach (IGPSLocation location in locations)
                {
                    Point pixel = MercatorMapProjection.GPSToPixel(TileSize, origin, zoom, location);
                    IGPSLocation back = MercatorMapProjection.PixelToGPS(TileSize, origin, zoom, pixel);
                    Assert.InRange(Math.Abs(back.LongitudeDegrees - location.LongitudeDegrees), 0, degreesPerPixel);
                    Assert.InRange(Math.Abs(back.LatitudeDegrees - location.LatitudeDegrees), 0, degreesPerPixel);
                }
                // At every zoom tested, the origin itself projects to (0,0).
                Assert.Equal(Point.Empty, MercatorMapProjection.GPSToPixel(TileSize, origin, zoom, origin));
            }
        }

        [Theory]
        [InlineData(47.3769f, 8.5417f, 10, 536, 358)]
        [InlineData(-22.9068f, -43.1729f, 12, 1556, 2315)]
        [InlineData(64.1466f, -21.9426f, 5, 14, 8)]
        public void LocationFallsInTheTileTheServersNumberIt(float latitude, float longitude, int zoom, int tileX, int tileY)
        {
            // Pixels count from the origin; (0,0) is the middle of the world square.
            double half = TileSize * Math.Pow(2, zoom) / 2;
            Point pixel = MercatorMapProjection.GPSToPixel(TileSize, new GPSLocation(0, 0), zoom, new GPSLocation(latitude, longitude));

            // Example for the last case: at zoom 5 the world is 8192 pixels and half is 4096.
            // Longitude -21.94 lies about 3596 pixels from the west edge, so pixel.X ≈ -500 and
            // floor((4096 - 500)/256) = 14.
            Assert.Equal(tileX, (int)Math.Floor((half + pixel.X) / TileSize));
            Assert.Equal(tileY, (int)Math.Floor((half + pixel.Y) / TileSize));
        }

        [Fact]
        public void PanningKeepsTheDraggedPointUnderTheMouse()
        {
            IMapProjection projection = new TileProjection();
            IGPSLocation center = new GPSLocation(47.3769f, 8.5417f);

            IGPSLocation newCenter = MapUtils.CalculateOffsetLocation(projection, 12, center, new Point(100, 50));

            // The content moved right and down, so the view now looks further west and north.
            Assert.True(newCenter.LongitudeDegrees < center.LongitudeDegrees);
            Assert.True(newCenter.LatitudeDegrees > center.LatitudeDegrees);
            // Projected from the new centre, the old centre lies exactly 100 px right and 50 px
            // down, where the drag left it.
            Assert.Equal(new Point(100, 50), projection.GPSToPixel(newCenter, 12, center));
        }

        [Fact]
        public void MetersPerPixelShrinkWithLatitudeAndZoom()
        {
            IMapProjection projection = new TileProjection();
            // Web Mercator ground resolution: 156543.03 m per pixel at the equator at zoom 0.
            double expected = 156543.03 * Math.Cos(47 * Math.PI / 180) / Math.Pow(2, 15);

            Assert.Equal(expected, MapUtils.HorizontalMetersPerPixel(projection, new GPSLocation(47, 8), 15), expected * 0.005);
            // A null location is taken as the equator, giving about 4.78 m per pixel at zoom 15;
            // both checks allow 0.5 percent.
            Assert.Equal(156543.03 / Math.Pow(2, 15), MapUtils.HorizontalMetersPerPixel(projection, null, 15), 156543.03 / Math.Pow(2, 15) * 0.005);
        }
    }
}
