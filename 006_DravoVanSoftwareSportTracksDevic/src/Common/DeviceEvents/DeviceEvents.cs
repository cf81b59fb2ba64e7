/*
 * Declares the delegate signatures and argument types through which device reading code reports
 * transfer progress, the first point of a track, finished tracks and laps, and raw packets. Each
 * argument class only holds what its constructor is given. Nothing here raises an event, so the
 * order in which events arrive is set entirely by the code that raises them.
 */
using System;

namespace DravoVanSoftware.SportTracks.Device.Garmin.Common.DeviceEvents
{
    internal delegate void CommandStatusHandler(object sender, CommandStatusEventArgs e);
    internal delegate void TrackStartHandler(object sender, TrackStartEventArgs e);
    internal delegate void TrackDataHandler(object sender, TrackDataEventArgs e);
    internal delegate void LapDataHandler(object sender, LapDataEventArgs e);
    internal delegate void PacketDataHandler(object sender, PacketDataEventArgs e);

    /// <summary>
    /// Progress of a transfer: Current of Total packets. A subscriber sets Cancel to stop it.
    /// </summary>
    internal class CommandStatusEventArgs : EventArgs
    {
        public enum StatusType { InProgress, Completed, Cancelled, Error };

        public StatusType Status;
        public int Current;
        public int Total;
        /// <summary>
        /// The constructor does not set this, so it starts false. It only has an effect if the
        /// raiser reads it back after the handlers return.
        /// </summary>
        public bool Cancel;

        public CommandStatusEventArgs(StatusType status, int current, int total)
        {
            Status = status;
            Current = current;
            Total = total;
        }
    }

    /// <summary>
    /// The first point of a track being read.
    /// </summary>
    internal class TrackStartEventArgs : EventArgs
    {
        public readonly GPSTrackPoint GPSPoint;

        public TrackStartEventArgs(GPSTrackPoint gpsPoint)
        {
            GPSPoint = gpsPoint;
        }
    }

    internal class TrackDataEventArgs : EventArgs
    {
        public readonly ITrackLogData TrackData;

        public TrackDataEventArgs(ITrackLogData trackData)
        {
            TrackData = trackData;
        }
    }

    internal class LapDataEventArgs : EventArgs
    {
        public readonly ILapData LapData;

        public LapDataEventArgs(ILapData lapData)
        {
            LapData = lapData;
        }
    }

    /// <summary>
    /// A packet as read, before it is interpreted.
    /// </summary>
    internal class PacketDataEventArgs : EventArgs
    {
        public readonly short ID;
        /// <summary>
        /// The array reference is stored as given, not copied. readonly stops the field being
        /// reassigned but not its bytes being changed, so a handler that edits them changes what
        /// later handlers see.
        /// </summary>
        public readonly byte[] Data;

        public PacketDataEventArgs(short id, byte[] data)
        {
            ID = id;
            Data = data;
        }
    }
}
