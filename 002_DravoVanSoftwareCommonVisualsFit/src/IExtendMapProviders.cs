/*
 * Exposes a list of map providers through a read-only property.
 */
#region Using directives

using System.Collections.Generic;

using DravoVanSoftware.Common.Visuals.Fitness.GPS;

#endregion

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	public interface IExtendMapProviders
	{
		IList<IMapProvider> MapProviders { get; }
	}
}
