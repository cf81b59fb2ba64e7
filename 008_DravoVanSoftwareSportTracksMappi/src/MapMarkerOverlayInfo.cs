/*
 * Bundles a map marker with its GPS location, icon and clickable flag in a COM-visible object
 * whose getters report coordinates and display settings, plus a slot for an arbitrary object
 * attached later.
 */
using System.Runtime.InteropServices;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.SportTracks.Mapping.Google
{
    [ComVisible(true)]
    public class MapMarkerOverlayInfo
    {
        private readonly MapMarker mapMarker;
        private readonly IGPSLocation location;
        private readonly MapIcon icon;
        private readonly bool clickable;
        /// <summary>
        /// Holds whatever object a caller passes to SetImplObject; it stays null until then, and
        /// this class only stores and returns it.
        /// </summary>
        private object impl;

        public MapMarkerOverlayInfo(MapMarker mapMarker, IGPSLocation location, MapIcon icon, bool clickable)
        {
            this.mapMarker = mapMarker;
            this.location = location;
            this.icon = icon;
            this.clickable = clickable;
        }

        public MapMarker GetMapMarker()
        {
            return mapMarker;
        }

        /// <summary>
        /// Coordinates are read from the location on each call rather than copied at construction.
        /// </summary>
        public double lat()
        {
            return location.LatitudeDegrees;
        }

        public double lng()
        {
            return location.LongitudeDegrees;
        }

        public MapIcon Icon()
        {
            return icon;
        }

        public bool Clickable()
        {
            return clickable;
        }

        /// <summary>
        /// Unlike the clickable flag fixed at construction, visibility is read from the marker on
        /// every call.
        /// </summary>
        public bool Visible()
        {
            return mapMarker.Visible;
        }

        public object GetImplObject()
        {
            return impl;
        }

        public void SetImplObject(object impl)
        {
            this.impl = impl;
        }
    }
}
