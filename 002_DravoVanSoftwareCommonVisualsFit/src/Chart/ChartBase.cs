using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals.Chart
{
	/// <summary>
	/// A chart control: data series against an X axis, a left Y axis and any number of right
	/// axes. The user selects x ranges by dragging (or a single x by clicking), drags a selected
	/// part of a movable series up or down, pans with the middle button or Shift and the left
	/// button, and zooms with the wheel.
	/// </summary>
	public class ChartBase : UserControl
	{
		#region Events
		/// <summary>
		/// Tells which series a selection was made in.
		/// </summary>
		public class SelectDataEventArgs : EventArgs
		{
			private ChartDataSeries dataSeries;

			public SelectDataEventArgs(ChartDataSeries dataSeries)
			{
				this.dataSeries = dataSeries;
			}

			/// <summary>
			/// The series that holds the new selection; null when the chart has no series.
			/// </summary>
			public ChartDataSeries DataSeries
			{
				get { return dataSeries; }
			}
		}

		public delegate void SelectDataHandler(object sender, SelectDataEventArgs e);

		/// <summary>
		/// A step of dragging the selected part of a series: the mouse went from PriorPoint to
		/// MousePoint. A handler that takes no part of the move sets MousePoint back to
		/// PriorPoint; the next step then starts from there.
		/// </summary>
		public class MovingDataEventArgs : EventArgs
		{
			private ChartDataSeries dataSeries;
			private Point priorPoint;
			private Point mousePoint;

			public MovingDataEventArgs(ChartDataSeries dataSeries, Point priorPoint, Point mousePoint)
			{
				this.dataSeries = dataSeries;
				this.priorPoint = priorPoint;
				this.mousePoint = mousePoint;
			}

			public ChartDataSeries DataSeries
			{
				get { return dataSeries; }
			}

			public Point PriorPoint
			{
				get { return priorPoint; }
			}

			public Point MousePoint
			{
				get { return mousePoint; }
				set { mousePoint = value; }
			}
		}

		public delegate void MovingDataHandler(object sender, MovingDataEventArgs e);

		/// <summary>
		/// Raised at each mouse move while the user drags out a selection.
		/// </summary>
		public event SelectDataHandler SelectingData;

		/// <summary>
		/// Raised when the user finishes a selection (mouse up).
		/// </summary>
		public event SelectDataHandler SelectData;

		/// <summary>
		/// Raised at each mouse move while the user drags the selected part of a series with
		/// AllowMove.
		/// </summary>
		public event MovingDataHandler MovingData;
		#endregion

		private enum DragMode
		{
			None,
			Select,
			Move,
			Pan,
		}

		/// <summary>
		/// A drag shorter than this many pixels is a click.
		/// </summary>
		private const int ClickTolerance = 3;
		private const int Gap = 4;
		/// <summary>
		/// Share of the lowest and of the highest values left out by SmartZoom.
		/// </summary>
		private const double SmartZoomTrim = 0.01;

		private HorizontalAxis xAxis;
		private LeftVerticalAxis yAxis;
		private IList<IAxis> yAxisRight = new List<IAxis>();
		private IList<ChartDataSeries> dataSeries = new List<ChartDataSeries>();
		private ITheme theme;
		private ControlBorder.Style border = ControlBorder.Style.None;
		private Rectangle plotArea;
		private int updateCount;

		private DragMode dragMode = DragMode.None;
		private ChartDataSeries dragSeries;
		private Point dragStart;
		private Point priorPoint;
		private double dragStartValue;
		private bool dragMoved;

		public ChartBase()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
			xAxis = new HorizontalAxis(this);
			yAxis = new LeftVerticalAxis(this);
		}

		#region Properties
		/// <summary>
		/// The axis along the bottom.
		/// </summary>
		public IAxis XAxis
		{
			get { return xAxis; }
		}

		/// <summary>
		/// The main value axis, on the left.
		/// </summary>
		public IAxis YAxis
		{
			get { return yAxis; }
		}

		/// <summary>
		/// Value axes on the right, drawn outward in list order.
		/// </summary>
		public IList<IAxis> YAxisRight
		{
			get { return yAxisRight; }
		}

		/// <summary>
		/// The series drawn, first at the back.
		/// </summary>
		public IList<ChartDataSeries> DataSeries
		{
			get { return dataSeries; }
		}

		public ControlBorder.Style Border
		{
			get { return border; }
			set { border = value; Invalidate(); }
		}

		/// <summary>
		/// The area the series are drawn in, as of the last layout.
		/// </summary>
		public Rectangle PlotArea
		{
			get { return plotArea; }
		}
		#endregion

		#region Update, zoom and theme
		/// <summary>
		/// Holds back drawing until EndUpdate. Returns false when an update is already open; then
		/// the caller must not call EndUpdate.
		/// </summary>
		public bool BeginUpdate()
		{
			if (updateCount > 0)
			{
				return false;
			}
			updateCount++;
			return true;
		}

		/// <summary>
		/// Ends the update opened by BeginUpdate and redraws.
		/// </summary>
		public void EndUpdate()
		{
			if (updateCount > 0)
			{
				updateCount--;
			}
			Invalidate();
		}

		/// <summary>
		/// Fits the X axis to the data of all series and each value axis to the data of its
		/// series. With newData the selections on the series are cleared and any drag is ended,
		/// as they belong to the data shown before.
		/// </summary>
		public void AutozoomToData(bool newData)
		{
			LayoutChart();
			ZoomXToData();
			AutozoomAxis(yAxis, newData);
			foreach (IAxis axis in yAxisRight)
			{
				AutozoomAxis(axis, newData);
			}
			if (newData)
			{
				dragMode = DragMode.None;
			}
			Invalidate();
		}

		/// <summary>
		/// Fits a value axis to the data of its series, widened to whole tick steps. With newData
		/// the selections on those series are cleared.
		/// </summary>
		public void AutozoomAxis(IAxis axis, bool newData)
		{
			AxisBase axisBase = axis as AxisBase;
			if (axisBase == null)
			{
				return;
			}
			LayoutChart();
			double min = double.NaN, max = double.NaN;
			foreach (ChartDataSeries series in dataSeries)
			{
				if (series.ValueAxis != axis)
				{
					continue;
				}
				float seriesMin, seriesMax;
				series.GetValueRange(axis.SmartZoom ? SmartZoomTrim : 0, out seriesMin, out seriesMax);
				Include(ref min, ref max, seriesMin);
				Include(ref min, ref max, seriesMax);
				if (newData)
				{
					series.SetSelectedRange(float.NaN, float.NaN);
					series.ClearSelectedRegions();
				}
			}
			if (!double.IsNaN(min))
			{
				axisBase.ZoomToNiceRange(min, max);
			}
			Invalidate();
		}

		/// <summary>
		/// Shows the selected range if there is one, else half the x range around the selected x
		/// or, without a selection, around the middle.
		/// </summary>
		public void ZoomIn()
		{
			float start, end;
			bool selected = SelectedXRange(out start, out end);
			if (selected && !float.IsNaN(end) && end > start)
			{
				xAxis.SetRange(start, end);
			}
			else
			{
				ZoomX(0.5, selected ? start : (xAxis.MinValue + xAxis.MaxValue) / 2);
			}
		}

		/// <summary>
		/// Shows twice the x range around the middle, but no more than the data.
		/// </summary>
		public void ZoomOut()
		{
			ZoomX(2, (xAxis.MinValue + xAxis.MaxValue) / 2);
		}

		/// <summary>
		/// Takes the colours of the theme.
		/// </summary>
		public void ThemeChanged(ITheme visualTheme)
		{
			theme = visualTheme;
			Invalidate();
		}

		/// <summary>
		/// Draws the chart at the given size into an image file.
		/// </summary>
		public void SaveImage(Size size, string fileName, ImageFormat format)
		{
			using (Bitmap bitmap = RenderImage(size))
			{
				bitmap.Save(fileName, format);
			}
		}

		/// <summary>
		/// Draws the chart at the given size, keeping the current ranges.
		/// </summary>
		public Bitmap RenderImage(Size size)
		{
			Bitmap bitmap = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height), PixelFormat.Format24bppRgb);
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				Draw(graphics, new Rectangle(Point.Empty, bitmap.Size));
			}
			// Puts the axes back on the control's own size.
			LayoutChart();
			return bitmap;
		}
		#endregion

		#region Pixels and values
		/// <summary>
		/// Works out the plot area for the current size and places the axes on it.
		/// </summary>
		public void LayoutChart()
		{
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				LayoutIn(graphics, ClientRectangle);
			}
		}

		/// <summary>
		/// The x value at a pixel column of the plot.
		/// </summary>
		public double XValueAt(int pixelX)
		{
			return xAxis.PixelToValue(pixelX);
		}

		/// <summary>
		/// The series whose line passes nearest to a point of the plot: measured vertically at
		/// the point's x; series without a value there count only when no other has one.
		/// </summary>
		public ChartDataSeries SeriesAt(Point point)
		{
			ChartDataSeries nearest = null;
			float nearestDistance = float.MaxValue;
			double x = xAxis.PixelToValue(point.X);
			foreach (ChartDataSeries series in dataSeries)
			{
				AxisBase axis = series.ValueAxis as AxisBase;
				float value = series.ValueAt((float)(series.IsBars ? Math.Round(x) : x));
				float distance = float.MaxValue / 2;
				if (!float.IsNaN(value) && axis != null)
				{
					distance = Math.Abs(axis.ValueToPixel(value) - point.Y);
				}
				if (nearest == null || distance < nearestDistance)
				{
					nearest = series;
					nearestDistance = distance;
				}
			}
			return nearest;
		}

		/// <summary>
		/// Selects in a series the x range between two pixel columns, as a drag would: the
		/// columns are turned into x values, put in order and, for bar series, moved to the
		/// nearest bars. The same column twice selects a single x (end NaN).
		/// </summary>
		public void SelectPixelRange(ChartDataSeries series, int pixelStart, int pixelEnd)
		{
			if (series == null)
			{
				return;
			}
			float start = SnapX(series, xAxis.PixelToValue(pixelStart));
			if (Math.Abs(pixelEnd - pixelStart) < ClickTolerance)
			{
				series.SetSelectedRange(start, float.NaN);
				return;
			}
			float end = SnapX(series, xAxis.PixelToValue(pixelEnd));
			if (start == end && series.IsBars)
			{
				series.SetSelectedRange(start, float.NaN);
				return;
			}
			series.SetSelectedRange(Math.Min(start, end), Math.Max(start, end));
		}
		#endregion

		#region Mouse
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			if (!plotArea.Contains(e.Location))
			{
				return;
			}
			dragStart = e.Location;
			priorPoint = e.Location;
			dragMoved = false;
			if (e.Button == MouseButtons.Middle || (e.Button == MouseButtons.Left && (ModifierKeys & Keys.Shift) != 0))
			{
				dragMode = DragMode.Pan;
				dragStartValue = xAxis.PixelToValue(e.X);
				Cursor = Cursors.SizeWE;
				return;
			}
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			ChartDataSeries movable = MovableSeriesAt(e.Location);
			if (movable != null)
			{
				dragMode = DragMode.Move;
				dragSeries = movable;
				Cursor = Cursors.SizeNS;
				return;
			}
			dragMode = DragMode.Select;
			dragSeries = SeriesAt(e.Location);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (dragMode == DragMode.None)
			{
				Cursor = MovableSeriesAt(e.Location) != null ? Cursors.SizeNS : Cursors.Default;
				return;
			}
			if (Math.Abs(e.X - dragStart.X) >= ClickTolerance || Math.Abs(e.Y - dragStart.Y) >= ClickTolerance)
			{
				dragMoved = true;
			}
			switch (dragMode)
			{
				case DragMode.Pan:
					double shift = dragStartValue - xAxis.PixelToValue(e.X);
					xAxis.SetRange(xAxis.MinValue + shift, xAxis.MaxValue + shift);
					break;
				case DragMode.Move:
					MovingDataEventArgs args = new MovingDataEventArgs(dragSeries, priorPoint, e.Location);
					if (MovingData != null)
					{
						MovingData(this, args);
					}
					priorPoint = args.MousePoint;
					break;
				case DragMode.Select:
					if (dragMoved && dragSeries != null)
					{
						int x = Math.Max(plotArea.Left, Math.Min(plotArea.Right, e.X));
						SelectPixelRange(dragSeries, dragStart.X, x);
						if (SelectingData != null)
						{
							SelectingData(this, new SelectDataEventArgs(dragSeries));
						}
					}
					break;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			DragMode mode = dragMode;
			dragMode = DragMode.None;
			Cursor = Cursors.Default;
			if (mode == DragMode.Select)
			{
				if (dragSeries != null)
				{
					int x = Math.Max(plotArea.Left, Math.Min(plotArea.Right, e.X));
					SelectPixelRange(dragSeries, dragStart.X, dragMoved ? x : dragStart.X);
				}
				if (SelectData != null)
				{
					SelectData(this, new SelectDataEventArgs(dragSeries));
				}
			}
			dragSeries = null;
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (plotArea.Contains(e.Location) && e.Delta != 0)
			{
				ZoomX(e.Delta > 0 ? 0.8 : 1.25, xAxis.PixelToValue(e.X));
			}
		}
		#endregion

		#region Painting
		protected override void OnPaint(PaintEventArgs e)
		{
			if (updateCount > 0)
			{
				return;
			}
			Draw(e.Graphics, ClientRectangle);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		private Color WindowColor
		{
			get { return theme != null ? theme.Window : SystemColors.Window; }
		}

		private Color TextColor
		{
			get { return theme != null ? theme.ControlText : SystemColors.ControlText; }
		}

		private Color GridColor
		{
			get { return theme != null ? theme.Border : SystemColors.ControlDark; }
		}

		/// <summary>
		/// Draws the whole chart into bounds.
		/// </summary>
		private void Draw(Graphics graphics, Rectangle bounds)
		{
			using (SolidBrush background = new SolidBrush(WindowColor))
			{
				graphics.FillRectangle(background, bounds);
			}
			LayoutIn(graphics, bounds);
			if (plotArea.Width <= 1 || plotArea.Height <= 1)
			{
				return;
			}
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			DrawStripes(graphics);
			DrawGrid(graphics);
			GraphicsState state = graphics.Save();
			graphics.SetClip(plotArea);
			foreach (ChartDataSeries series in dataSeries)
			{
				DrawSeries(graphics, series);
			}
			DrawMarkers(graphics);
			graphics.Restore(state);
			DrawAxes(graphics);
			if (border != ControlBorder.Style.None)
			{
				graphics.SmoothingMode = SmoothingMode.None;
				ControlBorder.DrawBorder(graphics, bounds, border, ControlBorder.BorderColor(theme), Color.Transparent);
			}
		}

		/// <summary>
		/// Measures the tick labels and titles and leaves the rest to the plot area.
		/// </summary>
		private void LayoutIn(Graphics graphics, Rectangle bounds)
		{
			Font font = Font;
			Padding margin = ControlBorder.Margin(border);
			bounds = new Rectangle(bounds.Left + margin.Left, bounds.Top + margin.Top, bounds.Width - margin.Horizontal, bounds.Height - margin.Vertical);
			int textHeight = (int)Math.Ceiling(graphics.MeasureString("0", font).Height);
			int left = bounds.Left + Gap + AxisWidth(graphics, yAxis);
			int right = bounds.Right - Gap;
			foreach (IAxis axis in yAxisRight)
			{
				right -= AxisWidth(graphics, axis as AxisBase);
			}
			// Room above the plot for the selection values and the marker images.
			int top = bounds.Top + Gap + Math.Max(MarkerHeight(), textHeight);
			int bottom = bounds.Bottom - Gap - textHeight - Gap;
			if (xAxis.Label.Length > 0)
			{
				bottom -= textHeight;
			}
			plotArea = new Rectangle(left, top, Math.Max(1, right - left), Math.Max(1, bottom - top));
			xAxis.SetPixelSpan(plotArea.Left, plotArea.Width);
			yAxis.SetPixelSpan(plotArea.Top, plotArea.Height);
			foreach (IAxis axis in yAxisRight)
			{
				AxisBase axisBase = axis as AxisBase;
				if (axisBase != null)
				{
					axisBase.SetPixelSpan(plotArea.Top, plotArea.Height);
				}
			}
		}

		/// <summary>
		/// Width of a vertical axis: its widest tick label and its title written upward.
		/// </summary>
		private int AxisWidth(Graphics graphics, AxisBase axis)
		{
			if (axis == null)
			{
				return 0;
			}
			float width = 0;
			foreach (double tick in axis.TickValues())
			{
				width = Math.Max(width, graphics.MeasureString(axis.Formatter.TickLabel(tick, graphics), Font).Width);
			}
			int titleWidth = axis.Label.Length > 0 ? (int)Math.Ceiling(graphics.MeasureString(axis.Label, Font).Height) : 0;
			return (int)Math.Ceiling(width) + titleWidth + 3 * Gap;
		}

		private int MarkerHeight()
		{
			int height = 0;
			foreach (AxisMarker marker in xAxis.Markers)
			{
				if (marker.Image != null)
				{
					height = Math.Max(height, marker.Image.Height);
				}
			}
			return height;
		}

		private void DrawStripes(Graphics graphics)
		{
			foreach (AxisStripe stripe in yAxis.Stripes)
			{
				float y1 = Clamp(yAxis.ValueToPixel(stripe.High), plotArea.Top, plotArea.Bottom);
				float y2 = Clamp(yAxis.ValueToPixel(stripe.Low), plotArea.Top, plotArea.Bottom);
				if (y2 - y1 <= 0)
				{
					continue;
				}
				using (SolidBrush brush = new SolidBrush(stripe.FillColor))
				{
					graphics.FillRectangle(brush, plotArea.Left, y1, plotArea.Width, y2 - y1);
				}
				if (stripe.LineColor.A > 0)
				{
					using (Pen pen = new Pen(stripe.LineColor, stripe.LineWidth))
					{
						pen.DashStyle = stripe.LineStyle;
						graphics.DrawLine(pen, plotArea.Left, y1, plotArea.Right, y1);
						graphics.DrawLine(pen, plotArea.Left, y2, plotArea.Right, y2);
					}
				}
				if (stripe.Name.Length > 0)
				{
					using (SolidBrush textBrush = new SolidBrush(Color.FromArgb(160, TextColor)))
					{
						SizeF size = graphics.MeasureString(stripe.Name, Font);
						if (size.Height <= y2 - y1)
						{
							graphics.DrawString(stripe.Name, Font, textBrush, plotArea.Right - size.Width - Gap, y1 + 1);
						}
					}
				}
			}
		}

		private void DrawGrid(Graphics graphics)
		{
			using (Pen pen = new Pen(Color.FromArgb(80, GridColor)))
			{
				if (xAxis.ChartLines)
				{
					foreach (double tick in xAxis.TickValues())
					{
						float x = xAxis.ValueToPixel(tick);
						graphics.DrawLine(pen, x, plotArea.Top, x, plotArea.Bottom);
					}
				}
				if (yAxis.ChartLines)
				{
					foreach (double tick in yAxis.TickValues())
					{
						float y = yAxis.ValueToPixel(tick);
						graphics.DrawLine(pen, plotArea.Left, y, plotArea.Right, y);
					}
				}
			}
		}

		private void DrawSeries(Graphics graphics, ChartDataSeries series)
		{
			AxisBase valueAxis = series.ValueAxis as AxisBase;
			if (valueAxis == null || series.Points.Count == 0)
			{
				return;
			}
			Color fill = series.FillColor.IsEmpty ? Color.FromArgb(60, series.LineColor) : series.FillColor;
			Color selected = series.SelectedColor.IsEmpty ? Color.FromArgb(130, series.LineColor) : series.SelectedColor;
			float zero = Clamp(valueAxis.ValueToPixel(Math.Max(valueAxis.MinValue, Math.Min(valueAxis.MaxValue, 0))), plotArea.Top, plotArea.Bottom);

			if (series.IsBars)
			{
				DrawBars(graphics, series, valueAxis, fill, selected, zero);
				return;
			}

			IList<PointF> line = ScreenPoints(series, valueAxis);
			if (line.Count == 0)
			{
				return;
			}
			// Areas are filled down to 0, or to the bottom of the plot when 0 is below it.
			bool filled = series.IsFilled;
			if (filled && line.Count > 1)
			{
				using (GraphicsPath area = AreaPath(line, zero))
				using (SolidBrush brush = new SolidBrush(fill))
				{
					graphics.FillPath(brush, area);
				}
			}
			// The selected range and the highlighted regions are shaded under the line.
			DrawSelection(graphics, series, line, zero, selected, filled);

			using (Pen pen = new Pen(series.LineColor, series.LineWidth))
			{
				if (series.ChartType == ChartDataSeries.Type.Markers)
				{
					using (SolidBrush brush = new SolidBrush(series.LineColor))
					{
						foreach (PointF point in line)
						{
							graphics.FillEllipse(brush, point.X - 2.5f, point.Y - 2.5f, 5, 5);
						}
					}
				}
				else if (line.Count > 1)
				{
					graphics.DrawLines(pen, ToArray(line));
				}
				else
				{
					graphics.DrawLine(pen, line[0].X - 1, line[0].Y, line[0].X + 1, line[0].Y);
				}
			}
		}

		/// <summary>
		/// Screen points of a series, with the steps added for the step types.
		/// </summary>
		private IList<PointF> ScreenPoints(ChartDataSeries series, AxisBase valueAxis)
		{
			IList<PointF> line = new List<PointF>();
			PointF previous = PointF.Empty;
			foreach (PointF point in series.Points.Values)
			{
				if (float.IsNaN(point.X) || float.IsNaN(point.Y))
				{
					continue;
				}
				PointF screen = new PointF(xAxis.ValueToPixel(point.X), valueAxis.ValueToPixel(point.Y));
				if (series.IsStep && line.Count > 0)
				{
					line.Add(new PointF(screen.X, previous.Y));
				}
				line.Add(screen);
				previous = screen;
			}
			return line;
		}

		private static GraphicsPath AreaPath(IList<PointF> line, float baseline)
		{
			GraphicsPath path = new GraphicsPath();
			List<PointF> outline = new List<PointF>();
			outline.Add(new PointF(line[0].X, baseline));
			outline.AddRange(line);
			outline.Add(new PointF(line[line.Count - 1].X, baseline));
			path.AddPolygon(outline.ToArray());
			return path;
		}

		private void DrawSelection(Graphics graphics, ChartDataSeries series, IList<PointF> line, float baseline, Color color, bool filled)
		{
			float start, end;
			series.GetSelectedRange(out start, out end);
			List<float[]> ranges = new List<float[]>(series.SelectedRegions);
			if (!float.IsNaN(start))
			{
				if (float.IsNaN(end))
				{
					// A single selected x: a line across the plot.
					float x = xAxis.ValueToPixel(start);
					using (Pen pen = new Pen(color, 1))
					{
						graphics.DrawLine(pen, x, plotArea.Top, x, plotArea.Bottom);
					}
				}
				else
				{
					ranges.Add(new float[] { start, end });
				}
			}
			if (ranges.Count == 0)
			{
				return;
			}
			using (SolidBrush brush = new SolidBrush(color))
			{
				foreach (float[] range in ranges)
				{
					float left = xAxis.ValueToPixel(range[0]);
					float right = xAxis.ValueToPixel(range[1]);
					GraphicsState state = graphics.Save();
					graphics.IntersectClip(new RectangleF(left, plotArea.Top, Math.Max(1, right - left), plotArea.Height));
					if (line.Count > 1)
					{
						using (GraphicsPath area = AreaPath(line, filled ? baseline : plotArea.Bottom))
						{
							graphics.FillPath(brush, area);
						}
					}
					graphics.Restore(state);
				}
			}
		}

		private void DrawBars(Graphics graphics, ChartDataSeries series, AxisBase valueAxis, Color fill, Color selected, float zero)
		{
			// A bar takes the narrowest x distance between points (1 when there is only one).
			float slot = float.MaxValue;
			IList<float> keys = series.Points.Keys;
			for (int i = 1; i < keys.Count; i++)
			{
				slot = Math.Min(slot, keys[i] - keys[i - 1]);
			}
			if (slot == float.MaxValue || slot <= 0)
			{
				slot = 1;
			}
			float share = series.ChartType == ChartDataSeries.Type.Bar ? 0.7f : 1f;
			float width = (float)Math.Max(1, slot * share * xAxis.PixelsPerValue);
			using (SolidBrush brush = new SolidBrush(fill))
			using (SolidBrush selectedBrush = new SolidBrush(selected))
			using (Pen pen = new Pen(series.LineColor, series.LineWidth))
			{
				foreach (PointF point in series.Points.Values)
				{
					if (float.IsNaN(point.X) || float.IsNaN(point.Y))
					{
						continue;
					}
					float x = xAxis.ValueToPixel(point.X) - width / 2;
					float y = valueAxis.ValueToPixel(point.Y);
					RectangleF bar = new RectangleF(x, Math.Min(y, zero), width, Math.Abs(zero - y));
					bool isSelected = series.IsInSelectedRange(point.X) || InRegion(series, point.X);
					graphics.FillRectangle(isSelected ? selectedBrush : brush, bar);
					graphics.DrawRectangle(pen, bar.X, bar.Y, bar.Width, bar.Height);
				}
			}
		}

		private static bool InRegion(ChartDataSeries series, float x)
		{
			foreach (float[] region in series.SelectedRegions)
			{
				if (x >= region[0] && x <= region[1])
				{
					return true;
				}
			}
			return false;
		}

		private void DrawMarkers(Graphics graphics)
		{
			foreach (AxisMarker marker in xAxis.Markers)
			{
				float x = xAxis.ValueToPixel(marker.Value);
				if (x < plotArea.Left || x > plotArea.Right)
				{
					continue;
				}
				if (marker.Line1Color.A > 0)
				{
					using (Pen pen = new Pen(marker.Line1Color, marker.Line1Width))
					{
						graphics.DrawLine(pen, x, plotArea.Top, x, plotArea.Bottom);
					}
				}
				if (marker.Line2Color.A > 0)
				{
					using (Pen pen = new Pen(marker.Line2Color, marker.Line2Width))
					{
						graphics.DrawLine(pen, x, plotArea.Top, x, plotArea.Bottom);
					}
				}
			}
		}

		private void DrawAxes(Graphics graphics)
		{
			using (Pen pen = new Pen(GridColor))
			{
				graphics.DrawLine(pen, plotArea.Left, plotArea.Bottom, plotArea.Right, plotArea.Bottom);
				graphics.DrawLine(pen, plotArea.Left, plotArea.Top, plotArea.Left, plotArea.Bottom);
			}
			DrawXAxis(graphics);
			DrawVerticalAxis(graphics, yAxis, plotArea.Left, false);
			int right = plotArea.Right;
			foreach (IAxis axis in yAxisRight)
			{
				AxisBase axisBase = axis as AxisBase;
				if (axisBase != null)
				{
					DrawVerticalAxis(graphics, axisBase, right, true);
					right += AxisWidth(graphics, axisBase);
				}
			}
			// Marker images sit above the plot, clear of the series.
			foreach (AxisMarker marker in xAxis.Markers)
			{
				float x = xAxis.ValueToPixel(marker.Value);
				if (marker.Image != null && x >= plotArea.Left && x <= plotArea.Right)
				{
					graphics.DrawImage(marker.Image, x - marker.Image.Width / 2f, plotArea.Top - marker.Image.Height - 1, marker.Image.Width, marker.Image.Height);
				}
			}
		}

		private void DrawXAxis(Graphics graphics)
		{
			Color color = xAxis.LabelColor.IsEmpty ? TextColor : xAxis.LabelColor;
			using (SolidBrush brush = new SolidBrush(color))
			using (Pen pen = new Pen(GridColor))
			{
				float lastRight = float.MinValue;
				foreach (double tick in xAxis.TickValues())
				{
					float x = xAxis.ValueToPixel(tick);
					graphics.DrawLine(pen, x, plotArea.Bottom, x, plotArea.Bottom + Gap);
					string text = xAxis.Formatter.TickLabel(tick, graphics);
					SizeF size = graphics.MeasureString(text, Font);
					float left = x - size.Width / 2;
					// Labels that would overlap the one before are left out.
					if (left > lastRight)
					{
						graphics.DrawString(text, Font, brush, left, plotArea.Bottom + Gap);
						lastRight = left + size.Width;
					}
				}
				if (xAxis.Label.Length > 0)
				{
					SizeF size = graphics.MeasureString(xAxis.Label, Font);
					graphics.DrawString(xAxis.Label, Font, brush, plotArea.Left + (plotArea.Width - size.Width) / 2, plotArea.Bottom + Gap + size.Height);
				}
				DrawSelectionLabels(graphics, brush);
			}
		}

		/// <summary>
		/// Writes the values of the selection of the first selected series: the range on the X
		/// axis, and on each value axis what its series' ValueAxisLabel asks for.
		/// </summary>
		private void DrawSelectionLabels(Graphics graphics, Brush brush)
		{
			foreach (ChartDataSeries series in dataSeries)
			{
				float start, end;
				series.GetSelectedRange(out start, out end);
				if (float.IsNaN(start) || float.IsNaN(end))
				{
					continue;
				}
				string text = xAxis.Formatter.ValueLabel(start, graphics) + " - " + xAxis.Formatter.ValueLabel(end, graphics);
				string diff = xAxis.Formatter.DiffLabel(end - start, graphics);
				if (diff.Length > 0)
				{
					text += " (" + diff + ")";
				}
				string value = SelectionValueLabel(graphics, series, start, end);
				if (value.Length > 0)
				{
					text += ": " + value;
				}
				SizeF size = graphics.MeasureString(text, Font);
				graphics.DrawString(text, Font, brush, plotArea.Right - size.Width, plotArea.Top - size.Height);
				return;
			}
		}

		/// <summary>
		/// The value shown for the selected range of a series, as its ValueAxisLabel says.
		/// </summary>
		public static string SelectionValueLabel(Graphics graphics, ChartDataSeries series, float start, float end)
		{
			IList<PointF> points = series.PointsInRange(start, end);
			if (points.Count == 0 || series.ValueAxis == null)
			{
				return "";
			}
			IAxisFormatter formatter = series.ValueAxis.Formatter;
			double sum = 0, min = double.MaxValue, max = double.MinValue;
			foreach (PointF point in points)
			{
				sum += point.Y;
				min = Math.Min(min, point.Y);
				max = Math.Max(max, point.Y);
			}
			switch (series.ValueAxisLabel)
			{
				case ChartDataSeries.ValueAxisLabelType.Secondary:
					return formatter.ValueLabel(points[0].Y, graphics);
				case ChartDataSeries.ValueAxisLabelType.Minimum:
				case ChartDataSeries.ValueAxisLabelType.Min:
					return formatter.ValueLabel(min, graphics) + " - " + formatter.ValueLabel(max, graphics);
				case ChartDataSeries.ValueAxisLabelType.Time:
					return formatter.DiffLabel(sum, graphics);
				default:
					return formatter.ValueLabel(sum / points.Count, graphics);
			}
		}

		private void DrawVerticalAxis(Graphics graphics, AxisBase axis, int x, bool onRight)
		{
			Color color = axis.LabelColor.IsEmpty ? TextColor : axis.LabelColor;
			using (SolidBrush brush = new SolidBrush(color))
			using (Pen pen = new Pen(GridColor))
			{
				if (onRight)
				{
					graphics.DrawLine(pen, x, plotArea.Top, x, plotArea.Bottom);
				}
				float labelWidth = 0;
				foreach (double tick in axis.TickValues())
				{
					float y = axis.ValueToPixel(tick);
					string text = axis.Formatter.TickLabel(tick, graphics);
					SizeF size = graphics.MeasureString(text, Font);
					labelWidth = Math.Max(labelWidth, size.Width);
					if (onRight)
					{
						graphics.DrawLine(pen, x, y, x + Gap, y);
						graphics.DrawString(text, Font, brush, x + Gap, y - size.Height / 2);
					}
					else
					{
						graphics.DrawLine(pen, x - Gap, y, x, y);
						graphics.DrawString(text, Font, brush, x - Gap - size.Width, y - size.Height / 2);
					}
				}
				if (axis.Label.Length > 0)
				{
					SizeF size = graphics.MeasureString(axis.Label, Font);
					GraphicsState state = graphics.Save();
					float titleX = onRight ? x + 2 * Gap + labelWidth : x - 2 * Gap - labelWidth - size.Height;
					graphics.TranslateTransform(titleX, plotArea.Top + (plotArea.Height + size.Width) / 2);
					graphics.RotateTransform(-90);
					graphics.DrawString(axis.Label, Font, brush, 0, 0);
					graphics.Restore(state);
				}
			}
		}
		#endregion

		#region Helpers
		private void ZoomXToData()
		{
			double min = double.NaN, max = double.NaN;
			foreach (ChartDataSeries series in dataSeries)
			{
				Include(ref min, ref max, series.XMin);
				Include(ref min, ref max, series.XMax);
			}
			if (double.IsNaN(min))
			{
				return;
			}
			if (min == max)
			{
				min -= 0.5;
				max += 0.5;
			}
			xAxis.SetRange(min, max);
		}

		/// <summary>
		/// Scales the x range by factor around center, kept within the data when it fits.
		/// </summary>
		private void ZoomX(double factor, double center)
		{
			double min = center - (center - xAxis.MinValue) * factor;
			double max = center + (xAxis.MaxValue - center) * factor;
			double dataMin = double.NaN, dataMax = double.NaN;
			foreach (ChartDataSeries series in dataSeries)
			{
				Include(ref dataMin, ref dataMax, series.XMin);
				Include(ref dataMin, ref dataMax, series.XMax);
			}
			if (!double.IsNaN(dataMin) && dataMax > dataMin)
			{
				if (max - min >= dataMax - dataMin)
				{
					min = dataMin;
					max = dataMax;
				}
				else if (min < dataMin)
				{
					max += dataMin - min;
					min = dataMin;
				}
				else if (max > dataMax)
				{
					min -= max - dataMax;
					max = dataMax;
				}
			}
			xAxis.SetRange(min, max);
		}

		private bool SelectedXRange(out float start, out float end)
		{
			foreach (ChartDataSeries series in dataSeries)
			{
				series.GetSelectedRange(out start, out end);
				if (!float.IsNaN(start))
				{
					return true;
				}
			}
			start = float.NaN;
			end = float.NaN;
			return false;
		}

		/// <summary>
		/// A series with AllowMove whose selected range holds the point's x.
		/// </summary>
		private ChartDataSeries MovableSeriesAt(Point point)
		{
			if (!plotArea.Contains(point))
			{
				return null;
			}
			float x = (float)xAxis.PixelToValue(point.X);
			foreach (ChartDataSeries series in dataSeries)
			{
				float start, end;
				series.GetSelectedRange(out start, out end);
				if (series.AllowMove && !float.IsNaN(end) && x >= start && x <= end)
				{
					return series;
				}
			}
			return null;
		}

		private float SnapX(ChartDataSeries series, double x)
		{
			return series.IsBars ? (float)Math.Round(x) : (float)x;
		}

		private static void Include(ref double min, ref double max, double value)
		{
			if (double.IsNaN(value) || double.IsInfinity(value))
			{
				return;
			}
			min = double.IsNaN(min) ? value : Math.Min(min, value);
			max = double.IsNaN(max) ? value : Math.Max(max, value);
		}

		private static float Clamp(float value, float low, float high)
		{
			return Math.Max(low, Math.Min(high, value));
		}

		private static PointF[] ToArray(IList<PointF> points)
		{
			PointF[] array = new PointF[points.Count];
			points.CopyTo(array, 0);
			return array;
		}
		#endregion
	}
}
