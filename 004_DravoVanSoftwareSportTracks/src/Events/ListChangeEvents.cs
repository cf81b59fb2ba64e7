/*
 * Event argument types for property changes on zone and activity categories. Both extend the item
 * argument class nested in PropertyChangeListenerManager. The zone version also carries the name
 * of the collection property that the change relates to.
 */
using System;

using DravoVanSoftware.Common.Data.Fitness;

// Contains custom EventArgs classes for the ItemPropertyChanged events.
namespace DravoVanSoftware.SportTracks.Events
{
    class ZoneCategoryPropertyChangeEventArgs : PropertyChangeListenerManager<IZoneCategory>.ItemPropertyChangeEventArgs
    {
        private string collectionPropertyName;

        /// <summary>
        /// The internal constructors mean only code in this assembly can create these arguments.
        /// </summary>
        internal ZoneCategoryPropertyChangeEventArgs(string collectionPropertyName, IZoneCategory item, string propertyName)
            : base(item, propertyName)
        {
            this.collectionPropertyName = collectionPropertyName;
        }

        public string CollectionPropertyName
        {
            get
            {
                return this.collectionPropertyName;
            }
        }
    }

    class ActivityCategoryPropertyChangeEventArgs : PropertyChangeListenerManager<IActivityCategory>.ItemPropertyChangeEventArgs
    {
        internal ActivityCategoryPropertyChangeEventArgs(IActivityCategory item, string propertyName)
            : base(item, propertyName)
        {
        }
    }
}
