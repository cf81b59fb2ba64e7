using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// The settings page of activity categories; SelectionProvider holds the selected categories.
	/// </summary>
	public interface IActivityCategoryView : ISettingsPage
	{
		ISelectionProvider<IActivityCategory> SelectionProvider { get; }
	}
}
