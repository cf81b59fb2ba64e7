using System;
using System.Drawing;
using System.Globalization;

namespace DravoVanSoftware.Common.Visuals.Chart.Formatter
{
	/// <summary>
	/// Values counted in days from an origin date, shown as dates. Ticks fall on whole days,
	/// weeks, months (30 days) or years (365 days); a difference is shown as a number of days.
	/// </summary>
	public class DaysToDate : IAxisFormatter
	{
		private static readonly double[] steps = { 1, 2, 7, 14, 30, 61, 91, 182, 365 };
		private DateTime origin;

		/// <param name="origin">The date at value 0.</param>
		public DaysToDate(DateTime origin)
		{
			this.origin = origin;
		}

		public virtual double TickValueSpacing(int minPixelSpacing, double pixelsPerValue)
		{
			double minStep = minPixelSpacing / pixelsPerValue;
			foreach (double step in steps)
			{
				if (step >= minStep)
				{
					return step;
				}
			}
			// Beyond a year: whole years in steps of 1, 2 or 5 times a power of ten.
			return Default.NiceStep(minStep / 365) * 365;
		}

		public virtual string TickLabel(double value, Graphics graphics)
		{
			return ValueLabel(value, graphics);
		}

		/// <summary>
		/// Example: with the origin 1 Mar 2024, 10 gives the short date of 11 Mar 2024.
		/// </summary>
		public virtual string ValueLabel(double value, Graphics graphics)
		{
			if (double.IsNaN(value) || double.IsInfinity(value))
			{
				return "";
			}
			return origin.AddDays(Math.Floor(value)).ToString("d", CultureInfo.CurrentCulture);
		}

		public virtual string DiffLabel(double value, Graphics graphics)
		{
			if (double.IsNaN(value) || double.IsInfinity(value))
			{
				return "";
			}
			return Math.Round(value).ToString("N0", CultureInfo.CurrentCulture);
		}
	}
}
