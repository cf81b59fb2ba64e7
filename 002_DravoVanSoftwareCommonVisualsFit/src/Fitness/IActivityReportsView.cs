namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// The view of activity reports. A change of ActiveReport raises PropertyChanged with
	/// "ActiveReport".
	/// </summary>
	public interface IActivityReportsView : IView
	{
		ISelectionProvider SelectionProvider { get; }
		IActivityReport ActiveReport { get; }
	}
}
