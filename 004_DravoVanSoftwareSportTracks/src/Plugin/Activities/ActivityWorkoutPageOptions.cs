/*
 * Holds display options for an activity's zone list: the visible columns and their widths, a main
 * chart type and a list of secondary chart types. AllColumns defines every available column, and
 * DefaultColumnSpecs derives default widths from it. ReadXml and WriteXml persist the columns
 * through the base class, plus a Chart element that carries the chart types.
 */
using System;
using DravoVanSoftware.Common.Visuals;
using System.Collections.Generic;
using System.Xml;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Views.Activities;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Activities
{
   class ActivityWorkoutPageOptions : ListOptionsBase
   {
      /// <summary>
      /// Stays the main chart unless ReadXml finds a Chart element whose type attribute reads
      /// without error.
      /// </summary>
      ActivityChartBase.ChartType chartType = ActivityChartBase.ChartType.HeartRatePercentTime;
      IList<ActivityDetailChart.SecondaryChartType> secondaryCharts = new List<ActivityDetailChart.SecondaryChartType>();

      /// <summary>
      /// Five columns start in the list, and the first one, Name, is locked. Range, the speed
      /// columns, elevation change and maximum heart rate are defined in AllColumns but are not in
      /// this initial list.
      /// </summary>
      public ActivityWorkoutPageOptions() : base(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, null)
      {
         Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, 120));
         Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.AverageHeartRate, 100));
         Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Distance, 70));
         Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Time, 70));
         Columns.Add(new ListItemOptions(Views.DailyActivityView.ZoneInfoList.ColumnIds.Percent, 70));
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
      /// Builds a fresh dictionary keyed by column id, giving each entry a resource label, a
      /// default width and an alignment. The two speed columns are SpeedOrPaceColumn objects that
      /// get the activity together with both a speed label and a pace label.
      /// </summary>
      public IDictionary<string,IListColumnDefinition> AllColumns(IActivity activity)
      {
         IDictionary<string, IListColumnDefinition> columns = new Dictionary<string, IListColumnDefinition>();
         columns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Name, "Common_Label_Zone", "", 120, System.Drawing.StringAlignment.Near));
         columns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Range, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Range, "Common_Label_Range", "", 120, System.Drawing.StringAlignment.Center));
         columns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Distance, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Distance, "Common_Label_Distance", "", 70, System.Drawing.StringAlignment.Far));
         columns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Time, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Time, "Common_Label_Time", "", 70, System.Drawing.StringAlignment.Far));
         columns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Speed, new SpeedOrPaceColumn(activity, Views.DailyActivityView.ZoneInfoList.ColumnIds.Speed, "Common_Label_Speed", "Common_Label_Pace", 70, System.Drawing.StringAlignment.Far));
         columns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.SpeedVsAverage, new SpeedOrPaceColumn(activity, Views.DailyActivityView.ZoneInfoList.ColumnIds.SpeedVsAverage, "Common_Label_SpeedVsAverage", "Common_Label_PaceVsAverage", 90, System.Drawing.StringAlignment.Far));
         columns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.Percent, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.Percent, "Common_Label_Percent", "", 70, System.Drawing.StringAlignment.Far));
         columns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.ElevationChange, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.ElevationChange, "Common_Label_ElevationChange", "", 70, System.Drawing.StringAlignment.Far));
         columns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.AverageHeartRate, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.AverageHeartRate, "Common_Label_AvgHR", "", 100, System.Drawing.StringAlignment.Far));
         columns.Add(Views.DailyActivityView.ZoneInfoList.ColumnIds.MaximumHeartRate, ListItemInfo.TextFromResource(Views.DailyActivityView.ZoneInfoList.ColumnIds.MaximumHeartRate, "Common_Label_MaxHR", "", 100, System.Drawing.StringAlignment.Far));
         return columns;
      }

      protected override ICollection<KeyValuePair<string, int>> DefaultColumnSpecs
      {
         get
         {
            // Null is passed because only the keys and widths are read here.
            IDictionary<string, IListColumnDefinition> c = AllColumns(null);
            IList<KeyValuePair<string, int>> specs = new List<KeyValuePair<string, int>>();
            foreach (KeyValuePair<string, IListColumnDefinition> i in c)
            {
               specs.Add(new KeyValuePair<string, int>(i.Key, i.Value.Width));
            }
            return specs;
         }
      }

      #region IXmlSerializable Members
      /// <summary>
      /// WriteXml uses these names, while ReadXml spells the element names out in its XPath
      /// strings.
      /// </summary>
      private class xmlTags
      {
         public const string type = "type";
         public const string ListOptions = "ListOptions";
         public const string Chart = "Chart";
         public const string Secondary = "Secondary";
      }

      /// <summary>
      /// The XPath queries use the prefix ns, so nsmgr must map it. A Chart type that throws while
      /// reading keeps the current value. Secondary entries are appended to the existing list
      /// without clearing it, so reading twice into one object duplicates them. A Secondary whose
      /// read throws is skipped. The method returns true whatever was found.
      /// </summary>
      public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
      {
         // Read the column list
         XmlNode listOptions = node.SelectSingleNode("ns:ListOptions", nsmgr);
         if (listOptions != null)
         {
            base.ReadXml(xmlDoc, nsmgr, (XmlElement)listOptions);
         }

         // Read the chart type:
         XmlNode chartType = node.SelectSingleNode("ns:Chart", nsmgr);
         if (chartType != null)
         {
            try
            {
               this.chartType = XmlUtils.ReadEnumAttrib<ActivityChartBase.ChartType>((XmlElement)chartType, xmlTags.type, this.chartType);
            }
            catch { }
            XmlNodeList xlSecChart = chartType.SelectNodes("ns:Secondary", nsmgr);
            foreach (XmlElement xlSec in xlSecChart)
            {
               try
               {
                  ActivityDetailChart.SecondaryChartType secChartType = XmlUtils.ReadEnumAttrib<ActivityDetailChart.SecondaryChartType>(xlSec, xmlTags.type, ActivityDetailChart.SecondaryChartType.None);
                  this.secondaryCharts.Add(secChartType);
               }
               catch { }
            }
         }

         return true;
      }

      /// <summary>
      /// Writes a ListOptions element filled by the base class and a Chart element whose type
      /// attribute is the enum name. Chart holds one Secondary child per list entry, in list order.
      /// </summary>
      public void WriteXml(XmlDocument xmlDoc, XmlElement node)
      {
         // Write out the columns:
         XmlElement listOptions = xmlDoc.CreateElement(xmlTags.ListOptions);
         base.WriteXml(xmlDoc, listOptions);
         node.AppendChild(listOptions);

         // Write the chart type and secondary chart data
         XmlElement chartType = xmlDoc.CreateElement(xmlTags.Chart);
         chartType.SetAttribute(xmlTags.type, this.chartType.ToString());

         foreach (ActivityDetailChart.SecondaryChartType secondaryType in secondaryCharts)
         {
            XmlElement xlSec = xmlDoc.CreateElement(xmlTags.Secondary);
            xlSec.SetAttribute(xmlTags.type, secondaryType.ToString());
            chartType.AppendChild(xlSec);
         }
         node.AppendChild(chartType);
      }

      #endregion
   }
}
