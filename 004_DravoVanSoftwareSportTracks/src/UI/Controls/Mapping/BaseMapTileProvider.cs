using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping
{
    /// <summary>
    /// Base tile provider to handle tiles of variable size
    /// </summary>
    public abstract class BaseMapTileProvider
    {
        /// <summary>
        /// Map projection being used
        /// </summary>
        public abstract IMapProjection MapProjection { get; }

        /// <summary>
        /// The default tile size
        /// </summary>
        protected abstract int DefaultTileSize { get; }

        /// <summary>
        /// Checks if a tile is already cached on disk
        /// </summary>
        /// <param name="x">x index of tile</param>
        /// <param name="y">y index of tile</param>
        /// <param name="zoom">Zoom level</param>
        /// <returns>True if tile is cached, false otherwise</returns>
        protected abstract bool IsTileCached(int x, int y, double zoom);

        /// <summary>
        /// Deletes a tile that is cached to disk, if it exists
        /// </summary>
        /// <param name="x">x index of tile</param>
        /// <param name="y">y index of tile</param>
        /// <param name="zoom">Zoom level</param>
        protected abstract void DeleteCachedTile(int x, int y, double zoom);

        /// <summary>
        /// Draws a tile at the specified tile coordinates
        /// </summary>
        /// <param name="listener">Listener for when a tile is drawn</param>
        /// <param name="graphics">Canvas to draw</param>
        /// <param name="tileBounds">Boundaries for the tile</param>
        /// <param name="x">x index of tile</param>
        /// <param name="y">y index of tile</param>
        /// <param name="zoom">Zoom level</param>
        /// <param name="tilePt">Point on the calling canvas where the tile should be drawn</param>
        /// <param name="tileSize">Size that the tile appears on the calling canvas</param>
        /// <returns>True if image drawn, false if not</returns>
        protected abstract bool DrawTile(IMapImageReadyListener listener, Graphics graphics, IGPSBounds tileBounds, int x, int y, double zoom, Point tilePt, int tileSize);

        #region IMapTileProvider members

        /// <summary>
        /// Last draw infos for each map
        /// </summary>
        private IDictionary<IMapImageReadyListener, DrawInfo> lastDrawInfo = new Dictionary<IMapImageReadyListener, DrawInfo>();

        /// <summary>
        /// Draws the map canvas
        /// </summary>
        /// <param name="listener">Callback interface to notify when tiles are loaded</param>
        /// <param name="graphics">Graphics interface on the map canvas</param>
        /// <param name="drawRectangle">The rectangle of the map we are drawing</param>
        /// <param name="clipRectangle">The portion of the map we really need to draw now</param>
        /// <param name="center">GPS location of the center of the image</param>
        /// <param name="zoomLevel">double zoom level at which we should draw map</param>
        /// <returns>Number of images missing</returns>
        public virtual int DrawMap (IMapImageReadyListener listener, Graphics graphics, Rectangle drawRectangle, Rectangle clipRectangle, IGPSLocation center, double zoomLevel)
        {
            // The draw state is recorded before the null check, so a later call with the same
            // listener, zoom and null center compares equal and a non-null center compares
            // unequal.
            lastDrawInfo[listener] = new DrawInfo (zoomLevel, center);

            // With no center there is nothing to position tiles against, so no tiles are drawn and
            // nothing is reported missing.
            if (center == null)
                return 0;

            int missingImages = 0;
            DrawMapAtZoomFactor (listener, graphics, drawRectangle, clipRectangle, center, zoomLevel, 0, ref missingImages);

            return missingImages;
        }

        protected bool HasDrawInfoChanged (IMapImageReadyListener listener, IGPSLocation center, double zoomLevel)
        {
            // A listener that has never drawn reports no change, so the first draw after startup
            // does not count as a change.
            return lastDrawInfo.ContainsKey (listener) && (!lastDrawInfo[listener].Equals (new DrawInfo (zoomLevel, center)));
        }

        protected virtual bool HasMissing(Rectangle drawRectangle, Rectangle clipRectangle, IGPSLocation center, double zoomLevel, int zoomFactor)
        {
            try
            {
                int xStart, xEnd, yStart, yEnd;
                Point imageStart, ptTile;
                Size szTile;
                GetTileInfo (center, drawRectangle, zoomLevel, zoomFactor,
                                out xStart, out yStart, out xEnd, out yEnd, out imageStart, out ptTile, out szTile);

                int tileSize = TileSize (zoomLevel, zoomFactor);

                // Add a couple more for rounding errors
                tileSize += (int)Math.Pow (2.0, zoomFactor) - 1;

                // A fractional zoom such as 3.4 gives a fraction of 0.6 and adds one extra pixel,
                // matching the widening done when drawing.
                double fraction = Math.Ceiling (zoomLevel) - zoomLevel;
                if (fraction > 0)
                    tileSize += 1;

                // The tile count per row is 2^(17 - ceiling(zoomLevel + zoomFactor)); at zoom 15 that
                // gives 4 rows. Rows outside this range lie past the poles and are skipped, while
                // columns are left to the derived provider to wrap.
                int xLimit = (int)Math.Pow (2.0, 17 - Math.Ceiling (zoomLevel + zoomFactor));
                for (int i = xStart; i <= xEnd; i++)
                {
                    ptTile.Y = imageStart.Y;
                    for (int j = yStart; j <= yEnd; j++)
                    {
                        if (j >= 0 && j < xLimit)
                        {
                            Rectangle tileRect = new Rectangle (ptTile, szTile);

                            if (tileRect.IntersectsWith (clipRectangle))
                            {
                                // The first uncached tile that touches the clip rectangle ends the
                                // search, so at most one miss is ever detected.
                                bool cached = IsTileCached (i, j, zoomLevel + zoomFactor);
                                if (!cached)
                                    return true;
                            }
                        }

                        ptTile.Y += szTile.Height;
                    }

                    ptTile.X += szTile.Width;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine (ex.ToString ());
            }

            return false;
        }

        protected virtual void DrawMapAtZoomFactor (IMapImageReadyListener listener, Graphics graphics, Rectangle drawRectangle, Rectangle clipRectangle, IGPSLocation center,
            double zoomLevel, int zoomFactor, ref int missingImages)
        {
            try
            {
                // Convert to pixel center
                Point pCenter = new Point (drawRectangle.Width / 2, drawRectangle.Height / 2);

                int xStart, xEnd, yStart, yEnd;
                Point imageStart, ptTile;
                Size szTile;
                GetTileInfo (center, drawRectangle, zoomLevel, zoomFactor,
                                out xStart, out yStart, out xEnd, out yEnd, out imageStart, out ptTile, out szTile);

                int tileSize = TileSize (zoomLevel, zoomFactor);

                // Add a couple more for rounding errors
                tileSize += (int)Math.Pow (2.0, zoomFactor) - 1;

                double fraction = Math.Ceiling (zoomLevel) - zoomLevel;
                if (fraction > 0)
                    tileSize += 1;

                // Rows are limited by the same 2^(17 - ceiling(zoomLevel + zoomFactor)) range used
                // in HasMissing, so both methods walk the same set of tiles.
                int xLimit = (int)Math.Pow (2.0, 17 - Math.Ceiling (zoomLevel + zoomFactor));
                for (int i = xStart; i <= xEnd; i++)
                {
                    ptTile.Y = imageStart.Y;
                    for (int j = yStart; j <= yEnd; j++)
                    {
                        if (j >= 0 && j < xLimit)
                        {
                            Rectangle tileRect = new Rectangle (ptTile, szTile);

                            // Check as we scroll to the left as to whether
                            // this is within the cliprect
                            if (tileRect.IntersectsWith (clipRectangle))
                            {
                                // Convert back down to GPS coords
                                IGPSLocation gpsTopLeft = MapProjection.PixelToGPS (center, zoomLevel, new Point (tileRect.Left - pCenter.X, tileRect.Top - pCenter.Y));
                                // Tile corners are converted relative to the pixel center of the
                                // draw rectangle, because PixelToGPS takes an offset from the GPS
                                // center.
                                IGPSLocation gpsBottomRight = MapProjection.PixelToGPS (center, zoomLevel, new Point (tileRect.Right - pCenter.X, tileRect.Bottom - pCenter.Y));
                                IGPSBounds tileBounds = new GPSBounds (gpsTopLeft, gpsBottomRight);

                                // The tile is placed at the grid step szTile but drawn at the
                                // widened tileSize, so neighbouring tiles overlap slightly and no
                                // seams appear.
                                if (!DrawTile (listener, graphics, tileBounds, i, j, zoomLevel + zoomFactor, ptTile, tileSize))
                                    missingImages++;
                            }
                        }

                        ptTile.Y += szTile.Height;
                    }

                    ptTile.X += szTile.Width;
                }
            }
            catch (Exception ex)
            {
                // Tiles drawn before a failure stay on the canvas, and missingImages keeps the
                // count reached up to that point.
                Trace.WriteLine (ex.ToString ());
            }
        }

        /// <summary>
        /// The tile grid uses a zoom where larger values mean fewer tiles: a zoom of z covers 2^(17
        /// - z) tiles per side.
        /// </summary>
        protected virtual void GetTileInfo(IGPSLocation center, Rectangle drawRectangle, double zoomLevel, int zoomFactor, out int xStart, out int yStart, out int xEnd, out int yEnd, out Point imageStart, out Point ptTile, out Size szTile)
        {
            int tileSize = TileSize (zoomLevel, zoomFactor);

            // Calculate how far down/right to draw it. We'll use Google Maps tile
            // overlaying algorithm
            double zoom = Math.Ceiling (zoomLevel + zoomFactor);
            double fullCircle = 2 * Math.PI;
            double toRad = Math.PI / 180;
            // For example, with a tileSize of 256 and zoom 15, pixPerTile is 256 * 4 = 1024 world
            // pixels.
            double pixPerTile = tileSize * Math.Pow (2.0, 17 - zoom);

            double x = Math.Floor (pixPerTile / 2 + center.LongitudeDegrees * (pixPerTile / 360));
            // Mercator projection of latitude. The value is undefined at ±90°, where Sin(lat) =
            // ±1.
            double y = Math.Floor (pixPerTile / 2 + 0.5 * Math.Log ((1 + Math.Sin (center.LatitudeDegrees * toRad)) / (1 - Math.Sin (center.LatitudeDegrees * toRad)), Math.E) * -(pixPerTile / fullCircle));

            x = x / tileSize;
            y = y / tileSize;

            int tlX = (int)Math.Floor (x);
            int tlY = (int)Math.Floor (y);

            // This is the pixel offset of the center inside its own tile, used to shift the whole
            // grid so that the center lands in the middle of the draw rectangle.
            int offX = (int)Math.Round ((x - tlX) * tileSize, 0);
            int offY = (int)Math.Round ((y - tlY) * tileSize, 0);

            // Calculated 1 tile up/left, plus what we have to fill in
            int halfX = drawRectangle.Width / 2;
            int halfY = drawRectangle.Height / 2;

            // Get just left and above screen
            int tilesUp = (int)Math.Ceiling ((double) (halfX) / tileSize);

            // Calculate how many tiles this will fill left/up
            int tilesLeft = (int)Math.Ceiling ((double) (halfY) / tileSize);

            // Left corner
            xStart = tlX - tilesUp;
            yStart = tlY - tilesLeft;

            // One column more than the width needs, to cover the partial tiles at both edges.
            xEnd = (int)Math.Ceiling ((double)drawRectangle.Width / tileSize) + 1 + xStart;
            yEnd = (int)Math.Ceiling ((double)drawRectangle.Height / tileSize) + 1 + yStart;

            // Align the  start point
            imageStart = new Point (halfX - (tilesUp * tileSize) - offX, halfY - (tilesLeft * tileSize) - offY);

            // Initial tile drawing point and size
            ptTile = new Point (imageStart.X, imageStart.Y);
            szTile = new Size (
                tileSize,
                tileSize
            );
        }

        /// <summary>
        /// A fractional zoom draws tiles from the next whole zoom scaled up. With a DefaultTileSize
        /// of 256, zoom 2.5 and zoomFactor 1, pow is 1.5 and the size is (int)(256 * 2.83) = 724.
        /// </summary>
        protected virtual int TileSize (double zoom, int zoomFactor)
        {
            int tileSize = DefaultTileSize;

            double fraction = Math.Ceiling (zoom) - zoom;
            double pow = (double)zoomFactor + fraction;

            if (pow != 0)
            {
                tileSize = (int)(tileSize * Math.Pow (2.0, pow));
            }

            return tileSize;
        }

        protected void DeleteCachedTilesAtZoomFactor (Rectangle drawRectangle, IGPSLocation center, double zoomLevel, int zoomFactor)
        {
            try
            {
                int xStart, xEnd, yStart, yEnd;
                Point imageStart, ptTile;
                Size szTile;
                GetTileInfo (center, drawRectangle, zoomLevel, zoomFactor,
                                out xStart, out yStart, out xEnd, out yEnd, out imageStart, out ptTile, out szTile);

                int tileSize = TileSize (zoomLevel, zoomFactor);

                // Add a couple more for rounding errors
                tileSize += (int)Math.Pow (2.0, zoomFactor) - 1;

                // Unlike drawing, deletion adds no extra pixel for fractional zoom, so the area
                // tested can be slightly smaller than the drawn tiles.
                Size szTileDelete = new Size (tileSize, tileSize);

                for (int i = xStart; i <= xEnd; i++)
                {
                    ptTile.Y = imageStart.Y;
                    for (int j = yStart; j <= yEnd; j++)
                    {
                        Rectangle tileRect = new Rectangle (ptTile, szTileDelete);

                        // Check as we scroll to the left as to whether
                        // this is within the cliprect
                        if (tileRect.IntersectsWith (drawRectangle))
                        {
                            DeleteCachedTile (i, j, zoomLevel + zoomFactor);
                        }

                        ptTile.Y += szTile.Height;
                    }

                    ptTile.X += szTile.Width;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine (ex.ToString ());
            }
        }

        #endregion

        #region Private members

        /// <summary>
        /// This holds a snapshot of the zoom and center for each listener. The latitude and
        /// longitude start at -361, outside any valid coordinate, so a null center never equals a
        /// real one.
        /// </summary>
        private class DrawInfo
        {
            public DrawInfo (double zoom, IGPSLocation center)
            {
                this.zoom = zoom;
                if (center != null)
                {
                    latitude = center.LatitudeDegrees;
                    longitude = center.LongitudeDegrees;
                }
            }

            public override bool Equals (object obj)
            {
                if (!(obj is DrawInfo))
                    return false;

                DrawInfo other = (DrawInfo)obj;
                return zoom == other.zoom && latitude == other.latitude && longitude == other.longitude;
            }

            public override int GetHashCode ()
            {
                // This uses the reference hash, so equal instances can hash differently; DrawInfo
                // is only ever compared with Equals and never used as a key.
                return base.GetHashCode ();
            }

            double zoom;
            float latitude = -361, longitude = -361;
        }

        #endregion
    }
}
