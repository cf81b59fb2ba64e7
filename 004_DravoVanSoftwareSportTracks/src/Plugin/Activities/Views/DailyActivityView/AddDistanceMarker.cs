/*
 * A dialog that collects one distance, for either a single distance marker or a repeating marker
 * interval, and hands it back in meters through DistanceMeters and Repeating. Typed text is parsed
 * in the distance units of the activity's category and then rewritten in those units when the box
 * loses focus. The two radio buttons and their text boxes drive each other: typing in a box
 * selects its radio, and selecting a radio moves the text across and clears the other box.
 * Activity is read by parsing, by the interval count in the repeating label and by the OK checks,
 * so set it before the dialog is used. On OK, focus is moved to force validation, ProcessOkButton
 * checks the value, and only then does the form close.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView
{
    /// <summary>
    /// Form for adding a new distance marker
    /// </summary>
    internal class AddDistanceMarker : Form
    {
        //save off window size for next time the window is opened
        private static Size windowSize = new Size(430, 220);

        /// <summary>
        /// Passed by ref to each parse, so the parse can replace it; whatever it holds afterwards
        /// is the unit DistanceText uses for display.
        /// </summary>
        private Length.Units enteredUnits = Length.Units.Mile; //default if we can't figure out what they are using
        private IContainer components;

        private DravoVanSoftware.Common.Visuals.Button btnOk;
        private DravoVanSoftware.Common.Visuals.Button btnCancel;
        private System.Windows.Forms.Label labelDistanceSingle;
        private DravoVanSoftware.Common.Visuals.TextBox txtDistanceSingle;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.RadioButton radioAddSingle;
        private System.Windows.Forms.RadioButton radioCreateRepeating;
        private System.Windows.Forms.Label labelDistanceRepeating;
        private DravoVanSoftware.Common.Visuals.TextBox txtDistanceRepeating;

        private ITheme theme;
        private IActivity activity;
        private bool bRepeating;
        /// <summary>
        /// One value shared by both text boxes, so it holds whichever box was validated last.
        /// </summary>
        private float enteredMeters;

        /// <summary>
        /// Constructor
        /// </summary>
        public AddDistanceMarker()
        {
            InitializeComponent();

            Icon = Resources.Icon_16_DocumentAdd;
            radioAddSingle.Text = Resources.UI_Views_Activities_AddDistanceMarker_radioAddSingle_Text;
            labelDistanceSingle.Text = CommonResources.Text.LabelDistance + ":";
            labelDistanceRepeating.Text = CommonResources.Text.LabelDistance + ":";
            btnOk.Text = CommonResources.Text.ActionOk;
            btnCancel.Text = CommonResources.Text.ActionCancel;
            this.Text = Resources.UI_Views_Activities_AddDistanceMarker_Title;
            radioAddSingle.CheckedChanged += radioAddSingle_CheckedChanged;
            txtDistanceSingle.TextChanged += txtDistanceSingle_TextChanged;
            txtDistanceSingle.Validated += txtDistanceSingle_Validated;
            radioCreateRepeating.CheckedChanged += radioCreateRepeating_CheckedChanged;
            txtDistanceRepeating.TextChanged += txtDistanceRepeating_TextChanged;
            txtDistanceRepeating.Validated += txtDistanceRepeating_Validated;
            btnOk.Click += btnOk_Click;
            btnCancel.Click += btnCancel_Click;

            RefreshRepeatingRadioText();

            //load from previous session
            Size = windowSize;
        }

        /// <summary>
        /// The activity we're editing
        /// </summary>
        public IActivity Activity
        {
            set
            {
                activity = value;
                // Resets the display units; the value must be non-null because its Category is
                // read straight away.
                enteredUnits = activity.Category.DistanceUnits;
            }
            get
            {
                return activity;
            }
        }

        /// <summary>
        /// The distance the user has a entered into the text box
        /// </summary>
        public float DistanceMeters
        {
            get
            {
                return enteredMeters;
            }
            set
            {
                // NaN is stored as 0, which DistanceText shows as an empty box.
                if (Single.IsNaN(value))
                    value = 0;

                enteredMeters = value;
                // Setting the text raises TextChanged, which selects the single-marker radio when
                // the text is non-empty.
                txtDistanceSingle.Text = DistanceText;
            }
        }

        /// <summary>
        /// Whether or not the user is choosing repeating distance markers 
        /// </summary>
        public bool Repeating
        {
            get { return bRepeating; }
        }

        /// <summary>
        /// Update visual elements after theme change.
        /// </summary>
        public void ThemeChanged(ITheme theme)
        {
            this.theme = theme;
            this.BackColor = theme.Control;
            radioAddSingle.ForeColor = theme.ControlText;
            labelDistanceSingle.ForeColor = theme.ControlText;
            txtDistanceSingle.ThemeChanged(theme);
            radioCreateRepeating.ForeColor = theme.ControlText;
            labelDistanceRepeating.ForeColor = theme.ControlText;
            txtDistanceRepeating.ThemeChanged(theme);
        }

        /// <summary>
        /// Handler for standard Paint event
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Uses the theme from the last ThemeChanged call.
            MessageDialog.DrawButtonRowBackground(e.Graphics, this, theme);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnOk = new DravoVanSoftware.Common.Visuals.Button();
            this.btnCancel = new DravoVanSoftware.Common.Visuals.Button();
            this.labelDistanceSingle = new System.Windows.Forms.Label();
            this.txtDistanceSingle = new DravoVanSoftware.Common.Visuals.TextBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.radioAddSingle = new System.Windows.Forms.RadioButton();
            this.radioCreateRepeating = new System.Windows.Forms.RadioButton();
            this.labelDistanceRepeating = new System.Windows.Forms.Label();
            this.txtDistanceRepeating = new DravoVanSoftware.Common.Visuals.TextBox();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.BackColor = System.Drawing.Color.Transparent;
            this.btnOk.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnOk.CenterImage = null;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.HyperlinkStyle = false;
            this.btnOk.ImageMargin = 2;
            this.btnOk.LeftImage = null;
            this.btnOk.Location = new System.Drawing.Point(256, 160);
            this.btnOk.Name = "btnOk";
            this.btnOk.PushStyle = true;
            this.btnOk.RightImage = null;
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 5;
            this.btnOk.Text = "Ok";
            this.btnOk.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnOk.TextLeftMargin = 2;
            this.btnOk.TextRightMargin = 2;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnCancel.CenterImage = null;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.HyperlinkStyle = false;
            this.btnCancel.ImageMargin = 2;
            this.btnCancel.LeftImage = null;
            this.btnCancel.Location = new System.Drawing.Point(337, 160);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.PushStyle = true;
            this.btnCancel.RightImage = null;
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnCancel.TextLeftMargin = 2;
            this.btnCancel.TextRightMargin = 2;
            // 
            // labelDistanceSingle
            // 
            this.labelDistanceSingle.Location = new System.Drawing.Point(46, 37);
            this.labelDistanceSingle.Name = "labelDistanceSingle";
            this.labelDistanceSingle.Size = new System.Drawing.Size(112, 16);
            this.labelDistanceSingle.TabIndex = 0;
            this.labelDistanceSingle.Text = "Distance:";
            // 
            // txtDistanceSingle
            // 
            this.txtDistanceSingle.AcceptsReturn = false;
            this.txtDistanceSingle.AcceptsTab = false;
            this.txtDistanceSingle.BackColor = System.Drawing.Color.White;
            this.txtDistanceSingle.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.txtDistanceSingle.ButtonImage = null;
            this.txtDistanceSingle.Location = new System.Drawing.Point(161, 35);
            this.txtDistanceSingle.Multiline = false;
            this.txtDistanceSingle.Name = "txtDistanceSingle";
            this.txtDistanceSingle.ReadOnly = false;
            this.txtDistanceSingle.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtDistanceSingle.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtDistanceSingle.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtDistanceSingle.Size = new System.Drawing.Size(87, 19);
            this.txtDistanceSingle.TabIndex = 1;
            this.txtDistanceSingle.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // radioAddSingle
            // 
            this.radioAddSingle.Checked = true;
            this.radioAddSingle.Location = new System.Drawing.Point(15, 12);
            this.radioAddSingle.Name = "radioAddSingle";
            this.radioAddSingle.Size = new System.Drawing.Size(382, 18);
            this.radioAddSingle.TabIndex = 7;
            this.radioAddSingle.TabStop = true;
            this.radioAddSingle.Text = "Add a single marker";
            this.radioAddSingle.UseVisualStyleBackColor = true;
            // 
            // radioCreateRepeating
            // 
            this.radioCreateRepeating.Location = new System.Drawing.Point(15, 69);
            this.radioCreateRepeating.Name = "radioCreateRepeating";
            this.radioCreateRepeating.Size = new System.Drawing.Size(382, 18);
            this.radioCreateRepeating.TabIndex = 2;
            this.radioCreateRepeating.Text = "Create repeating markers";
            this.radioCreateRepeating.UseVisualStyleBackColor = true;
            // 
            // labelDistanceRepeating
            // 
            this.labelDistanceRepeating.Location = new System.Drawing.Point(46, 94);
            this.labelDistanceRepeating.Name = "labelDistanceRepeating";
            this.labelDistanceRepeating.Size = new System.Drawing.Size(112, 16);
            this.labelDistanceRepeating.TabIndex = 3;
            this.labelDistanceRepeating.Text = "Distance:";
            // 
            // txtDistanceRepeating
            // 
            this.txtDistanceRepeating.AcceptsReturn = false;
            this.txtDistanceRepeating.AcceptsTab = false;
            this.txtDistanceRepeating.BackColor = System.Drawing.Color.White;
            this.txtDistanceRepeating.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.txtDistanceRepeating.ButtonImage = null;
            this.txtDistanceRepeating.Location = new System.Drawing.Point(161, 92);
            this.txtDistanceRepeating.Multiline = false;
            this.txtDistanceRepeating.Name = "txtDistanceRepeating";
            this.txtDistanceRepeating.ReadOnly = false;
            this.txtDistanceRepeating.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtDistanceRepeating.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtDistanceRepeating.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtDistanceRepeating.Size = new System.Drawing.Size(87, 19);
            this.txtDistanceRepeating.TabIndex = 4;
            this.txtDistanceRepeating.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // AddDistanceMarker
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(424, 188);
            this.Controls.Add(this.radioCreateRepeating);
            this.Controls.Add(this.labelDistanceRepeating);
            this.Controls.Add(this.txtDistanceRepeating);
            this.Controls.Add(this.radioAddSingle);
            this.Controls.Add(this.labelDistanceSingle);
            this.Controls.Add(this.txtDistanceSingle);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddDistanceMarker";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Add Distance Marker";
            this.ResumeLayout(false);
        }

        #endregion

        #region Event handlers

        //user chose to add single distance marker
        void radioAddSingle_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged also fires when the radio is unchecked, so only the newly checked
            // side acts.
            if (radioAddSingle.Checked)
            {
                //we may have had repeating marker text, but now we don't so move it back
                if ((txtDistanceSingle.Text.Length == 0) && (txtDistanceRepeating.Text.Length != 0))
                    txtDistanceSingle.Text = txtDistanceRepeating.Text;

                // Clearing the box raises its TextChanged, which refreshes the repeating label
                // with no interval count.
                txtDistanceRepeating.Text = "";
                bRepeating = false;
                RefreshRepeatingRadioText();
            }
        }

        //user typed something into the single distance marker text box
        void txtDistanceSingle_TextChanged(object sender, EventArgs e)
        {
            // Checks the radio only when it isn't already checked. Doing so runs
            // radioAddSingle_CheckedChanged, which clears the repeating box.
            if (txtDistanceSingle.Text.Length > 0 && !radioAddSingle.Checked)
                radioAddSingle.Checked = true;
        }

        //user has entered a new distance and is tabbing out of the text box
        void txtDistanceSingle_Validated(object sender, EventArgs e)
        {
            try
            {
                enteredUnits = activity.Category.DistanceUnits;
                float kept = enteredMeters;
                // Negative input is clamped to 0, which clears the box. If parsing throws, the
                // assignment is skipped and the previous value stays. Math.Max returns NaN when
                // given NaN, hence the check on the next line.
                enteredMeters = (float)Math.Max(0, Length.ParseDistanceMeters(txtDistanceSingle.Text, ref enteredUnits));
                if (float.IsNaN(enteredMeters)) enteredMeters = kept; // an empty box reads as NaN
            }
            catch { }
            // Rewrites the box from the stored meters, so the box shows the last accepted value in
            // the current units even after bad input.
            txtDistanceSingle.Text = DistanceText;
        }

        //user chose to add repeating markers
        void radioCreateRepeating_CheckedChanged(object sender, EventArgs e)
        {
            if (radioCreateRepeating.Checked)
            {
                //we may have had single marker text, now that they want repeating we can use that text
                if ((txtDistanceRepeating.Text.Length == 0) && (txtDistanceSingle.Text.Length != 0))
                    txtDistanceRepeating.Text = txtDistanceSingle.Text;

                // The emptied box leaves the radios alone because its TextChanged acts only on
                // non-empty text.
                txtDistanceSingle.Text = "";
                bRepeating = true;
            }            
        }

        //user typed something into the repeating marker text box
        void txtDistanceRepeating_TextChanged(object sender, EventArgs e)
        {
            if (txtDistanceRepeating.Text.Length > 0 && !radioCreateRepeating.Checked)
                radioCreateRepeating.Checked = true;

            // The label is recomputed on every keystroke, including for text that is not yet a
            // valid distance.
            RefreshRepeatingRadioText();
        }

        //user has entered a new distance and is tabbing out of the text box
        void txtDistanceRepeating_Validated(object sender, EventArgs e)
        {
            try
            {
                enteredUnits = activity.Category.DistanceUnits;
                float kept = enteredMeters;
                // Same parse and clamp as the single box, and it writes the same shared
                // enteredMeters.
                enteredMeters = (float)Math.Max(0, Length.ParseDistanceMeters(txtDistanceRepeating.Text, ref enteredUnits));
                if (float.IsNaN(enteredMeters)) enteredMeters = kept; // an empty box reads as NaN
            }
            catch { }
            txtDistanceRepeating.Text = DistanceText;
        }

        //user clicked ok
        void btnOk_Click(object sender, EventArgs e)
        {
            //force text box to validate and lose focus in case user didn't click off of text box
            if (!btnOk.Focus())
                return;

            //it is OK to close window
            if (ProcessOkButton())
            {
                // The size is remembered only when the dialog actually closes, so a rejected OK
                // keeps the form open with its current size.
                windowSize = Size;
                DialogResult = btnOk.DialogResult;
                Close();
            }
        }

        //user clicked cancel
        void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancel closes without any checks but still remembers the window size.
            windowSize = Size;
            DialogResult = btnCancel.DialogResult;
            Close();
        }

        #endregion

        /// <summary>
        /// Handler for when user pressed one of the OK buttons, this is where we'd ask users if they're sure, or if the data 
        /// is valid before the window closes
        /// </summary>
        /// <returns>true to close Dialog box and fire OK button, false to keep open</returns>
        protected virtual bool ProcessOkButton()
        {
            //distance must be entered
            if (enteredMeters == 0)
            {
                    // Zero covers an empty box, text that never parsed and clamped negative input,
                    // in either mode.
                    MessageDialog.Show(Resources.UI_Views_Activities_AddDistanceMarker_Error_DistanceEmpty, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false; //keep window open
            }

            //distance must be long enough to actually get to the marker
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            // The total distance comes from the activity info cache. A value equal to the total is
            // allowed.
            if (enteredMeters > info.DistanceMeters)
            {
                MessageDialog.Show(Resources.UI_Views_Activities_AddDistanceMarker_Error_DistanceTooLong, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false; //keep window open
            }

            //for single distance markers, make sure there isn't already one there
            if( !bRepeating )
            {
                // Markers are compared by whole meters. For example, 1609.3 and 1609.9 both floor
                // to 1609 and count as the same spot, while 1609.9 and 1610.1 do not. Repeating
                // intervals skip this check.
                double meters = Math.Floor(enteredMeters);
                foreach (float marker in activity.DistanceMarkersMeters)
                {
                    //if there's already a marker there
                    if (Math.Floor(marker) == meters)
                    {
                        MessageDialog.Show(Resources.UI_Views_Activities_AddDistanceMarker_Error_AlreadyExists, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }                
            }
            
            return true;
        }

        /// <summary>
        /// Updates what the radio button is called
        /// </summary>
        private void RefreshRepeatingRadioText()
        {
            // Parses the repeating box into a local, so enteredMeters is left untouched. If
            // parsing throws, including when Activity is not set yet as in the constructor, the
            // value stays 0.
            double enteredDistMeters = 0;
            try
            {
                enteredUnits = activity.Category.DistanceUnits;
                enteredDistMeters = (float)Math.Max(0, Length.ParseDistanceMeters(txtDistanceRepeating.Text, ref enteredUnits));
            }
            catch { }

            string strIntervals = "";

            // A NaN result fails this test too, so no interval count is shown for it.
            if (enteredDistMeters > 0)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);

                // The count is how many whole intervals fit. For example, a 10000 m activity with
                // a 1609.344 m interval gives 6.21, which floors to 6 and shows "6 ". An interval
                // longer than the activity gives 0, which shows no number.
                int intervals = (int)Math.Floor(info.DistanceMeters / enteredDistMeters);
                if (intervals > 0)
                    strIntervals = intervals.ToString() + " ";
            }
            // The count, or an empty string, fills the placeholder in the localized label.
            radioCreateRepeating.Text = String.Format(Resources.UI_Views_Activities_AddDistanceMarker_radioCreateRepeating_Text, strIntervals);
        }

        /// <summary>
        /// Text to display for the distance in the current units they are using, from km to mile, m to yard, etc.
        /// </summary>
        private string DistanceText
        {
            get
            {
                // Zero and negative values show as an empty box rather than "0".
                if (enteredMeters <= 0)
                    return "";

                // Converts meters into the current units before formatting, for example 1609.344 m
                // becomes 1 when the units are miles.
                double val = Length.Convert(enteredMeters, Length.Units.Meter, enteredUnits);
                return Length.ToString(val, enteredUnits, "u");
            }
        }
    }
}
