using System;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// When and from where a logbook item came. Times are in UTC.
	/// </summary>
	public interface IItemMetadata
	{
		DateTime Created { get; set; }
		DateTime Modified { get; set; }

		/// <summary>
		/// Where the item came from (for example the import file or device); empty when entered by hand.
		/// </summary>
		string Source { get; set; }
	}
}
