/*
 * Limits map tile downloads to ten worker threads at once and holds further requests in a pending
 * list. DownloadTile starts a download right away when a slot is free and queues it otherwise. A
 * repeat request for a tile key that is already pending moves that entry to the front, and a
 * repeat for a key already running is ignored. Each worker fetches the tile bytes from
 * TerraserverMapsServer, caches the decoded image and calls DownloadComplete. DownloadComplete
 * frees the slot, starts the most recently queued request and then notifies the listener. The
 * pending list and the running dictionary are shared between threads and each has its own monitor;
 * when both are held, downloading is entered first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Drawing;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.SportTracks.MapServer.Terraserver.Services
{
    internal class MapTileDownloadQueue
    {
        /// <summary>
        /// Cap on running downloads; once the dictionary holds this many, new requests wait in
        /// downloadQueue.
        /// </summary>
        int maxThreads = 10;
        /// <summary>
        /// Pending requests. The end of the list is served first, so it behaves as a stack.
        /// </summary>
        IList<DownloadTileInfo> downloadQueue = new List<DownloadTileInfo>();
        /// <summary>
        /// Running downloads keyed by tile key, so each key has at most one active thread.
        /// </summary>
        IDictionary<string, DownloadTileInfo> downloading = new Dictionary<string, DownloadTileInfo>();

        public void DownloadTile(IMapImageReadyListener listener, MapTileInfo tileInfo)
        {
            try
            {
                try
                {
                    // Both locks are held across the whole check-then-act so a tile cannot slip
                    // between pending and running. Entering downloading before downloadQueue
                    // matches DownloadComplete, and keeping that order prevents the two from
                    // deadlocking.
                    Monitor.Enter(downloading);
                    Monitor.Enter(downloadQueue);
                    DownloadTileInfo queInfo = QueueContains(tileInfo);
                    // A repeat request does not record its own listener, so only the listener from
                    // the first request for the key is notified.
                    if (queInfo != null || downloading.ContainsKey(tileInfo.Key))
                    {
                        // A pending duplicate is moved to the end of the list, which makes it the
                        // next to start. A running duplicate is left alone.
                        if (queInfo != null)
                            ReQueue(queInfo);
                        return;
                    }
                    else
                    {
                        DownloadTileInfo downloadInfo = new DownloadTileInfo(this, listener, tileInfo);
                        // Example: with ten downloads running, an eleventh request is queued
                        // instead of getting a thread.
                        if (downloading.Count >= maxThreads)
                            AddToQueue(downloadInfo.TileKey, downloadInfo);
                        else
                        {
                            downloading.Add(downloadInfo.TileKey, downloadInfo);
                            downloadInfo.StartDownload();
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }
            finally
            {
                Monitor.Exit(downloadQueue);
                Monitor.Exit(downloading);
            }
        }

        /// <summary>
        /// Drops pending requests only; running downloads continue and still call back.
        /// </summary>
        public void ClearDownloadQueue()
        {
            try
            {
                Monitor.Enter(downloadQueue);
                downloadQueue.Clear();
            }
            finally
            {
                    Monitor.Exit(downloadQueue);
            }
        }
        /// <summary>
        /// Aborts every running worker thread and forgets those downloads, while pending requests
        /// stay in downloadQueue.
        /// </summary>
        public void AbortDownloadThreads()
        {
            try
            {
                Monitor.Enter(downloading);
                foreach (DownloadTileInfo downloadInfo in downloading.Values)
                    downloadInfo.StopDownload();
                downloading.Clear();
            }
            finally
            {
                Monitor.Exit(downloading);
            }
        }
        public int DownloadQueueSize
        {
            get
            {
                // Counts pending plus running requests, so 3 queued and 10 running give 13. The
                // locks are taken one after the other, so the total is not a single snapshot.
                int count = 0;
                try
                {
                    Monitor.Enter(downloadQueue);
                    count += downloadQueue.Count;
                }
                finally
                {
                    Monitor.Exit(downloadQueue);
                }
                try
                {
                    Monitor.Enter(downloading);
                    count += downloading.Count;
                }
                finally
                {
                    Monitor.Exit(downloading);
                }
                return count;
            }
        }

        /// <summary>
        /// Appends to the end, the position GetLastFromQueue takes from next. The caller holds the
        /// downloadQueue lock.
        /// </summary>
        void AddToQueue(string key, DownloadTileInfo downloadInfo)
        {
            downloadQueue.Add(downloadInfo);
        }
        /// <summary>
        /// Linear scan by tile key that returns null when the tile is not pending.
        /// </summary>
        DownloadTileInfo QueueContains(MapTileInfo tileInfo)
        {
            string key = tileInfo.Key;
            foreach (DownloadTileInfo downloadInfo in downloadQueue)
            {
                if (downloadInfo.TileKey == key)
                    return downloadInfo;
            }
            return null;
        }
        void ReQueue(DownloadTileInfo downloadInfo)
        {
            //only one tile w/ same key should be in the queue at a time
            //the newest entry moves to the bottom
            downloadQueue.Remove(downloadInfo);
            // Since the last entry is started first, the moved entry becomes the top priority.
            downloadQueue.Add(downloadInfo);
        }
        //call back from one of the downloading threads when a download is finished
        void DownloadComplete(DownloadTileInfo downloadInfo, bool bSuccessful)
        {
            try
            {
                try
                {
                    // Runs on the worker thread that finished, taking the locks in the same order
                    // as DownloadTile.
                    Monitor.Enter(downloading);
                    Monitor.Enter(downloadQueue);
                    downloading.Remove(downloadInfo.TileKey);
                    // A failed fetch is passed to TerraserverMapsServer.AddNoTile along with its
                    // tile info.
                    if (!bSuccessful)
                        TerraserverMapsServer.Instance.AddNoTile(downloadInfo.TileInfo);
                    //if we aren't downloading enough threads, start the next one up
                    if (downloadQueue.Count > 0 && downloading.Count < maxThreads)
                    {
                        // Only one queued request is started per completion, which keeps the
                        // running count at or below maxThreads.
                        DownloadTileInfo lastEntry = GetLastFromQueue();
                        downloading.Add(lastEntry.TileKey, lastEntry);
                        lastEntry.StartDownload();
                    }
                }
                catch (System.Exception)
                {
                }
            }
            finally
            {
                Monitor.Exit(downloadQueue);
                Monitor.Exit(downloading);
            }
            //notify is outside the lock so it can prioritze things that need it
            downloadInfo.Listener.NotifyMapImageReady(downloadInfo.TileInfo);

        }
        DownloadTileInfo GetLastFromQueue()
        {
            // Takes the newest pending entry; the caller has already checked that the list is not
            // empty.
            DownloadTileInfo downloadInfo = downloadQueue[downloadQueue.Count - 1];
            downloadQueue.Remove(downloadInfo);
            return downloadInfo;
        }

        /// <summary>
        /// One tile request. It keeps the listener, the tile, its key and its worker thread, and it
        /// reports back to the owning queue when done.
        /// </summary>
        class DownloadTileInfo
        {
            MapTileDownloadQueue queue;
            IMapImageReadyListener listener;
            MapTileInfo tileInfo;
            string tileKey;

            Thread thread;

            public DownloadTileInfo(MapTileDownloadQueue queue, IMapImageReadyListener listener, MapTileInfo tileInfo)
            {
                this.queue = queue;
                this.listener = listener;
                this.tileInfo = tileInfo;
                // The key is read once here, so every dictionary lookup uses the value seen at
                // construction.
                this.tileKey = tileInfo.Key;
            }

            public IMapImageReadyListener Listener { get { return listener; } }
            public MapTileInfo TileInfo { get { return tileInfo; } }
            public string TileKey { get { return tileKey; } }

            public void StartDownload()
            {
                // Each download runs DownloadAndSaveTile on a dedicated thread.
                thread = new Thread(new ThreadStart(DownloadAndSaveTile));
                thread.Start();
            }
            public void StopDownload()
            {
                try
                {
                    if (thread != null)
                    {
                        // Exceptions from aborting are swallowed so that AbortDownloadThreads can
                        // carry on through the remaining entries.
                        thread.Abort();
                        thread = null;
                    }
                }
                catch { }
            }

            private void DownloadAndSaveTile()
            {
                bool bSuccess = true;
                Image img = null;
                try
                {
                    // GetTile returns raw bytes that are decoded into an Image. A throw during
                    // either the fetch or the decode counts as a failure.
                    img = Image.FromStream(new MemoryStream(TerraserverMapsServer.Instance.GetTile(tileInfo.TileId)));
                }
                catch (System.Exception)
                {
                    //blank tiles from server
                    bSuccess = false;
                }
                if (bSuccess && img != null)
                {
                    // Only a successfully decoded image is written to the cache.
                    TerraserverMapsServer.Instance.SaveImageToCache(tileInfo, img);
                }
                // The image is disposed here once the cache call has returned.
                if(img != null)
                    img.Dispose();
                thread = null;
                // Reports back on this worker thread. DownloadComplete takes the queue locks,
                // frees this slot and may start another download.
                queue.DownloadComplete(this,bSuccess);
            }

        }

    }
}
