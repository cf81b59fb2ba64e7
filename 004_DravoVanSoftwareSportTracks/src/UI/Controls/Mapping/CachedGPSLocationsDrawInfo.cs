using System.Collections.Generic;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping
{
    /// <summary>
    /// Cached information necessary for drawing GPS Location information.
    /// This includes mapping the GPS Locations to a point and a size.
    /// This class recalculates those values only when the MapProjection or the center / zoom changes,
    ///   and reuses the calculated values as much as possible.
    /// </summary>
    public class CachedGPSLocationsDrawInfo
    {
        IList<ITimeValueEntry<IGPSPoint>> locations;
        GPSLocationsDrawInfo routeDrawInfo;

        public CachedGPSLocationsDrawInfo(IList<ITimeValueEntry<IGPSPoint>> locations)
        {
            // The list is kept, not copied; after it changes, call ClearCachedInfo.
            this.locations = locations;
            ClearCachedInfo();
        }

        public void ClearCachedInfo()
        {
            // Just reset our cached information, this will be thrown away and
            // recalculated as needed.
            routeDrawInfo = new GPSLocationsDrawInfo(null, new GPSLocation(0f, 0f), 0, new ITimeValueEntry<IGPSPoint>[] { });
        }

        public GPSLocationsDrawInfo GetDrawInfo(IMapProjection projection, IGPSLocation center, double zoom)
        {
            // The projection is compared by reference, but the center by its degree values, so a
            // new center object at the same position reuses the cached info.
            if (routeDrawInfo.MapProjection != projection ||
                routeDrawInfo.Center.LatitudeDegrees != center.LatitudeDegrees ||
                routeDrawInfo.Center.LongitudeDegrees != center.LongitudeDegrees ||
                routeDrawInfo.Zoom != zoom)
            {
                routeDrawInfo = new GPSLocationsDrawInfo(projection, center, zoom, locations);
            }
            return routeDrawInfo;
        }
    }
}
