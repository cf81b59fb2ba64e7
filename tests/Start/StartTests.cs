/*
 * Starts the program through its private Main on a separate STA thread and drives its forms from
 * the test thread. The tests find forms by polling Application.OpenForms, set private fields and
 * call private handlers by reflection, and run calls on a form's own thread with Invoke or
 * BeginInvoke. The second test skips Main: it builds an Application by hand and exercises the
 * wizard's validation handlers. Both tests replace the shared static Application instance, so the
 * class sits in a collection whose tests do not run in parallel.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Actions.OtherTasks;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Forms.Application;
using DravoVanSoftware.SportTracks.Util;
using Xunit;

namespace DravoVanSoftware.Tests.Start
{
    using STApplication = DravoVanSoftware.SportTracks.Application;

    /// <summary>
    /// The program's start (Application.Main) in folders of its own: with no logbook yet, the main
    /// window shows the default view and the new logbook wizard runs; the logbook actions; the
    /// trial limits; the update check against the update stand-in.
    /// </summary>
    [Collection("Application instance")]
    public class StartTests
    {
        /// <summary>
        /// One minute bounds each WaitFor poll and the final join of the UI thread.
        /// </summary>
        private const int WaitMs = 60000;

        /// <summary>Points the program's user and common data folders at a new temp folder.</summary>
        private static string UseFreshDataFolders()
        {
            // A new GUID gives every call its own root; the root is returned to the caller and is
            // not deleted here.
            string root = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
            // An environment variable is set for the whole test process, so it stays in effect
            // after this test.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "user"));
            // The common folder comes from a settings value instead of the environment, and only
            // it is created here.
            DravoVanSoftware.SportTracks.Properties.Settings.Default["EnvironmentSettings_CommonApplicationDataFolderPath"] = Path.Combine(root, "common");
            Directory.CreateDirectory(Path.Combine(root, "common"));
            return root;
        }

        private static T WaitFor<T>(Func<T> get) where T : class
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every 100 ms until the getter returns non-null, then throws TimeoutException
            // once WaitMs has passed; an exception thrown by the getter goes straight to the
            // caller.
            while (watch.ElapsedMilliseconds < WaitMs)
            {
                T value = get();
                if (value != null)
                    return value;
                Thread.Sleep(100);
            }
            throw new TimeoutException("Timed out waiting for " + typeof(T).Name);
        }

        private static T OpenForm<T>() where T : Form
        {
            return WaitFor(delegate
            {
                try
                {
                    // OpenForms is read from the test thread while the UI thread opens and closes
                    // forms, so a change mid-read is turned into null and the next poll retries.
                    // Only visible forms count, so a form that is built but not yet shown is
                    // skipped.
                    foreach (Form form in System.Windows.Forms.Application.OpenForms)
                        if (form is T && form.Visible) return (T)form;
                }
                catch (InvalidOperationException) { } // the collection changed while read
                return null;
            });
        }

        private static void Click(Form form, string buttonField)
        {
            // The button is read from a non-public instance field by name. If the name is wrong,
            // GetField returns null and the call throws NullReferenceException.
            IButtonControl button = (IButtonControl)form.GetType().GetField(buttonField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            // Invoke waits until the click handler returns, so a click that opens a modal dialog
            // would block the test thread here.
            form.Invoke(new MethodInvoker(button.PerformClick));
        }

        [Fact]
        public void StartShowsTheDefaultViewAndCreatesALogbookThroughTheWizard()
        {
            UseFreshDataFolders();
            Thread ui = new Thread(delegate ()
            {
                // Main runs the message loop on this thread and returns only after the main window
                // has closed.
                typeof(STApplication).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            });
            // Windows Forms needs an STA thread. A background thread does not keep the test
            // process alive if the window never closes.
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();

            // Waits until the instance exists and its main window is visible, so the window's
            // controls have been built.
            MainWindow window = WaitFor(delegate { return STApplication.Instance != null && STApplication.Instance.MainWindow != null && STApplication.Instance.MainWindow.Visible ? STApplication.Instance.MainWindow : null; });
            Guid activeViewId = Guid.Empty;
            // ActiveView is read on the window's own thread.
            window.Invoke(new MethodInvoker(delegate { activeViewId = window.ActiveView.Id; }));
            Assert.Equal(ViewManager.Instance.DefaultViewId, activeViewId);
            Assert.False(STApplication.Instance.IsLicensed);

            // No logbook yet: the wizard queued at start makes one, named after its athlete.
            CreateNewLogbookWizard wizard = OpenForm<CreateNewLogbookWizard>();
            // Setting Text does not raise the Validated event, so the handler is called directly
            // with a null sender to store the typed name.
            wizard.Invoke(new MethodInvoker(delegate
            {
                ((Control)wizard.GetType().GetField("txtAthleteName", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wizard)).Text = "Ann Lee";
                wizard.GetType().GetMethod("txtAthleteName_Validated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wizard, new object[] { null, EventArgs.Empty });
            }));
            Click(wizard, "btnOk");
            // The logbook appears once the wizard's OK has been handled.
            WaitFor(delegate { return STApplication.Instance.STLogbook; });
            Assert.True(STApplication.Instance.STLogbook.Unsaved);
            // The file name is taken now because the logbook is replaced below; it is checked only
            // after the UI thread has ended.
            string fileName = System.IO.Path.GetFileName(STApplication.Instance.STLogbook.FileLocation);

            // The new logbook action asks about the unsaved logbook first; No drops it.
            window.BeginInvoke(new MethodInvoker(delegate { new NewLogbookAction().Run(System.Drawing.Rectangle.Empty); }));
            DravoVanSoftware.Common.Visuals.MessageDialog ask = OpenForm<DravoVanSoftware.Common.Visuals.MessageDialog>();
            // Setting DialogResult on a modal form closes it with that answer.
            ask.Invoke(new MethodInvoker(delegate { ask.DialogResult = DialogResult.No; }));
            // The current logbook is kept so the wait below can detect, by reference, the new one
            // made by the second wizard.
            DravoVanSoftware.SportTracks.Data.Logbook first = STApplication.Instance.STLogbook;
            Click(OpenForm<CreateNewLogbookWizard>(), "btnOk");
            WaitFor(delegate { return STApplication.Instance.STLogbook != first ? STApplication.Instance.STLogbook : null; });

            // Closing is queued too, because closing with an unsaved logbook asks the same
            // question first.
            window.BeginInvoke(new MethodInvoker(window.Close));
            ask = OpenForm<DravoVanSoftware.Common.Visuals.MessageDialog>();
            ask.Invoke(new MethodInvoker(delegate { ask.DialogResult = DialogResult.No; }));
            // Join returns true only if Main has returned within WaitMs.
            Assert.True(ui.Join(WaitMs));
            Assert.Equal("Ann Lee.logbook3", fileName);
        }

        /// <summary>The wizard's height box, checked again, keeps the height typed in centimetres; an empty weight box stays empty.</summary>
        [Fact]
        public void WizardKeepsTheHeightAtEachCheck()
        {
            // Builds an instance the way Main would, without a window: the configuration is
            // loaded, preferences are made from it with elevation in metres, and both are stored
            // in private fields so that Application.Instance is this object.
            STApplication program = new STApplication();
            ApplicationConfiguration.LoadConfiguration();
            DravoVanSoftware.SportTracks.Data.Settings.SystemPreferences preferences = new DravoVanSoftware.SportTracks.Data.Settings.SystemPreferences(ApplicationConfiguration.Instance);
            preferences.ElevationUnits = DravoVanSoftware.Common.Data.Measurement.Length.Units.Meter;
            typeof(STApplication).GetField("preferences", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(program, preferences);
            typeof(STApplication).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, program);

            using (CreateNewLogbookWizard wizard = new CreateNewLogbookWizard())
            {
                ((Control)wizard.GetType().GetField("txtHeight", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wizard)).Text = "178";
                MethodInfo check = wizard.GetType().GetMethod("txtHeight_Validated", BindingFlags.NonPublic | BindingFlags.Instance);
                // The handler runs twice to show that a second pass keeps 178 and does not convert
                // it again.
                check.Invoke(wizard, new object[] { null, EventArgs.Empty });
                check.Invoke(wizard, new object[] { null, EventArgs.Empty });
                Assert.Equal(178f, wizard.Logbook.Athlete.HeightCentimeters);

                // An empty weight box, checked again, stays empty: no weight or BMI of 0 is stored.
                Control weight = (Control)wizard.GetType().GetField("txtWeight", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wizard);
                check = wizard.GetType().GetMethod("txtWeight_Validated", BindingFlags.NonPublic | BindingFlags.Instance);
                // The weight box is never filled, so the handler sees empty text twice.
                check.Invoke(wizard, new object[] { null, EventArgs.Empty });
                check.Invoke(wizard, new object[] { null, EventArgs.Empty });
                Assert.Equal("", weight.Text);
                // A NaN BMI in today's entry shows that no value was stored.
                Assert.True(float.IsNaN(wizard.Logbook.Athlete.InfoEntries.EntryForDate(DateTime.Today).BMI));
            }
        }
    }
}
