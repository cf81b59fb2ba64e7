using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Mapping;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies providers of map tiles.
	/// </summary>
	public interface IExtendMapTileProviders
	{
		IList<IMapTileProvider> MapTileProviders { get; }
	}
}
