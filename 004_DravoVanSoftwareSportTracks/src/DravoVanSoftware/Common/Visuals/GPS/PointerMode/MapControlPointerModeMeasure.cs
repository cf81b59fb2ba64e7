/*
 * Lets the user measure a straight-line distance on the map. The first click fixes a start point,
 * snapped to a highlighted route entry or GPS point or else taken from the clicked pixel. Mouse
 * moves then drag the end point, and the next click stops the drag. Draw paints a dashed line
 * between the two points. The selection holds start, end and a nested center object whose info
 * bubble shows the distance. The fields start, end and bTrackMouseMove are shared state that the
 * nested DistanceMeasurementMapObject reads directly. ExitMode and OnLostFocus reset that state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.Common.Visuals.GPS.MapControlLayer;
using DravoVanSoftware.SportTracks;
using System.Drawing;
using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals.GPS.PointerMode
{
	internal class MapControlPointerModeMeasure : MapControlPointerModeBase, IDisposable, IMapControlPointerMode
	{
		/// <summary>
		/// OnMouseUp sets start and end together, and ExitMode and OnLostFocus clear them together.
		/// Draw and the center object do nothing unless both are set.
		/// </summary>
		private GPSLocationMapObject	start = null;
		private GPSLocationMapObject	end = null;
		/// <summary>
		/// True from the click that places start until the next click. While true, OnMouseMove
		/// moves end.
		/// </summary>
		private bool					bTrackMouseMove = false;

		/// <summary>
		/// One instance for the life of the mode, added as the third selected object. Its position
		/// and text are computed from start and end each time they are needed.
		/// </summary>
		private DistanceMeasurementMapObject center;
		/// <summary>
		/// Loaded once in the constructor and released in Dispose.
		/// </summary>
		private Cursor cursorMeasure;

		internal MapControlPointerModeMeasure(MapControl control) :
			base(control, "Visuals_MapControl_PointerMode_Measure_Text", DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MapPointerMeasure)
		{
			center = new DistanceMeasurementMapObject(this);
			cursorMeasure = DravoVanSoftware.SportTracks.Util.ResourceUtils.Cursor(DravoVanSoftware.SportTracks.Properties.Resources.Cursor_MapMeasure);
		}

		#region IMapControlPointerMode Members


		/// <summary>
		/// Builds a new Guid on each read, but always with the same value.
		/// </summary>
		public Guid Id
		{
			get { return new Guid("fcdfaf9a-0323-456f-84e2-bf941f777dd5"); }
		}
		/// <summary>
		/// Clears any selection made in another mode so it does not mix with the measurement
		/// objects.
		/// </summary>
		public override void EnterMode()
		{
			control.Selected = null;
		}

		/// <summary>
		/// Resets all measurement state so the next EnterMode starts with no line.
		/// </summary>
		public override void ExitMode()
		{
			start = null;
			end = null;
			bTrackMouseMove = false;
			control.Selected = null;
		}

		/// <summary>
		/// GPSToPixel gives offsets from drawContext.Center, so half the draw rectangle is added.
		/// With a 400x300 rectangle, an offset of (-50, 20) becomes (150, 170). The smoothing mode
		/// is restored afterwards so later drawing is unaffected.
		/// </summary>
		public override void Draw(IMapDrawContext drawContext)
		{
			if ((start != null) && (end != null))
			{
				Point center = new Point(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);
				Point startPoint = control.MapProvider.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, start.GPSLocation);
				startPoint.Offset(center);
				Point endPoint = control.MapProvider.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, end.GPSLocation);
				endPoint.Offset(center);
				System.Drawing.Drawing2D.SmoothingMode sm = drawContext.Graphics.SmoothingMode;
				drawContext.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				using (Pen pen = new Pen(control.GPSRoutes.RouteDisplayOptions.RouteSettings.RouteSelectedColor, 3))
				{
					pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
					drawContext.Graphics.DrawLine(pen, startPoint, endPoint);
				}
				drawContext.Graphics.SmoothingMode = sm;
			}
		}

		/// <summary>
		/// Cancels only a measurement that is still being dragged. A finished line stays.
		/// </summary>
		public override void OnLostFocus(IMapDrawContext drawContext)
		{
			if ((start != null) && (bTrackMouseMove))
			{
				start = null;
				end = null;
				bTrackMouseMove = false;
				control.Selected = null;
				control.Invalidate();
			}
		}

		/// <summary>
		/// Always returns false. The measure cursor is offered only when nothing is highlighted.
		/// During a drag the current selection is re-applied.
		/// </summary>
		public override bool OnMouseDown(MouseEventArgs e, IMapDrawContext drawContext, IMapControlObject hit, out Cursor cursor)
		{
			if (control.Highlight == null)
				cursor = cursorMeasure;
			else
				cursor = null;

			if (bTrackMouseMove)
			{
				SetControlSelectionToStartEnd(drawContext);
				return false;
			}

			return false;
		}

		public override bool OnMouseUp(MouseEventArgs e, IMapDrawContext drawContext, out Cursor cursor)
		{
			cursor = null;

			// A mouse-up that ends a pan drag that moved is ignored, so panning never places
			// points.
			if ((control.PanDragInfo == null) || (!control.PanDragInfo.Moved))
			{
				// Second click: freezes end where it is and reports the event as handled.
				if (bTrackMouseMove)
				{
					bTrackMouseMove = false;
					SetControlSelectionToStartEnd(drawContext);
					return true;
				}

				GPSLocationMapObject locationMapObject;
				// Snap order: route entry first, then GPS point, else the raw map position under
				// the cursor.
				if (control.Highlight is GPSRoutes.IProvideRouteEntry)
				{
					locationMapObject = GPSLocationMapObject.FromHitRouteEntry(control.GPSRoutes, control.Highlight);
				}
				else if (control.Highlight is GPSRoutes.IProvideGPSPoint)
				{
					locationMapObject = GPSLocationMapObject.FromHitGPSPoint(control.GPSRoutes, control.Highlight);
				}
				else
				{
					// Inverse of the offset used in Draw: the click position is made relative to
					// the view center before PixelToGPS.
					Point center = new Point(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);
					IGPSLocation gpsLocation = control.MapProvider.PixelToGPS(drawContext.Center, drawContext.ZoomLevel,
						new Point(e.X - center.X, e.Y - center.Y));

					locationMapObject = GPSLocationMapObject.FromGPSLocation(control.GPSRoutes, gpsLocation);
				}

				if (locationMapObject != null)
				{
					// Invalidates the previous line's area so it is erased before the new start
					// replaces it.
					if ((start != null) && (end != null))
					{
						InvalidateGPSRect(drawContext, start.GPSLocation, end.GPSLocation);
					}

					start = locationMapObject;
					// End starts as its own copy of start's coordinates and has no hit object.
					// Moving it therefore leaves start untouched, and its MapObject is itself.
					end = GPSLocationMapObject.FromGPSLocation(control.GPSRoutes, start.GPSLocation);
					SetControlSelectionToStartEnd(drawContext);

					bTrackMouseMove = true;

					return true;
				}
			}
			return false;
		}

		public override bool OnMouseMove(MouseEventArgs e, IMapDrawContext drawContext, out Cursor cursor)
		{
			cursor = null;

			// The measure cursor is shown except while a pan drag has moved.
			if ((control.PanDragInfo == null) || (!control.PanDragInfo.Moved))
			{
				cursor = cursorMeasure;
			}

			if ((start == null) || (end == null))
				return false;

			if (bTrackMouseMove)
			{
				// The old line area is invalidated here and the new one further down, so both the
				// erased and the redrawn segment get repainted.
				InvalidateGPSRect(drawContext, start.GPSLocation, end.GPSLocation);

				control.Invalidate(end.MapObject.PixelBounds(drawContext));

				// Same snap order as in OnMouseUp, but only the coordinates are kept.
				IGPSLocation newLocation = null;
				if (control.Highlight is GPSRoutes.IProvideRouteEntry)
				{
					newLocation = ((GPSRoutes.IProvideRouteEntry)control.Highlight).RouteEntry.Value;
				}
				else if (control.Highlight is GPSRoutes.IProvideGPSPoint)
				{
					newLocation = ((GPSRoutes.IProvideGPSPoint)control.Highlight).GPSPoint;
				}
				else
				{
					Point center = new Point(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);
					newLocation = control.MapProvider.PixelToGPS(drawContext.Center, drawContext.ZoomLevel,
						new Point(e.X - center.X, e.Y - center.Y));
				}

				// Snapshot taken before end moves and applied after the update, so bubble areas
				// that changed get invalidated.
				InfoBubbleCollection.RedrawInfo info = control.InfoBubbles.GetRedrawInfo();


				// Copies the coordinates rather than keeping the highlighted object's location.
				end.GPSLocation = new GPSLocation(newLocation.LatitudeDegrees, newLocation.LongitudeDegrees);

				control.UpdateInfoTips(drawContext);

				control.Invalidate(end.MapObject.PixelBounds(drawContext));
				// center here is the DistanceMeasurementMapObject field, whose distance bubble
				// changes with every move.
				control.Invalidate(control.InfoBubbles.InfoRect(center));

				InvalidateGPSRect(drawContext, start.GPSLocation, end.GPSLocation);

				info.InvalidateChangedRects(control);
			}

			return false;
		}


		#endregion


		#region GPSLocationMapObject Class
		/// <summary>
		/// Wraps one measurement endpoint. When built from a hit, MapObject returns the hit object,
		/// so the selection holds the route's own object.
		/// </summary>
		class GPSLocationMapObject : IMapControlObject
		{
			private GPSRoutes						routeLayer;
			private IMapControlObject				hitObject = null;
			private ITimeValueEntry<IGPSPoint>		routeEntry = null;
			private IGPSLocation					location = null;


			/// <summary>
			/// The caller must pass an object implementing IProvideRouteEntry, or the cast throws.
			/// The location is the entry's Value itself, not a copy.
			/// </summary>
			public static GPSLocationMapObject FromHitRouteEntry(GPSRoutes routeLayer, IMapControlObject routeEntryObject)
			{
				GPSLocationMapObject m = new GPSLocationMapObject(routeLayer);
				m.hitObject = routeEntryObject;
				m.routeEntry = ((GPSRoutes.IProvideRouteEntry)routeEntryObject).RouteEntry;
				m.location = m.routeEntry.Value;
				return m;
			}

			/// <summary>
			/// Same contract as FromHitRouteEntry, for an object implementing IProvideGPSPoint.
			/// </summary>
			public static GPSLocationMapObject FromHitGPSPoint(GPSRoutes routeLayer, IMapControlObject routeEntryObject)
			{
				return new GPSLocationMapObject(routeLayer)
				{
					hitObject = routeEntryObject,
					location = ((GPSRoutes.IProvideGPSPoint)routeEntryObject).GPSPoint
				};
			}

			/// <summary>
			/// Copies latitude and longitude into a new GPSLocation, detached from the source.
			/// </summary>
			public static GPSLocationMapObject FromGPSLocation(GPSRoutes routeLayer, IGPSLocation location)
			{
				return new GPSLocationMapObject(routeLayer)
				{
					location = new GPSLocation(location.LatitudeDegrees, location.LongitudeDegrees)
				};
			}


			private GPSLocationMapObject(GPSRoutes routeLayer)
			{
				this.routeLayer = routeLayer;
			}


			public IGPSLocation GPSLocation
			{
				get { return location; }
				set { location = value; }
			}

			#region IMapControlObject Members


			public IMapControlObject MapObject
			{
				get
				{
					if (hitObject != null)
						return hitObject;
					return this;
				}
			}

			/// <summary>
			/// Bounds and DrawSelected both go through SelectedGPSRoutePoint, so endpoints look and
			/// hit-test like selected route points.
			/// </summary>
			public Rectangle PixelBounds(IMapDrawContext drawContext)
			{
				return GPSRoutes.SelectedGPSRoutePoint.PixelBounds(location, drawContext, routeLayer);
			}

			public void DrawHighlight(IMapDrawContext drawContext)
			{
			}

			public void DrawSelected(IMapDrawContext drawContext)
			{
				GPSRoutes.SelectedGPSRoutePoint.Draw(location, drawContext, routeLayer, true);
			}

			/// <summary>
			/// Width is at least 40, and each non-empty line adds one line height. With a font
			/// height of 13.2, lineHeight = ceil(14.2) = 15. One line measuring 80.4 gives a size
			/// of (int)(80.4+4+3) = 87 by 4+15 = 19.
			/// </summary>
			public Size InfoSize(IMapDrawContext drawContext, bool bSelected)
			{
				int lineHeight = (int)Math.Ceiling(drawContext.Font.GetHeight() + 1);
				int borderWidth = 2;
				int infoHeight = borderWidth * 2;
				int infoWidth = 40;

				string[] lines = GetInfoLines(drawContext);
				foreach (string line in lines)
				{
					if (line.Length > 0)
					{
						infoWidth = Math.Max(infoWidth, (int)(drawContext.Graphics.MeasureString(line, drawContext.Font).Width + borderWidth * 2 + 3));
						infoHeight += lineHeight;
					}
				}
				return new Size(infoWidth, infoHeight);
			}

			/// <summary>
			/// Shrinks the rectangle by the border plus 2 and shifts it inside the border. Empty
			/// lines are skipped, as in InfoSize, so layout and size agree.
			/// </summary>
			public void DrawInfo(IMapDrawContext drawContext, Rectangle infoRect, bool bSelected)
			{
				int borderWidth = 2;
				infoRect.Width -= borderWidth * 2 + 2;
				infoRect.Height -= borderWidth * 2 + 2;
				infoRect.Offset(borderWidth, borderWidth);
				int y = infoRect.Top;
				int lineHeight = drawContext.Font.Height + 1;

				StringFormat sf = new StringFormat(StringFormatFlags.LineLimit);
				sf.Trimming = StringTrimming.EllipsisCharacter;

				string[] lines = GetInfoLines(drawContext);
				foreach (string line in lines)
				{
					if (line.Length > 0)
					{
						drawContext.Graphics.DrawString(line, drawContext.Font, Brushes.Black, new RectangleF(infoRect.Left, y, infoRect.Width, lineHeight), sf);
						y += lineHeight;
					}
				}
			}

			#endregion


			private string[] GetInfoLines(IMapDrawContext drawContext)
			{
				return new string[] {
					LocationString(drawContext)
				};
			}

			private string LocationString(IMapDrawContext drawContext)
			{
				// The format string depends on the chosen unit system, and "+4" covers any unit
				// not listed. It is passed unchanged to GPSLocation.ToString.
				string formatString = "+4";
				switch (drawContext.GPSLocationUnits)
				{
					case DravoVanSoftware.Common.Data.GPS.GPSLocation.Units.DecimalDegrees:
						formatString = "+3";
						break;
					case DravoVanSoftware.Common.Data.GPS.GPSLocation.Units.DegreesMinutesSeconds:
						formatString = "+4";
						break;
					case DravoVanSoftware.Common.Data.GPS.GPSLocation.Units.Mgrs:
						formatString = "m-1";
						break;
					case DravoVanSoftware.Common.Data.GPS.GPSLocation.Units.Utm:
						formatString = "m0";
						break;
				}
				return DravoVanSoftware.Common.Data.GPS.GPSLocation.ToString(location, formatString);
			}

		}
		#endregion

		#region MeasurementMapObject


		/// <summary>
		/// The midpoint marker of the measurement. It reads the owning mode's start and end
		/// directly, so it always reflects the current drag.
		/// </summary>
		class DistanceMeasurementMapObject : IMapControlObject
		{
			MapControlPointerModeMeasure pointerMode;

			public DistanceMeasurementMapObject(MapControlPointerModeMeasure pointerMode)
			{
				this.pointerMode = pointerMode;
			}
			#region IMapControlObject Members

			/// <summary>
			/// (start+end+W)/2 is the pixel midpoint plus the half-rectangle offset. With start
			/// (0,0), end (60,10) and a 400x300 rectangle, the center is (230,155). The horizontal
			/// gap of 60 lies between 30 and 120 and the vertical gap of 10 is under 30, so the
			/// taller variant gives (228,144,6,12). Otherwise the result is (228,151,6,6).
			/// </summary>
			public Rectangle PixelBounds(IMapDrawContext drawContext)
			{
				if ((pointerMode.start != null) && (pointerMode.end != null))
				{
					Point startPoint = pointerMode.control.MapProvider.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, pointerMode.start.GPSLocation);
					Point endPoint = pointerMode.control.MapProvider.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, pointerMode.end.GPSLocation);
					Point center = new Point((startPoint.X + endPoint.X + drawContext.DrawRectangle.Width)/2, (startPoint.Y + endPoint.Y + drawContext.DrawRectangle.Height) / 2);
					int xOffset = 1;
					int yOffset = -1;
					int hItems = 6;
					if (((Math.Abs(startPoint.X - endPoint.X) > 30) && (Math.Abs(startPoint.X - endPoint.X) < 120)) && (Math.Abs(startPoint.Y - endPoint.Y) < 30))
					{
						yOffset = -8;
						hItems = 12;
					}
					return new Rectangle(center.X-3 + xOffset, center.Y-3 + yOffset, 6, hItems );
				}
				return Rectangle.Empty;
			}

			public void DrawHighlight(IMapDrawContext drawContext)
			{
			}

			/// <summary>
			/// Draws a 2-pixel-wide, 6-pixel-tall bar at the midpoint, in the selected-route color.
			/// It is skipped when it falls outside the clip rectangle.
			/// </summary>
			public void DrawSelected(IMapDrawContext drawContext)
			{

				if ((pointerMode.start != null) && (pointerMode.end != null))
				{
					Point startPoint = pointerMode.control.MapProvider.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, pointerMode.start.GPSLocation);
					Point endPoint = pointerMode.control.MapProvider.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, pointerMode.end.GPSLocation);
					Point center = new Point((startPoint.X + endPoint.X + drawContext.DrawRectangle.Width) / 2, (startPoint.Y + endPoint.Y + drawContext.DrawRectangle.Height) / 2);
					int xOffset = 1;
					int yOffset = -1;
					int hItems = 6;

					Rectangle r = new Rectangle(center.X-1 + xOffset, center.Y-3 + yOffset, 2, hItems );

					if (drawContext.ClipRectangle.IntersectsWith(r))
					{
						using (Brush b = new SolidBrush(pointerMode.control.GPSRoutes.RouteDisplayOptions.RouteSettings.RouteSelectedColor))
						{
							drawContext.Graphics.FillRectangle(b, r);
						}
					}
				}
			}

			/// <summary>
			/// Same sizing rule as the endpoint bubble. An empty distance string adds no line
			/// height.
			/// </summary>
			public Size InfoSize(IMapDrawContext drawContext, bool bSelected)
			{
				int lineHeight = (int)Math.Ceiling(drawContext.Font.GetHeight() + 1);
				int borderWidth = 2;
				int infoHeight = borderWidth * 2;
				int infoWidth = 40;


				string[] lines = GetInfoLines(drawContext);
				foreach (string line in lines)
				{
					if (line.Length > 0)
					{
						infoWidth = Math.Max(infoWidth, (int)(drawContext.Graphics.MeasureString(line, drawContext.Font).Width + borderWidth * 2 + 3));
						infoHeight += lineHeight;
					}
				}
				return new Size(infoWidth, infoHeight);
			}

			public void DrawInfo(IMapDrawContext drawContext, Rectangle infoRect, bool bSelected)
			{
				int borderWidth = 2;
				infoRect.Width -= borderWidth * 2 + 2;
				infoRect.Height -= borderWidth * 2 + 2;
				infoRect.Offset(borderWidth, borderWidth);
				int y = infoRect.Top;
				int lineHeight = drawContext.Font.Height + 1;

				StringFormat sf = new StringFormat(StringFormatFlags.LineLimit);
				sf.Trimming = StringTrimming.EllipsisCharacter;

				string[] lines = GetInfoLines(drawContext);
				foreach (string line in lines)
				{
					if (line.Length > 0)
					{
						drawContext.Graphics.DrawString(line, drawContext.Font, Brushes.Black, new RectangleF(infoRect.Left, y, infoRect.Width, lineHeight), sf);
						y += lineHeight;
					}
				}
			}

			#endregion

			private string[] GetInfoLines(IMapDrawContext drawContext)
			{
				return new string[] {
					TotalDistanceString(drawContext)
				};
			}

			/// <summary>
			/// Both points get a NaN elevation. Short distances switch to a finer unit: under
			/// 160.93 m (a tenth of a mile) miles become yards, and under 100 m kilometers become
			/// meters. So 50 m shows as yards in Mile mode, while 150 m stays in kilometers.
			/// </summary>
			private string TotalDistanceString(IMapDrawContext drawContext)
			{
				if ((pointerMode.start != null) && (pointerMode.end != null))
				{
					IGPSPoint startPoint = new GPSPoint(pointerMode.start.GPSLocation.LatitudeDegrees, pointerMode.start.GPSLocation.LongitudeDegrees, float.NaN);
					IGPSPoint endPoint = new GPSPoint(pointerMode.end.GPSLocation.LatitudeDegrees, pointerMode.end.GPSLocation.LongitudeDegrees, float.NaN);
					Length.Units units = drawContext.DistanceUnits;
					double m = startPoint.DistanceMetersToPoint(endPoint);
					if ((units == Length.Units.Mile) && (m < 160.93))
					{
						units = Length.Units.Yard;
					}
					if ((units == Length.Units.Kilometer) && (m < 100))
					{
						units = Length.Units.Meter;
					}
					// The decimal count comes from the unit actually used, after any switch to
					// yards or meters.
					string format = "N" + Length.DefaultDecimalPrecision(units).ToString() + "u";

					return Length.ToString(Length.Convert(m, Length.Units.Meter, units), units, format);
				}
				// Empty when no measurement exists, and the info methods skip empty lines.
				return "";
			}
		}


		#endregion


		/// <summary>
		/// Releases only the cursor created in the constructor.
		/// </summary>
		public void Dispose()
		{
			if (cursorMeasure != null)
				cursorMeasure.Dispose();
		}

		/// <summary>
		/// Requires start and end to be set. The old selection is kept in a list so it repaints as
		/// unselected. It is replaced by start, end and center without an immediate refresh, then
		/// old and new endpoints are refreshed together with the changed bubble areas.
		/// </summary>
		private void SetControlSelectionToStartEnd(IMapDrawContext drawContext)
		{
			InfoBubbleCollection.RedrawInfo info = control.InfoBubbles.GetRedrawInfo();

			List<IMapControlObject> refreshObjects = new List<IMapControlObject>(control.Selected.Count);
			refreshObjects.AddRange(control.Selected);
			control.Selected.Clear();
			List<IMapControlObject> newObjects = new List<IMapControlObject>();
			newObjects.Add(start.MapObject);
			newObjects.Add(end.MapObject);
			newObjects.Add(center);
			control.SetSelectedNoRefresh(newObjects);
			refreshObjects.Add(start.MapObject);
			refreshObjects.Add(end.MapObject);
			control.UpdateInfoTips(drawContext);

			info.InvalidateChangedRects(control);
			control.RefreshObjects(refreshObjects, drawContext);
		}
	}
}
