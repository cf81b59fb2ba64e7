using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl
{
    /// <summary>
    /// Z orders of the route control layers that are not written inline.
    /// </summary>
    internal static class MapOverlayZIndex
    {
        public const int ROUTE_GPS_POINTS = 2;
    }

    /// <summary>
    /// Base of the route control layers: follows the route control's events and the events of its
    /// current map control, and turns the map control's CenterMove into a zoom change or a move.
    /// </summary>
    internal abstract class RouteControlLayerBase
    {
        private IRouteControlLayerProvider provider;
        private IRouteControl routeControl;
        private IMapControl mapControl;
        private int zOrder;
        private double lastZoom = double.NaN;
        private bool mapControlChanged;

        protected RouteControlLayerBase(IRouteControlLayerProvider provider, IRouteControl control, int zOrder)
        {
            this.provider = provider;
            this.routeControl = control;
            this.zOrder = zOrder;

            control.MapControlChanged += RouteControl_MapControlChanged;
            control.ItemsChanged += OnRouteControlItemsChanged;
            control.SelectedItemsChanged += OnRouteControlSelectedItemsChanged;
            control.Resize += OnRouteControlResize;
            control.VisibleChanged += OnRouteControlVisibleChanged;
            control.Disposed += delegate(object sender, EventArgs e)
            {
                control.MapControlChanged -= RouteControl_MapControlChanged;
                control.ItemsChanged -= OnRouteControlItemsChanged;
                control.SelectedItemsChanged -= OnRouteControlSelectedItemsChanged;
                control.Resize -= OnRouteControlResize;
                control.VisibleChanged -= OnRouteControlVisibleChanged;
                if (mapControl != null)
                    RemoveMapControlEventHandlers();
            };

            mapControl = control.MapControl;
            if (mapControl != null)
            {
                lastZoom = mapControl.Zoom;
                AddMapControlEventHandlers();
            }
        }

        public IRouteControlLayerProvider Provider
        {
            get { return provider; }
        }

        public int ZOrder
        {
            get { return zOrder; }
        }

        protected IRouteControl RouteControl
        {
            get { return routeControl; }
        }

        protected IMapControl MapControl
        {
            get { return mapControl; }
        }

        /// <summary>
        /// True from a change of map control until ResetMapControl, so a layer can drop what it
        /// cached for the old one.
        /// </summary>
        protected bool MapControlChanged
        {
            get { return mapControlChanged; }
        }

        /// <summary>
        /// The area the map shows, or null without a map control.
        /// </summary>
        protected IGPSBounds MapControlBounds
        {
            get { return mapControl != null ? mapControl.MapBounds : null; }
        }

        /// <summary>
        /// Shows the caption, the value lines and the disposed-by line (the empty ones left out)
        /// in the info box at the point, creating the box on first use and reusing it after.
        /// </summary>
        protected void UpdateMapInfoBox(ref MapInfoBox infoBox, IGPSPoint point, string caption, string[] values, string disposedBy)
        {
            List<string> lines = new List<string>();
            if (!string.IsNullOrEmpty(caption))
                lines.Add(caption);
            if (values != null)
                lines.AddRange(values);
            if (!string.IsNullOrEmpty(disposedBy))
                lines.Add(disposedBy);

            if (infoBox != null)
            {
                infoBox.Location = point;
                infoBox.Text = lines.ToArray();
                infoBox.Visible = true;
            }
            else if (mapControl != null)
            {
                infoBox = new MapInfoBox(point, lines.ToArray());
                mapControl.AddOverlay(infoBox);
            }
        }

        protected void ResetMapControl()
        {
            mapControlChanged = false;
        }

        protected virtual void AddMapControlEventHandlers()
        {
            mapControl.CenterMove += MapControl_CenterMove;
        }

        protected virtual void RemoveMapControlEventHandlers()
        {
            mapControl.CenterMove -= MapControl_CenterMove;
        }

        protected virtual void OnMapControlZoomChanged(object sender, EventArgs e) { }
        protected virtual void OnMapControlCenterMoveEnd(object sender, EventArgs e) { }
        protected virtual void OnRouteControlMapControlChanged(object sender, EventArgs e) { }
        protected virtual void OnRouteControlItemsChanged(object sender, EventArgs e) { }
        protected virtual void OnRouteControlSelectedItemsChanged(object sender, EventArgs e) { }
        protected virtual void OnRouteControlResize(object sender, EventArgs e) { }
        protected virtual void OnRouteControlVisibleChanged(object sender, EventArgs e) { }

        private void RouteControl_MapControlChanged(object sender, EventArgs e)
        {
            if (mapControl != null)
                RemoveMapControlEventHandlers();
            mapControl = routeControl.MapControl;
            mapControlChanged = true;
            if (mapControl != null)
            {
                lastZoom = mapControl.Zoom;
                AddMapControlEventHandlers();
            }
            OnRouteControlMapControlChanged(sender, e);
        }

        private void MapControl_CenterMove(object sender, EventArgs e)
        {
            if (mapControl.Zoom != lastZoom)
            {
                lastZoom = mapControl.Zoom;
                OnMapControlZoomChanged(sender, e);
            }
            else
            {
                OnMapControlCenterMoveEnd(sender, e);
            }
        }
    }
}
