/*
 * A modal dialog that collects either a time section to add to a data track (start time, duration,
 * start and end values, and an optional point interval) or a single value at one time. The caller
 * sets AllowAddTime, then calls SetTimeSpan with the activity, the series and the track and
 * selection bounds. SetTimeSpan seeds the fields from interpolated series values and picks the
 * default mode and focus. Text box events parse input into private fields, keeping the last good
 * value when parsing fails. The Refresh methods write fields back as formatted text, and after the
 * dialog closes the caller reads the public getters.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.UI.Forms.Edit.DataTracks
{
	public class AddData : Form
	{
		public AddData()
		{
			InitializeComponent();

			this.Text = CommonResources.Text.ActionAdd;
			rdoAddTime.Text = Properties.Resources.UI_Forms_Edit_DataTracks_AddData_rdoAddTime_Text;
			labelStartTime.Text = CommonResources.Text.LabelStartTime + ":";
			labelDuration.Text = CommonResources.Text.LabelDuration + ":";
			labelStartValue.Text = Properties.Resources.UI_Forms_Edit_DataTracks_AddData_labelStartValue_Text;
			labelEndValue.Text = Properties.Resources.UI_Forms_Edit_DataTracks_AddData_labelEndValue_Text;
			chkFillPoints.Text = Properties.Resources.UI_Forms_Edit_DataTracks_AddData_chkFillPoints_Text;
			rdoAddPoint.Text = Properties.Resources.UI_Forms_Edit_DataTracks_AddData_rdoAddPoint_Text;
			labelValueStartTime.Text = CommonResources.Text.LabelTime + ":";
			labelValue.Text = CommonResources.Text.LabelValue + ":";

			rdoAddTime.CheckedChanged += new EventHandler(rdoAddTime_CheckedChanged);
			txtStartTime.TextChanged += new EventHandler(txtStartTime_TextChanged);
			txtStartTime.Validated += new EventHandler(txtStartTime_Validated);
			txtDuration.TextChanged += new EventHandler(txtDuration_TextChanged);
			txtDuration.Validated += new EventHandler(txtDuration_Validated);
			txtStartValue.Validated += new EventHandler(txtStartValue_Validated);
			txtEndValue.Validated += new EventHandler(txtEndValue_Validated);
			chkFillPoints.CheckedChanged += new EventHandler(chkFillPoints_CheckedChanged);
			txtFillSeconds.Validated += new EventHandler(txtFillSeconds_Validated);
			rdoAddPoint.CheckedChanged += new EventHandler(rdoAddPoint_CheckedChanged);
			txtValueStartTime.TextChanged += new EventHandler(txtValueStartTime_TextChanged);
			txtValueStartTime.Validated += new EventHandler(txtValueStartTime_Validated);
			txtValue.TextChanged += new EventHandler(txtValue_TextChanged);
			txtValue.Validated += new EventHandler(txtValue_Validated);

			btnOk.Text = CommonResources.Text.ActionOk;
			btnCancel.Text = CommonResources.Text.ActionCancel;
			btnOk.Click += new EventHandler(btnOk_Click);
			btnCancel.Click += new EventHandler(btnCancel_Click);

			// The handler is already wired, so it runs whenever the static value differs from the
			// designer's unchecked default. Because fillPoints is static, the last dialog's choice
			// carries over to new instances.
			chkFillPoints.Checked = fillPoints;
			RefreshOptions();
		}

		#region Public interface
		/// <summary>
		/// Must be set before SetTimeSpan, which reads it once to decide the layout and default
		/// mode.
		/// </summary>
		public bool AllowAddTime
		{
			set
			{
				allowAddTime = value;
			}
		}

		public enum AddOptions { AddTime, AddPoint };
		public AddOptions AddOption
		{
			get
			{
				return addTime ? AddOptions.AddTime : AddOptions.AddPoint;
			}
		}

		public DateTime StartTime
		{
			get
			{
				// Each mode keeps its own absolute start field, so switching modes never
				// overwrites the other mode's entry.
				return addTime ? startTime : valueStartTime;
			}
		}

		public TimeSpan Duration
		{
			get
			{
				return duration;
			}
		}

		public float StartValue
		{
			get
			{
				return startValue;
			}
		}
		
		public float EndValue
		{
			get
			{
				return endValue;
			}
		}
		
		public bool FillPoints
		{
			get
			{
				return fillPoints;
			}
		}
		
		/// <summary>
		/// Once edited through txtFillSeconds this is at least 1, and being static it is shared by
		/// all instances.
		/// </summary>
		public int FillSeconds
		{
			get
			{
				return fillSeconds;
			}
		}
		
		public float Value
		{
			get
			{
				return value;
			}
		}

		/// <summary>
		/// The stored theme is what OnPaint later passes when drawing the button row.
		/// </summary>
		public void ThemeChanged(ITheme theme)
		{
			this.theme = theme;

			this.BackColor = theme.Control;
			rdoAddTime.ForeColor = theme.ControlText;
			labelStartTime.ForeColor = theme.ControlText;
			txtStartTime.ThemeChanged(theme);
			labelDuration.ForeColor = theme.ControlText;
			txtDuration.ThemeChanged(theme);
			labelStartValue.ForeColor = theme.ControlText;
			txtStartValue.ThemeChanged(theme);
			labelEndValue.ForeColor = theme.ControlText;
			txtEndValue.ThemeChanged(theme);
			chkFillPoints.ForeColor = theme.ControlText;
			txtFillSeconds.ThemeChanged(theme);
			rdoAddPoint.ForeColor = theme.ControlText;
			labelValueStartTime.ForeColor = theme.ControlText;
			txtValueStartTime.ThemeChanged(theme);
			labelValue.ForeColor = theme.ControlText;
			txtValue.ThemeChanged(theme);
		}

		/// <summary>
		/// trackStart equal to DateTime.MinValue means there is no existing track. selectStart
		/// equal to DateTime.MinValue means nothing is selected. Equal selectStart and selectEnd
		/// mean a single point is selected.
		/// </summary>
		public void SetTimeSpan(IActivity activity, INumericTimeDataSeries dataSeries, DateTime trackStart, DateTime trackEnd, DateTime selectStart, DateTime selectEnd)
		{
			this.activity = activity;
			this.trackStart = trackStart;

			if (!allowAddTime)
			{
				// Adjust default state of dialog to add value instead of time
				this.Height -= rdoAddPoint.Top - rdoAddTime.Top;
				rdoAddTime.Visible = false;
				labelStartTime.Visible = false;
				txtStartTime.Visible = false;
				labelDuration.Visible = false;
				txtDuration.Visible = false;
				labelStartValue.Visible = false;
				txtStartValue.Visible = false;
				labelEndValue.Visible = false;
				txtEndValue.Visible = false;
				rdoAddPoint.Checked = true;
				valueStartTime = selectStart;
				// If the series returns no entry, value stays NaN, so OK stays disabled until a
				// value is typed.
				ITimeValueEntry<float> entry = dataSeries.GetInterpolatedValue(valueStartTime);
				if (entry != null)
					value = (float)Math.Round(entry.Value, 1);
				initialFocus = txtValueStartTime;

				RefreshAll();
				return;
			}

			// With no track the start is entered as a full date and time, seeded from the activity
			// start, and adding a single point is disabled.
			if (trackStart == DateTime.MinValue)
			{
				this.startTime = activity.StartTime;

				rdoAddPoint.Enabled = false;
				// Widened by 90 pixels and left aligned so a date plus a long time fits in the
				// box.
				this.Width += 90;
				txtStartTime.Width += 90;
				txtStartTime.TextAlign = HorizontalAlignment.Left;
				initialFocus = txtDuration;
			}
			else 
			{
				// Default to end of track for track without selection
				if (selectStart == DateTime.MinValue)
				{
					// Seeding both values from the series at the track end makes the default new
					// section flat and continuous with the existing data.
					this.startTime = trackEnd;
					ITimeValueEntry<float> entry = dataSeries.GetInterpolatedValue(startTime);
					if (entry != null)
					{
						this.startValue = (float)Math.Round(entry.Value, 1);
						this.endValue = this.startValue;
					}
					initialFocus = txtDuration;
				}
				// Default to point for point selection
				else if (selectStart == selectEnd)
				{
					ITimeValueEntry<float> entry = dataSeries.GetInterpolatedValue(selectStart);
					if (entry != null)
					{
						value = (float)Math.Round(entry.Value, 1);
						startValue = value;
						endValue = value;
					}

					rdoAddPoint.Checked = true;
					startTime = selectStart;
					valueStartTime = selectStart;
					initialFocus = txtValueStartTime;
				}
				// Default to time for selection range
				else
				{
					startTime = selectStart;
					// For example, a selection from 10:00:00 to 10:05:00 gives a five-minute
					// duration, which makes everything valid, so focus goes straight to OK.
					duration = selectEnd - selectStart;
					ITimeValueEntry<float> entry = dataSeries.GetInterpolatedValue(selectStart);
					if (entry != null)
					{
						this.startValue = (float)Math.Round(entry.Value, 1);
						this.endValue = this.startValue;
					}
					initialFocus = btnOk;
				}
			}

			RefreshAll();
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Focus is applied here because controls cannot take focus before the form is shown. It is
		/// cleared so later reactivations do not move the focus again.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);

			if (initialFocus != null)
			{
				initialFocus.Focus();
				initialFocus = null;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			MessageDialog.DrawButtonRowBackground(e.Graphics, this, theme);
		}
		#endregion

		#region Private methods
		/// <summary>
		/// The two radio handlers both set addTime, so the result is the same whichever of them
		/// fires when the selection switches.
		/// </summary>
		private void rdoAddTime_CheckedChanged(object sender, EventArgs e)
		{
			addTime = rdoAddTime.Checked;
			RefreshOptions();
			RefreshOkButton();
		}

		private void txtStartTime_TextChanged(object sender, EventArgs e)
		{
			ParseAddTimeStartTimeText();
		}

		private void txtStartTime_Validated(object sender, EventArgs e)
		{
			ParseAddTimeStartTimeText();
			RefreshStartTime();
		}

		private void txtDuration_TextChanged(object sender, EventArgs e)
		{
			// A failed parse keeps the previous duration, while OK is re-evaluated against
			// whatever value is current.
			try { duration = Time.ParseTimeSpan(txtDuration.Text, true); } catch (Exception) { }
			RefreshOkButton();
		}

		private void txtDuration_Validated(object sender, EventArgs e)
		{
			try { duration = Time.ParseTimeSpan(txtDuration.Text, true); } catch (Exception) { }
			// Rewriting the text from the field on Validated makes invalid input revert to the
			// last good duration.
			RefreshDuration();
			RefreshOkButton();
		}

		private void txtStartValue_Validated(object sender, EventArgs e)
		{
			startValue = ParseValue(txtStartValue, startValue);
			RefreshStartValue();
		}

		private void txtEndValue_Validated(object sender, EventArgs e)
		{
			endValue = ParseValue(txtEndValue, endValue);
			RefreshEndValue();
		}

		private void chkFillPoints_CheckedChanged(object sender, EventArgs e)
		{
			fillPoints = chkFillPoints.Checked;
			RefreshOptions();
			RefreshOkButton();
		}

		private void txtFillSeconds_Validated(object sender, EventArgs e)
		{
			// Strips the "s" so the " s" suffix written by RefreshFillPoints parses back. For
			// example, "12.6 s" becomes 13, and "0" is raised to 1.
			string text = txtFillSeconds.Text.Replace("s", "");
			try
			{
				fillSeconds = (int)Math.Max(1, Math.Round(Double.Parse(text), 0));
			}
			catch (Exception) { }

			RefreshFillPoints();
		}

		private void rdoAddPoint_CheckedChanged(object sender, EventArgs e)
		{
			addTime = !rdoAddPoint.Checked;
			RefreshOptions();
			RefreshOkButton();
		}

		private void txtValueStartTime_TextChanged(object sender, EventArgs e)
		{
			ParseAddPointStartTimeText();
		}

		private void txtValueStartTime_Validated(object sender, EventArgs e)
		{
			ParseAddPointStartTimeText();
			RefreshValueStartTime();
		}

		private void txtValue_TextChanged(object sender, EventArgs e)
		{
			value = ParseValue(txtValue, value);
			RefreshOkButton();
		}

		private void txtValue_Validated(object sender, EventArgs e)
		{
			value = ParseValue(txtValue, value);
			RefreshValue();
			RefreshOkButton();
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			this.DialogResult = this.btnOk.DialogResult;
			Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = this.btnCancel.DialogResult;
			Close();
		}

		private void ParseAddTimeStartTimeText()
		{
			try
			{
				// In no-track mode the box holds a full date and time; otherwise it holds an
				// offset from trackStart.
				startTime = ParseStartTimeText(trackStart == DateTime.MinValue, txtStartTime);
			}
			catch (Exception) { }

			RefreshOkButton();
		}

		private void ParseAddPointStartTimeText()
		{
			try
			{
				valueStartTime = ParseStartTimeText(false, txtValueStartTime);
			}
			catch (Exception) { }

			RefreshOkButton();
		}

		/// <summary>
		/// Empty text returns DateTime.MinValue, which RefreshOkButton treats as unset. A full date
		/// is parsed in the current culture and converted with Activity.UniversalTime. Otherwise
		/// the parsed span is added to trackStart. Parse errors propagate to the callers, which
		/// keep the previous value.
		/// </summary>
		private DateTime ParseStartTimeText(bool fullDateTime, Control control)
		{
			if (control.Text.Trim().Length == 0)
				return DateTime.MinValue;
			if (fullDateTime)
				return Activity.UniversalTime(activity, DateTime.Parse(control.Text));
			else
				return trackStart.Add(Time.ParseTimeSpan(control.Text, true));
		}

		/// <summary>
		/// Rounds to one decimal in the current culture, so "12.34" gives 12.3. Any parse failure
		/// returns currentValue unchanged.
		/// </summary>
		private static float ParseValue(System.Windows.Forms.Control control, float currentValue)
		{
			try
			{
				return (float) Math.Round(Double.Parse(control.Text), 1);
			}
			catch (Exception) {}
			return currentValue;
		}

		/// <summary>
		/// Setting box text fires the TextChanged handlers, which parse the text back into the
		/// fields. RefreshOptions and RefreshOkButton run last so that enabling reflects the final
		/// field values.
		/// </summary>
		private void RefreshAll()
		{
			RefreshStartTime();
			RefreshDuration();
			RefreshStartValue();
			RefreshEndValue();
			RefreshFillPoints();
			RefreshValueStartTime();
			RefreshValue();
			RefreshOptions();
			RefreshOkButton();
		}

		private void RefreshStartTime()
		{
			if (startTime == DateTime.MinValue)
			{
				txtStartTime.Text = "";
			}
			else if (trackStart == DateTime.MinValue)
			{
				// Shows local date and long time separated by two spaces, matching the full-date
				// form that ParseStartTimeText accepts.
				DateTime lt = Activity.LocalTime(activity, startTime);
				txtStartTime.Text = lt.ToShortDateString() + "  " + lt.ToLongTimeString();
			}
			else
			{
				// With a track, the start is shown as elapsed time since trackStart, the same form
				// the relative parse expects.
				txtStartTime.Text = Time.ToString(startTime - trackStart);
			}
		}

		private void RefreshDuration()
		{
			txtDuration.Text = Time.ToString(duration);
		}

		private void RefreshStartValue()
		{
			txtStartValue.Text = startValue.ToString();
		}

		private void RefreshEndValue()
		{
			txtEndValue.Text = endValue.ToString();
		}

		private void RefreshFillPoints()
		{
			txtFillSeconds.Text = fillSeconds.ToString() + " s";
		}

		private void RefreshValueStartTime()
		{
			if (valueStartTime == DateTime.MinValue)
			{
				txtValueStartTime.Text = "";
			}
			else
			{
				// Always shown relative to trackStart, since point mode is disabled when there is
				// no track.
				txtValueStartTime.Text = Time.ToString(valueStartTime - trackStart);
			}
		}

		private void RefreshValue()
		{
			// NaN marks a value that has not been set and is shown as an empty box.
			if (float.IsNaN(value))
			{
				txtValue.Text = "";
			}
			else
			{
				txtValue.Text = value.ToString();
			}
		}

		private void RefreshOptions()
		{
			labelStartTime.Enabled = addTime;
			txtStartTime.Enabled = addTime;
			labelDuration.Enabled = addTime;
			txtDuration.Enabled = addTime;
			labelStartValue.Enabled = addTime;
			txtStartValue.Enabled = addTime;
			labelEndValue.Enabled = addTime;
			txtEndValue.Enabled = addTime;
			chkFillPoints.Enabled = addTime;
			// The interval box is usable only in add-time mode with point filling checked.
			txtFillSeconds.Enabled = addTime && fillPoints;

			labelValueStartTime.Enabled = !addTime;
			txtValueStartTime.Enabled = !addTime;
			labelValue.Enabled = !addTime;
			txtValue.Enabled = !addTime;
		}

		private void RefreshOkButton()
		{
			// OK button only enabled if entered text can be parsed
			if (addTime)
			{
				bool fillValid = !fillPoints || fillSeconds > 0;
				// Add-time mode requires a set start, any nonzero duration and, when filling, a
				// positive interval.
				btnOk.Enabled = fillValid && (startTime != DateTime.MinValue) && (duration.TotalSeconds != 0);
			}
			else
				btnOk.Enabled = (valueStartTime != DateTime.MinValue) && !float.IsNaN(value);
		}
		#endregion

		#region Private data
		private ITheme theme;

		/// <summary>
		/// Stays null until SetTimeSpan, yet no-track parsing and formatting pass it to Activity,
		/// so SetTimeSpan must run before the dialog is used.
		/// </summary>
		private IActivity activity = null;
		/// <summary>
		/// DateTime.MinValue here is the sentinel for no track and selects full date-time entry
		/// throughout.
		/// </summary>
		private DateTime trackStart = DateTime.MinValue;
		private bool allowAddTime = true;
		private bool addTime = true;
		/// <summary>
		/// DateTime.MinValue marks an unset start and keeps OK disabled in add-time mode.
		/// </summary>
		private DateTime startTime = DateTime.MinValue;
		private TimeSpan duration = TimeSpan.Zero;

		/// <summary>
		/// Both values default to 100 when the series gives no entry at the seeded time.
		/// </summary>
		private float startValue = 100f;
		private float endValue = 100f;
		/// <summary>
		/// Static, so the interval and the fill choice persist across every dialog instance for the
		/// life of the process.
		/// </summary>
		private static int fillSeconds = 10;
		private static bool fillPoints = true;

		private DateTime valueStartTime = DateTime.MinValue;
		/// <summary>
		/// NaN until seeded from the series or typed, which keeps OK disabled in point mode.
		/// </summary>
		private float value = float.NaN;

		/// <summary>
		/// Chosen by SetTimeSpan and consumed once by OnActivated.
		/// </summary>
		private Control initialFocus = null;
		#endregion
		#region Designer Code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be
		/// disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// Only the designer container is disposed here; the controls are disposed through the
			// form's Controls collection by base.Dispose.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
        private DravoVanSoftware.Common.Visuals.Button btnOk;
        private DravoVanSoftware.Common.Visuals.Button btnCancel;
        private DravoVanSoftware.Common.Visuals.TextBox txtDuration;
        private Label labelStartTime;
        private DravoVanSoftware.Common.Visuals.TextBox txtStartTime;
        private Label labelDuration;
        private RadioButton rdoAddTime;
        private RadioButton rdoAddPoint;
        private Label labelValueStartTime;
        private DravoVanSoftware.Common.Visuals.TextBox txtValueStartTime;
        private Label labelValue;
        private DravoVanSoftware.Common.Visuals.TextBox txtValue;
        private Label labelStartValue;
        private DravoVanSoftware.Common.Visuals.TextBox txtStartValue;
        private Label labelEndValue;
        private DravoVanSoftware.Common.Visuals.TextBox txtEndValue;
        private CheckBox chkFillPoints;
        private DravoVanSoftware.Common.Visuals.TextBox txtFillSeconds;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.btnOk = new DravoVanSoftware.Common.Visuals.Button();
            this.btnCancel = new DravoVanSoftware.Common.Visuals.Button();
            this.txtDuration = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelStartTime = new System.Windows.Forms.Label();
            this.txtStartTime = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelDuration = new System.Windows.Forms.Label();
            this.rdoAddTime = new System.Windows.Forms.RadioButton();
            this.rdoAddPoint = new System.Windows.Forms.RadioButton();
            this.labelValueStartTime = new System.Windows.Forms.Label();
            this.txtValueStartTime = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelValue = new System.Windows.Forms.Label();
            this.txtValue = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelStartValue = new System.Windows.Forms.Label();
            this.txtStartValue = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelEndValue = new System.Windows.Forms.Label();
            this.txtEndValue = new DravoVanSoftware.Common.Visuals.TextBox();
            this.chkFillPoints = new System.Windows.Forms.CheckBox();
            this.txtFillSeconds = new DravoVanSoftware.Common.Visuals.TextBox();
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
            this.btnOk.Location = new System.Drawing.Point(227, 171);
            this.btnOk.Name = "btnOk";
            this.btnOk.PushStyle = true;
            this.btnOk.RightImage = null;
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 16;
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
            this.btnCancel.Location = new System.Drawing.Point(308, 171);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.PushStyle = true;
            this.btnCancel.RightImage = null;
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 17;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnCancel.TextLeftMargin = 2;
            this.btnCancel.TextRightMargin = 2;
            // 
            // txtDuration
            // 
            this.txtDuration.AcceptsReturn = false;
            this.txtDuration.AcceptsTab = false;
            this.txtDuration.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDuration.BackColor = System.Drawing.Color.White;
            this.txtDuration.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtDuration.ButtonImage = null;
            this.txtDuration.Location = new System.Drawing.Point(319, 35);
            this.txtDuration.MaxLength = 32767;
            this.txtDuration.Multiline = false;
            this.txtDuration.Name = "txtDuration";
            this.txtDuration.ReadOnly = false;
            this.txtDuration.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtDuration.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtDuration.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtDuration.Size = new System.Drawing.Size(61, 19);
            this.txtDuration.TabIndex = 4;
            this.txtDuration.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelStartTime
            // 
            this.labelStartTime.Location = new System.Drawing.Point(30, 37);
            this.labelStartTime.Name = "labelStartTime";
            this.labelStartTime.Size = new System.Drawing.Size(104, 14);
            this.labelStartTime.TabIndex = 1;
            this.labelStartTime.Text = "Start time:";
            // 
            // txtStartTime
            // 
            this.txtStartTime.AcceptsReturn = false;
            this.txtStartTime.AcceptsTab = false;
            this.txtStartTime.BackColor = System.Drawing.Color.White;
            this.txtStartTime.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtStartTime.ButtonImage = null;
            this.txtStartTime.Location = new System.Drawing.Point(136, 35);
            this.txtStartTime.MaxLength = 32767;
            this.txtStartTime.Multiline = false;
            this.txtStartTime.Name = "txtStartTime";
            this.txtStartTime.ReadOnly = false;
            this.txtStartTime.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtStartTime.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtStartTime.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtStartTime.Size = new System.Drawing.Size(61, 19);
            this.txtStartTime.TabIndex = 2;
            this.txtStartTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelDuration
            // 
            this.labelDuration.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDuration.Location = new System.Drawing.Point(213, 37);
            this.labelDuration.Name = "labelDuration";
            this.labelDuration.Size = new System.Drawing.Size(104, 14);
            this.labelDuration.TabIndex = 3;
            this.labelDuration.Text = "Duration:";
            // 
            // rdoAddTime
            // 
            this.rdoAddTime.AutoSize = true;
            this.rdoAddTime.Location = new System.Drawing.Point(14, 12);
            this.rdoAddTime.Name = "rdoAddTime";
            this.rdoAddTime.Size = new System.Drawing.Size(129, 17);
            this.rdoAddTime.TabIndex = 0;
            this.rdoAddTime.TabStop = true;
            this.rdoAddTime.Text = "Add time to data track";
            this.rdoAddTime.UseVisualStyleBackColor = true;
            // 
            // rdoAddPoint
            // 
            this.rdoAddPoint.AutoSize = true;
            this.rdoAddPoint.Location = new System.Drawing.Point(14, 110);
            this.rdoAddPoint.Name = "rdoAddPoint";
            this.rdoAddPoint.Size = new System.Drawing.Size(159, 17);
            this.rdoAddPoint.TabIndex = 11;
            this.rdoAddPoint.TabStop = true;
            this.rdoAddPoint.Text = "Add new value to data track";
            this.rdoAddPoint.UseVisualStyleBackColor = true;
            // 
            // labelValueStartTime
            // 
            this.labelValueStartTime.Location = new System.Drawing.Point(30, 135);
            this.labelValueStartTime.Name = "labelValueStartTime";
            this.labelValueStartTime.Size = new System.Drawing.Size(104, 14);
            this.labelValueStartTime.TabIndex = 12;
            this.labelValueStartTime.Text = "Time:";
            // 
            // txtValueStartTime
            // 
            this.txtValueStartTime.AcceptsReturn = false;
            this.txtValueStartTime.AcceptsTab = false;
            this.txtValueStartTime.BackColor = System.Drawing.Color.White;
            this.txtValueStartTime.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtValueStartTime.ButtonImage = null;
            this.txtValueStartTime.Location = new System.Drawing.Point(136, 133);
            this.txtValueStartTime.MaxLength = 32767;
            this.txtValueStartTime.Multiline = false;
            this.txtValueStartTime.Name = "txtValueStartTime";
            this.txtValueStartTime.ReadOnly = false;
            this.txtValueStartTime.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtValueStartTime.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtValueStartTime.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtValueStartTime.Size = new System.Drawing.Size(61, 19);
            this.txtValueStartTime.TabIndex = 13;
            this.txtValueStartTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelValue
            // 
            this.labelValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelValue.Location = new System.Drawing.Point(213, 135);
            this.labelValue.Name = "labelValue";
            this.labelValue.Size = new System.Drawing.Size(104, 14);
            this.labelValue.TabIndex = 14;
            this.labelValue.Text = "Value:";
            // 
            // txtValue
            // 
            this.txtValue.AcceptsReturn = false;
            this.txtValue.AcceptsTab = false;
            this.txtValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtValue.BackColor = System.Drawing.Color.White;
            this.txtValue.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtValue.ButtonImage = null;
            this.txtValue.Location = new System.Drawing.Point(319, 133);
            this.txtValue.MaxLength = 32767;
            this.txtValue.Multiline = false;
            this.txtValue.Name = "txtValue";
            this.txtValue.ReadOnly = false;
            this.txtValue.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtValue.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtValue.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtValue.Size = new System.Drawing.Size(61, 19);
            this.txtValue.TabIndex = 15;
            this.txtValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelStartValue
            // 
            this.labelStartValue.Location = new System.Drawing.Point(30, 60);
            this.labelStartValue.Name = "labelStartValue";
            this.labelStartValue.Size = new System.Drawing.Size(104, 14);
            this.labelStartValue.TabIndex = 5;
            this.labelStartValue.Text = "Start value:";
            // 
            // txtStartValue
            // 
            this.txtStartValue.AcceptsReturn = false;
            this.txtStartValue.AcceptsTab = false;
            this.txtStartValue.BackColor = System.Drawing.Color.White;
            this.txtStartValue.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtStartValue.ButtonImage = null;
            this.txtStartValue.Location = new System.Drawing.Point(136, 58);
            this.txtStartValue.MaxLength = 32767;
            this.txtStartValue.Multiline = false;
            this.txtStartValue.Name = "txtStartValue";
            this.txtStartValue.ReadOnly = false;
            this.txtStartValue.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtStartValue.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtStartValue.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtStartValue.Size = new System.Drawing.Size(61, 19);
            this.txtStartValue.TabIndex = 6;
            this.txtStartValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelEndValue
            // 
            this.labelEndValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelEndValue.Location = new System.Drawing.Point(213, 60);
            this.labelEndValue.Name = "labelEndValue";
            this.labelEndValue.Size = new System.Drawing.Size(104, 14);
            this.labelEndValue.TabIndex = 7;
            this.labelEndValue.Text = "End value:";
            // 
            // txtEndValue
            // 
            this.txtEndValue.AcceptsReturn = false;
            this.txtEndValue.AcceptsTab = false;
            this.txtEndValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEndValue.BackColor = System.Drawing.Color.White;
            this.txtEndValue.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtEndValue.ButtonImage = null;
            this.txtEndValue.Location = new System.Drawing.Point(319, 58);
            this.txtEndValue.MaxLength = 32767;
            this.txtEndValue.Multiline = false;
            this.txtEndValue.Name = "txtEndValue";
            this.txtEndValue.ReadOnly = false;
            this.txtEndValue.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtEndValue.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtEndValue.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtEndValue.Size = new System.Drawing.Size(61, 19);
            this.txtEndValue.TabIndex = 8;
            this.txtEndValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // chkFillPoints
            // 
            this.chkFillPoints.AutoSize = true;
            this.chkFillPoints.Location = new System.Drawing.Point(33, 85);
            this.chkFillPoints.Name = "chkFillPoints";
            this.chkFillPoints.Size = new System.Drawing.Size(233, 17);
            this.chkFillPoints.TabIndex = 9;
            this.chkFillPoints.Text = "Create data points along new section every:";
            this.chkFillPoints.UseVisualStyleBackColor = true;
            // 
            // txtFillSeconds
            // 
            this.txtFillSeconds.AcceptsReturn = false;
            this.txtFillSeconds.AcceptsTab = false;
            this.txtFillSeconds.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFillSeconds.BackColor = System.Drawing.Color.White;
            this.txtFillSeconds.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtFillSeconds.ButtonImage = null;
            this.txtFillSeconds.Location = new System.Drawing.Point(319, 83);
            this.txtFillSeconds.MaxLength = 32767;
            this.txtFillSeconds.Multiline = false;
            this.txtFillSeconds.Name = "txtFillSeconds";
            this.txtFillSeconds.ReadOnly = false;
            this.txtFillSeconds.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtFillSeconds.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtFillSeconds.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtFillSeconds.Size = new System.Drawing.Size(61, 19);
            this.txtFillSeconds.TabIndex = 10;
            this.txtFillSeconds.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // AddData
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(393, 199);
            this.Controls.Add(this.rdoAddPoint);
            this.Controls.Add(this.labelValue);
            this.Controls.Add(this.txtFillSeconds);
            this.Controls.Add(this.txtValueStartTime);
            this.Controls.Add(this.chkFillPoints);
            this.Controls.Add(this.txtValue);
            this.Controls.Add(this.labelEndValue);
            this.Controls.Add(this.labelValueStartTime);
            this.Controls.Add(this.txtEndValue);
            this.Controls.Add(this.labelStartValue);
            this.Controls.Add(this.txtStartValue);
            this.Controls.Add(this.rdoAddTime);
            this.Controls.Add(this.labelDuration);
            this.Controls.Add(this.labelStartTime);
            this.Controls.Add(this.txtStartTime);
            this.Controls.Add(this.txtDuration);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddData";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Add";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion
	}
}
