/*
 * Draws activity list cells, adding icons to two columns and passing every other column to the
 * default renderer. The Weather cell gets a weather-type icon at its left, with the text pushed 18
 * pixels to the right. The DataTracks cell gets a row of four 16-pixel icons showing which
 * recorded tracks an activity has.
 */
using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.UI.Content
{
    /// <summary>
    /// Reusable renderer for activity rows that displays additional track data available in
    /// each activity
    /// </summary>
    class ActivityListRowDataRenderer : DefaultRowDataRenderer
    {
        public ActivityListRowDataRenderer(TreeList tree) : base(tree) { }

        protected override void DrawCell(Graphics graphics, DrawItemState rowState, object element, Column column, Rectangle cellRect)
        {
            if (column.Id == "Weather")
            {
                float temperature = float.NaN;
                float humidity = float.NaN;
                float pressure = float.NaN;
                WeatherConditions.Type type = WeatherConditions.Type.Unknown;
                string description = "";
                // The ref values are filled by the helper. The icon is drawn only when the helper
                // returns true and the type is not Unknown.
                if (ActivitiesLabelProvider.WeatherInfoForRowElement(element, ref temperature, ref humidity, ref pressure, ref type, ref description))
                {
                    if (type != WeatherConditions.Type.Unknown)
                    {
                        int x = cellRect.Left;
                        // Centers a 16-pixel icon vertically and lifts it one pixel. For example,
                        // a 20-pixel row gives top + 2 - 1 = top + 1.
                        int y = cellRect.Top + (cellRect.Height - 16) / 2 - 1;
                        // The image is looked up by the enum value's name, so each weather type
                        // that gets drawn needs a resource named Image_16_Weather_ followed by
                        // that name.
                        Image image = (Bitmap) Resources.ResourceManager.GetObject("Image_16_Weather_" + type.ToString());
                        graphics.DrawImage(image, x, y);
                    }
                }
                // The text is shifted 18 pixels (16 for the icon plus a 2-pixel gap) even when no
                // icon was drawn, so weather text lines up across rows.
                base.DrawCell(graphics, rowState, element, column, new Rectangle(cellRect.X + 18, cellRect.Y, cellRect.Width - 18, cellRect.Height));
            }
            else if (column.Id == "DataTracks" && element is IActivity)
            {
                IActivity activity = (IActivity)element;
                int x = cellRect.Left;
                int y = cellRect.Top + (cellRect.Height - 16) / 2;
                // The first slot shows GPS if the route has points, else elevation if present,
                // else an empty placeholder. Each later slot shows either its track icon or the
                // placeholder, so every slot is filled and the icons keep fixed positions across
                // rows.
                if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
                    graphics.DrawImage(Common.Visuals.CommonResources.Images.TrackGPS16, x, y);
                else if (activity.ElevationMetersTrack != null && activity.ElevationMetersTrack.Count > 0)
                    graphics.DrawImage(Common.Visuals.CommonResources.Images.TrackElevation16, x, y);
                else
                    graphics.DrawImage(Common.Visuals.CommonResources.Images.TrackEmpty16, x, y);
                // Each slot is 16 pixels wide with no gap, so the four icons span 64 pixels.
                x += 16;
                if (activity.HeartRatePerMinuteTrack != null && activity.HeartRatePerMinuteTrack.Count > 0)
                    graphics.DrawImage(Common.Visuals.CommonResources.Images.TrackHeartRate16, x, y);
                else
                    graphics.DrawImage(Common.Visuals.CommonResources.Images.TrackEmpty16, x, y);
                x += 16;
                if (activity.CadencePerMinuteTrack != null && activity.CadencePerMinuteTrack.Count > 0)
                    graphics.DrawImage(Common.Visuals.CommonResources.Images.TrackCadence16, x, y);
                else
                    graphics.DrawImage(Common.Visuals.CommonResources.Images.TrackEmpty16, x, y);
                x += 16;
                if (activity.PowerWattsTrack != null && activity.PowerWattsTrack.Count > 0)
                    graphics.DrawImage(Common.Visuals.CommonResources.Images.TrackPower16, x, y);
                else
                    graphics.DrawImage(Common.Visuals.CommonResources.Images.TrackEmpty16, x, y);
            }
            else
            {
                base.DrawCell(graphics, rowState, element, column, cellRect);
            }
        }
    }
}
