namespace DravoVanSoftware.SportTracks.Data
{
    /// <summary>
    /// Defines a type that allows editing of its properties.
    /// </summary>
    interface IFirePropertyChanged
    {
        /// <summary>
        /// Can be called to fire the PropertyChanged event for the given propertyName
        /// </summary>
        /// <param name="propertyName">The name of the property that changed</param>
        void OnPropertyChanged(string propertyName);
    }

    /// <summary>
    /// A filter to determine what items are in a group
    /// </summary>
    /// <typeparam name="ItemType">The type of item to filter</typeparam>
    public interface IItemFilter<ItemType>
    {
        /// <summary>
        /// Determine if the item matches the filter.  If it does, the item is added to the group.
        /// </summary>
        /// <param name="item">The item to test against</param>
        /// <returns>True if the item is a match and should be added</returns>
        bool Matches(ItemType item);
    }
}
