using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Util;
using System.Drawing;

namespace DravoVanSoftware.SportTracks.UI.Views.Routes
{
  class RouteImageThumbnailCache
  {
    #region Singleton

    static RouteImageThumbnailCache instance;
    public static RouteImageThumbnailCache Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new RouteImageThumbnailCache();
        }
        return instance;
      }
    }

    #endregion

    #region Private Properties

    IDictionary<string, Image> imageCache = new Dictionary<string, Image>();
    IList<string> queued = new List<string>();

    #endregion

    #region Public Method

    /// <summary>
    /// Return the image for the specified web image.  If a file is cached, this uses it.
    /// If not cached, it returns webImage's thumbnail, queueing a background process to download the file.
    /// Models can see when image is available and become dirty, thus redrawing.
    /// </summary>
    /// <param name="webImage"></param>
    /// <returns></returns>
    public Image LoadImage(IWebImage webImage)
    {
      Image img = null;
      if (imageCache.ContainsKey(webImage.Url))
      {
        img = imageCache[webImage.Url];
      }
      else
      {
        string fileName = ImageCacheLocation(webImage);
        if (fileName != null && File.Exists(fileName))
        {
          // A file that fails to load is fetched again, and the new copy replaces it on disk.
          try
          {
            // Disk copies are scaled to 100x100 here, although downloads are taken at 250x250.
            ImageSelector.LoadImage(fileName, new Size(100, 100), out img);
            lock (imageCache)
            {
              imageCache.Add(webImage.Url, img);
            }
          }
          catch 
          {
            // If there is a problem loading the image fallback to trying to download again
            return QueueDownload(webImage);
          }
        }
        else
        {
          return QueueDownload(webImage);
        }
      }
      return img;
    }

    public void ClearCache()
    {
      // Only memory is cleared; files on disk stay and are reloaded on the next request.
      lock (imageCache) imageCache.Clear();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Queue the download the specified image url
    /// </summary>
    /// <param name="webImage"></param>
    /// <returns></returns>
    Image QueueDownload(IWebImage webImage)
    {
      Image img;
      lock (queued) 
      {
        // Url is the key, so repeated calls while a download is pending only return the
        // placeholder and never start a second work item.
        if (!queued.Contains(webImage.Url))
        {
          queued.Add(webImage.Url);
          ThreadPool.QueueUserWorkItem(new WaitCallback(DownloadImage), webImage);
        }

        img = CommonResources.Images.Camera32;
      }
      return img;
    }

    /// <summary>
    /// Download a file
    /// </summary>
    /// <param name="state"></param>
    void DownloadImage(object state)
    {
      IWebImage imageRef = (IWebImage)state;
      try
      {
        Image image;
        if (ImageSelector.LoadImage(imageRef.Url, new Size(250, 250), out image))
        {
          string fileName = ImageCacheLocation(imageRef);
          if (!Directory.Exists(Path.GetDirectoryName(fileName)))
          {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
          }
          // Nothing signals completion; the next LoadImage call finds this file on disk and caches
          // it in memory.
          image.Save(fileName);
        } 
        else 
        {
          lock (imageCache)
          {
            imageCache.Add(imageRef.Url, image);
          }
        }
      }
      catch
      {
      }

      // The entry is removed whether the work item succeeded or threw, so a later LoadImage call
      // can queue the same Url again.
      lock (queued)
        queued.Remove(imageRef.Url);
    }

    /// <summary>
    /// return our proper file system location for the image we want to
    /// load.
    /// We save images based on the Web Image's Reference ID
    /// </summary>
    /// <param name="image"></param>
    /// <returns></returns>
    static string ImageCacheLocation(IWebImage image)
    {
      // The file is named by ReferenceId, while the memory cache is keyed by Url.
      return Path.Combine(Path.Combine(Path.Combine(Path.Combine(EnvironmentSettings.CommonApplicationDataFolderPath, Application.ApplicationDataSubfolder), "Web Files"), "Images"), image.ReferenceId + ".png");
    }

    #endregion
  }
}
