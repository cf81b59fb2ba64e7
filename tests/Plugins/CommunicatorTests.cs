/*
 * Runs the device plug-in's import and course-writing paths against a browser-hosted engine. The
 * constructor makes sure mono-webkit.dll exists and is current, serves its assembly loads through
 * an AssemblyResolve handler, and selects it via MONO_BROWSER_ENGINE. It also copies the wrist
 * unit's files into a devices folder named in COMMUNICATOR_DEVICES. Each test starts work that
 * finishes later and uses Pump to spin the Windows Forms message loop until a condition holds.
 * Dispose removes the handler, clears both variables and the plug-in singleton's Application, and
 * deletes the folder, so later tests start from the same state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Device.GarminAPI;
using DravoVanSoftware.SportTracks.Device.GarminGPS;
using DravoVanSoftware.SportTracks.Util;
using Xunit;

namespace DravoVanSoftware.Tests.Plugins
{
    /// <summary>
    /// Parts 005 and 007 against the device browser plug-in stand-in (stubs/CommunicatorPlugin,
    /// loaded as Mono's browser engine) and a copy of its wrist unit's folder: a TCX history of
    /// two runs (188 and 215 track points; 3 laps each).
    /// </summary>
    public class CommunicatorTests : IDisposable
    {
        /// <summary>
        /// Root folder that COMMUNICATOR_DEVICES points to; Dispose deletes it together with
        /// everything copied or written under it.
        /// </summary>
        private readonly string devices = StandIn.Temp("devices");
        private readonly string wrist;
        /// <summary>
        /// Kept in a field so Dispose can unsubscribe this same delegate instance; a newly written
        /// lambda would not match, and the handler would stay registered for the rest of the
        /// process.
        /// </summary>
        private readonly ResolveEventHandler resolve;

        public CommunicatorTests()
        {
            string folder = Path.Combine(StandIn.Folder, "CommunicatorPlugin");
            string engine = Path.Combine(folder, "mono-webkit.dll");
            // Rebuilds the engine when it is absent or older than CommunicatorEngine.cs, comparing
            // UTC write times; WaitForExit ensures the file is finished before anything tries to
            // load it.
            if (!File.Exists(engine) || File.GetLastWriteTimeUtc(engine) < File.GetLastWriteTimeUtc(Path.Combine(folder, "CommunicatorEngine.cs")))
            {
                // as stubs/CommunicatorPlugin/Makefile does
                Process.Start("mcs", "-nologo -target:library -out:\"" + engine + "\" -r:Mono.WebBrowser.dll -r:System.Windows.Forms.dll \""
                    + Path.Combine(folder, "CommunicatorEngine.cs") + "\"").WaitForExit();
            }
            resolve = delegate (object sender, ResolveEventArgs e)
            {
                // Only names beginning with mono-webkit are answered; returning null for any other
                // name leaves resolution to other handlers or to the normal load failure.
                return e.Name.StartsWith("mono-webkit") ? Assembly.LoadFrom(engine) : null;
            };
            AppDomain.CurrentDomain.AssemblyResolve += resolve;
            Environment.SetEnvironmentVariable("MONO_BROWSER_ENGINE", "webkit");

            // The wrist unit sits in its own subfolder of the devices root;
            // CourseWrittenReachesTheDevice later reads NewFiles/1.tcx under this path.
            wrist = Path.Combine(devices, "0-wrist-unit");
            Directory.CreateDirectory(wrist);
            foreach (string file in Directory.GetFiles(Path.Combine(folder, "devices/0-wrist-unit")))
                File.Copy(file, Path.Combine(wrist, Path.GetFileName(file)));
            Environment.SetEnvironmentVariable("COMMUNICATOR_DEVICES", devices);
        }

        public void Dispose()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= resolve;
            Environment.SetEnvironmentVariable("MONO_BROWSER_ENGINE", null);
            Environment.SetEnvironmentVariable("COMMUNICATOR_DEVICES", null);
            // The import test stores its recorded IApplication in this process-wide singleton;
            // clearing it keeps the next test from seeing that logbook.
            SportTracks.Device.GarminGPS.Plugin.Instance.Application = null;
            Directory.Delete(devices, true);
        }

        /// <summary>
        /// Processes queued UI messages every 10 ms until done returns true or 20 seconds pass.
        /// done is checked once more after the loop, so a condition met right at the deadline still
        /// passes, and a timeout fails the test instead of passing silently.
        /// </summary>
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
        /// Records every progress value in order, so a test can check the exact sequence, including
        /// negative markers; Error keeps the last error text set.
        /// </summary>
        private class Monitor : IJobMonitor
        {
            public readonly List<float> Percent = new List<float>();
            public string Error;
            public string StatusText { set { } }
            public float PercentComplete { set { Percent.Add(value); } }
            public string ErrorText { set { Error = value; } }
            public bool Cancelled { get { return false; } }
        }

        /// <summary>
        /// A listed device imports in two calls (the second on the UI thread): it finds the
        /// device, reads its TCX history and makes one activity per run with its route, laps and
        /// notes in the logbook's category for its sport, then signals completion (-2).
        /// </summary>
        [Fact]
        public void DeviceImportsHistoryIntoActivities()
        {
            ApplicationConfiguration.LoadConfiguration();
            Recorder<IApplication> application = new Recorder<IApplication>();
            application.Values["Logbook"] = new Logbook();
            SportTracks.Device.GarminGPS.Plugin.Instance.Application = application.Object;
            List<Recorder<IActivity>> activities = new List<Recorder<IActivity>>();
            Recorder<IImportResults> results = new Recorder<IImportResults>();
            // Each AddActivity call builds a fresh recorded activity, seeds the collections the
            // import writes into, and keeps it in the list so the asserts can read its values and
            // its LapStarts.
            results.Methods["AddActivity"] = delegate (object[] args)
            {
                Recorder<IActivity> activity = new Recorder<IActivity>();
                activity.Values["StartTime"] = args[0];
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

            IFitnessDevice device = new ExtendFitnessDevices().FitnessDevices[0];
            Monitor monitor = new Monitor();
            Assert.True(device.Import("", monitor, results.Object));
            // After the first call, progress holds exactly 0 and then -1, with no completion
            // marker yet.
            Assert.Equal(new float[] { 0, -1 }, monitor.Percent);
            Assert.True(device.Import("", monitor, results.Object));
            // The second call's work completes on the UI thread, so messages must be pumped;
            // either -2 or -3 ends the wait, and the assertions below then decide the outcome.
            Pump(() => monitor.Percent.Contains(-2) || monitor.Percent.Contains(-3));

            Assert.Null(monitor.Error);
            Assert.Equal(2, activities.Count);
            IActivity first = activities[0].Object;
            // Compared in UTC, so the check holds in any local time zone of the machine.
            Assert.Equal(new DateTime(2026, 5, 2, 7, 30, 0, DateTimeKind.Utc), first.StartTime.ToUniversalTime());
            Assert.Equal(188, first.GPSRoute.Count);
            Assert.Equal(188, first.HeartRatePerMinuteTrack.Count);
            Assert.Equal("Morning loop", first.Notes);
            Assert.Equal("Running", first.Category.Name);
            // Lap counts come from the LapStarts list filled by the Laps.Add delegate, because the
            // recorded IActivityLaps keeps nothing else about its laps.
            Assert.Equal(3, ((List<DateTime>)activities[0].Values["LapStarts"]).Count);
            Assert.Equal(3, ((List<DateTime>)activities[1].Values["LapStarts"]).Count);
        }

        /// <summary>
        /// A course written through the control is stored on the device the control found.
        /// </summary>
        [Fact]
        public void CourseWrittenReachesTheDevice()
        {
            GarminDeviceControl control = new GarminDeviceControl();
            SportTracks.Device.GarminGPS.Device[] found = null;
            bool written = false;
            control.FinishFindDevices += delegate (object sender, GarminDeviceControl.FinishFindDevicesEventArgs e) { found = e.Devices; };
            control.FinishWriteToDevice += delegate (object sender, GarminDeviceControl.TransferCompleteEventArgs e) { written = e.Success; };

            // The control must report Ready before Initialize; pumping lets its browser engine
            // finish loading on the UI thread.
            Pump(() => control.Ready);
            Assert.True(control.Initialize());
            control.FindDevices();
            // FindDevices only starts the search; found is set later by the FinishFindDevices
            // handler.
            Pump(() => found != null);
            Assert.Equal("Wrist unit", Assert.Single(found).DisplayName);

            // The course lands under NewFiles as the given name plus .tcx, which the last
            // assertion reads back.
            control.WriteCourse(found[0], "<TrainingCenterDatabase />", "1");
            Pump(() => written);
            Assert.Equal("<TrainingCenterDatabase />", File.ReadAllText(Path.Combine(wrist, "NewFiles", "1.tcx")));
        }
    }
}
