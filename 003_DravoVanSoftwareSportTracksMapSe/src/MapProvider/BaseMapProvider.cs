/*
 * Draws a map view from square image tiles fetched through TerraserverMapsServer, and finds where
 * a given tile sits on screen. GetTileInfo converts the view centre to UTM and uses the zone
 * number as the scene. It then works out which tile columns and rows cover the draw rectangle, and
 * the image-pixel offset of the rectangle's northwest corner inside the first tile. DrawMap and
 * MapImagePixelRect both call it with the same inputs and lay tiles out on the same grid, so a
 * drawn tile and its reported rectangle line up. Tile sizes come from the imageMetersPerPixel
 * table, indexed by the tile scale the projection picks for the theme and zoom level.
 */
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.Common.Data.GPS;

using System;
using System.Diagnostics;
using System.Drawing;

using DravoVanSoftware.SportTracks.MapServer.Terraserver.com.microsoft.terraserver;
using DravoVanSoftware.SportTracks.MapServer.Terraserver.Properties;
using DravoVanSoftware.SportTracks.MapServer.Terraserver.GPS;
using DravoVanSoftware.SportTracks.MapServer.Terraserver.Services;

namespace DravoVanSoftware.SportTracks.MapServer.Terraserver.MapProvider
{
    public class BaseMapProvider
    {
        /// <summary>
        /// Each value is cast to int and sent as the tile theme; the values are distinct powers of
        /// two.
        /// </summary>
        public enum MapThemeType
        {
            Aerial = 1,
            Topo = 2,
            Urban = 4
        }

        /// <summary>
        /// Stored as an int because it is copied into each TileId and passed to GetTileScale.
        /// </summary>
        int mapTheme;
        TerraserverMapProjection projection = new TerraserverMapProjection();

        public BaseMapProvider(MapThemeType mapTheme)
        {
            this.mapTheme = (int)mapTheme;
        }

        #region IMapProvider Members

        public double MinZoomLevel
        {
            get { return 0; }
        }

        public double MaxZoomLevel
        {
            get { return 21; }
        }

        /// <summary>
        /// Together with the bounds above, only whole zoom levels from 0 to 21 are offered.
        /// </summary>
        public bool FractionalZoom
        {
            get { return false; }
        }

        public IGPSLocation PixelToGPS(IGPSLocation origin, double zoomLevel, Point pixel)
        {
            return projection.PixelToGPS(origin, zoomLevel, pixel);
        }

        public Point GPSToPixel(IGPSLocation origin, double zoomLevel, IGPSLocation gps)
        {
            return projection.GPSToPixel(origin, zoomLevel, gps);
        }

        /// <summary>
        /// Returns how many tiles inside clipRectangle could not be drawn. A null centre draws
        /// nothing and returns 0, and any exception is traced and the count reached so far is
        /// returned.
        /// </summary>
        public int DrawMap(IMapImageReadyListener listener, Graphics graphics, Rectangle drawRectangle, Rectangle clipRectangle, IGPSLocation center, double zoomLevel)
        {
            if (center == null)
                return 0;

            int invalidTiles = 0;
            try
            {
                // get the tile information for the map image to get
                int scene;
                int mapNorthwestX, mapNorthwestY;
                int mapSoutheastX, mapSoutheastY;
                int mapNorthwestXOffset, mapNorthwestYOffset;

                // get the rectangle
                int tileMapPixelHeight = (int)(200 * imageMetersPerPixel[(int)projection.GetTileScale(mapTheme, zoomLevel)] / projection.MetersPerPixel(zoomLevel));
                // A tile is 200 image pixels across, so its screen size is 200 × image m/pixel ÷
                // screen m/pixel; for example, 1 m/pixel tiles viewed at 2 m/pixel give 100
                // pixels. The step between tiles uses the truncated value, while the width passed
                // to DrawTile is rounded up.
                int aerialMapPixelWidth = (int)Math.Ceiling(200 * imageMetersPerPixel[(int)projection.GetTileScale(mapTheme, zoomLevel)] / projection.MetersPerPixel(zoomLevel));

                GetTileInfo(drawRectangle, center, zoomLevel, out scene, out mapNorthwestX, out mapNorthwestY, out mapSoutheastX, out mapSoutheastY, out mapNorthwestXOffset, out mapNorthwestYOffset);

                TileId tileId = new TileId();
                tileId.Scene = scene;
                tileId.Theme = mapTheme;
                tileId.Scale = projection.GetTileScale(tileId.Theme, zoomLevel);

                // Every tile is placed as a square whose side is the truncated screen size.
                Size tileSize = new Size(tileMapPixelHeight, tileMapPixelHeight);
                for (int tileX = mapNorthwestX; tileX <= mapSoutheastX; tileX++)
                {
                    // Rows run from north to south with Y decreasing, because tile rows follow UTM
                    // northing, which grows northward.
                    for (int tileY = mapNorthwestY; tileY >= mapSoutheastY; tileY--)
                    {
                        tileId.X = tileX;
                        tileId.Y = tileY;

                        // Shifts every tile by the northwest corner's offset, converted from image
                        // pixels to screen pixels, so the view's corner falls at (0,0).
                        Point tileOrigin = new Point(
                            (int)((tileX - mapNorthwestX) * tileMapPixelHeight - mapNorthwestXOffset * imageMetersPerPixel[(int)projection.GetTileScale(tileId.Theme, zoomLevel)] / projection.MetersPerPixel(zoomLevel)),
                            (int)((mapNorthwestY - tileY) * tileMapPixelHeight - mapNorthwestYOffset * imageMetersPerPixel[(int)projection.GetTileScale(tileId.Theme, zoomLevel)] / projection.MetersPerPixel(zoomLevel))
                        );
                        Rectangle rect = new Rectangle(tileOrigin, tileSize);
                        // Only tiles that touch clipRectangle are requested from the server.
                        if (rect.IntersectsWith(clipRectangle))
                        {
                            // A failed draw leaves a white square in the tile's place and counts
                            // toward the returned total.
                            if(!TerraserverMapsServer.Instance.DrawTile(listener, graphics, tileId, tileOrigin, aerialMapPixelWidth))
                            {
                                invalidTiles++;
                                graphics.FillRectangle(Brushes.White, rect);
                            } 
                        }
                    }
                }

                // draw the satellite logo image
                Point logoImageOrigin = new Point(
                    drawRectangle.Width - 5 - Resources.Image_USGSLogo.Width, 
                    drawRectangle.Height - 5 - Resources.Image_USGSLogo.Height);
                
                // The logo sits 5 pixels in from the bottom-right corner, measured from the
                // rectangle's size only and not from its location.
                graphics.DrawImage(Resources.Image_USGSLogo, logoImageOrigin);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }

            return invalidTiles;
        }
        public void Refresh(Rectangle drawRectangle, IGPSLocation center, double zoomLevel)
        {
        }

        public void ClearDownloadQueue()
        {
            TerraserverMapsServer.Instance.ClearDownloadQueue();
        }
        public int DownloadQueueSize
        {
            get { return TerraserverMapsServer.Instance.DownloadQueueSize; }
        }

        /// <summary>
        /// Rebuilds the grid that DrawMap would use for the same rectangle, centre and zoom, and
        /// compares tile keys to find the tile's screen rectangle. Returns Rectangle.Empty if
        /// mapImage is not a MapTileInfo or if its tile lies outside the current view.
        /// </summary>
        public Rectangle MapImagePixelRect(object mapImage, Rectangle drawRectangle, IGPSLocation center, double zoomLevel)
        {
            if (mapImage is MapTileInfo)
            {
                MapTileInfo tileInfo = (MapTileInfo)mapImage;
                TileId tileId = tileInfo.TileId;

                TileId worldTileId = new TileId();
                int scene;
                int mapNorthwestX, mapNorthwestY;
                int mapSoutheastX, mapSoutheastY;
                int mapNorthwestXOffset, mapNorthwestYOffset;

                GetTileInfo(drawRectangle, center, zoomLevel, out scene, out mapNorthwestX, out mapNorthwestY, out mapSoutheastX, out mapSoutheastY, out mapNorthwestXOffset, out mapNorthwestYOffset);

                worldTileId.Scene = scene;
                worldTileId.Theme = mapTheme;
                worldTileId.Scale = projection.GetTileScale(worldTileId.Theme, zoomLevel);

                // Unlike DrawMap, both the position step and the returned size use this truncated
                // width.
                int aerialMapPixelWidth = (int)(200 * imageMetersPerPixel[(int)projection.GetTileScale(worldTileId.Theme, zoomLevel)] / projection.MetersPerPixel(zoomLevel));

                for (int tileX = mapNorthwestX; tileX <= mapSoutheastX; tileX++)
                {
                    for (int tileY = mapNorthwestY; tileY >= mapSoutheastY; tileY--)
                    {
                        worldTileId.X = tileX;
                        worldTileId.Y = tileY;

                        if (MapTileInfo.TileKey(worldTileId) == MapTileInfo.TileKey(tileId))
                        {
                            // Calculate tile rect
                            double tileMapPixelHeight = (aerialMapPixelWidth);
                            return new Rectangle( 
                                (int)((tileX - mapNorthwestX) * tileMapPixelHeight - mapNorthwestXOffset * imageMetersPerPixel[(int)projection.GetTileScale(worldTileId.Theme, zoomLevel)] / projection.MetersPerPixel(zoomLevel)),
                                (int)((mapNorthwestY - tileY) * tileMapPixelHeight - mapNorthwestYOffset * imageMetersPerPixel[(int)projection.GetTileScale(worldTileId.Theme, zoomLevel)] / projection.MetersPerPixel(zoomLevel)),
                                aerialMapPixelWidth,
                                aerialMapPixelWidth
                            );
                        }
                    }
                }
            }
            return Rectangle.Empty;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// For the UTM zone of the centre, computes the inclusive range of tile columns and rows
        /// that covers drawRectangle. It also returns the northwest corner's offset, in image
        /// pixels, within its tile.
        /// </summary>
        private void GetTileInfo(Rectangle drawRectangle, IGPSLocation center, double zoomLevel, out int scene, out int mapNorthwestX, out int mapNorthwestY, out int mapSoutheastX, out int mapSoutheastY, out int mapNorthwestXOffset, out int mapNorthwestYOffset)
        {
            // how big should the map image be, in pixels
            Size s = drawRectangle.Size;

            // gps to utm
            UTMLocation utmCenter = UTMProjection.ToUTM(center);

            // Set the characteristics of the map data to be displayed
            scene = int.Parse(utmCenter.UTMZone.Substring(0, utmCenter.UTMZone.Length - 1));
            int aerialMapPixelWidth = (int)(200 * imageMetersPerPixel[(int)projection.GetTileScale(mapTheme, zoomLevel)] / projection.MetersPerPixel(zoomLevel));

            // determine the UTM boundaries
            double imageResMPP = imageMetersPerPixel[(int)projection.GetTileScale(mapTheme, zoomLevel)];  // m/pixel
            double pictureCenterX = utmCenter.Easting;
            double pictureCenterY = utmCenter.Northing;
            // s.Width / 2 is integer division, so a 401-pixel width counts as 200. For example,
            // easting 500,000, width 400 and 1 m/pixel put the west edge at 499,800.
            double northwestX = pictureCenterX - (s.Width / 2 * projection.MetersPerPixel(zoomLevel));
            double northwestY = pictureCenterY + (s.Height / 2 * projection.MetersPerPixel(zoomLevel));

            double aerialMapSceneHeight = 200 * imageResMPP; // meters
            // With 1 m/pixel images a tile covers 200 m, so a west edge at 499,800 m falls in
            // column 2499, whose corner is 499,800, giving an X offset of 0.
            mapNorthwestX = (int)(northwestX / aerialMapSceneHeight);
            mapNorthwestY = (int)(northwestY / aerialMapSceneHeight);

            double sceneCornerX = mapNorthwestX * aerialMapSceneHeight;
            double sceneCornerY = mapNorthwestY * aerialMapSceneHeight;

            double northwestXOffset = northwestX - sceneCornerX;
            mapNorthwestXOffset = (int)(northwestXOffset / imageResMPP);
            double northwestYOffset = northwestY - sceneCornerY;
            // Tile row Y spans northing from Y×size up to (Y+1)×size, so this offset counts image
            // pixels down from the tile's top edge.
            mapNorthwestYOffset = (int)(200 - northwestYOffset / imageResMPP);

            // The inclusive range reaches one tile past the visible count to cover the partial
            // first tile; for example, 400 pixels with 100-pixel tiles gives columns NW through
            // NW+4.
            mapSoutheastX = (int)(mapNorthwestX + Math.Ceiling((double)s.Width / aerialMapPixelWidth));
            mapSoutheastY = (int)(mapNorthwestY - Math.Ceiling((double)s.Height / aerialMapPixelWidth));
        }

        #endregion

        /// <summary>
        /// Meters per image pixel for each tile scale, indexed by the int value returned by
        /// GetTileScale.
        /// </summary>
        static double[] imageMetersPerPixel =
        {
            0.001,
            0.002,
            0.004,
            0.008,
            0.016,
            0.032,
            0.063,
            0.125,
            0.25,
            0.5,
            1.0,
            2.0,
            4.0,
            8.0,
            16.0,
            32.0,
            64.0,
            128.0,
            256.0,
            512.0,
            1000.0,
            2000.0,
            4000.0,
            8000.0,
            16000.0
        };
    }
}
