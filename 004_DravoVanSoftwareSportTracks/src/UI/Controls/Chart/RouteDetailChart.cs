/*
 * RouteDetailChart plots per-point route data against distance along a route, with distance shown
 * in the user's preferred units. Setting Route subscribes to the route's property changes and
 * refreshes the chart. The AddDataSeries override asks the active provider for series keyed by
 * distance in meters, converts the keys to display units and adds one curve per non-empty series.
 * The distance selection is kept in meters: RefreshSelectedRanges pushes it to every curve, and
 * OnChartSelectData converts user selections back to meters and raises SelectedDistanceChanged. A
 * static registry holds a single provider, elevation by distance, which is also the default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Plugin.Routes;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
   class RouteDetailChart : ConfiguredChart<RouteDetailChart.IRouteDetailChartDataProvider>
   {
      public class SelectedDistanceChangedEventArgs : System.EventArgs
      {
         public float From;
         public float To;

         public SelectedDistanceChangedEventArgs(float from, float to)
         {
            From = from;
            To = to;
         }
      }

      public delegate void SelectedDistanceChangedHandler(object sender, SelectedDistanceChangedEventArgs e);

      /// <summary>
      /// The preferences handler is stored in a field so Dispose can detach it, and it is attached
      /// only when an application instance exists. Both selection events share one handler, so
      /// listeners hear about a selection while it is being made as well as when it is finished.
      /// </summary>
      public RouteDetailChart() 
      {
         GraphPane.XAxis.Type = AxisType.Linear;
         GraphPane.YAxis.Scale.FormatAuto = true;
         Type = DefaultChartType;

         // Attach system pref handler to make sure chart is refreshed when prefs
         // like distance units change
         if (RoutesPlugin.Instance.Application != null)
         {
            systemPreferencesChanged = delegate(object sender, PropertyChangedEventArgs e)
            {
               RefreshData(true);
            };
            RoutesPlugin.Instance.Application.SystemPreferences.PropertyChanged += systemPreferencesChanged;
         }

         SelectingData += OnChartSelectData;
         SelectData += OnChartSelectData;

      }

      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
      public IRoute Route
      {
         get { return route; }
         set { SetRoute(value); }
      }

      /// <summary>
      /// Both bounds are in meters, and NaN means that bound is unset. endUpdate starts true, so
      /// EndUpdate still runs if BeginUpdate throws; otherwise EndUpdate runs only when BeginUpdate
      /// says this call opened the update.
      /// </summary>
      public void SetSelectedDistanceMeters(float from, float to)
      {
         bool endUpdate = true;
         try
         {
            endUpdate = BeginUpdate();
            selectedFromMeters = from;
            selectedToMeters = to;
            RefreshSelectedRanges();
         }
         finally
         {
            if (endUpdate)
               EndUpdate();
         }
      }

      public event SelectedDistanceChangedHandler SelectedDistanceChanged;
      /// <summary>
      /// NaN in both fields means there is no selection.
      /// </summary>
      private float selectedFromMeters = float.NaN;
      private float selectedToMeters = float.NaN;
      /// <summary>
      /// True while RefreshSelectedRanges rewrites the curve selections, so OnChartSelectData
      /// ignores the events this causes instead of echoing them back as user changes.
      /// </summary>
      private bool refreshingRoute = false;

      protected Length.Units DistanceUnits
      {
         get { return RoutesPlugin.Instance.Application.SystemPreferences.DistanceUnits; }
      }

      /// <summary>
      /// Return the chart provider list for this chart
      /// </summary>
      public static IList<IRouteDetailChartDataProvider> AllChartProviders
      {
         // Returns a fresh copy on each call, so callers cannot change the static registry.
         get { return new List<IRouteDetailChartDataProvider>(standardCharts.Values); }
      }

      /// <summary>
      /// Creates Chart
      /// </summary>
      protected override bool AddDataSeries(ZedGraphControl chart, Axis yAxis, IRouteDetailChartDataProvider chartDataProvider)
      {
         // The preference is read once, so the axis title and every converted key use the same
         // unit.
         Length.Units distanceUnits = DistanceUnits;
         GraphPane.XAxis.Title.Text = CommonResources.Text.LabelDistance + " (" + Length.LabelPlural(distanceUnits) + ")";
         chartDataProvider.ConfigureValueAxis(yAxis);

         // The axes are configured before this check, so they keep their titles even when the
         // route has no GPS data.
         if (route == null || route.GPSRoute == null || route.GPSRoute.Count == 0)
            return false;
         bool dataAdded = false;
         IList<ChartDataSeriesInfo<double>> dataSeriesList = chartDataProvider.GetDataByDistanceMeters(route);
         foreach (ChartDataSeriesInfo<double> dataSeries in dataSeriesList)
         {
            if (dataSeries.Values.Count > 0)
            {
               PointPairList values = new PointPairList();
               float lastValue = float.NaN;
               float currentValue = float.NaN;
               foreach (KeyValuePair<double, float> kvp in dataSeries.Values)
               {
                  currentValue = kvp.Value;
                  // Points with a NaN value are dropped rather than plotted. For example, values
                  // {0: 10, 50: NaN, 100: 12} shown in kilometres become the points (0, 10) and
                  // (0.1, 12).
                  if (!float.IsNaN(currentValue))
                  {
                     lastValue = (float)Length.Convert(kvp.Key, Length.Units.Meter, distanceUnits);
                     values.Add(new PointPair(lastValue, currentValue));
                  }
               }
               // A curve is added only for a series with at least one real value. The method
               // returns true if any curve was added.
               if (values.Count > 0)
               {
                  dataAdded = true;
                  CurveItem curve = AddGraphCurveItem(yAxis, dataSeries.ChartType, values, dataSeries.Color);
                  // Lets the provider attach its own span label to this curve.
                  chartDataProvider.AddCalculateSpanHandler(curve);
               }
            }
         }
         return dataAdded;
      }

      protected override void RefreshSelectedRanges()
      {
         try
         {
            float from = selectedFromMeters;
            float to = selectedToMeters;
            // Set the flag here, because the Select event will get fired with need to 
            // skip the Select event notification
            refreshingRoute = true;
            // Convert
            if (!float.IsNaN(from))
               from = (float)Length.Convert(from, Length.Units.Meter, DistanceUnits);
            // The end is converted only when it is set. If it then equals the start, it becomes
            // NaN, so a zero-width range is passed with only its start.
            if (!float.IsNaN(to))
            {
               to = (float)Length.Convert(to, Length.Units.Meter, DistanceUnits);
               if (from == to)
                  to = float.NaN;
            }
            // Every curve gets the same range, and any earlier range is cleared first.
            foreach (CurveItem curve in GraphPane.CurveList)
            {
               curve.ClearSelectedRange();
               curve.AddSelectedRange(from, to, GraphPane);
            }
            Invalidate();
         }
         finally
         {
            // Runs in finally so the flag is reset even if converting or drawing throws.
            refreshingRoute = false;
         }
      }

      private void SetRoute(IRoute item)
      {
         // Assigning the same route does nothing, so no refresh happens.
         if (route == item)
            return;

         // The old route is unhooked so its later changes no longer refresh this chart.
         if (route != null)
            route.PropertyChanged -= OnSelectedItemPropertyChanged;

         route = item;

         if (route != null)
            route.PropertyChanged += OnSelectedItemPropertyChanged;

         // A route swap refreshes with true, while changes inside the current route refresh with
         // false.
         RefreshData(true);
      }

      private void OnSelectedItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
         // A null property name means all properties changed, so it is treated like a GPSRoute
         // change. Other property changes are ignored.
         if (e.PropertyName == null || e.PropertyName == "GPSRoute")
         {
            RefreshData(false);
         }
      }

      private void OnChartSelectData(object sender, ZedGraphControl.SelectDataEventArgs e)
      {
         if (refreshingRoute)
            return;
         float from = float.NaN;
         float to = float.NaN;
         // All range selections on the curve are merged into one span, from the smallest Min.X to
         // the largest Max.X, and NaN ends are skipped. For example, ranges [1, 2] and [4, 5] give
         // from 1 and to 5.
         if (e.Curve != null && e.Curve.Selection().RangeSelection != null && route != null)
         {
            foreach (RangeSelection selectRange in e.Curve.Selection().RangeSelection)
            {
               if (!float.IsNaN(selectRange.Min.X))
               {
                  if (float.IsNaN(from) || selectRange.Min.X < from)
                     from = selectRange.Min.X;
               }
               if (!float.IsNaN(selectRange.Max.X))
               {
                  if (float.IsNaN(to) || selectRange.Max.X > to)
                     to = selectRange.Max.X;
               }
            }
         }
         if (SelectedDistanceChanged != null)
         {
            // These locals shadow the fields of the same name, so the stored selection is not
            // updated here.
            float selectedFromMeters = float.NaN;
            float selectedToMeters = float.NaN;
            // If there is no start, both bounds stay NaN. If there is a start but no end, the end
            // equals the start: 1.5 km with no end becomes 1500 to 1500 meters.
            if (!float.IsNaN(from))
            {
               var distanceUnits = DistanceUnits;
               selectedFromMeters = (float)Length.Convert(from, distanceUnits, Length.Units.Meter);
               selectedToMeters = selectedFromMeters;
               if (!float.IsNaN(to))
               {
                  selectedToMeters = (float)Length.Convert(to, distanceUnits, Length.Units.Meter);
               }
            }
            SelectedDistanceChanged(this, new SelectedDistanceChangedEventArgs(selectedFromMeters, selectedToMeters));
         }
      }

      class ChartDataProviders
      {
         public static Length.Units ElevationUnits
         {
            get { return RoutesPlugin.Instance.Application.SystemPreferences.ElevationUnits; }
         }

         private class RouteDetailChartDataSeries : ChartDataSeriesInfo<double>
         {
            public RouteDetailChartDataSeries(Color color, IDictionary<double, float> values) :
               base(ChartDataSeriesType.Fill, color, values)
            { }
         }

         /// <summary>
         /// Supplies a Guid-based Id, an empty menu group and a span handler that does nothing, for
         /// providers to build on.
         /// </summary>
         public class RouteDetailChartDataProviderBase
         {
            private Guid id;

            public RouteDetailChartDataProviderBase(Guid id)
            {
               this.id = id;
            }

            public virtual string Id
            {
               get { return this.id.ToString(); }
            }

            public virtual string MenuGroup
            {
               get { return ""; }
            }

            public virtual void AddCalculateSpanHandler(CurveItem curveItem)
            {
            }
         }

         public class ElevationByDistance : RouteDetailChartDataProviderBase, IRouteDetailChartDataProvider
         {
            public ElevationByDistance() : base(id) { }

            public string Name
            {
               get { return CommonResources.Text.LabelElevation; }
            }

            public string ChartAxisLabel
            {
               get { return CommonResources.Text.LabelElevation + " (" + Length.LabelPlural(ElevationUnits) + ")"; }
            }

            public virtual void ConfigureValueAxis(Axis axis)
            {
               axis.Type = AxisType.Linear;
               axis.Title.Text = ChartAxisLabel;
            }

            public override void AddCalculateSpanHandler(CurveItem curveItem)
            {
               // The span label shows the value change across the selection, formatted by the
               // value axis scale. Only positive changes get an explicit "+".
               curveItem.Selection().CalculateSpanLabel += delegate(GraphPane pane, CurveItem curve)
               {
                  double change = curve.Selection().RangeSelection.Change(pane);
                  return (change > 0 ? "+" : "") + curve.ValueAxis(pane).Scale.MakeLabel(pane, 0, change, 1);
               };
            }

            /// <summary>
            /// Builds a single series of elevation keyed by cumulative distance in meters from the
            /// first GPS point.
            /// </summary>
            public IList<ChartDataSeriesInfo<double>> GetDataByDistanceMeters(IRoute item)
            {
               Dictionary<double, float> detailChartDataValues = new Dictionary<double, float>();

               IGPSPoint lastPoint = null;
               double totalDistance = 0;
               if (item.GPSRoute != null)
               {
                  Length.Units units = ElevationUnits;
                  foreach (ITimeValueEntry<IGPSPoint> pair in item.GPSRoute)
                  {
                     // Distance is added before recording the point, so each key is the distance
                     // travelled up to that point.
                     if (lastPoint != null)
                        totalDistance += lastPoint.DistanceMetersToPoint(pair.Value);
                     // A point without elevation is skipped but still adds its distance to the
                     // total. When two points share a distance, such as consecutive identical
                     // positions, only the first elevation is kept, which also avoids a
                     // duplicate-key exception from Add.
                     if (!float.IsNaN(pair.Value.ElevationMeters) && !detailChartDataValues.ContainsKey(totalDistance))
                        detailChartDataValues.Add(totalDistance, (float)Length.Convert(pair.Value.ElevationMeters, Length.Units.Meter, units));
                     lastPoint = pair.Value;
                  }
               }
               // A single Fill series in a fixed colour.
               return new ChartDataSeriesInfo<double>[] { new RouteDetailChartDataSeries(System.Drawing.Color.FromArgb(143, 89, 2), detailChartDataValues) };
            }

            /// <summary>
            /// A fixed Guid gives this provider the same Id in every session.
            /// </summary>
            private static Guid id = new Guid("65dcc4da-95e3-490f-b2a2-1ba0c2afa7f8");
         }
      }

      public interface IRouteDetailChartDataProvider : IChartDataProvider
      {
         void ConfigureValueAxis(Axis axis);
         void AddCalculateSpanHandler(CurveItem curveItem);
         IList<ChartDataSeriesInfo<double>> GetDataByDistanceMeters(IRoute item);
      }

      public static IRouteDetailChartDataProvider DefaultChartType
      {
         get { return defaultChart; }
      }

      /// <summary>
      /// Registers the elevation provider under its key and makes the same instance the default
      /// chart type.
      /// </summary>
      static RouteDetailChart()
      {
         // Chart types
         standardCharts = new Dictionary<string, IRouteDetailChartDataProvider>();
         ChartDataProviders.ElevationByDistance c1 = new ChartDataProviders.ElevationByDistance();
         standardCharts.Add("ElevationByDistance", c1);

         // Default
         defaultChart = c1;
      }

      private static IRouteDetailChartDataProvider defaultChart;
      private static IDictionary<string, IRouteDetailChartDataProvider> standardCharts;

      private IRoute route = null;
      private PropertyChangedEventHandler systemPreferencesChanged = null;

      protected override void Dispose(bool disposing)
      {
         // The handler is detached only if it was attached and the application still exists.
         // Clearing the field makes a repeated Dispose skip the detach.
         if (disposing && systemPreferencesChanged != null && RoutesPlugin.Instance.Application != null)
         {
            RoutesPlugin.Instance.Application.SystemPreferences.PropertyChanged -= systemPreferencesChanged;
            systemPreferencesChanged = null;
         }
         base.Dispose(disposing);
      }
   }
}
