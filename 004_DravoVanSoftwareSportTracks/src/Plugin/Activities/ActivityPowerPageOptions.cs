/*
 * Holds the settings of the activity power page and saves them to and loads them from XML: which
 * columns the zone list shows, which main chart is drawn and which secondary charts go with it.
 * The constructor sets a four-column default layout. AllColumns builds the full set of ten column
 * definitions, which DefaultColumnSpecs reduces to name and width pairs. WriteXml emits a
 * ListOptions element and then a Chart element with one Secondary child per secondary chart.
 * ReadXml looks for those same elements, so each value written can be read back in the same order.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Activities
{
	internal class ActivityPowerPageOptions : ListOptionsBase
	{
		/// <summary>
		/// Power against time stays the main chart unless ReadXml finds a Chart element whose type
		/// it can read.
		/// </summary>
		private ActivityChartBase.ChartType chartType = ActivityChartBase.ChartType.PowerTime;
		/// <summary>
		/// Starts empty, so with no saved Secondary elements no secondary chart is listed.
		/// </summary>
		private IList<ActivityDetailChart.SecondaryChartType> secondaryCharts = new List<ActivityDetailChart.SecondaryChartType>();

		public ActivityPowerPageOptions() :
			base(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, null)
		{
			// Insert columns in default order
			Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, 120));
			Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Distance, 70));
			Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Time, 70));
			Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Percent, 70));
			// One locked column: the zone name, added first above.
			NumLockedColumns = 1;
		}

		public ActivityChartBase.ChartType ChartType
		{
			get { return chartType; }
			set { chartType = value; }
		}

		public IList<ActivityDetailChart.SecondaryChartType> SecondaryCharts
		{
			get { return secondaryCharts; }
			set { secondaryCharts = value; }
		}

		/// <summary>
		/// Builds a new dictionary on each call, so a caller may change the result without
		/// affecting later calls. Only the two speed columns receive the activity, and
		/// DefaultColumnSpecs passes null for it.
		/// </summary>
		public IDictionary<string, IListColumnDefinition> AllColumns(IActivity activity)
		{
			IDictionary<string, IListColumnDefinition> copy = new Dictionary<string, IListColumnDefinition>();
			copy.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, "Common_Label_Zone", "", 120, StringAlignment.Near));
			copy.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Range, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Range, "Common_Label_Range", "", 120, StringAlignment.Center));
			copy.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Distance, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Distance, "Common_Label_Distance", "", 70, StringAlignment.Far));
			copy.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Time, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Time, "Common_Label_Time", "", 70, StringAlignment.Far));
			copy.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Speed, new SpeedOrPaceColumn(activity, Views.DailyActivityView.ZoneInfoList.ColumnIds.Speed, "Common_Label_Speed", "Common_Label_Pace", 70, StringAlignment.Far));
			copy.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.SpeedVsAverage, new SpeedOrPaceColumn(activity, Views.DailyActivityView.ZoneInfoList.ColumnIds.SpeedVsAverage, "Common_Label_SpeedVsAverage", "Common_Label_PaceVsAverage", 90, StringAlignment.Far));
			copy.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Percent, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Percent, "Common_Label_Percent", "", 70, StringAlignment.Far));
			copy.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.ElevationChange, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.ElevationChange, "Common_Label_ElevationChange", "", 70, StringAlignment.Far));
			copy.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.AverageHeartRate, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.AverageHeartRate, "Common_Label_AvgHR", "", 100, StringAlignment.Far));
			copy.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.MaximumHeartRate, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.MaximumHeartRate, "Common_Label_MaxHR", "", 100, StringAlignment.Far));
			return copy;
		}

		protected override ICollection<KeyValuePair<string, int>> DefaultColumnSpecs
		{
			get
			{
				// Passes no activity because only the widths are read. The result covers all ten
				// columns, not just the four the constructor shows, for example Range at 120 and
				// AverageHeartRate at 100.
				IDictionary<string, IListColumnDefinition> allColumns = AllColumns(null);
				IList<KeyValuePair<string, int>> columns = new List<KeyValuePair<string, int>>();
				foreach (KeyValuePair<string, IListColumnDefinition> pair in allColumns)
				{
					columns.Add(new KeyValuePair<string, int>(pair.Key, pair.Value.Width));
				}

				return columns;
			}
		}

		/// <summary>
		/// The "ns" prefix in each query must be bound in nsmgr. A missing ListOptions or Chart
		/// element leaves the matching settings as they were.
		/// </summary>
		public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
		{
			XmlNode lvNode = node.SelectSingleNode("ns:ListOptions", nsmgr);
			if (lvNode != null)
			{
				base.ReadXml(xmlDoc, nsmgr, (XmlElement)lvNode);
			}

			XmlNode chartNode = node.SelectSingleNode("ns:Chart", nsmgr);
			if (chartNode != null)
			{
				// If reading the type throws, the exception is swallowed and the previous chart
				// type stays.
				try { chartType = XmlUtils.ReadEnumAttrib((XmlElement)chartNode, xmlTags.type, chartType); }
				catch { }

				// Each entry read is appended to the current list, so entries already there before
				// the call remain. An entry whose read throws is left out, and the rest still
				// load.
				XmlNodeList secondaryChartNodes = chartNode.SelectNodes("ns:Secondary", nsmgr);
                foreach (XmlElement secondaryNode in secondaryChartNodes)
                {
					try
					{
						ActivityDetailChart.SecondaryChartType secondaryChart = XmlUtils.ReadEnumAttrib(secondaryNode, xmlTags.type, ActivityDetailChart.SecondaryChartType.None);
						secondaryCharts.Add(secondaryChart);
					}
					catch { }
                }
			}

			// true is the only result this method returns.
			return true;
		}


		public void WriteXml(XmlDocument xmlDoc, XmlElement node)
		{
			XmlElement lvNode = xmlDoc.CreateElement(xmlTags.ListOptions);
			base.WriteXml(xmlDoc, lvNode);
			node.AppendChild(lvNode);

			XmlElement chartNode = xmlDoc.CreateElement(xmlTags.Chart);
			// The enum name is written as text, the same attribute ReadXml reads back into
			// chartType.
			chartNode.SetAttribute(xmlTags.type, chartType.ToString());

			// List order becomes child order, and ReadXml appends in document order, so the
			// sequence survives a save and load.
			foreach (ActivityDetailChart.SecondaryChartType secondaryChart in secondaryCharts)
			{
                XmlElement secondaryChartNode = xmlDoc.CreateElement(xmlTags.Secondary);
				secondaryChartNode.SetAttribute(xmlTags.type, secondaryChart.ToString());
				chartNode.AppendChild(secondaryChartNode);
			}
			node.AppendChild(chartNode);
		}

		private class xmlTags
		{
			public const string type = "type";
			public const string ListOptions = "ListOptions";
			public const string Chart = "Chart";
			public const string Secondary = "Secondary";
		}
	}
}
