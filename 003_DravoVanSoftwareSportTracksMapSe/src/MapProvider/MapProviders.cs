/*
 * Three map providers that differ only in the MapThemeType passed to BaseMapProvider, a fixed Id
 * and a display name from resources.
 */
using System;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.SportTracks.MapServer.Terraserver.Properties;

namespace DravoVanSoftware.SportTracks.MapServer.Terraserver.MapProvider
{
    /// <summary>
    /// Aerial photo tiles of the service.
    /// </summary>
    public class AerialMapProvider : BaseMapProvider, IMapProvider
    {
        public AerialMapProvider() : base(MapThemeType.Aerial) { }

        public Guid Id
        {
            // A new Guid is parsed from the same constant on each read, so the Id never changes.
            // The three Ids differ only in the last digit of the first group.
            get { return new Guid("6df1f651-b8a5-11db-96ed-005056c00008"); }
        }

        public string Name
        {
            // Looked up on each read, so it follows Resources.Culture, or the current UI culture
            // when that is null.
            get { return Resources.AerialMapProvider_Name; }
        }
    }

    /// <summary>
    /// Urban area photo tiles of the service.
    /// </summary>
    public class UrbanMapProvider : BaseMapProvider, IMapProvider
    {
        public UrbanMapProvider() : base(MapThemeType.Urban) { }

        public Guid Id
        {
            get { return new Guid("6df1f652-b8a5-11db-96ed-005056c00008"); }
        }

        public string Name
        {
            get { return Resources.UrbanMapProvider_Name; }
        }
    }

    /// <summary>
    /// Topographic map tiles of the service.
    /// </summary>
    public class TopoMapProvider : BaseMapProvider, IMapProvider
    {
        public TopoMapProvider() : base(MapThemeType.Topo) { }

        public Guid Id
        {
            get { return new Guid("6df1f653-b8a5-11db-96ed-005056c00008"); }
        }

        public string Name
        {
            get { return Resources.TopoMapProvider_Name; }
        }
    }
}
