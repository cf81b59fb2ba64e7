using System.Collections.Generic;
using System.ComponentModel;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// A named set of zones (heart rate, speed, climb, cadence or power) that activity data is
	/// sorted into.
	/// </summary>
	public interface IZoneCategory : INotifyPropertyChanged
	{
		string ReferenceId { get; }
		string Name { get; set; }

		/// <summary>
		/// The zones, in the order they are shown.
		/// </summary>
		IList<INamedLowHighZone> Zones { get; set; }
	}
}
