/*
 * Holds the saved settings for an activity speed page: the zone list's column layout, which comes
 * from ListOptionsBase, plus the chosen main chart and an ordered list of secondary charts.
 * AllColumns builds the catalogue of every column the zone list can show. DefaultColumnSpecs
 * reduces that catalogue to id/width pairs for the base class. ReadXml and WriteXml move this
 * state to and from XML. The list part goes in a ListOptions child. The charts go in a Chart
 * child, whose Secondary children each carry a type attribute.
 */
using System;
using DravoVanSoftware.Common.Visuals;
using System.Collections.Generic;
using System.Xml;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;
using static DravoVanSoftware.SportTracks.UI.Controls.ActivityDetailChart;
using static DravoVanSoftware.SportTracks.UI.Controls.ActivityChartBase;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Activities
{
    internal class ActivitySpeedPageOptions : ListOptionsBase
    {
        /// <summary>
        /// Element and attribute names shared by ReadXml and WriteXml; renaming one stops
        /// previously written settings from being read back.
        /// </summary>
        private class xmlTags
        {
            public const string type = "type";
            public const string ListOptions = "ListOptions";
            public const string Chart = "Chart";
            public const string Secondary = "Secondary";
        }

        /// <summary>
        /// SpeedTime stays in effect when ReadXml finds no Chart element or cannot read its type
        /// attribute.
        /// </summary>
        private ChartType chartType = ChartType.SpeedTime;
        /// <summary>
        /// Entries keep the order in which WriteXml emits Secondary elements and ReadXml appends
        /// them.
        /// </summary>
        private IList<SecondaryChartType> secondaryCharts = new List<SecondaryChartType>();

        /// <summary>
        /// Preloads five columns: zone name at width 120, then speed, distance, time and percent at
        /// 70 each. Only the first column is marked as locked.
        /// </summary>
        public ActivitySpeedPageOptions()
            : base(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, null)
        {
            this.Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, 120));
            this.Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Speed, 70));
            this.Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Distance, 70));
            this.Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Time, 70));
            this.Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Percent, 70));
            this.NumLockedColumns = 1;
        }

        public ChartType ChartType
        {
            get { return chartType; }
            set { chartType = value; }
        }

        /// <summary>
        /// The setter swaps the list reference; ReadXml appends to whichever list is current and
        /// never clears entries already in it.
        /// </summary>
        public IList<SecondaryChartType> SecondaryCharts
        {
            get { return secondaryCharts; }
            set { secondaryCharts = value; }
        }

        /// <summary>
        /// Builds a new dictionary keyed by column id on each call; Dictionary.Add throws on a
        /// repeated key, so each id may appear only once. The activity is handed only to the two
        /// SpeedOrPaceColumn entries, which get both a speed and a pace label resource.
        /// DefaultColumnSpecs calls this with null.
        /// </summary>
        public IDictionary<string, IListColumnDefinition> AllColumns(IActivity activity)
        {
            IDictionary<string, IListColumnDefinition> allColumns = new Dictionary<string, IListColumnDefinition>();
            allColumns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, ListItemInfo.TextFromResource(
                Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, "Common_Label_Zone", "",
                120, System.Drawing.StringAlignment.Near));
            // Range is the only centre-aligned column; Name is near-aligned and every other column
            // is far-aligned.
            allColumns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Range, ListItemInfo.TextFromResource(
                Views.DailyActivityView.ZoneInfoList.ColumnIds.Range, "Common_Label_Range", "",
                120, System.Drawing.StringAlignment.Center));
            allColumns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Distance, ListItemInfo.TextFromResource(
                Views.DailyActivityView.ZoneInfoList.ColumnIds.Distance, "Common_Label_Distance", "",
                70, System.Drawing.StringAlignment.Far));
            allColumns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Time, ListItemInfo.TextFromResource(
                Views.DailyActivityView.ZoneInfoList.ColumnIds.Time, "Common_Label_Time", "",
                70, System.Drawing.StringAlignment.Far));
            allColumns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Speed,
                new SpeedOrPaceColumn(activity, Views.DailyActivityView.ZoneInfoList.ColumnIds.Speed, "Common_Label_Speed", "Common_Label_Pace",
                70, System.Drawing.StringAlignment.Far));
            allColumns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.SpeedVsAverage,
                new SpeedOrPaceColumn(activity, Views.DailyActivityView.ZoneInfoList.ColumnIds.SpeedVsAverage, "Common_Label_SpeedVsAverage", "Common_Label_PaceVsAverage",
                90, System.Drawing.StringAlignment.Far));

            allColumns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Percent, ListItemInfo.TextFromResource(
                Views.DailyActivityView.ZoneInfoList.ColumnIds.Percent, "Common_Label_Percent", "",
                70, System.Drawing.StringAlignment.Far));
            allColumns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.ElevationChange, ListItemInfo.TextFromResource(
                Views.DailyActivityView.ZoneInfoList.ColumnIds.ElevationChange, "Common_Label_ElevationChange", "",
                70, System.Drawing.StringAlignment.Far));
            allColumns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.AverageHeartRate, ListItemInfo.TextFromResource(
                Views.DailyActivityView.ZoneInfoList.ColumnIds.AverageHeartRate, "Common_Label_AvgHR", "",
                100, System.Drawing.StringAlignment.Far));
            allColumns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.MaximumHeartRate, ListItemInfo.TextFromResource(
                Views.DailyActivityView.ZoneInfoList.ColumnIds.MaximumHeartRate, "Common_Label_MaxHR", "",
                100, System.Drawing.StringAlignment.Far));
            return allColumns;
        }
        /// <summary>
        /// Lists every column AllColumns knows with its width, for example Name 120, SpeedVsAverage
        /// 90 and the two heart-rate columns 100. The pairs follow the dictionary's enumeration
        /// order.
        /// </summary>
        protected override ICollection<KeyValuePair<string, int>> DefaultColumnSpecs
        {
            get
            {
                IDictionary<string, IListColumnDefinition> allColumns = AllColumns(null);
                IList<KeyValuePair<string, int>> defaultColumns = new List<KeyValuePair<string, int>>();
                foreach (KeyValuePair<string, IListColumnDefinition> pair in allColumns)
                {
                    defaultColumns.Add(new KeyValuePair<string, int>(
                        pair.Key, pair.Value.Width));
                }
                return defaultColumns;
            }
        }


        /// <summary>
        /// Both sections are optional. A missing ListOptions element leaves the base list settings
        /// unchanged, and a missing Chart element leaves the chart settings unchanged. Lookups use
        /// the "ns:" prefix, so nsmgr must map "ns". Returns true in every case.
        /// </summary>
        public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            XmlNode listNode = node.SelectSingleNode("ns:" + xmlTags.ListOptions, nsmgr);
            if (listNode != null)
            {
                base.ReadXml(xmlDoc, nsmgr, (XmlElement)listNode);
            }
            XmlNode chartNode = node.SelectSingleNode("ns:" + xmlTags.Chart, nsmgr);
            if (chartNode != null)
            {
                // If reading the type throws, the exception is swallowed and chartType keeps its
                // current value.
                try
                {
                    chartType = XmlUtils.ReadEnumAttrib<ChartType>(
                        (XmlElement)chartNode, xmlTags.type, chartType);
                }
                catch
                {
                }
                // Each Secondary element is read on its own, so one that throws is skipped without
                // losing the rest.
                XmlNodeList secondaryNodes = chartNode.SelectNodes("ns:" + xmlTags.Secondary, nsmgr);
                foreach (XmlElement secondaryNode in secondaryNodes)
                {
                    try
                    {
                        SecondaryChartType secondaryChart =
                            XmlUtils.ReadEnumAttrib<SecondaryChartType>(
                            secondaryNode, xmlTags.type, SecondaryChartType.None);
                        secondaryCharts.Add(secondaryChart);
                    }
                    catch
                    {
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Appends a ListOptions child filled by the base class, then a Chart child. The Chart
        /// child gets the main chart's enum name as its type, plus one Secondary child per list
        /// entry, in order. The enum ToString names are what ReadXml reads back through
        /// ReadEnumAttrib.
        /// </summary>
        public void WriteXml(XmlDocument xmlDoc, XmlElement node)
        {
            XmlElement listElem = xmlDoc.CreateElement(xmlTags.ListOptions);
            base.WriteXml(xmlDoc, listElem);
            node.AppendChild(listElem);
            XmlElement chartElem = xmlDoc.CreateElement(xmlTags.Chart);
            chartElem.SetAttribute(xmlTags.type, chartType.ToString());
            foreach (SecondaryChartType secondaryChart in secondaryCharts)
            {
                XmlElement secondaryElem = xmlDoc.CreateElement(xmlTags.Secondary);
                secondaryElem.SetAttribute(xmlTags.type, secondaryChart.ToString());
                chartElem.AppendChild(secondaryElem);
            }
            node.AppendChild(chartElem);
        }
    }
}
