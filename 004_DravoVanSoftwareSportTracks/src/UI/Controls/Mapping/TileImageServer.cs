using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping
{
    /// <summary>
    /// Disk cache and download queue of map tile images. A tile is known by a key that is also its
    /// relative cache file path; a missing tile is queued with its URL and fetched by up to
    /// MaxThreads worker threads, newest request first, and the ready callback is run when it is
    /// saved. Tiles the server has no image for are remembered and not asked for again.
    /// </summary>
    internal class TileImageServer
    {
        private const int MaxThreads = 6;
        private const int TimeoutSeconds = 20;

        private string cacheFolderName;
        private List<Request> queue = new List<Request>();
        private Dictionary<string, Request> downloading = new Dictionary<string, Request>();
        private Dictionary<string, bool> noTiles = new Dictionary<string, bool>();

        private class Request
        {
            public string Key;
            public string Url;
            public Action Ready;
        }

        /// <param name="cacheFolderName">Sub-folder of the tile cache root for this server's tiles.</param>
        public TileImageServer(string cacheFolderName)
        {
            this.cacheFolderName = cacheFolderName;
        }

        /// <summary>
        /// Root folder of the tile caches; settable so tests can use a folder of their own.
        /// </summary>
        public static string CacheRootFolder
        {
            get
            {
                if (cacheRootFolder == null)
                {
                    cacheRootFolder = Path.Combine(Path.Combine(EnvironmentSettings.CommonApplicationDataFolderPath,
                        Application.ApplicationDataSubfolder), "Map Tiles");
                }
                return cacheRootFolder;
            }
            set { cacheRootFolder = value; }
        }
        private static string cacheRootFolder;

        public string CacheFile(string key)
        {
            return Path.Combine(Path.Combine(CacheRootFolder, cacheFolderName), key.Replace('/', Path.DirectorySeparatorChar) + ".png");
        }

        public bool IsTileCached(string key)
        {
            lock (noTiles)
            {
                if (noTiles.ContainsKey(key))
                    return true;
            }
            return File.Exists(CacheFile(key));
        }

        public void DeleteCachedTile(string key)
        {
            lock (noTiles)
            {
                noTiles.Remove(key);
            }
            try
            {
                string file = CacheFile(key);
                if (File.Exists(file))
                    File.Delete(file);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Draws the cached tile stretched to tileSize at tilePt and returns true; a tile the server
        /// has none for also returns true. Otherwise queues the download and returns false.
        /// </summary>
        public bool DrawTile(Graphics graphics, string key, string url, Point tilePt, int tileSize, Action ready)
        {
            lock (noTiles)
            {
                if (noTiles.ContainsKey(key))
                    return true;
            }
            string file = CacheFile(key);
            if (File.Exists(file))
            {
                try
                {
                    using (FileStream stream = File.OpenRead(file))
                    using (Image image = Image.FromStream(stream))
                    {
                        graphics.DrawImage(image, tilePt.X, tilePt.Y, tileSize, tileSize);
                    }
                    return true;
                }
                catch (Exception)
                {
                    // A damaged file is fetched again.
                    DeleteCachedTile(key);
                }
            }
            Queue(key, url, ready);
            return false;
        }

        public void ClearDownloadQueue()
        {
            lock (queue)
            {
                queue.Clear();
            }
        }

        /// <summary>
        /// Queued plus running downloads.
        /// </summary>
        public int DownloadQueueSize
        {
            get
            {
                lock (queue)
                {
                    return queue.Count + downloading.Count;
                }
            }
        }

        private void Queue(string key, string url, Action ready)
        {
            lock (queue)
            {
                if (downloading.ContainsKey(key))
                    return;
                queue.RemoveAll(delegate(Request r) { return r.Key == key; });
                queue.Add(new Request { Key = key, Url = url, Ready = ready });
                StartNext();
            }
        }

        // Called with the queue locked.
        private void StartNext()
        {
            while (queue.Count > 0 && downloading.Count < MaxThreads)
            {
                Request request = queue[queue.Count - 1];
                queue.RemoveAt(queue.Count - 1);
                downloading.Add(request.Key, request);
                Thread thread = new Thread(delegate() { Download(request); });
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private void Download(Request request)
        {
            bool saved = false;
            try
            {
                // The program's proxy settings apply once the application runs.
                HttpWebRequest webRequest = Application.Instance != null
                    ? ConnectionUtils.CreateHttpWebRequest(request.Url, TimeoutSeconds)
                    : (HttpWebRequest)WebRequest.Create(request.Url);
                webRequest.Timeout = TimeoutSeconds * 1000;
                // One connection per download thread, so downloads of one server don't wait on each other.
                webRequest.ServicePoint.ConnectionLimit = Math.Max(webRequest.ServicePoint.ConnectionLimit, 2 * MaxThreads);
                using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (MemoryStream data = new MemoryStream())
                {
                    stream.CopyTo(data);
                    // The bytes are stored as they came: images are only decoded on the thread that
                    // draws them. A file that doesn't decode is dropped and fetched again then.
                    string file = CacheFile(request.Key);
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    string partFile = file + "." + Thread.CurrentThread.ManagedThreadId + ".part";
                    File.WriteAllBytes(partFile, data.ToArray());
                    if (File.Exists(file))
                        File.Delete(file);
                    File.Move(partFile, file);
                    saved = true;
                }
            }
            catch (WebException ex)
            {
                // The server answered that it has no such tile: don't ask again this session.
                HttpWebResponse response = ex.Response as HttpWebResponse;
                if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                {
                    lock (noTiles)
                    {
                        noTiles[request.Key] = true;
                    }
                    saved = true;
                }
            }
            catch (Exception)
            {
            }
            lock (queue)
            {
                downloading.Remove(request.Key);
                StartNext();
            }
            if (saved && request.Ready != null)
            {
                try
                {
                    request.Ready();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
