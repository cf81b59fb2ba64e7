/*
 * Lightweight view fakes: a calendar and a selection that store what tests set and raise their
 * change events on every set, and an application subclass built without its constructor, holding a
 * trial license, preferences and the test's logbook. TestApplication answers IApplication's
 * calendar with its own fake and records each view it is asked to show instead of showing it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Util;

using Application = DravoVanSoftware.SportTracks.Application;

namespace DravoVanSoftware.Tests.Views
{
    /// <summary>A calendar with no control: the view code reads and sets its selected day.</summary>
    internal class TestCalendar : ICalendar
    {
        /// <summary>
        /// The selected day starts as today's date.
        /// </summary>
        private DateTime selected = DateTime.Today;

        public DateTime Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                // The event is raised on every set, even when the value is unchanged.
                if (SelectedChanged != null) SelectedChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedChanged;

        public void SetHighlightedDates(IList<DateTime> dates)
        {
        }

        public void SetMarkedDates(IList<DateTime> dates)
        {
        }
    }

    /// <summary>A selection the test sets; it tells its listeners of each change.</summary>
    internal class TestSelection : ISelectionProvider
    {
        /// <summary>
        /// The selection starts empty rather than null.
        /// </summary>
        private IList selected = new object[0];

        public IList SelectedItems
        {
            get { return selected; }
            set
            {
                selected = value;
                if (SelectedItemsChanged != null) SelectedItemsChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedItemsChanged;
    }

    /// <summary>
    /// The program's own application in its trial state, on a logbook made by the test, with a
    /// calendar of its own and recording the views it is asked to show.
    /// </summary>
    internal class TestApplication : Application, IApplication
    {
        public TestCalendar calendar;
        public List<KeyValuePair<Guid, string>> shownViews;

        public static TestApplication Create(Logbook logbook)
        {
            ApplicationConfiguration.LoadConfiguration();
            // No constructor runs, so calendar, shownViews and the three base fields are all set
            // here before use.
            TestApplication application = (TestApplication)FormatterServices.GetUninitializedObject(typeof(TestApplication));
            GC.SuppressFinalize(application);
            application.calendar = new TestCalendar();
            application.shownViews = new List<KeyValuePair<Guid, string>>();
            application.SetField("licenseStatus", new Licensing.LicenseInfo());
            application.SetField("preferences", new SystemPreferences(ApplicationConfiguration.Instance));
            application.SetField("logbook", logbook);
            return application;
        }

        public void SetField(string name, object value)
        {
            // The lookup is on Application, since GetField on a derived type does not find a base
            // class's private fields.
            typeof(Application).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, value);
        }

        /// <summary>
        /// Implemented explicitly, this replaces the calendar only when reached through
        /// IApplication.
        /// </summary>
        ICalendar IApplication.Calendar
        {
            get { return calendar; }
        }

        void IApplication.ShowView(Guid viewId, string bookmark)
        {
            // Views are recorded in the order they were requested, each with its bookmark.
            shownViews.Add(new KeyValuePair<Guid, string>(viewId, bookmark));
        }
    }
}
