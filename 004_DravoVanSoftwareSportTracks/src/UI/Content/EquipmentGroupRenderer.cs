using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections.Generic;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DrawItemState = DravoVanSoftware.Common.Visuals.TreeList.DrawItemState;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.UI.Content
{
	/// <summary>
	/// Draws one list cell for a set of equipment items: a column per visible item with its
	/// thumbnail or wear icon plus text, or a packed grid of icons when they don't fit side by
	/// side.
	/// </summary>
	class EquipmentGroupRenderer
	{
		Control control;
		ITheme theme;
		Font font;
		IEnumerable<IEquipmentItem> items;
		Length.Units distanceUnits;

		public EquipmentGroupRenderer(Control control, Font font, ITheme theme, IEnumerable<IEquipmentItem> items, Length.Units distanceUnits)
		{
			this.control = control;
			this.font = font;
			this.theme = theme;
			this.items = items;
			this.distanceUnits = distanceUnits;
		}

		public void Paint(Graphics graphics, DrawItemState rowState, Rectangle rect)
		{
			// Make a list of the visible activity items
			List<IEquipmentItem> visibleItems = new List<IEquipmentItem>();
			foreach (IEquipmentItem item in items)
			{
				// I use 'DisplayWithActivity' for this setting, since it seems
				// to semantically have the meaning I want in this case. It's
				// an internal setting only, so won't show up to the user.
				if (item.DisplayWithActivity)
				{
					// A part is shown only when its parent is shown too, so hiding a parent hides
					// its parts.
					if (item.PartOf == null || item.PartOf.DisplayWithActivity)
					{
						visibleItems.Add(item);
					}
				}
			}
			// Nothing to draw when no item is visible; this also keeps the later division by the
			// visible count from dividing by zero.
			if (visibleItems.Count == 0)
				return;

			// Reserve padding around column and rows for cell highlighting or boxing
			Size space = new Size(rect.Width, rect.Height - 4);

			int iconHeight = space.Height;
			int totalIconWidth = 0;
			{
				// First see if they'll all fit at a default size (and get a list of images to draw)
				IList<IEquipmentItem> imageItems = new List<IEquipmentItem>();
				foreach (IEquipmentItem item in visibleItems)
				{
					if (item.PhotoThumbnail != null)
					{
						// Each thumbnail is drawn square at the full row height, plus 3 pixels of
						// gap.
						totalIconWidth += iconHeight + 3;
						imageItems.Add(item);
					}
					else
					{
						Image overlay = this.StatusOverlayImage(item);
						if (overlay != null)
						{
							totalIconWidth += overlay.Width + 3;
							imageItems.Add(item);
						}
					}
				}

				// If all the photos will fit, then split them up and use the full height
				if (totalIconWidth <= space.Width)
				{
					// Spare width is shared equally among all visible items, including ones with
					// no icon. Example: 300 wide, icons 120, three items gives 60 extra per
					// column.
					int col = (space.Width - totalIconWidth) / visibleItems.Count;
					int x = 0;
					using (Pen pen = new Pen(Color.FromArgb(160, ControlBorder.BorderColor(theme))))
					{
						foreach (IEquipmentItem item in visibleItems)
						{
							// Draw column divider
							if (x > 0)
							{
								int divx = x;
								if (control.RightToLeft == RightToLeft.Yes)
								{
									// Mirrors the divider across the cell for right-to-left
									// layouts.
									divx = rect.Width - divx;
								}
								graphics.DrawLine(pen, divx, rect.Top + 2, divx, rect.Top + space.Height);
							}
							// Draw column
							{
								int width = col;
								Image overlay = this.StatusOverlayImage(item);
								if (item.PhotoThumbnail != null)
								{
									width += iconHeight + 3;
								}
								else if (overlay != null)
								{
									width += overlay.Width + 3;
								}
								Rectangle columnRect = new Rectangle(x + 2, rect.Top + 2, width, space.Height + 1);
								if (control.RightToLeft == RightToLeft.Yes)
								{
									// Mirrors the whole column so the first item starts at the
									// right edge.
									columnRect.X = rect.Width - columnRect.X - columnRect.Width;
								}

								// Draw icon
								if (item.PhotoThumbnail != null)
								{
									Rectangle imageRect = new Rectangle(columnRect.X, columnRect.Y, iconHeight, iconHeight);
									if (control.RightToLeft == RightToLeft.Yes)
									{
										// In right-to-left layouts the icon sits at the right of
										// its column and the text is left where it was; only the
										// width shrinks.
										imageRect.X = columnRect.Right - imageRect.Width;
									}
									this.DrawItemThumbnail(graphics, item, imageRect);
									this.DrawStatusOverlay(graphics, overlay, imageRect);
									if (control.RightToLeft != RightToLeft.Yes)
									{
										columnRect.X += iconHeight;
									}
									columnRect.Width -= iconHeight;
								}
								else if (overlay != null)
								{
									Rectangle imageRect = new Rectangle(columnRect.X, columnRect.Y, overlay.Width, iconHeight);
									if (control.RightToLeft == RightToLeft.Yes)
									{
										imageRect.X = columnRect.Right - imageRect.Width;
									}
									this.DrawStatusOverlay(graphics, overlay, imageRect);
									if (control.RightToLeft != RightToLeft.Yes)
									{
										columnRect.X += overlay.Width;
									}
									columnRect.Width -= overlay.Width;
								}

								// Draw info
								if (columnRect.Width > 4)
								{
									this.DrawItemInfo(graphics, item, rowState, columnRect);
								}

								// Must advance by this column's own width so the next divider and
								// column line up with the widths added to the total above.
								x += width;
							}
						}
					}
				}
				else
				{
					// Otherwise, resize the images to fit side-by-side
					if (space.Width < totalIconWidth / 2)
					{
						// Need thumbnails to be smaller than full height...
						iconHeight = Math.Min(iconHeight, (space.Height - 1) / 2);
					}
					else
					{
						// Make them as big as we can
						iconHeight = Math.Min(iconHeight, (space.Width - 3) / imageItems.Count - 1);
					}
					int x = 2;
					int y = rect.Top + 2;
					foreach (IEquipmentItem item in imageItems)
					{
						// Wraps to a new row when the next icon would pass the right edge.
						if (x + iconHeight > space.Width)
						{
							x = 1;
							y += iconHeight + 1;
						}

						int imagex = x;
						if (control.RightToLeft == RightToLeft.Yes)
						{
							imagex = rect.Width - imagex - iconHeight;
						}
						Rectangle imageRect = new Rectangle(imagex, y, iconHeight, iconHeight);
						this.DrawItemThumbnail(graphics, item, imageRect);
						this.DrawStatusOverlay(graphics, this.StatusOverlayImage(item), imageRect);
						x += iconHeight + 1;
					}
				}
			}
		}

		/// <summary>
		/// Draw a status overlay image on top of another image (if it is not
		/// null), aligning it to the left and the bottom of the image.
		/// </summary>
		/// <param name="graphics"></param>
		/// <param name="overlay"></param>
		/// <param name="imageRect"></param>
		private void DrawStatusOverlay(Graphics graphics, Image overlay, Rectangle imageRect)
		{
			if (overlay == null)
				return;

			// Overlays are drawn at their own pixel size with no scaling.
			ImageAttributes ia = new ImageAttributes();
			Rectangle drawRect = new Rectangle(
				imageRect.X,
				imageRect.Y + imageRect.Height - overlay.Height,
				overlay.Width,
				overlay.Height);
			graphics.DrawImage(
				overlay,
				drawRect,
				0, 0,
				overlay.Width,
				overlay.Height,
				GraphicsUnit.Pixel,
				ia);
		}

		private Image StatusOverlayImage(IEquipmentItem item)
		{
			if (item.InUse)
			{
				// Only items in use get a wear warning; otherwise no overlay is drawn.
				EquipmentInfo.LifeRemainingStatusType status = new EquipmentInfo(item).LifeRemainingStatus;
				if (status == EquipmentInfo.LifeRemainingStatusType.NearEnd)
				{
					return CommonResources.Images.Yeild16;
				}
				else if (status == EquipmentInfo.LifeRemainingStatusType.Expired)
				{
					return CommonResources.Images.Error16;
				}
			}
			return null;
		}

		private void DrawItemThumbnail(Graphics graphics, IEquipmentItem equipmentItem, Rectangle imageRect)
		{
			if (equipmentItem.PhotoThumbnail != null)
			{
				string localLocation = null;
				if (equipmentItem.PhotoThumbnail.ReferenceId != null)
				{
					// A thumbnail without a reference id has no cache location and falls through
					// to the download branch.
					localLocation = ImageCache.ImageCacheLocation(equipmentItem.PhotoThumbnail);
				}

				if (localLocation != null && File.Exists(localLocation))
				{
					try
					{
						// The file is opened per paint and disposed at once, so the cache file is
						// not kept locked.
						using (Image image = Image.FromFile(localLocation))
						{
							// Fits the image inside the square keeping its aspect ratio, then
							// centres it.
							Size size = ImageSelector.CalculateImageSize(image, imageRect.Width, imageRect.Height, ControlBorder.Style.None, false);
							Point loc = new Point(
								imageRect.Left + ((imageRect.Width - size.Width) / 2),
								imageRect.Top + ((imageRect.Height - size.Height) / 2));
							graphics.DrawImage(image, new Rectangle(loc, size));
						}
					}
					catch
					{
					}
				}
				else
				{
					//the image is not downloaded yet, so asychronously download it
					ImageCache.DownloadImageAndSaveToCache(new RefreshLoadedImageCallback(DoRefreshLoadedThumbnailImage), equipmentItem.PhotoThumbnail, control);
				}
			}
		}

		private delegate void RefreshLoadedImageCallback(IWebImage photo);
		private void DoRefreshLoadedThumbnailImage(IWebImage photo)
		{
			// Figure out if this image is one of the ones we show
			foreach (IEquipmentItem item in items)
			{
				// Only repaints for images belonging to these items; other downloads are ignored.
				if (item.PhotoThumbnail != null && photo != null && item.PhotoThumbnail.ReferenceId == photo.ReferenceId)
				{
					// We'll just have to redraw every time one comes in
					control.Invalidate();
					return;
				}
			}
		}

		private void DrawItemInfo(Graphics graphics, IEquipmentItem equipmentItem, DrawItemState rowState, Rectangle infoRect)
		{
			// This is similar to the DrawingHelper.DrawString functionality, but
			// always uses black text unless the item is highlighted or selected,
			// and uses multiple lines (so it doesn't indicate row highlight)
			bool highlighted = false;
			// The shared black brush must not be disposed; only brushes created here are released
			// below.
			Brush textBrush = Brushes.Black;
			if (rowState.Selected)
			{
				textBrush = new SolidBrush(theme.SelectedText);
				highlighted = true;
			}
			else if (rowState.Hotlight)
			{
				textBrush = new SolidBrush(theme.HighlightText);
				highlighted = true;
			}

			int lineHeight = font.Height + 1;
			int top = infoRect.Y;
			// StringFormat seems to pay attention to TextDirection, but not RightToLeft
			StringFormat sf = new StringFormat();
			if (control.RightToLeft == RightToLeft.Yes)
			{
				// Right-to-left has to be set by hand here by aligning text to the far edge.
				sf.Alignment = StringAlignment.Far;
			}
			// Empty brand, model or usage take no line, so later lines move up.
			if (equipmentItem.Brand.Length > 0)
			{
				graphics.DrawString(equipmentItem.Brand, font, textBrush, new RectangleF(infoRect.X, top, infoRect.Width, lineHeight), sf);
				top += lineHeight;
			}
			if (equipmentItem.Model.Length > 0)
			{
				graphics.DrawString(equipmentItem.Model, font, textBrush, new RectangleF(infoRect.X, top, infoRect.Width, lineHeight), sf);
				top += lineHeight;
			}
			string usage = new EquipmentInfo(equipmentItem).TotalUseText(distanceUnits);
			if (usage.Length > 0)
			{
				graphics.DrawString(usage, font, textBrush, new RectangleF(infoRect.X, top, infoRect.Width, lineHeight), sf);
				top += lineHeight;
			}

			if (highlighted)
			{
				// Dispose of the brush created for the highlighted or selected text
				textBrush.Dispose();
			}
		}
	}
}
