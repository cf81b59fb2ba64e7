using System.Collections;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies file importers, and is told before and after items are imported into the logbook.
	/// </summary>
	public interface IExtendDataImporters
	{
		IList<IFileImporter> FileImporters { get; }
		/// <summary>
		/// Called with the items about to be imported.
		/// </summary>
		void BeforeImport(IList items);
		/// <summary>
		/// Called with the items added to the logbook and the items updated in it.
		/// </summary>
		void AfterImport(IList added, IList updated);
	}
}
