namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// The routes view. SelectionProvider holds the selected routes, RouteSelectionProvider the
	/// selected stretches of them.
	/// </summary>
	public interface IRouteView : IView
	{
		ISelectionProvider SelectionProvider { get; }
		ISelectionProvider<IItemTrackSelectionInfo> RouteSelectionProvider { get; }
	}
}
