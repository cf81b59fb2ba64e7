/*
 * Shows a logbook's activities in a tree list, either as a flat sorted list or as groups built by
 * GroupedActivities, with columns drawn from three pools: fixed default columns, per-zone-category
 * columns and custom data field columns. Setting Logbook rebuilds the zone and custom pools from
 * that logbook, subscribes to its activity collection, its own property changes and each
 * activity's PropertyChanged, then refreshes the rows. Unit and display settings are stored in
 * fields and pushed both to the unit-aware column definitions and to a shared label provider; the
 * setters depend on the constructor having created both first. A row refresh filters by category,
 * sorts with an ActivityComparer for the current sort column, groups if asked, and re-selects the
 * row for the application's calendar date on the first build, after a logbook change, or when the
 * grouping changed and nothing is selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Events;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Comparer;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.UI.Controls;
using LengthUnitsColumnInfo = DravoVanSoftware.SportTracks.UI.ListColumnInfo.LengthUnitsColumnInfo;
using SpeedUnitsColumnInfo = DravoVanSoftware.SportTracks.UI.ListColumnInfo.SpeedUnitsColumnInfo;
using EnergyUnitsColumnInfo = DravoVanSoftware.SportTracks.UI.ListColumnInfo.EnergyUnitsColumnInfo;
using ActivityZoneColumnInfo = DravoVanSoftware.SportTracks.UI.ListColumnInfo.ActivityZoneColumnInfo;
using CustomDataFieldColumnInfo = DravoVanSoftware.SportTracks.UI.ListColumnInfo.CustomDataFieldColumnInfo;
using HeartRateZoneColumn = DravoVanSoftware.SportTracks.UI.ListColumnInfo.HeartRateZoneColumn;
using SpeedZoneColumn = DravoVanSoftware.SportTracks.UI.ListColumnInfo.SpeedZoneColumn;
using ClimbZoneColumn = DravoVanSoftware.SportTracks.UI.ListColumnInfo.ClimbZoneColumn;
using CadenceZoneColumn = DravoVanSoftware.SportTracks.UI.ListColumnInfo.CadenceZoneColumn;
using PowerZoneColumn = DravoVanSoftware.SportTracks.UI.ListColumnInfo.PowerZoneColumn;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Controls
{
	/// <summary>
	/// Supplies ConfiguredTreeList with its column definitions, row data, sorting, grouping and
	/// context menu, and keeps them in step with the attached logbook through event handlers.
	/// </summary>
	class ActivityList : ConfiguredTreeList
	{
    #region Private fields

    #region Columns

    /// <summary>
    /// Column id strings used as keys in the column dictionaries, as preference ids and as sort
    /// column names. The code always refers to the constants, so their string values are what gets
    /// matched: the constant MaxGrade holds "MaxMaxGrade" and MaxAvgGrade holds "MaxGrade", and the
    /// cadence and power pairs follow the same pattern.
    /// </summary>
    public class ColumnIds
    {
        #region Default Columns

        public const string StartTime = @"StartTime";
        public const string DayOfWeek = @"DayOfWeek";
        public const string TimeOfDayText = @"TimeOfDayText";
        public const string CategoryPath = @"CategoryPath";
        public const string CategoryName = @"CategoryName";
        public const string Location = @"Location";
        
        public const string TotalDistance = @"TotalDistance";
        public const string ShortestDistance = @"ShortestDistance";
        public const string LongestDistance = @"LongestDistance";
        public const string DistanceRange = @"DistanceRange";
        
        public const string Climb = @"Climb";
        public const string Ascend = @"Ascend";
        public const string Descend = @"Descend";
        
        /// <summary>
        /// These grade, cadence and power strings equal names used in ActivityComparer.Columns,
        /// which is what lets a SortColumn such as "MaxMaxGrade" find its entry in sortPropertyMap.
        /// </summary>
        public const string AvgGrade = @"AvgGrade";
        public const string MaxGrade = @"MaxMaxGrade";
        public const string MaxAvgGrade = @"MaxGrade";
        
        public const string TotalTime = @"TotalTime";
        public const string EndTime = @"EndTime";
        public const string StoppedTime = @"StoppedTime";
        
        public const string AvgPace = @"AvgPace";
        public const string AvgSpeed = @"AvgSpeed";
        public const string MaxPace = @"MaxPace";
        public const string MaxSpeed = @"MaxSpeed";

        public const string TotalCalories = @"TotalCalories";
        public const string Intensity = @"Intensity";
        
        public const string AvgHR = @"AvgHR";
        public const string MaxAvgHR = @"MaxAvgHR";
        public const string MaxHR = @"MaxHR";
        
        public const string AvgCadence = @"AvgCadence";
        public const string MaxCadence = @"MaxMaxCadence";
        public const string MaxAvgCadence = @"MaxCadence";

        public const string AvgPower = @"AvgPower";
        public const string MaxPower = @"MaxMaxPower";
        public const string MaxAvgPower = @"MaxPower";
        
        public const string Name = @"Name";
        public const string Notes = @"Notes";
        public const string Weather = @"Weather";
        
        public const string DataTracks = @"DataTracks";

        public const string NumActivities = @"NumActivities";

        /// <summary>
        /// Each interval id below is registered wrapped in RestActiveColumnInfoAdapter, which adds
        /// the rest or active label and group to the header of the shared base label.
        /// </summary>
        public const string IntervalRestTime = @"IntervalRestTime";
        public const string IntervalRestDistance = @"IntervalRestDistance";
        public const string IntervalRestAvgPace = @"IntervalRestAvgPace";
        public const string IntervalRestAvgSpeed = @"IntervalRestAvgSpeed";
        public const string IntervalRestAvgHR = @"IntervalRestAvgHR";
        public const string IntervalRestAvgCadence = @"IntervalRestAvgCadence";
        public const string IntervalRestAvgPower = @"IntervalRestAvgPower";
        public const string IntervalActiveTime = @"IntervalActiveTime";
        public const string IntervalActiveDistance = @"IntervalActiveDistance";
        public const string IntervalActiveAvgPace = @"IntervalActiveAvgPace";
        public const string IntervalActiveAvgSpeed = @"IntervalActiveAvgSpeed";
        public const string IntervalActiveAvgHR = @"IntervalActiveAvgHR";
        public const string IntervalActiveAvgCadence = @"IntervalActiveAvgCadence";
        public const string IntervalActiveAvgPower = @"IntervalActiveAvgPower";

        /// <summary>
        /// Base ids only: zone columns append a zone category index, and visible preferences append
        /// a further zone index, for example HeartRateZoneTimePct.1.3 for zone 3 of the second
        /// heart rate zone category.
        /// </summary>
        public const string HeartRateZoneTimePct = @"HeartRateZoneTimePct";
        public const string SpeedZoneTimePct = @"SpeedZoneTimePct";
        public const string ClimbZoneTimePct = @"ClimbZoneTimePct";
        public const string CadenceZoneTimePct = @"CadenceZoneTimePct";
        public const string PowerZoneTimePct = @"PowerZoneTimePct";

        /// <summary>
        /// The athlete ids are registered under the athlete view title resource as their group
        /// name, which sets them apart from the ungrouped activity columns.
        /// </summary>
        public const string AthleteWeight = @"AthleteWeight";
        public const string AthleteBodyFatPct = @"AthleteBodyFat";
        public const string AthleteBMI = @"AthleteBMI";
        public const string AthleteRestingHeartRate = @"AthleteRestingHeartRate";
        public const string AthleteMaximumHeartRate = @"AthleteMaximumHeartRate";
        public const string AthleteBloodPressure = @"AthleteBloodPressure";
        public const string AthleteCaloriesConsumed = @"AthleteCaloriesConsumed";
        public const string AthleteMood = @"AthleteMood";
        public const string AthleteSleepHours = @"AthleteSleepHours";
        public const string AthleteSleepQuality = @"AthleteSleepQuality";
        public const string AthleteSick = @"AthleteSick";
        public const string AthleteInjured = @"AthleteInjured";
        public const string AthleteMissedWorkout = @"AthleteMissedWorkout";

        public const string SwimLengths = @"SwimLengths";
        public const string SwimTotalStrokes = @"SwimTotalStrokes";
        public const string SwimAverageStrokes = @"SwimAverageStrokes";
        public const string SwimStrokeType = @"SwimStrokeType";
        public const string SwimSWOLF = @"SwimSWOLF";
        public const string SwimEfficiency = @"SwimEfficiency";
        public const string SwimStrokeRate = @"SwimStrokeRate";

        #endregion
    }

    /// <summary>
    /// Energy column used only for calories consumed. It differs from its base only by setting the
    /// inherited bResourceIds flag; CreateDefaultColumns then registers one header resource id per
    /// energy unit for it.
    /// </summary>
    public class EnergyConsumedColumnInfo : EnergyUnitsColumnInfo
    {
        public EnergyConsumedColumnInfo(Energy.Units units, string id, string text, string groupName, int width, StringAlignment align)
            : base(units, id, text, groupName, width, align)
        {
            bResourceIds = true;
        }
      }

    /// <summary>
    /// Default width for each known column id, filled once by the static constructor and shared by
    /// all instances. The entry with id "Custom" is the only one not tied to a ColumnIds constant.
    /// </summary>
    static readonly ICollection<ListColumnPreferences> allColumnPreferences = new List<ListColumnPreferences>();
    /// <summary>
    /// The nine preferences a new list shows; assigned once in the static constructor from
    /// allColumnPreferences.
    /// </summary>
    static readonly IList<ListColumnPreferences> defaultColumnPreferences;

    /// <summary>
    /// Formats cell text and holds its own copy of every display setting. The unit setters,
    /// SetGroupBy and SetLogbook all write to it without a null check, so the constructor's
    /// SetLabelProvider call has to come before any of them.
    /// </summary>
    GroupedActivitiesLabelProvider labelProvider;
    Length.Units distanceUnits = Length.Units.Mile;
    Length.Units elevationUnits = Length.Units.Foot;
    Weight.Units weightUnits = Weight.Units.Pound;
    Energy.Units energyUnits = Energy.Units.Joule;
    Temperature.Units temperatureUnits = Temperature.Units.Fahrenheit;
    HeartRate.PercentTypes heartRatePercentType;
    IZoneCategory climbZone = DravoVanSoftware.SportTracks.Data.ClimbZone.DefaultZoneCategory;

    /// <summary>
    /// Null means no category filter; CreateRowFilter then returns a filter that accepts every
    /// activity.
    /// </summary>
    IActivityCategory activityCategoryFilter;
    ILogbook logbook;
    /// <summary>
    /// Set by SetLogbook and cleared by the next DoRefreshRowData, so a newly attached logbook gets
    /// its selection re-chosen by date exactly once.
    /// </summary>
    bool logbookChanged;
    /// <summary>
    /// Names of activity properties whose change always forces a row rebuild; SetPropertyMaps
    /// replaces this empty list with a fixed array.
    /// </summary>
    IList<string> alwaysRefreshProperties = new List<string>();
    /// <summary>
    /// GroupBy string to the activity properties that can move an activity into another group;
    /// consulted only for the current GroupBy.
    /// </summary>
    IDictionary<string, IList<string>> groupPropertyMap = new Dictionary<string, IList<string>>();
    /// <summary>
    /// Sort column id to the activity properties that can change that column's sort order;
    /// consulted only for the current SortColumn.
    /// </summary>
    IDictionary<string, IList<string>> sortPropertyMap = new Dictionary<string, IList<string>>();

    /// <summary>
    /// Distance basis for pace and speed display. Both start at the category default and are copied
    /// into the matching speed column infos and the label provider whenever they change.
    /// </summary>
    Length paceDistance = ActivityCategory.DefaultSpeedLength;
    Length speedDistance = ActivityCategory.DefaultSpeedLength;

    /// <summary>
    /// GroupBy seen at the previous row refresh. Starting at null means the first refresh always
    /// counts as a grouping change.
    /// </summary>
    string priorGroupBy = null;

    /// <summary>
    /// Unit-aware column definitions are kept in fields, not just in defaultColumns, so the unit
    /// setters can change their units in place later.
    /// </summary>
    LengthUnitsColumnInfo totalDistanceColumnInfo;
    LengthUnitsColumnInfo shortestDistanceColumnInfo;
    LengthUnitsColumnInfo longestDistanceColumnInfo;
    LengthUnitsColumnInfo distanceRangeColumnInfo;

    LengthUnitsColumnInfo climbColumnInfo;
    LengthUnitsColumnInfo ascendColumnInfo;
    LengthUnitsColumnInfo descendColumnInfo;

    SpeedUnitsColumnInfo avgPaceColumnInfo;
    SpeedUnitsColumnInfo avgSpeedColumnInfo;
    SpeedUnitsColumnInfo maxPaceColumnInfo;
    SpeedUnitsColumnInfo maxSpeedColumnInfo;

    EnergyUnitsColumnInfo totalCaloriesColumnInfo;

    /// <summary>
    /// Rest and active interval column infos are stored unwrapped so the setters can update their
    /// units, while defaultColumns holds them inside RestActiveColumnInfoAdapter.
    /// </summary>
    LengthUnitsColumnInfo restDistanceColumnInfo;
    SpeedUnitsColumnInfo restAvgPaceColumnInfo;
    SpeedUnitsColumnInfo restAvgSpeedColumnInfo;

    LengthUnitsColumnInfo activeDistanceColumnInfo;
    SpeedUnitsColumnInfo activeAvgPaceColumnInfo;
    SpeedUnitsColumnInfo activeAvgSpeedColumnInfo;

    EnergyUnitsColumnInfo energyConsumedColumnInfo;

    /// <summary>
    /// Default column definitions keyed by column id; filled once by CreateDefaultColumns and never
    /// cleared.
    /// </summary>
    IDictionary<string, IListColumnDefinition> defaultColumns = new Dictionary<string, IListColumnDefinition>();
    /// <summary>
    /// Zone column definitions keyed by "baseId.categoryIndex", for example SpeedZoneTimePct.0;
    /// rebuilt from the logbook by CreateZoneColumns.
    /// </summary>
    Dictionary<string, ActivityZoneColumnInfo> zoneColumns = new Dictionary<string, ActivityZoneColumnInfo>();
    /// <summary>
    /// Custom data field column definitions keyed by CustomDataFieldColumnInfo.ColumnId; rebuilt by
    /// CreateCustomFieldColumns.
    /// </summary>
    Dictionary<string, CustomDataFieldColumnInfo> customFieldColumns = new Dictionary<string, CustomDataFieldColumnInfo>();

    /// <summary>
    /// Activities this list subscribed to. Keeping them here lets RemoveActivityListeners detach
    /// them even after the logbook reference has been replaced.
    /// </summary>
    IList<INotifyPropertyChanged> observedActivities = new List<INotifyPropertyChanged>();

    #endregion
    #region Life cycle

    /// <summary>
    /// Registers default widths for every column id in a fixed order, then derives the default
    /// visible set from them.
    /// </summary>
    static ActivityList()
    {
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.StartTime, 130));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.DayOfWeek, 100));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.TimeOfDayText, 100));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.CategoryPath, 200));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.CategoryName, 160));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Location, 200));

        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.TotalDistance, 90));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.ShortestDistance, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.LongestDistance, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.DistanceRange, 120));

        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Climb, 140));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Ascend, 100));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Descend, 100));

        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AvgGrade, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.MaxAvgGrade, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.MaxGrade, 80));

        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.TotalTime, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.EndTime, 100));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.StoppedTime, 90));

        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AvgPace, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AvgSpeed, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.MaxPace, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.MaxSpeed, 80));

        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.TotalCalories, 60));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Intensity, 120));

        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AvgHR, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.MaxAvgHR, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.MaxHR, 80));

        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AvgCadence, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.MaxAvgCadence, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.MaxCadence, 80));

        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AvgPower, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.MaxAvgPower, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.MaxPower, 80));

        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Name, 200));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Notes, 300));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Weather, 120));

        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.DataTracks, 70));

        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.NumActivities, 100));

        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.IntervalRestTime, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.IntervalRestDistance, 100));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.IntervalRestAvgPace, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.IntervalRestAvgSpeed, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.IntervalRestAvgHR, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.IntervalRestAvgCadence, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.IntervalRestAvgPower, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.IntervalActiveTime, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.IntervalActiveDistance, 100));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.IntervalActiveAvgPace, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.IntervalActiveAvgSpeed, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.IntervalActiveAvgHR, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.IntervalActiveAvgCadence, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.IntervalActiveAvgPower, 80));

        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.HeartRateZoneTimePct, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SpeedZoneTimePct, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.ClimbZoneTimePct, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.CadenceZoneTimePct, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.PowerZoneTimePct, 80));

        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AthleteWeight, 60));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AthleteBodyFatPct, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AthleteBMI, 60));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AthleteRestingHeartRate, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AthleteMaximumHeartRate, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AthleteBloodPressure, 80));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AthleteCaloriesConsumed, 10));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AthleteMood, 120));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AthleteSleepHours, 100));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AthleteSleepQuality, 120));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AthleteSick, 150));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AthleteInjured, 150));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AthleteMissedWorkout, 150));

		// Swim specific columns
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SwimLengths, 100));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SwimTotalStrokes, 100));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SwimAverageStrokes, 100));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SwimStrokeType, 100));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SwimSWOLF, 100));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SwimEfficiency, 100));
        allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SwimStrokeRate, 100));

		// Custom Data field columns
        allColumnPreferences.Add(new ListColumnPreferences("Custom", 100));

        // Picks the preferences for these nine ids out of allColumnPreferences, so their widths
        // come from the entries above.
        defaultColumnPreferences = ListColumnPreferences.PreferencesForIds(allColumnPreferences,
                                                                           new string[] { ColumnIds.StartTime,
                                                                                          ColumnIds.TimeOfDayText,
                                                                                          ColumnIds.Location,
                                                                                          ColumnIds.CategoryPath,
                                                                                          ColumnIds.TotalDistance,
                                                                                          ColumnIds.TotalTime,
                                                                                          ColumnIds.AvgPace,
                                                                                          ColumnIds.AvgSpeed,
                                                                                          ColumnIds.TotalCalories } );
    }

	/// <summary>
	/// Order matters: the column pools have to exist before SetAvailableColumns, and the unit
	/// column infos and label provider have to exist before any unit setter or SetGroupBy can run.
	/// </summary>
	public ActivityList()
    {
      InitializeComponent();
      
      // The zone and custom pools built next are still empty because no logbook is attached yet;
      // SetLogbook fills them later.
      CreateDefaultColumns();
      CreateZoneColumns();
      CreateCustomFieldColumns();
      // Publishes default, zone and custom columns as one list; it has to be called again whenever
      // any of the three pools is rebuilt.
      SetAvailableColumns();
      // The grouping choices use localized labels, which is why UICultureChanged rebuilds this
      // list.
      AvailableGroupBy = CreateAvailableGroupBy();
      VisibleColumns = DefaultColumnPreferences;

      // Builds the property maps once; a second call would fail on the duplicate dictionary keys.
      SetPropertyMaps();

      ContentProvider = new GroupedItemContentProvider<IActivity>();

      // The new provider receives copies of all current settings, which at this point are the
      // field defaults.
      SetLabelProvider(new GroupedActivitiesLabelProvider(this));
      RowDataRenderer = new ActivityListRowDataRenderer(this);

      // Matches the default grouping of None; SetGroupBy switches the expand boxes on for any
      // other grouping.
      ShowPlusMinus = false;

      // watch for zone changes
      if (Application.Instance != null)
      {
        // When a zone category's Zones change, the current visible preferences are put through
        // column selection again. GetColumnIds reduces HeartRateZoneTimePct.0.4 to
        // HeartRateZoneTimePct.0, and SelectNewColumns expands that back out to the new zone
        // count, keeping the width of each zone index that still exists.
        Application.Instance.LogbookEvents.ZoneCategoryPropertyChanged +=
            delegate(object sender, ZoneCategoryPropertyChangeEventArgs e)
            {
              if (e.PropertyName == "Zones")
              {
                IList<ListColumnPreferences> prefs = VisibleColumns;
                VisibleColumns = SelectNewColumns(prefs, GetColumnIds(prefs), AvailableColumns);
              }
            };
      }
    }

    #endregion
    #region Sub classes

    /// <summary>
    /// Draws the Weather and DataTracks cells itself and leaves every other column to the default
    /// renderer.
    /// </summary>
    protected class ActivityListRowDataRenderer : DefaultRowDataRenderer
    {
      public ActivityListRowDataRenderer(TreeList tree)
        : base(tree)
      { }

      protected override void DrawCell(Graphics graphics, DrawItemState rowState, object element, Column column, Rectangle cellRect)
      {
        // Only the column id decides the drawing path, so any column whose id is Weather or
        // DataTracks gets the custom drawing.
        switch (column.Id)
        {
          case Plugin.Activities.Controls.ActivityList.ColumnIds.Weather:
            DrawWeatherColumn(graphics, rowState, element, column, cellRect);
            return;
          case Plugin.Activities.Controls.ActivityList.ColumnIds.DataTracks:
            DrawDataTracksColumn(graphics, rowState, element, column, cellRect);
            return;
        }
        base.DrawCell(graphics, rowState, element, column, cellRect);
      }

      /// <summary>
      /// Draws a 16-pixel condition icon at the left of the cell, then draws the normal cell text
      /// in the rectangle narrowed by 18 pixels: the icon width plus a 2-pixel gap. The text is
      /// shifted by the same amount whether or not an icon was drawn, so text in this column lines
      /// up from row to row.
      /// </summary>
      private void DrawWeatherColumn(Graphics graphics, DrawItemState rowState, object element, Column column, Rectangle cellRect)
      {
        // draw weather icon
        float tempatureC = float.NaN;
        float windSpeedKph = float.NaN;
        float windBearing = float.NaN;
        WeatherConditions.Type conditionsType = WeatherConditions.Type.Unknown;
        string weatherServiceID = string.Empty;
        // The call fills all five values, but only the conditions type is used here; no icon is
        // drawn when the call returns false or when the type is Unknown.
        if (ActivitiesLabelProvider.WeatherInfoForRowElement(element,
                                                             ref tempatureC,
                                                             ref windSpeedKph,
                                                             ref windBearing,
                                                             ref conditionsType,
                                                             ref weatherServiceID))
        {
          if (conditionsType != WeatherConditions.Type.Unknown)
          {
            int x = cellRect.Left;
            // Centers a 16-pixel icon vertically and raises it one pixel; for a cell with Top 100
            // and Height 20, y = 100 + (20 - 16) / 2 - 1 = 101.
            int y = cellRect.Top + (cellRect.Height - 16) / 2 - 1;
            // The bitmap is looked up by a resource name built from the enum value's name, so each
            // WeatherConditions.Type except Unknown needs a matching image resource.
            Image img = (Resources.ResourceManager.GetObject("Image_16_Weather_" + conditionsType.ToString()) as Bitmap);
            graphics.DrawImage(img, x, y);
          }
        }

        // draw standard cell contents
        base.DrawCell(graphics, rowState, element, column,
                      new Rectangle(cellRect.X + 18, cellRect.Y, cellRect.Width - 18, cellRect.Height));
      }

      /// <summary>
      /// Draws four 16-pixel slots from left to right at x, x+16, x+32 and x+48: location, heart
      /// rate, cadence and power. The slots take 64 of the column's default 70 pixels.
      /// </summary>
      private void DrawDataTracksColumn(Graphics graphics, DrawItemState rowState, object element, Column column, Rectangle cellRect)
      {
        IActivity activity = element as IActivity;
        // Group rows are not IActivity, so their cell in this column stays blank.
        if (activity == null)
          return;

        int x = cellRect.Left;
        // Centered like the weather icon, but without the one-pixel lift.
        int y = cellRect.Top + (cellRect.Height - 16) / 2;
        int offset = 16;

        // The first slot shows the GPS icon when a route has points; otherwise it shows the
        // elevation track icon, or the empty placeholder when there is no elevation data either.
        if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
        {
          graphics.DrawImage(CommonResources.Images.TrackGPS16, x, y);
        }
        else
        {
          DrawTrackItem<Single>(activity.ElevationMetersTrack, graphics, CommonResources.Images.TrackElevation16, x, y);
        }
        x += offset;

        DrawTrackItem<Single>(activity.HeartRatePerMinuteTrack, graphics, CommonResources.Images.TrackHeartRate16, x, y);
        x += offset;

        DrawTrackItem<Single>(activity.CadencePerMinuteTrack, graphics, CommonResources.Images.TrackCadence16, x, y);
        x += offset;

        DrawTrackItem<Single>(activity.PowerWattsTrack, graphics, CommonResources.Images.TrackPower16, x, y);
      }

      /// <summary>
      /// A null or empty track draws the placeholder image, so each slot always holds an icon and
      /// the later slots keep their positions.
      /// </summary>
      private void DrawTrackItem<T>(ITimeDataSeries<T> track, Graphics graphics, Image trackImage, int x, int y)
      {
        if ((track != null) && (track.Count > 0))
        {
          graphics.DrawImage(trackImage, x, y);
        }
        else
        {
          graphics.DrawImage(CommonResources.Images.TrackEmpty16, x, y);
        }
      }
    }

    /// <summary>
    /// Wraps an interval column definition. Id, Width and Align pass straight through, while the
    /// header text and group name are made specific to rest or active intervals, since both
    /// variants share base labels such as Common_Label_Time.
    /// </summary>
    private class RestActiveColumnInfoAdapter : IListColumnDefinition
    {
      private bool isRest;
      private IListColumnDefinition listItem;

      public RestActiveColumnInfoAdapter(bool isRest, IListColumnDefinition listItem)
      {
        this.isRest = isRest;
        this.listItem = listItem;
      }

      /// <summary>
      /// Same suffix as Text, so the wrapper reads like its header wherever it is turned into a
      /// string.
      /// </summary>
      public override string ToString()
      {
        return listItem.ToString() + ": " + this.RestActiveText;
      }

      #region IListColumnDefinition Members

      public string Id
      {
        get
        {
          return listItem.Id;
        }
      }

      /// <summary>
      /// The header becomes the wrapped label, a colon and the interval label; for a rest time
      /// column that is the time label followed by ": " and the rest intervals text.
      /// </summary>
      public string Text(string columnId)
      {
        return listItem.Text(columnId) + ": " + this.RestActiveText;
      }

      public int Width
      {
        get
        {
          return listItem.Width;
        }
      }

      public StringAlignment Align
      {
        get
        {
          return listItem.Align;
        }
      }

      /// <summary>
      /// Groups every rest column under one heading and every active column under another, both
      /// taken from the split filter resources.
      /// </summary>
      public string GroupName
      {
        get
        {
          if (this.isRest)
          {
            return Resources.UI_Views_Activities_ActivityPage_Splits_SplitFilter_RestIntervals_Text;
          }
          else
          {
            return Resources.UI_Views_Activities_ActivityPage_Splits_SplitFilter_ActiveIntervals_Text;
          }
        }
      }

      #endregion

      /// <summary>
      /// Suffix shared by Text and ToString, chosen by the isRest flag given at construction.
      /// </summary>
      private string RestActiveText
      {
        get
        {
          if (this.isRest)
          {
            return Resources.Data_SplitInterval_RestIntervals_Text;
          }
          else
          {
            return Resources.Data_SplitInterval_ActiveIntervals_Text;
          }
        }
      }
    }

	#endregion
	#region ActivityList interface

	/// The units used to display pace (in Speed, labeled Pace)
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public Length PaceDistance
    {
      get { return this.paceDistance; }
      set
      {
        if (this.paceDistance == value)
          return;
        this.paceDistance = value;
        // The pace basis goes to all four pace columns (average and fastest, plus the rest and
        // active averages) and to the label provider. RefreshColumns and Invalidate then redraw
        // headers and cells with the new basis.
        this.avgPaceColumnInfo.SpeedDistance = this.paceDistance;
        this.maxPaceColumnInfo.SpeedDistance = this.paceDistance;
        this.restAvgPaceColumnInfo.SpeedDistance = this.paceDistance;
        this.activeAvgPaceColumnInfo.SpeedDistance = this.paceDistance;
        this.labelProvider.PaceDistance = this.paceDistance;
        RefreshColumns();
        Invalidate();
      }
    }

	/// The units used to display speed (Speed labeled Speed)
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public Length SpeedDistance
    {
      get { return this.speedDistance; }
      set
      {
        if (this.speedDistance == value)
          return;
        this.speedDistance = value;
        // Speed uses its own distance basis, independent of pace, and updates the four speed
        // columns the same way.
        this.avgSpeedColumnInfo.SpeedDistance = this.speedDistance;
        this.maxSpeedColumnInfo.SpeedDistance = this.speedDistance;
        this.restAvgSpeedColumnInfo.SpeedDistance = this.speedDistance;
        this.activeAvgSpeedColumnInfo.SpeedDistance = this.speedDistance;
        this.labelProvider.SpeedDistance = this.speedDistance;
        RefreshColumns();
        Invalidate();
      }
    }

	/// The units used to display distance
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public Length.Units DistanceUnits
    {
      get { return this.distanceUnits; }
      set
      {
        if (this.distanceUnits == value)
          return;
        this.distanceUnits = value;
        // Six length columns show distance: total, shortest, longest, range, and the rest and
        // active interval distances.
        this.totalDistanceColumnInfo.Units = this.distanceUnits;
        this.shortestDistanceColumnInfo.Units = this.distanceUnits;
        this.longestDistanceColumnInfo.Units = this.distanceUnits;
        this.distanceRangeColumnInfo.Units = this.distanceUnits;
        this.restDistanceColumnInfo.Units = this.distanceUnits;
        this.activeDistanceColumnInfo.Units = this.distanceUnits;
        this.labelProvider.DistanceUnits = this.distanceUnits;
        RefreshColumns();
        Invalidate();
      }
    }

	/// The units used to display elevation / climb
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public Length.Units ElevationUnits
    {
      get { return this.elevationUnits; }
      set
      {
        if (this.elevationUnits == value)
          return;
        this.elevationUnits = value;
        // Climb, ascend and descend use the elevation unit rather than the distance unit.
        this.climbColumnInfo.Units = this.elevationUnits;
        this.ascendColumnInfo.Units = this.elevationUnits;
        this.descendColumnInfo.Units = this.elevationUnits;
        this.labelProvider.ElevationUnits = this.elevationUnits;
        RefreshColumns();
        Invalidate();
      }
    }

	/// The units used to display weight
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public Weight.Units WeightUnits
    {
      get { return this.weightUnits; }
      set
      {
        if (this.weightUnits == value)
          return;
        this.weightUnits = value;

        // No weight column info is kept here, so only the label provider learns the new unit.
        this.labelProvider.WeightUnits = this.weightUnits;
        RefreshColumns();
        Invalidate();
      }
    }

	/// The units used to display energy
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Energy.Units EnergyUnits
    {
      get { return this.energyUnits; }
      set
      {
        if (this.energyUnits == value)
          return;
        this.energyUnits = value;

        // Both energy columns registered per-unit header resource ids, so a change here can alter
        // the header text as well as the values.
        this.totalCaloriesColumnInfo.Units = this.energyUnits;
        this.energyConsumedColumnInfo.Units = this.energyUnits;

        this.labelProvider.EnergyUnits = this.energyUnits;
        RefreshColumns();
        Invalidate();
      }
    }

	/// The units used to display temperature
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public Temperature.Units TemperatureUnits
    {
      get { return this.temperatureUnits; }
      set
      {
        if (this.temperatureUnits == value)
          return;
        this.temperatureUnits = value;
        // No column definition depends on temperature, so the headers stay as they are and only
        // the cells are redrawn.
        this.labelProvider.TemperatureUnits = this.temperatureUnits;
        Invalidate();
      }
    }

	/// The setting for how heart rate zone time should be calculated
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public HeartRate.PercentTypes HeartRatePercentType
    {
      get { return this.heartRatePercentType; }
      set
      {
        if (this.heartRatePercentType == value)
          return;
        this.heartRatePercentType = value;

        // Passed on only to the label provider, which formats the heart rate based cells.
        this.labelProvider.HeartRatePercentType = this.heartRatePercentType;
        RefreshColumns();
        Invalidate();
      }
    }

	/// Used to filter activities by category
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public IActivityCategory ActivityCategoryFilter
    {
      get
      {
        return this.activityCategoryFilter;
      }
      set
      {
        if (this.activityCategoryFilter == value)
          return;
        this.activityCategoryFilter = value;
        // A category change alters which activities are rows, so the row data is rebuilt instead
        // of the columns.
        RefreshRowData();
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public IZoneCategory ClimbZone
    {
      get { return this.climbZone; }
      set 
      {
        if (this.climbZone == value)
          return;
        this.climbZone = value;
        // Passed on only to the label provider; the field starts as ClimbZone.DefaultZoneCategory.
        this.labelProvider.ClimbZone = this.climbZone;
        RefreshColumns();
        Invalidate();
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ILogbook Logbook
    {
      get { return this.logbook; }
      // Swapping logbooks involves listener and column rebuilding, all handled in SetLogbook.
      set { SetLogbook(value); }
    }

    #endregion
    
    /// <summary>
    /// Copies every current display setting into the provider before installing it, so a
    /// replacement provider formats exactly like the one it replaces. The properties are read
    /// through their getters, so the values come from this list's fields.
    /// </summary>
    public void SetLabelProvider(GroupedActivitiesLabelProvider labelProvider)
    {
      this.labelProvider = labelProvider;

      this.labelProvider.ClimbZone = this.ClimbZone;
      this.labelProvider.PaceDistance = this.PaceDistance;
      this.labelProvider.SpeedDistance = this.SpeedDistance;
      this.labelProvider.DistanceUnits = this.DistanceUnits;
      this.labelProvider.ElevationUnits = this.ElevationUnits;
      this.labelProvider.WeightUnits = this.WeightUnits;
      this.labelProvider.EnergyUnits = this.EnergyUnits;

      // GroupBy holds a string, so it is parsed into the enum the provider uses.
      this.labelProvider.GroupBy = GroupedActivities.ParseGroupBy(this.GroupBy);

      this.labelProvider.HeartRatePercentType = this.HeartRatePercentType;
      this.labelProvider.Logbook = this.Logbook;
      this.labelProvider.TemperatureUnits = this.TemperatureUnits;

      // The base tree list receives the provider only after the provider is fully configured.
      base.LabelProvider = this.labelProvider;
    }

    /// <summary>
    /// Selects the first row that falls on the given calendar day. If the current single selection
    /// is already an activity on that local day, or a day group for that date, it is left alone.
    /// Otherwise the selection becomes the first match from FindFirstByDate, or is cleared when
    /// nothing matches.
    /// </summary>
    public void SelectRow(DateTime selectedDate)
    {
      if (this.RowData != null)
      {
        // The single selected item, if any, of the current selection.
        object obj = CollectionUtils.GetSingleItemOfType<object>(this.SelectedItems);
        if (obj is IActivity)
        {
          IActivity a = (IActivity)obj;
          // The comparison uses the activity's local start date, from Activity.LocalTime, not its
          // raw StartTime.
          if (Activity.LocalTime(a, a.StartTime).Date == selectedDate.Date)
          {
            // do not adjust selection! this would lose multiple selection
            return;
          }
        }
        else if (obj is GroupedActivities)
        {
          GroupedActivities ga = (GroupedActivities)obj;
          if (ga.GroupItem is GroupedActivities.DayGroup &&
              ((GroupedActivities.DayGroup)ga.GroupItem).Date == selectedDate.Date)
          {
            // do not adjust selection! this would lose multiple selection
            return;
          }
        }

        // The search walks the whole row tree from the top, so with rows grouped it can select an
        // activity inside a group.
        obj = FindFirstByDate((IList)RowData, selectedDate);
        if (obj != null)
          SelectedItems = new object[] { obj };
        else
          SelectedItems = null;
      }
    }

    /// <summary>
    /// The group-by labels are read from localized resources when the list is built, so the list is
    /// rebuilt to pick up the new culture.
    /// </summary>
    public override void UICultureChanged(CultureInfo culture)
    {
      base.UICultureChanged(culture);
      AvailableGroupBy = CreateAvailableGroupBy();
    }

    #region Static methods

    public static ICollection<ListColumnPreferences> AllColumnPreferences
    {
      get { return allColumnPreferences; }
    }

    public static IList<ListColumnPreferences> DefaultColumnPreferences
    {
      get { return defaultColumnPreferences; }
    }

    /// <summary>
    /// StartTime is both the default sort column and a key in sortPropertyMap.
    /// </summary>
    public static string DefaultSortColumn
    {
      get { return ColumnIds.StartTime; }
    }

    /// <summary>
    /// Matches the constructor's ShowPlusMinus = false; GroupBy None gives a flat list with no
    /// group rows.
    /// </summary>
    public static GroupedActivities.GroupBy DefaultGroupBy
    {
      get { return GroupedActivities.GroupBy.None; }
    }

    #endregion

    #region Virtual methods - ConfiguredTreeList overrides

    /// <summary>
    /// Util function.  Used for getting a list of all columnIds visible.  If the column has extra params (ie. zone number),
    /// it will ignore the params.
    /// </summary>
    protected override IList<string> GetColumnIds(IList<ListColumnPreferences> visibleColumns)
    {
      IList<string> columnIds = new List<string>();
      foreach (ListColumnPreferences pref in visibleColumns)
      {
        string id = pref.Id;
        // Only ids with three or more dot-separated parts are cut back to two, so a zone
        // preference HeartRateZoneTimePct.0.3 becomes HeartRateZoneTimePct.0, while
        // HeartRateZoneTimePct.0 and plain ids pass unchanged.
        string[] split = id.Split(new char[] { '.' });
		// ignore params
        if (split.Length > 2)
          id = split[0] + "." + split[1];

        // All zone preferences of one category collapse to a single id, which is kept at the
        // position of its first occurrence.
        if (!columnIds.Contains(id))
          columnIds.Add(id);
      }

      return columnIds;
    }

    /// <summary>
    /// Util function.  Used for getting a list of ListColumnPreferences for the new column ids.  A zone column
    /// is expanded to one column per zone of its zone category.
    /// </summary>
    protected override IList<ListColumnPreferences> SelectNewColumns(IList<ListColumnPreferences> current,
                                                                     IList<string> newIds,
                                                                     ICollection<IListColumnDefinition> allItems)
    {
      // Resolves each requested id in three steps: an existing preference with exactly that id,
      // then a zone column that expands into one preference per zone, then any available column at
      // its default width. An id that none of these match is dropped from the result.
      IList<ListColumnPreferences> visibleCols = new List<ListColumnPreferences>();

      foreach (string newId in newIds)
      {
        bool bFound = false;

        // First check if new col is already visible
        foreach (ListColumnPreferences iter in current)
        {
          // Every current preference with an equal id is copied with its width. Zone preferences
          // carry a third part, so they never equal a two-part zone id and always fall through to
          // the expansion below.
          if (newId.Equals(iter.Id))
          {
            visibleCols.Add(iter);
            bFound = true;
          }
        }

        if (!bFound)
        {
          // now check zone columns
          foreach (ActivityZoneColumnInfo col in zoneColumns.Values)
          {
            if (col.Id.Equals(newId))
            {
              IZoneCategory zoneCategory = col.Category;
              if (zoneCategory != null)
              {
                // A category with three zones turns PowerZoneTimePct.0 into PowerZoneTimePct.0.0,
                // .0.1 and .0.2, each starting at the zone column's default width.
                for (int i = 0; i < zoneCategory.Zones.Count; ++i)
                {
                  string id = newId + "." + i.ToString();
                  int width = col.Width;

                  // now find matching existing column                  
                  foreach (ListColumnPreferences pref in current)
                  {
                    // A zone index that was already visible keeps its width; zone indices beyond
                    // the new count are simply not produced.
                    if (id.Equals(pref.Id))
                    {
                      // found a matching pref, get its width.
                      width = pref.Width;
                      break;
                    }
                  }

                  visibleCols.Add(new ListColumnPreferences(id, width));
                }
              }

              // A zone column with no category counts as found but adds no preferences, so it does
              // not fall through to the plain lookup below.
              bFound = true;
              break;
            }
          }
        }

        if (!bFound)
        {
          // Plain lookup across all available columns. It also covers zone ids that matched no
          // zone column; in that case the unexpanded id is added at the column's default width.
          foreach (IListColumnDefinition iter in allItems)
          {
            if (iter.Id.Equals(newId))
            {
              visibleCols.Add(new ListColumnPreferences(newId, iter.Width));
              bFound = true;
              break;
            }
          }
        }
      }

      // The order follows newIds, with each zone column's expanded preferences kept together in
      // zone order.
      return visibleCols;
    }

    /// <summary>
    /// Turns each visible preference into a tree column, looking it up in the default, zone and
    /// custom pools in that order. A preference found in none of them is skipped without error, for
    /// example the "Custom" width entry or a zone index the category no longer has.
    /// </summary>
    protected override void DoCreateTreeColumns()
    {
      bool bFirstColumn = true;
      foreach (ListColumnPreferences pref in VisibleColumns)
      {
        bool bFound = false;
        StringAlignment align = StringAlignment.Near;
        string text = "";

        // first, check default columns
        if (defaultColumns.ContainsKey(pref.Id))
        {
          bFound = true;
          // Only the first column actually added is forced left-aligned; skipped preferences do
          // not count as first.
          align = bFirstColumn ? StringAlignment.Near : defaultColumns[pref.Id].Align; // Left-align first column always
          text = defaultColumns[pref.Id].Text(pref.Id);
        }

        // next, check zone columns
        if (!bFound)
        {
          try
          {
            // Zone preference ids look like base.category.zone; the first two parts pick the zone
            // column and the third is the zone index.
            string[] ids = pref.Id.Split(new char[] { '.' });
            if (ids.Length > 2)
            {
              string colID = ids[0] + "." + ids[1];
              if (zoneColumns.ContainsKey(colID))
              {
                // A non-numeric zone part throws here; the empty catch below turns that into "not
                // found", so the preference is skipped.
                int number = int.Parse(ids[2]);
                // The index must fall inside the category's current zone count; with five zones,
                // PowerZoneTimePct.0.5 is skipped.
                if (zoneColumns[colID].Category != null &&
                    number < zoneColumns[colID].Category.Zones.Count)
                {
                  bFound = true;
                  align = bFirstColumn ? StringAlignment.Near : zoneColumns[colID].Align; // Left-align first column always
                  text = zoneColumns[colID].Text(pref.Id);
                }
              }
            }
          }
          catch { }
        }

        // check custom data field columns
        if (!bFound && customFieldColumns.ContainsKey(pref.Id))
        {
          // Custom field columns are matched on their full id and are never split.
          bFound = true;
          align = bFirstColumn ? StringAlignment.Near : customFieldColumns[pref.Id].Align; // Left-align first column always
          text = customFieldColumns[pref.Id].Text(pref.Id);
        }

        if (bFound)
        {
          Column col = new DravoVanSoftware.Common.Visuals.TreeList.Column(pref.Id, text, pref.Width, align);
          // A column can be selected only when ActivityComparer accepts its id for the current
          // logbook.
          col.CanSelect = this.CanSortColumn(pref.Id);
          Columns.Add(col);
          bFirstColumn = false;
        }
      }
    }

    /// <summary>
    /// Columns and rows are rebuilt whenever the list becomes visible, so changes made while it was
    /// hidden show up.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      if (Visible)
      {
        RefreshColumns();
        RefreshRowData();
      }
    }

    /// <summary>
    /// Sortability depends on the logbook as well as the column id, so the same column can be
    /// sortable with one logbook and not another.
    /// </summary>
    protected override bool CanSortColumn(string columnId)
    {
      return ActivityComparer.IsValidColumn(this.Logbook, columnId);
    }

    /// <summary>
    /// Expand boxes are shown for every grouping except None. The label provider gets the parsed
    /// grouping before base.SetGroupBy is called.
    /// </summary>
    protected override void SetGroupBy(string groupBy)
    {
      GroupedActivities.GroupBy val = GroupedActivities.ParseGroupBy(groupBy);
      ShowPlusMinus = (val == GroupedActivities.GroupBy.None) ? false : true;

      this.labelProvider.GroupBy = val;
      base.SetGroupBy(groupBy);
    }

    /// <summary>
    /// Rebuilds the rows from the logbook between BeginUpdate and EndUpdate, then decides whether
    /// the selection should follow the application's calendar date.
    /// </summary>
    protected override void DoRefreshRowData()
    {
      // Without a logbook the rows are cleared, and logbookChanged and priorGroupBy keep their
      // values until the next refresh that has a logbook.
      if (this.logbook == null)
      {
        ClearRowData();
        return;
      }

      bool bContinueUpdating = true;
      try
      {
        // EndUpdate in the finally block runs only when BeginUpdate returned true.
        bContinueUpdating = BeginUpdate();

        // RowData is still null before the first successful build, which marks the first run.
        bool bFirstTime = (RowData == null);

        IItemFilter<IActivity> rowFilter = CreateRowFilter();
        GroupedActivities.GroupBy groupBy = GroupedActivities.ParseGroupBy(GroupBy);
        IComparer<IActivity> comparer = CreateRowComparer();

        // Filter, grouping and comparer are built fresh from the current settings on each refresh,
        // so any change to them takes effect here.
        RowData = CreateRowData(rowFilter, this.logbook.Activities, groupBy, comparer);

        EnsureVisible(Selected);

        // update the list selection based on current app date
        if (bFirstTime ||
            (((SelectedItems.Count == 0) && GroupBy != priorGroupBy) ||
            this.logbookChanged))
        {
          // Re-select by date on the first build, after a logbook swap, or when the grouping
          // changed while nothing was selected. Otherwise the user's selection is kept.
          SelectRow(Application.Instance.Calendar.Selected);
        }

        // Both markers are reset only after a successful rebuild; an exception above leaves them
        // for the next attempt.
        this.logbookChanged = false;
        priorGroupBy = GroupBy;
      }
      finally
      {
        if (bContinueUpdating)
          EndUpdate();
      }
    }

    /// <summary>
    /// Builds a new menu on every call: copy text, a separator, the group-by item when
    /// CreateGroupByMenuItem returns one, and the list settings.
    /// </summary>
    protected override void RefreshContextMenu()
    {
      this.ContextMenuStrip = new STContextMenu(VisualTheme);
      
      this.ContextMenuStrip.Items.Add(CreateCopyTextToClipboardMenuItem());
      this.ContextMenuStrip.Items.Add(new ToolStripSeparator());

      ToolStripMenuItem groupBy = CreateGroupByMenuItem();
      if (groupBy != null)
        this.ContextMenuStrip.Items.Add(groupBy);

      this.ContextMenuStrip.Items.Add(CreateListSettingsMenuItem());
    }

    /// <summary>
    /// Depth-first search that returns the first match in row order. Inside a group, matching
    /// activities among its child items come first, then matches in its subgroups, and only then
    /// the group itself if it is a day group for that date. The loop does not stop at a match, but
    /// the first one found is the one returned.
    /// </summary>
    protected virtual object FindFirstByDate(IEnumerable items, DateTime date)
    {
      // depth first search
      object first = null;
      foreach (object obj in items)
      {
        if (obj is IActivity)
        {
          IActivity a = (IActivity)obj;
          // The activity's local start date is compared against date exactly as passed, time part
          // included.
          if (Activity.LocalTime(a, a.StartTime).Date == date)
          {
            if (first == null)
              first = a;
          }
        }
        else if (obj is GroupedActivities)
        {
          GroupedActivities ga = (GroupedActivities)obj;
          
          // ChildItems is searched through its Values, and ChildSubGroups is searched only when no
          // child item matched.
          object p1 = FindFirstByDate(ga.ChildItems.Values, date);
          if (p1 == null)
            p1 = FindFirstByDate(ga.ChildSubGroups, date);
          // A day group is returned only when nothing inside it matched, so with grouping by Day
          // an activity on that date wins over its group row.
          if (p1 == null && ga.GroupItem is GroupedActivities.DayGroup &&
              ((GroupedActivities.DayGroup)ga.GroupItem).Date == date)
          {
            p1 = ga;
          }

          if (p1 != null)
          {
            // Only the first match is kept, so later groups or activities on the same date cannot
            // replace it.
            if (first == null)
              first = p1;
          }
        }
      }

      return first;
    }

    /// <summary>
    /// Lists the grouping choices in menu order, each keyed by its GroupedActivities.GroupBy name
    /// so ParseGroupBy can turn the key back into the enum.
    /// </summary>
    protected virtual IList<GroupByInfo> CreateAvailableGroupBy()
    {
      IList<GroupByInfo> groupByInfo = new List<GroupByInfo>();
        
      groupByInfo.Add(new GroupByInfo(GroupedActivities.GroupBy.None.ToString(),
                                      CommonResources.Text.LabelNone,
                                      false));
      groupByInfo.Add(new GroupByInfo(GroupedActivities.GroupBy.TimeOfDay.ToString(),
                                      CommonResources.Text.LabelTimeOfDay,
                                      false));
      groupByInfo.Add(new GroupByInfo(GroupedActivities.GroupBy.DayOfWeek.ToString(),
                                      CommonResources.Text.LabelDayOfWeek,
                                      false));
      // The third argument is true only for the four calendar groupings: Day, Week, Month and
      // YearMonth.
      groupByInfo.Add(new GroupByInfo(GroupedActivities.GroupBy.Day.ToString(),
                                      CommonResources.Text.LabelDay,
                                      true));
      groupByInfo.Add(new GroupByInfo(GroupedActivities.GroupBy.Week.ToString(),
                                      CommonResources.Text.LabelWeek,
                                      true));
      groupByInfo.Add(new GroupByInfo(GroupedActivities.GroupBy.Month.ToString(),
                                      CommonResources.Text.LabelMonth,
                                      true));
      groupByInfo.Add(new GroupByInfo(GroupedActivities.GroupBy.YearMonth.ToString(),
                                      CommonResources.Text.LabelYearMonth,
                                      true));
      groupByInfo.Add(new GroupByInfo(GroupedActivities.GroupBy.LocationHierarchy.ToString(),
                                      CommonResources.Text.LabelLocation,
                                      false));
      // The list forms of location and category reuse the hierarchy labels with the list label
      // added in parentheses.
      groupByInfo.Add(new GroupByInfo(GroupedActivities.GroupBy.LocationList.ToString(),
                                      CommonResources.Text.LabelLocation + " (" + CommonResources.Text.LabelList + ")",
                                      false));
      groupByInfo.Add(new GroupByInfo(GroupedActivities.GroupBy.CategoryHierarchy.ToString(),
                                      CommonResources.Text.LabelCategory,
                                      false));
      groupByInfo.Add(new GroupByInfo(GroupedActivities.GroupBy.CategoryList.ToString(),
                                      CommonResources.Text.LabelCategory + " (" + CommonResources.Text.LabelList + ")",
                                      false));
      groupByInfo.Add(new GroupByInfo(GroupedActivities.GroupBy.Name.ToString(),
                                      CommonResources.Text.LabelName,
                                      false));

      return groupByInfo;
    }

    #endregion

    #region Virtual methods - overridable in subclasses

    /// <summary>
    /// With no category set, the filter accepts every activity; otherwise it accepts the category
    /// and its descendants.
    /// </summary>
    protected virtual IItemFilter<IActivity> CreateRowFilter()
    {
      if (this.activityCategoryFilter == null) 
        return new AllItemFilter();
      return new ActivityCategoryItemFilter(this.activityCategoryFilter);
    }

    protected virtual IComparer<IActivity> CreateRowComparer()
    {
      // When ActivityComparer.Create returns null for the logbook and sort settings, the default
      // comparer is used instead.
      IComparer<IActivity> comparer = ActivityComparer.Create(this.Logbook, SortColumn, SortAscend);
      if (comparer != null)
        return comparer;
      return ActivityComparer.Default();
    }

    /// <summary>
    /// The root rows are either activities in comparer order (GroupBy None) or the top-level groups
    /// built by GroupedItems; FindFirstByDate and SelectRow handle both kinds.
    /// </summary>
    protected virtual IList CreateRowData(IItemFilter<IActivity> activityFilter, IEnumerable<IActivity> items, 
                                          GroupedActivities.GroupBy groupBy, IComparer<IActivity> comparer)
    {
      IList data = new ArrayList();
      if (groupBy == GroupedActivities.GroupBy.None)
      {
        // add ungrouped items to root
        foreach (IActivity a in UngroupedItems(activityFilter, items, comparer))
          data.Add(a);
      }
      else
      {
        foreach (GroupedItem<IActivity> subGroup in GroupedItems(activityFilter, items, groupBy, comparer))
          data.Add(subGroup);
      }

      return data;
    }

    protected virtual IList<GroupedItem<IActivity>> GroupedItems(IItemFilter<IActivity> activityFilter,
                                                                 IEnumerable<IActivity> items,
                                                                 GroupedActivities.GroupBy groupBy,
                                                                 IComparer<IActivity> comparer)
    {
      // Filtering, grouping and sorting inside groups are all delegated to
      // GroupedActivities.GroupItems.
      return GroupedActivities.GroupItems(activityFilter, items, groupBy, comparer);
    }

    /// <summary>
    /// A null filter accepts every activity. Sorting comes from the SortedList, whose keys are the
    /// activities themselves.
    /// </summary>
    protected virtual IList<IActivity> UngroupedItems(IItemFilter<IActivity> filter, IEnumerable<IActivity> activities, IComparer<IActivity> comparer)
    {
      // SortedList.Add throws when the comparer reports a new activity equal to one already added,
      // so the comparer must never return 0 for two distinct activities.
      SortedList<IActivity, IActivity> list = new SortedList<IActivity, IActivity>(comparer);

      foreach (IActivity a in activities)
      {
        if ((filter == null) || (filter.Matches(a)))
        {
          list.Add(a, a);
        }
      }
      
      List<IActivity> l = new List<IActivity>();
      l.AddRange(list.Values);
      return l;
    }

    #endregion

    #endregion
    #region Helper methods

    /// <summary>
    /// Swaps the logbook: marks the change, moves the listeners from the old logbook to the new
    /// one, rebuilds the zone and custom column pools, republishes the available columns and
    /// refreshes the rows. Assigning the same logbook again does nothing.
    /// </summary>
    void SetLogbook(ILogbook logbook)
    {
      if (this.logbook == logbook)
        return;

      logbookChanged = true;
      // The logbook listeners have to be removed before the field is replaced, because
      // RemoveLogbookListeners detaches from whatever this.logbook refers to.
      RemoveLogbookListeners();

      this.logbook = logbook;
      this.labelProvider.Logbook = logbook;

      // Both pools are rebuilt from the new logbook; with a null logbook they end up empty.
      CreateZoneColumns();
      CreateCustomFieldColumns();

      AddLogbookListeners();
      // Also detaches the old logbook's activities first, since they are listed in
      // observedActivities.
      AddActivityListeners();

      SetAvailableColumns();

      RefreshRowData();
    }

    /// <summary>
    /// Creates columns for the activity zones, using the current logbook's zone categories
    /// </summary>
    void CreateZoneColumns()
    {
      // The pool is cleared first so that rebuilding cannot collide with ids already present, and
      // it stays empty when there is no logbook.
      zoneColumns.Clear();
      if (this.logbook == null)
        return;

      CreateZoneColumns(ColumnIds.HeartRateZoneTimePct, this.logbook.HeartRateZones);
      CreateZoneColumns(ColumnIds.SpeedZoneTimePct, this.logbook.SpeedZones);
      CreateZoneColumns(ColumnIds.ClimbZoneTimePct, this.logbook.ClimbZones);
      CreateZoneColumns(ColumnIds.CadenceZoneTimePct, this.logbook.CadenceZones);
      CreateZoneColumns(ColumnIds.PowerZoneTimePct, this.logbook.PowerZones);
    }
    
    /// <summary>
    /// One zone category gives a single ungrouped column, base.0. Several categories give one
    /// grouped column each, base.0 to base.(n-1), so that columns with the same name from different
    /// categories can be told apart. With zero categories the loop adds nothing.
    /// </summary>
    void CreateZoneColumns(string id, IZoneCategoryList categories)
    {
      if (categories.Count == 1)
      {
        ActivityZoneColumnInfo info = CreateZoneColumn(id, 0, false);
        if (info != null)
        {
          info.Logbook = this.logbook;
          this.zoneColumns.Add(info.Id, info);
        }
      }
      else
      {
        for (int i = 0; i < categories.Count; ++i)
        {
          ActivityZoneColumnInfo info = CreateZoneColumn(id, i, true);
          if (info != null)
          {
            info.Logbook = this.logbook;
            this.zoneColumns.Add(info.Id, info);
          }
        }
      }
    }

    /// <summary>
    /// Creates and returns a new zone column
    /// </summary>
    /// <param name="categoryNumber">Index of the zone category to create the column for</param>
    /// <param name="isGrouped">Whether the column should have a GroupName set.  GroupName is so columns with the same
    /// name from different zone categories can be distinguished</param>
    /// <returns>The new zone column</returns>
    ActivityZoneColumnInfo CreateZoneColumn(string id, int categoryNumber, bool isGrouped)
    {
      // The category index becomes the second part of the id, for example CadenceZoneTimePct.2 for
      // the third cadence category.
      string zoneId = id + "." + categoryNumber.ToString();
      switch (id)
      {
        case ColumnIds.HeartRateZoneTimePct:
          return new HeartRateZoneColumn(zoneId, categoryNumber, isGrouped);
        case ColumnIds.SpeedZoneTimePct:
          return new SpeedZoneColumn(zoneId, categoryNumber, isGrouped);
        case ColumnIds.ClimbZoneTimePct:
          return new ClimbZoneColumn(zoneId, categoryNumber, isGrouped);
        case ColumnIds.CadenceZoneTimePct:
          return new CadenceZoneColumn(zoneId, categoryNumber, isGrouped);
        case ColumnIds.PowerZoneTimePct:
          return new PowerZoneColumn(zoneId, categoryNumber, isGrouped);
      }
      // An id that is none of the five zone bases gets no column; both callers skip a null result.
      return null;
    }

    /// <summary>
    /// Rebuilds custom data field columns from the logbook's field definitions that apply to
    /// activities.
    /// </summary>
    void CreateCustomFieldColumns()
    {
      // With no application instance the pool is left as it is, not cleared; the license and
      // logbook checks below come only after clearing.
      if (Application.Instance == null)
        return;

      customFieldColumns.Clear();
      
      // NOTE: must have a logbook in order to access custom fields
      if (!Application.Instance.IsLicensed || (this.logbook == null))
        return;

      // Only definitions for the IActivity object type are used, each keyed by the id that
      // CustomDataFieldColumnInfo.ColumnId returns for it.
      IList<ICustomDataFieldDefinition> fieldDefs = CustomDataFieldDefinition.FieldDefinitionsForObjectType(this.logbook.CustomDataFieldDefinitions, typeof(IActivity));
      string id;
      foreach (ICustomDataFieldDefinition fieldDef in fieldDefs)
      {
        id = CustomDataFieldColumnInfo.ColumnId(fieldDef);
        customFieldColumns.Add(id, new CustomDataFieldColumnInfo(fieldDef));
      }
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated id, so every id in a pool must be unique and
    /// CreateDefaultColumns can run only once per instance.
    /// </summary>
    void AddColumn(IDictionary<string, IListColumnDefinition> columns, IListColumnDefinition column)
    {
      columns.Add(column.Id, column);
    }

    /// <summary>
    /// Registers every default column definition in a fixed order. The text arguments are resource
    /// ids, and the group name is empty for general columns, the athlete view title for athlete
    /// columns and the swimming category name for swim columns.
    /// </summary>
    void CreateDefaultColumns()
    {
      // Columns whose units can change are built into fields first so the unit setters can reach
      // them, then added to the pool further down.
      this.totalDistanceColumnInfo = new LengthUnitsColumnInfo(this.distanceUnits, ColumnIds.TotalDistance, "Common_Label_Distance", "", 90, StringAlignment.Far);
      this.shortestDistanceColumnInfo = new LengthUnitsColumnInfo(this.distanceUnits, ColumnIds.ShortestDistance, "Common_Label_ShortestDistance", "", 80, StringAlignment.Far);
      this.longestDistanceColumnInfo = new LengthUnitsColumnInfo(this.distanceUnits, ColumnIds.LongestDistance, "Common_Label_LongestDistance", "", 80, StringAlignment.Far);
      this.distanceRangeColumnInfo = new LengthUnitsColumnInfo(this.distanceUnits, ColumnIds.DistanceRange, "Common_Label_DistanceRange", "", 120, StringAlignment.Center);

      this.climbColumnInfo = new LengthUnitsColumnInfo(this.elevationUnits, ColumnIds.Climb, "Common_Label_Climb", "", 140, StringAlignment.Center);
      this.ascendColumnInfo = new LengthUnitsColumnInfo(this.elevationUnits, ColumnIds.Ascend, "Common_Label_Ascending", "", 100, StringAlignment.Far);
      this.descendColumnInfo = new LengthUnitsColumnInfo(this.elevationUnits, ColumnIds.Descend, "Common_Label_Descending", "", 100, StringAlignment.Far);

      this.avgPaceColumnInfo = new SpeedUnitsColumnInfo(Speed.Units.Pace, ColumnIds.AvgPace, "Common_Label_AvgPace", "", 80, StringAlignment.Far);
      this.avgSpeedColumnInfo = new SpeedUnitsColumnInfo(Speed.Units.Speed, ColumnIds.AvgSpeed, "Common_Label_AvgSpeed", "", 80, StringAlignment.Far);
      this.maxPaceColumnInfo = new SpeedUnitsColumnInfo(Speed.Units.Pace, ColumnIds.MaxPace, "Common_Label_FastestPace", "", 80, StringAlignment.Far);
      this.maxSpeedColumnInfo = new SpeedUnitsColumnInfo(Speed.Units.Speed, ColumnIds.MaxSpeed, "Common_Label_FastestSpeed", "", 80, StringAlignment.Far);

      this.totalCaloriesColumnInfo = new EnergyUnitsColumnInfo(this.energyUnits, ColumnIds.TotalCalories, "Measurement_Energy_Kilocalorie", "", 60, StringAlignment.Far);
      // The calories header resource is chosen per energy unit: Calorie uses the kilocalorie label
      // and Joule the kilojoule label.
      this.totalCaloriesColumnInfo.SetTextResourceId(Energy.Units.Calorie, "Measurement_Energy_Kilocalorie");
      this.totalCaloriesColumnInfo.SetTextResourceId(Energy.Units.Joule, "Measurement_Energy_Kilojoule");

      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.StartTime, "Common_Label_Date", "", 130, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.DayOfWeek, "Common_Label_DayOfWeek", "", 100, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.TimeOfDayText, "Common_Label_TimeOfDay", "", 100, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.CategoryPath, "Common_Label_Category", "", 200, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.CategoryName, "Common_Label_CategoryName", "", 160, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.Location, "Common_Label_Location", "", 200, StringAlignment.Near));

      AddColumn(defaultColumns, this.totalDistanceColumnInfo);
      AddColumn(defaultColumns, this.shortestDistanceColumnInfo);
      AddColumn(defaultColumns, this.longestDistanceColumnInfo);
      AddColumn(defaultColumns, this.distanceRangeColumnInfo);

      AddColumn(defaultColumns, this.climbColumnInfo);
      AddColumn(defaultColumns, this.ascendColumnInfo);
      AddColumn(defaultColumns, this.descendColumnInfo);

      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.AvgGrade, "Common_Label_AvgGrade", "", 80, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.MaxAvgGrade, "Common_Label_MaxAvgGrade", "", 80, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.MaxGrade, "Common_Label_MaxGrade", "", 80, StringAlignment.Far));

      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.TotalTime, "Common_Label_Time", "", 80, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.EndTime, "Common_Label_EndTime", "", 100, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.StoppedTime, "Common_Label_StoppedTime", "", 90, StringAlignment.Far));

      AddColumn(defaultColumns, this.avgPaceColumnInfo);
      AddColumn(defaultColumns, this.avgSpeedColumnInfo);
      AddColumn(defaultColumns, this.maxPaceColumnInfo);
      AddColumn(defaultColumns, this.maxSpeedColumnInfo);

      AddColumn(defaultColumns, this.totalCaloriesColumnInfo);
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.Intensity, "Common_Label_Intensity", "", 120, StringAlignment.Near));

      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.AvgHR, "Common_Label_AvgHR", "", 80, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.MaxAvgHR, "Common_Label_MaxAvgHR", "", 80, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.MaxHR, "Common_Label_MaxHR", "", 80, StringAlignment.Far));

      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.AvgCadence, "Common_Label_AvgCadence", "", 80, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.MaxAvgCadence, "Common_Label_MaxAvgCadence", "", 80, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.MaxCadence, "Common_Label_MaxCadence", "", 80, StringAlignment.Far));

      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.AvgPower, "Common_Label_AvgPower", "", 80, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.MaxAvgPower, "Common_Label_MaxAvgPower", "", 80, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.MaxPower, "Common_Label_MaxPower", "", 80, StringAlignment.Far));

      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.Name, "Common_Label_Name", "", 200, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.Notes, "Common_Label_Notes", "", 300, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.Weather, "Common_Label_Weather", "", 120, StringAlignment.Near));

      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.DataTracks, "Common_Label_Data", "", 70, StringAlignment.Center));

      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.NumActivities, "Common_Label_NumActivities", "", 100, StringAlignment.Center));

      // Interval distance and speed columns get their own unit-aware instances, separate from the
      // main ones, and the setters update both sets.
      this.restDistanceColumnInfo = new LengthUnitsColumnInfo(this.distanceUnits, ColumnIds.IntervalRestDistance, "Common_Label_Distance", "", 110, StringAlignment.Far);
      this.restAvgPaceColumnInfo = new SpeedUnitsColumnInfo(Speed.Units.Pace, ColumnIds.IntervalRestAvgPace, "Common_Label_AvgPace", "", 80, StringAlignment.Far);
      this.restAvgSpeedColumnInfo = new SpeedUnitsColumnInfo(Speed.Units.Speed, ColumnIds.IntervalRestAvgSpeed, "Common_Label_AvgSpeed", "", 80, StringAlignment.Far);
      this.activeDistanceColumnInfo = new LengthUnitsColumnInfo(this.distanceUnits, ColumnIds.IntervalActiveDistance, "Common_Label_Distance", "", 110, StringAlignment.Far);
      this.activeAvgPaceColumnInfo = new SpeedUnitsColumnInfo(Speed.Units.Pace, ColumnIds.IntervalActiveAvgPace, "Common_Label_AvgPace", "", 80, StringAlignment.Far);
      this.activeAvgSpeedColumnInfo = new SpeedUnitsColumnInfo(Speed.Units.Speed, ColumnIds.IntervalActiveAvgSpeed, "Common_Label_AvgSpeed", "", 80, StringAlignment.Far);

      // Rest intervals (true) and active intervals (false) share the same base labels; the
      // adapter's suffix and group name are what tell them apart in the column chooser.
      AddColumn(defaultColumns, new RestActiveColumnInfoAdapter(true, ListColumnInfo.TextFromResource(ColumnIds.IntervalRestTime, "Common_Label_Time", "", 80, StringAlignment.Far)));
      AddColumn(defaultColumns, new RestActiveColumnInfoAdapter(true, this.restDistanceColumnInfo));
      AddColumn(defaultColumns, new RestActiveColumnInfoAdapter(true, this.restAvgPaceColumnInfo));
      AddColumn(defaultColumns, new RestActiveColumnInfoAdapter(true, this.restAvgSpeedColumnInfo));
      AddColumn(defaultColumns, new RestActiveColumnInfoAdapter(true, ListColumnInfo.TextFromResource(ColumnIds.IntervalRestAvgHR, "Common_Label_AvgHR", "", 80, StringAlignment.Far)));
      AddColumn(defaultColumns, new RestActiveColumnInfoAdapter(true, ListColumnInfo.TextFromResource(ColumnIds.IntervalRestAvgCadence, "Common_Label_AvgCadence", "", 80, StringAlignment.Far)));
      AddColumn(defaultColumns, new RestActiveColumnInfoAdapter(true, ListColumnInfo.TextFromResource(ColumnIds.IntervalRestAvgPower, "Common_Label_AvgPower", "", 80, StringAlignment.Far)));

      AddColumn(defaultColumns, new RestActiveColumnInfoAdapter(false, ListColumnInfo.TextFromResource(ColumnIds.IntervalActiveTime, "Common_Label_Time", "", 80, StringAlignment.Far)));
      AddColumn(defaultColumns, new RestActiveColumnInfoAdapter(false, this.activeDistanceColumnInfo));
      AddColumn(defaultColumns, new RestActiveColumnInfoAdapter(false, this.activeAvgPaceColumnInfo));
      AddColumn(defaultColumns, new RestActiveColumnInfoAdapter(false, this.activeAvgSpeedColumnInfo));
      AddColumn(defaultColumns, new RestActiveColumnInfoAdapter(false, ListColumnInfo.TextFromResource(ColumnIds.IntervalActiveAvgHR, "Common_Label_AvgHR", "", 80, StringAlignment.Far)));
      AddColumn(defaultColumns, new RestActiveColumnInfoAdapter(false, ListColumnInfo.TextFromResource(ColumnIds.IntervalActiveAvgCadence, "Common_Label_AvgCadence", "", 80, StringAlignment.Far)));
      AddColumn(defaultColumns, new RestActiveColumnInfoAdapter(false, ListColumnInfo.TextFromResource(ColumnIds.IntervalActiveAvgPower, "Common_Label_AvgPower", "", 80, StringAlignment.Far)));

      // The consumed-energy header also follows the energy unit: the calories-consumed label for
      // Calorie and the kilojoules-consumed label for Joule.
      this.energyConsumedColumnInfo = new EnergyConsumedColumnInfo(this.energyUnits, ColumnIds.AthleteCaloriesConsumed, "Common_Label_CaloriesConsumed", "UI_Views_Athlete_MainView_Title", 100, StringAlignment.Far);
      this.energyConsumedColumnInfo.SetTextResourceId(Energy.Units.Calorie, "Common_Label_CaloriesConsumed");
      this.energyConsumedColumnInfo.SetTextResourceId(Energy.Units.Joule, "Common_Label_KilojoulesConsumed");

      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.AthleteWeight, "Common_Label_Weight", "UI_Views_Athlete_MainView_Title", 60, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.AthleteBodyFatPct, "Common_Label_BodyFatPct", "UI_Views_Athlete_MainView_Title", 80, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.AthleteBMI, "Common_Label_BMI", "UI_Views_Athlete_MainView_Title", 60, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.AthleteRestingHeartRate, "Common_Label_RestingHR", "UI_Views_Athlete_MainView_Title", 80, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.AthleteMaximumHeartRate, "Common_Label_MaxHR", "UI_Views_Athlete_MainView_Title", 80, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.AthleteBloodPressure, "Common_Label_BloodPressure", "UI_Views_Athlete_MainView_Title", 80, StringAlignment.Center));

      AddColumn(defaultColumns, this.energyConsumedColumnInfo);
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.AthleteMood, "Common_Label_Mood", "UI_Views_Athlete_MainView_Title", 120, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.AthleteSleepHours, "Common_Label_SleepHours", "UI_Views_Athlete_MainView_Title", 100, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.AthleteSleepQuality, "Common_Label_SleepQuality", "UI_Views_Athlete_MainView_Title", 120, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.AthleteSick, "Common_Label_Sick", "UI_Views_Athlete_MainView_Title", 150, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.AthleteInjured, "Common_Label_Injured", "UI_Views_Athlete_MainView_Title", 150, StringAlignment.Near));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.AthleteMissedWorkout, "Common_Label_MissedWorkout", "UI_Views_Athlete_MainView_Title", 150, StringAlignment.Near));

		// Swim specific columns
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.SwimLengths, "Common_Label_SwimLengths", "Data_ActivityCategory_MyActivities_Swimming_Name", 100, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.SwimTotalStrokes, "Common_Label_SwimTotalStrokes", "Data_ActivityCategory_MyActivities_Swimming_Name", 100, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.SwimAverageStrokes, "Common_Label_SwimAverageStrokes", "Data_ActivityCategory_MyActivities_Swimming_Name", 100, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.SwimStrokeType, "Common_Label_SwimStrokeType", "Data_ActivityCategory_MyActivities_Swimming_Name", 100, StringAlignment.Center));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.SwimSWOLF, "Common_Label_SwimSWOLF", "Data_ActivityCategory_MyActivities_Swimming_Name", 100, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.SwimEfficiency, "Common_Label_SwimEfficiency", "Data_ActivityCategory_MyActivities_Swimming_Name", 100, StringAlignment.Far));
      AddColumn(defaultColumns, ListColumnInfo.TextFromResource(ColumnIds.SwimStrokeRate, "Common_Label_SwimStrokeRate", "Data_ActivityCategory_MyActivities_Swimming_Name", 100, StringAlignment.Far));
    }

    /// <summary>
    /// Publishes default columns first, then zone columns, then custom columns; this is the pool
    /// that SelectNewColumns and the column chooser search.
    /// </summary>
    void SetAvailableColumns()
    {
      List<IListColumnDefinition> cols = new List<IListColumnDefinition>();
      cols.AddRange(this.defaultColumns.Values);
      foreach (IListColumnDefinition col in this.zoneColumns.Values)
        cols.Add(col);
      foreach (IListColumnDefinition col in this.customFieldColumns.Values)
        cols.Add(col);
      AvailableColumns = cols;
    }
    /// <summary>
    /// Sets the map which tells whether a row value needs to be refreshed when a property of an activity is changed.
    /// </summary>
    void SetPropertyMaps()
    {
      // Three levels of sensitivity: a change to one of these properties always rebuilds the rows,
      // while the two maps below trigger a rebuild only for the current grouping or sort column.
      // For example, a Name change rebuilds only when grouping by Name or sorting by Name.
      this.alwaysRefreshProperties = new string[]
        {
          "CadencePerMinuteTrack",
          "Category",
          "DistanceMetersTrack",
          "ElevationMetersTrack",
          "GPSRoute",
          "HeartRatePerMinuteTrack",
          "Laps",
          "PowerWattsTrack",
          "SpeedKilometersPerHourTrack",
          "TimerPauses",
          "UseEnteredData"
        };

      // Start-time properties can move an activity to another day, week, month or time slot, so
      // all date groupings and time-based sorts share this list.
      IList<string> propertiesAffectingStartTime = new string[] { "HasStartTime", "StartTime", "TimeZoneUtcOffset" };
      IList<string> propertiesAffectingDistance = new string[] { "TotalAscendMetersEntered", "TotalDescendMetersEntered", "TotalDistanceMetersEntered" };

      // CategoryHierarchy and CategoryList have no entry here because "Category" is already in the
      // always-refresh list.
      groupPropertyMap.Add(GroupedActivities.GroupBy.TimeOfDay.ToString(), propertiesAffectingStartTime);
      groupPropertyMap.Add(GroupedActivities.GroupBy.DayOfWeek.ToString(), propertiesAffectingStartTime);
      groupPropertyMap.Add(GroupedActivities.GroupBy.Day.ToString(), propertiesAffectingStartTime);
      groupPropertyMap.Add(GroupedActivities.GroupBy.Week.ToString(), propertiesAffectingStartTime);
      groupPropertyMap.Add(GroupedActivities.GroupBy.Month.ToString(), propertiesAffectingStartTime);
      groupPropertyMap.Add(GroupedActivities.GroupBy.YearMonth.ToString(), propertiesAffectingStartTime);
      groupPropertyMap.Add(GroupedActivities.GroupBy.LocationList.ToString(), new string[] { "Location" });
      groupPropertyMap.Add(GroupedActivities.GroupBy.LocationHierarchy.ToString(), new string[] { "Location" });
      groupPropertyMap.Add(GroupedActivities.GroupBy.Name.ToString(), new string[] { "Name" });

      // Keys are comparer column names, matched against SortColumn; ids not listed here, such as
      // zone or custom columns, never trigger a row rebuild through this map.
      sortPropertyMap.Add(ActivityComparer.Columns.StartTime.ToString(), propertiesAffectingStartTime);
      sortPropertyMap.Add(ActivityComparer.Columns.DayOfWeek.ToString(), propertiesAffectingStartTime);
      sortPropertyMap.Add(ActivityComparer.Columns.TimeOfDayText.ToString(), propertiesAffectingStartTime);
      sortPropertyMap.Add(ActivityComparer.Columns.EndTime.ToString(), propertiesAffectingStartTime);

      sortPropertyMap.Add(ActivityComparer.Columns.Name.ToString(), new string[] { "Name" });
      sortPropertyMap.Add(ActivityComparer.Columns.Notes.ToString(), new string[] { "Notes" });
      sortPropertyMap.Add(ActivityComparer.Columns.Location.ToString(), new string[] { "Location" });

      sortPropertyMap.Add(ActivityComparer.Columns.TotalDistance.ToString(), new string[] { "TotalDistanceMetersEntered" });
      sortPropertyMap.Add(ActivityComparer.Columns.TotalTime.ToString(), new string[] { "TotalTimeEntered" });

      sortPropertyMap.Add(ActivityComparer.Columns.Climb.ToString(), propertiesAffectingDistance);
      sortPropertyMap.Add(ActivityComparer.Columns.Ascend.ToString(), propertiesAffectingDistance);
      sortPropertyMap.Add(ActivityComparer.Columns.Descend.ToString(), propertiesAffectingDistance);

      sortPropertyMap.Add(ActivityComparer.Columns.AvgGrade.ToString(), propertiesAffectingDistance);
      sortPropertyMap.Add(ActivityComparer.Columns.MaxGrade.ToString(), propertiesAffectingDistance);
      sortPropertyMap.Add(ActivityComparer.Columns.MaxMaxGrade.ToString(), propertiesAffectingDistance);

      sortPropertyMap.Add(ActivityComparer.Columns.TotalCalories.ToString(), new string[] { "TotalCalories" });
      sortPropertyMap.Add(ActivityComparer.Columns.Intensity.ToString(), new string[] { "Intensity" });

      // Pace and speed depend on both entered distance and entered time, so a change to either can
      // reorder rows sorted by them.
      sortPropertyMap.Add(ActivityComparer.Columns.AvgPace.ToString(),
                          new string[] { "TotalDistanceMetersEntered", "TotalTimeEntered" });
      sortPropertyMap.Add(ActivityComparer.Columns.AvgSpeed.ToString(),
                          new string[] { "TotalDistanceMetersEntered", "TotalTimeEntered" });
      sortPropertyMap.Add(ActivityComparer.Columns.MaxPace.ToString(),
                          new string[] { "TotalDistanceMetersEntered", "TotalTimeEntered" });
      sortPropertyMap.Add(ActivityComparer.Columns.MaxSpeed.ToString(),
                          new string[] { "TotalDistanceMetersEntered", "TotalTimeEntered" });

      sortPropertyMap.Add(ActivityComparer.Columns.AvgHR.ToString(), new string[] { "AverageHeartRatePerMinuteEntered" });
      sortPropertyMap.Add(ActivityComparer.Columns.MaxHR.ToString(), new string[] { "MaximumHeartRatePerMinuteEntered" });
      sortPropertyMap.Add(ActivityComparer.Columns.MaxMaxHR.ToString(), new string[] { "MaximumHeartRatePerMinuteEntered" });

      sortPropertyMap.Add(ActivityComparer.Columns.AvgCadence.ToString(), new string[] { "AverageCadencePerMinuteEntered" });
      sortPropertyMap.Add(ActivityComparer.Columns.MaxCadence.ToString(), new string[] { "MaximumCadencePerMinuteEntered" });
      sortPropertyMap.Add(ActivityComparer.Columns.MaxMaxCadence.ToString(), new string[] { "MaximumCadencePerMinuteEntered" });

      sortPropertyMap.Add(ActivityComparer.Columns.AvgPower.ToString(), new string[] { "AveragePowerWattsEntered" });
      sortPropertyMap.Add(ActivityComparer.Columns.MaxPower.ToString(), new string[] { "MaximumPowerWattsEntered" });
      sortPropertyMap.Add(ActivityComparer.Columns.MaxMaxPower.ToString(), new string[] { "MaximumPowerWattsEntered" });

      sortPropertyMap.Add(ActivityComparer.Columns.Weather.ToString(), new string[] { "Weather" });
    }

    void InitializeComponent()
		{
		}

	#region Logbook

    /// <summary>
    /// Subscribes to collection changes of the activity list and to the logbook's own property
    /// changes; does nothing without a logbook.
    /// </summary>
    void AddLogbookListeners()
    {
      if (this.logbook != null)
      {
        this.logbook.Activities.CollectionChanged += OnLogbookActivitiesCollectionChanged;
        this.logbook.PropertyChanged += OnLogbookPropertyChanged; 
      }
    }

    /// <summary>
    /// Must run while this.logbook still refers to the logbook that was subscribed to.
    /// </summary>
    void RemoveLogbookListeners()
    {
      if (this.logbook != null)
      {
        this.logbook.Activities.CollectionChanged -= OnLogbookActivitiesCollectionChanged;
        this.logbook.PropertyChanged -= OnLogbookPropertyChanged; 
      }
    }

    /// <summary>
    /// Rebuilds the zone or custom column pool when the logbook replaces its zone categories or
    /// field definitions, then republishes the available columns. Visible columns are not
    /// re-selected here.
    /// </summary>
    void OnLogbookPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "CadenceZones":
        case "ClimbZones":
        case "HeartRateZones":
        case "PowerZones":
        case "SpeedZones":
          // The event can arrive on another thread, so the rebuild is marshaled to the control's
          // thread with a blocking Invoke.
          if (InvokeRequired)
          {
            Invoke(new MethodInvoker(delegate
              {
                CreateZoneColumns();
                SetAvailableColumns();
              }));
          }
          else
          {
            CreateZoneColumns();
            SetAvailableColumns();
          }
          break;
        case "CustomDataFieldDefinitions":
          if (InvokeRequired)
          {
            Invoke(new MethodInvoker(delegate
              {
                CreateCustomFieldColumns();
                SetAvailableColumns();
              }));
          }
          else
          {
            CreateCustomFieldColumns();
            SetAvailableColumns();
          }
          break;
      }
    }

    void OnLogbookActivitiesCollectionChanged(object sender,
      NotifyCollectionChangedEventArgs<IActivity> e)
    {
      // The listener set and rows are rebuilt on Add, Move, Remove, Replace and Reset.
      if (e.Action == NotifyCollectionChangedAction.Add ||
          e.Action == NotifyCollectionChangedAction.Move ||
          e.Action == NotifyCollectionChangedAction.Remove ||
          e.Action == NotifyCollectionChangedAction.Replace ||
          e.Action == NotifyCollectionChangedAction.Reset)
      {
        // Every activity is re-subscribed, not just the ones added or removed, because
        // AddActivityListeners first detaches everything it was watching.
        AddActivityListeners();
        RefreshRowData();
      }
      // The list is redrawn for any collection change, including actions that do not rebuild the
      // rows.
      Invalidate();
    }

	#endregion
	#region Activities

    /// <summary>
    /// Detaches all previous subscriptions before subscribing each current activity, so no activity
    /// is watched twice and removed activities are released.
    /// </summary>
    void AddActivityListeners()
    {
      RemoveActivityListeners();

      if (this.logbook == null)
        return;

      foreach (IActivity activity in this.logbook.Activities)
      {
        activity.PropertyChanged += OnActivityPropertyChanged;
        observedActivities.Add(activity);
      }
    }

    /// <summary>
    /// Works only from observedActivities, so it is independent of which logbook is attached right
    /// now.
    /// </summary>
    void RemoveActivityListeners()
    {
      foreach (INotifyPropertyChanged obj in observedActivities)
      {
        obj.PropertyChanged -= OnActivityPropertyChanged;
      }
      observedActivities.Clear();
    }

    /// <summary>
    /// Ignores changes before the window handle exists. After that, the rows are rebuilt only when
    /// the property can affect which rows exist, their grouping or their order; in every case the
    /// control is redrawn so the cell text updates.
    /// </summary>
    void OnActivityPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (!IsHandleCreated)
      {
        return;
      }
      if (DoRefreshRowsOnPropertyChange(e.PropertyName))
      {
        RefreshRowData();
      }
      Invalidate();
    }

    /// <summary>
    /// For example, with SortColumn "AvgPace" a change to "TotalTimeEntered" returns true, while
    /// with SortColumn "Name" and GroupBy None the same change returns false.
    /// </summary>
    bool DoRefreshRowsOnPropertyChange(string propertyName)
    {
      if (this.alwaysRefreshProperties.Contains(propertyName))
      {
        return true;
      }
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
    /// A key that is missing from the map gives false, so groupings or sort columns without an
    /// entry never force a rebuild.
    /// </summary>
    bool DoesMapContainProperty(string key,
                                IDictionary<string, IList<string>> map,
                                string propertyName)
    {
      return map.ContainsKey(key) && map[key].Contains(propertyName);
    }

	#endregion
	#endregion

    /// <summary>
    /// Accepts activities in the given category or in any category below it, and accepts everything
    /// when the category is null.
    /// </summary>
    protected class ActivityCategoryItemFilter : IItemFilter<IActivity>
    {
      private IActivityCategory category;

      public ActivityCategoryItemFilter(IActivityCategory category)
      {
        this.category = category;
      }

      #region IItemFilter<IActivity> Members
      public bool Matches(IActivity item)
      {
        // An exact category match is checked before the descendant walk.
        return category == null || item.Category == category || ActivityCategory.IsDecendant(category, item.Category);
      }
      #endregion
    }

    /// <summary>
    /// Filter used when no category is set; it accepts every activity.
    /// </summary>
    class AllItemFilter : IItemFilter<IActivity>
    {
      #region IItemFilter<IActivity> Members
      public bool Matches(IActivity item)
      {
        return true;
      }
      #endregion
    }

}
}
