/*
 * A dialog where the user enters either one distance marker or a repeating marker interval for an
 * activity. Typed text is parsed into meters using the activity category's distance units. The two
 * radio and text box pairs exclude each other: typing in a box checks its radio, and checking a
 * radio moves text across and clears the other box. When a box is validated, its text is parsed
 * into the shared enteredMeters and then rewritten in a standard format. OK runs ProcessOkButton
 * before closing, and the caller then reads DistanceMeters and Repeating.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
    internal class AddDistanceMarker : Form
    {
        public AddDistanceMarker()
        {
            InitializeComponent();

            radioAddSingle.Text = Properties.Resources.UI_Views_Activities_AddDistanceMarker_radioAddSingle_Text;
            labelDistanceSingle.Text = CommonResources.Text.LabelDistance + ":";
            labelDistanceRepeating.Text = CommonResources.Text.LabelDistance + ":";
            btnOk.Text = CommonResources.Text.ActionOk;
            btnCancel.Text = CommonResources.Text.ActionCancel;
            this.Text = Properties.Resources.UI_Views_Activities_AddDistanceMarker_Title;

            radioAddSingle.CheckedChanged += new EventHandler(radioAddSingle_CheckedChanged);
            txtDistanceSingle.TextChanged += new EventHandler(txtDistanceSingle_TextChanged);
            txtDistanceSingle.Validated += new EventHandler(txtDistanceSingle_Validated);

            radioCreateRepeating.CheckedChanged += new EventHandler(radioCreateRepeating_CheckedChanged);
            txtDistanceRepeating.TextChanged += new EventHandler(txtDistanceRepeating_TextChanged);
            txtDistanceRepeating.Validated += new EventHandler(txtDistanceRepeating_Validated);

            btnOk.Click += new EventHandler(btnOk_Click);
            btnCancel.Click += new EventHandler(btnCancel_Click);

            RefreshRepeatingRadioText();

            // Restore our previous size, if one exists
            Size = windowSize;
        }

        #region Properties
        /// <summary>
        /// Set this before DistanceMeters or any text entry, because the handlers and DistanceText
        /// read the activity's category units.
        /// </summary>
        public IActivity Activity
        {
            get { return activity; }
            set
            {
                activity = value;
                // Resetting enteredUnits here means DistanceText formats in the category's units
                // until a parse replaces them.
                enteredUnits = activity.Category.DistanceUnits;
            }
        }

        /// <summary>
        /// A NaN input becomes 0, which DistanceText shows as an empty box and which
        /// ProcessOkButton rejects.
        /// </summary>
        public float DistanceMeters
        {
            get { return enteredMeters; }
            set
            {
                if (float.IsNaN(value)) value = 0.0f;
                enteredMeters = value;
                // Assigning the text fires txtDistanceSingle_TextChanged, which checks the
                // single-marker radio when the text is non-empty.
                txtDistanceSingle.Text = DistanceText;
            }
        }

        /// <summary>
        /// True only while the repeating radio was the last one checked.
        /// </summary>
        public bool Repeating
        {
            get { return bRepeating; }
        }
        #endregion

        #region Public Methods
        public void ThemeChanged(ITheme theme)
        {
            // The stored theme is read later by OnPaint for the button row background.
            this.theme = theme;
            BackColor = theme.Control;

            radioAddSingle.ForeColor = theme.ControlText;
            labelDistanceSingle.ForeColor = theme.ControlText;
            txtDistanceSingle.ThemeChanged(theme);

            radioCreateRepeating.ForeColor = theme.ControlText;
            labelDistanceRepeating.ForeColor = theme.ControlText;
            txtDistanceRepeating.ThemeChanged(theme);
        }
        #endregion

        #region Form Overrides
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            MessageDialog.DrawButtonRowBackground(e.Graphics, ClientRectangle, theme);
        }
        #endregion

        #region Radio/Checkbox Events

        /// <summary>
        /// Carries repeating text over only when the single box is empty. Clearing the repeating
        /// box fires its TextChanged handler, which refreshes the count label without rechecking
        /// the repeating radio. enteredMeters is left as it was.
        /// </summary>
        private void radioAddSingle_CheckedChanged(object sender, EventArgs e)
        {
            if (radioAddSingle.Checked)
            {
                if (txtDistanceSingle.Text.Length == 0 && txtDistanceRepeating.Text.Length != 0)
                {
                    txtDistanceSingle.Text = txtDistanceRepeating.Text;
                }
                txtDistanceRepeating.Text = "";
                bRepeating = false;
                RefreshRepeatingRadioText();
            }
        }

        private void txtDistanceSingle_TextChanged(object sender, EventArgs e)
        {
            // Checking the radio here fires radioAddSingle_CheckedChanged, which clears the
            // repeating box.
            if (txtDistanceSingle.Text.Length > 0 && !radioAddSingle.Checked) radioAddSingle.Checked = true;
        }

        private void txtDistanceSingle_Validated(object sender, EventArgs e)
        {
            try
            {
                // Units are reset before parsing, so text without units is read in the category's
                // units. Because they are passed by ref, the parser may replace them, and the text
                // is then reformatted in whatever units it leaves.
                enteredUnits = activity.Category.DistanceUnits;
                // Negative input clamps to 0, so "-5" leaves the box empty. If the parse throws,
                // enteredMeters keeps its earlier value and the text reverts to that value.
                enteredMeters = (float)Math.Max(0.0, Length.ParseDistanceMeters(txtDistanceSingle.Text, ref enteredUnits));
            }
            catch {}
            txtDistanceSingle.Text = DistanceText;
        }

        private void radioCreateRepeating_CheckedChanged(object sender, EventArgs e)
        {
            if (radioCreateRepeating.Checked)
            {
                if (txtDistanceRepeating.Text.Length == 0 && txtDistanceSingle.Text.Length != 0)
                {
                    txtDistanceRepeating.Text = txtDistanceSingle.Text;
                }
                // Clearing the single box does not touch enteredMeters. The repeating text set
                // above fires its TextChanged handler, which refreshes the count label.
                txtDistanceSingle.Text = "";
                bRepeating = true;
            }
        }

        private void txtDistanceRepeating_TextChanged(object sender, EventArgs e)
        {
            if (txtDistanceRepeating.Text.Length > 0 && !radioCreateRepeating.Checked) radioCreateRepeating.Checked = true;
            // Runs on every keystroke so the marker count in the radio label follows the typed
            // interval.
            RefreshRepeatingRadioText();
        }

        private void txtDistanceRepeating_Validated(object sender, EventArgs e)
        {
            try
            {
                enteredUnits = activity.Category.DistanceUnits;
                enteredMeters = (float)Math.Max(0.0, Length.ParseDistanceMeters(txtDistanceRepeating.Text, ref enteredUnits));
            }
            catch {}
            txtDistanceRepeating.Text = DistanceText;
        }
        #endregion
        
        #region Button Events
        private void btnOk_Click(object sender, EventArgs e)
        {
            if (ProcessOkButton())
            {
                // The size is saved only when validation passes, so a rejected OK leaves
                // windowSize unchanged.
                windowSize = Size;
                DialogResult = btnOk.DialogResult;
                Close();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            windowSize = this.Size;
            DialogResult = btnCancel.DialogResult;
            this.Close();
        }

        /// <summary>
        /// Handler for processing OkButton.  Return true to close the dialog, false otherwise.
        /// </summary>
        protected virtual bool ProcessOkButton()
        {
            // Zero covers an empty box, negative input, NaN, and a dialog where nothing was ever
            // parsed.
            if (enteredMeters == 0.0f)
            {
                MessageDialog.Show(
                    Properties.Resources.UI_Views_Activities_AddDistanceMarker_Error_DistanceEmpty,
                    this.Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }

            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            // The distance is compared with the activity's total, so a marker past the end is
            // refused.
            if (enteredMeters > info.DistanceMeters)
            {
                MessageDialog.Show(
                    Properties.Resources.UI_Views_Activities_AddDistanceMarker_Error_DistanceTooLong,
                    this.Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }

            // The duplicate check applies only to single markers. It compares whole meters: 1000.4
            // and 1000.9 both floor to 1000 and are refused, while 999.9 and 1000.0 are allowed.
            if (!bRepeating)
            {
                // Prevent two markers with the same marker displayed, since once can be hidden behind the other on the UI
                // but if either of them get deleted, this can be confusing
                float meterRemainder = (float)Math.Floor(enteredMeters);

                foreach (float existingMarker in activity.DistanceMarkersMeters)
                {
                    float intExistingMarker = (float)existingMarker;

                    if (Math.Floor(intExistingMarker) == meterRemainder)
                    {
                        MessageDialog.Show(
                            Properties.Resources.UI_Views_Activities_AddDistanceMarker_Error_AlreadyExists,
                            this.Text,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Parses the repeating box on its own, without touching enteredMeters, but it does
        /// overwrite enteredUnits. A parse failure, including one from no activity being set yet
        /// when the constructor calls it, leaves meters at 0.
        /// </summary>
        private void RefreshRepeatingRadioText()
        {
            double meters = 0.0;

            try
            {
                enteredUnits = activity.Category.DistanceUnits;
                meters = (float)Math.Max(0.0, Length.ParseDistanceMeters(txtDistanceRepeating.Text, ref enteredUnits));
            }
            catch {}

            string markerCount = "";
            if (meters > 0)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                
                // Example: a 10500 m activity with a 2000 m interval gives floor(5.25) = 5, so the
                // label is formatted with "5 ". A count of 0 leaves the placeholder empty.
                int count = (int)Math.Floor(info.DistanceMeters / meters);

                if (count > 0)
                {
                    markerCount = count.ToString() + " ";
                }
            }

            radioCreateRepeating.Text = String.Format(Properties.Resources.UI_Views_Activities_AddDistanceMarker_radioCreateRepeating_Text, markerCount);
        }

        /// <summary>
        /// Converts enteredMeters into enteredUnits with that unit's default decimal precision.
        /// Zero or less gives an empty string, so the boxes show nothing for unset values.
        /// </summary>
        private string DistanceText
        {
            get
            {
                if (enteredMeters <= 0)
                    return "";

                return Length.ToString(
                    Length.Convert(enteredMeters, Length.Units.Meter, enteredUnits),
                    enteredUnits,
                    "N" + Length.DefaultDecimalPrecision(enteredUnits) + "u");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// The designer-set texts here are replaced by resource strings in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddDistanceMarker));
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
            this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnOk.BackColor = System.Drawing.Color.Transparent;
            this.btnOk.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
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
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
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
            this.txtDistanceSingle.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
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
            this.txtDistanceRepeating.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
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
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddDistanceMarker";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Add Distance Marker";
            this.ResumeLayout(false);

        }
        #endregion

        #region Members
        private static Size windowSize = new Size(430, 220);

        private ITheme theme;
        private IActivity activity;
        private bool bRepeating;
        /// <summary>
        /// Both text boxes write this single field, so it holds the last value validated from
        /// whichever box.
        /// </summary>
        private float enteredMeters;
        /// <summary>
        /// Kilometer applies only until Activity is set.
        /// </summary>
        private Length.Units enteredUnits = Length.Units.Kilometer;

        // Controls
        private IContainer components;
        private DravoVanSoftware.Common.Visuals.Button btnOk;
        private DravoVanSoftware.Common.Visuals.Button btnCancel;
        private Label labelDistanceSingle;
        private DravoVanSoftware.Common.Visuals.TextBox txtDistanceSingle;
        private ToolTip toolTip;
        private RadioButton radioAddSingle;
        private RadioButton radioCreateRepeating;
        private Label labelDistanceRepeating;
        private DravoVanSoftware.Common.Visuals.TextBox txtDistanceRepeating;
        #endregion
    }
}
