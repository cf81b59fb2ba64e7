namespace DravoVanSoftware.SportTracks.Device.Garmin
{
    partial class Packet
    {
        /// <summary>
        /// Packet IDs that frame a transfer, named after the link protocol's values.
        /// </summary>
        public enum PacketIDProductData : short
        {
            Pid_Xfer_Cmplt = (short)ApplicationProtocol.L001.Pid_Xfer_Cmplt,
            Pid_Records = (short)ApplicationProtocol.L001.Pid_Records
        };

        /// <summary>
        /// Track log transfer packets (A301/A302).
        /// </summary>
        public enum A301PacketID : short
        {
            Pid_Trk_Hdr = (short)ApplicationProtocol.L001.Pid_Trk_Hdr,
            Pid_Trk_Point = (short)ApplicationProtocol.L001.Pid_Trk_Data
        };

        /// <summary>
        /// Lap transfer packets (A906).
        /// </summary>
        public enum A906PacketID : short
        {
            Pid_Lap = (short)ApplicationProtocol.L001.Pid_Lap
        };
    }
}
