using System;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.Common.Data.GPS;
using System.Drawing.Drawing2D;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Services.GoogleMaps
{

// A MapProvider class that provides a Google Map 
[System.Runtime.InteropServices.ComVisible(true)]
internal class StreetMapProvider : BaseMapProvider, IMapProvider, IMapProjection
{

    public StreetMapProvider() : base(MapTileInfo.TileType.Street)
    {
    }

    // should be unique
    public Guid Id
    {
        // A new Guid is built on every call, but always with the same value, so saved references
        // to this provider keep matching.
        get { return new Guid("b94ce88e-b8a6-11db-96ed-005056c00008"); }
    }

    // Should be friendly text for GUI
    public string Name
    {
        get
        {
            return Resources.Services_GoogleMaps_StreetMapProvider_Name_Text;
        }
    }


}
}
