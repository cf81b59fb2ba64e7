/*
 * Shows a logbook's equipment items in a tree list, either flat or grouped, and ordered by a
 * comparer built from the current sort column. The constructor builds the fixed columns, the
 * custom-field columns, the group-by choices and the property maps, then wires up the content
 * provider, label provider and row renderer. Assigning Logbook swaps the listeners over to the new
 * logbook and to each of its equipment items. Collection changes rebuild the rows. An item
 * property change rebuilds them only when that property affects grouping or sorting, or is in the
 * always-refresh set; otherwise it just repaints. DoRefreshRowData rebuilds RowData and, after a
 * new logbook or a grouping change, reselects the first item and expands the groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Comparer;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.UI.Controls;

namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView
{
  class EquipmentList : ConfiguredTreeList
  {
    /// <summary>
    /// String ids shared by the column definitions, the column preferences and the sort column. The
    /// comparer-based sort map relies on these matching the EquipmentComparer.Columns member names,
    /// such as "Name".
    /// </summary>
    public class ColumnIds
    {
      public const string Name = "Name";
      public const string Type = "Type";
      public const string ExpectedLife = "ExpectedLife";
      public const string LifeRemainingStatus = "LifeRemainingStatus";
      public const string TotalUse = "TotalUse";
      public const string TotalUseTime = "TotalUseTime";
      public const string TotalUseDistance = "TotalUseDistance";
      public const string LastUsed = "LastUsed";
      public const string Usage = "Usage";
      public const string LifeRemaining = "LifeRemaining";
      public const string ReplacementDate = "ReplacementDate";
      public const string DatePurchased = "DatePurchased";
      public const string PurchasePrice = "PurchasePrice";
      public const string PurchaseLocation = "PurchaseLocation";
      public const string Age = "Age";
      public const string Notes = "Notes";
      public const string InUse = "InUse";
      public const string NumActivities = "NumActivities";
    }

    #region Settings and Preferences
    /// <summary>
    /// Filled once by the static constructor and shared by every instance; it also holds a "Custom"
    /// entry that has no matching ColumnIds constant.
    /// </summary>
    private static ICollection<ListColumnPreferences> allColumnPreferences = new List<ListColumnPreferences>();
    public static ICollection<ListColumnPreferences> AllColumnPreferences { get { return allColumnPreferences; } }

    /// <summary>
    /// The six columns shown by default, picked out of allColumnPreferences in the static
    /// constructor and assigned to VisibleColumns by each instance's constructor.
    /// </summary>
    static IList<ListColumnPreferences> defaultColumnPreferences;
    public static IList<ListColumnPreferences> DefaultColumnPreferences { get { return defaultColumnPreferences; } }

    public static string DefaultSortColumn { get {return ColumnIds.Name;} }
    public static GroupedEquipmentItems.GroupBy DefaultGroupBy { get {return GroupedEquipmentItems.GroupBy.InUse;} }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Length.Units DistanceUnits
    {
      get { return distanceUnits; }
      // An unchanged value returns early; otherwise the new units go to the shared distance column
      // info and to the label provider, and RefreshColumns redraws the headings.
      set
      {
        if (distanceUnits == value) return;
        distanceUnits = value;
        totalUseDistanceColumnInfo.Units = distanceUnits;
        labelProvider.DistanceUnits = distanceUnits;
        RefreshColumns();
        Invalidate();
      }
    }
    /// <summary>
    /// Field initializers run before the constructor body, so CreateDefaultColumns builds the
    /// distance column in kilometres.
    /// </summary>
    Length.Units distanceUnits = Length.Units.Kilometer;

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ImageThumbnailSize ImageSize
    {
      get { return imageSize; }
      // The size goes to both the label provider and the renderer, and the context menu is rebuilt
      // so the photo-size check mark follows the new value. Setting this property directly does
      // not raise ImageSizeChanged.
      set 
      {
        if (imageSize == value) return;
        imageSize = value;	  
        labelProvider.ImageSize = imageSize;	  
        rowDataRenderer.ImageSize = imageSize;	  
        Invalidate();  
        RefreshContextMenu();
      }
    }
    ImageThumbnailSize imageSize = ImageThumbnailSize.Small;

    /// <summary>
    /// Raised only from a photo-size menu click, after ImageSize has already been set.
    /// </summary>
    public event EventHandler ImageSizeChanged;
    #endregion

    #region Private interface
    /// <summary>
    /// Keyed by column id; AddColumn uses Dictionary.Add, so a repeated id throws
    /// ArgumentException.
    /// </summary>
    IDictionary<string, IListColumnDefinition> defaultColumns = new Dictionary<string, IListColumnDefinition>();
    /// <summary>
    /// Rebuilt from the current logbook's custom field definitions whenever the logbook or its
    /// definitions change.
    /// </summary>
    Dictionary<string, ListColumnInfo.CustomDataFieldColumnInfo> customFieldColumns = new Dictionary<string, ListColumnInfo.CustomDataFieldColumnInfo>();

    /// <summary>
    /// Names of equipment properties whose change always rebuilds the rows; SetPropertyMaps
    /// replaces this initial list with a fixed array.
    /// </summary>
    IList<string> alwaysRefreshProperties = new List<string>();
    /// <summary>
    /// Maps a group-by name, or a sort column id, to the item properties whose change can move an
    /// item, so only those changes trigger a full row rebuild.
    /// </summary>
    IDictionary<string, IList<string>> groupPropertyMap = new Dictionary<string, IList<string>>();
    IDictionary<string, IList<string>> sortPropertyMap = new Dictionary<string, IList<string>>();

    /// <summary>
    /// Records every item that has this list's PropertyChanged handler attached, so the handlers
    /// can be detached even after an item has left the logbook.
    /// </summary>
    IList<INotifyPropertyChanged> observedEquipmentItems = new List<INotifyPropertyChanged>();

    GroupedEquipmentItemLabelProvider labelProvider;
    EquipmentItemListRowDataRenderer rowDataRenderer;

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ILogbook Logbook
    {
      get {return logbook;}
      set {SetLogbook(value);}
    }
    ILogbook logbook;
    /// <summary>
    /// Set by SetLogbook and cleared at the end of DoRefreshRowData; while set, the next refresh
    /// reselects the first item and expands the groups.
    /// </summary>
    bool logbookChanged;

    /// <summary>
    /// The same instance is stored in defaultColumns, so changing its Units retargets the column
    /// already on offer.
    /// </summary>
    ListColumnInfo.LengthUnitsColumnInfo totalUseDistanceColumnInfo;

    /// <summary>
    /// GroupBy as of the last refresh; it starts null, so the first refresh counts as a grouping
    /// change.
    /// </summary>
    string priorGroupBy;
    #endregion

    public EquipmentList()
    {
      InitializeComponent();
      CreateDefaultColumns();
      CreateCustomFieldColumns();
      SetAvailableColumns();
      AvailableGroupBy = CreateAvailableGroupBy();

      VisibleColumns = DefaultColumnPreferences;

      SetPropertyMaps();
      labelProvider = new GroupedEquipmentItemLabelProvider(this, imageSize);
      rowDataRenderer = new EquipmentItemListRowDataRenderer(this, imageSize);

      ContentProvider = new GroupedEquipmentItemContentProvider();
      LabelProvider = labelProvider;
      RowDataRenderer = rowDataRenderer;
      ShowPlusMinus = false;
    }

    /// <summary>
    /// Group-by labels come from resources, so the list is rebuilt in the new culture.
    /// </summary>
    public override void UICultureChanged(CultureInfo culture)
    {
      base.UICultureChanged(culture);
      AvailableGroupBy = CreateAvailableGroupBy();
    }

    /// <summary>
    /// Rows are rebuilt each time the control becomes visible, picking up any changes made while it
    /// was hidden.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      if (Visible) RefreshRowData();
    }

    /// <summary>
    /// Sorting is offered only for columns that EquipmentComparer accepts for the current logbook.
    /// </summary>
    protected override bool CanSortColumn(string columnId)
    {
      return EquipmentComparer.IsValidColumn(Logbook, columnId);
    }

    /// <summary>
    /// Plus/minus glyphs only make sense when rows are grouped. The label provider gets the new
    /// grouping before the base class applies it.
    /// </summary>
    protected override void SetGroupBy(string groupBy)
    {
      GroupedEquipmentItems.GroupBy val = GroupedEquipmentItems.ParseGroupBy(groupBy);
      ShowPlusMinus = val != GroupedEquipmentItems.GroupBy.None;
      labelProvider.GroupBy = val;
      base.SetGroupBy(groupBy);
    }

    protected override void DoRefreshRowData()
    {
      // With no logbook or no equipment, the rows are cleared rather than built.
      if (logbook == null || logbook.Equipment.Count == 0)
      {
        ClearRowData();
        return;
      }

      // Starts true, so if BeginUpdate throws, EndUpdate still runs; after a normal call it runs
      // only when BeginUpdate returned true.
      bool updating = true;
      try
      {
        updating = BeginUpdate();
        labelProvider.ClearAllCachedInfo();
        // A null RowData means this is the first fill, which always selects the first item.
        bool activityNotSet = RowData == null;
        GroupedEquipmentItems.GroupBy gb = GroupedEquipmentItems.ParseGroupBy(GroupBy);
        IComparer<IEquipmentItem> cp = CreateRowComparer();
        
        if (gb == GroupedEquipmentItems.GroupBy.None)
        {
          // The flat view lists only items with no PartOf, sorted by the same comparer the grouped
          // view uses.
          RowData = UngroupedItems(logbook.Equipment, cp);
        }
        else
        {
          RowData = GroupedEquipmentItems.GroupItems(logbook.Equipment, gb, cp);
        }
        EnsureVisible(Selected);

        // The selection is kept unless this is the first fill or a new logbook. For example,
        // switching from InUse to Type grouping keeps a selected item, but with nothing selected
        // the first item gets picked.
        if (activityNotSet || ((SelectedItems.Count == 0 && GroupBy != priorGroupBy) || logbookChanged ))
        {
          SelectFirstEquipmentItemRow();
        }
        // Root groups are expanded only when the grouping or the logbook changed, so groups the
        // user collapsed stay collapsed on ordinary refreshes.
        if (GroupBy != priorGroupBy || logbookChanged)
        {
          if (gb != GroupedEquipmentItems.GroupBy.None)
          {
            ExpandRootLevelRows();
          }
        }

        // Recorded last so the next refresh can tell whether the grouping or logbook changed since
        // this one.
        logbookChanged = false;
        priorGroupBy = GroupBy;
      }
      finally
      {
        if (updating) EndUpdate();
      }
    }

    /// <summary>
    /// The first row may be a group header. In that case the selection moves to the first item
    /// inside it; an empty group leaves the header selected.
    /// </summary>
    private void SelectFirstEquipmentItemRow()
    {
      SelectFirstRow();
      IList sel = SelectedItems;
      if (sel.Count == 1 && sel[0] is GroupedItem<IEquipmentItem>)
      {
        GroupedItem<IEquipmentItem> si = (GroupedItem<IEquipmentItem>)sel[0];
        if (si.AllContainedItems.Count > 0)
        {
          SelectedItems = new object[] { si.AllContainedItems[0] };
        }
      }
    }

    /// <summary>
    /// The whole menu is rebuilt on each call, which refreshes the photo-size check marks. The
    /// group-by item is skipped when the base class returns null.
    /// </summary>
    protected override void RefreshContextMenu()
    {
      this.ContextMenuStrip = new STContextMenu(VisualTheme);
      ContextMenuStrip.Items.Add(CreateCopyTextToClipboardMenuItem());
      ContextMenuStrip.Items.Add(new ToolStripSeparator());
      ContextMenuStrip.Items.Add(new ToolStripMenuItem
      (DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_PhotoSize, CommonResources.Images.Camera16, 
        CreatePhotoSizeMenuItem(ImageThumbnailSize.None), CreatePhotoSizeMenuItem(ImageThumbnailSize.Small), 
        CreatePhotoSizeMenuItem(ImageThumbnailSize.Medium), CreatePhotoSizeMenuItem(ImageThumbnailSize.Large)));
      ContextMenuStrip.Items.Add(new ToolStripSeparator());

      ToolStripMenuItem groupByMenu = CreateGroupByMenuItem();
      if (groupByMenu != null)
        ContextMenuStrip.Items.Add(groupByMenu);

      ContextMenuStrip.Items.Add(CreateListSettingsMenuItem());
    }

    /// <summary>
    /// The parameter hides the field, so the click handler sets the captured size while Checked
    /// compares it against the field's value at build time.
    /// </summary>
    private ToolStripMenuItem CreatePhotoSizeMenuItem(ImageThumbnailSize imageSize)
    {
      return new ToolStripMenuItem(imageSize.Label, null, delegate(object sender, EventArgs e)
      {
        ImageSize = imageSize;
        if (ImageSizeChanged != null)
          ImageSizeChanged(this, new EventArgs());
      })
      { Checked = imageSize == this.imageSize };
    }

    #region Logbook and EquipmentItem listeners

    private void SetLogbook(ILogbook logbook)
    {
      // The same reference is ignored. Otherwise the old logbook's listeners are removed before
      // the field is replaced, because RemoveLogbookListeners reads the field.
      if (this.logbook == logbook) return;

      logbookChanged = true;
      RemoveLogbookListeners();
      this.logbook = logbook;
      labelProvider.Logbook = Logbook;
      // Custom columns are rebuilt from the new logbook before SetAvailableColumns publishes the
      // combined set.
      CreateCustomFieldColumns();
      AddLogbookListeners();
      AddEquipmentItemListeners();

      SetAvailableColumns();
      RefreshRowData();
    }

    private IComparer<IEquipmentItem> CreateRowComparer()
    {
      // Create returns null for a column it cannot sort, and the default comparer is used instead.
      EquipmentComparer ec = EquipmentComparer.Create(Logbook, SortColumn, SortAscend);
      if (ec != null) return ec;
      
      return EquipmentComparer.Default();
    }

    /// <summary>
    /// Builds a SortedList keyed by the item itself. If the comparer reports two distinct items as
    /// equal, SortedList.Add throws ArgumentException. Components, meaning items with PartOf set,
    /// are left out. The returned Values is a view onto the sorted list.
    /// </summary>
    private IList<IEquipmentItem> UngroupedItems(IEnumerable<IEquipmentItem> items, IComparer<IEquipmentItem> comparer)
    {
      SortedList<IEquipmentItem,IEquipmentItem> sl = new SortedList<IEquipmentItem,IEquipmentItem>(comparer);
      foreach(IEquipmentItem equipmentItem in items)
      {
        if (equipmentItem.PartOf == null) sl.Add(equipmentItem, equipmentItem);
      }
      return sl.Values;
    }

    private void AddLogbookListeners()
    {
      if (logbook != null)
      {
        logbook.Equipment.CollectionChanged += OnLogbookEquipmentCollectionChanged;
        logbook.PropertyChanged += OnLogbookPropertyChanged;
      }
    }

    private void RemoveLogbookListeners()
    {
      if (logbook != null)
      {
        logbook.Equipment.CollectionChanged -= OnLogbookEquipmentCollectionChanged;
        logbook.PropertyChanged -= OnLogbookPropertyChanged;
      }
    }

    private void OnLogbookEquipmentCollectionChanged(object sender, NotifyCollectionChangedEventArgs<IEquipmentItem> e)
    {
      // Any change to the set of items re-attaches the item handlers and rebuilds the rows; other
      // actions only repaint.
      if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace || e.Action == NotifyCollectionChangedAction.Clear)
      {
        AddEquipmentItemListeners();
        RefreshRowData();
      }
      Invalidate();
   }

    private void AddEquipmentItemListeners()
    {
      // Detaching first keeps an item from ending up with the handler attached twice.
      RemoveEquipmentItemListeners();
      if (logbook == null) return;

      foreach (IEquipmentItem equipmentItem in logbook.Equipment)
      {
        equipmentItem.PropertyChanged += OnEquipmentItemDataChanged;
        observedEquipmentItems.Add(equipmentItem);
      }      
    }
    
    private void RemoveEquipmentItemListeners()
    {
      foreach (INotifyPropertyChanged notifyPropertyChanged in observedEquipmentItems)
      {
        notifyPropertyChanged.PropertyChanged -= OnEquipmentItemDataChanged;
      }
      observedEquipmentItems.Clear();
    }

    private void OnLogbookPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // The custom columns must be rebuilt on the UI thread, so a call from another thread is
      // marshalled with Invoke and waits for it to finish.
      MethodInvoker updatePropertyListColumns = null;
      switch (e.PropertyName)
      {
        case "CustomDataFieldDefinitions":
          if (InvokeRequired)
          {
            if (updatePropertyListColumns == null)
              updatePropertyListColumns = delegate()
              {
                CreateCustomFieldColumns();
                SetAvailableColumns();
              };
            Invoke(updatePropertyListColumns);
          }
          else
          {
            CreateCustomFieldColumns();
            SetAvailableColumns();
          }
          break;
      }
    }

    private void OnEquipmentItemDataChanged(object sender, PropertyChangedEventArgs e)
    {
      MethodInvoker updatePropertyListData = null;
      // Events arriving before the window handle exists are ignored, since BeginInvoke needs a
      // handle.
      if (!IsHandleCreated) return;

      // A call from another thread re-enters this method asynchronously on the UI thread with the
      // same arguments.
      if (InvokeRequired)
      {
        if (updatePropertyListData == null)
          updatePropertyListData = delegate()
          {
            OnEquipmentItemDataChanged(sender, e);
          };
        BeginInvoke(updatePropertyListData);
        return;
      }

      if (DoRefreshRowsOnPropertyChange(e.PropertyName))
      {
        RefreshRowData();
      }
      Invalidate();
    }

    /// <summary>
    /// Example: grouped by Type, sorted by Name, property "Brand". It is not in the always list,
    /// and the Type group map holds only "Type", but the Name sort map holds "Model" and "Brand",
    /// so the result is true. "Notes" under the same settings gives false and only repaints.
    /// </summary>
    private bool DoRefreshRowsOnPropertyChange(string propertyName)
    {
      if (alwaysRefreshProperties.Contains(propertyName))  return true;
      if (DoesMapContainProperty(GroupBy, groupPropertyMap, propertyName)) return true;
      return DoesMapContainProperty(SortColumn, sortPropertyMap, propertyName);
    }

    private bool DoesMapContainProperty(string key, IDictionary<string, IList<string>> map, string propertyName)
    {
      // An unknown key, such as grouping None or a custom sort column, yields false.
      return map.ContainsKey(key) && map[key].Contains(propertyName);
    }
    #endregion

    #region Private methods
    private void CreateDefaultColumns()
    {
      totalUseDistanceColumnInfo = AddDefaultColumns(defaultColumns, distanceUnits);
    }

    /// <summary>
    /// Adds the list's own columns to defaultColumns and returns the total-use distance column,
    /// whose heading carries the distance units.
    /// </summary>
    internal static ListColumnInfo.LengthUnitsColumnInfo AddDefaultColumns(IDictionary<string, IListColumnDefinition> defaultColumns, Length.Units distanceUnits)
    {
      // Built before the dictionary calls so this instance can be returned and later retargeted by
      // DistanceUnits.
      ListColumnInfo.LengthUnitsColumnInfo totalUseDistanceColumnInfo = new ListColumnInfo.LengthUnitsColumnInfo(distanceUnits, ColumnIds.TotalUseDistance, "Common_Label_TotalUse", "", 100, StringAlignment.Near);
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.Name, "Common_Label_Name", "", 200, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.Type, "Common_Label_Type", "", 140, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.ExpectedLife, "Common_Label_ExpectedLife", "", 100, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.LifeRemainingStatus, "Common_Label_Status", "", 30, StringAlignment.Center));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.TotalUse, "Common_Label_TotalUse", "", 100, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.TotalUseTime, "Common_Label_TotalUseTime", "", 100, StringAlignment.Near));
      AddColumn(defaultColumns, totalUseDistanceColumnInfo);
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.LastUsed, "Common_Label_LastUsed", "", 100, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.Usage, "Common_Label_Usage", "", 130, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.LifeRemaining, "Common_Label_LifeRemaining", "", 150, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.ReplacementDate, "Common_Label_ReplacementDate", "", 120, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.DatePurchased, "Common_Label_DatePurchased", "", 100, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.PurchasePrice, "Common_Label_PurchasePrice", "", 100, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.PurchaseLocation, "Common_Label_PurchaseLocation", "", 130, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.Age, "Common_Label_EquipmentAge", "", 120, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.Notes, "Common_Label_Notes", "", 200, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.InUse, "Common_Label_InUse", "", 50, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.NumActivities, "Common_Label_NumActivities", "", 100, StringAlignment.Center));
      return totalUseDistanceColumnInfo;
    }
    private static void AddColumn(IDictionary<string, IListColumnDefinition> columns, IListColumnDefinition column)
    {
      columns.Add(column.Id, column);
    }

    private void CreateCustomFieldColumns()
    {
      // With no application instance, the existing custom columns are kept as they are; when
      // unlicensed or with no logbook, the set is left empty.
      if (Application.Instance == null) return;
        
      customFieldColumns.Clear();
      if (!Application.Instance.IsLicensed || logbook == null) return;

      // Only definitions whose object type is IEquipmentItem become columns; a repeated column id
      // would make Add throw.
      IList<ICustomDataFieldDefinition> dataFieldDefinitions = CustomDataFieldDefinition.FieldDefinitionsForObjectType(logbook.CustomDataFieldDefinitions, typeof(IEquipmentItem));
      foreach (ICustomDataFieldDefinition equipmentItemFieldDefinition in dataFieldDefinitions)
      {
        string columnId = ListColumnInfo.CustomDataFieldColumnInfo.ColumnId(equipmentItemFieldDefinition);
        customFieldColumns.Add(columnId, new ListColumnInfo.CustomDataFieldColumnInfo(equipmentItemFieldDefinition));
      }
    }

    private void SetAvailableColumns()
    {
      // Fixed columns come first, then the custom-field columns.
      List<IListColumnDefinition> lcdefs = new List<IListColumnDefinition>();
      lcdefs.AddRange(defaultColumns.Values);
      foreach (IListColumnDefinition cdef in customFieldColumns.Values)
      {
        lcdefs.Add(cdef);
      }				
      AvailableColumns = lcdefs;
    }

    private IList<GroupByInfo> CreateAvailableGroupBy()
    {
      // Each id is the GroupBy enum name, so ParseGroupBy and the groupPropertyMap keys match it.
      IList<GroupByInfo> items = new List<GroupByInfo>();
      items.Add(new GroupByInfo(GroupedEquipmentItems.GroupBy.None.ToString(), CommonResources.Text.LabelNone, false));
      items.Add(new GroupByInfo(GroupedEquipmentItems.GroupBy.InUse.ToString(), DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_InUse, false));
      items.Add(new GroupByInfo(GroupedEquipmentItems.GroupBy.Type.ToString(), CommonResources.Text.LabelType, false));
      items.Add(new GroupByInfo(GroupedEquipmentItems.GroupBy.Brand.ToString(), DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_Brand, false));
      items.Add(new GroupByInfo(GroupedEquipmentItems.GroupBy.Usage.ToString(), DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_Usage, false));
      return items;
    }

    /// <summary>
    /// Called once from the constructor; a second call would throw on the duplicate keys passed to
    /// Dictionary.Add.
    /// </summary>
    private void SetPropertyMaps()
    {
      alwaysRefreshProperties = new string[]
      {
        "ActivitiesUsedWith", "PartOf", "ExpectedLifeKilometers", "ExpectedLifeMonths", "ExpectedLifeHours", "ExtraKilometersUsed", "DatePurchased"
      };

      groupPropertyMap.Add(GroupedEquipmentItems.GroupBy.Brand.ToString(), new string[] { "Brand" });
      groupPropertyMap.Add(GroupedEquipmentItems.GroupBy.InUse.ToString(), new string[] { "InUse" });
      groupPropertyMap.Add(GroupedEquipmentItems.GroupBy.Type.ToString(), new string[] { "Type" });
      // Usage grouping is rebuilt on an "InUse" change, as InUse grouping is.
      groupPropertyMap.Add(GroupedEquipmentItems.GroupBy.Usage.ToString(), new string[] { "InUse" });

      // Name sorting depends on both Model and Brand.
      sortPropertyMap.Add(EquipmentComparer.Columns.Name.ToString(), new string[] { "Model", "Brand" });
      sortPropertyMap.Add(EquipmentComparer.Columns.Type.ToString(), new string[] { "Type" });
      sortPropertyMap.Add(EquipmentComparer.Columns.Notes.ToString(), new string[] { "Notes" });
      sortPropertyMap.Add(EquipmentComparer.Columns.InUse.ToString(), new string[] { "InUse" });
    }
    #endregion

    private void InitializeComponent()
    {
    }

    static EquipmentList()
    {
      // Entries without a width take the ListColumnPreferences default. The "Custom" entry carries
      // width 100.
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Name, 200));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Type, 140));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.ExpectedLife));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.LifeRemainingStatus, 30));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.TotalUse));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.TotalUseTime));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.TotalUseDistance));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.LastUsed));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Usage, 130));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.LifeRemaining, 150));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.ReplacementDate, 120));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.DatePurchased));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.PurchasePrice));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.PurchaseLocation, 130));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Age, 120));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Notes, 200));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.InUse, 50));
      allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.NumActivities));
      allColumnPreferences.Add(new ListColumnPreferences("Custom", 100));	  
      defaultColumnPreferences = ListColumnPreferences.PreferencesForIds(allColumnPreferences, new string[] 
	  {ColumnIds.Name, ColumnIds.ExpectedLife, ColumnIds.LifeRemainingStatus, ColumnIds.TotalUse, ColumnIds.LastUsed, ColumnIds.Usage});

    }
  }
}
