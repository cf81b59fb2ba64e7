using System.Collections;
using System.Drawing;

namespace DravoVanSoftware.Common.Visuals.Chart.Formatter
{
	/// <summary>
	/// Names a category at each whole value: value i shows CategoryLabels[i]. Keys holds the
	/// objects the categories stand for, in the same order.
	/// </summary>
	public class Category : IAxisFormatter
	{
		private ArrayList categoryLabels;
		private ArrayList keys;
		private double pixelsPerCategory = double.NaN;

		public Category(ArrayList categoryLabels, ArrayList keys)
		{
			this.categoryLabels = categoryLabels;
			this.keys = keys;
		}

		/// <summary>
		/// Category names, as shown.
		/// </summary>
		public ArrayList CategoryLabels
		{
			get { return categoryLabels; }
		}

		/// <summary>
		/// Objects behind the categories, index for index with CategoryLabels.
		/// </summary>
		public ArrayList Keys
		{
			get { return keys; }
		}

		/// <summary>
		/// Every category gets a tick; long names are shortened to fit instead.
		/// </summary>
		public virtual double TickValueSpacing(int minPixelSpacing, double pixelsPerValue)
		{
			pixelsPerCategory = pixelsPerValue;
			return 1;
		}

		public virtual string TickLabel(double value, Graphics graphics)
		{
			return Truncate(ValueLabel(value, graphics), graphics, pixelsPerCategory);
		}

		/// <summary>
		/// The label of category (int)value; empty outside the list.
		/// </summary>
		public virtual string ValueLabel(double value, Graphics graphics)
		{
			int index = (int)value;
			if (value >= 0 && index < categoryLabels.Count && categoryLabels[index] != null)
			{
				return categoryLabels[index].ToString();
			}
			return "";
		}

		public virtual string DiffLabel(double value, Graphics graphics)
		{
			return "";
		}

		/// <summary>
		/// Drops characters from the end of the label, marking the cut with "..", until it fits
		/// the width of one category. Without graphics or width the label is kept whole.
		/// </summary>
		public static string Truncate(string label, Graphics graphics, double width)
		{
			if (graphics == null || double.IsNaN(width) || label.Length == 0)
			{
				return label;
			}
			Font font = SystemFonts.DefaultFont;
			if (graphics.MeasureString(label, font).Width <= width)
			{
				return label;
			}
			for (int length = label.Length - 1; length > 0; length--)
			{
				string shortLabel = label.Substring(0, length) + "..";
				if (graphics.MeasureString(shortLabel, font).Width <= width)
				{
					return shortLabel;
				}
			}
			return label.Substring(0, 1);
		}
	}
}
