/*
 * Records what is selected on one route control item: an optional list of time ranges and an
 * optional list of distance ranges in meters. Every constructor leads into the one that copies
 * each given range into a new ValueRange, so later changes to the caller's collections do not show
 * up here; a null collection leaves that kind of range null. A single value becomes a range with
 * equal lower and upper bounds, which the track layer treats as a selected point.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.Common.Data;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping
{
    class RouteControlSelection : IRouteControlSelection
    {
        private IRouteControlItem item;
        private List<IValueRange<DateTime>> timeRanges;
        private List<IValueRange<double>> distanceMetersRanges;

        public RouteControlSelection(IRouteControlItem item)
        {
            this.item = item;
        }

        public RouteControlSelection(IRouteControlItem item,
                                     ICollection<IValueRange<DateTime>> times,
                                     ICollection<IValueRange<double>> distancesMeters)
            : this(item)
        {
            if (times != null)
            {
                timeRanges = new List<IValueRange<DateTime>>();
                foreach (IValueRange<DateTime> v in times)
                {
                    timeRanges.Add(new ValueRange<DateTime>(v.Lower, v.Upper));
                }
            }
            if (distancesMeters != null)
            {
                distanceMetersRanges = new List<IValueRange<double>>();
                foreach (IValueRange<double> v in distancesMeters)
                {
                    distanceMetersRanges.Add(new ValueRange<double>(v.Lower, v.Upper));
                }
            }
        }

        /// <summary>
        /// A single time t is stored as the one range [t, t].
        /// </summary>
        public RouteControlSelection(IRouteControlItem item, DateTime time)
            : this(item, new IValueRange<DateTime>[] { new ValueRange<DateTime>(time, time) }, null)
        {
        }

        public RouteControlSelection(IRouteControlItem item, IValueRangeSeries<DateTime> times)
            : this(item, times, null)
        {
        }

        /// <summary>
        /// A distance of 1500 m, for example, becomes the one range [1500, 1500].
        /// </summary>
        public RouteControlSelection(IRouteControlItem item, double distanceMeters)
            : this(item, null, new IValueRange<double>[] { new ValueRange<double>(distanceMeters, distanceMeters) })
        {
        }

        public RouteControlSelection(IRouteControlItem item, IValueRangeSeries<double> distancesMeters)
            : this(item, null, distancesMeters)
        {
        }

        public IRouteControlItem Item
        {
            get { return item; }
        }

        /// <summary>
        /// Null when no time ranges were given; otherwise a read-only view of the copied list.
        /// </summary>
        public IList<IValueRange<DateTime>> TimeRanges
        {
            get
            {
                if (timeRanges == null)
                {
                    return null;
                }
                return timeRanges.AsReadOnly();
            }
        }

        public IList<IValueRange<double>> DistanceMetersRanges
        {
            get
            {
                if (distanceMetersRanges == null)
                {
                    return null;
                }
                return distanceMetersRanges.AsReadOnly();
            }
        }

        /// <summary>
        /// Two selections are equal when the inner Item of each item has the same ReferenceId and
        /// both range lists match pair by pair, in order; an object of any other type is never
        /// equal. Because order counts, [a, b] followed by [c, d] does not equal [c, d] followed by
        /// [a, b].
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is IRouteControlSelection))
            {
                return false;
            }
            IRouteControlSelection control = (IRouteControlSelection)obj;
            return item.Item.ReferenceId == control.Item.Item.ReferenceId && Equals(timeRanges, control.TimeRanges) && Equals(distanceMetersRanges, control.DistanceMetersRanges);
        }

        /// <summary>
        /// Adds the item's hash to weighted hashes of the two list objects, skipping a list that is
        /// null.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = item.GetHashCode();
            if (timeRanges != null)
            {
                hashCode += 17 * timeRanges.GetHashCode();
            }
            if (distanceMetersRanges != null)
            {
                hashCode += 39 * distanceMetersRanges.GetHashCode();
            }
            return hashCode;
        }

        /// <summary>
        /// Null equals only null; otherwise the counts must match and each pair at the same index
        /// must have equal Lower and Upper values.
        /// </summary>
        private bool Equals<T>(
            IList<IValueRange<T>> lhs,
            IList<IValueRange<T>> rhs)
        {
            if ((lhs == null) && (rhs == null))
                return true;

            if (((lhs != null) && (rhs == null)) ||
                ((lhs == null) && (rhs != null)))
                return false;

            if (lhs.Count != rhs.Count)
                return false;

            for (int i = 0; i < lhs.Count; ++i)
                if (!lhs[i].Lower.Equals(rhs[i].Lower) ||
                    !lhs[i].Upper.Equals(rhs[i].Upper))
                    return false;

            return true;
        }
    }
}
