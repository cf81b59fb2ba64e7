/*
 * Exercises the serial link protocol and the import job against the garmin_device.py script
 * started through StandIn. In the first test the script talks over stdin and stdout, which
 * PipePort wraps as an IDevicePort: a background thread copies stdout into a locked queue, and
 * reads drain that queue without blocking. That test walks the track transfer by hand,
 * acknowledging each packet, and checks counts and the first points. The second test starts the
 * script in USB mode, points the USB port variable at its link file, and checks the activities and
 * laps that the plug-in's import builds through recorded IImportResults and IActivity objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DravoVanSoftware.SportTracks.Device.Garmin;
using DravoVanSoftware.SportTracks.Device.Garmin.Common;
using UsbLink = DravoVanSoftware.SportTracks.Device.Garmin.GarminUSB.USBPort;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using Xunit;

namespace DravoVanSoftware.Tests.Plugins
{
    /// <summary>
    /// Part 006 against the device stand-in (stubs/GarminSerialDevice) and its data files: two
    /// runs, of 188 and 215 track points, with 3 laps each.
    /// </summary>
    public class GarminDeviceTests
    {
        private const string Script = "GarminSerialDevice/garmin_device.py";

        /// <summary>
        /// The stand-in's stdin/stdout as a serial link: reads return what has arrived, 0 if none.
        /// </summary>
        private class PipePort : IDevicePort
        {
            private readonly StandIn standIn;
            private readonly Queue<byte> received = new Queue<byte>();

            public PipePort(StandIn standIn)
            {
                this.standIn = standIn;
                // Stdout is drained on its own thread so Read never waits; IsBackground keeps a
                // thread still blocked on the stream from holding the test process open.
                Thread reader = new Thread(Receive);
                reader.IsBackground = true;
                reader.Start();
            }

            private void Receive()
            {
                Stream stream = standIn.Process.StandardOutput.BaseStream;
                byte[] buffer = new byte[4096];
                int count;
                // Stream.Read returns 0 only at end of stream, when the script's stdout closes,
                // and the thread ends then.
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Locked against Read, which dequeues on the protocol's thread.
                    lock (received)
                    {
                        for (int i = 0; i < count; i++)
                            received.Enqueue(buffer[i]);
                    }
                }
            }

            /// <summary>
            /// The pipe stays usable for as long as the StandIn runs, so opening and closing do
            /// nothing.
            /// </summary>
            public bool Open() { return true; }
            public bool IsOpen { get { return true; } }
            public void Close() { }

            public int Read(byte[] data, int offset, int length)
            {
                lock (received)
                {
                    // Returns at most what has arrived: with 5 bytes queued and length 16, count
                    // is 5; with nothing queued it returns 0 at once.
                    int count = Math.Min(length, received.Count);
                    for (int i = 0; i < count; i++)
                        data[offset + i] = received.Dequeue();
                    return count;
                }
            }

            public void Write(byte[] data, int offset, int length)
            {
                Stream stream = standIn.Process.StandardInput.BaseStream;
                stream.Write(data, offset, length);
                // Flush sends the bytes to the script right away; otherwise a packet could sit in
                // the buffer while the protocol waits for its reply.
                stream.Flush();
            }
        }

        /// <summary>
        /// Serial link: DLE-framed, checksummed and acknowledged packets carry the product data
        /// and the whole track log (A301: records, D311 headers, D301 points) both ways intact.
        /// </summary>
        [Fact]
        public void SerialLinkCarriesProductDataAndTrackLog()
        {
            // The JSON path is quoted so a folder containing spaces stays a single command-line
            // argument.
            using (StandIn standIn = new StandIn(Script, "\"" + Path.Combine(StandIn.Folder, "GarminSerialDevice/serial-device.json") + "\" --stdio", true))
            {
                ApplicationProtocol protocol = new ApplicationProtocol(new PipePort(standIn));
                Assert.Equal(282, protocol.ProductData.ProductID);
                Assert.Equal(250, protocol.ProductData.SoftwareVersion);

                // The transfer is a fixed exchange: the command and its ACK, a records packet
                // giving the count, then header and point packets until transfer complete, each
                // acknowledged by its ID.
                protocol.SendCommand(ApplicationProtocol.A010.Cmnd_Transfer_Trk);
                Assert.True(protocol.ReadACKPacket().ACK);
                Packet packet = protocol.ReadPacket();
                // NumberOfPackets counts headers and points together, as the later check against
                // headers plus points shows.
                int records = ((Packet.RecordsType)packet.Data).NumberOfPackets;
                protocol.SendACKPacket(packet.ID);

                List<int> headers = new List<int>();
                List<GPSTrackPoint> points = new List<GPSTrackPoint>();
                // Any packet that is not a track header is taken as a point; the loop stops on the
                // transfer-complete ID, which is not acknowledged.
                for (packet = protocol.ReadPacket(); packet.ID != (short)Packet.PacketIDProductData.Pid_Xfer_Cmplt; packet = protocol.ReadPacket())
                {
                    if (packet.ID == (short)Packet.A301PacketID.Pid_Trk_Hdr)
                        headers.Add(((Packet.D311_TrackHeaderType)packet.Data).Index);
                    else
                        points.Add((GPSTrackPoint)packet.Data);
                    protocol.SendACKPacket(packet.ID);
                }

                Assert.Equal(new[] { 0, 1 }, headers);
                // 403 points in all: 188 from the first run and 215 from the second, so the second
                // run begins at index 188.
                Assert.Equal(188 + 215, points.Count);
                Assert.Equal(records, headers.Count + points.Count);
                Assert.Equal(new DateTime(2026, 5, 2, 7, 30, 0, DateTimeKind.Utc), points[0].Time);
                // Compared to 5 decimal places, so small rounding in the position values still
                // passes.
                Assert.Equal(47.6612, points[0].Latitude, 5);
                Assert.Equal(-122.3054, points[0].Longitude, 5);
                Assert.Equal(new DateTime(2026, 5, 5, 18, 5, 0, DateTimeKind.Utc), points[188].Time);
            }
        }

        /// <summary>
        /// Progress is dropped; only the error text is kept.
        /// </summary>
        private class Monitor : IJobMonitor
        {
            public string StatusText { set { } }
            public float PercentComplete { set { } }
            public string ErrorText { set { Error = value; } }
            public bool Cancelled { get { return false; } }
            public string Error;
        }

        /// <summary>
        /// The import job through the plug-in's device: one activity per run, with its route,
        /// heart rate and cadence, and the device's laps matched to the activities by time.
        /// </summary>
        [Fact]
        public void ImportMakesOneActivityPerRunWithItsLaps()
        {
            List<Recorder<IActivity>> activities = new List<Recorder<IActivity>>();
            Recorder<IImportResults> results = new Recorder<IImportResults>();
            // Besides the collections the import fills, this also seeds Metadata, so reads of it
            // get a recorded object instead of null.
            results.Methods["AddActivity"] = delegate (object[] args)
            {
                Recorder<IActivity> activity = new Recorder<IActivity>();
                activity.Values["StartTime"] = args[0];
                activity.Values["Metadata"] = new Recorder<IItemMetadata>().Object;
                activity.Values["DistanceMarkersMeters"] = new List<float>();
                activity.Values["TimerPauses"] = new ValueRangeSeries<DateTime>();
                List<DateTime> lapStarts = new List<DateTime>();
                activity.Values["LapStarts"] = lapStarts;
                Recorder<IActivityLaps> laps = new Recorder<IActivityLaps>();
                laps.Methods["Add"] = delegate (object[] lap) { lapStarts.Add((DateTime)lap[0]); return new Recorder<ILapInfo>().Object; };
                activity.Values["Laps"] = laps.Object;
                activities.Add(activity);
                return activity.Object;
            };

            // Path of the link file shared by the script and UsbLink.PortVariable; deleted in the
            // finally block below.
            string link = StandIn.Temp("usb-import");
            // The script is ended only when the using block exits, after Import has returned, so
            // the whole transfer happens inside it.
            using (new StandIn(Script, "\"" + Path.Combine(StandIn.Folder, "GarminSerialDevice/usb-device.json") + "\" --usb --link \"" + link + "\""))
            {
                // Points the plug-in's USB port at the script's link; cleared in finally so other
                // tests never see it, even when Import throws.
                Environment.SetEnvironmentVariable(UsbLink.PortVariable, link);
                try
                {
                    IFitnessDevice device = new ExtendFitnessDevices().FitnessDevices[0];
                    Assert.True(device.Import("type=USB;adjdst=0", new Monitor(), results.Object));
                }
                finally
                {
                    Environment.SetEnvironmentVariable(UsbLink.PortVariable, null);
                    File.Delete(link);
                }
            }

            Assert.Equal(2, activities.Count);
            IActivity first = activities[0].Object;
            // Unlike the browser import test, there is no ToUniversalTime here: the stored value
            // itself must equal this UTC time.
            Assert.Equal(new DateTime(2026, 5, 2, 7, 30, 0, DateTimeKind.Utc), first.StartTime);
            Assert.Equal(188, first.GPSRoute.Count);
            Assert.Equal(188, first.HeartRatePerMinuteTrack.Count);
            Assert.Equal(188, first.CadencePerMinuteTrack.Count);
            Assert.False(first.UseEnteredData);
            // laps: 3 in the first run; in the second, the rest lap after the track ended matches no activity
            Assert.Equal(3, ((List<DateTime>)activities[0].Values["LapStarts"]).Count);
            Assert.Equal(2, ((List<DateTime>)activities[1].Values["LapStarts"]).Count);
            // Exactly two markers, at 1000 and 2000 metres, end up in the list seeded by
            // AddActivity.
            Assert.Equal(new float[] { 1000, 2000 }, first.DistanceMarkersMeters);
        }
    }
}
