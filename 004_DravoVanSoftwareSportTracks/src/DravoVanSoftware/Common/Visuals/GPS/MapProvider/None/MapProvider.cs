using System;
using System.Drawing;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.Common.Data.GPS;
using System.Drawing.Drawing2D;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.Common.Visuals.GPS.MapProvider.None
{

// A MapProvider class that provides a null (empty) map (for path only display) 
[System.Runtime.InteropServices.ComVisible(true)]
internal class MapProvider : IMapProvider, IMapProjection
{

    public MapProvider()
    {
    }

    // should be unique
    public Guid Id
    {
        get { return new Guid("fdd8840e-b8a6-11db-96ed-005056c00008"); }
    }

    // Should be friendly text for GUI
    public string Name
    {
        get
        {
            return Resources.Visuals_MapControl_MapProvider_None_Text;
        }
    }


    public double MinZoomLevel
    {
        get { return -2; }
    }

    public double MaxZoomLevel
    {
        get { return 13; }
    }

    public bool FractionalZoom
    {
        get { return true; }
    }

    // Convert a pixel coordinate to a GPS coordinate
    public IGPSLocation PixelToGPS(IGPSLocation gpsOrigin, double zoomLevel, Point pixel)
    {

        int TILE_WIDTH = 256; //pixels 

        double R_MINOR = 2 * Math.PI;

        double DEGREES_TO_RADIANS = 0.017453292519943295;

        // The world is 256 * 2^(17 - zoom) pixels wide. At zoom 17 that is 256 / 360, about 0.711
        // pixels per degree of longitude. Each zoom step lower doubles it, so a lower zoomLevel
        // shows more detail.
        double lng_deg_scale = (TILE_WIDTH * Math.Pow(2, 17 - zoomLevel) / 360);
        // The same world width divided by 2π gives pixels per radian of Mercator y, 0.5 * ln((1 +
        // sin φ) / (1 - sin φ)). It is negated below so that north has the smaller y.
        double lat_rad_to_px = (TILE_WIDTH * Math.Pow(2, 17 - zoomLevel) / R_MINOR);

        //Convert Origin to virtual point
        Point orgin_pt = new Point((int)(gpsOrigin.LongitudeDegrees * lng_deg_scale),
                                    (int)(0.5 * Math.Log((1 + Math.Sin(gpsOrigin.LatitudeDegrees * DEGREES_TO_RADIANS)) / (1 - Math.Sin(gpsOrigin.LatitudeDegrees * DEGREES_TO_RADIANS)), Math.E) * -lat_rad_to_px));
        

        // Add Pixel
        orgin_pt.Offset(pixel.X, pixel.Y);

        // Unscale
        float longitude_deg = (float)(orgin_pt.X / lng_deg_scale);
        // The origin was truncated to whole pixels before the offset was added, so a round trip
        // through GPSToPixel agrees to within about a pixel. Dividing by the negative scale undoes
        // the north-up negation.
        float latitude_rad = (float)(orgin_pt.Y / -lat_rad_to_px);

        // Convert latitude_rad to degrees
        latitude_rad = (float)((2 * Math.Atan(Math.Exp(latitude_rad)) - Math.PI / 2) / DEGREES_TO_RADIANS);

        // latitude_rad holds degrees at this point, after the inverse Mercator 2 * atan(e^y) -
        // π/2.
        return new GPSLocation(latitude_rad, longitude_deg);
    }

    // Convert a GPS coordinate to a location on the screen
    public Point GPSToPixel(IGPSLocation gpsOrigin, double zoomLevel, IGPSLocation gps)
    {
        int TILE_WIDTH = 256; //pixels 

        double R_MINOR = 2 * Math.PI;

        double DEGREES_TO_RADIANS = 0.017453292519943295;

        double lng_deg_scale = (TILE_WIDTH * Math.Pow(2, 17 - zoomLevel) / 360);
        double lat_rad_to_px = (TILE_WIDTH * Math.Pow(2, 17 - zoomLevel) / R_MINOR);

        //Convert Origin to virtual point
        Point orgin_pt = new Point((int)(gpsOrigin.LongitudeDegrees * lng_deg_scale),
                                    (int)(0.5 * Math.Log((1 + Math.Sin(gpsOrigin.LatitudeDegrees * DEGREES_TO_RADIANS)) / (1 - Math.Sin(gpsOrigin.LatitudeDegrees * DEGREES_TO_RADIANS)), Math.E) * -lat_rad_to_px));

        //Convert target to point on virtual map
        Point target_pt = new Point((int)(gps.LongitudeDegrees * lng_deg_scale),
                                    (int)(0.5 * Math.Log((1 + Math.Sin(gps.LatitudeDegrees * DEGREES_TO_RADIANS)) / (1 - Math.Sin(gps.LatitudeDegrees * DEGREES_TO_RADIANS)), Math.E) * -lat_rad_to_px));

        // The result is relative to the origin, so gpsOrigin itself maps to (0, 0). Both points
        // are truncated to int separately before subtracting.
        return new Point(target_pt.X - orgin_pt.X, target_pt.Y - orgin_pt.Y);
    }

    /// <summary>
    ///  Fill the visible area with white, no map image is drawn
    /// </summary>
    public int DrawMap(IMapImageReadyListener listener, Graphics graphics, Rectangle drawRectangle, Rectangle clipRectangle, IGPSLocation center, double zoomLevel)
    {
        // Only the clip rectangle is painted.
        graphics.FillRectangle(Brushes.White, clipRectangle);
        return 0;
    }


    /// <summary>
    /// There are no tiles, so there is nothing to refresh or download, and the queue is always
    /// empty.
    /// </summary>
    public void Refresh(Rectangle drawRectangle, IGPSLocation center, double zoomLevel)
    {
    }

    public void ClearDownloadQueue()
    {
    }

    public int DownloadQueueSize
    {
        get { return 0; }
    }

    public Rectangle MapImagePixelRect(object mapImage, Rectangle drawRectangle, IGPSLocation center, double zoomLevel)
    {
        // No map images exist, so there is no image rectangle.
        return Rectangle.Empty;
    }
}
}
