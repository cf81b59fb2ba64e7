using DravoVanSoftware.SportTracks.MapServer.Terraserver.com.microsoft.terraserver;

namespace DravoVanSoftware.SportTracks.MapServer.Terraserver.Services
{
    /// <summary>
    /// One tile of the service; this is the map image handed to the map's ready listener. Tiles
    /// are told apart by their key.
    /// </summary>
    class MapTileInfo
    {
        private readonly TileId tileId;
        private readonly string key;

        public MapTileInfo(TileId tileId)
        {
            // A copy, since callers reuse one TileId while walking the tile grid.
            this.tileId = new TileId();
            this.tileId.Theme = tileId.Theme;
            this.tileId.Scale = tileId.Scale;
            this.tileId.Scene = tileId.Scene;
            this.tileId.X = tileId.X;
            this.tileId.Y = tileId.Y;
            key = TileKey(tileId);
        }

        public TileId TileId
        {
            get { return tileId; }
        }

        public string Key
        {
            get { return key; }
        }

        /// <summary>
        /// Theme, scale, scene, X and Y, for example "1-Scale1m-10-2752-26410".
        /// </summary>
        public static string TileKey(TileId tileId)
        {
            return tileId.Theme + "-" + tileId.Scale + "-" + tileId.Scene + "-" + tileId.X + "-" + tileId.Y;
        }
    }
}
