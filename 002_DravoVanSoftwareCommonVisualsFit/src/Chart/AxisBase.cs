using System;
using System.Collections.Generic;
using System.Drawing;
using DravoVanSoftware.Common.Visuals.Chart.Formatter;

namespace DravoVanSoftware.Common.Visuals.Chart
{
	/// <summary>
	/// The range and the value to pixel mapping shared by all axes. The chart sets the pixel span
	/// on each layout; the range is set by zooming.
	/// </summary>
	public abstract class AxisBase : IAxis
	{
		/// <summary>
		/// Least distance in pixels wanted between two ticks.
		/// </summary>
		public const int MinTickPixelSpacing = 40;

		private ChartBase chart;
		private string label = "";
		private Color labelColor = Color.Empty;
		private IAxisFormatter formatter = new General();
		private bool chartLines;
		private bool smartZoom;
		private double minValue;
		private double maxValue = 1;
		private int pixelStart;
		private int pixelLength = 100;
		private IList<AxisStripe> stripes = new List<AxisStripe>();
		private IList<AxisMarker> markers = new List<AxisMarker>();

		protected AxisBase(ChartBase chart)
		{
			this.chart = chart;
		}

		/// <summary>
		/// Whether values grow upward (vertical axes) rather than to the right.
		/// </summary>
		public abstract bool IsVertical { get; }

		public ChartBase Chart
		{
			get { return chart; }
		}

		public string Label
		{
			get { return label; }
			set { label = value ?? ""; Changed(); }
		}

		/// <summary>
		/// Empty means the theme's text colour.
		/// </summary>
		public Color LabelColor
		{
			get { return labelColor; }
			set { labelColor = value; Changed(); }
		}

		public IAxisFormatter Formatter
		{
			get { return formatter; }
			set { formatter = value ?? new General(); Changed(); }
		}

		public bool ChartLines
		{
			get { return chartLines; }
			set { chartLines = value; Changed(); }
		}

		public bool SmartZoom
		{
			get { return smartZoom; }
			set { smartZoom = value; }
		}

		public double MinValue
		{
			get { return minValue; }
		}

		public double MaxValue
		{
			get { return maxValue; }
		}

		public double PixelsPerValue
		{
			get { return pixelLength / (maxValue - minValue); }
		}

		public IList<AxisStripe> Stripes
		{
			get { return stripes; }
		}

		public IList<AxisMarker> Markers
		{
			get { return markers; }
		}

		/// <summary>
		/// First pixel of the axis: the left end of a horizontal axis, the top of a vertical one.
		/// </summary>
		public int PixelStart
		{
			get { return pixelStart; }
		}

		/// <summary>
		/// Length of the axis in pixels.
		/// </summary>
		public int PixelLength
		{
			get { return pixelLength; }
		}

		/// <summary>
		/// Places the axis on screen; called by the chart's layout.
		/// </summary>
		public void SetPixelSpan(int start, int length)
		{
			pixelStart = start;
			pixelLength = Math.Max(1, length);
		}

		/// <summary>
		/// Shows the values from min to max. A range that is empty or not finite is refused, and
		/// min and max given the wrong way round are swapped.
		/// </summary>
		public void SetRange(double min, double max)
		{
			if (double.IsNaN(min) || double.IsNaN(max) || double.IsInfinity(min) || double.IsInfinity(max) || min == max)
			{
				return;
			}
			minValue = Math.Min(min, max);
			maxValue = Math.Max(min, max);
			Changed();
		}

		/// <summary>
		/// Screen position of a value (left to right, or bottom to top on a vertical axis).
		/// </summary>
		public float ValueToPixel(double value)
		{
			double offset = (value - minValue) * PixelsPerValue;
			if (IsVertical)
			{
				return (float)(pixelStart + pixelLength - offset);
			}
			return (float)(pixelStart + offset);
		}

		/// <summary>
		/// Value at a screen position; the inverse of ValueToPixel.
		/// </summary>
		public double PixelToValue(float pixel)
		{
			double offset = IsVertical ? pixelStart + pixelLength - pixel : pixel - pixelStart;
			return minValue + offset / PixelsPerValue;
		}

		/// <summary>
		/// Distance between ticks as the formatter picks it for the current scale.
		/// </summary>
		public double TickSpacing()
		{
			double step = formatter.TickValueSpacing(MinTickPixelSpacing, PixelsPerValue);
			if (double.IsNaN(step) || double.IsInfinity(step) || step <= 0)
			{
				step = Default.NiceStep(MinTickPixelSpacing / PixelsPerValue);
			}
			return step;
		}

		/// <summary>
		/// Tick values inside the visible range: the multiples of the tick spacing.
		/// </summary>
		public IList<double> TickValues()
		{
			IList<double> ticks = new List<double>();
			double step = TickSpacing();
			double first = Math.Ceiling(minValue / step - 1e-9) * step;
			for (int i = 0; i < 1000; i++)
			{
				double value = first + i * step;
				if (value > maxValue + step * 1e-9)
				{
					break;
				}
				// Rounds away the error of adding steps, so 0.1 * 3 labels as 0.3.
				ticks.Add(Math.Round(value / step) * step);
			}
			return ticks;
		}

		/// <summary>
		/// Sets the range to the data range widened to whole tick steps, e.g. data from 3.2 to
		/// 47.5 on a 200 pixel axis gives 0 to 50 in steps of 10. Data of one value is first
		/// widened by a tenth of it (or by 1 around 0) on each side.
		/// </summary>
		public void ZoomToNiceRange(double dataMin, double dataMax)
		{
			if (double.IsNaN(dataMin) || double.IsNaN(dataMax))
			{
				return;
			}
			if (dataMin == dataMax)
			{
				double half = dataMin == 0 ? 1 : Math.Abs(dataMin) / 10;
				dataMin -= half;
				dataMax += half;
			}
			double min = dataMin, max = dataMax;
			// The tick step depends on the scale, which depends on the rounded range: two rounds
			// settle it.
			for (int i = 0; i < 2; i++)
			{
				minValue = min;
				maxValue = max;
				double step = TickSpacing();
				min = Math.Floor(dataMin / step + 1e-9) * step;
				max = Math.Ceiling(dataMax / step - 1e-9) * step;
				if (min == max)
				{
					max = min + step;
				}
			}
			SetRange(min, max);
		}

		private void Changed()
		{
			if (chart != null)
			{
				chart.Invalidate();
			}
		}
	}

	/// <summary>
	/// The axis along the bottom of the chart.
	/// </summary>
	public class HorizontalAxis : AxisBase
	{
		public HorizontalAxis(ChartBase chart)
			: base(chart)
		{
		}

		public override bool IsVertical
		{
			get { return false; }
		}
	}

	/// <summary>
	/// The main value axis, on the left of the chart.
	/// </summary>
	public class LeftVerticalAxis : AxisBase
	{
		public LeftVerticalAxis(ChartBase chart)
			: base(chart)
		{
			ChartLines = true;
		}

		public override bool IsVertical
		{
			get { return true; }
		}
	}

	/// <summary>
	/// A further value axis, on the right of the chart; a chart may hold several.
	/// </summary>
	public class RightVerticalAxis : AxisBase
	{
		public RightVerticalAxis(ChartBase chart)
			: base(chart)
		{
		}

		public override bool IsVertical
		{
			get { return true; }
		}
	}
}
