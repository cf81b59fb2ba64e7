/*
 * Turns a list of laps into per-lap values for a splits chart. Each nested provider maps every lap
 * to one float, skips laps whose value is NaN, and returns the result as a single
 * ChartDataSeriesInfo with the provider's series type and color. The shared base class supplies
 * default names, axis titles and a linear value axis. It also adds a span-label handler that
 * averages GetLapValue over the laps inside a range selection, weighting each lap by its time or
 * its distance. ZoneSpeedBase picks speed or pace units from the activity's category, or from the
 * selected category filter when there is no activity, and holds the speed-difference arithmetic
 * that the change providers share. Unit and preference settings are read from the running
 * application on every call, so the values follow the current settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
   /// <summary>
   /// Only a container for the nested provider classes; it declares no members of its own, so
   /// callers use the nested types directly.
   /// </summary>
   class ActivitySplitsChartDataProviders
   {
      /// <summary>
      /// Default implementation behind every provider here. It holds the identity, series type and
      /// color, and defines the template methods GetLapValue and AverageOverLapDistance that the
      /// span-label handler calls. GetLapValue returns NaN by default, so a subclass that does not
      /// override it adds nothing to span averages.
      /// </summary>
      public class ActivitySplitsChartDataProviderBase
      {
         //
         // Properties and Methods
         //

         public ActivitySplitsChartDataProviderBase(Guid id, ChartDataSeriesType chartType)
         {
            this.id = id;
            this.chartType = chartType;
         }

         public virtual string Id
         {
            get
            {
               // The Guid comes from the constructor, and each subclass passes its own fixed
               // static Guid. The string form stays the same between runs and can serve as a key
               // for the provider.
               return id.ToString();
            }
         }

         public virtual string Name
         {
            get
            {
               // Empty by default. Most subclasses here override GetName instead, so for them
               // Name, FullName and ChartAxisLabel stay empty unless they also override Name, as
               // ZoneTime and ZoneSplitTime do.
               return "";
            }
         }

         public virtual string MenuGroup
         {
            get
            {
               return "";
            }
         }

         public virtual string FullName
         {
            get
            {
               // Falls back to Name, so overriding Name alone also sets the full name.
               return Name;
            }
         }

         public virtual Guid CustomFieldId
         {
            get
            {
               // Guid.Empty means the provider is not tied to a custom field; none of the
               // providers here overrides it.
               return Guid.Empty;
            }
         }

         public virtual string CustomFieldName
         {
            get
            {
               return "";
            }
         }

         public virtual string ChartAxisLabel
         {
            get
            {
               // Used by the base ConfigureValueAxis for the axis title. It reads Name, not the
               // label-type-aware GetChartAxisLabel.
               return Name;
            }
         }

         public virtual ActivityCharts.ZoneBandTypes ZoneBandType
         {
            get
            {
               // None means no zone bands behind the series. The speed, heart rate, heart rate
               // percent, cadence and power providers override it to request their band type.
               return ActivityCharts.ZoneBandTypes.None;
            }
         }

         public virtual string GetName(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            // The label type and the activity are ignored here; speed-based providers override
            // this to choose between a speed label and a pace label from the activity's units.
            return Name;
         }

         public virtual string GetChartAxisLabel(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            // Routes through the virtual GetName, so a subclass that overrides only GetName still
            // gets a matching axis label.
            return GetName(labelType, activity);
         }

         public virtual void ConfigureValueAxis(IActivity activity, Axis axis)
         {
            // Every override here calls this first and then adjusts the axis, so the linear type
            // and the title are always set before any time-axis or decimal settings are applied.
            axis.Type = AxisType.Linear;
            // The title is ChartAxisLabel, which is Name. For providers that override only
            // GetName, this is the empty base Name.
            axis.Title.Text = ChartAxisLabel;
         }

         /// <summary>
         /// The ZoneTime constructors switch it on; every other provider keeps the false default.
         /// No code in this class reads it.
         /// </summary>
         public bool ForceZeroYValue
         {
            get
            {
               return forceZeroYValue;
            }
            set
            {
               forceZeroYValue = value;
            }
         }

         /// <summary>
         /// Adds a handler that builds the text shown for a range selection on the curve. The
         /// result is the weighted mean of GetLapValue over the selected laps: each lap is weighted
         /// by its elapsed seconds, or by its distance in meters when AverageOverLapDistance is
         /// true. Example: a 300 s lap with value 10 and a 100 s lap with value 20 give (3000 +
         /// 2000) / 400 = 12.5. The handler keeps labelType, activity and laps from the time of
         /// this call. Each call adds a further handler to the event.
         /// </summary>
         public virtual void AddCalculateSpanHandler(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, CurveItem curveItem, IList<LapDetailInfo> laps)
         {
            curveItem.Selection().CalculateSpanLabel += new CalculateSpanLabelHandler(delegate(GraphPane pane, CurveItem curve)
            {
               double total = 0;
               double sum = 0;

               // Read once for each label, because the weighting choice depends on the activity's
               // current speed units and not on any single lap.
               bool averageOverDistance = AverageOverLapDistance(labelType, activity, laps);

               foreach(LapDetailInfo lap in LapsForSelection(curve.Selection().RangeSelection, laps))
               {
                  // Time weighting: when speeds are weighted by seconds, the sum of v·t over total
                  // time equals total distance over total time, so the label is the true average
                  // speed across the selection.
                  double increment = lap.LapElapsed.TotalSeconds;
                  if (averageOverDistance)
                  {
                     // Distance weighting: when paces (time per distance) are weighted by meters,
                     // the result equals total time over total distance. This is the correct
                     // average pace, whereas a plain mean of lap paces would not be.
                     increment = lap.LapDistanceMeters;
                  }

                  float lapValue = GetLapValue(labelType, activity, laps, lap);
                  // A NaN lap is left out of both the weighted sum and the total weight, so it
                  // does not pull the average toward zero.
                  if (!float.IsNaN(lapValue))
                  {
                     sum += (lapValue * increment);
                     total += increment;
                  }
               }

               // With no selected laps, or only NaN laps, total stays 0 and sum stays 0, so the
               // label shows zero instead of dividing by zero.
               if (total != 0)
               {
                  sum /= total;
               }

               // Formatted with the curve's own value-axis scale, so the label uses the same units
               // and format as that axis, for example time when the axis was set up as a time
               // axis.
               return curve.ValueAxis(pane).Scale.MakeLabel(pane, 0, sum, 1);
            });
         }

         /// <summary>
         /// The base weights by time; ZoneSpeedBase returns true only in pace mode.
         /// </summary>
         protected virtual bool AverageOverLapDistance(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps)
         {
            return false;
         }

         protected virtual float GetLapValue(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps, LapDetailInfo lap)
         {
            // NaN marks "no value for this lap". Both GetLapsData and the span handler treat NaN
            // as a lap to skip.
            return float.NaN;
         }

         /// <summary>
         /// Seeded from the constructor argument; every GetLapsData here passes it into the series
         /// it returns.
         /// </summary>
         protected virtual ChartDataSeriesType DataType
         {
            get
            {
               return chartType;
            }

            set
            {
               chartType = value;
            }
         }

         /// <summary>
         /// Each provider in this class sets its own color in its constructor, so the field default
         /// below is always replaced.
         /// </summary>
         protected virtual System.Drawing.Color DataColor
         {
            get
            {
               return dataColor;
            }

            set
            {
               dataColor = value;
            }
         }

         /// <summary>
         /// Resolves the category that decides units. The selected category filter of the running
         /// application is read first, and the activity's own category then replaces it whenever an
         /// activity is given. The result is null only when there is no activity and no application
         /// or no filter.
         /// </summary>
         protected IActivityCategory ActivityCategory(IActivity activity)
         {
            IActivityCategory category = null;
            if (ActivitiesPlugin.Instance.Application != null)
            {
               category = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter;
            }

            if (activity != null)
            {
               category = activity.Category;
            }

            return category;
         }

         /// <summary>
         /// Converts range selections on the lap axis into lap objects. Each X bound is treated as
         /// a 1-based lap position: the truncated Min.X minus one is the first index, and indices
         /// run while still below Max.X. Example: Min.X 2.0 and Max.X 4.0 visit indices 1, 2 and 3,
         /// which are the second to fourth laps. Indices outside the list are skipped, and laps
         /// already taken by an earlier overlapping range are not added again. The list comes back
         /// in the order the ranges were visited.
         /// </summary>
         static IList<LapDetailInfo> LapsForSelection(RangeSelectionList selectionList, IList<LapDetailInfo> laps)
         {
            IList<LapDetailInfo> selection = new List<LapDetailInfo>();
            foreach (RangeSelection range in selectionList)
            {
               // The cast truncates toward zero, so Min.X 2.7 also starts at index 1.
               int value = ((int)range.Min.X) - 1;
               while (value < range.Max.X)
               {
                  // The Contains check is a linear search, so many overlapping ranges over long
                  // lap lists cost quadratic time; it keeps any lap from being counted twice in
                  // the weighted average.
                  if (value >= 0 && value < laps.Count && !selection.Contains(laps[value]))
                  {
                     selection.Add(laps[value]);
                  }
                  value++;
               }
            }
            return selection;
         }

         //
         // Fields
         //

         private Guid id;
         /// <summary>
         /// Default false; only the ZoneTime constructors set it.
         /// </summary>
         private bool forceZeroYValue = false;

         /// <summary>
         /// Always replaced by the constructor argument, so this initial value is never the one
         /// that gets used.
         /// </summary>
         private ChartDataSeriesType chartType = ChartDataSeriesType.Bar;
         private System.Drawing.Color dataColor = Color.FromArgb(46,52,54);
      }

      /// <summary>
      /// Plots each lap's cumulative elapsed time at its end, that is the running clock when the
      /// lap finished. It does not override GetLapValue, and it replaces the averaging span label
      /// with a change label.
      /// </summary>
      public class ZoneTime : ActivitySplitsChartDataProviderBase, IActivitySplitsChartDataProvider
      {
         //
         // Properties and Methods
         //

         public ZoneTime(ChartDataSeriesType chartType)
            : base(ZoneTime.id, chartType)
         {
            // Both constructors set the same color and the same zero flag, so ZoneSplitTime, which
            // uses the protected constructor, gets the same defaults.
            DataColor = Color.FromArgb(85,87,83);
            ForceZeroYValue = true;
         }

         /// <summary>
         /// Lets a subclass supply its own Guid while keeping ZoneTime's color and force-zero
         /// setup.
         /// </summary>
         protected ZoneTime(Guid id, ChartDataSeriesType chartType)
            : base(id, chartType)
         {
            DataColor = Color.FromArgb(85,87,83);
            ForceZeroYValue = true;
         }
 
         public override string Name
         {
            get
            {
               return CommonResources.Text.LabelTime;
            }
         }

         public override void ConfigureValueAxis(IActivity activity, Axis axis)
         {
            base.ConfigureValueAxis(activity, axis);
            // Runs after the base setup, so the time-axis settings are applied on top of the
            // linear axis and the title.
            axis.SetTimeAxis();
         }

         /// <summary>
         /// Replaces the averaging label with the signed change across the selection, as computed
         /// by the selection's Change for this pane. A "+" is added only for positive values. Zero
         /// gets no prefix, and negative values keep whatever sign MakeLabel writes. ZoneSplitTime
         /// inherits this override, so its span label is a change as well.
         /// </summary>
         public override void AddCalculateSpanHandler(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, CurveItem curveItem, IList<LapDetailInfo> laps)
         {
            curveItem.Selection().CalculateSpanLabel += new CalculateSpanLabelHandler(delegate(GraphPane pane, CurveItem curve)
               {
                  double value = curve.Selection().RangeSelection.Change(pane);
                  return (value>0 ? "+" : "")+curve.ValueAxis(pane).Scale.MakeLabel(pane, 0, value, 1);
               });
         }

         /// <summary>
         /// Each lap maps to EndElapsed in seconds, the running total at the lap's end. No lap is
         /// skipped here, since no NaN check is made. A lap object that appears twice in the list
         /// makes Dictionary.Add throw.
         /// </summary>
         public virtual IList<ChartDataSeriesInfo<LapDetailInfo>> GetLapsData(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps)
         {
            // Add all information about the lap.
            IDictionary<LapDetailInfo, float> lapData = new Dictionary<LapDetailInfo, float>();
            foreach (LapDetailInfo lap in laps)
            {
               lapData.Add(lap, (float)lap.EndElapsed.TotalSeconds);
            }

            // Always a single series, built from this provider's series type and color.
            return new ChartDataSeriesInfo<LapDetailInfo>[] {
               new ChartDataSeriesInfo<LapDetailInfo>(DataType, DataColor, lapData)
            };
         }

         //
         // Fields
         //
         private static Guid id = new Guid("0106be26-767d-4fb0-a708-10bc1f5a8a90");
      }

      /// <summary>
      /// Same as ZoneTime, except that each lap maps to its own duration rather than to the running
      /// total, and it has its own id.
      /// </summary>
      public class ZoneSplitTime : ZoneTime
      {
         //
         // Properties and Methods
         //

         public ZoneSplitTime(ChartDataSeriesType chartType)
            : base(ZoneSplitTime.id, chartType)
         {
         }

         public override string Name
         {
            get
            {
               return CommonResources.Text.LabelSplitTime;
            }
         }
 
         public override IList<ChartDataSeriesInfo<LapDetailInfo>> GetLapsData(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps)
         {
            // Add all information about the lap.
            IDictionary<LapDetailInfo, float> lapData = new Dictionary<LapDetailInfo, float>();
            foreach (LapDetailInfo lap in laps)
            {
               // LapElapsed is the time of this lap alone. The sum of these values over the laps
               // up to a given lap is not checked against that lap's EndElapsed anywhere here.
               lapData.Add(lap, (float)lap.LapElapsed.TotalSeconds);
            }

            return new ChartDataSeriesInfo<LapDetailInfo>[] {
               new ChartDataSeriesInfo<LapDetailInfo>(DataType, DataColor, lapData)
            };
         }

         //
         // Fields
         //
         private static Guid id = new Guid("1ec8bb6d-80d8-49fc-8f1e-10b372a85951");
      }

      /// <summary>
      /// Common base for speed-style providers. It chooses between the speed and pace wording, sets
      /// up the axis, picks the reference distance, and turns a pair of m/s values into a
      /// difference in display units. Subclasses only supply the two labels and a per-lap value.
      /// </summary>
      public abstract class ZoneSpeedBase : ActivitySplitsChartDataProviderBase
      {
         //
         // Properties and Methods
         //

         public ZoneSpeedBase(Guid id, ChartDataSeriesType chartType)
            : base(id, chartType)
         {
         }

         /// <summary>
         /// Label used when the category shows speed per hour.
         /// </summary>
         protected abstract string SpeedLabel
         {
            get;
         }

         /// <summary>
         /// Label used for any units other than PerHour.
         /// </summary>
         protected abstract string PaceLabel
         {
            get;
         }

         public override ActivityCharts.ZoneBandTypes ZoneBandType
         {
            get
            {
               // Asks for speed zone bands; ZoneSpeedChangeLast and ZoneSpeedVsAverage switch this
               // back to None, since their values are differences and not absolute speeds.
               return ActivityCharts.ZoneBandTypes.Speed;
            }
         }

         public override string GetName(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            Speed.Units speedUnits = ActivitySpeedUnits(activity);
            // Any units other than PerHour count as pace here, which matches the pace test in
            // MetersPerSecondDifference.
            if (speedUnits != Speed.Units.PerHour)
            {
               return PaceLabel;
            }
            else
            {
               return SpeedLabel;
            }
         }

         public override string GetChartAxisLabel(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            Speed.Units speedUnits = ActivitySpeedUnits(activity);
            // The reference distance depends on the label type, so a per-mile split chart says
            // "per mile" even when the category is set to kilometers.
            Length speedLength = SpeedLength(speedUnits, activity, labelType);
            return GetName(labelType, activity) + " (" + Speed.Label(speedUnits, speedLength) + ")";
         }

         public override void ConfigureValueAxis(IActivity activity, Axis axis)
         {
            base.ConfigureValueAxis(activity, axis);

            // PerHour gets at least one decimal place and Pace gets a time axis. Any other units
            // value keeps the plain linear axis from the base.
            switch(ActivitySpeedUnits(activity))
            {
               case Speed.Units.PerHour:
                  axis.SetMinimumDecimals(1);
                  break;

               case Speed.Units.Pace:
                  axis.SetTimeAxis();
                  break;
            }

            axis.SetCheckZeroLever(false);
         }

         protected override bool AverageOverLapDistance(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps)
         {
            // True only in pace mode, so pace spans are weighted by distance and speed spans by
            // time, as described in the base span handler.
            return ActivitySpeedUnits(activity) == Speed.Units.Pace;
         }

         /// <summary>
         /// Defaults to PerHour when ActivityCategory finds no category, that is with no activity
         /// and no selected filter.
         /// </summary>
         protected Speed.Units ActivitySpeedUnits(IActivity activity)
         {
            Speed.Units speedUnits = Speed.Units.PerHour;

            IActivityCategory category = ActivityCategory(activity);
            if (category != null)
            {
               speedUnits = category.SpeedUnits;
            }

            return speedUnits;
         }

         /// <summary>
         /// Picks the distance that speeds and paces are expressed in. Mile and kilometer split
         /// charts force exactly one mile or one kilometer. Otherwise the activity's category pace
         /// or speed distance is used, then the selected category filter, then the application-wide
         /// default. The activity branch reads activity.Category without a null check, so it
         /// expects every activity to have a category.
         /// </summary>
         protected Length SpeedLength(Speed.Units speedUnits, IActivity activity, ActivityCharts.SplitsChartXAxisLabelType labelType)
         {
            switch (labelType)
            {
               case ActivityCharts.SplitsChartXAxisLabelType.DistanceMile:
                  return new Length(1, Length.Units.Mile);

               case ActivityCharts.SplitsChartXAxisLabelType.DistanceKilometer:
                  return new Length(1, Length.Units.Kilometer);
            }
            
            if (activity != null)
            {
               if (speedUnits == Speed.Units.Pace)
               {
                  return activity.Category.PaceDistance;
               }
               else
               {
                  return activity.Category.SpeedDistance;
               }
            }
            else if (ActivitiesPlugin.Instance.Application != null && ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter != null)
            {
               IActivityCategory category = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter;
               if (speedUnits == Speed.Units.Pace)
               {
                  return category.PaceDistance;
               }
               else
               {
                  return category.SpeedDistance;
               }
            }
            else
            {
               return DravoVanSoftware.SportTracks.Data.ActivityCategory.DefaultSpeedLength;
            }
         }

         /// <summary>
         /// Returns the current value minus the prior value, in display units. In pace mode the
         /// result is a pace difference in seconds per reference distance. In speed mode it is a
         /// speed difference per hour. Example in pace mode with a 1 km reference: 4 m/s is 250
         /// s/km and 5 m/s is 200 s/km, so going from 4 to 5 gives −50. The activity must not be
         /// null, because the mode is read straight from activity.Category, without the filter
         /// fallback of ActivitySpeedUnits.
         /// </summary>
         protected float MetersPerSecondDifference(IActivity activity, Length speedLength, double priorMetersPerSecond, double metersPerSecond)
         {
            if (activity.Category.SpeedUnits != Speed.Units.PerHour)
            {
               double pace = 0;
               // A zero prior speed contributes no pace term, so the result is just the current
               // pace instead of a division by zero.
               if (priorMetersPerSecond != 0)
               {
                  // Converts m/s into reference units per second, times 60 gives units per minute,
                  // and the reciprocal gives minutes per unit. For a 1 km reference, 4 m/s becomes
                  // 0.24 km/min, which is about 4.167 min/km. The prior pace is added as a
                  // negative term.
                  pace = (-1/speedLength.Value)/(Length.Convert(priorMetersPerSecond, Length.Units.Meter, speedLength.ValueUnits) * 60.0);
               }
               // A zero current speed likewise adds nothing, so with both speeds at zero the
               // difference is 0.
               if (metersPerSecond != 0)
               {
                  pace += (1 / speedLength.Value) / (Length.Convert(metersPerSecond, Length.Units.Meter, speedLength.ValueUnits) * 60.0);
               }
               // The minutes are turned into seconds, so the value fits the time axis set in
               // ConfigureValueAxis.
               return (float)TimeSpan.FromMinutes(pace).TotalSeconds;
            }
            else
            {
               // Converts the m/s difference to units per hour: Convert(1 / L, Meter, units) gives
               // the size of one meter in reference units. Example with a 1 km reference: 5 − 4 =
               // 1 m/s, times 3600, times 0.001 gives 3.6 km/h.
               return (float)((metersPerSecond - priorMetersPerSecond) * 3600 * Length.Convert(1.0 / speedLength.Value, Length.Units.Meter, speedLength.ValueUnits));
            }
         }

         //
         // Fields
         //
         protected const double MIN_VALUE_THRESHOLD = 0.1;
      }

      /// <summary>
      /// Average speed or pace of each lap on its own, computed from lap distance over lap time.
      /// </summary>
      public class ZoneSpeed : ZoneSpeedBase, IActivitySplitsChartDataProvider
      {
         //
         // Properties and Methods
         //

         public ZoneSpeed(ChartDataSeriesType chartType)
            : base(ZoneSpeed.id, chartType)
         {
            DataColor = Color.FromArgb(32,74,135);
         }
 
         /// <summary>
         /// Keeps only laps with a value; laps with no time, or at zero speed in pace mode, are
         /// left out of the series entirely rather than plotted at zero.
         /// </summary>
         public IList<ChartDataSeriesInfo<LapDetailInfo>> GetLapsData(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps)
         {
            // Add all information about the lap.
            IDictionary<LapDetailInfo, float> lapData = new Dictionary<LapDetailInfo, float>();
            foreach (LapDetailInfo lap in laps)
            {
               float lapValue = GetLapValue(labelType, activity, laps, lap);
               if (!float.IsNaN(lapValue))
               {
                  lapData.Add(lap, lapValue);
               }
            }

            return new ChartDataSeriesInfo<LapDetailInfo>[] {
               new ChartDataSeriesInfo<LapDetailInfo>(DataType, DataColor, lapData)
            };
         }

         protected override float GetLapValue(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps, LapDetailInfo lap)
         {
            float lapValue = float.NaN;
            // The category units decide which reference distance SpeedLength returns; with no
            // activity it assumes PerHour.
            Length speedLength = SpeedLength(activity != null ? activity.Category.SpeedUnits : Speed.Units.PerHour, activity, labelType);
            // A zero-length lap stays NaN, which avoids a division by zero and drops the lap from
            // the series.
            if (lap.LapElapsed.TotalSeconds > 0)
            {
               double metersPerSecond = lap.LapDistanceMeters / lap.LapElapsed.TotalSeconds;
               if (metersPerSecond < MIN_VALUE_THRESHOLD)
               {
                  metersPerSecond = 0;
               }

               // PerHour gives speed in units per hour. Example: 1000 m in 250 s is 4 m/s, which
               // with a 1 km reference is 4 × 3600 × 0.001 = 14.4 km/h.
               if (ActivitySpeedUnits(activity) == Speed.Units.PerHour)
               {
                  lapValue = (float)(metersPerSecond * 60.0 * 60.0 * Length.Convert(1.0 / speedLength.Value, Length.Units.Meter, speedLength.ValueUnits));
               }
               else if (metersPerSecond > 0)
               {
                  // Pace in seconds per reference distance: 1 / Convert(1 m → km) = 1000 m per km,
                  // and 1000 / 4 m/s = 250 s/km, which matches the time axis.
                  lapValue = (float)(1.0 / Length.Convert(1.0 / speedLength.Value, Length.Units.Meter, speedLength.ValueUnits) / metersPerSecond);
               }
            }
            return lapValue;
         }

         protected override string SpeedLabel
         {
            get
            {
               return CommonResources.Text.LabelSpeed;
            }
         }

         protected override string PaceLabel
         {
            get
            {
               return CommonResources.Text.LabelPace;
            }
         }

         //
         // Fields
         //
         private static Guid id = new Guid("6ec72be3-4e0e-46af-8275-614a0cea6b0c");
      }

      /// <summary>
      /// Running average speed or pace from the start up to each lap's end, rather than within the
      /// lap alone.
      /// </summary>
      public class ZoneAccumulatedSpeed : ZoneSpeedBase, IActivitySplitsChartDataProvider
      {
         //
         // Properties and Methods
         //

         public ZoneAccumulatedSpeed(ChartDataSeriesType chartType)
            : base(ZoneAccumulatedSpeed.id, chartType)
         {
            DataColor = Color.FromArgb(53, 101, 164);
         }
 
         public IList<ChartDataSeriesInfo<LapDetailInfo>> GetLapsData(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps)
         {
            // Add all information about the lap.
            IDictionary<LapDetailInfo, float> lapData = new Dictionary<LapDetailInfo, float>();
            foreach (LapDetailInfo lap in laps)
            {
               float lapValue = GetLapValue(labelType, activity, laps, lap);
               if (!float.IsNaN(lapValue))
               {
                  lapData.Add(lap, lapValue);
               }
            }

            return new ChartDataSeriesInfo<LapDetailInfo>[] {
               new ChartDataSeriesInfo<LapDetailInfo>(DataType, DataColor, lapData)
            };
         }

         /// <summary>
         /// Normally uses the lap's cumulative EndDistanceMeters and EndElapsed. When every lap in
         /// the list has the same Rest flag, it instead sums only the laps of that type along the
         /// PriorLap chain, so a list of work laps alone averages over the work laps without the
         /// rest laps between them. The conversions match ZoneSpeed.GetLapValue.
         /// </summary>
         protected override float GetLapValue(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps, LapDetailInfo lap)
         {
            // Computed again for every lap, so GetLapsData scans the whole list once per lap.
            bool areLapsFiltered = AreLapsFiltered(laps);
            Length speedLength = SpeedLength(activity != null ? activity.Category.SpeedUnits : Speed.Units.PerHour, activity, labelType);

            // Determine the distance and time metrics to use for the calculation.
            float distanceMeters = lap.EndDistanceMeters;
            TimeSpan elapsed = lap.EndElapsed;
            // Example: the laps work, rest, work, with only the two work laps in the list. The
            // list counts as filtered, so the second work lap sums the distances and times of laps
            // one and three and skips the rest lap.
            if (areLapsFiltered)
            {
               distanceMeters = EndDistanceMetersThisType(lap);
               elapsed = EndElapsedThisType(lap);
            }

            // Calculate the value we are going to show.
            float lapValue = float.NaN;
            // Zero cumulative time leaves NaN, so the lap is skipped.
            if (elapsed.TotalSeconds > 0)
            {
               double metersPerSecond = distanceMeters / elapsed.TotalSeconds;
               if (metersPerSecond < MIN_VALUE_THRESHOLD)
               {
                  metersPerSecond = 0;
               }

               // Reads activity.Category directly, so this method needs a non-null activity with a
               // category, unlike ZoneSpeed, which goes through ActivitySpeedUnits.
               if (activity.Category.SpeedUnits == Speed.Units.PerHour)
               {
                  lapValue = (float)(metersPerSecond * 60.0 * 60.0 * Length.Convert(1.0 / speedLength.Value, Length.Units.Meter, speedLength.ValueUnits));
               }
               else if (metersPerSecond > 0)
               {
                  lapValue = (float)(1.0 / Length.Convert(1.0 / speedLength.Value, Length.Units.Meter, speedLength.ValueUnits) / metersPerSecond);
               }
            }
            return lapValue;
         }

         /// <summary>
         /// True when the list is empty or when all laps share the first lap's Rest flag. A single
         /// mixed pair makes it false.
         /// </summary>
         bool AreLapsFiltered(IList<LapDetailInfo> laps)
         {
            if (laps.Count > 0)
            {
               bool isRest = laps[0].Rest;
               foreach (LapDetailInfo lap in laps)
               {
                  if (lap.Rest != isRest)
                  {
                     return false;
                  }
               }
            }
            return true;
         }

         /// <summary>
         /// Walks back from this lap through PriorLap to the first lap and adds the distance of
         /// every lap with the same Rest flag as the starting lap, this lap included. It sums in
         /// double and casts once at the end. Each call walks the whole chain back to the first
         /// lap, so charting all laps costs quadratic time.
         /// </summary>
         static float EndDistanceMetersThisType(LapDetailInfo lapDetail)
         {
            double check = 0;
            bool isRest = lapDetail.Rest;
            while (lapDetail != null)
            {
               if (lapDetail.Rest == isRest)
               {
                  check += lapDetail.LapDistanceMeters;
               }
               lapDetail = lapDetail.PriorLap;
            }
            return (float)check;
         }

         /// <summary>
         /// Same walk as EndDistanceMetersThisType, but adds up elapsed time for laps of the
         /// starting lap's type.
         /// </summary>
         static TimeSpan EndElapsedThisType(LapDetailInfo lapDetail)
         {
            TimeSpan check = TimeSpan.Zero;
            bool isRest = lapDetail.Rest;
            while (lapDetail != null)
            {
               if (lapDetail.Rest == isRest)
               {
                  check = check.Add(lapDetail.LapElapsed);
               }
               lapDetail = lapDetail.PriorLap;
            }
            return check;
         }

         protected override string SpeedLabel
         {
            get
            {
               return CommonResources.Text.LabelAccumulatedSpeed;
            }
         }

         protected override string PaceLabel
         {
            get
            {
               return CommonResources.Text.LabelAccumulatedPace;
            }
         }

         //
         // Fields
         //
         private static Guid id = new Guid("e270f1d7-3d47-4f29-bb2a-5d2c89036537");
      }

      /// <summary>
      /// Difference between each lap's speed or pace and the speed or pace of the lap just before
      /// it, through MetersPerSecondDifference.
      /// </summary>
      public class ZoneSpeedChangeLast : ZoneSpeedBase, IActivitySplitsChartDataProvider
      {
         //
         // Properties and Methods
         //

         public ZoneSpeedChangeLast(ChartDataSeriesType chartType)
            : base(ZoneSpeedChangeLast.id, chartType)
         {
            DataColor = Color.FromArgb(53,101,164);
         }

         public override ActivityCharts.ZoneBandTypes ZoneBandType
         {
            get
            {
               // Values here are differences that can be negative, so absolute speed zone bands
               // are turned off.
               return ActivityCharts.ZoneBandTypes.None;
            }
         }

         public IList<ChartDataSeriesInfo<LapDetailInfo>> GetLapsData(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps)
         {
            // Add all information about the lap.
            IDictionary<LapDetailInfo, float> lapData = new Dictionary<LapDetailInfo, float>();
            foreach (LapDetailInfo lap in laps)
            {
               float lapValue = GetLapValue(labelType, activity, laps, lap);
               if (!float.IsNaN(lapValue))
               {
                  lapData.Add(lap, lapValue);
               }
            }

            return new ChartDataSeriesInfo<LapDetailInfo>[] {
               new ChartDataSeriesInfo<LapDetailInfo>(DataType, DataColor, lapData)
            };
         }

         protected override float GetLapValue(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps, LapDetailInfo lap)
         {
            Length speedLength = SpeedLength(activity != null ? activity.Category.SpeedUnits : Speed.Units.PerHour, activity, labelType);
            float lapValue = float.NaN;
            LapDetailInfo priorLap = lap.PriorLap;
            // The first lap has no prior lap and is plotted as 0, not skipped.
            if (priorLap != null)
            {
               // If either lap has zero time the value stays NaN and the lap is dropped. This only
               // happens when a prior lap exists.
               if (priorLap.LapElapsed.TotalSeconds > 0 && lap.LapElapsed.TotalSeconds > 0)
               {
                  double priorMetersPerSecond = priorLap.LapDistanceMeters / priorLap.LapElapsed.TotalSeconds;
                  if (priorMetersPerSecond < MIN_VALUE_THRESHOLD)
                  {
                     priorMetersPerSecond = 0;
                  }
                  double metersPerSecond = lap.LapDistanceMeters / lap.LapElapsed.TotalSeconds;
                  if (metersPerSecond < MIN_VALUE_THRESHOLD)
                  {
                     metersPerSecond = 0;
                  }
                  // Example with a 1 km reference in speed mode: a prior lap at 4 m/s and this one
                  // at 5 m/s give +3.6 km/h. In pace mode the same laps give −50 s/km.
                  lapValue = MetersPerSecondDifference(activity, speedLength, priorMetersPerSecond, metersPerSecond);
               }
            }
            else
            {
               lapValue = 0.0f;
            }
            return lapValue;
         }

         protected override string SpeedLabel
         {
            get
            {
               return CommonResources.Text.LabelSpeedChangeLast;
            }
         }

         protected override string PaceLabel
         {
            get
            {
               return CommonResources.Text.LabelPaceChangeLast;
            }
         }

         //
         // Fields
         //
         private static Guid id = new Guid("45278cda-6521-4b54-a567-7d7092e83ab4");
      }

      /// <summary>
      /// Difference between each lap's speed or pace and the average over the whole activity, taken
      /// from ActivityInfoCache.
      /// </summary>
      public class ZoneSpeedVsAverage : ZoneSpeedBase, IActivitySplitsChartDataProvider
      {
         //
         // Properties and Methods
         //

         public ZoneSpeedVsAverage(ChartDataSeriesType chartType)
            : base(ZoneSpeedVsAverage.id, chartType)
         {
            DataColor = Color.FromArgb(114,159,207);
         }

         public override ActivityCharts.ZoneBandTypes ZoneBandType
         {
            get
            {
               // Differences from the average can be negative, so absolute speed zone bands are
               // turned off.
               return ActivityCharts.ZoneBandTypes.None;
            }
         }

         public IList<ChartDataSeriesInfo<LapDetailInfo>> GetLapsData(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps)
         {
            // Add all information about the lap.
            IDictionary<LapDetailInfo, float> lapData = new Dictionary<LapDetailInfo, float>();
            Length speedLength = SpeedLength(activity != null ? activity.Category.SpeedUnits : Speed.Units.PerHour, activity, labelType);
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            foreach (LapDetailInfo lap in laps)
            {
               float lapValue = GetLapValue(labelType, activity, laps, lap);
               if (!float.IsNaN(lapValue))
               {
                  lapData.Add(lap, lapValue);
               }
            }

            return new ChartDataSeriesInfo<LapDetailInfo>[] {
               new ChartDataSeriesInfo<LapDetailInfo>(DataType, DataColor, lapData)
            };
         }

         /// <summary>
         /// The activity average is total distance over total time from the cached info, and is
         /// used as the "prior" speed in MetersPerSecondDifference. A positive result means faster
         /// than average in speed mode, but slower than average in pace mode, where the value is
         /// seconds per distance.
         /// </summary>
         protected override float GetLapValue(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps, LapDetailInfo lap)
         {
            Length speedLength = SpeedLength(activity != null ? activity.Category.SpeedUnits : Speed.Units.PerHour, activity, labelType);
            // Fetched again for every lap, so the cache is consulted once per plotted lap.
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            float lapValue = float.NaN;
            // An activity or lap with zero time gives NaN, and the lap is dropped.
            if (info.Time.TotalSeconds > 0 && lap.LapElapsed.TotalSeconds > 0)
            {
               double priorMetersPerSecond = info.DistanceMeters / info.Time.TotalSeconds;
               if (priorMetersPerSecond < MIN_VALUE_THRESHOLD)
               {
                  priorMetersPerSecond = 0;
               }
               double metersPerSecond = lap.LapDistanceMeters / lap.LapElapsed.TotalSeconds;
               if (metersPerSecond < MIN_VALUE_THRESHOLD)
               {
                  metersPerSecond = 0;
               }
               // Example: an activity average of 4 m/s and a lap at 5 m/s give +3.6 km/h with a 1
               // km reference, or −50 s/km in pace mode.
               lapValue = MetersPerSecondDifference(activity, speedLength, priorMetersPerSecond, metersPerSecond);
            }
            return lapValue;
         }

         protected override string SpeedLabel
         {
            get
            {
               return CommonResources.Text.LabelSpeedVsAverage;
            }
         }

         protected override string PaceLabel
         {
            get
            {
               return CommonResources.Text.LabelPaceVsAverage;
            }
         }

         //
         // Fields
         //
         private static Guid id = new Guid("a4c58244-b2e8-4f86-ac4b-3bcc029b2ea2");
      }

      /// <summary>
      /// Elevation change of each lap, converted from meters into the elevation units of the
      /// activity's category or of the system preferences.
      /// </summary>
      public class ZoneElevationChange : ActivitySplitsChartDataProviderBase, IActivitySplitsChartDataProvider
      {
         //
         // Properties and Methods
         //

         public ZoneElevationChange(ChartDataSeriesType chartType)
            : base(ZoneElevationChange.id, chartType)
         {
            DataColor = Color.FromArgb(143,89,2);
         }

         public override ActivityCharts.ZoneBandTypes ZoneBandType
         {
            get
            {
               return ActivityCharts.ZoneBandTypes.None;
            }
         }

         public override string GetName(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            return CommonResources.Text.LabelElevationChange;
         }

         public override string GetChartAxisLabel(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            // The unit in brackets comes from the same ActivityElevationUnits used for the values,
            // so the label and the numbers always agree.
            return GetName(labelType, activity) + " (" + Length.LabelPlural(ActivityElevationUnits(activity)) + ")";
         }

         public override void ConfigureValueAxis(IActivity activity, Axis axis)
         {
            base.ConfigureValueAxis(activity, axis);
            axis.SetCheckZeroLever(false);
         }

         public IList<ChartDataSeriesInfo<LapDetailInfo>> GetLapsData(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps)
         {
            // Add all information about the lap.
            IDictionary<LapDetailInfo, float> lapData = new Dictionary<LapDetailInfo, float>();
            foreach(LapDetailInfo lap in laps)
            {
               float lapValue = GetLapValue(labelType, activity, laps, lap);
               if (!float.IsNaN(lapValue))
               {
                  lapData.Add(lap, lapValue);
               }
            }
            return new ChartDataSeriesInfo<LapDetailInfo>[] {
               new ChartDataSeriesInfo<LapDetailInfo>(DataType, DataColor, lapData)
            };
         }

         protected override float GetLapValue(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps, LapDetailInfo lap)
         {
            // Conversion only produces NaN if the stored change is NaN, so normally every lap is
            // plotted.
            return (float)Length.Convert(lap.ElevationChangeMeters, Length.Units.Meter, ActivityElevationUnits(activity));
         }

         /// <summary>
         /// Starts with meters, replaced by the system preference when Application.Instance exists,
         /// and replaced again by the activity's category when an activity is given. This reads
         /// Application.Instance, not ActivitiesPlugin.Instance.Application as the other providers
         /// do.
         /// </summary>
         Length.Units ActivityElevationUnits(IActivity activity)
         {
            Length.Units units = Length.Units.Meter;
            if (Application.Instance != null)
            {
               units = Application.Instance.SystemPreferences.ElevationUnits;
            }

            if (activity != null)
            {
               units = activity.Category.ElevationUnits;
            }
            return units;
         }
         //
         // Fields
         //
         private static Guid id = new Guid("db42df0e-1842-4ea0-9071-4bbe8f864bff");
      }

      /// <summary>
      /// Average heart rate of each lap in beats per minute, passed through unchanged; laps whose
      /// average is NaN are dropped.
      /// </summary>
      public class ZoneAverageHeartRate : ActivitySplitsChartDataProviderBase, IActivitySplitsChartDataProvider
      {
         //
         // Properties and Methods
         //

         public ZoneAverageHeartRate(ChartDataSeriesType chartType)
            : base(ZoneAverageHeartRate.id, chartType)
         {
            DataColor = Color.FromArgb(204,0,0);
         }

         public override ActivityCharts.ZoneBandTypes ZoneBandType
         {
            get
            {
               // Requests heart rate zone bands behind the bars.
               return ActivityCharts.ZoneBandTypes.HeartRate;
            }
         }

         public override string GetName(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            return CommonResources.Text.LabelAvgHR;
         }

         public override string GetChartAxisLabel(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            return GetName(labelType, activity) + " (" + CommonResources.Text.LabelBPM + ")";
         }

         public override void ConfigureValueAxis(IActivity activity, Axis axis)
         {
            base.ConfigureValueAxis(activity, axis);
            axis.SetCheckZeroLever(false);
         }

         public IList<ChartDataSeriesInfo<LapDetailInfo>> GetLapsData(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps)
         {
            // Add all information about the lap.
            IDictionary<LapDetailInfo, float> lapData = new Dictionary<LapDetailInfo, float>();
            foreach (LapDetailInfo lap in laps)
            {
               float lapValue = GetLapValue(labelType, activity, laps, lap);
               if (!float.IsNaN(lapValue))
               {
                  lapData.Add(lap, lapValue);
               }
            }

            return new ChartDataSeriesInfo<LapDetailInfo>[] {
               new ChartDataSeriesInfo<LapDetailInfo>(DataType, DataColor, lapData)
            };
         }

         protected override float GetLapValue(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps, LapDetailInfo lap)
         {
            // No conversion; the value is whatever the lap reports.
            return lap.AverageHeartRatePerMinute;
         }

         //
         // Fields
         //
         private static Guid id = new Guid("369bda4d-10d0-4654-adef-363343c5bbba");
      }

      /// <summary>
      /// Average heart rate of each lap as a percentage of the athlete's maximum or reserve,
      /// whichever the analysis preferences select.
      /// </summary>
      public class ZoneAverageHeartRatePercent : ActivitySplitsChartDataProviderBase, IActivitySplitsChartDataProvider
      {
         //
         // Properties and Methods
         //

         public ZoneAverageHeartRatePercent(ChartDataSeriesType chartType)
            : base(ZoneAverageHeartRatePercent.id, chartType)
         {
            DataColor = Color.FromArgb(204,0,0);
         }

         public override ActivityCharts.ZoneBandTypes ZoneBandType
         {
            get
            {
               return ActivityCharts.ZoneBandTypes.HeartRatePercent;
            }
         }

         public override string GetName(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            // The wording follows the same preference that GetLapValue uses, so the label matches
            // the numbers; any type other than PercentReserve is labelled as percent of max.
            string percentageType = HeartRatePercentType == HeartRate.PercentTypes.PercentReserve ? 
               CommonResources.Text.LabelPercentOfReserve : CommonResources.Text.LabelPercentOfMax;
            return CommonResources.Text.LabelAvgHR + " (" + percentageType + ")";
         }

         public override void ConfigureValueAxis(IActivity activity, Axis axis)
         {
            base.ConfigureValueAxis(activity, axis);
            axis.SetCheckZeroLever(false);
         }

         public IList<ChartDataSeriesInfo<LapDetailInfo>> GetLapsData(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps)
         {
            // Add all information about the lap.
            IDictionary<LapDetailInfo, float> lapData = new Dictionary<LapDetailInfo, float>();
            foreach (LapDetailInfo lap in laps)
            {
               float lapValue = GetLapValue(labelType, activity, laps, lap);
               if (!float.IsNaN(lapValue))
               {
                  lapData.Add(lap, lapValue);
               }
            }

            return new ChartDataSeriesInfo<LapDetailInfo>[] {
               new ChartDataSeriesInfo<LapDetailInfo>(DataType, DataColor, lapData)
            };
         }

         protected override float GetLapValue(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps, LapDetailInfo lap)
         {
            // The athlete may be null when no application or logbook is loaded. The percentage
            // then depends on how HeartRate.ToPercent handles a null athlete, and a NaN result
            // drops the lap.
            return HeartRate.ToPercent(lap.AverageHeartRatePerMinute, LogbookAthlete, HeartRatePercentType);
         }

         /// <summary>
         /// Read on each access, so a change of preference shows on the next refresh; without an
         /// application it defaults to PercentMax.
         /// </summary>
         HeartRate.PercentTypes HeartRatePercentType
         {
            get
            {
               if (ActivitiesPlugin.Instance.Application != null)
               {
                  return ActivitiesPlugin.Instance.Application.SystemPreferences.AnalysisSettings.HeartRatePercentType;
               }
               return HeartRate.PercentTypes.PercentMax;
            }
         }

         /// <summary>
         /// Null when there is no application or no logbook.
         /// </summary>
         IAthlete LogbookAthlete
         {
            get
            {
               if (ActivitiesPlugin.Instance.Application != null && ActivitiesPlugin.Instance.Application.Logbook != null)
               {
                  return ActivitiesPlugin.Instance.Application.Logbook.Athlete;
               }
               return null;
            }
         }

         //
         // Fields
         //
         private static Guid id = new Guid("ce6aec40-e2e7-4c66-863d-4252089a116c");
      }

      /// <summary>
      /// Average cadence of each lap per minute, passed through unchanged; laps with a NaN average
      /// are dropped.
      /// </summary>
      public class ZoneAverageCadence : ActivitySplitsChartDataProviderBase, IActivitySplitsChartDataProvider
      {
         //
         // Properties and Methods
         //

         public ZoneAverageCadence(ChartDataSeriesType chartType)
            : base(ZoneAverageCadence.id, chartType)
         {
            DataColor = Color.FromArgb(78,154,6);
         }

         public override ActivityCharts.ZoneBandTypes ZoneBandType
         {
            get
            {
               // Requests cadence zone bands.
               return ActivityCharts.ZoneBandTypes.Cadence;
            }
         }

         public override string GetName(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            return CommonResources.Text.LabelAvgCadence;
         }

         public override string GetChartAxisLabel(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            return GetName(labelType, activity) + " (" + CommonResources.Text.LabelRPM + ")";
         }

         public override void ConfigureValueAxis(IActivity activity, Axis axis)
         {
            base.ConfigureValueAxis(activity, axis);
            axis.SetCheckZeroLever(false);
         }

         public IList<ChartDataSeriesInfo<LapDetailInfo>> GetLapsData(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps)
         {
            // Add all information about the lap.
            IDictionary<LapDetailInfo, float> lapData = new Dictionary<LapDetailInfo, float>();
            foreach (LapDetailInfo lap in laps)
            {
               float lapValue = GetLapValue(labelType, activity, laps, lap);
               if (!float.IsNaN(lapValue))
               {
                  lapData.Add(lap, lapValue);
               }
            }

            return new ChartDataSeriesInfo<LapDetailInfo>[] {
               new ChartDataSeriesInfo<LapDetailInfo>(DataType, DataColor, lapData)
            };
         }

         protected override float GetLapValue(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps, LapDetailInfo lap)
         {
            return lap.AverageCadencePerMinute;
         }

         //
         // Fields
         //
         private static Guid id = new Guid("8b8ce0cc-fe14-4446-a770-f07b14043ba3");
      }

      /// <summary>
      /// Average power of each lap in watts, passed through unchanged; laps with a NaN average are
      /// dropped.
      /// </summary>
      public class ZoneAveragePower : ActivitySplitsChartDataProviderBase, IActivitySplitsChartDataProvider
      {
         //
         // Properties and Methods
         //

         public ZoneAveragePower(ChartDataSeriesType chartType)
            : base(ZoneAveragePower.id, chartType)
         {
            DataColor = Color.FromArgb(92,53,102);
         }

         public override ActivityCharts.ZoneBandTypes ZoneBandType
         {
            get
            {
               // Requests power zone bands.
               return ActivityCharts.ZoneBandTypes.Power;
            }
         }

         public override string GetName(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            return CommonResources.Text.LabelAvgPower;
         }

         public override string GetChartAxisLabel(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            return GetName(labelType, activity) + " (" + CommonResources.Text.LabelWatts + ")";
         }

         public override void ConfigureValueAxis(IActivity activity, Axis axis)
         {
            base.ConfigureValueAxis(activity, axis);
            axis.SetCheckZeroLever(false);
         }

         public IList<ChartDataSeriesInfo<LapDetailInfo>> GetLapsData(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps)
         {
            // Add all information about the lap.
            IDictionary<LapDetailInfo, float> lapData = new Dictionary<LapDetailInfo, float>();
            foreach (LapDetailInfo lap in laps)
            {
               float lapValue = GetLapValue(labelType, activity, laps, lap);
               if (!float.IsNaN(lapValue))
               {
                  lapData.Add(lap, lapValue);
               }
            }

            return new ChartDataSeriesInfo<LapDetailInfo>[] {
               new ChartDataSeriesInfo<LapDetailInfo>(DataType, DataColor, lapData)
            };
         }

         protected override float GetLapValue(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps, LapDetailInfo lap)
         {
            return lap.AveragePowerWatts;
         }

         //
         // Fields
         //
         private static Guid id = new Guid("a6dfaf5a-b485-4e0d-83e5-d9dbe3c138e4");
      }

      /// <summary>
      /// Average strokes per pool length for each lap. It keeps the base ZoneBandType of None.
      /// </summary>
      public class ZoneSwimAverageStrokes : ActivitySplitsChartDataProviderBase, IActivitySplitsChartDataProvider
      {
         public ZoneSwimAverageStrokes(ChartDataSeriesType chartType)
            : base(ZoneSwimAverageStrokes.id, chartType)
         {
            DataColor = Color.FromArgb(92,53,102);
         }

         public override string GetName(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            // The menu name puts the swimming category name in front, while the axis label below
            // leaves it out.
            return DravoVanSoftware.SportTracks.Properties.Resources.Data_ActivityCategory_MyActivities_Swimming_Name + ": " + DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_SwimAverageStrokes;
         }

         public override string GetChartAxisLabel(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            return DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_SwimAverageStrokes;
         }

         public override void ConfigureValueAxis(IActivity activity, Axis axis)
         {
            base.ConfigureValueAxis(activity, axis);
            axis.SetCheckZeroLever(false);
         }

         public IList<ChartDataSeriesInfo<LapDetailInfo>> GetLapsData(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps)
         {
            // Add all information about the lap.
            IDictionary<LapDetailInfo, float> lapData = new Dictionary<LapDetailInfo, float>();
            foreach (LapDetailInfo lap in laps)
            {
               float lapValue = GetLapValue(labelType, activity, laps, lap);
               if (!float.IsNaN(lapValue))
               {
                  lapData.Add(lap, lapValue);
               }
            }

            return new ChartDataSeriesInfo<LapDetailInfo>[] {
               new ChartDataSeriesInfo<LapDetailInfo>(DataType, DataColor, lapData)
            };
         }

         protected override float GetLapValue(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps, LapDetailInfo lap)
         {
            // LapPoolLengths reports NaN when it has no average, for example for a lap with no
            // pool lengths. Passing NaN through makes GetLapsData leave the lap out.
            double averageStrokes = LapPoolLengths.AverageStrokesPerLength(lap.PoolLengths);
            if (Double.IsNaN(averageStrokes))
            {
               return float.NaN;
            }
            return (float)averageStrokes;
         }

         //
         // Fields
         //
         private static Guid id = new Guid("6b65825a-385a-4c18-b48d-80988f8d5c2e");
      }

      /// <summary>
      /// Average SWOLF over each lap's pool lengths, with the same NaN handling as the stroke
      /// provider.
      /// </summary>
      public class ZoneSwimSWOLF : ActivitySplitsChartDataProviderBase, IActivitySplitsChartDataProvider
      {
         public ZoneSwimSWOLF(ChartDataSeriesType chartType)
            : base(ZoneSwimSWOLF.id, chartType)
         {
            DataColor = Color.FromArgb(204,0,0);
         }

         public override string GetName(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            return DravoVanSoftware.SportTracks.Properties.Resources.Data_ActivityCategory_MyActivities_Swimming_Name + ": " + DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_SwimSWOLF;
         }

         public override string GetChartAxisLabel(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            return DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_SwimSWOLF;
         }

         public override void ConfigureValueAxis(IActivity activity, Axis axis)
         {
            base.ConfigureValueAxis(activity, axis);
            axis.SetCheckZeroLever(false);
         }

         public IList<ChartDataSeriesInfo<LapDetailInfo>> GetLapsData(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps)
         {
            // Add all information about the lap.
            IDictionary<LapDetailInfo, float> lapData = new Dictionary<LapDetailInfo, float>();
            foreach (LapDetailInfo lap in laps)
            {
               float lapValue = GetLapValue(labelType, activity, laps, lap);
               if (!float.IsNaN(lapValue))
               {
                  lapData.Add(lap, lapValue);
               }
            }

            return new ChartDataSeriesInfo<LapDetailInfo>[] {
               new ChartDataSeriesInfo<LapDetailInfo>(DataType, DataColor, lapData)
            };
         }

         protected override float GetLapValue(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps, LapDetailInfo lap)
         {
            // A NaN from LapPoolLengths is returned as float NaN, so the lap is left out of the
            // series.
            double averageSWOLF = LapPoolLengths.AverageSWOLF(lap.PoolLengths);
            if (Double.IsNaN(averageSWOLF))
            {
               return float.NaN;
            }
            return (float)averageSWOLF;
         }

         //
         // Fields
         //
         private static Guid id = new Guid("b7be013f-3f2e-4e25-9baf-f8df24892618");
      }

      /// <summary>
      /// Average swim efficiency over each lap's pool lengths; laps with no value are left out.
      /// </summary>
      public class ZoneSwimEfficiency : ActivitySplitsChartDataProviderBase, IActivitySplitsChartDataProvider
      {
         public ZoneSwimEfficiency(ChartDataSeriesType chartType)
            : base(ZoneSwimEfficiency.id, chartType)
         {
            DataColor = Color.FromArgb(16,144,160);
         }

         public override string GetName(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            return DravoVanSoftware.SportTracks.Properties.Resources.Data_ActivityCategory_MyActivities_Swimming_Name + ": " + DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_SwimEfficiency;
         }

         public override string GetChartAxisLabel(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            return DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_SwimEfficiency;
         }

         public override void ConfigureValueAxis(IActivity activity, Axis axis)
         {
            base.ConfigureValueAxis(activity, axis);
            axis.SetCheckZeroLever(false);
         }

         public IList<ChartDataSeriesInfo<LapDetailInfo>> GetLapsData(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps)
         {
            // Add all information about the lap.
            IDictionary<LapDetailInfo, float> lapData = new Dictionary<LapDetailInfo, float>();
            foreach (LapDetailInfo lap in laps)
            {
               float lapValue = GetLapValue(labelType, activity, laps, lap);
               if (!float.IsNaN(lapValue))
               {
                  lapData.Add(lap, lapValue);
               }
            }

            return new ChartDataSeriesInfo<LapDetailInfo>[] {
               new ChartDataSeriesInfo<LapDetailInfo>(DataType, DataColor, lapData)
            };
         }

         protected override float GetLapValue(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps, LapDetailInfo lap)
         {
            // NaN means LapPoolLengths had no value for this lap, and the lap is dropped.
            double averageEfficiency = LapPoolLengths.AverageEfficiency(lap.PoolLengths);
            if (Double.IsNaN(averageEfficiency))
            {
               return float.NaN;
            }
            return (float)averageEfficiency;
         }

         //
         // Fields
         //
         private static Guid id = new Guid("62b82347-4258-48f8-b080-8024df926ac7");
      }

      /// <summary>
      /// Stroke rate over each lap's pool lengths; laps with no value are left out.
      /// </summary>
      public class ZoneSwimStrokeRate : ActivitySplitsChartDataProviderBase, IActivitySplitsChartDataProvider
      {
         public ZoneSwimStrokeRate(ChartDataSeriesType chartType)
            : base(ZoneSwimStrokeRate.id, chartType)
         {
            DataColor = Color.FromArgb(234,120,24);
         }

         public override string GetName(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            return DravoVanSoftware.SportTracks.Properties.Resources.Data_ActivityCategory_MyActivities_Swimming_Name + ": " + DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_SwimStrokeRate;
         }

         public override string GetChartAxisLabel(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity)
         {
            return DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_SwimStrokeRate;
         }

         public override void ConfigureValueAxis(IActivity activity, Axis axis)
         {
            base.ConfigureValueAxis(activity, axis);
            axis.SetCheckZeroLever(false);
         }

         public IList<ChartDataSeriesInfo<LapDetailInfo>> GetLapsData(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps)
         {
            // Add all information about the lap.
            IDictionary<LapDetailInfo, float> lapData = new Dictionary<LapDetailInfo, float>();
            foreach (LapDetailInfo lap in laps)
            {
               float lapValue = GetLapValue(labelType, activity, laps, lap);
               if (!float.IsNaN(lapValue))
               {
                  lapData.Add(lap, lapValue);
               }
            }

            return new ChartDataSeriesInfo<LapDetailInfo>[] {
               new ChartDataSeriesInfo<LapDetailInfo>(DataType, DataColor, lapData)
            };
         }

         protected override float GetLapValue(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps, LapDetailInfo lap)
         {
            // The value comes from LapPoolLengths.StrokeRate, and a NaN result is passed on as
            // float NaN, so GetLapsData skips that lap.
            double averageStrokeRate = LapPoolLengths.StrokeRate(lap.PoolLengths);
            if (Double.IsNaN(averageStrokeRate))
            {
               return float.NaN;
            }
            return (float) averageStrokeRate;
         }

         //
         // Fields
         //
         private static Guid id = new Guid("63015298-d165-448f-9463-55e08425352d");
      }
   }
}
