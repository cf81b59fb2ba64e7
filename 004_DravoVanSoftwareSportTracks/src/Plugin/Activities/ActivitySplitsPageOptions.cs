/*
 * Holds the settings of the activity splits page and saves them to XML. These are the list column
 * layout (kept by ListOptionsBase), the list filter type, the primary chart and the secondary
 * charts. The split type is not kept in this object; it is read from and written to the
 * application's display options. ReadXml and WriteXml mirror each other: attributes go on the
 * given node, the column layout goes in a ListOptions child, and the charts go in a Chart child.
 */
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using System.Xml;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Views.Activities;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Activities
{
    class ActivitySplitsPageOptions : ListOptionsBase
    {
        private ActivitiesPlugin.SplitsListFilterType listFilterType;
        /// <summary>
        /// The primary chart starts as ZoneSpeed, and the list of secondary charts starts empty
        /// until ReadXml or the setter fills it.
        /// </summary>
        private ActivityChartBase.ChartType chartType = ActivityChartBase.ChartType.ZoneSpeed;
        private IList<ActivityChartBase.ChartType> secondaryCharts = new List<ActivityChartBase.ChartType>();

        /// <summary>
        /// The widths given to the eight default columns match the widths AllColumns defines for
        /// the same ids (70, 70, 70, 86, 70, 96, 90, 70).
        /// </summary>
        public ActivitySplitsPageOptions() : base(Views.DailyActivityView.LapDetailList.ColumnIds.EndElapsed, null)
        {
            //Setting default columns
            Columns.Add(new ListItemOptions(Views.DailyActivityView.LapDetailList.ColumnIds.EndElapsed, 70));
            Columns.Add(new ListItemOptions(Views.DailyActivityView.LapDetailList.ColumnIds.EndDistanceMeters, 70));
            Columns.Add(new ListItemOptions(Views.DailyActivityView.LapDetailList.ColumnIds.LapElapsed, 70));
            Columns.Add(new ListItemOptions(Views.DailyActivityView.LapDetailList.ColumnIds.LapDistanceMeters, 86));
            Columns.Add(new ListItemOptions(Views.DailyActivityView.LapDetailList.ColumnIds.SplitSpeed, 70));
            Columns.Add(new ListItemOptions(Views.DailyActivityView.LapDetailList.ColumnIds.SpeedChangeLast, 96));
            Columns.Add(new ListItemOptions(Views.DailyActivityView.LapDetailList.ColumnIds.SpeedVsAverage, 90));
            Columns.Add(new ListItemOptions(Views.DailyActivityView.LapDetailList.ColumnIds.ElevationChange, 70));
            NumLockedColumns = 2;
        }

        public ActivitiesPlugin.SplitsListFilterType ListFilterType
        {
            get { return listFilterType; }
            set { listFilterType = value; }
        }

        public ActivityChartBase.ChartType ChartType
        {
            get { return chartType; }
            set { chartType = value; }
        }

        public IList<ActivityChartBase.ChartType> SecondaryCharts
        {
            get { return secondaryCharts; }
            // The setter swaps the list reference, and ReadXml and WriteXml then work on whichever
            // list is held at that moment.
            set { secondaryCharts = value; }
        }

        /// <summary>
        /// Builds a fresh dictionary of all 21 column definitions on each call. Dictionary.Add
        /// throws on a repeated key, so every column id added here must be distinct. The activity
        /// is used only by the four SpeedOrPaceColumn entries, and DefaultColumnSpecs passes null
        /// for it.
        /// </summary>
        public IDictionary<string, IListColumnDefinition> AllColumns(IActivity activity)
        {
            IDictionary<string, IListColumnDefinition> c = new Dictionary<string, IListColumnDefinition>();
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.StartTime,
                ListItemInfo.TextFromResource(Views.DailyActivityView.LapDetailList.ColumnIds.StartTime,
                "Common_Label_StartTime", "", 70, System.Drawing.StringAlignment.Far));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.EndElapsed,
                ListItemInfo.TextFromResource(Views.DailyActivityView.LapDetailList.ColumnIds.EndElapsed,
                "Common_Label_Time", "", 70, System.Drawing.StringAlignment.Far));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.EndDistanceMeters,
                ListItemInfo.TextFromResource(Views.DailyActivityView.LapDetailList.ColumnIds.EndDistanceMeters,
                "Common_Label_Distance", "", 70, System.Drawing.StringAlignment.Far));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.EndTime, ListItemInfo.TextFromResource(
                Views.DailyActivityView.LapDetailList.ColumnIds.EndTime, "Common_Label_EndTime", "", 70,
                System.Drawing.StringAlignment.Far));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.LapElapsed,
                ListItemInfo.TextFromResource(Views.DailyActivityView.LapDetailList.ColumnIds.LapElapsed,
                "Common_Label_SplitTime", "", 70, System.Drawing.StringAlignment.Far));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.LapDistanceMeters,
                ListItemInfo.TextFromResource(Views.DailyActivityView.LapDetailList.ColumnIds.LapDistanceMeters,
                "Common_Label_SplitDistance", "", 86, System.Drawing.StringAlignment.Far));
            // SpeedOrPaceColumn takes both a speed label key and a pace label key, together with
            // the activity.
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.SplitSpeed, new SpeedOrPaceColumn(activity,
                Views.DailyActivityView.LapDetailList.ColumnIds.SplitSpeed, "Common_Label_SplitSpeed",
                "Common_Label_SplitPace", 70, System.Drawing.StringAlignment.Far));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.AccumulatedSpeed, new SpeedOrPaceColumn(activity,
                Views.DailyActivityView.LapDetailList.ColumnIds.AccumulatedSpeed, "Common_Label_AccumulatedSpeed",
                "Common_Label_AccumulatedPace", 70, System.Drawing.StringAlignment.Far));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.SpeedChangeLast, new SpeedOrPaceColumn(activity,
                Views.DailyActivityView.LapDetailList.ColumnIds.SpeedChangeLast, "Common_Label_SpeedChangeLast",
                "Common_Label_PaceChangeLast", 96, System.Drawing.StringAlignment.Far));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.SpeedVsAverage, new SpeedOrPaceColumn(activity,
                Views.DailyActivityView.LapDetailList.ColumnIds.SpeedVsAverage, "Common_Label_SpeedVsAverage",
                "Common_Label_PaceVsAverage", 90, System.Drawing.StringAlignment.Far));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.ElevationChange,
                ListItemInfo.TextFromResource(Views.DailyActivityView.LapDetailList.ColumnIds.ElevationChange,
                "Common_Label_ElevationChange", "", 70, System.Drawing.StringAlignment.Far));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.StartingHeartRate,
                ListItemInfo.TextFromResource(Views.DailyActivityView.LapDetailList.ColumnIds.StartingHeartRate,
                "Common_Label_StartingHR", "", 100, System.Drawing.StringAlignment.Far));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.EndingHeartRate,
                ListItemInfo.TextFromResource(Views.DailyActivityView.LapDetailList.ColumnIds.EndingHeartRate,
                "Common_Label_EndingHR", "", 100, System.Drawing.StringAlignment.Far));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.AverageHeartRate,
                ListItemInfo.TextFromResource(Views.DailyActivityView.LapDetailList.ColumnIds.AverageHeartRate,
                "Common_Label_AvgHR", "", 100, System.Drawing.StringAlignment.Far));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.MaximumHeartRate,
                ListItemInfo.TextFromResource(Views.DailyActivityView.LapDetailList.ColumnIds.MaximumHeartRate,
                "Common_Label_MaxHR", "", 100, System.Drawing.StringAlignment.Far));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.AverageCadence,
                ListItemInfo.TextFromResource(Views.DailyActivityView.LapDetailList.ColumnIds.AverageCadence,
                "Common_Label_AvgCadence", "", 100, System.Drawing.StringAlignment.Far));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.MaximumCadence,
                ListItemInfo.TextFromResource(Views.DailyActivityView.LapDetailList.ColumnIds.MaximumCadence,
                "Common_Label_MaxCadence", "", 100, System.Drawing.StringAlignment.Far));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.AveragePower,
                ListItemInfo.TextFromResource(Views.DailyActivityView.LapDetailList.ColumnIds.AveragePower,
                "Common_Label_AvgPower", "", 100, System.Drawing.StringAlignment.Far));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.MaximumPower,
                ListItemInfo.TextFromResource(Views.DailyActivityView.LapDetailList.ColumnIds.MaximumPower,
                "Common_Label_MaxPower", "", 100, System.Drawing.StringAlignment.Far));
            // Notes is the only left-aligned column (Near) and LapNumber the only centred one; all
            // the others are right-aligned.
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.Notes,
                ListItemInfo.TextFromResource(Views.DailyActivityView.LapDetailList.ColumnIds.Notes, "Common_Label_Notes",
                "", 160, System.Drawing.StringAlignment.Near));
            c.Add(Views.DailyActivityView.LapDetailList.ColumnIds.LapNumber,
                ListItemInfo.TextFromResource(Views.DailyActivityView.LapDetailList.ColumnIds.LapNumber, "Common_Label_NumberSymbol",
                "", 30, System.Drawing.StringAlignment.Center));
            return c;
        }

        /// <summary>
        /// Names used in the XML. listFilterType and splitType are attributes on the options node,
        /// ListOptions and Chart are child elements, Secondary is a child of Chart, and type is an
        /// attribute on both Chart and Secondary.
        /// </summary>
        private class xmlTags
        {
            public const string listFilterType = "listFilterType";
            public const string splitType = "splitType";
            public const string type = "type";
            public const string ListOptions = "ListOptions";
            public const string Chart = "Chart";
            public const string Secondary = "Secondary";
        }

        /// <summary>
        /// Lists every column from AllColumns(null) with its width, so the defaults cover all 21
        /// columns, not only the eight added in the constructor.
        /// </summary>
        protected override ICollection<KeyValuePair<string, int>> DefaultColumnSpecs
        {
            get
            {
                IDictionary<string, IListColumnDefinition> allColumns = AllColumns(null);
                ICollection<KeyValuePair<string, int>> result = new List<KeyValuePair<string, int>>();
                foreach (KeyValuePair<string, IListColumnDefinition> column in allColumns)
                    result.Add(new KeyValuePair<string, int>(column.Key, column.Value.Width));
                return result;
            }
        }

        /// <summary>
        /// The getter and setter convert between SplitTypes and the laps type with ActivitySplit.
        /// The value lives in the application-wide display options, so setting it here changes that
        /// shared state.
        /// </summary>
        private ActivitySplit.SplitTypes SplitType
        {
            get { return ActivitySplit.GetSplitType(ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedLapsType); }
            set { ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedLapsType = ActivitySplit.GetLapsType(value); }
        }

        /// <summary>
        /// The "ns:" prefix in these queries must be defined in nsmgr for SelectSingleNode and
        /// SelectNodes to resolve it.
        /// </summary>
        public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            listFilterType = XmlUtils.ReadEnumAttrib<ActivitiesPlugin.SplitsListFilterType>(node, xmlTags.listFilterType, listFilterType);
            XmlNode listOptionsNode = node.SelectSingleNode("ns:" + xmlTags.ListOptions, nsmgr);
            if (listOptionsNode != null)
            {
                // The split type is read from the outer node, where WriteXml puts it, but only
                // when a ListOptions child is present.
                SplitType = XmlUtils.ReadEnumAttrib<ActivitySplit.SplitTypes>(node, xmlTags.splitType, SplitType);
                // The column layout itself is parsed by the base class from the ListOptions
                // element.
                base.ReadXml(xmlDoc, nsmgr, (XmlElement)listOptionsNode);
            }

            XmlNode chartOption = node.SelectSingleNode("ns:" + xmlTags.Chart, nsmgr);
            if (chartOption != null)
            {
                // If the chart type cannot be read, the exception is swallowed and chartType keeps
                // its previous value.
                try
                {
                    chartType = XmlUtils.ReadEnumAttrib<ActivityChartBase.ChartType>((XmlElement)chartOption, xmlTags.type, chartType);
                }
                catch { }
                XmlNodeList secondaryNodes = chartOption.SelectNodes("ns:" + xmlTags.Secondary, nsmgr);

                // Each Secondary element is appended to the current list without clearing it, so
                // reading into a list that already has entries adds to them. An entry whose read
                // fails is skipped.
                foreach (XmlElement ele in secondaryNodes)
                {
                    try
                    {
                        // A Secondary element without a readable type attribute is passed None as
                        // its value.
                        ActivityChartBase.ChartType s = XmlUtils.ReadEnumAttrib<ActivityChartBase.ChartType>(ele, xmlTags.type, ActivityChartBase.ChartType.None);
                        secondaryCharts.Add(s);
                    }
                    catch
                    {
                    }
                }
            }
            // Returns true in every case, even when nodes are missing or reads failed.
            return true;
        }

        /// <summary>
        /// Writes attributes on node, then a ListOptions child filled by the base class, then a
        /// Chart child holding one Secondary element per secondary chart in list order. Enum values
        /// are stored by name through ToString, which ReadXml parses back.
        /// </summary>
        public void WriteXml(XmlDocument xmlDoc, XmlElement node)
        {
            node.SetAttribute(xmlTags.listFilterType, listFilterType.ToString());
            // The split type comes from the global display options, not from a field.
            node.SetAttribute(xmlTags.splitType, SplitType.ToString());
            XmlElement listOptions = xmlDoc.CreateElement(xmlTags.ListOptions);
            base.WriteXml(xmlDoc, listOptions);
            node.AppendChild(listOptions);

            XmlElement chartOption = xmlDoc.CreateElement(xmlTags.Chart);
            chartOption.SetAttribute(xmlTags.type, chartType.ToString());

            foreach (ActivityChartBase.ChartType i in secondaryCharts)
            {
                XmlElement type = xmlDoc.CreateElement(xmlTags.Secondary);
                type.SetAttribute(xmlTags.type, i.ToString());
                chartOption.AppendChild(type);
            }

            node.AppendChild(chartOption);
        }
    }
}
