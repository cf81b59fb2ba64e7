/*
 * Turns a route selection on one activity into selected time ranges. The source is either
 * route-control selections or plain distance ranges in meters. Each constructor stores one source
 * and leaves the other null. The two public properties call CalculateInfo, which runs the matching
 * conversion at most once. Distance ranges pass through DistancesToTimes, which reads the route's
 * segments as alternating unselected and selected pieces. Exactly one resulting range lands in
 * SelectionTimes, while zero or several land in SelectedTimes, so callers need to check both.
 */
using System;
using System.Collections.Generic;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;

namespace DravoVanSoftware.SportTracks.UI
{
	public class ActivityRouteSelectionInfo
	{
		IActivity activity;

      IList<IRouteControlSelection> selected;
      IList<ValueRange<float>> actualDistances;
      /// <summary>
      /// Set before the calculation runs, so every later property read returns the cached results,
      /// even if the source lists change afterward.
      /// </summary>
      bool bCalculated;

      /// <summary>
      /// Stays at MinValue to MinValue unless exactly one time range is found.
      /// </summary>
      IValueRange<DateTime> selectionTimes = new ValueRange<DateTime>(DateTime.MinValue, DateTime.MinValue);
      IValueRangeSeries<DateTime> selectedTimes = new ValueRangeSeries<DateTime>();
		
      public ActivityRouteSelectionInfo(IActivity activity, IList<IRouteControlSelection> selected)
		{
			this.activity = activity;
			this.selected = selected;
         this.actualDistances = null;
		}

      public ActivityRouteSelectionInfo(IActivity activity, IList<ValueRange<float>> actualDistances)
      {
         this.activity = activity;
         this.selected = null;
         this.actualDistances = actualDistances;
      }

      public IValueRange<DateTime> SelectionTimes
		{
			get
			{
				this.CalculateInfo();
            return this.selectionTimes;
			}
		}

      public IValueRangeSeries<DateTime> SelectedTimes
		{
			get
			{
				this.CalculateInfo();
            return this.selectedTimes;
			}
		}

		private void CalculateInfo()
		{
			if (this.bCalculated)
				return;
			this.bCalculated = true;

         // With neither source set, both properties keep their initial values.
         if(this.selected != null)
            this.CalculateInfoFromRouteControlSelection();
         else if (this.actualDistances != null)
            this.CalculateInfoFromActualDistances();
		}

      private void CalculateInfoFromRouteControlSelection()
      {
         // Calculate selected time(s):
         if (this.selected.Count > 0 && activity != null && activity.GPSRoute != null)
         {
            // Find the one selection that corresponds to this activity
            // (there should only be a maximum of one)
            IRouteControlSelection oneSelection = null;
            // Only the first selection whose item reference id matches the activity is used.
            foreach (IRouteControlSelection sel in this.selected)
            {
               if (sel.Item.Item.ReferenceId == activity.ReferenceId)
               {
                  oneSelection = sel;
                  break;
               }
            }

            if (oneSelection != null)
            {
               IList<IValueRange<DateTime>> oneactualSelectedTimes = new List<IValueRange<DateTime>>();
               // Explicit time ranges take precedence over distance ranges; with neither, the list
               // stays empty and so does SelectedTimes.
               if (oneSelection.TimeRanges != null)
                  oneactualSelectedTimes = oneSelection.TimeRanges;
               else if (oneSelection.DistanceMetersRanges != null)
                  oneactualSelectedTimes = this.DistancesToTimes(activity.GPSRoute, oneSelection);

               // Exactly one range becomes the single SelectionTimes value; zero or several ranges
               // are copied into the SelectedTimes series instead.
               if (oneactualSelectedTimes.Count == 1)
               {
                  this.selectionTimes = new ValueRange<DateTime>(oneactualSelectedTimes[0].Lower, oneactualSelectedTimes[0].Upper);
               }
               else
               {
                  foreach (IValueRange<DateTime> selectedTime in oneactualSelectedTimes)
                  {
                     this.selectedTimes.Add(new ValueRange<DateTime>(selectedTime.Lower, selectedTime.Upper));
                  }
               }
            }
         }
      }

      private void CalculateInfoFromActualDistances()
      {
         // Calculate selected time(s):
         if (this.actualDistances.Count > 0 && activity != null && activity.GPSRoute != null)
         {
            // Widens the float meter ranges to double so they can share the conversion used for
            // route-control selections.
            IList<IValueRange<double>> distances = new List<IValueRange<double>>();
            foreach (ValueRange<float> actualDistance in this.actualDistances)
            {
               distances.Add(new ValueRange<double>(actualDistance.Lower, actualDistance.Upper));
            }
            IList<IValueRange<DateTime>> oneactualSelectedTimes = this.DistancesToTimes(activity.GPSRoute, distances);

            // Same split as for route-control selections: one range fills SelectionTimes,
            // otherwise each range is added to SelectedTimes.
            if (oneactualSelectedTimes.Count == 1)
            {
               this.selectionTimes = new ValueRange<DateTime>(oneactualSelectedTimes[0].Lower, oneactualSelectedTimes[0].Upper);
            }
            else
            {
               foreach (IValueRange<DateTime> selectedTime in oneactualSelectedTimes)
               {
                  this.selectedTimes.Add(new ValueRange<DateTime>(selectedTime.Lower, selectedTime.Upper));
               }
            }
         }
      }

      IList<IValueRange<DateTime>> DistancesToTimes(IGPSRoute route, IRouteControlSelection selection)
      {
         return DistancesToTimes(route, selection.DistanceMetersRanges);
      }

      IList<IValueRange<DateTime>> DistancesToTimes(IGPSRoute route, IList<IValueRange<double>> distanceMetersRanges)
      {
         IList<IValueRange<DateTime>> newTimes = new List<IValueRange<DateTime>>();

         // The first segment counts as unselected and each segment flips the state, so only the
         // 2nd, 4th and later segments yield ranges; if the segments were 0-1 km, 1-3 km, 3-5 km,
         // 5-6 km and 6-10 km, times would come from 1-3 km and 5-6 km.
         bool isSelected = false;
         // Translate
         foreach (IGPSRoute seg in DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl.RouteSelectionSegment.GetRouteSegmentsForDistanceRanges(route, distanceMetersRanges))
         {
            // An empty segment still flips the state but adds no range; a range runs from the
            // first to the last point's elapsed seconds, added to the segment start time.
            if (isSelected && seg.Count > 0)
               newTimes.Add(new ValueRange<DateTime>(
                           seg.StartTime.AddSeconds(seg[0].ElapsedSeconds),
                           seg.StartTime.AddSeconds(seg[seg.Count - 1].ElapsedSeconds)));

            isSelected = !isSelected;
         }
         return newTimes;
      }
   }
}
