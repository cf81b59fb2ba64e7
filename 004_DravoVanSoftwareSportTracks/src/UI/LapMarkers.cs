/*
 * Produces small lap marker icons with the lap number drawn on them, cached by number in one
 * shared instance. The constructor renders laps 1 through 20 in advance. GetMarkerForLap returns
 * the plain marker resource for zero or negative laps. Any other number is rendered and cached on
 * first request, under a lock on the cache. Each image copies a base bitmap, a different one for
 * laps of 10 or more, and centers the number on it.
 */
using System.Collections.Generic;

namespace DravoVanSoftware.SportTracks.UI
{
    internal class LapMarkers
    {
        // Singelton.
        private static LapMarkers instance;
        public static LapMarkers Instance
        {
            get
            {
                // Creates the instance lazily under a lock on the type object, so concurrent first
                // callers all get the same instance.
                lock (typeof(LapMarkers))
                {
                    if (instance == null)
                    {
                        instance = new LapMarkers();
                    }
                    return instance;
                }
            }
        }

        private IDictionary<int, System.Drawing.Image> markers = new Dictionary<int, System.Drawing.Image>();

        private LapMarkers()
        {
            // One font and brush serve all 20 renders and are disposed once drawing is done; the
            // finished bitmaps do not need them.
            using (System.Drawing.Font markerFont = CreateFont())
            using (System.Drawing.Brush markerBrush = CreateBrush())
            {
                for (int i = 1; i <= 20; i++)
                {
                    markers.Add(i, CreateMarkerImage(i, markerFont, markerBrush));
                }
            }
        }

        public System.Drawing.Image GetMarkerForLap(int lapNumber)
        {
            if (lapNumber <= 0)
            {
                return Properties.Resources.Image_16_LapMarker;
            }
            else
            {
                lock (markers)
                {
                    if (!markers.ContainsKey(lapNumber))
                    {
                        using (System.Drawing.Font markerFont = CreateFont())
                        using (System.Drawing.Brush markerBrush = CreateBrush())
                        {
                            markers.Add(lapNumber, CreateMarkerImage(lapNumber, markerFont, markerBrush));
                        }

                    }
                    // Every caller for a given lap receives the same cached Image object.
                    return markers[lapNumber];
                }
            }
        }

        private System.Drawing.Image CreateMarkerImage(int lapNumber, System.Drawing.Font font, System.Drawing.Brush brush)
        {
            System.Drawing.Image img = new System.Drawing.Bitmap(BaseImage(lapNumber));
            using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(img))
            {
                string lapNumberStr = lapNumber.ToString();

                System.Drawing.SizeF strDim = gr.MeasureString(lapNumberStr, font);
                // Centers the text: a string 6 wide on an image 16 wide gives x = (16 - 6) / 2 =
                // 5. The added 1 moves the text half a pixel lower.
                System.Drawing.PointF strPnt = new System.Drawing.PointF((img.Width - strDim.Width) / 2, (img.Height - strDim.Height + 1) / 2);

                gr.DrawString(lapNumberStr, font, brush, strPnt);
            }
            return img;
        }

        private System.Drawing.Image BaseImage(int lapNumber)
        {
            if (lapNumber < 10)
            {
                return Properties.Resources.Image_16_LapMarker;
            }
            else
            {
                return Properties.Resources.Image_16_LapMarker10;
            }
        }

        private System.Drawing.Font CreateFont()
        {
            try
            {
                return new System.Drawing.Font("Verdana", 5, System.Drawing.FontStyle.Bold);
            }
            catch (System.Exception)
            {
                return new System.Drawing.Font("Arial", 5, System.Drawing.FontStyle.Bold);
            }
        }

        private System.Drawing.Brush CreateBrush()
        {
            return new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(20, 20, 20));
        }
    }
}
