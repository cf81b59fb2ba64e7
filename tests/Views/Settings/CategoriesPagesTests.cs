/*
 * Builds an Application object without running its constructor, fills in only its license,
 * preferences and logbook fields, and passes it to SetInstance, so the pages each test creates
 * read the logbook held here. The tests then drive the heart rate zones page and the activity
 * categories page through private handlers and fields, reached with PrivateMembers. One test
 * checks that switching the zone set moves the details page's edits to the set now shown. The
 * other shows the activity categories page in a form and checks that the calorie box fits inside
 * its table.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.UI.Views.Categories.Page;
using DravoVanSoftware.SportTracks.Util;
using Xunit;

using Application = DravoVanSoftware.SportTracks.Application;
using static DravoVanSoftware.Tests.Views.Settings.PrivateMembers;
namespace DravoVanSoftware.Tests.Views.Settings
{
    using TreeList = DravoVanSoftware.Common.Visuals.TreeList;

    /// <summary>
    /// The categories view's pages on a logbook made here, through the pages' own code.
    /// </summary>
    [Collection("Application instance")]
    public class CategoriesPagesTests : ApplicationInstanceScope
    {
        private readonly Logbook logbook;

        public CategoriesPagesTests()
        {
            // The configuration must be loaded first, because SystemPreferences below is built
            // from ApplicationConfiguration.Instance.
            ApplicationConfiguration.LoadConfiguration();
            logbook = new Logbook();
            // GetUninitializedObject runs no constructor, so every field stays null or zero except
            // the three set below.
            Application application = (Application)FormatterServices.GetUninitializedObject(typeof(Application));
            // Stops a finalizer from running on an object whose constructor never ran.
            GC.SuppressFinalize(application);
            SetField(application, "licenseStatus", new Licensing.LicenseInfo());
            SetField(application, "preferences", new SystemPreferences(ApplicationConfiguration.Instance));
            SetField(application, "logbook", logbook);
            SetInstance(application);
        }

        [Fact]
        public void ChoosingAnotherHeartRateZoneSetEditsAZoneOfThatSet()
        {
            HeartRateZonesPage page = new HeartRateZonesPage();
            // Calls the private click handler directly, with the page as sender; the test expects
            // it to append a new zone set to the logbook.
            typeof(HeartRateZonesPage).GetMethod("OnAddButtonClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(page, new object[] { page, EventArgs.Empty });
            IZoneCategory first = logbook.HeartRateZones[0];
            IZoneCategory added = logbook.HeartRateZones[logbook.HeartRateZones.Count - 1];
            Assert.NotSame(first, added);

            TreeList sets = Field<TreeList>(page, "zonesTreeList");
            ZoneCategoryDetailsPage details = Field<ZoneCategoryDetailsPage>(page, "zoneCategoryDetailsPage");
            TreeList zones = Field<TreeList>(details, "zoneRangesTreeList");

            // Selects the first set and then its second zone, so the first set must have at least
            // two zones.
            sets.Selected = new object[] { first };
            zones.Selected = new object[] { first.Zones[1] };

            // Switching the set must move the zone selection to a zone that belongs to the added
            // set.
            sets.Selected = new object[] { added };
            Assert.Contains(zones.Selected[0], added.Zones);

            // An edit now lands in the set shown; the zone of the set shown before keeps its name.
            details.SelectedZoneRangeName = "Easy";
            Assert.NotEqual("Easy", first.Zones[1].Name);
        }

        [Fact]
        public void EveryActivityCategoryDetailCanBeReachedInTheCategoriesPage()
        {
            using (Form form = new Form())
            {
                ActivityCategoriesPage page = new ActivityCategoriesPage();
                // The form is sized to the page and shown so that layout runs and DisplayRectangle
                // has real sizes.
                form.ClientSize = page.Size;
                form.Controls.Add(page);
                form.Show();
                ActivityCategoryDetailsPage details = Field<ActivityCategoryDetailsPage>(page, "activityCategoryDetailsPage");
                TableLayoutPanel table = Field<TableLayoutPanel>(details, "table");
                Control calorie = Field<Control>(details, "calorieTextBox");
                // If the check fails, the message gives both the box's bottom edge and the table's
                // visible height.
                Assert.True(calorie.Bottom <= table.DisplayRectangle.Height, calorie.Bottom + " below " + table.DisplayRectangle.Height);
                form.Close();
            }
        }
    }
}
