using System;
using System.Collections.Generic;
using System.Drawing;

namespace DravoVanSoftware.Common.Visuals.Chart
{
	/// <summary>
	/// One series of points in a chart, drawn against the chart's X axis and its own value axis.
	/// It keeps its selected x range and any further highlighted x regions.
	/// </summary>
	public class ChartDataSeries
	{
		/// <summary>
		/// How the points are drawn.
		/// </summary>
		public enum Type
		{
			/// <summary>Straight lines from point to point.</summary>
			Line,
			/// <summary>Straight lines from point to point, in x order.</summary>
			XYLine,
			/// <summary>Lines with the area down to the axis filled.</summary>
			Fill,
			/// <summary>Same as Fill.</summary>
			Filled,
			/// <summary>Each value held until the next point, the area below filled.</summary>
			Solid,
			/// <summary>Each value held until the next point, as a line of steps.</summary>
			Horizontal,
			/// <summary>A dot at each point.</summary>
			Markers,
			/// <summary>A bar at each point, centred on its x, with a gap between bars.</summary>
			Bar,
			/// <summary>A column at each point, centred on its x, touching its neighbours.</summary>
			YColumn,
		}

		/// <summary>
		/// What the value axis shows for the selected range of this series.
		/// </summary>
		public enum ValueAxisLabelType
		{
			/// <summary>The average value in the range.</summary>
			Primary,
			/// <summary>The value at the start of the range.</summary>
			Secondary,
			/// <summary>The lowest and highest value in the range.</summary>
			Minimum,
			/// <summary>Same as Minimum.</summary>
			Min,
			/// <summary>The sum of the values in the range, as a difference label (e.g. a total time).</summary>
			Time,
		}

		private ChartBase chart;
		private IAxis valueAxis;
		private SortedList<float, PointF> points = new SortedList<float, PointF>();
		private Type chartType = Type.Line;
		private ValueAxisLabelType valueAxisLabel = ValueAxisLabelType.Primary;
		private Color lineColor = Color.Black;
		private Color fillColor = Color.Empty;
		private Color selectedColor = Color.Empty;
		private float lineWidth = 1;
		private bool allowMove;
		private float xMin = float.NaN, xMax = float.NaN, yMin = float.NaN, yMax = float.NaN;
		private float selectedStart = float.NaN;
		private float selectedEnd = float.NaN;
		private IList<float[]> selectedRegions = new List<float[]>();

		/// <param name="chart">The chart the series is drawn in.</param>
		/// <param name="valueAxis">The chart's Y axis or one of its right axes.</param>
		public ChartDataSeries(ChartBase chart, IAxis valueAxis)
		{
			this.chart = chart;
			this.valueAxis = valueAxis;
		}

		/// <summary>
		/// Points by x. Points with NaN coordinates are skipped when drawing.
		/// </summary>
		public SortedList<float, PointF> Points
		{
			get { return points; }
		}

		public IAxis ValueAxis
		{
			get { return valueAxis; }
		}

		public Type ChartType
		{
			get { return chartType; }
			set { chartType = value; Changed(); }
		}

		public ValueAxisLabelType ValueAxisLabel
		{
			get { return valueAxisLabel; }
			set { valueAxisLabel = value; Changed(); }
		}

		public Color LineColor
		{
			get { return lineColor; }
			set { lineColor = value; Changed(); }
		}

		/// <summary>
		/// Colour of filled areas and bars; empty means the line colour, lightened.
		/// </summary>
		public Color FillColor
		{
			get { return fillColor; }
			set { fillColor = value; Changed(); }
		}

		/// <summary>
		/// Colour of the selected part; empty means the line colour, half transparent.
		/// </summary>
		public Color SelectedColor
		{
			get { return selectedColor; }
			set { selectedColor = value; Changed(); }
		}

		public float LineWidth
		{
			get { return lineWidth; }
			set { lineWidth = value; Changed(); }
		}

		/// <summary>
		/// Whether the user may drag the selected part up or down (the chart raises MovingData).
		/// </summary>
		public bool AllowMove
		{
			get { return allowMove; }
			set { allowMove = value; }
		}

		/// <summary>
		/// Lowest x to show when zooming to the data; NaN (the default) means the lowest point.
		/// </summary>
		public float XMin
		{
			get { return float.IsNaN(xMin) ? Extent(true, true) : xMin; }
			set { xMin = value; }
		}

		/// <summary>
		/// Highest x to show when zooming to the data; NaN means the highest point.
		/// </summary>
		public float XMax
		{
			get { return float.IsNaN(xMax) ? Extent(true, false) : xMax; }
			set { xMax = value; }
		}

		/// <summary>
		/// Lowest value to show when zooming to the data; NaN means the lowest point (or 0 for
		/// bars, which stand on 0).
		/// </summary>
		public float YMin
		{
			get
			{
				if (!float.IsNaN(yMin))
				{
					return yMin;
				}
				float min = Extent(false, true);
				return IsFromZero && min > 0 ? 0 : min;
			}
			set { yMin = value; }
		}

		/// <summary>
		/// Highest value to show when zooming to the data; NaN means the highest point.
		/// </summary>
		public float YMax
		{
			get
			{
				if (!float.IsNaN(yMax))
				{
					return yMax;
				}
				float max = Extent(false, false);
				return IsFromZero && max < 0 ? 0 : max;
			}
			set { yMax = value; }
		}

		/// <summary>
		/// The value range to zoom to: YMin to YMax, or with trim the values from the lowest to
		/// the highest trim share of the points left out (YMin and YMax set by hand still win).
		/// Example: trim 0.01 over 200 points drops the two lowest and two highest.
		/// </summary>
		public void GetValueRange(double trim, out float min, out float max)
		{
			min = YMin;
			max = YMax;
			if (trim <= 0 || points.Count == 0)
			{
				return;
			}
			List<float> values = new List<float>();
			foreach (PointF point in points.Values)
			{
				if (!float.IsNaN(point.Y) && !float.IsInfinity(point.Y))
				{
					values.Add(point.Y);
				}
			}
			if (values.Count == 0)
			{
				return;
			}
			values.Sort();
			int cut = (int)(values.Count * trim);
			if (float.IsNaN(yMin))
			{
				min = IsFromZero && values[cut] > 0 ? 0 : values[cut];
			}
			if (float.IsNaN(yMax))
			{
				max = values[values.Count - 1 - cut];
			}
		}

		/// <summary>
		/// The selected x range. A single click leaves a start with a NaN end; no selection is
		/// NaN to NaN.
		/// </summary>
		public void GetSelectedRange(out float start, out float end)
		{
			start = selectedStart;
			end = selectedEnd;
		}

		/// <summary>
		/// Selects the x range from start to end (the order does not matter). NaN for both clears
		/// the selection; a NaN end marks a single x.
		/// </summary>
		public void SetSelectedRange(float start, float end)
		{
			if (!float.IsNaN(start) && !float.IsNaN(end) && end < start)
			{
				float swap = start;
				start = end;
				end = swap;
			}
			selectedStart = start;
			selectedEnd = end;
			Changed();
		}

		/// <summary>
		/// Whether x lies in the selected range (or is the selected x of a single click).
		/// </summary>
		public bool IsInSelectedRange(float x)
		{
			if (float.IsNaN(selectedStart))
			{
				return false;
			}
			if (float.IsNaN(selectedEnd))
			{
				return x == selectedStart;
			}
			return x >= selectedStart && x <= selectedEnd;
		}

		/// <summary>
		/// Highlights a further x range, besides the selected range.
		/// </summary>
		public void AddSelecedRegion(float start, float end)
		{
			if (float.IsNaN(start) || float.IsNaN(end))
			{
				return;
			}
			selectedRegions.Add(new float[] { Math.Min(start, end), Math.Max(start, end) });
			Changed();
		}

		/// <summary>
		/// Removes the regions added by AddSelecedRegion; the selected range stays.
		/// </summary>
		public void ClearSelectedRegions()
		{
			if (selectedRegions.Count > 0)
			{
				selectedRegions.Clear();
				Changed();
			}
		}

		/// <summary>
		/// The highlighted regions, each as { start, end }.
		/// </summary>
		public IList<float[]> SelectedRegions
		{
			get { return selectedRegions; }
		}

		/// <summary>
		/// Value at x, on a straight line between the points around it (held flat for the step
		/// types). NaN outside the points.
		/// </summary>
		public float ValueAt(float x)
		{
			int count = points.Count;
			if (count == 0 || float.IsNaN(x))
			{
				return float.NaN;
			}
			IList<float> keys = points.Keys;
			if (x < keys[0] || x > keys[count - 1])
			{
				return float.NaN;
			}
			int index = LastIndexAtOrBefore(x);
			PointF before = points.Values[index];
			if (before.X == x || index == count - 1 || IsStep || IsBars)
			{
				return before.Y;
			}
			PointF after = points.Values[index + 1];
			return before.Y + (after.Y - before.Y) * (x - before.X) / (after.X - before.X);
		}

		/// <summary>
		/// The points with x from start to end; with a NaN end, the point nearest to start.
		/// </summary>
		public IList<PointF> PointsInRange(float start, float end)
		{
			IList<PointF> result = new List<PointF>();
			if (float.IsNaN(start) || points.Count == 0)
			{
				return result;
			}
			if (float.IsNaN(end))
			{
				int index = LastIndexAtOrBefore(start);
				if (index < points.Count - 1 && Math.Abs(points.Keys[index + 1] - start) < Math.Abs(points.Keys[index] - start))
				{
					index++;
				}
				result.Add(points.Values[index]);
				return result;
			}
			foreach (PointF point in points.Values)
			{
				if (point.X >= start && point.X <= end)
				{
					result.Add(point);
				}
			}
			return result;
		}

		internal bool IsStep
		{
			get { return chartType == Type.Solid || chartType == Type.Horizontal; }
		}

		internal bool IsBars
		{
			get { return chartType == Type.Bar || chartType == Type.YColumn; }
		}

		/// <summary>
		/// Bars stand on 0, so 0 stays in view.
		/// </summary>
		internal bool IsFromZero
		{
			get { return IsBars; }
		}

		internal bool IsFilled
		{
			get { return chartType == Type.Fill || chartType == Type.Filled || chartType == Type.Solid; }
		}

		private int LastIndexAtOrBefore(float x)
		{
			IList<float> keys = points.Keys;
			int low = 0, high = keys.Count - 1;
			while (low < high)
			{
				int middle = (low + high + 1) / 2;
				if (keys[middle] <= x)
				{
					low = middle;
				}
				else
				{
					high = middle - 1;
				}
			}
			return low;
		}

		private float Extent(bool ofX, bool lowest)
		{
			float result = float.NaN;
			foreach (PointF point in points.Values)
			{
				float value = ofX ? point.X : point.Y;
				if (float.IsNaN(value) || float.IsInfinity(value))
				{
					continue;
				}
				if (float.IsNaN(result) || (lowest ? value < result : value > result))
				{
					result = value;
				}
			}
			return result;
		}

		private void Changed()
		{
			if (chart != null)
			{
				chart.Invalidate();
			}
		}
	}
}
