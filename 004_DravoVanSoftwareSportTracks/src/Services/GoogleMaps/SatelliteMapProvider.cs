/*
 * Defines the Google satellite map provider, which passes the satellite tile type to
 * BaseMapProvider and adds a fixed identity, a localized display name and a minimum zoom level.
 */
using System;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;

namespace DravoVanSoftware.SportTracks.Services.GoogleMaps
{
    class SatelliteMapProvider : BaseMapProvider, IMapProvider, IMapProjection
    {
        #region Public Functions
        public SatelliteMapProvider() : base(MapTileInfo.TileType.Satellite)
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Each get builds a new Guid, but from a constant string, so the Id is equal across calls.
        /// </summary>
        public Guid Id { get { return new Guid("39a01afc-b8a6-11db-96ed-005056c00008"); } }
        public string Name { get { return Properties.Resources.Services_GoogleMaps_SatelliteMapProvider_Name_Text; } }
        public double MinZoomLevel { get { return -4; } }
        #endregion
        }
}
