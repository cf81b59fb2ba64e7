/*
 * Runs split, join and trim on activities built in the test, then checks the points, heart rate
 * values, laps, pauses and notes that result. Split and join are called directly. Trim and reset
 * go through the edit data tracks form on its own STA thread. Reflection calls the form's private
 * click handlers and sets the trim dialog's static fields. An idle handler answers the modal trim
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.Actions.Activity;
using Xunit;
using Application = DravoVanSoftware.SportTracks.Application;
using DataActivity = DravoVanSoftware.SportTracks.Data.Activity;
using EditDataTracksForm = DravoVanSoftware.SportTracks.UI.Forms.Edit.DataTracks.EditDataTracks;
using TrimData = DravoVanSoftware.SportTracks.UI.Forms.Edit.DataTracks.TrimData;

namespace DravoVanSoftware.Tests.ImportExport
{
    /// <summary>
    /// Split, join and trim on activities made here: ten minutes, a point and a heart rate value
    /// every minute.
    /// </summary>
    [Collection("Application instance")]
    public class EditTests
    {
        /// <summary>
        /// A fixed UTC start, so every expected time is an exact offset from it.
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2024, 7, 2, 18, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Adds minutes + 1 GPS points and heart rate values, one per minute. Heart rate is 100 +
        /// 10 × minute, so a ten minute ride runs from 100 to 200. One lap covers the whole ride.
        /// </summary>
        private static IActivity Ride(ImportFixture fixture, DateTime start, int minutes, string notes)
        {
            IActivity activity = fixture.AddActivity(start);
            activity.Notes = notes;
            activity.GPSRoute = new GPSRoute2();
            activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries2();
            for (int m = 0; m <= minutes; m++)
            {
                activity.GPSRoute.Add(start.AddMinutes(m), new GPSPoint(45 + m * 0.003f, 6, float.NaN));
                activity.HeartRatePerMinuteTrack.Add(start.AddMinutes(m), 100 + 10 * m);
            }
            activity.Laps.Add(start, TimeSpan.FromMinutes(minutes));
            return activity;
        }

        [Fact]
        public void SplitKeepsTheFirstPartAndCopiesTheRestAfterTheGap()
        {
            ImportFixture fixture = new ImportFixture();
            IActivity ride = Ride(fixture, T0, 10, "");
            IActivity copy = fixture.Logbook.Activities.AddCopy(ride);

            // The cut at 4 minutes lands on a recorded point. The 1 minute gap drops nothing from
            // either part's data here, but delays the copy's start to minute 5.
            SplitActivity.Split(ride, copy, TimeSpan.FromMinutes(4), TimeSpan.FromMinutes(1));

            // The ride keeps points 0 to 4, 5 in all, the last at minute 4 with heart rate 140.
            Assert.Equal(5, ride.GPSRoute.Count);
            Assert.Equal(T0.AddMinutes(4), ride.GPSRoute.EntryDateTime(ride.GPSRoute[4]));
            Assert.Equal(140, ride.HeartRatePerMinuteTrack[4].Value);
            Assert.Equal(T0.AddMinutes(5), copy.StartTime);
            // The copy holds minutes 5 to 10, 6 points starting at heart rate 150.
            Assert.Equal(6, copy.GPSRoute.Count);
            Assert.Equal(T0.AddMinutes(5), copy.GPSRoute.StartTime);
            Assert.Equal(150, copy.HeartRatePerMinuteTrack[0].Value);
            Assert.Equal(6, copy.HeartRatePerMinuteTrack.Count);
            // Only the ride and its copy are in the logbook, so the split added no activity of its
            // own.
            Assert.Equal(2, fixture.Logbook.Activities.Count);
        }

        [Fact]
        public void JoinAppendsTheLaterActivityWithAPauseBetween()
        {
            ImportFixture fixture = new ImportFixture();
            // The later ride is created and listed first, so the join has to order the activities
            // by start time itself.
            IActivity second = Ride(fixture, T0.AddMinutes(30), 5, "back");
            IActivity first = Ride(fixture, T0, 10, "out");

            IActivity joined = DataActivity.AddJoined(fixture.Logbook, new List<IActivity> { second, first });

            Assert.Equal(T0, joined.StartTime);
            // 11 points from the first ride plus 6 from the second make 17, and the last is at
            // minute 30 + 5 = 35.
            Assert.Equal(17, joined.GPSRoute.Count);
            Assert.Equal(T0.AddMinutes(35), joined.GPSRoute.EntryDateTime(joined.GPSRoute[16]));
            Assert.Equal(17, joined.HeartRatePerMinuteTrack.Count);
            // Each ride brings its one lap, and the second lap starts at the second ride's start.
            Assert.Equal(2, joined.Laps.Count);
            Assert.Equal(T0.AddMinutes(30), joined.Laps[1].StartTime);
            // The gap between the rides becomes one timer pause, from the first ride's end at
            // minute 10 to the second's start at minute 30.
            IValueRange<DateTime> pause = Assert.Single(joined.TimerPauses);
            Assert.Equal(T0.AddMinutes(10), pause.Lower);
            Assert.Equal(T0.AddMinutes(30), pause.Upper);
            // Notes are joined in time order, one per line.
            Assert.Equal("out" + Environment.NewLine + "back", joined.Notes);
            // The two source rides stay in the logbook beside the joined one.
            Assert.Equal(3, fixture.Logbook.Activities.Count);
        }

        /// <summary>
        /// The edit data tracks form, its trim button and the trim dialog (answered as the user
        /// would: remove above 165 and below 115), then OK.
        /// </summary>
        [Fact]
        public void TrimRemovesHeartRateOutsideTheBounds()
        {
            ImportFixture fixture = new ImportFixture();
            IActivity ride = Ride(fixture, T0, 10, "");
            // An exception on the UI thread would not fail the test by itself, so it is stored and
            // asserted null after the thread ends.
            Exception failure = null;
            Thread ui = new Thread(delegate()
            {
                try
                {
                    EditDataTracksForm form = new EditDataTracksForm();
                    form.ThemeChanged(Application.Instance.VisualTheme);
                    form.Activity = ride;
                    form.CreateControl();
                    // The trim dialog's settings are private static fields, set here before the
                    // trim button opens the dialog.
                    SetStatic(typeof(TrimData), "trimUpper", true);
                    SetStatic(typeof(TrimData), "upperValue", 165f);
                    SetStatic(typeof(TrimData), "trimLower", true);
                    SetStatic(typeof(TrimData), "lowerValue", 115f);
                    TrimWithOk(form);
                    // OK on the form writes the edited tracks back into the activity.
                    Invoke(form, "btnOk_Click");
                    form.Dispose();
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            // The forms and their dialog run on a single threaded apartment thread, as Windows
            // Forms requires.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // The 60 second limit turns a hung form or an unanswered dialog into a failure instead
            // of a test that never ends.
            Assert.True(ui.Join(TimeSpan.FromSeconds(60)));
            Assert.Null(failure);

            INumericTimeDataSeries hr = ride.HeartRatePerMinuteTrack;
            // Heart rate 100 to 200 minus values above 165 and below 115 leaves 120, 130, 140,
            // 150, 160: 5 values starting at minute 2.
            Assert.Equal(5, hr.Count);
            Assert.Equal(120, hr[0].Value);
            Assert.Equal(T0.AddMinutes(2), hr.StartTime);
            Assert.Equal(160, hr[4].Value);
            // Trimming heart rate leaves all 11 GPS points in place.
            Assert.Equal(11, ride.GPSRoute.Count);
        }

        /// <summary>
        /// The start moved 5 s later is undone by Reset, so OK leaves the track where it was; a
        /// start moved before a trim stays moved.
        /// </summary>
        [Fact]
        public void ResetUndoesAMovedStartAndTrimKeepsIt()
        {
            ImportFixture fixture = new ImportFixture();
            IActivity reset = Ride(fixture, T0, 10, "");
            IActivity trimmed = Ride(fixture, T0.AddHours(1), 10, "");
            Exception failure = null;
            Thread ui = new Thread(delegate()
            {
                try
                {
                    EditDataTracksForm form = new EditDataTracksForm();
                    form.ThemeChanged(Application.Instance.VisualTheme);
                    form.Activity = reset;
                    form.CreateControl();
                    // MoveStartTime is private and takes an int, here 5, which the assertions show
                    // as 5 seconds.
                    form.GetType().GetMethod("MoveStartTime", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { 5 });
                    // Reset before OK must undo the moved start, so OK writes the track back as it
                    // was.
                    Invoke(form, "btnReset_Click");
                    Invoke(form, "btnOk_Click");
                    form.Dispose();

                    form = new EditDataTracksForm();
                    form.ThemeChanged(Application.Instance.VisualTheme);
                    form.Activity = trimmed;
                    form.CreateControl();
                    form.GetType().GetMethod("MoveStartTime", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { 5 });
                    // Only the upper bound is set for the second ride, so values 100 to 160 stay
                    // and 170 to 200 go.
                    SetStatic(typeof(TrimData), "trimUpper", true);
                    SetStatic(typeof(TrimData), "upperValue", 165f);
                    SetStatic(typeof(TrimData), "trimLower", false);
                    TrimWithOk(form);
                    Invoke(form, "btnOk_Click");
                    form.Dispose();
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(TimeSpan.FromSeconds(60)));
            Assert.Null(failure);

            // The reset ride keeps its start at T0 and all 11 values.
            Assert.Equal(T0, reset.HeartRatePerMinuteTrack.StartTime);
            Assert.Equal(11, reset.HeartRatePerMinuteTrack.Count);
            // The trimmed ride keeps the 5 second shift and 7 values, 100 to 160.
            Assert.Equal(T0.AddHours(1).AddSeconds(5), trimmed.HeartRatePerMinuteTrack.StartTime);
            Assert.Equal(7, trimmed.HeartRatePerMinuteTrack.Count);
        }

        /// <summary>Runs the form's Trim command while an idle handler presses OK in its dialog.</summary>
        private static void TrimWithOk(EditDataTracksForm form)
        {
            // answered makes sure OK is pressed only once, even if Idle fires again before the
            // dialog closes.
            bool answered = false;
            EventHandler answer = delegate
            {
                // The dialog is found among the thread's open forms by its type, since the form
                // gives the test no reference to it.
                foreach (Form open in System.Windows.Forms.Application.OpenForms)
                {
                    TrimData trim = open as TrimData;
                    if (trim == null || answered)
                        continue;
                    answered = true;
                    Invoke(trim, "btnOk_Click");
                    break;
                }
            };
            // Idle is raised when this thread's message loop has no messages left, so the handler
            // gets its turn while btnTrim_Click is still waiting on the dialog.
            System.Windows.Forms.Application.Idle += answer;
            Invoke(form, "btnTrim_Click");
            // Removing the handler afterwards stops it from acting on later idle events.
            System.Windows.Forms.Application.Idle -= answer;
        }

        private static void SetStatic(Type type, string field, object value)
        {
            // Static field, so SetValue takes a null target.
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
        }

        private static void Invoke(object target, string method)
        {
            // Calls a private event handler with a null sender and empty arguments, so the handler
            // must not depend on its sender.
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { null, EventArgs.Empty });
        }
    }
}
