using System.Collections.Generic;
using System.Drawing;

namespace DravoVanSoftware.Common.Visuals.Chart
{
	/// <summary>
	/// One axis of a chart: its visible range, ticks, title and what is drawn along it.
	/// </summary>
	public interface IAxis
	{
		/// <summary>
		/// Title written beside the axis.
		/// </summary>
		string Label { get; set; }

		/// <summary>
		/// Colour of the title and tick labels.
		/// </summary>
		Color LabelColor { get; set; }

		/// <summary>
		/// Turns values into tick labels and picks the tick spacing.
		/// </summary>
		IAxisFormatter Formatter { get; set; }

		/// <summary>
		/// Whether grid lines are drawn across the plot at the ticks.
		/// </summary>
		bool ChartLines { get; set; }

		/// <summary>
		/// Whether zooming to the data leaves out the rare extreme values (the lowest and highest
		/// hundredth of each series), so spikes do not flatten the rest.
		/// </summary>
		bool SmartZoom { get; set; }

		/// <summary>
		/// Lowest visible value.
		/// </summary>
		double MinValue { get; }

		/// <summary>
		/// Highest visible value.
		/// </summary>
		double MaxValue { get; }

		/// <summary>
		/// Pixels one value unit takes on screen.
		/// </summary>
		double PixelsPerValue { get; }

		/// <summary>
		/// Bands across the plot between two values of this axis.
		/// </summary>
		IList<AxisStripe> Stripes { get; }

		/// <summary>
		/// Marks at single values of this axis.
		/// </summary>
		IList<AxisMarker> Markers { get; }
	}
}
