/*
 * Dialog that lets the user pick where to split an activity and, optionally, how much time to drop
 * between the two resulting parts. The split is chosen by elapsed time, or by distance when the
 * activity has no recorded time. SetActivity chooses the mode and fills every control, so it has
 * to run before the user can edit anything, because the handlers read activity. Each input (time
 * box, distance box, track bar, remove-time box) writes one of the shared fields splitTime,
 * splitMeters or removeTime, and RefreshControls then recomputes the dependent values and rewrites
 * the other controls. Callers read the outcome through IsTimeSplit, SplitTime, SplitMeters and
 * RemoveTime.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Algorithm;

namespace DravoVanSoftware.SportTracks.UI.Forms.Edit
{
    public class SplitActivity : Form
    {
        #region Designer
        private System.ComponentModel.IContainer components = null;
        private DravoVanSoftware.Common.Visuals.Button btnOk;
        private DravoVanSoftware.Common.Visuals.Button btnCancel;
        private System.Windows.Forms.CheckBox chkRemove;
        private System.Windows.Forms.Label labelStartTime;
        private System.Windows.Forms.Label labelEndTime;
        private System.Windows.Forms.Label labelDistance;
        private DravoVanSoftware.Common.Visuals.TextBox txtDistance;
        private System.Windows.Forms.Label labelTime;
        private DravoVanSoftware.Common.Visuals.TextBox txtTime;
        private DravoVanSoftware.SportTracks.UI.Controls.CustomTrackBar trackBarTime;
        private System.Windows.Forms.Label labelDescription;
        private DravoVanSoftware.Common.Visuals.TextBox txtRemoveTime;
        private System.Windows.Forms.Label labelThis;
        private System.Windows.Forms.Label labelThisDistance;
        private System.Windows.Forms.Label labelThisTime;
        private System.Windows.Forms.Label labelThisTimeValue;
        private System.Windows.Forms.Label labelThisDistanceValue;
        private System.Windows.Forms.Label labelNewTimeValue;
        private System.Windows.Forms.Label labelNewDistanceValue;
        private System.Windows.Forms.Label labelNewTime;
        private System.Windows.Forms.Label labelNewDistance;
        private System.Windows.Forms.Label labelNew;

        /// <summary>
        /// Disposes the designer component container along with the form when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. trackBarTime.Maximum is set to 1000 here, and every fraction of time or
        /// distance in this form is scaled against that Maximum.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOk = new DravoVanSoftware.Common.Visuals.Button();
            this.btnCancel = new DravoVanSoftware.Common.Visuals.Button();
            this.chkRemove = new System.Windows.Forms.CheckBox();
            this.labelStartTime = new System.Windows.Forms.Label();
            this.labelEndTime = new System.Windows.Forms.Label();
            this.labelDistance = new System.Windows.Forms.Label();
            this.txtDistance = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelTime = new System.Windows.Forms.Label();
            this.txtTime = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelDescription = new System.Windows.Forms.Label();
            this.txtRemoveTime = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelThis = new System.Windows.Forms.Label();
            this.labelThisDistance = new System.Windows.Forms.Label();
            this.labelThisTime = new System.Windows.Forms.Label();
            this.labelThisTimeValue = new System.Windows.Forms.Label();
            this.labelThisDistanceValue = new System.Windows.Forms.Label();
            this.labelNewTimeValue = new System.Windows.Forms.Label();
            this.labelNewDistanceValue = new System.Windows.Forms.Label();
            this.labelNewTime = new System.Windows.Forms.Label();
            this.labelNewDistance = new System.Windows.Forms.Label();
            this.labelNew = new System.Windows.Forms.Label();
            this.trackBarTime = new DravoVanSoftware.SportTracks.UI.Controls.CustomTrackBar();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarTime)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnOk.BackColor = System.Drawing.Color.Transparent;
            this.btnOk.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnOk.CenterImage = null;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.HyperlinkStyle = false;
            this.btnOk.ImageMargin = 2;
            this.btnOk.LeftImage = null;
            this.btnOk.Location = new System.Drawing.Point(256, 248);
            this.btnOk.Name = "btnOk";
            this.btnOk.PushStyle = true;
            this.btnOk.RightImage = null;
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 20;
            this.btnOk.Text = "Ok";
            this.btnOk.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnOk.TextLeftMargin = 2;
            this.btnOk.TextRightMargin = 2;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnCancel.CenterImage = null;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.HyperlinkStyle = false;
            this.btnCancel.ImageMargin = 2;
            this.btnCancel.LeftImage = null;
            this.btnCancel.Location = new System.Drawing.Point(337, 248);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.PushStyle = true;
            this.btnCancel.RightImage = null;
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 21;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnCancel.TextLeftMargin = 2;
            this.btnCancel.TextRightMargin = 2;
            // 
            // chkRemove
            // 
            this.chkRemove.AutoSize = true;
            this.chkRemove.Location = new System.Drawing.Point(18, 107);
            this.chkRemove.Name = "chkRemove";
            this.chkRemove.Size = new System.Drawing.Size(207, 17);
            this.chkRemove.TabIndex = 8;
            this.chkRemove.Text = "Remove empty time between activities";
            this.chkRemove.UseVisualStyleBackColor = true;
            // 
            // labelStartTime
            // 
            this.labelStartTime.Location = new System.Drawing.Point(12, 62);
            this.labelStartTime.Name = "labelStartTime";
            this.labelStartTime.Size = new System.Drawing.Size(90, 15);
            this.labelStartTime.TabIndex = 5;
            this.labelStartTime.Text = "0:00:00";
            this.labelStartTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelEndTime
            // 
            this.labelEndTime.Location = new System.Drawing.Point(296, 62);
            this.labelEndTime.Name = "labelEndTime";
            this.labelEndTime.Size = new System.Drawing.Size(90, 15);
            this.labelEndTime.TabIndex = 6;
            this.labelEndTime.Text = "0:00:00";
            this.labelEndTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelDistance
            // 
            this.labelDistance.Location = new System.Drawing.Point(195, 38);
            this.labelDistance.Name = "labelDistance";
            this.labelDistance.Size = new System.Drawing.Size(104, 14);
            this.labelDistance.TabIndex = 3;
            this.labelDistance.Text = "Distance:";
            // 
            // txtDistance
            // 
            this.txtDistance.AcceptsReturn = false;
            this.txtDistance.AcceptsTab = false;
            this.txtDistance.BackColor = System.Drawing.Color.White;
            this.txtDistance.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.txtDistance.ButtonImage = null;
            this.txtDistance.Location = new System.Drawing.Point(301, 36);
            this.txtDistance.MaxLength = 32767;
            this.txtDistance.Multiline = false;
            this.txtDistance.Name = "txtDistance";
            this.txtDistance.ReadOnly = false;
            this.txtDistance.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtDistance.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtDistance.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtDistance.Size = new System.Drawing.Size(84, 19);
            this.txtDistance.TabIndex = 4;
            this.txtDistance.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelTime
            // 
            this.labelTime.Location = new System.Drawing.Point(12, 38);
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new System.Drawing.Size(90, 14);
            this.labelTime.TabIndex = 1;
            this.labelTime.Text = "Time:";
            // 
            // txtTime
            // 
            this.txtTime.AcceptsReturn = false;
            this.txtTime.AcceptsTab = false;
            this.txtTime.BackColor = System.Drawing.Color.White;
            this.txtTime.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.txtTime.ButtonImage = null;
            this.txtTime.Location = new System.Drawing.Point(105, 36);
            this.txtTime.MaxLength = 32767;
            this.txtTime.Multiline = false;
            this.txtTime.Name = "txtTime";
            this.txtTime.ReadOnly = false;
            this.txtTime.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtTime.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtTime.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtTime.Size = new System.Drawing.Size(84, 19);
            this.txtTime.TabIndex = 2;
            this.txtTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(12, 9);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(385, 14);
            this.labelDescription.TabIndex = 0;
            this.labelDescription.Text = "Split this activity at the specified location:";
            // 
            // txtRemoveTime
            // 
            this.txtRemoveTime.AcceptsReturn = false;
            this.txtRemoveTime.AcceptsTab = false;
            this.txtRemoveTime.BackColor = System.Drawing.Color.White;
            this.txtRemoveTime.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.txtRemoveTime.ButtonImage = null;
            this.txtRemoveTime.Location = new System.Drawing.Point(301, 106);
            this.txtRemoveTime.MaxLength = 32767;
            this.txtRemoveTime.Multiline = false;
            this.txtRemoveTime.Name = "txtRemoveTime";
            this.txtRemoveTime.ReadOnly = false;
            this.txtRemoveTime.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtRemoveTime.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtRemoveTime.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtRemoveTime.Size = new System.Drawing.Size(84, 19);
            this.txtRemoveTime.TabIndex = 9;
            this.txtRemoveTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelThis
            // 
            this.labelThis.AutoSize = true;
            this.labelThis.Location = new System.Drawing.Point(14, 151);
            this.labelThis.Name = "labelThis";
            this.labelThis.Size = new System.Drawing.Size(111, 13);
            this.labelThis.TabIndex = 10;
            this.labelThis.Text = "This activity after split:";
            // 
            // labelThisDistance
            // 
            this.labelThisDistance.AutoSize = true;
            this.labelThisDistance.Location = new System.Drawing.Point(26, 173);
            this.labelThisDistance.Name = "labelThisDistance";
            this.labelThisDistance.Size = new System.Drawing.Size(52, 13);
            this.labelThisDistance.TabIndex = 11;
            this.labelThisDistance.Text = "Distance:";
            // 
            // labelThisTime
            // 
            this.labelThisTime.AutoSize = true;
            this.labelThisTime.Location = new System.Drawing.Point(26, 194);
            this.labelThisTime.Name = "labelThisTime";
            this.labelThisTime.Size = new System.Drawing.Size(33, 13);
            this.labelThisTime.TabIndex = 12;
            this.labelThisTime.Text = "Time:";
            // 
            // labelThisTimeValue
            // 
            this.labelThisTimeValue.AutoSize = true;
            this.labelThisTimeValue.Location = new System.Drawing.Point(127, 194);
            this.labelThisTimeValue.Name = "labelThisTimeValue";
            this.labelThisTimeValue.Size = new System.Drawing.Size(43, 13);
            this.labelThisTimeValue.TabIndex = 14;
            this.labelThisTimeValue.Text = "0:00:00";
            // 
            // labelThisDistanceValue
            // 
            this.labelThisDistanceValue.AutoSize = true;
            this.labelThisDistanceValue.Location = new System.Drawing.Point(127, 173);
            this.labelThisDistanceValue.Name = "labelThisDistanceValue";
            this.labelThisDistanceValue.Size = new System.Drawing.Size(54, 13);
            this.labelThisDistanceValue.TabIndex = 13;
            this.labelThisDistanceValue.Text = "0.00 miles";
            // 
            // labelNewTimeValue
            // 
            this.labelNewTimeValue.AutoSize = true;
            this.labelNewTimeValue.Location = new System.Drawing.Point(323, 194);
            this.labelNewTimeValue.Name = "labelNewTimeValue";
            this.labelNewTimeValue.Size = new System.Drawing.Size(43, 13);
            this.labelNewTimeValue.TabIndex = 19;
            this.labelNewTimeValue.Text = "0:00:00";
            // 
            // labelNewDistanceValue
            // 
            this.labelNewDistanceValue.AutoSize = true;
            this.labelNewDistanceValue.Location = new System.Drawing.Point(323, 173);
            this.labelNewDistanceValue.Name = "labelNewDistanceValue";
            this.labelNewDistanceValue.Size = new System.Drawing.Size(54, 13);
            this.labelNewDistanceValue.TabIndex = 18;
            this.labelNewDistanceValue.Text = "0.00 miles";
            // 
            // labelNewTime
            // 
            this.labelNewTime.AutoSize = true;
            this.labelNewTime.Location = new System.Drawing.Point(222, 194);
            this.labelNewTime.Name = "labelNewTime";
            this.labelNewTime.Size = new System.Drawing.Size(33, 13);
            this.labelNewTime.TabIndex = 17;
            this.labelNewTime.Text = "Time:";
            // 
            // labelNewDistance
            // 
            this.labelNewDistance.AutoSize = true;
            this.labelNewDistance.Location = new System.Drawing.Point(222, 173);
            this.labelNewDistance.Name = "labelNewDistance";
            this.labelNewDistance.Size = new System.Drawing.Size(52, 13);
            this.labelNewDistance.TabIndex = 16;
            this.labelNewDistance.Text = "Distance:";
            // 
            // labelNew
            // 
            this.labelNew.AutoSize = true;
            this.labelNew.Location = new System.Drawing.Point(210, 151);
            this.labelNew.Name = "labelNew";
            this.labelNew.Size = new System.Drawing.Size(113, 13);
            this.labelNew.TabIndex = 15;
            this.labelNew.Text = "New activity after split:";
            // 
            // trackBarTime
            // 
            this.trackBarTime.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.trackBarTime.AutoSize = false;
            this.trackBarTime.BarColor = System.Drawing.Color.FromArgb(150, 255, 165, 0);
            this.trackBarTime.BarWidth = 0;
            this.trackBarTime.Location = new System.Drawing.Point(10, 80);
            this.trackBarTime.Maximum = 1000;
            this.trackBarTime.Name = "trackBarTime";
            this.trackBarTime.Size = new System.Drawing.Size(398, 21);
            this.trackBarTime.TabIndex = 7;
            this.trackBarTime.TickFrequency = 2;
            this.trackBarTime.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // SplitActivity
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(422, 276);
            this.Controls.Add(this.labelNewTimeValue);
            this.Controls.Add(this.labelNewDistanceValue);
            this.Controls.Add(this.labelNewTime);
            this.Controls.Add(this.labelNewDistance);
            this.Controls.Add(this.labelNew);
            this.Controls.Add(this.labelThisTimeValue);
            this.Controls.Add(this.labelThisDistanceValue);
            this.Controls.Add(this.labelThisTime);
            this.Controls.Add(this.labelThisDistance);
            this.Controls.Add(this.labelThis);
            this.Controls.Add(this.txtRemoveTime);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.trackBarTime);
            this.Controls.Add(this.labelDistance);
            this.Controls.Add(this.txtDistance);
            this.Controls.Add(this.labelTime);
            this.Controls.Add(this.txtTime);
            this.Controls.Add(this.labelEndTime);
            this.Controls.Add(this.labelStartTime);
            this.Controls.Add(this.chkRemove);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(6000, 310);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(430, 310);
            this.Name = "SplitActivity";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Split Activity";
            ((System.ComponentModel.ISupportInitialize)(this.trackBarTime)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Stored by ThemeChanged and read again in OnPaint to draw the button row background.
        /// </summary>
        private ITheme theme;
        private ILogbook logbook;
        private IActivity activity;
        /// <summary>
        /// True when the activity's total time is zero. The split is then made purely by distance,
        /// and all time-related controls are hidden.
        /// </summary>
        private bool byDistance;
        /// <summary>
        /// Raised while this form writes a control's text or value itself, so the TextChanged and
        /// ValueChanged handlers return early instead of treating that write as new user input.
        /// </summary>
        private bool ignoreControlChange;
        /// <summary>
        /// Requested gap to remove after the split point, before clamping. Callers should read the
        /// clamped RemoveTime property instead.
        /// </summary>
        private TimeSpan removeTime;
        /// <summary>
        /// Set once the user types a remove time. After that, CalculateRemoveTime stops replacing
        /// the value with its automatic default.
        /// </summary>
        private bool modifiedRemoveTime;

        public SplitActivity()
        {
            InitializeComponent();
            this.Icon = Properties.Resources.Icon_16_Split;
            this.Text = Properties.Resources.UI_Forms_Edit_SplitActivity_Title;
            labelDescription.Text = Properties.Resources.UI_Forms_Edit_SplitActivity_labelDescription_Text;
            labelTime.Text = CommonResources.Text.LabelTime + ":";
            labelDistance.Text = CommonResources.Text.LabelDistance + ":";

            chkRemove.Text = Properties.Resources.UI_Forms_Edit_SplitActivity_chkRemove_Text;

            labelThis.Text = Properties.Resources.UI_Forms_Edit_SplitActivity_labelThis_Text;
            labelThisTime.Text = CommonResources.Text.LabelTime + ":";
            labelThisDistance.Text = CommonResources.Text.LabelDistance + ":";
            labelNew.Text = Properties.Resources.UI_Forms_Edit_SplitActivity_labelNew_Text;
            labelNewTime.Text = CommonResources.Text.LabelTime + ":";
            labelNewDistance.Text = CommonResources.Text.LabelDistance + ":";

            btnOk.Text = CommonResources.Text.ActionOk;
            btnCancel.Text = CommonResources.Text.ActionCancel;

            // Assigned before the CheckedChanged handler is attached, so restoring the remembered
            // choice does not fire chkRemove_CheckedChanged.
            chkRemove.Checked = doRemoveTime;

            txtTime.TextChanged += new EventHandler(txtTime_TextChanged);
            txtTime.Validated += new EventHandler(txtTime_Validated);
            txtDistance.TextChanged += new EventHandler(txtDistance_TextChanged);
            txtDistance.Validated += new EventHandler(txtDistance_Validated);
            trackBarTime.ValueChanged += new EventHandler(trackBarTime_ValueChanged);
            chkRemove.CheckedChanged += new EventHandler(chkRemove_CheckedChanged);
            txtRemoveTime.TextChanged += new EventHandler(txtRemoveTime_TextChanged);
            txtRemoveTime.Validated += new EventHandler(txtRemoveTime_Validated);
            // The buttons also carry DialogResult values from the designer; these handlers
            // additionally record the window size before closing.
            btnOk.Click += new EventHandler(btnOk_Click);
            btnCancel.Click += new EventHandler(btnCancel_Click);
            this.Size = windowSize; // after init, else resizes to small
        }

        /// <summary>
        /// Static, so the checkbox choice and the window size are shared across every SplitActivity
        /// instance and carry over to the next time the dialog opens.
        /// </summary>
        private static bool doRemoveTime = true;
        private static Size windowSize = new Size(410, 310);
        #region Properties
        /// <summary>
        /// True when the split was last set by time (time box or track bar in time mode), false
        /// when it was set by typing a distance.
        /// </summary>
        private bool isTimeSplit = true;
        public bool IsTimeSplit
        {
            get { return isTimeSplit; }
        }

        private TimeSpan splitTime;
        public TimeSpan SplitTime
        {
            get { return splitTime; }
        }

        private double splitMeters;
        public double SplitMeters
        {
            get { return splitMeters; }
        }

        /// <summary>
        /// Returns zero when removal is unchecked. Otherwise it caps removeTime at the time left
        /// after the split. For example, with a total of 3600 s, a split at 3590 s and removeTime
        /// of 30 s, it returns 10 s.
        /// </summary>
        public TimeSpan RemoveTime
        {
            get
            {
                if (!doRemoveTime)
                    return TimeSpan.Zero;
                return TimeSpan.FromSeconds(Math.Min(removeTime.TotalSeconds, ActivityInfoCache.Instance.GetInfo(activity).Time.TotalSeconds - splitTime.TotalSeconds));
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Entry point that binds the activity and chooses time or distance mode. The calculations
        /// run before the refreshes because the text boxes, the bar width and the detail labels all
        /// display the computed splitMeters and removeTime.
        /// </summary>
        public void SetActivity(ILogbook logbook, IActivity activity)
        {
            this.logbook = logbook;
            this.activity = activity;
            byDistance = (ActivityInfoCache.Instance.GetInfo(activity).Time.TotalSeconds == 0);
            labelTime.Visible = !byDistance;
            txtTime.Visible = !byDistance;
            chkRemove.Visible = !byDistance;
            txtRemoveTime.Visible = !byDistance;
            labelThisTime.Visible = !byDistance;
            labelThisTimeValue.Visible = !byDistance;
            labelNewTime.Visible = !byDistance;
            labelNewTimeValue.Visible = !byDistance;
            isTimeSplit = !byDistance;
            // In distance mode the time label and box are hidden, so the distance pair moves to
            // the left edge where the time pair used to sit.
            if (byDistance)
            {
                labelDistance.Left = labelTime.Left;
                txtDistance.Left = labelDistance.Right + 2;
            }
            CalculateDistance();
            CalculateRemoveTime();
            RefreshStartEndTimes();
            RefreshTime();
            RefreshDistance();
            RefreshTrackBarWidth();
            RefreshRemoveTime();
            RefreshActivityDetails();
        }

        public void ThemeChanged(ITheme theme)
        {
            this.theme = theme;
            this.BackColor = theme.Control;
            labelDescription.ForeColor = theme.ControlText;
            labelTime.ForeColor = theme.ControlText;
            txtTime.ThemeChanged(theme);
            labelDistance.ForeColor = theme.ControlText;
            txtDistance.ThemeChanged(theme);
            labelStartTime.ForeColor = theme.ControlText;
            labelEndTime.ForeColor = theme.ControlText;
            chkRemove.ForeColor = theme.ControlText;
            txtRemoveTime.ThemeChanged(theme);
            labelThis.ForeColor = theme.ControlText;
            labelThisTime.ForeColor = theme.ControlText;
            labelThisTimeValue.ForeColor = theme.ControlText;
            labelThisDistance.ForeColor = theme.ControlText;
            labelThisDistanceValue.ForeColor = theme.ControlText;
            labelNew.ForeColor = theme.ControlText;
            labelNewTime.ForeColor = theme.ControlText;
            labelNewTimeValue.ForeColor = theme.ControlText;
            labelNewDistance.ForeColor = theme.ControlText;
            labelNewDistanceValue.ForeColor = theme.ControlText;
            // Alpha 150 keeps the removed-time band on the track bar translucent over the theme's
            // selection color.
            trackBarTime.BarColor = Color.FromArgb(150, theme.Selected);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            MessageDialog.DrawButtonRowBackground(e.Graphics, this, theme);
        }

        /// <summary>
        /// Runs on every keystroke so the other controls follow the text as it is typed. The box
        /// itself is only reformatted on Validated.
        /// </summary>
        private void txtTime_TextChanged(object sender, EventArgs e)
        {
            UpdateSplitTime();
        }

        private void txtTime_Validated(object sender, EventArgs e)
        {
            UpdateSplitTime();
            RefreshTime();
        }

        /// <summary>
        /// Text that fails to parse, such as a half-typed value, throws and is ignored, so the
        /// previous splitTime stays. A parsed value above the activity's total time is capped to
        /// that total. RefreshControls is passed txtTime so the box the user is typing in is not
        /// overwritten.
        /// </summary>
        private void UpdateSplitTime()
        {
            if (ignoreControlChange)
                return;
            TimeSpan v, newValue;
            try { v = DravoVanSoftware.Common.Data.Measurement.Time.ParseTimeSpan(txtTime.Text, true); } catch (Exception) { return; }
            newValue = TimeSpan.FromSeconds(Math.Min(v.TotalSeconds, ActivityInfoCache.Instance.GetInfo(activity).Time.TotalSeconds));
            if (newValue != splitTime)
            {
                splitTime = newValue;
                isTimeSplit = true;
                RefreshControls(txtTime);
            }
        }

        private void txtDistance_TextChanged(object sender, EventArgs e)
        {
            UpdateDistance();
        }

        private void txtDistance_Validated(object sender, EventArgs e)
        {
            UpdateDistance();
            RefreshDistance();
        }

        /// <summary>
        /// The unit starts as the category's distance units and is passed by ref to the parser. A
        /// result that throws or is NaN is ignored. The value is clamped to the range 0 through the
        /// total distance, and CalculateTime then derives the matching splitTime.
        /// </summary>
        private void UpdateDistance()
        {
            if (ignoreControlChange)
                return;
            Length.Units unit;
            double v, newValue;
            unit = activity.Category.DistanceUnits;
            try { v = Length.ParseDistanceMeters(txtDistance.Text, ref unit); } catch (Exception) { return; }
            if (double.IsNaN(v)) return;
            newValue = Math.Max(0, Math.Min(v, ActivityInfoCache.Instance.GetInfo(activity).DistanceMeters));
            if (newValue != splitMeters)
            {
                splitMeters = newValue;
                isTimeSplit = false;
                CalculateTime();
                RefreshControls(txtDistance);
            }
        }

        /// <summary>
        /// Maps the slider position to a fraction of the total. For example, Value 250 of Maximum
        /// 1000 on a 3600 s activity gives a 900 s split. In distance mode, splitMeters is set and
        /// isTimeSplit stays false.
        /// </summary>
        private void trackBarTime_ValueChanged(object sender, EventArgs e)
        {
            if (ignoreControlChange)
                return;
            if (byDistance)
            {
                splitMeters = ActivityInfoCache.Instance.GetInfo(activity).DistanceMeters * trackBarTime.Value / trackBarTime.Maximum;
            }
            else
            {
                double seconds = ActivityInfoCache.Instance.GetInfo(activity).Time.TotalSeconds * trackBarTime.Value / trackBarTime.Maximum;
                isTimeSplit = true;
                splitTime = TimeSpan.FromSeconds(seconds);
            }
            RefreshControls(trackBarTime);
        }

        /// <summary>
        /// Saves the choice into the shared static field and redraws only what depends on
        /// RemoveTime. The split point itself does not change.
        /// </summary>
        private void chkRemove_CheckedChanged(object sender, EventArgs e)
        {
            if (ignoreControlChange)
                return;
            doRemoveTime = chkRemove.Checked;
            RefreshTrackBarWidth();
            RefreshRemoveTime();
            RefreshActivityDetails();
        }

        private void txtRemoveTime_TextChanged(object sender, EventArgs e)
        {
            UpdateRemoveTime();
        }

        private void txtRemoveTime_Validated(object sender, EventArgs e)
        {
            UpdateRemoveTime();
            RefreshRemoveTime();
        }

        /// <summary>
        /// Caps the typed gap at the time left after splitTime. Marking it as modified keeps later
        /// split changes from recomputing it automatically.
        /// </summary>
        private void UpdateRemoveTime()
        {
            if (ignoreControlChange)
                return;
            TimeSpan v, newValue;
            try { v = DravoVanSoftware.Common.Data.Measurement.Time.ParseTimeSpan(txtRemoveTime.Text, true); } catch (Exception) { return; }
            newValue = TimeSpan.FromSeconds(Math.Min(v.TotalSeconds, ActivityInfoCache.Instance.GetInfo(activity).Time.TotalSeconds - splitTime.TotalSeconds));
            if (newValue != removeTime)
            {
                removeTime = newValue;
                modifiedRemoveTime = true;
                RefreshControls(txtRemoveTime);
            }
        }

        /// <summary>
        /// Remembers the current size so the next dialog opens at the same size, then closes with
        /// the OK result.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            windowSize = Size;
            DialogResult = this.btnOk.DialogResult;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            windowSize = Size;
            DialogResult = this.btnCancel.DialogResult;
            Close();
        } 
        #endregion

        #region Private Utility Functions
        /// <summary>
        /// Builds the format passed to Length.ToString from the unit's default precision. For
        /// example, a precision of 2 yields "N2U".
        /// </summary>
        private string DistanceFormatString {
            get {
                return "N" + Length.DefaultDecimalPrecision(activity.Category.DistanceUnits) + "U";
            }
        }

        // Refresh start time or end time label text
        private void RefreshStartEndTimes()
        {
            if (activity == null)
                return;
            // In distance mode the ends of the slider are labelled 0 and the total distance in the
            // category's units.
            if (byDistance)
            {
                Length.Units unit = activity.Category.DistanceUnits;
                labelStartTime.Text = Length.ToString(0, unit, DistanceFormatString);
                labelEndTime.Text = Length.ToString(
                    Length.Convert(ActivityInfoCache.Instance.GetInfo(activity).DistanceMeters, Length.Units.Meter, unit), unit, DistanceFormatString);
                return;
            }
            // With a start time, the ends show local clock times (start, and start plus total
            // time). Without one, they show elapsed time from zero to the total.
            if (activity.HasStartTime)
            {
                DateTime st = DravoVanSoftware.SportTracks.Data.Activity.LocalTime(activity, activity.StartTime);
                labelStartTime.Text = st.ToLongTimeString();
                labelEndTime.Text = st.Add(ActivityInfoCache.Instance.GetInfo(activity).Time).ToLongTimeString();
            }
            else
            {
                labelStartTime.Text = DravoVanSoftware.Common.Data.Measurement.Time.ToString(TimeSpan.Zero,     "0:0:00");
                labelEndTime.Text = DravoVanSoftware.Common.Data.Measurement.Time.ToString(ActivityInfoCache.Instance.GetInfo(activity).Time, "0:0:00");
            }
        }

        /// <summary>
        /// Rewrites every control except the one the user is editing. The order matters:
        /// splitMeters is recomputed from splitTime first, and removeTime is recomputed after that.
        /// Bar width and detail labels are refreshed last, because they read RemoveTime and both
        /// split values.
        /// </summary>
        private void RefreshControls(Control changingControl)
        {
            if (changingControl != txtDistance)
            {
                CalculateDistance();
                RefreshDistance();
            }
            if (changingControl != txtRemoveTime)
            {
                CalculateRemoveTime();
                RefreshRemoveTime();
            }
            if (changingControl != txtTime)
            {
                RefreshTime();
            }
            if (changingControl != trackBarTime)
            {
                RefreshTrackBar();
            }
            RefreshTrackBarWidth();
            RefreshActivityDetails();
        }

        /// <summary>
        /// The write to txtTime is wrapped in ignoreControlChange, and the try/finally clears the
        /// flag even if formatting throws, so the handlers resume afterwards.
        /// </summary>
        private void RefreshTime()
        {
            if (byDistance)
                return;
            try
            {
                ignoreControlChange = true;
                this.txtTime.Text = DravoVanSoftware.Common.Data.Measurement.Time.ToString(splitTime, "0:0:00");
            }
            finally
            {
                ignoreControlChange = false;
            }
        }

        private void RefreshDistance()
        {
            try
            {
                ignoreControlChange = true;
                Length.Units unit = activity.Category.DistanceUnits;
                this.txtDistance.Text = Length.ToString(Length.Convert(splitMeters, Length.Units.Meter, unit), unit, DistanceFormatString);
            }
            finally
            {
                ignoreControlChange = false;
            }
        }

        /// <summary>
        /// Converts the split into a slider position, truncating to an int. For example, 900 of
        /// 3600 s gives 0.25, which becomes 250. When the relevant total is zero, the slider is
        /// reset to 0 and disabled.
        /// </summary>
        private void RefreshTrackBar()
        {
            try
            {
                ignoreControlChange = true;
                double percent = 0;
                if (byDistance && ActivityInfoCache.Instance.GetInfo(activity).DistanceMeters > 0)
                {
                    percent = (splitMeters / ActivityInfoCache.Instance.GetInfo(activity).DistanceMeters);
                    trackBarTime.Value = (int)(trackBarTime.Maximum * percent);
                }
                else if (!byDistance && ActivityInfoCache.Instance.GetInfo(activity).Time.TotalSeconds > 0)
                {
                    percent = (splitTime.TotalSeconds / ActivityInfoCache.Instance.GetInfo(activity).Time.TotalSeconds);
                    trackBarTime.Value = (int)(trackBarTime.Maximum * percent);
                }
                else
                {
                    trackBarTime.Value = 0;
                    trackBarTime.Enabled = false;
                }
            }
            finally
            {
                ignoreControlChange = false;
            }
        }

        /// <summary>
        /// Sizes the highlighted band in slider units as RemoveTime's share of the total. For
        /// example, 36 s of 3600 s gives a BarWidth of 10. In distance mode, or when the total time
        /// is zero, the band is hidden.
        /// </summary>
        private void RefreshTrackBarWidth()
        {
            if (!byDistance && ActivityInfoCache.Instance.GetInfo(activity).Time.TotalSeconds > 0)
            {
                double percent = (RemoveTime.TotalSeconds / ActivityInfoCache.Instance.GetInfo(activity).Time.TotalSeconds);
                trackBarTime.BarWidth = (int)(trackBarTime.Maximum * percent);
            }
            else
            {
                trackBarTime.BarWidth = 0;
            }
        }

        /// <summary>
        /// When removal is unchecked, the box is disabled and cleared instead of showing the zero
        /// value that RemoveTime returns.
        /// </summary>
        private void RefreshRemoveTime()
        {
            if (byDistance)
                return;
            try
            {
                ignoreControlChange = true;
                txtRemoveTime.Enabled = doRemoveTime;
                if (doRemoveTime)
                {
                    txtRemoveTime.Text = DravoVanSoftware.Common.Data.Measurement.Time.ToString(RemoveTime, "0:0:00");
                }
                else
                {
                    txtRemoveTime.Text = "";
                }
            }
            finally
            {
                ignoreControlChange = false;
            }
        }

        /// <summary>
        /// The first part is shown as splitTime and splitMeters. In time mode, the new part starts
        /// at splitTime plus RemoveTime. For example, with a total of 3600 s, a split at 1800 s and
        /// a 60 s removal, the new part lasts 1740 s. Its distance is the total minus the distance
        /// at that start, floored at zero.
        /// </summary>
        private void RefreshActivityDetails()
        {
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            DravoVanSoftware.Common.Data.Measurement.Length.Units unit = activity.Category.DistanceUnits;

            labelThisTimeValue.Text = DravoVanSoftware.Common.Data.Measurement.Time.ToString(splitTime, "0:0:00");
            labelThisDistanceValue.Text = DravoVanSoftware.Common.Data.Measurement.Length.ToString(DravoVanSoftware.Common.Data.Measurement.Length.Convert(splitMeters, Length.Units.Meter, unit), unit, DistanceFormatString);

            if (byDistance)
            {
                labelNewTimeValue.Text = DravoVanSoftware.Common.Data.Measurement.Time.ToString(TimeSpan.Zero, "0:0:00");
                labelNewDistanceValue.Text = DravoVanSoftware.Common.Data.Measurement.Length.ToString(DravoVanSoftware.Common.Data.Measurement.Length.Convert(info.DistanceMeters - splitMeters, Length.Units.Meter, unit), unit, DistanceFormatString);
            }
            else
            {
                TimeSpan remainderTime = TimeSpan.FromSeconds(splitTime.TotalSeconds + RemoveTime.TotalSeconds);
                TimeSpan newTime = TimeSpan.FromSeconds(info.Time.TotalSeconds - remainderTime.TotalSeconds);
                double oldDistance = DistanceAtElapsedTime(remainderTime);
                double newDistance = DistanceAtElapsedTime(info.Time);
                double diffDistance = Math.Max(0, newDistance - oldDistance);

                labelNewTimeValue.Text = DravoVanSoftware.Common.Data.Measurement.Time.ToString(newTime, "0:0:00");
                labelNewDistanceValue.Text = DravoVanSoftware.Common.Data.Measurement.Length.ToString(DravoVanSoftware.Common.Data.Measurement.Length.Convert(diffDistance, Length.Units.Meter, unit), unit, DistanceFormatString);
            }

            // OK is enabled only for a split strictly inside the activity. The one exception in
            // time mode is a split at zero with a positive removal, which is still allowed.
            btnOk.Enabled = (byDistance) ? (splitMeters != 0 && splitMeters != info.DistanceMeters) : ((splitTime.TotalSeconds != 0 || RemoveTime.TotalSeconds > 0) && splitTime != info.Time);
        }

        ///<summary>
        /// Calculate the distance from the known time, if distance wasn't checked.
        ///</summary>
        private void CalculateDistance()
        {
            if (byDistance)
                return;
            splitMeters = DistanceAtElapsedTime(splitTime);
        }

        /// <summary>
        /// Inverse of DistanceAtElapsedTime. It walks the moving-distance track for the first point
        /// at or past splitMeters and finds the clock time there. That clock time is then converted
        /// to elapsed time excluding non-moving ranges. A track with fewer than two points gives a
        /// zero split.
        /// </summary>
        private void CalculateTime()
        {
            if (byDistance)
                return;
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            ITimeDataSeries<float> distTrack = info.MovingDistanceMetersTrack;
            if (distTrack == null || distTrack.Count < 2)
            {
                splitTime = TimeSpan.Zero;
                return;
            }

            DateTime time = DateTime.MinValue;
            for (int i = 1; i < distTrack.Count; i++)
            {
                if (distTrack[i].Value == splitMeters)
                {
                    time = distTrack.StartTime.AddSeconds(distTrack[i].ElapsedSeconds);
                    break;
                }
                else if (distTrack[i].Value > splitMeters)
                {
                    float prev = distTrack[i - 1].Value;
                    float curr = distTrack[i].Value;
                    // Equal consecutive distances would make the divisor zero, so the later
                    // point's time is used instead.
                    if (prev == curr)
                    {
                        time = distTrack.StartTime.AddSeconds(distTrack[i].ElapsedSeconds);
                        break;
                    }
                    double percent = (splitMeters - prev) / (curr - prev);
                    double prevTime = distTrack[i - 1].ElapsedSeconds;
                    double currTime = distTrack[i].ElapsedSeconds;
                    time = distTrack.StartTime.AddSeconds(prevTime).AddSeconds(percent * (currTime - prevTime));
                    break;
                }
            }
            // If no point reaches splitMeters, the split falls at the last point of the track.
            if (time == DateTime.MinValue && distTrack.Count > 0)
            {
                time = distTrack.StartTime.AddSeconds(distTrack[distTrack.Count - 1].ElapsedSeconds);
            }
            splitTime = DravoVanSoftware.Common.Data.Algorithm.DateTimeRangeSeries.TimeNotPaused(distTrack.StartTime, time, info.NonMovingTimes);
        }

        /// <summary>
        /// Turns elapsed moving time into a clock time by adding the pauses back, then reads the
        /// interpolated moving distance at that moment. It returns 0 when no value is found.
        /// </summary>
        private double DistanceAtElapsedTime(TimeSpan time)
        {
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            ITimeDataSeries<float> distTrack = info.MovingDistanceMetersTrack;
            DateTime at = DravoVanSoftware.Common.Data.Algorithm.DateTimeRangeSeries.AddTimeAndPauses(activity.StartTime, time, info.NonMovingTimes);
            ITimeValueEntry<float> value = distTrack.GetInterpolatedValue(at);
            return (value != null) ? value.Value : 0;
        }

        /// <summary>
        /// The default gap is the smallest whole number of seconds from the split point to the next
        /// recorded sample in any of these tracks. Tracks that are null or have fewer than two
        /// points are skipped. If no track has a later sample, the gap is 0.
        /// </summary>
        private void CalculateRemoveTime()
        {
            if (this.modifiedRemoveTime || byDistance)
                return;
            DateTime trackTime = SplitTrackTime;
            int newTime = int.MaxValue;
            newTime = SecondsToNextPoint(activity.GPSRoute, trackTime, newTime);
            newTime = SecondsToNextPoint(activity.DistanceMetersTrack, trackTime, newTime);
            newTime = SecondsToNextPoint(activity.ElevationMetersTrack, trackTime, newTime);
            newTime = SecondsToNextPoint(activity.HeartRatePerMinuteTrack, trackTime, newTime);
            newTime = SecondsToNextPoint(activity.CadencePerMinuteTrack, trackTime, newTime);
            newTime = SecondsToNextPoint(activity.PowerWattsTrack, trackTime, newTime);
            newTime = SecondsToNextPoint(activity.TemperatureCelsiusTrack, trackTime, newTime);
            newTime = SecondsToNextPoint(activity.VerticalOscillationMillimetersTrack, trackTime, newTime);
            newTime = SecondsToNextPoint(activity.GroundContactTimeMillisecondsTrack, trackTime, newTime);
            if (newTime == int.MaxValue)
                newTime = 0;
            newTime = Math.Max(0, newTime);
            this.removeTime = TimeSpan.FromSeconds(newTime);
        }

        /// <summary>
        /// Clock time of the split point: the activity start plus splitTime, with non-moving ranges
        /// added back in.
        /// </summary>
        private DateTime SplitTrackTime
        {
            get
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                return DravoVanSoftware.Common.Data.Algorithm.DateTimeRangeSeries.AddTimeAndPauses(activity.StartTime, splitTime, info.NonMovingTimes);
            }
        }

        /// <summary>
        /// Pass in null series if its null - will be cheaper
        /// </summary>
        private int SecondsToNextPoint<T>(ITimeDataSeries<T> series, DateTime time, int currentSeconds)
        {
            // Locates the entry on or before time. If a later entry exists, it returns the seconds
            // to that entry, truncated, when smaller than currentSeconds. For example, 10:00:05
            // with the next entry at 10:00:08 gives 3. A time before the first entry, or at or
            // after the last, leaves currentSeconds unchanged.
            if (series == null || series.Count < 2)
                return currentSeconds;
            int pos = DravoVanSoftware.Common.Data.Algorithm.TimeDataSeries.FindPosOnOrBefore(series, time);
            if (pos >= 0 && pos < series.Count - 1)
            {
                int seconds = (int)(series.EntryDateTime(series[pos + 1]) - time).TotalSeconds;
                return Math.Min(seconds, currentSeconds);
            }
            return currentSeconds;
        }
        #endregion
    }
}
