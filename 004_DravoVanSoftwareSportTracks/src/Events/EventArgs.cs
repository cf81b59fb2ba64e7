using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.Events
{
    #region event handlers

    /// <summary>
    /// This event handler signature is for events when activityCategoryEvents or Attributes have changed
    /// </summary>
    internal delegate void ActivityCategoryPropertyChangeEventHandler(object sender, ActivityCategoryPropertyChangeEventArgs e);

    /// <summary>
    /// This event handler signature is for events when zoneCategories or Attributes have changed
    /// </summary>
    internal delegate void ZoneCategoryPropertyChangeEventHandler(object sender, ZoneCategoryPropertyChangeEventArgs e);

    #endregion event handlers
}
