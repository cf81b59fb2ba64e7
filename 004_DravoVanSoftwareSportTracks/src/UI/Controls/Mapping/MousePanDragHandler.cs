using System;
using System.Drawing;
using DravoVanSoftware.Common.Visuals.Mapping;
using System.IO;
using System.Net;
using System.Threading;
using System.Runtime.InteropServices;
using Cursors = System.Windows.Forms.Cursors;
using Cursor = System.Windows.Forms.Cursor;
using Control = System.Windows.Forms.Control;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping
{
  /// <summary>
  /// Used to perform mouse drag based panning on a map.  Used in several Map Control pointer modes.
  /// </summary>
  internal class MousePanDragHandler
  {
    /// <summary>
    /// Reading each proxy's Cursor here queues the background load for non-standard cursors, so a
    /// loaded cursor can be ready by the first hover or drag.
    /// </summary>
    public MousePanDragHandler(IMapControl mapControl)
    {
      this.mapControl = mapControl;
      draggableCursorProxy = new MapCursorProxy(draggableCursor);
      Cursor tmp = draggableCursorProxy.Cursor;  // Start grabbing the cursor early so it's cached when needed

      draggingCursorProxy = new MapCursorProxy(draggingCursor);
      tmp = draggingCursorProxy.Cursor;
    }

    public bool CanDrag
    {
      get
      {
        return canDrag;
      }
      set
      {
        canDrag = value;
      }
    }

    /// <summary>
    /// Cursor used when mouse is over draggable map.
    /// </summary>
    public MapCursor DraggableCursor
    {
      get
      {
        return draggableCursor;
      }
      set
      {
        // Proxies are compared by Css, so an equal value keeps the current proxy and its loaded
        // cursor. A null value throws here.
        if (draggableCursor.Css != value.Css)
        {
          // Dispose frees only a cursor the proxy loaded itself. Standard cursors and the
          // AppStarting placeholder are never disposed.
          draggableCursorProxy.Dispose();
          draggableCursor = value;
          draggableCursorProxy = new MapCursorProxy(draggableCursor);
          Cursor tmp = draggableCursorProxy.Cursor;  // Start grabbing the cursor early so it's cached when needed
        }
      }
    }

    /// <summary>
    /// Cursor used when dragging via the mouse.
    /// </summary>
    public MapCursor DraggingCursor
    {
      get
      {
        return draggingCursor;
      }
      set
      {
        if (draggingCursor.Css != value.Css)
        {
          draggingCursorProxy.Dispose();
          draggingCursor = value;
          draggingCursorProxy = new MapCursorProxy(draggingCursor);
          Cursor tmp = draggingCursorProxy.Cursor;  // Start grabbing the cursor early so it's cached when needed
        }
      }
    }

    public bool IsDragging
    {
      get
      {
        return (panDragInfo != null);
      }
    }

    public bool HasMoved
    {
      get
      {
        // If we haven't started dragging yet, this would have to be false, so just cover that eventuality in addition to the quast-panning
        return (panDragInfo != null && panDragInfo.HasMoved);
      }
    }

    /// <summary>
    /// When CanDrag is false no drag info is created, so IsDragging stays false and HandleDragging
    /// returns false.
    /// </summary>
    public void StartDragging()
    {
      if (canDrag)
      {
        Point p = Control.MousePosition;
        panDragInfo = new MouseDragInfo(p);
      }
    }

    public bool HandleDragging()
    {
      if (panDragInfo == null)
      {
        return false;    // need to start dragging before it can be handled
      }
      else
      {
        try
        {
          Point point = Control.MousePosition;

          // A dead zone of 2 pixels applies only before the first pan. A 2 px move is ignored and
          // a 3 px move pans. After that, every change pans.
          if (panDragInfo.HasMoved || (Math.Abs(panDragInfo.Last.X - point.X) > 2 || Math.Abs(panDragInfo.Last.Y - point.Y) > 2))
          {
            Point offset = new Point((point.X - panDragInfo.Last.X), (point.Y - panDragInfo.Last.Y));
            float startLatitude = mapControl.Center.LatitudeDegrees;
            float startLongitude = mapControl.Center.LongitudeDegrees;
            IGPSLocation newDragCenter =
              MapUtils.CalculateOffsetLocation(mapControl.MapProjection, mapControl.Zoom, mapControl.Center, offset);

            // Last is not updated here, so a move that cannot shift the center adds to the offset
            // for the next call.
            if (startLatitude == newDragCenter.LatitudeDegrees &&
              startLongitude == newDragCenter.LongitudeDegrees)
            {
              return false;
            }

            mapControl.PanBy(offset);

            // Last is a Point field, not a property, so assigning X and Y changes the stored value
            // in place.
            panDragInfo.Last.X = point.X;
            panDragInfo.Last.Y = point.Y;
            if (!panDragInfo.HasMoved)
            {
              panDragInfo.HasMoved = true;
            }
          }
        }
        catch
        {
        }

        // Returns true for any drag in progress, even when nothing panned or an exception was
        // swallowed.
        return true;
      }
    }

    public void EndDragging()
    {
      panDragInfo = null;
    }

    
    public MapCursorProxy DraggableCursorProxy
    {
      get
      {
        return draggableCursorProxy;
      }
    }

    public MapCursorProxy DraggingCursorProxy
    {
      get
      {
        return draggingCursorProxy;
      }
    }
    
    [DllImport("user32.dll")]
    private static extern IntPtr LoadCursorFromFile(String fileName);

    /// <summary>
    /// Wraps a MapCursor. A standard cursor is returned directly. Any other cursor is loaded once
    /// on a thread-pool thread.
    /// </summary>
    public class MapCursorProxy
    {
      private object cursorLock = new object();

      public MapCursorProxy(MapCursor mapCursor)
      {
        this.mapCursor = mapCursor;
      }

      public void Dispose()
      {
        lock (cursorLock)
        {
          if (disposeCursor && this.cursor != null)
          {
            disposeCursor = false;
            this.cursor.Dispose();
            this.cursor = null;
          }
        }
      }

      /// <summary>
      /// The first call returns AppStarting and queues a load. Because the cursor is then non-null,
      /// a failed load is never retried and the placeholder stays.
      /// </summary>
      public Cursor Cursor
      {
        get
        {
          if (mapCursor.StandardCursor != null)
          {
            return mapCursor.StandardCursor;
          }
          else
          {
            // Once a load sets disposeCursor, the loaded cursor is returned without taking the
            // lock.
            if (disposeCursor)
            {
              return cursor;
            }
            else
            {
              lock (cursorLock)
              {
                if (this.cursor == null)
                {
                  this.cursor = Cursors.AppStarting;
                  ThreadPool.QueueUserWorkItem(new WaitCallback(LoadCursor));
                }
                return this.cursor;
              }
            }
          }
        }
      }

      private void LoadCursor(object state)
      {
        String url = mapCursor.CursorUrl;
        // An empty URL leaves the AppStarting placeholder in place.
        if (url.Length == 0)
        {
          // No cursor
          return;
        }

        if (url.StartsWith("file://"))
        {
          // LoadCursorFromFile takes a local path, not a file URI.
          url = new Uri(url).LocalPath;

          lock (cursorLock)
          {
            // The http request is a little clunky when loading from the file system, so we give the file:// option.  This may fail if the cursor file doesn't work with windows built-in cursor loading, so it's safer to use this from a web url, where we load data directly into a stream
            IntPtr handle = LoadCursorFromFile(url);
            // A zero handle means the OS could not load the file, so the placeholder stays.
            if (handle != IntPtr.Zero)
            {
              this.cursor = new Cursor(handle);
              disposeCursor = true;
            }
          }
        }  // end of if using "file:" protocol
        else
        {
          try
          {
            // Use the web site's cursor file...
            bool status = true;
            HttpWebRequest request = ConnectionUtils.CreateHttpWebRequest(url, 30);
            using (Stream remoteStream = request.GetResponse().GetResponseStream())
            {
              // Copy the network data into a memory stream, then load into the cursor
              using (MemoryStream cursorData = new MemoryStream())
              {
                byte[] buffer = new byte[256];
                int bytesRead = remoteStream.Read(buffer, 0, buffer.Length);
                DateTime timeStart = DateTime.Now;
                while (0 < bytesRead && status != false)
                {
                  cursorData.Write(buffer, 0, bytesRead);
                  bytesRead = remoteStream.Read(buffer, 0, buffer.Length);

                  TimeSpan loading = (DateTime.Now - timeStart);
                  // The time limit is checked only after each read returns, so a read that blocks
                  // is not cut short. Data read past 30 seconds is discarded.
                  if (30 < loading.TotalSeconds)
                  {
                    // abort
                    status = false;
                  }
                }
                if (status)
                {
                  // The Cursor(Stream) constructor reads from the current position, which sits at
                  // the end after copying.
                  cursorData.Position = 0;
                  lock (cursorLock)
                  {
                    this.cursor = new Cursor(cursorData);
                    disposeCursor = true;
                  }
                }
              }  // end of use cursorData
            }  // end of use remoteStream
          }
          catch
          {
            // Failure to load the cursor leaves the temporary cursor in place
          }
        }  // end of using http protocol
      }

      private MapCursor mapCursor;

      private Cursor cursor;
      private bool disposeCursor;
    }

    /// <summary>
    /// Store information about when the mouse button last went down.
    /// Used for map control panning.
    /// </summary>
    internal class MouseDragInfo
    {
      public MouseDragInfo(Point pt)
      {
        this.Last.X = pt.X;
        this.Last.Y = pt.Y;
      }

      public Point Last = new Point(0, 0);
      public bool HasMoved = false;
    }

    private IMapControl mapControl;

    private bool canDrag = true;

    private MapCursor draggableCursor = MapCursor.DefaultDraggableCursor;
    private MapCursor draggingCursor = MapCursor.DefaultDraggingCursor;
    private MapCursorProxy draggableCursorProxy;
    private MapCursorProxy draggingCursorProxy;
    private MouseDragInfo panDragInfo = null;
  }
}
