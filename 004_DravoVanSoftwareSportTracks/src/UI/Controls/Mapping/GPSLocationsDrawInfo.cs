/*
 * Keeps one route's GPS entries together with the map projection, center and zoom used to draw
 * them. It projects the entries to pixel points once and hit-tests a map location against the
 * resulting polyline. A hit returns a HitTestInfo for the first segment touched, along with the
 * route distance up to that segment's start. HitTestInfo works out the exact hit point and its
 * elapsed time lazily, on first access. The projected points are cached and there are no setters,
 * so each instance matches a single view.
 */
using System.Collections.Generic;
using System.Drawing;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.Common.Visuals.Drawing;
using DravoVanSoftware.Common.Data;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping
{
    public class GPSLocationsDrawInfo
    {
        /// <summary>
        /// Holds the hit segment's endpoints, the route distance before that segment, the nearby
        /// vertex if there is one, and the tested location. The hit point and hit entry are
        /// computed on first use and then cached.
        /// </summary>
        public class HitTestInfo
        {
            private double segmentStartDistanceMeters;
            private ITimeValueEntry<IGPSPoint> segmentStart;
            private ITimeValueEntry<IGPSPoint> segmentEnd;
            private ITimeValueEntry<IGPSPoint> overEntry;
            private IGPSLocation testLocation;

            private IGPSPoint hitLocation;
            private ITimeValueEntry<IGPSPoint> hitEntry;

            public HitTestInfo(double segmentStartDistanceMeters, ITimeValueEntry<IGPSPoint> segmentStart, ITimeValueEntry<IGPSPoint> segmentEnd, ITimeValueEntry<IGPSPoint> overEntry, IGPSLocation testLocation)
            {
                this.segmentStartDistanceMeters = segmentStartDistanceMeters;
                this.segmentStart = segmentStart;
                this.segmentEnd = segmentEnd;
                this.overEntry = overEntry;
                this.testLocation = testLocation;
            }

            public IGPSPoint HitLocation
            {
                get
                {
                    // HitLocation, HitEntry and OverDistanceMeters each call ComputeHitLocation
                    // first, so whichever is read first triggers the single computation.
                    ComputeHitLocation();
                    return hitLocation;
                }
            }

            public ITimeValueEntry<IGPSPoint> OverEntry
            {
                get { return overEntry; }
            }

            public ITimeValueEntry<IGPSPoint> HitEntry
            {
                get
                {
                    ComputeHitLocation();
                    return hitEntry;
                }
            }

            public double HitDistanceMeters
            {
                // The route distance to the hit is the distance before the segment plus the
                // straight-line distance from the segment start to the hit point.
                get { return segmentStartDistanceMeters + HitLocation.DistanceMetersToPoint(segmentStart.Value); }
            }

            public double OverDistanceMeters
            {
                get
                {
                    ComputeHitLocation();
                    // Returns NaN when neither segment endpoint lay inside the enlarged test
                    // rectangle, so callers must check for it.
                    if (overEntry != null) return segmentStartDistanceMeters + overEntry.Value.DistanceMetersToPoint(segmentStart.Value);
                    return double.NaN;
                }
            }

            private void ComputeHitLocation()
            {
                // A non-null hitLocation marks that the result has already been computed.
                if (hitLocation != null) return;

                IGPSPoint start = segmentStart.Value;
                IGPSPoint end = segmentEnd.Value;

                // Convert the parameter location into a point for easy calculations
                IGPSPoint testPoint = new GPSPoint(testLocation.LatitudeDegrees, testLocation.LongitudeDegrees, float.NaN);
                double distanceStartHitMeters = testPoint.DistanceMetersToPoint(start);
                double distanceMetersBetweenPoints = end.DistanceMetersToPoint(start);
                // The fraction along the segment is the test location's distance from the start
                // divided by the segment length. For example, a point 30 m from the start of a 120
                // m segment gives 0.25. A zero-length segment, as in the single-point hit, gives 0
                // and avoids dividing by zero. The ratio is not clamped here.
                double hitPercent = distanceMetersBetweenPoints != 0 ? distanceStartHitMeters / distanceMetersBetweenPoints : 0;

                hitLocation = DravoVanSoftware.SportTracks.Util.GPSUtils.GetPointOnSegment(start, end, hitPercent);

                double durationSeconds = segmentEnd.ElapsedSeconds - segmentStart.ElapsedSeconds;
                // Elapsed time is interpolated linearly. For a segment from 100 s to 160 s with
                // hitPercent 0.25, the offset is 60 * 0.25 = 15, giving 115 s. The uint cast drops
                // any fraction of a second.
                hitEntry = new TimeValueEntry<IGPSPoint>((uint)(durationSeconds * hitPercent) + segmentStart.ElapsedSeconds, hitLocation);
            }
        }

        private IMapProjection projection;
        private IGPSLocation center;
        private double zoom;
        private IList<ITimeValueEntry<IGPSPoint>> locations;

        /// <summary>
        /// Pixel positions of the locations, filled on the first read of LocationPoints.
        /// </summary>
        private Point[] locationPoints;

        public GPSLocationsDrawInfo(IMapProjection projection, IGPSLocation center, double zoom, IList<ITimeValueEntry<IGPSPoint>> locations)
        {
            // A null list becomes an empty one, so LocationPoints and HitTest still work. With no
            // entries, HitTest returns null.
            if (locations == null)
                locations = new List<ITimeValueEntry<IGPSPoint>>();

            this.projection = projection;
            this.center = center;
            this.zoom = zoom;
            this.locations = locations;
        }

        public IMapProjection MapProjection
        {
            get { return projection; }
        }

        public IGPSLocation Center
        {
            get { return center; }
        }

        public double Zoom
        {
            get { return zoom; }
        }

        public IList<ITimeValueEntry<IGPSPoint>> Locations
        {
            get { return locations; }
        }

        public Point[] LocationPoints
        {
            get
            {
                // The points are projected once from the list as it is at that moment; later
                // changes to the list are not reflected.
                if (locationPoints == null)
                {
                    locationPoints = new Point[locations.Count];
                    for (int i = 0; i < locations.Count; i++)
                        locationPoints[i] = projection.GPSToPixel(center, zoom, (IGPSLocation)locations[i].Value);
                }

                return locationPoints;
            }
        }

        /// <summary>
        /// Returns the first segment, in route order, whose line meets a square of rectSize pixels
        /// centered on the test location's pixel. Failing that, it returns a lone point inside the
        /// enlarged square, or null.
        /// </summary>
        public HitTestInfo HitTest(IGPSLocation testLocation, int rectSize)
        {
            // Enforce a minimum
            if (rectSize < 2) rectSize = 2;

            // Test for a hit like MapPolyline.
            int halfSize = rectSize / 2;
            Point testPoint = projection.GPSToPixel(center, zoom, testLocation);
            // Integer division sets the square's size. With rectSize 5, halfSize is 2, so the
            // square starts 2 pixels left of the point and is 5 pixels wide.
            Rectangle testRect = new Rectangle(testPoint.X - halfSize, testPoint.Y - halfSize, rectSize, rectSize);

            // Test for a hit in either line segment matching the point feature. Use a larger zone for starting due to
            // the jagged point feature.
            Rectangle testStartRect = new Rectangle(testRect.X - 2, testRect.Y - 2, testRect.Width + 4, testRect.Height + 4);

            Point[] locationPoints = LocationPoints;
            // This running total is the route distance covered by the segments already passed; it
            // is handed to HitTestInfo.
            double segmentStartDistanceMeters = 0;
            for (int i = 1; i < locationPoints.Length; i++)
            {
                // Test for intersection with test rectangle.
                LineF line = new LineF(locationPoints[i - 1], locationPoints[i]);
                if (line.Intersects(testRect))
                {
                    // Check if the rect may overlap one of the points.
                    ITimeValueEntry<IGPSPoint> overEntry = null;
                    // The start vertex is checked before the end vertex, so when both fall inside
                    // the enlarged square, the start wins.
                    if (testStartRect.Contains(locationPoints[i - 1])) overEntry = locations[i - 1];
                    else if (testStartRect.Contains(locationPoints[i])) overEntry = locations[i];
                    return new HitTestInfo(segmentStartDistanceMeters, locations[i - 1], locations[i], overEntry, testLocation);
                }

                // The segment's length is added only after a miss, so the total always equals the
                // distance to the start of segment i.
                segmentStartDistanceMeters += locations[i].Value.DistanceMetersToPoint(locations[i - 1].Value);
            }

            // The loop does not run for a single point. A lone point counts as a hit only inside
            // the enlarged square, and it becomes both ends of the segment and the over entry,
            // which makes a zero-length segment.
            if (locationPoints.Length == 1 && testStartRect.Contains(locationPoints[0]))
            {
                ITimeValueEntry<IGPSPoint> location = locations[0];
                return new HitTestInfo(0, location, location, location, testLocation);
            }

            return null;
        }
    }
}
