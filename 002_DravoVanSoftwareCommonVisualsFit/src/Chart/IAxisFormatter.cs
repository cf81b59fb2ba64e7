using System.Drawing;

namespace DravoVanSoftware.Common.Visuals.Chart
{
	/// <summary>
	/// Turns axis values into text and picks the distance between ticks.
	/// </summary>
	public interface IAxisFormatter
	{
		/// <summary>
		/// Value distance between two ticks, given the least pixel distance wanted between them
		/// and the axis scale.
		/// </summary>
		double TickValueSpacing(int minPixelSpacing, double pixelsPerValue);

		/// <summary>
		/// Label drawn at a tick.
		/// </summary>
		string TickLabel(double value, Graphics graphics);

		/// <summary>
		/// Label for a single value, e.g. the value at a selection.
		/// </summary>
		string ValueLabel(double value, Graphics graphics);

		/// <summary>
		/// Label for a difference between two values, e.g. the size of a selection.
		/// </summary>
		string DiffLabel(double value, Graphics graphics);
	}
}
