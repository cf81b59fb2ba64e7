/*
 * Converts latitude and longitude to UTM easting, northing and zone and back, using transverse
 * Mercator series on the WGS 84 ellipsoid. ToUTM picks the zone from the longitude and UTMForZone
 * forces one; both go through Project. FromUTM inverts the series and reads the hemisphere from
 * the band letter. Zone strings are the zone number followed by one band letter, and parsing
 * strips that last character.
 */
using System;
using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.SportTracks.MapServer.Terraserver.GPS
{
    /// <summary>
    /// Converts between latitude/longitude (WGS 84) and UTM, the grid the tile service cuts its
    /// tiles in (transverse Mercator series to the sixth order).
    /// </summary>
    static class UTMProjection
    {
        /// <summary>
        /// Gives the WGS 84 semi-major axis in meters and the first eccentricity squared; K0 is the
        /// UTM scale factor on the central meridian.
        /// </summary>
        private const double EquatorialRadius = 6378137.0;
        private const double EccentricitySquared = 0.00669438;
        private const double K0 = 0.9996;
        /// <summary>
        /// These offsets keep coordinates positive: 500 km is added to every easting, and 10,000 km
        /// to northings south of the equator.
        /// </summary>
        private const double FalseEasting = 500000.0;
        private const double FalseNorthingSouth = 10000000.0;

        public static UTMLocation ToUTM(IGPSLocation point)
        {
            return Project(point.LatitudeDegrees, point.LongitudeDegrees, ZoneNumber(point.LongitudeDegrees));
        }

        /// <summary>
        /// Projects into the given zone's grid even when the point lies outside that zone; the
        /// band letter of the result comes from the latitude.
        /// </summary>
        public static UTMLocation UTMForZone(float latitude, float longitude, string utmZone)
        {
            // For example, "10T" parses as zone 10; int.Parse throws when the remaining text is
            // not a number.
            return Project(latitude, longitude, int.Parse(utmZone.Substring(0, utmZone.Length - 1)));
        }

        private static UTMLocation Project(float latitude, float longitude, int zone)
        {
            double e2 = EccentricitySquared;
            double ep2 = e2 / (1 - e2);
            double lat = latitude * Math.PI / 180.0;
            // This is the zone's central meridian: zone 10 gives (9 × 6 − 180 + 3) = −123 degrees.
            double longOrigin = ((zone - 1) * 6 - 180 + 3) * Math.PI / 180.0;

            double n = EquatorialRadius / Math.Sqrt(1 - e2 * Math.Sin(lat) * Math.Sin(lat));
            double t = Math.Tan(lat) * Math.Tan(lat);
            double c = ep2 * Math.Cos(lat) * Math.Cos(lat);
            // a is the longitude offset from the central meridian scaled by cos(lat). For latitude
            // 0 and longitude −123 in zone 10, a and m are both 0, so the point lands at easting
            // 500000, northing 0.
            double a = Math.Cos(lat) * (Normalize(longitude) * Math.PI / 180.0 - longOrigin);
            double m = EquatorialRadius * ((1 - e2 / 4 - 3 * e2 * e2 / 64 - 5 * e2 * e2 * e2 / 256) * lat
                - (3 * e2 / 8 + 3 * e2 * e2 / 32 + 45 * e2 * e2 * e2 / 1024) * Math.Sin(2 * lat)
                + (15 * e2 * e2 / 256 + 45 * e2 * e2 * e2 / 1024) * Math.Sin(4 * lat)
                - (35 * e2 * e2 * e2 / 3072) * Math.Sin(6 * lat));

            double easting = K0 * n * (a + (1 - t + c) * a * a * a / 6
                + (5 - 18 * t + t * t + 72 * c - 58 * ep2) * Math.Pow(a, 5) / 120) + FalseEasting;
            double northing = K0 * (m + n * Math.Tan(lat) * (a * a / 2 + (5 - t + 9 * c + 4 * c * c) * Math.Pow(a, 4) / 24
                + (61 - 58 * t + t * t + 600 * c - 330 * ep2) * Math.Pow(a, 6) / 720));
            // The hemisphere is decided here by the sign of the latitude, not by the band letter.
            if (latitude < 0)
            {
                northing += FalseNorthingSouth;
            }
            return new UTMLocation((float)easting, (float)northing, zone.ToString() + BandLetter(latitude));
        }

        public static IGPSLocation FromUTM(UTMLocation location)
        {
            string utmZone = location.UTMZone;
            int zone = int.Parse(utmZone.Substring(0, utmZone.Length - 1));
            double e2 = EccentricitySquared;
            double ep2 = e2 / (1 - e2);
            double e1 = (1 - Math.Sqrt(1 - e2)) / (1 + Math.Sqrt(1 - e2));
            double x = location.Easting - FalseEasting;
            double y = location.Northing;
            // Bands C to M are south of the equator.
            if (utmZone[utmZone.Length - 1] < 'N')
            {
                y -= FalseNorthingSouth;
            }
            double longOrigin = (zone - 1) * 6 - 180 + 3;

            // mu is the rectifying latitude of the northing, and phi1 is the footpoint latitude
            // built from it with the e1 series.
            double mu = y / K0 / (EquatorialRadius * (1 - e2 / 4 - 3 * e2 * e2 / 64 - 5 * e2 * e2 * e2 / 256));
            double phi1 = mu + (3 * e1 / 2 - 27 * e1 * e1 * e1 / 32) * Math.Sin(2 * mu)
                + (21 * e1 * e1 / 16 - 55 * Math.Pow(e1, 4) / 32) * Math.Sin(4 * mu)
                + (151 * e1 * e1 * e1 / 96) * Math.Sin(6 * mu);
            double n1 = EquatorialRadius / Math.Sqrt(1 - e2 * Math.Sin(phi1) * Math.Sin(phi1));
            double t1 = Math.Tan(phi1) * Math.Tan(phi1);
            double c1 = ep2 * Math.Cos(phi1) * Math.Cos(phi1);
            double r1 = EquatorialRadius * (1 - e2) / Math.Pow(1 - e2 * Math.Sin(phi1) * Math.Sin(phi1), 1.5);
            double d = x / (n1 * K0);

            double lat = phi1 - (n1 * Math.Tan(phi1) / r1) * (d * d / 2
                - (5 + 3 * t1 + 10 * c1 - 4 * c1 * c1 - 9 * ep2) * Math.Pow(d, 4) / 24
                + (61 + 90 * t1 + 298 * c1 + 45 * t1 * t1 - 252 * ep2 - 3 * c1 * c1) * Math.Pow(d, 6) / 720);
            // lon is the offset from the central meridian in radians; it is converted to degrees
            // and added to that meridian, without being wrapped back into −180 to 180.
            double lon = (d - (1 + 2 * t1 + c1) * d * d * d / 6
                + (5 - 2 * c1 + 28 * t1 - 3 * c1 * c1 + 8 * ep2 + 24 * t1 * t1) * Math.Pow(d, 5) / 120) / Math.Cos(phi1);

            return new GPSLocation((float)(lat * 180.0 / Math.PI), (float)(longOrigin + lon * 180.0 / Math.PI));
        }

        /// <summary>
        /// Six-degree zones numbered from 180 west, 1 to 60.
        /// </summary>
        private static int ZoneNumber(float longitude)
        {
            // Normalize puts the longitude in [−180, 180): −123 gives (57 / 6) = 9, so zone 10,
            // and 180 wraps to −180, so zone 1. Min caps the result at 60.
            return Math.Min(60, (int)((Normalize(longitude) + 180.0) / 6) + 1);
        }

        private static double Normalize(double longitude)
        {
            // For example, 190 becomes 190 − 360 × floor(370 / 360) = −170, while −180 stays −180.
            return longitude - 360.0 * Math.Floor((longitude + 180.0) / 360.0);
        }

        /// <summary>
        /// Eight-degree bands from 80 south (C) up to X (72 to 84 north); 'Z' outside.
        /// </summary>
        private static char BandLetter(float latitude)
        {
            const string bands = "CDEFGHJKLMNPQRSTUVWX";
            // NaN fails both range comparisons, hence its own check.
            if (latitude < -80 || latitude > 84 || float.IsNaN(latitude))
            {
                return 'Z';
            }
            return bands[Math.Min(19, (int)((latitude + 80) / 8))];
        }
    }
}
