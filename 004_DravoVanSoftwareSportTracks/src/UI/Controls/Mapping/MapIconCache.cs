/*
 * Hands out map icons as a process-wide singleton. Each icon image is written as a PNG into a
 * shared application-data folder and described by a MapIcon holding the file URI, the image size
 * and its centre as the anchor. Fixed images for activities, routes, clusters, route start,
 * finish, pause and laps are cached by file name in one dictionary. GPS point markers and
 * direction arrows are drawn on demand and cached per marker size or per direction bucket. Before
 * these are served, their caches and files are thrown away if the route marker shape or colour, or
 * the route colour, in system preferences has changed. Save failures are ignored, so a returned
 * URI may point to a file that was never written.
 */
using System;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.Common.Visuals.Chart;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using DravoVanSoftware.SportTracks.Properties;
using Math=System.Math;
using SysIO=System.IO;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping
{
	internal class MapIconCache
	{
		#region Singleton
		static MapIconCache instance;

		/// <summary>
		/// Failure to create the folder is swallowed. Later saves then fail silently, while icons
		/// still carry URIs into that folder.
		/// </summary>
		private MapIconCache()
		{
			// Creating GPS point images doesn't work if the folder to which we save the image doesn't exist, so regardless
			// of zoom, make sure the folder exists.
			if (!Directory.Exists(ImageCacheFolder))
			{
				try
				{
					Directory.CreateDirectory(ImageCacheFolder);
				}
				catch (Exception ex)
				{
					// Continue...
				}
			}

			redSquareImage = Resources.Image_16_Marker_RedSquare;
			lapStartImage = Resources.Image_16_LapStart;
			lapFinishImage = Resources.Image_16_LapFinish;
			lapPauseImage = Resources.Image_16_LapPause;
		}

		public static MapIconCache Instance
		{
			get
			{
				if (instance == null)
					instance = new MapIconCache();

				return instance;
			}
		}
		#endregion

		private static string MappingSubfolder = "Mapping";

		private static string RED_MARKER = "Marker.Red.png";
		private static string ROUTE_START_MARKER = "RouteStart.png";
		private static string ROUTE_FINISH_MARKER = "RouteFinish.png";
		private static string ROUTE_PAUSE_MARKER = "RoutePause.png";

		private static string LAP_MARKER = "LapMarker.{0}.png";

		private static string GPS_POINT_TYPE_NORMAL = "Normal";
		private static string GPS_POINT_TYPE_SELECTED = "Selected";

		private static string GPS_POINT_ROOT = "GPSPoint";
		/// <summary>
		/// GetGPSPointKey fills seven slots: type, shape, size and the colour's A, R, G and B
		/// bytes. Each distinct setting therefore gets its own file name.
		/// </summary>
		private static string GPS_POINT = GPS_POINT_ROOT + ".{0}.{1}.{2}.{3}.{4}.{5}.{6}.png";
		//string type, DravoVanSoftware.Common.Visuals.Marker.Type shape, int size, Color color

		private static string DIRECTION_ARROW_ROOT = "DirectionArrow";
		/// <summary>
		/// GetArrowKey fills five slots: the direction bucket, then the colour's A, R, G and B
		/// bytes.
		/// </summary>
		private static string DIRECTION_ARROW = DIRECTION_ARROW_ROOT + ".{0}.{1}.{2}.{3}.{4}.png";
		//int direction, Color color

		// Cache of map icons
		IDictionary<string, MapIcon> icons = new Dictionary<string, MapIcon>();
		Image redSquareImage;
		Image lapStartImage;
		Image lapFinishImage;
		Image lapPauseImage;

		/// <summary>
		/// Starting as Transparent means the first settings check normally finds a difference and
		/// clears stale GPS point files left on disk.
		/// </summary>
		Color markerColor = Color.Transparent;
		Marker.Type markerShape;
		/// <summary>
		/// Keyed only by the requested size. Shape and colour are implied, which is why both
		/// dictionaries are cleared when either changes.
		/// </summary>
		IDictionary<int, MapIcon> gpsMarkerIcons = new Dictionary<int, MapIcon>();
		IDictionary<int, MapIcon> gpsSelectedMarkerIcons = new Dictionary<int, MapIcon>();

		Color arrowColor = Color.Transparent;
		IDictionary<int, MapIcon> arrowIcons = new Dictionary<int, MapIcon>();

		public MapIcon GetIcon(IActivity activity)
		{
			return GetIcon(GetIconKey(activity), redSquareImage);
		}

		public MapIcon GetIcon(IRoute route)
		{
			return GetIcon(GetIconKey(route), redSquareImage);
		}

		public MapIcon GetClusterIcon(int itemCount)
		{
			return GetIcon(RED_MARKER, redSquareImage);
		}

		public MapIcon GetRouteStartIcon()
		{
			return GetIcon(ROUTE_START_MARKER, lapStartImage);
		}

		public MapIcon GetRouteFinishIcon()
		{
			return GetIcon(ROUTE_FINISH_MARKER, lapFinishImage);
		}

		public MapIcon GetRouteLapIcon(int lapNumber)
		{
			// Every lap number gets its own key, and so its own cached file.
			return GetIcon(GetLapKey(lapNumber), LapMarkers.Instance.GetMarkerForLap(lapNumber));
		}

		public MapIcon GetRoutePauseIcon()
		{
			return GetIcon(ROUTE_PAUSE_MARKER, lapPauseImage);
		}

		public MapIcon GetGPSPointIcon(int markerSize)
		{
			CheckIfMarkerSettingsChanged();

			if (!gpsMarkerIcons.ContainsKey(markerSize))
			{
				// A Transparent outline means no border is drawn and the image gets only 2 pixels
				// of padding.
				Image iconImage = CreateGPSPointImage(GPS_POINT_TYPE_NORMAL, markerShape, markerSize, Color.FromArgb(200, markerColor), Color.Transparent);
				string iconUri = ImageCacheLocation(GetGPSPointKey(GPS_POINT_TYPE_NORMAL, markerShape, markerSize, markerColor));
				try
				{
					iconImage.Save(iconUri, ImageFormat.Png);
				}
				catch (Exception ex)
				{
					// Continue...
				}

				// Anchoring at the centre puts the marker on the point. For example, size 6 gives
				// an 8x8 image anchored at (4,4).
				gpsMarkerIcons.Add(markerSize, new MapIcon(new Uri(iconUri).AbsoluteUri, iconImage.Size, new Point(iconImage.Width / 2, iconImage.Height / 2)));
			}

			return gpsMarkerIcons[markerSize];
		}

		public MapIcon GetSelectedGPSPointIcon(int markerSize)
		{
			CheckIfMarkerSettingsChanged();

			if (!gpsSelectedMarkerIcons.ContainsKey(markerSize))
			{
				//Add 2 to the marker size so that it is noticaibly bigger than the non-selected version.
				Image iconImage = CreateGPSPointImage(GPS_POINT_TYPE_SELECTED, markerShape, markerSize + 2, markerColor, ControlBorder.Border);
				// The file name uses the requested size and the "Selected" type, so it never
				// collides with the normal marker of the same size.
				string iconUri = ImageCacheLocation(GetGPSPointKey(GPS_POINT_TYPE_SELECTED, markerShape, markerSize, markerColor));
				try
				{
					iconImage.Save(iconUri, ImageFormat.Png);
				}
				catch (Exception ex)
				{
					// Continue...
				}

				// For markerSize 6, the marker is drawn at 8 with a border, giving a 12x12 image
				// anchored at (6,6).
				gpsSelectedMarkerIcons.Add(markerSize, new MapIcon(new Uri(iconUri).AbsoluteUri, iconImage.Size, new Point(iconImage.Width / 2, iconImage.Height / 2)));
			}

			return gpsSelectedMarkerIcons[markerSize];
		}

		/// <summary>
		/// Pads the bitmap so the anti-aliased edge is not clipped: 2 pixels, or 4 with an outline.
		/// For example, size 8 with an outline gives a 12x12 bitmap.
		/// </summary>
		private Image CreateGPSPointImage(string type, Marker.Type shape, int size, Color fillColor, Color outlineColor)
		{
			// Create an image that is two pixels larger in both width and height than the desired "size"
			int imageOffset = 2;

			// A zero alpha outline colour means "no border".
			if (outlineColor.A != 0)
				imageOffset += 2;			// an additional 2 for the border

			Image image = new Bitmap(size + imageOffset, size + imageOffset);
			Point imageCenter = new Point(image.Width / 2, image.Height / 2);

			using (Graphics graphics = Graphics.FromImage(image))
			{
				graphics.SmoothingMode = SmoothingMode.AntiAlias;

				if (outlineColor.A != 0)
				{
					using (Pen pen = new Pen(outlineColor))
					{
						using (Brush brush = new SolidBrush(Color.FromArgb(140, fillColor)))
						{
							Marker.Draw(graphics, shape, pen, brush, imageCenter, size);
						}
					}
				}
				else
				{
					using (Brush brush = new SolidBrush(Color.FromArgb(140, fillColor)))
					{
						Marker.Draw(graphics, shape, null, brush, imageCenter, size);
					}
				}
			}

			return image;
		}

		private void CheckIfMarkerSettingsChanged()
		{
			// With no application instance, the existing caches are kept unchanged.
			if (Application.Instance == null)
				return;

			// If the GPS Point icon marker settings changed, delete all of the cached icons so they're recreated with the new settings
			if ((markerShape != Application.Instance.SystemPreferences.RouteSettings.MarkerShape) ||
				(markerColor != Application.Instance.SystemPreferences.RouteSettings.MarkerColor))
			{
				// Delete all cached icon files so old versions aren't loaded
				DeleteCachedImages(GPS_POINT_ROOT + "*.*");

				markerShape = Application.Instance.SystemPreferences.RouteSettings.MarkerShape;
				markerColor = Application.Instance.SystemPreferences.RouteSettings.MarkerColor;
				gpsMarkerIcons.Clear();
				gpsSelectedMarkerIcons.Clear();
			}
		}

		private void DeleteCachedImages(string wildcard)
		{
			foreach (string image in Directory.GetFiles(ImageCacheFolder, wildcard))
			{
				// Discard errors in attempting to delete images, we'll hopefully be able to delete it
				// the next time around.
				try
				{
					File.Delete(image);
				}
				catch (Exception ex)
				{
					// Continue...
				}
			}
		}

		/// <summary>
		/// The angle is in degrees. It is snapped to one of twelve 30-degree buckets, and each
		/// bucket is cached per route colour.
		/// </summary>
		public MapIcon GetRouteDirectionArrow(float angle)
		{
			// (If the Route color has changed, destroy the cached images so new ones are built instead.)
			if (arrowColor != Application.Instance.SystemPreferences.RouteSettings.RouteColor)
			{
				DeleteCachedImages(DIRECTION_ARROW_ROOT + "*.*");

				arrowColor = Application.Instance.SystemPreferences.RouteSettings.RouteColor;
				arrowIcons.Clear();
			}

			// Only negative angles are normalised. An angle of 370 falls in bucket 12, separate
			// from bucket 0, although both draw the same arrow.
			while (angle < 0.0f)
				angle += 360.0f;

			// Round the angle to the nearest bucket so we hopefully get some cache hits
			int increments = 12;
			float angleStep = 360 / (float)increments;
			// Math.Round rounds halves to even. For example, -45 becomes 315, and 315/30 = 10.5
			// rounds to 10, so the arrow is drawn at 300 degrees.
			int quantizedDirection = (int)System.Math.Round(angle / angleStep);

			string iconKey = GetArrowKey(arrowColor, quantizedDirection);

			lock (icons)
			{
				if (!arrowIcons.ContainsKey(quantizedDirection))
				{
					string iconFilename = ImageCacheLocation(iconKey);

					// A fixed 20x20 canvas, with the arrow centred at (10,10).
					Image iconImage = new Bitmap(20, 20);
					using (Graphics g = Graphics.FromImage(iconImage))
					{
						using (Brush brush = new SolidBrush(arrowColor))
						{
							using (Brush brushOutline = new SolidBrush(Color.FromArgb(140, 255, 255, 255)))
							{
								g.SmoothingMode = SmoothingMode.AntiAlias;
								// Draws at the bucket's angle, not the raw angle, so every caller
								// in one bucket shares the same image.
								DrawArrow(g, new PointF((float)(iconImage.Width / 2), (float)(iconImage.Height / 2)), quantizedDirection * angleStep, brush, brushOutline);
							}
						}
					}

					try
					{
						iconImage.Save(iconFilename, ImageFormat.Png);
					}
					catch (Exception ex)
					{
						// Continue...
					}

					MapIcon icon = new MapIcon(new Uri(iconFilename).AbsoluteUri, iconImage.Size, new Point(iconImage.Width / 2, iconImage.Height / 2));
					arrowIcons.Add(quantizedDirection, icon);
				}

				return arrowIcons[quantizedDirection];
			}
		}

		private string GetIconKey(IActivity activity)
		{
			return RED_MARKER;
		}

		private string GetIconKey(IRoute route)
		{
			return RED_MARKER;
		}

		private string GetGPSPointKey(string type, Marker.Type shape, int size, Color color)
		{
			// Including the colour bytes gives a new file name whenever the preference colour
			// changes.
			return string.Format(GPS_POINT, type, shape, size, color.A, color.R, color.G, color.B);
		}

		private string GetArrowKey(Color color, int direction)
		{
			return string.Format(DIRECTION_ARROW, direction, color.A, color.R, color.G, color.B);
		}

		private string GetLapKey(int lapNumber)
		{
			return string.Format(LAP_MARKER, lapNumber);
		}

		/// <summary>
		/// Lookup and creation both happen under the lock, so each key is written and added only
		/// once.
		/// </summary>
		private MapIcon GetIcon(string iconKey, Image image)
		{
			lock (icons)
			{
				if (!icons.ContainsKey(iconKey))
				{
					MapIcon newIcon = CreateImageIcon(iconKey, image);
					icons.Add(iconKey, newIcon);
				}

				return icons[iconKey];
			}
		}

		/// <summary>
		/// Saves the image under its key's file name and returns an icon whose URI is the absolute
		/// file URI of that path, anchored at the image centre.
		/// </summary>
		private MapIcon CreateImageIcon(string iconKey, Image image)
		{
			string iconFilename = ImageCacheLocation(iconKey);
			try
			{
				image.Save(iconFilename, ImageFormat.Png);
			}
			catch (Exception ex)
			{
				// Continue...
			}

			return new MapIcon(new Uri(iconFilename).AbsoluteUri, image.Size, new Point(image.Width / 2, image.Height / 2));
		}
		#region Image Uri Utilities

		public static string ImageCacheFolder
		{
			get
			{
				// Builds the path common application data / application subfolder / Web Files /
				// Images / Mapping.
				return Path.Combine(
					Path.Combine(
						Path.Combine(
							Path.Combine(
								EnvironmentSettings.CommonApplicationDataFolderPath,
							Application.ApplicationDataSubfolder),
						"Web Files"),
					"Images"),
				MappingSubfolder);
			}
		}

		private string ImageCacheLocation(string imageFilename)
		{
			return Path.Combine(ImageCacheFolder, imageFilename);
		}

		#endregion

		#region Draw direction arrow
		/// <summary>
		/// Fills a seven-point arrow defined around the origin with its tip at (9,1). The arrow is
		/// rotated by the given angle and moved to ptPixel. It is filled with br1, then overlaid
		/// with br2 if that is given, and outlined in dim gray. A NaN angle draws nothing.
		/// </summary>
		internal static void DrawArrow(Graphics graphics, PointF ptPixel, float angle, Brush br1, Brush br2)	// direction in degrees
		{
			if (Single.IsNaN(angle))
				return;
			Point[] points = new Point[7];
			points[0].X = 9;
			points[0].Y = 1;
			points[1].X = -2;
			points[1].Y = 8;
			points[2].X = 0;
			points[2].Y = 2;
			points[3].X = -7;
			points[3].Y = 3;
			points[4].X = -7;
			points[4].Y = -2;
			points[5].X = 0;
			points[5].Y = -1;
			points[6].X = -2;
			points[6].Y = -7;

			Matrix matrix = new Matrix();
			// Both steps are appended, so the rotation acts about the arrow's own origin before it
			// is moved into place.
			matrix.Rotate(angle, MatrixOrder.Append);
			matrix.Translate(ptPixel.X, ptPixel.Y, MatrixOrder.Append);
			matrix.TransformPoints(points);
			graphics.FillPolygon(br1, points);
			// The second fill lies on top of the first. With the semi-transparent white brush from
			// GetRouteDirectionArrow, this lightens the arrow's colour.
			if (br2 != null)
				graphics.FillPolygon(br2, points);
			graphics.DrawPolygon(Pens.DimGray, points);
		}
		#endregion
	}
}
