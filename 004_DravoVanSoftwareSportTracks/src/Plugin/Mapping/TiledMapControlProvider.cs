/*
 * Adapts a tile provider into a map-control provider. Id and Name pass straight through from the
 * wrapped tile provider, and each CreateControl call builds a new tiled image control over that
 * same provider.
 */
using System;

using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;

namespace DravoVanSoftware.SportTracks.Plugin.Mapping
{
    class TiledMapControlProvider : IMapControlProvider
    {
        private IMapTileProvider mapTileProvider;

        public TiledMapControlProvider(IMapTileProvider mapTileProvider)
        {
            this.mapTileProvider = mapTileProvider;
        }

        public virtual Guid Id
        {
            get { return mapTileProvider.Id; }
        }

        public virtual string Name 
        {
            get { return mapTileProvider.Name; }
        }

        public IMapControl CreateControl()
        {
            return new TiledImageMapControl(mapTileProvider);
        }
    }
}
