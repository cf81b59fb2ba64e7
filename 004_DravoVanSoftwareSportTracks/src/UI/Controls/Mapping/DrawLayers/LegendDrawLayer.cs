/*
 * Draws a two-unit scale bar in the map's lower-left corner. Imperial distances are ticked above a
 * shared horizontal line and metric distances below it. For each system, Draw asks CalculateInfo
 * for the longest preset bar distance that fits about 125 pixels at the current zoom. It converts
 * that distance to pixels and draws white lines under black ones, so the bar reads on any
 * background. The layer subscribes to system preference changes in its constructor and
 * unsubscribes in Dispose, redrawing the map when distance units change.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.DrawLayers
{
    class LegendDrawLayer : IMapDrawLayer, IDisposable
    {
        private IMapControl control;
        private int zOrder;
        public LegendDrawLayer(IMapControl control)
        {
            this.control = control;
            // int.MaxValue is the largest value ZOrder can report.
            this.zOrder = int.MaxValue;
            if (Application.Instance != null)
                Application.Instance.SystemPreferences.PropertyChanged += SystemPreferences_PropertyChanged;
        }

        /// <summary>
        /// Static field initializers run before this body, so legendBarFeet already exists. Its 7
        /// foot entries are kept, and its 13 zero slots are filled with the mile steps converted to
        /// feet, giving an ascending table.
        /// </summary>
        static LegendDrawLayer()
        {
            double[] miles = new double[] { 1, 2, 5, 10, 20, 50, 100, 200, 500, 1000, 2000, 5000, 10000 };
            for (int i = 0; i < miles.Length; ++i)
                legendBarFeet[7 + i] = Length.Convert(miles[i], Length.Units.Mile, Length.Units.Foot);
        }

        public Length.Units DistanceUnits { get { return (Application.Instance != null) ? Application.Instance.SystemPreferences.DistanceUnits : Length.Units.Mile; } }

        private static double[] legendBarMeters =  new double[] {
            5,
            10,
            20,
            50,
            100,
            200,
            500,
            1000,
            2000,
            5000,
            10000,
            20000,
            50000,
            100000,
            200000,
            500000,
            1000000,
            2000000,
            5000000
        };
        private static double[] legendBarFeet =  new double[] {
            20,
            50,
            100,
            200,
            500,
            1000,
            2000,
            0, // mi
            0, // mi
            0, // mi
            0, // mi
            0, // mi
            0, // mi
            0, // mi
            0, // mi
            0, // mi
            0, // mi
            0, // mi
            0, // mi
            0, // mi
        };

        public int ZOrder
        {
            get { return zOrder; }
        }

        public void Draw(IMapDrawContext drawContext)
        {
            // Caps each bar at the ground distance of 125 pixels; at 10 m per pixel this is 1250
            // m, or about 4101 ft.
            double maxMeters = MapUtils.HorizontalMetersPerPixel(drawContext.Projection, drawContext.Center, drawContext.Zoom) * 125;
            double maxFeet = Length.Convert(maxMeters, Length.Units.Meter, Length.Units.Foot);

            Length.Units units = Length.Units.Meter;
            int decimals;
            double distanceUnits;
            // Worked example at 10 m per pixel: metric gives 1000 m, shown as 1 km and 100 px
            // wide. Imperial gives 2000 ft, since the next entry (1 mi = 5280 ft) exceeds 4101 ft,
            // and 2000 ft is 609.6 m, or 60 px.
            CalculateInfo(maxMeters, legendBarMeters, ref units, out decimals, out distanceUnits);

            Length.Units units2 = Length.Units.Foot;
            int decimals2;
            double distanceUnits2;
            CalculateInfo(maxFeet, legendBarFeet, ref units2, out decimals2, out distanceUnits2);

            double metersPerPixel = MapUtils.HorizontalMetersPerPixel(drawContext.Projection, drawContext.Center, drawContext.Zoom);
            int widthPixels = (int)(Length.Convert(distanceUnits, units, Length.Units.Meter) / metersPerPixel);
            int widthPixels2 = (int)(Length.Convert(distanceUnits2, units2, Length.Units.Meter) / metersPerPixel);

            // The horizontal line spans the longer of the two bars.
            int maxWidth = Math.Max(widthPixels, widthPixels2);
            int legendBarX = 70;
            int legendBarY = drawContext.DrawRectangle.Height - 31;
            int barHeight = 26;
            int legendBarYMiddle = legendBarY + barHeight / 2;

            // Draw legend bar
            using (Pen pen = new Pen(Color.White, 4))
            using (Pen blackPen = new Pen(Color.Black, 2))
            {
                // The imperial tick rises from the middle line to the top, and the metric tick
                // falls from the middle to the bottom. Each black line is drawn slightly shorter
                // inside its white line.
                drawContext.Graphics.DrawLine(pen, legendBarX, legendBarY, legendBarX, legendBarY + barHeight);
                drawContext.Graphics.DrawLine(pen, legendBarX - 1, legendBarYMiddle, legendBarX + maxWidth + 2, legendBarYMiddle);
                drawContext.Graphics.DrawLine(pen, legendBarX + widthPixels2, legendBarY, legendBarX + widthPixels2, legendBarYMiddle);
                drawContext.Graphics.DrawLine(pen, legendBarX + widthPixels, legendBarYMiddle - 2, legendBarX + widthPixels, legendBarY + barHeight);

                drawContext.Graphics.DrawLine(blackPen, legendBarX, legendBarY + 1, legendBarX, legendBarY + barHeight - 1);
                drawContext.Graphics.DrawLine(blackPen, legendBarX, legendBarYMiddle, legendBarX + maxWidth, legendBarYMiddle);
                drawContext.Graphics.DrawLine(blackPen, legendBarX + widthPixels2, legendBarY + 1, legendBarX + widthPixels2, legendBarYMiddle + 1);
                drawContext.Graphics.DrawLine(blackPen, legendBarX + widthPixels, legendBarYMiddle - 1, legendBarX + widthPixels, legendBarY + barHeight - 1);
            }
            // Draw distances
            String distanceString = Length.ToString(distanceUnits2, units2, "N"+decimals2+"u");
            // The imperial label sits above the line and the metric label below it, each 4 px
            // right of the bar's start.
            String distanceString2 = Length.ToString(distanceUnits, units, "N" + decimals + "u");
            using (Font font = new Font("Arial", (float)11, GraphicsUnit.Pixel))
            {
                drawContext.Graphics.DrawString(distanceString, font, Brushes.Black, legendBarX + 4, legendBarY - 4);
                drawContext.Graphics.DrawString(distanceString2, font, Brushes.Black, legendBarX + 4, legendBarYMiddle + 2);
            }
        }

        public void Dispose()
        {
            if (Application.Instance != null)
                Application.Instance.SystemPreferences.PropertyChanged -= SystemPreferences_PropertyChanged;
        }

        private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null property name signals that any preference may have changed, so it also
            // triggers a redraw.
            if (e.PropertyName == null || e.PropertyName == "DistanceUnits")
                control.Control.Invalidate();
        }

        /// <summary>
        /// Picks the largest entry of the ascending distances not above maxDistance. If every entry
        /// fits, the last one is used, and if none fits, the first. barUnits says which table is in
        /// use; metric results of 1000 m or more become kilometres, and imperial results over 2000
        /// ft become miles.
        /// </summary>
        private void CalculateInfo(double maxDistance, double[] distances, ref Length.Units barUnits, out int barDecimals, out double barDistance)
        {
            barDecimals = 0;
            // Default for when the loop finds no entry larger than maxDistance.
            barDistance = distances[distances.Length - 1];
            double prevDistance = distances[0];
            for (int i = 0; i < distances.Length; ++i)
            {
                double distance = distances[i];
                if (distance > maxDistance)
                {
                    barDistance = prevDistance; // Too wide, use smaller value
                    break;
                }
                prevDistance = distance;
            }

            if (barUnits == Length.Units.Meter || barUnits == Length.Units.Centimeter || barUnits == Length.Units.Kilometer)
            {
                if (barDistance >= 1000)
                {
                    barUnits = Length.Units.Kilometer;
                    barDistance = Length.Convert(barDistance, Length.Units.Meter, barUnits);
                }
            }
            else
            {
                if (barDistance > 2000)
                {
                    barUnits = Length.Units.Mile;
                    barDistance = Length.Convert(barDistance, Length.Units.Foot, barUnits);
                    // Fractions of a mile get two decimals in the label.
                    if (barDistance < 1)
                        barDecimals = 2;
                }
            }
        }
    }
}
