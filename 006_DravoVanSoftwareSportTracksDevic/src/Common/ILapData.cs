using System.Collections.Generic;

namespace DravoVanSoftware.SportTracks.Device.Garmin.Common
{
    /// <summary>
    /// Laps read from the device; TrackIndex names the track they belong to, or -1 for none.
    /// </summary>
    interface ILapData
    {
        long TrackIndex { get; }
        IList<LapInfo> Laps { get; }
    }
}
