/*
 * Builds the text shown for items on a route map: a caption and detail lines for a whole activity
 * or route, for a single picked point, and for a lap marker, plus a one-line summary for selected
 * distance ranges. The public methods check whether the underlying item is an activity or a route
 * and pass it to a matching private overload. For activities, those overloads look up cached
 * activity info, read values from its tracks at a time moved out of any pause, and format them in
 * the category's units. Which details appear, and in what order, comes from the user's route
 * settings lists, read from the application singleton on each call. Most helpers return an empty
 * string when data is missing, so a detail can show as a blank line instead of being left out.
 */
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Algorithm;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Util;
using System;
using System.Collections.Generic;
using System.Text;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl
{
  /// <summary>
  /// Holds no state: every member is static and reads its settings and cached activity data at call
  /// time, so callers need not call its methods in any particular order.
  /// </summary>
  class InfoLinesProvider
  {
    #region Public methods

    /// <summary>
    /// Builds the marker text for a whole activity or route; any other item type leaves all three
    /// outputs empty.
    /// </summary>
    public static void GetInfoForSingleMapMarker(IRouteControlItem item, out string caption, out string[] lines, out string imageUrl)
    {
      // Out parameters must be assigned on every path, so they get empty defaults before the type
      // checks that may overwrite them.
      caption = "";
      lines = new string[0];
      imageUrl = "";

      if (item.Item is IActivity)
      {
        GetInfoForSingleMapMarker((IActivity)item.Item, out caption, out lines, out imageUrl);
      }
      else if (item.Item is IRoute)
      {
        GetInfoForSingleMapMarker((IRoute)item.Item, out caption, out lines, out imageUrl);
      }
    }

    /// <summary>
    /// Builds tooltip text for one selected point, choosing the overload by the type of the point's
    /// underlying item; other item types give empty outputs.
    /// </summary>
    public static void GetInfoForPoint(PointSelectionInfo point, out string caption, out string[] lines, out string imageUrl)
    {
      caption = "";
      lines = new string[0];
      imageUrl = "";

      if (point.Item.Item is IActivity)
      {
        GetInfoForPoint(point, (IActivity)point.Item.Item, out caption, out lines, out imageUrl);
      }
      else if (point.Item.Item is IRoute)
      {
        GetInfoForPoint(point, (IRoute)point.Item.Item, out caption, out lines, out imageUrl);
      }
    }

    /// <summary>
    /// Produces one line per entry in the lap marker preference list, in that list's order; unknown
    /// keys add nothing and repeated keys add repeated lines. Caption and image URL are always
    /// empty for laps.
    /// </summary>
    public static void GetInfoForLap(IActivity activity, LapDetailInfo lapDetailInfo, out string caption, out string[] lines, out string imageUrl)
    {
      caption = "";
      imageUrl = "";

      List<string> newLines = new List<string>();
      foreach (string lapMarkerDetail in Application.Instance.SystemPreferences.RouteSettings.LapMarkerDetails)
      {
        switch (lapMarkerDetail)
        {
          case "LapNumber":
            newLines.Add(String.Format(Properties.Resources.UI_Controls_RoutePanel_LapDetailText_LapNum_Text, lapDetailInfo.LapNumber));
            break;
          case "EndTime":
            // Lap end times are shown as the activity's local clock time, not as elapsed time.
            newLines.Add(TimeAtText(activity, lapDetailInfo.EndTime));
            break;
          case "TotalDistance":
            // Total distance uses the lap's end distance from the activity start, while pace below
            // uses only this lap's own distance and duration.
            newLines.Add(DistanceText(activity.Category.DistanceUnits, lapDetailInfo.EndDistanceMeters));
            break;
          case "TimeElapsed":
            newLines.Add(Time.ToString(lapDetailInfo.EndElapsed));
            break;
          case "ElevationChange":
            newLines.Add(ElevationChangeText(activity.Category.ElevationUnits, lapDetailInfo.ElevationChangeMeters));
            break;
          case "PaceOrSpeed":
            // Pace or speed is derived from this lap's distance over this lap's elapsed time, in
            // the category's pace or speed units.
            newLines.Add(PaceOrSpeedText(activity.Category, lapDetailInfo.LapDistanceMeters, lapDetailInfo.LapElapsed));
            break;
          case "AverageHeartRate":
            newLines.Add(HeartRateText(lapDetailInfo.AverageHeartRatePerMinute));
            break;
          case "AverageCadence":
            newLines.Add(CadenceText(lapDetailInfo.AverageCadencePerMinute));
            break;
          case "AveragePower":
            newLines.Add(PowerText(lapDetailInfo.AveragePowerWatts));
            break;
          case "Notes":
            newLines.Add(lapDetailInfo.Notes);
            break;
          default:
            break;
        }
      }

      lines = newLines.ToArray();
    }

      /// <summary>
      /// Wraps the single range in a one-item selection so it is summarized by exactly the same
      /// code as a multi-item selection.
      /// </summary>
      public static string GetHelpTextForSelectedRange(IRouteControlItem item, IValueRange<double> distanceMeters)
      {
          IValueRangeSeries<double> valueRangeSeries = new ValueRangeSeries<double>();
          valueRangeSeries.Add(distanceMeters);
          IRouteControlSelection routeControlSelection = new RouteControlSelection(item, valueRangeSeries);
          return GetHelpTextForSelectedItems(new IRouteControlSelection[] { routeControlSelection });
      }

    /// <summary>
    /// Sums distance, moving time and elevation change over every selected range of every item,
    /// then formats them as one comma-separated line in preference order. Heart rate, cadence and
    /// power are time-weighted averages: each range's average is multiplied by its moving seconds
    /// and the sum is divided by total time. For example, 600 s at 140 bpm and 1200 s at 170 bpm
    /// give (84000 + 204000) / 1800 = 160 bpm. Returns an empty string when there are no ranges.
    /// </summary>
    public static string GetHelpTextForSelectedItems(IList<IRouteControlSelection> items)
    {
      // Gives, for each selection, the list of distance ranges in meters to summarize.
      IDictionary<IRouteControlSelection, IList<IValueRange<double>>> sections = RouteSelectionSegment.GetSelectionDistances(items, true);
      DravoVanSoftware.Common.Visuals.Fitness.ISystemPreferences preferences = Application.Instance.SystemPreferences;

      // Used only as a set, so repeated preference keys don't break the lookups below; the display
      // loop further down still walks the original list.
      IDictionary<string, string> markerDetails = new Dictionary<string, string>();
      foreach (string markerDetailsItem in preferences.RouteSettings.MarkerDetails)
      {
        if (!markerDetails.ContainsKey(markerDetailsItem))
          markerDetails.Add(markerDetailsItem, markerDetailsItem);
      }

      bool showDistanceMeters = markerDetails.ContainsKey("Distance");
      bool showElevation = markerDetails.ContainsKey("Elevation");
      bool showSpeedOrPace = markerDetails.ContainsKey("PaceOrSpeed");
      bool showHeartRate = markerDetails.ContainsKey("HeartRate");
      bool showCadence = markerDetails.ContainsKey("Cadence");
      bool showPower = markerDetails.ContainsKey("Power");
      // The first activity found supplies the category whose units format the summary; with no
      // activity, system preference units are used instead.
      IActivity activity0 = null;
      // Counts ranges, not track points. A range still counts even when it adds no data, so the
      // summary is then printed with zero totals rather than returned as empty.
      int pointCountTotal = 0;
      double distanceMetersTotal = 0.0;
      TimeSpan timeTotal = TimeSpan.Zero;
      // NaN marks "no data yet", so a metric with no contributing track is left out of the summary
      // instead of being shown as zero.
      double elevationMetersTotal = double.NaN;
      double heartRateTotal = double.NaN;
      double cadenceTotal = double.NaN;
      double powerTotal = double.NaN;
      foreach (var section in sections)
      {
        IRouteControlSelection selection = section.Key;
        IList<IValueRange<double>> selectedRanges = section.Value;

        IGPSRouteItem routeItem = selection.Item.Item;
        IActivity activity = routeItem as IActivity;
        // Only activities have cached info; routes fall through to the simpler raw-distance branch
        // below.
        ActivityInfo info = (activity != null) ? ActivityInfoCache.Instance.GetInfo(activity) : null;
        IGPSRoute route = (routeItem != null) ? routeItem.GPSRoute : null;
        if (activity0 == null) activity0 = activity;

        IDistanceDataTrack distanceMetersTrack = (route != null) ? route.GetDistanceMetersTrack() : null;
        pointCountTotal += selectedRanges.Count;
        foreach (IValueRange<double> selectedRange in selectedRanges)
        {
          // A range on an item without a route or with an empty distance track adds nothing to any
          // total.
          if ((route != null) && (distanceMetersTrack != null) && (distanceMetersTrack.Count > 0))
          {
            // Timing.
            DateTime startTime = distanceMetersTrack.GetTimeAtDistanceMeters(selectedRange.Lower);
            // Converts the range's distance bounds to timestamps, so every metric below is
            // computed over the same time window.
            DateTime endTime = distanceMetersTrack.GetTimeAtDistanceMeters(selectedRange.Upper);
            if (info != null)
            {
              // Moves a boundary that falls inside a pause to the pause's start, so the tracks are
              // read at a point where the athlete was still moving.
              startTime = MovingTime(info, startTime);
              endTime = MovingTime(info, endTime);
            }

            if (info != null)
            {
              // Distance calculation.
              if (showDistanceMeters || showSpeedOrPace)
              {
                // Uses the activity's moving distance track rather than the raw range width used
                // for routes further down.
                INumericTimeDataSeries movingDistanceMetersTrack = info.MovingDistanceMetersTrack;
                ITimeValueEntry<float> distanceAtStart = movingDistanceMetersTrack.GetInterpolatedValue(startTime);
                ITimeValueEntry<float> distanceAtEnd = movingDistanceMetersTrack.GetInterpolatedValue(endTime);
                if ((distanceAtStart != null) && (distanceAtEnd != null))
                  distanceMetersTotal += (distanceAtEnd.Value - distanceAtStart.Value);
              }

              // Time calculation.
              TimeSpan timeTrackSpan = DateTimeRangeSeries.TimeNotPaused(startTime, endTime, info.NonMovingTimes);
              // Moving seconds in the window, with non-moving periods removed; it is also the
              // weight for the averages below.
              timeTotal += timeTrackSpan;

              // Elevation calculation.
              if (showElevation)
              {
                if ((info.SmoothedElevationTrack != null) && (info.SmoothedElevationTrack.Count > 0))
                {
                  ITimeValueEntry<float> elevationAtStart = info.SmoothedElevationTrack.GetInterpolatedValue(startTime);
                  ITimeValueEntry<float> elevationAtEnd = info.SmoothedElevationTrack.GetInterpolatedValue(endTime);
                  if ((elevationAtStart != null) && (elevationAtEnd != null))
                  {
                    // Net change, not climb: going from 100 m to 80 m adds −20, and climbs and
                    // descents in one range cancel.
                    if (double.IsNaN(elevationMetersTotal)) elevationMetersTotal = 0;
                    elevationMetersTotal += (elevationAtEnd.Value - elevationAtStart.Value);
                  }
                }
              }

              // Heart rate.
              if (showHeartRate)
              {
                if ((info.SmoothedHeartRateTrack != null) && (info.SmoothedHeartRateTrack.Count > 0))
                {
                  // Averages over the window with non-moving times excluded, then weights by the
                  // moving seconds so longer ranges count more.
                  float heartRate = Average(info, info.SmoothedHeartRateTrack, startTime, endTime);
                  if (double.IsNaN(heartRateTotal)) heartRateTotal = 0;
                  heartRateTotal += (heartRate * timeTrackSpan.TotalSeconds);
                }
              }

              // Cadence.
              if (showCadence)
              {
                if ((info.SmoothedCadenceTrack != null) && (info.SmoothedCadenceTrack.Count > 0))
                {
                  float cadence = Average(info, info.SmoothedCadenceTrack, startTime, endTime);
                  if (double.IsNaN(cadenceTotal)) cadenceTotal = 0;
                  cadenceTotal += (cadence * timeTrackSpan.TotalSeconds);
                }
              }

              // Power.
              if (showPower)
              {
                if ((info.SmoothedPowerTrack != null) && (info.SmoothedPowerTrack.Count > 0))
                {
                  float power = Average(info, info.SmoothedPowerTrack, startTime, endTime);
                  if (double.IsNaN(powerTotal)) powerTotal = 0;
                  powerTotal += (power * timeTrackSpan.TotalSeconds);
                }
              }
            }
            else
            {
              // Without activity info, distance is the plain width of the range in meters, and
              // time is added only when both ends resolved to real timestamps, since
              // DateTime.MinValue marks an unknown time.
              distanceMetersTotal += (selectedRange.Upper - selectedRange.Lower);
              if ((startTime != DateTime.MinValue) && (endTime != DateTime.MinValue))
              {
                timeTotal += (endTime - startTime);
              }
            }
          }
        }
      }

      // Summarize the results.
      if (pointCountTotal == 0)
        return "";

      // Null when no activity was seen; every branch that reads it first checks activity0, so it
      // is only read when present.
      IActivityCategory category = (activity0 != null) ? activity0.Category : null;
      StringBuilder sb = new StringBuilder();
      // Output order follows the preference list. Keys without a case here, such as Time or
      // Location, add nothing to the summary.
      foreach (string markerDetailsItem in preferences.RouteSettings.MarkerDetails)
      {
        switch (markerDetailsItem)
        {
          case "Distance":
            {
              // Distance is always printed, even when the total is zero.
              Length.Units units = (activity0 != null) ? category.DistanceUnits : preferences.DistanceUnits;
              string format2 = "N" + Length.DefaultDecimalPrecision(units).ToString() + "u";
              AppendText(sb, Length.ToString(Length.Convert(distanceMetersTotal, Length.Units.Meter, units), units, format2));
            }
            break;
          case "TimeElapsed":
            // Under one second of time, both elapsed time and pace are left out, which avoids
            // dividing distance by a near-zero duration.
            if (timeTotal.TotalSeconds >= 1.0)
            {
              AppendText(sb, Time.ToString(timeTotal));
            }
            break;
          case "Elevation":
            if (!double.IsNaN(elevationMetersTotal))
            {
              Length.Units units = (activity0 != null) ? category.ElevationUnits : preferences.ElevationUnits;
              string format = "N" + Length.DefaultDecimalPrecision(units).ToString() + "u";
              string value = Length.ToString(Length.Convert(elevationMetersTotal, Length.Units.Meter, units), units, format);
              // A plus sign is added only for a rise; zero gets no sign.
              if (elevationMetersTotal > 0)
                value = "+" + value;
              AppendText(sb, value);
            }
            break;
          case "PaceOrSpeed":
            if (timeTotal.TotalSeconds >= 1.0)
            {
              // With no activity, the summary shows speed per one system distance unit.
              Speed.Units units = (activity0 != null) ? category.SpeedUnits : Speed.Units.Speed;
              Length distance = new Length(1, preferences.DistanceUnits);
              if (category != null)
                distance = (units == Speed.Units.Pace) ? category.PaceDistance : category.SpeedDistance;
              AppendText(sb, TextUtils.ToSpeedText(distanceMetersTotal, timeTotal, units, distance) + " " + Speed.Label(units, distance, false));
            }
            break;
          case "HeartRate":
            if ((!double.IsNaN(heartRateTotal)) && (timeTotal.TotalSeconds > 0))
            {
              // Divides the time-weighted sum by total time to get the average over all ranges.
              AppendText(sb, HeartRateText((float)(heartRateTotal / timeTotal.TotalSeconds)));
            }
            break;
          case "Cadence":
            if ((!double.IsNaN(cadenceTotal)) && (timeTotal.TotalSeconds > 0))
            {
              AppendText(sb, CadenceText((float)(cadenceTotal / timeTotal.TotalSeconds)));
            }
            break;
          case "Power":
            if ((!double.IsNaN(powerTotal)) && (timeTotal.TotalSeconds > 0))
            {
              AppendText(sb, PowerText((float)(powerTotal / timeTotal.TotalSeconds)));
            }
            break;
        }
      }
      return sb.ToString();
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Adds a ", " separator only once there is already text, so the result never starts with a
    /// comma.
    /// </summary>
    private static void AppendText(StringBuilder stringBuilder, string text)
    {
      if (stringBuilder.Length > 0)
        stringBuilder.Append(", ");
      stringBuilder.Append(text);
    }

    /// <summary>
    /// Appends a "from &gt; to" pair using the same separator rule as AppendText.
    /// </summary>
    private static void AppendTextRange(StringBuilder stringBuilder, string textFrom, string textTo)
    {
      if (stringBuilder.Length > 0)
        stringBuilder.Append(", ");
      stringBuilder.Append(textFrom);
      stringBuilder.Append(" > ");
      stringBuilder.Append(textTo);
    }

    /// <summary>
    /// Passes the activity's non-moving times and NaN to the series helper and keeps only its
    /// average, dropping the min, max, first and last values.
    /// </summary>
    private static float Average(ActivityInfo info, INumericTimeDataSeries dataSeries, DateTime startTime, DateTime endTime)
    {
      float min;
      float max;
      float first;
      float last;
      float avg;
      DravoVanSoftware.Common.Data.Algorithm.NumericTimeDataSeries.MinMaxAvgRange(dataSeries, startTime, endTime, info.NonMovingTimes, float.NaN, out min, out max, out first, out last, out avg);
      return avg;
    }

    private static void GetInfoForSingleMapMarker(IActivity activity, out string caption, out string[] lines, out string imageUrl)
    {
      // The caption always shows the local date; the clock time is added only when the activity
      // has a start time.
      DateTime activityTime = SportTracks.Data.Activity.LocalTime(activity, activity.StartTime);
      caption = activityTime.ToShortDateString();
      if (activity.HasStartTime)
      {
        caption += " - " + activityTime.ToShortTimeString();
      }

      string groupText = SportTracks.Data.ActivityCategory.CategoryPath(activity.Category);
      // The second line is "distance / duration", with distance in the category's units and
      // written with the full unit format "U".
      string extraText = DistanceText(activity.Category, ActivityInfoCache.Instance.GetInfo(activity).DistanceMeters, true) + " / " + Time.ToString(ActivityInfoCache.Instance.GetInfo(activity).Time);

      lines = new string[] { groupText, extraText };
      imageUrl = "";
    }

    /// <summary>
    /// Uses the route's name as caption, its category and total distance in system units as lines,
    /// and its photo URL when there is a photo. With no GPS route, the distance line is empty.
    /// </summary>
    private static void GetInfoForSingleMapMarker(IRoute route, out string caption, out string[] lines, out string imageUrl)
    {
      caption = route.Name;

      string extraText = "";
      if (route.GPSRoute != null)
      {
        Length.Units distanceUnits = Application.Instance.SystemPreferences.DistanceUnits;
        extraText = Length.ToString(Length.Convert(route.GPSRoute.TotalDistanceMeters, Length.Units.Meter, distanceUnits), distanceUnits, "U");
      }

      lines = new string[] { route.Category, extraText };
      imageUrl = (route.Photo != null) ? route.Photo.Url : "";
    }

    /// <summary>
    /// Adds one line per preference key. A value that can't be looked up adds an empty string, so
    /// the line is still there but blank.
    /// </summary>
    private static void GetInfoForPoint(PointSelectionInfo point, IActivity activity, out string caption, out string[] lines, out string imageUrl)
    {
      caption = "";
      imageUrl = "";

      List<string> newLines = new List<string>();
      foreach (string markerDetailsItem in Application.Instance.SystemPreferences.RouteSettings.MarkerDetails)
      {
        switch (markerDetailsItem)
        {
          case "Distance":
            newLines.Add(DistanceText(activity, point.Time));
            break;
          case "TimeElapsed":
            newLines.Add(TimeElapsedText(activity, point.Time));
            break;
          case "Elevation":
            newLines.Add(ElevationText(activity, point.Time));
            break;
          case "Time":
            newLines.Add(TimeAtText(activity, point.Time));
            break;
          case "Location":
            newLines.Add(LocationText(activity, point.Location));
            break;
          case "PaceOrSpeed":
            newLines.Add(PaceOrSpeedText(activity, point.Time));
            break;
          case "HeartRate":
            newLines.Add(HeartRateText(activity, point.Time));
            break;
          case "Cadence":
            newLines.Add(CadenceText(activity, point.Time));
            break;
          case "Power":
            newLines.Add(PowerText(activity, point.Time));
            break;
          default:
            break;
        }
      }

      lines = newLines.ToArray();
    }

    /// <summary>
    /// The distance line is always present. Elapsed time from the route's start is added only when
    /// the route has points and the point comes after its start time.
    /// </summary>
    private static void GetInfoForPoint(PointSelectionInfo point, IRoute route, out string caption, out string[] lines, out string imageUrl)
    {
      caption = "";
      imageUrl = "";

      List<string> newLines = new List<string>();

      Length.Units distanceUnits = Application.Instance.SystemPreferences.DistanceUnits;
      newLines.Add(Length.ToString(Length.Convert(point.DistanceMeters, Length.Units.Meter, distanceUnits), distanceUnits, "u"));
      if ((route.GPSRoute != null) && (route.GPSRoute.Count > 0))
      {
        TimeSpan tim = point.Time - route.GPSRoute.StartTime;
        if (tim.TotalSeconds > 0)
          newLines.Add(Time.ToString(tim));
      }

      lines = newLines.ToArray();
    }

    /// <summary>
    /// Reads the moving distance at the point's time after moving that time out of any pause;
    /// returns empty when there is no track, no time, or a NaN value.
    /// </summary>
    private static string DistanceText(IActivity activity, DateTime time)
    {
      INumericTimeDataSeries movingDistanceMetersTrack = MovingTrack(activity);
      if ((movingDistanceMetersTrack != null) && (time != DateTime.MinValue))
      {
        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
        ITimeValueEntry<float> timeValueDistance = movingDistanceMetersTrack.GetInterpolatedValue(MovingTime(info, time));
        if ((timeValueDistance != null) && !float.IsNaN(timeValueDistance.Value))
          return DistanceText(activity.Category.DistanceUnits, timeValueDistance.Value);
      }
      return "";
    }

    /// <summary>
    /// When precision is not zero the value is rounded before formatting. For example, with
    /// precision 2, 1234.5 m is 1.2345 km, which rounds to 1.23.
    /// </summary>
    private static string DistanceText(Length.Units distanceUnits, double distanceMeters)
    {
      if (!double.IsNaN(distanceMeters))
      {
        int precision = Length.DefaultDecimalPrecision(distanceUnits);
        string format = "N" + precision.ToString() + "u";
        double distance = Length.Convert(distanceMeters, Length.Units.Meter, distanceUnits);
        if (precision != 0)
          distance = Math.Round(distance, precision);
        return Length.ToString(distance, distanceUnits, format);
      }
      return "";
    }

    /// <summary>
    /// Elapsed time counts from the start of the moving distance track to the given time with
    /// non-moving periods subtracted, so pauses don't add to it.
    /// </summary>
    private static string TimeElapsedText(IActivity activity, DateTime time)
    {
      INumericTimeDataSeries movingDistanceMeterstrack = MovingTrack(activity);
      if ((movingDistanceMeterstrack != null) && (time != DateTime.MinValue))
      {
        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
        TimeSpan activitySpan = DateTimeRangeSeries.TimeNotPaused(movingDistanceMeterstrack.StartTime, time, info.NonMovingTimes);
        return Time.ToString(activitySpan);
      }
      return "";
    }

    /// <summary>
    /// Elevation is read from the smoothed track at the pause-adjusted time and shown in whole
    /// units with the full unit label ("N0U").
    /// </summary>
    private static string ElevationText(IActivity activity, DateTime time)
    {
      if ((activity != null) && (activity.GPSRoute != null) && (activity.GPSRoute.Count > 0) && (time != DateTime.MinValue))
      {
        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);

        INumericTimeDataSeries actualTrackElevationMeters = info.SmoothedElevationTrack;
        if ((actualTrackElevationMeters != null) && (actualTrackElevationMeters.Count > 0))
        {
          ITimeValueEntry<float> timeValueElevation = actualTrackElevationMeters.GetInterpolatedValue(MovingTime(info, time));
          if ((timeValueElevation != null) && !float.IsNaN(timeValueElevation.Value))
          {
            Length.Units elevationUnits = activity.Category.ElevationUnits;
            return Length.ToString(Length.Convert(timeValueElevation.Value, Length.Units.Meter, elevationUnits), elevationUnits, "N0U");
          }
        }
      }
      return "";
    }

    /// <summary>
    /// Converts to the given units, shows whole units, and adds "+" only for a rise; NaN gives an
    /// empty string.
    /// </summary>
    private static string ElevationChangeText(Length.Units elevationUnits, float elevationChangeMeters)
    {
      if (float.IsNaN(elevationChangeMeters))
      {
        return "";
      }

      double elevationChange = Length.Convert(elevationChangeMeters, Length.Units.Meter, elevationUnits);
      if (elevationChange > 0)
      {
        return "+" + Length.ToString(elevationChange, elevationUnits, "N0u");
      }
      else
      {
        return Length.ToString(elevationChange, elevationUnits, "N0u");
      }
    }

    /// <summary>
    /// DateTime.MinValue means no time was resolved, so nothing is shown.
    /// </summary>
    private static string TimeAtText(IActivity activity, DateTime time)
    {
      if (time != DateTime.MinValue)
      {
        return SportTracks.Data.Activity.LocalTime(activity, time).ToLongTimeString();
      }
      return "";
    }

    private static string LocationText(IActivity activity, IGPSPoint gpsPoint)
    {
      if (gpsPoint != null)
      {
        return SportTracks.Util.TextUtils.ToString(gpsPoint, Application.Instance.SystemPreferences.GPSLocationUnits);
      }
      return "";
    }

    private static string PaceOrSpeedText(IActivity activity, DateTime time)
    {
      // Speed.
      if ((activity != null) && (activity.GPSRoute != null) && (activity.GPSRoute.Count > 0) && (time != DateTime.MinValue))
      {
        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);

        INumericTimeDataSeries actualTrackSpeedMetersPerSecond = info.SmoothedSpeedTrack;
        if ((actualTrackSpeedMetersPerSecond != null) && (actualTrackSpeedMetersPerSecond.Count > 0))
        {
          ITimeValueEntry<float> timeValueSpeedMetersPerSecond = actualTrackSpeedMetersPerSecond.GetInterpolatedValue(MovingTime(info, time));
          if ((timeValueSpeedMetersPerSecond != null) && !float.IsNaN(timeValueSpeedMetersPerSecond.Value))
          {
            // The speed track is in m/s, so it is passed to the distance and time formatter as a
            // distance per one second. The unit handling is left to ToSpeedText.
            return PaceOrSpeedText(activity.Category, timeValueSpeedMetersPerSecond.Value, TimeSpan.FromSeconds(1));
          }
        }
      }

      return "";
    }

    /// <summary>
    /// Uses pace distance when the category is set to pace and speed distance otherwise, then adds
    /// the matching unit label.
    /// </summary>
    private static string PaceOrSpeedText(IActivityCategory category, double distanceMeters, TimeSpan time)
    {
      Speed.Units units = category.SpeedUnits;
      Length distance = (category.SpeedUnits == Speed.Units.Pace) ? category.PaceDistance : category.SpeedDistance;
      return TextUtils.ToSpeedText(distanceMeters, time, units, distance) + " " + Speed.Label(units, distance, false);
    }

    /// <summary>
    /// There is no NaN check here because HeartRateText(float) returns empty for NaN.
    /// </summary>
    private static string HeartRateText(IActivity activity, DateTime time)
    {
      if ((activity != null) && (activity.GPSRoute != null) && (activity.GPSRoute.Count > 0) && (time != DateTime.MinValue))
      {
        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);

        INumericTimeDataSeries trackHeartRatePerMinute = info.SmoothedHeartRateTrack;
        if ((trackHeartRatePerMinute != null) && (trackHeartRatePerMinute.Count > 0))
        {
          ITimeValueEntry<float> timeValueHeartRate = trackHeartRatePerMinute.GetInterpolatedValue(MovingTime(info, time));
          if (timeValueHeartRate != null)
          {
            return HeartRateText(timeValueHeartRate.Value);
          }
        }
      }
      return "";
    }

    private static string HeartRateText(float heartRate)
    {
      if (float.IsNaN(heartRate))
      {
        return "";
      }
      else
      {
        // The athlete and percent type come from the logbook and analysis settings; the athlete is
        // null when no logbook is loaded.
        return HeartRate.ToString(heartRate, LogbookAthlete, HeartRatePercentType, true, true);
      }
    }

    /// <summary>
    /// Same lookup as heart rate, but on the smoothed cadence track; NaN is handled by
    /// CadenceText(float).
    /// </summary>
    private static string CadenceText(IActivity activity, DateTime time)
    {
      if ((activity != null) && (activity.GPSRoute != null) && (activity.GPSRoute.Count > 0) && (time != DateTime.MinValue))
      {
        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);

        INumericTimeDataSeries trackCadencePerMinute = info.SmoothedCadenceTrack;
        if ((trackCadencePerMinute != null) && (trackCadencePerMinute.Count > 0))
        {
          ITimeValueEntry<float> timeValueCadence = trackCadencePerMinute.GetInterpolatedValue(MovingTime(info, time));
          if (timeValueCadence != null)
          {
            return CadenceText(timeValueCadence.Value);
          }
        }
      }
      return "";
    }

    /// <summary>
    /// Shown with one decimal place and the RPM label.
    /// </summary>
    private static string CadenceText(float cadence)
    {
      if (float.IsNaN(cadence))
      {
        return "";
      }
      else
      {
        return cadence.ToString("0.0") + " " + DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelRPM;
      }
    }

    /// <summary>
    /// Same lookup as heart rate, but on the smoothed power track; NaN is handled by
    /// PowerText(float).
    /// </summary>
    private static string PowerText(IActivity activity, DateTime time)
    {
      if ((activity != null) && (activity.GPSRoute != null) && (activity.GPSRoute.Count > 0) && (time != DateTime.MinValue))
      {
        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);

        INumericTimeDataSeries trackPowerWatts = info.SmoothedPowerTrack;
        if ((trackPowerWatts != null) && (trackPowerWatts.Count > 0))
        {
          ITimeValueEntry<float> timeValuePower = trackPowerWatts.GetInterpolatedValue(MovingTime(info, time));
          if (timeValuePower != null)
          {
            return PowerText(timeValuePower.Value);
          }
        }
      }
      return "";
    }

    /// <summary>
    /// Shown with one decimal place and the watts label.
    /// </summary>
    private static string PowerText(float power)
    {
      if (float.IsNaN(power))
      {
        return "";
      }
      else
      {
        return power.ToString("0.0") + " " + DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelWatts;
      }
    }

    /// <summary>
    /// Returns null both when the activity has no usable route and when the track is missing or
    /// empty, so callers need only one null check.
    /// </summary>
    private static INumericTimeDataSeries MovingTrack(IActivity activity)
    {
      if ((activity != null) && (activity.GPSRoute != null) && (activity.GPSRoute.Count > 0))
      {
        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
        INumericTimeDataSeries movingDistanceMetersTrack = info.MovingDistanceMetersTrack;
        if ((movingDistanceMetersTrack != null) && (movingDistanceMetersTrack.Count > 0))
        {
          return movingDistanceMetersTrack;
        }
      }
      return null;
    }

    /// <summary>
    /// Moves a time that falls strictly inside a pause back to that pause's start. The early break
    /// relies on the ranges being in ascending order. For example, with a pause from 10:00 to
    /// 10:05, a time of 10:02 becomes 10:00, while 10:00 or 10:05 stay unchanged because the
    /// comparisons are strict.
    /// </summary>
    private static DateTime MovingTime(ActivityInfo info, DateTime time)
    {
      IValueRangeSeries<DateTime> nonMovingTimes = info.NonMovingTimes;
      foreach (IValueRange<DateTime> nonMovingRange in nonMovingTimes)
      {
        if (nonMovingRange.Lower > time)
        {
          break;
        }
        if ((nonMovingRange.Lower < time) && (nonMovingRange.Upper > time))
        { // being inside a nonmoving time
          return nonMovingRange.Lower;
        }
      }
      return time;
    }

    /// <summary>
    /// fullUnits picks the "U" format over "u"; there is no NaN guard here, unlike
    /// DistanceText(Length.Units, double).
    /// </summary>
    private static string DistanceText(IActivityCategory category, double distanceMeters, bool fullUnits)
    {
      Length.Units units = category.DistanceUnits;
      return Length.ToString(Length.Convert(distanceMeters, Length.Units.Meter, units), units, (fullUnits) ? "U" : "u");
    }

    /// <summary>
    /// Read from the analysis settings on every access, so a change in preferences shows in the
    /// next tooltip.
    /// </summary>
    private static HeartRate.PercentTypes HeartRatePercentType
    {
      get
      {
        return Application.Instance.SystemPreferences.AnalysisSettings.HeartRatePercentType;
      }
    }

    /// <summary>
    /// Null when no logbook is loaded, and passed on as is to the heart rate formatter.
    /// </summary>
    private static IAthlete LogbookAthlete
    {
      get
      {
        if (Application.Instance.Logbook != null)
        {
          return Application.Instance.Logbook.Athlete;
        }
        return null;
      }
    }

    #endregion
  }
}
