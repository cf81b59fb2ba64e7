/*
 * Returns a list of map layers for the map control passed in.
 */
#region Using directives

using System.Collections.Generic;

using DravoVanSoftware.Common.Visuals.Fitness.GPS;

#endregion

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	public interface IExtendMapControlLayers
	{
		IList<IMapControlLayer> MapLayers(IMapControl mapControl);
	}
}
