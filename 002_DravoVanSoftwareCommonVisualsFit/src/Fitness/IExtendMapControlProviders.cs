using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Mapping;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies map controls that routes can be shown in.
	/// </summary>
	public interface IExtendMapControlProviders
	{
		IList<IMapControlProvider> MapControlProviders { get; }
	}
}
