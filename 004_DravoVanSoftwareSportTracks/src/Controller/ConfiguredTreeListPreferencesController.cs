/*
 * Keeps a configured tree list and its list preferences in two-way sync. The constructor pushes
 * the stored columns, locked-column count, sort and grouping into the list, then listens both
 * ways: preference changes are applied to the list, and list changes are written back to
 * preferences. A shared ignorePropertyChange flag stops a write-back from echoing into the list
 * again. Handlers are removed either by calling Dispose or when the list itself is disposed,
 * whichever comes first.
 */
using System;
using System.ComponentModel;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.UI.Controls;

namespace DravoVanSoftware.SportTracks.Controller
{
  /// <summary>
  /// Concrete controller class that listens for preference property changes and for UI changes,
  /// updating preference and control values appropriately.
  /// </summary>
  class ConfiguredTreeListPreferencesController
  {
    ConfiguredTreeList treeList;
    ListPreferences preferences;
    /// <summary>
    /// Set while a list change is being copied into preferences, so the PropertyChanged events that
    /// copy raises are not applied back to the list.
    /// </summary>
    bool ignorePropertyChange;
    /// <summary>
    /// Set by Dispose so the list's Disposed handler does not unhook the same handlers a second
    /// time.
    /// </summary>
    bool isDisposed = false;

    /// <summary>
    /// Initial values are pushed before the list events are hooked, so any change events the
    /// restore raises are not yet handled and cannot write back into preferences.
    /// </summary>
    public ConfiguredTreeListPreferencesController(ConfiguredTreeList treeList, ListPreferences preferences)
    {
      this.treeList = treeList;
      this.preferences = preferences;

      // Hook-up event handlers for preference changes
      preferences.PropertyChanged += OnPreferencesPropertyChanged;

      // Set initial values that depend on default values in preferences
      SetInitialControlValues();

      // Hook-up event handlers for UI changes that impact preferences
      treeList.VisibleColumnsChanged += new EventHandler(OnTreeListVisibleColumnsChanged);
      treeList.SortInfoChanged += new EventHandler(OnTreeListSortInfoChanged);
      treeList.GroupByChanged += new EventHandler(OnTreeListGroupByChanged);

      // Unhook event handlers at disposal
      treeList.Disposed += delegate(Object sender, EventArgs e)
      {
        if (isDisposed)
          return; // Dispose() was called directly and we already unhooked the handlers
        treeList.VisibleColumnsChanged -= OnTreeListVisibleColumnsChanged;
        treeList.SortInfoChanged -= OnTreeListSortInfoChanged;
        treeList.GroupByChanged -= OnTreeListGroupByChanged;
        preferences.PropertyChanged -= OnPreferencesPropertyChanged;
      };
    }

    /// <summary>
    /// Unhook event handlers to preferences and controls
    /// </summary>
    public void Dispose()
    {
      isDisposed = true;
      treeList.VisibleColumnsChanged -= OnTreeListVisibleColumnsChanged;
      treeList.SortInfoChanged -= OnTreeListSortInfoChanged;
      treeList.GroupByChanged -= OnTreeListGroupByChanged;
      preferences.PropertyChanged -= OnPreferencesPropertyChanged;
    }

    #region Event Receivers

    protected virtual void OnPreferencesPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ignorePropertyChange)
        return;
      // Both column properties map to one SetColumnInfo call that re-reads both values, so a
      // change to either reapplies the full column setup; the two sort properties work the same
      // way, and unlisted property names are ignored.
      switch (e.PropertyName)
      {
        case "Columns":
        case "NumLockedColumns":
          treeList.SetColumnInfo(preferences.Columns, preferences.NumLockedColumns);
          break;

        case "SortColumn":
        case "SortAscend":
          treeList.SetSortInfo(preferences.SortColumn, preferences.SortAscend);
          break;

        case "GroupBy":
          treeList.GroupBy = preferences.GroupBy;
          break;
      }
    }

    protected virtual void OnTreeListVisibleColumnsChanged(object sender, EventArgs e)
    {
      // The previous flag value is restored rather than cleared, so an outer write-back that was
      // already suppressing events keeps suppressing them; finally resets the flag even if the
      // setter throws.
      bool oldIgnore = ignorePropertyChange;
      try
      {
        ignorePropertyChange = true;
        // Only the column list is written back; NumLockedColumns in preferences is left as it is.
        preferences.Columns = treeList.VisibleColumns;
      }
      finally
      {
        ignorePropertyChange = oldIgnore;
      }
    }

    protected virtual void OnTreeListSortInfoChanged(object sender, EventArgs e)
    {
      bool oldIgnore = ignorePropertyChange;
      try
      {
        ignorePropertyChange = true;
        // Both writes happen under the guard, so neither raised PropertyChanged calls SetSortInfo
        // with a half-updated column/direction pair.
        preferences.SortColumn = treeList.SortColumn;
        preferences.SortAscend = treeList.SortAscend;
      }
      finally
      {
        ignorePropertyChange = oldIgnore;
      }
    }

    protected virtual void OnTreeListGroupByChanged(object sender, EventArgs e)
    {
      bool oldIgnore = ignorePropertyChange;
      try
      {
        ignorePropertyChange = true;
        preferences.GroupBy = treeList.GroupBy;
      }
      finally
      {
        ignorePropertyChange = oldIgnore;
      }
    }

    #endregion

    #region Protected Members

    protected ConfiguredTreeList TreeList
    {
      get { return treeList; }
    }

    protected ListPreferences Preferences
    {
      get { return preferences; }
    }

    /// <summary>
    /// Exposed so subclasses can apply the same suppression to their own synced properties and
    /// check it in overridden handlers.
    /// </summary>
    protected bool IgnorePropertyChange
    {
      get
      {
        return ignorePropertyChange;
      }
      set
      {
        ignorePropertyChange = value;
      }
    }

    #endregion

    #region Private Members

    private void SetInitialControlValues()
    {
      // Restore list columns
      treeList.SetColumnInfo(preferences.Columns, preferences.NumLockedColumns);

      // Restore sort info
      treeList.SetSortInfo(preferences.SortColumn, preferences.SortAscend);

      // Restore groupby
      treeList.GroupBy = preferences.GroupBy;
    }

    #endregion
  }
}
