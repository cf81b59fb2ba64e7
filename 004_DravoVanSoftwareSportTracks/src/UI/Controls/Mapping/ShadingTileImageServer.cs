/*
 * Gives the elevation shading layer one shared tile store and the projection that places its
 * tiles. Calls go to a TileImageServer caching under the "Shading" folder, with x, y and zoom
 * turned into its key, and the projection maps the map control's zoom onto the tile zoom.
 */
using System.Drawing;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping
{
    /// <summary>
    /// Cache and downloads of the elevation shading tiles; a downloaded tile repaints the map area
    /// it covers.
    /// </summary>
    internal class ShadingTileImageServer
    {
        private static ShadingTileImageServer instance;
        private TileImageServer server = new TileImageServer("Shading");

        public static ShadingTileImageServer Instance
        {
            get
            {
                // Created on first use and then kept.
                if (instance == null)
                    instance = new ShadingTileImageServer();
                return instance;
            }
        }

        public bool IsTileCached(int x, int y, int zoom)
        {
            return server.IsTileCached(TileKey(x, y, zoom));
        }

        public void DeleteCachedTile(int x, int y, int zoom)
        {
            server.DeleteCachedTile(TileKey(x, y, zoom));
        }

        /// <summary>
        /// True when the tile was drawn or is known to be missing; false means a download was
        /// queued, and its completion, run on the download thread, asks the listener to repaint
        /// tileBounds.
        /// </summary>
        public bool DrawTile(IMapImageReadyListener listener, Graphics graphics, IGPSBounds tileBounds, int x, int y, int zoom, Point tilePt, int tileSize, string tileUrl)
        {
            return server.DrawTile(graphics, TileKey(x, y, zoom), tileUrl, tilePt, tileSize,
                delegate() { listener.InvalidateRegion(tileBounds); });
        }

        public void ClearDownloadQueue()
        {
            server.ClearDownloadQueue();
        }

        public int DownloadQueueSize
        {
            get { return server.DownloadQueueSize; }
        }

        private static string TileKey(int x, int y, int zoom)
        {
            // Example: x 3, y 5, zoom 10 gives "10/3/5", which TileImageServer stores as
            // Shading/10/3/5.png under its cache root.
            return zoom + "/" + x + "/" + y;
        }
    }

    /// <summary>
    /// Projection of the shading tiles: Mercator of 256-pixel tiles at zoom 17 - zoomLevel, the
    /// inverted zoom of the map control.
    /// </summary>
    internal class ShadingMercatorMapProjection : IMapProjection
    {
        public Point GPSToPixel(IGPSLocation origin, double zoomLevel, IGPSLocation gps)
        {
            // Example: map zoom 5 asks for tile zoom 12, so a lower map zoom gives a higher tile
            // zoom.
            return MercatorMapProjection.GPSToPixel(256, origin, 17 - zoomLevel, gps);
        }

        public IGPSLocation PixelToGPS(IGPSLocation origin, double zoomLevel, Point pixel)
        {
            return MercatorMapProjection.PixelToGPS(256, origin, 17 - zoomLevel, pixel);
        }
    }
}
