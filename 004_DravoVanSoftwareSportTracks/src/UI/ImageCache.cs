/*
 * Keeps a disk cache of web images under the common application data folder and fills
 * ImageSelector controls from it, downloading on thread-pool threads when a usable file is absent.
 * Callers first try RefreshSelectorImageFromCache and, when it returns false, call
 * DownloadImageAndSaveToCache with a callback that redraws the control. Three statics are shared
 * across threads: downloading holds cache paths with a queued or running download, missingUrls
 * holds URLs whose download failed, and downloadingLock lets only one download run at a time.
 * After each attempt the worker clears its downloading entry and posts the callback to the
 * control's thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals;
using System.Windows.Forms;
using System.Drawing;

namespace DravoVanSoftware.SportTracks.UI
{
    class ImageCache
    {
        /// <summary>
        /// Held for the whole load-and-save step, so queued downloads run one after another rather
        /// than in parallel.
        /// </summary>
        private static object downloadingLock = new object();
        /// <summary>
        /// Holds cache file paths, not URLs; an entry is added before queuing and removed by the
        /// worker, so the same file is never fetched twice at once.
        /// </summary>
        private static IList<string> downloading = new List<string>();
        /// <summary>
        /// Nothing in this class removes an entry, so a URL that fails once is not retried for the
        /// rest of the process.
        /// </summary>
        private static IList<string> missingUrls = new List<string>();

        /// <summary>
        /// Make an attempt to refresh the selectorPhoto with the specified photo if it is
        /// already cached in a known location
        /// </summary>
        /// <returns>true if we didn't need to download anything</returns>
        public static bool RefreshSelectorImageFromCache(IWebImage photo, DravoVanSoftware.Common.Visuals.ImageSelector selectorPhoto)
        {
            // An empty photo clears the selector and counts as done, so the caller starts no
            // download.
            if (photo == null || photo.Url == null || photo.Url.Length == 0)
            {
                selectorPhoto.ImageLocation = null;
                return true;
            }
            lock (missingUrls)
            {
                if (missingUrls.Contains(photo.Url))
                {
                    // A known-missing URL shows no image but keeps the URL as the select location;
                    // returning true keeps the caller from requesting it again.
                    selectorPhoto.ImageLocation = "";
                    selectorPhoto.ImageSelectLocation = photo.Url;
                    return true;
                }
            }
            string cacheFileName = null; 
            if (photo.ReferenceId != null)
               cacheFileName = ImageCacheLocation(photo);
            // A download in flight for this file will post a refresh when it ends, so the selector
            // is left alone; a null path (no ReferenceId) never counts as downloading.
            if (CurrentlyDownloading(cacheFileName))
            {
                return true;
            }
            if (cacheFileName != null && File.Exists(cacheFileName))
            {
                // check that it is a valid image
                try
                {
                    // The location is assigned before the validity check, so a file that fails it
                    // stays assigned while false sends the caller to download and overwrite it.
                    selectorPhoto.ImageLocation = cacheFileName;
                    selectorPhoto.ImageSelectLocation = photo.Url;
                    if (selectorPhoto.ImageLocationValid)
                    {
                        return true;
                    }
                }
                catch
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Make a request to acquire the given image and save it at the caches
        /// location. If the file previously existed and was invalid it will be
        /// overwritten. Calls refreshCallback asynchronously on image control
        /// if successful.
        /// </summary>
        public static void DownloadImageAndSaveToCache(Delegate refreshCallback, IWebImage photo, Control imageControl)
        {
            string cacheFileName = ImageCacheLocation(photo);
            lock (missingUrls)
            {
                if (missingUrls.Contains(photo.Url))
                {
                    return;
                }
            }
            lock (downloading)
            {
                // The check and the add share one lock, so two callers asking for the same file
                // queue only one work item.
                if (!downloading.Contains(cacheFileName))
                {
                    downloading.Add(cacheFileName);
                    ThreadPool.QueueUserWorkItem(new WaitCallback(DownloadImageCallback),
                        new DownloadImageThreadState(refreshCallback, photo, imageControl));
                }
            }
        }

        public static string ImageCacheLocation(IWebImage image)
        {
            return ImageCacheLocation(image, Application.ApplicationDataSubfolder);
        }

        public static string ImageCacheLocation(IWebImage image, string applicationDataSubfolder)
        {
            // Example: ReferenceId "abc" gives <common data folder>\<subfolder>\Web
            // Files\Images\abc.png.
            return Path.Combine(Path.Combine(Path.Combine(Path.Combine(
                EnvironmentSettings.CommonApplicationDataFolderPath, applicationDataSubfolder),
                "Web Files"), "Images"), image.ReferenceId + ".png");
        }

        public static bool Missing(IWebImage image)
        {
            lock (missingUrls)
            {
                if (missingUrls.Contains(image.Url))
                {
                    return true;
                }
            }
            return false;
        }

        class DownloadImageThreadState
        {
            public Delegate RefreshCallback;
            public IWebImage Photo;
            public Control ImageControl;

            public DownloadImageThreadState(Delegate refreshCallback, IWebImage photo, Control imageControl)
            {
                this.RefreshCallback = refreshCallback;
                this.Photo = photo;
                this.ImageControl = imageControl;
            }
        }

        private static void DownloadImageCallback(Object stateObj)
        {
            DownloadImageThreadState state = (DownloadImageThreadState) stateObj;
            Delegate refreshCallback = state.RefreshCallback;
            IWebImage photo = state.Photo;
            Control imageControl = state.ImageControl;

            string cacheFileName = ImageCacheLocation(photo);

            lock (downloadingLock)
            {
                Image image = null;
                try
                {
                    if (ImageSelector.LoadImage(photo.Url, new Size(800, 800), out image)) {
                       if (!Directory.Exists(Path.GetDirectoryName(cacheFileName))) {
                          Directory.CreateDirectory(Path.GetDirectoryName(cacheFileName));
                       }
                       // The folder is created first because Image.Save does not create missing
                       // directories.
                       image.Save(cacheFileName);
                    }
                    else
                    {
                        image = null;
                    }
                }
                catch
                {
                    image = null;
                }
                // A false return from LoadImage and any exception from loading, creating the
                // folder or saving all land here and mark the URL missing.
                if (image == null)
                {
                    lock (missingUrls)
                    {
                        if (!missingUrls.Contains(photo.Url))
                        {
                            missingUrls.Add(photo.Url);
                        }
                    }
                }
            }
            // Removed only after the file is written, so CurrentlyDownloading reports true until
            // the cache file is complete.
            lock (downloading)
            {
                downloading.Remove(cacheFileName);
            }
            try
            {
                // Posts the callback to the control's UI thread with the photo as its argument,
                // whether or not the download worked; exceptions, such as a control with no
                // handle, are swallowed.
                imageControl.BeginInvoke(refreshCallback, photo);
            }
            catch
            {
                
            }
        }

        private static bool CurrentlyDownloading(string cacheFileName)
        {
            if (cacheFileName == null || cacheFileName.Length == 0)
            {
                return false;
            }
            lock (downloading)
            {
                if (downloading.Contains(cacheFileName))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
