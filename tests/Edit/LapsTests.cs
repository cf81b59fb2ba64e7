/*
 * Checks that converting each split type to a laps type and back gives the same type. It also
 * checks that emptying the distance marker dialog's repeating distance box and validating it
 * leaves the set distance alone. The dialog's private box and handler are reached by reflection.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView;
using DravoVanSoftware.Tests.ImportExport;
using Xunit;

namespace DravoVanSoftware.Tests.Edit
{
    /// <summary>
    /// The splits page's laps: the split types the display options keep, and the distance marker dialog.
    /// </summary>
    [Collection("Application instance")]
    public class LapsTests
    {
        [Fact]
        public void EverySplitTypeIsKeptInTheDisplayOptions()
        {
            // Enum.GetValues yields every declared value. Each must survive the round trip, which
            // makes GetLapsType and GetSplitType inverse over the whole enum.
            foreach (ActivitySplit.SplitTypes type in Enum.GetValues(typeof(ActivitySplit.SplitTypes)))
            {
                Assert.Equal(type, ActivitySplit.GetSplitType(ActivitySplit.GetLapsType(type)));
            }
        }

        [Fact]
        public void AnEmptyDistanceMarkerBoxKeepsTheDistance()
        {
            // The fixture installs a trial application object and an open logbook, which the
            // dialog's activity is taken from.
            ImportFixture fixture = new ImportFixture();
            AddDistanceMarker add = new AddDistanceMarker();
            add.Activity = fixture.AddActivity(new DateTime(2024, 7, 2, 18, 0, 0, DateTimeKind.Utc));
            add.DistanceMeters = 200;
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            ((Control)typeof(AddDistanceMarker).GetField("txtDistanceRepeating", flags).GetValue(add)).Text = "";
            // The Validated handler is called directly with a null sender, as if the box had lost
            // focus. It has to cope with the empty text and keep DistanceMeters at 200.
            typeof(AddDistanceMarker).GetMethod("txtDistanceRepeating_Validated", flags).Invoke(add, new object[] { null, EventArgs.Empty });

            Assert.Equal(200f, add.DistanceMeters);
            add.Dispose();
        }
    }
}
