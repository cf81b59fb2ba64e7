/*
 * Holds a UTM position whose easting, northing and zone string are set only by the constructor and
 * exposed through getters, with no conversion or validation.
 */
namespace DravoVanSoftware.SportTracks.Data.GPS
{
    class UTMLocation
    {
        float easting;
        float northing;
        string utmzone;

        public UTMLocation(float easting, float northing, string utmzone)
        {
            this.easting = easting;
            this.northing = northing;
            this.utmzone = utmzone;
        }

        public float Easting
        {
            get { return easting; }
        }

        public float Northing
        {
            get { return northing; }
        }

        public string UTMZone
        {
            get { return utmzone; }
        }
    }
}
