/*
 * Dialog for adding laps to an activity, built on the inherited lap editor: either one lap ending
 * at a chosen moving time or a run of repeating laps of a chosen length. Each mode has a radio
 * button and its own time box; choosing a mode moves any typed time across, empties the other box
 * and sets bRepeating, which the base reads through Repeating. Validating a time box parses it
 * into the inherited endTime and rewrites the box from TimeText, and the single-lap path also
 * derives an end distance from the activity's moving-distance track. CheckValidLapValues then
 * refuses a time that lands on an existing lap end.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Algorithm;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.UI.Forms;
using DravoVanSoftware.SportTracks.Data;

#endregion

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView
{
    internal class AddLap : EditLapDetails
    {
        private System.ComponentModel.IContainer components;
        private RadioButton addSingleRadio;
        private RadioButton createRepeatingRadio;
        private DravoVanSoftware.Common.Visuals.TextBox timeRepeatingTextBox;
        private Label timeRepeatingLabel;
        private Label heartRateCalculatedLabel;
        private Label elevChgCalculatedLabel;
        private Label distanceCalculatedLabel;

        /// <summary>
        /// False to match addSingleRadio being checked at start; only the two radio handlers change
        /// it.
        /// </summary>
        private bool bRepeating = false;

        public AddLap()
            : base()
        {
            // Handlers are attached only after InitializeComponent has created the controls, and
            // the designer texts set there are then replaced by resource strings.
            this.InitializeComponent();

            this.Icon = DravoVanSoftware.SportTracks.Properties.Resources.Icon_16_DocumentAdd;

            this.addSingleRadio.Text = DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_AddLap_radioAddSingle_Text;
            this.distanceCalculatedLabel.Text = DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_AddLap_CalculatedFromData;
            this.elevChgCalculatedLabel.Text = DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_AddLap_CalculatedFromData;
            this.heartRateCalculatedLabel.Text = DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_AddLap_CalculatedFromData;
            this.timeRepeatingLabel.Text = CommonResources.Text.LabelElapsedTime + ":";
            this.Text = DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_AddLap_Title;

            this.addSingleRadio.CheckedChanged += new EventHandler(this.OnAddSingleRadioCheckedChanged);
            this.timeSingleTextBox.TextChanged += new EventHandler(this.OnTimeSingleTextBoxTextChanged);
            this.timeSingleTextBox.Validated += new EventHandler(this.OnTimeSingleTextBoxValidated);
            this.createRepeatingRadio.CheckedChanged += new EventHandler(this.OnCreateRepeatingRadioCheckedChanged);
            this.timeRepeatingTextBox.TextChanged += new EventHandler(this.OnTimeRepeatingTextBoxTextChanged);
            this.timeRepeatingTextBox.Validated += new EventHandler(this.OnTimeRepeatingTextBoxValidated);

            // Starts the repeating radio text with an empty lap count, as the repeating box is
            // still empty.
            this.RefreshRepeatingRadioText();
            this.SetEndTimeModified();
        }

        public override bool Repeating
        {
            get { return this.bRepeating; }
        }

        public override void ThemeChanged(ITheme theme)
        {
            base.ThemeChanged(theme);
            this.BackColor = theme.Control;
            this.addSingleRadio.ForeColor = theme.ControlText;
            this.distanceCalculatedLabel.ForeColor = theme.ControlText;
            this.elevChgCalculatedLabel.ForeColor = theme.ControlText;
            this.heartRateCalculatedLabel.ForeColor = theme.ControlText;
            this.timeRepeatingLabel.ForeColor = theme.ControlText;
            this.timeRepeatingTextBox.ThemeChanged(theme);
            this.createRepeatingRadio.ForeColor = theme.ControlText;
        }

        protected override bool ProcessOkButton()
        {
            // Runs before the base OK handling so that handling sees the distance flagged as
            // modified.
            this.SetDistanceModified();
            return base.ProcessOkButton();
        }

        /// <summary>
        /// Only acts on the radio becoming checked, so the unchecking that happens when switching
        /// to repeating does nothing here.
        /// </summary>
        protected virtual void OnAddSingleRadioCheckedChanged(object sender, EventArgs e)
        {
            if (this.addSingleRadio.Checked)
            {
                // We'll switch to having this be a SingleLap
                if (this.timeSingleTextBox.Text.Length == 0 && this.timeRepeatingTextBox.Text.Length != 0)
                {
                    // Move the value so the user can keep their value
                    this.timeSingleTextBox.Text = this.timeRepeatingTextBox.Text;
                }
                this.timeRepeatingTextBox.Text = "";    // Otherwise we won't actually treat it as a single
                this.bRepeating = false;
                this.RefreshRepeatingRadioText();
                // Re-enables the per-lap fields that repeating mode disabled.
                this.RefreshSingleEnabled();
            }
        }

        protected virtual void OnTimeSingleTextBoxTextChanged(object sender, EventArgs e)
        {
            // Typing into the single box selects its radio, whose handler then empties the
            // repeating box; the Checked test stops this from firing again when that handler
            // itself writes into this box.
            if (this.timeSingleTextBox.Text.Length > 0 && !this.addSingleRadio.Checked)
            {
                this.addSingleRadio.Checked = true;
            }
        }

        protected virtual void OnTimeSingleTextBoxValidated(object sender, EventArgs e)
        {
            try
            {
                // Unparsable text is ignored, leaving endTime at its last good value, and the next
                // line rewrites the box from it, so bad input reverts.
                this.endTime = Time.ParseTimeSpan(this.timeSingleTextBox.Text, true);
            }
            catch { }
            this.timeSingleTextBox.Text = this.TimeText;

            // Update the distance as long as the user didn't already change it to a specific value
            if (!this.DistanceModified)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(this.activity);
                IDistanceDataTrack track = info.MovingDistanceMetersTrack;
                // An empty or missing track leaves EndDistanceMeters unchanged.
                if (track != null && track.Count > 0)
                {
                    // Stays 0 when the padded time is at or before the track start or
                    // interpolation returns null.
                    float pos = 0;
                    // Turns endTime, a moving time, into a clock time on the track by adding the
                    // non-moving intervals from info.NonMovingTimes.
                    DateTime paddedStart = DateTimeRangeSeries.AddTimeAndPauses(track.StartTime, endTime, info.NonMovingTimes);
                    // Past the track's end the last recorded distance is used; for example a 300 s
                    // track and a padded time 400 s after its start give the final point's value.
                    if (paddedStart >= track.StartTime.AddSeconds(track.TotalElapsedSeconds))
                    {
                        pos = track[track.Count - 1].Value;
                    }
                    else if (paddedStart > track.StartTime)
                    {
                        ITimeValueEntry<float> entry = track.GetInterpolatedValue(paddedStart);
                        if (entry != null)
                        {
                            pos = entry.Value;
                        }
                    }
                    this.EndDistanceMeters = pos;
                }
            }
        }

        protected virtual void OnCreateRepeatingRadioCheckedChanged(object sender, EventArgs e)
        {
            // Mirror of OnAddSingleRadioCheckedChanged for repeating mode; setting bRepeating true
            // disables the per-lap fields through RefreshSingleEnabled.
            if (this.createRepeatingRadio.Checked)
            {
                // We'll switch to having this be repeating
                if (this.timeRepeatingTextBox.Text.Length == 0 && this.timeSingleTextBox.Text.Length != 0)
                {
                    // Move the value so the user can keep their value
                    this.timeRepeatingTextBox.Text = this.timeSingleTextBox.Text;
                }
                this.timeSingleTextBox.Text = "";    // Otherwise we won't actually treat it as repeating
                this.bRepeating = true;
                RefreshRepeatingRadioText();
                RefreshSingleEnabled();
            }
        }

        protected virtual void OnTimeRepeatingTextBoxTextChanged(object sender, EventArgs e)
        {
            if (this.timeRepeatingTextBox.Text.Length > 0 && !this.createRepeatingRadio.Checked)
            {
                this.createRepeatingRadio.Checked = true;
            }
            // Refreshed on every keystroke so the lap count in the radio text follows the typed
            // interval.
            this.RefreshRepeatingRadioText();
        }

        protected virtual void OnTimeRepeatingTextBoxValidated(object sender, EventArgs e)
        {
            // The empty box of the mode not chosen must not overwrite the chosen time.
            if (!this.createRepeatingRadio.Checked) return;
            try
            {
                // Same parse-and-rewrite as the single box: bad text is ignored and the box shows
                // the last good endTime.
                this.endTime = Time.ParseTimeSpan(this.timeRepeatingTextBox.Text, true);
            }
            catch { }
            this.timeRepeatingTextBox.Text = this.TimeText;
        }

        /// <summary>
        /// With no recorded laps nothing is checked and true is returned. Otherwise endTime is
        /// mapped to a clock time from the first lap's start, and each recorded lap's end is mapped
        /// the same way from its own start and elapsed time.
        /// </summary>
        protected override bool CheckValidLapValues()
        {
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(this.activity);
            if (info.RecordedLapDetailInfo.Count > 0)
            {
                DateTime activityStartTime = info.RecordedLapDetailInfo[0].StartTime;       // We should always have at least one
                DateTime apparentEndTime = DateTimeRangeSeries.AddTimeAndPauses(activityStartTime, this.endTime, info.NonMovingTimes);
                for (int i = 0; i < info.RecordedLapDetailInfo.Count; i++)
                {
                    LapDetailInfo lInfo = info.RecordedLapDetailInfo[i];
                    DateTime lInfoEndTime = DateTimeRangeSeries.AddTimeAndPauses(lInfo.StartTime, lInfo.LapElapsed, info.NonMovingTimes);
                    // An exact match means the new lap would end where an existing one does, so an
                    // error is shown and the lap is refused.
                    if (lInfoEndTime == apparentEndTime)
                    {
                        // User is telling us to insert a lap exactly where we already have one
                        MessageDialog.Show(DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_AddLap_Error_AlreadyExists,
                            this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    // Strict comparisons: a time equal to a lap's start or end elapsed time is not
                    // a split, and only a lap strictly containing endTime has its distances
                    // checked by CheckDistanceIsValid.
                    if (lInfo.StartElapsed < this.endTime && lInfo.EndElapsed > this.endTime)
                    {
                        // We're going to try and split this lap
                        if (!this.CheckDistanceIsValid(info.DistanceMeters, lInfo.StartDistanceMeters, lInfo.EndDistanceMeters))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// For distance, elevation and heart rate, shows either the editable box or the
        /// calculated-from-data label, never both, according to the inherited calculated flags.
        /// </summary>
        protected override void RefreshCalculatedData()
        {
            this.distanceTextBox.Visible = !this.IsDistanceCalculated;
            this.distanceCalculatedLabel.Visible = this.IsDistanceCalculated;

            this.elevChgTextBox.Visible = !this.IsElevationCalculated;
            this.elevChgCalculatedLabel.Visible = this.IsElevationCalculated;

            this.avgHeartRateTextBox.Visible = !this.IsHeartRateCalculated;
            this.heartRateCalculatedLabel.Visible = this.IsHeartRateCalculated;
        }

        private void RefreshRepeatingRadioText()
        {
            // Empty or unparsable text leaves t at zero, which gives no count.
            TimeSpan t = TimeSpan.Zero;
            try
            {
                t = Time.ParseTimeSpan(this.timeRepeatingTextBox.Text, true);
            }
            catch { }

            // Update the UI text with the number of laps they'd get
            string sNumLapsText = "";
            if (t.TotalSeconds > 0)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(this.activity);
                // Whole laps that fit in the activity time: 3600 s with a 600 s interval gives 6
                // and the text "6 "; a 7200 s interval floors to 0 and leaves the text empty.
                int iNumLaps = (int)Math.Floor(info.Time.TotalSeconds / t.TotalSeconds);
                if (iNumLaps > 0)
                {
                    sNumLapsText = iNumLaps.ToString() + " ";
                }
            }

            // The count with its trailing space, or an empty string, is formatted into the
            // resource text for the repeating radio.
            this.createRepeatingRadio.Text = String.Format(DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_AddLap_radioCreateRepeating_Text,
                sNumLapsText);
        }

        /// <summary>
        /// In repeating mode the distance, elevation, heart rate, interval type and notes fields
        /// are disabled, leaving only the time boxes and radios active.
        /// </summary>
        private void RefreshSingleEnabled()
        {
            this.distanceLabel.Enabled = !this.bRepeating;
            this.distanceTextBox.Enabled = !this.bRepeating;
            this.distanceCalculatedLabel.Enabled = !this.bRepeating;

            this.elevChgLabel.Enabled = !this.bRepeating;
            this.elevChgTextBox.Enabled = !this.bRepeating;
            this.elevChgCalculatedLabel.Enabled = !this.bRepeating;

            this.heartRateLabel.Enabled = !this.bRepeating;
            this.avgHeartRateTextBox.Enabled = !this.bRepeating;
            this.heartRateCalculatedLabel.Enabled = !this.bRepeating;

            this.intervalTypeLabel.Enabled = !this.bRepeating;
            this.intervalTypeTextBox.Enabled = !this.bRepeating;

            this.notesLabel.Enabled = !this.bRepeating;
            this.notesTextBox.Enabled = !this.bRepeating;
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer's component container only on an explicit dispose, then lets
            // the base class clean up.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls added over the inherited editor, renumbers the inherited fields' tab
        /// order, moves OK and Cancel, and sets the z-order; the designer texts here are replaced
        /// from resources in the constructor, and the calculated labels start hidden until
        /// RefreshCalculatedData shows them.
        /// </summary>
        private void InitializeComponent()
        {
            this.addSingleRadio = new RadioButton();
            this.createRepeatingRadio = new RadioButton();
            this.timeRepeatingLabel = new Label();
            this.timeRepeatingTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.heartRateCalculatedLabel = new Label();
            this.elevChgCalculatedLabel = new Label();
            this.distanceCalculatedLabel = new Label();
            this.SuspendLayout();
            this.distanceLabel.TabIndex = 2;
            this.distanceTextBox.TabIndex = 3;
            this.timeSingleTextBox.Enabled = true;
            this.timeSingleTextBox.TabIndex = 1;
            this.timeSingleLabel.TabIndex = 0;
            this.elevChgLabel.TabIndex = 4;
            this.elevChgTextBox.TabIndex = 5;
            this.heartRateLabel.TabIndex = 6;
            this.avgHeartRateTextBox.TabIndex = 7;
            this.okButton.Location = new Point(256, 246);
            this.cancelButton.Location = new Point(337, 246);
            // 
            // addSingleRadio
            // 
            this.addSingleRadio.Checked = true;
            this.addSingleRadio.Location = new Point(15, 12);
            this.addSingleRadio.Name = "radioAddSingle";
            this.addSingleRadio.Size = new Size(382, 18);
            this.addSingleRadio.TabIndex = 12;
            this.addSingleRadio.TabStop = true;
            this.addSingleRadio.Text = "Create a single lap";
            this.addSingleRadio.UseVisualStyleBackColor = true;
            // 
            // createRepeatingRadio
            // 
            this.createRepeatingRadio.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.createRepeatingRadio.Location = new Point(15, 174);
            this.createRepeatingRadio.Name = "radioCreateRepeating";
            this.createRepeatingRadio.Size = new Size(382, 18);
            this.createRepeatingRadio.TabIndex = 13;
            this.createRepeatingRadio.Text = "Create repeating laps";
            this.createRepeatingRadio.UseVisualStyleBackColor = true;
            // 
            // timeRepeatingLabel
            // 
            this.timeRepeatingLabel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.timeRepeatingLabel.Location = new Point(46, 199);
            this.timeRepeatingLabel.Name = "labelTimeRepeating";
            this.timeRepeatingLabel.Size = new Size(112, 16);
            this.timeRepeatingLabel.TabIndex = 8;
            this.timeRepeatingLabel.Text = "Elapsed time:";
            // 
            // timeRepeatingTextBox
            // 
            this.timeRepeatingTextBox.AcceptsReturn = false;
            this.timeRepeatingTextBox.AcceptsTab = false;
            this.timeRepeatingTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.timeRepeatingTextBox.BackColor = Color.White;
            this.timeRepeatingTextBox.BorderColor = Color.FromArgb(((Int32)(((Byte)(123)))), ((Int32)(((Byte)(114)))), ((Int32)(((Byte)(108)))));
            this.timeRepeatingTextBox.ButtonImage = null;
            this.timeRepeatingTextBox.Location = new Point(161, 197);
            this.timeRepeatingTextBox.Multiline = false;
            this.timeRepeatingTextBox.Name = "txtTimeRepeating";
            this.timeRepeatingTextBox.ReadOnly = false;
            this.timeRepeatingTextBox.ReadOnlyColor = SystemColors.Control;
            this.timeRepeatingTextBox.ReadOnlyTextColor = SystemColors.ControlLight;
            this.timeRepeatingTextBox.RightToLeft = RightToLeft.No;
            this.timeRepeatingTextBox.Size = new Size(87, 19);
            this.timeRepeatingTextBox.TabIndex = 9;
            this.timeRepeatingTextBox.TextAlign = HorizontalAlignment.Right;
            // 
            // heartRateCalculatedLabel
            // 
            this.heartRateCalculatedLabel.Location = new Point(161, 106);
            this.heartRateCalculatedLabel.Name = "labelHeartRateCalculated";
            this.heartRateCalculatedLabel.Size = new Size(200, 16);
            this.heartRateCalculatedLabel.TabIndex = 15;
            this.heartRateCalculatedLabel.Text = "Calculated from data";
            this.heartRateCalculatedLabel.Visible = false;
            // 
            // elevChgCalculatedLabel
            // 
            this.elevChgCalculatedLabel.Location = new Point(161, 83);
            this.elevChgCalculatedLabel.Name = "labelElevChgCalculated";
            this.elevChgCalculatedLabel.Size = new Size(200, 16);
            this.elevChgCalculatedLabel.TabIndex = 14;
            this.elevChgCalculatedLabel.Text = "Calculated from data";
            this.elevChgCalculatedLabel.Visible = false;
            // 
            // distanceCalculatedLabel
            // 
            this.distanceCalculatedLabel.Location = new Point(161, 60);
            this.distanceCalculatedLabel.Name = "labelDistanceCalculated";
            this.distanceCalculatedLabel.Size = new Size(200, 16);
            this.distanceCalculatedLabel.TabIndex = 13;
            this.distanceCalculatedLabel.Text = "Calculated from data";
            this.distanceCalculatedLabel.Visible = false;
            // 
            // AddLap
            // 
            this.ClientSize = new Size(424, 274);
            this.Controls.Add(this.distanceCalculatedLabel);
            this.Controls.Add(this.heartRateCalculatedLabel);
            this.Controls.Add(this.elevChgCalculatedLabel);
            this.Controls.Add(this.createRepeatingRadio);
            this.Controls.Add(this.timeRepeatingLabel);
            this.Controls.Add(this.timeRepeatingTextBox);
            this.Controls.Add(this.addSingleRadio);
            this.Name = "AddLap";
            this.Text = "Add Lap";
            this.Controls.SetChildIndex(this.cancelButton, 0);
            this.Controls.SetChildIndex(this.okButton, 0);
            this.Controls.SetChildIndex(this.intervalTypeLabel, 0);
            this.Controls.SetChildIndex(this.intervalTypeTextBox, 0);
            this.Controls.SetChildIndex(this.notesLabel, 0);
            this.Controls.SetChildIndex(this.notesTextBox, 0);
            this.Controls.SetChildIndex(this.addSingleRadio, 0);
            this.Controls.SetChildIndex(this.timeRepeatingTextBox, 0);
            this.Controls.SetChildIndex(this.timeRepeatingLabel, 0);
            this.Controls.SetChildIndex(this.createRepeatingRadio, 0);
            this.Controls.SetChildIndex(this.elevChgCalculatedLabel, 0);
            this.Controls.SetChildIndex(this.heartRateCalculatedLabel, 0);
            this.Controls.SetChildIndex(this.distanceCalculatedLabel, 0);
            this.Controls.SetChildIndex(this.distanceTextBox, 0);
            this.Controls.SetChildIndex(this.distanceLabel, 0);
            this.Controls.SetChildIndex(this.timeSingleTextBox, 0);
            this.Controls.SetChildIndex(this.timeSingleLabel, 0);
            this.Controls.SetChildIndex(this.elevChgTextBox, 0);
            this.Controls.SetChildIndex(this.elevChgLabel, 0);
            this.Controls.SetChildIndex(this.avgHeartRateTextBox, 0);
            this.Controls.SetChildIndex(this.heartRateLabel, 0);
            this.ResumeLayout(false);
        }
    }
}
