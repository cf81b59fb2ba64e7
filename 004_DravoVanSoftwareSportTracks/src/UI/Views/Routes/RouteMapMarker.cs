/*
 * Map marker for a route, placed at its first GPS point, with an info box holding the name, the
 * category when selected, the total distance and a photo thumbnail. InfoSize and DrawInfo must
 * stay in step: both use margin 2 unselected and 3 selected, and photo bounds of 40 or 90 pixels.
 * Brushes and pens are fetched from the draw context's object cache by type and key, created on
 * first use and reused afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.Common.Visuals.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using MapControlLayer = DravoVanSoftware.Common.Visuals.GPS.MapControlLayer;

namespace DravoVanSoftware.SportTracks.UI.Views.Routes
{
	class RouteMapMarker : IMapMarker
	{
		private IRoute route;
		private Image image = Resources.Image_16_Marker_RedSquare;

		public RouteMapMarker( IRoute route )
		{
			this.route = route;
		}

		public IRoute Route
		{
			get { return route; }
		}

		public IGPSLocation GPSLocation
		{
			get
			{
				// A route with no GPS points yields null, so the marker has no position.
				if ( route.GPSRoute.Count > 0 )
				{
					return route.GPSRoute[0].Value;
				}

				return null;
			}
		}

		public Image MarkerImage
		{
			get { return image; }
		}

		/// <summary>
		/// Starts 70 wide and one text line plus 8 tall, grows for each piece shown, then caps the
		/// width at 100, or 150 when selected. Example: a font height of 13.3 gives textHeight =
		/// ceil(14.3) = 15, so the start size is 70 by 23.
		/// </summary>
		public Size InfoSize( IMapDrawContext drawContext, bool bSelected )
		{
			// Calculate boundaries
			int textHeight = (int)Math.Ceiling( drawContext.Font.GetHeight() + 1 );
			int maxWidth = 100;
			int margin = 2;

			Size size = new Size( 70, textHeight + 8 );

			if ( bSelected )
			{
				maxWidth = 150;
				margin = 3;

				if ( route.Name.Length > 0 )
				{
					Font titleFont = MapControlLayer.GPSMarkers.SelectedTitleFont;
					int selTitleHeight = (int)Math.Ceiling( titleFont.GetHeight() + 1 );
					// Width is text width plus a margin on each side plus 4; a title measuring 120
					// with margin 3 needs 130.
					size.Width = Math.Max( size.Width, (int)( drawContext.Graphics.MeasureString( route.Name, titleFont ).Width + margin * 2 + 4 ) );
					size.Height += selTitleHeight + 1;

					if ( size.Width > maxWidth )
					{
						// A title wider than the cap will wrap in DrawInfo, which then doubles the
						// title height, so a second title line is reserved here.
						size.Height += selTitleHeight;
					}
				}
				if ( route.Category.Length > 0 )
				{
					size.Width = Math.Max( size.Width, (int)( drawContext.Graphics.MeasureString( route.Category, drawContext.Font ).Width + margin * 2 + 4 ) );
					size.Height += textHeight;
				}
				if ( route.Photo != null )
				{
					// When the thumbnail cannot be loaded, nothing is reserved for it, matching
					// DrawInfo, which also skips a null image.
					Image image = RouteImageThumbnailCache.Instance.LoadImage( route.Photo );
					if ( image != null )
					{
						// The photo is scaled to fit 90 by 90; the extra 6 in width and 7 in
						// height leave room for the shadow and spacing.
						Size newSize = ImageSelector.CalculateImageSize( image, 90, 90, ControlBorder.Style.None, false );
						size.Width = Math.Max( size.Width, newSize.Width + 6 + margin * 2 + 4 );
						size.Height += 7 + newSize.Height;
					}
				}
			}
			else
			{
				if ( route.Name.Length > 0 )
				{
					size.Width = Math.Max( size.Width, (int)( drawContext.Graphics.MeasureString( route.Name, drawContext.Font ).Width + margin * 2 + 4 ) );
					size.Height += textHeight + 3;
				}
				if ( route.Photo != null )
				{
					Image image = RouteImageThumbnailCache.Instance.LoadImage( route.Photo );
					if ( image != null )
					{
						Size newSize = ImageSelector.CalculateImageSize( image, 40, 40, ControlBorder.Style.None, false );
						size.Width = Math.Max( size.Width, newSize.Width + margin * 2 + 4 );
						size.Height += 5 + newSize.Height;
					}
				}
			}

			// The distance line is always shown, so its width counts in both modes.
			size.Width = Math.Max( size.Width, (int)( drawContext.Graphics.MeasureString(
				TotalDistanceString( drawContext, bSelected ), drawContext.Font ).Width + margin * 2 + 4 ) );
			// The cap applies after all growth; wider text is ellipsized by DrawInfo and the
			// height is left unchanged.
			size.Width = Math.Min( maxWidth, size.Width );

			return size;
		}

		public void DrawInfo( IMapDrawContext drawContext, Rectangle infoRect, bool bSelected )
		{
			int margin = 2;
			if ( bSelected )
			{
				margin = 3;
			}

			// Shrink rect by transparent margin
			infoRect.Width -= margin * 2 + 2;
			infoRect.Height -= margin * 2 + 2;
			// Width and height lose two margins plus 2 and the origin moves in by one margin;
			// margin 3 on a 100-wide box leaves 92.
			infoRect.Offset( margin, margin );

			int top = infoRect.Top;

			Brush brushText = BrushText( drawContext, bSelected );
			int textHeight = (int)Math.Ceiling( drawContext.Font.GetHeight() + 1 );

			// LineLimit drops lines that would show only partly, and overlong text ends in an
			// ellipsis.
			StringFormat wrappedFormat = new StringFormat( StringFormatFlags.LineLimit );
			wrappedFormat.Trimming = StringTrimming.EllipsisCharacter;

			if ( route.Name.Length > 0 )
			{
				Font titleFont = drawContext.Font;
				if ( bSelected )
					titleFont = MapControlLayer.GPSMarkers.SelectedTitleFont;

				int titleSize = (int)Math.Ceiling( titleFont.GetHeight() + 1 );

				if ( bSelected )
				{
					// When the selected title wraps at the box width, two title lines are drawn,
					// the case InfoSize reserves for.
					if ( drawContext.Graphics.MeasureString( route.Name, titleFont, infoRect.Width ).Height > titleSize )
						titleSize *= 2;
				}

				drawContext.Graphics.DrawString( route.Name, titleFont, brushText, new RectangleF(
					infoRect.Left, top, infoRect.Width, titleSize ), wrappedFormat );
				top += titleSize;

				// Separator
				drawContext.Graphics.DrawLine( PenSeparatorLine( drawContext ), infoRect.Left, top,
					infoRect.Right, top );
				top += 2;
			}

			// Category appears only for the selected marker, as in InfoSize.
			if ( bSelected && route.Category.Length > 0 )
			{
				drawContext.Graphics.DrawString( route.Category, drawContext.Font, brushText, new RectangleF(
					infoRect.Left, top, infoRect.Width, textHeight ), wrappedFormat );
				top += textHeight;
			}

			drawContext.Graphics.DrawString( TotalDistanceString( drawContext, bSelected ), drawContext.Font, brushText,
				new RectangleF( infoRect.Left, top, infoRect.Width, textHeight ), wrappedFormat );
			top += textHeight + 3;

			if ( route.Photo != null )
			{
				Image image = RouteImageThumbnailCache.Instance.LoadImage( route.Photo );
				if ( image != null )
				{
					Size imageSize;
					if ( bSelected )
						imageSize = ImageSelector.CalculateImageSize( image, 90, 90, ControlBorder.Style.None, false );
					else
						imageSize = ImageSelector.CalculateImageSize( image, 40, 40, ControlBorder.Style.None, false );

					// Centered horizontally: left 3, right 95 and width 60 give x = (98 - 60) / 2
					// = 19.
					Rectangle imageRect = new Rectangle( (infoRect.Left + infoRect.Right - imageSize.Width) / 2,
						top, imageSize.Width, imageSize.Height );

					if ( bSelected )
					{
						drawContext.Graphics.DrawImage( image, imageRect );
					}
					else
					{
						// Identity color matrix with alpha scaled to 0.7, so an unselected photo
						// draws at 70% opacity.
						ColorMatrix matrix = new ColorMatrix();
						matrix.Matrix00 = matrix.Matrix11 = matrix.Matrix22 = matrix.Matrix44 = 1.0f;
						matrix.Matrix33 = 0.7f;

						ImageAttributes attrib = new ImageAttributes();
						attrib.SetColorMatrix( matrix );
						drawContext.Graphics.DrawImage( image, imageRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attrib );
					}

					// Two-tone shadow on the bottom and right edges: a darker line touching the
					// image and a lighter one a pixel further out.
					Pen shadowPen = PenShadowDark( drawContext );
					drawContext.Graphics.DrawLine( shadowPen, imageRect.Left + 1, imageRect.Bottom, imageRect.Right, imageRect.Bottom );
					drawContext.Graphics.DrawLine( shadowPen, imageRect.Right, imageRect.Top + 1, imageRect.Right,
						imageRect.Bottom - 1 );

					shadowPen = PenShadowLight( drawContext );
					drawContext.Graphics.DrawLine( shadowPen, imageRect.Left + 2, imageRect.Bottom + 1, imageRect.Right + 1, imageRect.Bottom + 1 );
					drawContext.Graphics.DrawLine( shadowPen, imageRect.Right + 1, imageRect.Top + 2, imageRect.Right + 1, imageRect.Bottom );
				}
			}
		}

		private string TotalDistanceString( IMapDrawContext drawContext, bool bSelected )
		{
			// Builds "N", the unit's default precision, then "U" when selected or "u" otherwise;
			// precision 2 unselected gives "N2u".
			string format = "N";
			Length.Units distanceUnits = drawContext.DistanceUnits;
			format += Length.DefaultDecimalPrecision( distanceUnits ).ToString();
			if ( bSelected )
			{
				format += "U";
			}
			else
			{
				format += "u";
			}

			return Length.ToString(
					Length.Convert( route.TotalDistanceMeters, Length.Units.Meter, distanceUnits ), distanceUnits, format );
		}

		/// <summary>
		/// Selected text is plain black; otherwise a black brush at alpha 190 is cached under
		/// "txtsel".
		/// </summary>
		private Brush BrushText( IMapDrawContext drawContext, bool bSelected )
		{
			Brush brushText = null;
			if ( bSelected )
				return Brushes.Black;

			string brushKey = "txtsel";
			// The cache key includes GetType(), so every RouteMapMarker drawn in the same context
			// shares this one brush.
			brushText = (Brush)drawContext.GetDrawObject( GetType(), brushKey );
			if ( brushText == null )
			{
				brushText = new SolidBrush( Color.FromArgb( 190, Color.Black ) );
				drawContext.PutDrawObject( GetType(), brushKey, brushText );
			}

			return brushText;
		}

		private Pen PenSeparatorLine( IMapDrawContext drawContext )
		{
			string penKey = "penline";
			Pen penLine = (Pen)drawContext.GetDrawObject( GetType(), penKey );
			if ( penLine == null )
			{
				// Separator pen, semi-transparent grey-blue, cached like the text brush.
				penLine = new Pen( Color.FromArgb( 190, 120, 120, 140 ) );
				drawContext.PutDrawObject( GetType(), penKey, penLine );
			}

			return penLine;
		}

		private Pen PenShadowDark( IMapDrawContext drawContext )
		{
			string penKey = "penshdk";
			Pen pen = (Pen)drawContext.GetDrawObject( GetType(), penKey );
			if ( pen == null )
			{
				// Dark shadow pen at alpha 70; the light one below uses the same grey at alpha 30.
				pen = new Pen( Color.FromArgb( 70, 60, 60, 60 ) );
				drawContext.PutDrawObject( GetType(), penKey, pen );
			}

			return pen;
		}

		private Pen PenShadowLight( IMapDrawContext drawContext )
		{
			string penKey = "penshlt";
			Pen pen = (Pen)drawContext.GetDrawObject( GetType(), penKey );
			if ( pen == null )
			{
				pen = new Pen( Color.FromArgb( 30, 60, 60, 60 ) );
				drawContext.PutDrawObject( GetType(), penKey, pen );
			}

			return pen;
		}
	}
}
