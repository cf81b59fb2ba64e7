/*
 * A modal dialog for viewing and editing one lap of an activity: its end time, end distance,
 * elevation change, average heart rate, active or rest type, and notes. Callers set Activity
 * first, because its setter reads the category's units and enables or disables fields, and the
 * distance and elevation formatting also read the activity. The value properties store metres or
 * beats per minute in fields and write formatted text into the boxes. Each box's Validated handler
 * parses the text back into its field and rewrites the box from the stored value. OK runs
 * ProcessOkButton, which checks entries against the cached activity totals and lap boundaries
 * before closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Algorithm;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView
{
	using Visuals = DravoVanSoftware.Common.Visuals;

	internal class EditLapDetails : Form
	{
		/// <summary>
		/// Lap end time. Zero formats as blank text, and ProcessOkButton rejects zero once the time
		/// is marked modified.
		/// </summary>
		protected TimeSpan endTime = TimeSpan.Zero;

		/// <summary>
		/// Zero-based index matched against the recorded lap list in CheckValidLapValues. The
		/// parameterless constructor leaves it at 0.
		/// </summary>
		protected int splitNumber;
		protected ITheme theme;
		protected IActivity activity;
		protected bool hasFractionalSeconds = false;
		/// <summary>
		/// Lap end distance in metres. Parsing clamps it at 0 or above, and 0 displays as blank.
		/// </summary>
		protected float enteredMeters;
		protected float enteredElevationChangeMeters;
		protected float enteredAverageHeartRate;
        /// <summary>
        /// Units used to display and round the distance. It is passed by ref to the parser, so
        /// whatever the parser leaves here governs later formatting and comparisons.
        /// </summary>
        protected Length.Units enteredUnits = Length.Units.Kilometer;
		protected bool restInterval = false;
		/// <summary>
		/// Set only through SetEndTimeModified; the time checks in ProcessOkButton run only when it
		/// is true.
		/// </summary>
		private bool endTimeModified = false;
		private bool distanceModified = false;
		/// <summary>
		/// Formatted distance captured when EndDistanceMeters is set. Validation compares
		/// reformatted text against it, so retyping an equal value is not counted as a change.
		/// </summary>
		private string originalDistanceText = "";

		#region Windows Form Designer generated fields
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip;
		protected System.Windows.Forms.Label distanceLabel;
		protected Visuals.TextBox distanceTextBox;
		protected Visuals.TextBox timeSingleTextBox;
		protected Label timeSingleLabel;
		protected Label elevChgLabel;
		protected Visuals.TextBox elevChgTextBox;
		protected Label heartRateLabel;
		protected Visuals.TextBox avgHeartRateTextBox;
		protected Label intervalTypeLabel;
		protected Visuals.TextBox intervalTypeTextBox;
		protected Visuals.TextBox notesTextBox;
		protected Label notesLabel;
		protected Visuals.Button okButton;
		protected Visuals.Button cancelButton;
		#endregion

		/// <summary>
		/// Chains to the parameterless constructor so the controls exist before the split index is
		/// stored.
		/// </summary>
		public EditLapDetails(int splitNumber)
			: this()
		{
			this.splitNumber = splitNumber;
		}

		public EditLapDetails()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.Icon = Properties.Resources.Icon_16_Edit;

			// Text
			timeSingleLabel.Text = CommonResources.Text.LabelElapsedTime + ":";
			distanceLabel.Text = CommonResources.Text.LabelDistance + ":";
			elevChgLabel.Text = CommonResources.Text.LabelElevationChange + ":";
			heartRateLabel.Text = CommonResources.Text.LabelAvgHR + ":";
			intervalTypeLabel.Text = CommonResources.Text.LabelType + ":";
			notesLabel.Text = CommonResources.Text.LabelNotes + ":";
			okButton.Text = CommonResources.Text.ActionOk;
			cancelButton.Text = CommonResources.Text.ActionCancel;

			this.Text = Properties.Resources.UI_Views_Activities_EditLapDetails_Title;

			// init
			intervalTypeTextBox.Text = new IntervalType(restInterval).ToString();

			// Validated fires after focus leaves a box. Each handler reparses the text and
			// rewrites it in canonical form.
			distanceTextBox.Validated += new EventHandler(OnDistanceTextBoxValidated);
			elevChgTextBox.Validated += new EventHandler(OnElevChgTextBoxValidated);
			// On focus, the heart-rate box switches to a percent-of-max form for editing.
			avgHeartRateTextBox.GotFocus += new EventHandler(OnAvgHeartRateTextBoxGotFocus);
			avgHeartRateTextBox.Validated += new EventHandler(OnAvgHeartRateTextBoxValidated);
			intervalTypeTextBox.ButtonClick += new EventHandler(OnIntervalTypeTextBoxButtonClick);
			okButton.Click += new EventHandler(OnOkClick);
			cancelButton.Click += new EventHandler(OnCancelClick);
		}

		public IActivity Activity
		{
			set
			{
				activity = value;
				// Requires a non-null activity; the units are reset to the category's before the
				// calculated-field check.
				enteredUnits = activity.Category.DistanceUnits;
				RefreshCalculatedData();
			}
			get
			{
				return activity;
			}
		}

		public bool HasFractionalSeconds
		{
			set
			{
				hasFractionalSeconds = value;
				// Reformats immediately because the fractional flag changes the time format.
				timeSingleTextBox.Text = TimeText;
			}
			get
			{
				return hasFractionalSeconds;
			}
		}

		public TimeSpan EndTime
		{
			set
			{
				endTime = value;
				timeSingleTextBox.Text = TimeText;
			}
			get
			{
				return endTime;
			}
		}

		public float EndDistanceMeters
		{
			set
			{
				// NaN is stored as 0, which displays as a blank box.
				if (float.IsNaN(value)) value = 0;

				enteredMeters = value;
				// Resets units to the category's, discarding any unit left by an earlier parse.
				enteredUnits = activity.Category.DistanceUnits;
				distanceTextBox.Text = DistanceText;
				// Snapshot taken after formatting so the comparison in OnDistanceTextBoxValidated
				// compares like with like.
				originalDistanceText = distanceTextBox.Text;
			}
			get
			{
				return enteredMeters;
			}
		}

		public float ElevationChangeMeters
		{
			set
			{
				if (float.IsNaN(value)) value = 0;
				enteredElevationChangeMeters = value;
				elevChgTextBox.Text = ElevationChangeText;
			}
			get
			{
				return enteredElevationChangeMeters;
			}
		}

		public float AverageHeartRate
		{
			set
			{
				if (float.IsNaN(value)) value = 0;
				enteredAverageHeartRate = value;
				avgHeartRateTextBox.Text = HeartRateText;
			}
			get
			{
				return enteredAverageHeartRate;
			}
		}

		public bool Rest
		{
			set
			{
				restInterval = value;
				intervalTypeTextBox.Text = new IntervalType(restInterval).ToString();
			}
			get
			{
				return restInterval;
			}
		}

        public string Notes
        {
            set
            {
                // Surrounding whitespace is dropped both when setting and when reading.
                notesTextBox.Text = value.Trim();
            }
            get
            {
                return notesTextBox.Text.Trim();
            }
        }

		/// <summary>
		/// When a subclass returns true, ProcessOkButton skips the distance checks and the
		/// lap-boundary checks.
		/// </summary>
		public virtual bool Repeating
		{
			get { return false; }
		}

	    /// <summary>
	    /// Always false here, so the distance box stays enabled and CheckDistanceIsValid's guard
	    /// never blocks on it.
	    /// </summary>
	    public bool IsDistanceCalculated
	    {
            get { return false; }
	    }

        public bool IsElevationCalculated
        {
            get
            {
                // Because && binds tighter than ||, an elevation track alone disables the box even
                // when UseEnteredData is true. A GPS route counts only when entered data is not in
                // use.
                return !activity.UseEnteredData && activity.GPSRoute != null && activity.GPSRoute.Count > 0 || (activity.ElevationMetersTrack != null && activity.ElevationMetersTrack.Count > 0);
            }
        }

        public bool IsHeartRateCalculated
        {
            get
            {
                return !activity.UseEnteredData && activity.HeartRatePerMinuteTrack != null && activity.HeartRatePerMinuteTrack.Count > 0;
            }
        }

        #region Properties
        
        protected string TimeText
        {
            get
            {
                string format;
                // Zero or negative time shows as blank.
                if (endTime.TotalSeconds <= 0)
                {
                    return "";
                }
                // A value of 1:05.250 has nonzero milliseconds, so it gets the fractional format
                // even when the flag is off. Whole seconds use the library's default format.
                if (HasFractionalSeconds || endTime.Milliseconds != 0)
                {
                    format = "0:00.00";
                }
                else
                {
                    format = "";
                }
                return DravoVanSoftware.Common.Data.Measurement.Time.ToString(endTime, format);
            }
        }

        protected string DistanceText
        {
            get
            {
                // Zero and negative distances show as blank.
                if (enteredMeters <= 0)
                {
                    return "";
                }
                else
                {
                    // Converts metres into enteredUnits before formatting; for example, 1609.344 m
                    // in miles gives 1.
                    return DravoVanSoftware.Common.Data.Measurement.Length.ToString(DravoVanSoftware.Common.Data.Measurement.Length.Convert((double)enteredMeters, Length.Units.Meter, enteredUnits), enteredUnits, "u");
                }
            }
        }

        protected string ElevationChangeText
        {
            get
            {
                // Zero is blank. Positive values get a leading "+", and negatives keep their own
                // sign from formatting.
                if (enteredElevationChangeMeters == 0)
                {
                    return "";
                }
                else
                {
                    Length.Units elevUnits = this.activity.Category.ElevationUnits;
                    string plusMinus = "";
                    if (ElevationChangeMeters > 0)
                    {
                        plusMinus = "+";
                    }
                    return plusMinus + DravoVanSoftware.Common.Data.Measurement.Length.ToString(DravoVanSoftware.Common.Data.Measurement.Length.Convert((double)enteredElevationChangeMeters, Length.Units.Meter, elevUnits), elevUnits, "u");
                }
            }
        }

        protected string HeartRateText
        {
            get
            {
                // Uses the system preference for the percent type. The athlete may be null when
                // there is no logbook.
                return HeartRate.ToString(enteredAverageHeartRate, LogbookAthlete, HeartRatePercentType, false, true);
            }
        }

        private HeartRate.PercentTypes HeartRatePercentType
        {
            get { return ActivitiesPlugin.Instance.Application.SystemPreferences.AnalysisSettings.HeartRatePercentType; }
        }

        private IAthlete LogbookAthlete
        {
            get
            {
                ILogbook logbook = ActivitiesPlugin.Instance.Application.Logbook;
                // Returns null when no logbook is loaded. The focus handler checks for this before
                // using it.
                return logbook != null ? logbook.Athlete : null;
            }
        }

        #endregion

		/// <summary>
		/// Stores the theme for OnPaint and for the interval-type popup, then recolours every label
		/// and box.
		/// </summary>
		public virtual void ThemeChanged(ITheme theme)
		{
			this.theme = theme;
			BackColor = theme.Control;

			timeSingleLabel.ForeColor = theme.ControlText;
			timeSingleTextBox.ThemeChanged(theme);

			distanceLabel.ForeColor = theme.ControlText;
            distanceTextBox.ThemeChanged(theme);

			elevChgLabel.ForeColor = theme.ControlText;
			elevChgTextBox.ThemeChanged(theme);

			heartRateLabel.ForeColor = theme.ControlText;
			avgHeartRateTextBox.ThemeChanged(theme);

			intervalTypeLabel.ForeColor = theme.ControlText;
			intervalTypeTextBox.ThemeChanged(theme);

			notesLabel.ForeColor = theme.ControlText;
            notesTextBox.ThemeChanged(theme);
		}

		protected void SetEndTimeModified()
		{
			endTimeModified = true;
		}

		protected void SetDistanceModified()
		{
			distanceModified = true;
		}

		protected bool DistanceModified
		{
			get { return distanceModified; }
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Wraps the rest flag so the popup list can show each choice through its localized
		/// ToString.
		/// </summary>
		private class IntervalType
		{
			private bool restInterval;

			public IntervalType(bool restInterval)
			{
				this.restInterval = restInterval;
			}

			public bool RestInterval
			{
				get
				{
					return restInterval;
				}
			}

			public override string ToString()
			{
				if (!restInterval)
					return Properties.Resources.Data_SplitInterval_ActiveIntervals_Text;
				else
					return Properties.Resources.Data_SplitInterval_RestIntervals_Text;
			}
		}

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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            this.okButton = new Visuals.Button();
            this.cancelButton = new Visuals.Button();
            this.distanceLabel = new System.Windows.Forms.Label();
            this.distanceTextBox = new Visuals.TextBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.timeSingleTextBox = new Visuals.TextBox();
            this.timeSingleLabel = new System.Windows.Forms.Label();
            this.elevChgLabel = new System.Windows.Forms.Label();
            this.elevChgTextBox = new Visuals.TextBox();
            this.heartRateLabel = new System.Windows.Forms.Label();
            this.avgHeartRateTextBox = new Visuals.TextBox();
            this.intervalTypeLabel = new System.Windows.Forms.Label();
            this.intervalTypeTextBox = new Visuals.TextBox();
            this.notesTextBox = new Visuals.TextBox();
            this.notesLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.BackColor = System.Drawing.Color.Transparent;
            this.okButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.okButton.CenterImage = null;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.HyperlinkStyle = false;
            this.okButton.ImageMargin = 2;
            this.okButton.LeftImage = null;
            this.okButton.Location = new System.Drawing.Point(256, 210);
            this.okButton.Name = "btnOk";
            this.okButton.PushStyle = true;
            this.okButton.RightImage = null;
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 14;
            this.okButton.Text = "Ok";
            this.okButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.okButton.TextLeftMargin = 2;
            this.okButton.TextRightMargin = 2;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.BackColor = System.Drawing.Color.Transparent;
            this.cancelButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.cancelButton.CenterImage = null;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.HyperlinkStyle = false;
            this.cancelButton.ImageMargin = 2;
            this.cancelButton.LeftImage = null;
            this.cancelButton.Location = new System.Drawing.Point(337, 210);
            this.cancelButton.Name = "btnCancel";
            this.cancelButton.PushStyle = true;
            this.cancelButton.RightImage = null;
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 15;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.cancelButton.TextLeftMargin = 2;
            this.cancelButton.TextRightMargin = 2;
            // 
            // distanceLabel
            // 
            this.distanceLabel.Location = new System.Drawing.Point(46, 60);
            this.distanceLabel.Name = "labelDistance";
            this.distanceLabel.Size = new System.Drawing.Size(112, 16);
            this.distanceLabel.TabIndex = 0;
            this.distanceLabel.Text = "Distance:";
            // 
            // distanceTextBox
            // 
            this.distanceTextBox.AcceptsReturn = false;
            this.distanceTextBox.AcceptsTab = false;
            this.distanceTextBox.BackColor = System.Drawing.Color.White;
            this.distanceTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.distanceTextBox.ButtonImage = null;
            this.distanceTextBox.Location = new System.Drawing.Point(161, 58);
            this.distanceTextBox.Multiline = false;
            this.distanceTextBox.Name = "txtDistance";
            this.distanceTextBox.ReadOnly = false;
            this.distanceTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.distanceTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.distanceTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.distanceTextBox.Size = new System.Drawing.Size(87, 19);
            this.distanceTextBox.TabIndex = 1;
            this.distanceTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // timeSingleTextBox
            // 
            this.timeSingleTextBox.AcceptsReturn = false;
            this.timeSingleTextBox.AcceptsTab = false;
            this.timeSingleTextBox.BackColor = System.Drawing.Color.White;
            this.timeSingleTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.timeSingleTextBox.ButtonImage = null;
            this.timeSingleTextBox.Enabled = false;
            this.timeSingleTextBox.Location = new System.Drawing.Point(161, 35);
            this.timeSingleTextBox.Multiline = false;
            this.timeSingleTextBox.Name = "txtTimeSingle";
            this.timeSingleTextBox.ReadOnly = false;
            this.timeSingleTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.timeSingleTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.timeSingleTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.timeSingleTextBox.Size = new System.Drawing.Size(87, 19);
            this.timeSingleTextBox.TabIndex = 13;
            this.timeSingleTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // timeSingleLabel
            // 
            this.timeSingleLabel.Location = new System.Drawing.Point(46, 37);
            this.timeSingleLabel.Name = "labelTimeSingle";
            this.timeSingleLabel.Size = new System.Drawing.Size(112, 16);
            this.timeSingleLabel.TabIndex = 12;
            this.timeSingleLabel.Text = "Elapsed time:";
            // 
            // elevChgLabel
            // 
            this.elevChgLabel.Location = new System.Drawing.Point(46, 83);
            this.elevChgLabel.Name = "labelElevChg";
            this.elevChgLabel.Size = new System.Drawing.Size(112, 16);
            this.elevChgLabel.TabIndex = 2;
            this.elevChgLabel.Text = "Elev. chg.:";
            // 
            // elevChgTextBox
            // 
            this.elevChgTextBox.AcceptsReturn = false;
            this.elevChgTextBox.AcceptsTab = false;
            this.elevChgTextBox.BackColor = System.Drawing.Color.White;
            this.elevChgTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.elevChgTextBox.ButtonImage = null;
            this.elevChgTextBox.Location = new System.Drawing.Point(161, 81);
            this.elevChgTextBox.Multiline = false;
            this.elevChgTextBox.Name = "txtElevChg";
            this.elevChgTextBox.ReadOnly = false;
            this.elevChgTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.elevChgTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.elevChgTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.elevChgTextBox.Size = new System.Drawing.Size(87, 19);
            this.elevChgTextBox.TabIndex = 3;
            this.elevChgTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // heartRateLabel
            // 
            this.heartRateLabel.Location = new System.Drawing.Point(46, 106);
            this.heartRateLabel.Name = "labelHeartRate";
            this.heartRateLabel.Size = new System.Drawing.Size(112, 16);
            this.heartRateLabel.TabIndex = 4;
            this.heartRateLabel.Text = "Avg HR:";
            // 
            // avgHeartRateTextBox
            // 
            this.avgHeartRateTextBox.AcceptsReturn = false;
            this.avgHeartRateTextBox.AcceptsTab = false;
            this.avgHeartRateTextBox.BackColor = System.Drawing.Color.White;
            this.avgHeartRateTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.avgHeartRateTextBox.ButtonImage = null;
            this.avgHeartRateTextBox.Location = new System.Drawing.Point(161, 104);
            this.avgHeartRateTextBox.Multiline = false;
            this.avgHeartRateTextBox.Name = "txtAvgHeartRate";
            this.avgHeartRateTextBox.ReadOnly = false;
            this.avgHeartRateTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.avgHeartRateTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.avgHeartRateTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.avgHeartRateTextBox.Size = new System.Drawing.Size(87, 19);
            this.avgHeartRateTextBox.TabIndex = 5;
            this.avgHeartRateTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // intervalTypeLabel
            // 
            this.intervalTypeLabel.Location = new System.Drawing.Point(46, 129);
            this.intervalTypeLabel.Name = "labelIntervalType";
            this.intervalTypeLabel.Size = new System.Drawing.Size(112, 16);
            this.intervalTypeLabel.TabIndex = 6;
            this.intervalTypeLabel.Text = "Type:";
            // 
            // intervalTypeTextBox
            // 
            this.intervalTypeTextBox.AcceptsReturn = false;
            this.intervalTypeTextBox.AcceptsTab = false;
            this.intervalTypeTextBox.BackColor = System.Drawing.Color.White;
            this.intervalTypeTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.intervalTypeTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.intervalTypeTextBox.Location = new System.Drawing.Point(161, 127);
            this.intervalTypeTextBox.Multiline = false;
            this.intervalTypeTextBox.Name = "txtIntervalType";
            this.intervalTypeTextBox.ReadOnly = true;
            this.intervalTypeTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.intervalTypeTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.intervalTypeTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.intervalTypeTextBox.Size = new System.Drawing.Size(87, 19);
            this.intervalTypeTextBox.TabIndex = 7;
            this.intervalTypeTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // notesTextBox
            // 
            this.notesTextBox.AcceptsReturn = false;
            this.notesTextBox.AcceptsTab = false;
            this.notesTextBox.BackColor = System.Drawing.Color.White;
            this.notesTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.notesTextBox.ButtonImage = null;
            this.notesTextBox.Location = new System.Drawing.Point(161, 150);
            this.notesTextBox.Multiline = false;
            this.notesTextBox.Name = "txtNotes";
            this.notesTextBox.ReadOnly = false;
            this.notesTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.notesTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.notesTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.notesTextBox.Size = new System.Drawing.Size(251, 19);
            this.notesTextBox.TabIndex = 9;
            this.notesTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // notesLabel
            // 
            this.notesLabel.Location = new System.Drawing.Point(46, 152);
            this.notesLabel.Name = "labelNotes";
            this.notesLabel.Size = new System.Drawing.Size(112, 16);
            this.notesLabel.TabIndex = 8;
            this.notesLabel.Text = "Notes:";
            // 
            // EditLapDetails
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(424, 238);
            this.Controls.Add(this.notesTextBox);
            this.Controls.Add(this.notesLabel);
            this.Controls.Add(this.intervalTypeTextBox);
            this.Controls.Add(this.intervalTypeLabel);
            this.Controls.Add(this.heartRateLabel);
            this.Controls.Add(this.avgHeartRateTextBox);
            this.Controls.Add(this.elevChgLabel);
            this.Controls.Add(this.elevChgTextBox);
            this.Controls.Add(this.timeSingleLabel);
            this.Controls.Add(this.timeSingleTextBox);
            this.Controls.Add(this.distanceLabel);
            this.Controls.Add(this.distanceTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditLapDetails";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Edit Lap Details";
            this.ResumeLayout(false);

		}
		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Draws the button-row background after the base paint, using the stored theme.
			MessageDialog.DrawButtonRowBackground(e.Graphics, this, theme);
		}


	    protected virtual void OnDistanceTextBoxValidated(object sender, EventArgs e)
		{
			try
			{
                // Units are reset to the category's before each parse and handed to the parser by
                // ref.
                enteredUnits = activity.Category.DistanceUnits;
                // Negative results clamp to 0. A parse exception leaves enteredMeters unchanged,
                // so the rewrite below restores the previous value.
                enteredMeters = (float)Math.Max(0, Length.ParseDistanceMeters(distanceTextBox.Text, ref enteredUnits));
			}
			catch 
            {
            }
			distanceTextBox.Text = DistanceText;
			// Marks the distance modified only when the canonical text differs from the snapshot.
			if (distanceTextBox.Text != originalDistanceText)
			{
				distanceModified = true;
			}
		}

		protected virtual void OnElevChgTextBoxValidated(object sender, EventArgs e)
		{
			try
			{
				Length.Units elevUnits = this.activity.Category.ElevationUnits;
    	        // Not clamped, so negative elevation changes are kept. The parser's units stay
    	        // local and are not stored.
    	        enteredElevationChangeMeters = (float)Length.ParseDistanceMeters(elevChgTextBox.Text, ref elevUnits);
			}
			catch { }
			elevChgTextBox.Text = ElevationChangeText;
		}

		protected virtual void OnAvgHeartRateTextBoxGotFocus(object sender, EventArgs e)
		{
			// The percent-of-max form appears only in an editable, enabled box with an athlete
			// available.
			if (!avgHeartRateTextBox.ReadOnly && avgHeartRateTextBox.Enabled && LogbookAthlete != null)
			    avgHeartRateTextBox.Text = HeartRate.ToString(enteredAverageHeartRate, LogbookAthlete, HeartRate.PercentTypes.PercentMax, false, true);
		}

		protected virtual void OnAvgHeartRateTextBoxValidated(object sender, EventArgs e)
		{
			try
			{
				// A blank box means 0.
				if (avgHeartRateTextBox.Text.Trim().Length == 0)
				{
					enteredAverageHeartRate = 0;
				}
				else
				{
					// Negatives clamp to 0. A parse failure keeps the previous value, which the
					// rewrite below then shows.
					enteredAverageHeartRate = Math.Max(0, float.Parse(avgHeartRateTextBox.Text));
				}
			}
			catch { }
			avgHeartRateTextBox.Text = HeartRateText;
		}

		protected virtual void OnIntervalTypeTextBoxButtonClick(object sender, EventArgs e)
		{
			// Index 0 is active and index 1 is rest, matching the selection of currentType.
			IList<IntervalType> intervalTypes = new List<IntervalType>(new IntervalType[]{new IntervalType(false), new IntervalType(true)});
			IntervalType currentType = this.Rest ? intervalTypes[1] : intervalTypes[0];

			ControlUtils.OpenListPopup<IntervalType>(theme, intervalTypes, intervalTypeTextBox, currentType,
														delegate(IntervalType selectedType)
														{
                                                            // Going through Rest also updates the box text.
                                                            this.Rest = selectedType.RestInterval;
														});
		}

        protected virtual void OnOkClick(object sender, EventArgs e)
        {
            // Moving focus to OK makes the edited box validate first, so the fields hold parsed
            // values. If focus cannot move, the click is ignored.
            if (!okButton.Focus())
                return;
            if (ProcessOkButton())
            {
                // The result is set only after every check has passed.
                this.DialogResult = okButton.DialogResult;
                this.Close();
            }
        }

		protected virtual void OnCancelClick(object sender, EventArgs e)
		{
			this.DialogResult = cancelButton.DialogResult;
			this.Close();
		}

        protected virtual void RefreshCalculatedData()
        {
            // Fields derived from track data are disabled so the user cannot override them.
            distanceTextBox.Enabled = !IsDistanceCalculated;
            elevChgTextBox.Enabled = !IsElevationCalculated;
            avgHeartRateTextBox.Enabled = !IsHeartRateCalculated;
        }

		protected virtual bool ProcessOkButton()
		{
			// Distance & Time changes are only used if they are greater than the activity's total
            bool useTotalTimeEntered = false, useTotalDistanceEntered = false;
   			// Cached totals for the activity, used in the limit checks below.
   			ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);

			// Process endTime entry
			if (endTimeModified)
			{
				if (endTime == TimeSpan.Zero)
				{
					MessageDialog.Show(Properties.Resources.UI_Views_Activities_AddLap_Error_TimeEmpty, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				// Compares whole seconds, so 3600.4 s against 3600.9 s floors to 3600 on both
				// sides and is accepted.
				if (Math.Floor(endTime.TotalSeconds) > Math.Floor(info.Time.TotalSeconds))
				{
					// With entered data or no track data, a longer time becomes the activity's new
					// total. Otherwise the time is rejected.
					if (activity.UseEnteredData || !info.HasAnyTrackData)
					{
						useTotalTimeEntered = true;
					}
					else
					{
						MessageDialog.Show(Properties.Resources.UI_Views_Activities_AddLap_Error_TimeTooLong, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}
				}
			}
			// Process distance entry
			if (!Repeating && distanceModified)
			{
				int distancePrecision = Length.DefaultDecimalPrecision(enteredUnits);
				// Both sides are rounded to the unit's default precision, so float noise below the
				// displayed digits does not trigger the error.
				double roundEnteredDistance = Math.Round(Length.Convert((double)enteredMeters, Length.Units.Meter, enteredUnits), distancePrecision);
				double roundActivityDistance = Math.Round(Length.Convert(info.DistanceMeters, Length.Units.Meter, enteredUnits), distancePrecision);
				// A zero entry skips the check.
				if (enteredMeters != 0 && roundEnteredDistance > roundActivityDistance)
				{
                    if (activity.UseEnteredData || !info.HasDistanceData)
				    {
					    useTotalDistanceEntered = true;
				    }
				    else
				    {
					    MessageDialog.Show(Properties.Resources.UI_Views_Activities_AddLap_Error_DistanceTooLong, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					    return false;
				    }
                }
			}

			if (!Repeating)
			{
				if (!CheckValidLapValues())
				{
					return false;
				}
			}

            // At this point it's ok to set the flags on the calculated activity
            if (useTotalTimeEntered)
            {
                // The activity is written only after all checks pass, so a rejected dialog leaves
                // it untouched.
                activity.TotalTimeEntered = endTime;
            }
            if (useTotalDistanceEntered)
            {
                activity.TotalDistanceMetersEntered = enteredMeters;
            }

			return true;
		}

		protected virtual bool CheckValidLapValues()
		{
			ActivityInfo actInfo = ActivityInfoCache.Instance.GetInfo(activity);
			// An activity with no recorded laps passes.
			if (actInfo.RecordedLapDetailInfo.Count > 0)
			{
				int i = 0;
				foreach (LapDetailInfo lapInfo in actInfo.RecordedLapDetailInfo)
				{
					// Only the lap at splitNumber is checked; i still counts every lap.
					if (splitNumber == i)
					{
                        // The lower bound is this lap's start. The upper bound is the next lap's
                        // end distance, or the activity total for the last lap.
                        float lapFromMeters = lapInfo.StartDistanceMeters;
						float lapToMeters = (float)actInfo.DistanceMeters;
						if (i + 1 < actInfo.RecordedLapDetailInfo.Count)
						{
                            lapToMeters = actInfo.RecordedLapDetailInfo[i + 1].EndDistanceMeters;
						}
						if (i == actInfo.RecordedLapDetailInfo.Count - 1)
						{
                            // For the last lap with entered data or no distance data, the upper
                            // bound grows to the entry, so a longer end is not rejected.
                            if (activity.UseEnteredData || !actInfo.HasDistanceData)
							{
								// Add this distance to the last lap's distance
								lapToMeters = Math.Max(lapToMeters,  enteredMeters);
							}
						}

                        if (!CheckDistanceIsValid(actInfo.DistanceMeters, lapFromMeters, lapToMeters))
						{
							return false;
						}
					}
					i++;
				}
			}
			return true;
		}

		protected bool CheckDistanceIsValid(double activityMeters, float fromMeters, float toMeters)
		{
			// Checks only a modified, nonzero, user-entered distance.
			if (distanceModified && enteredMeters != 0 && !IsDistanceCalculated)
			{
				int distancePrecision = Length.DefaultDecimalPrecision(enteredUnits);
				double roundEnteredEnd = Math.Round(Length.Convert((double)enteredMeters, Length.Units.Meter, enteredUnits), distancePrecision);
				double roundFromDistance = Math.Round(Length.Convert((double)fromMeters, Length.Units.Meter, enteredUnits), distancePrecision);
				double roundToDistance = Math.Round(Length.Convert((double)toMeters, Length.Units.Meter, enteredUnits), distancePrecision);
				// For example, from 1.00 km to 3.00 km gives 2.00. An entry of 3.50 then fails,
				// and the message shows both bounds.
				double lapDistance = roundToDistance - roundFromDistance;

				// When lapDistance is 0, the upper bound is not applied, so only the lower bound
				// can reject.
				if (roundEnteredEnd < roundFromDistance || (roundEnteredEnd > roundToDistance && lapDistance != 0))
				{
					string roundFromDistanceString = Length.ToString(roundFromDistance, enteredUnits);
					string roundToDistanceString = Length.ToString(roundToDistance, enteredUnits);
					string message = String.Format(Properties.Resources.UI_Views_Activities_AddLap_Error_InvalidDistance, roundFromDistanceString, roundToDistanceString);
					MessageDialog.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			return true;
		}
	}
}
