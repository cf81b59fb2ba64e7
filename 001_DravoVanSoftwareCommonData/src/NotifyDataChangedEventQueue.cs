using System.Collections;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// Event queue helper class.  Can be used to throttle events
	/// to listeners when few large events are more efficient than
	/// many small events
	/// </summary>
	public class NotifyDataChangedEventQueue
	{
		/// <summary>
		/// Pending events, oldest first. This list is also the lock object for every method, so one
		/// queue's merging and flushing never interleave across threads.
		/// </summary>
		private IList<NotifyDataChangedEventArgs> eventQueue = new List<NotifyDataChangedEventArgs>();
		
		/// <summary>
		/// Whether or not to queue events up.
		/// </summary>
		private bool queueEvents;
		
		/// <summary>
		/// Whether or not to queue events up.
		/// </summary>
		public bool QueueEvents
		{
			get { return queueEvents; }
			// Turning this off does not deliver anything by itself. Held events go out on the next
			// queue call or on an explicit FlushEventQueue.
			set	{ queueEvents = value; }
		}
		
		/// <summary>
		/// Pass off an object that needs to go through the queue.
		/// </summary>
		/// <param name="e">Data changed arguments from an INotifyDataChanged object</param>
		/// <param name="dataChanged">Actual event object on the INotifyDataChanged object</param>
		public void OnDataEvent(NotifyDataChangedEventArgs e, NotifyDataChangedEventHandler dataChanged)
		{
			// Replays an event from another source through the queue, so it merges with whatever
			// is already pending.
			switch (e.Action)
			{
				case NotifyDataChangedAction.PropertySet:
					// A PropertySet event with more than one item is dropped, because the merge
					// logic tracks a single item per event.
					if (e.NewItems.Count == 1)
						OnDataPropertiesSet(e.NewItems[0], e.PropertiesSet, dataChanged);
					return;
					
				case NotifyDataChangedAction.Replace:
					lock (eventQueue)
					{
						eventQueue.Add(e);
						FlushEventQueue(dataChanged);
					}
					return;
					
				case NotifyDataChangedAction.Add:
					lock (eventQueue)
					{
						InternalDataItemsAdded(e.NewItems);						
						// InternalDataItemsAdded has just made the last queued event an Add, so
						// the queue is not empty here. The incoming property names are merged into
						// that event.
						foreach (string propertyName in e.PropertiesSet)
							if (!eventQueue[eventQueue.Count - 1].PropertiesSet.Contains(propertyName))
								eventQueue[eventQueue.Count - 1].PropertiesSet.Add(propertyName);
						FlushEventQueue(dataChanged);
					}
					return;

				case NotifyDataChangedAction.Remove:
					lock (eventQueue)
					{
						// As with Add, the last queued event is now the Remove that took these
						// items.
						InternalDataItemsRemoved(e.OldItems);						
						foreach (string propertyName in e.PropertiesSet)
							if (!eventQueue[eventQueue.Count - 1].PropertiesSet.Contains(propertyName))
								eventQueue[eventQueue.Count - 1].PropertiesSet.Add(propertyName);
						FlushEventQueue(dataChanged);
					}
					return;
			}
		}
		
		/// <summary>
		/// Pass off a DataPropertySet event to be handled by the queue.
		/// </summary>
		/// <param name="item">Item that was passed in DataPropertySet event</param>
		/// <param name="propertyName">Property name that was passed in DataPropertySet event</param>
		/// <param name="dataChanged">Actual event object on the INotifyDataChanged object</param>
		public void OnDataPropertySet(object item, string propertyName, NotifyDataChangedEventHandler dataChanged)
		{
			NotifyDataChangedEventArgs eventArgs;
			lock (eventQueue)
			{
				// Consecutive edits to the same item (compared by reference) merge into one event.
				// For example, setting A.X and then A.Y queues a single event with properties [X,
				// Y]. Any other event in between starts a new one.
				if ((eventQueue.Count > 0) &&
					(eventQueue[eventQueue.Count - 1].Action == NotifyDataChangedAction.PropertySet) &&
					(eventQueue[eventQueue.Count - 1].NewItems.Count == 1) &&
					(eventQueue[eventQueue.Count - 1].NewItems[0] == item))
				{										
					eventArgs = eventQueue[eventQueue.Count - 1];
				}
				else
				{
					eventArgs = new NotifyDataChangedEventArgs(NotifyDataChangedAction.PropertySet);
					eventArgs.NewItems.Add(item);
					eventQueue.Add(eventArgs);
				}
				// Avoids listing a property twice when the same property is set repeatedly while
				// events are held.
				if (!eventArgs.PropertiesSet.Contains(propertyName))
					eventArgs.PropertiesSet.Add(propertyName);
				FlushEventQueue(dataChanged);
			}
		}
		
		/// <summary>
		/// Pass off a DataPropertiesSet event to be handled by teh queue.
		/// </summary>
		/// <param name="item">Item to apply on</param>
		/// <param name="propertyNames">Property names</param>
		/// <param name="dataChanged">DataChanged event to send the information to</param>
		public void OnDataPropertiesSet(object item, IList<string> propertyNames, NotifyDataChangedEventHandler dataChanged)
		{
			NotifyDataChangedEventArgs eventArgs;
			lock (eventQueue)
			{
				if ((eventQueue.Count > 0) &&
					(eventQueue[eventQueue.Count - 1].Action == NotifyDataChangedAction.PropertySet) &&
					(eventQueue[eventQueue.Count - 1].NewItems.Count == 1) &&
					(eventQueue[eventQueue.Count - 1].NewItems[0] == item))
				{										
					eventArgs = eventQueue[eventQueue.Count - 1];
				}
				else
				{
					eventArgs = new NotifyDataChangedEventArgs(NotifyDataChangedAction.PropertySet);
					eventArgs.NewItems.Add(item);
					eventQueue.Add(eventArgs);
				}

				foreach (string propertyName in propertyNames)
					if (!eventArgs.PropertiesSet.Contains(propertyName))
						eventArgs.PropertiesSet.Add(propertyName);
						
				FlushEventQueue(dataChanged);
			}
		}

		/// <summary>
		/// Pass off a DataItemAdded event to be queued.
		/// </summary>
		/// <param name="item">new item</param>
		/// <param name="dataChanged">DataChanged event to send the information to</param>
		public void OnDataItemAdded(object item, NotifyDataChangedEventHandler dataChanged)
		{
			NotifyDataChangedEventArgs eventArgs;
			lock (eventQueue)
			{
				// Only a trailing Add can be extended. An Add, Remove, Add sequence stays as three
				// events, so listeners still see the changes in their real order.
				if ((eventQueue.Count > 0) &&
					(eventQueue[eventQueue.Count - 1].Action == NotifyDataChangedAction.Add))										
					eventArgs = eventQueue[eventQueue.Count - 1];
				else
				{
					eventArgs = new NotifyDataChangedEventArgs(NotifyDataChangedAction.Add);
					eventQueue.Add(eventArgs);
				}
				eventArgs.NewItems.Add(item);

				FlushEventQueue(dataChanged);
			}
		}

		/// <summary>
		/// Pass off a DataItemsRemoved event to be queued
		/// </summary>
		/// <param name="items">Items that have been removed.</param>
		/// <param name="dataChanged">Event sink to notify of changes</param>
		public void OnDataItemsRemoved(IList items, NotifyDataChangedEventHandler dataChanged)
		{
			lock (eventQueue)
			{
				InternalDataItemsRemoved(items);
				FlushEventQueue(dataChanged);
			}
		}

		/// <summary>
		/// Pass off a OnDataItemRemoved event to be queued
		/// </summary>
		/// <param name="item">Item removed</param>
		/// <param name="dataChanged">DataChanged event sink to notify of change.</param>
		public void OnDataItemRemoved(object item, NotifyDataChangedEventHandler dataChanged)
		{
			NotifyDataChangedEventArgs eventArgs;
			lock (eventQueue)
			{
				if ((eventQueue.Count > 0) &&
					(eventQueue[eventQueue.Count - 1].Action == NotifyDataChangedAction.Remove))										
					eventArgs = eventQueue[eventQueue.Count - 1];
				else
				{
					eventArgs = new NotifyDataChangedEventArgs(NotifyDataChangedAction.Remove);
					eventQueue.Add(eventArgs);
				}
				eventArgs.OldItems.Add(item);

				FlushEventQueue(dataChanged);
			}
		}
		
		/// <summary>
		/// Pass off a DataReplaced event to be queued
		/// </summary>
		/// <param name="oldItem">Old item that was replaced</param>
		/// <param name="newItem">New item that replaced the old one</param>
		/// <param name="dataChanged">Event sink to notify.</param>
		public void OnDataReplaced(object oldItem, object newItem, NotifyDataChangedEventHandler dataChanged)
		{
			NotifyDataChangedEventArgs eventArgs;
			lock (eventQueue)
			{
				// Replace events are never merged, so each old/new pair keeps its own event.
				eventArgs = new NotifyDataChangedEventArgs(NotifyDataChangedAction.Replace);
				eventArgs.OldItems.Add(oldItem);
				eventArgs.NewItems.Add(newItem);
				eventQueue.Add(eventArgs);

				FlushEventQueue(dataChanged);
			}
		}
		
		/// <summary>
		/// Attempt to flush the event queue if we're not queueing events anymore.
		/// </summary>
		/// <param name="dataChanged">Event sink to notify</param>
		public void FlushEventQueue(NotifyDataChangedEventHandler dataChanged)
		{
			// While holding is on, events stay queued and nothing is sent.
			if (queueEvents)
				return;
			lock (eventQueue)
			{
				// With no listeners, the pending events are discarded instead of kept for later.
				if (dataChanged != null)
				{
					// The queue is copied and cleared before any handler runs. A handler that
					// raises more changes then adds to an empty queue rather than to the list
					// being iterated. The lock is re-entrant on the same thread, so those nested
					// events are delivered during this loop.
					List<NotifyDataChangedEventArgs> eventQueueCopy = new List<NotifyDataChangedEventArgs>(eventQueue);
					eventQueue.Clear();
					foreach (NotifyDataChangedEventArgs eventArgs in eventQueueCopy)
						dataChanged(this, eventArgs);
				}
				else
					eventQueue.Clear();
			}
		}
		
		/// <summary>
		/// Handler for data items being added
		/// </summary>
		/// <param name="items">The new items</param>
		private void InternalDataItemsAdded(IList items)
		{
			NotifyDataChangedEventArgs eventArgs;
			lock (eventQueue)
			{
				if ((eventQueue.Count > 0) &&
					(eventQueue[eventQueue.Count - 1].Action == NotifyDataChangedAction.Add))										
					eventArgs = eventQueue[eventQueue.Count - 1];
				else
				{
					eventArgs = new NotifyDataChangedEventArgs(NotifyDataChangedAction.Add);
					eventQueue.Add(eventArgs);
				}
				// A new list is built instead of appending in place. The incoming list may be the
				// same object as NewItems, for example when replaying a queued event, and it may
				// also be fixed-size.
				ArrayList updatedNewItems = new ArrayList();
				updatedNewItems.AddRange(eventArgs.NewItems);
				updatedNewItems.AddRange(items);
				eventArgs.NewItems = updatedNewItems;
			}
		}

		/// <summary>
		/// Handler for data items being removed
		/// </summary>
		/// <param name="items">Items that are being removed</param>
		private void InternalDataItemsRemoved(IList items)
		{
			NotifyDataChangedEventArgs eventArgs;
			lock (eventQueue)
			{
				if ((eventQueue.Count > 0) &&
					(eventQueue[eventQueue.Count - 1].Action == NotifyDataChangedAction.Remove))										
					eventArgs = eventQueue[eventQueue.Count - 1];
				else
				{
					eventArgs = new NotifyDataChangedEventArgs(NotifyDataChangedAction.Remove);
					eventQueue.Add(eventArgs);
				}
				ArrayList updatedOldItems = new ArrayList();
				updatedOldItems.AddRange(eventArgs.OldItems);
				updatedOldItems.AddRange(items);
				eventArgs.OldItems = updatedOldItems;
			}
		}
	}
}
