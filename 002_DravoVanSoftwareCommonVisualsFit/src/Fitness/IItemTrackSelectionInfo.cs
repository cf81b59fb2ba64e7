using System;

using DravoVanSoftware.Common.Data;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// A selection within the track of one item (activity or route): the selected range and the
	/// marked ranges, both by distance and by time.
	/// </summary>
	public interface IItemTrackSelectionInfo
	{
		/// <summary>
		/// ReferenceId of the item the selection is in.
		/// </summary>
		string ItemReferenceId { get; }
		IValueRange<double> SelectedDistance { get; }
		IValueRange<DateTime> SelectedTime { get; }
		IValueRangeSeries<double> MarkedDistances { get; }
		IValueRangeSeries<DateTime> MarkedTimes { get; }
	}
}
