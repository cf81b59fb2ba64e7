using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Mapping;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies providers of pointer modes for route controls.
	/// </summary>
	public interface IExtendRouteControlPointerModeProviders
	{
		IList<IRouteControlPointerModeProvider> RouteControlPointerModeProviders { get; }
	}
}
