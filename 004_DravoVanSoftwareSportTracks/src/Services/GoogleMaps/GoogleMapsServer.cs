/*
 * Serves street and satellite map tiles from one shared tile server, which keeps a cache keyed per
 * tile and a download queue, and adapts each map provider to the tiled map control's tile provider
 * interface. One GoogleMapsServer, created on first use, holds both provider arrays in matching
 * order. The tiled control draws through GoogleMapTileProvider.DrawMap, which hands the wrapped
 * provider a ReadyListener for that control. When a tile that DrawTile queued has been saved, its
 * MapTileInfo reaches that listener, which turns it into GPS bounds with TileBounds and asks the
 * control to repaint that area. Static helpers wrap columns and build cache keys and URLs the same
 * way for every call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;

using IMapTileProvider = DravoVanSoftware.Common.Visuals.Mapping.IMapTileProvider;

namespace DravoVanSoftware.SportTracks.Services.GoogleMaps
{
    /// <summary>
    /// Street and satellite map tiles: the providers, the tile cache on disk and the downloads.
    /// Tile zooms are the inverted ones of the map providers (the world is 2^(17 - zoom) tiles
    /// wide); the tile service is asked for zoom 17 - zoom at the address of the
    /// GoogleMaps_TileUrl setting ({0} layer, {1} column, {2} row, {3} service zoom).
    /// </summary>
    internal class GoogleMapsServer
    {
        /// <summary>
        /// Created on the first read of Instance and then kept for the rest of the program.
        /// </summary>
        private static GoogleMapsServer instance;

        public static GoogleMapsServer Instance
        {
            get
            {
                if (instance == null)
                    instance = new GoogleMapsServer();
                return instance;
            }
        }

        /// <summary>
        /// Shared by both providers, so the cache queries, DrawTile and the queue members all see
        /// the same cache and the same download queue.
        /// </summary>
        private TileImageServer server = new TileImageServer("Google");
        private IMapProvider[] mapProviders;
        private IMapTileProvider[] mapTileProviders;

        private GoogleMapsServer()
        {
            // mapTileProviders[i] wraps mapProviders[i], so both arrays list the street provider
            // first, then the satellite one.
            mapProviders = new IMapProvider[] { new StreetMapProvider(), new SatelliteMapProvider() };
            mapTileProviders = new IMapTileProvider[mapProviders.Length];
            for (int i = 0; i < mapProviders.Length; i++)
                mapTileProviders[i] = new GoogleMapTileProvider(mapProviders[i]);
        }

        /// <summary>
        /// The providers for the older route panel.
        /// </summary>
        public IList<IMapProvider> MapProviders
        {
            // A new list on each call, so a caller that changes it leaves the internal array as it
            // is.
            get { return new List<IMapProvider>(mapProviders); }
        }

        /// <summary>
        /// The same providers for the tiled map control.
        /// </summary>
        public IList<IMapTileProvider> MapTileProviders
        {
            get { return new List<IMapTileProvider>(mapTileProviders); }
        }

        /// <summary>
        /// The address of one tile; columns outside the world wrap around.
        /// </summary>
        public static string TileUrl(int x, int y, double zoom, MapTileInfo.TileType type)
        {
            MapTileInfo tile = new MapTileInfo(WrapX(x, zoom), y, zoom, type);
            // Satellite gives layer s, terrain gives p, and any other type gives m.
            string layer = type == MapTileInfo.TileType.Satellite ? "s" : (type == MapTileInfo.TileType.Terrain ? "p" : "m");
            return string.Format(Properties.Settings.Default.GoogleMaps_TileUrl, layer, tile.X, tile.Y, 17 - tile.Zoom);
        }

        /// <summary>
        /// The area a tile covers.
        /// </summary>
        public static IGPSBounds TileBounds(MapTileInfo tile)
        {
            // Uses the zoom as given, without the rounding WrapX applies; for zoom 15, n is 4, so
            // tile (0,0) spans longitude -180 to -90 and latitude about 85.05 down to about 66.51.
            double n = Math.Pow(2, 17 - tile.Zoom);
            return new GPSBounds(TileCorner(tile.X, tile.Y, n), TileCorner(tile.X + 1, tile.Y + 1, n));
        }

        public bool IsTileCached(int x, int y, double zoom, MapTileInfo.TileType type)
        {
            // The key holds the wrapped column, so x = -1 and x = 3 at zoom 15 look up the same
            // cached tile.
            return server.IsTileCached(TileKey(x, y, zoom, type));
        }

        public void DeleteCachedTile(int x, int y, double zoom, MapTileInfo.TileType type)
        {
            server.DeleteCachedTile(TileKey(x, y, zoom, type));
        }

        /// <summary>
        /// Draws the tile from the cache, or queues its download and returns false; the listener
        /// hears of the tile (a MapTileInfo) once it is saved.
        /// </summary>
        public bool DrawTile(IMapImageReadyListener listener, Graphics graphics, int x, int y, double zoom, MapTileInfo.TileType type, Point tilePt, int tileSize)
        {
            // Built before the call so the delegate reports the wrapped column; with a null
            // listener the tile is still fetched, but nobody is told.
            MapTileInfo tile = new MapTileInfo(WrapX(x, zoom), y, zoom, type);
            return server.DrawTile(graphics, TileKey(x, y, zoom, type), TileUrl(x, y, zoom, type), tilePt, tileSize,
                delegate()
                {
                    if (listener != null)
                        listener.NotifyMapImageReady(tile);
                });
        }

        public void ClearDownloadQueue()
        {
            server.ClearDownloadQueue();
        }

        public int DownloadQueueSize
        {
            get { return server.DownloadQueueSize; }
        }

        public void Shutdown()
        {
            // Only the pending downloads are dropped; tiles already in the cache stay.
            ClearDownloadQueue();
        }

        private static string TileKey(int x, int y, double zoom, MapTileInfo.TileType type)
        {
            MapTileInfo tile = new MapTileInfo(WrapX(x, zoom), y, zoom, type);
            // Type, zoom, wrapped column and row, separated by slashes, identify one cached tile.
            return tile.Type + "/" + tile.Zoom + "/" + tile.X + "/" + tile.Y;
        }

        private static int WrapX(int x, double zoom)
        {
            // A fractional zoom is rounded up before the world width is taken, and any zoom below
            // -2 counts as -2, which caps the width at 2^19; for zoom 14.5, n = 2^(17 - 15) = 4.
            int n = (int)Math.Pow(2, 17 - Math.Ceiling(Math.Max(-2, zoom)));
            // The added n and the second % keep the result in 0..n-1 even for negative x: x = -1
            // with n = 4 gives 3, and x = 5 gives 1.
            return ((x % n) + n) % n;
        }

        private static IGPSLocation TileCorner(int x, int y, double n)
        {
            double longitude = x / n * 360.0 - 180.0;
            // Inverse Mercator: row 0 is the top edge near 85.05 degrees north, row n/2 is the
            // equator and row n is the bottom edge.
            double latitude = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y / n))) * 180.0 / Math.PI;
            return new GPSLocation((float)latitude, (float)longitude);
        }
    }

    /// <summary>
    /// Mercator of 256-pixel tiles at zoom 17 - zoomLevel.
    /// </summary>
    internal class GoogleMapProjection : IMapProjection, DravoVanSoftware.Common.Visuals.Mapping.IMapProjection
    {
        public Point GPSToPixel(IGPSLocation origin, double zoomLevel, IGPSLocation gps)
        {
            // The provider's zoom level is turned back into the service zoom before projecting,
            // the same 17 - zoom that the tile URLs use.
            return DravoVanSoftware.Common.Visuals.Mapping.MercatorMapProjection.GPSToPixel(GoogleMapsPlugin.TileSize, origin, 17 - zoomLevel, gps);
        }

        public IGPSLocation PixelToGPS(IGPSLocation origin, double zoomLevel, Point pixel)
        {
            return DravoVanSoftware.Common.Visuals.Mapping.MercatorMapProjection.PixelToGPS(GoogleMapsPlugin.TileSize, origin, 17 - zoomLevel, pixel);
        }
    }

    /// <summary>
    /// A street or satellite provider as a tile provider of the tiled map control: a ready tile
    /// repaints the area it covers.
    /// </summary>
    internal class GoogleMapTileProvider : IMapTileProvider
    {
        private IMapProvider provider;
        private GoogleMapProjection projection = new GoogleMapProjection();
        /// <summary>
        /// Holds one wrapper for each control listener and reuses it on every draw, so the wrapped
        /// provider always gets the same object for the same control.
        /// </summary>
        private Dictionary<DravoVanSoftware.Common.Visuals.Mapping.IMapImageReadyListener, ReadyListener> listeners =
            new Dictionary<DravoVanSoftware.Common.Visuals.Mapping.IMapImageReadyListener, ReadyListener>();

        public GoogleMapTileProvider(IMapProvider provider)
        {
            this.provider = provider;
        }

        public Guid Id { get { return provider.Id; } }
        public string Name { get { return provider.Name; } }
        public DravoVanSoftware.Common.Visuals.Mapping.IMapProjection MapProjection { get { return projection; } }
        public double MinimumZoom { get { return provider.MinZoomLevel; } }
        public double MaximumZoom { get { return provider.MaxZoomLevel; } }
        public bool SupportsFractionalZoom { get { return provider.FractionalZoom; } }
        public int DownloadQueueSize { get { return provider.DownloadQueueSize; } }

        public int DrawMap(DravoVanSoftware.Common.Visuals.Mapping.IMapImageReadyListener readyListener, Graphics graphics, Rectangle drawRectangle, Rectangle clipRectangle, IGPSLocation center, double zoomLevel)
        {
            ReadyListener listener;
            // The lookup and the add happen under one lock, so two calls for a new listener can't
            // both add a wrapper.
            lock (listeners)
            {
                if (!listeners.TryGetValue(readyListener, out listener))
                {
                    listener = new ReadyListener(readyListener);
                    listeners.Add(readyListener, listener);
                }
            }
            return provider.DrawMap(listener, graphics, drawRectangle, clipRectangle, center, zoomLevel);
        }

        public void Refresh(Rectangle drawRectangle, IGPSLocation center, double zoomLevel)
        {
            provider.Refresh(drawRectangle, center, zoomLevel);
        }

        private class ReadyListener : IMapImageReadyListener
        {
            private DravoVanSoftware.Common.Visuals.Mapping.IMapImageReadyListener listener;

            public ReadyListener(DravoVanSoftware.Common.Visuals.Mapping.IMapImageReadyListener listener)
            {
                this.listener = listener;
            }

            public void NotifyMapImageReady(object mapImage)
            {
                // Only MapTileInfo objects, which DrawTile reports, lead to a repaint; the tile's
                // area goes to the control as GPS bounds.
                if (mapImage is MapTileInfo)
                    listener.InvalidateRegion(GoogleMapsServer.TileBounds((MapTileInfo)mapImage));
            }
        }
    }
}
