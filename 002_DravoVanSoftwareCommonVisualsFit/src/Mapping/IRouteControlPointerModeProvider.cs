using System;
using System.Drawing;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// A pointer mode offered on route controls; creates one mode object per control.
	/// </summary>
	public interface IRouteControlPointerModeProvider
	{
		Guid Id { get; }
		string Name { get; }
		Image Image { get; }
		IRouteControlPointerMode CreateControlPointerMode(IRouteControl control);
	}
}
