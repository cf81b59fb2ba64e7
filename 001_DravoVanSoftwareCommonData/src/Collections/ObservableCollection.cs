using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// A list that raises CollectionChanged after every change: Add and Insert raise Add,
	/// Remove raises Remove, setting an index raises Replace, and MoveUp/MoveDown raise Move.
	/// Clear raises one Remove that carries every removed item, so listeners that unhook
	/// removed items see them all.
	/// </summary>
	public class ObservableCollection<T> : Collection<T>, INotifyCollectionChanged<T>
	{
		public event NotifyCollectionChangedEventHandler<T> CollectionChanged;

		/// <summary>
		/// Swaps the item with the one before it. Returns false when the item is missing or
		/// already first.
		/// </summary>
		public virtual bool MoveUp(T item)
		{
			int index = IndexOf(item);
			if (index <= 0)
				return false;
			Swap(index - 1, index, item);
			return true;
		}

		/// <summary>
		/// Swaps the item with the one after it. Returns false when the item is missing or
		/// already last.
		/// </summary>
		public virtual bool MoveDown(T item)
		{
			int index = IndexOf(item);
			if (index < 0 || index >= Count - 1)
				return false;
			Swap(index, index + 1, item);
			return true;
		}

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Add, new T[] { item }, null));
		}

		protected override void RemoveItem(int index)
		{
			T item = this[index];
			base.RemoveItem(index);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Remove, null, new T[] { item }));
		}

		protected override void SetItem(int index, T item)
		{
			T oldItem = this[index];
			base.SetItem(index, item);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Replace, new T[] { item }, new T[] { oldItem }));
		}

		/// <summary>
		/// Clearing an empty list raises nothing.
		/// </summary>
		protected override void ClearItems()
		{
			if (Count == 0)
				return;
			List<T> removed = new List<T>(this);
			base.ClearItems();
			OnCollectionChanged(new NotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Remove, null, removed));
		}

		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs<T> e)
		{
			NotifyCollectionChangedEventHandler<T> handler = CollectionChanged;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Exchanges the neighbours at lower and lower + 1; moved is the item the caller moved.
		/// </summary>
		private void Swap(int lower, int upper, T moved)
		{
			T first = Items[lower];
			Items[lower] = Items[upper];
			Items[upper] = first;
			OnCollectionChanged(new NotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Move, new T[] { moved }, new T[] { moved }));
		}
	}
}
