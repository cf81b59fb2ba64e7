/*
 * Wraps a serial or USB link to a GPS device and turns its packet exchange into .NET events. A
 * caller opens a port with OpenSerial or OpenUSB, which also builds the ApplicationProtocol that
 * later commands, reads and DeviceInfo go through. ReadTrackLogData or ReadLapData then picks a
 * transfer routine from the product ID that the protocol reports. Each routine sends a transfer
 * command, takes a records-count packet where one arrives, then loops over packets, stopping on a
 * null packet, on a cancel from a CommandStatus subscriber and, in most routines, on transfer
 * complete. Along the way it raises PacketData for raw packets, TrackStart and TrackData for
 * points grouped per track, LapData for grouped laps, and CommandStatus for progress, errors,
 * cancellation and completion.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.Collections.Generic;
using DravoVanSoftware.SportTracks.Device.Garmin.Common;
using DeviceEvents = DravoVanSoftware.SportTracks.Device.Garmin.Common.DeviceEvents;
using DravoVanSoftware.Common.Visuals;
    namespace DravoVanSoftware.SportTracks.Device.Garmin
{

#endregion
    /// <summary>
    /// Provide access to Garmin device.
    /// </summary>
    /// <remarks>
    /// Description of the serial transfer protocol can be found in 
    /// "GARMIN-Forerunner201-301-ANTFS-A.pdf", Advanced Transfer, section A.0.1.0.
    /// </remarks>
    class Device {
        #region Public event handlers

        /// <summary>
        /// Subscribers are optional: each On* raiser checks for null first, so any of these events
        /// may be left unhandled. CommandStatus is also the only way to cancel a running transfer,
        /// by setting Cancel on the event args.
        /// </summary>
        public event DeviceEvents.CommandStatusHandler CommandStatus;
        public event DeviceEvents.TrackStartHandler TrackStart;
        public event DeviceEvents.TrackDataHandler TrackData;
        public event DeviceEvents.LapDataHandler LapData;
        public event DeviceEvents.PacketDataHandler PacketData;

        #endregion

        #region Private members

        /// <summary>
        /// Both stay null until an Open call succeeds. The protocol is built on top of the port,
        /// and every transfer routine and DeviceInfo use it directly without a null check, so a
        /// port must be opened before any read.
        /// </summary>
        private IDevicePort port;
        private ApplicationProtocol protocol;
        /// <summary>
        /// Kept here rather than only on the protocol so that a value set before opening is applied
        /// when the protocol is created.
        /// </summary>
        private int timeout = 2;    // seconds

        #endregion

        #region Constructor

        public Device() {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Open the device.
        /// </summary>
        /// <returns>True if successful.</returns>
        public bool OpenSerial(int portNum) {
            // Releases any port that is already open, so calling Open twice switches ports instead
            // of leaking the first one.
            Close();
            try {
                port = new SerialPort(portNum);
                // The protocol is only created when Open reports success; on failure protocol
                // keeps its earlier value and the method returns false through port.IsOpen.
                if (port.Open()) {
                    protocol = new ApplicationProtocol(port);
                    protocol.Timeout = timeout;
                }
                // The result is read back from the port rather than taken from Open, so it
                // reflects the port's state after the protocol is set up.
                return port.IsOpen;
            }
            catch {
                // Any exception, including one from the SerialPort constructor, ends here; port
                // may still be null if construction itself failed.
                if (port != null) {
                    port.Close();
                }
                return false;
            }
        }

        public bool OpenUSB() {
            Close();
            try {
                port = new USBPort();
                if (port.Open()) {
                    protocol = new ApplicationProtocol(port);
                    protocol.Timeout = timeout;
                }
                return port.IsOpen;
            }
            catch (Exception ex) {
                // Unlike OpenSerial, the failure is written to the trace listeners, and the port
                // object is left for the next Close to release.
                Trace.WriteLine("GarminDevice.OpenUSB() failed: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns true if the device is open.
        /// </summary>
        public bool IsOpen {
            // All three must hold. Close sets port to null, so this turns false after Close even
            // though protocol is left assigned.
            get { return port != null && port.IsOpen && protocol != null; }
        }

        /// <summary>
        /// Close the device.
        /// </summary>
        public void Close() {
            // Pending communication is aborted before the port is closed, and exceptions from
            // either step are swallowed so that Close can always be called, including from the
            // Open methods and after a failed open.
            if (protocol != null) {
                try {
                    protocol.AbortAllCommunication();
                }
                catch {
                }
            }
            if (port != null) {
                if (port.IsOpen) {
                    try {
                        port.Close();
                    }
                    catch {
                    }
                }
                // Cleared even when the port was already closed, which is what makes IsOpen report
                // false afterwards.
                port = null;
            }
        }

        /// <summary>
        /// Set/get the timeout in seconds for all future communication with the device.
        /// </summary>
        public int Timeout {
            get {
                return timeout;
            }
            set {
                // The new value is stored and, when a protocol already exists, pushed to it at
                // once; otherwise it takes effect at the next Open.
                timeout = value;
                if (protocol != null) {
                    protocol.Timeout = timeout;
                }
            }
        }

        #region Device information

        /// <summary>
        /// Gets information about the device.
        /// </summary>
        public IDeviceInfo DeviceInfo {
            get {
                // Asks the protocol for its product data; a null result is passed on as a null
                // DeviceInfo rather than as an error.
                Packet.ProductDataType data = protocol.ProductData;
                if (data == null) {
                    return null;
                }
                else {
                    // Only the first entry of the product description array is used as the product
                    // name.
                    return new DeviceInfoImpl(data.ProductID, data.ProductDescription[0], data.SoftwareVersion, data.ProtocolInfo);
                }
            }
        }

        /// <summary>
        /// Read-only snapshot of the product data, copied into fields when DeviceInfo is read. Each
        /// read of DeviceInfo builds a new instance.
        /// </summary>
        private class DeviceInfoImpl : IDeviceInfo {

            private int productId;
            private string productDesc = "";
            private int softwareVersion;
            private string protocolInfo = "";

            public DeviceInfoImpl(int productId, string productDesc, int softwareVersion, string protocolInfo) {
                this.productId = productId;
                this.productDesc = productDesc;
                this.softwareVersion = softwareVersion;
                this.protocolInfo = protocolInfo;
            }

            public string Manufacturer {
                get {
                    // A fixed string; it does not come from the device.
                    return "Garmin International, Inc.";
                }
            }

            /// <summary>
            /// Implemented explicitly, so ProductID and SoftwareVersion can only be read through an
            /// IDeviceInfo reference, not through DeviceInfoImpl itself.
            /// </summary>
            string IDeviceInfo.ProductID {
                get {
                    return productId.ToString();
                }
            }

            public string ProductName {
                get {
                    return productDesc;
                }
            }

            string IDeviceInfo.SoftwareVersion {
                get {
                    // The raw version is in hundredths: for example 250 is divided to 2.5 and
                    // formatted as "2.50". The decimal separator follows the current culture.
                    return ((float)softwareVersion / 100).ToString("0.00");
                }
            }

            /// <summary>
            /// Retrieves product protocol info.
            /// See Garmin Communication Protocol A000.pdf, section A000_Product_Rqst.
            /// </summary>
            public string ProtocolInfo {
                get {
                    return protocolInfo;
                }
            }
        }

        #endregion

        #region TrackLog

        /// <summary>
        /// List of some devices that support A301 protocol
        /// </summary>
        public enum ProductIDs {
            /// <summary>
            /// Values are product IDs as the device reports them. Some members share a value
            /// (Edge205 and Edge305 are both 450, Forerunner205 and Forerunner305 are both 484), so
            /// a switch case on one of them also matches the other.
            /// </summary>
            Geko201 = 248,
            eTrex = 130,
            GPSMAP76 = 177,
            eTrexLegend = 179,
            Forerunner201 = 282,
            Forerunner301 = 283,
            GPSMAP60CS = 291,
            ForeTrex = 314,
            eTrexLegendC = 315,
            eTrexLegendCx = 421,
            Edge205 = 450,
            Edge305 = 450,
            Forerunner205 = 484,
            Forerunner305 = 484
        };

        /// <summary>
        /// Turn off device.
        /// </summary>
        public void TurnOffDevice() {
            // Best effort: the command is only sent when a protocol exists, and any exception from
            // sending is swallowed, so the caller gets no signal whether the device received it.
            try {
                if (protocol != null) {
                    protocol.SendCommand(ApplicationProtocol.A010.Cmnd_Turn_Off_Pwr);
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Reads the track log data from the device.
        /// </summary>
        public void ReadTrackLogData() {
            // Dispatches on the product ID reported by the protocol. Any ID not listed here
            // throws, so a new model must be added to this switch and to ReadLapData before it can
            // be read.
            switch(protocol.ProductData.ProductID) {
                case (int)ProductIDs.eTrex:
                case (int)ProductIDs.GPSMAP76:
                case (int)ProductIDs.eTrexLegend:
                case (int)ProductIDs.GPSMAP60CS:
                case (int)ProductIDs.Geko201:
                case (int)ProductIDs.ForeTrex:
                case (int)ProductIDs.eTrexLegendC:
                case (int)ProductIDs.eTrexLegendCx: {
                    A301_TrackLogTransferProtocol();
                    return;
                }
                // Kept as its own case but runs the same routine as the group above; inside that
                // routine only Forerunner201 reads a track index from the header.
                case (int)ProductIDs.Forerunner201: {
                    A301_TrackLogTransferProtocol();
                    return;
                }
                // Through the shared enum values, 450 and 484 also cover Edge205 and
                // Forerunner205, so those take the A302 path.
                case (int)ProductIDs.Forerunner301:
                case (int)ProductIDs.Edge305:
                case (int)ProductIDs.Forerunner305: {
                    A302_TrackLogTransferProtocol();
                    return;
                }
                default: {
                    // A plain Exception reaches the caller; no CommandStatus event is raised for
                    // this case.
                    throw new Exception("Unrecognized device");
                }
            }
        }

        /// <summary>
        /// Reads the lap data from the device.
        /// Also reads course laps from the FR301.
        /// </summary>
        public void ReadLapData() {
            // Same dispatch as ReadTrackLogData, but product IDs pick one of three lap routines,
            // and the older group returns without sending any command or raising any event.
            switch (protocol.ProductData.ProductID) {
                case (int)ProductIDs.eTrex:
                case (int)ProductIDs.GPSMAP76:
                case (int)ProductIDs.eTrexLegend:
                case (int)ProductIDs.GPSMAP60CS:
                case (int)ProductIDs.Geko201:
                case (int)ProductIDs.ForeTrex:
                case (int)ProductIDs.eTrexLegendC:
                case (int)ProductIDs.eTrexLegendCx: {
                    return;
                }
                case (int)ProductIDs.Forerunner201: {
                    A906_LapTransferProtocol_D906();
                    return;
                }
                // Forerunner301 reads D907 laps directly, while 450 and 484 first drain the run
                // records and then read laps.
                case (int)ProductIDs.Forerunner301: {
                    A906_LapTransferProtocol_D907();
                    return;
                }
                case (int)ProductIDs.Edge305:
                case (int)ProductIDs.Forerunner305: {
                    A906_LapTransferProtocol_D907_305();
                    return;
                }
                default: {
                    throw new Exception("Unrecognized device");
                }
            }
        }

        /// <summary>
        /// Reads the track log data from the device.
        /// Uses GPS Application Protocol with A301_TRACK_LOG_TRANSFER_PROTOCOL, no extra data. 
        /// </summary>
        private void A301_TrackLogTransferProtocol() {
            Packet packet = null;
            // Protocol sequence: send the transfer command, expect an ACK, expect a Pid_Records
            // packet giving the packet count, ACK it, then ACK every following packet until
            // Pid_Xfer_Cmplt.
            protocol.SendCommand(ApplicationProtocol.A010.Cmnd_Transfer_Trk);

            // Each error exit shows a message box with the packet ID received (or "[null]") and
            // raises an Error status with zero counts. That raise is not inside a try, so a
            // throwing subscriber propagates to the caller.
            packet = protocol.ReadACKPacket();
            if ((packet == null ) || (!packet.ACK)) {
                string id = "[null]";
                if (packet != null) {
                    id = packet.ID.ToString();
                }
                MessageDialog.Show("A301_TrackLogTransferProtocol(), expecting ACK, received " + id);
                OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Error, 0, 0));
                return;
            }

            // The records packet is passed to PacketData before it is checked, so listeners also
            // see an unexpected packet.
            packet = protocol.ReadPacket();
            OnPacketData(packet);
            if ((packet == null) || (packet.ID != (short)Packet.PacketIDProductData.Pid_Records)) {
                string id = "[null]";
                if (packet != null) {
                    id = packet.ID.ToString();
                }
                MessageDialog.Show("A301_TrackLogTransferProtocol(), expecting Pid_Records, received " + id);
                OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Error, 0, 0));
                return;
            }
            // NumberOfPackets from this object is the total used in every progress event below.
            Packet.RecordsType records = (Packet.RecordsType)packet.Data;
            if (records == null) {
                MessageDialog.Show("A301_TrackLogTransferProtocol(), records is null");
                OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Error, 0, 0));
                return;
            }
            // The records packet has to be acknowledged before the device sends the track packets.
            protocol.SendACKPacket(packet.ID);	    

            // trackPoints stays null until the first header or point, which keeps an empty track
            // from being emitted. trackIndex keeps its last value across tracks and starts at 0.
            // currentPacket counts data packets from 1.
            IList<GPSTrackPoint> trackPoints = null;
            long trackIndex = 0;
            int currentPacket = 1;
            packet = protocol.ReadPacket();
            OnPacketData(packet);
            while (packet != null) {
                // A fresh args object is built for each packet, so a Cancel set by a subscriber
                // applies only to that packet's check.
                DeviceEvents.CommandStatusEventArgs e = new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.InProgress, currentPacket, records.NumberOfPackets);
                try {
                    OnCommandStatus(e);    // It is assumed that exceptions are thrown by external subscribing functions.
                }
                catch {
                    // Let it be. 
                }
                // On cancel, the device is told to abort and a Cancelled status is raised with the
                // current position, for example packet 40 of 120; no ACK is sent for the current
                // packet.
                if (e.Cancel) {
                    protocol.SendCommand(ApplicationProtocol.A010.Cmnd_Abort_Transfer);
                    OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Cancelled, currentPacket, records.NumberOfPackets));
                    return;
                }
                switch (packet.ID) {
                    // A header closes the track collected so far: the previous list is emitted as
                    // TrackData before a new one is started.
                    case (short)Packet.A301PacketID.Pid_Trk_Hdr: {
                        if (trackPoints != null) {
                            OnTrackData(new DeviceEvents.TrackDataEventArgs(new TrackLogDataImpl(trackIndex, trackPoints)));
                        }
                        // Only Forerunner201 updates trackIndex. For every other product the index
                        // carries over unchanged, so all tracks from such a device are reported
                        // with index 0.
                        switch (protocol.ProductData.ProductID) {
                            case (int)ProductIDs.Forerunner201: {
                                // Notice the track index field only exists in Forerunner 201
                                // with software version > 2.x. All other models including
                                // Forerunner 301 and 305, has no track log index.
                                Packet.D311_TrackHeaderType trackHeader = (Packet.D311_TrackHeaderType)packet.Data;
                                // Example: headers with indexes 5 and 6 make the points after the
                                // first header go out as track 5 when the second header arrives.
                                trackIndex = trackHeader.Index;
                                break;
                            }
                            case (int)ProductIDs.Geko201:
                            case (int)ProductIDs.GPSMAP60CS:
                            case (int)ProductIDs.GPSMAP76:
                            case (int)ProductIDs.eTrexLegend:
                            case (int)ProductIDs.eTrex:
                            case (int)ProductIDs.Forerunner301:
                            case (int)ProductIDs.ForeTrex:
                            case (int)ProductIDs.eTrexLegendC:
                            case (int)ProductIDs.eTrexLegendCx:
                            case (int)ProductIDs.Forerunner305:
                            default: {
                                break;
                            }
                        }
                        trackPoints = new List<GPSTrackPoint>();
                        break;
                    }
                    // The packet's data is used directly as the track point, so the packet layer
                    // must already have decoded it into a GPSTrackPoint.
                    case (short)Packet.A301PacketID.Pid_Trk_Point: {
                        GPSTrackPoint trackPoint = (GPSTrackPoint)packet.Data;
                        // Handles points that arrive before any header; they form a track with the
                        // current trackIndex.
                        if (trackPoints == null) {
                            // If there is no heading
                            trackPoints = new List<GPSTrackPoint>();
                        }
                        trackPoints.Add(trackPoint);
                        // TrackStart fires once per track, on its first point, before the track's
                        // data event.
                        if (trackPoints.Count == 1) {
                            OnTrackStart(new DeviceEvents.TrackStartEventArgs(trackPoint));
                        }
                        break;
                    }
                    // The last open track is flushed, Completed is raised with the current and
                    // total counts both set to the records total, the completion packet is ACKed,
                    // and the method returns.
                    case (short)Packet.PacketIDProductData.Pid_Xfer_Cmplt: {
                        if (trackPoints != null) {
                            OnTrackData(new DeviceEvents.TrackDataEventArgs(new TrackLogDataImpl(trackIndex, trackPoints)));
                        }
                        trackPoints = new List<GPSTrackPoint>();
                        try {
                            OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Completed, records.NumberOfPackets, records.NumberOfPackets));
                        }
                        catch {
                            // Let it be. OK if no one is listening. 
                        }
                        protocol.SendACKPacket(packet.ID);
                        return;
                    }
                }		
                // Reached for every other packet, including headers, points and unknown IDs, so
                // each one is acknowledged before the next is read.
                protocol.SendACKPacket(packet.ID);
                currentPacket++;
                packet = protocol.ReadPacket();
                OnPacketData(packet);
            }		
        }

        /// <summary>
        /// Reads the lap data from the device.
        /// Using D906 laps protocol.
        /// </summary>
        private void A906_LapTransferProtocol_D906() {
            Packet packet = null;
            // Same handshake as A301 (command, ACK, Pid_Records, ACK), followed by lap packets
            // that are each acknowledged.
            protocol.SendCommand(ApplicationProtocol.A010.Cmnd_Transfer_Laps);

            packet = protocol.ReadACKPacket();
            if ((packet == null) || (!packet.ACK)) {
                string id = "[null]";
                if (packet != null) {
                    id = packet.ID.ToString();
                }
                MessageDialog.Show("A906_LapTransferProtocol_D906(), expecting ACK, received " + id);
                OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Error, 0, 0));
                return;
            }

            packet = protocol.ReadPacket();
            OnPacketData(packet);
            if ((packet == null) || (packet.ID != (short)Packet.PacketIDProductData.Pid_Records)) {
                string id = "[null]";
                if (packet != null) {
                    id = packet.ID.ToString();
                }
                MessageDialog.Show("A906_LapTransferProtocol_D906(), expecting Pid_Records, received " + id);
                OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Error, 0, 0));
                return;
            }
            Packet.RecordsType records = (Packet.RecordsType)packet.Data;
            if (records == null) {
                MessageDialog.Show("A906_LapTransferProtocol_D906(), records is null");
                OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Error, 0, 0));
                return;
            }
            protocol.SendACKPacket(packet.ID);	    

            // Laps accumulate here until a lap closes a group; the list is replaced rather than
            // cleared, so a list already sent in an event is not changed afterwards.
            IList<LapInfo> laps = new List<LapInfo>();
            int currentPacket = 1;  // packet order starting from 1.
            packet = protocol.ReadPacket();
            OnPacketData(packet);
            while (packet != null) {
                DeviceEvents.CommandStatusEventArgs e = new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.InProgress, currentPacket, records.NumberOfPackets);
                try {
                    OnCommandStatus(e);    // It is assumed that exceptions are thrown by external subscribing functions.
                }
                catch {
                    // Let it be. 
                }
                if (e.Cancel) {
                    protocol.SendCommand(ApplicationProtocol.A010.Cmnd_Abort_Transfer);
                    OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Cancelled, currentPacket, records.NumberOfPackets));
                    return;
                }
                // Packets with other IDs are acknowledged and counted but otherwise skipped.
                if (packet.ID == (short)Packet.A906PacketID.Pid_Lap) {
                    Packet.D906_LapType data = (Packet.D906_LapType)packet.Data;
                    // Just fake a start and end point within the same lap.
                    // Devices does not record the real start and end time of each lap.
                    GPSTrackPoint startPoint = new GPSTrackPoint();
                    startPoint.Time = data.StartTime;
                    startPoint.Latitude = data.StartLatitude;
                    startPoint.Longitude = data.StartLongitude;
                    GPSTrackPoint endPoint = new GPSTrackPoint();
                    // The end time is derived as start plus duration in seconds: for example a
                    // start of 10:00:00 and a duration of 90 give 10:01:30.
                    endPoint.Time = data.StartTime.AddSeconds(data.Duration);
                    endPoint.Latitude = data.EndLatitude;
                    endPoint.Longitude = data.EndLongitude;

                    // Distance and calories are copied as the device sends them; no unit
                    // conversion happens here.
                    laps.Add(new LapInfo(startPoint, endPoint, TimeSpan.FromSeconds(data.Duration), data.Distance, data.Calories));

                    // A TrackIndex below 255 ends a group and becomes its index. Example: laps
                    // with TrackIndex 255, 255 and then 3 are sent as one LapData event with index
                    // 3 holding all three laps.
                    if (data.TrackIndex < 255) {
                        // Send as a lap data event
                        OnLapData(new DeviceEvents.LapDataEventArgs(new LapDataImpl(data.TrackIndex, laps)));
                        // Current lap complete, start collecting laps of a new action
                        laps = new List<LapInfo>();
                    }
                }
                else if (packet.ID == (short)Packet.PacketIDProductData.Pid_Xfer_Cmplt) {
                    // Send event for all laps not yet sent
                    OnLapData(new DeviceEvents.LapDataEventArgs(new LapDataImpl(-1, laps)));
                    // Laps not yet sent go out with index -1, even when the list is empty. After
                    // completion the loop does not return: the packet is ACKed and reading goes on
                    // until ReadPacket yields null.
                    try {
                        OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Completed, records.NumberOfPackets, records.NumberOfPackets));
                    }
                    catch {
                        // Let it be. OK if no one is listening. 
                    }
                }
                // Every packet in this loop is acknowledged, the completion packet included.
                protocol.SendACKPacket(packet.ID);
                currentPacket++;
                packet = protocol.ReadPacket();
                OnPacketData(packet);
            }		
        }

        /// <summary>
        /// Reads the lap data from the device.
        /// Using D907 laps protocol.
        /// </summary>
        private void A906_LapTransferProtocol_D907() {
            // Unlike the D906 routine, no ACK is read after the command and no packet is
            // acknowledged, and the Pid_Records packet is optional.
            Packet packet = null;
            protocol.SendCommand(ApplicationProtocol.A010.Cmnd_Transfer_Laps);

            // Create a dummy records object as we don't know the number of packets yet
            byte[] dummyData = new byte[2];
            // A records object built from two byte.MaxValue bytes is used whenever the first
            // packet is not Pid_Records, so progress events still have a total.
            dummyData[0] = byte.MaxValue;
            dummyData[1] = byte.MaxValue;
            Packet.RecordsType records = new Packet.RecordsType(dummyData); // temp!
            // This first packet may be the records packet or already a data packet; which one
            // decides the read below.
            packet = protocol.ReadPacket();
            OnPacketData(packet);
            // No Ack on laps?
            if ((packet != null) && (packet.ID == (short)Packet.PacketIDProductData.Pid_Records)) {
                // Replaces the default records object; a Pid_Records packet with null data makes
                // records null and ends in the Error status below.
                records = (Packet.RecordsType)packet.Data;
            }
            if (records == null) {
                OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Error, 0, 0));
                return;
            }
            IList<LapInfo> laps = new List<LapInfo>();
            int currentPacket = 1;  // packet order starting from 1.
            // No ack for lap transfer?
            if (records.NumberOfPackets != -1) {
                // When NumberOfPackets is -1, the packet already in hand is fed into the loop
                // instead of a new one being read; otherwise the first packet is treated as the
                // records header and skipped.
                packet = protocol.ReadPacket();
                OnPacketData(packet);
            }
            while (packet != null) {
                DeviceEvents.CommandStatusEventArgs e = new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.InProgress, currentPacket, records.NumberOfPackets);
                try {
                    OnCommandStatus(e);    // It is assumed that exceptions are thrown by external subscribing functions.
                }
                catch {
                    // Let it be. 
                }
                if (e.Cancel) {
                    protocol.SendCommand(ApplicationProtocol.A010.Cmnd_Abort_Transfer);
                    OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Cancelled, currentPacket, records.NumberOfPackets));
                    return;
                }
                // Builds laps the same way as the D906 routine, but all laps stay in one list and
                // are sent together at completion.
                if (packet.ID == (short)Packet.A906PacketID.Pid_Lap) {
                    Packet.D907_LapType data = (Packet.D907_LapType)packet.Data;
                    // Just fake a start and end point within the same lap.
                    // Devices does not record the real start and end time of each lap.
                    GPSTrackPoint startPoint = new GPSTrackPoint();
                    startPoint.Time = data.StartTime;
                    startPoint.Latitude = data.StartLatitude;
                    startPoint.Longitude = data.StartLongitude;
                    GPSTrackPoint endPoint = new GPSTrackPoint();
                    endPoint.Time = data.StartTime.AddSeconds(data.Duration);
                    endPoint.Latitude = data.EndLatitude;
                    endPoint.Longitude = data.EndLongitude;

                    LapInfo lap = new LapInfo(startPoint, endPoint, TimeSpan.FromSeconds(data.Duration), data.Distance, data.Calories);
                    // Rest is the one field D907 adds over the D906 path.
                    lap.Rest = data.Rest;
                    laps.Add(lap);
                }
                else if (packet.ID == (short)Packet.PacketIDProductData.Pid_Xfer_Cmplt) {
                    // Send final transfer event for the remaining laps
                    // that has not triggered the buffered track event sender
                    OnLapData(new DeviceEvents.LapDataEventArgs(new LapDataImpl(-1, laps)));
                    // The single LapData event above carries index -1 and every lap read.
                    // Completed is then raised with the records total as both values.
                    try {
                        OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Completed, records.NumberOfPackets, records.NumberOfPackets));
                    }
                    catch {
                        // Let it be. OK if no one is listening. 
                    }
                    // Leaves the loop without acknowledging the completion packet.
                    break;
                }
                // Packets are not acknowledged in this routine; the next one is simply read.
                currentPacket++;
                packet = protocol.ReadPacket();
                OnPacketData(packet);
            }		
        }

        /// <summary>
        /// Immutable pairing of a track index with its points, handed to TrackData subscribers. It
        /// keeps a reference to the list, and the routines start a new list after each emit, so a
        /// delivered list is not changed by the reader.
        /// </summary>
        private class TrackLogDataImpl : ITrackLogData {
            private long index;
            private IList<GPSTrackPoint> trackPoints;

            public TrackLogDataImpl(long index, IList<GPSTrackPoint> trackPoints) {
                this.index = index;
                this.trackPoints = trackPoints;
            }

            public long Index {
                get { return index; }
            }

            public IList<GPSTrackPoint> TrackPoints {
                get { return trackPoints; }
            }
        }
        #endregion

        #region Lap

        /// <summary>
        /// Immutable pairing of a track index with a group of laps for LapData subscribers; the
        /// index is -1 for laps sent at transfer completion.
        /// </summary>
        private class LapDataImpl : ILapData {
            private long trackIndex;
            private IList<LapInfo> laps;

            public LapDataImpl(long trackIndex, IList<LapInfo> laps) {
                this.trackIndex = trackIndex;
                this.laps = laps;
            }

            public long TrackIndex {
                get { return trackIndex; }
            }

            public IList<LapInfo> Laps {
                get { return laps; }
            }
        }

        /// <summary>
        /// Reads the track log data from the device.
        /// Uses GPS Application Protocol with A302_TRACK_LOG_TRANSFER_PROTOCOL. 
        /// F301 does not react to the A301 protocol
        /// </summary>
        private void A302_TrackLogTransferProtocol() {
            // Same opening as the D907 lap routine: no ACK is awaited, the Pid_Records packet is
            // optional, and a default records object built from two byte.MaxValue bytes covers its
            // absence.
            Packet packet = null;
            protocol.SendCommand(ApplicationProtocol.A010.Cmnd_Transfer_Trk);

            //Create a dummy records.
            byte[] dummyData = new byte[2];
            dummyData[0] = byte.MaxValue;
            dummyData[1] = byte.MaxValue;
            Packet.RecordsType records = new Packet.RecordsType(dummyData); // temp!

            packet = protocol.ReadPacket();
            OnPacketData(packet);
            // Firmware that skips this packet leaves the first packet to be handled by the loop,
            // through the NumberOfPackets check below.
            if ((packet != null) && (packet.ID == (short)Packet.PacketIDProductData.Pid_Records)) {
                //older fr301 fw don't have Pid_records - continue anyways
                records = (Packet.RecordsType)packet.Data;
            } 
            if (records == null) {
                OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Error, 0, 0));
                return;
            }
            IList<GPSTrackPoint> trackPoints = null;
            int currentPacket = 1;
            // As in the D907 lap routine, -1 means the packet already read is processed as data
            // rather than skipped.
            if (records.NumberOfPackets != -1) {
                packet = protocol.ReadPacket();
                OnPacketData(packet);
            }
            // isNewTrack is set by a header and consumed by the next point. isEmptyPacket
            // remembers that the first point after a header matched the empty pattern, so the next
            // point starts another track.
            bool isNewTrack = false;
            bool isEmptyPacket = false;
            // One args object is reused for the whole transfer, with only Status and Current
            // updated each time, so a subscriber sees the same instance on every progress event.
            DeviceEvents.CommandStatusEventArgs e = new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.InProgress, currentPacket, records.NumberOfPackets);
            while (packet != null) {
                e.Status = DeviceEvents.CommandStatusEventArgs.StatusType.InProgress;
                e.Current = currentPacket;
                try {
                    OnCommandStatus(e);    // It is assumed that exceptions are thrown by external subscribing functions.
                }
                catch {
                    // Let it be. 
                }
                if (e.Cancel) {
                    protocol.SendCommand(ApplicationProtocol.A010.Cmnd_Abort_Transfer);
                    OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Cancelled, currentPacket, records.NumberOfPackets));
                    return;
                }
                switch (packet.ID) {
                    // Header content is ignored; the header only marks that the next point starts
                    // a new track, and tracks are emitted with index -1.
                    case (short)Packet.A301PacketID.Pid_Trk_Hdr:
                        // we don't get valid data from this packet
                        isNewTrack = true;
                        break;
                    case (short)Packet.A301PacketID.Pid_Trk_Point: {
                        GPSTrackPoint trackPoint = (GPSTrackPoint)packet.Data;
                        // The previous track is emitted only when the next point arrives, not at
                        // the header, so a header followed by no points emits nothing.
                        if (isNewTrack || isEmptyPacket) {
                            if (trackPoints != null) {
                                //Send events for old track
                                OnTrackData(new DeviceEvents.TrackDataEventArgs(new TrackLogDataImpl(-1, trackPoints)));
                                trackPoints = null;
                            }

                            // A point is empty only when every one of these fields equals the
                            // given value; any single difference makes it an ordinary point.
                            bool isEmpty = double.IsNegativeInfinity(trackPoint.Latitude) && double.IsNegativeInfinity(trackPoint.Longitude) && trackPoint.Altitude == 1e+25f && trackPoint.HeartBPM == 0 && trackPoint.Cadence == 0xff;
                                //Discard track only containing empty packet
                            isEmptyPacket = (!isNewTrack) ? false : isEmpty;
                            // Trace: header, empty point, point A. The empty point starts a
                            // one-point list and sets isEmptyPacket; at A that list is emitted as
                            // its own track and A starts a new list.
                            isNewTrack = false;
                        }
                        // Also covers points that arrive before any header.
                        if (trackPoints == null) {
                            trackPoints = new List<GPSTrackPoint>();
                        }
                        trackPoints.Add(trackPoint);
                        if (trackPoints.Count == 1) {
                            OnTrackStart(new DeviceEvents.TrackStartEventArgs(trackPoint));
                        }
                        break;
                    }
                    // Flushes the last track and raises Completed; the method returns without
                    // acknowledging the packet and without sending ACKs during the loop.
                    case (short)Packet.PacketIDProductData.Pid_Xfer_Cmplt: {
                        if (trackPoints != null) {
                            OnTrackData(new DeviceEvents.TrackDataEventArgs(new TrackLogDataImpl(-1, trackPoints)));
                        }
                        try {
                            OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Completed, records.NumberOfPackets, records.NumberOfPackets));
                        }
                        catch {
                            // Let it be. OK if no one is listening. 
                        }
                        // no ack for track transfer complete?
                        return;
                    }
                }
                // Packets with unknown IDs are only counted; like every packet here, they are not
                // acknowledged.
                currentPacket++;
                packet = protocol.ReadPacket();
                OnPacketData(packet);
            }
        }

        #endregion

        #region Runs
        /// <summary>
        /// Consumes the device's run records and discards them: it checks for a Pid_Records packet,
        /// then reads packets until Pid_Xfer_Cmplt or null. Only the records packet goes to
        /// PacketData, and no progress or completion status is raised.
        /// </summary>
        private void ReadRuns() {
            Packet packet = null;
            // No ACK is read after this command, unlike the A301 and D906 handshakes.
            protocol.SendCommand(ApplicationProtocol.A010.Cmnd_Transfer_Runs);


            packet = protocol.ReadPacket();
            OnPacketData(packet);
            if ((packet == null) || (packet.ID != (short)Packet.PacketIDProductData.Pid_Records)) {
                string id = "[null]";
                if (packet != null) {
                    id = packet.ID.ToString();
                }
                MessageDialog.Show("ReadRuns(), expecting Pid_Records, received " + id);
                OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Error, 0, 0));
                return;
            }
            Packet.RecordsType records = (Packet.RecordsType)packet.Data;
            if (records == null) {
                MessageDialog.Show("ReadRuns(), records is null");
                OnCommandStatus(new DeviceEvents.CommandStatusEventArgs(DeviceEvents.CommandStatusEventArgs.StatusType.Error, 0, 0));
                return;
            }

            // The records count is not used to bound this loop; it ends only on Pid_Xfer_Cmplt or
            // a null packet.
            packet = protocol.ReadPacket();
            while (packet != null) {
                if (packet.ID == (short)Packet.PacketIDProductData.Pid_Xfer_Cmplt) {
                    break;
                }
                packet = protocol.ReadPacket();
            }

        }

        /// <summary>
        /// Reads the lap data from the device.
        /// Using D907 laps protocol.
        /// </summary>
        private void A906_LapTransferProtocol_D907_305() {
            //Unclear whether FR305 supports the D907 Lap protocol.
            //However it supports the D910 Run protocol
            //Reading a run with D907-Lap will most likely lead to an abortion of the laps
            //Thus we read the runs first.
            ReadRuns();

            // Runs must be drained first, so the lap transfer starts from a clean exchange; if
            // ReadRuns hits an error it returns early, but the lap read still goes ahead.
            A906_LapTransferProtocol_D907();
        }

        #endregion

        /// <summary>
        /// Each raiser invokes subscribers directly, so a subscriber exception propagates unless
        /// the caller wraps the call, as the progress and completion raises in the transfer loops
        /// do.
        /// </summary>
        protected virtual void OnCommandStatus(DeviceEvents.CommandStatusEventArgs e) {
            if (CommandStatus != null) {
                CommandStatus(this, e);
            }
        }
        protected virtual void OnTrackStart(DeviceEvents.TrackStartEventArgs e) {
            if (TrackStart != null) {
                TrackStart(this, e);
            }
        }
        protected virtual void OnTrackData(DeviceEvents.TrackDataEventArgs e) {
            if (TrackData != null) {
                TrackData(this, e);
            }
        }
        protected virtual void OnLapData(DeviceEvents.LapDataEventArgs e) {
            if (LapData != null) {
                LapData(this, e);
            }
        }
        /// <summary>
        /// Null packets are ignored, so callers can pass the result of ReadPacket without checking
        /// it. Subscribers get the packet ID and its raw bytes, not the decoded data.
        /// </summary>
        protected virtual void OnPacketData(Packet packet) {
            if ((packet != null) && (PacketData != null)) {
                DeviceEvents.PacketDataEventArgs e = new DeviceEvents.PacketDataEventArgs(packet.ID, packet.ByteData);
                PacketData(this, e);
            }
        }

        #endregion
    }
}
