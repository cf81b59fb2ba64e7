/*
 * Shows map imagery supplied by a tile provider. The constructor wraps the provider in a tiles
 * draw layer and registers it with the base control. The projection and zoom limits are read
 * straight from the provider. This control is also the layer's image-ready listener: when tiles
 * arrive, InvalidateRegion moves onto the control's thread and repaints only the screen rectangle
 * that covers the reported GPS bounds. Each paint and each such invalidation copies the layer's
 * download status onto the control.
 */
using DravoVanSoftware.Common.Visuals.Mapping;
using System.Drawing;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping.DrawLayers;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping
{
    internal class TiledImageMapControl : Rendered2DMapControl, IMapImageReadyListener
    {
        private delegate void InvalidateRegionCallback(IGPSBounds bounds);

        private MapTilesDrawLayer tilesDrawLayer;
        private IMapTileProvider tileProvider;

        public TiledImageMapControl(IMapTileProvider tileProvider)
            : base()
        {
            this.tileProvider = tileProvider;
            this.tilesDrawLayer = new MapTilesDrawLayer(this, this, tileProvider);
            AddDrawLayer(tilesDrawLayer);
        }

        public override IMapProjection MapProjection
        {
            get
            {
                return tileProvider.MapProjection;
            }
        }

        public override double MaximumZoom
        {
            get
            {
                return tileProvider.MaximumZoom;
            }
        }

		  /// <summary>
		  /// The layer is refreshed first, and then the whole control is invalidated so it redraws
		  /// from the layer's new state.
		  /// </summary>
		  public override void RefreshMap()
		  {
			  tilesDrawLayer.RefreshMap();
			  this.Invalidate();
		  }

        protected override bool SupportsFractionalZoom
        {
            get
            {
                return tileProvider.SupportsFractionalZoom;
            }
        }

        protected override double MinimumZoom
        {
            get
            {
                return tileProvider.MinimumZoom;
            }
        }

        #region IMapImageReadyListener Members

        public void InvalidateRegion(IGPSBounds bounds)
        {
            // A hidden or disposed control has nothing to repaint, and calling Invoke on a
            // disposed control would fail.
            if (this.Visible && !this.IsDisposed)
            {
                try
                {
                    // Invoke runs the handler synchronously on the thread that owns the control,
                    // whatever thread reports the tiles, and the caller waits until it finishes.
                    this.Invoke(new InvalidateRegionCallback(HandleInvalidateRegion), new object[] { bounds });
                }
                catch
                {
                    // Do nothing.  For some reason trying to invoke
                    // while closing the app throws an exception.
                }
            }
        }

        #endregion

        protected override void DrawControlContent(Graphics graphics, Rectangle drawRect, Rectangle clipRect)
        {
            base.DrawControlContent(graphics, drawRect, clipRect);
            // The status is read after the layers have painted, so it reflects the tiles just
            // drawn.
            this.DownloadStatus = tilesDrawLayer.DownloadStatus;
        }

        private void HandleInvalidateRegion(IGPSBounds bounds)
        {
            if (tileProvider != null && base.Center != null)
            {
                // Pixels from the projection are shifted by half the control size so that the map
                // center sits in the middle of the control; in a 400x300 control, a projected
                // point (-50, 20) lands at (150, 170).
                Point offsetPoint = new Point(this.Width / 2, this.Height / 2);
                Point pt1 = tileProvider.MapProjection.GPSToPixel(base.Center, base.Zoom, bounds.NorthWest);
                pt1.Offset(offsetPoint);
                Point pt2 = tileProvider.MapProjection.GPSToPixel(base.Center, base.Zoom, bounds.SouthEast);
                pt2.Offset(offsetPoint);

                // NorthWest gives the top-left corner and SouthEast the bottom-right, so bounds
                // that map to zero or negative width or height invalidate nothing.
                Rectangle invalidRect = new Rectangle(pt1, new Size(pt2.X - pt1.X, pt2.Y - pt1.Y));
                if (!invalidRect.IsEmpty && invalidRect.Width > 0 && invalidRect.Height > 0)
                {
                    this.Invalidate(invalidRect);
                }
            }
            // The status is refreshed even when no rectangle was invalidated or no center is set
            // yet.
            this.DownloadStatus = tilesDrawLayer.DownloadStatus;
        }
    }
}
