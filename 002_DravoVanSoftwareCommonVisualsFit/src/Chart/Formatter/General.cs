using System;
using System.Drawing;

namespace DravoVanSoftware.Common.Visuals.Chart.Formatter
{
	/// <summary>
	/// Plain numbers with thousands separators. Tick labels get the decimals their step needs;
	/// value labels those or the precision given, whichever is more.
	/// </summary>
	public class General : IAxisFormatter
	{
		private int tickPrecision;
		private int valuePrecision;

		public General()
			: this(0)
		{
		}

		/// <param name="precision">Decimals shown at least in value labels.</param>
		public General(int precision)
		{
			valuePrecision = Math.Max(0, precision);
		}

		public virtual double TickValueSpacing(int minPixelSpacing, double pixelsPerValue)
		{
			int unused = valuePrecision;
			return Default.TickValueSpacing(minPixelSpacing, pixelsPerValue, ref tickPrecision, ref unused);
		}

		public virtual string TickLabel(double value, Graphics graphics)
		{
			return value.ToString("N" + tickPrecision);
		}

		public virtual string ValueLabel(double value, Graphics graphics)
		{
			return value.ToString("N" + Math.Max(valuePrecision, tickPrecision));
		}

		public virtual string DiffLabel(double value, Graphics graphics)
		{
			return ValueLabel(value, graphics);
		}
	}
}
