namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// The equipment view; SelectionProvider holds the selected equipment items.
	/// </summary>
	public interface IEquipmentView : IView
	{
		ISelectionProvider SelectionProvider { get; }
	}
}
