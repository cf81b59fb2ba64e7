using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;

namespace DravoVanSoftware.SportTracks.Services.GoogleMaps
{
    class ExtendMapProviders : IExtendMapProviders
    {
        /// <summary>
        /// Returns the shared server's list on each get, so callers see that list rather than a
        /// snapshot.
        /// </summary>
        public IList<IMapProvider> MapProviders
        {
            get { return GoogleMapsServer.Instance.MapProviders; }
        }
    }
}
