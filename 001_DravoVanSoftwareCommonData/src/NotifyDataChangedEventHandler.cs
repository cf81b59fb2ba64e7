namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// The method that will handle the DataChanged event of a data object
	/// </summary>
	public delegate void NotifyDataChangedEventHandler(object sender, NotifyDataChangedEventArgs e);
}
