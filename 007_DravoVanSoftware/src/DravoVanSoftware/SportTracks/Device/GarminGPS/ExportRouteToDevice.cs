/*
 * Exports a route to a device as a TCX course. Run asks for a speed in a configuration dialog,
 * then builds a course with one track and one lap, and hands it to SendCourseToDevice. Each
 * point's timestamp is made up from that speed and the distance walked so far. SendCourseToDevice
 * creates a GarminDeviceControl and chains its events: ReadyChanged initializes it and starts the
 * device search, FinishFindDevices picks a device, serializes the course to UTF-8 XML and writes
 * it, and FinishWriteToDevice reports a failed write. The whole chain starts only when the control
 * raises ReadyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using GarminGPS.Xml.Garmin.v2;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Device.GarminGPS.Properties;

namespace DravoVanSoftware.SportTracks.Device.GarminGPS
{
    class ExportRouteToDevice : IAction, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the PropertyChanged subscribers added and removed through the custom event
        /// accessors below.
        /// </summary>
        PropertyChangedEventHandler _Handler;
        IRoute route;

        public ExportRouteToDevice(IRoute route)
        {
            this.route = route;
        }

        #region IAction Members

        public bool Enabled
        {
            // A route whose total distance is zero leaves the action disabled, so Run cannot be
            // reached for it.
            get { return route.TotalDistanceMeters>0; }
        }

        public bool Visible
        {
            get { return true; }
        }

        public bool HasMenuArrow
        {
            get { return false; }
        }

        public Image Image
        {
            get { return Resources.Image_16_Device; }
        }

        public void Refresh()	{}

        public void Run(Rectangle rectButton)
        {
            CourseExportConfiguration config = new CourseExportConfiguration();
            config.Route = this.route;
            if (config.ShowDialog() == DialogResult.OK)
            {
                TrainingCenterDatabase_t tcx = new TrainingCenterDatabase_t();
                // The built course is the only entry in the TCX database that gets sent.
                tcx.Courses = new Course_t[] { CreateCourseFromRoute(this.route, config.MetersPerSecond) };
                SendCourseToDevice(tcx);
            }
        }

        public string Title
        {
            get { return CommonResources.Text.LabelDevice; }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _Handler += value; }
            remove { _Handler -= value; }
        }

        #endregion

        private Course_t CreateCourseFromRoute(IRoute route, double metresPerSecond)
        {
            Course_t newCourse = new Course_t();
            // Math.Min keeps names of 15 characters or fewer intact; a 20-character name keeps
            // only its first 15.
            newCourse.Name = route.Name.Substring(0, Math.Min(15, route.Name.Length)); // Limit to 15 characters
            newCourse.Notes = route.Notes;
            Track_t newTrack = new Track_t();
            newCourse.Track = new Track_t[1];
            newCourse.Track[0] = newTrack;
            // There is one trackpoint per route point, filled in route order through the index p.
            newTrack.Trackpoint = new Trackpoint_t[route.GPSRoute.Count];

            // Timestamps are synthetic: they start at the local time of the export, not at any
            // recorded time.
            DateTime startTime = DateTime.Now;
            DateTime currentTime = startTime;
            int p = 0;

            double totalMeters = 0;
            double totalSeconds = 0;

            IGPSPoint prevPoint = null;
            foreach (ITimeValueEntry<IGPSPoint> point in route.GPSRoute)
			{
                // The first point keeps the start time and distance 0. For example, a second point
                // 500 m away at 5 m/s adds 100 s, so it gets start+100 s and DistanceMeters 500.
                if (prevPoint != null)
                {
                    Single length = point.Value.DistanceMetersToPoint(prevPoint);
                    Double timeDelta = length / metresPerSecond;
                    totalMeters += length;
                    totalSeconds += timeDelta;
                    currentTime = currentTime.AddSeconds(timeDelta);
                }

                newTrack.Trackpoint[p] = new Trackpoint_t();
                newTrack.Trackpoint[p].Time = currentTime;
                newTrack.Trackpoint[p].Position = new Position_t();
                newTrack.Trackpoint[p].Position.LatitudeDegrees  = point.Value.LatitudeDegrees;
                newTrack.Trackpoint[p].Position.LongitudeDegrees = point.Value.LongitudeDegrees;

                // DistanceMeters is cumulative from the first point, not the length of this step.
                newTrack.Trackpoint[p].DistanceMeters = totalMeters;
                
                prevPoint = point.Value;
                p++;
            }
            
            // The single lap spans the whole course, with its begin and end positions copied from
            // the first and last trackpoints.
            newCourse.Lap = new CourseLap_t[1];
            newCourse.Lap[0] = new CourseLap_t();
            newCourse.Lap[0].DistanceMeters = totalMeters;
            newCourse.Lap[0].TotalTimeSeconds = totalSeconds;
            newCourse.Lap[0].BeginPosition = new Position_t();
            newCourse.Lap[0].BeginPosition.LatitudeDegrees = newTrack.Trackpoint[0].Position.LatitudeDegrees;
            newCourse.Lap[0].BeginPosition.LongitudeDegrees = newTrack.Trackpoint[0].Position.LongitudeDegrees;
            newCourse.Lap[0].EndPosition = new Position_t();
            newCourse.Lap[0].EndPosition.LatitudeDegrees = newTrack.Trackpoint[newTrack.Trackpoint.Length - 1].Position.LatitudeDegrees;
            newCourse.Lap[0].EndPosition.LongitudeDegrees = newTrack.Trackpoint[newTrack.Trackpoint.Length - 1].Position.LongitudeDegrees;

            return newCourse;
        }

        private void SendCourseToDevice(TrainingCenterDatabase_t tcx)
        {
            GarminDeviceControl gdc = new GarminDeviceControl();

            // Only devices with a non-empty SoftwareVersion other than "0" count as candidates.
            // The first candidate becomes the default choice.
            gdc.FinishFindDevices += delegate(object sender, GarminDeviceControl.FinishFindDevicesEventArgs e)
            {
                Device device = null;
                IList<Device> devices = new List<Device>();

                if (e.Devices.Length > 0)
                {
                    foreach (Device d in e.Devices)
                    {
                        if (d.SoftwareVersion.Length > 0 && d.SoftwareVersion != "0")
                        {
                            devices.Add(d);
                            if (device == null)
                            {
                                device = d;
                            }
                        }
                    }
                }

                // With exactly one candidate it is used without asking. With several, the user
                // chooses, and cancelling ends the export without a message.
                if (devices.Count > 1)
                {
                    PromptForDevice ui = new PromptForDevice();
                    ui.DevicesAvailable = devices;
                    ui.Device = device;
                    ui.Text = CommonResources.Text.ActionExport;
                    if (ui.ShowDialog() == DialogResult.OK)
                    {
                        device = ui.Device;
                    }
                    else
                    {
                        return;
                    }
                }

                // device is null here only when no candidate was found, which leads to the error
                // below.
                if (device != null)
                {
                    MemoryStream m = new MemoryStream();
                    XmlSerializer s = new XmlSerializer(tcx.GetType());
                    XmlTextWriter w = new XmlTextWriter(m, Encoding.UTF8);

                    // prepare training center object as XML stream
                    s.Serialize(w, tcx);
                    // The writer's base stream is the MemoryStream passed to it, and ToArray
                    // returns its whole contents whatever the stream's position.
                    m = (MemoryStream)w.BaseStream;

                    string TCXtext = new UTF8Encoding().GetString(m.ToArray());

                    // Debug - peek into the TCX xml
                    Trace.WriteLine(TCXtext);

                    // write to device
                    gdc.WriteCourse(device, TCXtext, "1");

                    MessageDialog.Show(CommonResources.Text.MessageExportComplete, CommonResources.Text.ActionExport);
                }
                else
                {
                    MessageDialog.Show(CommonResources.Text.Devices.ImportJob_Status_CouldNotOpenDeviceError, CommonResources.Text.ActionExport, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            };

            // Only a failed write produces a message here; success is not reported by this
            // handler.
            gdc.FinishWriteToDevice += delegate(object sender, GarminDeviceControl.TransferCompleteEventArgs e)
            {
                if (!e.Success)
                {
                    // Error while writing file
                    MessageDialog.Show("Course Export Failed" , CommonResources.Text.ActionExport, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            };

            // The search result arrives in the FinishFindDevices handler above. If Initialize
            // fails, no search is started.
            gdc.ReadyChanged += delegate(object sender, EventArgs e)
            {
                if (gdc.Initialize())
                {
                    gdc.FindDevices();
                }
                else
                {
                    // Initialization error
                    MessageDialog.Show(Resources.Communicator_Plugin_Initialize_Error, CommonResources.Text.ActionExport, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            };
        }

    }
}
