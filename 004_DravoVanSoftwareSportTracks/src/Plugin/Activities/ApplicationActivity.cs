/*
 * Holds and persists view preferences for activity reports and for the elevation and zone pages.
 * Each options class keeps its settings in fields with defaults, and a ReadXml/WriteXml pair
 * round-trips them through XML whose element and attribute names come from a private xmlTags
 * class. ReadXml looks up children with an "ns:" prefix, so the namespace manager passed in must
 * map that prefix. ActivityElevationPageOptions also builds the catalogue of zone list columns a
 * list can show, and its constructor picks the columns shown by default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Views;
using DravoVanSoftware.SportTracks.UI.Views.Activities;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Activities
{
	/// <summary>
	/// Container to hold all the preferences for the ReportsView
	/// </summary>
	class ReportsViewOptions
	{
		#region XML Tags
		/// <summary>
		/// Names shared by ReadXml and WriteXml; renaming one means preferences written under the
		/// old name are no longer read back.
		/// </summary>
		private class xmlTags {
			public const string detailPageWidth = "detailPageWidth";
			public const string ListOptions = "ListOptions";
		}
		#endregion

		/// <summary>
		/// Default list sorts on the StartTime column with no grouping; only a getter is exposed,
		/// so ReadXml updates this instance in place.
		/// </summary>
		ActivityViewListOptions listOptions = new ActivityViewListOptions("StartTime", Data.GroupedActivities.GroupBy.None.ToString());
		public ActivityViewListOptions ListOptions
		{
			get { return listOptions; }
		}

		/// <summary>
		/// Width of the detail pane, 300 until ReadXml finds the attribute.
		/// </summary>
		int detailPageWidth = 300;
		public int DetailPageWidth
		{
			get { return detailPageWidth; }
			set { detailPageWidth = value; }
		}
		/// <summary>
		/// The current width is passed as the fallback, so a missing attribute leaves it unchanged,
		/// and a missing ListOptions child leaves the list settings untouched; the method returns
		/// true in every case.
		/// </summary>
		public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node) {
			detailPageWidth = XmlUtils.ReadAttrib(node, xmlTags.detailPageWidth, detailPageWidth);

			XmlNode retNode = node.SelectSingleNode("ns:" + xmlTags.ListOptions, nsmgr);
			if (retNode != null) {
				listOptions.ReadXml(xmlDoc, nsmgr, (XmlElement)retNode);
			}
			return true;
		}
		/// <summary>
		/// Writes the width as an attribute of node and the list settings as a ListOptions child,
		/// the same shape ReadXml looks for.
		/// </summary>
		public void WriteXml(XmlDocument xmlDoc, XmlElement node) {
			node.SetAttribute(xmlTags.detailPageWidth, XmlConvert.ToString(detailPageWidth));

			XmlElement el = xmlDoc.CreateElement(xmlTags.ListOptions);
			listOptions.WriteXml(xmlDoc, el);
			node.AppendChild(el);
		}
	}
}

namespace DravoVanSoftware.SportTracks.Plugin.Activities {
	/// <summary>
	/// Container to hold all the preferences for the Elevation and Zone Pages
	/// </summary>
	class ActivityElevationPageOptions : DravoVanSoftware.SportTracks.Data.ListOptionsBase
	{
		#region XML Tags
		private class xmlTags {
			public const string type = "type";
			public const string ListOptions = "ListOptions";
			public const string Chart = "Chart";
			public const string Secondary = "Secondary";
		}
		#endregion

		/// <summary>
		/// Main chart shown until ReadXml reads a Chart element.
		/// </summary>
		ActivityChartBase.ChartType chartType = ActivityChartBase.ChartType.ElevationTime;
		public ActivityChartBase.ChartType ChartType
		{
			get { return chartType; }
			set { chartType = value; }
		}
		/// <summary>
		/// Extra chart series kept in order; WriteXml and ReadXml preserve that order.
		/// </summary>
		IList<ActivityDetailChart.SecondaryChartType> secondaryCharts = new List<ActivityDetailChart.SecondaryChartType>();
		public IList<ActivityDetailChart.SecondaryChartType> SecondaryCharts
		{
			get { return secondaryCharts; }
			set { secondaryCharts = value; }
		}

		/// <summary>
		/// Builds a fresh dictionary of ten zone list columns keyed by column id, each with a
		/// resource label key, width and alignment. The two speed columns are SpeedOrPaceColumn
		/// instances that get the activity plus both a speed and a pace label key. Because Add is
		/// used, a repeated id would throw ArgumentException.
		/// </summary>
		public IDictionary<string, IListColumnDefinition> AllColumns(IActivity activity) {
			IDictionary<string, IListColumnDefinition> listItems = new Dictionary<string, IListColumnDefinition>();

			listItems.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, "Common_Label_Zone", "", 120, StringAlignment.Near));
			listItems.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Range, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Range, "Common_Label_Range", "", 120, StringAlignment.Center));
			listItems.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Distance, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Distance, "Common_Label_Distance", "", 70, StringAlignment.Far));
			listItems.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Time, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Time, "Common_Label_Time", "", 70, StringAlignment.Far));
			listItems.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Speed, new SpeedOrPaceColumn(activity, Views.DailyActivityView.ZoneInfoList.ColumnIds.Speed, "Common_Label_Speed", "Common_Label_Pace", 70, StringAlignment.Far));
			listItems.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.SpeedVsAverage, new SpeedOrPaceColumn(activity, Views.DailyActivityView.ZoneInfoList.ColumnIds.SpeedVsAverage, "Common_Label_SpeedVsAverage", "Common_Label_PaceVsAverage", 90, StringAlignment.Far));
			listItems.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Percent, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Percent, "Common_Label_Percent", "", 70, StringAlignment.Far));
			listItems.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.ElevationChange, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.ElevationChange, "Common_Label_ElevationChange", "", 70, StringAlignment.Far));
			listItems.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.AverageHeartRate, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.AverageHeartRate, "Common_Label_AvgHR", "", 100, StringAlignment.Far));
			listItems.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.MaximumHeartRate, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.MaximumHeartRate, "Common_Label_MaxHR", "", 100, StringAlignment.Far));
			return listItems;
		}
		/// <summary>
		/// Shows five of the ten columns by default with Name first, and sets NumLockedColumns to
		/// 1, which covers that leading Name column.
		/// </summary>
		public ActivityElevationPageOptions() : base(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, null) {
			Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, 120));
			Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.ElevationChange, 70));
			Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Distance, 70));
			Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Time, 70));
			Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Percent, 70));
			NumLockedColumns = 1;
		}

		/// <summary>
		/// Pairs every column id from AllColumns with its default width; only the keys and Width
		/// values are read here, so AllColumns is called without an activity.
		/// </summary>
		protected override ICollection<KeyValuePair<string, int>> DefaultColumnSpecs {
			get {
                IDictionary<string, IListColumnDefinition> allListItems = AllColumns(null);
				IList<KeyValuePair<string, int>> columns = new List<KeyValuePair<string, int>>();
				foreach (KeyValuePair<string, IListColumnDefinition> item in allListItems)
				{
					columns.Add(new KeyValuePair<string, int>(item.Key, item.Value.Width));
				}
				return columns;
			}
		}

		/// <summary>
		/// List settings sit in a ListOptions child and are handed to the base class; the Chart
		/// child holds the main chart type and any Secondary children.
		/// </summary>
		public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node) {
			XmlNode retNode = node.SelectSingleNode("ns:" + xmlTags.ListOptions, nsmgr);
			if (retNode != null) {
				base.ReadXml(xmlDoc, nsmgr, (XmlElement)retNode);
			}

			XmlNode chartNode = node.SelectSingleNode("ns:" + xmlTags.Chart, nsmgr);
			if (chartNode != null) {
				// A type attribute that fails to parse is ignored, keeping the current chart type.
				try {
					chartType = XmlUtils.ReadEnumAttrib((XmlElement)chartNode, xmlTags.type, chartType);
				} catch { }

				// Each Secondary child that parses is appended to secondaryCharts in document
				// order without clearing the list first; a child that throws is skipped.
				XmlNodeList secondaryNodes = chartNode.SelectNodes("ns:" + xmlTags.Secondary, nsmgr);
				foreach (XmlElement secNode in secondaryNodes) {
					try {
						ActivityDetailChart.SecondaryChartType type;
						type = XmlUtils.ReadEnumAttrib(secNode, xmlTags.type, ActivityDetailChart.SecondaryChartType.None);
						secondaryCharts.Add(type);
					} catch { }	// Don't crash if this is unconfigured
				}
			}

			return true;
		}
		/// <summary>
		/// Mirrors ReadXml: a ListOptions child filled by the base class, then a Chart child
		/// carrying the chart type as its enum name and one Secondary child per secondary chart, in
		/// list order.
		/// </summary>
		public void WriteXml(XmlDocument xmlDoc, XmlElement node) {
			XmlElement el = xmlDoc.CreateElement(xmlTags.ListOptions);
			base.WriteXml(xmlDoc, el);
			node.AppendChild(el);

			XmlElement chartNode = xmlDoc.CreateElement(xmlTags.Chart);
			chartNode.SetAttribute(xmlTags.type, chartType.ToString());

			foreach (ActivityDetailChart.SecondaryChartType type in secondaryCharts) {
				XmlElement secNode = xmlDoc.CreateElement(xmlTags.Secondary);
				secNode.SetAttribute(xmlTags.type, type.ToString());
				chartNode.AppendChild(secNode);
			}

			node.AppendChild(chartNode);
		}
	}
}
