/*
 * Wraps a replaceable selection provider behind a stable object that forwards reads, writes and
 * change notifications to whichever inner provider is current, in an untyped and a generic form.
 * It also defines list column descriptions: ListColumnInfo holds an id, label, group, width and
 * alignment, and its nested subclasses build labels from unit names, logbook zone categories or
 * custom data fields. NewColumns rebuilds a column preference list from a chosen sequence of ids,
 * keeping existing preferences and creating defaults for new ones. Column labels are looked up in
 * the resource manager each time they are read, not cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data.Preferences;

namespace DravoVanSoftware.SportTracks.UI
{
  /// <summary>
  /// Proxy class for selection providers to allow easy swapping of the actual
  /// provider.  Instances of this class are expected to be the selection provider
  /// for SidebarHandlers and Task Choosers, which will provide a stable object.
  /// </summary>
  internal class SelectionProviderProxy : ISelectionProvider
  {
    /// <summary>
    /// Current inner provider; may be null, in which case reads return an empty list and writes are
    /// dropped.
    /// </summary>
    private ISelectionProvider selectionProvider;

    public SelectionProviderProxy()
      : this(null)
    {
    }

    public SelectionProviderProxy(ISelectionProvider selectionProvider)
    {
      SelectionProvider = selectionProvider;
    }

    public ISelectionProvider SelectionProvider
    {
      get { return selectionProvider; }
      set
      {
        // The selection is read before the swap so it can be compared afterwards; the comparison
        // is by list reference, not by contents, and with no provider each read yields a fresh
        // empty list.
        IList oldSelectedItems = SelectedItems;

        // Detaching from the old provider first stops its later changes from being re-raised
        // through this proxy; removing a newly created delegate works because delegates with the
        // same target and method compare equal.
        if (selectionProvider != null)
          selectionProvider.SelectedItemsChanged -= new EventHandler(OnProviderSelectionItemsChanged);

        selectionProvider = value;

        if (selectionProvider != null)
          selectionProvider.SelectedItemsChanged += new EventHandler(OnProviderSelectionItemsChanged);

        IList newSelectedItems = SelectedItems;
        // When called from the constructor no handler can be attached yet, so no event is raised
        // then; after a swap the event's sender is the proxy itself.
        if (oldSelectedItems != newSelectedItems && SelectedItemsChanged != null)
          SelectedItemsChanged(this, new EventArgs());
      }
    }

    #region ISelectionProvider Members

    public IList SelectedItems
    {
      get
      {
        // A new empty ArrayList is returned on each call while no provider is set, so callers can
        // enumerate without a null check.
        if (selectionProvider != null)
          return selectionProvider.SelectedItems;
        else
          return new ArrayList();
      }
      set
      {
        if (selectionProvider != null) 
          selectionProvider.SelectedItems = value;
      }
    }

    public event EventHandler SelectedItemsChanged;

    #endregion

    /// <summary>
    /// Re-raises the inner provider's event with the inner provider as sender, unlike the swap
    /// path, which passes the proxy.
    /// </summary>
    private void OnProviderSelectionItemsChanged(object sender, EventArgs e)
    {
      if (SelectedItemsChanged != null)
        SelectedItemsChanged(sender, e);
    }
  }

  /// <summary>
  /// Typed counterpart of the class above with identical swap and forwarding rules; with no
  /// provider it returns a new empty List&lt;ItemType&gt;.
  /// </summary>
  internal class SelectionProviderProxy<ItemType> : ISelectionProvider<ItemType>
  {
    private ISelectionProvider<ItemType> selectionProvider;

    public SelectionProviderProxy()
      : this(null)
    {
    }

    public SelectionProviderProxy(ISelectionProvider<ItemType> selectionProvider)
    {
      SelectionProvider = selectionProvider;
    }

    public ISelectionProvider<ItemType> SelectionProvider
    {
      get { return selectionProvider; }
      set
      {
        IList<ItemType> oldSelectedItems = SelectedItems;

        if (selectionProvider != null)
          selectionProvider.SelectedItemsChanged -= new EventHandler(OnProviderSelectionItemsChanged);

        selectionProvider = value;

        if (selectionProvider != null)
          selectionProvider.SelectedItemsChanged += new EventHandler(OnProviderSelectionItemsChanged);

        IList<ItemType> newSelectedItems = SelectedItems;
        if (oldSelectedItems != newSelectedItems && SelectedItemsChanged != null)
          SelectedItemsChanged(this, new EventArgs());
      }
    }

    #region ISelectionProvider Members

    public IList<ItemType> SelectedItems
    {
      get
      {
        if (selectionProvider != null)
          return selectionProvider.SelectedItems;
        else
          return new List<ItemType>();
      }
      set
      {
        if (selectionProvider != null)
          selectionProvider.SelectedItems = value;
      }
    }

    public event EventHandler SelectedItemsChanged;

    #endregion

    private void OnProviderSelectionItemsChanged(object sender, EventArgs e)
    {
      if (SelectedItemsChanged != null)
        SelectedItemsChanged(sender, e);
    }
  }
  
  /// <summary>
  /// When bResourceIds is set, text and groupName are resource keys resolved through the resource
  /// manager on every read, not display strings.
  /// </summary>
  internal class ListColumnInfo : IListColumnDefinition
  {
    protected readonly string id;
    protected readonly string text;
    protected readonly string groupName;
    protected readonly int width;
    protected readonly StringAlignment align;
    protected bool bResourceIds;

    public ListColumnInfo(string id, string text, string groupName, int width, StringAlignment align)
    {
      this.id = id;
      this.text = text;
      this.groupName = groupName;
      this.width = width;
      this.align = align;
      this.bResourceIds = false;
    }

    /// <summary>
    /// Passes the resource ids as text and group, then flags them so Text and GroupName resolve
    /// them as keys.
    /// </summary>
    public static ListColumnInfo TextFromResource(string id, string textResourceId, string groupResourceId, int width, StringAlignment align)
    {
      ListColumnInfo info = new ListColumnInfo(id, textResourceId, groupResourceId, width, align);
      info.bResourceIds = true;
      return info;
    }

    /// <summary>
    /// Uses the column's own id as the columnId argument, which only matters for subclasses that
    /// read it.
    /// </summary>
    public override string ToString()
    {
      return Text(id);
    }

    #region IListColumnDefinition Members

    public string Id
    {
      get { return id; }
    }

    /// <summary>
    /// The base ignores columnId; the zone subclasses parse it to pick a category or zone label.
    /// </summary>
    public virtual string Text(string columnId)
    {
      if (bResourceIds)
        return Properties.Resources.ResourceManager.GetString(text);

      return text;
    }

    public virtual string GroupName
    {
      get
      {
        if (bResourceIds)
          return Properties.Resources.ResourceManager.GetString(groupName);

        return groupName;
      }
    }

    public int Width
    {
      get { return width; }
    }

    public StringAlignment Align
    {
      get { return align; }
    }
    #endregion

    /// <summary>
    /// For each id in newIds, in order, an existing preference with that id is kept as the same
    /// object (keeping its width); otherwise a new one is made from the first definition with that
    /// id and its default width. Ids found in neither list are dropped, and a repeated id yields
    /// repeated entries. Example: current [A width 120], newIds [B, A, X], definitions A width 80
    /// and B width 60 gives [B 60, A 120].
    /// </summary>
    public static IList<ListColumnPreferences> NewColumns(
        IList<ListColumnPreferences> current, IList<string> newIds, 
        ICollection<IListColumnDefinition> allItems)
    {
      IList<ListColumnPreferences> newColumns = new List<ListColumnPreferences>();
      foreach (string id in newIds)
      {
        bool found = false;
        foreach (ListColumnPreferences column in current)
          if (column.Id.Equals(id))
          {
            newColumns.Add(column);
            found = true;
            break;
          }
        if (found) continue;

        // Not found, fill in default values by using Column Provider as description
        foreach (IListColumnDefinition col in allItems)
        {
          if (col.Id.Equals(id))
          {
            newColumns.Add(new ListColumnPreferences(id, col.Width));
            break;
          }
        }
      }
      return newColumns;
    }

    public class LengthUnitsColumnInfo : ListColumnInfo
    {
      Length.Units units;
      public LengthUnitsColumnInfo(Length.Units units, string id, string text, string groupName, int width, StringAlignment align)
        : base(id, text, groupName, width, align)
      {
        this.units = units;
      }

      public Length.Units Units { get { return units; } set { units = value; } }
      public override string Text(string columnId)
      {
        // Always treats text as a resource key, whatever bResourceIds says, and appends the unit
        // label in parentheses.
        return Properties.Resources.ResourceManager.GetString(text) + " (" + Length.Label(units) + ")";
      }
    }

    public class EnergyUnitsColumnInfo : ListColumnInfo
    {
      Energy.Units units;
      /// <summary>
      /// Optional full label resource per unit, used in place of the default text-plus-unit label.
      /// </summary>
      IDictionary<Energy.Units, string> textResourceIdByUnit = new Dictionary<Energy.Units, string>();
      public EnergyUnitsColumnInfo(Energy.Units units, string id, string text, string groupName, int width, StringAlignment align)
        : base(id, text, groupName, width, align)
      {
        this.units = units;
      }
      public Energy.Units Units { get { return units; } set { units = value; } }
      /// <summary>
      /// Additional text resources may be registered, with a label to show
      /// when a specific unit is selected.  For example, to show calories[FatPercent]
      /// you can register a textResourceId for units = Calories.
      /// </summary>
      public void SetTextResourceId(Energy.Units unitType, string resourceId)
      {
        // Setting an already registered unit replaces its resource id.
        if (textResourceIdByUnit.ContainsKey(unitType))
          textResourceIdByUnit.Remove(unitType);

        textResourceIdByUnit[unitType] = resourceId;
      }

      public override string Text(string columnId)
      {
        // A registered override for the current units is returned as is, with no unit suffix
        // appended.
        if (textResourceIdByUnit.ContainsKey(units))
          return Properties.Resources.ResourceManager.GetString(textResourceIdByUnit[units]);

        return Properties.Resources.ResourceManager.GetString(text) + " (" + Energy.Label(units) + ")";
      }
    }

    public abstract class ActivityZoneColumnInfo : ListColumnInfo
    {
      private int categoryNumber;
      private ILogbook logbook;
      private bool isGrouped = true;
      /// <summary>
      /// Text and group are empty because both Text and GroupName are overridden; numbers are
      /// right-aligned (Far).
      /// </summary>
      public ActivityZoneColumnInfo(string id, int categoryNumber, int width, bool isGrouped)
        : base(id, "", "", width, StringAlignment.Far)
      {
        bResourceIds = true;
        this.categoryNumber = categoryNumber;
        this.isGrouped = isGrouped;
      }
      /// <summary>
      /// The zone category number in an id "Kind.N" or "Kind.N.M"; 0 for the bare "Kind".
      /// </summary>
      protected static int CategoryNumberOf(string id)
      {
        // Example: "Zone.2.3" gives 2, "Zone" gives 0, and a non-numeric second part such as
        // "Zone.x" also gives 0.
        string[] parts = id.Split('.');
        int number;
        return parts.Length > 1 && int.TryParse(parts[1], out number) ? number : 0;
      }
      public ILogbook Logbook { get { return logbook; } set { logbook = value; } }
      public override string Text(string columnId)
      {
        // The label depends on how many dot-separated parts columnId has, while the category comes
        // from the stored number, not from columnId: three parts name a zone, two a category,
        // anything else gets the zone title.
        string[] parts = columnId.Split('.');
        switch (parts.Length)
        {
          case 3:
            return ZoneName(parts[2]);
          case 2:
            return ZoneCategoryName();
          default:
            return ZoneTitle;
        }
      }
      public override string GroupName
      {
        get
        {
          if (!isGrouped)
            return "";

          return ZoneTitle;
        }
      }

      public IZoneCategory Category
      {
        get
        {
          // Categories dereferences Logbook in every subclass, so this needs Logbook set; a
          // category number at or past the list count gives null.
          IZoneCategoryList categories = Categories;
          if (categories.Count > categoryNumber)
            return categories[categoryNumber];

          return null;
        }
      }

      /// <summary>
      /// Ungrouped columns show only the zone title. Otherwise the category's own name is
      /// preferred, falling back to the title plus number, e.g. title and " 2", when there is no
      /// logbook or no such category.
      /// </summary>
      private string ZoneCategoryName()
      {
        if (!isGrouped)
          return ZoneTitle;

        if (logbook != null)
        {
          IZoneCategory cat = Category;
          if (cat != null) 
            return cat.Name;
        }
        return ZoneTitle + " " + categoryNumber.ToString();
      }

      /// <summary>
      /// A numeric zone index inside the category's range gives that zone's name; an out-of-range
      /// index such as "7" with five zones gives the category name followed by " (7)". A
      /// non-numeric zone makes int.Parse throw, which is swallowed, falling back to the title,
      /// category number and zone text.
      /// </summary>
      private string ZoneName(string zone)
      {
        if (logbook != null)
        {
          try
          {
            IZoneCategory cat = Category;
            if (cat != null)
            {
              int zoneValue = int.Parse(zone);
              if (zoneValue >= 0 && zoneValue < cat.Zones.Count)
                return cat.Zones[zoneValue].Name;

              return cat.Name + " (" + zone + ")";
            }
          }
          catch (Exception)
          { }
        }
        return ZoneTitle + " " + categoryNumber.ToString() + " (" + zone + ")";
      }

      private string ZoneTitle
      {
        get
        {
          // The resource key comes from the subclass, so each zone kind shows its own title.
          return Properties.Resources.ResourceManager.GetString(ZoneTitleResourceId);
        }
      }
      public abstract IZoneCategoryList Categories { get; }
      protected abstract string ZoneTitleResourceId { get; }
    }

    /// <summary>
    /// Heart-rate zones from the logbook; the two-argument constructor takes the category number
    /// from the id, e.g. "X.1" gives category 1.
    /// </summary>
    public class HeartRateZoneColumn : ActivityZoneColumnInfo
    {
      public static int DefaultWidth = 80;
      public HeartRateZoneColumn(string id, int categoryNumber, bool isGrouped) : base(id, categoryNumber, DefaultWidth, isGrouped) { }
      public HeartRateZoneColumn(string id, bool isGrouped) : this(id, CategoryNumberOf(id), isGrouped) { }
      public override IZoneCategoryList Categories { get { return Logbook.HeartRateZones; } }
      protected override string ZoneTitleResourceId { get { return "UI_Views_Categories_Page_HeartRateZonesPage_Title"; } }
    }
    /// <summary>
    /// Same pattern for the logbook's speed zones.
    /// </summary>
    public class SpeedZoneColumn : ActivityZoneColumnInfo
    {
      public static int DefaultWidth = 80;
      public SpeedZoneColumn(string id, int categoryNumber, bool isGrouped) : base(id, categoryNumber, DefaultWidth, isGrouped) { }
      public SpeedZoneColumn(string id, bool isGrouped) : this(id, CategoryNumberOf(id), isGrouped) { }
      public override IZoneCategoryList Categories { get { return Logbook.SpeedZones; } }
      protected override string ZoneTitleResourceId { get { return "UI_Views_Categories_Page_SpeedZonesPage_Title"; } }
    }
    /// <summary>
    /// Same pattern for the logbook's climb zones.
    /// </summary>
    public class ClimbZoneColumn : ActivityZoneColumnInfo
    {
      public static int DefaultWidth = 80;
      public ClimbZoneColumn(string id, int categoryNumber, bool isGrouped) : base(id, categoryNumber, DefaultWidth, isGrouped) { }
      public ClimbZoneColumn(string id, bool isGrouped) : this(id, CategoryNumberOf(id), isGrouped) { }
      public override IZoneCategoryList Categories { get { return Logbook.ClimbZones; } }
      protected override string ZoneTitleResourceId { get { return "UI_Views_Categories_Page_ClimbZonesPage_Title"; } }
    }
    /// <summary>
    /// Same pattern for the logbook's cadence zones.
    /// </summary>
    public class CadenceZoneColumn : ActivityZoneColumnInfo
    {
      public static int DefaultWidth = 80;
      public CadenceZoneColumn(string id, int categoryNumber, bool isGrouped) : base(id, categoryNumber, DefaultWidth, isGrouped) { }
      public CadenceZoneColumn(string id, bool isGrouped) : this(id, CategoryNumberOf(id), isGrouped) { }
      public override IZoneCategoryList Categories { get { return Logbook.CadenceZones; } }
      protected override string ZoneTitleResourceId { get { return "UI_Views_Categories_Page_CadenceZonesPage_Title"; } }
    }
    /// <summary>
    /// Same pattern for the logbook's power zones.
    /// </summary>
    public class PowerZoneColumn : ActivityZoneColumnInfo
    {
      public static int DefaultWidth = 80;
      public PowerZoneColumn(string id, int categoryNumber, bool isGrouped) : base(id, categoryNumber, DefaultWidth, isGrouped) { }
      public PowerZoneColumn(string id, bool isGrouped) : this(id, CategoryNumberOf(id), isGrouped) { }
      public override IZoneCategoryList Categories { get { return Logbook.PowerZones; } }
      protected override string ZoneTitleResourceId { get { return "UI_Views_Categories_Page_PowerZonesPage_Title"; } }
    }


    /// <summary>
    /// Column for a user-defined data field: width and alignment come from the UI handler for the
    /// field's data type, falling back to 100 and Near when there is no handler.
    /// </summary>
    public class CustomDataFieldColumnInfo : ListColumnInfo
    {
      public const string ColumnIdPrefix = "Custom";
      public const int DefaultWidth = 100;
      private ICustomDataFieldDefinition field;
      public CustomDataFieldColumnInfo(ICustomDataFieldDefinition field)
        : base(ColumnId(field), "", "", DefaultFieldWidth(field), DefaultFieldTextAlign(field))
      {
        bResourceIds = true;
        this.field = field;
      }
      
      public static string ColumnId(ICustomDataFieldDefinition field)
      {
        // Builds the id from a literal that matches ColumnIdPrefix followed by a dot and the field
        // id.
        return "Custom." + field.Id.ToString();
      }

      public override string Text(string columnId)
      {
        // Returns the field's name directly; the resource flag set in the constructor has no
        // effect on this label.
        return field.Name;
      }
      public override string GroupName { get { return Properties.Resources.UI_Views_LogbookProperties_CustomDataFieldsPage_Title; } }

      private static int DefaultFieldWidth(ICustomDataFieldDefinition field) 
      {
        Common.Visuals.Fitness.CustomData.CustomDataTypeUI.IUIHandler ui = Common.Visuals.Fitness.CustomData.CustomDataTypeUI.Instance.GetUIHandler(field.DataType);
        if (ui == null) return DefaultWidth;

        return ui.ListDefaultWidth(field);
      }
      private static StringAlignment DefaultFieldTextAlign(ICustomDataFieldDefinition field) 
      {
        Common.Visuals.Fitness.CustomData.CustomDataTypeUI.IUIHandler ui = Common.Visuals.Fitness.CustomData.CustomDataTypeUI.Instance.GetUIHandler(field.DataType);
        if (ui == null) return StringAlignment.Near;

        return ui.ListDefaultTextAlign(field);
      }
    }

    public class SpeedUnitsColumnInfo : ListColumnInfo
    {
      Speed.Units speedUnits;
      /// <summary>
      /// The distance the speed is expressed per, used only to build the unit label and defaulting
      /// to the category-wide default length.
      /// </summary>
      Length speedDistance = ActivityCategory.DefaultSpeedLength;
      public SpeedUnitsColumnInfo(Speed.Units speedUnits, string id, string text, string groupName, int width, StringAlignment align)
        : base(id, text, groupName, width, align)
      {
        this.speedUnits = speedUnits;
      }

      public Speed.Units SpeedUnits { get { return speedUnits; } set { speedUnits = value; } }
      public Length SpeedDistance { get { return speedDistance; } set { speedDistance = value; } }
      public override string Text(string columnId)
      {
        // Treats text as a resource key and appends the speed unit label built from both the units
        // and the distance.
        return Properties.Resources.ResourceManager.GetString(text) + " (" + Speed.Label(speedUnits, speedDistance) + ")";
      }
    }
  }
}
