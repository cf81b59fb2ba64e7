namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// A collection of T that reports added, removed, replaced and moved items.
	/// </summary>
	public interface INotifyCollectionChanged<T>
	{
		event NotifyCollectionChangedEventHandler<T> CollectionChanged;
	}
}
