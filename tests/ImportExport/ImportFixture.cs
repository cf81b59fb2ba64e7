using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Util;
using Xunit;

namespace DravoVanSoftware.Tests.ImportExport
{
    /// <summary>
    /// Tests that set the program's application object run one at a time.
    /// </summary>
    [CollectionDefinition("Application instance", DisableParallelization = true)]
    public class ApplicationInstanceCollection
    {
    }

    /// <summary>
    /// An application object in its trial state with default preferences and an open logbook
    /// holding the default categories, without the main window; and the wizard's side of an
    /// import: new activities join the logbook in "My Activities".
    /// </summary>
    internal class ImportFixture : IImportResults, IJobMonitor
    {
        public readonly Logbook Logbook;
        public readonly List<IActivity> Added = new List<IActivity>();
        public string Error;

        public ImportFixture()
        {
            ApplicationConfiguration.LoadConfiguration();
            Logbook = new Logbook();
            Application app = (Application)FormatterServices.GetUninitializedObject(typeof(Application));
            GC.SuppressFinalize(app);
            SetField(app, "licenseStatus", new Licensing.LicenseInfo());
            SetField(app, "preferences", new SystemPreferences(ApplicationConfiguration.Instance));
            SetField(app, "displayOptions", new DravoVanSoftware.SportTracks.Data.Options.DisplayOptions());
            SetField(app, "logbook", Logbook);
            typeof(Application).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, app);
        }

        private static void SetField(Application app, string name, object value)
        {
            typeof(Application).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(app, value);
        }

        /// <summary>The sample file of that name under tests/ImportExport/Data.</summary>
        public static string Sample(string name, [CallerFilePath] string source = "")
        {
            return Path.Combine(Path.GetDirectoryName(source), "Data", name);
        }

        /// <summary>Runs the importer on the file and returns the activities it added.</summary>
        public IList<IActivity> Import(IFileImporter importer, string file)
        {
            Added.Clear();
            Assert.True(importer.Import(file, this, this));
            return Added;
        }

        public IActivity AddActivity(DateTime start)
        {
            IActivity activity = Logbook.Activities.Add(start.ToUniversalTime());
            activity.Category = ActivityCategory.FindCategoryById(Logbook.ActivityCategories, ActivityCategory.MyCategories_ID);
            Added.Add(activity);
            return activity;
        }

        public string StatusText { set { } }
        public float PercentComplete { set { } }
        public string ErrorText { set { Error = value; } }
        public bool Cancelled { get { return false; } }
    }

    /// <summary>A fixed selection, as a view hands it to its actions.</summary>
    internal class Selection : ISelectionProvider
    {
        private IList selected;

        public Selection(params object[] items)
        {
            selected = new List<object>(items);
        }

        public IList SelectedItems
        {
            get { return selected; }
            set { selected = value; }
        }

        public event EventHandler SelectedItemsChanged { add { } remove { } }
    }
}
