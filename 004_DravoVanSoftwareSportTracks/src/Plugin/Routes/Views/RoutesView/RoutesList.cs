/*
 * Shows a logbook's routes in a tree list, either as one sorted flat list or grouped by location
 * or category through GroupedRoutes. The nested label provider turns each route or group row into
 * cell text, and RoutesList pushes the units, logbook and grouping into it. On each refresh the
 * rows are rebuilt from logbook.Routes with a comparer taken from the sort column. Listeners on
 * the logbook, its route collection and each route decide whether a change needs a full row
 * rebuild or only a repaint. Custom data field columns are rebuilt whenever the logbook or its
 * field definitions change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Comparer;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness.CustomData;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.Common.Visuals.Util;
using ILogbook = DravoVanSoftware.Common.Data.Fitness.ILogbook;
using ITreeListLabelProvider = DravoVanSoftware.Common.Visuals.TreeList.ILabelProvider;
using ICommonResources = DravoVanSoftware.Common.Visuals.CommonResources;

namespace DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView
{
  /// <summary>
  /// The constructor needs the column dictionaries filled before SetAvailableColumns and
  /// VisibleColumns are set. The static constructor has already built DefaultColumnPreferences
  /// before any instance exists.
  /// </summary>
  class RoutesList : ConfiguredTreeList
  {
    /// <summary>
    /// These ids key defaultColumns, the column preferences and the cases in GetText. Custom data
    /// columns use separate ids that GetText recognises by a "Custom." prefix.
    /// </summary>
    public class ColumnIds
    {
      public const string Name = "Name";
      public const string Category = "Category";
      public const string Location = "Location";
      public const string Description = "Description";
      public const string TotalDistance = "TotalDistance";
      public const string NumItems = "NumItems";
      public const string TotalTime = "TotalTime";
      public const string StartLocation = "StartLocation";
    }

    /// <summary>
    /// Overrides cell text for the distance, item count, start location and custom field columns,
    /// and for the first column of group rows. Every other cell falls back to DefaultLabelProvider.
    /// </summary>
    private class GroupedRoutesLabelProvider : DefaultLabelProvider
    {
      /// <summary>
      /// Has only a setter; RoutesList.SetGroupBy writes it so GetText knows whether GroupedRoutes
      /// rows are group headers.
      /// </summary>
      private GroupedRoutes.GroupBy groupBy;
      private ILogbook logbook;
      private GPSLocation.Units gpsLocationUnits;
      /// <summary>
      /// Starts at Mile to match RoutesList.distanceUnits, and the DistanceUnits setter of the list
      /// keeps the two equal.
      /// </summary>
      private Length.Units distanceUnits = Length.Units.Mile;

      public GroupedRoutesLabelProvider(TreeList tree)
      {
      }

      public ILogbook Logbook
      {
        get { return logbook; }
        set { logbook = value; }
      }

      public GroupedRoutes.GroupBy GroupBy
      {
        set { groupBy = value; }
      }

      public Length.Units DistanceUnits
      {
        get { return distanceUnits; }
        set { distanceUnits = value; }
      }

      public GPSLocation.Units GPSLocationUnits
      {
        get { return gpsLocationUnits; }
        set { gpsLocationUnits = value; }
      }

      public override string GetText(object element, Column column)
      {
        // If this is a collapsed group, we only display values for the grouping column.
        if ((groupBy != GroupedRoutes.GroupBy.None) && (element is GroupedRoutes))
        {
          // The index is the column's position in its parent's Columns. A group's name therefore
          // goes in whichever column comes first, whatever that column's id is.
          int index = column.Parent.Columns.IndexOf(column);
          if (index == 0)
          {
            string text = ((GroupedRoutes)element).GroupName;
            // A blank or whitespace-only group name, such as routes with no category, is shown as
            // the common "none" label instead of an empty cell.
            if (text.Trim().Length == 0)
            {
              text = ICommonResources.Text.LabelNoneParens;
            }
            return text;
          }
        }

        // Group rows in columns other than the first reach this point too, so each case below
        // checks whether the element is a route or a group.
        if (column.Id == ColumnIds.TotalDistance)
        {
          if (element is IRoute)
          {
            return DistanceText(((IRoute)element).TotalDistanceMeters, distanceUnits);
          }
          if (element is GroupedRoutes)
          {
            return DistanceText(((GroupedRoutes)element).TotalDistanceMeters, distanceUnits);
          }
        }
        else if (column.Id == ColumnIds.NumItems)
        {
          // A single route has no item count, so the cell is blank; group rows fall through to the
          // base provider.
          if (element is IRoute)
          {
            return "";
          }
        }
        else if (column.Id == ColumnIds.StartLocation)
        {
          if (element is IRoute)
          {
            return TextUtils.ToString(GPSUtils.StartLocation((IRoute)element), gpsLocationUnits);
          }
          // Groups have no single start point, so this column is blank for anything that is not a
          // route.
          return "";
        }
        else
        {
          // A column id of "Custom.abc" splits into ["Custom", "abc"], and "abc" is passed on as
          // the field id. An id with more than one dot does not match and falls back to the base
          // provider.
          string[] ids = column.Id.Split(".".ToCharArray());
          if ((ids.Length == 2) && (ids[0] == "Custom"))
          {
            return CustomDataFieldText(element, ids[1], false);
          }
        }
        return base.GetText(element, column);
      }

      /// <summary>
      /// Converts stored meters into the display units first, then formats the value in those
      /// units. For example, 1609.344 m with Mile gives 1 before formatting.
      /// </summary>
      private String DistanceText(double meters, Length.Units units)
      {
        return Length.ToString(Length.Convert(meters, Length.Units.Meter, units), units);
      }

      /// <summary>
      /// GetText always passes false for clipboardFormat, so the handler's display form is used
      /// here.
      /// </summary>
      private String CustomDataFieldText(object element, string fieldId, bool clipboardFormat)
      {
        // The definition is looked up in the current logbook. With no logbook or an unknown id it
        // is null, and the cell is left empty.
        ICustomDataFieldDefinition fieldDefinition = CustomDataFieldDefinition.FieldDefinitionForId(logbook, fieldId);
        if (fieldDefinition == null)
        {
          return "";
        }
        CustomDataTypeUI.IUIHandler handler = CustomDataTypeUI.Instance.GetUIHandler(fieldDefinition.DataType);

        if (element is IRoute)
        {
          if (handler == null)
          {
            return "";
          }
          return handler.ListItemText(fieldDefinition, (IRoute)element, clipboardFormat);
        }
        else if (element is GroupedRoutes)
        {
          GroupedRoutes item = (GroupedRoutes)element;

          // Each contained route is passed as its own custom data value collection, so the handler
          // can combine all of them into one group summary.
          List<ICustomDataValueCollection> values = new List<ICustomDataValueCollection>();
          foreach (IRoute r in item.AllContainedItems)
          {
            values.Add(r);
          }

          if (handler == null)
          {
            return "";
          }
          return handler.ListGroupText(fieldDefinition, values, clipboardFormat);
        }

        return "";
      }
    }

    /// <summary>
    /// This is the only label provider instance. The DistanceUnits, GPSLocationUnits, Logbook and
    /// SetGroupBy members all write their state into it.
    /// </summary>
    private GroupedRoutesLabelProvider labelProvider;
    private ILogbook logbook;
    /// <summary>
    /// Set by SetLogbook and cleared at the end of the next DoRefreshRowData, so the first refresh
    /// after a logbook switch selects the first route.
    /// </summary>
    private bool logbookChanged;
    /// <summary>
    /// The distance column definition, kept so the DistanceUnits setter can change the units shown
    /// in its heading.
    /// </summary>
    private ListColumnInfo.LengthUnitsColumnInfo totalUseDistanceColumnInfo;
    /// <summary>
    /// The GroupBy string at the last refresh, compared against the current one to detect a
    /// grouping change.
    /// </summary>
    private string priorGroupBy;

    private static ICollection<ListColumnPreferences> allColumnPreferences;
    private static IList<ListColumnPreferences> defaultColumnPreferences;

    private Length.Units distanceUnits = Length.Units.Mile;

    /// <summary>
    /// Maps a group-by name to the route property names that can move a route into another group.
    /// sortPropertyMap does the same for sort columns and sort order.
    /// </summary>
    private IDictionary<string, IList<string>> groupPropertyMap = new Dictionary<string, IList<string>>();
    private IDictionary<string, IList<string>> sortPropertyMap = new Dictionary<string, IList<string>>();

    /// <summary>
    /// Keyed by column id. AddColumn uses Add, so two definitions with the same id throw.
    /// </summary>
    private IDictionary<string, IListColumnDefinition> defaultColumns = new Dictionary<string, IListColumnDefinition>();
    private Dictionary<string, ListColumnInfo.CustomDataFieldColumnInfo> customFieldColumns = new Dictionary<string, ListColumnInfo.CustomDataFieldColumnInfo>();
    /// <summary>
    /// The routes whose PropertyChanged this list has subscribed to. It lets RemoveRouteListeners
    /// unsubscribe even from routes that are no longer in the logbook.
    /// </summary>
    private IList<INotifyPropertyChanged> observedRoutes = new List<INotifyPropertyChanged>();

    public RoutesList()
    {
      InitializeComponent();

      CreateDefaultColumns();
      // No logbook is set yet, so this only clears customFieldColumns; SetLogbook rebuilds it
      // later.
      CreateCustomFieldColumns();

      SetAvailableColumns();

      AvailableGroupBy = CreateAvailableGroupBy();

      VisibleColumns = DefaultColumnPreferences;

      SetPropertyMaps();

      labelProvider = new GroupedRoutesLabelProvider(this);
      ContentProvider = new DravoVanSoftware.SportTracks.UI.Content.GroupedItemContentProvider<IRoute>();
      LabelProvider = labelProvider;
      // The default grouping is None, so there are no groups to expand.
      ShowPlusMinus = false;
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Length.Units DistanceUnits
    {
      get
      {
        return distanceUnits;
      }
      // Updates the column heading units and the cell formatter together. RefreshColumns redraws
      // the headings and Invalidate repaints the cells; setting the same value does nothing.
      set
      {
        if (distanceUnits != value)
        {
          distanceUnits = value;
          totalUseDistanceColumnInfo.Units = distanceUnits;
          labelProvider.DistanceUnits = distanceUnits;
          RefreshColumns();
          Invalidate();
        }
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public GPSLocation.Units GPSLocationUnits
    {
      get { return labelProvider.GPSLocationUnits; }
      // Only cell text depends on these units, so a repaint is enough and no column refresh is
      // needed.
      set
      {
        if (labelProvider.GPSLocationUnits != value)
        {
          labelProvider.GPSLocationUnits = value;
          Invalidate();
        }
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ILogbook Logbook
    {
      get { return logbook; }
      set { SetLogbook(value); }
    }

    public override void UICultureChanged(System.Globalization.CultureInfo culture)
    {
      base.UICultureChanged(culture);
      // Since the group by combo contents are culture dependent, they need to be updated.
      AvailableGroupBy = CreateAvailableGroupBy();
    }

    public static ICollection<ListColumnPreferences> AllColumnPreferences
    {
      get { return allColumnPreferences; }
    }

    public static IList<ListColumnPreferences> DefaultColumnPreferences
    {
      get { return defaultColumnPreferences; }
    }

    public static string DefaultSortColumn
    {
      get { return RoutesList.ColumnIds.Name; }
    }

    public static GroupedRoutes.GroupBy DefaultGroupBy
    {
      get { return GroupedRoutes.GroupBy.None; }
    }

    /// <summary>
    /// Flattens a selection into routes: routes selected directly come first, then every route in
    /// each selected group. For example, {route A, group holding B and C} gives [A, B, C]. No
    /// duplicate removal is done.
    /// </summary>
    public static IList<IRoute> SelectedRoutes(ICollection selectedItems)
    {
      List<IRoute> items = new List<IRoute>();
      items.AddRange(Common.Visuals.Util.CollectionUtils.GetItemsOfType<IRoute>(new ArrayList(selectedItems)));

      foreach (GroupedRoutes groupedRoutes in Common.Visuals.Util.CollectionUtils.GetItemsOfType<GroupedRoutes>(new ArrayList(selectedItems)))
      {
        items.AddRange(groupedRoutes.AllContainedItems);
      }
      return items;
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      // The rows are rebuilt each time the list becomes visible, so changes made while it was
      // hidden show up.
      if (Visible)
      {
        RefreshRowData();
      }
    }

    protected override bool CanSortColumn(string columnId)
    {
      // Validity depends on the logbook, since custom field columns exist only through its
      // definitions.
      return (RouteComparer.IsValidColumn(Logbook, columnId));
    }

    protected override void SetGroupBy(string groupBy)
    {
      // The plus/minus buttons are shown only when there are groups to expand. The label provider
      // is updated before the base call so group header text uses the new grouping.
      GroupedRoutes.GroupBy group = GroupedRoutes.ParseGroupBy(groupBy);
      ShowPlusMinus = group != GroupedRoutes.GroupBy.None;
      labelProvider.GroupBy = group;
      base.SetGroupBy(groupBy);
    }

    protected override void DoRefreshRowData()
    {
      // A missing or empty logbook clears the rows, so none of the state below is updated on this
      // path.
      if ((logbook == null) || (logbook.Routes.Count == 0))
      {
        ClearRowData();
        return;
      }

      bool didUpdate = true;
      try
      {
        // EndUpdate runs only if BeginUpdate reported that it started an update. It is placed in
        // finally so that an exception still ends the update.
        didUpdate = BeginUpdate();

        // True only when no rows have ever been set, or they have been cleared.
        bool firstRefresh = RowData == null;
        GroupedRoutes.GroupBy group = GroupedRoutes.ParseGroupBy(GroupBy);
        IComparer<IRoute> comparer = CreateRowComparer();
        if (group == GroupedRoutes.GroupBy.None)
        {
          RowData = UngroupedItems(logbook.Routes, comparer);
        }
        else
        {
          RowData = GroupedRoutes.GroupItems(logbook.Routes, group, comparer);
        }
        EnsureVisible(Selected);

        // A new selection is forced on the first fill, after a logbook switch, or when the
        // grouping changed and nothing is selected. Otherwise the user's selection is kept.
        if (firstRefresh ||
            (SelectedItems.Count == 0 && GroupBy != priorGroupBy) ||
            logbookChanged)
        {
          SelectFirstRouteRow();
        }

        // Both values are recorded only after a successful rebuild, so the next refresh compares
        // against this one.
        logbookChanged = false;
        priorGroupBy = GroupBy;
      }
      finally
      {
        if (didUpdate)
        {
          EndUpdate();
        }
      }
    }

    protected override void RefreshContextMenu()
    {
      // A new menu is built on each call, using the current visual theme. The group-by item is
      // added only when the base class provides one.
      ContextMenuStrip = new STContextMenu(VisualTheme);
      ContextMenuStrip.Items.Add(CreateCopyTextToClipboardMenuItem());
      ContextMenuStrip.Items.Add(new ToolStripSeparator());
      ToolStripMenuItem groupBy = CreateGroupByMenuItem();
      if (groupBy != null)
      {
        ContextMenuStrip.Items.Add(groupBy);
      }
      ContextMenuStrip.Items.Add(CreateListSettingsMenuItem());
    }

    /// <summary>
    /// If the first row is a group header, the selection moves to that group's first contained
    /// route. For example, first row "Trails" holding [R1, R2] leaves R1 selected. An empty group
    /// stays selected.
    /// </summary>
    private void SelectFirstRouteRow()
    {
      SelectFirstRow();

      IList selected = SelectedItems;
      if ((selected.Count == 1) && (selected[0] is GroupedItem<IRoute>))
      {
        GroupedItem<IRoute> group = (GroupedItem<IRoute>)selected[0];
        if (group.AllContainedItems.Count > 0)
        {
          SelectedItems = new List<Object>(new Object[] { group.AllContainedItems[0] });
        }
      }
    }

    private void SetLogbook(ILogbook logbook)
    {
      // Setting the same logbook again returns early, so listeners are not attached twice and no
      // refresh happens.
      if (this.logbook == logbook)
      {
        return;
      }

      logbookChanged = true;
      // This must run before the field is reassigned, because it unsubscribes from whichever
      // logbook is stored in the field.
      RemoveLogbookListeners();

      this.logbook = logbook;
      labelProvider.Logbook = logbook;

      // The custom columns are rebuilt from the new logbook's definitions before
      // SetAvailableColumns publishes them.
      CreateCustomFieldColumns();

      AddLogbookListeners();
      AddRouteListeners();

      SetAvailableColumns();

      RefreshRowData();
    }

    private IComparer<IRoute> CreateRowComparer()
    {
      // Falls back to the default route order when no comparer can be made for the current sort
      // column.
      RouteComparer comparer = RouteComparer.Create(Logbook, SortColumn, SortAscend);
      if (comparer != null)
      {
        return comparer;
      }
      return RouteComparer.Default();
    }

    private IList<IRoute> UngroupedItems(IEnumerable<IRoute> routes, IComparer<IRoute> comparer)
    {
      // Each route is its own key, so the comparer must rank distinct routes as unequal;
      // SortedList.Add throws when a key compares equal to one already present. The Values list it
      // returns is in comparer order.
      SortedList<IRoute, IRoute> sorted = new SortedList<IRoute, IRoute>(comparer);
      foreach (IRoute r in routes)
      {
        sorted.Add(r, r);
      }
      return sorted.Values;
    }

    // Change Listener methods

    private void AddLogbookListeners()
    {
      // The logbook and its Routes collection are cast to the notification interfaces, so both
      // must implement them.
      if (logbook != null)
      {
        ((INotifyCollectionChanged<IRoute>)(logbook.Routes)).CollectionChanged += new NotifyCollectionChangedEventHandler<IRoute>(OnLogbookRoutesCollectionChanged);
        ((INotifyPropertyChanged)logbook).PropertyChanged += new PropertyChangedEventHandler(OnLogbookPropertyChanged);
      }
    }

    /// <summary>
    /// Unsubscribing with a new delegate works because delegates compare equal when their target
    /// and method are the same.
    /// </summary>
    private void RemoveLogbookListeners()
    {
      if (logbook != null)
      {
        ((INotifyCollectionChanged<IRoute>)(logbook.Routes)).CollectionChanged -= new NotifyCollectionChangedEventHandler<IRoute>(OnLogbookRoutesCollectionChanged);
        ((INotifyPropertyChanged)logbook).PropertyChanged -= new PropertyChangedEventHandler(OnLogbookPropertyChanged);
      }
    }

    private void OnLogbookPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only a change to the field definitions is handled here. It rebuilds the custom columns on
      // the UI thread, using the synchronous Invoke when called from another thread.
      if (e.PropertyName == "CustomDataFieldDefinitions")
      {
        if (InvokeRequired)
        {
          MethodInvoker del = (MethodInvoker)
            delegate
            {
              CreateCustomFieldColumns();
              SetAvailableColumns();
            };
          Invoke(del);
        }
        else
        {
          CreateCustomFieldColumns();
          SetAvailableColumns();
        }
      }
    }

    private void OnLogbookRoutesCollectionChanged(object sender, NotifyCollectionChangedEventArgs<IRoute> e)
    {
      // Only these actions change which routes exist. Any other action only repaints.
      if ((e.Action == NotifyCollectionChangedAction.Add) ||
          (e.Action == NotifyCollectionChangedAction.Remove) ||
          (e.Action == NotifyCollectionChangedAction.Replace) ||
          (e.Action == NotifyCollectionChangedAction.Reset))
      {
        // Adds, removes, replaces and resets change which routes exist, so route subscriptions are rebuilt
        // before the rows are.
        AddRouteListeners();
        RefreshRowData();
      }
      Invalidate();
    }

    private void AddRouteListeners()
    {
      // Starting from a full unsubscribe means repeated calls never subscribe a route twice, and
      // routes that were removed stop being watched.
      RemoveRouteListeners();
      if (logbook == null)
      {
        return;
      }

      foreach (IRoute route in logbook.Routes)
      {
        ((INotifyPropertyChanged)route).PropertyChanged += new PropertyChangedEventHandler(OnRoutePropertyChanged);
        observedRoutes.Add((INotifyPropertyChanged)route);
      }
    }

    private void RemoveRouteListeners()
    {
      foreach (INotifyPropertyChanged route in observedRoutes)
      {
        route.PropertyChanged -= new PropertyChangedEventHandler(OnRoutePropertyChanged);
      }
      observedRoutes.Clear();
    }

    private void OnRoutePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Without a window handle, Invoke and BeginInvoke cannot be used, so changes arriving before
      // the control is created are ignored.
      if (!IsHandleCreated)
      {
        return;
      }
      if (InvokeRequired)
      {
        MethodInvoker del = (MethodInvoker)
          delegate
          {
            OnRoutePropertyChanged(sender, e);
          };
        // The same handler is queued on the UI thread with BeginInvoke, without waiting. It runs
        // there with the same arguments.
        BeginInvoke(del);
        return;
      }

      // A full rebuild happens only when the changed property can move a route between groups or
      // change its sort position. Any other change only needs a repaint.
      if (DoRefreshRowsOnPropertyChange(e.PropertyName))
      {
        RefreshRowData();
      }
      Invalidate();
    }

    private bool DoRefreshRowsOnPropertyChange(string propertyName)
    {
      if (DoesMapContainProperty(GroupBy, groupPropertyMap, propertyName))
      {
        return true;
      }
      if (DoesMapContainProperty(SortColumn, sortPropertyMap, propertyName))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// For example, key "CategoryList" with property "Category" is true. A key with no entry, such
    /// as the "None" grouping, is false.
    /// </summary>
    private bool DoesMapContainProperty(string key, IDictionary<string, IList<string>> map, string propertyName)
    {
      return (map.ContainsKey(key) && map[key].Contains(propertyName));
    }

    // Method for Columns and Column Customization.

    private void CreateDefaultColumns()
    {
      totalUseDistanceColumnInfo = AddDefaultColumns(defaultColumns, distanceUnits);
    }

    /// <summary>
    /// Adds the list's own columns to defaultColumns and returns the distance column, whose
    /// heading carries the distance units.
    /// </summary>
    internal static ListColumnInfo.LengthUnitsColumnInfo AddDefaultColumns(IDictionary<string, IListColumnDefinition> defaultColumns, Length.Units distanceUnits)
    {
      // The distance column is created first so it can be returned, but it is added fourth, after
      // Category.
      ListColumnInfo.LengthUnitsColumnInfo totalUseDistanceColumnInfo = new ListColumnInfo.LengthUnitsColumnInfo(distanceUnits,
        ColumnIds.TotalDistance,
        "Common_Label_Distance", "",
        90, StringAlignment.Far);

      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.Name,
        "Common_Label_Name", "", 200, StringAlignment.Near));

      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.Location,
        "Common_Label_Location", "", 200, StringAlignment.Near));

      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.Category,
        "Common_Label_Category", "", 200, StringAlignment.Near));

      AddColumn(defaultColumns, totalUseDistanceColumnInfo);

      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.NumItems,
        "UI_Views_Routes_treeRoutesList_Column_NumRoutes_Text", "", 90, StringAlignment.Center));

      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.Description,
        "Common_Label_Description", "", 200, StringAlignment.Near));

      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.TotalTime,
        "Common_Label_Time", "", 60, StringAlignment.Near));

      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.StartLocation,
        "Common_Label_Start", "", 120, StringAlignment.Near));
      return totalUseDistanceColumnInfo;
    }

    private static void AddColumn(IDictionary<string, IListColumnDefinition> columns, IListColumnDefinition column) {
      columns.Add(column.Id, column);
    }

    /// <summary>
    /// Application.Instance is null only at design time, when no logbook or custom fields exist.
    /// </summary>
    private void CreateCustomFieldColumns()
    {
      if (Application.Instance == null)
      {
        // Design time
        return;
      }

      // The dictionary is cleared before the license and logbook checks. Without a license or a
      // logbook, no custom columns remain.
      customFieldColumns.Clear();

      if (!Application.Instance.IsLicensed || (logbook == null))
      {
        return;
      }

      IList<ICustomDataFieldDefinition> defs = CustomDataFieldDefinition.FieldDefinitionsForObjectType(logbook.CustomDataFieldDefinitions, typeof(IRoute));
      foreach (ICustomDataFieldDefinition def in defs)
      {
        // Two definitions that give the same column id would make Add throw.
        string id = ListColumnInfo.CustomDataFieldColumnInfo.ColumnId(def);
        customFieldColumns.Add(id, new ListColumnInfo.CustomDataFieldColumnInfo(def));
      }
    }

    /// <summary>
    /// The defaults are listed first and the custom field columns after them. The result replaces
    /// AvailableColumns as a whole.
    /// </summary>
    private void SetAvailableColumns()
    {
      List<IListColumnDefinition> items = new List<IListColumnDefinition>();
      items.AddRange(defaultColumns.Values);
      foreach (IListColumnDefinition info in customFieldColumns.Values)
      {
        items.Add(info);
      }
      AvailableColumns = items;
    }

    /// <summary>
    /// The keys are the GroupBy enum names, which ParseGroupBy reads back. The labels come from
    /// resources, which is why UICultureChanged rebuilds this list.
    /// </summary>
    private IList<GroupByInfo> CreateAvailableGroupBy()
    {
      IList<GroupByInfo> items = new List<GroupByInfo>();
      items.Add(new GroupByInfo(GroupedRoutes.GroupBy.None.ToString(), ICommonResources.Text.LabelNone, false));
      items.Add(new GroupByInfo(GroupedRoutes.GroupBy.LocationHierarchy.ToString(), ICommonResources.Text.LabelLocation, false));
      items.Add(new GroupByInfo(GroupedRoutes.GroupBy.LocationList.ToString(), ICommonResources.Text.LabelLocation + " (" + ICommonResources.Text.LabelList + ")", false));
      items.Add(new GroupByInfo(GroupedRoutes.GroupBy.CategoryHierarchy.ToString(), ICommonResources.Text.LabelCategory, false));
      items.Add(new GroupByInfo(GroupedRoutes.GroupBy.CategoryList.ToString(), ICommonResources.Text.LabelCategory + " (" + ICommonResources.Text.LabelList + ")", false));
      return items;
    }

    /// <summary>
    /// Keys must match the GroupBy and SortColumn strings exactly, or DoRefreshRowsOnPropertyChange
    /// never finds them. Add throws on a repeated key, so this method runs only once, from the
    /// constructor.
    /// </summary>
    private void SetPropertyMaps()
    {
      // GroupBy
      groupPropertyMap.Add(GroupedRoutes.GroupBy.LocationList.ToString(),
        new string[] { "Location" });
      groupPropertyMap.Add(GroupedRoutes.GroupBy.LocationHierarchy.ToString(),
        new string[] { "Location" });
      groupPropertyMap.Add(GroupedRoutes.GroupBy.CategoryList.ToString(),
        new string[] { "Category" });
      groupPropertyMap.Add(GroupedRoutes.GroupBy.CategoryHierarchy.ToString(), 
        new string[] { "Category" });

      // Sort by property
      sortPropertyMap.Add(RouteComparer.Columns.Name.ToString(), 
        new string[] { "Name" });

      sortPropertyMap.Add(RouteComparer.Columns.Category.ToString(),
        new string[] { "Category" });

      sortPropertyMap.Add(RouteComparer.Columns.Location.ToString(),
        new string[] { "Location" });

      sortPropertyMap.Add(RouteComparer.Columns.Description.ToString(),
        new string[] { "Description" });

      // The distance depends on both the GPS track and the stored total, so a change to either one
      // re-sorts the rows.
      sortPropertyMap.Add(RouteComparer.Columns.TotalDistance.ToString(),
        new string[] { "GPSRoute", "TotalDistanceMeters" });

      sortPropertyMap.Add(RouteComparer.Columns.TotalTime.ToString(),
        new string[] { "GPSRoute" });
    }

    private void InitializeComponent()
    {
    }

    /// <summary>
    /// These widths match the default column definitions, and the single "Custom" entry gives
    /// custom field columns a width of 100. The default visible set leaves out NumItems and
    /// StartLocation.
    /// </summary>
    static RoutesList()
    {
      allColumnPreferences = new List<ListColumnPreferences>();
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Name, 200));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Location, 200));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Category, 200));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.TotalDistance, 90));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.NumItems, 90));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Description, 200));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.TotalTime, 60));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.StartLocation, 120));
      allColumnPreferences.Add(new ListColumnPreferences("Custom", 100));

      defaultColumnPreferences = ListColumnPreferences.PreferencesForIds(allColumnPreferences, new string[] {
        ColumnIds.Name, ColumnIds.Location, ColumnIds.Category,
        ColumnIds.TotalDistance, ColumnIds.Description, ColumnIds.TotalTime });
    }
  }
}
