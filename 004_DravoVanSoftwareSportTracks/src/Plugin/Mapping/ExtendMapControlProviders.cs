/*
 * Supplies the host with this plugin's map control providers; the property builds and returns a
 * new empty array on each read, so the plugin adds none.
 */
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Mapping;

namespace DravoVanSoftware.SportTracks.Plugin.Mapping
{
    class ExtendMapControlProviders : IExtendMapControlProviders

    {
        #region IExtendMapControlProviders Members

        public IList<IMapControlProvider> MapControlProviders
        {
            get { return new IMapControlProvider[0] {}; }
        }

        #endregion
    }
}
