/*
 * Draws the base map tiles for a map control as a layer, and can lay elevation shading tiles over
 * them. Center and zoom are read from the control on every refresh and draw, and the ready
 * listener is handed to each provider's DrawMap call. The base provider can be swapped at any time
 * through the setter, and refresh, draw and download status all skip it while it is null.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.Plugin.Routes;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.DrawLayers
{
    class MapTilesDrawLayer : IMapDrawLayer
    {
        private IMapControl control;
        private IMapImageReadyListener readyListener;
        private IMapTileProvider tileProvider;
        private IMapTileProvider elevationShadingTileProvider;

        public MapTilesDrawLayer(IMapControl control, IMapImageReadyListener readyListener, IMapTileProvider tileProvider)
        {
            this.control = control;
            this.readyListener = readyListener;
            this.tileProvider = tileProvider;
            // The shading provider is created once here and never replaced; the TileProvider
            // setter only swaps the base provider.
            this.elevationShadingTileProvider = new ElevationShadingOverlayTileProvider();
        }

        #region IMapDrawLayer Members

        public IMapTileProvider TileProvider
        {
            set
            {
                tileProvider = value;
            }
        }

        /// <summary>
        /// Does nothing until a base provider is set and the control has a center.
        /// </summary>
        public void RefreshMap()
        {
            if (tileProvider != null && control.Center != null)
            {
                tileProvider.Refresh(control.Control.ClientRectangle, control.Center, control.Zoom);
            }
        }

        /// <summary>
        /// int.MinValue is the smallest possible int, so no other layer can report a lower ZOrder.
        /// </summary>
        public int ZOrder
        {
            get { return int.MinValue; }
        }

        /// <summary>
        /// Reports the base provider's download queue size, not a fraction, or 0 when no provider
        /// is set; the shading provider's queue is not counted.
        /// </summary>
        public double DownloadStatus
        {
            get
            {
                if (tileProvider != null)
                {
                    return tileProvider.DownloadQueueSize;
                }
                return 0;
            }
        }

        public void Draw(IMapDrawContext drawContext)
        {
            if (tileProvider != null && control.Center != null)
            {
                try
                {
                    tileProvider.DrawMap(readyListener, drawContext.Graphics, drawContext.DrawRectangle, drawContext.ClipRectangle, control.Center, control.Zoom);
                    // The shading tiles are drawn after the base tiles on the same Graphics,
                    // rectangles, center and zoom, so they are painted over them. The preference
                    // is read on every draw, so toggling it shows on the next paint.
                    if (RoutesPlugin.Instance.Preferences.RouteControl.ShowElevationShadingOverlay)
                    {
                        elevationShadingTileProvider.DrawMap(readyListener, drawContext.Graphics, drawContext.DrawRectangle, drawContext.ClipRectangle, control.Center, control.Zoom);
                    }
                }
                catch (Exception ex)
                {
                    // An exception from either provider is written to the trace output and
                    // swallowed, so Draw returns normally.
                    Trace.WriteLine(ex.ToString());
                }
            }
        }
        #endregion
    }
}
