/*
 * Turns rows of an activity list tree into display text for each column, for both single
 * activities and groups of activities, and produces the same text in a copy-friendly form for the
 * clipboard. The tree's GetText and the explicit IClipboardTextProvider.GetText both call one
 * private GetText that carries a clipboardFormat flag. That method handles the first-column group
 * label and the weather column first, then sends the row by type to a per-column switch for groups
 * or for single activities. Columns neither switch knows go to a DefaultText overload, which
 * parses dotted zone-percentage column ids and otherwise defers to the base label provider. Units
 * and display options are read from the selected category filter and system preferences on every
 * call, so no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;

namespace DravoVanSoftware.SportTracks.UI.Content
{
    /// <summary>
    /// Label provider for the activities tree list. It also implements the clipboard interface
    /// explicitly, so copied cells can differ from on-screen cells: times always use a full
    /// pattern, notes are converted for multi-line pasting, and the data tracks column is filled.
    /// </summary>
    class ActivitiesLabelProvider : DefaultLabelProvider, IClipboardTextProvider
    {
        #region Private members

        public ActivitiesLabelProvider()
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the first-column label for a group row, or null for any other element so the
        /// caller falls through to the column's normal text. Day groups show only the weekday name
        /// of their date, using the "dddd" format, so a group dated on a Monday shows "Monday".
        /// Other groups show their name. A name that is empty or only spaces is replaced by the
        /// localized "none" label. The method is virtual, so a subclass can change how groups are
        /// labelled.
        /// </summary>
        public virtual string GetColumnZeroText( object element, Column column )
        {
            if (element is GroupedActivities)
            {
                GroupedActivities group = (GroupedActivities)element;

                // The day-group check comes before the name lookup, so day groups never show their
                // GroupName.
                if (group.GroupItem is GroupedActivities.DayGroup)
                    return ((GroupedActivities.DayGroup)group.GroupItem).Date.ToString("dddd");

                string groupName = ((GroupedActivities)element).GroupName;
                if (groupName.Trim().Length == 0)
                    groupName = CommonResources.Text.LabelNoneParens;
            
                return groupName;
            }

            return null;
        }

        /// <summary>
        /// Screen path. It uses the same dispatch as the clipboard path but with clipboardFormat
        /// false. Zero times may then show blank, notes are returned raw, and the data tracks cell
        /// is blank.
        /// </summary>
        public override string GetText(object element, Column column)
        {
            return GetText(element, column, false);
        }

        /// <summary>
        /// Shared dispatcher for screen and clipboard text. The order of steps matters: first the
        /// first-column group label, then weather (which applies to groups and activities alike),
        /// then the empty-group guard, and last the typed dispatch. An element that is neither a
        /// group nor an activity gets an empty string.
        /// </summary>
        private string GetText(object element, Column column, bool clipboardFormat)
        {
            // Do a funny thing here for the first column, which is where
            // we show the grouping labels. If the row is a GroupedActivities,
            // and the column is the first column, then just display the 
            // grouped title
            int index = column.Parent.Columns.IndexOf(column);
            // Only the column at position 0 of its parent's column list shows group labels. For
            // activity rows GetColumnZeroText returns null, and the column's regular text is used.
            if (index == 0)
            {
                string columnZeroText = GetColumnZeroText(element, column);
                if (columnZeroText != null)
                    return columnZeroText;
            }

            // These columns show similar data for both leaves and groups.
            switch (column.Id)
            {
                // Weather is handled before the empty-group guard, so a day group with no
                // activities can still show a forecast or the day's recorded weather.
                case "Weather":
                    return WeatherText(element);
            } 

            // A group with no contained activities shows blank in every remaining column. This
            // also keeps StartTime and the per-activity sums below from running on an empty list.
            if (element is GroupedActivities && ((GroupedActivities)element).AllContainedItems.Count == 0)
                return "";

            if (element is GroupedActivities)
                return GetText((GroupedActivities)element, column, clipboardFormat);

            if (element is IActivity)
                return GetText((IActivity)element, column, clipboardFormat);

            return ""; 
        }

        /// <summary>
        /// Text for a group row. Most columns read aggregate properties of GroupedActivities. The
        /// average speed and pace columns are summed here from each activity's cached info.
        /// DayOfWeek and EndTime have no meaning for a group and are blank. Ids not listed go to
        /// DefaultText.
        /// </summary>
        private string GetText(GroupedActivities item, Column column, bool clipboardFormat)
        {
            switch (column.Id)
            {
                case "StartTime":
                    return StartTime(item);

                case "DayOfWeek":
                    return "";

                case "TotalDistance":
                    return DistanceText(item.DistanceMeters);

                case "TotalTime":
                    // Group total time is blank when zero on screen (showZero false), while
                    // stopped time below shows zero.
                    return TimeText(item.Time, false, clipboardFormat);

                case "EndTime":
                    return "";
                    
                case "StoppedTime":
                    return TimeText(item.StoppedTime, true, clipboardFormat);

                case "Climb":
                    // Climb, Ascend and Descend all use the climb zone currently selected in
                    // display options, so these columns change when the user picks another zone.
                    return item.ClimbText(ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedClimbZone, CategoryFilter.ElevationUnits);

                case "Ascend":
                    return ElevationText(item.TotalAscendingMeters(ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedClimbZone));

                case "Descend":
                    return ElevationText(item.TotalDescendingMeters(ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedClimbZone));
                
                case "AvgGrade":
                    return PercentText(item.AverageGrade);

                case "MaxGrade":
                    // For groups, MaxGrade reads MaximumAverageGrade and MaxMaxGrade reads
                    // MaximumGrade. The single-activity switch maps both ids to the activity's
                    // MaximumGrade.
                    return PercentText(item.MaximumAverageGrade);

                case "MaxMaxGrade":
                    return PercentText(item.MaximumGrade);

                // The group average is total distance over total time, not the mean of each
                // activity's speed, so longer activities weigh more. For example, 10 km in 1 h
                // plus 5 km in 30 min gives 15 km over 1.5 h, which is 10 km/h. An activity with 0
                // m over 20 min adds nothing.
                case "AvgPace":
                case "AvgSpeed":
                    {
                        // Compute this by weighting based on ratio of the distances
                        double distance = 0.0;
                        TimeSpan time = TimeSpan.Zero;
                        foreach (IActivity activity in item.AllContainedItems)
                        {
                            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                            double d = info.DistanceMeters;
                            TimeSpan t = info.Time;

                            // Both distance and time must be positive. Otherwise an activity with
                            // time but no distance would add time alone and pull the speed down.
                            if (d > 0 && t.TotalSeconds > 0)
                            {
                                distance += d;
                                time += t;
                            }
                        }

                        // The column id picks the units: the speed id gives per-hour speed, and
                        // the pace id gives time per kilometer. SpeedText then picks the matching
                        // display distance from the category.
                        return SpeedText(distance, time, column.Id == "AvgSpeed" ? Speed.Units.PerHour : Speed.Units.PerKilometer);
                    }
                    
                case "MaxPace":
                case "MaxSpeed":
                    {
                        // The max columns use the group's fastest average speed in meters per
                        // second. SpeedText formats it as distance over one second and gives blank
                        // for NaN.
                        double metersPerSecond = item.FastestAverageSpeedMetersPerSecond;
                        return SpeedText(metersPerSecond, column.Id == "MaxSpeed" ? Speed.Units.PerHour : Speed.Units.PerKilometer);
                    }
                
                case "AvgHR":
                    return HeartRateText(item.AverageHeartRate);

                case "MaxAvgHR":
                    return HeartRateText(item.MaximumAverageHeartRate);

                case "MaxHR":
                    return HeartRateText(item.MaximumHeartRate);
                
                case "AvgCadence":
                    // Cadence and power go through BlankZeroText. Zero or NaN values show blank,
                    // and other values show one decimal, so 87.34 shows as "87.3".
                    return BlankZeroText(item.AverageCadence, 1);

                case "MaxCadence":
                    return BlankZeroText(item.MaximumAverageCadence, 1);

                case "MaxMaxCadence":
                    return BlankZeroText(item.MaximumCadence, 1);

                case "AvgPower":
                    return BlankZeroText(item.AveragePower, 1);

                case "MaxPower":
                    return BlankZeroText(item.MaximumAveragePower, 1);

                case "MaxMaxPower":
                    return BlankZeroText(item.MaximumPower, 1);

                // Calories are converted from calories to the energy unit chosen in system
                // preferences. The N0 format shows them with no decimals and with the culture's
                // group separators.
                case "TotalCalories":
                    return Energy.Convert(
                        item.TotalCalories,
                        Energy.Units.Calorie,
                        ActivitiesPlugin.Instance.Application.SystemPreferences.EnergyUnits).ToString("N0");

                case "Intensity":
                    return Intensity.ToString(item.AverageIntensity);

                case "NumActivities":
                    // The number of activities in the group, including all nested items, with
                    // group separators.
                    return item.AllContainedItems.Count.ToString("N0");

                case "ShortestDistance":
                    return DistanceText(item.ShortestDistanceMeters);

                case "LongestDistance":
                    return DistanceText(item.LongestDistanceMeters);
                
                // Shows a single distance when shortest equals longest. Otherwise both formatted
                // distances are placed into the localized range pattern, shortest first.
                case "DistanceRange":
                    {
                        double shortest = item.ShortestDistanceMeters;
                        double longest = item.LongestDistanceMeters;

                        if (shortest == longest)
                            return DistanceText(shortest);

                        return string.Format(Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Range,
                            DistanceText(shortest),
                            DistanceText(longest));
                    }

                // Interval rest and active columns read the group's interval aggregates. Times
                // hide zero on screen, like total time.
                case "IntervalRestTime":
                    return TimeText(item.IntervalRestTime, false, clipboardFormat);

                case "IntervalRestDistance":
                    return DistanceText(item.IntervalRestDistanceMeters);

                // Rest-interval speed uses the same distance-over-time weighting as the overall
                // average, but with each activity's rest-lap totals. An activity whose rest laps
                // lack positive distance or time is skipped.
                case "IntervalRestAvgPace":
                case "IntervalRestAvgSpeed":
                    {
                        // Compute this by weighting based on ratio of the distances
                        double distance = 0.0;
                        TimeSpan time = TimeSpan.Zero;
                        foreach (IActivity activity in item.AllContainedItems)
                        {
                            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                            double d = info.RestLapsTotalDetail.LapDistanceMeters;
                            TimeSpan t = info.RestLapsTotalDetail.LapElapsed;

                            if (d > 0 && t.TotalSeconds > 0)
                            {
                                distance += d;
                                time += t;
                            }
                        }

                        return SpeedText(distance, time, column.Id == "IntervalRestAvgSpeed" ? Speed.Units.PerHour : Speed.Units.PerKilometer);
                    }

                case "IntervalRestAvgHR":
                    return HeartRateText(item.IntervalRestAverageHeartRate);

                case "IntervalRestAvgCadence":
                    return BlankZeroText(item.IntervalRestAverageCadence, 1);

                case "IntervalRestAvgPower":
                    return BlankZeroText(item.IntervalRestAveragePower, 1);

                case "IntervalActiveTime":
                    return TimeText(item.IntervalActiveTime, false, clipboardFormat);

                case "IntervalActiveDistance":
                    return DistanceText(item.IntervalActiveDistanceMeters);

                // Active-interval speed uses the same weighting, built from each activity's
                // active-lap totals.
                case "IntervalActiveAvgPace":
                case "IntervalActiveAvgSpeed":
                    {
                        // Compute this by weighting based on ratio of the distances
                        double distance = 0.0;
                        TimeSpan time = TimeSpan.Zero;
                        foreach (IActivity activity in item.AllContainedItems)
                        {
                            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                            double d = info.ActiveLapsTotalDetail.LapDistanceMeters;
                            TimeSpan t = info.ActiveLapsTotalDetail.LapElapsed;

                            if (d > 0 && t.TotalSeconds > 0)
                            {
                                distance += d;
                                time += t;
                            }
                        }

                        return SpeedText(distance, time, column.Id == "IntervalActiveAvgSpeed" ? Speed.Units.PerHour : Speed.Units.PerKilometer);
                    }

                case "IntervalActiveAvgHR":
                    return HeartRateText(item.IntervalActiveAverageHeartRate);

                case "IntervalActiveAvgCadence":
                    return BlankZeroText(item.IntervalActiveAverageCadence, 1);

                case "IntervalActiveAvgPower":
                    return BlankZeroText(item.IntervalActiveAveragePower, 1);

                // Ids not matched here, such as zone-percentage columns, are handled by
                // DefaultText.
                default:
                    return DefaultText(item, column, clipboardFormat);
            }
        }

        /// <summary>
        /// Handles zone columns whose id has three dot-separated parts: a zone kind, a category
        /// index and a zone index. For example, "HeartRateZoneTimePct.0.2" means zone 2 of the
        /// first heart-rate category. For a group, zone time and total time are summed over all
        /// activities and shown as time plus share. Ids with another part count, or with a kind
        /// that is not listed, go to the base provider.
        /// </summary>
        private string DefaultText(GroupedActivities item, Column column, bool clipboardFormat)
        {
            string[] parts = column.Id.Split('.');
            if (parts.Length == 3)
            {
                // Without a logbook there are no zone category lists, so zone columns are blank.
                if (ActivitiesPlugin.Instance.Application.Logbook == null)
                    return "";

                TimeSpan zoneTime = TimeSpan.Zero;
                TimeSpan totalTime = TimeSpan.Zero;
                int categoryNum, zoneNum;
                switch (parts[0])
                {
                    case "HeartRateZoneTimePct":
                        {
                            IZoneCategoryList categories = ActivitiesPlugin.Instance.Application.Logbook.HeartRateZones;
                            // If the indices don't parse or the category index is too large,
                            // nothing is summed. ZoneTimePercent then gets zero and returns blank.
                            if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum))
                            {
                                // AddZoneTimes adds each activity's category total even when the
                                // activity spent no time in the zone, so the share is measured
                                // against the time of the whole group. An activity whose zone
                                // index is out of range gets null info and adds nothing to either
                                // sum.
                                foreach (IActivity activity in item.AllContainedItems)
                                    AddZoneTimes(GetZoneInfo(ActivityInfoCache.Instance.GetInfo(activity).HeartRateZoneInfo(categories[categoryNum]), zoneNum), ref zoneTime, ref totalTime);
                            }
                        }
                        return ZoneTimePercent(zoneTime, totalTime);

                    case "SpeedZoneTimePct":
                        {
                            IZoneCategoryList categories = ActivitiesPlugin.Instance.Application.Logbook.SpeedZones;
                            if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum))
                            {
                                foreach (IActivity activity in item.AllContainedItems)
                                    AddZoneTimes(GetZoneInfo(ActivityInfoCache.Instance.GetInfo(activity).SpeedZoneInfo(categories[categoryNum]), zoneNum), ref zoneTime, ref totalTime);
                            }
                        }
                        return ZoneTimePercent(zoneTime, totalTime);

                    case "ClimbZoneTimePct":
                        {
                            IZoneCategoryList categories = ActivitiesPlugin.Instance.Application.Logbook.ClimbZones;
                            if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum))
                            {
                                foreach (IActivity activity in item.AllContainedItems)
                                    AddZoneTimes(GetZoneInfo(ActivityInfoCache.Instance.GetInfo(activity).ClimbZoneInfo(categories[categoryNum]), zoneNum), ref zoneTime, ref totalTime);
                            }
                        }
                        return ZoneTimePercent(zoneTime, totalTime);

                    case "CadenceZoneTimePct":
                        {
                            IZoneCategoryList categories = ActivitiesPlugin.Instance.Application.Logbook.CadenceZones;
                            if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum))
                            {
                                foreach (IActivity activity in item.AllContainedItems)
                                    AddZoneTimes(GetZoneInfo(ActivityInfoCache.Instance.GetInfo(activity).CadenceZoneInfo(categories[categoryNum]), zoneNum), ref zoneTime, ref totalTime);
                            }
                        }
                        return ZoneTimePercent(zoneTime, totalTime);

                    case "PowerZoneTimePct":
                        {
                            IZoneCategoryList categories = ActivitiesPlugin.Instance.Application.Logbook.PowerZones;
                            if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum))
                            {
                                foreach (IActivity activity in item.AllContainedItems)
                                    AddZoneTimes(GetZoneInfo(ActivityInfoCache.Instance.GetInfo(activity).PowerZoneInfo(categories[categoryNum]), zoneNum), ref zoneTime, ref totalTime);
                            }
                        }
                        return ZoneTimePercent(zoneTime, totalTime);
                }
            }
            // Ids that are not zone columns, or whose kind is not listed, fall back to the base
            // provider's text.
            return base.GetText(item, column);
        }

        /// <summary>
        /// Text for a single activity row, mostly read from its cached ActivityInfo. Columns that
        /// only make sense for groups (count, shortest, longest, range) are blank. The Notes case
        /// leaves the switch with break. The clipboard gets notes converted by TextUtils, while
        /// screen output reaches the return after the switch and gets the raw notes.
        /// </summary>
        private string GetText(IActivity item, Column column, bool clipboardFormat)
        {
            // The info is fetched once before the switch, including for columns that read the
            // activity itself.
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(item);

            switch (column.Id)
            {
                case "Notes":
                    if (clipboardFormat)
                        return TextUtils.MultilineTextToClipboard(item.Notes);
                    break;

                case "StartTime":
                    return StartTime(item);

                case "DayOfWeek":
                    // The weekday name comes from the current thread culture. It is indexed by
                    // DayOfWeek, where Sunday is 0, and uses the activity's local start time.
                    return Thread.CurrentThread.CurrentCulture.DateTimeFormat.DayNames[(int)Activity.LocalTime(item, item.StartTime).DayOfWeek];

                case "TotalDistance":
                    return DistanceText(info.DistanceMeters);

                case "TotalTime":
                    return TimeText(info.Time, false, clipboardFormat);

                case "EndTime":
                    // DateTime.MinValue marks a missing end time. Such rows show blank rather than
                    // a formatted minimum date.
                    DateTime endTime = info.EndTime;
                    return endTime != DateTime.MinValue ? Activity.LocalTime(item, endTime).ToShortTimeString() : "";

                case "StoppedTime":
                    return TimeText(info.StoppedTime, true, clipboardFormat);

                case "Climb":
                    // Climb text is built from this activity's ascent and descent for the selected
                    // climb zone, in the category's elevation units.
                    return ClimbZone.ClimbText(info.TotalAscendingMeters(ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedClimbZone),
                                                info.TotalDescendingMeters(ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedClimbZone),
                                                CategoryFilter.ElevationUnits);

                case "Ascend":
                    return ElevationText(info.TotalAscendingMeters(ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedClimbZone));

                case "Descend":
                    return ElevationText(info.TotalDescendingMeters(ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedClimbZone));
                
                case "AvgGrade":
                    return PercentText(info.AverageGrade);

                case "MaxGrade":
                // A single activity has no per-activity maximums to compare, so both max grade
                // columns show its overall maximum grade. The same holds for heart rate, cadence
                // and power below.
                case "MaxMaxGrade":
                    return PercentText(info.MaximumGrade);

                case "AvgPace":
                case "AvgSpeed":
                    {
                        // For one activity, the average speed is simply its distance over its
                        // time. SpeedText handles the case of zero or missing data.
                        double meters = info.DistanceMeters;
                        TimeSpan time = info.Time;
                        return SpeedText(meters, time, column.Id == "AvgSpeed" ? Speed.Units.PerHour : Speed.Units.PerKilometer);
                    }
                    
                case "MaxPace":
                case "MaxSpeed":
                    {
                        double metersPerSecond = info.FastestSpeedMetersPerSecond;
                        return SpeedText(metersPerSecond, column.Id == "MaxSpeed" ? Speed.Units.PerHour : Speed.Units.PerKilometer);
                    }
                
                case "AvgHR":
                    return HeartRateText(info.AverageHeartRate);

                case "MaxAvgHR":
                case "MaxHR":
                    return HeartRateText(info.MaximumHeartRate);
                
                case "AvgCadence":
                    return BlankZeroText(info.AverageCadence, 1);

                case "MaxCadence":
                case "MaxMaxCadence":
                    return BlankZeroText(info.MaximumCadence, 1);

                case "AvgPower":
                    return BlankZeroText(info.AveragePower, 1);

                case "MaxPower":
                case "MaxMaxPower":
                    return BlankZeroText(info.MaximumPower, 1);

                case "TotalCalories":
                    return Energy.Convert(
                            item.TotalCalories,
                            Energy.Units.Calorie,
                            ActivitiesPlugin.Instance.Application.SystemPreferences.EnergyUnits).ToString("N0");

                case "Intensity":
                    // Intensity is capped at 10 before formatting, so a stored 12 shows as 10.
                    int limitedIntensity = Math.Min(item.Intensity, 10);
                    return Intensity.ToString(limitedIntensity);

                case "NumActivities":
                case "ShortestDistance":
                case "LongestDistance":
                case "DistanceRange":
                    return "";

                case "DataTracks":
                    // The data track list is built only for the clipboard. On screen this cell is
                    // always blank.
                    if (!clipboardFormat)
                        return "";
                    return DataTracksText(item);

                case "IntervalRestTime":
                    // Interval columns read the activity's summed rest-lap or active-lap detail,
                    // matching what the group path adds up.
                    return TimeText(info.RestLapsTotalDetail.LapElapsed, false, clipboardFormat);

                case "IntervalRestDistance":
                    return DistanceText(info.RestLapsTotalDetail.LapDistanceMeters);

                case "IntervalRestAvgPace":
                case "IntervalRestAvgSpeed":
                    {
                        double meters = info.RestLapsTotalDetail.LapDistanceMeters;
                        TimeSpan time = info.RestLapsTotalDetail.LapElapsed;
                        return SpeedText(meters, time, column.Id == "IntervalRestAvgSpeed" ? Speed.Units.PerHour : Speed.Units.PerKilometer);
                    }

                case "IntervalRestAvgHR":
                    return HeartRateText(info.RestLapsTotalDetail.AverageHeartRatePerMinute);

                case "IntervalRestAvgCadence":
                    return BlankZeroText(info.RestLapsTotalDetail.AverageCadencePerMinute, 1);

                case "IntervalRestAvgPower":
                    return BlankZeroText(info.RestLapsTotalDetail.AveragePowerWatts, 1);

                case "IntervalActiveTime":
                    return TimeText(info.ActiveLapsTotalDetail.LapElapsed, false, clipboardFormat);

                case "IntervalActiveDistance":
                    return DistanceText(info.ActiveLapsTotalDetail.LapDistanceMeters);

                case "IntervalActiveAvgPace":
                case "IntervalActiveAvgSpeed":
                    {
                        double meters = info.ActiveLapsTotalDetail.LapDistanceMeters;
                        TimeSpan time = info.ActiveLapsTotalDetail.LapElapsed;
                        return SpeedText(meters, time, column.Id == "IntervalActiveAvgSpeed" ? Speed.Units.PerHour : Speed.Units.PerKilometer);
                    }

                case "IntervalActiveAvgHR":
                    return HeartRateText(info.ActiveLapsTotalDetail.AverageHeartRatePerMinute);

                case "IntervalActiveAvgCadence":
                    return BlankZeroText(info.ActiveLapsTotalDetail.AverageCadencePerMinute, 1);

                case "IntervalActiveAvgPower":
                    return BlankZeroText(info.ActiveLapsTotalDetail.AveragePowerWatts, 1);

                default:
                    // Zone columns and any other ids go to the activity version of DefaultText.
                    return DefaultText(item, column, clipboardFormat);
            }
            // Reached only by the Notes case when clipboardFormat is false, since every other case
            // returns.
            return item.Notes;
        }

        /// <summary>
        /// Uses the same zone-column parsing as the group version, but for one activity. Unlike the
        /// group path, invalid indices or no time in the zone make the switch break, and the text
        /// comes from the base provider instead of being blank.
        /// </summary>
        private string DefaultText(IActivity item, Column column, bool clipboardFormat)
        {
            string[] parts = column.Id.Split('.');
            if (parts.Length == 3)
            {
                if (ActivitiesPlugin.Instance.Application.Logbook == null)
                    return "";

                TimeSpan zoneTime = TimeSpan.Zero;
                TimeSpan totalTime = TimeSpan.Zero;
                int categoryNum, zoneNum;
                switch (parts[0])
                {
                    case "HeartRateZoneTimePct":
                        {
                            IZoneCategoryList categories = ActivitiesPlugin.Instance.Application.Logbook.HeartRateZones;
                            // The && short-circuits, so the category index is used only after
                            // GetZoneParts confirmed it is in range. When AddZoneTimes returns
                            // false (no zone info or zero seconds in the zone), no percentage is
                            // shown.
                            if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum)
                                && AddZoneTimes(GetZoneInfo(ActivityInfoCache.Instance.GetInfo(item).HeartRateZoneInfo(categories[categoryNum]), zoneNum), ref zoneTime, ref totalTime))
                                return ZoneTimePercent(zoneTime, totalTime);
                        }
                        break;

                    case "SpeedZoneTimePct":
                        {
                            IZoneCategoryList categories = ActivitiesPlugin.Instance.Application.Logbook.SpeedZones;
                            if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum)
                                && AddZoneTimes(GetZoneInfo(ActivityInfoCache.Instance.GetInfo(item).SpeedZoneInfo(categories[categoryNum]), zoneNum), ref zoneTime, ref totalTime))
                                return ZoneTimePercent(zoneTime, totalTime);
                        }
                        break;

                    case "ClimbZoneTimePct":
                        {
                            IZoneCategoryList categories = ActivitiesPlugin.Instance.Application.Logbook.ClimbZones;
                            if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum)
                                && AddZoneTimes(GetZoneInfo(ActivityInfoCache.Instance.GetInfo(item).ClimbZoneInfo(categories[categoryNum]), zoneNum), ref zoneTime, ref totalTime))
                                return ZoneTimePercent(zoneTime, totalTime);
                        }
                        break;

                    case "CadenceZoneTimePct":
                        {
                            IZoneCategoryList categories = ActivitiesPlugin.Instance.Application.Logbook.CadenceZones;
                            if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum)
                                && AddZoneTimes(GetZoneInfo(ActivityInfoCache.Instance.GetInfo(item).CadenceZoneInfo(categories[categoryNum]), zoneNum), ref zoneTime, ref totalTime))
                                return ZoneTimePercent(zoneTime, totalTime);
                        }
                        break;

                    case "PowerZoneTimePct":
                        {
                            IZoneCategoryList categories = ActivitiesPlugin.Instance.Application.Logbook.PowerZones;
                            if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum)
                                && AddZoneTimes(GetZoneInfo(ActivityInfoCache.Instance.GetInfo(item).PowerZoneInfo(categories[categoryNum]), zoneNum), ref zoneTime, ref totalTime))
                                return ZoneTimePercent(zoneTime, totalTime);
                        }
                        break;

                }
            }
            return base.GetText(item, column);
        }

        #endregion

        #region Private utility functions

        /// <summary>
        /// Adds one activity's zone data to the running sums. When info exists, the category total
        /// always goes into totalTime, while zone time is added only when it is positive. Returns
        /// true only when zone time was added; the single-activity path uses this to decide whether
        /// to show a percentage. Null info, as from an out-of-range zone index, adds nothing and
        /// returns false.
        /// </summary>
        private bool AddZoneTimes(ZoneInfo info, ref TimeSpan zoneTime, ref TimeSpan totalTime)
        {
            if (info == null)
                return false;

            totalTime += info.TotalInfo.TotalTime; // Always add it to the total time
            if (info != null)
            {
                if (info.TotalTime.TotalSeconds > 0)
                {
                    zoneTime += info.TotalTime;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Parses the category and zone indices taken from the column id. A part that fails to
        /// parse stays -1. It succeeds only when both parse and the category index is below the
        /// list count. For example, "1" and "3" pass with two categories, while "x", or a category
        /// of "2", fails. The zone index is range-checked later by GetZoneInfo.
        /// </summary>
        private bool GetZoneParts(IZoneCategoryList categories, string category, string zone, out int categoryNum, out int zoneNum)
        {
            categoryNum = -1;
            zoneNum = -1;

            try
            {
                // Parse failures are swallowed, so a malformed id just makes the method return
                // false instead of throwing during painting or copying.
                categoryNum = int.Parse(category);
            }
            catch (Exception)
            {
            } 

            try
            {
                zoneNum = int.Parse(zone);
            }
            catch (Exception)
            {
            }
            return categoryNum != -1 && zoneNum != -1 && (categoryNum < categories.Count);
        }

        /// <summary>
        /// Returns null for a zone index outside the category's zones, including negative ones.
        /// AddZoneTimes treats null as no data.
        /// </summary>
        private ZoneInfo GetZoneInfo(ZoneCategoryInfo categoryInfo, int zoneNum)
        {
            if (zoneNum >= 0 && zoneNum < categoryInfo.Zones.Count)
                return categoryInfo.Zones[zoneNum];

            return null;
        }

        /// <summary>
        /// Shows the zone time and, when the total is positive, its share of the total after two
        /// spaces. The ratio is rounded to three places before the percent format, so 25 min of 60
        /// min gives 0.41666, then 0.417, then "41.7%". The format pads to two digits, so 5% shows
        /// as "05.0%". Zero zone time gives blank even when the total is positive.
        /// </summary>
        private string ZoneTimePercent(TimeSpan zoneTime, TimeSpan totalTime)
        {
            if (zoneTime.TotalSeconds > 0)
            {
                string text = Time.ToString(zoneTime);

                if (totalTime.TotalSeconds > 0)
                {
                    double percent = Math.Round(zoneTime.TotalSeconds / totalTime.TotalSeconds, 3);
                    text += "  " + percent.ToString("00.0%");
                }

                return text;
            }

            return "";
        }

        /// <summary>
        /// Shows the span of local start dates of the group's activities in short date format. It
        /// is one date when all activities fall on the same day, otherwise "first - last". An empty
        /// group gives blank, though GetText already blanks empty groups before calling this.
        /// </summary>
        private string StartTime(GroupedActivities item)
        {
            IList<IActivity> activities = item.AllContainedItems;
            string text = "";
            if (activities.Count > 0)
            {
                // The min and max are seeded with the first activity's date. Taking .Date drops
                // the time of day, so activities on the same calendar day count as one date.
                DateTime minTime = Activity.LocalTime(activities[0], activities[0].StartTime).Date;
                DateTime maxTime = minTime;
                foreach (IActivity activity in activities)
                {
                    DateTime at = Activity.LocalTime(activity, activity.StartTime).Date;

                    if (at < minTime)
                        minTime = at;

                    if (at > maxTime)
                        maxTime = at;
                }

                text = minTime.ToShortDateString();

                if (minTime != maxTime)
                {
                    text += " - " + maxTime.ToShortDateString();
                }
            }

            return text;
        }

        /// <summary>
        /// The date is always shown. The time of day is added only when the activity has a recorded
        /// start time.
        /// </summary>
        private string StartTime(IActivity item)
        {
            DateTime at = Activity.LocalTime(item, item.StartTime);
            string text = at.ToShortDateString();

            if (item.HasStartTime)
            {
                text += " " + at.ToShortTimeString();
            }

            return text;
        }

        /// <summary>
        /// NaN distance shows blank. Otherwise meters are converted to the selected category's
        /// distance units and formatted with the unit.
        /// </summary>
        private string DistanceText(double meters)
        {
            if (!double.IsNaN(meters))
            {
                Length.Units distanceUnits = CategoryFilter.DistanceUnits;
                return Length.ToString(Length.Convert(meters, Length.Units.Meter, distanceUnits), distanceUnits);
            }
            return "";
        }

        /// <summary>
        /// Clipboard text always uses the fixed "0:0:00" pattern, zero included, so pasted cells
        /// have one layout. Screen text is blank for zero unless showZero is set, as it is for
        /// stopped time.
        /// </summary>
        private string TimeText(TimeSpan time, bool showZero, bool clipboardFormat)
        {
            if (clipboardFormat)
                return Time.ToString(time, "0:0:00");

            if (showZero || time.TotalSeconds > 0)
                return Time.ToString(time);

            return "";
        }


        /// <summary>
        /// Converts meters to the category's elevation units and formats the value with its unit.
        /// </summary>
        private string ElevationText(double meters)
        {
            Length.Units elevationUnits = CategoryFilter.ElevationUnits;
            return Length.ToString(Length.Convert(meters, Length.Units.Meter, elevationUnits), elevationUnits);
        }

        /// <summary>
        /// Turns distance over time into speed or pace text. The per-kilometer unit selects the
        /// category's pace distance, and any other unit selects its speed distance.
        /// </summary>
        private string SpeedText(double meters, TimeSpan time, Speed.Units speedUnits)
        {
            return TextUtils.ToSpeedText(meters, time, speedUnits, speedUnits == Speed.Units.PerKilometer ? CategoryFilter.PaceDistance : CategoryFilter.SpeedDistance);
        }

        /// <summary>
        /// Passes a meters-per-second value to the same formatter as distance over one second. NaN
        /// gives blank.
        /// </summary>
        private string SpeedText(double metersPerSecond, Speed.Units speedUnits)
        {
            if (!double.IsNaN(metersPerSecond))
                return TextUtils.ToSpeedText(metersPerSecond, TimeSpan.FromSeconds(1), speedUnits, speedUnits == Speed.Units.PerKilometer ? CategoryFilter.PaceDistance : CategoryFilter.SpeedDistance);

            return "";
        }

        /// <summary>
        /// Formats heart rate using the logbook athlete and the heart-rate percent type chosen in
        /// analysis settings. The athlete is null when there is no logbook. NaN gives blank.
        /// </summary>
        private string HeartRateText(float heartRate)
        {
            if (float.IsNaN(heartRate))
                return "";

            return HeartRate.ToString(heartRate, LogbookAthlete, HeartRatePercentType, false, true);
        }

        /// <summary>
        /// Builds the format from the number of decimals, so 2 gives "0.00". Zero and NaN are both
        /// treated as missing data and shown blank.
        /// </summary>
        private string BlankZeroText(float value, int decimals)
        {
            if (float.IsNaN(value) || value == 0)
                return "";

            return value.ToString("0." + new string('0', decimals));
        }

        /// <summary>
        /// Takes a fraction and shows it as a percentage with one decimal, so 0.0534 becomes 5.34
        /// and then "5.3%". NaN gives blank.
        /// </summary>
        private string PercentText(float percent)
        {
            if (float.IsNaN(percent))
                return "";
            
            percent *= 100;
            return percent.ToString("0.0") + "%";
        }

        #endregion

        #region Weather field

        /// <summary>
        /// Fills in weather values for a row and returns whether the row type carries weather at
        /// all. An activity gives its recorded temperature and conditions when it has weather, and
        /// returns true even without it. A day group returns true after trying a forecast or the
        /// stored weather for its date. Other groups and elements return false. Values that are not
        /// found keep whatever the caller passed in.
        /// </summary>
        internal static bool WeatherInfoForRowElement(object element, ref float high, ref float low, ref float actual, 
            ref WeatherConditions.Type conditions, ref string conditionsText)
        {
            if (element is IActivity)
            {
                IActivity activity = (IActivity)element;
                if (activity.Weather != null)
                {
                    actual = activity.Weather.TemperatureCelsius;
                    conditions = activity.Weather.Conditions;
                    conditionsText = activity.Weather.ConditionsText;
                }

                return true;
            }
            else if (element is GroupedActivities)
            {
                object groupItem = ((GroupedActivities) element).GroupItem;
                if (groupItem is GroupedActivities.DayGroup)
                {
                    DateTime date = ((GroupedActivities.DayGroup) groupItem).Date;
                    bool forecast = false;
                    // Only dates after today try a forecast, which fills high and low. Today,
                    // earlier days and a failed forecast ask the provider for that date's weather,
                    // which fills the actual temperature.
                    if (date > DateTime.Today)
                        forecast = WeatherProviderManager.Instance.GetForecastInfo(WeatherLocation, WeatherConfiguration,
                            date, out high, out low, out conditions, out conditionsText);

                    if (!forecast)
                    {
                        IWeatherInfo weatherInfo = WeatherProviderManager.Instance.GetWeatherInfo(WeatherLocation,
                            WeatherConfiguration, date, null);
                        if (weatherInfo != null)
                        {
                            actual = weatherInfo.TemperatureCelsius;
                            conditions = weatherInfo.Conditions;
                            conditionsText = weatherInfo.ConditionsText;
                        }
                    }

                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Starts every value as missing (NaN, NotAvailable, empty), so anything the lookup leaves
        /// untouched counts as absent. The actual temperature comes first. Without it, low and high
        /// are shown as "low / high". Conditions text follows, after ". " when a temperature was
        /// written.
        /// </summary>
        private string WeatherText(object element)
        {
            float high = float.NaN;
            float low = float.NaN;
            float actual = float.NaN;
            WeatherConditions.Type conditions = WeatherConditions.Type.NotAvailable;
            string conditionsText = "";
            if (!WeatherInfoForRowElement(element, ref high, ref low, ref actual, ref conditions, ref conditionsText))
                return "";
            
            Temperature.Units units = ActivitiesPlugin.Instance.Application.SystemPreferences.TemperatureUnits;
            StringBuilder builder = new StringBuilder();
            
            // Always use Actual as the first value
            if (!float.IsNaN(actual))
                builder.Append(Temperature.ToString(ConvertCelsiusDegrees(actual, units), units, "u"));
            else
            {
                // Or use high/low if Actual is not available
                if (!float.IsNaN(low) || !float.IsNaN(high))
                {
                    // A missing side is shown as " * ", so only a high of 20 degrees gives " *  /
                    // " followed by the formatted 20.
                    if (float.IsNaN(low))
                        builder.Append(" * ");
                    else
                        builder.Append(Temperature.ToString(ConvertCelsiusDegrees(low, units), units, "u"));
                    
                    builder.Append(" / ");
                    
                    if (float.IsNaN(high))
                        builder.Append(" * ");
                    else
                        builder.Append(Temperature.ToString(ConvertCelsiusDegrees(high, units), units, "u"));
                }
            }

            // Add conditions if we have them
            if (conditionsText.Length > 0)
            {
                // The separator is added only after a temperature, so conditions alone show with
                // no leading ". ".
                if (builder.Length > 0)
                    builder.Append(". ");

                builder.Append(conditionsText);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Celsius values keep one decimal. Other units are converted and rounded to whole degrees,
        /// so 21.3 °C becomes 70.34 °F and then 70.
        /// </summary>
        private double ConvertCelsiusDegrees(double value, Temperature.Units units)
        {
            if (units == Temperature.Units.Celsius)
                return Math.Round(value, 1);

            // To make weather reading easier, need to round to closest whole degree Fahrenheit
            return Math.Round(Temperature.Convert(value, Temperature.Units.Celsius, units), 0);
        }

        #endregion

        #region Data tracks field

        /// <summary>
        /// Lists the recorded data tracks the activity has, as localized names joined by commas in
        /// a fixed order. A track counts only when it is non-null and has at least one entry. An
        /// activity with no tracks gives an empty string.
        /// </summary>
        private string DataTracksText(IActivity activity)
        {
            string dataTracks = "";
            if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
                dataTracks += Properties.Resources.Data_Activity_Track_GPS;
            if (activity.DistanceMetersTrack != null && activity.DistanceMetersTrack.Count > 0)
            {
                // A comma is added only when something is already written, so the list never
                // starts with a separator.
                if (dataTracks.Length > 0)
                    dataTracks += ",";
                dataTracks += Properties.Resources.Data_Activity_Track_Distance;
            }
            if (activity.ElevationMetersTrack != null && activity.ElevationMetersTrack.Count > 0)
            {
                if (dataTracks.Length > 0)
                    dataTracks += ",";
                dataTracks += Properties.Resources.Data_Activity_Track_Elevation;
            }
            if (activity.HeartRatePerMinuteTrack != null && activity.HeartRatePerMinuteTrack.Count > 0)
            {
                if (dataTracks.Length > 0)
                    dataTracks += ",";
                dataTracks += Properties.Resources.Data_Activity_Track_HeartRate;
            }
            if (activity.CadencePerMinuteTrack != null && activity.CadencePerMinuteTrack.Count > 0)
            {
                if (dataTracks.Length > 0)
                    dataTracks += ",";
                dataTracks += Properties.Resources.Data_Activity_Track_Cadence;
            }
            if (activity.PowerWattsTrack != null && activity.PowerWattsTrack.Count > 0)
            {
                if (dataTracks.Length > 0)
                    dataTracks += ",";
                dataTracks += Properties.Resources.Data_Activity_Track_Power;
            }
            if (activity.TemperatureCelsiusTrack != null && activity.TemperatureCelsiusTrack.Count > 0)
            {
                if (dataTracks.Length > 0)
                    dataTracks += ",";
                dataTracks += Properties.Resources.Data_Activity_Track_Temperature;
            }
            if (activity.VerticalOscillationMillimetersTrack != null && activity.VerticalOscillationMillimetersTrack.Count > 0)
            {
                if (dataTracks.Length > 0)
                    dataTracks += ",";
                dataTracks += Properties.Resources.Data_Activity_Track_VerticalOscillation;
            }
            if (activity.GroundContactTimeMillisecondsTrack != null && activity.GroundContactTimeMillisecondsTrack.Count > 0)
            {
                if (dataTracks.Length > 0)
                    dataTracks += ",";
                dataTracks += Properties.Resources.Data_Activity_Track_GroundContactTime;
            }
            if (activity.LeftPowerPercentTrack != null && activity.LeftPowerPercentTrack.Count > 0)
            {
                if (dataTracks.Length > 0)
                    dataTracks += ",";
                dataTracks += Properties.Resources.Data_Activity_Track_PowerBalance;
            }
            if (activity.TotalHemoglobinConcentrationTrack != null && activity.TotalHemoglobinConcentrationTrack.Count > 0)
            {
                if (dataTracks.Length > 0)
                    dataTracks += ",";
                dataTracks += Properties.Resources.Data_Activity_Track_TotalHemoglobinConcentration;
            }
            if (activity.SaturatedHemoglobinPercentTrack != null && activity.SaturatedHemoglobinPercentTrack.Count > 0)
            {
                if (dataTracks.Length > 0)
                    dataTracks += ",";
                dataTracks += Properties.Resources.Data_Activity_Track_SaturatedHemoglobinPercent;
            }

            return dataTracks;
        }
        #endregion

        /// <summary>
        /// The category whose unit settings control distance, elevation and pace or speed display.
        /// It is the selected category filter, or the root of the user's categories when no filter
        /// is selected. It is read on every call, so a change of filter affects the next text
        /// request.
        /// </summary>
        private IActivityCategory CategoryFilter
        {
            get
            {
                IActivityCategory iActivityCategory = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter;
                if (iActivityCategory == null)
                    iActivityCategory = ActivityCategory.FindCategoryById(ActivitiesPlugin.Instance.Application.Logbook.ActivityCategories, ActivityCategory.MyCategories_ID);
                return iActivityCategory;
            }
        }
        /// <summary>
        /// Weather location and configuration are read from the concrete SystemPreferences type and
        /// passed to every weather provider lookup.
        /// </summary>
        private static string WeatherLocation
        {
            get { return ((SystemPreferences)ActivitiesPlugin.Instance.Application.SystemPreferences).WeatherLocation; }
        }

        private static string WeatherConfiguration
        {
            get { return ((SystemPreferences)ActivitiesPlugin.Instance.Application.SystemPreferences).WeatherConfiguration; }
        }

        /// <summary>
        /// The heart-rate percent type from the analysis settings, passed to heart-rate formatting.
        /// </summary>
        private static DravoVanSoftware.Common.Data.Fitness.HeartRate.PercentTypes HeartRatePercentType
        {
            get { return ActivitiesPlugin.Instance.Application.SystemPreferences.AnalysisSettings.HeartRatePercentType; }
        }

        /// <summary>
        /// Null when no logbook is loaded, so heart rate formatting gets no athlete.
        /// </summary>
        private static IAthlete LogbookAthlete
        {
            get
            {
                return ActivitiesPlugin.Instance.Application.Logbook != null
                    ? ActivitiesPlugin.Instance.Application.Logbook.Athlete
                    : null;
            }
        }

        #region IClipboardTextProvider Members

        /// <summary>
        /// Clipboard entry point. It runs the same dispatch with clipboardFormat true, which gives
        /// fixed-format times, converted notes and the data track list.
        /// </summary>
        string IClipboardTextProvider.GetText(object element, Column column)
        {
            return GetText(element, column, true);
        }

        #endregion
   }
}
