/*
 * Converts between latitude/longitude positions and UTM coordinates with transverse Mercator
 * series formulas in single-precision float. The public ToUTM picks a zone from the longitude,
 * with the southern Norway and Svalbard exceptions, and passes it to the private ToUTM. That
 * method computes easting and northing and appends a latitude band letter. UTMForZone instead
 * forces a zone taken from a zone string. FromUTM splits a zone string into a number and a
 * hemisphere and runs the inverse series. Every public entry point uses the WGS 84 row of the
 * ellipsoid table, read through Ellipsoid.GetEllipsoid.
 */
using System;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.SportTracks.Data.GPS
{
    class UTMProjection
    {
        #region Projection

        /// <summary>
        /// Holds the float angle constants and the ellipsoid enum that both conversion directions
        /// share.
        /// </summary>
        class ConvertUTM
        {
            public const float PI = 3.1415927f;
            public const float FOURTHPI = 0.7853982f;

            /// <summary>
            /// Values start at 1, so each member's integer value is its index into the Ellipsoid
            /// table, where slot 0 is a placeholder. Reordering or inserting members would break
            /// that mapping.
            /// </summary>
            public enum ReferenceEllipsoids
            {
                Airy = 1,              // Airy
                Australian_National,  // Australian
                Bessel_1841,          // Bessel 1841
                Bessel_1841_Nambia,   // Bessel 1841(Nambia)
                Clarke_1866,          // Clarke 1866
                Clarke_1880,          // Clarke 1880
                Everest,              // Everest
                Fischer_1960,         // Fischer(Mercury)
                Fischer_1968,         // Fischer 1968
                GRS_1967,             // GRS 1967
                GRS_1980,             // GRS 1980
                Helmert_1906,         // Helmert 1906
                Hough,                // Hough
                International,        // International
                Krassovsky,           // Krassovsky, 1942
                Modified_Airy,        // Modified Airy
                Modified_Everest,     // Modified Everest
                Modified_Fischer_1960,// Modified Fischer 1960
                South_American_1969,  // South American 1969
                WGS_60,               // WGS 60
                WGS_66,               // WGS 66
                WGS_72,               // WGS 72
                WGS_84,               // WGS 84
            }

            /// <summary>
            /// Multiply degrees by deg2rad before any Math.Sin, Cos or Tan call. rad2deg goes the
            /// other way, as FromUTM does on its results.
            /// </summary>
            public const float deg2rad = PI / 180.0f;
            public const float rad2deg = 180.0f / PI; 
        }
		
		/// <summary>
		/// Each entry stores one reference ellipsoid's equatorial radius and eccentricity squared.
		/// Both conversion directions read these two values.
		/// </summary>
		class Ellipsoid
		{
			/// <summary>
			/// Each entry's position in this array must equal its enum value. The placeholder at
			/// index 0 fills the slot that no enum member uses.
			/// </summary>
			private static Ellipsoid[] ellipsoid = new Ellipsoid[] 
			{ 
				new Ellipsoid(-1, "Placeholder", 0	     , 0),
				new Ellipsoid(1 , "Airy"	   , 6377563f, 0.00667054f),
				new Ellipsoid(2 , "Australian National", 6378160f, 0.006694542f),
				new Ellipsoid(3 , "Bessel 1841", 6377397f, 0.006674372f),
				new Ellipsoid(4 , "Bessel 1841 (Nambia) ", 6377484f, 0.006674372f ),
				new Ellipsoid(5 , "Clarke 1866", 6378206f, 0.006768658f),
				new Ellipsoid(6 , "Clarke 1880", 6378249f, 0.006803511f),
				new Ellipsoid(7 , "Everest", 6377276.0f, 0.006637847f),
				new Ellipsoid(8 , "Fischer 1960 (Mercury) ", 6378166.0f, 0.006693422f ),
				new Ellipsoid(9, "Fischer 1968", 6378150.0f, 0.006693422f),
				new Ellipsoid(10, "GRS 1967", 6378160.0f, 0.006694605f),
				new Ellipsoid(11, "GRS 1980", 6378137.0f, 0.00669438f),
				new Ellipsoid(12, "Helmert 1906", 6378200.0f, 0.006693422f),
				new Ellipsoid(13, "Hough", 6378270.0f, 0.00672267f),
				new Ellipsoid(14, "International", 6378388.0f, 0.00672267f),
				new Ellipsoid(15, "Krassovsky", 6378245.0f, 0.006693422f),
				new Ellipsoid(16, "Modified Airy", 6377340.0f, 0.00667054f),
				new Ellipsoid(17, "Modified Everest", 6377304.0f, 0.006637847f),
				new Ellipsoid(18, "Modified Fischer 1960", 6378155.0f, 0.006693422f),
				new Ellipsoid(19, "South American 1969", 6378160.0f, 0.006694542f),
				new Ellipsoid(20, "WGS 60", 6378165.0f, 0.006693422f),
				new Ellipsoid(21, "WGS 66", 6378145.0f, 0.006694542f),
				new Ellipsoid(22, "WGS-72", 6378135.0f, 0.006694318f),
				new Ellipsoid(23, "WGS-84", 6378137.0f, 0.00669438f) 
			};


			/// <summary>
			/// id repeats the entry's table index, and ellipsoidName is a display label. Neither is
			/// read by the conversions.
			/// </summary>
			public int     id;
			public string  ellipsoidName;
			public float EquatorialRadius;
			public float eccentricitySquared;

			public Ellipsoid() { }

			/// <summary>
			/// Indexes the table directly by the enum's integer value. A value outside 0 to 23
			/// throws IndexOutOfRangeException.
			/// </summary>
			public static Ellipsoid GetEllipsoid(ConvertUTM.ReferenceEllipsoids refEllip)
			{
				return ellipsoid[(int)refEllip];
			}

			public Ellipsoid( int Id, string name, float radius, float ecc )
			{
				id                   = Id;
				ellipsoidName        = name;
				EquatorialRadius     = radius;
				eccentricitySquared  = ecc;
			}
		};

		/// <summary>
		/// Always inverts on WGS 84. The zone string must end in a band letter, e.g. "33U".
		/// </summary>
		public static IGPSLocation FromUTM(UTMLocation location)
		{
			return FromUTM( ConvertUTM.ReferenceEllipsoids.WGS_84, location.Easting, location.Northing, location.UTMZone );
		}

        public static UTMLocation ToUTM(IGPSLocation point)
        {
            ConvertUTM.ReferenceEllipsoids refEllip = ConvertUTM.ReferenceEllipsoids.WGS_84;

            float EquatorialRadius = Ellipsoid.GetEllipsoid(refEllip).EquatorialRadius;
            float eccentricitySquared = Ellipsoid.GetEllipsoid(refEllip).eccentricitySquared;

            float Long = point.LongitudeDegrees;
            // Subtracts whole multiples of 360 using integer division and keeps the fraction. For
            // 190.5: (int)370.5 = 370, 370 / 360 = 1, and 370.5 - 360 - 180 = -169.5.
            Long = Long + 180.0f - (int)(Long + 180.0f) / 360 * 360 - 180.0f;
            // Six-degree zones are numbered from 1 starting at -180. For longitude 13.4:
            // (int)193.4 = 193, 193 / 6 = 32, so the zone is 33.
            int ZoneNumber = (int)(Long + 180.0f) / 6 + 1;

            // Here latitude is used only for the zone exceptions below.
            float latitude = point.LatitudeDegrees;

            //special zones for southern Norway and Svalbard
            if ((latitude >= 56.0 && latitude < 64.0) && (Long >= 3.0 && Long < 12.0))
                ZoneNumber = 32;

            // In the Svalbard band the code assigns only the odd zones 31, 33, 35 and 37, so
            // longitude 10 lands in zone 33 rather than 32.
            if ((latitude >= 72.0 && latitude < 84.0))
            {
                if      (Long >= 0.0 && Long <  9.0)  ZoneNumber = 31;
                else if (Long >= 9.0 && Long < 21.0)  ZoneNumber = 33;
                else if (Long >= 21.0 && Long < 33.0) ZoneNumber = 35;
                else if (Long >= 33.0 && Long < 42.0) ZoneNumber = 37;
            }

            // Passes the raw longitude. The callee normalises it again and keeps this zone.
            return ToUTM(refEllip, point.LatitudeDegrees, point.LongitudeDegrees, ZoneNumber);
        }

        /// <summary>
        /// Drops the zone string's last character as the band letter, so "33U" yields zone 33. The
        /// letter itself is ignored, and the result recomputes it from latitude. Int32.Parse throws
        /// FormatException if the remaining text is not a number.
        /// </summary>
        public static UTMLocation UTMForZone(float latitude, float longitude, string utmzone)
        {
            int zone = Int32.Parse(utmzone.Substring(0, utmzone.Length - 1));
            return ToUTM(UTMProjection.ConvertUTM.ReferenceEllipsoids.WGS_84, latitude, longitude, zone);
        }

        //convert UTM coords to lat/long
		private static IGPSLocation FromUTM(ConvertUTM.ReferenceEllipsoids ReferenceEllipsoid,
											float easting, float northing, string utmzone)
		{
			// k0 is the UTM scale factor on the central meridian. It divides the northing here and
			// multiplies the series in ToUTM.
			float k0 = 0.9996f;
			float EquatorialRadius = Ellipsoid.GetEllipsoid(ReferenceEllipsoid).EquatorialRadius;
			float eccentricitySquared = Ellipsoid.GetEllipsoid(ReferenceEllipsoid).eccentricitySquared;
			float eccPrimeSquared;
			// e1 is derived from eccentricity squared and drives the footpoint-latitude series
			// below.
			float e1 = (float)((1.0 - Math.Sqrt(1.0f - eccentricitySquared)) / (1.0 + Math.Sqrt(1.0f - eccentricitySquared)));
			float LongOrigin;
			float mu, phi1, N1, T1, C1, R1, D, M;
            // Removes the 500,000 m false easting, so xx is the signed distance from the central
            // meridian.
            float xx = easting - 500000.0f; //XCoord - 500000.0f
            float yy = northing; //YCoord

			int ZoneNumber;
			// The last character is the band letter and the rest is the zone number, so "33U"
			// gives 'U' and 33.
			char LetterDesignator = utmzone[utmzone.Length - 1];
			ZoneNumber = Int32.Parse(utmzone.Substring(0, utmzone.Length - 1));

			// Letters before 'N' (C to M) mark the southern hemisphere, whose northings carry the
			// false northing.
			if ((LetterDesignator - 'N') < 0)
				yy -= 10000000.0f;//remove 10,000,000 meter offset used for southern hemisphere

			// For zone 33: (33 - 1) * 6 - 180 + 3 = 15 degrees.
			LongOrigin = (ZoneNumber - 1) * 6 - 180 + 3;  //+3 puts origin in middle of zone

			eccPrimeSquared = (eccentricitySquared) / (1.0f - eccentricitySquared);

			// M is the meridian arc length, recovered by undoing the scale factor. mu expresses
			// that arc as a rectifying angle in radians.
			M = yy / k0;
			mu = M / (EquatorialRadius * (1.0f - eccentricitySquared /4.0f - 3.0f* eccentricitySquared*eccentricitySquared/64.0f - 5.0f* eccentricitySquared*eccentricitySquared*eccentricitySquared /256.0f));

			// phi1 is the footpoint latitude in radians: the latitude on the central meridian with
			// the same arc length. N1, T1, C1 and R1 are all evaluated at phi1.
			phi1 = (float)(mu + (3.0f * e1 / 2.0f - 27.0f * e1 * e1 * e1 / 32.0f) * Math.Sin(2.0f * mu)
                + (21.0f * e1 * e1 / 16.0f - 55.0f * e1 * e1 * e1 * e1 / 32.0f) * Math.Sin(4.0f * mu)
                + (151.0f * e1 * e1 * e1 / 96.0f) * Math.Sin(6.0f * mu));

			N1 = (float)(EquatorialRadius / Math.Sqrt(1.0 - eccentricitySquared * Math.Sin(phi1) * Math.Sin(phi1)));
			T1 = (float)(Math.Tan(phi1) * Math.Tan(phi1));
			C1 = (float)(eccPrimeSquared * Math.Cos(phi1) * Math.Cos(phi1));
			R1 = (float)(EquatorialRadius * (1.0f - eccentricitySquared) / Math.Pow(1.0 - eccentricitySquared * Math.Sin(phi1)* Math.Sin(phi1), 1.5));
			// D is the distance from the central meridian scaled by the radius of curvature. The
			// latitude and longitude corrections below are power series in D.
			D = xx / (N1 * k0);

			float Lat = (float)(phi1 - (N1 * Math.Tan(phi1) / R1)*(D*D/2.0f - (5.0f + 3.0f*T1 + 10.0f*C1 - 4.0f *C1*C1 - 9.0f*eccPrimeSquared)*D*D*D*D/24.0f +(61.0f + 90.0f*T1 + 298.0f*C1 + 45.0f*T1*T1 - 252.0f*eccPrimeSquared - 3.0f*C1*C1)*D*D*D*D*D*D/720.0f));
			// Lat stays in radians until this point.
			Lat *= ConvertUTM.rad2deg;

			float Long = (float)((D - (1.0f + 2.0f*T1 + C1) * D*D*D/6.0f + (5.0f - 2.0f*C1 +28.0f*T1 - 3.0f*C1*C1 + 8.0f*eccPrimeSquared + 24.0f * T1*T1)*D*D*D*D*D/120.0f) / Math.Cos(phi1));
			// Long is the angle east or west of the central meridian in radians, so it is
			// converted to degrees and added to LongOrigin.
			Long = LongOrigin + Long * ConvertUTM.rad2deg;

			// Latitude comes first, then longitude, both in degrees.
			return new GPSLocation( Lat, Long );
		}

        //converts lat/long to UTM coords

        private static UTMLocation ToUTM(ConvertUTM.ReferenceEllipsoids ReferenceEllipsoid, float latitude, float longitude, int ZoneNumber)
        {
            // Uses the zone passed in, not one derived from longitude. A point outside that zone
            // still projects, measured from this zone's central meridian.
            float equatorialRadius = Ellipsoid.GetEllipsoid(ReferenceEllipsoid).EquatorialRadius;
            float eccentricitySquared = Ellipsoid.GetEllipsoid(ReferenceEllipsoid).eccentricitySquared;

            float k0 = 0.9996f;

            // Esquared is the second eccentricity squared, e²/(1 - e²). It appears in the C term
            // and in the coefficients of both coordinate series.
            float Esquared = eccentricitySquared / (1.0f - eccentricitySquared);

            float Long = longitude;
            // The wrapped Long feeds A. The raw latitude, in degrees, is kept for the band tests.
            Long = Long + 180.0f - (int)(Long + 180.0f) / 360 * 360 - 180.0f;

            // Trigonometry needs radians. The degree value is still used for the letter checks.
            float Lat = latitude * ConvertUTM.deg2rad;

            // Computed from the zone passed in, so the central meridian matches that zone.
            float LongOrigin = (ZoneNumber - 1) * 6 - 180 + 3;

            float LongOriginRad = LongOrigin * ConvertUTM.deg2rad;


            //compute distortion parts
            float N = (float)(equatorialRadius / Math.Sqrt(1.0 - eccentricitySquared * Math.Sin(Lat) * Math.Sin(Lat)));
            // T is tan² of latitude and C is the second-eccentricity term scaled by cos² of
            // latitude.
            float T = (float)(Math.Tan(Lat) * Math.Tan(Lat));
            float C = (float)(Esquared * Math.Cos(Lat) * Math.Cos(Lat));
            // For example, longitude 13.4 in zone 33 gives (13.4 - 15) degrees, about -0.028 rad,
            // times cos(latitude). A negative A puts the easting below 500,000.
            float A = (float)(Math.Cos(Lat) * (Long * ConvertUTM.deg2rad - LongOriginRad));
            // M is the meridian arc length in metres from the equator to the latitude.
            float M = (float)(equatorialRadius * ((1.0f - eccentricitySquared / 4.0f - 3.0f * eccentricitySquared * eccentricitySquared / 64.0f - 5.0f * eccentricitySquared * eccentricitySquared * eccentricitySquared / 256.0f) * Lat
        - (3.0f * eccentricitySquared / 8.0f + 3.0f * eccentricitySquared * eccentricitySquared / 32.0f + 45.0f * eccentricitySquared * eccentricitySquared * eccentricitySquared / 1024.0f) * Math.Sin(2.0f * Lat)
        + (15.0f * eccentricitySquared * eccentricitySquared / 256.0f + 45.0f * eccentricitySquared * eccentricitySquared * eccentricitySquared / 1024.0f) * Math.Sin(4.0f * Lat)
        - (35.0f * eccentricitySquared * eccentricitySquared * eccentricitySquared / 3072.0f) * Math.Sin(6.0f * Lat)));

            // Adds the 500,000 m false easting, so points west of the central meridian still get
            // positive eastings.
            float XCoord = (float)(k0 * N * (A + (1.0f - T + C) * A * A * A / 6.0f + (5.0f - 18.0f * T + T * T + 72.0f * C - 58.0f * Esquared) * A * A * A * A * A / 120.0f) + 500000.0);
            float YCoord = (float)(k0 * (M + N * Math.Tan(Lat) * (A * A / 2.0f + (5.0f - T + 9.0f * C + 4.0f * C * C) * A * A * A * A / 24.0f
                         + (61.0f - 58.0f * T + T * T + 600.0f * C - 330.0f * Esquared) * A * A * A * A * A * A / 720.0f)));

            //10,000,000 meter offset for southern hemisphere
            if (latitude < 0)
                YCoord += 10000000.0f;

            // The zone string is the number followed by the band letter, e.g. "33U" for latitude
            // 50 in zone 33.
            return new UTMLocation(XCoord, YCoord, ZoneNumber.ToString() + UTMLetterDesignator(latitude));
        }

        /// <summary>
        /// Maps latitude in degrees to a band letter: 8-degree bands from C at -80 upward, with X
        /// widened to 72..84. Anything outside -80..84 returns 'Z'. For example, 50 lies in 48..56
        /// and gives 'U'.
        /// </summary>
        private static char UTMLetterDesignator(float Lat)
        {
            char LetterDesignator;

            // Each band includes its lower edge, so exactly 0 gives 'N', exactly 72 gives 'X' and
            // exactly 84 also gives 'X'.
            if ((84.0 >= Lat) && (Lat >= 72.0)) LetterDesignator = 'X';
            else if ((72.0 > Lat) && (Lat >= 64.0)) LetterDesignator = 'W';
            else if ((64.0 > Lat) && (Lat >= 56.0)) LetterDesignator = 'V';
            else if ((56.0 > Lat) && (Lat >= 48.0)) LetterDesignator = 'U';
            else if ((48.0 > Lat) && (Lat >= 40.0)) LetterDesignator = 'T';
            else if ((40.0 > Lat) && (Lat >= 32.0)) LetterDesignator = 'S';
            else if ((32.0 > Lat) && (Lat >= 24.0)) LetterDesignator = 'R';
            else if ((24.0 > Lat) && (Lat >= 16.0)) LetterDesignator = 'Q';
            else if ((16.0 > Lat) && (Lat >= 8.0)) LetterDesignator = 'P';
            else if ((8.0 > Lat) && (Lat >= 0.0)) LetterDesignator = 'N';
            else if ((0.0 > Lat) && (Lat >= -8.0)) LetterDesignator = 'M';
            else if ((-8.0 > Lat) && (Lat >= -16.0)) LetterDesignator = 'L';
            else if ((-16.0 > Lat) && (Lat >= -24.0)) LetterDesignator = 'K';
            else if ((-24.0 > Lat) && (Lat >= -32.0)) LetterDesignator = 'J';
            else if ((-32.0 > Lat) && (Lat >= -40.0)) LetterDesignator = 'H';
            else if ((-40.0 > Lat) && (Lat >= -48.0)) LetterDesignator = 'G';
            else if ((-48.0 > Lat) && (Lat >= -56.0)) LetterDesignator = 'F';
            else if ((-56.0 > Lat) && (Lat >= -64.0)) LetterDesignator = 'E';
            else if ((-64.0 > Lat) && (Lat >= -72.0)) LetterDesignator = 'D';
            else if ((-72.0 > Lat) && (Lat >= -80.0)) LetterDesignator = 'C';
            else LetterDesignator = 'Z';

            return LetterDesignator;
        }

        #endregion
    }
}
