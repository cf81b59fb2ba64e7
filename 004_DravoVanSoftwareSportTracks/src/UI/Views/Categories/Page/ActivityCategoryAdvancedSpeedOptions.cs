#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Util;

#endregion

namespace DravoVanSoftware.SportTracks.UI.Views.Categories.Page
{
    /// <summary>
    /// Gives advanced (probably infrequently used) options for speed/pace values.
    /// </summary>
    partial class ActivityCategoryAdvancedSpeedOptions : Form
    {
        /// <summary>
        /// Creates a form for editing speed information.
        /// </summary>
        public ActivityCategoryAdvancedSpeedOptions()
        {
            // The controls must exist before the accessors below wrap them, and the accessors must
            // exist before RefreshControls uses them.
            InitializeComponent();

            Text = Properties.Resources.UI_Views_Categories_Page_ActivityCategoryAdvancedSpeedOptions_Title;

            distanceLabel.Text = CommonResources.Text.LabelDistance + ":";
            distanceUnitsLabel.Text = Properties.Resources.UI_Views_Settings_Page_DisplayPage_labelUnits_Text + ":";

            okButton.Text = CommonResources.Text.ActionOk;
            cancelButton.Text = CommonResources.Text.ActionCancel;

            // The accessor is given this property name as a string, so renaming PaceDistanceValue
            // without changing the string breaks the link.
            distanceModelAccessor = new TextBoxFloatModelAccessor(distanceTextBox, this, "PaceDistanceValue");
            distanceModelAccessor.DisplayEmptyAsBlank = false;
            // Blank text counts as a distance of 0, and 0 is also the lowest value accepted.
            distanceModelAccessor.EmptyValue = 0;
            distanceModelAccessor.MinimumValue = 0;
            // The sample follows every keystroke by reading the raw text, before the typed value
            // reaches PaceDistance.
            distanceTextBox.TextChanged += delegate(object sender, EventArgs e)
            {
                RefreshSampleText();
            };

            // The accessor is linked by the name "PaceDistanceValueUnits"; the units offered come
            // from ActivityCategoryDetailsPage.AvailableDistanceUnits.
            unitsModelAccessor = new LengthUnitsAccessor(distanceUnitsTextBox,
                this, "PaceDistanceValueUnits",
                ActivityCategoryDetailsPage.AvailableDistanceUnits);
            distanceUnitsTextBox.ButtonClick += delegate(object sender, EventArgs e)
            {
                // Passes whatever theme ThemeChanged last stored.
                unitsModelAccessor.SelectFromList(theme);
            };

            // Hook up button events
            okButton.Click += new EventHandler(OnOkButtonClick);
            cancelButton.Click += new EventHandler(OnCancelButtonClick);

            // Shows the default pace distance until a caller sets PaceDistance.
            RefreshControls();

            // This runs after InitializeComponent has set FixedDialog, so it does nothing unless
            // the border style is sizable by this point.
            RestoreFormSize();
        }
        
        /// <summary>
        /// The distance value to use for pace calcs.
        /// </summary>
        public Length PaceDistance
        {
            get { return this.paceDistance; }
            set { this.paceDistance = value; RefreshControls(); }
        }

        /// <summary>
        /// The distance value to use for speed calcs.
        /// </summary>
        public Length SpeedDistance
        {
            get { return this.speedDistance; }
            set { this.speedDistance = value; RefreshControls(); }
        }

        /// <summary>
        /// Causes the theme to be applied to the controls.
        /// </summary>
        /// <param name="theme"></param>
        public void ThemeChanged(ITheme theme)
        {
            this.theme = theme;
            this.BackColor = theme.Control;

            ControlUtils.ThemeChanged(theme, new System.Windows.Forms.Control[] { distanceLabel, distanceTextBox, 
                distanceUnitsLabel, distanceUnitsTextBox, sampleTextLabel });
        }

        /// <summary>
        /// Handles drawing of the background.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // theme stays null until ThemeChanged is called, so the button row background is only
            // drawn after that call.
            if (theme != null)
            {
                MessageDialog.DrawButtonRowBackground(e.Graphics, this, theme);
            }
        }

        #region OkButton / CancelButton event handling
        /// <summary>
        /// Validates input and then closes the form.
        /// </summary>
        protected virtual void OnOkButtonClick(object sender, EventArgs e)
        {
            // ProcessOkButton returns true here. A subclass can return false to keep the form open
            // and skip saving its size.
            if (ProcessOkButton() == true)
            {
                // Save form size for the next incarnation!
                SaveFormSize();

                this.DialogResult = okButton.DialogResult;
                this.Close();
            }
        }

        /// <summary>
        /// Cancels and then closes the form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnCancelButtonClick(object sender, EventArgs e)
        {
            // Save form size for the next incarnation!
            SaveFormSize();

            this.DialogResult = cancelButton.DialogResult;
            this.Close();
        }
        
        /// <summary>
        /// Processes the input when the OK button is clicked.
        /// </summary>
        protected virtual bool ProcessOkButton()
        {
            // validation goes here if required
            return true;
        }
        #endregion

        #region Refresh/update the UI
        /// <summary>
        /// Refreshes/updates all UI controls.
        /// </summary>
        protected virtual void RefreshControls()
        {
            distanceModelAccessor.UpdateControl();
            unitsModelAccessor.UpdateControl();

            RefreshSampleText();
        }

        /// <summary>
        /// Updates the sample text.
        /// </summary>
        protected virtual void RefreshSampleText()
        {
            double paceDistanceControlValue = GetPaceDistanceControlValue();

            // Combines the typed number with the units already held in PaceDistance, so the sample
            // can show a value that has not been committed yet.
            sampleTextLabel.Text = Speed.Label(Speed.Units.Pace,
                new Length(paceDistanceControlValue, paceDistance.ValueUnits), false);
        }
        #endregion // Refresh/update the UI

        #region Restore/Save Form Size
        /// <summary>
        /// Attempts to restore the form size if it has been saved previously.
        /// </summary>
        protected virtual void RestoreFormSize()
        {
            if (this.FormBorderStyle == FormBorderStyle.Sizable ||
                this.FormBorderStyle == FormBorderStyle.SizableToolWindow)
            {
                if (windowSize != null)
                {
                    this.Size = windowSize.Value;
                }
            }
        }

        /// <summary>
        /// Attempts to save the window size into a static field (to be stored long-term by the app).
        /// </summary>
        protected virtual void SaveFormSize()
        {
            if (this.FormBorderStyle == FormBorderStyle.Sizable ||
                this.FormBorderStyle == FormBorderStyle.SizableToolWindow)
            {
                // windowSize is static, so every instance of this form in the process shares one
                // saved size.
                windowSize = this.Size;
            }
        }
        #endregion // Restore/Save Form Size
        
        #region Private helpers
        /// <summary>
        /// Returns the control value for distance value.  Considers all min/max and empty
        /// value viloations.  Basen off of the text in the text box (via 
        /// TextBoxFloatModelAccessor) if the text can be converted.  If not, the ModelValue
        /// is returned.
        /// </summary>
        protected double GetPaceDistanceControlValue()
        {
            string str = distanceTextBox.Text;
            // Null, empty or whitespace text gives EmptyValue, which is 0 here.
            if (str == null) return distanceModelAccessor.EmptyValue;
            str = str.Trim();
            if (str.Length == 0) return distanceModelAccessor.EmptyValue;
            
            try
            {
                // double.Parse uses the current culture. Text that does not parse falls through to
                // the catch, which returns the committed ModelValue.
                float flt = (float)double.Parse(str);
                // A NaN bound means no limit on that side. With MinimumValue 0, typing "-5" yields
                // the current ModelValue, the minimum 0, or EmptyValue 0, for the three modes in
                // that order.
                switch(distanceModelAccessor.MinMaxValueViolation)
                {
                case TextBoxFloatModelAccessor.MinMaxValueViolationTypes.ModelValue:
                    if ((!float.IsNaN(distanceModelAccessor.MinimumValue) && (flt < distanceModelAccessor.MinimumValue))
                        || (!float.IsNaN(distanceModelAccessor.MaximumValue) && (flt > distanceModelAccessor.MaximumValue)))
                    {
                        flt = distanceModelAccessor.ModelValue;
                    }
                    break;
                case TextBoxFloatModelAccessor.MinMaxValueViolationTypes.MinMaxValue:
                    if (!float.IsNaN(distanceModelAccessor.MinimumValue) && (flt < distanceModelAccessor.MinimumValue))
                    {
                        flt = distanceModelAccessor.MinimumValue;
                    }
                    if (!float.IsNaN(distanceModelAccessor.MaximumValue) && (flt > distanceModelAccessor.MaximumValue))
                    {
                        flt = distanceModelAccessor.MaximumValue;
                    }
                    break;
                case TextBoxFloatModelAccessor.MinMaxValueViolationTypes.EmptyValue:
                    if ((!float.IsNaN(distanceModelAccessor.MinimumValue) && (flt < distanceModelAccessor.MinimumValue))
                        || (!float.IsNaN(distanceModelAccessor.MaximumValue) && (flt > distanceModelAccessor.MaximumValue)))
                    {
                        flt = distanceModelAccessor.EmptyValue;
                    }
                    break;
                }

                return flt;
            }
            catch {}
            return distanceModelAccessor.ModelValue;
        }
        #endregion // Private helpers

        #region Properties bound to controls
        /// <summary>
        /// The accessor created in the constructor reads and writes this property through its name
        /// string.
        /// </summary>
        public float PaceDistanceValue
        {
            // Narrowed to float to match the float text box accessor.
            get { return (float)PaceDistance.Value; }
            set { PaceDistance = new Length(value, PaceDistance.ValueUnits); RefreshControls(); }
        }

        public Length.Units PaceDistanceValueUnits
        {
            get { return PaceDistance.ValueUnits; }
            // Only the units change, not the number: a distance of 5 in one unit becomes 5 in the
            // newly chosen unit, with no conversion.
            set { PaceDistance = new Length(PaceDistance.Value, value); RefreshControls(); }
        }

        #endregion // Properties bound to controls
        
        // Workaround:  since the form doesn`t seem to save it`s size over sessions, the app will helpfully
        // remember it for us.
        private static System.Drawing.Size? windowSize = null;
    }
}
