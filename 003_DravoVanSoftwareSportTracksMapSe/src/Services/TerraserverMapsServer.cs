/*
 * Serves map tiles for the map providers, first from a PNG file cache on disk and otherwise by
 * queuing a download. A lazily created singleton starts a background thread that builds the web
 * service client. Until that thread finishes, tiles are neither queued nor fetched. Tile keys
 * recorded through AddNoTile are kept in a locked dictionary, so DrawTile stops asking for them.
 * Most public members return at once when the host application reference is null, which is the
 * state left after shutdown.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web.Services.Protocols;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.SportTracks.MapServer.Terraserver.com.microsoft.terraserver;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.MapServer.Terraserver.GPS;

namespace DravoVanSoftware.SportTracks.MapServer.Terraserver.Services
{
    internal class TerraserverMapsServer
    {
        static TerraserverMapsServer instance;

        /// <summary>
        /// The first access creates the instance and starts the connect thread. Callers get the
        /// instance back before the client exists.
        /// </summary>
        public static TerraserverMapsServer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TerraserverMapsServer();
                    instance.Connect();
                }
                return instance;
            }
        }

        /// <summary>
        /// Keys of tiles known to have no image. Used as a set (values are always true) and only
        /// touched under a lock on itself.
        /// </summary>
        private Dictionary<string, bool> noTiles = new Dictionary<string, bool>();
        private MapTileDownloadQueue mapTileDownloadQueue = new MapTileDownloadQueue();

        private IMapProvider[] mapProviders = new IMapProvider[]
        {
            new DravoVanSoftware.SportTracks.MapServer.Terraserver.MapProvider.AerialMapProvider(),
            new DravoVanSoftware.SportTracks.MapServer.Terraserver.MapProvider.UrbanMapProvider(),
            new DravoVanSoftware.SportTracks.MapServer.Terraserver.MapProvider.TopoMapProvider()
        };

        /// <summary>
        /// Builds a new list on each read, in aerial, urban, topo order, filtered by the current
        /// option flags. An unchecked option simply leaves its provider out.
        /// </summary>
        public System.Collections.Generic.IList<IMapProvider> MapProviders
        {
            get
            {
                IList<IMapProvider> mapProviders = new System.Collections.Generic.List<IMapProvider>();
                if (TerraserverPlugin.Instance.ShowAerial) mapProviders.Add(this.mapProviders[0]);
                if (TerraserverPlugin.Instance.ShowUrban) mapProviders.Add(this.mapProviders[1]);
                if (TerraserverPlugin.Instance.ShowTopo) mapProviders.Add(this.mapProviders[2]);
                return mapProviders;
            }
        }

        // Terraserver might block; asynchronously connect
        Thread terraserverConnectThread;
        TerraService terraserver;

        public TerraserverMapsServer()
        {
        }

        /// <summary>
        /// Loads a tile from the filesystem cache, or queues it for download if returns false
        /// </summary>
        /// <returns>true to indicate the tile image was loaded or couldn't be found, false if it was queued and you don't have the tile yet</returns>
        public bool DrawTile(IMapImageReadyListener listener, Graphics graphics, TileId tid, Point tilePt, int tileSize)
        {
            // Returning true when no application is set tells the caller not to wait for a tile.
            if (TerraserverPlugin.Instance.Application == null)
                return true;

            try
            {
                string tileKey = MapTileInfo.TileKey(tid);

                lock (noTiles)
                {
                    // A known-missing tile counts as handled, so no further download is queued for
                    // it.
                    if (noTiles.ContainsKey(tileKey))
                    {
                        return true;
                    }
                }

                MapTileInfo mapTileInfo = new MapTileInfo(tid);

                Image image = LoadImageFromCache(mapTileInfo);

                if (image != null)
                {
                    graphics.DrawImage(image, tilePt.X, tilePt.Y, tileSize, tileSize);
                    // Image.FromFile keeps the file locked while the image lives, so disposing it
                    // right after drawing frees the cache file for later rewrites.
                    image.Dispose();
                    return true;
                }
                // While the connect thread has not yet set the client, nothing is queued and the
                // method falls through to return false.
                if (terraserver != null)
                {
                    // download tile and cache it
                    mapTileDownloadQueue.DownloadTile(listener, mapTileInfo); // provide the listener to notify when download completes
                    return false;
                }
            }
            catch
            {
            }

            // Also reached when any step above throws, so a failure looks the same as a pending
            // tile.
            return false;
        }

        /// <summary>
        /// Writes the image as PNG at the tile's cache path, creating the folder if needed and
        /// clearing any previous file at that path first. Any error is swallowed.
        /// </summary>
        public void SaveImageToCache(MapTileInfo tileInfo, Image image)
        {
            if (TerraserverPlugin.Instance.Application == null)
                return;

            try
            {
                if (image != null)
                {
                    string tileCacheFilename = MapTileCacheFileLocation(tileInfo);
                    if (tileCacheFilename == null)
                    {
                        return;
                    }

                    string folder = System.IO.Path.GetDirectoryName(tileCacheFilename);
                    if (!System.IO.Directory.Exists(folder))
                    {
                        System.IO.Directory.CreateDirectory(folder);
                    }

                    DeleteCachedTile(tileCacheFilename);
                    image.Save(tileCacheFilename, System.Drawing.Imaging.ImageFormat.Png);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Duplicate keys are ignored, so calling this repeatedly for one tile is harmless.
        /// </summary>
        public void AddNoTile(MapTileInfo tileInfo)
        {
            if (TerraserverPlugin.Instance.Application == null)
                return;

            string tileKey = tileInfo.Key;

            lock (noTiles)
            {
                if (!noTiles.ContainsKey(tileKey))
                {
                    noTiles.Add(tileKey, true);
                }
            }
        }

        public void ClearDownloadQueue()
        {
            if (TerraserverPlugin.Instance.Application == null)
                return;

            mapTileDownloadQueue.ClearDownloadQueue();
        }

        public void AbortDownloadThreads()
        {
            if (TerraserverPlugin.Instance.Application == null)
                return;
            
            mapTileDownloadQueue.AbortDownloadThreads();
        }

        public int DownloadQueueSize
        {
            get
            {
                return mapTileDownloadQueue.DownloadQueueSize;
            }
        }

        /// <summary>
        /// The queue is cleared before its threads are aborted, and then dropped. TerraserverPlugin
        /// calls this before it stores the null application, so the guards in the two calls still
        /// pass.
        /// </summary>
        public void Shutdown()
        {
            ClearDownloadQueue();
            AbortDownloadThreads();
            mapTileDownloadQueue = null;
        }

        /// <summary>
        /// Returns an empty array instead of failing when the client is not yet available.
        /// </summary>
        public byte[] GetTile(TileId tileId)
        {
            if (terraserver != null)
                return terraserver.GetTile(tileId);
            else
                return new byte[0];
        }

        /// <summary>
        /// Returns null when there is no cache folder, when there is no file, or when loading
        /// fails, and DrawTile then tries a download.
        /// </summary>
        private Image LoadImageFromCache(MapTileInfo tileInfo)
        {
            string tileCacheFilename = MapTileCacheFileLocation(tileInfo);
            if (tileCacheFilename == null)
            {
                return null;
            }

            try
            {
                if (System.IO.File.Exists(tileCacheFilename))
                {
                    return Image.FromFile(tileCacheFilename);
                }
            }
            catch
            {

            }

            return null;
        }

        public void DeleteCachedTile(string tileCacheFilename)
        {
            if (System.IO.File.Exists(tileCacheFilename))
            {
                try
                {
                    System.IO.File.Delete(tileCacheFilename);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Builds root/theme/scale/Scene{n}/X-Y with no file extension. For example, theme 1, scale
        /// Scale4m, scene 13 and tile (100, 200) give root\Aerial\Scale4m\Scene13\100-200.
        /// </summary>
        private string MapTileCacheFileLocation(MapTileInfo tileInfo)
        {
            string folder = TerraserverPlugin.Instance.MapTileCacheRootFolder;
            if (folder == null)
            {
                return null;
            }

            string theme = "Unknown";
            switch (tileInfo.TileId.Theme)
            {
                case 1:
                    theme = "Aerial";
                    break;
                case 2:
                    theme = "Topo";
                    break;
                case 3:
                    theme = "Relief";
                    break;
                case 4:
                    theme = "Urban";
                    break;
            }

            return System.IO.Path.Combine(System.IO.Path.Combine(folder, theme, tileInfo.TileId.Scale.ToString(), "Scene" + tileInfo.TileId.Scene), tileInfo.TileId.X + "-" + tileInfo.TileId.Y);
        }

        private void Connect()
        {
            // The new thread copies the caller's culture and UI culture, so it formats and
            // localizes the same way as the thread that started it.
            terraserverConnectThread = new Thread(new ThreadStart(ConnectToTerraserverThread));
            terraserverConnectThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            terraserverConnectThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            terraserverConnectThread.Start();
        }

        /// <summary>
        /// Runs on the connect thread. It sets the shared client field, which other threads check
        /// for null. A failure leaves that field null, so tiles are never queued.
        /// </summary>
        public void ConnectToTerraserverThread()
        {
            try
            {
                terraserver = new TerraService();
                // if the server doesn't respond in time, we'll time out
                terraserver.Timeout = 2000;
                // The proxy comes from the host's internet settings, which requires the
                // application to be set already.
                terraserver.Proxy = TerraserverPlugin.Instance.GetWebProxy();
            }
            catch
            {
            }
            finally
            {
                terraserverConnectThread = null;
            }
        }
    }
}
