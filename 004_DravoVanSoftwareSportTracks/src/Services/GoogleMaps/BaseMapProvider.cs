/*
 * Turns a center location and zoom level into a grid of map tiles of one tile type, and draws,
 * checks or deletes those tiles through the shared GoogleMapsServer instance. GetTileInfo does the
 * Mercator math that finds which tile indices cover the draw rectangle and where the first tile
 * lands on screen. HasMissing, DrawMapAtZoomFactor and DeleteCachedTilesAtZoomFactor all walk that
 * grid column by column. DrawMap layers coarser levels under the requested one when tiles are
 * missing, and Refresh clears the download queue and drops cached tiles over a span of levels.
 * Pixel-to-location conversions go to a separate projection object rather than this tile math.
 */
using System;
using System.Diagnostics;
using System.Drawing;

using DravoVanSoftware.Common.Visuals.Fitness.GPS;

using IGPSLocation = DravoVanSoftware.Common.Data.GPS.IGPSLocation;

namespace DravoVanSoftware.SportTracks.Services.GoogleMaps
{
	class BaseMapProvider
	{
		public BaseMapProvider(MapTileInfo.TileType tileType)
		{
			this.tileType = tileType;
		}

		/// <summary>
		/// Larger levels are coarser here: level L has 2^(17 - ceiling(L)) tile rows, so 15 gives 4
		/// rows and -2 gives 2^19.
		/// </summary>
		public double MinZoomLevel
		{
			get { return -2; }
		}

		public double MaxZoomLevel
		{
			get { return 15; }
		}

		public bool FractionalZoom
		{
			get { return true; }
		}


		public IGPSLocation PixelToGPS(IGPSLocation gpsOrigin, double zoomLevel, Point pixel)
		{
			return projection.PixelToGPS(gpsOrigin, zoomLevel, pixel);
		}

		public Point GPSToPixel(IGPSLocation gpsOrigin, double zoomLevel, IGPSLocation gps)
		{
			return projection.GPSToPixel(gpsOrigin, zoomLevel, gps);
		}


		/// <summary>
		/// Paints fallback layers first so the requested layer lands on top. When the level is
		/// below 0, or a visible factor-0 tile is not cached, the layer one level coarser is drawn.
		/// Below -1, or with factor-1 gaps, the layer two levels coarser is drawn as well. The
		/// result sums the tiles DrawTile reported as not drawn across every layer painted; a null
		/// center draws nothing and returns 0.
		/// </summary>
		public int DrawMap(IMapImageReadyListener listener, Graphics graphics, Rectangle drawRectangle, Rectangle clipRectangle, IGPSLocation center, double zoomLevel)
		{
            if (center == null)
                return 0;

			int missingImages = 0;

			if (zoomLevel < 0 || HasMissing(drawRectangle, clipRectangle, center, zoomLevel, 0))
			{
				if (zoomLevel < -1 || HasMissing(drawRectangle, clipRectangle, center, zoomLevel, 1))
				{
					DrawMapAtZoomFactor(listener, graphics, drawRectangle, clipRectangle, center, zoomLevel, 2, ref missingImages);
				}
				DrawMapAtZoomFactor(listener, graphics, drawRectangle, clipRectangle, center, zoomLevel, 1, ref missingImages);
			}
			DrawMapAtZoomFactor(listener, graphics, drawRectangle, clipRectangle, center, zoomLevel, 0, ref missingImages);

			return missingImages;
		}

		/// <summary>
		/// Example: zoomLevel 3 runs zoom from -2 to 15, i.e. factors -5 through 12, so cached
		/// tiles are deleted from five levels finer up to the coarsest level, each over the tiles
		/// GetTileInfo finds under drawRectangle.
		/// </summary>
		public void Refresh(Rectangle drawRectangle, IGPSLocation center, double zoomLevel)
		{
			ClearDownloadQueue();

			for (int zoom = (int)Math.Max(MinZoomLevel, zoomLevel-5); zoom <= (int)MaxZoomLevel; zoom++)
			{
				DeleteCachedTilesAtZoomFactor(drawRectangle, center, zoomLevel, (int)(zoom - zoomLevel));
			}
		}

		public void ClearDownloadQueue()
		{
			GoogleMapsServer.Instance.ClearDownloadQueue();
		}

		public int DownloadQueueSize
		{
			get { return GoogleMapsServer.Instance.DownloadQueueSize; }
		}


		/// <summary>
		/// Repeats GetTileInfo's factor-0 math to place one tile: its offset in whole tiles from
		/// the tile under the center, added to where that center tile starts on screen. Anything
		/// that is not a MapTileInfo of this provider's type at level ceiling(zoomLevel) yields
		/// Rectangle.Empty.
		/// </summary>
		public Rectangle MapImagePixelRect(object mapImage, Rectangle drawRectangle, IGPSLocation center, double zoomLevel)
		{
			if (mapImage is MapTileInfo)
			{
				MapTileInfo tile = (MapTileInfo)mapImage;
				if (tile.Type == tileType && tile.Zoom == Math.Ceiling(zoomLevel))
				{
					int tileSize = TileSize(zoomLevel, 0);
					zoomLevel = Math.Ceiling(zoomLevel);

					double PI2 = Math.PI * 2;
					double PI_180 = Math.PI / 180;

					/* 
					 * Coefficients for transforming LatLng <-> PixelCoordinate.
					 */
					double pixelOrigo_x = tileSize * Math.Pow(2, 17 - zoomLevel) / 2,
						   pixelOrigo_y = tileSize * Math.Pow(2, 17 - zoomLevel) / 2;
					double pixelPer_lng_deg = tileSize * Math.Pow(2, 17 - zoomLevel) / 360;
					double pixelPer_lng_rad = tileSize * Math.Pow(2, 17 - zoomLevel) / PI2;

					/*
					 * Original point.
					 */
					double point_x = Math.Floor(pixelOrigo_x + center.LongitudeDegrees * pixelPer_lng_deg);
					double point_y = Math.Floor(pixelOrigo_y + 0.5 * Math.Log((1 + Math.Sin(center.LatitudeDegrees * PI_180)) / (1 - Math.Sin(center.LatitudeDegrees * PI_180)), Math.E) * -pixelPer_lng_rad);

					point_x /= tileSize;
					point_y /= tileSize;

					int iPoint_x = (int)Math.Floor(point_x);
					int iPoint_y = (int)Math.Floor(point_y);

					int pixelOffset_x = (int)Math.Round((point_x - iPoint_x) * tileSize, 0);
					int pixelOffset_y = (int)Math.Round((point_y - iPoint_y) * tileSize, 0);

					int centerX = drawRectangle.Width / 2;
					int centerY = drawRectangle.Height / 2;

					pixelOffset_x = centerX - pixelOffset_x + (tile.X - iPoint_x) * tileSize;
					pixelOffset_y = centerY - pixelOffset_y - (iPoint_y - tile.Y) * tileSize;

					return new Rectangle(pixelOffset_x, pixelOffset_y, tileSize, tileSize);
				}
			}
			return Rectangle.Empty;
		}


		/// <summary>
		/// Walks the same grid as DrawMapAtZoomFactor but only queries the server's cache, stopping
		/// at the first visible, in-range tile that is not cached; an exception is traced and
		/// reported as false, meaning nothing missing.
		/// </summary>
		private bool HasMissing(Rectangle drawRectangle, Rectangle clipRectangle, IGPSLocation center, double zoomLevel, int zoomFactor)
		{
			try
			{
				int startTileX, startTileY;
				int endTileX, endTileY;
				Point imageStart, ptTile;
				Size szTile;
				GetTileInfo(center, drawRectangle, zoomLevel, zoomFactor, out startTileX, out startTileY, out endTileX, out endTileY, out imageStart, out ptTile, out szTile);

				// Also need to include any fractional zoom levels (for smooth rendering)
				int size = TileSize(zoomLevel, zoomFactor);
				size += (int)Math.Pow(2, zoomFactor) - 1;
				double fractionalZoomFactor = Math.Ceiling(zoomLevel) - zoomLevel;
				if (fractionalZoomFactor > 0)
					size++;

				// Rows outside 0..2^(17 - ceiling(zoomLevel + zoomFactor)) - 1 have no tiles and are
				// skipped; columns go on unchecked.
				int maxIndicies = (int)Math.Pow(2, 17.0 - Math.Ceiling(zoomLevel + zoomFactor));
				for (int x = startTileX; x <= endTileX; x++)
				{
					ptTile.Y = imageStart.Y;

					for (int y = startTileY; y <= endTileY; y++)
					{
						if (y >= 0 && y < maxIndicies)
						{
							Rectangle tileRect = new Rectangle(ptTile, szTile);
							if (tileRect.IntersectsWith(clipRectangle) && !GoogleMapsServer.Instance.IsTileCached(x, y, zoomLevel + zoomFactor, tileType))
							{
								return true;
							}
						}

						ptTile.Y += szTile.Height;
					}

					ptTile.X += szTile.Width;
				}
			}
			catch (System.Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.ToString());
			}
			return false;
		}

		private void DrawMapAtZoomFactor(IMapImageReadyListener listener, Graphics graphics, Rectangle drawRectangle, Rectangle clipRectangle, IGPSLocation center, double zoomLevel, int zoomFactor, ref int missingImages)
		{
			try
			{
				int startTileX, startTileY;
				int endTileX, endTileY;
				Point imageStart, ptTile;
				Size szTile;
				GetTileInfo(center, drawRectangle, zoomLevel, zoomFactor, out startTileX, out startTileY, out endTileX, out endTileY, out imageStart, out ptTile, out szTile);

				// Also need to include any fractional zoom levels (for smooth rendering)
				int size = TileSize(zoomLevel, zoomFactor);
				// The drawn size exceeds the step between tiles (szTile) by 2^zoomFactor - 1
				// pixels, plus one at a fractional level; e.g. factor 1 at level 2.5 draws each
				// tile two pixels larger than its spacing.
				size += (int)Math.Pow(2, zoomFactor) - 1;
				double fractionalZoomFactor = Math.Ceiling(zoomLevel) - zoomLevel;
				if (fractionalZoomFactor > 0)
					size++;

				int maxIndicies = (int)Math.Pow(2, 17.0 - Math.Ceiling(zoomLevel + zoomFactor));
				for (int x = startTileX; x <= endTileX; x++)
				{
					ptTile.Y = imageStart.Y;

					for (int y = startTileY; y <= endTileY; y++)
					{
						// Draw
						if (y >= 0 && y < maxIndicies)
						{
							Rectangle tileRect = new Rectangle(ptTile, szTile);
							if (tileRect.IntersectsWith(clipRectangle) && !GoogleMapsServer.Instance.DrawTile(listener, graphics, x, y, zoomLevel + zoomFactor, tileType, ptTile, size))
							{
								missingImages++;
							}
						}

						ptTile.Y += szTile.Height;
					}

					ptTile.X += szTile.Width;
				}
			}
			catch (System.Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.ToString());
			}
		}

		/// <summary>
		/// Projects the center to Mercator pixels at the integer level ceiling(zoomLevel +
		/// zoomFactor), in a world tileSize * 2^(17 - level) pixels wide, then divides by tileSize
		/// to get the tile holding the center and the offset inside it. Because the world width
		/// scales with tileSize, tile indices depend only on the level, while screen positions use
		/// the scaled size.
		/// </summary>
		private void GetTileInfo(IGPSLocation center, Rectangle drawRectangle, double zoomLevel, int zoomFactor, out int xStart, out int yStart, out int xEnd, out int yEnd, out Point imageStart, out Point ptTile, out Size szTile)
		{
			int tileSize = TileSize(zoomLevel, zoomFactor);
			zoomLevel = Math.Ceiling(zoomLevel + zoomFactor);

			double PI2 = Math.PI * 2;
			double PI_180 = Math.PI / 180;

			/* 
			 * Coefficients for transforming LatLng <-> PixelCoordinate.
			 */
			double pixelOrigo_x = tileSize * Math.Pow(2, 17 - zoomLevel) / 2,
				   pixelOrigo_y = tileSize * Math.Pow(2, 17 - zoomLevel) / 2;
			double pixelPer_lng_deg = tileSize * Math.Pow(2, 17 - zoomLevel) / 360;
			double pixelPer_lng_rad = tileSize * Math.Pow(2, 17 - zoomLevel) / PI2;

            /*
            * Original point.
            */
            double point_x = Math.Floor(pixelOrigo_x + center.LongitudeDegrees * pixelPer_lng_deg);
            // Example: at latitude 0 the log term is 0, so point_y is half the world height;
            // northern latitudes give a positive log and a smaller y, so rows count from the
            // north.
            double point_y = Math.Floor(pixelOrigo_y + 0.5 * Math.Log((1 + Math.Sin(center.LatitudeDegrees * PI_180)) / (1 - Math.Sin(center.LatitudeDegrees * PI_180)), Math.E) * -pixelPer_lng_rad);

			point_x /= tileSize;
			point_y /= tileSize;

			int iPoint_x = (int)Math.Floor(point_x);
			int iPoint_y = (int)Math.Floor(point_y);

			int pixelOffset_x = (int)Math.Round((point_x - iPoint_x) * tileSize, 0);
			int pixelOffset_y = (int)Math.Round((point_y - iPoint_y) * tileSize, 0);

			int centerX = drawRectangle.Width / 2;
			int centerY = drawRectangle.Height / 2;

			// Enough tiles to reach from the center past the left and top edges; e.g. width 500
			// with 256-pixel tiles gives centerX 250, startIdx_x 1, and xEnd = xStart +
			// ceiling(500/256) + 1 = xStart + 3, four columns.
			int startIdx_x = (int)Math.Ceiling((double)centerX / (double)tileSize);
			int startIdx_y = (int)Math.Ceiling((double)centerY / (double)tileSize);

			xStart = iPoint_x - startIdx_x;
			yStart = iPoint_y - startIdx_y;

			xEnd = (int)Math.Ceiling((double)drawRectangle.Width / (double)tileSize) + 1 + xStart;
			yEnd = (int)Math.Ceiling((double)drawRectangle.Height / (double)tileSize) + 1 + yStart;

			imageStart = new Point(centerX - startIdx_x * tileSize - pixelOffset_x, centerY - startIdx_y * tileSize - pixelOffset_y);
			ptTile = new Point(imageStart.X, imageStart.Y);
			szTile = new Size(tileSize, tileSize);
		}

		/// <summary>
		/// Scales the plugin's base size by 2^(zoomFactor + ceiling(zoom) - zoom), truncating; e.g.
		/// zoom 2.5 gives about 1.41 times the base at factor 0 and 2.83 times at factor 1. The
		/// negative factors from Refresh shrink it.
		/// </summary>
		private int TileSize(double zoom, int zoomFactor)
		{
			int orgSize = GoogleMapsPlugin.TileSize;

			double fractionalZoomFactor = Math.Ceiling(zoom) - zoom;
			double tmpFactor = zoomFactor + fractionalZoomFactor;
			if (tmpFactor != 0)
			{
				orgSize = (int)(orgSize * Math.Pow(2, tmpFactor));
			}
			return orgSize;
		}

        /// <summary>
        /// Unlike drawing, each enlarged tile is tested against the whole draw rectangle instead of
        /// a clip rectangle, no rows are skipped, and zoomLevel + zoomFactor goes to the server
        /// unrounded.
        /// </summary>
        private void DeleteCachedTilesAtZoomFactor(Rectangle drawRectangle, IGPSLocation center, double zoomLevel, int zoomFactor)
		{
			try
			{
				int startTileX, startTileY;
				int endTileX, endTileY;
				Point imageStart, ptTile;
				Size szTile;
				GetTileInfo(center, drawRectangle, zoomLevel, zoomFactor, out startTileX, out startTileY, out endTileX, out endTileY, out imageStart, out ptTile, out szTile);

				// Also need to include any fractional zoom levels (for smooth rendering)
				int size = TileSize(zoomLevel, zoomFactor);
				size += (int)Math.Pow(2, zoomFactor) - 1;
				Size maxSize = new Size(size, size);

				for (int x = startTileX; x <= endTileX; x++)
				{
					ptTile.Y = imageStart.Y;

					for (int y = startTileY; y <= endTileY; y++)
					{
						Rectangle tileRect = new Rectangle(ptTile, maxSize);
						if (tileRect.IntersectsWith(drawRectangle))
						{
							GoogleMapsServer.Instance.DeleteCachedTile(x, y, zoomLevel + zoomFactor, tileType);
						}

						ptTile.Y += szTile.Height;
					}

					ptTile.X += szTile.Width;
				}
			}
			catch (System.Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.ToString());
			}
		}


        /// <summary>
        /// Sent with every cache, draw and delete request, so a provider only touches tiles of its
        /// own type.
        /// </summary>
        private MapTileInfo.TileType tileType;
        private IMapProjection projection = new GoogleMapProjection();
	}
}
