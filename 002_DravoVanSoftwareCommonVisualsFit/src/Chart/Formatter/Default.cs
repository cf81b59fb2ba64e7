using System;

namespace DravoVanSoftware.Common.Visuals.Chart.Formatter
{
	/// <summary>
	/// The tick spacing shared by the numeric formatters: steps of 1, 2 or 5 times a power of ten.
	/// </summary>
	public static class Default
	{
		/// <summary>
		/// Smallest step of 1, 2 or 5 times a power of ten that keeps ticks at least
		/// minPixelSpacing apart. tickPrecision gets the decimals a tick label needs, and
		/// valuePrecision one more (never less than it was).
		/// Example: 40 pixels at 12 pixels per value needs 3.33, which gives 5 and 0 decimals.
		/// </summary>
		public static double TickValueSpacing(int minPixelSpacing, double pixelsPerValue, ref int tickPrecision, ref int valuePrecision)
		{
			double step = NiceStep(minPixelSpacing / pixelsPerValue);
			tickPrecision = Math.Max(0, -(int)Math.Floor(Math.Log10(step) + 1e-9));
			valuePrecision = Math.Max(valuePrecision, tickPrecision + 1);
			return step;
		}

		/// <summary>
		/// Smallest 1, 2 or 5 times a power of ten that is not below minStep. A step that is not
		/// a positive finite number gives 1.
		/// </summary>
		public static double NiceStep(double minStep)
		{
			if (double.IsNaN(minStep) || double.IsInfinity(minStep) || minStep <= 0)
			{
				return 1;
			}
			double power = Math.Pow(10, Math.Floor(Math.Log10(minStep)));
			foreach (double factor in new double[] { 1, 2, 5, 10 })
			{
				// The small tolerance keeps 0.3 / 0.1 = 2.9999... from stepping past 3.
				if (factor * power >= minStep * (1 - 1e-9))
				{
					return factor * power;
				}
			}
			return 10 * power;
		}
	}
}
