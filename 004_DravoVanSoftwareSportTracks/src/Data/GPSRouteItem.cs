using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.Data
{
    class GPSRouteItem
    {
        /// <summary>
        /// Checks if the a GPS route with non-zero number of points exist
        /// on an IGPSRouteItem object.
        /// </summary>
        public static bool HasGpsRoute(IGPSRouteItem gpsRouteItem)
        {
            // gpsRouteItem must not be null. Only its route may be null.
            return HasGpsRoute( gpsRouteItem.GPSRoute );
        }

        /// <summary>
        /// Checks if the GPS route exists and has a non-zero number of points.
        /// </summary>
        public static bool HasGpsRoute(IGPSRoute gpsRoute)
        {
            // A null route and a route with no points both count as no route.
            return (gpsRoute != null && gpsRoute.Count > 0);
        }
    }
}
