using System;
using System.Drawing;
using System.IO;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.SportTracks.MapServer.Terraserver;
using Xunit;

namespace DravoVanSoftware.Tests.Plugins
{
    /// <summary>
    /// Part 003 against the tile service stand-in (stubs/TerraserverService).
    /// </summary>
    public class TerraserverTests
    {
        private class Listener : IMapImageReadyListener
        {
            public int Ready;
            public void NotifyMapImageReady(object mapImage) { Ready++; }
        }

        /// <summary>
        /// The aerial map around a location first asks the service for its missing tiles, then
        /// draws them from the cache: the tiles of the location's UTM zone and grid, fetched with
        /// SOAP GetTile and drawn where they belong.
        /// </summary>
        [Fact]
        public void MapDrawsTilesFetchedFromTheService()
        {
            string cache = StandIn.Temp("webfiles");
            Recorder<IInternetSettings> internet = new Recorder<IInternetSettings>();
            Recorder<ISystemPreferences> preferences = new Recorder<ISystemPreferences>();
            preferences.Values["InternetSettings"] = internet.Object;
            Recorder<IApplicationConfigurationInfo> configuration = new Recorder<IApplicationConfigurationInfo>();
            configuration.Values["CommonWebFilesFolder"] = cache;
            Recorder<IApplication> application = new Recorder<IApplication>();
            application.Values["SystemPreferences"] = preferences.Object;
            application.Values["Configuration"] = configuration.Object;
            TerraserverPlugin.Instance.Application = application.Object;
            try
            {
                using (new StandIn("TerraserverService/terraservice.py", "--port 8086"))
                using (Bitmap map = new Bitmap(400, 300))
                using (Graphics graphics = Graphics.FromImage(map))
                {
                    IMapProvider aerial = new ExtendMapProviders().MapProviders[0];
                    Listener listener = new Listener();
                    Rectangle rectangle = new Rectangle(0, 0, 400, 300);
                    IGPSLocation center = new GPSLocation(47.6612f, -122.3054f);
                    // zoom level 5: 1 m per pixel, tiles of 200 m
                    int missing = aerial.DrawMap(listener, graphics, rectangle, rectangle, center, 5);
                    Assert.True(missing > 0);
                    DateTime end = DateTime.Now.AddSeconds(20);
                    while (missing > 0 && DateTime.Now < end)
                    {
                        System.Threading.Thread.Sleep(100);
                        missing = aerial.DrawMap(listener, graphics, rectangle, rectangle, center, 5);
                    }
                    Assert.Equal(0, missing);
                    Assert.True(listener.Ready >= 6);
                    // drawn all over in the aerial ground colour of the stand-in's tiles, but for
                    // their grid lines
                    int ground = 0, samples = 0;
                    for (int x = 1; x < 400; x += 7)
                        for (int y = 1; y < 300; y += 7, samples++)
                            if (map.GetPixel(x, y).ToArgb() == Color.FromArgb(96, 122, 78).ToArgb())
                                ground++;
                    Assert.True(ground > samples * 9 / 10);
                }
            }
            finally
            {
                TerraserverPlugin.Instance.Application = null;
                Directory.Delete(cache, true);
            }
        }
    }
}
