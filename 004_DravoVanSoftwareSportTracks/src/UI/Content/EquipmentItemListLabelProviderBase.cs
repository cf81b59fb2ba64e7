/*
 * Supplies thumbnail images for equipment rows in a tree list's first column, and keeps each
 * resized thumbnail in a dictionary keyed by the photo's reference id. GetImage hands equipment
 * items to EquipmentImage, which first checks the dictionary, then loads the photo's file from the
 * shared on-disk image cache, scales and centers it on a bitmap of the current thumbnail size, and
 * stores the result. When the file is not on disk yet, it starts an asynchronous download whose
 * callback invalidates the tree, so the row is painted again later; until then a blank bordered
 * placeholder is returned. Changing ImageSize or calling Dispose disposes and clears every cached
 * bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;

namespace DravoVanSoftware.SportTracks.UI.Content
{
   internal class EquipmentItemListLabelProviderBase : TreeList.DefaultLabelProvider
   {
      private TreeList tree;
      private ImageThumbnailSize imageSize = ImageThumbnailSize.Small;
      /// <summary>
      /// Owns the resized bitmaps it holds; they are disposed only through DisposeCachedImages.
      /// </summary>
      private IDictionary<string, Image> imageCache = new Dictionary<string, Image>();

      public EquipmentItemListLabelProviderBase(TreeList tree, ImageThumbnailSize imageSize)
      {
         this.tree = tree;
         this.imageSize = imageSize;
      }

      public ImageThumbnailSize ImageSize
      {
         get { return imageSize; }
         set
         {
            // Cached bitmaps were rendered at the old size, so they are dropped only on a real
            // change and rebuilt lazily by the next GetImage.
            if (imageSize != value)
            {
               DisposeCachedImages();
               imageSize = value;
            }
         }
      }

      public void Dispose()
      {
         DisposeCachedImages();
      }

      public void DisposeCachedImages()
      {
         foreach (Image image in imageCache.Values)
         {
            image.Dispose();
         }
         imageCache.Clear();
      }

      public override Image GetImage(object element, TreeList.Column column)
      {
         // Only equipment items in the first column get a picture, and a size of None turns
         // thumbnails off entirely.
         if ((element is IEquipmentItem) &&
             (column == tree.Columns[0]) &&
             (imageSize != ImageThumbnailSize.None))
         {
            return EquipmentImage((IEquipmentItem)element);
         }
         return null;
      }

      protected TreeList Tree {  get { return tree; } }

      private Image EquipmentImage(IEquipmentItem item)
      {
         if (item.PhotoThumbnail != null)
         {
            // A null or empty reference id cannot key the dictionary, so such photos go straight
            // to the download request below.
            if ((item.PhotoThumbnail.ReferenceId != null) &&
                (item.PhotoThumbnail.ReferenceId.Length > 0))
            {
               if (imageCache.ContainsKey(item.PhotoThumbnail.ReferenceId))
               {
                  return imageCache[item.PhotoThumbnail.ReferenceId];
               }
               else
               {
                  if(ImageCache.Missing(item.PhotoThumbnail))
                  {
                     return CommonResources.Images.Error16;
                  }
                  string cacheLocation = ImageCache.ImageCacheLocation(item.PhotoThumbnail);
                  if (File.Exists(cacheLocation))
                  {
                     // Our image isn't in the cache, let's create it there first
                     try
                     {
                        Image loaded = Image.FromFile(cacheLocation);
                        // Scale the image to our little size
                        Size i = imageSize.Size;
                        Size resizedImageSize = ImageSelector.CalculateImageSize(loaded, i.Width, i.Height, ControlBorder.Style.None, false);
                        // The bitmap always has the full slot size, and the 32-bit premultiplied
                        // ARGB format keeps the area around a smaller scaled photo transparent.
                        Image resizedImage = new Bitmap(i.Width, i.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                        using (Graphics gr = Graphics.FromImage(resizedImage))
                        {
                           // Centers the scaled photo in the slot; for example, a 32x24 photo in a
                           // 32x32 slot gets location (0, 4).
                           Point loc = new Point((i.Width - resizedImageSize.Width) / 2, (i.Height - resizedImageSize.Height) / 2);
                           gr.DrawImage(loaded, new RectangleF(new PointF(loc.X, loc.Y), resizedImageSize));
                           // Subtracting one from width and height keeps the gray border inside
                           // the drawn photo area.
                           gr.DrawRectangle(Pens.Gray, loc.X, loc.Y, resizedImageSize.Width - 1, resizedImageSize.Height - 1);
                        }
                        // Image.FromFile keeps the source file open until the image is disposed,
                        // so the full-size original is released once the thumbnail exists.
                        loaded.Dispose();
                        imageCache.Add(item.PhotoThumbnail.ReferenceId, resizedImage);
                        return resizedImage;
                     }
                     catch (Exception)
                     {
                        // A file that fails to load or scale gets the placeholder and is not
                        // cached, so the next paint tries again.
                        return imageSize.Size.Width != 0 ? 
                           ((Image) Properties.Resources.ResourceManager.GetObject("Image_" + imageSize.Size.Width + "_BorderedBlank")) : null;
                     }
                  }
               }
            }

            // Begin asynchronous request to retrieve necessary image
            ImageCache.DownloadImageAndSaveToCache(new RefreshLoadedImageCallback(DoRefreshLoadedImage), item.PhotoThumbnail, tree);
         }

         // The placeholder resource name is built from the slot width, e.g. width 16 gives
         // "Image_16_BorderedBlank"; a zero width returns no image.
         return imageSize.Size.Width != 0 ? ((Image) Properties.Resources.ResourceManager.GetObject("Image_" + imageSize.Size.Width + "_BorderedBlank")) : null;
      }

      private delegate void RefreshLoadedImageCallback(IWebImage photo);
      /// <summary>
      /// The downloaded photo argument is ignored; repainting the whole tree makes GetImage run
      /// again and find the file now on disk.
      /// </summary>
      private void DoRefreshLoadedImage(IWebImage photo)
      {
         tree.Invalidate();
      }
   }

}
