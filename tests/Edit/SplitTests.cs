/*
 * Exercises a split at a time that falls between two recorded points, and how the split and add
 * data forms handle text typed into their fields. Every test builds the same ten minute ride in a
 * fresh ImportFixture. Private controls are reached through one reflection helper.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.Actions.Activity;
using DravoVanSoftware.Tests.ImportExport;
using Xunit;
using AddData = DravoVanSoftware.SportTracks.UI.Forms.Edit.DataTracks.AddData;
using SplitActivityForm = DravoVanSoftware.SportTracks.UI.Forms.Edit.SplitActivity;

namespace DravoVanSoftware.Tests.Edit
{
    /// <summary>
    /// Split and the edit forms' typed fields, on an activity made here: ten minutes, a point and
    /// a heart rate value every minute.
    /// </summary>
    [Collection("Application instance")]
    public class SplitTests
    {
        /// <summary>
        /// A fixed UTC start, so every expected time is an exact offset from it.
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2024, 7, 2, 18, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Adds 11 GPS points and 11 heart rate values, one per minute from minute 0 to minute 10.
        /// Latitude grows by 0.003 degrees a minute at longitude 6 with no elevation. Heart rate is
        /// 100 + 10 × minute, so it runs from 100 to 200.
        /// </summary>
        private static IActivity Ride(ImportFixture fixture)
        {
            IActivity activity = fixture.AddActivity(T0);
            activity.GPSRoute = new GPSRoute2();
            activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries2();
            for (int m = 0; m <= 10; m++)
            {
                activity.GPSRoute.Add(T0.AddMinutes(m), new GPSPoint(45 + m * 0.003f, 6, float.NaN));
                activity.HeartRatePerMinuteTrack.Add(T0.AddMinutes(m), 100 + 10 * m);
            }
            return activity;
        }

        [Fact]
        public void SplitBetweenTwoPointsKeepsTheDataUpToTheCut()
        {
            ImportFixture fixture = new ImportFixture();
            IActivity ride = Ride(fixture);
            // The copy is made before the split and receives the part after the cut.
            IActivity copy = fixture.Logbook.Activities.AddCopy(ride);

            // 270 s is 4.5 minutes, halfway between the points at minutes 4 and 5. The zero gap
            // makes the copy start right at the cut.
            SplitActivity.Split(ride, copy, TimeSpan.FromSeconds(270), TimeSpan.Zero);

            INumericTimeDataSeries hr = ride.HeartRatePerMinuteTrack;
            Assert.Equal(T0.AddSeconds(270), hr.EntryDateTime(hr[hr.Count - 1]));
            // 145 is halfway between 140 and 150, so the ride must end on a value interpolated at
            // the cut, not on the last recorded one.
            Assert.Equal(145, hr[hr.Count - 1].Value);
            Assert.Equal(T0.AddSeconds(270), ride.GPSRoute.EntryDateTime(ride.GPSRoute[ride.GPSRoute.Count - 1]));
            Assert.Equal(T0.AddSeconds(270), copy.StartTime);
            // The copy starts from the same interpolated 145, so the cut value appears in both
            // halves.
            Assert.Equal(145, copy.HeartRatePerMinuteTrack[0].Value);
            Assert.Equal(T0.AddSeconds(270), copy.GPSRoute.StartTime);
        }

        /// <summary>
        /// Text typed on the way to a value ("1:" before "1:30") or by mistake ("abc") is read on
        /// each keystroke; the fields keep their last value instead of throwing.
        /// </summary>
        [Fact]
        public void TypedTextThatIsNoValueIsRefused()
        {
            ImportFixture fixture = new ImportFixture();
            IActivity ride = Ride(fixture);

            SplitActivityForm split = new SplitActivityForm();
            split.SetActivity(fixture.Logbook, ride);
            // Each assignment raises TextChanged, so a half-typed time, a non-number and an empty
            // box all go through the form's parsing. An exception from any of them fails the test.
            Field(split, "txtTime").Text = "1:";
            Field(split, "txtDistance").Text = "abc";
            Field(split, "txtDistance").Text = "";
            Field(split, "txtRemoveTime").Text = "x";
            // SplitMeters must still hold a number after all the refused text.
            Assert.False(double.IsNaN(split.SplitMeters));
            split.Dispose();

            AddData add = new AddData();
            Field(add, "txtDuration").Text = "3:";
            // The complete "3:00" after the partial "3:" must still be read, giving 3 minutes.
            Field(add, "txtDuration").Text = "3:00";
            Assert.Equal(TimeSpan.FromMinutes(3), add.Duration);
            add.Dispose();
        }

        /// <summary>
        /// A press on the time slider's track, right of the thumb, moves the split point.
        /// </summary>
        [Fact]
        public void PressOnTheTimeSliderMovesTheSplitPoint()
        {
            ImportFixture fixture = new ImportFixture();
            IActivity ride = Ride(fixture);

            SplitActivityForm split = new SplitActivityForm();
            split.SetActivity(fixture.Logbook, ride);
            TrackBar bar = (TrackBar)Field(split, "trackBarTime");
            // Value 0 puts the thumb at the left end, so a press 10 pixels from the right edge
            // lands on the track to its right.
            bar.Value = 0;
            MouseEventArgs press = new MouseEventArgs(MouseButtons.Left, 1, bar.Width - 10, bar.Height / 2, 0);
            // OnMouseDown and OnMouseUp are protected, so reflection calls them. They raise the
            // bar's mouse events with the press coordinates, without a real click.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bar, new object[] { press });
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bar, new object[] { press });
            // Any value above 0 passes; how far the thumb moves is not checked.
            Assert.True(bar.Value > 0);
            split.Dispose();
        }

        /// <summary>
        /// Reads a private instance field by name and casts it to Control. A wrong name gives a
        /// null FieldInfo, so the call throws and the test fails.
        /// </summary>
        private static Control Field(Control form, string name)
        {
            return (Control)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }
    }
}
