using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Mapping;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies providers of layers for route controls.
	/// </summary>
	public interface IExtendRouteControlLayerProviders
	{
		IList<IRouteControlLayerProvider> RouteControlLayerProviders { get; }
	}
}
