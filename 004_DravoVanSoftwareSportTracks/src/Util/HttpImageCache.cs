/*
 * Keeps a process-wide cache of images fetched by URL, loading each one on a background thread so
 * callers never block. GetImage returns a cached image or null, and queues any URL it has not
 * seen. Only one download runs at a time: each finished download stores its result, raises
 * ImageDownloaded so listeners can call GetImage again, then starts the next queued URL. All queue
 * and cache lists are guarded by locking cachedImages. Usage counters call DisposeImage once the
 * last user releases a URL, and DisposeImage marks queued or in-flight URLs so their late result
 * is discarded.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;

namespace DravoVanSoftware.SportTracks.Util
{
  class HttpImageCache
  {
    public class ImageDownloadedEventArgs
    {
      public string Url;

      public ImageDownloadedEventArgs(String url)
      {
        Url = url;
      }
    }

    public delegate void ImageDownloadedEventHandler(object sender, ImageDownloadedEventArgs e);

    public event ImageDownloadedEventHandler ImageDownloaded;

    /// <summary>
    /// Pending URLs in request order; DownloadNextUrl always takes index 0.
    /// </summary>
    IList<String> urlsToDownload = new List<String>();
    IList<String> urlsDownloading = new List<String>();
    IDictionary<String, Image> cachedImages = new Dictionary<String, Image>();
    /// <summary>
    /// URLs disposed while queued or in flight; the download thread consumes such an entry instead
    /// of caching the image.
    /// </summary>
    IList<String> removedBeforeDownloadEnds = new List<String>();
    /// <summary>
    /// Reference counts per URL, kept by IncrementUsage and DecrementUsage.
    /// </summary>
    IDictionary<string, int> usagesOfMapIconUrl = new Dictionary<string, int>();
    string mapCacheUrl;
    private static HttpImageCache instance = null;

    private static string PROTOCOL_FILE = "file://";
    private static string PROTOCOL_HTTP = "http://";


    private HttpImageCache()
    {
      String folder = MapIconCache.ImageCacheFolder;
      // Absolute file URI of the map icon folder; DisposeImage checks whether a URL starts with
      // it.
      mapCacheUrl = new Uri(folder).AbsoluteUri;
    }

    public static HttpImageCache Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new HttpImageCache();
        }
        return instance;
      }
    }

    public Image GetImage(String url)
    {
      if (url == null || url.Length == 0) return null;
      lock (cachedImages)
      {
        if (cachedImages.ContainsKey(url))
        {
          // A failed download is stored as null, so such a URL keeps returning null here and is
          // not fetched again.
          return cachedImages[url];
        }
        if (!urlsToDownload.Contains(url)
          && !urlsDownloading.Contains(url) && !removedBeforeDownloadEnds.Contains(url))
        {
          urlsToDownload.Add(url);
          // Starts the chain only when idle; otherwise the running thread picks this URL up after
          // its current download.
          if (urlsDownloading.Count == 0) DownloadNextUrl();
        }
      }
      // The caller gets null until the image arrives and ImageDownloaded fires for this URL.
      return null;
    }

    internal void DisposeImage(string url)
    {
      if (url == null || url.Length == 0) return;

      //only map icons are cached by the app for the whole app runtime
      if (url.IndexOf(mapCacheUrl) == 0) return;

      lock (cachedImages)
      {
        if (cachedImages.ContainsKey(url))
        {
          if(cachedImages[url] != null) cachedImages[url].Dispose();

          if (urlsToDownload.Contains(url))
          {
            urlsToDownload.Remove(url);
            removedBeforeDownloadEnds.Add(url);
          }

          if (urlsDownloading.Contains(url))
          {
            //Add this will be checked when the url is downloaded
            removedBeforeDownloadEnds.Add(url);
          }

          cachedImages.Remove(url);
        }
      }
    }

    private void DownloadNextUrl()
    {
      if (urlsToDownload.Count == 0) return;
      String url = null;

      url = urlsToDownload[0];
      urlsToDownload.RemoveAt(0);
      urlsDownloading.Add(url);

      Thread thread = new Thread(delegate()
      {
        Image image = DownloadImage(url);

        lock (cachedImages)
        {
          urlsDownloading.Remove(url);
          if (!cachedImages.ContainsKey(url))
          {
            // A URL disposed during its download is not cached, and its marker is removed so a
            // later GetImage can queue it again.
            if (!removedBeforeDownloadEnds.Contains(url))
            {
              cachedImages.Add(url, image);
            }
            else
            {
              removedBeforeDownloadEnds.Remove(url);
            }
          }
        }

        //this should be outside the lock
        //the event handler will use the GetImage function, possibly entering here again
        ImageDownloaded(this, new ImageDownloadedEventArgs(url));

        lock (cachedImages)
        {
          // Runs under the lock so that queue changes from GetImage cannot interleave; with an
          // empty queue it returns without starting a thread.
          DownloadNextUrl();
        }
      });

      thread.IsBackground = true;
      thread.Start();
    }

    private static Image DownloadImage(String url)
    {
      // Paths with neither prefix fall through to the plain file loader.
      if (IsProtocol(PROTOCOL_HTTP, url)) return ImageFromHttp(url);
      if (IsProtocol(PROTOCOL_FILE, url)) return CopyImage(ImageFromFile(new Uri(url).LocalPath));

      return CopyImage(ImageFromFile(url));
    }

    private static Image ImageFromHttp(String url)
    {
      try
      {
        WebRequest myWebRequest = WebRequest.Create(url);
        myWebRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;
        WebResponse myWebResponse = myWebRequest.GetResponse();
        using (Stream stream = myWebResponse.GetResponseStream())
        using (MemoryStream memStream = new MemoryStream())
        {
          byte[] buffer = new byte[2048];
          int read = stream.Read(buffer, 0, buffer.Length);
          while (read > 0)
          {
            memStream.Write(buffer, 0, read);
            read = stream.Read(buffer, 0, buffer.Length);
          }
          stream.Close();
          memStream.Position = 0;
          // GDI+ needs the source stream for the bitmap's whole lifetime, so the copy detaches the
          // returned image from the memory stream disposed below.
          using (Bitmap bitmap = new Bitmap(memStream))
          {
            return new Bitmap(bitmap);
          }
        }
      }
      catch
      {
        return null;
      }
    }

    private static Image ImageFromFile(string path)
    {
      try
      {
        return Image.FromFile(path);
      }
      catch
      {
        return null;
      }
    }

    private static Image CopyImage(Image original)
    {
      if (original == null) return null;
      try
      {
        // Cloning and then disposing the file-backed original releases the hold GDI+ keeps on the
        // file.
        Image image = (Image)original.Clone();
        return image;
      }
      catch
      {
        return null;
      }
      finally
      {
        original.Dispose();
      }
    }

    public void IncrementUsage(string mapIconImageUrl)
    {
      if (mapIconImageUrl == null || mapIconImageUrl.Length == 0) return;

      if (usagesOfMapIconUrl.ContainsKey(mapIconImageUrl))
        usagesOfMapIconUrl[mapIconImageUrl]++;
      else
        usagesOfMapIconUrl[mapIconImageUrl] = 1;
    }
    public void DecrementUsage(string mapIconImageUrl)
    {
      if (mapIconImageUrl == null || !usagesOfMapIconUrl.ContainsKey(mapIconImageUrl))
        return;

      // For example, two increments and then one decrement leave 1; the second decrement reaches
      // 0, disposes the image and drops the counter.
      int usages = --usagesOfMapIconUrl[mapIconImageUrl];
      if (usages == 0)
      {
        //no one is using this image anymore. Dispose it.
        DisposeImage(mapIconImageUrl);
        usagesOfMapIconUrl.Remove(mapIconImageUrl);
      }
    }

    static private bool IsProtocol(String protocol, String path)
    {
      return path != null && path.Length > protocol.Length && path.Substring(0, protocol.Length) == protocol;
    }
  }
}
