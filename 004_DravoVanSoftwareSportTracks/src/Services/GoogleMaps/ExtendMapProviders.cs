/*
 * Exposes the Google Maps providers to the host's map extension points by forwarding both the map
 * provider list and the tile provider list to the shared GoogleMapsServer instance.
 */
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;

namespace DravoVanSoftware.SportTracks.Services.GoogleMaps
{
    class ExtendMapProviders : IExtendMapProviders, IExtendMapTileProviders
    {
        /// <summary>
        /// No list is stored here; each get reads the singleton again.
        /// </summary>
        public IList<IMapProvider> MapProviders
        {
            get { return GoogleMapsServer.Instance.MapProviders; }
        }

        /// <summary>
        /// The same maps for the tiled map control.
        /// </summary>
        public IList<IMapTileProvider> MapTileProviders
        {
            get { return GoogleMapsServer.Instance.MapTileProviders; }
        }
    }
}
