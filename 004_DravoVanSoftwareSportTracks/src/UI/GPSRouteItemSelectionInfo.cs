/*
 * Converts track selections between route-control selections and IItemTrackSelectionInfo records.
 * Each record is either distance-based or time-based, depending on which constructor built it, and
 * the other pair of fields stays null. FromRouteControlSelection turns each route selection into
 * one record. GetRouteControlSelection goes the other way: it fills an output list with one
 * control selection per matching control item and returns the primary selection built last.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;

namespace DravoVanSoftware.SportTracks.UI
{
   internal class GPSRouteItemSelectionInfo : IItemTrackSelectionInfo
   {
      /// <summary>
      /// Leaves the time fields null; consumers tell the kinds apart by which fields are non-null.
      /// </summary>
      public GPSRouteItemSelectionInfo(
         IGPSRouteItem item,
         IValueRange<double> selectedDistance,
         IValueRangeSeries<double> markedDistances)
      {
         this.item = item;
         this.selectedDistance = selectedDistance;
         this.markedDistances = markedDistances;
      }

      public GPSRouteItemSelectionInfo(
         IGPSRouteItem item,
         IValueRange<DateTime> selectedTime,
         IValueRangeSeries<DateTime> markedTimes)
      {
         this.item = item;
         this.selectedTime = selectedTime;
         this.markedTimes = markedTimes;
      }

      /// <summary>
      /// Entries whose item is null are skipped, and distance ranges take precedence over time
      /// ranges. A single range becomes the selected range, while several become a marked series
      /// with no selected range. Example: two distance ranges give MarkedDistances with 2 entries
      /// and a null SelectedDistance. Entries with no ranges at all add nothing.
      /// </summary>
      public static IList<IItemTrackSelectionInfo> FromRouteControlSelection(IList<IRouteControlSelection> selection)
      {
         IList<IItemTrackSelectionInfo> items = new List<IItemTrackSelectionInfo>();
         foreach (IRouteControlSelection routeSelection in selection)
         {
            if (routeSelection.Item.Item != null)
            {
               // Yields null when the item is not a route item. ItemReferenceId then returns an
               // empty string, which GetRouteControlSelection skips.
               IGPSRouteItem routeItem = routeSelection.Item.Item as IGPSRouteItem;
               if ((routeSelection.DistanceMetersRanges != null) && (routeSelection.DistanceMetersRanges.Count > 0))
               {
                  if (routeSelection.DistanceMetersRanges.Count == 1)
                  {
                     items.Add(new GPSRouteItemSelectionInfo(routeItem, routeSelection.DistanceMetersRanges[0], null));
                  }
                  else
                  {
                     IValueRangeSeries<double> markedDistances = new ValueRangeSeries<double>();
                     foreach (IValueRange<double> valueRange in routeSelection.DistanceMetersRanges)
                     {
                        markedDistances.Add(valueRange);
                     }
                     items.Add(new GPSRouteItemSelectionInfo(routeItem, null, markedDistances));
                  }
               }
               else if ((routeSelection.TimeRanges != null) && (routeSelection.TimeRanges.Count > 0))
               {
                  if (routeSelection.TimeRanges.Count == 1)
                  {
                     items.Add(new GPSRouteItemSelectionInfo(routeItem, routeSelection.TimeRanges[0], null));
                  }
                  else
                  {
                     IValueRangeSeries<DateTime> markedTimes = new ValueRangeSeries<DateTime>();
                     foreach (IValueRange<DateTime> valueRange in routeSelection.TimeRanges)
                     {
						  markedTimes.Add(valueRange);
                     }
						items.Add(new GPSRouteItemSelectionInfo(routeItem, null, markedTimes));
                  }
               }
            }
         }
         return items;
      }

      /// <summary>
      /// For each record with a non-empty reference id, every control item with the same
      /// ReferenceId gets one output selection built from the marked ranges plus the selected
      /// range. The return value comes from the last record that had a usable selected range, or
      /// null if none had one.
      /// </summary>
      public static IRouteControlSelection GetRouteControlSelection(
         IList<IItemTrackSelectionInfo> items,
         IList<IRouteControlItem> routeControlItems,
         out IList<IRouteControlSelection> routeControlSelection)
      {
         routeControlSelection = new List<IRouteControlSelection>();
         IRouteControlSelection selection = null;
         foreach (IItemTrackSelectionInfo info in items)
         {
            if (info.ItemReferenceId.Length > 0)
            {
               foreach (IRouteControlItem controlItem in routeControlItems)
               {
                  if (controlItem.Item.ReferenceId == info.ItemReferenceId)
                  {
                     IRouteControlSelection controlSelection = null;
                     if ((info.SelectedDistance != null) || (info.MarkedDistances != null))
                     {
                        IValueRangeSeries<double> distanceRanges = new ValueRangeSeries<double>();
                        if (info.MarkedDistances != null)
                        {
                           foreach (IValueRange<double> valueRange in info.MarkedDistances)
									distanceRanges.Add(valueRange);
                        }

                        // A NaN bound marks the selected distance as unset, so only the marked
                        // ranges are used.
                        if ((info.SelectedDistance != null) && (!double.IsNaN(info.SelectedDistance.Lower)) && (!double.IsNaN(info.SelectedDistance.Upper)))
                        {
                           // A zero-width range becomes a point selection. It is the output entry
                           // only when there are no marked ranges; otherwise the output holds just
                           // the marked ranges, while the point is still returned. Example:
                           // 500..500 with no marks gives a point at 500 both ways.
                           if (info.SelectedDistance.Lower == info.SelectedDistance.Upper)
                           {
                              selection = new RouteControlSelection(controlItem, info.SelectedDistance.Lower);
                              if (distanceRanges.Count == 0)
                                 controlSelection = selection;
                           }
                           else
                           {
                              IValueRangeSeries<double> valueRanges = new ValueRangeSeries<double>();
                              valueRanges.Add(info.SelectedDistance);
                              selection = new RouteControlSelection(controlItem, valueRanges);
								distanceRanges.Add(info.SelectedDistance);
                           }
                        }

                        // Covers the wider and the unset selected range, producing a range
                        // selection that may be empty.
                        if (controlSelection == null)
                        {
                           controlSelection = new RouteControlSelection(controlItem, distanceRanges);
                        }
                     }
                     else if ((info.SelectedTime != null) || (info.MarkedTimes != null))
                     {
                        IValueRangeSeries<DateTime> dateRanges = new ValueRangeSeries<DateTime>();
                        if (info.MarkedTimes != null)
                        {
                           foreach (IValueRange<DateTime> valueRange in info.MarkedTimes)
									dateRanges.Add(valueRange);
                        }

                        // DateTime.MinValue on either bound marks the selected time as unset.
                        if ((info.SelectedTime != null) && (info.SelectedTime.Lower != DateTime.MinValue) && (info.SelectedTime.Upper != DateTime.MinValue))
                        {
                           if (info.SelectedTime.Lower == info.SelectedTime.Upper)
                           {
                              selection = new RouteControlSelection(controlItem, info.SelectedTime.Lower);
                              if (dateRanges.Count == 0)
                                 controlSelection = selection;
                           }
                           else
                           {
                              IValueRangeSeries<DateTime> valueRanges = new ValueRangeSeries<DateTime>();
                              valueRanges.Add(info.SelectedTime);
                              selection = new RouteControlSelection(controlItem, valueRanges);
								dateRanges.Add(info.SelectedTime);
							}
                        }

                        if (controlSelection == null)
                        {
                           controlSelection = new RouteControlSelection(controlItem, dateRanges);
                        }
                     }

                     if (controlSelection != null)
                     {
                        routeControlSelection.Add(controlSelection);
                     }
                  }
               }
            }
         }
         return selection;
      }

   #region IItemTrackSelectionInfo Members

      /// <summary>
      /// Returns an empty string rather than null when there is no item.
      /// </summary>
      public string ItemReferenceId
      {
		get {
			if (item == null)
				return "";
			return item.ReferenceId;
		}
      }

      public IValueRange<double> SelectedDistance
      {
			get { return selectedDistance; }
	 }

      public IValueRange<DateTime> SelectedTime
      {
			get { return selectedTime; }
      }

      public IValueRangeSeries<double> MarkedDistances
      {
			get { return markedDistances; }
      }

      public IValueRangeSeries<DateTime> MarkedTimes
      {
			get { return markedTimes; }
      }

   #endregion
      private IGPSRouteItem item;
      private IValueRange<double> selectedDistance;
      private IValueRange<DateTime> selectedTime;
      private IValueRangeSeries<double> markedDistances;
      private IValueRangeSeries<DateTime> markedTimes;
   }
}
