using System;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// Describes a change of a collection of T.
	/// </summary>
	public class NotifyCollectionChangedEventArgs<T> : EventArgs
	{
		private readonly NotifyCollectionChangedAction action;
		private readonly IList<T> newItems;
		private readonly IList<T> oldItems;

		/// <summary>
		/// The lists are never null; an action without new or old items gets an empty list.
		/// </summary>
		public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList<T> newItems, IList<T> oldItems)
		{
			this.action = action;
			this.newItems = newItems ?? new List<T>();
			this.oldItems = oldItems ?? new List<T>();
		}

		public NotifyCollectionChangedAction Action
		{
			get { return action; }
		}

		public IList<T> NewItems
		{
			get { return newItems; }
		}

		public IList<T> OldItems
		{
			get { return oldItems; }
		}
	}

	/// <summary>
	/// The method that handles the CollectionChanged event of a collection of T.
	/// </summary>
	public delegate void NotifyCollectionChangedEventHandler<T>(object sender, NotifyCollectionChangedEventArgs<T> e);
}
