using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// Ranges kept in ascending order without overlap: adding a range joins it with every range it
	/// overlaps or touches.
	/// </summary>
	public interface IValueRangeSeries<T> : IList<IValueRange<T>>
	{
	}
}
