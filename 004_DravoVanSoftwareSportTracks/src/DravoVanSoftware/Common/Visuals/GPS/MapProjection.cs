using System;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;

namespace DravoVanSoftware.Common.Visuals.GPS
{
    class MapProjection
    {
        /// <summary>
        /// Return an estimate of the horizontal resolution of this projection at the given location and zoom level
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="atLocation">If null, estimate resolution at (0,0)</param>
        /// <param name="zoomLevel"></param>
        /// <returns></returns>
        public static double HorizontalMetersPerPixel(IMapProjection projection, IGPSLocation atLocation, double zoomLevel)
        {
            // A null location is measured at latitude 0, longitude 0, where a degree of longitude
            // is widest.
            if (atLocation == null) atLocation = new GPSLocation(0, 0);
            IGPSPoint atCenter = new GPSPoint(atLocation.LatitudeDegrees, atLocation.LongitudeDegrees, 0F);
            // A point 0.1 degree east gives a known ground distance to compare with its pixel
            // offset.
            IGPSPoint atEast = new GPSPoint(atLocation.LatitudeDegrees, atLocation.LongitudeDegrees + 0.1F, 0F);

            double horizontalResolution = Double.PositiveInfinity;

            // Projects atEast with atLocation as the center, so its X is the pixel offset from the
            // center point.
            System.Drawing.Point centerPixel = projection.GPSToPixel(atLocation, zoomLevel, atEast);
            // A zero offset leaves the result at positive infinity instead of dividing by zero.
            if (centerPixel.X != 0)
            {
                // For example, 0.1 degree at the equator is about 11,100 m; over 100 px that is
                // about 111 m per pixel.
                horizontalResolution = atEast.DistanceMetersToPoint(atCenter) / (float)centerPixel.X;
            }

			// The offset may be negative depending on projection orientation, so only the
			// magnitude is returned.
			return Math.Abs(horizontalResolution);
        }
    }
}
