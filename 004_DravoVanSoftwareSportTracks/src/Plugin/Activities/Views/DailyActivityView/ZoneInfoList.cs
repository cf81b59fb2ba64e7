/*
 * Shows one row per zone of an activity in a tree list, with columns for distance, time, speed,
 * speed against the activity average, share of the total, elevation change and heart rate. SetData
 * attaches the activity, subscribing to its property changes, stores the zone rows, then refreshes
 * columns and rows. A nested label provider formats each cell using the activity category's units
 * and the logbook's athlete. The context menu is rebuilt whenever rows or zone categories change,
 * and picking a category raises ZoneCategoryChanged. Column preferences are built once in the
 * static constructor, and two subclasses add a "use category zone" entry that selects null.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView
{
   class ZoneInfoList : ConfiguredTreeList
   {
      /// <summary>
      /// A collection of all ColumnPreferences that are possible for this ActivityView.
      /// This collection is created once, in the static constructor.
      /// </summary>
      private static ICollection<ListColumnPreferences> allColumnPreferences;
      /// <summary>
      /// The current default ColumnPreferences for this ActivityView type
      /// </summary>
      private static IList<ListColumnPreferences> defaultColumnPreferences;

      /// <summary>
      /// Kept as fields so SetActivity can hand the current activity to these two columns; the
      /// other columns are created without such a link.
      /// </summary>
      private SpeedOrPaceColumn avgSpeedColumnInfo;
      private SpeedOrPaceColumn speedVsAvgColumnInfo;

      private MyLabelProvider labelProvider;

      private ILogbook logbook;
      /// <summary>
      /// Starts as an empty list rather than null, so CreateZoneCategorySubmenuItems can read Count
      /// without a check; the ZoneCategories setter keeps this by turning null into an empty list.
      /// </summary>
      private IZoneCategoryList zoneCategories = new ZoneCategoryList();
      /// <summary>
      /// Null means no category is chosen; the subclasses show that state as the checked "use
      /// category zone" menu item.
      /// </summary>
      private IZoneCategory zoneCategory;
      private IActivity activity;
      /// <summary>
      /// The row whose TotalInfo is itself is the total row; the label provider leaves its Range
      /// and SpeedVsAverage cells blank.
      /// </summary>
      private IList<ZoneInfo> zoneInfo = new List<ZoneInfo>();

      private DravoVanSoftware.Common.Data.Fitness.HeartRate.PercentTypes heartRatePercentType;
      private IToStringConverter<INamedLowHighZone> rangeTextProvider;
      public event EventHandler ZoneCategoryChanged;

      /// <summary>
      /// The only constructor for this object type
      /// </summary>
      public ZoneInfoList()
      {
         // Order matters: CreateAvailableColumns fills avgSpeedColumnInfo and
         // speedVsAvgColumnInfo, which SetActivity later dereferences, and the static constructor
         // has already filled DefaultColumnPreferences.
         InitializeComponent();

         AvailableColumns = CreateAvailableColumns();
         VisibleColumns = DefaultColumnPreferences;

         labelProvider = new MyLabelProvider(this);
         LabelProvider = labelProvider;
         RowDataRenderer = new ZoneInfoRowDataRenderer(this);

         ShowPlusMinus = false;

         NumLockedColumns = 1;
      }

      [ Browsable(false) ]
      [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
      public ILogbook Logbook
      {
         get { return logbook; }
         set { SetLogbook(value); }
      }

      [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
      [ Browsable(false) ]
      public HeartRate.PercentTypes HeartRatePercentType
      {
         get { return heartRatePercentType; }
         set
         {
            // Skipping equal values avoids a needless repaint; a change repaints because the heart
            // rate cells are formatted with this type.
            if (heartRatePercentType == value) return;
            heartRatePercentType = value;
            this.Invalidate();
         }
      }

      [ Browsable(false) ]
      [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
      public IZoneCategory ZoneCategory
      {
         get { return zoneCategory; }
         // Setting the property only rebuilds the menu so the check marks move; it does not raise
         // ZoneCategoryChanged, which only SetZoneCategory does.
         set { if (zoneCategory!=value) { zoneCategory = value; RefreshContextMenu(); } }
      }

      [ Browsable(false) ]
      [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
      public IZoneCategoryList ZoneCategories
      {
         get { return zoneCategories; }
         set
         {
            if (value==null) value = new ZoneCategoryList();
            if (zoneCategories != value) { zoneCategories = value; RefreshContextMenu(); }
         }
      }

      /// <summary>
      /// Write-only; while it is null, RangeText returns an empty string and the Range column stays
      /// blank.
      /// </summary>
      public IToStringConverter<INamedLowHighZone> RangeTextProvider
      {
         set
         {
            rangeTextProvider = value;
            this.Invalidate();
         }
      }

      /// <summary>
      /// SetActivity runs first so the speed columns and label provider see the new activity before
      /// RefreshColumns reads its speed units and RefreshRowData rebuilds the rows.
      /// </summary>
      public void SetData(IActivity activity, IList<ZoneInfo> zoneInfo)
      {
         SetActivity(activity);
         this.zoneInfo = zoneInfo;
         RefreshColumns(); // Get the new activity's speed units.
         RefreshRowData();
      }

      public override void UICultureChanged(System.Globalization.CultureInfo culture)
      {
         base.UICultureChanged (culture);
      }

      public static ICollection<ListColumnPreferences> AllColumnPreferences
      {
         get
         {
            return ZoneInfoList.allColumnPreferences;
         }
      }

      public static IList<ListColumnPreferences> DefaultColumnPreferences
      {
         get
         {
            return ZoneInfoList.defaultColumnPreferences;
         }
      } 

      protected override void DoRefreshRowData()
      {
         // With no activity or no zone rows, the list is emptied, but the menu is still rebuilt so
         // it matches the current categories.
         if (activity == null || zoneInfo == null || zoneInfo.Count == 0)
         {
            ClearRowData();
            RefreshContextMenu();
            return;
         }

         bool doEndUpdate = true;
         try
         {
            // EndUpdate is called only when BeginUpdate returned true, so a nested refresh does
            // not close an update batch it did not open.
            doEndUpdate = BeginUpdate();
            RowData = zoneInfo;
            // After the rows are replaced, the selected row is scrolled back into view.
            EnsureVisible(Selected);
            RefreshContextMenu();
         }
         finally
         {
            if (doEndUpdate)
               EndUpdate();
         }
      }

      protected override void RefreshContextMenu()
      {
         // A new menu is built on each call, so the category check marks always reflect the
         // current zoneCategory and zoneCategories.
         this.ContextMenuStrip = new STContextMenu(VisualTheme);
         this.ContextMenuStrip.Items.Add(CreateCopyTextToClipboardMenuItem());
         this.ContextMenuStrip.Items.Add(new ToolStripSeparator());

         ToolStripItem[] zones = CreateZoneCategorySubmenuItems();
         // A null array means there is nothing to choose from, so the "show zones" submenu is left
         // out.
         if (zones != null)
            this.ContextMenuStrip.Items.Add(new ToolStripMenuItem(
               DravoVanSoftware.SportTracks.Properties.Resources.Common_Action_ShowZones, null, zones));
         ToolStripItem readItem = CreateListSettingsMenuItem();
         this.ContextMenuStrip.Items.Add(readItem);
      }

      protected virtual ToolStripItem[] CreateZoneCategorySubmenuItems()
      {
         ToolStripItem[] setCustomZones = null;
         // With zero or one category, null is returned; for example, three categories give three
         // items, and only the one equal to zoneCategory is checked.
         if (zoneCategories.Count>1)
         {
            setCustomZones = new ToolStripMenuItem[zoneCategories.Count];
            for (int i=0; i!=zoneCategories.Count; ++i)
            {
               IZoneCategory category = zoneCategories[i];
               // category is a fresh local on each pass, so each click handler selects its own
               // category rather than the last one in the loop.
               ToolStripMenuItem item = new ToolStripMenuItem(category.Name, null, delegate(object sender, EventArgs e) { SetZoneCategory(category); });
               item.Checked = zoneCategory==category;
               setCustomZones[i] = item;
            }
         }
         return setCustomZones;
      }

      protected void SetZoneCategory(IZoneCategory category)
      {
         ZoneCategory = category;
         // The event is raised after the property has been set, so listeners read the new
         // ZoneCategory and can reload the zone rows for it.
         if (ZoneCategoryChanged != null) ZoneCategoryChanged(this, new EventArgs());
      }

      #region Private interface

      internal IActivity Activity { get { return activity; } }

      internal string RangeText(INamedLowHighZone zone)
      {
         if (rangeTextProvider == null) return "";
         return rangeTextProvider.ToString(zone);
      }

      private class MyLabelProvider : DefaultLabelProvider
      {
         public MyLabelProvider(ZoneInfoList tree)
         {
            this.tree = tree;
         }

         public override string GetText(object element, Column column)
         {
            if (Activity==null) return "";
            if (!(element is ZoneInfo)) return "";
            ZoneInfo info = (ZoneInfo) element;

            switch(column.Id)
            {

               case ColumnIds.ElevationChange:
                  {
                     double amount = info.ElevationChangeMeters;
                     // The sign is computed from meters and prepended because the magnitude is
                     // formatted with Math.Abs; for example, -12.5 m gives "-" followed by 12.5 m
                     // converted to the category's elevation units.
                     string sign = amount < 0 ? "-" : amount > 0 ? "+" : "";
                     Length.Units units = ElevationUnits;
                     return sign + Length.ToString(Math.Abs(Length.Convert(amount, Length.Units.Meter, units)), units, "u");
                  }

               // Only zone rows show a range; the total row is blank.
               case ColumnIds.Range: return info.TotalInfo != info ? (tree.RangeText(info.Zone)) : "";
               // Percent is a fraction: 0.4567 becomes 45.67, rounds to 45.7 and shows as "45.7
               // %".
               case ColumnIds.Percent: return Math.Round(info.Percent*100, 1).ToString("0.0") + " %";

               case ColumnIds.Time: return Time.ToString(info.TotalTime);

               case ColumnIds.Distance:
                  {
                     double amount = info.TotalDistanceMeters;
                     // A NaN distance leaves the cell blank instead of printing NaN.
                     if (Double.IsNaN(amount)) return "";
                     Length.Units units = DistanceUnits;
                     return Length.ToString(Length.Convert(amount, Length.Units.Meter, units), units, "u");
                  }

               case ColumnIds.Speed:
                  return TextUtils.ToSpeedText(
                     info.TotalDistanceMeters, info.TotalTime, SpeedUnits, SpeedLength);
               case ColumnIds.SpeedVsAverage:
                  // Blank for the total row, since comparing the whole activity with itself says
                  // nothing.
                  if (info.TotalInfo==info) return "";
                  else
                  {
                     ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(Activity);
                     double activityTotalSeconds = activityInfo.Time.TotalSeconds;
                     // Both time guards stop a division by zero; for example, an activity of 10000
                     // m in 3600 s averages about 2.78 m/s, and a zone of 3000 m in 900 s gives
                     // 3.33 m/s, and both speeds go to ToSpeedChangeText.
                     if (activityTotalSeconds <= 0) return "";
                     if (info.TotalTime.TotalSeconds <= 0) return "";
                     double speedMetersPerSec = info.TotalDistanceMeters / info.TotalTime.TotalSeconds;
                     double activitySpeedMetersPerSec = activityInfo.DistanceMeters / activityTotalSeconds;
                     return TextUtils.ToSpeedChangeText(activitySpeedMetersPerSec, speedMetersPerSec,
                        SpeedUnits, SpeedLength, 2);
                  }

               case ColumnIds.AverageHeartRate:
                  // LogbookAthlete is null while no logbook is set, and that null is passed
                  // straight to HeartRate.ToString.
                  return HeartRate.ToString((float)info.AverageHeartRate, LogbookAthlete, HeartRatePercentType, false, true);
               case ColumnIds.MaximumHeartRate:
                  return HeartRate.ToString((float)info.MaximumHeartRate, LogbookAthlete, HeartRatePercentType, false, true);

            }
            // The Name column and any unknown column ids fall through to the default provider.
            return base.GetText(element, column);
         }

         private IActivity Activity { get { return tree.Activity; } }

         /// <summary>
         /// Without an activity, meters and plain speed are used as fallbacks so formatting can
         /// still run.
         /// </summary>
         Length.Units DistanceUnits { get { return Activity == null ? Length.Units.Meter : Activity.Category.DistanceUnits; } }
         Length.Units ElevationUnits { get { return Activity == null ? Length.Units.Meter : Activity.Category.ElevationUnits; } }
         Speed.Units SpeedUnits { get { return Activity == null ? Speed.Units.Speed : Activity.Category.SpeedUnits; } }
         Length SpeedLength { get
         {
            if (Activity==null) return ActivityCategory.DefaultSpeedLength;
            // Speed display uses the category's speed distance, and pace display uses its pace
            // distance.
            return Activity.Category.SpeedUnits == Speed.Units.Speed ?
               Activity.Category.SpeedDistance : Activity.Category.PaceDistance;
         } }
         IAthlete LogbookAthlete { get { return tree.Logbook == null ? null : tree.Logbook.Athlete; } }
         DravoVanSoftware.Common.Data.Fitness.HeartRate.PercentTypes HeartRatePercentType
         {
            get { return tree.HeartRatePercentType; }
         }

         private ZoneInfoList tree;
      }

      /// <summary>
      /// Both columns and rows are refreshed because the logbook's athlete feeds the heart rate
      /// text.
      /// </summary>
      private void SetLogbook(ILogbook logbook)
      {
         this.logbook = logbook;
         RefreshColumns();
         RefreshRowData();
      }

      private void SetActivity(IActivity activity)
      {
         // The handler is removed from the old activity first, so changes to an activity no longer
         // shown do not repaint this list.
         if (this.activity != null)
            this.activity.PropertyChanged -= OnActivityPropertyChanged;
         this.activity = activity;
         avgSpeedColumnInfo.Activity = activity;
         speedVsAvgColumnInfo.Activity = activity;
         if (this.activity != null)
            this.activity.PropertyChanged += OnActivityPropertyChanged;
      }

      private void OnActivityPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Without a window handle, BeginInvoke cannot marshal the call, so the change is ignored.
         if (!IsHandleCreated) return;

         if (InvokeRequired)
         {
            // Events raised on another thread are re-posted to the UI thread and handled by this
            // same method there.
            BeginInvoke(new MethodInvoker(delegate { OnActivityPropertyChanged(sender, e); }));
            return;
         }

         // We can get a Category property change.
         if (e.PropertyName == "Category") RefreshColumns();

         this.Invalidate();
      }

      /// <summary>
      /// These ids tie together the column definitions, the static preferences and the GetText
      /// switch; a new column needs the same id in all three.
      /// </summary>
      public class ColumnIds
      {
         public const string Name = "Name";
         public const string Range = "Range";
         public const string Distance = "Distance";
         public const string Time = "Time";
         public const string Speed = "Speed";
         public const string SpeedVsAverage = "SpeedVsAverage";
         public const string Percent = "Percent";
         public const string ElevationChange = "ElevationChange";
         public const string AverageHeartRate = "AverageHeartRate";
         public const string MaximumHeartRate = "MaximumHeartRate";
      }

      /// <summary>
      /// Widths and ids here match the entries in the static constructor's preferences.
      /// </summary>
      private IList<IListColumnDefinition> CreateAvailableColumns()
      {
         IList<IListColumnDefinition> columns = new List<IListColumnDefinition>();
         avgSpeedColumnInfo = new SpeedOrPaceColumn(ColumnIds.Speed,
            "Common_Label_Speed", "Common_Label_Pace", 70, StringAlignment.Far);
         speedVsAvgColumnInfo = new SpeedOrPaceColumn(ColumnIds.SpeedVsAverage,
            "Common_Label_SpeedVsAverage", "Common_Label_PaceVsAverage", 90, StringAlignment.Far);
         columns.Add(ListColumnInfo.TextFromResource(ColumnIds.Name, "Common_Label_Zone", "", 120, StringAlignment.Near));
         columns.Add(ListColumnInfo.TextFromResource(ColumnIds.Range, "Common_Label_Range", "", 120, StringAlignment.Center));
         columns.Add(ListColumnInfo.TextFromResource(ColumnIds.Distance, "Common_Label_Distance", "", 70, StringAlignment.Far));
         columns.Add(ListColumnInfo.TextFromResource(ColumnIds.Time, "Common_Label_Time", "", 70, StringAlignment.Far));
         columns.Add(avgSpeedColumnInfo);
         columns.Add(speedVsAvgColumnInfo);
         columns.Add(ListColumnInfo.TextFromResource(ColumnIds.Percent, "Common_Label_Percent", "", 70, StringAlignment.Far));
         columns.Add(ListColumnInfo.TextFromResource(ColumnIds.ElevationChange, "Common_Label_ElevationChange", "", 70, StringAlignment.Far));
         columns.Add(ListColumnInfo.TextFromResource(ColumnIds.AverageHeartRate, "Common_Label_AvgHR", "", 100, StringAlignment.Far));
         columns.Add(ListColumnInfo.TextFromResource(ColumnIds.MaximumHeartRate, "Common_Label_MaxHR", "", 100, StringAlignment.Far));
         return columns;
      }

      private void InitializeComponent()
      {
      }
      #endregion

      /// <summary>
      /// Runs before any instance is created, so DefaultColumnPreferences is already set when the
      /// constructor assigns VisibleColumns.
      /// </summary>
      static ZoneInfoList()
      {
         // Set up the preferences
         allColumnPreferences = new List<ListColumnPreferences>();
         allColumnPreferences.Add(
            new ListColumnPreferences(ColumnIds.Name, 120));
         allColumnPreferences.Add(
            new ListColumnPreferences(ColumnIds.Range, 120));
         allColumnPreferences.Add(
            new ListColumnPreferences(ColumnIds.Distance, 70));
         allColumnPreferences.Add(
            new ListColumnPreferences(ColumnIds.Time, 70));
         allColumnPreferences.Add(
            new ListColumnPreferences(ColumnIds.Speed, 70));
         allColumnPreferences.Add(
            new ListColumnPreferences(ColumnIds.SpeedVsAverage, 90));
         allColumnPreferences.Add(
            new ListColumnPreferences(ColumnIds.Percent, 70));
         allColumnPreferences.Add(
            new ListColumnPreferences(ColumnIds.ElevationChange, 70));
         allColumnPreferences.Add(
            new ListColumnPreferences(ColumnIds.AverageHeartRate, 100));
         allColumnPreferences.Add(
            new ListColumnPreferences(ColumnIds.MaximumHeartRate, 100));
         // By default only the Name, Distance, Time and Percent columns are visible.
         defaultColumnPreferences = ListColumnPreferences.PreferencesForIds(
            allColumnPreferences, new string[] { ColumnIds.Name, ColumnIds.Distance, ColumnIds.Time, ColumnIds.Percent });
      }

   }

   /// <summary>
   /// Heart rate variant: prepends an item that selects the activity category's own heart rate zone
   /// by setting ZoneCategory to null.
   /// </summary>
   class HeartRateZoneInfoList : ZoneInfoList
   {
      protected override ToolStripItem[] CreateZoneCategorySubmenuItems()
      {
         ToolStripItem[] categoryItems = base.CreateZoneCategorySubmenuItems();
         // No default item is added when the base class offers no submenu, that is, with fewer
         // than two categories.
         if (categoryItems==null) return null;

         // Two extra slots hold the default item and a separator; for example, three category
         // items give an array of five.
         ToolStripItem[] setCustomZones = new ToolStripItem[categoryItems.Length+2];
         // Shows the category's heart rate zone name in parentheses, or nothing while no activity
         // is set.
         string defaultZoneName = Activity != null ?
            "("+Activity.Category.HeartRateZone.Name+")" : "";
         ToolStripMenuItem item = new ToolStripMenuItem(String.Format(
            DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_ActivityPageBase_UseCategoryZone, defaultZoneName), null,
            delegate(object sender, EventArgs e) { SetZoneCategory(null); });
         item.Checked = null==ZoneCategory;
         setCustomZones[0] = item;
         setCustomZones[1] = new ToolStripSeparator();
         for (int i=0; i!=categoryItems.Length; ++i)
            setCustomZones[i+2] = categoryItems[i];
         return setCustomZones;
      }
   }

   /// <summary>
   /// Speed variant: the same layout as the heart rate list, but the default item names the
   /// activity category's speed zone.
   /// </summary>
   class SpeedZoneInfoList : ZoneInfoList
   {
      protected override ToolStripItem[] CreateZoneCategorySubmenuItems()
      {
         ToolStripItem[] categoryItems = base.CreateZoneCategorySubmenuItems();
         // As in the heart rate list, a null from the base means no submenu and no default item.
         if (categoryItems==null) return null;

         ToolStripItem[] setCustomZones = new ToolStripItem[categoryItems.Length+2];
         string defaultZoneName = Activity != null ?
            "("+Activity.Category.SpeedZone.Name+")" : "";
         ToolStripMenuItem item = new ToolStripMenuItem(String.Format(
            DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_ActivityPageBase_UseCategoryZone, defaultZoneName), null,
            delegate(object sender, EventArgs e) { SetZoneCategory(null); });
         item.Checked = null==ZoneCategory;
         setCustomZones[0] = item;
         setCustomZones[1] = new ToolStripSeparator();
         for (int i=0; i!=categoryItems.Length; ++i)
            setCustomZones[i+2] = categoryItems[i];
         return setCustomZones;
      }
   }
}
