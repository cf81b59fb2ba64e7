/*
 * Supplies elevation-shading overlay tiles by plugging the base class's tile walk into the shared
 * ShadingTileImageServer instance, which handles cache checks, deletion, downloading and drawing.
 * Each zoom value from the base class is rounded up and clamped at MinimumZoom before it is used
 * as a tile zoom, and column indices are wrapped one world width. A download URL is built from the
 * wrapped column, the row and 17 minus the tile zoom.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping
{
    class ElevationShadingOverlayTileProvider : BaseMapTileProvider, IMapTileProvider
    {
        #region Private members

        private IMapProjection projection = new ShadingMercatorMapProjection ();
        private string baseUrl = Properties.Settings.Default.ElevationShading_TileUrl;

        #endregion

        #region IMapTileProvider members

        public Guid Id
        {
            get { return new Guid ("e1d5f19d-d621-463d-8251-94ce85956b49"); }
        }

        public string Name
        {
            get { return "Elevation Shading Overlay"; }
        }

        public override IMapProjection MapProjection
        {
            get { return projection; }
        }

        public double MinimumZoom
        {
            get
            {
                return -2;
            }
        }

        public double MaximumZoom
        {
            get { return 15; }
        }

        public bool SupportsFractionalZoom
        {
            get { return true; }
        }

        public void Refresh(Rectangle drawRectangle, IGPSLocation center, double zoomLevel)
        {
            ShadingTileImageServer.Instance.ClearDownloadQueue();
            // With zoomLevel 10 the loop runs i from 5 to 15, so zoom factors -5 through 5 are
            // passed and cached tiles for this view are deleted at each of those levels.
            for (int i = (int) Math.Max (MinimumZoom, zoomLevel - 5); i <= (int) MaximumZoom; i++)
            {
                DeleteCachedTilesAtZoomFactor (drawRectangle, center, zoomLevel, (int)(i-zoomLevel));
            }
        }

        public int DownloadQueueSize
        {
            get { return ShadingTileImageServer.Instance.DownloadQueueSize; }
        }

        public override int DrawMap(IMapImageReadyListener listener, Graphics graphics, Rectangle drawRectangle, Rectangle clipRectangle, IGPSLocation center, double zoomLevel)
        {
            // This must run before base.DrawMap, which overwrites the stored draw info; a
            // listener's first draw never clears the queue.
            if (HasDrawInfoChanged (listener, center, zoomLevel))
                ShadingTileImageServer.Instance.ClearDownloadQueue ();

            return base.DrawMap (listener, graphics, drawRectangle, clipRectangle, center, zoomLevel);
        }

        #endregion

        #region BaseMapTileProvider implementation

        protected override int DefaultTileSize
        {
            get { return 256; }
        }

        protected override bool IsTileCached (int x, int y, double zoom)
        {
            return ShadingTileImageServer.Instance.IsTileCached (x, y, GetTileZoom (zoom));
        }

        protected override void DeleteCachedTile (int x, int y, double zoom)
        {
            ShadingTileImageServer.Instance.DeleteCachedTile (x, y, GetTileZoom (zoom));
        }

        protected override bool DrawTile (IMapImageReadyListener listener, Graphics graphics, IGPSBounds tileBounds, int x, int y, double zoom, Point tilePt, int tileSize)
        {
            // Reporting true means the tile is not counted as missing even though nothing is
            // drawn.
            if (!ShouldDrawAtZoom (zoom))
                return true;

            int tileZoom = GetTileZoom (zoom);

            // Only the column is wrapped; rows outside the valid range were already skipped by the
            // base class.
            x = GetTileX (x, tileZoom);

            string tileUrl = GetDownloadUrl (x, y, zoom);
            // An empty URL also reports the tile as drawn.
            if (tileUrl.Length > 0)
            {
                return ShadingTileImageServer.Instance.DrawTile (listener, graphics, tileBounds, x, y, tileZoom, tilePt, tileSize, tileUrl);
            }

            return true;
        }

        private bool ShouldDrawAtZoom (double zoom)
        {
            return Math.Ceiling (zoom) >= 0;
        }

        private int GetTileZoom (double zoom)
        {
            // For example, 3.2 becomes 4 and -3 is clamped to -2.
            return (int)Math.Ceiling (Math.Max (MinimumZoom, zoom));
        }

        private int GetTileX (int x, int zoom)
        {
            // This is the tile count per row at this zoom, e.g. 4 at zoom 15, so x = -1 becomes 3
            // and x = 4 becomes 0; only one width is added or removed.
            int effective = (int)Math.Pow (2, 17-zoom);
            if (x < 0)
            {
                x += effective;
            }
            else if (x >= effective)
            {
                x -= effective;
            }

            return x;
        }

        private string GetDownloadUrl (int x, int y, double zoom)
        {
            // The format receives x, y and 17 minus the tile zoom, e.g. 2 at tile zoom 15.
            int effZoom = 17 - GetTileZoom (zoom);
            return string.Format (baseUrl, x.ToString (), y.ToString (), effZoom.ToString ());
        }

        #endregion
    }
}
