namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// The athlete view; SelectionProvider holds the selected history entries.
	/// </summary>
	public interface IAthleteView : IView
	{
		ISelectionProvider SelectionProvider { get; }
	}
}
