/*
 * Converts between GPS positions and screen pixel offsets for a map drawn on a metric UTM grid,
 * and picks the tile scale to fetch for each zoom level. The constructor fills a table indexed by
 * integer zoom level, where each entry holds a meters-per-pixel ratio and one tile scale per
 * theme. PixelToGPS and GPSToPixel both project the origin to UTM, then convert meters to pixels
 * through MetersPerPixel. GetTileScale reads the same table, so both must be called with a zoom
 * level whose integer part is a valid table index.
 */
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using System.Collections;
using DravoVanSoftware.SportTracks.MapServer.Terraserver.com.microsoft.terraserver;
using DravoVanSoftware.Common.Data.GPS;
using System.Drawing;
using DravoVanSoftware.SportTracks.MapServer.Terraserver.GPS;

namespace DravoVanSoftware.SportTracks.MapServer.Terraserver.MapProvider
{
    public class TerraserverMapProjection : IMapProjection
    {
        /// <summary>
        /// One row of the zoom table: the ground distance one pixel covers, and the scale of tile
        /// to request for each theme at that zoom.
        /// </summary>
        private class ZoomLevelInfo
        {
            public double mpp;
            /// <summary>
            /// Holds four entries, one per theme; GetTileScale reads entry theme - 1, so theme 1
            /// maps to index 0.
            /// </summary>
            public Scale[] tileScales;

            public ZoomLevelInfo(double metersPerPixel, Scale[] tileScales) { mpp = metersPerPixel; this.tileScales = tileScales; }
        };

        #region IMapProjection Members

        /// <summary>
        /// Indexed by the integer part of the zoom level, with the finest zoom at index 0 and 22
        /// entries in all, so valid indexes run from 0 to 21.
        /// </summary>
        private IList<ZoomLevelInfo> zoomLevelInfo = new List<ZoomLevelInfo>();

        /// <summary>
        /// The rows go from fine to coarse meters-per-pixel and switch to coarser tile scales as
        /// the zoom rises, for example Scale4m from 3 m/px and Scale64m from 31.6 m/px.
        /// </summary>
        public TerraserverMapProjection()
        {
            // Caching scale info
            zoomLevelInfo.Add(new ZoomLevelInfo(0.081, new Scale[]   { Scale.Scale1m, Scale.Scale4m, Scale.Scale1m, Scale.Scale250mm }));
            zoomLevelInfo.Add(new ZoomLevelInfo(0.15, new Scale[]    { Scale.Scale1m, Scale.Scale4m, Scale.Scale1m, Scale.Scale250mm }));
            zoomLevelInfo.Add(new ZoomLevelInfo(0.25, new Scale[]    { Scale.Scale1m, Scale.Scale4m, Scale.Scale1m, Scale.Scale250mm }));
            zoomLevelInfo.Add(new ZoomLevelInfo(0.37, new Scale[]    { Scale.Scale1m, Scale.Scale4m, Scale.Scale1m, Scale.Scale250mm }));
            zoomLevelInfo.Add(new ZoomLevelInfo(0.505, new Scale[]   { Scale.Scale1m, Scale.Scale4m, Scale.Scale1m, Scale.Scale1m }));
            zoomLevelInfo.Add(new ZoomLevelInfo(1, new Scale[]       { Scale.Scale1m, Scale.Scale4m, Scale.Scale1m, Scale.Scale1m }));
            zoomLevelInfo.Add(new ZoomLevelInfo(1.5, new Scale[]     { Scale.Scale1m, Scale.Scale4m, Scale.Scale1m, Scale.Scale1m }));
            zoomLevelInfo.Add(new ZoomLevelInfo(2, new Scale[]       { Scale.Scale1m, Scale.Scale4m, Scale.Scale1m, Scale.Scale1m }));
            zoomLevelInfo.Add(new ZoomLevelInfo(3, new Scale[]       { Scale.Scale4m, Scale.Scale4m, Scale.Scale4m, Scale.Scale4m }));
            zoomLevelInfo.Add(new ZoomLevelInfo(4, new Scale[]       { Scale.Scale4m, Scale.Scale4m, Scale.Scale4m, Scale.Scale4m }));
            zoomLevelInfo.Add(new ZoomLevelInfo(6, new Scale[]       { Scale.Scale4m, Scale.Scale4m, Scale.Scale4m, Scale.Scale4m }));
            zoomLevelInfo.Add(new ZoomLevelInfo(8.4, new Scale[]     { Scale.Scale16m, Scale.Scale16m, Scale.Scale16m, Scale.Scale16m }));
            zoomLevelInfo.Add(new ZoomLevelInfo(12, new Scale[]      { Scale.Scale16m, Scale.Scale16m, Scale.Scale16m, Scale.Scale16m }));
            zoomLevelInfo.Add(new ZoomLevelInfo(16, new Scale[]      { Scale.Scale16m, Scale.Scale16m, Scale.Scale16m, Scale.Scale16m }));
            zoomLevelInfo.Add(new ZoomLevelInfo(24, new Scale[]      { Scale.Scale16m, Scale.Scale16m, Scale.Scale16m, Scale.Scale16m }));
            zoomLevelInfo.Add(new ZoomLevelInfo(31.6, new Scale[]    { Scale.Scale64m, Scale.Scale64m, Scale.Scale64m, Scale.Scale64m }));
            zoomLevelInfo.Add(new ZoomLevelInfo(48, new Scale[]      { Scale.Scale64m, Scale.Scale64m, Scale.Scale64m, Scale.Scale64m }));
            zoomLevelInfo.Add(new ZoomLevelInfo(64, new Scale[]      { Scale.Scale64m, Scale.Scale64m, Scale.Scale64m, Scale.Scale64m }));
            zoomLevelInfo.Add(new ZoomLevelInfo(96, new Scale[]      { Scale.Scale64m, Scale.Scale64m, Scale.Scale64m, Scale.Scale64m }));
            zoomLevelInfo.Add(new ZoomLevelInfo(128, new Scale[]     { Scale.Scale64m, Scale.Scale64m, Scale.Scale64m, Scale.Scale64m }));
            zoomLevelInfo.Add(new ZoomLevelInfo(196, new Scale[]     { Scale.Scale64m, Scale.Scale64m, Scale.Scale64m, Scale.Scale64m }));
            zoomLevelInfo.Add(new ZoomLevelInfo(256, new Scale[]     { Scale.Scale64m, Scale.Scale64m, Scale.Scale64m, Scale.Scale64m }));
        }

        /// <summary>
        /// Moves the origin by the pixel offset in meters; for example, pixel (100, 50) at zoom 5
        /// (1 m/px) gives +100 m easting and -50 m northing.
        /// </summary>
        public IGPSLocation PixelToGPS(IGPSLocation gpsOrigin, double zoomLevel, Point pixel)
        {
            UTMLocation utm = UTMProjection.ToUTM(gpsOrigin);

            double mpp = MetersPerPixel(zoomLevel);
            PointF delta = new PointF((float)(pixel.X * mpp), (float)(pixel.Y * mpp));

            // Northing is reduced because pixel Y grows downward while northing grows to the
            // north; the zone stays that of the origin.
            return UTMProjection.FromUTM(new UTMLocation(utm.Easting + delta.X, utm.Northing - delta.Y, utm.UTMZone));
        }

        public Point GPSToPixel(IGPSLocation gpsOrigin, double zoomLevel, IGPSLocation gps)
        {
            UTMLocation utm = UTMProjection.ToUTM(gpsOrigin);
            UTMLocation utmPt = UTMProjection.ToUTM(gps);
            // Expresses the target point in the origin's UTM zone, so that points across a zone
            // boundary are still measured on the same grid as the origin.
            UTMLocation utmClose = UTMProjection.UTMForZone(gps.LatitudeDegrees, gps.LongitudeDegrees, utm.UTMZone);

            // The Y difference is origin minus point so that points north of the origin get
            // negative (upward) pixel Y.
            PointF distance = new PointF((float)(utmClose.Easting - utm.Easting), (float)(utm.Northing - utmClose.Northing));
            double meters_per_pixel = MetersPerPixel(zoomLevel);

            // The (int) cast truncates toward zero; for example, 250 m east at zoom 7 (2 m/px)
            // gives X = 125, and 3 m at 2 m/px gives 1.
            return new Point((int)(distance.X / meters_per_pixel), (int)(distance.Y / meters_per_pixel));
        }

        #endregion

        /// <summary>
        /// The theme is 1-based; at zoom 4.7 with theme 4, row 4 gives Scale1m.
        /// </summary>
        public Scale GetTileScale(int theme, double zoomLevel)
        {
            int iLevel = (int)zoomLevel;
            return zoomLevelInfo[iLevel].tileScales[theme - 1];
        }

        /// <summary>
        /// The fractional part of the zoom is dropped, so 2.9 uses row 2 (0.25 m/px). A value
        /// outside 0..21 after truncation is out of range for the list indexer.
        /// </summary>
        public double MetersPerPixel(double zoomLevel)
        {
            int iLevel = (int)zoomLevel;
            return zoomLevelInfo[iLevel].mpp;
        }

    }
}
