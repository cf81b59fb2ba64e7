/*
 * Sizes and formats the rows of an equipment list according to the thumbnail size chosen for it.
 * Equipment rows grow to fit the thumbnail, and while thumbnails are on, cell text is clipped to
 * whole lines with an ellipsis. Setting ImageSize to ImageThumbnailSize.None returns every row to
 * the base height and text format.
 */
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using System.Drawing;
using DravoVanSoftware.SportTracks.Data;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.Common.Visuals;
using System.Windows.Forms;

namespace DravoVanSoftware.SportTracks.UI.Content
{
    /// <summary>
    /// For Equipment List pages.  
    /// </summary>
    internal class EquipmentItemListRowDataRenderer : DefaultRowDataRenderer
    {
        private ImageThumbnailSize imageSize;

        public EquipmentItemListRowDataRenderer(DravoVanSoftware.Common.Visuals.TreeList tree,
            ImageThumbnailSize imageSize) : base(tree)
        {
            this.imageSize = imageSize;
        }

        public ImageThumbnailSize ImageSize
        {
            get
            {
                return imageSize;
            }
            set
            {
                imageSize = value;
            }
        }

        /// <summary>
        /// Only IEquipmentItem rows grow, and only while thumbnails are on. They get the thumbnail
        /// height plus 3 pixels, so a 48-pixel-high thumbnail gives a 51-pixel row. Any other row
        /// keeps the base height.
        /// </summary>
        public override int RowHeight(object rowElement)
        {
            if (rowElement is IEquipmentItem && imageSize != ImageThumbnailSize.None)
            {
                return imageSize.Size.Height + 3;
            }
            return base.RowHeight(rowElement);
        }

        protected override StringFormat GetCellStringFormat(object rowElement, Column column)
        {
            // This check covers every row, not only equipment rows, so any non-None size changes
            // the text format of the whole list.
            if (imageSize == ImageThumbnailSize.None)
            {
                return base.GetCellStringFormat(rowElement, column);
            }
            // LineLimit shows only lines that fit completely in the taller cell. EllipsisCharacter
            // marks text that was cut. Right-to-left layouts get a new format that also carries
            // DirectionRightToLeft.
            StringFormat format = new StringFormat(StringFormatFlags.LineLimit);
            if (IsRightToLeft)
            {
                format = new StringFormat(StringFormatFlags.DirectionRightToLeft | StringFormatFlags.LineLimit);
            }
            format.Trimming = StringTrimming.EllipsisCharacter;
            format.Alignment = column.TextAlign;

            return format;
        }
    }
}
