/*
 * Tests the map tile provider: the tile URL it builds, where it draws each tile, and a full
 * download through a local stub tile server. The last test starts the stub as a child process on a
 * free port and points the tile URL setting at it and the cache at a temporary folder. It draws
 * once to queue the downloads, waits for the listener and the download queue, and draws again to
 * see the tiles come from the cache. Once the server has started, the finally block kills it and
 * removes the cache.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.Services.GoogleMaps;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;
using Xunit;

namespace DravoVanSoftware.Tests.Maps
{
    public class TileProviderTests
    {
        private static readonly IGPSLocation Seattle = new GPSLocation(47.6062f, -122.3321f);

        /// <summary>
        /// Provider zoom z asks the service for zoom 17 - ceil(z); columns outside the world wrap
        /// around; the layer names the map kind.
        /// </summary>
        [Fact]
        public void TileUrlInvertsZoomAndWrapsColumns()
        {
            // The format takes the layer letter, column, row and zoom in that order, as the local
            // URL set later shows.
            string format = DravoVanSoftware.SportTracks.Properties.Settings.Default.GoogleMaps_TileUrl;
            // zoom 15: 4 x 4 tiles, column -1 is column 3
            Assert.Equal(string.Format(format, "s", 3, 1, 2), GoogleMapsServer.TileUrl(-1, 1, 15, MapTileInfo.TileType.Satellite));
            // zoom 14.3 uses the tiles of zoom 15
            Assert.Equal(string.Format(format, "m", 0, 2, 2), GoogleMapsServer.TileUrl(4, 2, 14.3, MapTileInfo.TileType.Street));
        }

        /// <summary>
        /// The screen rectangle where a provider draws a tile is where its projection puts the
        /// corners of the area the tile covers.
        /// </summary>
        [Fact]
        public void TileDrawnWhereProjectionPutsItsArea()
        {
            IMapTileProvider street = GoogleMapsServer.Instance.MapTileProviders[0];
            Rectangle drawRect = new Rectangle(0, 0, 800, 600);
            foreach (double zoom in new double[] { 5, 9, 12 })
            {
                StreetMapProvider provider = new StreetMapProvider();
                // the tile under the center: found from the grid the provider draws
                int n = (int)Math.Pow(2, 17 - zoom);
                Point world = street.MapProjection.GPSToPixel(new GPSLocation(0, 0), zoom, Seattle);
                int x = (int)Math.Floor((world.X + n * 128.0) / 256), y = (int)Math.Floor((world.Y + n * 128.0) / 256);
                MapTileInfo tile = new MapTileInfo(x, y, zoom, MapTileInfo.TileType.Street);

                Rectangle rect = provider.MapImagePixelRect(tile, drawRect, Seattle, zoom);
                // Seattle is the map centre, so its tile must cover the screen centre (400,300).
                Assert.True(rect.Contains(400, 300), "zoom " + zoom);
                IGPSBounds bounds = GoogleMapsServer.TileBounds(tile);
                Point nw = street.MapProjection.GPSToPixel(Seattle, zoom, bounds.NorthWest);
                Point se = street.MapProjection.GPSToPixel(Seattle, zoom, bounds.SouthEast);
                // Corners projected relative to the centre are shifted by the screen centre and
                // must match the drawn rectangle within one pixel.
                Assert.InRange(nw.X + 400 - rect.Left, -1, 1);
                Assert.InRange(nw.Y + 300 - rect.Top, -1, 1);
                Assert.InRange(se.X + 400 - rect.Right, -1, 1);
                Assert.InRange(se.Y + 300 - rect.Bottom, -1, 1);
            }
        }

        private class Listener : IMapImageReadyListener
        {
            /// <summary>
            /// Set once the provider reports a region to repaint, so the test can wait for the
            /// first tile.
            /// </summary>
            public ManualResetEvent Ready = new ManualResetEvent(false);
            public IGPSBounds Bounds;

            public void InvalidateRegion(IGPSBounds bounds)
            {
                Bounds = bounds;
                Ready.Set();
            }
        }

        /// <summary>
        /// A missing tile is fetched from the tile service, saved, reported for repaint and drawn
        /// from the cache afterwards.
        /// </summary>
        [Fact]
        public void MissingTileIsFetchedCachedAndDrawn()
        {
            int port;
            // Binding to port 0 lets the system pick a free port; the probe is stopped so the stub
            // can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string script = Path.Combine(RepoRoot(), "stubs", "MapTileServer", "maptileserver.py");
            string cache = Path.Combine(Path.GetTempPath(), "maps-test-" + Guid.NewGuid().ToString("N"));
            Process server = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" --port " + port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            try
            {
                // Reading the stub's first output line waits until it is listening.
                server.StandardOutput.ReadLine(); // "serving on ..."
                DravoVanSoftware.SportTracks.Properties.Settings.Default["GoogleMaps_TileUrl"] =
                    "http://127.0.0.1:" + port + "/vt?lyrs={0}&x={1}&y={2}&z={3}";
                TileImageServer.CacheRootFolder = cache;

                IMapTileProvider street = GoogleMapsServer.Instance.MapTileProviders[0];
                Listener listener = new Listener();
                using (Bitmap bitmap = new Bitmap(256, 256))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    Rectangle rect = new Rectangle(0, 0, 256, 256);
                    // The first draw must return above zero while the tiles are not yet cached;
                    // after the downloads finish, the same draw must return zero.
                    Assert.True(street.DrawMap(listener, graphics, rect, rect, Seattle, 10) > 0);
                    Assert.True(listener.Ready.WaitOne(TimeSpan.FromSeconds(30)), "tile not reported");
                    Assert.NotNull(listener.Bounds);

                    // wait for the other tiles of the view, then everything draws from the cache
                    DateTime until = DateTime.Now.AddSeconds(30);
                    while (street.DownloadQueueSize > 0 && DateTime.Now < until)
                        Thread.Sleep(100);
                    Assert.Equal(0, street.DrawMap(listener, graphics, rect, rect, Seattle, 10));
                    Color center = bitmap.GetPixel(128, 128);
                    Color ground = Color.FromArgb(236, 232, 222);
                    Color line = Color.FromArgb(170, 160, 150);
                    // The centre pixel must have one of the two expected colours, ground or line.
                    Assert.True(center.ToArgb() == ground.ToArgb() || center.ToArgb() == line.ToArgb(), center.ToString());
                }
                Assert.NotEmpty(Directory.GetFiles(cache, "*.png", SearchOption.AllDirectories));
            }
            finally
            {
                server.Kill();
                server.WaitForExit();
                // An IOException while deleting the cache folder is ignored, so cleanup cannot
                // replace the test's own result.
                try { Directory.Delete(cache, true); } catch (IOException) { }
            }
        }

        private static string RepoRoot()
        {
            // Walks up from the test binaries' folder to the first folder that contains a stubs
            // folder; returns null if no parent has one.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (dir != null && !Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
