/*
 * Draws a latitude/longitude grid over a map control, with each line labelled in the user's
 * coordinate format. Draw turns the corners of the draw rectangle into GPS positions and calls
 * CalcLatLonLineTicks to pick a tick size that leaves more than 70 pixels between lines. It then
 * widens those corners outward to whole multiples of the tick and hands them to the latitude and
 * longitude drawing helpers. Changing the colour, width or visibility invalidates the attached map
 * control so it repaints. The coordinate format comes from the system preferences, or from a
 * default when no application instance exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DravoVanSoftware.SportTracks;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.Common.Visuals.GPS.MapControlLayer;


namespace DravoVanSoftware.Common.Visuals.GPS.MapControlLayer
{
	class LatLonLines : IMapControlLayer
	{
        /// <summary>
        /// Fixed layer identity; the Id property returns it.
        /// </summary>
        public static Guid ID = new Guid("09f13d21-e900-4c96-8f63-16782ed55301");

	    /// <summary>
	    /// Stays null when the layer is built with no application instance running;
	    /// GPSLocationUnits then uses its default.
	    /// </summary>
	    private ISystemPreferences preferences;

	    private IMapControl mapControl;

        private bool bShowLines = false;

	    /// <summary>
	    /// The lines are drawn with this alpha of 200, while the labels use the same colour fully
	    /// opaque.
	    /// </summary>
	    private Color lineColor = Color.FromArgb(200, 0x35, 0x65, 0xa4);
	    private int lineWidth = 2;

	    public LatLonLines()
		{
		    if (SportTracks.Application.Instance != null)
    		{
                preferences = SportTracks.Application.Instance.SystemPreferences;
	        }
		}

		#region IMapControlLayer Members

	    public Guid Id
	    {
	        get { return ID; }
	    }

	    public string Name
	    {
            get { return "LatLonLines"; }
	    }

	    public string Path
	    {
            get { return null; }
	    }

	    public IMapControl MapControl
	    {
	        // Assigning the control also repaints it at once, so a layer that is already visible
	        // shows up without any other change.
	        set 
			{
				mapControl = value;
				RefreshControl();
			}
	    }


	    public bool ShowLines
	    {
		    get { return bShowLines; }
		    set 
			{ 
				// Repaints only on a real change, so setting the same value again costs nothing.
				if (bShowLines != value)
				{
					bShowLines = value; 
					RefreshControl();
				}
			}
	    }

	    public Color LineColor
	    {
		    get { return lineColor; }
		    set 
			{ 
				if (lineColor != value)
				{
					lineColor = value; 
					RefreshControl();
				}
			}
	    }

	    public int LineWidth
	    {
		    get { return lineWidth; }
		    set 
			{
			    // Clamps the width to at least one pixel before comparing, so 0 or -3 is stored as
			    // 1.
			    value = Math.Max(value, 1);
				if (lineWidth != value)
				{
					lineWidth = value; 
					RefreshControl();
				}
			}
	    }

	    public void Draw(IMapDrawContext drawContext)
	    {
        	//Draw the lat/lon lines

            if (drawContext.Projection == null || drawContext.Center == null || !bShowLines) return;

            float tickLat, tickLon;
            long latCount, lonCount;

            int precision;

            //Get the top left & bottom right corners of the drawing area.
		    IGPSLocation topLeft = drawContext.Projection.PixelToGPS(drawContext.Center, drawContext.ZoomLevel, new Point(-drawContext.DrawRectangle.Width / 2, -drawContext.DrawRectangle.Height / 2));
		    IGPSLocation bottomRight = drawContext.Projection.PixelToGPS(drawContext.Center, drawContext.ZoomLevel, new Point(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2));

            //Adjust coorinates to cover a "grid".
            CalcLatLonLineTicks(drawContext.DrawRectangle, topLeft, bottomRight, out tickLat, out tickLon, out precision);

            // The cast truncates toward zero, so a positive latitude is then bumped up one tick.
            // Example: 47.3 with tick 0.5 gives 94.6, then 94, then 95, which is 47.5. For a
            // negative value, truncating already moves the line north of the edge.
            latCount = (long)(topLeft.LatitudeDegrees / tickLat);
            if (latCount >= 0) latCount++;

            // Subtracting one tick puts the left edge west of the visible area: 8.7 with tick 1
            // gives 7, and -8.7 gives -9.
            lonCount = (long)(topLeft.LongitudeDegrees / tickLon) - 1;

            topLeft = new GPSLocation(latCount * tickLat, lonCount * tickLon);

            latCount = (long)(bottomRight.LatitudeDegrees / tickLat);
            // This mirrors the top edge so the snapped bottom sits south of the visible area: -3.3
            // with tick 1 gives -4, and 47.3 truncates to 47.
            if (latCount <= 0) latCount--;

            lonCount = (long)(bottomRight.LongitudeDegrees / tickLon) + 1;

            bottomRight = new GPSLocation(latCount * tickLat, lonCount * tickLon);

		    // Both objects are created inside the try, so the finally block disposes whichever one
		    // exists, even if drawing throws.
		    Pen penLine = null;
            Brush brushText = null;
		    try
		    {
			    penLine = new Pen(lineColor, lineWidth);

			    brushText = new SolidBrush(Color.FromArgb(255, lineColor));

			    DrawLatitudeLines(drawContext, topLeft, bottomRight, tickLat, precision, penLine, brushText);
			    DrawLongitudeLines(drawContext, topLeft, bottomRight, tickLon, precision, penLine, brushText);
		    }
		    finally
		    {
			    if (penLine != null) 
				    penLine.Dispose();

                if (brushText != null)
                    brushText.Dispose();
		    }
	    }

        private void DrawLatitudeLines(IMapDrawContext drawContext, IGPSLocation topLeft, IGPSLocation bottomRight, float tick, int precision, Pen penLine, Brush brushText)
        {
            float topLat = topLeft.LatitudeDegrees;
            float bottomLat = bottomRight.LatitudeDegrees;

            // With coarse ticks and a top of exactly 85, the loop starts at 90 so that later lines
            // fall on 90 minus whole ticks, such as 80 and 70.
            if (tick >= 10 && topLat == 85) topLat = 90;

            for (float lat = topLat; lat >= bottomLat; lat = lat - tick)
            {
                // Lines north of 85 degrees are skipped but still step the loop toward the bottom.
                if (lat > 85) continue;

                Point startPoint = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, new GPSLocation(lat, topLeft.LongitudeDegrees));
                // Adding half the rectangle's size turns the projection's centre-relative pixel
                // into draw-rectangle coordinates. This matches the half-size offsets Draw passes
                // to PixelToGPS.
                startPoint.Offset(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);

                Point endPoint = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, new GPSLocation(lat, bottomRight.LongitudeDegrees));
                endPoint.Offset(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);

                string strText = PosString(lat, precision);

                // Only the Y values of the projected points are used, and the line always spans
                // the full rectangle width.
                drawContext.Graphics.DrawLine(penLine, drawContext.DrawRectangle.Left, startPoint.Y, drawContext.DrawRectangle.Right, endPoint.Y);
                // The latitude label sits at the left edge, 2 pixels below its line.
                drawContext.Graphics.DrawString(strText, drawContext.Font, brushText, (float)0, (float)(startPoint.Y + 2));
            }
        }

        private void DrawLongitudeLines(IMapDrawContext drawContext, IGPSLocation topLeft, IGPSLocation bottomRight, float tick, int precision, Pen penLine, Brush brushText)
        {
            float leftLon = topLeft.LongitudeDegrees;
            float rightLon = bottomRight.LongitudeDegrees; ;

            // A left edge that is not at least one tick west of the right edge is treated as
            // crossing the 180° meridian. The grid is then drawn east from the left edge up to 180
            // and west from the right edge down to just above -180.
            if (leftLon < (rightLon - tick))
            {
                for (float lon = leftLon; lon <= rightLon; lon = lon + tick)
                {
                    DrawLongitudeLine(drawContext, topLeft.LatitudeDegrees, bottomRight.LatitudeDegrees, lon, precision, penLine, brushText);
                }
            }
            else
            {
                for (float lon = leftLon; lon <= 180; lon = lon + tick)
                {
                    DrawLongitudeLine(drawContext, topLeft.LatitudeDegrees, bottomRight.LatitudeDegrees, lon, precision, penLine, brushText);
                }
                for (float lon = rightLon; lon > -180; lon = lon - tick)
                {
                    DrawLongitudeLine(drawContext, topLeft.LatitudeDegrees, bottomRight.LatitudeDegrees, lon, precision, penLine, brushText);
                }
            }
        }

        private void DrawLongitudeLine(IMapDrawContext drawContext, float topLatitude, float bottomLatutude, float longitude, int precision, Pen penLine, Brush brushText)
        {
            Point startPoint = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, new GPSLocation(topLatitude, longitude));
            startPoint.Offset(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);

            Point endPoint = drawContext.Projection.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, new GPSLocation(bottomLatutude, longitude));
            endPoint.Offset(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);

            string strText = PosString(longitude, precision);
            
		    drawContext.Graphics.DrawLine(penLine, startPoint, endPoint);
            // The longitude label sits at the top edge, 2 pixels right of its line.
            drawContext.Graphics.DrawString(strText, drawContext.Font, brushText, (float)(startPoint.X + 2), (float)0);

        }
        
        private void RefreshControl()
		{
			// Before a control is attached this does nothing. Otherwise it asks the control to
			// repaint, which calls Draw again.
			if (mapControl != null) mapControl.Invalidate();
		}

    private GPSLocation.Units GPSLocationUnits
    {
      get
      {
        if (preferences != null) return preferences.GPSLocationUnits;
        
        return GPSLocation.Units.DDMMSSsss;
      }
    }

    /// <summary>
    /// Tick candidates are in ascending degrees, and the first one spaced more than 70 pixels apart
    /// wins. Example: 7 degrees across 700 pixels is 0.01 degrees per pixel, so 0.5 gives 50 pixels
    /// and 1 gives 100, and 1 is chosen. If none qualifies, both ticks stay at 30.
    /// </summary>
    private void CalcLatLonLineTicks(Rectangle drawRectangle, IGPSLocation topLeft, IGPSLocation bottomRight, out float latTick, out float lonTick, out int precision)
    {
      latTick = 30;
      lonTick = 30;

      float [] arrTicks = new float [] { 30 };

      switch (GPSLocationUnits)
      {
        case GPSLocation.Units.DecimalDegrees:
        case GPSLocation.Units.DDMMmmm:
          arrTicks = new float[] {0.01f, 0.02f, 0.05f, 0.1f, 0.25f, 0.5f, 1, 2, 5, 10, 15, 20, 30};
          break;
        case GPSLocation.Units.DDMMSS:
        case GPSLocation.Units.DDMMSSsss:
          // These fractions are whole arc-second and arc-minute steps: 1/720 is 5 seconds, and
          // 1/60 is 1 minute.
          arrTicks = new float[] { (1/720f), (1/240f), (1/120f), (1/60f), (1/30f), (1/12f), 0.25f, 0.5f, 1, 2, 5, 10, 15, 20, 30 };
          break;
      }

      float lonSpan  = bottomRight.LongitudeDegrees - topLeft.LongitudeDegrees;
      if (topLeft.LongitudeDegrees > bottomRight.LongitudeDegrees)
      {
        // This spans the 180° meridian: a left edge at 170 and a right edge at -170 give 10 + 10 =
        // 20 degrees.
        lonSpan  = 180 - topLeft.LongitudeDegrees + (180 + bottomRight.LongitudeDegrees);
      }
      float lonTickSpan = lonSpan / drawRectangle.Width;

      foreach (float tick in arrTicks)
      {
        float tickSpanDegrees = tick;
        float tickSpanPixels = tickSpanDegrees / lonTickSpan;

        if (tickSpanPixels > 70)
        {
          latTick = tickSpanDegrees;
          lonTick = tickSpanDegrees;
          break;
        }
      }

      precision = 0;
      switch (GPSLocationUnits)
      {
        case GPSLocation.Units.DecimalDegrees:
        case GPSLocation.Units.DDMMmmm:
          if (latTick < 1) precision = 2;
          break;
        case GPSLocation.Units.DDMMSS:
        case GPSLocation.Units.DDMMSSsss:
          // In degree-minute-second formats, ticks below one minute get precision 2, ticks below
          // one degree get 1, and coarser ticks get 0.
          if (latTick < (1/60f)) precision = 2;
          else if (latTick < 1) precision = 1;
          break;
      }
    }


    private string PosString(double pos, int precision)
    {
      if (GPSLocationUnits == GPSLocation.Units.DDMMSS || GPSLocationUnits == GPSLocation.Units.DDMMSSsss)
      {
        string posText = "";

        // The sign is written here by hand, and the precision passed on is lowered by two, for
        // example 1 becomes -1.
        if (pos < 0) posText = "-";

        posText += DravoVanSoftware.Common.Data.GPS.GPSLocation.AbsoluteDegreeToString((float) pos, true, precision - 2);

        return posText;
      }

      return DravoVanSoftware.Common.Data.GPS.GPSLocation.AbsoluteDegreeToString((float) pos, false, precision);
    }
        #endregion
    
    #region IMapLayer Members

    /// <summary>
    /// Both hit tests return null, so the grid never reports an object under the cursor or in a
    /// rectangle.
    /// </summary>
    public IMapControlObject HitTest(Point ptClient, bool bSelect, IMapDrawContext drawContext, out Cursor cursor)
    {
        cursor = null;
        return null;
    }

    public ICollection<IMapControlObject> HitTest(Rectangle rectClient, IMapDrawContext drawContext)
    {
        return null;
    }

    #endregion
  }

}
