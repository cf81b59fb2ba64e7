/*
 * Base for map marker info boxes that show a stack of text lines supplied by a subclass through
 * GetText. InfoSize sizes the box from the widest measured line and the line count, and DrawInfo
 * draws one line per row inside it. Both skip empty strings and call GetText separately, so it
 * should return the same lines to both for the text to fit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;



namespace DravoVanSoftware.SportTracks.UI.Controls
{
	abstract public class MultilineMapMarkerBase
	{
		public MultilineMapMarkerBase()
		{
		}

		public int Margin
		{
			get
			{
				return margin;
			}
			set
			{
				margin = value;
			}
		}

		public int MinimumWidth
		{
			get { return minimumWidth; }
			set { minimumWidth = value; }
		}

		public StringTrimming TextTrimming
		{
			get
			{
				return textTrimming;
			}
			set
			{
				textTrimming = value;
			}
		}

		#region Public Methods

		abstract protected IList<string> GetText(IMapDrawContext drawContext);

		public void DrawInfo(IMapDrawContext drawContext, Rectangle infoRect, bool bSelected)
		{
			// Margin 2 and width 100 give a width of 94 and a left edge moved right by 2.
			infoRect.Width -= (margin * 2) + 2;
			infoRect.Height -= (margin * 2) + 2;
			infoRect.Offset(margin, margin);

			int lineTop = infoRect.Top; //N.B. int rather than float.  Stops the text random-ly moving between 2 pixels up and down.
			int lineHeight = FontHeight(drawContext);

			// Each line gets a rectangle exactly one line high, so long text is cut using
			// TextTrimming rather than wrapping.
			StringFormat lineFormat = new StringFormat(StringFormatFlags.LineLimit);
			lineFormat.Trimming = textTrimming;

			foreach (string text in GetText(drawContext))
			{
				if (text.Length > 0)
				{
					drawContext.Graphics.DrawString(text, drawContext.Font, Brushes.Black, new RectangleF(infoRect.Left, lineTop, infoRect.Width, lineHeight), lineFormat);
					lineTop += lineHeight;
				}
			}
		}

		public Size InfoSize(IMapDrawContext drawContext, bool bSelected)
		{
			int lineHeight = FontHeight(drawContext);
			int height = margin * 2;

			int width = minimumWidth;

			foreach (string text in GetText(drawContext))
			{
				if (text.Length > 0)
				{
					// Margin 2 and a measured width of 120.4 give 120 + 4 + 3 = 127.
					width = Math.Max(width, (int)drawContext.Graphics.MeasureString(text, drawContext.Font).Width + (margin * 2) + 3);
					height += lineHeight;
				}
			}

			// Only the width is capped at 300; the height grows with every non-empty line.
			return new Size(Math.Min(maximumWidth, width), height);
		}

		#endregion

		#region Private Methods

		int FontHeight(IMapDrawContext drawContext)
		{
			// Adds a pixel of spacing and rounds up, so a font height of 13.2 gives 15.
			return (int)Math.Ceiling((GetFont(drawContext).GetHeight() + 1.0F));
		}

		Font GetFont(IMapDrawContext drawContext)
		{
			return drawContext.Font;
		}

		#endregion

		#region private Fields
		int margin = 2;
		int minimumWidth = 40;
		int maximumWidth = 300;
		StringTrimming textTrimming = StringTrimming.EllipsisCharacter;

		#endregion

	}
}
