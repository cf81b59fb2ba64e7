/*
 * Draws an activity report as a pie chart. It shows one slice per activity group or, when no
 * grouping is chosen, one slice per zone of a zone category. SetActivities stores a sorted copy of
 * the activities, rebuilds the groups for the chosen grouping text and asks the base chart to
 * refresh. AddDataSeries builds the slice labels and colors by position, then gets values from the
 * data provider keyed by 1-based position. It hands each series to AddGraphPieItems, which adds a
 * MyPie slice to the pane for every position that has a value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Comparer;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
   internal class ActivityReportPieChart : ActivityReportChart
   {
      ILogbook logbook;
      List<IActivity> allActivities = new List<IActivity>();
      /// <summary>
      /// Kept as text because it is parsed two ways: as a plain GroupBy and as a zone grouping with
      /// a category number.
      /// </summary>
      string groupBy = GroupedActivities.GroupBy.Month.ToString();
      /// <summary>
      /// Stays empty when the grouping is None; AddDataSeries then uses zone data instead.
      /// </summary>
      IList<GroupedActivities> groups = new List<GroupedActivities>();

      public ActivityReportPieChart()
      {
         this.GraphPane.Legend.IsVisible = true;
         this.GraphPane.Legend.Position = LegendPos.BottomCenter;
         this.GraphPane.Legend.Border.IsVisible = false;

         // Total distance is plotted until another provider is assigned to Type.
         this.Type = new ActivityReportChartDataProviders.TotalDistance(ChartDataSeriesType.Pie);
      }

      public void SetActivities(ILogbook logbook, IList<IActivity> allActivities, string groupBy)
      {
         var sort = ActivityComparer.Create(null, ActivityComparer.Columns.StartTime.ToString(), true);

         this.logbook = logbook;
         // Works on a copy so the sort does not reorder the caller's list.
         this.allActivities = new List<IActivity>(allActivities);
         // Sort in the right order.
         this.allActivities.Sort(sort);

         this.groupBy = groupBy;
         GroupedActivities.GroupBy groupByType = GroupedActivities.ParseGroupBy(groupBy);
         // Groups from a previous call are dropped before the new grouping is built.
         this.groups.Clear();

         if (groupByType != GroupedActivities.GroupBy.None)
         {
            // Get grouped activities
            var data = GroupedActivities.GroupItems((IActivityCategory)null, allActivities, groupByType, sort);
            foreach (GroupedActivities item in data)
            {
               this.groups.Add(item);
            }
         }

         base.RefreshData(true);
      }

      IZoneCategory GetZoneGroupByCategory(GroupedActivities.ZoneGroupBy zoneGroupByType, int zoneCategoryNum)
      {
         // Returns null without a logbook or without a zone grouping, which leaves AddDataSeries
         // with no slices when the plain grouping is also None.
         if (logbook == null || zoneGroupByType == GroupedActivities.ZoneGroupBy.None)
            return null;

         IZoneCategoryList zones = null;
         switch (zoneGroupByType)
         {
            case GroupedActivities.ZoneGroupBy.Speed:
               zones = logbook.SpeedZones;
               break;
            case GroupedActivities.ZoneGroupBy.Climb:
               zones = logbook.ClimbZones;
               break;
            case GroupedActivities.ZoneGroupBy.HeartRate:
               zones = logbook.HeartRateZones;
               break;
            case GroupedActivities.ZoneGroupBy.Cadence:
               zones = logbook.CadenceZones;
               break;
            case GroupedActivities.ZoneGroupBy.Power:
               zones = logbook.PowerZones;
               break;
         }

         if (zones != null && zones.Count > 0)
         {
            // An out-of-range category number is clamped to the last category: with 3 categories
            // and number 5 the index is 2.
            return zones[Math.Min(zoneCategoryNum, zones.Count - 1)];
         }

         return null;
      }

      Color DefaultZoneBaseColor(GroupedActivities.ZoneGroupBy zoneGroupByType)
      {
         switch (zoneGroupByType)
         {
            case GroupedActivities.ZoneGroupBy.Speed:
               return ZoneCategory.SpeedZoneDefaultColor;
            case GroupedActivities.ZoneGroupBy.Climb:
               return ZoneCategory.ClimbZoneDefaultColor;
            case GroupedActivities.ZoneGroupBy.HeartRate:
               return ZoneCategory.HeartRateZoneDefaultColor;
            case GroupedActivities.ZoneGroupBy.Cadence:
               return ZoneCategory.CadenceZoneDefaultColor;
            case GroupedActivities.ZoneGroupBy.Power:
               return ZoneCategory.PowerZoneDefaultColor;
         }

         // Empty means no default zone color; AddDataSeries then takes the base color from the
         // first data series.
         return Color.Empty;
      }


      protected override bool AddDataSeries(ZedGraphControl chart, Axis yAxis, IActivityReportChartDataProvider chartDataProvider)
      {
         // See if should draw zone data
         int zoneCategoryNum = 0;
         GroupedActivities.ZoneGroupBy zoneGroupByType = GroupedActivities.ParseZoneGroupBy(groupBy, out zoneCategoryNum);
         IZoneCategory zoneGroupByCategory = GetZoneGroupByCategory(zoneGroupByType, zoneCategoryNum);
         GroupedActivities.GroupBy groupByType = GroupedActivities.ParseGroupBy(groupBy);

         List<string> labels = new List<string>();
         List<Color> colors = new List<Color>();

         Color pieBaseColor = Color.Empty;

         switch (groupByType)
         {
            case GroupedActivities.GroupBy.None:
               // Has Zone data?
               if (zoneGroupByCategory != null)
               {
                  foreach (INamedLowHighZone zone in zoneGroupByCategory.Zones)
                  {
                     labels.Add(zone.Name);
                     // A zone whose Color getter throws gets Color.Empty, so colors stay aligned
                     // with labels by position.
                     try 
                     {
                        colors.Add(zone.Color);
                     }
                     catch 
                     {
                        colors.Add(Color.Empty);
                     }

                  }
                  pieBaseColor = DefaultZoneBaseColor(zoneGroupByType);
               }
               break;
            default:
               foreach (GroupedActivities group in groups)
               {
                  string name = group.GroupName;
                  // Shorten long category names
                  if (groupByType == GroupedActivities.GroupBy.CategoryList)
                  {
                     // Keeps only the text after the first colon when at least two characters
                     // follow it: "Cycling: Road" becomes "Road", while "A:b" stays unchanged.
                     int catStart = name.IndexOf(":");
                     if (catStart >= 0 && catStart < name.Length - 2)
                     {
                        name = name.Substring(catStart + 1).Trim();
                     }
                  }
                  labels.Add(name);
               }
               break;
         }

         // Number of slice positions; AddGraphPieItems indexes labels and colors from 0 to
         // numGroups - 1.
         int numGroups = 0;

         {
            var chartDataSeries = new List<ChartDataSeriesInfo<float>>();
            {
               switch (groupByType)
               {
                  case GroupedActivities.GroupBy.None:
                     if (zoneGroupByCategory != null)
                     {
                        numGroups = zoneGroupByCategory.Zones.Count;
                        var data = chartDataProvider.GetZoneData(allActivities, zoneGroupByType, zoneGroupByCategory);

                        foreach (var item in data)
                        {
                           if (item.Values.Count == 0)
                              continue;

                           IDictionary<Single, Single> chartData = new Dictionary<Single, Single>();
                           // Positions start at 1 and advance even for zones without a value, so
                           // zone index i always gets key i + 1 and stays matched to its label.
                           int zoneNum = 1;
                           foreach (INamedLowHighZone zone in zoneGroupByCategory.Zones)
                           {
                              if (item.Values.ContainsKey(zone))
                              {
                                 Single curVal = item.Values[zone];
                                 // NaN values are dropped, leaving no slice at that position.
                                 if (!float.IsNaN(curVal))
                                 {
                                    Single barNum = zoneNum;
                                    if (!chartData.ContainsKey(barNum))
                                       chartData.Add(barNum, curVal);
                                 }
                              }
                              zoneNum++;
                           }

                           // A series with no valid value is left out entirely.
                           if (chartData.Count > 0)
                              chartDataSeries.Add(new ChartDataSeriesInfo<float>(item.ChartType, item.Color, chartData));
                        }
                     }
                     break;
                  default:
                     // Uses the same 1-based keying as the zone branch, following the stored order
                     // of the groups.
                     numGroups = groups.Count;
                     var data2 = chartDataProvider.GetGroupedData(groups);

                     foreach (var item in data2)
                     {
                        if (item.Values.Count == 0)
                           continue;

                        IDictionary<Single, Single> chartData = new Dictionary<Single, Single>();
                        int groupNum = 1;
                        foreach (GroupedActivities group in groups)
                        {
                           if (item.Values.ContainsKey(group))
                           {
                              Single curVal = item.Values[group];
                              if (!float.IsNaN(curVal))
                              {
                                 Single barNum = groupNum;
                                 if (!chartData.ContainsKey(barNum))
                                    chartData.Add(barNum, curVal);
                              }
                           }
                           groupNum++;
                        }

                        if (chartData.Count > 0)
                           chartDataSeries.Add(new ChartDataSeriesInfo<float>(item.ChartType, item.Color, chartData));
                     }
                     break;
               }

               chartDataProvider.ConfigureValueAxis(yAxis);

               // Without a default zone color, the first series' color becomes the base color
               // passed to SetZoneColors.
               if (pieBaseColor.IsEmpty && chartDataSeries.Count > 0)
                  pieBaseColor = chartDataSeries[0].Color;

               // AddGraphPieItems reads colors[groupNum] for each position, so this list must end
               // up with at least numGroups entries; in the grouped case it starts out empty.
               ZoneCategory.SetZoneColors(colors, numGroups, pieBaseColor);

               bool hasChartData = false;
               foreach (ChartDataSeriesInfo<float> metric in chartDataSeries)
               {
                  if (metric.Values.Count == 0 || metric.Values.Count == 0)
                     continue;

                  IList<PieItem> pieItemList = AddGraphPieItems(numGroups, labels, colors, metric.Values, chartDataProvider);
                  // Overwritten for each series, so the returned flag follows the last series that
                  // had values.
                  hasChartData = pieItemList.Count > 0;
               }
               return hasChartData;
            }
         }
      }




      /// <summary>
      /// A pie slice that labels itself with its value, formatted by the data provider so the text
      /// matches the plotted quantity.
      /// </summary>
      public class MyPie : PieItem
      {
         private IActivityReportChartDataProvider provider;
         public MyPie(double pieValue, string label, IActivityReportChartDataProvider provider)
            : base(pieValue, label)
         {
            this.provider = provider;
            this.LabelType = PieLabelType.Value;
            this.LabelDetail.FontSpec.Border.Color = Color.FromArgb(50, 50, 50);
         }
         protected override string PieValueString(double value, NumberFormatInfo labelFormat)
         {
            return provider.PieValueString(value, labelFormat);
         }
      }

      /// <summary>
      /// Adds slices in position order, only where the series has a non-NaN value. Each slice goes
      /// into both the pane's curve list and the returned list.
      /// </summary>
      IList<PieItem> AddGraphPieItems(int numGroups, IList<string> barLabels, IList<Color> pieColors, IDictionary<Single, Single> values, IActivityReportChartDataProvider provider)
      {
         IList<PieItem> pieList = new List<PieItem>();

         for (int groupNum = 0; groupNum < numGroups; groupNum++)
         {
            // Series keys are 1-based: with 3 groups and values {1: 10, 3: 5}, slices go to
            // positions 0 and 2 with labels[0] and labels[2], and position 1 gets none.
            int valKey = groupNum + 1;
            if (values.ContainsKey(valKey) &&
               !float.IsNaN(values[valKey]))
            {
               MyPie pie = new MyPie((double)values[valKey], barLabels[groupNum], provider);
               pie.Fill.Color = pieColors[groupNum];
               // Slice borders take the theme's control color only when a theme is set.
               if (Theme != null)
                  pie.Border.Color = Theme.Control;
               pieList.Add(pie);
               this.GraphPane.CurveList.Add(pie);
            }
         }
         return pieList;
      }
   }
}
