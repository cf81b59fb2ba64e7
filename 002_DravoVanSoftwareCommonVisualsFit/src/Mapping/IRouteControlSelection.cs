using System;
using System.Collections.Generic;

using DravoVanSoftware.Common.Data;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// The selected part of a route control item, as time or distance ranges; both null selects
	/// the whole item.
	/// </summary>
	public interface IRouteControlSelection
	{
		IRouteControlItem Item { get; }
		IList<IValueRange<DateTime>> TimeRanges { get; }
		IList<IValueRange<double>> DistanceMetersRanges { get; }
	}
}
