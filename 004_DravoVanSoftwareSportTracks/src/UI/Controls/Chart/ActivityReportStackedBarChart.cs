/*
 * Draws activities as stacked bars, one bar per period on a text X axis. SetActivities keeps a
 * sorted copy of the activities and splits them into periods (groupBy, month when unset) and stack
 * groups (stackBy), then asks for a refresh. AddDataSeries builds one series per stack layer. A
 * layer is either a stack group, matched by name in each period, or a zone of a logbook zone
 * category when stackBy parses to no group type. Each layer collects points at period positions 1,
 * 2, 3 and so on. Only layers with some nonzero value become curves with a legend label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Comparer;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
	class ActivityReportStackedBarChart : ActivityReportChart
	{
		private ILogbook logbook = null;
		private List<IActivity> allActivities = new List<IActivity>();
		private string groupBy = GroupedActivities.GroupBy.Month.ToString();
		/// <summary>
		/// AddDataSeries reads this default with ParseZoneGroupBy as a heart-rate zone type plus a
		/// category number.
		/// </summary>
		private string stackBy = GroupedActivities.ZoneGroupBy.HeartRate.ToString() + ".0";
		private IList<GroupedActivities> groups = new List<GroupedActivities>();
		private IList<GroupedActivities> stackGroups = new List<GroupedActivities>();
		/// <summary>
		/// Bars are stacked with no gap between bars in a cluster, and the legend sits below the
		/// chart at the left. Total distance is the default value shown.
		/// </summary>
		public ActivityReportStackedBarChart()
			: base()
		{
			GraphPane.XAxis.Title.Text = "";
			GraphPane.XAxis.MajorGrid.IsVisible = false;
			GraphPane.YAxis.Scale.FormatAuto = true;
			GraphPane.Legend.IsVisible = true;
			GraphPane.Legend.Position = LegendPos.BottomFlushLeft;
			GraphPane.Legend.Border.IsVisible = false;
			GraphPane.LineType = LineType.Normal;
			GraphPane.BarSettings.Type = BarType.Stack;
			GraphPane.BarSettings.ClusterScaleWidth = 0;
			GraphPane.BarSettings.MinBarGap = 0.0f;
			GraphPane.BarSettings.MinClusterGap = 1.0f;
			Type = new ActivityReportChartDataProviders.TotalDistance(ChartDataSeriesType.StackedBar);
		}

		public void SetActivities(ILogbook logbook, IList<IActivity> allActivities, string groupBy, string stackBy)
		{
			ActivityComparer c = ActivityComparer.Create(null, ActivityComparer.Columns.StartTime.ToString(), true);
			this.logbook = logbook;
			// The caller's list is copied before sorting, so the caller's own list is not
			// reordered.
			this.allActivities = new List<IActivity>(allActivities);
			this.allActivities.Sort(c);
			this.groupBy = groupBy;
			this.stackBy = stackBy;
			GroupedActivities.GroupBy groupByType = GroupedActivities.ParseGroupBy(groupBy);
			if (groupByType == GroupedActivities.GroupBy.None)
				groupByType = GroupedActivities.GroupBy.Month; // default to this
			groups.Clear();
			IList<GroupedItem<IActivity>> gs = GroupedActivities.GroupItems((IActivityCategory)null, allActivities, groupByType, c);
			foreach (GroupedActivities ga in gs)
				groups.Add(ga);

			stackGroups.Clear();
			GroupedActivities.GroupBy stackByType = GroupedActivities.ParseGroupBy(stackBy);
			IList<GroupedItem<IActivity>> ss = GroupedActivities.GroupItems((IActivityCategory)null, allActivities, stackByType, c);
			// GroupItems can return null here; stackGroups then stays empty.
			if (ss != null)
			{
				foreach (GroupedActivities sa in ss)
				{
					stackGroups.Add(sa);
				}
			}
			RefreshData(true);
		}

		/// <summary>
		/// Returns null without a logbook or for ZoneGroupBy.None. A category number past the end
		/// is clamped to the last category: with 3 categories, number 5 gives index 2.
		/// </summary>
		private IZoneCategory GetZoneGroupByCategory(GroupedActivities.ZoneGroupBy zoneGroupByType, int zoneCategoryNum)
		{
			if ((logbook == null) || (zoneGroupByType == GroupedActivities.ZoneGroupBy.None))
				return null;

			IZoneCategoryList zoneCategoryList = null;
			switch (zoneGroupByType)
			{
				case GroupedActivities.ZoneGroupBy.Speed: zoneCategoryList = logbook.SpeedZones; break;
				case GroupedActivities.ZoneGroupBy.Climb: zoneCategoryList = logbook.ClimbZones; break;
				case GroupedActivities.ZoneGroupBy.HeartRate: zoneCategoryList = logbook.HeartRateZones; break;
				case GroupedActivities.ZoneGroupBy.Cadence: zoneCategoryList = logbook.CadenceZones; break;
				case GroupedActivities.ZoneGroupBy.Power: zoneCategoryList = logbook.PowerZones; break;
			}
			if ((zoneCategoryList != null) && (zoneCategoryList.Count > 0))
				return zoneCategoryList[Math.Min(zoneCategoryNum, zoneCategoryList.Count - 1)];

			return null;
		}

		/// <summary>
		/// Color.Empty for None or any type not listed.
		/// </summary>
		private Color DefaultZoneBaseColor(GroupedActivities.ZoneGroupBy zoneGroupByType)
		{
			switch (zoneGroupByType)
			{
				case GroupedActivities.ZoneGroupBy.Speed: return ZoneCategory.SpeedZoneDefaultColor;
				case GroupedActivities.ZoneGroupBy.Climb: return ZoneCategory.ClimbZoneDefaultColor;
				case GroupedActivities.ZoneGroupBy.HeartRate: return ZoneCategory.HeartRateZoneDefaultColor;
				case GroupedActivities.ZoneGroupBy.Cadence: return ZoneCategory.CadenceZoneDefaultColor;
				case GroupedActivities.ZoneGroupBy.Power: return ZoneCategory.PowerZoneDefaultColor;
			}
			return Color.Empty;
		}

		protected override bool AddDataSeries(ZedGraphControl chart, Axis yAxis, IActivityReportChartDataProvider chartDataProvider)
		{
			int zoneCategoryNum = 0;
			// stackBy is parsed two ways. If it yields a group type, stack-group mode is used and
			// layers come from stackGroups. Otherwise zone mode is used, with layers from the
			// zones of zoneCategory.
			GroupedActivities.ZoneGroupBy zoneGroupByType = GroupedActivities.ParseZoneGroupBy(stackBy, out zoneCategoryNum);
			IZoneCategory zoneCategory = GetZoneGroupByCategory(zoneGroupByType, zoneCategoryNum);
			GroupedActivities.GroupBy groupByType = GroupedActivities.ParseGroupBy(stackBy);

			GraphPane.XAxis.Type = AxisType.Text;

			List<string> zoneCategoryNames = new List<string>();
			List<Color> zoneCategoryColors = new List<Color>();
			Color defaultZoneBaseColor = Color.Empty;

			if (groupByType == GroupedActivities.GroupBy.None)
			{
				if (zoneCategory != null)
				{
					foreach (INamedLowHighZone zone in zoneCategory.Zones)
					{
						zoneCategoryNames.Add(zone.Name);
						// If reading a zone's colour throws, Color.Empty is added so the colour
						// and name lists keep the same length.
						try
						{
							zoneCategoryColors.Add(zone.Color);
						}
						catch
						{
							zoneCategoryColors.Add(Color.Empty);
						}
					}
					defaultZoneBaseColor = DefaultZoneBaseColor(zoneGroupByType);
				}
			}
			else
			{
				foreach (GroupedActivities gaStack in stackGroups)
				{
					string stackName = gaStack.GroupName;
					if (groupByType == GroupedActivities.GroupBy.CategoryList)
					{
						int pos = stackName.IndexOf(":");
						// A category path like "Cycling: Road" becomes "Road". The prefix is kept
						// when there is no colon or it is one of the last two characters, as in
						// "A:".
						if ((pos >= 0) && (pos < stackName.Length - 2))
							stackName = stackName.Substring(pos + 1).Trim();
					}
					zoneCategoryNames.Add(stackName);
				}
			}

			GroupedActivities.GroupBy groupByTypeFilter = GroupedActivities.ParseGroupBy(groupBy);
			if (groupByTypeFilter == GroupedActivities.GroupBy.None)
				groupByTypeFilter = GroupedActivities.GroupBy.Month; // default to this

			List<string> groupNames = new List<string>();
			foreach (GroupedActivities ga in groups)
			{
				string groupName = ga.GroupName;
				if (groupByTypeFilter == GroupedActivities.GroupBy.CategoryList)
				{
					int pos = groupName.IndexOf(":");
					if ((pos >= 0) && (pos < groupName.Length - 2))
						groupName = groupName.Substring(pos + 1).Trim();
				}
				groupNames.Add(groupName);
			}
			// A text axis places label k at X = k starting from 1, which is why groupNum starts at
			// 1.
			GraphPane.XAxis.Scale.TextLabels = groupNames.ToArray();

			ActivityComparer c = ActivityComparer.Create(null, ActivityComparer.Columns.StartTime.ToString(), true);
			IList<ChartDataSeriesInfo<float>> stackData = new List<ChartDataSeriesInfo<float>>();

			IList<bool> zoneCategoryUsed = new List<bool>();
			// One flag per layer, set once any period gives that layer a nonzero value.
			while (zoneCategoryUsed.Count < zoneCategoryNames.Count)
				zoneCategoryUsed.Add(false);

			// Add data series for each stack category number
			int groupNum = 1;
			foreach (GroupedActivities ga in groups)
			{
				if (groupByType != GroupedActivities.GroupBy.None)
				{
					// Stack category list
					IList<GroupedItem<IActivity>> gaStack = GroupedActivities.GroupItems((IActivityCategory)null, ga.AllContainedItems, groupByType, c);
					List<GroupedActivities> gsStack = new List<GroupedActivities>();
					foreach (GroupedActivities gaStack2 in gaStack)
					{
						gsStack.Add(gaStack2);
					}

					// Only a single returned series is used. Its values are summed by group name,
					// so entries sharing a name add into one layer.
					IList<ChartDataSeriesInfo<GroupedActivities>> cdsStacks = chartDataProvider.GetGroupedData(gsStack);
					if (cdsStacks.Count == 1)
					{
						ChartDataSeriesInfo<GroupedActivities> cdsStack = cdsStacks[0];
						Dictionary<string, float> stackValues = new Dictionary<string, float>();
						foreach (KeyValuePair<GroupedActivities, float> kvpStack in cdsStack.Values)
						{
							string groupName = kvpStack.Key.GroupName;
							if (!(stackValues.ContainsKey(groupName)))
								stackValues.Add(groupName, 0);
							stackValues[groupName] += kvpStack.Value;
						}

						// Layers are indexed by position in stackGroups and matched by name. A
						// stack group absent from this period gets a zero point, which keeps layer
						// i tied to stack group i.
						for (int i = 0; i < stackGroups.Count; ++i)
						{
							string stackName = stackGroups[i].GroupName;
							float value = float.NaN;
							if (stackValues.ContainsKey(stackName))
								value = stackValues[stackName];

							// Each series is created by the first period and takes that provider's
							// colour; a period whose provider returns no values adds zero points,
							// so the bars stay under their period labels.
							if (stackData.Count <= i)
								stackData.Add(new ChartDataSeriesInfo<float>(ChartDataSeriesType.StackedBar, cdsStack.Color));
							// Missing or NaN values are drawn as zero height so every series keeps
							// one point per period and the stacks stay aligned.
							if (float.IsNaN(value))
								value = 0;
							if (value != 0f)
								zoneCategoryUsed[i] = true;
							stackData[i].ValuePoints.Add(new PointPair(groupNum, value));
						}
					}
				}
				else
				{
					// Binned zone category list
					IList<ChartDataSeriesInfo<INamedLowHighZone>> cdsZones = chartDataProvider.GetZoneData(ga.AllContainedItems, zoneGroupByType, zoneCategory);
					if (zoneCategory != null)
					{
						// cdsZone is null unless the provider returned exactly one series with
						// values. Layers created while it is null get Color.Empty.
						ChartDataSeriesInfo<INamedLowHighZone> cdsZone = ((cdsZones.Count == 1) && (cdsZones[0].Values.Count > 0)) ? cdsZones[0] : null;
						// A period whose provider returns no zone data still adds a zero point to
						// every zone, so the bars stay under their period labels.
						for (int i = 0; i < zoneCategory.Zones.Count; ++i)
						{
							INamedLowHighZone zone = zoneCategory.Zones[i];
							float value = float.NaN;
							if ((cdsZone != null) && cdsZone.Values.ContainsKey(zone))
								value = cdsZone.Values[zone];

							if (stackData.Count <= i)
								stackData.Add(new ChartDataSeriesInfo<float>(ChartDataSeriesType.StackedBar, (cdsZone != null) ? cdsZone.Color : Color.Empty));
							if (float.IsNaN(value))
								value = 0;
							if (value != 0f)
								zoneCategoryUsed[i] = true;
							stackData[i].ValuePoints.Add(new PointPair(groupNum, value));
						}
					}
				}
				groupNum++;
			}

			// In stack-group mode, and in zone mode without a known zone type, the base colour is
			// the first layer's provider colour.
			if (defaultZoneBaseColor.IsEmpty && stackData.Count > 0)
				defaultZoneBaseColor = stackData[0].Color;
			// The curve loop below indexes zoneCategoryColors by layer number, so after this call
			// it must hold an entry for each name.
			ZoneCategory.SetZoneColors(zoneCategoryColors, zoneCategoryNames.Count, defaultZoneBaseColor);

			bool hasData = false;

			int stackNum = 0;
			foreach (ChartDataSeriesInfo<float> stackInfo in stackData)
			{
				// Layers whose values are all zero are left out entirely, including from the
				// legend.
				if (stackInfo.ValuePoints.Count > 0 && zoneCategoryUsed[stackNum])
				{
					hasData = true;
					CurveItem curveItem = AddGraphCurveItem(yAxis, ChartDataSeriesType.StackedBar, stackInfo.ValuePoints, zoneCategoryColors[stackNum]);
					curveItem.Label.Text = zoneCategoryNames[stackNum];
				}
				stackNum++;
			}

			chartDataProvider.ConfigureValueAxis(yAxis);

			if (zoneCategoryColors.Count > 0)
			{
				// The alpha is forced to 255 so axis text uses the first layer's colour fully
				// opaque.
				yAxis.Title.FontSpec.FontColor = Color.FromArgb(255, zoneCategoryColors[0]);
				yAxis.MajorTic.Color = yAxis.Title.FontSpec.FontColor;
				yAxis.Scale.FontSpec.FontColor = yAxis.Title.FontSpec.FontColor;
			}

			// False when no layer was drawn.
			return hasData;
		}
	}
}
