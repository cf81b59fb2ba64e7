using System;

namespace DravoVanSoftware.SportTracks.Device.Garmin.Common
{
    /// <summary>
    /// One track point as the device sends it. Device markers are kept as they come: negative
    /// infinity for no position, 1e25 for no altitude, NaN for no distance, 0 for no heart rate
    /// and 255 for no cadence.
    /// </summary>
    class GPSTrackPoint
    {
        public double Latitude = double.NegativeInfinity;
        public double Longitude = double.NegativeInfinity;
        public DateTime Time = DateTime.MinValue;
        public float Altitude = 1e25f;
        public float DistanceMeters = float.NaN;
        public byte HeartBPM;
        public byte Cadence = 0xff;
    }
}
