using System.Drawing;

namespace DravoVanSoftware.Common.Visuals.Chart.Formatter
{
	/// <summary>
	/// Values that already are percents (0 to 100): the numbers of General with a "%" after them.
	/// </summary>
	public class Percent : General
	{
		public Percent()
		{
		}

		public Percent(int precision)
			: base(precision)
		{
		}

		public override string TickLabel(double value, Graphics graphics)
		{
			return base.TickLabel(value, graphics) + "%";
		}

		public override string ValueLabel(double value, Graphics graphics)
		{
			return base.ValueLabel(value, graphics) + "%";
		}
	}
}
