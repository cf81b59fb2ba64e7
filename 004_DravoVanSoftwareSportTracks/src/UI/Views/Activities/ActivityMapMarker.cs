/*
 * Provides a map marker for one activity. The marker sits on the first point of the activity's GPS
 * route, and its info box shows the local start date (and time), the category path, and the total
 * distance and time. InfoSize measures the box and DrawInfo paints it into the rectangle it is
 * given, so both must lay out the same lines with the same fonts and padding. Pens and brushes are
 * created once and stored in the draw context under this type and a string key, so later draws
 * reuse them.
 */
using System;
using System.Text;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.Common.Visuals.GPS;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Util;
using MapControlLayer = DravoVanSoftware.Common.Visuals.GPS.MapControlLayer;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
    public class ActivityMapMarker : IMapMarker
    {
        private IActivity activity;
        /// <summary>
        /// Every instance starts with the same red-square image from resources, and nothing in this
        /// class reassigns it.
        /// </summary>
        private System.Drawing.Image image = Properties.Resources.Image_16_Marker_RedSquare;

        public ActivityMapMarker(IActivity activity)
        {
            this.activity = activity;
        }

        public IActivity Activity
        {
            get { return this.activity; }
        }

        #region IMapMarker Members

        public IGPSLocation GPSLocation
        {
            get
            {
                // An activity with no GPS points has no location, so null is returned; otherwise
                // the marker sits on the route's first point.
                if (this.activity.GPSRoute.Count > 0)
                {
                    return this.activity.GPSRoute[0].Value;
                }
                else
                {
                    return null;
                }
            }
        }

        public System.Drawing.Image MarkerImage
        {
            get
            {
                return this.image;
            }
        }
        public System.Drawing.Size InfoSize(IMapDrawContext drawContext, bool bSelected)
        {
            // One text line is the font height plus one pixel, rounded up; a 12.3 px font gives
            // ceil(13.3) = 14.
            int singleLine = (int)Math.Ceiling(drawContext.Font.GetHeight() + 1);
            int minWidth = 200;
            int pad = 2;

            // The box starts 70 px wide and one line plus 8 px tall; with a 14 px line that is 70
            // x 22 before any text is added.
            System.Drawing.Size size = new System.Drawing.Size(70, singleLine + 8);

            // The date is always shown; the time is appended only when the activity has a start
            // time.
            string label = this.Activity.StartTime.ToLocalTime().ToShortDateString();
            if (this.Activity.HasStartTime)
                label += " - " + this.Activity.StartTime.ToLocalTime().ToShortTimeString();

            if (bSelected)
            {
                minWidth = 350;
                pad = 3;
                System.Drawing.Font titleFont = MapControlLayer.GPSMarkers.SelectedTitleFont;
                int titleLine = (int)Math.Ceiling(titleFont.GetHeight() + 1);
                // Each candidate width is the measured text plus both paddings plus 4 px; with pad
                // 3 and a 180 px label that gives 190.
                size.Width = Math.Max(size.Width, (int)(drawContext.Graphics.MeasureString(label, titleFont).Width + pad * 2 + 4));
                size.Height += titleLine + 1;
            }
            else
            {
                size.Width = Math.Max(size.Width, (int)(drawContext.Graphics.MeasureString(label, drawContext.Font).Width + pad * 2 + 4));
                size.Height += singleLine;
            }

            // The category line takes space only when its path is not empty, and DrawInfo skips it
            // under the same test.
            string category = DravoVanSoftware.SportTracks.Data.ActivityCategory.CategoryPath(this.Activity.Category);
            if (category.Length > 0)
            {
                size.Width = Math.Max(size.Width, (int)(drawContext.Graphics.MeasureString(category, drawContext.Font).Width + pad * 2 + 4));
                size.Height += singleLine;
            }

            string value = this.TotalDistanceString(drawContext, bSelected) + " / " + this.TotalTimeString(drawContext, bSelected);
            size.Width = Math.Max(size.Width, (int)(drawContext.Graphics.MeasureString(value, drawContext.Font).Width + pad * 2 + 4));

            // minWidth acts as an upper bound here: a 260 px measurement becomes 200 when
            // unselected but stays 260 when selected.
            size.Width = Math.Min(minWidth, size.Width);
            return size;
        }

        public void DrawInfo(IMapDrawContext drawContext, System.Drawing.Rectangle infoRect, bool bSelected)
        {
            int pad = 2;
            if (bSelected)
            {
                pad = 3;
            }
            // The drawable area shrinks by both paddings plus 2 px and is shifted in by pad, so
            // text starts pad pixels from the box's top-left corner.
            infoRect.Width -= pad * 2 + 2;
            infoRect.Height -= pad * 2 + 2;

            infoRect.Offset(pad, pad);

            int y = infoRect.Top;
            System.Drawing.Brush brushText = this.BrushText(drawContext, bSelected);

            int singleLine = (int)Math.Ceiling(drawContext.Font.GetHeight() + 1);

            // LineLimit and ellipsis trimming keep each string inside its one-line rectangle, so
            // text wider than the box (as when the width cap applies) ends in an ellipsis rather
            // than spilling over.
            System.Drawing.StringFormat sf = new System.Drawing.StringFormat(System.Drawing.StringFormatFlags.LineLimit);
            sf.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            
            string label = this.Activity.StartTime.ToLocalTime().ToShortDateString();
            if (this.Activity.HasStartTime)
                label += " - " + this.Activity.StartTime.ToLocalTime().ToShortTimeString();

            System.Drawing.Font font = drawContext.Font;
            if (bSelected)
            {
                font = MapControlLayer.GPSMarkers.SelectedTitleFont;
            }

            int lineHeight = (int)Math.Ceiling(font.GetHeight() + 1);
            drawContext.Graphics.DrawString(label, font, brushText, new System.Drawing.RectangleF(infoRect.Left, y, infoRect.Width, lineHeight), sf);

            y += lineHeight;

            // A separator is drawn under the label row, whose height follows the chosen font, and
            // 2 px are left below it before the next row.
            drawContext.Graphics.DrawLine(this.PenSeparatorLine(drawContext), infoRect.Left, y, infoRect.Right, y);
            y += 2;

            string category = DravoVanSoftware.SportTracks.Data.ActivityCategory.CategoryPath(this.Activity.Category);
            if (category.Length > 0)
            {
                drawContext.Graphics.DrawString(category, drawContext.Font, brushText, new System.Drawing.RectangleF(infoRect.Left, y, infoRect.Width, singleLine), sf);
                y += singleLine;
            }

            string value = this.TotalDistanceString(drawContext, bSelected) + " / " + this.TotalTimeString(drawContext, bSelected);
            drawContext.Graphics.DrawString(value, drawContext.Font, brushText, new System.Drawing.RectangleF(infoRect.Left, y, infoRect.Width, singleLine), sf);
            y += singleLine + 3;
        }

        private string TotalDistanceString(IMapDrawContext drawContext, bool bSelected)
        {
            // The format is "N", then the unit's default decimal precision, then U when selected
            // or u otherwise; precision 2 while selected gives "N2U".
            string format = "N";
            Length.Units units = drawContext.DistanceUnits;
            format += Length.DefaultDecimalPrecision(units).ToString();
            if (bSelected)
            {
                format += "U";
            }
            else
            {
                format += "u";
            }

            // Distance comes from the shared activity info cache in meters and is converted to the
            // draw context's units before formatting.
            double totalMeters = ActivityInfoCache.Instance.GetInfo(this.Activity).DistanceMeters;

            return Length.ToString(Length.Convert(totalMeters, Length.Units.Meter, units), units, format);
        }

        private string TotalTimeString(IMapDrawContext drawContext, bool bSelected)
        {
            // Only the cached total time is used; the draw context and the selection do not change
            // this text.
            TimeSpan totalTime = ActivityInfoCache.Instance.GetInfo(this.Activity).Time;
            return Time.ToString(totalTime);
        }

        private System.Drawing.Brush BrushText(IMapDrawContext drawContext, bool bSelected)
        {
            System.Drawing.Brush brush = null;
            // Selected text uses the stock opaque black brush, which is not stored in the draw
            // context.
            if (bSelected)
            {
                return System.Drawing.Brushes.Black;
            }
            else
            {
                string key = "txtsel";
                // Unselected text uses black at alpha 190. The brush is looked up under this type
                // and key first, and is created and stored only on a miss, so later calls reuse
                // it.
                brush = (System.Drawing.Brush)drawContext.GetDrawObject(this.GetType(), key);
                if (brush == null)
                {
                    brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(190, System.Drawing.Color.Black));
                    drawContext.PutDrawObject(this.GetType(), key, brush);
                }
            }

            return brush;
        }

        private System.Drawing.Pen PenSeparatorLine(IMapDrawContext drawContext)
        {
            string key = "penline";
            // Same lookup-then-create pattern: the pen is built once per draw context and type,
            // then reused.
            System.Drawing.Pen pen = (System.Drawing.Pen)drawContext.GetDrawObject(this.GetType(), key);
            if (pen == null)
            {
                pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(190, 120, 120, 140));
                drawContext.PutDrawObject(this.GetType(), key, pen);
            }

            return pen;
        }

        private System.Drawing.Pen PenShadowDark(IMapDrawContext drawContext)
        {
            string key = "penshdk";
            // Cached like the other pens; the shadow pens share one gray and differ only in alpha,
            // 70 here.
            System.Drawing.Pen pen = (System.Drawing.Pen)drawContext.GetDrawObject(this.GetType(), key);
            if (pen == null)
            {
                pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(70, 60, 60, 60));
                drawContext.PutDrawObject(this.GetType(), key, pen);
            }

            return pen;
        }

        private System.Drawing.Pen PenShadowLight(IMapDrawContext drawContext)
        {
            string key = "penshlt";
            // Lighter counterpart with alpha 30, cached under its own key.
            System.Drawing.Pen pen = (System.Drawing.Pen)drawContext.GetDrawObject(this.GetType(), key);
            if (pen == null)
            {
                pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(30, 60, 60, 60));
                drawContext.PutDrawObject(this.GetType(), key, pen);
            }

            return pen;
        }
        #endregion
    }
}
