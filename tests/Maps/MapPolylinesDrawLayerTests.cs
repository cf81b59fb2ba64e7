/*
 * Checks that clearing a polyline layer invalidates the area where the line was drawn. A 420 px
 * tiled map is centred at zoom 5 and a two-point red line is added. The start point's pixel must
 * then lie in one of the rectangles invalidated by Clear.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.Services.GoogleMaps;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping.DrawLayers;
using Xunit;

namespace DravoVanSoftware.Tests.Maps
{
    [Collection("Application instance")]
    public class MapPolylinesDrawLayerTests
    {
        /// <summary>
        /// Clearing the polylines shown on a map repaints the area where they were drawn.
        /// </summary>
        [Fact]
        public void ClearRepaintsTheAreaOfTheShownPolylines()
        {
            using (TiledImageMapControl map = new TiledImageMapControl(GoogleMapsServer.Instance.MapTileProviders[0]))
            {
                map.Size = new Size(420, 420);
                // Reading Handle creates the window so that invalidation raises Invalidated.
                IntPtr handle = map.Handle;
                map.SetLocation(new GPSLocation(47.663f, -122.305f), 5);
                IGPSPoint start = new GPSPoint(47.662f, -122.306f, 0);
                MapPolylinesDrawLayer layer = new MapPolylinesDrawLayer(map, 0);
                layer.Add(new IMapOverlay[] { new MapPolyline(new IGPSPoint[] { start, new GPSPoint(47.664f, -122.304f, 0) }, 2, Color.Red) });
                // The projection gives the pixel relative to the map centre. Adding half of the
                // 420 px size moves it into control coordinates.
                Point startPixel = map.MapProjection.GPSToPixel(map.Center, map.Zoom, start);
                startPixel.Offset(210, 210);
                // Recording starts after the line is added, so only rectangles invalidated from
                // here on count.
                List<Rectangle> invalidated = new List<Rectangle>();
                map.Invalidated += delegate(object sender, InvalidateEventArgs e) { invalidated.Add(e.InvalidRect); };

                layer.Clear();

                Assert.Contains(invalidated, rect => rect.Contains(startPixel));
            }
        }
    }
}
