using System.Collections.Generic;

namespace DravoVanSoftware.SportTracks.Device.Garmin.Common
{
    /// <summary>
    /// One track read from the device; Index is the device's track index, or -1 when it has none.
    /// </summary>
    interface ITrackLogData
    {
        long Index { get; }
        IList<GPSTrackPoint> TrackPoints { get; }
    }
}
