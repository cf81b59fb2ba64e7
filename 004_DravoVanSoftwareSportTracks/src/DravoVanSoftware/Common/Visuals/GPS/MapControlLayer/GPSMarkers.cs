using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.Common.Visuals.GPS;

namespace DravoVanSoftware.Common.Visuals.GPS.MapControlLayer
{
    /// <summary>
    /// Stellt eine Schicht im MapControl dar, die GPS-Markierungspunkte zeichnet und verwaltet
    /// </summary>
    internal class GPSMarkers : IMapControlLayer
    {
        public static Guid ID = new Guid("239e5315-824b-428e-b362-a1200215dc48");
        private IMapControl mapControl = null;
        private IList<MapMarker> markers = new List<MapMarker>();
        private static Font selectedTitleFont = null;

        public GPSMarkers()
        {
        }

        #region IMapControlLayer Members

        public Guid Id
        {
            get { return ID; }
        }

        public string Name
        {
            get { return "GPSMarkers"; }
        }

        public string Path
        {
            get { return null; }
        }

        public IMapControl MapControl
        {
            set
            {
                this.mapControl = value;
                // Redraws the control just assigned. If it is null, RefreshControl does nothing.
                this.RefreshControl();
            }
        }

        public IList<IMapMarker> Markers
        {
            set
            {
                // The old list is replaced rather than cleared, so an iterator already running
                // over GetMarkers keeps walking the old markers. A null value leaves the layer
                // with no markers.
                markers = new List<MapMarker>();
                if (value != null)
                    // wrap all the IMapMarkers in this list with an instance of our private implementation
                    foreach (IMapMarker marker in value)
                        markers.Add(new MapMarker(marker));

                if (mapControl != null)
                {
                    // also replace any selected instances of the specific IMapMarker instance
                    // refresh all selections to the new MapMarker instances where appropriate
                    bool bSelectionChanged = false;
                    // The revised selection is only applied when a map control is set. With none,
                    // the new markers are stored with no redraw.
                    ICollection<IMapControlObject> selected = mapControl.Selected;
                    ICollection<IMapControlObject> newSelected = new List<IMapControlObject>();
                    foreach (IMapControlObject o in selected)
                    {
                        // Any IMapMarker selection is checked against this layer's new markers.
                        // One with no match is dropped from the new selection, and the dropped
                        // entry forces a selection change.
                        if (o is IMapMarker)
                        {
                            bool bfound = false;
                            foreach (MapMarker marker in markers)
                                if (marker.IsSameMarker((IMapMarker)o))
                                {
                                    // if the selection is the actual MapMarker, reselect the instance so we dont
                                    // bother the app with the selection change
                                    newSelected.Add(marker);
                                    // This is a reference comparison. Any difference makes the
                                    // revised collection get assigned back to the map control
                                    // instead of just redrawing.
                                    if (marker != o)
                                        bSelectionChanged = true; // right, we changed them and need to tell
                                    bfound = true;
                                    break;
                                }
                            // mark for selection change if we didnt find it in there
                            if (!bfound)
                                bSelectionChanged = true;
                        }
                        else
                            // not a IMapMarker selection, just retain the previous selection
                            newSelected.Add(o);
                    }
                    // pass our revised selections to the map control
                    if (bSelectionChanged)
                        mapControl.Selected = newSelected;
                    else
                        mapControl.Invalidate(); // havent changed the selection, just redraw
                }
            }
        }

        public static System.Drawing.Font SelectedTitleFont
        {
            get
            {
                // The font is created on first access and then shared by every instance.
                if (selectedTitleFont == null)
                    selectedTitleFont = new System.Drawing.Font("Verdana", 10, FontStyle.Bold);
                return selectedTitleFont;
            }
        }


        public void Draw(IMapDrawContext drawContext)
        {
            if (drawContext.Projection == null || drawContext.Center == null || markers.Count == 0)
                return;
            foreach (MapMarker m in markers)
            {
                // Markers without an image are never drawn.
                if (m.MarkerImage != null)
                {
                    IGPSLocation location = m.GPSLocation;
                    if (location != null)
                    {
                        // map control will draw highlighted and selected instances
                        bool bHighlighted = drawContext.Highlight == m;
                        bool bSelected = drawContext.Selected.Contains(m);
                        // Highlighted and selected markers are skipped here so they are not drawn
                        // twice.
                        if (!bHighlighted && !bSelected)
                            MapMarker.Draw(drawContext, m, false, false);
                    }
                }
            }
        }
    
        /// <summary>
        /// Iterator through our list of IMapMarker instances
        /// </summary>
        /// <returns></returns>
        internal IEnumerable<IMapMarker> GetMarkers() 
        {
            // Each item is the wrapper, not the IMapMarker originally passed in. The wrapped one
            // is reachable through MapMarker.Marker.
            foreach (MapMarker marker in markers)
                yield return (IMapMarker)marker;
        }

        /// <summary>
        /// Request that the map control redraw - needed after we change our configuration
        /// </summary>
        private void RefreshControl()
        {
            if (mapControl != null)
                mapControl.Invalidate();
        }

        /// <summary>
        /// Tests to see if the specified Point should hit this layer's object
        /// </summary>
        /// <param name="ptClient"></param>
        /// <param name="bSelect"></param>
        /// <param name="drawContext"></param>
        /// <param name="cursor"></param>
        /// <returns></returns>
        public IMapControlObject HitTest(System.Drawing.Point ptClient, bool bSelect, IMapDrawContext drawContext, out Cursor cursor)
        {
            cursor = null;
            if (drawContext.Projection == null || drawContext.Center == null || markers.Count == 0)
                return null;
            Rectangle rectMarker;
            foreach (MapMarker m in markers)
            {
                // The point test uses the plain bounds, not the grown ones. When bounds overlap,
                // the first marker in list order wins.
                if (m.MarkerImage == null)
                    continue;
                rectMarker = m.CalculateBounds(drawContext, false, false);
                if (rectMarker.Contains(ptClient))
                {
                    // The cursor is set only on a hit. Otherwise it stays null.
                    cursor = Cursors.Default;
                    return m;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the point test, this checks only each marker's centre pixel. A marker whose image
        /// overlaps the rectangle but whose centre lies outside is not hit. It returns null, not an
        /// empty collection, when projection, center or markers are missing.
        /// </summary>
        public ICollection<IMapControlObject> HitTest(System.Drawing.Rectangle rectClient, IMapDrawContext drawContext)
        {
            if (drawContext.Projection == null || drawContext.Center == null || markers.Count == 0)
                return null;
            ICollection<IMapControlObject> hits = new List<IMapControlObject>();

            // Calculate the pixel offset from the center of the drawing area.
            Rectangle rectDraw = drawContext.DrawRectangle;
            // Integer division, so a 801-pixel-wide area gives an offset of 400. This must match
            // the centring used in CalculateBounds and Draw, or hits drift from what is drawn.
            int nMidX = rectDraw.Width / 2;
            int nMidY = drawContext.DrawRectangle.Height / 2;

            // loop through our markers
            foreach( MapMarker m in markers)
            {
                IGPSLocation location = m.GPSLocation;
                if( location != null && m.MarkerImage != null)
                {
                    Point ptLocation = drawContext.Projection.GPSToPixel(
                        drawContext.Center, drawContext.ZoomLevel, location);
                    ptLocation.Offset(nMidX, nMidY);
                    if( rectClient.Contains(ptLocation))
                        hits.Add(m); 
                }
            }
            return hits;
        }



        #endregion

        #region IMapControlObject and other subclasses of GPSMarkers
        /// <summary>
        /// describes a marker plotted on the map, used internally to draw the icon and track selections
        /// </summary>
        public class MapMarker : IMapControlObject, IMapMarker, GPSRoutes.IProvideGPSPoint
        {
            /// <summary>
            /// Every IMapMarker member of the wrapper below delegates to this instance.
            /// </summary>
            private IMapMarker marker;

            /// <summary>
            /// initialize and set the marker instance we're wrapping
            /// </summary>
            /// <param name="marker"></param>
            public MapMarker(IMapMarker marker)
            {
                this.marker = marker;
            }

            #region IMapMarker Members
            /// <summary>
            /// property to expose the IMapMarker we're wrapping
            /// </summary>
            public IMapMarker Marker
            {
                get { return marker; }
            }

            /// <summary>
            /// calculate the rectangle surrounding the marker
            /// </summary>
            /// <param name="drawContext"></param>
            /// <param name="bHighlighted"></param>
            /// <param name="bSelected"></param>
            /// <returns></returns>
            public Rectangle CalculateBounds(IMapDrawContext drawContext, bool bHighlighted, bool bSelected)
            {
                // convert the marker GPS location to a pixel location
                IGPSLocation location = this.GPSLocation;
                if (location != null)
                {
                    System.Drawing.Point ptClient = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, location);
                    System.Drawing.Rectangle rectMarker;

                    // Calculate the pixel offset from the center of the drawing area.
                    Rectangle rectDraw = drawContext.DrawRectangle;
                    ptClient.Offset(rectDraw.Width / 2, drawContext.DrawRectangle.Height / 2);

                    // Create a rectangle of the client area to be drawn on.
                    rectMarker = new Rectangle(ptClient.X - MarkerImage.Width / 2, ptClient.Y - MarkerImage.Height / 2, MarkerImage.Width + 1, MarkerImage.Height + 1);
                    if (bHighlighted)
                    {
                        // expand bounds to account for highlightling
                        rectMarker.Inflate(1, 1);
                        rectMarker.Width += 1;
                        rectMarker.Height += 1;
                    }
                    return rectMarker;
                }
                else
                    return Rectangle.Empty;
            }

            public Rectangle PixelBounds(IMapDrawContext drawContext)
            {
                // These bounds are always the grown size, which covers the border drawn around a
                // highlighted or selected marker.
                return CalculateBounds(drawContext, true, true);
            }

            public void DrawHighlight(IMapDrawContext drawContext)
            {
                GPSMarkers.MapMarker.Draw(drawContext, this, true, false);
            }

            public void DrawSelected(IMapDrawContext drawContext)
            {
                GPSMarkers.MapMarker.Draw(drawContext, this, false, true);
            }

            public IGPSLocation GPSLocation
            {
                get { return marker.GPSLocation; }
            }

            public IGPSPoint GPSPoint
            {
                get
                {
                    IGPSLocation loc = marker.GPSLocation;
                    if (loc != null)
                        return new GPSPoint(loc.LatitudeDegrees, loc.LongitudeDegrees, Single.NaN);
                    return null;
                }
            }


            public System.Drawing.Image MarkerImage
            {
                get { return marker.MarkerImage; }
            }

            public System.Drawing.Size InfoSize(IMapDrawContext drawContext, bool bSelected)
            {
                return marker.InfoSize(drawContext, bSelected);
            }

            public void DrawInfo(IMapDrawContext drawContext, System.Drawing.Rectangle infoRect, bool bSelected)
            {
                marker.DrawInfo(drawContext, infoRect, bSelected);
            }
            #endregion

            #region Implementation Methods
            /// <summary>
            /// determines if the given IMapMarker is the same as the wrapped marker, used when the application reapplies the
            /// marker collection (likely when we are rehydrating our markers)
            /// </summary>
            /// <param name="marker">test marker</param>
            /// <returns></returns>
            public bool IsSameMarker(IMapMarker marker)
            {
                // Markers match only on exactly equal latitude and longitude, with no tolerance.
                // Two markers at the same spot can't be told apart, and the first one in list
                // order takes the selection. Markers without a location match each other.
                if (this.marker.GPSLocation == null)
                    return (marker.GPSLocation == null);
                else
                    return (marker.GPSLocation != null &&
                        this.marker.GPSLocation.LatitudeDegrees == marker.GPSLocation.LatitudeDegrees &&
                        this.marker.GPSLocation.LongitudeDegrees == marker.GPSLocation.LongitudeDegrees);
            }

            /// <summary>
            /// draws the marker image, with a border when highlighted or selected
            /// </summary>
            /// <param name="drawContext"></param>
            /// <param name="marker"></param>
            /// <param name="bHighlight"></param>
            /// <param name="bSelected"></param>
            internal static void Draw(IMapDrawContext drawContext, IMapMarker marker, bool bHighlight, bool bSelected)
            {
                // convert the marker GPS location to a pixel location
                IGPSLocation location = marker.GPSLocation;
                if (location != null)
                {
                    Point ptClient = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, location);

                    // Calculate the pixel offset from the center of the drawing area.
                    System.Drawing.Rectangle rectDraw = drawContext.DrawRectangle;
                    ptClient.Offset(rectDraw.Width / 2, drawContext.DrawRectangle.Height / 2);

                    // Create a rectangle of the client area to be drawn on.
                    Point ptDraw = new Point(ptClient.X - marker.MarkerImage.Width / 2, ptClient.Y - marker.MarkerImage.Height / 2);
                    Rectangle rectClient = new Rectangle(ptDraw, new Size(marker.MarkerImage.Width + 1, marker.MarkerImage.Height + 1));
                    if (bHighlight || bSelected)
                    {
                        // redo the draw bounds to account for highlighting or selection
                        rectClient.Inflate(1, 1);
                        rectClient.Width += 1;
                        rectClient.Height += 1;
                    }

                    // If the icon is visible in the drawable area, draw it.
                    if (rectClient.IntersectsWith(drawContext.ClipRectangle))
                    {
                        // When both flags are set, the selected border wins over the highlight
                        // border.
                        if (bSelected)
                            ControlBorder.DrawBorder(drawContext.Graphics, rectClient, ControlBorder.Style.InsetDouble,
                                DravoVanSoftware.Common.Visuals.GPS.MapControl.SelectedBorder, DravoVanSoftware.Common.Visuals.GPS.MapControl.SelectedBackground);
                        else if (bHighlight)
                            ControlBorder.DrawBorder(drawContext.Graphics, rectClient, ControlBorder.Style.InsetDouble,
                                DravoVanSoftware.Common.Visuals.GPS.MapControl.HighlightBorder, DravoVanSoftware.Common.Visuals.GPS.MapControl.HighlightBackground);
                        // The image is drawn at the unshifted corner, which leaves it one pixel
                        // inside the inflated border.
                        drawContext.Graphics.DrawImage(marker.MarkerImage, ptDraw.X, ptDraw.Y);
                    }
                }
            }
            #endregion
        }
        #endregion
    }
}
