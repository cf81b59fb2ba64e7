/*
 * Holds the column configuration for a list of activities: a catalogue of column definitions keyed
 * by id, plus the ordered selection kept in the inherited Columns list. Zone columns sit in the
 * catalogue as one template per zone kind and are expanded against a logbook. A template id
 * becomes one id per zone category ("X.cat"), and each category becomes one concrete column per
 * zone ("X.cat.zone"). GetSelectedOptions collapses the three-part ids back to category level, and
 * SetSelectedColumns and the SelectedColumns methods expand them again, reusing any width already
 * stored for an id. Without a logbook, the unexpanded catalogue and the stored Columns are used as
 * they are.
 */
using System;
using DravoVanSoftware.Common.Visuals;
using System.Collections.Generic;
using System.Text;

using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;
using static DravoVanSoftware.SportTracks.UI.ListColumnInfo;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Plugin.Activities
{
    /// <summary>
    /// ListOptionsBase supplies the Columns list of ListItemOptions that the selection methods
    /// below read or replace; the constructor passes the sort column and grouping straight through
    /// to it.
    /// </summary>
    class ActivityViewListOptions : ListOptionsBase
    {
        /// <summary>
        /// Catalogue of column definitions keyed by id. As a SortedDictionary it enumerates in key
        /// order under the default string comparer, so GetAvailableColumns and DefaultColumnSpecs
        /// list columns alphabetically by id, not in registration order. Each zone kind appears
        /// here only once, as a template.
        /// </summary>
        IDictionary<string, IListColumnDefinition> allColumns = new SortedDictionary<string, IListColumnDefinition>();

        /// <summary>
        /// Registers every column definition, then seeds Columns with a default selection of
        /// non-zone ids that all match catalogue keys.
        /// </summary>
        public ActivityViewListOptions(string sortColumn, string groupBy)
            : base(sortColumn, groupBy)
        {
            // Add throws ArgumentException on a repeated key, so each id registered here must be
            // unique. The id is passed both as the key and to the definition. DefaultColumnSpecs
            // uses the key while GetAllColumns uses the definition's Id, so keeping the two equal
            // keeps them consistent.
            allColumns.Add("StartTime", ListItemInfo.TextFromResource("StartTime", "Common_Label_Date", "", 100, System.Drawing.StringAlignment.Near));
            allColumns.Add("DayOfWeek", ListItemInfo.TextFromResource("DayOfWeek", "Common_Label_DayOfWeek", "", 100, System.Drawing.StringAlignment.Near));
            allColumns.Add("TimeOfDayText", ListItemInfo.TextFromResource("TimeOfDayText", "Common_Label_TimeOfDay", "", 100, System.Drawing.StringAlignment.Near));
            allColumns.Add("Name", ListItemInfo.TextFromResource("Name", "Common_Label_Name", "", 200, System.Drawing.StringAlignment.Near));
            allColumns.Add("Notes", ListItemInfo.TextFromResource("Notes", "Common_Label_Notes", "", 300, System.Drawing.StringAlignment.Near));
            allColumns.Add("Location", ListItemInfo.TextFromResource("Location", "Common_Label_Location", "", 200, System.Drawing.StringAlignment.Near));
            allColumns.Add("CategoryPath", ListItemInfo.TextFromResource("CategoryPath", "Common_Label_Category", "", 200, System.Drawing.StringAlignment.Near));
            allColumns.Add("CategoryName", ListItemInfo.TextFromResource("CategoryName", "Common_Label_CategoryName", "", 160, System.Drawing.StringAlignment.Near));

            allColumns.Add("TotalDistance", new DistanceColumnInfo("TotalDistance", "Common_Label_Distance", 110, System.Drawing.StringAlignment.Far));
            allColumns.Add("ShortestDistance", new DistanceColumnInfo("ShortestDistance", "Common_Label_ShortestDistance", 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("LongestDistance", new DistanceColumnInfo("LongestDistance", "Common_Label_LongestDistance", 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("DistanceRange", new DistanceColumnInfo("DistanceRange", "Common_Label_DistanceRange", 120, System.Drawing.StringAlignment.Center)); 

            allColumns.Add("TotalTime", ListItemInfo.TextFromResource("TotalTime", "Common_Label_Time", "", 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("EndTime", ListItemInfo.TextFromResource("EndTime", "Common_Label_EndTime", "", 100, System.Drawing.StringAlignment.Near));
            allColumns.Add("StoppedTime", ListItemInfo.TextFromResource("StoppedTime", "Common_Label_StoppedTime", "", 80, System.Drawing.StringAlignment.Far));

            allColumns.Add("Climb", new ElevationColumnInfo("Climb", "Common_Label_Climb", 140, System.Drawing.StringAlignment.Center));
            allColumns.Add("Ascend", new ElevationColumnInfo("Ascend", "Common_Label_Ascending", 100, System.Drawing.StringAlignment.Far));
            allColumns.Add("Descend", new ElevationColumnInfo("Descend", "Common_Label_Descending", 100, System.Drawing.StringAlignment.Far));

            allColumns.Add("AvgGrade", ListItemInfo.TextFromResource("AvgGrade", "Common_Label_AvgGrade", "", 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("MaxGrade", ListItemInfo.TextFromResource("MaxGrade", "Common_Label_MaxAvgGrade", "", 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("MaxMaxGrade", ListItemInfo.TextFromResource("MaxMaxGrade", "Common_Label_MaxGrade", "", 80, System.Drawing.StringAlignment.Far));
            
            // The energy column takes two resource keys, one for kilocalories and one for
            // kilojoules, in place of a single label key.
            allColumns.Add("TotalCalories", new EnergyColumnInfo("TotalCalories", "Measurement_Energy_Kilocalorie", "Measurement_Energy_Kilojoule", 60, System.Drawing.StringAlignment.Far));
            allColumns.Add("Intensity", ListItemInfo.TextFromResource("Intensity", "Common_Label_Intensity", "", 120, System.Drawing.StringAlignment.Near));

            // Pace and speed definitions take a Speed.Units value and no width or alignment here.
            allColumns.Add("AvgPace", new PaceSpeedColumnInfo("AvgPace", "Common_Label_AvgPace", Speed.Units.Pace));
            allColumns.Add("AvgSpeed", new PaceSpeedColumnInfo("AvgSpeed", "Common_Label_AvgSpeed", Speed.Units.Speed));
            allColumns.Add("MaxPace", new PaceSpeedColumnInfo("MaxPace", "Common_Label_FastestPace", Speed.Units.Pace));
            allColumns.Add("MaxSpeed", new PaceSpeedColumnInfo("MaxSpeed", "Common_Label_FastestSpeed", Speed.Units.Speed));
            allColumns.Add("AvgHR", ListItemInfo.TextFromResource("AvgHR", "Common_Label_AvgHR", "", 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("MaxHR", ListItemInfo.TextFromResource("MaxHR", "Common_Label_MaxAvgHR", "", 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("MaxMaxHR", ListItemInfo.TextFromResource("MaxMaxHR", "Common_Label_MaxHR", "", 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("AvgCadence", ListItemInfo.TextFromResource("AvgCadence", "Common_Label_AvgCadence", "", 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("MaxCadence", ListItemInfo.TextFromResource("MaxCadence", "Common_Label_MaxAvgCadence", "", 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("MaxMaxCadence", ListItemInfo.TextFromResource("MaxMaxCadence", "Common_Label_MaxCadence", "", 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("AvgPower", ListItemInfo.TextFromResource("AvgPower", "Common_Label_AvgPower", "", 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("MaxPower", ListItemInfo.TextFromResource("MaxPower", "Common_Label_MaxAvgPower", "", 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("MaxMaxPower", ListItemInfo.TextFromResource("MaxMaxPower", "Common_Label_MaxPower", "", 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("Weather", ListItemInfo.TextFromResource("Weather", "Common_Label_Weather", "", 120, System.Drawing.StringAlignment.Near));

            // Interval columns come in rest (true) and active (false) pairs that share a label
            // key; ActiveRestColumnInfo tells them apart by its group name and by the suffix its
            // Text adds.
            allColumns.Add("IntervalRestTime", new ActiveRestColumnInfo("IntervalRestTime", "Common_Label_Time", true, 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("IntervalRestDistance", new DistanceActiveRestColumnInfo("IntervalRestDistance", "Common_Label_Distance", true, 110, System.Drawing.StringAlignment.Far));
            allColumns.Add("IntervalRestAvgPace", new PaceSpeedActiveRestColumnInfo("IntervalRestAvgPace", "Common_Label_AvgPace", true, Speed.Units.Pace));
            allColumns.Add("IntervalRestAvgSpeed", new PaceSpeedActiveRestColumnInfo("IntervalRestAvgSpeed", "Common_Label_AvgSpeed", true, Speed.Units.Speed));
            allColumns.Add("IntervalRestAvgHR", new ActiveRestColumnInfo("IntervalRestAvgHR", "Common_Label_AvgHR", true, 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("IntervalRestAvgCadence", new ActiveRestColumnInfo("IntervalRestAvgCadence", "Common_Label_AvgCadence", true, 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("IntervalRestAvgPower", new ActiveRestColumnInfo("IntervalRestAvgPower", "Common_Label_AvgPower", true, 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("IntervalActiveTime", new ActiveRestColumnInfo("IntervalActiveTime", "Common_Label_Time", false, 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("IntervalActiveDistance", new DistanceActiveRestColumnInfo("IntervalActiveDistance", "Common_Label_Distance", false, 110, System.Drawing.StringAlignment.Far));
            allColumns.Add("IntervalActiveAvgPace", new PaceSpeedActiveRestColumnInfo("IntervalActiveAvgPace", "Common_Label_AvgPace", false, Speed.Units.Pace));
            allColumns.Add("IntervalActiveAvgSpeed", new PaceSpeedActiveRestColumnInfo("IntervalActiveAvgSpeed", "Common_Label_AvgSpeed", false, Speed.Units.Speed));
            allColumns.Add("IntervalActiveAvgHR", new ActiveRestColumnInfo("IntervalActiveAvgHR", "Common_Label_AvgHR", false, 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("IntervalActiveAvgCadence", new ActiveRestColumnInfo("IntervalActiveAvgCadence", "Common_Label_AvgCadence", false, 80, System.Drawing.StringAlignment.Far));
            allColumns.Add("IntervalActiveAvgPower", new ActiveRestColumnInfo("IntervalActiveAvgPower", "Common_Label_AvgPower", false, 80, System.Drawing.StringAlignment.Far));

            allColumns.Add("NumActivities", ListItemInfo.TextFromResource("NumActivities", "Common_Label_NumActivities", "", 100, System.Drawing.StringAlignment.Center));
            allColumns.Add("DataTracks", ListItemInfo.TextFromResource("DataTracks", "Common_Label_Data", "", 70, System.Drawing.StringAlignment.Center));

            // Zone templates. When a logbook is given, GetAvailableColumns replaces each one with
            // per-category columns. CreateZoneColumn and the switch statements in the selection
            // methods match on these exact ids, so they have to stay in step with these keys.
            allColumns.Add("HeartRateZoneTimePct", new HeartRateZoneColumn("HeartRateZoneTimePct", true));
            allColumns.Add("SpeedZoneTimePct", new SpeedZoneColumn("SpeedZoneTimePct", true));
            allColumns.Add("ClimbZoneTimePct", new ClimbZoneColumn("ClimbZoneTimePct", true));
            allColumns.Add("CadenceZoneTimePct", new CadenceZoneColumn("CadenceZoneTimePct", true));
            allColumns.Add("PowerZoneTimePct", new PowerZoneColumn("PowerZoneTimePct", true));

            // Default selection in display order; the second argument is the starting width stored
            // with each selected id.
            Columns.Add(new ListItemOptions("StartTime", 100));
            Columns.Add(new ListItemOptions("TimeOfDayText", 100));
            Columns.Add(new ListItemOptions("Location", 200));
            Columns.Add(new ListItemOptions("CategoryPath", 200));
            Columns.Add(new ListItemOptions("TotalDistance", 110));
            Columns.Add(new ListItemOptions("TotalTime", 80));
            Columns.Add(new ListItemOptions("AvgPace", 80));
            Columns.Add(new ListItemOptions("AvgSpeed", 80));
            Columns.Add(new ListItemOptions("TotalCalories", 60));
        }

        /// <summary>
        /// Indexes the logbook-expanded column list by each definition's Id. With a logbook whose
        /// zone lists are non-null, zone templates are absent and per-category ids such as
        /// "SpeedZoneTimePct.0" take their place.
        /// </summary>
        public IDictionary<string, IListColumnDefinition> GetAllColumns(ILogbook logbook)
        {
            IDictionary<string, IListColumnDefinition> dict = new Dictionary<string, IListColumnDefinition>();
            ICollection<IListColumnDefinition> available = GetAvailableColumns(logbook);
            foreach (IListColumnDefinition item in available)
            {
                // If two definitions share an Id the first one is kept; Dictionary.Add would throw
                // on the repeat.
                if (!dict.ContainsKey(item.Id))
                {
                    dict.Add(item.Id, item);
                }
            }
            return dict;
        }

        /// <summary>
        /// Returns the catalogue with zone templates expanded against the logbook; other
        /// definitions are returned as the same objects.
        /// </summary>
        public ICollection<IListColumnDefinition> GetAvailableColumns(ILogbook logbook)
        {
            ICollection<IListColumnDefinition> availableColumns = new List<IListColumnDefinition>();

            // Sorted key order means each zone expansion lands where its template key sorts among
            // the other columns.
            foreach (IListColumnDefinition info in allColumns.Values)
            {
                if (logbook != null)
                {
                    // zones stays null for non-zone definitions, which routes them to the plain
                    // add below. A zone template whose logbook list is null is also kept as the
                    // template.
                    IList<IZoneCategory> zones = null;
                    string zoneId = "";
                    if (info is HeartRateZoneColumn)
                    {
                        zones = logbook.HeartRateZones;
                        zoneId = "HeartRateZoneTimePct";
                    }
                    else if (info is SpeedZoneColumn)
                    {
                        zones = logbook.SpeedZones;
                        zoneId = "SpeedZoneTimePct";
                    }
                    else if (info is ClimbZoneColumn)
                    {
                        zones = logbook.ClimbZones;
                        zoneId = "ClimbZoneTimePct";
                    }
                    else if (info is CadenceZoneColumn)
                    {
                        zones = logbook.CadenceZones;
                        zoneId = "CadenceZoneTimePct";
                    }
                    else if (info is PowerZoneColumn)
                    {
                        zones = logbook.PowerZones;
                        zoneId = "PowerZoneTimePct";
                    }

                    if (zones != null)
                    {
                        // A single zone category yields one ungrouped column "X.0". Two or more
                        // yield one grouped column per category; for example, three heart rate
                        // categories give HeartRateZoneTimePct.0, .1 and .2, all grouped. An empty
                        // list adds nothing, so that zone kind disappears from the available
                        // columns.
                        if (zones.Count == 1)
                        {
                            availableColumns.Add(CreateZoneColumn(zoneId, zoneId+".0", false));
                        }
                        else
                        {
                            for (int i = 0; i < zones.Count; i++)
                            {
                                availableColumns.Add(CreateZoneColumn(zoneId, zoneId + "." + i, true));
                            }
                        }
                    }
                    else
                    {
                        availableColumns.Add(info);
                    }
                }
                else
                {
                    // Without a logbook nothing can be expanded, so templates are returned with
                    // their template ids.
                    availableColumns.Add(info);
                }
            }
            return availableColumns;
        }

        /// <summary>
        /// Builds a fresh zone definition of the kind named by the template id, carrying the
        /// per-category column id and the grouped flag. Any other id returns null; the caller here
        /// only passes the five template ids.
        /// </summary>
        private IListColumnDefinition CreateZoneColumn(string id, string columnId, bool isGrouped)
        {
            switch (id)
            {
            case "HeartRateZoneTimePct": return new HeartRateZoneColumn(columnId, isGrouped);
            case "SpeedZoneTimePct": return new SpeedZoneColumn(columnId, isGrouped);
            case "ClimbZoneTimePct": return new ClimbZoneColumn(columnId, isGrouped);
            case "CadenceZoneTimePct": return new CadenceZoneColumn(columnId, isGrouped);
            case "PowerZoneTimePct": return new PowerZoneColumn(columnId, isGrouped);
            }
            return null;
        }

        /// <summary>
        /// Collapses the stored Columns to category level and keeps only the first occurrence of
        /// each resulting id, in the original order. For example, StartTime, PowerZoneTimePct.1.0
        /// and PowerZoneTimePct.1.1 give StartTime and PowerZoneTimePct.1.
        /// </summary>
        public IList<ListItemOptions> GetSelectedOptions()
        {
            // Used only to detect ids already emitted.
            IDictionary<string, ListItemOptions> map = new Dictionary<string, ListItemOptions>();
            IList<ListItemOptions> selected = new List<ListItemOptions>();

            foreach (ListItemOptions column in Columns)
            {
                ListItemOptions item = column;
                string id = item.Id;
                string[] idParts = id.Split('.');
                // Only ids with exactly three parts are collapsed. Ids with fewer parts pass
                // through as the same ListItemOptions object, keeping their stored width.
                if (idParts.Length == 3)
                {
                    string[] parts = item.Id.Split('.');
                    id = parts[0] + "." + parts[1];
                    // The new entry has width 0; SelectedColumns reads only its Id and takes
                    // widths from the stored three-part items or from the zone default.
                    item = new ListItemOptions(id, 0);
                }

                if (!map.ContainsKey(id))
                {
                    map.Add(id, item);
                    selected.Add(item);
                }
            }
            return selected;
        }

        /// <summary>
        /// Replaces the selection as given, without validation or zone expansion.
        /// </summary>
        public void SetSelectedColumns(IList<ListItemOptions> columns)
        {
            Columns = columns;
        }

        /// <summary>
        /// Rebuilds Columns from a list of plain and category-level zone ids. When Columns already
        /// holds an id, that ListItemOptions is reused, so its width survives; new entries get the
        /// zone default width or the catalogue width. Ids that match nothing are dropped.
        /// </summary>
        public void SetSelectedColumns(ILogbook logbook, IList<string> selected)
        {
            // Without a logbook zone categories cannot be resolved, so the work goes to
            // ListItemOptions.NewItems with the unexpanded catalogue.
            if (logbook == null)
            {
                Columns = ListItemOptions.NewItems(Columns, selected, GetAvailableColumns(logbook));
                return;
            }

            // This local shadows the field. It is the logbook-expanded index, so plain-id lookups
            // below see per-category zone ids and not the templates.
            IDictionary<string, IListColumnDefinition> allColumns = GetAllColumns(logbook);
            IList<ListItemOptions> options = GetSelectedOptions();

            // Current entries by Id, with the first occurrence kept, so an id that is selected
            // again keeps its stored width.
            IDictionary<string, ListItemOptions> oldItems = new Dictionary<string, ListItemOptions>();
            foreach (ListItemOptions item in Columns)
            {
                if (!oldItems.ContainsKey(item.Id))
                {
                    oldItems.Add(item.Id, item);
                }
            }
        
            IList<ListItemOptions> items = new List<ListItemOptions>();
            // Ids are processed in the caller's order. Repeats in selected are not removed and
            // produce repeated entries.
            foreach (string id in selected)
            {
                string[] parts = id.Split('.');
                // Any id containing a dot is handled as a zone id, with its first part choosing
                // the zone kind and the default width. An unrecognised first part leaves zones
                // null, and the id is dropped.
                if (parts.Length > 1)
                {
                    // Parsing or indexing failures, such as a non-numeric category part, are
                    // caught so that the one id is skipped and the rest of the rebuild goes on.
                    try {
                        IList<IZoneCategory> zones = null;
                        int width = 80;
                        switch (parts[0])
                        {
                            case "HeartRateZoneTimePct": zones = logbook.HeartRateZones; width = HeartRateZoneColumn.DefaultWidth; break;
                            case "SpeedZoneTimePct": zones = logbook.SpeedZones; width = SpeedZoneColumn.DefaultWidth; break;
                            case "ClimbZoneTimePct": zones = logbook.ClimbZones; width = ClimbZoneColumn.DefaultWidth; break;
                            case "CadenceZoneTimePct": zones = logbook.CadenceZones; width = CadenceZoneColumn.DefaultWidth; break;
                            case "PowerZoneTimePct": zones = logbook.PowerZones; width = PowerZoneColumn.DefaultWidth; break;
                        }

                        if (zones != null)
                        {

                            // The category index is the second part; for example,
                            // "CadenceZoneTimePct.2" gives 2.
                            int zoneIndex = int.Parse(id.Split('.')[1]);
                            // For a category the logbook has, one item is added per zone. With
                            // four zones, "HeartRateZoneTimePct.1" becomes ids .1.0 to .1.3, each
                            // reusing its stored item if there is one.
                            if (zoneIndex < zones.Count)
                            {
                                for (int i = 0; i < zones[zoneIndex].Zones.Count; i++)
                                {
                                    string itemId = parts[0] + "." + parts[1] + "." + (i);
                                    if (oldItems.ContainsKey(itemId))
                                    {
                                        items.Add(oldItems[itemId]);
                                    }
                                    else
                                    {
                                        items.Add(new ListItemOptions(itemId, width));
                                    }
                                }
                            }
                            else
                            {
                                // A category index past the logbook's count still yields a single
                                // "X.cat.0" entry with the default width, so that selection stays
                                // in Columns.
                                string itemId = parts[0] + "." + parts[1] + ".0";
                                items.Add(new ListItemOptions(itemId, width));
                            }
                        }
                    }
                    catch (Exception) {}
                }
                else
                {
                    // For plain ids a stored item is used first. Otherwise the id must exist in
                    // the expanded index, and it is added with its definition's width; anything
                    // else is dropped.
                    if (oldItems.ContainsKey(id))
                    {
                        items.Add( oldItems[id] );
                    }
                    else if (allColumns.ContainsKey(id))
                    {
                        items.Add(new ListItemOptions(id, allColumns[id].Width));
                    }
                }
            }
            // The new list follows the order of the ids given, not the previous order of Columns.
            Columns = items;
        }

        /// <summary>
        /// Expanded selection for display, which leaves out zone categories the logbook does not
        /// have.
        /// </summary>
        public IList<ListItemOptions> VisibleColumns(ILogbook logbook)
        {
            return SelectedColumns(logbook, false);
        }

        /// <summary>
        /// Expanded selection that keeps the stored entries for zone categories the logbook lacks,
        /// so those entries stay in the returned list.
        /// </summary>
        public IList<ListItemOptions> SelectedColumns(ILogbook logbook)
        {
            return SelectedColumns(logbook, true);
        }

        /// <summary>
        /// Expands the collapsed selection against the logbook, reusing stored items by id so their
        /// widths persist. Without a logbook the stored Columns are returned unchanged, still in
        /// three-part form.
        /// </summary>
        private IList<ListItemOptions> SelectedColumns(ILogbook logbook, bool preserveMissing)
        {
            if (logbook != null)
            {
                IList<ListItemOptions> selected = GetSelectedOptions();

                IDictionary<string, ListItemOptions> oldItems = new Dictionary<string, ListItemOptions>();
                foreach (ListItemOptions item in Columns)
                {
                    if (!oldItems.ContainsKey(item.Id))
                    {
                        oldItems.Add(item.Id, item);
                    }
                }

                IList<ListItemOptions> items = new List<ListItemOptions>();
                foreach (ListItemOptions option in selected)
                {
                    string[] idParts = option.Id.Split('.');
                    // Only two-part ids are expanded; after collapsing, every stored zone entry
                    // arrives here as "X.cat". Ids with any other number of parts are passed
                    // through.
                    if (idParts.Length == 2)
                    {
                        try
                        {
                            // Parsing runs before the zone kind lookup, and a non-numeric second
                            // part makes the catch drop the entry. An unrecognised first part
                            // leaves zones null, so the Count check throws and the entry is
                            // dropped the same way.
                            int zoneIndex = int.Parse(option.Id.Split('.')[1]);
                            IList<IZoneCategory> zones = null;
                            int width = 80;
                            switch (idParts[0])
                            {
                                case "HeartRateZoneTimePct": zones = logbook.HeartRateZones; width = HeartRateZoneColumn.DefaultWidth; break;
                                case "SpeedZoneTimePct": zones = logbook.SpeedZones; width = SpeedZoneColumn.DefaultWidth; break;
                                case "ClimbZoneTimePct": zones = logbook.ClimbZones; width = ClimbZoneColumn.DefaultWidth; break;
                                case "CadenceZoneTimePct": zones = logbook.CadenceZones; width = CadenceZoneColumn.DefaultWidth; break;
                                case "PowerZoneTimePct": zones = logbook.PowerZones; width = PowerZoneColumn.DefaultWidth; break;
                            }
                            // Example: stored .1.0 at width 60 and .1.1 at width 70, with a
                            // logbook whose heart rate category 1 has three zones, give .1.0 at
                            // 60, .1.1 at 70 and .1.2 at the heart rate default width.
                            if (zoneIndex < zones.Count)
                            {
                                for (int i = 0; i < zones[zoneIndex].Zones.Count; i++)
                                {
                                    string itemId = idParts[0] + "." + idParts[1] + "." + (i);
                                    if (oldItems.ContainsKey(itemId))
                                    {
                                        items.Add(oldItems[itemId]);
                                    }
                                    else
                                    {
                                        items.Add( new ListItemOptions(itemId, width));
                                    }
                                }
                            }
                            else if (preserveMissing)
                            {
                                // With preserveMissing set, every stored item of the same kind and
                                // category is copied back unchanged, in the enumeration order of
                                // oldItems; VisibleColumns skips this and drops them.
                                foreach (ListItemOptions item in oldItems.Values)
                                {
                                    string[] oldIdParts = item.Id.Split('.');
                                    // The length check stops plain ids such as "Name" from
                                    // matching, and exact string comparison of the category part
                                    // keeps "1" from matching "10".
                                    if (oldIdParts.Length > 1 && idParts[0] == oldIdParts[0] && idParts[1] == oldIdParts[1])
                                    {
                                        items.Add(item);
                                    }
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                    else
                    {
                        // Plain ids keep the ListItemOptions from Columns, with its stored width.
                        items.Add(option);
                    }
                }
                return items;
            }
            return Columns;
        }
        /// <summary>
        /// Column definition for interval statistics. The constructor picks a group-name resource
        /// key and a suffix resource key from restInterval, and Text appends the localised suffix
        /// after a colon.
        /// </summary>
        private class ActiveRestColumnInfo : ListItemInfo
        {
            /// <summary>
            /// Resource key for the rest or active suffix, fixed at construction.
            /// </summary>
            String intervalTypeResource;
            public ActiveRestColumnInfo(string id, string text, bool restInterval, int width, System.Drawing.StringAlignment align)
                : base(id, text, GroupNameForInterval(restInterval), width, align)
            {
                bResourceIds = true;
                if (restInterval)
                    intervalTypeResource = "Data_SplitInterval_RestIntervals_Text";
                else
                    intervalTypeResource = "Data_SplitInterval_ActiveIntervals_Text";
            }

            public override String Text(string columnId)
            {
                // ResourceManager.GetString returns null for a missing key, and concatenating null
                // adds nothing, so the header would then end in ": ".
                return base.Text(columnId) + ": " + DravoVanSoftware.SportTracks.Properties.Resources.ResourceManager.GetString(intervalTypeResource);
            }

            /// <summary>
            /// Static because it is called in the base constructor initializer, where instance
            /// members cannot be used.
            /// </summary>
            private static string GroupNameForInterval(bool restInterval)
            {
                if (restInterval)
                    return "UI_Views_Activities_ActivityPage_Splits_SplitFilter_RestIntervals_Text";
                else
                    return "UI_Views_Activities_ActivityPage_Splits_SplitFilter_ActiveIntervals_Text";

            }
        }

        /// <summary>
        /// Interval distance column whose header also shows the distance unit abbreviation of the
        /// current category.
        /// </summary>
        private class DistanceActiveRestColumnInfo : ActiveRestColumnInfo
        {
            public DistanceActiveRestColumnInfo(string id, string text, bool restInterval, int width, System.Drawing.StringAlignment align) : base(id, text, restInterval, width, align)
            {
            }
            /// <summary>
            /// The category is the selected category filter. If none is selected, it is the logbook
            /// category found by ActivityCategory.MyCategories_ID. With no application, no logbook
            /// or no category found, the plain interval header is returned.
            /// </summary>
            public override string Text(string columnId)
            {
                IActivityCategory actCat = null;
                // The null check lets Text run while no application is set.
                if (ActivitiesPlugin.Instance.Application != null)
                {
                    actCat = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter;
                    if (actCat == null && ActivitiesPlugin.Instance.Application.Logbook != null)
                    {
                        actCat = ActivityCategory.FindCategoryById(ActivitiesPlugin.Instance.Application.Logbook.ActivityCategories, ActivityCategory.MyCategories_ID);
                    }
                }
                if (actCat != null)
                    return base.Text(columnId) + " (" + Length.LabelAbbr(actCat.DistanceUnits) + ")";
                else
                    return base.Text(columnId);
            }
        }

        /// <summary>
        /// Interval pace or speed column with a fixed width of 80, right-aligned, whose units label
        /// follows the Speed.Units given.
        /// </summary>
        private class PaceSpeedActiveRestColumnInfo : ActiveRestColumnInfo
        {
            Speed.Units units;
            public PaceSpeedActiveRestColumnInfo(string id, string text, bool restInterval, Speed.Units units)
                : base(id, text, restInterval, 80, System.Drawing.StringAlignment.Far)
            {
                this.units = units;
            }

            /// <summary>
            /// Uses the same category lookup as the distance variant. The suffix comes from
            /// TextUtils.SpeedUnits, which combines the pace or speed choice with the category's
            /// distance units.
            /// </summary>
            public override string Text(string columnId)
            {
                IActivityCategory actCat = null;
                if (ActivitiesPlugin.Instance.Application != null)
                {
                    actCat = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter;
                    if (actCat == null && ActivitiesPlugin.Instance.Application.Logbook != null)
                    {
                        actCat = ActivityCategory.FindCategoryById(ActivitiesPlugin.Instance.Application.Logbook.ActivityCategories, ActivityCategory.MyCategories_ID);
                    }
                }
                if (actCat != null)
                    return base.Text(columnId) + " (" + TextUtils.SpeedUnits(units, actCat.DistanceUnits) + ")";
                else
                    return base.Text(columnId);
            }
        }

        /// <summary>
        /// Lists every catalogue id with its definition's width, in key order. The list includes
        /// the unexpanded zone templates and does not consult any logbook.
        /// </summary>
        protected override ICollection<KeyValuePair<string, int>> DefaultColumnSpecs
        {
            get
            {
                IList<KeyValuePair<string, int>> columnSpecs = new List<KeyValuePair<string, int>>();                
                foreach (KeyValuePair<string, IListColumnDefinition> kvp in allColumns)
                {
                    columnSpecs.Add( new KeyValuePair<string, int>( kvp.Key, kvp.Value.Width ) );
                }
                return columnSpecs;
            }
        }
    }
}
