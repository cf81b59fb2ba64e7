/*
 * Holds the layout settings for the cadence zone page: the zone list columns inherited from
 * ListOptionsBase, the main chart type and an ordered list of secondary charts. The constructor
 * sets up four visible columns. AllColumns describes every column the list can show, and
 * DefaultColumnSpecs turns that set into id and width pairs for the base class. ReadXml and
 * WriteXml round-trip the settings as a ListOptions element, handled by the base class, followed
 * by a Chart element whose type attribute and Secondary children hold the chart choices.
 */
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Views.Activities;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Activities
{

using System;
using DravoVanSoftware.Common.Visuals;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using DravoVanSoftware.Common.Data.Fitness;

internal class ActivityCadencePageOptions : ListOptionsBase
{
    /// <summary>
    /// Element and attribute names shared by ReadXml and WriteXml, so both sides of the XML round
    /// trip use the same spelling.
    /// </summary>
    private class xmlTags
    {
        public const string type = "type";

        public const string ListOptions = "ListOptions";

        public const string Chart = "Chart";

        public const string Secondary = "Secondary";
    }

    /// <summary>
    /// Chart shown until ReadXml or the setter picks another; ReadXml passes this value as the
    /// fallback when it reads the type attribute.
    /// </summary>
    private ActivityChartBase.ChartType chartType = ActivityChartBase.ChartType.CadenceTime;

    /// <summary>
    /// Starts empty. WriteXml emits one Secondary element per entry in list order, and ReadXml
    /// appends each parsed entry to this list.
    /// </summary>
    private IList<ActivityDetailChart.SecondaryChartType> secondaryCharts = new List<ActivityDetailChart.SecondaryChartType>();

    /// <summary>
    /// Create the options containing the zone list and chart options
    /// </summary>
    public ActivityCadencePageOptions()
        : base(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, null)
    {
        // Visible columns and their widths in pixels: Name at 120, then Distance, Time and Percent
        // at 70 each.
        Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, 120));
        Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Distance, 70));
        Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Time, 70));
        Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Percent, 70));
        // One column is locked: the Name column, which is added first.
        this.NumLockedColumns = 1;
    }

    /// <summary>
    /// Get/set the type of chart shown with the zone list.
    /// </summary>
    public ActivityChartBase.ChartType ChartType
    {
        get { return this.chartType; }
        set { this.chartType = value; }
    }

    /// <summary>
    /// Get/set the type of secondary charts to show.
    /// </summary>
    public IList<ActivityDetailChart.SecondaryChartType> SecondaryCharts
    {
        get { return this.secondaryCharts; }
        // The setter replaces the list object itself, so later ReadXml calls append to the list
        // the caller supplied.
        set { this.secondaryCharts = value; }
    }

    /// <summary>
    /// Returns a complete list of all possible columns
    /// </summary>
    public IDictionary<string, IListColumnDefinition> AllColumns(IActivity activity)
    {
        // Builds a new dictionary on each call with ten entries keyed by column id; each entry
        // carries a resource key for its header, a width and a text alignment.
        IDictionary<string, IListColumnDefinition> all = new Dictionary<string, IListColumnDefinition>();
        all.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, "Common_Label_Zone", "", 120, StringAlignment.Near));
        all.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Range, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Range, "Common_Label_Range", "", 120, StringAlignment.Center));
        all.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Distance, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Distance, "Common_Label_Distance", "", 70, StringAlignment.Far));
        all.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Time, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Time, "Common_Label_Time", "", 70, StringAlignment.Far));
        // Unlike the plain text columns, the Speed and SpeedVsAverage columns are built from the
        // activity and get both a speed label key and a pace label key.
        all.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Speed, new SpeedOrPaceColumn(activity, Views.DailyActivityView.ZoneInfoList.ColumnIds.Speed, "Common_Label_Speed", "Common_Label_Pace", 70, StringAlignment.Far));
        all.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.SpeedVsAverage, new SpeedOrPaceColumn(activity, Views.DailyActivityView.ZoneInfoList.ColumnIds.SpeedVsAverage, "Common_Label_SpeedVsAverage", "Common_Label_PaceVsAverage", 90, StringAlignment.Far));
        all.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Percent, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Percent, "Common_Label_Percent", "", 70, StringAlignment.Far));
        all.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.ElevationChange, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.ElevationChange, "Common_Label_ElevationChange", "", 70, StringAlignment.Far));
        all.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.AverageHeartRate, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.AverageHeartRate, "Common_Label_AvgHR", "", 100, StringAlignment.Far));
        all.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.MaximumHeartRate, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.MaximumHeartRate, "Common_Label_MaxHR", "", 100, StringAlignment.Far));
        return all;
    }

    protected override ICollection<KeyValuePair<string, int>> DefaultColumnSpecs
    {
        get
        {
            //Return all column ids to ensure correct ordering with current version of column setting functionality
            ICollection<KeyValuePair<string, int>> defaultSpecs = new List<KeyValuePair<string, int>>();
            // Passes null for the activity, since only the ids and widths of the result are read
            // here.
            IDictionary<string, IListColumnDefinition> all = this.AllColumns(null);
            foreach (var item in all)
            {
                // Each default spec pairs a column id with the width given in AllColumns, e.g.
                // Range with 120 and AverageHeartRate with 100.
                defaultSpecs.Add(new KeyValuePair<string, int>(item.Key, item.Value.Width));
            }
            return defaultSpecs;
        }
    }

    public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
    {
        // Queries use the ns prefix, so nsmgr must map it to the stored document's namespace. A
        // missing ListOptions element leaves the base settings as they are.
        XmlNode listOptionsNode = node.SelectSingleNode("ns:ListOptions", nsmgr);
        if (listOptionsNode != null)
            base.ReadXml(xmlDoc, nsmgr, (XmlElement)listOptionsNode);

        XmlNode chartNode = node.SelectSingleNode("ns:Chart", nsmgr);
        if (chartNode != null)
        {
            // The current chart type is the fallback, and any exception from parsing is swallowed,
            // so a bad value keeps the previous chart.
            try { this.chartType = XmlUtils.ReadEnumAttrib<ActivityChartBase.ChartType>((XmlElement)chartNode, xmlTags.type, this.chartType); }
            catch { }                    

            XmlNodeList secondaryChartNodes = chartNode.SelectNodes("ns:Secondary", nsmgr);
            foreach (XmlElement secondaryChartNode in secondaryChartNodes)
            {
                try
                {
                    // Each Secondary element is parsed on its own with None as its fallback; one
                    // that throws is skipped while the rest are still read.
                    ActivityDetailChart.SecondaryChartType secondaryChartType = XmlUtils.ReadEnumAttrib<ActivityDetailChart.SecondaryChartType>(secondaryChartNode, xmlTags.type, ActivityDetailChart.SecondaryChartType.None);
                    this.secondaryCharts.Add(secondaryChartType);
                }
                catch { }
            }
        }

        // Returns true whether or not any of the elements were found.
        return true;
    }

    public void WriteXml(XmlDocument xmlDoc, XmlElement node)
    {
        // The ListOptions element is appended before the Chart element, matching the two lookups
        // in ReadXml.
        XmlElement listOptionsNode = xmlDoc.CreateElement(xmlTags.ListOptions);
        base.WriteXml(xmlDoc, listOptionsNode);
        node.AppendChild(listOptionsNode);

        XmlElement chartNode = xmlDoc.CreateElement(xmlTags.Chart);
        chartNode.SetAttribute(xmlTags.type, this.chartType.ToString());

        foreach (ActivityDetailChart.SecondaryChartType type in this.secondaryCharts)
        {
            XmlElement secondaryChartNode = xmlDoc.CreateElement(xmlTags.Secondary);
            secondaryChartNode.SetAttribute(xmlTags.type, type.ToString());
            chartNode.AppendChild(secondaryChartNode);
        }

        node.AppendChild(chartNode);
    }
}
}
