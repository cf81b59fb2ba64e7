using System;

using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Receives what an importer reads.
	/// </summary>
	public interface IImportResults
	{
		/// <summary>
		/// Makes a new activity starting at start for the importer to fill in; it is added to the
		/// import.
		/// </summary>
		IActivity AddActivity(DateTime start);
	}
}
