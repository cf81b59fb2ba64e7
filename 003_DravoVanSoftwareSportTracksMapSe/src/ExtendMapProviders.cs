using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.SportTracks.MapServer.Terraserver.Services;

namespace DravoVanSoftware.SportTracks.MapServer.Terraserver
{
    /// <summary>
    /// Hands the service's maps the user chose to show to the program.
    /// </summary>
    class ExtendMapProviders : IExtendMapProviders
    {
        public IList<IMapProvider> MapProviders
        {
            get { return TerraserverMapsServer.Instance.MapProviders; }
        }
    }
}
