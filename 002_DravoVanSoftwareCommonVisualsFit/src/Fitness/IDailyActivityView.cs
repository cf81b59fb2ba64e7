namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// The view of activities by day. SelectionProvider holds the selected activities,
	/// RouteSelectionProvider the selected stretches of their tracks.
	/// </summary>
	public interface IDailyActivityView : IView
	{
		ISelectionProvider SelectionProvider { get; }
		ISelectionProvider<IItemTrackSelectionInfo> RouteSelectionProvider { get; }
	}
}
