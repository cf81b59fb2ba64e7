/*
 * Subscribes one handler object to the PropertyChanged event of each item in a set and re-raises
 * every change as a single PropertyChanged event that carries the item and the property name.
 * Assigning Items compares the new set with the current one, unsubscribing dropped items and
 * subscribing new ones, so items kept across assignments are not subscribed twice. Dispose
 * unsubscribes every item. Until then, the items' events keep the handlers, and through them the
 * manager, reachable.
 */
using System.Collections;
using System.Collections.Generic;

using System.ComponentModel;

namespace DravoVanSoftware.SportTracks.Events
{
    /// <summary>
    /// Manages listening to a set of items' PropertyChanged events via one event.
    /// </summary>
    class PropertyChangeListenerManager<ItemType> where ItemType : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds one ChangeEventHandler per item, and the keys are the current Items. Dictionary
        /// key equality decides whether two items count as the same.
        /// </summary>
        private IDictionary<ItemType, ChangeEventHandler> eventHandlers = new Dictionary<ItemType, ChangeEventHandler>();

        public void Dispose()
        {
            // Copies the keys first because RemoveEventListeners removes entries from the
            // dictionary while it iterates.
            RemoveEventListeners(new List<ItemType>(eventHandlers.Keys));
        }

        /// <summary>
        ///  A list of items to listen to PropertyChanged events for.
        /// </summary>
        /// <remarks>
        /// If changed, any previous items in the list will cease being listened to.
        /// </remarks>
        public IEnumerable<ItemType> Items
        {
            get
            {
                return eventHandlers.Keys;
            }
            set
            {
                lock (this)
                {
                    // Null is treated as an empty set, which unsubscribes all items.
                    if (value == null)
                    {
                        value = new List<ItemType>();
                    }

                    // Remove all unused event listeners.
                    Dictionary<ItemType, ChangeEventHandler> oldHandlers = new Dictionary<ItemType, ChangeEventHandler>(eventHandlers);
                    IList<ItemType> newHandlers = new List<ItemType>();
                    foreach (ItemType item in value)
                    {
                        if (oldHandlers.ContainsKey(item))
                        {
                            oldHandlers.Remove(item);
                        }
                        else
                        {
                            newHandlers.Add(item);
                        }
                    }

                    // Removal runs before adding, both within the lock on this instance.
                    RemoveEventListeners(oldHandlers.Keys);
                    AddEventListeners(newHandlers);
                }
            }
        }

        /// <summary>
        /// The PropertyChanged event, which is passed arguments that contain info about the
        /// original item this event applies to and the property that was changed.
        /// </summary>
        public event ItemPropertyChangeEventHandler PropertyChanged;
        public delegate void ItemPropertyChangeEventHandler(object sender, ItemPropertyChangeEventArgs e);

        public class ItemPropertyChangeEventArgs : PropertyChangedEventArgs
        {
            private ItemType item;

            internal ItemPropertyChangeEventArgs(ItemType item, string propertyName)
                : base(propertyName)
            {
                this.item = item;
            }

            public ItemType Item
            {
                get
                {
                    return item;
                }
            }

        }

        /// <summary>
        /// Skips items that have no current subscription.
        /// </summary>
        protected virtual void RemoveEventListeners(ICollection<ItemType> toRemove)
        {
            // Remove all unused event listeners.
            foreach (ItemType item in toRemove)
            {
                if (eventHandlers.ContainsKey(item))
                {
                    eventHandlers[item].Dispose();
                    eventHandlers.Remove(item);
                }
            }
        }
        protected virtual void AddEventListeners(ICollection<ItemType> toAdd)
        {
            foreach (ItemType item in toAdd)
            {
                // Constructing the handler subscribes it to the item's event.
                eventHandlers.Add(item, new ChangeEventHandler(this, item));
            }
        }
        /// <summary>
        /// Raises the combined event with this manager as the sender. Nothing happens when there
        /// are no subscribers.
        /// </summary>
        protected void OnPropertyChanged(ItemType item, string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new ItemPropertyChangeEventArgs(item, propertyName));
            }
        }
        /// <summary>
        /// Stores its item so the forwarded event can name that item; the sender argument of the
        /// original event is not used.
        /// </summary>
        private class ChangeEventHandler
        {
            private PropertyChangeListenerManager<ItemType> manager;
            private ItemType item;

            public ChangeEventHandler(PropertyChangeListenerManager<ItemType> manager, ItemType item)
            {
                this.manager = manager;
                this.item = item;
                (item as INotifyPropertyChanged).PropertyChanged += item_PropertyChanged;
            }
            /// <summary>
            /// Unsubscribing requires the same instance's method as the delegate target, which is
            /// why each handler object is kept in the dictionary.
            /// </summary>
            public void Dispose()
            {
                (item as INotifyPropertyChanged).PropertyChanged -= item_PropertyChanged;
            }
            void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                manager.OnPropertyChanged(item, e.PropertyName);
            }
        }
    }
}
