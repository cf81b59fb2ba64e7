namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// Creates one layer for each route control.
	/// </summary>
	public interface IRouteControlLayerProvider
	{
		IRouteControlLayer CreateControlLayer(IRouteControl control);
	}
}
