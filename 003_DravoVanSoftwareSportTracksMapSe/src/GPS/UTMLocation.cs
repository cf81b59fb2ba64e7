namespace DravoVanSoftware.SportTracks.MapServer.Terraserver.GPS
{
    /// <summary>
    /// A UTM position: easting and northing in meters, and the zone as its number followed by the
    /// latitude band letter, such as "10T".
    /// </summary>
    class UTMLocation
    {
        private readonly float easting;
        private readonly float northing;
        private readonly string utmZone;

        public UTMLocation(float easting, float northing, string utmZone)
        {
            this.easting = easting;
            this.northing = northing;
            this.utmZone = utmZone;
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
            get { return utmZone; }
        }
    }
}
