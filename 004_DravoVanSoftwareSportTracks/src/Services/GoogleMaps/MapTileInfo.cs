/*
 * Holds one map tile's column, row, whole-number zoom and tile type, and builds a dotted string
 * key from them; the static key builder rounds zoom the same way the constructor does.
 */
using System;

namespace DravoVanSoftware.SportTracks.Services.GoogleMaps
{
  internal class MapTileInfo
  {
    public enum TileType
    {
      Street,
      Satellite,
      Terrain
    }

    private int x;
    private int y;
    private int zoom;
    private TileType type;

    public MapTileInfo(int x, int y, double zoom, TileType type)
    {
      this.x = x;
      this.y = y;
      // Zoom is raised to at least -2 and then rounded up, so 3.2 becomes 4 and -5 becomes -2.
      this.zoom = (int)Math.Ceiling(Math.Max(-2, zoom));
      this.type = type;
    }

    public int X { get { return this.x; } }
    public int Y { get { return this.y; } }
    public int Zoom { get { return this.zoom; } }
    public TileType Type { get { return this.type; } }
    public string Key { get { return TileKey(this.x, this.y, this.zoom, this.type); } }

    public static string TileKey(int x, int y, double zoom, TileType type)
    {
      // Repeating the constructor's rounding lets a key built from a raw zoom match Key, e.g.
      // Street, 5, 7, 3.2 gives "Street.5.7.4".
      zoom = Math.Ceiling(Math.Max(-2, zoom));
      return type.ToString() + "." + x.ToString() + "." + y.ToString() + "." + zoom.ToString();
    }
  }
}
