namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// Shows part of a route control's content on its map; layers are ordered by ZOrder.
	/// </summary>
	public interface IRouteControlLayer
	{
		int ZOrder { get; }
	}
}
