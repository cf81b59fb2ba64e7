/*
 * Extends the lap-editing form with two exclusive ways to add laps: a single lap ending at a given
 * elapsed time, or repeating laps of a fixed length. Each radio button and its time box drive each
 * other. Typing in a box selects its radio. Selecting a radio carries text over when its own box
 * is empty, clears the other box and sets bRepeating, which Repeating exposes. Both boxes parse
 * into the shared endTime on validation, so Repeating decides whether endTime means a lap end or
 * an interval length.
 */
using System;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Algorithm;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
	//AddLap is an EditLapDetails, has everything it has, plus basically a pop-up form on top asking for how you would
	//like to add the new lap(s)
	internal class AddLap : EditLapDetails
	{
		#region Private Locals

		/// <summary>
		/// Starts false to match radioAddSingle being checked in the designer; only the two radio
		/// handlers change it.
		/// </summary>
		private bool bRepeating;
		private RadioButton radioAddSingle;
		private RadioButton radioCreateRepeating;
		private Label labelTimeRepeating;
		private DravoVanSoftware.Common.Visuals.TextBox txtTimeRepeating;
		private Label labelHeartRateCalculated;
		private Label labelElevChgCalculated;
		private Label labelDistanceCalculated;
		private System.ComponentModel.IContainer components = null;
		
#endregion

		public AddLap()
		{
			InitializeComponent();

			// Sometimes localization from CFS to resource fails.  
			radioAddSingle.Text = Properties.Resources.UI_Views_Activities_AddLap_radioAddSingle_Text;
			labelDistanceCalculated.Text = Properties.Resources.UI_Views_Activities_AddLap_CalculatedFromData;
			labelElevChgCalculated.Text = Properties.Resources.UI_Views_Activities_AddLap_CalculatedFromData;
			labelHeartRateCalculated.Text = Properties.Resources.UI_Views_Activities_AddLap_CalculatedFromData;
			labelTimeRepeating.Text = CommonResources.Text.LabelElapsedTime + ":";
			Text = Properties.Resources.UI_Views_Activities_AddLap_Title;

			// Handlers are attached after the resource texts are set, so those assignments fire
			// none of them.
			radioAddSingle.CheckedChanged += new EventHandler(radioAddSingle_CheckedChanged);
			txtTimeSingle.TextChanged += new EventHandler(txtTimeSingle_TextChanged);
			txtTimeSingle.Validated += new EventHandler(txtTimeSingle_Validated);

			radioCreateRepeating.CheckedChanged += new EventHandler(radioCreateRepeating_CheckedChanged);
			txtTimeRepeating.TextChanged += new EventHandler(txtTimeRepeating_TextChanged);
			txtTimeRepeating.Validated += new EventHandler(txtTimeRepeating_Validated);

			// With the repeating box still empty the interval parses to zero, so the count branch
			// is skipped and activity is not read here.
			RefreshRepeatingRadioText();
		}

		#region Properties

		public override bool Repeating
		{
			get
			{
				return bRepeating;
			}
		}

		#endregion

		#region Theme Handling

		public override void ThemeChanged(ITheme theme)
		{
			base.ThemeChanged(theme);

			//Make us look like a good temporary dialog, not like an EditLapToolDialog
			BackColor = theme.Control;
			radioAddSingle.ForeColor = theme.ControlText;

			labelDistanceCalculated.ForeColor = theme.ControlText;
			labelElevChgCalculated.ForeColor = theme.ControlText;
			labelHeartRateCalculated.ForeColor = theme.ControlText;
			labelTimeRepeating.ForeColor = theme.ControlText;
			txtTimeRepeating.ThemeChanged(theme);
			radioCreateRepeating.ForeColor = theme.ControlText;
		}

		#endregion

		#region Private Methods

		private void radioAddSingle_CheckedChanged(object sender, EventArgs e)
		{
			if (radioAddSingle.Checked)
			{
				// Clearing txtTimeRepeating below raises its TextChanged; with empty text that
				// handler does not reselect the repeating radio and only refreshes the radio
				// label.
				if ((txtTimeSingle.Text.Length == 0) && (txtTimeRepeating.Text.Length != 0))
				{
					txtTimeSingle.Text = txtTimeRepeating.Text;
				}
				//Clear the repeating time (Even if it had a value)
				txtTimeRepeating.Text = "";
				bRepeating = false;

				RefreshRepeatingRadioText();
				RefreshSingleEnabled();
			}
		}

		private void txtTimeSingle_TextChanged(object sender, EventArgs e)
		{
			// Selecting the radio here runs radioAddSingle_CheckedChanged, which clears the
			// repeating box.
			if ((txtTimeSingle.Text.Length > 0) && !radioAddSingle.Checked)
			{
				radioAddSingle.Checked = true;
			}
		}

		private void txtTimeSingle_Validated(object sender, EventArgs e)
		{
			try
			{
				// If parsing throws, endTime keeps its earlier value; either way the box is then
				// overwritten with TimeText.
				endTime = DravoVanSoftware.Common.Data.Measurement.Time.ParseTimeSpan(txtTimeSingle.Text, true);
			}
			catch
			{ }

			txtTimeSingle.Text = TimeText;
		}

		private void radioCreateRepeating_CheckedChanged(object sender, EventArgs e)
		{
			if (radioCreateRepeating.Checked)
			{
				if ((txtTimeRepeating.Text.Length == 0) && (txtTimeSingle.Text.Length != 0))
				{
					txtTimeRepeating.Text = txtTimeSingle.Text;
				}
				//Clear the single time (Even if it had a value)
				txtTimeSingle.Text = "";
				bRepeating = true;

				RefreshRepeatingRadioText();
				RefreshSingleEnabled();
			}
		}

		private void txtTimeRepeating_TextChanged(object sender, EventArgs e)
		{
			if ((txtTimeRepeating.Text.Length > 0) && !radioCreateRepeating.Checked)
			{
				radioCreateRepeating.Checked = true;
			}

			RefreshRepeatingRadioText(); 
		}

		private void txtTimeRepeating_Validated(object sender, EventArgs e)
		{
			try
			{
				// Writes the same endTime field as the single-lap box, here holding the interval
				// length.
				endTime = DravoVanSoftware.Common.Data.Measurement.Time.ParseTimeSpan(txtTimeRepeating.Text, true);
			}
			catch
			{
			}

			txtTimeRepeating.Text = TimeText;
		}

		/// <summary>
		/// Converts the elapsed endTime to a clock time from the first recorded lap's start plus
		/// NonMovingTimes. The value is rejected with a message if it equals an existing lap end.
		/// If endTime falls strictly inside a lap's elapsed range, the result is left to
		/// CheckDistanceIsValid with that lap's distance bounds. With no recorded laps, anything
		/// passes.
		/// </summary>
		protected override bool CheckValidLapValues()
		{
			ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);

			if (info.RecordedLapDetailInfo.Count > 0)
			{
				DateTime activityStartTime = info.RecordedLapDetailInfo[0].StartTime;
				DateTime newEndTime = DateTimeRangeSeries.AddTimeAndPauses(activityStartTime, endTime, info.NonMovingTimes);
				foreach (LapDetailInfo existingLap in info.RecordedLapDetailInfo)
				{
					// This exact-match test uses the clock time; the overlap test below uses
					// elapsed times.
					if (existingLap.EndTime == newEndTime)
					{
						MessageDialog.Show(Properties.Resources.UI_Views_Activities_AddLap_Error_AlreadyExists, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}
					else if (existingLap.StartElapsed < endTime && existingLap.EndElapsed > endTime
						&& !CheckDistanceIsValid(existingLap.StartDistanceMeters, existingLap.EndDistanceMeters))
					{
						return false;
					}
				}
			}
			return true;
		}

		protected override void RefreshCalculatedData()
		{
			// Each value the base marks as calculated shows a label in place of its text box.
			txtDistance.Visible = !IsDistanceCalculated;
			labelDistanceCalculated.Visible = IsDistanceCalculated;
			txtElevChg.Visible = !IsElevationCalculated;
			labelElevChgCalculated.Visible = IsElevationCalculated;
			txtAvgHeartRate.Visible = !IsHeartRateCalculated;
			labelHeartRateCalculated.Visible = IsHeartRateCalculated;
		}

		private void RefreshRepeatingRadioText()
		{
			TimeSpan intervalLength = TimeSpan.Zero;
			try
			{
				// Unparseable or empty text leaves intervalLength at zero, so no count is shown.
				intervalLength = DravoVanSoftware.Common.Data.Measurement.Time.ParseTimeSpan(txtTimeRepeating.Text, true);
			}
			catch
			{ }
			string strIntervalCount = "";
			if (intervalLength.TotalSeconds > 0)
			{
				ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
		
				// Example: a 3600 s activity with a 600 s interval gives 6; with 420 s,
				// floor(8.57) gives 8; an interval longer than the activity gives 0, leaving the
				// string empty.
				int intervalCount = (int)Math.Floor(info.Time.TotalSeconds / intervalLength.TotalSeconds);
				if (intervalCount > 0)
				{
					strIntervalCount = intervalCount.ToString() + " ";
				}
			}
			// The resource format receives either the count plus a space or an empty string.
			radioCreateRepeating.Text = string.Format(Properties.Resources.UI_Views_Activities_AddLap_radioCreateRepeating_Text, strIntervalCount);
		}


		/// <summary>
		/// In repeating mode every per-lap value field and its label are disabled, while the time
		/// boxes and radios stay usable.
		/// </summary>
		private void RefreshSingleEnabled()
		{
			labelDistance.Enabled = !bRepeating;
			txtDistance.Enabled = !bRepeating;
			labelDistanceCalculated.Enabled = !bRepeating;
			labelElevChg.Enabled = !bRepeating;
			txtElevChg.Enabled = !bRepeating;
			labelElevChgCalculated.Enabled = !bRepeating;
			labelHeartRate.Enabled = !bRepeating;
			txtAvgHeartRate.Enabled = !bRepeating;
			labelHeartRateCalculated.Enabled = !bRepeating;
			labelIntervalType.Enabled = !bRepeating;
			txtIntervalType.Enabled = !bRepeating;
			labelNotes.Enabled = !bRepeating;
			txtNotes.Enabled = !bRepeating;
		}



		#endregion

		#region Designer Generated Methods

		protected override void Dispose(bool disposing)
		{
			// Designer components are released only on explicit disposal, before the base form
			// cleans up its own.
			if( disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.</summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddLap));
            this.radioAddSingle = new System.Windows.Forms.RadioButton();
            this.radioCreateRepeating = new System.Windows.Forms.RadioButton();
            this.labelTimeRepeating = new System.Windows.Forms.Label();
            this.txtTimeRepeating = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelHeartRateCalculated = new System.Windows.Forms.Label();
            this.labelElevChgCalculated = new System.Windows.Forms.Label();
            this.labelDistanceCalculated = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelDistance
            //
            this.labelDistance.TabIndex = 2;
            // 
            // txtDistance
            //
            this.txtDistance.TabIndex = 3;
            // 
            // txtTimeSingle
            // 
            this.txtTimeSingle.Enabled = true;
            this.txtTimeSingle.TabIndex = 1;
            //
            // labelTimeSingle
            // 
            this.labelTimeSingle.TabIndex = 0;
            // 
            // labelElevChg
            //
            this.labelElevChg.TabIndex = 4;
            //
            // txtElevChg
            //
            this.txtElevChg.TabIndex = 5;
            // 
            // labelHeartRate
            //
            this.labelHeartRate.TabIndex = 6;
            // 
            // txtAvgHeartRate
            //
            this.txtAvgHeartRate.TabIndex = 7;
            // 
            // btnOk
            //
            this.btnOk.Location = new System.Drawing.Point(256, 246);
            //
            // btnCancel
            //
            this.btnCancel.Location = new System.Drawing.Point(337, 246);
            // 
            // radioAddSingle
            // 
            this.radioAddSingle.Checked = true;
            this.radioAddSingle.Location = new System.Drawing.Point(15, 12);
            this.radioAddSingle.Name = "radioAddSingle";
            this.radioAddSingle.Size = new System.Drawing.Size(382, 18);
            this.radioAddSingle.TabIndex = 12;
            this.radioAddSingle.TabStop = true;
            this.radioAddSingle.Text = "Create a single lap";
            this.radioAddSingle.UseVisualStyleBackColor = true;
            // 
            // radioCreateRepeating
            // 
            this.radioCreateRepeating.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.radioCreateRepeating.Location = new System.Drawing.Point(15, 174);
            this.radioCreateRepeating.Name = "radioCreateRepeating";
            this.radioCreateRepeating.Size = new System.Drawing.Size(382, 18);
            this.radioCreateRepeating.TabIndex = 13;
            this.radioCreateRepeating.Text = "Create repeating laps";
            this.radioCreateRepeating.UseVisualStyleBackColor = true;
            // 
            // labelTimeRepeating
            // 
            this.labelTimeRepeating.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelTimeRepeating.Location = new System.Drawing.Point(46, 199);
            this.labelTimeRepeating.Name = "labelTimeRepeating";
            this.labelTimeRepeating.Size = new System.Drawing.Size(112, 16);
            this.labelTimeRepeating.TabIndex = 8;
            this.labelTimeRepeating.Text = "Elapsed time:";
            // 
            // txtTimeRepeating
            // 
            this.txtTimeRepeating.AcceptsReturn = false;
            this.txtTimeRepeating.AcceptsTab = false;
            this.txtTimeRepeating.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtTimeRepeating.BackColor = System.Drawing.Color.White;
            this.txtTimeRepeating.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtTimeRepeating.ButtonImage = null;
            this.txtTimeRepeating.Location = new System.Drawing.Point(161, 197);
            this.txtTimeRepeating.Multiline = false;
            this.txtTimeRepeating.Name = "txtTimeRepeating";
            this.txtTimeRepeating.ReadOnly = false;
            this.txtTimeRepeating.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtTimeRepeating.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtTimeRepeating.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtTimeRepeating.Size = new System.Drawing.Size(87, 19);
            this.txtTimeRepeating.TabIndex = 9;
            this.txtTimeRepeating.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelHeartRateCalculated
            // 
            this.labelHeartRateCalculated.Location = new System.Drawing.Point(161, 106);
            this.labelHeartRateCalculated.Name = "labelHeartRateCalculated";
            this.labelHeartRateCalculated.Size = new System.Drawing.Size(200, 16);
            this.labelHeartRateCalculated.TabIndex = 15;
            this.labelHeartRateCalculated.Text = "Calculated from data";
            this.labelHeartRateCalculated.Visible = false;
            // 
            // labelElevChgCalculated
            // 
            this.labelElevChgCalculated.Location = new System.Drawing.Point(161, 83);
            this.labelElevChgCalculated.Name = "labelElevChgCalculated";
            this.labelElevChgCalculated.Size = new System.Drawing.Size(200, 16);
            this.labelElevChgCalculated.TabIndex = 14;
            this.labelElevChgCalculated.Text = "Calculated from data";
            this.labelElevChgCalculated.Visible = false;
            // 
            // labelDistanceCalculated
            // 
            this.labelDistanceCalculated.Location = new System.Drawing.Point(161, 60);
            this.labelDistanceCalculated.Name = "labelDistanceCalculated";
            this.labelDistanceCalculated.Size = new System.Drawing.Size(200, 16);
            this.labelDistanceCalculated.TabIndex = 13;
            this.labelDistanceCalculated.Text = "Calculated from data";
            this.labelDistanceCalculated.Visible = false;
            // 
            // AddLap
            // 
            this.ClientSize = new System.Drawing.Size(424, 274);
            this.Controls.Add(this.labelDistanceCalculated);
            this.Controls.Add(this.labelHeartRateCalculated);
            this.Controls.Add(this.labelElevChgCalculated);
            this.Controls.Add(this.radioCreateRepeating);
            this.Controls.Add(this.labelTimeRepeating);
            this.Controls.Add(this.txtTimeRepeating);
            this.Controls.Add(this.radioAddSingle);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AddLap";
            this.Text = "Add Lap";
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnOk, 0);
            this.Controls.SetChildIndex(this.labelIntervalType, 0);
            this.Controls.SetChildIndex(this.txtIntervalType, 0);
            this.Controls.SetChildIndex(this.labelNotes, 0);
            this.Controls.SetChildIndex(this.txtNotes, 0);
            this.Controls.SetChildIndex(this.radioAddSingle, 0);
            this.Controls.SetChildIndex(this.txtTimeRepeating, 0);
            this.Controls.SetChildIndex(this.labelTimeRepeating, 0);
            this.Controls.SetChildIndex(this.radioCreateRepeating, 0);
            this.Controls.SetChildIndex(this.labelElevChgCalculated, 0);
            this.Controls.SetChildIndex(this.labelHeartRateCalculated, 0);
            this.Controls.SetChildIndex(this.labelDistanceCalculated, 0);
            this.Controls.SetChildIndex(this.txtDistance, 0);
            this.Controls.SetChildIndex(this.labelDistance, 0);
            this.Controls.SetChildIndex(this.txtTimeSingle, 0);
            this.Controls.SetChildIndex(this.labelTimeSingle, 0);
            this.Controls.SetChildIndex(this.txtElevChg, 0);
            this.Controls.SetChildIndex(this.labelElevChg, 0);
            this.Controls.SetChildIndex(this.txtAvgHeartRate, 0);
            this.Controls.SetChildIndex(this.labelHeartRate, 0);
            this.ResumeLayout(false);

		}
		#endregion

		#endregion
	}
}
