/*
 * A modal dialog for editing one lap of an activity: its end time, end distance, elevation change,
 * average heart rate, rest or active type, and notes. Set Activity before EndDistanceMeters or a
 * non-zero ElevationChangeMeters, because those setters read the activity's category units. Each
 * text box parses its text on Validated into a backing field in meters or as a TimeSpan, ignores
 * parse failures, and then rewrites itself from that field, so the fields hold the values and the
 * boxes only display them. OK runs ProcessOkButton, which checks the values against the activity
 * totals and the neighbouring laps and keeps the dialog open on failure.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Plugin.Activities;
namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
	/// <summary>
	/// Dialog to edit details of an split/lap.
	/// Only displays the basic information.
	/// </summary>
	internal class EditLapDetails : Form
	{
		private System.ComponentModel.IContainer components;
		private ToolTip toolTip;
		protected Label labelDistance;
		protected DravoVanSoftware.Common.Visuals.TextBox txtDistance;
		protected DravoVanSoftware.Common.Visuals.TextBox txtTimeSingle;
		protected Label labelTimeSingle;
		protected Label labelElevChg;
		protected DravoVanSoftware.Common.Visuals.TextBox txtElevChg;
		protected Label labelHeartRate;
		protected DravoVanSoftware.Common.Visuals.TextBox txtAvgHeartRate;
		protected Label labelIntervalType;
		protected DravoVanSoftware.Common.Visuals.TextBox txtIntervalType;
		protected DravoVanSoftware.Common.Visuals.TextBox txtNotes;
		protected Label labelNotes;
		protected DravoVanSoftware.Common.Visuals.Button btnOk;
		protected DravoVanSoftware.Common.Visuals.Button btnCancel;
		/// <summary>
		/// Zero-based index of the lap being edited among the activity's recorded laps;
		/// CheckValidLapValues matches it against its loop counter, and the parameterless
		/// constructor leaves it at 0.
		/// </summary>
		protected int splitNumber;
		protected ITheme theme;
		protected IActivity activity;
		/// <summary>
		/// TimeSpan.Zero means no time entered, which ProcessOkButton rejects.
		/// </summary>
		protected TimeSpan endTime = TimeSpan.Zero;
		/// <summary>
		/// Always held in meters whatever the display units; 0 means no distance entered, and the
		/// distance checks are then skipped.
		/// </summary>
		protected float enteredMeters;
		/// <summary>
		/// Passed by ref to Length.ParseDistanceMeters, so after a parse it holds whatever that
		/// call leaves in it, and DistanceText and the error messages format with it.
		/// </summary>
		protected Length.Units enteredUnits = Length.Units.Kilometer;
		protected float enteredElevationChangeMeters;
		protected float enteredAverageHeartRate;
		protected bool restInterval;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(EditLapDetails));
			this.btnOk = new DravoVanSoftware.Common.Visuals.Button();
			this.btnCancel = new DravoVanSoftware.Common.Visuals.Button();
			this.labelDistance = new System.Windows.Forms.Label();
			this.txtDistance = new DravoVanSoftware.Common.Visuals.TextBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.txtTimeSingle = new DravoVanSoftware.Common.Visuals.TextBox();
			this.labelTimeSingle = new System.Windows.Forms.Label();
			this.labelElevChg = new System.Windows.Forms.Label();
			this.txtElevChg = new DravoVanSoftware.Common.Visuals.TextBox();
			this.labelHeartRate = new System.Windows.Forms.Label();
			this.txtAvgHeartRate = new DravoVanSoftware.Common.Visuals.TextBox();
			this.labelIntervalType = new System.Windows.Forms.Label();
			this.txtIntervalType = new DravoVanSoftware.Common.Visuals.TextBox();
			this.txtNotes = new DravoVanSoftware.Common.Visuals.TextBox();
			this.labelNotes = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.BackColor = System.Drawing.Color.Transparent;
			this.btnOk.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.btnOk.CenterImage = null;
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.HyperlinkStyle = false;
			this.btnOk.ImageMargin = 2;
			this.btnOk.LeftImage = null;
			this.btnOk.Location = new System.Drawing.Point(256, 210);
			this.btnOk.Name = "btnOk";
			this.btnOk.PushStyle = true;
			this.btnOk.RightImage = null;
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 14;
			this.btnOk.Text = "Ok";
			this.btnOk.TextAlign = System.Drawing.StringAlignment.Center;
			this.btnOk.TextLeftMargin = 2;
			this.btnOk.TextRightMargin = 2;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.BackColor = System.Drawing.Color.Transparent;
			this.btnCancel.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.btnCancel.CenterImage = null;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.HyperlinkStyle = false;
			this.btnCancel.ImageMargin = 2;
			this.btnCancel.LeftImage = null;
			this.btnCancel.Location = new System.Drawing.Point(337, 210);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.PushStyle = true;
			this.btnCancel.RightImage = null;
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 15;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.TextAlign = System.Drawing.StringAlignment.Center;
			this.btnCancel.TextLeftMargin = 2;
			this.btnCancel.TextRightMargin = 2;
			// 
			// labelDistance
			// 
			this.labelDistance.Location = new System.Drawing.Point(46, 60);
			this.labelDistance.Name = "labelDistance";
			this.labelDistance.Size = new System.Drawing.Size(112, 16);
			this.labelDistance.TabIndex = 0;
			this.labelDistance.Text = "Distance:";
			// 
			// txtDistance
			// 
			this.txtDistance.AcceptsReturn = false;
			this.txtDistance.AcceptsTab = false;
			this.txtDistance.BackColor = System.Drawing.Color.White;
			this.txtDistance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.txtDistance.ButtonImage = null;
			this.txtDistance.Location = new System.Drawing.Point(161, 58);
			this.txtDistance.Multiline = false;
			this.txtDistance.Name = "txtDistance";
			this.txtDistance.ReadOnly = false;
			this.txtDistance.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtDistance.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtDistance.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.txtDistance.Size = new System.Drawing.Size(87, 19);
			this.txtDistance.TabIndex = 1;
			this.txtDistance.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// txtTimeSingle
			// 
			this.txtTimeSingle.AcceptsReturn = false;
			this.txtTimeSingle.AcceptsTab = false;
			this.txtTimeSingle.BackColor = System.Drawing.Color.White;
			this.txtTimeSingle.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.txtTimeSingle.ButtonImage = null;
			this.txtTimeSingle.Enabled = false;
			this.txtTimeSingle.Location = new System.Drawing.Point(161, 35);
			this.txtTimeSingle.Multiline = false;
			this.txtTimeSingle.Name = "txtTimeSingle";
			this.txtTimeSingle.ReadOnly = false;
			this.txtTimeSingle.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtTimeSingle.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtTimeSingle.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.txtTimeSingle.Size = new System.Drawing.Size(87, 19);
			this.txtTimeSingle.TabIndex = 13;
			this.txtTimeSingle.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// labelTimeSingle
			// 
			this.labelTimeSingle.Location = new System.Drawing.Point(46, 37);
			this.labelTimeSingle.Name = "labelTimeSingle";
			this.labelTimeSingle.Size = new System.Drawing.Size(112, 16);
			this.labelTimeSingle.TabIndex = 12;
			this.labelTimeSingle.Text = "Elapsed time:";
			// 
			// labelElevChg
			// 
			this.labelElevChg.Location = new System.Drawing.Point(46, 83);
			this.labelElevChg.Name = "labelElevChg";
			this.labelElevChg.Size = new System.Drawing.Size(112, 16);
			this.labelElevChg.TabIndex = 2;
			this.labelElevChg.Text = "Elev. chg.:";
			// 
			// txtElevChg
			// 
			this.txtElevChg.AcceptsReturn = false;
			this.txtElevChg.AcceptsTab = false;
			this.txtElevChg.BackColor = System.Drawing.Color.White;
			this.txtElevChg.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.txtElevChg.ButtonImage = null;
			this.txtElevChg.Location = new System.Drawing.Point(161, 81);
			this.txtElevChg.Multiline = false;
			this.txtElevChg.Name = "txtElevChg";
			this.txtElevChg.ReadOnly = false;
			this.txtElevChg.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtElevChg.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtElevChg.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.txtElevChg.Size = new System.Drawing.Size(87, 19);
			this.txtElevChg.TabIndex = 3;
			this.txtElevChg.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// labelHeartRate
			// 
			this.labelHeartRate.Location = new System.Drawing.Point(46, 106);
			this.labelHeartRate.Name = "labelHeartRate";
			this.labelHeartRate.Size = new System.Drawing.Size(112, 16);
			this.labelHeartRate.TabIndex = 4;
			this.labelHeartRate.Text = "Avg HR:";
			// 
			// txtAvgHeartRate
			// 
			this.txtAvgHeartRate.AcceptsReturn = false;
			this.txtAvgHeartRate.AcceptsTab = false;
			this.txtAvgHeartRate.BackColor = System.Drawing.Color.White;
			this.txtAvgHeartRate.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.txtAvgHeartRate.ButtonImage = null;
			this.txtAvgHeartRate.Location = new System.Drawing.Point(161, 104);
			this.txtAvgHeartRate.Multiline = false;
			this.txtAvgHeartRate.Name = "txtAvgHeartRate";
			this.txtAvgHeartRate.ReadOnly = false;
			this.txtAvgHeartRate.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtAvgHeartRate.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtAvgHeartRate.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.txtAvgHeartRate.Size = new System.Drawing.Size(87, 19);
			this.txtAvgHeartRate.TabIndex = 5;
			this.txtAvgHeartRate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// labelIntervalType
			// 
			this.labelIntervalType.Location = new System.Drawing.Point(46, 129);
			this.labelIntervalType.Name = "labelIntervalType";
			this.labelIntervalType.Size = new System.Drawing.Size(112, 16);
			this.labelIntervalType.TabIndex = 6;
			this.labelIntervalType.Text = "Type:";
			// 
			// txtIntervalType
			// 
			this.txtIntervalType.AcceptsReturn = false;
			this.txtIntervalType.AcceptsTab = false;
			this.txtIntervalType.BackColor = System.Drawing.Color.White;
			this.txtIntervalType.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.txtIntervalType.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
			this.txtIntervalType.Location = new System.Drawing.Point(161, 127);
			this.txtIntervalType.Multiline = false;
			this.txtIntervalType.Name = "txtIntervalType";
			this.txtIntervalType.ReadOnly = true;
			this.txtIntervalType.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtIntervalType.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtIntervalType.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.txtIntervalType.Size = new System.Drawing.Size(87, 19);
			this.txtIntervalType.TabIndex = 7;
			this.txtIntervalType.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// txtNotes
			// 
			this.txtNotes.AcceptsReturn = false;
			this.txtNotes.AcceptsTab = false;
			this.txtNotes.BackColor = System.Drawing.Color.White;
			this.txtNotes.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.txtNotes.ButtonImage = null;
			this.txtNotes.Location = new System.Drawing.Point(161, 150);
			this.txtNotes.Multiline = false;
			this.txtNotes.Name = "txtNotes";
			this.txtNotes.ReadOnly = false;
			this.txtNotes.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtNotes.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtNotes.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.txtNotes.Size = new System.Drawing.Size(251, 19);
			this.txtNotes.TabIndex = 9;
			this.txtNotes.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// labelNotes
			// 
			this.labelNotes.Location = new System.Drawing.Point(46, 152);
			this.labelNotes.Name = "labelNotes";
			this.labelNotes.Size = new System.Drawing.Size(112, 16);
			this.labelNotes.TabIndex = 8;
			this.labelNotes.Text = "Notes:";
			// 
			// EditLapDetails
			// 
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(424, 238);
			this.Controls.Add(this.txtNotes);
			this.Controls.Add(this.labelNotes);
			this.Controls.Add(this.txtIntervalType);
			this.Controls.Add(this.labelIntervalType);
			this.Controls.Add(this.labelHeartRate);
			this.Controls.Add(this.txtAvgHeartRate);
			this.Controls.Add(this.labelElevChg);
			this.Controls.Add(this.txtElevChg);
			this.Controls.Add(this.labelTimeSingle);
			this.Controls.Add(this.txtTimeSingle);
			this.Controls.Add(this.labelDistance);
			this.Controls.Add(this.txtDistance);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditLapDetails";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Edit Lap Details";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Used when editing an existing lap, so CheckValidLapValues can find the lap's neighbours.
		/// </summary>
		public EditLapDetails(int splitNumber)
			: this()
		{
			this.splitNumber = splitNumber;
		}
		public EditLapDetails()
		{
			InitializeComponent();

			labelTimeSingle.Text = CommonResources.Text.LabelElapsedTime + ":";
			labelDistance.Text = CommonResources.Text.LabelDistance + ":";
			labelElevChg.Text = CommonResources.Text.LabelElevationChange + ":";
			labelHeartRate.Text = CommonResources.Text.LabelAvgHR + ":";
			labelIntervalType.Text = CommonResources.Text.LabelType + ":";
			labelNotes.Text = CommonResources.Text.LabelNotes + ":";
			btnOk.Text = CommonResources.Text.ActionOk;
			btnCancel.Text = CommonResources.Text.ActionCancel;
			Text = Properties.Resources.UI_Views_Activities_EditLapDetails_Title;

			// Populate initial value. This can be changed when selection changes.
			txtIntervalType.Text = (new IntervalType(restInterval)).ToString();

			txtTimeSingle.Validated += new EventHandler(txtTimeSingle_Validated);
			txtDistance.Validated += new EventHandler(txtDistance_Validated);
			txtElevChg.Validated += new EventHandler(txtElevChg_Validated);
			// On focus the box shows a plain number for editing; Validated formats it again for
			// display.
			txtAvgHeartRate.GotFocus += new EventHandler(txtAvgHeartRate_GotFocus);
			txtAvgHeartRate.Validated += new EventHandler(txtAvgHeartRate_Validated);

			txtIntervalType.ButtonClick += new EventHandler(txtIntervalType_ButtonClick);

			btnOk.Click += new EventHandler(btnOk_Click);
			btnCancel.Click += new EventHandler(btnCancel_Click);
		}

		/// <summary>
		/// Activity associated with the lap we're editing.
		/// </summary>
		public IActivity Activity
		{
			get
			{
				return activity;
			}
			set
			{
				// Setting the activity also resets the distance units to the category default and
				// disables the boxes whose values come from recorded tracks.
				activity = value;
				enteredUnits = activity.Category.DistanceUnits;
				RefreshCalculatedData();
			}
		}

		/// <summary>
		/// End time of the lap
		/// </summary>
		public TimeSpan EndTime
		{
			get
			{
				return endTime;
			}
			set
			{
				endTime = value;
				txtTimeSingle.Text = TimeText;
			}
		}

		/// <summary>
		/// End distance of the lap
		/// </summary>
		public float EndDistanceMeters
		{
			get
			{
				return enteredMeters;
			}
			set
			{
				// NaN becomes 0, which displays as an empty box and skips the distance checks.
				if (float.IsNaN(value))
				{
					value = 0;
				}

				enteredMeters = value;
				enteredUnits = activity.Category.DistanceUnits;
				txtDistance.Text = DistanceText;
			}
		}

		/// <summary>
		/// Elevation change of the Lap
		/// </summary>
		public float ElevationChangeMeters
		{
			get
			{
				return enteredElevationChangeMeters;
			}
			set
			{
				// NaN is stored as 0, which ElevationChangeText shows as an empty box.
				if (float.IsNaN(value))
				{
					value = 0;
				}

				enteredElevationChangeMeters = value;
				txtElevChg.Text = ElevationChangeText;
			}
		}

		/// <summary>
		/// Average Heart Rate
		/// </summary>
		public float AverageHeartRate
		{
			get
			{
				return enteredAverageHeartRate;
			}
			set
			{
				if (float.IsNaN(value))
				{
					value = 0;
				}

				enteredAverageHeartRate = value;
				txtAvgHeartRate.Text = HeartRateText;
			}
		}

		/// <summary>
		/// Whether the lap is a rest
		/// </summary>
		public bool Rest
		{
			get
			{
				return restInterval;
			}
			set
			{
				restInterval = value;
				txtIntervalType.Text = (new IntervalType(restInterval)).ToString();
			}
		}

		/// <summary>
		/// Notes of the Lap
		/// </summary>
		public string Notes
		{
			get
			{
				// Notes are trimmed when read and when written; setting null throws when Trim is
				// called on it.
				return txtNotes.Text.Trim();
			}
			set
			{
				txtNotes.Text = value.Trim();
			}
		}

		/// <summary>
		/// When true, ProcessOkButton skips the distance checks; here it is always false.
		/// </summary>
		public virtual bool Repeating { get { return false; } }

		public bool IsDistanceCalculated
		{
			get
			{
				// Disable it all the time:
				return false;
			}
		}

		public bool IsElevationCalculated
		{
			get
			{
				// The elevation box is locked when the activity uses a recorded GPS route, or
				// whenever it has an elevation track, even if UseEnteredData is set.
				return (!activity.UseEnteredData && activity.GPSRoute != null && activity.GPSRoute.Count > 0) ||
					(activity.ElevationMetersTrack != null && activity.ElevationMetersTrack.Count > 0);
			}
		}

		public bool IsHeartRateCalculated
		{
			get
			{
				// Heart rate counts as calculated only when the activity does not use entered data
				// and its heart rate track has points.
				return (!activity.UseEnteredData && (activity.HeartRatePerMinuteTrack != null &&
					activity.HeartRatePerMinuteTrack.Count > 0));
			}
		}

		public virtual void ThemeChanged(ITheme theme)
		{
			// The stored theme is also used by OnPaint and by the interval type popup.
			this.theme = theme;
			BackColor = theme.Control;

			labelTimeSingle.ForeColor = theme.ControlText;
			txtTimeSingle.ThemeChanged(theme);
			labelDistance.ForeColor = theme.ControlText;
			txtDistance.ThemeChanged(theme);
			labelElevChg.ForeColor = theme.ControlText;
			txtElevChg.ThemeChanged(theme);
			labelHeartRate.ForeColor = theme.ControlText;
			txtAvgHeartRate.ThemeChanged(theme);
			labelIntervalType.ForeColor = theme.ControlText;
			txtIntervalType.ThemeChanged(theme);
			labelNotes.ForeColor = theme.ControlText;
			txtNotes.ThemeChanged(theme);
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint(e);

			MessageDialog.DrawButtonRowBackground(e.Graphics, ClientRectangle, theme);
		}

		private void txtTimeSingle_Validated(object sender, EventArgs e)
		{
			try
			{
				// A parse failure leaves endTime unchanged, and the next line then puts the
				// previous value back in the box.
				endTime = Time.ParseTimeSpan(txtTimeSingle.Text, true);
			}
			catch { }

			txtTimeSingle.Text = TimeText;
		}

		private void txtDistance_Validated(object sender, EventArgs e)
		{
			try
			{
				// The units are reset before each parse so that units from an earlier parse do not
				// carry over. A negative result is clamped to 0, which then shows as an empty box.
				enteredUnits = activity.Category.DistanceUnits;
				enteredMeters = (float)Math.Max(0, Length.ParseDistanceMeters(txtDistance.Text, ref enteredUnits));
			}
			catch { }

			txtDistance.Text = DistanceText;
		}

		private void txtElevChg_Validated(object sender, EventArgs e)
		{
			try
			{
				// A local copy of the units is used so the elevation parse never changes
				// enteredUnits. Negative values are kept because the change can be a loss.
				Length.Units units = activity.Category.ElevationUnits;
				enteredElevationChangeMeters = (float)Length.ParseDistanceMeters(txtElevChg.Text, ref units);
			}
			catch { }

			txtElevChg.Text = ElevationChangeText;
		}

		private void txtAvgHeartRate_GotFocus(object sender, EventArgs e)
		{
			// This runs only when the box is editable and an athlete exists. PercentTypes.None
			// gives the raw beats-per-minute value.
			if (!txtAvgHeartRate.ReadOnly && txtAvgHeartRate.Enabled && LogbookAthlete != null)
			{
				// Show unformatted, simple number
				txtAvgHeartRate.Text = HeartRatePercent.ToHeartRateText(enteredAverageHeartRate, LogbookAthlete,
					HeartRatePercent.PercentTypes.None, false, true);
			}
		}

		private void txtAvgHeartRate_Validated(object sender, EventArgs e)
		{
			try
			{
				// Empty text clears the value to 0. Single.Parse uses the current culture; text
				// that fails to parse keeps the old value, and negative values are clamped to 0.
				if (txtAvgHeartRate.Text.Trim().Length == 0)
					enteredAverageHeartRate = 0;
				else
					enteredAverageHeartRate = Math.Max(0, Single.Parse(txtAvgHeartRate.Text));
			}
			catch { }

			txtAvgHeartRate.Text = HeartRateText;
		}

		private void txtIntervalType_ButtonClick(object sender, EventArgs e)
		{
			// Index 0 is active and index 1 is rest. The popup callback sets Rest, which also
			// updates the box text.
			IList<IntervalType> list = new List<IntervalType>(new IntervalType[] { new IntervalType(false), new IntervalType(true) });
			IntervalType selected = Rest ? list[1] : list[0];
			ControlUtils.OpenListPopup<IntervalType>(theme, list, txtIntervalType, selected, delegate(IntervalType selectedType)
			{
				Rest = selectedType.RestInterval;
			});
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			// If a check fails, the error has already been shown and the dialog stays open.
			if (ProcessOkButton())
			{
				DialogResult = btnOk.DialogResult;
				Close();
			}
		}


		private void btnCancel_Click(object sender, EventArgs e)
		{
			DialogResult = btnCancel.DialogResult;
			Close();
		}

		protected virtual void RefreshCalculatedData()
		{
			txtDistance.Enabled = !IsDistanceCalculated;
			txtElevChg.Enabled = !IsElevationCalculated;
			txtAvgHeartRate.Enabled = !IsHeartRateCalculated;
		}

		protected virtual bool ProcessOkButton()
		{
			//Validate all the input data to make sure it is correct.
			if (endTime == TimeSpan.Zero)
			{
				MessageDialog.Show(Properties.Resources.UI_Views_Activities_AddLap_Error_TimeEmpty,
					Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
			// Only whole seconds are compared. An end time of 3600.7 s against an activity of
			// 3600.2 s floors to 3600 on both sides and passes.
			if (Math.Floor(endTime.TotalSeconds) > Math.Floor(info.Time.TotalSeconds))
			{
				MessageDialog.Show(Properties.Resources.UI_Views_Activities_AddLap_Error_TimeTooLong,
					Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			if (!Repeating)
			{
				// Whole meters are compared, and a distance of 0 skips this check.
				if (enteredMeters != 0 && Math.Floor(enteredMeters) > Math.Floor(info.DistanceMeters))
				{
					MessageDialog.Show(Properties.Resources.UI_Views_Activities_AddLap_Error_DistanceTooLong,
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				// Check the other values
				if (!CheckValidLapValues())
					return false;
			}

			return true;
		}


		protected virtual bool CheckValidLapValues()
		{
			// Distance validation needs to make sure the given distance is inside the bounds defined
			// by adjacent laps:
			ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
			// With no recorded laps there are no bounds to check.
			if (info.RecordedLapDetailInfo.Count > 0)
			{
				int i = 0;
				foreach (LapDetailInfo lapInfo in info.RecordedLapDetailInfo)
				{
					if (splitNumber == i)
					{
						// The allowed range runs from this lap's start to the next lap's end, or
						// to the activity total for the last lap. For example, with this lap
						// starting at 1000 m and the next ending at 3000 m, any value from 1000 to
						// 3000 passes. If splitNumber matches no lap, nothing is checked.
						float min = lapInfo.StartDistanceMeters;
						float max = (float)info.DistanceMeters;
						if (i + 1 < info.RecordedLapDetailInfo.Count)
							max = info.RecordedLapDetailInfo[i + 1].EndDistanceMeters;
						if (!CheckDistanceIsValid(min, max))
							return false;
					}
					i++;
				}
			}

			return true;
		}

		protected bool CheckDistanceIsValid(float fromMeters, float toMeters)
		{
			// The check is skipped when no distance was entered or the distance is calculated. The
			// bounds in the message are converted to the entered units with their default
			// precision.
			if (enteredMeters != 0 && !IsDistanceCalculated)
			{
				if (enteredMeters < fromMeters || enteredMeters > toMeters)
				{
					string from = Length.ToString(Length.Convert(fromMeters, Length.Units.Meter, enteredUnits), enteredUnits, "N" + Length.DefaultDecimalPrecision(enteredUnits).ToString());
					string to = Length.ToString(Length.Convert(toMeters, Length.Units.Meter, enteredUnits), enteredUnits, "N" + Length.DefaultDecimalPrecision(enteredUnits).ToString());
					string message = string.Format(Properties.Resources.UI_Views_Activities_AddLap_Error_InvalidDistance, from, to);
					MessageDialog.Show(
						message,
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}

			return true;
		}

		protected string TimeText
		{
			get
			{
				// Zero or negative time shows as an empty box.
				if (endTime.TotalSeconds <= 0)
					return "";

				return Time.ToString(endTime);
			}
		}

		protected string DistanceText
		{
			get
			{
				// Zero or negative distance shows as an empty box.
				if (enteredMeters <= 0)
					return "";

				// To edit, show decimal precision, but in editable format
				return Length.ToString(Length.Convert(enteredMeters, Length.Units.Meter, enteredUnits), enteredUnits, "N" + Length.DefaultDecimalPrecision(enteredUnits).ToString() + "u");
			}
		}

		protected string ElevationChangeText
		{
			get
			{
				// A change of 0 shows as an empty box. A positive change gets an explicit "+" so
				// gains and losses can be told apart.
				if (enteredElevationChangeMeters == 0)
					return "";

				// Additional "+" symbol
				Length.Units elevationUnits = activity.Category.ElevationUnits;
				string prefix = "";
				if (ElevationChangeMeters > 0)
					prefix = "+";
				return prefix + Length.ToString(Length.Convert(enteredElevationChangeMeters, Length.Units.Meter, elevationUnits), elevationUnits, "N" + Length.DefaultDecimalPrecision(elevationUnits).ToString() + "u");
			}
		}

		protected string HeartRateText
		{
			get
			{
				// The display follows the user's heart rate percent preference, unlike the plain
				// number shown while the box has focus.
				return HeartRatePercent.ToHeartRateText(enteredAverageHeartRate, LogbookAthlete, HeartRatePercentType, false, true);
			}
		}

		private HeartRatePercent.PercentTypes HeartRatePercentType
		{
			get
			{
				return (HeartRatePercent.PercentTypes)((SystemPreferences)ActivitiesPlugin.Instance.Application.SystemPreferences).AnalysisSettings.HeartRatePercentType;
			}
		}

		private IAthlete LogbookAthlete
		{
			get
			{
				ILogbook logbook = ActivitiesPlugin.Instance.Application.Logbook;
				// Null when no logbook is loaded; txtAvgHeartRate_GotFocus then leaves the text
				// unchanged.
				return logbook == null ? null : logbook.Athlete;
			}
		}

		/// <summary>
		/// A list item for the type popup. Its ToString gives the text shown both in the popup and
		/// in the box.
		/// </summary>
		private class IntervalType
		{
			private bool restInterval;

			public IntervalType(bool restInterval)
			{
				this.restInterval = restInterval;
			}

			public bool RestInterval { get { return restInterval; } }

			public override string ToString()
			{
				if (restInterval)
					return Resources.Data_SplitInterval_RestIntervals_Text;

				return Resources.Data_SplitInterval_ActiveIntervals_Text;
			}
		}
	}
}
