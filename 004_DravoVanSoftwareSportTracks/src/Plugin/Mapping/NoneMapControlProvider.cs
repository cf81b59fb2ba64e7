using System;
using System.Drawing;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;

namespace DravoVanSoftware.SportTracks.Plugin.Mapping
{
    /// <summary>
    /// Map source that shows no map: the map control gets a tile provider that never draws or
    /// downloads anything.
    /// </summary>
    class NoneMapControlProvider : IMapControlProvider
    {
        private NoneTileProvider tileProvider = new NoneTileProvider(); 

        #region Public Methods
        public NoneMapControlProvider()
        {
        }
        #endregion

        #region IMapControlProvider Members
        public virtual Guid Id
        {
            get
            {
                // Id and name come from the tile provider so both always report the same identity.
                return tileProvider.Id; 
            }
        }

        public virtual string Name
        {
            get
            {
                return tileProvider.Name; 
            }
        }

        public IMapControl CreateControl()
        {
            return new TiledImageMapControl(tileProvider);
        }
        #endregion

        #region Internal Classes
        /// <summary>
        /// Tile provider that uses existing cached tiles but does not do any map downloads
        /// </summary>
        private class NoneTileProvider : IMapTileProvider
        {
            #region Public Methods
            #endregion

            #region IMapControlProvider Members
            public virtual Guid Id
            {
                get
                {
                    // The id is fixed so this source keeps the same identity between runs.
                    return new Guid("e58d3e2b-c44b-4f57-81e5-58d14d75c755"); 
                }
            }

            public virtual string Name
            {
                get
                {
                    return Properties.Resources.Visuals_MapControl_MapProvider_None_Text;
                }
            }
            #endregion

            #region IMapTileProvider Members
            public IMapProjection MapProjection
            {
                get { return projection; }
            }
            public double MinimumZoom
            {
                get { return Projection.MINZOOM; }
            }
            public double MaximumZoom
            {
                get {  return Projection.MAXZOOM; }
            }

            /// <summary>
            /// Flag that indicates whether the map provider supports fractional zoom levels.
            /// If it supports fractional zoom then the MapControl can setup discrete zoom levels,
            /// such as when switching between map providers.
            /// </summary>
            public bool SupportsFractionalZoom
            {
                // Reports fractional zoom support even though no tiles are ever drawn.
                get { return true; } 
            }

			/// <summary>
			/// Draws nothing, since there's nothing to download ever.
			/// </summary>
			/// <param name="readyListener"></param>
			/// <param name="graphics"></param>
			/// <param name="drawRect"></param>
			/// <param name="clipRect"></param>
			/// <param name="center"></param>
			/// <param name="zoom"></param>
			/// <returns></returns>
            public int DrawMap(IMapImageReadyListener readyListener, Graphics graphics, Rectangle drawRect, Rectangle clipRect, IGPSLocation center, double zoom)
            {
				// Returning 0 draws no tiles and queues no download, so the background shows
				// through at every zoom.
				return 0; // Just never draw a tile - leave the color underneath showing through
            }

            /// <summary>
            /// Allows a provider to remove stale entries from its cache.
            /// </summary>
            /// <param name="drawRect"></param>
            /// <param name="center"></param>
            /// <param name="zoom"></param>
            public void Refresh(Rectangle drawRect, IGPSLocation center, double zoom)
            {
            }

            /// <summary>
            /// Size of the download queue in bytes
            /// </summary>
            public int DownloadQueueSize
            {
                // Nothing is ever queued for download, so the queue is always empty.
                get { return 0; }
            }
            #endregion

            #region Private Fields
            IMapProjection projection = new Projection();
            #endregion
            #region Private Methods
            #endregion

            #region Internal Classes
            private class Projection : IMapProjection
            {
                /// <summary>
                /// Uses the usual 256-pixel tile size so pixel positions match those of tiled map
                /// providers.
                /// </summary>
                private const int TILESIZE = 256;
                public static double MINZOOM = -4; 
                public static double MAXZOOM = 17;

                #region IMapProjection Members
                public Point GPSToPixel(IGPSLocation origin, double zoomLevel, IGPSLocation gps)
                {
                    // The zoom passed on is MAXZOOM minus zoomLevel, so zoom 17 gives 0 and zoom
                    // 10 gives 7; the two methods must use the same inversion to round-trip.
                    return Common.Visuals.Mapping.MercatorMapProjection.GPSToPixel(TILESIZE, origin, MAXZOOM - zoomLevel, gps); 
                }

                public IGPSLocation PixelToGPS(IGPSLocation origin, double zoomLevel, Point pixel)
                {
                    return Common.Visuals.Mapping.MercatorMapProjection.PixelToGPS(TILESIZE, origin, MAXZOOM - zoomLevel, pixel); 
                }
                #endregion
            }
            #endregion
        }
        #endregion
    }
}
