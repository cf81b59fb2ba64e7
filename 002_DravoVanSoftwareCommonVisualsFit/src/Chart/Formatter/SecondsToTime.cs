using System;
using System.Drawing;
using System.Globalization;

namespace DravoVanSoftware.Common.Visuals.Chart.Formatter
{
	/// <summary>
	/// Values in seconds shown as times: "m:ss" below an hour, "h:mm:ss" from an hour on.
	/// Ticks fall on whole seconds, minutes, hours or days.
	/// </summary>
	public class SecondsToTime : IAxisFormatter
	{
		private static readonly double[] steps = {
			1, 2, 5, 10, 15, 30,
			60, 2 * 60, 5 * 60, 10 * 60, 15 * 60, 30 * 60,
			3600, 2 * 3600, 3 * 3600, 6 * 3600, 12 * 3600, 24 * 3600 };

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
			// Beyond a day: whole days in steps of 1, 2 or 5 times a power of ten.
			return Default.NiceStep(minStep / (24 * 3600)) * 24 * 3600;
		}

		public virtual string TickLabel(double value, Graphics graphics)
		{
			return Format(value);
		}

		public virtual string ValueLabel(double value, Graphics graphics)
		{
			return Format(value);
		}

		public virtual string DiffLabel(double value, Graphics graphics)
		{
			return Format(value);
		}

		/// <summary>
		/// Example: 75 gives "1:15", 3725 gives "1:02:05", -90 gives "-1:30". Seconds are rounded.
		/// </summary>
		public static string Format(double seconds)
		{
			if (double.IsNaN(seconds) || double.IsInfinity(seconds))
			{
				return "";
			}
			long total = (long)Math.Round(Math.Abs(seconds));
			string sign = (seconds < 0 && total > 0) ? "-" : "";
			long hours = total / 3600;
			long minutes = (total / 60) % 60;
			long secs = total % 60;
			if (hours > 0)
			{
				return string.Format(CultureInfo.CurrentCulture, "{0}{1}:{2:00}:{3:00}", sign, hours, minutes, secs);
			}
			return string.Format(CultureInfo.CurrentCulture, "{0}{1}:{2:00}", sign, minutes, secs);
		}
	}
}
