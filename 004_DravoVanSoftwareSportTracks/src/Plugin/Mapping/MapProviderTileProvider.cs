/*
 * Adapts a map provider of the older interface to the tile-provider interface. It forwards id,
 * name, zoom limits and queue size, and acts as its own projection by passing coordinate
 * conversions through with the zoom clamped into the provider's range. Drawing goes through a
 * wrapper listener kept per caller listener in a dictionary, and each DrawMap records the view it
 * draws before handing the wrapper to the old provider. When the old provider later reports an
 * image ready, the wrapper finds that image's pixel rectangle in the last recorded view, converts
 * its corners to GPS coordinates and invalidates that region on the caller's listener.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;
using OldMapProvider = DravoVanSoftware.Common.Visuals.Fitness.GPS.IMapProvider;
using OldReadyListener = DravoVanSoftware.Common.Visuals.Fitness.GPS.IMapImageReadyListener;

namespace DravoVanSoftware.SportTracks.Plugin.Mapping
{
    /// <summary>
    /// Offers a map provider of the older form as a tile provider, drawn in the provider's own
    /// projection. A ready image repaints the area the provider reports for it.
    /// </summary>
    class MapProviderTileProvider : IMapTileProvider, IMapProjection
    {
        private OldMapProvider provider;
        /// <summary>
        /// One wrapper per caller listener, created on its first draw and reused afterwards, so the
        /// old provider is given the same listener object for the same caller each time.
        /// </summary>
        private Dictionary<IMapImageReadyListener, ReadyListener> listeners = new Dictionary<IMapImageReadyListener, ReadyListener>();

        public MapProviderTileProvider(OldMapProvider provider)
        {
            this.provider = provider;
        }

        public Guid Id { get { return provider.Id; } }
        public string Name { get { return provider.Name; } }
        /// <summary>
        /// The projection is this object, so map projections go through GPSToPixel and PixelToGPS
        /// below with their zoom clamping.
        /// </summary>
        public IMapProjection MapProjection { get { return this; } }
        public double MinimumZoom { get { return provider.MinZoomLevel; } }
        public double MaximumZoom { get { return provider.MaxZoomLevel; } }
        public bool SupportsFractionalZoom { get { return provider.FractionalZoom; } }
        public int DownloadQueueSize { get { return provider.DownloadQueueSize; } }

        public int DrawMap(IMapImageReadyListener readyListener, Graphics graphics, Rectangle drawRectangle, Rectangle clipRectangle, IGPSLocation center, double zoomLevel)
        {
            ReadyListener listener;
            // The lookup, the insertion and the view update happen together under the dictionary's
            // lock; the wrapper also locks itself because its ready callback reads the same view.
            lock (listeners)
            {
                if (!listeners.TryGetValue(readyListener, out listener))
                {
                    listener = new ReadyListener(provider, readyListener);
                    listeners.Add(readyListener, listener);
                }
                // The view of the last draw is where a later ready image is placed.
                listener.SetView(drawRectangle, center, zoomLevel);
            }
            // The old provider receives the wrapper, not the caller's listener, and its return
            // value is passed back unchanged.
            return provider.DrawMap(listener, graphics, drawRectangle, clipRectangle, center, zoomLevel);
        }

        public void Refresh(Rectangle drawRectangle, IGPSLocation center, double zoomLevel)
        {
            provider.Refresh(drawRectangle, center, zoomLevel);
        }

        public Point GPSToPixel(IGPSLocation origin, double zoomLevel, IGPSLocation gps)
        {
            return provider.GPSToPixel(origin, ClampZoom(zoomLevel), gps);
        }

        public IGPSLocation PixelToGPS(IGPSLocation origin, double zoomLevel, Point pixel)
        {
            return provider.PixelToGPS(origin, ClampZoom(zoomLevel), pixel);
        }

        // The provider knows only its own zoom levels; the route arrows also project a few levels finer.
        private double ClampZoom(double zoomLevel)
        {
            // Example: with levels 1 to 17, a zoom of 19 becomes 17, 0.5 becomes 1 and 12.3 stays
            // 12.3.
            return Math.Max(provider.MinZoomLevel, Math.Min(provider.MaxZoomLevel, zoomLevel));
        }

        /// <summary>
        /// Holds the latest drawn view of one caller listener and turns the old provider's ready
        /// notices into GPS regions for that listener.
        /// </summary>
        private class ReadyListener : OldReadyListener
        {
            private OldMapProvider provider;
            private IMapImageReadyListener listener;
            private Rectangle drawRectangle;
            /// <summary>
            /// Null until the first SetView, which NotifyMapImageReady uses to recognise that no
            /// view has been drawn yet.
            /// </summary>
            private IGPSLocation center;
            private double zoomLevel;

            public ReadyListener(OldMapProvider provider, IMapImageReadyListener listener)
            {
                this.provider = provider;
                this.listener = listener;
            }

            public void SetView(Rectangle drawRectangle, IGPSLocation center, double zoomLevel)
            {
                lock (this)
                {
                    this.drawRectangle = drawRectangle;
                    this.center = center;
                    this.zoomLevel = zoomLevel;
                }
            }

            /// <summary>
            /// Turns the image's client rectangle into the bounds it covers; images outside the
            /// view are ignored.
            /// </summary>
            public void NotifyMapImageReady(object mapImage)
            {
                Rectangle view;
                IGPSLocation viewCenter;
                double zoom;
                // All three fields are copied under the lock, so a SetView running at the same
                // time cannot mix the rectangle of one view with the center or zoom of another.
                lock (this)
                {
                    view = drawRectangle;
                    viewCenter = center;
                    zoom = zoomLevel;
                }
                // A notice that arrives before any view was recorded has no placement, so it is
                // dropped.
                if (viewCenter == null)
                    return;
                Rectangle rect = provider.MapImagePixelRect(mapImage, view, viewCenter, zoom);
                if (rect.IsEmpty)
                    return;
                // Client pixels become offsets from the view's center, the projection's origin.
                int cx = view.X + view.Width / 2;
                // Example: a view at (0, 0) sized 800 by 600 has its center at (400, 300); an
                // image rectangle whose top-left corner is (100, 50) becomes the offset (-300,
                // -250).
                int cy = view.Y + view.Height / 2;
                IGPSLocation northWest = provider.PixelToGPS(viewCenter, zoom, new Point(rect.Left - cx, rect.Top - cy));
                IGPSLocation southEast = provider.PixelToGPS(viewCenter, zoom, new Point(rect.Right - cx, rect.Bottom - cy));
                // The top-left and bottom-right corners give the north-west and south-east bounds,
                // so only the image's area is invalidated, not the whole view.
                listener.InvalidateRegion(new GPSBounds(northWest, southEast));
            }
        }
    }
}
