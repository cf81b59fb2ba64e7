using System.Drawing;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// A named band of values from Low to High, drawn in its own color.
	/// </summary>
	public interface INamedLowHighZone
	{
		string Name { get; set; }
		float Low { get; set; }
		float High { get; set; }

		/// <summary>
		/// Color.Empty when the zone has no color of its own.
		/// </summary>
		Color Color { get; set; }
	}
}
