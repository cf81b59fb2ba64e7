/*
 * Plots one point per lap at x positions 1 to N on a text axis, labelled by lap number, lap end
 * time or lap end distance, with values supplied per lap by the chosen data provider. Optional
 * zone bands (dashed lines, labels and gradient fills) are tracked separately so that ResetChart
 * removes only them. The lap selection is held as 1-based x ranges, built from lap objects or from
 * a drag on the chart, and drags raise SelectedLapsChanged. Laps must be set before a lap can be
 * selected, because selection looks laps up in the current list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Printing;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Plugin.Activities;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
	internal class ActivitySplitsChart : ConfiguredChart<IActivitySplitsChartDataProvider>
	{
		#region Types

		/// <summary>
		/// Sorts laps by LapNumber so listeners get them in ascending order whatever order the drag
		/// ranges covered them in.
		/// </summary>
		private class LapNumComparer : IComparer<LapDetailInfo>
		{
			public int Compare(LapDetailInfo x, LapDetailInfo y)
			{
				return x.LapNumber.CompareTo(y.LapNumber);
			}
		}

		public delegate void SelectedLapsChangedHandler(IList<LapDetailInfo> laps);

		#endregion

		#region Private Data

		/// <summary>
		/// Raised only from OnSelectingData, both while a selection is being dragged and when it
		/// ends.
		/// </summary>
		public event SelectedLapsChangedHandler SelectedLapsChanged;

		/// <summary>
		/// The lap at list index i is plotted at x = i + 1, and the selection code relies on that
		/// mapping.
		/// </summary>
		IList<LapDetailInfo> laps = new List<LapDetailInfo>();
		ActivityCharts.SplitsChartXAxisLabelType xAxisLabelType;
		/// <summary>
		/// Holds every object AddZoneBands put on the pane, so ResetChart can remove exactly those
		/// from GraphObjList.
		/// </summary>
		IList<GraphObj> zoneBandGraphObjs = new List<GraphObj>();
		/// <summary>
		/// Inclusive 1-based x ranges; selecting only the third lap stores (3, 3).
		/// </summary>
		IList<IValueRange<int>> selectedLapIndexes = new List<IValueRange<int>>();
		IActivity activity;
		bool showZones;

		#endregion

		#region Constructors

		public ActivitySplitsChart()
		{
			// default to no fit, since we have custom X axis labels
			this.FitToSelection = false;

			// A text axis places TextLabels at ordinal positions 1, 2, 3…, which matches the lap x
			// values.
			this.GraphPane.XAxis.Type = AxisType.Text;
			this.GraphPane.XAxis.Title.Text = "";
			this.GraphPane.XAxis.MajorGrid.IsVisible = false;

			this.GraphPane.YAxis.Scale.FormatAuto = true;

			Type = ActivitiesPlugin.Instance.DefaultSplitsChartProvider;

			// Subscribes only when a host application exists, and any matching unit change
			// triggers a full refresh.
			if (ActivitiesPlugin.Instance.Application != null)
				ActivitiesPlugin.Instance.Application.SystemPreferences.PropertyChanged += delegate(object sender, System.ComponentModel.PropertyChangedEventArgs e)
				{
					if (e.PropertyName == "DistanceUnits" || e.PropertyName == "EnergyUnits" ||
						e.PropertyName == "WeightUnits" || e.PropertyName == "EnergyUnits")
					{
						this.RefreshData(true);
					}
				};

			// Both events share one handler, so listeners hear about the selection during the drag
			// as well as at its end.
			this.SelectData += new ZedGraphControl.SelectDataHandler(OnSelectingData);
			this.SelectingData += new ZedGraphControl.SelectDataHandler(OnSelectingData);
		}

		#endregion
		
		#region Properties

		public ActivityCharts.ZoneBandTypes ZoneBandType
		{
			get
			{
				return Type.ZoneBandType;
			}
		}

		public bool ShowZones
		{
			set
			{
				// Skips the redraw when the value is unchanged.
				if (showZones == value)
					return;

				showZones = value;
				RefreshData(false);
			}
		}

		#endregion

		#region Public Interface

		public void SetLaps(IList<LapDetailInfo> laps, ActivityCharts.SplitsChartXAxisLabelType xAxisLabelType)
		{
			IList<LapDetailInfo> oldLaps = this.laps;
			this.laps = laps;
			this.xAxisLabelType = xAxisLabelType;

			// if laps have changed, clear the selection
			if (LapsChanged(oldLaps, laps))
			{
				// An unchanged list keeps the selection and skips the refresh, so a new label type
				// alone only shows at the next refresh.
				this.selectedLapIndexes.Clear();
				this.RefreshData(true);
			}
		}

		public void SetActivity(IActivity activity, LapDetailInfo lap)
		{
			// The selection is replaced even when the activity is unchanged, but it is then only
			// stored and not pushed to the curves here.
			selectedLapIndexes.Clear();
			AddSelectedLap(lap);
			if (this.activity != activity)
			{
				this.activity = activity;
				this.RefreshData(true);
				RefreshSelectedRanges();
				RefreshChartContextMenu();
			}
		}

		public void SetSelectedLap(LapDetailInfo lap)
		{
			selectedLapIndexes.Clear();
			AddSelectedLap(lap);
			RefreshSelectedRanges();
		}

		private void AddSelectedLap(LapDetailInfo lap)
		{
			// A null lap, or a lap not found by reference in the current list, adds nothing and
			// leaves the selection empty.
			if (lap == null)
				return;

			for (int i = 0; i < laps.Count; i++)
			{
				if (lap == laps[i])
				{
					// Uses i + 1 to match the x position given to laps[i] in
					// AddDataSeriesFromProvider.
					selectedLapIndexes.Add(new ValueRange<int>(i + 1, i + 1));
					break;
				}
			}
		}

		public override string ProviderTypeName(IActivitySplitsChartDataProvider type)
		{
			return type.GetName(xAxisLabelType, activity);
		}

		public string ProviderTypeChartAxisLabel(IActivitySplitsChartDataProvider type)
		{
			return type.GetChartAxisLabel(xAxisLabelType, activity);
		}

		public override void SaveToImage()
		{
			// Without an activity nothing is saved; otherwise the file description joins the
			// activity description and the chart name.
			if (activity != null)
			{
				ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
				String chartTypeName = Type.GetName(xAxisLabelType, activity);
				string description = info.Description + ", " + chartTypeName;
				SaveToImage(description);
			}
		}

		#endregion

		#region Private Overrides

		protected override void RefreshSelectedRanges()
		{
			if (activity != null)
			{
				// Every curve gets the same lap ranges. Nothing is done when there is no activity.
				foreach (CurveItem curve in GraphPane.CurveList)
				{
					curve.ClearSelectedRange();
					foreach (IValueRange<int> range in selectedLapIndexes)
					{
						curve.AddSelectedRange(range.Lower, range.Upper, GraphPane);
					}
				}

				this.Invalidate();
			}
		}

		protected override void RefreshChartContextMenu()
		{
			// No context menu is offered while no activity is shown.
			if (activity != null)
				base.RefreshChartContextMenu();
            else
                ContextMenuStrip = null;
        }

		protected override void ResetChart()
		{
			// Resets the base chart first, then detaches only the tracked zone objects and forgets
			// them.
			base.ResetChart();
			
			foreach (GraphObj graphObj in zoneBandGraphObjs)
			{
				GraphPane.GraphObjList.Remove(graphObj);
			}
			zoneBandGraphObjs.Clear();
		}

		protected override bool AddPrimaryDataSeries(ZedGraphControl chart, Axis yAxis, IActivitySplitsChartDataProvider chartDataProvider)
		{
			bool ret = base.AddPrimaryDataSeries(chart, yAxis, chartDataProvider);
			if (!ret)
				return false;

			// Zone bands are added only after the primary series has produced data.
			AddZoneBands(yAxis, ZoneBandType);

			return true;
		}

		protected override bool AddDataSeries(ZedGraphControl chart, Axis yAxis, IActivitySplitsChartDataProvider chartDataProvider)
		{
			// configure the x axis
			this.GraphPane.XAxis.Type = AxisType.Text;

			// Gives the units for distance labels. The Time and lap-number labels ignore it.
			Length.Units xAxisUnits = ActivityDistanceUnits(xAxisLabelType);
			
			List<String> labels = new List<string>();
			int i = 1;
			foreach (LapDetailInfo lap in laps)
			{
				// The default label is the lap number. For example, a lap ending at 5000 m on a
				// kilometre axis converts to 5 and is formatted in kilometres.
				string label = i.ToString();
				switch (xAxisLabelType)
				{
					case ActivityCharts.SplitsChartXAxisLabelType.Time:
						label = Time.ToString(lap.EndElapsed);
						break;
					case ActivityCharts.SplitsChartXAxisLabelType.DistanceActivity:
					case ActivityCharts.SplitsChartXAxisLabelType.DistanceMile:
					case ActivityCharts.SplitsChartXAxisLabelType.DistanceKilometer:
						label = Length.ToString(Length.Convert(lap.EndDistanceMeters, Length.Units.Meter, xAxisUnits), xAxisUnits);
						break;
				}
				labels.Add(label);
				++i;
			}
			// Label index i - 1 is shown at x = i.
			GraphPane.XAxis.Scale.TextLabels = labels.ToArray();

			// create the Y axis from the provider
			chartDataProvider.ConfigureValueAxis(activity, yAxis);
			yAxis.Title.Text = ProviderTypeChartAxisLabel(chartDataProvider);

			return AddDataSeriesFromProvider(yAxis, chartDataProvider);
		}

		/// <summary>
		/// Add data series to the chart from our datasource
		/// </summary>
		private bool AddDataSeriesFromProvider(Axis yAxis, IActivitySplitsChartDataProvider chartDataProvider)
		{
			bool ret = false;
			// Each returned series maps laps to values, and laps missing from that map get no
			// point.
			IList<ChartDataSeriesInfo<LapDetailInfo>> dataSeriesInfos = chartDataProvider.GetLapsData(xAxisLabelType, activity, laps);
			foreach (ChartDataSeriesInfo<LapDetailInfo> info in dataSeriesInfos)
			{
				if (info.Values.Count == 0)
					continue;

				PointPairList list = new PointPairList();
				int i = 1;
				foreach (LapDetailInfo lap in laps)
				{
					if (info.Values.ContainsKey(lap))
					{
						float val = info.Values[lap];
						if (!float.IsNaN(val))
						{
							// x is the lap's position even when earlier laps were skipped, so a
							// NaN on lap 2 gives points at x 1 and 3, still under their labels.
							float xValue = i;
							list.Add(new PointPair(xValue, val));
						}
					}

					++i;
				}

				// A series with no plottable points adds no curve. The method returns true if at
				// least one curve was added.
				if (list.Count > 0)
				{
					ret = true;
					CurveItem curveItem = AddGraphCurveItem(yAxis, info.ChartType, list, info.Color);
					curveItem.Selection().ForceZeroYValue = chartDataProvider.ForceZeroYValue;
					// The provider attaches its span calculation to each new curve with the same
					// label type, activity and laps.
					chartDataProvider.AddCalculateSpanHandler(xAxisLabelType, activity, curveItem, laps);
				}
			}
			return ret;
		}

		/// <summary>
		/// Add speed or HR zone bands
		/// </summary>
		private void AddZoneBands(Axis yAxis, ActivityCharts.ZoneBandTypes zoneBandType)
		{
			// Nothing is drawn unless ShowZones was set.
			if (!showZones)
				return;

			IList<ActivityCharts.ZoneBandInfo> zoneBands = ActivityCharts.GetZoneBands(xAxisLabelType, activity, zoneBandType);
			foreach (ActivityCharts.ZoneBandInfo zoneBand in zoneBands)
			{
				// Bands with an undefined bound are skipped entirely.
				if (float.IsNaN(zoneBand.Low) || float.IsNaN(zoneBand.High))
					continue;

				// zone lines
				LineObj line = new AxisLineObj(GraphPane.YAxis, zoneBand.High, Color.FromArgb(140, zoneBand.Color));
				((AxisLineObj)line).Line.Width = 2f;
				((AxisLineObj)line).Line.Style = System.Drawing.Drawing2D.DashStyle.Dash;
				AddZoneBandGraphObjToChart(line);

				// For example, Low 150 and High +∞ give an infinite height, which is clamped to
				// 10,000,000 in scale units.
				float height = zoneBand.High - zoneBand.Low;
				if (float.IsPositiveInfinity(height))
					height = 10000000f;	// 10M max, the chart can't handle an infinite height
				if (float.IsNegativeInfinity(height))
					height = -10000000f;	// -10M min, the chart can't handle an infinite height

				// label
				if (zoneBand.Label.Length > 0)
				{
					// The label is anchored at the band's low bound and spans the band height,
					// aligned to its bottom.
					TextObj text = new AxisTextObj(GraphPane.YAxis, zoneBand.Low, zoneBand.Label);
					((AxisTextObj)text).Location.Height = height;
					((AxisTextObj)text).Location.AlignV = AlignV.Bottom;
					AddZoneBandGraphObjToChart(text);
				}

				// gradient fill
				GradientFillObj gradFill = new GradientFillObj(0, zoneBand.Low, 1.0, height, CoordType.XChartFractionYScale);
				// Caps the drawn fill at 50 pixels high.
				gradFill.MaximumSize = new Size(0, 50);
				gradFill.Fill.Type = FillType.GradientByY;
				gradFill.Fill.Color = Color.Transparent;
				// Make background semi-transparent, so bars are easier to read:
				gradFill.Fill.SecondaryValueGradientColor = Color.FromArgb(60, zoneBand.Color);
				AddZoneBandGraphObjToChart(gradFill);
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Mile and Kilometer are fixed. Other label types use the activity category's units, then
		/// the selected category filter's units, and finally kilometres.
		/// </summary>
		private Length.Units ActivityDistanceUnits(ActivityCharts.SplitsChartXAxisLabelType labelType)
		{
			switch (labelType)
			{
				case ActivityCharts.SplitsChartXAxisLabelType.DistanceMile:
					return Length.Units.Mile;
				case ActivityCharts.SplitsChartXAxisLabelType.DistanceKilometer:
					return Length.Units.Kilometer;
				default:
					if (activity != null)
						return activity.Category.DistanceUnits;
					else if ((ActivitiesPlugin.Instance.Application != null) && (ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter != null))
						return ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter.DistanceUnits;
					else
						return Length.Units.Kilometer;
			}
		}

		/// <summary>
		/// Two nulls count as unchanged and one null as changed; otherwise the counts are compared
		/// and then each position with !=.
		/// </summary>
		private static bool LapsChanged(IList<LapDetailInfo> laps1, IList<LapDetailInfo> laps2)
		{
			if (laps1 == null)
				return (laps2 != null);

			if (laps2 == null)
				return true;

			if (laps1.Count != laps2.Count)
				return true;

			for (int i = 0; i < laps1.Count; i++)
			{
				if (laps1[i] != laps2[i])
					return true;
			}

			return false;
		}

		private void OnSelectingData(object sender, ZedGraphControl.SelectDataEventArgs e)
		{
			// Each event rebuilds the selection from the curve's current ranges, discarding the
			// previous one.
			selectedLapIndexes.Clear();
			List<LapDetailInfo> selectedLaps = new List<LapDetailInfo>();
			if ((e.Curve != null) && (e.Curve.Selection().RangeSelection != null))
			{
				foreach (RangeSelection rangeSelection in e.Curve.Selection().RangeSelection)
				{
					if (float.IsNaN(rangeSelection.Min.X) || float.IsNaN(rangeSelection.Max.X))
						continue;

					// Add to our object's history:
					selectedLapIndexes.Add(new ValueRange<int>((int)rangeSelection.Min.X, (int)rangeSelection.Max.X));
					
					// Determine which laps actually got selected, so our listeners can be notified
					//  about which value ranges actually selected:
					for (int i = (int)rangeSelection.Min.X; i <= (int)rangeSelection.Max.X; i++)
					{
						// Converts x back to a list index and ignores positions outside the lap
						// list.
						int index = i - 1;
						if (index >= 0 && index < laps.Count )
						{
							LapDetailInfo lap = laps[index];
							if (!selectedLaps.Contains(lap))
								selectedLaps.Add(lap);
						}

					}
				}
			}

			// The event fires even with an empty list, which tells listeners that nothing is
			// selected.
			selectedLaps.Sort(new LapNumComparer());
			if (SelectedLapsChanged != null)
				SelectedLapsChanged(selectedLaps);
		}

		private void AddZoneBandGraphObjToChart(GraphObj obj)
		{
			// Adds to the tracking list as well as to the pane, so ResetChart can find the object
			// again.
			zoneBandGraphObjs.Add(obj);
			GraphPane.GraphObjList.Add(obj);
		}
		#endregion
		
	}
}
