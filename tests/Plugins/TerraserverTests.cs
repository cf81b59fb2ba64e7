using System.Drawing;
using System.IO;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.MapServer.Terraserver.com.microsoft.terraserver;
using DravoVanSoftware.SportTracks.MapServer.Terraserver.GPS;
using Xunit;

namespace DravoVanSoftware.Tests.Plugins
{
    /// <summary>
    /// Part 003 against the tile service stand-in (stubs/TerraserverService).
    /// </summary>
    public class TerraserverTests
    {
        /// <summary>
        /// A location maps to its UTM zone and tile, and the service client fetches that tile
        /// (SOAP GetTile) as a 200-pixel image.
        /// </summary>
        [Fact]
        public void TileOfALocationComesFromTheService()
        {
            UTMLocation utm = UTMProjection.ToUTM(new GPSLocation(47.6612f, -122.3054f));
            Assert.Equal("10T", utm.UTMZone);
            Assert.Equal(552152, utm.Easting, 0);
            Assert.Equal(5278879, utm.Northing, 0);
            IGPSLocation back = UTMProjection.FromUTM(utm);
            Assert.Equal(47.6612, back.LatitudeDegrees, 4);
            Assert.Equal(-122.3054, back.LongitudeDegrees, 4);

            using (new StandIn("TerraserverService/terraservice.py", "--port 8086"))
            {
                // built by reflection: the tests project does not reference System.Web.Services
                object service = System.Activator.CreateInstance(typeof(TileId).Assembly.GetType(typeof(TileId).Namespace + ".TerraService"));
                TileId tile = new TileId();
                tile.Theme = 1;
                tile.Scale = Scale.Scale1m;
                tile.Scene = 10;
                tile.X = (int)(utm.Easting / 200);
                tile.Y = (int)(utm.Northing / 200);
                using (Image image = Image.FromStream(new MemoryStream((byte[])service.GetType().GetMethod("GetTile").Invoke(service, new object[] { tile }))))
                {
                    Assert.Equal(new Size(200, 200), image.Size);
                }
            }
        }
    }
}
