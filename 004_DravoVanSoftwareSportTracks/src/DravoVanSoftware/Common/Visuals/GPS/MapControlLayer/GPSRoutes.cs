/*
 * Draws one GPS route as a layer of a map control and lets the user hit-test, select, edit and
 * inspect its points. Draw projects each route entry to pixels relative to the center of the draw
 * rectangle. It then paints point markers, connecting segments and periodic direction arrows,
 * using pens and brushes built once per call. Hit tests and distance-based selection produce
 * SelectedGPSRoutePoint objects, either at an existing entry or interpolated along a segment; the
 * map control then draws, highlights and labels them with text from an IInfoTextProvider. The
 * cumulative distance track of the route is cached, and the GPSRoute setter and the insert, move
 * and delete methods clear it when the route or its points change.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.Common.Visuals.GPS.PointerMode;
using DravoVanSoftware.Common.Visuals.Drawing;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Data.Settings;

namespace DravoVanSoftware.Common.Visuals.GPS.MapControlLayer
{
    /// <summary>
    /// GPS Map control layer
    /// </summary>
    internal class GPSRoutes : DravoVanSoftware.Common.Visuals.Fitness.GPS.IMapControlLayer
    {
        /// <summary>
        /// Fixed identifier returned by the Id property for every instance of this layer.
        /// </summary>
        public static Guid ID = new Guid("1046353f-26aa-4e50-bb94-c0cc2e1e3523");

        /// <summary>
        /// Holds the route settings for one layer and turns them into pixel sizes for the current
        /// zoom; replacing the settings repaints the owning layer's map control.
        /// </summary>
        public class DisplayOptions
        {
            private GPSRoutes routeLayer = null;
            /// <summary>
            /// Starts with settings built from null; Draw and the marker helpers read this object
            /// on every paint, so settings swapped in through RouteSettings take effect on the next
            /// refresh.
            /// </summary>
            private IRouteSettings settings = new RouteSettings(null);

            public DisplayOptions(GPSRoutes routeLayer)
            {
                this.routeLayer = routeLayer;
            }

            public IRouteSettings RouteSettings
            {
                get { return settings; }
                // RefreshControl does nothing while the layer is detached, so settings can be
                // assigned before the layer is attached to a map.
                set { settings = value; routeLayer.RefreshControl(); }
            }
            /// <summary>
            /// Segment line width in pixels; the projection, center and zoom are accepted, but the
            /// result is the configured RouteWidth at every zoom.
            /// </summary>
            public int DisplayedSegmentSize(IMapProjection projection, IGPSLocation center, double zoomLevel)
            {
                return settings.RouteWidth;
            }
            public int DisplayedPointSize(IMapProjection projection, IGPSLocation center, double zoomLevel)
            {
                // Linear adjustment to the size of the marker with zoom level but round off markers
                //  at larger sizes to even sizes to get a better draw.
                double horzMetersPerPixel = MapProjection.HorizontalMetersPerPixel(projection, center, zoomLevel);
                // Grows the marker as the map zooms in: with MarkerSize 8 and 0.5 meters per pixel
                // this is ceil(8 + 0.5 * 6) = 11, while at 10 meters per pixel it is 8 - 54 = -46.
                int sizeFromZoom = (int)Math.Ceiling((double)settings.MarkerSize + (1.0f - horzMetersPerPixel) * 6F);
                // Halving with integer division and doubling again rounds odd sizes down to even,
                // so 11 becomes 10; Math.Max then keeps the result at or above MarkerSize, so the
                // -46 case still yields 8.
                int marker = sizeFromZoom / 2;
                return Math.Max(settings.MarkerSize, marker * 2);               
            }
        }

        /// <summary>
        /// A selectable point of the route: either an existing entry, where location, from and to
        /// are the same object, or a new entry interpolated between two consecutive entries.
        /// Instances come from the two factory methods, sit in the map control's selection and are
        /// drawn through the static helpers below.
        /// </summary>
        public class SelectedGPSRoutePoint : IMapControlObject, IProvideGPSPoint, IProvideRouteEntry
        {
            private GPSRoutes routeLayer = null;
            private IGPSRoute route = null;
            /// <summary>
            /// The entry this point stands for; for a segment point it is a new TimeValueEntry
            /// built in the constructor and not added to the route.
            /// </summary>
            private ITimeValueEntry<IGPSPoint> location;
            private ITimeValueEntry<IGPSPoint> from;
            private ITimeValueEntry<IGPSPoint> to;
            /// <summary>
            /// Straight-line meters from the segment start to the interpolated location; set only
            /// by the segment constructor.
            /// </summary>
            private double metersDistanceFromPrior;

            /// <summary>
            /// Wraps an existing route entry; used by vertex hit tests and by exact distance
            /// matches in SetSelectionDistanceMeters.
            /// </summary>
            public static IMapControlObject PointAtEntry(GPSRoutes routeLayer, IGPSRoute route, ITimeValueEntry<IGPSPoint> entry)
            {
                return new SelectedGPSRoutePoint(routeLayer, route, entry);
            }
            /// <summary>
            /// distance is the fraction of the way from the from entry to the to entry, 0 at from
            /// and 1 at to, not a length in meters.
            /// </summary>
            public static IMapControlObject PointOnSegment(
                GPSRoutes routeLayer,
                IGPSRoute route,
                ITimeValueEntry<IGPSPoint> from,
                ITimeValueEntry<IGPSPoint> to,
                double distance)
            {
                return new SelectedGPSRoutePoint(routeLayer, route, from, to, distance);
            }

            #region Public Members

            /// <summary>
            /// Two vertex points are equal when they share the route and the from entry and their
            /// locations have the same elapsed seconds and coordinates; a segment point equals
            /// another only if both are segment points holding the same location entry reference.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == this)
                    return true;
                if (!(obj is SelectedGPSRoutePoint))
                    return false;

                SelectedGPSRoutePoint that = (SelectedGPSRoutePoint)obj;
                if (IsOnRouteSegment)
                {
                    return that.IsOnRouteSegment && this.location == that.location;
                }
                else
                {
                    return !that.IsOnRouteSegment
                        && this.Route == that.Route
                        && this.from == that.from
                        && this.location.ElapsedSeconds == that.location.ElapsedSeconds
                        && this.location.Value.LatitudeDegrees == that.location.Value.LatitudeDegrees
                        && this.location.Value.LongitudeDegrees == that.location.Value.LongitudeDegrees;
                }
            }
            public override int GetHashCode()
            {   // SelectedGPSRoutePoint objects are recreated frequently. Default works fine.
                return base.GetHashCode();
            }

            // Note: A GPSRoutes layer is associated with a unique Route, which is
            // a GPSRoute equality check is necessary because the RouteLayer reference
            // will differ for two selected points in the same route.
            public IGPSRoute Route { get { return route; } }
            public GPSRoutes RouteLayer { get { return routeLayer; } }

            /// <summary>
            /// Implements IProvideGPSPoint and IProvideRouteEntry; the layer's SelectedGPSPoint
            /// reads RouteEntry through that interface to find the highlighted entry while drawing.
            /// </summary>
            public IGPSPoint GPSPoint { get { return location.Value; } }
            public ITimeValueEntry<IGPSPoint> RouteEntry { get { return location; } }

            /// <summary>
            /// False only when location, from and to are one reference, which holds for points
            /// built by PointAtEntry; the segment constructor creates a new location, so those
            /// points report true.
            /// </summary>
            public bool IsOnRouteSegment { get { return location != from || location != to; } }
            public ITimeValueEntry<IGPSPoint> SegmentStartEntry { get { return from; } }
            public ITimeValueEntry<IGPSPoint> SegmentEndEntry { get { return to; } }

            /// <summary>
            /// Distance along the route: the cached cumulative meters at the from entry plus, for
            /// segment points, the straight-line meters from from to the location; NaN when from is
            /// not found in the cached track.
            /// </summary>
            public float ActualDistanceMeters
            {
                get
                {
                    float atStart = routeLayer.DistanceMetersAtLocation(route, from);
                    if (IsOnRouteSegment) // on route segment add distance from start of seg
                        atStart += from.Value.DistanceMetersToPoint(location.Value);
                    return atStart;
                }
            }

            /// <summary>
            /// Marker box in client pixels, computed by the static PixelBounds from the current
            /// zoom-dependent point size.
            /// </summary>
            public Rectangle PixelBounds(IMapDrawContext drawContext)
            {
                return PixelBounds((IGPSLocation)GPSPoint, drawContext, routeLayer);
            }

            /// <summary>
            /// DrawHighlight and DrawSelected both hand the point to the static Draw and differ
            /// only in the flag they pass.
            /// </summary>
            public void DrawHighlight(IMapDrawContext drawContext)
            {
                Draw(GPSPoint, drawContext, routeLayer, false);
            }

            public void DrawSelected(IMapDrawContext drawContext)
            {
                Draw(GPSPoint, drawContext, routeLayer, true);
            }

            /// <summary>
            /// Returns Size.Empty, meaning no info box, in edit pointer mode, when the point is not
            /// selected, or when another SelectedGPSRoutePoint comes first in the selection, so at
            /// most one route point gets a box.
            /// </summary>
            public Size InfoSize(IMapDrawContext drawContext, bool bSelected)
            {
                if (routeLayer.Control.PointerMode.Id == MapControlPointerModeEdit.ID)
                    return Size.Empty;

                if (!bSelected)
                    return Size.Empty;

                bool foundOurselves = false; // to be sure this is the first point
                // Only the first route point in the selection is compared; the loop stops there
                // whether or not it matches, and objects of other types are passed over.
                foreach (IMapControlObject obj in drawContext.Selected)
                {
                    if (obj is SelectedGPSRoutePoint)
                    {
                        if (!Equals(obj))
                            return Size.Empty;
                        else
                            break;
                    }
                }

                // First get the height of a row and the padding which is to be included
                //  around the text.
                int rowHeight = (int)Math.Ceiling((double)drawContext.Font.GetHeight() + 1F);
                // Must match the padding used by DrawInfo so that the text drawn there fits the
                // box measured here.
                int padding = 2;
                int tmpheight = padding * 2;
                int tmpwidth = 40; // Minimum width

                // Grab the data for each item we might display on the selected point
                // Visit each line, calculate its width, and add up the height.
                IList<String> lines = GetInfoLines(drawContext);
                foreach (string line in lines)
                {
                    if (line.Length > 0)
                    {
                        tmpwidth = Math.Max(tmpwidth, (int)(drawContext.Graphics.MeasureString(line, drawContext.Font).Width + padding * 2 + 3));
                        tmpheight += rowHeight;
                    }
                }

                return new Size(tmpwidth, tmpheight); ;
            }
            /// <summary>
            /// Paints the same lines that InfoSize measured, one row per non-empty line, inside
            /// infoRect after shrinking it by the padding.
            /// </summary>
            public void DrawInfo(IMapDrawContext drawContext, Rectangle infoRect, bool bSelected)
            {
                int padding = 2;
                // Shrinks the rectangle by 6 pixels in each dimension and shifts it in by 2, so
                // the text starts inside the border with room on all sides.
                infoRect.Width -= padding * 2 + 2;
                infoRect.Height -= padding * 2 + 2;
                infoRect.Offset(padding, padding);

                int y = infoRect.Top;
                // One row per non-empty line, one pixel taller than the font.
                int rowHeight = drawContext.Font.Height + 1;

                // Custom StringFormat object prevents drawing outside of the rectangle
                StringFormat sf = new StringFormat(StringFormatFlags.LineLimit);
                // Long text is cut with an ellipsis instead of wrapping, since each row's
                // rectangle is only rowHeight tall.
                sf.Trimming = StringTrimming.EllipsisCharacter;

                // Grab the data for each item we might display on the selected point
                IList<String> lines = GetInfoLines(drawContext);

                // Draw each line, and move to the next
                foreach (string line in lines)
                {
                    if (line.Length > 0)
                    {
                        drawContext.Graphics.DrawString(line,
                            drawContext.Font, System.Drawing.Brushes.Black,
                            new RectangleF(infoRect.Left, y, infoRect.Width, rowHeight), sf);
                        y += rowHeight;
                    }
                }
            }
            /// <summary>
            /// Draws the marker shape at any GPS location, filled with the layer's marker color and
            /// outlined with a one-pixel border-colored pen, both taken from the draw context's
            /// cache.
            /// </summary>
            internal static void Draw(IGPSLocation gpsLocation, IMapDrawContext drawContext, GPSRoutes routeLayer, bool bHighlight)
            {
                int penWidth = 1;
                // Half the draw rectangle: projected pixels are relative to the map center, and
                // DrawMarker adds this offset to reach client coordinates.
                Point ptCenter = new Point(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);
                Brush fill = BrushSelectedFill(drawContext,
                    routeLayer.displayOptions.RouteSettings.MarkerColor);
                Pen outline = PenOutline(drawContext, ControlBorder.Border, penWidth);

                DrawMarker(drawContext, ptCenter, routeLayer, gpsLocation, fill, outline);
            }
            #endregion
            #region Private Methods
            /// <summary>
            /// Delegates to the layer, so the layer's current info provider and marker detail
            /// settings decide the lines.
            /// </summary>
            private IList<String> GetInfoLines(IMapDrawContext drawContext)
            {
                return routeLayer.GetInfoLines(drawContext, route, from, location, to);
            }
            /// <summary>
            /// Looks up a brush cached in the draw context under a fixed key and creates and stores
            /// one only when the lookup returns null.
            /// </summary>
            internal static Brush BrushSelectedFill(IMapDrawContext drawContext, Color fillColor)
            {
                string key = "brsel";
                Brush brush = (Brush)drawContext.GetDrawObject(typeof(SelectedGPSRoutePoint), key);
                if (null == brush)
                {
                    brush = new SolidBrush(fillColor);
                    drawContext.PutDrawObject(typeof(SelectedGPSRoutePoint), key, brush);
                }
                return brush;
            }

            internal static Pen PenOutline(IMapDrawContext drawContext, Color outlineColor, int outlineWidth)
            {
                // The key includes the width, so outlines of different widths get separate cached
                // pens; width 1 uses the key penout:1.
                string key = "penout:" + outlineWidth.ToString();
                Pen pen = (Pen)drawContext.GetDrawObject(typeof(SelectedGPSRoutePoint), key);
                if (null == pen)
                {
                    pen = new Pen(outlineColor, outlineWidth);
                    drawContext.PutDrawObject(typeof(SelectedGPSRoutePoint), key, pen);
                }
                return pen;
            }
            /// <summary>
            /// Bounding box of the marker in client pixels with a 2-pixel margin: for point size 10
            /// at pixel (100, 50) it is the 14 by 14 rectangle starting at (93, 43).
            /// </summary>
            internal static Rectangle PixelBounds(IGPSLocation gpsLocation, IMapDrawContext drawContext, GPSRoutes routeLayer)
            {
                // GPSToPixel gives pixels relative to the map center; adding half the draw
                // rectangle moves them into client coordinates.
                Point ptCenter = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, gpsLocation);
                ptCenter.Offset(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);
                int size = routeLayer.displayOptions.DisplayedPointSize(
                    drawContext.Projection, drawContext.Center, drawContext.ZoomLevel);
                Point ptDraw = new Point(ptCenter.X - size / 2 - 2, ptCenter.Y - size / 2 - 2);
                return new Rectangle(ptDraw, new Size(size + 4, size + 4));
            }


            /// <summary>
            /// Vertex point: location, from and to all reference the same route entry, which is
            /// what makes IsOnRouteSegment false.
            /// </summary>
            private SelectedGPSRoutePoint(GPSRoutes routeLayer, IGPSRoute route, ITimeValueEntry<IGPSPoint> entry)
            {
                this.routeLayer = routeLayer;
                this.route = route;
                this.location = entry;
                this.from = entry;
                this.to = entry;
            }
            /// <summary>
            /// Segment point: interpolates latitude, longitude, elevation and elapsed seconds
            /// linearly by the fraction distance; latitudes 10 and 20 with distance 0.25 give 12.5.
            /// </summary>
            private SelectedGPSRoutePoint(
                GPSRoutes routeLayer,
                IGPSRoute route,
                ITimeValueEntry<IGPSPoint> from,
                ITimeValueEntry<IGPSPoint> to,
                double distance)
            {
                this.routeLayer = routeLayer;
                this.route = route;
                this.from = from;
                this.to = to;
                double lat = from.Value.LatitudeDegrees + (to.Value.LatitudeDegrees - from.Value.LatitudeDegrees) * distance;
                double lon = from.Value.LongitudeDegrees + (to.Value.LongitudeDegrees - from.Value.LongitudeDegrees) * distance;

                // Elevation falls back to whichever end has a value; if from has none, the to
                // elevation is used as is, and it may itself be NaN.
                float elev = float.NaN;
                if (!float.IsNaN(from.Value.ElevationMeters))
                {
                    if (!float.IsNaN(to.Value.ElevationMeters))
                        elev = from.Value.ElevationMeters + (float)((to.Value.ElevationMeters - from.Value.ElevationMeters) * distance);
                    else
                        elev = from.Value.ElevationMeters;
                }
                else
                {
                    elev = to.Value.ElevationMeters;
                }

                // Elapsed seconds are interpolated the same way and truncated to ushort; from at
                // 60 s and to at 70 s with 0.5 give 65.
                ushort secs = (ushort)(from.ElapsedSeconds + ((to.ElapsedSeconds - from.ElapsedSeconds) * distance));

                // Coordinates are narrowed to float and wrapped in a new entry that is not added
                // to the route.
                this.location = new TimeValueEntry<IGPSPoint>(secs, new GPSPoint((float)lat, (float)lon, elev));
                this.metersDistanceFromPrior = from.Value.DistanceMetersToPoint(location.Value);
            }
            /// <summary>
            /// Projects the location, offsets it by drawCenter and draws the configured marker
            /// shape at the zoom-dependent point size.
            /// </summary>
            private static void DrawMarker(IMapDrawContext drawContext, Point drawCenter,
                GPSRoutes routeLayer, IGPSLocation location, Brush fill, Pen outline)
            {
                Point ptCenter = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, location);
                ptCenter.Offset(drawCenter.X, drawCenter.Y);
                int size = routeLayer.displayOptions.DisplayedPointSize(
                    drawContext.Projection, drawContext.Center, drawContext.ZoomLevel);
                Marker.Draw(drawContext.Graphics,
                        routeLayer.displayOptions.RouteSettings.MarkerShape,
                        outline, fill,
                        ptCenter, size);
            }
            #endregion
        }

        #region IInfoTextProvider Members

        /// <summary>
        /// Supplies the text lines of a point's info box; the layer passes the marker detail
        /// property ids from its route settings, and the InfoProvider setter can replace the
        /// default implementation.
        /// </summary>
        public interface IInfoTextProvider
        {
            IList<String> GetInfoLines(IMapDrawContext drawContext, string[] propertyIds, IGPSRoute route,
                ITimeValueEntry<IGPSPoint> from,
                ITimeValueEntry<IGPSPoint> location,
                ITimeValueEntry<IGPSPoint> to);
        }

        #endregion
        /// <summary>
        /// Default provider that turns property ids into formatted distance, elapsed time,
        /// location, elevation and time-of-day lines, reading distances from the layer's cached
        /// distance track.
        /// </summary>
        public class DefaultInfoTextProvider : IInfoTextProvider
        {
            GPSRoutes routesLayer;
            public DefaultInfoTextProvider(GPSRoutes routesLayer)
            {
                this.routesLayer = routesLayer;
            }
            /// <summary>
            /// Retrieve the lines of data to be displayed with the marker for 
            /// this route point.  Without requested properties only the distance is shown.
            /// </summary>
            /// <param name="drawContext"></param>
            /// <returns></returns>
            public IList<String> GetInfoLines(IMapDrawContext drawContext, string[] propertyIds, IGPSRoute route,
                ITimeValueEntry<IGPSPoint> from,
                ITimeValueEntry<IGPSPoint> location,
                ITimeValueEntry<IGPSPoint> to)
            {
                // With no property ids, only the distance line is returned.
                if (propertyIds.Length == 0)
                    return new String[] { TotalDistanceString(drawContext, route, from, location) };

                IList<String> lines = new List<String>();
                // Lines appear in the order of propertyIds; ids not listed in the switch add no
                // line, and a repeated id adds its line again.
                foreach (string prop in propertyIds)
                {
                    switch (prop)
                    {
                        case "Distance":
                            lines.Add(TotalDistanceString(drawContext, route, from, location));
                            break;
                        case "TimeElapsed":
                            lines.Add(TotalTimeString(drawContext, location));
                            break;
                        case "Location":
                            lines.Add(LocationString(drawContext, location.Value));
                            break;
                        case "Elevation":
                            lines.Add(ElevationString(drawContext, location.Value));
                            break;
                        case "Time":
                            lines.Add(TimeAtString(drawContext, route, location));
                            break;
                    }
                }
                return lines;
            }
            #region Protected Methods
            /// <summary>
            /// Override to change the display and units of the total distance text.
            /// </summary>
            protected string TotalDistanceString(IMapDrawContext drawContext,
                IGPSRoute route, ITimeValueEntry<IGPSPoint> from, ITimeValueEntry<IGPSPoint> location)
            {
                Length.Units unit = drawContext.DistanceUnits;
                // Builds a format such as N2u when the unit's default precision is 2.
                string format = "N" + Length.DefaultDecimalPrecision(unit).ToString() + "u";

                float meters = TotalDistanceMeters(route, from, location);
                // NaN means the from entry was not found in the distance track; the empty string
                // returned then is skipped by InfoSize and DrawInfo.
                if (!float.IsNaN(meters))
                {
                    return Length.ToString(Length.Convert(meters, Length.Units.Meter, unit), unit, format);
                }

                return "";
            }
            /// <summary>
            /// Override to change the display of elapsed time for a point
            /// </summary>
            protected string TotalTimeString(IMapDrawContext drawContext,
                ITimeValueEntry<IGPSPoint> location)
            {
                // Elapsed seconds since the route start, formatted as a time span.
                return Time.ToString(TimeSpan.FromSeconds(location.ElapsedSeconds));
            }
            /// <summary>
            /// Override to change the display and units of the GPSPoint
            /// </summary>
            protected string LocationString(IMapDrawContext drawContext,
                IGPSPoint gpsPoint)
            {
                // Formats the coordinates in the location units chosen by the draw context.
                return TextUtils.ToString(gpsPoint, drawContext.GPSLocationUnits);
            }
            /// <summary>
            /// Override to change the display and units of the date/time stamp for the point
            /// </summary>
            protected string TimeAtString(IMapDrawContext drawContext,
                IGPSRoute route, ITimeValueEntry<IGPSPoint> location)
            {
                // The route start time is read only when the route has entries; the point's time
                // is that start plus its elapsed seconds, shown as a local short time.
                if (route.Count > 0)
                {
                    DateTime startTime = route.StartTime;
                    DateTime timeAtLocation = startTime.AddSeconds(location.ElapsedSeconds);
                    return timeAtLocation.ToLocalTime().ToShortTimeString();
                }
                else
                {
                    return "";
                }
            }
            /// <summary>
            /// Override to change the display and units of the GPSPoint
            /// </summary>
            protected string ElevationString(IMapDrawContext drawContext,
                IGPSPoint gpsPoint)
            {
                // Converts elevation from meters to the context's elevation units and prints it
                // with no decimals; a missing elevation gives an empty line.
                if (!float.IsNaN(gpsPoint.ElevationMeters))
                    return Length.ToString(
                        Length.Convert(gpsPoint.ElevationMeters, Length.Units.Meter, drawContext.ElevationUnits),
                        drawContext.ElevationUnits, "N0U");
                else
                    return "";
            }
            #endregion
            #region Private Methods
            /// <summary>
            /// Cumulative meters at the from entry plus straight-line meters from from to location;
            /// for a vertex point the second term is the distance from a point to itself.
            /// </summary>
            private float TotalDistanceMeters(IGPSRoute route,
                ITimeValueEntry<IGPSPoint> from, ITimeValueEntry<IGPSPoint> location)
            {
                float atStart = routesLayer.DistanceMetersAtLocation(route, from);
                // NaN from DistanceMetersAtLocation is passed on unchanged instead of being added
                // to.
                if (!float.IsNaN(atStart))
                    return atStart + from.Value.DistanceMetersToPoint(location.Value);
                else
                    return float.NaN;
            }
            #endregion
        }

        /// <summary>
        /// Lets map objects expose a GPS point without depending on SelectedGPSRoutePoint.
        /// </summary>
        public interface IProvideGPSPoint
        {
            IGPSPoint GPSPoint { get; }
        }

        /// <summary>
        /// Lets map objects expose the route entry they stand for; the layer uses it to find the
        /// highlighted entry.
        /// </summary>
        public interface IProvideRouteEntry
        {
            ITimeValueEntry<IGPSPoint> RouteEntry { get; }
        }

        #region Private GraphicsObjects class
        /// <summary>
        /// Pens and brushes for one Draw call, created lazily from the display options at the zoom
        /// given to the constructor and released by Dispose in Draw's finally block.
        /// </summary>
        private class GraphicsObjects
        {
            DisplayOptions options;
            IMapProjection projection;
            IGPSLocation center;
            /// <summary>
            /// The projection, center and zoom are kept only to size the segment pens through
            /// DisplayedSegmentSize.
            /// </summary>
            double zoomLevel;

            System.Drawing.Brush brush_GPSPoint;
            System.Drawing.Brush brush_GPSSegment;
            System.Drawing.Brush brush_GPSSegment_Selected;
            System.Drawing.Pen pen_GPSSegment, pen_GPSSegment_Selected;
            System.Drawing.Pen pen_GPSStoppedSegment, pen_GPSStoppedSegment_Selected;
            // Constructor
            public GraphicsObjects(DisplayOptions options, IMapProjection projection, IGPSLocation center, double zoomLevel)
            {
                this.options = options;
                this.projection = projection;
                this.center = center;
                this.zoomLevel = zoomLevel;
            }
            /// <summary>
            /// Disposes only the objects that were created; getters not used during a paint leave
            /// their fields null.
            /// </summary>
            public void Dispose()
            {
                DisposeNonNull(brush_GPSPoint);
                DisposeNonNull(brush_GPSSegment);
                DisposeNonNull(brush_GPSSegment_Selected);
                DisposeNonNull(pen_GPSSegment);
                DisposeNonNull(pen_GPSSegment_Selected);
                DisposeNonNull(pen_GPSStoppedSegment);
                DisposeNonNull(pen_GPSStoppedSegment_Selected);
            }

            public System.Drawing.Brush Brush_GPSPoint
            {
                get
                {
                    // Marker fill with the marker color's alpha replaced by 120, so markers stay
                    // partly see-through over the map.
                    if (brush_GPSPoint == null)
                        brush_GPSPoint = CreateBrush(Color.FromArgb(120, options.RouteSettings.MarkerColor));
                    return brush_GPSPoint;
                }
            }
            public System.Drawing.Brush Brush_GPSSegment
            {
                get
                {
                    if (brush_GPSSegment == null)
                        brush_GPSSegment = new SolidBrush(options.RouteSettings.RouteColor);
                    return brush_GPSSegment;
                }
            }
            public System.Drawing.Brush Brush_GPSSegment_Selected
            {
                get
                {
                    if (brush_GPSSegment_Selected == null)
                        brush_GPSSegment_Selected = new SolidBrush(options.RouteSettings.RouteSelectedColor);
                    return brush_GPSSegment_Selected;
                }
            }
            public System.Drawing.Pen Pen_GPSSegment
            {
                get
                {
                    // Width comes from DisplayedSegmentSize, which is the configured route width
                    // in pixels.
                    if (pen_GPSSegment == null)
                        pen_GPSSegment = new Pen(options.RouteSettings.RouteColor,
                            options.DisplayedSegmentSize(projection, center, zoomLevel));
                    return pen_GPSSegment;
                }
            }
            public System.Drawing.Pen Pen_GPSSegment_Selected
            {
                get
                {
                    // Selected segments use the selected color and are 2 pixels wider than normal
                    // ones, for example 5 px for a route width of 3.
                    if (pen_GPSSegment_Selected == null)
                        pen_GPSSegment_Selected = new Pen(options.RouteSettings.RouteSelectedColor, 
                            options.DisplayedSegmentSize(projection, center, zoomLevel) + 2);
                    return pen_GPSSegment_Selected;
                }
            }
            public System.Drawing.Pen Pen_GPSStoppedSegment
            {
                get
                {
                    if (pen_GPSStoppedSegment == null)
                    {
                        // Same color and width as Pen_GPSSegment, but dotted.
                        pen_GPSStoppedSegment = new Pen(options.RouteSettings.RouteColor, 
                            options.DisplayedSegmentSize(projection, center, zoomLevel));
                        pen_GPSStoppedSegment.DashStyle = DashStyle.Dot;
                    }
                    return pen_GPSStoppedSegment;
                }
            }
            public System.Drawing.Pen Pen_GPSStoppedSegment_Selected
            {
                get
                {
                    if (pen_GPSStoppedSegment_Selected == null)
                    {
                        // Same color and width as Pen_GPSSegment_Selected, but dotted.
                        pen_GPSStoppedSegment_Selected = new Pen(options.RouteSettings.RouteSelectedColor, 
                            options.DisplayedSegmentSize(projection, center, zoomLevel) + 2);
                        pen_GPSStoppedSegment_Selected.DashStyle = DashStyle.Dot;
                    }
                    return pen_GPSStoppedSegment_Selected;
                }
            }

            #region Private Methods
            private Brush CreateBrush(Color color)
            {
                // Returns null for Color.Transparent instead of a brush that would paint nothing.
                if (color != Color.Transparent)
                    return new SolidBrush(color);
                return null;
            }
            private Pen CreatePen(Color color)
            {
                return CreatePen(color, 1);
            }
            private Pen CreatePen(Color color, int width)
            {
                if (color != Color.Transparent)
                    return new Pen(color, width);
                return null;
            }
            /// <summary>
            /// Lets Dispose run over fields whose getter was never called.
            /// </summary>
            private void DisposeNonNull(IDisposable o)
            {
                if (o != null) o.Dispose();
            }
            #endregion
        }
        #endregion
        #region Private Members
        MapControl mapControl = null;     // NULL if not currently attached to a map control
        /// <summary>
        /// Backing field for AllowAddRoute; within this class it is only stored and returned.
        /// </summary>
        bool bAllowAddRoute;
        /// <summary>
        /// The single route this layer draws and edits; while it is null or empty, Draw and both
        /// hit tests return without doing anything.
        /// </summary>
        IGPSRoute route;
        DisplayOptions displayOptions;
        IInfoTextProvider infoProvider;
        INumericTimeDataSeries actualDistanceTrack;     // distance from start of track per track point
        #endregion
        #region Public Interface

        /// <summary>
        /// The display options and the default info provider both keep a reference back to this
        /// layer.
        /// </summary>
        public GPSRoutes()
        {
            displayOptions = new DisplayOptions(this);
            infoProvider = new DefaultInfoTextProvider(this);
        }
        #endregion

        #region IMapControlLayer Members

        public Guid Id { get { return GPSRoutes.ID; } }
        public string Name { get { return "GPSRoutes"; } }
        public string Path { get { return null; } }

        /// <summary>
        /// Write-only; the value is cast to the concrete MapControl type, so other IMapControl
        /// implementations fail the cast, and assigning null detaches the layer.
        /// </summary>
        public IMapControl MapControl
        {
            set
            {
                mapControl = (MapControl)value;
                RefreshControl();
            }
        }
        public IInfoTextProvider InfoProvider
        {
            set
            {
                // Passing null restores a DefaultInfoTextProvider, so infoProvider is never left
                // null by this setter.
                if (value == null) value = new DefaultInfoTextProvider(this);
                infoProvider = value;
                RefreshControl();
            }
        }
        public DisplayOptions RouteDisplayOptions
        {
            get { return displayOptions; }
        }
        public IGPSRoute GPSRoute
        {
            get { return route; }
            set
            {
                // Assigning the same route does nothing; a different route drops the cached
                // distance track computed for the old one.
                if (route != value)
                {
                    route = value;
                    ClearCachedDistanceTrack();
                    if (mapControl != null)
                    {
                        // Remove any selected route points
                        bool found = false;
                        // Selected route points refer to the old route, so they are removed from
                        // the selection while objects from other layers are kept; if none were
                        // selected, a plain invalidate repaints the new route.
                        ICollection<IMapControlObject> allSelected = mapControl.Selected;
                        ICollection<IMapControlObject> otherSelected = new List<IMapControlObject>();
                        foreach (IMapControlObject selObj in allSelected)
                        {
                            if (selObj is SelectedGPSRoutePoint)
                            {
                                found = true;
                            }
                            else
                            {
                                otherSelected.Add(selObj);
                            }
                        }
                        if (found)
                            mapControl.Selected = otherSelected;
                        else
                            mapControl.Invalidate();
                    }
                }
            }
        }
        public bool AllowAddRoute { get { return bAllowAddRoute; } set { bAllowAddRoute = value; } }
        /// <summary>
        /// Selects every part of the route whose distance from the start lies in the given ranges:
        /// a range with Lower equal to Upper selects a single point, and a wider range selects each
        /// entry inside it plus interpolated points at its ends.
        /// </summary>
        public void SetSelectionDistanceMeters(IList<ValueRange<float>> actualDistances, bool bZoomToSelection)
        {
            // Select the Route
            if (mapControl != null && route != null)
            {
                // Distances are compared against the cached cumulative distance track, built here
                // if missing.
                CalculateDistanceTrack(route);

                List<float> distancePoints = new List<float>();
                IValueRangeSeries<float> distanceRanges = new ValueRangeSeries<float>();
                foreach (ValueRange<float> actualDistance in actualDistances)
                {
                    // Duplicate single points are dropped; ranges are kept in the order given.
                    if (actualDistance.Lower == actualDistance.Upper)
                    {
                        if (!distancePoints.Contains(actualDistance.Lower))
                            distancePoints.Add(actualDistance.Lower);
                    }
                    else
                    {
                        distanceRanges.Add(actualDistance);
                    }
                }
                // Points are sorted ascending and walked backwards, so RemoveAt does not shift the
                // ones not yet checked.
                distancePoints.Sort();
                for (int pt = distancePoints.Count - 1; pt >= 0; pt--)
                {
                    bool bPointInRange = false;
                    // Removes a point lying inside any range, since the range already selects it;
                    // the early break relies on ranges arriving in ascending order of Lower.
                    // Example: point 150 with range 100 to 200 is removed.
                    foreach (ValueRange<float> range in distanceRanges)
                    {
                        if (range.Lower > distancePoints[pt])
                            break;
                        if (range.Upper >= distancePoints[pt])
                        {
                            bPointInRange = true;
                            break;
                        }
                    }
                    if (bPointInRange)
                        distancePoints.RemoveAt(pt);
                }

                IList<IMapControlObject> newSelection = new List<IMapControlObject>();

                // Merge walk: ptIndex and rangeIndex advance through the sorted points and the
                // ranges while trackIndex moves along the route once, stopping when the track ends
                // or both lists are used up.
                int ptIndex = 0;
                int rangeIndex = 0;
                bool bInProgressRange = false;
                for (int trackIndex=0; trackIndex < actualDistanceTrack.Count && (ptIndex < distancePoints.Count || rangeIndex < distanceRanges.Count); trackIndex++)
                {
                    if (ptIndex < distancePoints.Count)
                    {
                        // A point that matches a track value exactly selects that entry itself.
                        if (actualDistanceTrack[trackIndex].Value == distancePoints[ptIndex])
                        {   // track exactly equals selection
                            newSelection.Add(SelectedGPSRoutePoint.PointAtEntry(this, route, route[trackIndex]));
                            ptIndex++;
                        }
                        else if (actualDistanceTrack[trackIndex].Value > distancePoints[ptIndex] && trackIndex > 0)
                        {   // track point is over selection
                            // Otherwise the first entry beyond the point yields an interpolated
                            // point on the preceding segment. Example: 100 m at the previous
                            // entry, 150 m here, a 50 m segment and a point at 120 m give the
                            // fraction (120 - 100) / 50 = 0.4.
                            double dist = route[trackIndex-1].Value.DistanceMetersToPoint(route[trackIndex].Value);
                            // A zero-length segment adds no point, but ptIndex still advances, so
                            // the walk moves on to the next point.
                            if (dist > 0)
                            {
                                double distance = (distancePoints[ptIndex] - actualDistanceTrack[trackIndex-1].Value)/dist;
                                newSelection.Add(SelectedGPSRoutePoint.PointOnSegment(this, route, route[trackIndex-1], route[trackIndex], distance));
                            }
                            ptIndex++;
                        }
                    }

                    if (rangeIndex < distanceRanges.Count)
                    {
                        // Entries before the current range's start add nothing for the range.
                        if (actualDistanceTrack[trackIndex].Value < distanceRanges[rangeIndex].Lower)
                            continue;

                        // The first entry past Lower opens the range and adds an interpolated
                        // start point on the preceding segment; an entry exactly at Lower is not
                        // interpolated and is added below as an entry instead.
                        if (!bInProgressRange && actualDistanceTrack[trackIndex].Value > distanceRanges[rangeIndex].Lower && trackIndex > 0)
                        {   // track is greater than beginning range
                            bInProgressRange = true;

                            double dist = route[trackIndex-1].Value.DistanceMetersToPoint(route[trackIndex].Value);
                            if (dist > 0)
                            {
                                double distance = (distanceRanges[rangeIndex].Lower - actualDistanceTrack[trackIndex-1].Value)/dist;
                                newSelection.Add(SelectedGPSRoutePoint.PointOnSegment(this, route, route[trackIndex-1], route[trackIndex], distance));
                            }
                        }

                        // Entries inside the range are selected as vertex points, which also makes
                        // DrawSegments use the selected pen between them; an entry exactly at
                        // Upper closes the range.
                        if (actualDistanceTrack[trackIndex].Value <= distanceRanges[rangeIndex].Upper)
                        {   // Still within range
                            newSelection.Add(SelectedGPSRoutePoint.PointAtEntry(this, route, route[trackIndex]));
                            if (actualDistanceTrack[trackIndex].Value == distanceRanges[rangeIndex].Upper)
                            {
                                rangeIndex++;
                            }
                        }
                        else
                        {   // Track has passed the inprogress range
                            // The first entry beyond Upper closes the range with an interpolated
                            // end point; Upper 180 with entries at 150 and 200 m on a 50 m segment
                            // gives the fraction 0.6.
                            if (trackIndex > 0)
                            {
                                double dist = route[trackIndex-1].Value.DistanceMetersToPoint(route[trackIndex].Value);
                                if (dist > 0)
                                {
                                    double distance = (distanceRanges[rangeIndex].Upper - actualDistanceTrack[trackIndex-1].Value)/dist;
                                    newSelection.Add(SelectedGPSRoutePoint.PointOnSegment(this, route, route[trackIndex-1], route[trackIndex], distance));
                                }
                            }
                            
                            // Ranges ending before this entry are skipped, and if the entry
                            // already lies inside the next range, it is selected as that range's
                            // first point.
                            rangeIndex++;
                            bInProgressRange = false;

                            // Search for next range
                            while (rangeIndex < distanceRanges.Count && distanceRanges[rangeIndex].Upper < actualDistanceTrack[trackIndex].Value)
                                rangeIndex++;
                            if (rangeIndex < distanceRanges.Count && actualDistanceTrack[trackIndex].Value >= distanceRanges[rangeIndex].Lower)
                                newSelection.Add(SelectedGPSRoutePoint.PointAtEntry(this, route, route[trackIndex]));
                        }
                    }
                }


                // The selection is replaced without the control's own refresh; info tips are
                // updated and the control is invalidated explicitly below.
                mapControl.SetSelectedNoRefresh(newSelection);

                // Make sure the info boxes are up to date
                using (MapControl.MapDrawContext context = new MapControl.MapDrawContext(mapControl.ClientRectangle, mapControl.ClientRectangle, mapControl))
                {
                    // A temporary context over the client rectangle is built just to recompute the
                    // info tips and is disposed right after.
                    mapControl.UpdateInfoTips(context);
                }
                mapControl.Invalidate();

                // Fit to the selection
                if (newSelection.Count > 0)
                {
                    // The map zooms to the selection only when something was selected and the
                    // caller asked for it.
                    if (bZoomToSelection)
                        mapControl.FitToWindow(false, false);
                }
            }
        }
        /// <summary>
        /// Paints the route in three passes: point markers first, then segments over them, then
        /// direction arrows on top; nothing is drawn without a projection, a center and route
        /// entries.
        /// </summary>
        public void Draw(IMapDrawContext drawContext)
        {
            if (drawContext.Projection == null || drawContext.Center == null) return;
            if (route == null || route.Count == 0) return;

            // Pens and brushes are sized for this call's zoom; the finally block releases them and
            // restores the caller's smoothing mode, even if a pass throws.
            GraphicsObjects g = new GraphicsObjects(displayOptions, drawContext.Projection, drawContext.Center, drawContext.ZoomLevel);
            SmoothingMode save = drawContext.Graphics.SmoothingMode;
            try
            {
                drawContext.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                DrawRoutePoints(g, route, drawContext);
                DrawSegments(g, route, drawContext);
                DrawRouteDirectionArrows(g, route, drawContext);
            }
            finally
            {
                drawContext.Graphics.SmoothingMode = save;
                g.Dispose();
            }
        }

        #endregion

        #region IMapControlMarkerLayer Members

        /// <summary>
        /// Hit testing within the route layer of the map control.
        /// </summary>
        public IMapControlObject HitTest(Point ptClient, bool bSelect, IMapDrawContext drawContext, out Cursor cursor)
        {
            // cursor is set only for vertex hits; segment hits and misses leave it null.
            cursor = null;
            if (drawContext.Projection == null || drawContext.Center == null) return null;
            if (route == null || route.Count == 0) return null;

            Rectangle rect = drawContext.DrawRectangle;
            int ctrWidth = rect.Width / 2;
            int ctrHeight = drawContext.DrawRectangle.Height / 2;

            // The hit box is a square of the point size plus 2 pixels, centered on the click; for
            // point size 10 it is 12 by 12.
            int displayedPointSize = displayOptions.DisplayedPointSize(
                drawContext.Projection, drawContext.Center, drawContext.ZoomLevel);

            // Look at the stops
            Point ptThreshold = ptClient;
            Rectangle rThresh = new Rectangle(ptThreshold.X - displayedPointSize / 2 - 1, ptThreshold.Y - displayedPointSize / 2 - 1, displayedPointSize + 2, displayedPointSize + 2);

            // First the points for the route points
            foreach (ITimeValueEntry<IGPSPoint> entry in route)
            {
                Point ptLocation = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, entry.Value);
                ptLocation.Offset(ctrWidth, ctrHeight);

                // Entries are tested in route order and the first one inside the box is returned,
                // so vertices take precedence over the segments checked next.
                if (rThresh.Contains(ptLocation))
                {
                    cursor = Cursors.Default;
                    return SelectedGPSRoutePoint.PointAtEntry(this, route, entry);
                }
            }

            // Second the segments in between the route points
            if (route.Count > 1)
            {
                ITimeValueEntry<IGPSPoint> lastEntry = route[0];
                Point ptLast = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, lastEntry.Value);
                ptLast.Offset(ctrWidth, ctrHeight);

                for (int i = 1; i < route.Count; i++)
                {
                    ITimeValueEntry<IGPSPoint> curEntry = route[i];
                    Point ptCur = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, curEntry.Value);
                    ptCur.Offset(ctrWidth, ctrHeight);

                    LineF seg = new LineF(ptLast, ptCur);
                    // A segment hit returns an interpolated point whose fraction is the pixel
                    // distance from the segment start to the click over the segment's pixel
                    // length; 25 px along a 100 px segment gives 0.25, and a zero-length segment
                    // gives 0.
                    if (seg.Intersects(rThresh))
                    {
                        double distance = Math.Sqrt(Math.Pow(ptCur.X - ptLast.X, 2) + Math.Pow(ptCur.Y - ptLast.Y, 2));
                        double mouseDistance = 0;
                        if (distance != 0)
                        {
                            double distanceM = Math.Sqrt(Math.Pow(ptClient.X - ptLast.X, 2) + Math.Pow(ptClient.Y - ptLast.Y, 2));
                            mouseDistance = distanceM / distance;
                        }
                        return SelectedGPSRoutePoint.PointOnSegment(this, route, lastEntry, curEntry, mouseDistance);
                    }

                    lastEntry = curEntry;
                    ptLast = ptCur;
                }
            }

            return null;
        }
        /// <summary>
        /// Rectangle hit test returns only entries whose projected pixel lies inside rectClient,
        /// never segment points: an empty list when none match, and null when drawing is not
        /// possible.
        /// </summary>
        public ICollection<IMapControlObject> HitTest(Rectangle rectClient, IMapDrawContext drawContext)
        {
            if (drawContext.Projection == null || drawContext.Center == null) return null;
            if (route == null || route.Count == 0) return null;

            ICollection<IMapControlObject> rt = new List<IMapControlObject>();

            Rectangle rect = drawContext.DrawRectangle;
            int ctrWidth = rect.Width / 2;
            int ctrHeight = drawContext.DrawRectangle.Height / 2;

            // First the points for the route points
            foreach (ITimeValueEntry<IGPSPoint> entry in route)
            {
                Point ptLocation = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, entry.Value);
                ptLocation.Offset(ctrWidth, ctrHeight);

                if (rectClient.Contains(ptLocation))
                {
                    rt.Add(SelectedGPSRoutePoint.PointAtEntry(this, route, entry));
                }
            }

            return rt;
        }
        #endregion

        /// <summary>
        /// Replaces the route with an empty one by assigning the field directly rather than through
        /// the GPSRoute setter; a map control must be attached for the notification.
        /// </summary>
        public void CreateNewRoute()
        {
            route = new GPSRoute();
            mapControl.OnRouteModified(null);
        }
        public void InsertRoutePoint(IGPSRoute route, ITimeValueEntry<IGPSPoint> insertBefore, ITimeValueEntry<IGPSPoint> newPoint)
        {
            // The new point goes before insertBefore; if insertBefore is not in the route, nothing
            // changes and no notification is sent.
            int index = route.IndexOf(insertBefore);
            if (index != -1)
            {
                // The absolute time is the route start plus the new entry's elapsed seconds.
                route.InsertAtPosition(index, route.StartTime.AddSeconds(newPoint.ElapsedSeconds), newPoint.Value);
                ClearCachedDistanceTrack();
                mapControl.OnRouteModified(null);
            }
        }
        public void InsertRoutePointAtPosition(IGPSRoute route, int position, DateTime time, IGPSPoint newPoint)
        {
            // A position at or past the end appends, so a position equal to Count adds a last
            // point.
            if (position >= route.Count)
                route.Add(time, newPoint);
            else
                route.InsertAtPosition(position, time, newPoint);
            ClearCachedDistanceTrack();
            mapControl.OnRouteModified(null);
        }

        public void MoveRoutePoints(IGPSRoute route, ITimeValueEntry<IGPSPoint> selectedEntry, IGPSLocation newLocation,
            IList<ITimeValueEntry<IGPSPoint>> entries)
        {
            // Moves a group of points: the selected entry goes to newLocation, and each other
            // listed entry still in the route shifts by the same latitude and longitude delta,
            // keeping its elevation. Nothing moves if the selected entry is not in the route.
            int index = route.IndexOf(selectedEntry);
            if (index != -1)
            {
                // All points to be drawn need to move the same as the selected point
                float deltaLat = newLocation.LatitudeDegrees - selectedEntry.Value.LatitudeDegrees;
                float deltaLon = newLocation.LongitudeDegrees - selectedEntry.Value.LongitudeDegrees;

                // Move the selected entry to the new location
                route.SetValueAt(index, new GPSPoint(newLocation.LatitudeDegrees, newLocation.LongitudeDegrees, 
                    selectedEntry.Value.ElevationMeters));

                // For each of the rest, gather the delta between old and new in selected entry and move by the same
                foreach (ITimeValueEntry<IGPSPoint> entry in entries)
                {
                    if (entry != selectedEntry)
                    {
                        index = route.IndexOf(entry);
                        if (index != -1)
                        {
                            float lat = entry.Value.LatitudeDegrees + deltaLat;
                            float lon = entry.Value.LongitudeDegrees + deltaLon;
                            // Longitude is wrapped back into the -180 to 180 range once; 179 plus
                            // a 3 degree delta becomes -178.
                            if (lon < -180) lon += 360;
                            if (lon > 180) lon -= 360;
                            route.SetValueAt(index, new GPSPoint(lat, lon, entry.Value.ElevationMeters));
                        }
                    }
                }
                // Only the cache is cleared here; this method sends no OnRouteModified
                // notification.
                ClearCachedDistanceTrack();
            }
        }

        /// <summary>
        /// Removes each listed entry found in the current route and ignores the others; the map is
        /// notified once, and only if at least one entry was removed.
        /// </summary>
        public void DeleteRoutePoints(IList<ITimeValueEntry<IGPSPoint>> entries)
        {
            bool modified = false;
            foreach (ITimeValueEntry<IGPSPoint> entry in entries)
            {
                int index = route.IndexOf(entry);
                if (index != -1)
                {
                    route.RemoveAt(index);
                    modified = true;
                }
            }
            if (modified)
            {
                ClearCachedDistanceTrack();
                mapControl.OnRouteModified(null);
            }
        }

        /// <summary>
        /// Read by SelectedGPSRoutePoint.InfoSize to check the pointer mode.
        /// </summary>
        internal IMapControl Control { get { return mapControl; } }

        #region Private Methods

        /// <summary>
        /// Sends every info request to the current provider, with the marker detail ids from the
        /// route settings as the property ids.
        /// </summary>
        internal IList<String> GetInfoLines(IMapDrawContext drawContext,
            IGPSRoute route,
            ITimeValueEntry<IGPSPoint> from,
            ITimeValueEntry<IGPSPoint> location,
            ITimeValueEntry<IGPSPoint> to)
        {
            return infoProvider.GetInfoLines(drawContext, displayOptions.RouteSettings.MarkerDetails, route, from, location, to);
        }
        /// <summary>
        /// Does nothing while no map control is attached.
        /// </summary>
        private void RefreshControl()
        {
            if (mapControl != null)
                mapControl.Refresh();
        }
        private void DrawRoutePoints(GraphicsObjects graphicsObjs, IGPSRoute route, IMapDrawContext drawContext)
        {
            // Point markers are drawn when enabled in the settings, in edit pointer mode, or in
            // select mode entered from edit mode; otherwise this pass is skipped.
            if (!displayOptions.RouteSettings.ShowGPSPoints &&
                mapControl.PointerMode.Id != MapControlPointerModeEdit.ID &&
                !(mapControl.PointerMode.Id == MapControlPointerModeSelect.ID && mapControl.PriorPointerMode.Id == MapControlPointerModeEdit.ID))
                return;

            ITimeValueEntry<IGPSPoint> hilitGpsPoint = SelectedGPSPoint(drawContext.Highlight);  // don't draw separate point, outline with line below
            Point ptCtr;
            {
                Rectangle rect = drawContext.DrawRectangle;
                ptCtr = new Point(rect.Width / 2, drawContext.DrawRectangle.Height / 2);
            }

            // Computed once per pass, since every marker in one paint shares the same zoom.
            int displayedPointSize = displayOptions.DisplayedPointSize(
                drawContext.Projection, drawContext.Center, drawContext.ZoomLevel);
			
            foreach (ITimeValueEntry<IGPSPoint> gpsPoint in route)
            {
                if (hilitGpsPoint == gpsPoint) continue;

                Point ptLocation = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, gpsPoint.Value);
                ptLocation.Offset(ptCtr.X, ptCtr.Y);

                Rectangle rMarker = new Rectangle(
                    ptLocation.X - displayedPointSize / 2, 
                    ptLocation.Y - displayedPointSize / 2, 
                    displayedPointSize, 
                    displayedPointSize);
                
                // Markers whose square misses the clip rectangle are not drawn.
                if (drawContext.ClipRectangle.IntersectsWith(rMarker))
                {
                    // No outline pen is passed, so markers are filled only, with the translucent
                    // point brush.
                    Marker.Draw(drawContext.Graphics,
                        displayOptions.RouteSettings.MarkerShape,
                        null,
                        graphicsObjs.Brush_GPSPoint,
                        ptLocation,
                        displayedPointSize);
                }
            }
        }

        /// <summary>
        /// Joins consecutive entries with straight lines in projected pixels, using the wider
        /// selected pen only when both ends are selected entries; with entries 3 and 4 selected,
        /// segment 3 to 4 is highlighted while 2 to 3 is not.
        /// </summary>
        private void DrawSegments(GraphicsObjects graphicsObjs, IGPSRoute route, IMapDrawContext drawContext)
        {
            // Guards against an empty route; a route with a single entry draws no line.
            if (route.Count < 1) return;

            Point ptCtr;
            {
                Rectangle rect = drawContext.DrawRectangle;
                ptCtr = new Point(rect.Width / 2, drawContext.DrawRectangle.Height / 2);
            }

            IGPSPoint lastPoint = route[0].Value;
            Point lastPt = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, lastPoint);
            lastPt.Offset(ptCtr.X, ptCtr.Y);
            // prevSelected carries the previous entry's state, so IsPointSelected runs once per
            // entry.
            bool prevSelected = IsPointSelected(drawContext, route[0]);

            for (int n = 1; n < route.Count; n++)
            {
                IGPSPoint gpsPoint = route[n].Value;
                Point pt = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, gpsPoint);
                pt.Offset(ptCtr.X, ptCtr.Y);
                bool selected = IsPointSelected(drawContext, route[n]);
                bool useSelectedPen = prevSelected && selected;

                {
                    if (useSelectedPen)
                   	    drawContext.Graphics.DrawLine(graphicsObjs.Pen_GPSSegment_Selected, lastPt, pt);
                    else
                        drawContext.Graphics.DrawLine(graphicsObjs.Pen_GPSSegment, lastPt, pt);
                }

                prevSelected = selected;
                lastPoint = gpsPoint;
                lastPt = pt;
            }
        }
        /// <summary>
        /// Scans the whole selection for a vertex point referencing exactly this entry; segment
        /// points do not count.
        /// </summary>
        private bool IsPointSelected(IMapDrawContext drawContext,
            ITimeValueEntry<IGPSPoint> point)
        {
            foreach (IMapControlObject selObj in drawContext.Selected)
            {
                if (selObj is SelectedGPSRoutePoint)
                {
                    SelectedGPSRoutePoint routePt = (SelectedGPSRoutePoint)selObj;
                    if (!routePt.IsOnRouteSegment && routePt.RouteEntry == point)
                        return true;
                }
            }
            return false;
        }

        //////// Track Area Rendering Functions //////////

        private void DrawRouteDirectionArrows(GraphicsObjects graphicsObjs, IGPSRoute route, IMapDrawContext drawContext)
        {
            // Places an arrow roughly every 100 pixels of route length, measured in meters along
            // the route and interpolated inside segments, pointing in the segment's on-screen
            // direction.
            if (!displayOptions.RouteSettings.ShowRouteArrows) return;

            if (route.Count < 1) return;

            Point ptCtr;
            {
                Rectangle rect = drawContext.DrawRectangle;
                ptCtr = new Point(rect.Width / 2, drawContext.DrawRectangle.Height / 2);
            }
            
            // At 2 meters per pixel the spacing is 200 meters, so arrows keep about the same
            // on-screen spacing at any zoom.
            double metersPerMarker = MapProjection.HorizontalMetersPerPixel(drawContext.Projection, drawContext.Center, drawContext.ZoomLevel) * 100; // Marker each 100 px
            double metersTrackedAtMarker = 0;
            
            IGPSPoint lastPt = null;
            PointF lastPoint = new PointF();
            if (route != null)
            {
                if (route.Count > 0)
                {
                    lastPt = route[0].Value;
                    lastPoint = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, lastPt);
                    lastPoint.X += ptCtr.X;
                    lastPoint.Y += ptCtr.Y;
                }

                double metersTracked = 0;
                double lastMetersTracked = 0;

                for (int n = 1; n < route.Count; n++)
                {
                    IGPSPoint pt = route[n].Value;
                    PointF curPoint = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, pt);
                    curPoint.X += ptCtr.X;
                    curPoint.Y += ptCtr.Y;

                    // Add the meters distance to distance
                    metersTracked += (pt.DistanceMetersToPoint(lastPt));

                    // A long segment may cross several marker distances, so the loop can place
                    // more than one arrow on one segment.
                    while (metersTracked > metersTrackedAtMarker + metersPerMarker)
                    {
                        metersTrackedAtMarker += metersPerMarker;

                        // Identify where we should be placed together with angle to last
                        double metersBetweenPoints = metersTracked - lastMetersTracked;
                        // Fraction of the current segment at which the marker distance falls; 50 m
                        // into a 200 m segment gives 0.25, and the position is interpolated
                        // linearly in latitude and longitude.
                        float segPct = (float)((metersTrackedAtMarker - lastMetersTracked) / metersBetweenPoints);
                        if (segPct > 0)
                        {
                            IGPSLocation angledPos = new GPSLocation(
                                lastPt.LatitudeDegrees + ((pt.LatitudeDegrees - lastPt.LatitudeDegrees) * segPct),
                                lastPt.LongitudeDegrees + ((pt.LongitudeDegrees - lastPt.LongitudeDegrees) * segPct));

                            PointF ptAtMarker = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, angledPos);
                            ptAtMarker.X += ptCtr.X;
                            ptAtMarker.Y += ptCtr.Y;

                            // Arrows outside the draw rectangle are skipped, but the marker
                            // distance has already advanced, so the spacing of later arrows is
                            // unchanged.
                            if (!drawContext.DrawRectangle.Contains((int)ptAtMarker.X, (int)ptAtMarker.Y))
                                continue;

                            LineF line = new LineF(lastPoint, curPoint);
                            // Uses the segment's angle in screen pixels, so the arrow follows the
                            // drawn line.
                            DrawArrow(drawContext, ptAtMarker, line.Angle(), displayOptions.RouteSettings.RouteColor, true);
                        }
                    }

                    lastMetersTracked = metersTracked;
                    lastPt = pt;
                    lastPoint = curPoint;
               }
            }
        }
        /// <summary>
        /// One brush per color is cached in the draw context, keyed by the A, R, G and B
        /// components; opaque blue uses brArrow:255.0.0.255.
        /// </summary>
        internal static Brush ArrowBrush(IMapDrawContext drawContext, Color color)
        {
            // Create a key for this color
            string key = color.A.ToString() + "." + color.R.ToString() + "." + color.G.ToString() + "." + color.B.ToString();
            key = "brArrow:" + key;
            
            Brush br = (Brush)drawContext.GetDrawObject(typeof(GPSRoutes), key);
            if (null == br)
            {
                br = new SolidBrush(color);
                drawContext.PutDrawObject(typeof(GPSRoutes), key, br);
            }
            return br;
        }
        internal static Brush DarkerArrowBrush(IMapDrawContext drawContext)
        {
            string key = "brArrowDk";

            Brush br = (Brush)drawContext.GetDrawObject(typeof(GPSRoutes), key);
            if (null == br)
            {
                // Translucent white overlay painted over the arrow fill when requested.
                br = new SolidBrush(Color.FromArgb(140, 255, 255, 255));
                drawContext.PutDrawObject(typeof(GPSRoutes), key, br);
            }
            return br;
        }
        /// <summary>
        /// Draws a seven-vertex arrow shape with its tip toward positive X, rotated by angle
        /// degrees about its origin and then moved to ptPixel.
        /// </summary>
        internal static void DrawArrow(IMapDrawContext drawContext, PointF ptPixel, float angle, Color color, bool bDarker)
        {
            // An undefined angle draws nothing.
            if (float.IsNaN(angle)) return;

            Point[] pts = new Point[7];
           	pts[0].X = 8; pts[0].Y = 1; // Point
            pts[1].X = -3; pts[1].Y = 8; // Edge Ne
            pts[2].X = -1; pts[2].Y = 2; // Inner Turn Ne
            pts[3].X = -8; pts[3].Y = 3; // Pull Back Ne
            pts[4].X = -8; pts[4].Y = -2; // Pull Back Se
            pts[5].X = -1; pts[5].Y = -1; // Inner Turn Se
            pts[6].X = -3; pts[6].Y = -7; // Edge Se

            Matrix mat = new Matrix();
            // Append order rotates first and translates second, so the shape turns about its own
            // origin rather than the client origin.
            mat.Rotate(angle, MatrixOrder.Append);
            mat.Translate(ptPixel.X, ptPixel.Y, MatrixOrder.Append);
            // Transforming integer points rounds the rotated coordinates to whole pixels.
            mat.TransformPoints(pts);

            // Fill first, then the optional overlay, then a DimGray outline on top.
            drawContext.Graphics.FillPolygon(ArrowBrush(drawContext, color), pts);
            if (bDarker)
                drawContext.Graphics.FillPolygon(DarkerArrowBrush(drawContext), pts);
            drawContext.Graphics.DrawPolygon(Pens.DimGray, pts);
        }
        /// <summary>
        /// Returns the route entry behind a highlighted object, or null for objects that do not
        /// provide one, including null.
        /// </summary>
        private ITimeValueEntry<IGPSPoint> SelectedGPSPoint(IMapControlObject obj)
        {
            if (obj is IProvideRouteEntry)
                return ((IProvideRouteEntry)obj).RouteEntry;
            return null;
        }
        /// <summary>
        /// Cumulative meters from the route start at an entry, read from the cached distance track
        /// built on first use; NaN when the entry is not in the route or lies beyond the track.
        /// </summary>
        internal float DistanceMetersAtLocation(IGPSRoute route,
            ITimeValueEntry<IGPSPoint> location)
        {
            this.CalculateDistanceTrack(route);
            int index = route.IndexOf(location);
            if (index >= 0 && index < actualDistanceTrack.Count)
            {
                return actualDistanceTrack[index].Value;
            }
            return float.NaN;
        }
        #endregion

        #region Private Cache data
        /// <summary>
        /// Called when the route or its points change, so the next lookup recomputes the distances.
        /// </summary>
        private void ClearCachedDistanceTrack()
        {
            actualDistanceTrack = null;
        }
        /// <summary>
        /// Computes the track only when none is cached; the cache is not keyed by route, so it
        /// holds the track of whichever route was passed first after the last clear.
        /// </summary>
        private void CalculateDistanceTrack(IGPSRoute route)
        {
            if (actualDistanceTrack != null) return;
            actualDistanceTrack = route.GetDistanceMetersTrack();
        }
        #endregion
    }
}
