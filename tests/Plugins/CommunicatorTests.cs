using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using DravoVanSoftware.SportTracks.Device.GarminGPS;
using GarminGPS.Xml.Garmin.v2;
using Xunit;

namespace DravoVanSoftware.Tests.Plugins
{
    /// <summary>
    /// Part 007's web control against the device browser plug-in stand-in
    /// (stubs/CommunicatorPlugin, loaded as Mono's browser engine) and its device folders.
    /// </summary>
    public class CommunicatorTests
    {
        private static string Engine()
        {
            string folder = Path.Combine(StandIn.Folder, "CommunicatorPlugin");
            string dll = Path.Combine(folder, "mono-webkit.dll");
            if (!File.Exists(dll) || File.GetLastWriteTimeUtc(dll) < File.GetLastWriteTimeUtc(Path.Combine(folder, "CommunicatorEngine.cs")))
            {
                Process make = Process.Start("make", "-s -C \"" + folder + "\"");
                make.WaitForExit();
            }
            return dll;
        }

        private static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(done());
        }

        /// <summary>
        /// Finding devices lists each with its data types; reading a device's history returns its
        /// TCX file, which reads into activities and laps; writing a course stores it on the device.
        /// </summary>
        [Fact]
        public void ControlFindsDevicesReadsHistoryAndWritesCourse()
        {
            string engine = Engine();
            string devices = StandIn.Temp("devices");
            string wrist = Path.Combine(devices, "0-wrist-unit");
            Directory.CreateDirectory(wrist);
            foreach (string file in Directory.GetFiles(Path.Combine(StandIn.Folder, "CommunicatorPlugin/devices/0-wrist-unit")))
                File.Copy(file, Path.Combine(wrist, Path.GetFileName(file)));
            ResolveEventHandler resolve = delegate (object sender, ResolveEventArgs e)
            {
                return e.Name.StartsWith("mono-webkit") ? Assembly.LoadFrom(engine) : null;
            };
            AppDomain.CurrentDomain.AssemblyResolve += resolve;
            Environment.SetEnvironmentVariable("MONO_BROWSER_ENGINE", "webkit");
            Environment.SetEnvironmentVariable("COMMUNICATOR_DEVICES", devices);
            try
            {
                GarminDeviceControl control = new GarminDeviceControl();
                SportTracks.Device.GarminGPS.Device[] found = null;
                string history = null;
                bool written = false;
                control.FinishFindDevices += delegate (object sender, GarminDeviceControl.FinishFindDevicesEventArgs e) { found = e.Devices; };
                control.FinishReadFromDevice += delegate (object sender, GarminDeviceControl.TransferCompleteEventArgs e) { history = e.Success ? e.XmlData : ""; };
                control.FinishWriteToDevice += delegate (object sender, GarminDeviceControl.TransferCompleteEventArgs e) { written = e.Success; };

                Pump(() => control.Ready);
                Assert.True(control.Initialize());
                control.FindDevices();
                Pump(() => found != null);
                Assert.Single(found);
                Assert.Equal("Wrist unit", found[0].DisplayName);
                Assert.Equal("280", found[0].SoftwareVersion);
                DataType type = Assert.Single(found[0].DataTypes.DataType);
                Assert.Equal("FitnessHistory", type.Type);
                Assert.Equal("tcx", type.Extension);
                Assert.True(type.CanRead);

                control.ReadTcxHistory(found[0]);
                Pump(() => history != null);
                TrainingCenterDatabase_t tcd = (TrainingCenterDatabase_t)new XmlSerializer(typeof(TrainingCenterDatabase_t)).Deserialize(new StringReader(history));
                Assert.Equal(2, tcd.Activities.Activity.Length);
                Assert.Equal(3, tcd.Activities.Activity[1].Lap.Length);
                Assert.Equal(Intensity_t.Resting, tcd.Activities.Activity[1].Lap[2].Intensity);
                Assert.Equal(new DateTime(2026, 5, 2, 7, 30, 0, DateTimeKind.Utc), tcd.Activities.Activity[0].Lap[0].StartTime.ToUniversalTime());
                Trackpoint_t point = tcd.Activities.Activity[0].Lap[0].Track[0].Trackpoint[1];
                Assert.Equal(118, point.HeartRateBpm.Value);
                Assert.True(point.DistanceMetersSpecified);

                control.WriteCourse(found[0], "<TrainingCenterDatabase />", "1");
                Pump(() => written);
                Assert.Equal("<TrainingCenterDatabase />", File.ReadAllText(Path.Combine(wrist, "NewFiles", "1.tcx")));
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= resolve;
                Environment.SetEnvironmentVariable("MONO_BROWSER_ENGINE", null);
                Environment.SetEnvironmentVariable("COMMUNICATOR_DEVICES", null);
                Directory.Delete(devices, true);
            }
        }
    }
}
