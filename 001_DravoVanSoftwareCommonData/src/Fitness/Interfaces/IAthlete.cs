using System;
using System.ComponentModel;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// The athlete that the logbook belongs to.
	/// </summary>
	public interface IAthlete : INotifyPropertyChanged
	{
		string ReferenceId { get; }
		IItemMetadata Metadata { get; }
		string Name { get; set; }
		AthleteSex Sex { get; set; }
		DateTime DateOfBirth { get; set; }
		float HeightCentimeters { get; set; }

		/// <summary>
		/// The latest weight recorded up to today; 0 when none.
		/// </summary>
		float WeightKilograms { get; }

		IAthleteInfoEntries InfoEntries { get; }
	}
}
