/*
 * Shows an athlete's dated info entries from a logbook as a tree list, either flat with a leading
 * summary row or grouped by week, month or year-month. Setting Logbook moves the property-change
 * subscriptions to the new logbook and its athlete, rebuilds the custom-field columns and
 * refreshes the rows. A refresh reads the entry dates, sorts the entries with a comparer built
 * from the current sort column and stores the result in RowData. The nested label provider turns
 * each row and column into text, summarising group rows over the group's date range, and the
 * nested renderer bolds and shades group rows that cannot expand. Unit changes are pushed into the
 * Calories Consumed column and the label provider before the columns are redrawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness.CustomData;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Comparer;
using DravoVanSoftware.SportTracks.UI.Content;
using static DravoVanSoftware.SportTracks.UI.ListColumnInfo;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView {
   /// <summary>
   /// Tree list of athlete history entries whose columns come from a fixed built-in set plus one
   /// column per custom data field that the logbook defines for athlete info entries.
   /// </summary>
   class AthleteHistoryList : ConfiguredTreeList {

      /// <summary>
      /// Raised after a refresh when the list was empty before, nothing is selected, the grouping
      /// changed or a new logbook was set, so the handler can choose which row to select.
      /// </summary>
      public event EventHandler SelectDefaultRowHandler;

      /// <summary>
      /// Ids shared by the column definitions, the stored column preferences and the label
      /// provider's switch; ids with two dot-separated parts starting with "Custom" are handled as
      /// custom fields instead.
      /// </summary>
      public class ColumnIds {
         public const string Date                 = "Date";
         public const string Weight               = "Weight";
         public const string BodyFatPct           = "BodyFatPct";
         public const string BMI                  = "BMI";
         public const string Skinfold             = "Skinfold";
         public const string RestingHeartRate     = "RestingHeartRate";
         public const string MaximumHeartRate     = "MaximumHeartRate";
         public const string BloodPressure        = "BloodPressure";
         public const string CaloriesConsumed     = "CaloriesConsumed";
         public const string Mood                 = "Mood";
         public const string SleepHours           = "SleepHours";
         public const string SleepQuality         = "SleepQuality";
         public const string Sick                 = "Sick";
         public const string Injured              = "Injured";
         public const string MissedWorkout        = "MissedWorkout";
         public const string Diary                = "Diary";
         public const string Photo                = "Photo";
      }

      /// <summary>
      /// Kept in step with energyConsumedColumnInfo and the label provider by the EnergyUnits
      /// setter, which is the only place all three are changed together.
      /// </summary>
      private Energy.Units                          energyUnits             = Energy.Units.Kilojoules;

      /// <summary>
      /// Static and shared by every instance: the default width for each built-in column id, plus a
      /// "Custom" entry at width 100.
      /// </summary>
      static ICollection<ListColumnPreferences>     allColumnPreferences;
      /// <summary>
      /// The subset of allColumnPreferences that is shown on first use: Date, Weight, BodyFatPct,
      /// RestingHeartRate and MaximumHeartRate.
      /// </summary>
      static IList<ListColumnPreferences>           defaultColumnPreferences;

      /// <summary>
      /// Built-in column definitions keyed by column id, filled once by the constructor.
      /// </summary>
      IDictionary<string, IListColumnDefinition>    defaultColumns = new Dictionary<string,IListColumnDefinition>();
      /// <summary>
      /// Custom field columns keyed by column id; emptied and refilled on every logbook change and
      /// every change to the logbook's custom field definitions.
      /// </summary>
      Dictionary<string, CustomDataFieldColumnInfo> customFieldColumns = 
                                                     new Dictionary<string,CustomDataFieldColumnInfo>();

      /// <summary>
      /// The same instance is also assigned to LabelProvider, so unit, logbook and grouping changes
      /// made through this field reach the displayed text.
      /// </summary>
      GroupedAthleteInfoEntriesLabelProvider        labelProvider;
      ILogbook                                      logbook;
      /// <summary>
      /// Set by SetLogbook and cleared at the end of the next successful refresh, so that exactly
      /// one refresh after a logbook change raises SelectDefaultRowHandler.
      /// </summary>
      bool                                          logbookChanged;
      /// <summary>
      /// Kept so the EnergyUnits setter can switch this column's header text between the calories
      /// and kilojoules resources.
      /// </summary>
      EnergyUnitsColumnInfo                         energyConsumedColumnInfo;
      /// <summary>
      /// The GroupBy value at the end of the previous refresh; comparing against it detects a
      /// grouping change.
      /// </summary>
      private string                                priorGroupBy;

      /// <summary>
      /// The energy units to display in the "Calories Consumed" column
      /// </summary>
      [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(
          System.ComponentModel.DesignerSerializationVisibility.Hidden)]
      public Energy.Units EnergyUnits {
         get { return energyUnits; }
         // Returning on an unchanged value skips a needless column refresh and repaint; otherwise
         // the column header and the label provider both take the new unit before the columns are
         // refreshed.
         set {
            if (energyUnits == value)
               return;
            energyUnits = value;
            energyConsumedColumnInfo.Units = energyUnits;
            labelProvider.EnergyUnits = energyUnits;
            RefreshColumns();
            Invalidate();
         }
      }

      /// <summary>
      /// The weight units to display in the "Weight" column
      /// </summary>
      [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(
          System.ComponentModel.DesignerSerializationVisibility.Hidden)]
      public Weight.Units WeightUnits {
         // Weight units are held only by the label provider, which converts the stored kilograms
         // when it builds the Weight text.
         get { return labelProvider.WeightUnits; }
         set {
            if (labelProvider.WeightUnits == value)
               return;
            labelProvider.WeightUnits = value;
            RefreshColumns();
            Invalidate();
         }
      }

      /// <summary>
      /// The logbook that item data is shown for. This propery must be set
      /// for the list to work.
      /// </summary>
      [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(
          System.ComponentModel.DesignerSerializationVisibility.Hidden)]
      public ILogbook Logbook {
         get { return logbook; }
         // Assigning the same logbook again does nothing; see SetLogbook for the order in which a
         // change is applied.
         set { SetLogbook(value); }
      }

      /// <summary>
      /// Fills the static preferences once per type; the widths here match the widths given to the
      /// column definitions in AddDefaultColumns.
      /// </summary>
      static AthleteHistoryList() {
         allColumnPreferences = new List<ListColumnPreferences>();
         allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Date, 100));
         allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Weight, 60));
         allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.BodyFatPct, 80));
         allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.BMI, 60));
         allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Skinfold, 80));
         allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.RestingHeartRate, 80));
         allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.MaximumHeartRate, 80));
         allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.BloodPressure, 80));
         allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.CaloriesConsumed, 100));
         allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Mood, 120));
         allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SleepHours, 100));
         allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SleepQuality, 120));
         allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Sick, 150));
         allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Injured, 150));
         allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.MissedWorkout, 150));
         allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Diary, 150));
         allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Photo, 80));
         allColumnPreferences.Add(new ListColumnPreferences("Custom", 100));
         defaultColumnPreferences = ListColumnPreferences.PreferencesForIds(allColumnPreferences,
            new string[] {
                ColumnIds.Date, ColumnIds.Weight, ColumnIds.BodyFatPct,
                ColumnIds.RestingHeartRate, ColumnIds.MaximumHeartRate });
      }

      public static ICollection<ListColumnPreferences>  AllColumnPreferences {
         get { return allColumnPreferences; }
      }

      public static IList<ListColumnPreferences>        DefaultColumnPreferences {
         get { return defaultColumnPreferences; }
      }


      /// <summary>
      /// Columns must exist before SetAvailableColumns runs; the logbook is still null here, so no
      /// custom columns are added until one is set. The plus/minus glyphs start hidden because the
      /// default grouping is None.
      /// </summary>
      public AthleteHistoryList() {
         InitializeComponent();

         CreateDefaultColumns();
         CreateCustomFieldColumns();

         SetAvailableColumns();

         AvailableGroupBy = CreateAvailableGroupBy();
         VisibleColumns = DefaultColumnPreferences;
         
         labelProvider = new GroupedAthleteInfoEntriesLabelProvider(this);
         ContentProvider = new GroupedItemContentProvider<IAthleteInfoEntry>();
         LabelProvider = labelProvider;
         RowDataRenderer = new AthleteHistoryRowDataRenderer(this);
         ShowPlusMinus = false;
      }

      /// <summary>
      /// The Date column is the sort column to use when no preference is stored.
      /// </summary>
      public static string DefaultSortColumn {
         get { return ColumnIds.Date; }
      }

      /// <summary>
      /// With GroupBy None the rows are a summary row followed by every entry, not a tree of
      /// groups.
      /// </summary>
      public static GroupedAthleteInfoEntries.GroupBy DefaultGroupBy {
         get { return GroupedAthleteInfoEntries.GroupBy.None; }
      }

      /// <summary>
      /// The group-by labels come from culture-specific resources, so the list is rebuilt to show
      /// them in the new UI culture.
      /// </summary>
      public override void UICultureChanged(System.Globalization.CultureInfo culture) {
         base.UICultureChanged(culture);
         AvailableGroupBy = CreateAvailableGroupBy();
      }

      /// <summary>
      /// Returns null while RowData is not enumerable, for example before the first refresh has
      /// filled it.
      /// </summary>
      public IAthleteInfoEntry FindEntryForDate(DateTime date) {
         if (!(RowData is IEnumerable)) {
            return null;
         }
         return FindEntryForDate(date, ((IEnumerable)RowData));

      }

      /// <summary>
      /// Walks rows and nested groups depth first. An entry with the exact same date and time is
      /// returned at once; otherwise the first entry seen on the same calendar day is kept and
      /// returned when this level finds no exact match. For a 14:00 search over entries at 08:00
      /// and 14:00 on that day the 14:00 entry wins; with only 08:00 present, 08:00 is returned.
      /// </summary>
      private IAthleteInfoEntry FindEntryForDate(DateTime date, IEnumerable rows) {
         IAthleteInfoEntry similar = null;
         foreach (object row in rows) {
            if (row is IAthleteInfoEntry) {
               IAthleteInfoEntry entry = (IAthleteInfoEntry)row;
               if (similar == null && entry.Date.Year == date.Year && entry.Date.Month == date.Month && entry.Date.Day == date.Day) {
                  similar = entry;
               }
               if (entry.Date == date) {
                  return entry;
               }
            } else if (row is GroupedAthleteInfoEntries) {
               // A non-null result from a group's items or subgroups is returned at once, so a
               // same-day match found inside a group ends the search.
               IAthleteInfoEntry subEntry = FindEntryForDate(date, ((GroupedAthleteInfoEntries)row).ChildItems.Values);
               if (subEntry != null) {
                  return subEntry;
               }
               subEntry = FindEntryForDate(date, ((GroupedAthleteInfoEntries)row).ChildSubGroups);
               if (subEntry != null) {
                  return subEntry;
               }
            }
         }
         return similar;
      }
      
      protected override void OnVisibleChanged(EventArgs e) {
         base.OnVisibleChanged(e);
         // Rows are rebuilt each time the list becomes visible, so changes made while it was
         // hidden are picked up.
         if (Visible)
            RefreshRowData();
      }

      protected override bool CanSortColumn(string columnId) {
         // Only columns the entry comparer can order for this logbook are offered for sorting.
         return AthleteInfoEntryComparer.IsValidColumn(Logbook, columnId);
      }

      protected override void SetGroupBy(string groupBy) {
         GroupedAthleteInfoEntries.GroupBy nextGroupBy = GroupedAthleteInfoEntries.ParseGroupBy(groupBy);
         // Plus/minus glyphs are only useful when rows are grouped; the label provider learns the
         // new grouping before the base class applies it.
         ShowPlusMinus = (nextGroupBy != GroupedAthleteInfoEntries.GroupBy.None);
         labelProvider.GroupBy = nextGroupBy;
         base.SetGroupBy(groupBy);
      }

      protected override void DoRefreshRowData() {
         // A null logbook gives no entry dates and the rows are cleared.
         IList<DateTime> entryDates = logbook?.Athlete.InfoEntries.EntryDates;
         if (entryDates == null) {
            ClearRowData();
            return;
         }

         bool update = true;
         try {
             // BeginUpdate reports whether this call began an update, and only then does the
             // finally block call EndUpdate, so nested refreshes do not end an outer update early.
             update = BeginUpdate();

             // Must be read before RowData is replaced, because it tells whether this is the
             // list's first fill.
             bool initialScroll          = RowData == null;
             GroupedAthleteInfoEntries.GroupBy nextGroupBy = GroupedAthleteInfoEntries.ParseGroupBy(GroupBy);

             IComparer<IAthleteInfoEntry> comparer = CreateRowComparer();
             // The same comparer orders the flat list and is passed to the grouping, so rows
             // within groups follow the chosen sort column.
             IList<IAthleteInfoEntry> historyItems = GetAthleteHistoryItems(entryDates, comparer);
             if (nextGroupBy == GroupedAthleteInfoEntries.GroupBy.None) {
                 // The flat list starts with a summary row, followed by the sorted entries.
                 RowData = UngroupedItems(historyItems, comparer);
             }
             else {
                 RowData = GroupedAthleteInfoEntries.GroupItems(historyItems, nextGroupBy, comparer);
             }

             // Keeps the current selection in view after the rows have been replaced.
             EnsureVisible(Selected);
             if (initialScroll || (SelectedItems.Count == 0) || GroupBy != priorGroupBy || logbookChanged) {
                 if (SelectDefaultRowHandler != null)
                     SelectDefaultRowHandler.Invoke(this, new EventArgs());
            }
            // Reset only after the event decision, so a logbook change or a grouping change
            // triggers one default selection.
            logbookChanged = false;
            priorGroupBy = GroupBy;
         }
         finally { if (update) EndUpdate(); }
      }

      /// <summary>
      /// Looks up each date's entry and inserts it into a SortedList ordered by the comparer.
      /// SortedList.Add throws ArgumentException when two entries compare as equal. The returned
      /// Values are in comparer order.
      /// </summary>
      protected IList<IAthleteInfoEntry> GetAthleteHistoryItems(IList<DateTime> entryDates, IComparer<IAthleteInfoEntry> comparer) {
         SortedList<IAthleteInfoEntry, IAthleteInfoEntry> historyItems = 
            new SortedList<IAthleteInfoEntry,IAthleteInfoEntry>(comparer);

         foreach (DateTime date in entryDates) {
            IAthleteInfoEntry entry = logbook.Athlete.InfoEntries.EntryForDate(date);   
            historyItems.Add(entry, entry);
         }
         return historyItems.Values;
      }

      protected override void RefreshContextMenu() {
         // The menu is rebuilt from scratch: copy text, a separator, the group-by submenu when one
         // is available, then list settings.
         ContextMenuStrip = new STContextMenu(VisualTheme);
         ContextMenuStrip.Items.Add(CreateCopyTextToClipboardMenuItem());
         ContextMenuStrip.Items.Add(new System.Windows.Forms.ToolStripSeparator());
         System.Windows.Forms.ToolStripMenuItem groupByMenuItem = CreateGroupByMenuItem();
         if (groupByMenuItem != null) {
            ContextMenuStrip.Items.Add(groupByMenuItem);
         }
         ContextMenuStrip.Items.Add(CreateListSettingsMenuItem());
      }

      private void SetLogbook(ILogbook logbook) {
         // Same reference means nothing to do; a null assignment still clears listeners and rows.
         if (this.logbook == logbook)
            return;

         logbookChanged = true;

         // Listeners are removed while this.logbook still holds the old logbook, so the old
         // logbook and its athlete are unsubscribed before the field is replaced.
         RemoveLogbookListeners();
         RemoveAthleteListeners();

         this.logbook = logbook;
         labelProvider.Logbook = Logbook;
         labelProvider.Athlete = logbook?.Athlete;

         // Custom columns must be rebuilt for the new logbook before SetAvailableColumns publishes
         // them.
         CreateCustomFieldColumns();

         AddLogbookListeners();
         AddAthleteListeners();

         SetAvailableColumns();
         RefreshRowData();
      }

      private IComparer<IAthleteInfoEntry> CreateRowComparer() {
         AthleteInfoEntryComparer comparer = AthleteInfoEntryComparer.Create(
            Logbook, SortColumn, SortAscend);
         // AthleteInfoEntryComparer.Create may return null; the default comparer is used then so
         // sorting always has an order.
         if (comparer != null) { return comparer; }
         return AthleteInfoEntryComparer.Default();
      }

      private ArrayList UngroupedItems(IList<IAthleteInfoEntry> athleteHistoryItems, IComparer<IAthleteInfoEntry> comparer) {
         ArrayList items = new ArrayList();
         // The first row is the current summary group built with the same comparer, so the flat
         // list shows a summary line above the entries.
         items.Add(GroupedAthleteInfoEntries.CurrentGroup(comparer));
         foreach (IAthleteInfoEntry item in athleteHistoryItems) {
            items.Add(item);
         }
         return items;
      }

      private void AddLogbookListeners() {
         if (logbook != null) {
            // Handles a single kind of logbook change, custom field definitions, in
            // OnLogbookPropertyChanged.
            logbook.PropertyChanged += 
               new System.ComponentModel.PropertyChangedEventHandler(OnLogbookPropertyChanged);
         }
      }

      private void RemoveLogbookListeners() {
         if (logbook != null) {
            // Removal works with a new delegate because delegates over the same method and target
            // compare equal.
            logbook.PropertyChanged -= 
               new System.ComponentModel.PropertyChangedEventHandler(OnLogbookPropertyChanged);
         }
      }

      private void AddAthleteListeners() {
         if (logbook != null) {
            // Uses logbook.Athlete without a null check, so a non-null logbook is expected to have
            // an athlete.
            logbook.Athlete.PropertyChanged +=
               new System.ComponentModel.PropertyChangedEventHandler(OnAthletePropertyChanged);
         }
      }

      private void RemoveAthleteListeners() {
         if (logbook != null) {
            logbook.Athlete.PropertyChanged -=
               new System.ComponentModel.PropertyChangedEventHandler(OnAthletePropertyChanged);
         }
      }

      /// <summary>
      /// Only changes to the custom field definitions matter here. When raised off the UI thread,
      /// the column rebuild runs synchronously on the UI thread through Invoke.
      /// </summary>
      private void OnLogbookPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
         switch (e.PropertyName) {
         case "CustomDataFieldDefinitions":
            {
               if (InvokeRequired) {
                  System.Windows.Forms.MethodInvoker invoker = () => 
                  {
                     CreateCustomFieldColumns();
                     SetAvailableColumns();                        
                  };
                  Invoke(invoker);
               }
               else {
                  CreateCustomFieldColumns();
                  SetAvailableColumns();                     
               }
            }
            break;
         }
      }

      private void OnAthletePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
         // Nothing is marshalled or refreshed before the window handle exists, since BeginInvoke
         // needs a handle.
         if (!IsHandleCreated) {
            return;
         }
         if (InvokeRequired) {
            System.Windows.Forms.MethodInvoker invoker = () => { OnAthletePropertyChanged(sender, e); };
            // The call is posted and the event thread continues without waiting; on the UI thread
            // it re-enters this method and passes the checks above.
            BeginInvoke(invoker); // not Invoke
            return;
         }

         // Only a change to the athlete's info entries rebuilds the rows.
         if (e.PropertyName == "InfoEntries")
            RefreshRowData();
      }

      #region Columns

      private void CreateDefaultColumns() {
         // The returned column is stored so the EnergyUnits setter can update its header text
         // later.
         energyConsumedColumnInfo = AddDefaultColumns(defaultColumns, energyUnits);
      }

      /// <summary>
      /// Adds the list's own columns to defaultColumns and returns the Calories Consumed column.
      /// </summary>
      internal static EnergyUnitsColumnInfo AddDefaultColumns(IDictionary<string, IListColumnDefinition> defaultColumns, Energy.Units energyUnits) {
         // Header text depends on the unit: one resource id for calories, another for kilojoules,
         // registered with SetTextResourceId below.
         EnergyUnitsColumnInfo energyConsumedColumnInfo = new EnergyUnitsColumnInfo(energyUnits,
                    ColumnIds.CaloriesConsumed,
                    "Common_Label_CaloriesConsumed",
                    "", 100, System.Drawing.StringAlignment.Far);
         energyConsumedColumnInfo.SetTextResourceId(Energy.Units.Calories, "Common_Label_CaloriesConsumed");
         energyConsumedColumnInfo.SetTextResourceId(Energy.Units.Kilojoules, "Common_Label_KilojoulesConsumed");

         // Numeric columns are right-aligned (Far), text columns left-aligned (Near), and blood
         // pressure and photo centred; widths match allColumnPreferences.
         AddColumn(defaultColumns,
             TextFromResource(ColumnIds.Date,
             "Common_Label_Date", "", 
             100, System.Drawing.StringAlignment.Near));
         AddColumn(defaultColumns,
             TextFromResource(ColumnIds.Weight,
             "Common_Label_Weight", "",
             60, System.Drawing.StringAlignment.Far));
         AddColumn(defaultColumns,
             TextFromResource(ColumnIds.BodyFatPct,
             "Common_Label_BodyFatPct", "",
             80, System.Drawing.StringAlignment.Far));
         AddColumn(defaultColumns,
             TextFromResource(ColumnIds.BMI,
             "Common_Label_BMI", "",
             60, System.Drawing.StringAlignment.Far));
         AddColumn(defaultColumns,
             TextFromResource(ColumnIds.Skinfold,
             "Common_Label_Skinfold", "",
             80, System.Drawing.StringAlignment.Far));
         AddColumn(defaultColumns,
             TextFromResource(ColumnIds.RestingHeartRate,
             "Common_Label_RestingHR", "",
             80, System.Drawing.StringAlignment.Far));
         AddColumn(defaultColumns,
             TextFromResource(ColumnIds.MaximumHeartRate,
             "Common_Label_MaxHR", "",
             80, System.Drawing.StringAlignment.Far));
         AddColumn(defaultColumns,
             TextFromResource(ColumnIds.BloodPressure,
             "Common_Label_BloodPressure", "",
             80, System.Drawing.StringAlignment.Center));
         AddColumn(defaultColumns, energyConsumedColumnInfo);
         AddColumn(defaultColumns,
             TextFromResource(ColumnIds.Mood,
             "Common_Label_Mood", "",
             120, System.Drawing.StringAlignment.Near));
         AddColumn(defaultColumns,
             TextFromResource(ColumnIds.SleepHours,
             "Common_Label_SleepHours", "",
             100, System.Drawing.StringAlignment.Far));
         AddColumn(defaultColumns,
             TextFromResource(ColumnIds.SleepQuality,
             "Common_Label_SleepQuality", "",
             120, System.Drawing.StringAlignment.Near));
         AddColumn(defaultColumns,
             TextFromResource(ColumnIds.Sick,
             "Common_Label_Sick", "",
             150, System.Drawing.StringAlignment.Near));
         AddColumn(defaultColumns,
             TextFromResource(ColumnIds.Injured,
             "Common_Label_Injured", "",
             150, System.Drawing.StringAlignment.Near));
         AddColumn(defaultColumns,
             TextFromResource(ColumnIds.MissedWorkout,
             "Common_Label_MissedWorkout", "",
             150, System.Drawing.StringAlignment.Near));
         AddColumn(defaultColumns,
             TextFromResource(ColumnIds.Diary,
             "Common_Label_Diary", "",
             150, System.Drawing.StringAlignment.Near));
         AddColumn(defaultColumns,
             TextFromResource(ColumnIds.Photo,
             "Common_Label_Photo", "",
             80, System.Drawing.StringAlignment.Center));
         return energyConsumedColumnInfo;
      }

      private static void AddColumn(IDictionary<string, IListColumnDefinition>
            columns, IListColumnDefinition column) {
         // Dictionary.Add throws on a repeated id, so each column id may appear once.
         columns.Add(column.Id, column);
      }

      private void CreateCustomFieldColumns() {
         // Without an application instance the method returns before clearing, leaving
         // customFieldColumns as it was.
         if (Application.Instance == null) {
            return;
         }

         customFieldColumns.Clear();

         // An unlicensed application or a missing logbook leaves the custom columns empty.
         if (!Application.Instance.IsLicensed || logbook == null) {
            return;
         }

         // Only fields defined for athlete info entries become columns; a repeated column id would
         // make Add throw.
         IList<ICustomDataFieldDefinition> activityCustomFields = CustomDataFieldDefinition.FieldDefinitionsForObjectType(
             logbook.CustomDataFieldDefinitions, typeof(IAthleteInfoEntry));
         foreach (ICustomDataFieldDefinition field in activityCustomFields) {
            string id = CustomDataFieldColumnInfo.ColumnId(field);
            customFieldColumns.Add(id, new CustomDataFieldColumnInfo(field));
         }
      }

      private void SetAvailableColumns() {
         List<IListColumnDefinition> allColumns = new List<IListColumnDefinition>();
         // Built-in columns come first, then custom field columns, in the order the list offers
         // them.
         allColumns.AddRange(defaultColumns.Values);
         foreach (IListColumnDefinition column in customFieldColumns.Values) {
            allColumns.Add(column);
         }
         AvailableColumns = allColumns;
      }

      private IList<GroupByInfo> CreateAvailableGroupBy() {
         IList<GroupByInfo> availableGroupBy = new List<GroupByInfo>();
         // None is offered first, then Week, Month and YearMonth; labels come from the current UI
         // culture's resources.
         availableGroupBy.Add(new GroupByInfo(GroupedAthleteInfoEntries.GroupBy.None.ToString(),
             CommonResources.Text.LabelNone, false));
         availableGroupBy.Add(new GroupByInfo(GroupedAthleteInfoEntries.GroupBy.Week.ToString(),
             CommonResources.Text.LabelWeek, false));
         availableGroupBy.Add(new GroupByInfo(GroupedAthleteInfoEntries.GroupBy.Month.ToString(),
             CommonResources.Text.LabelMonth, false));
         availableGroupBy.Add(new GroupByInfo(GroupedAthleteInfoEntries.GroupBy.YearMonth.ToString(),
             CommonResources.Text.LabelYearMonth, false));
         return availableGroupBy;
      }
      #endregion

      #region Control Designer Code
      /// <summary>
      /// Nothing to initialise; the constructor sets up columns and providers itself.
      /// </summary>
      private void InitializeComponent() {
      }
      #endregion

      /// <summary>
      /// Supplies cell text and images for entries and groups; the outer list pushes the grouping,
      /// logbook, athlete and units into it.
      /// </summary>
      private class GroupedAthleteInfoEntriesLabelProvider : DefaultLabelProvider, IClipboardTextProvider {
         private GroupedAthleteInfoEntries.GroupBy        groupBy;
         private ILogbook                                 logbook;
         private IAthlete                                 athlete;
         private Weight.Units                             weightUnits = Weight.Units.Kilograms;
         private Energy.Units                             energyUnits = Energy.Units.Kilojoules;

         /// <summary>
         /// The tree list argument is not stored.
         /// </summary>
         public GroupedAthleteInfoEntriesLabelProvider(TreeList treeList) : base() { }

         public GroupedAthleteInfoEntries.GroupBy GroupBy {
            set { groupBy = value; }
         }

         public ILogbook Logbook {
            get { return logbook; }
            set { logbook = value; }
         }


         public IAthlete Athlete {
            set { athlete = value; }
         }

         public Weight.Units WeightUnits {
            get { return weightUnits; }
            set { weightUnits = value; }
         }

         public Energy.Units EnergyUnits {
            get { return energyUnits; }
            set { energyUnits = value; }
         }

         string IClipboardTextProvider.GetText(object element, Column column) {
            // Clipboard text differs from screen text only through the clipboardFormat flag, which
            // DiaryText uses; custom field text is always built with it false.
            return GetText(element, column, true);
         }

         public override string GetText(object element, Column column) {
            return GetText(element, column, false);
         }

         virtual protected string GetText(object element, Column column, bool clipboardFormat) {
            // With no athlete every cell is empty, which covers the state before a logbook is set.
            if (athlete == null)
               return "";

            if (element is GroupedAthleteInfoEntries) {
               // A group row shows its name only in the first displayed column; a blank name shows
               // the "(None)" label instead.
               if (column.Parent.Columns.IndexOf(column) == 0) {
                  string text = ((GroupedAthleteInfoEntries)element).GroupName;
                  if (text.Trim().Length == 0) {
                     text = CommonResources.Text.LabelNoneParens;
                  }
                  return text;
               }
            }

            IAthleteInfoEntry entry = null;
            GroupedAthleteInfoEntries group = null;
            if (element is IAthleteInfoEntry) {
               entry = (IAthleteInfoEntry)element;
            }
            else if (element is GroupedAthleteInfoEntries) {
               group = (GroupedAthleteInfoEntries)element;
               // Other group columns show the athlete's last entry as of the group's end date,
               // which point-in-time measures such as weight and heart rate use directly.
               entry = athlete.InfoEntries.LastEntryAsOfDate(group.EndDate);
            }
            else { return ""; }

            switch (column.Id) {
               // Date, calories, mood, sleep, sick, injured, missed workout and diary take the
               // group into account; the measurement columns read only the entry.
               case ColumnIds.Date:             return DateText(group, entry);

               case ColumnIds.Weight:           return WeightText(entry);

               case ColumnIds.BodyFatPct:       return TextUtils.ToString(entry.BodyFatPercentage, "N1");

               case ColumnIds.BMI:              return TextUtils.ToString(entry.BMI, "N1");

               case ColumnIds.Skinfold:         return TextUtils.ToString(entry.Skinfold, "N1");

               case ColumnIds.RestingHeartRate: return TextUtils.ToString(entry.RestingHeartRatePerMinute, "N1");

               case ColumnIds.MaximumHeartRate: return TextUtils.ToString(entry.MaximumHeartRatePerMinute, "N1");

               case ColumnIds.BloodPressure:    return BloodPressureText(entry);

               case ColumnIds.CaloriesConsumed: return CaloriesConsumedText(group, entry);

               case ColumnIds.Mood:             return MoodText(group, entry);

               case ColumnIds.SleepHours:       return SleepHoursText(group, entry);

               case ColumnIds.SleepQuality:     return SleepQualityText(group, entry);

               case ColumnIds.Injured:          return InjuredText(group, entry);

               case ColumnIds.Sick:             return SickText(group, entry);

               case ColumnIds.MissedWorkout:    return MissedWorkoutText(group, entry);

               case ColumnIds.Diary:            return DiaryText(group, entry, clipboardFormat);

               // An entry with a photo returns null text so that only the camera image from
               // GetImage is drawn.
               case ColumnIds.Photo:            if (entry.Photo != null) return null; else return "";
                  
               default:
                  // A custom column id has two dot-separated parts; the second part is the field
                  // id looked up in the logbook.
                  string[] parts = column.Id.Split(new char[] { '.' });
                  if (parts.Length == 2 && parts[0] == "Custom") {
                     return CustomDataFieldText(element, parts[1], false);
                  }
                  break;
            }
            // Ids that match no case fall back to the base provider's text.
            return base.GetText(element, column);
         }

         public override System.Drawing.Image GetImage(object element, Column column) {
            // The camera image marks an entry with a photo, or a group containing at least one
            // entry that has one.
            if (column.Id == ColumnIds.Photo) {
               if (!ElementHasPhoto(element))
                  return null;
               else return CommonResources.Images.Camera16;
            }
            return base.GetImage(element, column);
         }

         #region Columns
         private string DateText(GroupedAthleteInfoEntries group, IAthleteInfoEntry entry) {
            // Group rows show no date; their name is already in the first column. An entry whose
            // time is not midnight gets its short time appended after " - ".
            if (group == null) {
               string str = entry.Date.ToShortDateString();
               if (entry.Date.Hour != 0 || entry.Date.Minute != 0 || entry.Date.Second != 0) {
                  str = str + " - " + entry.Date.ToShortTimeString();
               }
               return str;
            }
            return "";
         }

         private string WeightText(IAthleteInfoEntry entry) {
            // NaN marks a missing weight; stored kilograms are converted to the chosen unit before
            // formatting.
            if (float.IsNaN(entry.WeightKilograms))
               return "";
            else {
               double num = Weight.Convert((double)entry.WeightKilograms,
                   Weight.Units.Kilograms, weightUnits);
               return Weight.ToString(num, weightUnits);
            }
         }

         private string BloodPressureText(IAthleteInfoEntry entry) {
            string text = TextUtils.ToString(entry.SystolicBloodPressure, "");
            string text2 = TextUtils.ToString(entry.DiastolicBloodPressure, "");
            // The " / " separator is added only when both the systolic and diastolic values
            // produce text; otherwise the single value, or nothing, is shown.
            if (text.Length > 0 && text2.Length > 0) {
               text += " / ";
            }
            return text + text2;
         }

         private string CaloriesConsumedText(GroupedAthleteInfoEntries group, IAthleteInfoEntry entry) {
            // A group shows the athlete's total over its start-to-end range, an entry shows its
            // own value; both are stored in calories and converted only when not NaN.
            float num = group != null ? DravoVanSoftware.SportTracks.Data.Athlete.TotalCalories(athlete, group.StartDate, group.EndDate) : entry.CaloriesConsumed;
            if (!float.IsNaN(num)) {
               num = (float)Energy.Convert((double)num, Energy.Units.Calories, energyUnits);
            }
            return TextUtils.ToString(num, "N0");
         }

         private string MoodText(GroupedAthleteInfoEntries group, IAthleteInfoEntry entry) {
            // A group shows the average mood over its date range; the number is turned into text
            // by the mood labels.
            int num = group != null ? DravoVanSoftware.SportTracks.Data.Athlete.AverageMood(athlete, group.StartDate, group.EndDate) : entry.Mood;
            return DravoVanSoftware.SportTracks.Data.Athlete.MoodText(num);
         }

         private string SleepHoursText(GroupedAthleteInfoEntries group, IAthleteInfoEntry entry) {
            // A group shows the average sleep hours over its date range, an entry its own value.
            float num = group != null ? DravoVanSoftware.SportTracks.Data.Athlete.AverageSleepHours(athlete, group.StartDate, group.EndDate) : entry.SleepHours;
            return TextUtils.ToString(num, "");
         }

         private string SleepQualityText(GroupedAthleteInfoEntries group, IAthleteInfoEntry entry) {
            int num = group != null ? DravoVanSoftware.SportTracks.Data.Athlete.AverageSleepQuality(athlete, group.StartDate, group.EndDate) : entry.SleepQuality;
            // Sleep quality uses the same text mapping as mood.
            return DravoVanSoftware.SportTracks.Data.Athlete.MoodText(num);
         }

         private string InjuredText(GroupedAthleteInfoEntries group, IAthleteInfoEntry entry) {
            // A group shows how many injured days fall in its range; an entry shows its note, or
            // "Yes" when flagged without a note.
            if (group != null) {
               return DaysText(DravoVanSoftware.SportTracks.Data.Athlete.TotalInjuredDays(athlete, group.StartDate, group.EndDate));
            }
            return TextOrYes(entry.InjuredText, entry.Injured);
         }

         private string SickText(GroupedAthleteInfoEntries group, IAthleteInfoEntry entry) {
            // A group shows how many sick days fall in its range; an entry shows its note or
            // "Yes".
            if (group != null) {
               return DaysText(DravoVanSoftware.SportTracks.Data.Athlete.TotalSickDays(athlete, group.StartDate, group.EndDate));
            }
            return TextOrYes(entry.SickText, entry.Sick);
         }

         private string MissedWorkoutText(GroupedAthleteInfoEntries group, IAthleteInfoEntry entry) {
            // A group shows how many missed workout days fall in its range; an entry shows its
            // note or "Yes".
            if (group != null) {
               return DaysText(DravoVanSoftware.SportTracks.Data.Athlete.TotalMissedDays(athlete, group.StartDate, group.EndDate));
            }
            return TextOrYes(entry.MissedWorkoutText, entry.MissedWorkout);
         }

         private string DiaryText(GroupedAthleteInfoEntries group, IAthleteInfoEntry entry, bool clipboardFormat) {
            string diaryText = "";
            // A group shows a count of diary entries in its range instead of the diary text
            // itself.
            if (group != null) {
               diaryText = EntriesText(DravoVanSoftware.SportTracks.Data.Athlete.TotalDiaryEntries(athlete, group.StartDate, group.EndDate));
            }
            else {
               diaryText = entry.DiaryText;
            }
            if (clipboardFormat) {
               // Multi-line diary text is reformatted by TextUtils for the clipboard only when
               // copying.
               diaryText = TextUtils.MultilineTextToClipboard(diaryText);
            }
            return diaryText;
         }

         private string DaysText(int total) {
            // More than one day uses the plural format, so 3 becomes the plural text with 3;
            // exactly 1 uses the singular text; zero or less shows nothing.
            if (total > 1) {
               return  string.Format(Properties.Resources.UI_Views_Athlete_MainWindow_treeHistory_NDaysColumn_Text, total);
            }
            if (total > 0) {
               return Properties.Resources.UI_Views_Athlete_MainWindow_treeHistory_1DayColumn_Text;
            }
            return "";
         }

         private string EntriesText(int total) {
            // Same rule as DaysText: plural format above 1, singular text for 1, empty for zero or
            // less.
            if (total > 1) {
               return string.Format(Properties.Resources.UI_Views_Athlete_MainWindow_treeHistory_NEntriesColumn_Text, total);
            }
            if (total > 0) {
               return Properties.Resources.UI_Views_Athlete_MainWindow_treeHistory_1EntryColumn_Text;
            }
            return "";
         }

         /// <summary>
         /// A null or empty note shows "Yes" only when flagged; otherwise the note itself is shown,
         /// or "" for a null note.
         /// </summary>
         private string TextOrYes(string text, bool value) {
            if ((text == null || text.Length == 0) && value) {
               return CommonResources.Text.LabelYes;
            }
            return text ?? "";
         }

         private bool ElementHasPhoto(object element) {
            // For a group, any contained item with a photo is enough.
            if (element is IAthleteInfoEntry) {
               return ((IAthleteInfoEntry)element).Photo != null;
            }
            else if (element is GroupedAthleteInfoEntries) {
               foreach(IAthleteInfoEntry entry in ((GroupedAthleteInfoEntries)element).AllContainedItems) {
                  if (entry.Photo != null) {
                     return true;
                  }
               }
            }
            return false;
         }
         #endregion

         #region Custom columns
         private string CustomDataFieldText(object element, string fieldId, bool clipboardFormat) {
            // A field id that the logbook no longer defines gives empty text.
            ICustomDataFieldDefinition field = CustomDataFieldDefinition.FieldDefinitionForId(logbook, fieldId);
            if (field == null) { return ""; }

            CustomDataTypeUI.IUIHandler handler = CustomDataTypeUI.Instance.GetUIHandler(field.DataType);
            if (element is IAthleteInfoEntry) {
               // if we can't load the UI handler for whatever reason then don't draw text
               if (handler == null) { return ""; }
               return handler.ListItemText(field, ((IAthleteInfoEntry)element), clipboardFormat);
            }
            else if (element is GroupedAthleteInfoEntries) {
                List<ICustomDataValueCollection> dataValues = new List<ICustomDataValueCollection>();
                GroupedAthleteInfoEntries group = (GroupedAthleteInfoEntries)element;
                // The summary row named "_Current_" aggregates every entry the athlete has, not
                // just the group's own items.
                if (group.GroupHierarchy == "_Current_") {
                    IList<DateTime> entryDates = athlete.InfoEntries.EntryDates;
                    foreach (DateTime entryDate in entryDates) {
                        dataValues.Add(athlete.InfoEntries.EntryForDate(entryDate));
                    }
                } else {
                    foreach (IAthleteInfoEntry entry in group.AllContainedItems) {
                        dataValues.Add(entry);
                    }
                }
               // if we can't load the UI handler for whatever reason then don't draw text
               if (handler == null) { return ""; }
               // Group text is built by the field type's handler from all the collected entries.
               return handler.ListGroupText(field, dataValues, clipboardFormat);
            }
            return "";
         }
         #endregion

      }

      /// <summary>
      /// Highlights group rows that cannot be expanded with a background and bold text; all other
      /// rows use the base styling.
      /// </summary>
      private class AthleteHistoryRowDataRenderer : DefaultRowDataRenderer {
         public AthleteHistoryRowDataRenderer(TreeList tree) : base(tree) { }

         protected override RowDecoration GetRowDecoration(object element) {
            // Only non-expandable group rows are shaded; entries and expandable groups get no
            // decoration.
            if (element is GroupedAthleteInfoEntries &&
                  !((GroupedAthleteInfoEntries)element).IsExpandable) {
               return RowDecoration.Background;
            }
            return RowDecoration.None;
         }

         protected override System.Drawing.FontStyle GetCellFontStyle(
                 object element, Column column) {
            // The same non-expandable group rows are drawn in bold; everything else keeps the base
            // font style.
            if (element is GroupedAthleteInfoEntries &&
                  !((GroupedAthleteInfoEntries)element).IsExpandable) {
               return System.Drawing.FontStyle.Bold;
            }
            return base.GetCellFontStyle(element, column);
         }
      }
   }
}
