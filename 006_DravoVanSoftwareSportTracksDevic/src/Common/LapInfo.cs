/*
 * Holds one lap's start and end track points, duration, distance and calories as public fields;
 * the constructor sets all but Rest, which stays false until assigned.
 */
using System;

namespace DravoVanSoftware.SportTracks.Device.Garmin.Common
{
    class LapInfo
    {
        public GPSTrackPoint LocationStart;
        public GPSTrackPoint LocationEnd;
        public TimeSpan Duration;
        public double Distance;
        public int Calories;
        public bool Rest;

        public LapInfo(GPSTrackPoint start, GPSTrackPoint end, TimeSpan duration, double distance, int calories)
        {
            LocationStart = start;
            LocationEnd = end;
            Duration = duration;
            Distance = distance;
            Calories = calories;
        }
    }
}
