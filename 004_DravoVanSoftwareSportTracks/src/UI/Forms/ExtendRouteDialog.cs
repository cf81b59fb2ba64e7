/*
 * Lets the user choose how a route is extended: from which end, whether to autoroute between
 * points and how, and whether to extend its time at a given speed. Each choice is held in a
 * private field. Public properties, control events and popup selections write to those fields and
 * then call RefreshControls, which pushes every field back into the controls, checking, enabling
 * or blanking them. The speed box is read on Validated and converted from the display units set by
 * SetUnits into meters per second, while the road-side offset goes through a length accessor.
 * ThemeChanged stores the theme used for painting and list popups, and the static windowSize
 * carries a resizable dialog's size from one instance to the next.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Services.Google;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Forms
{
    internal partial class ExtendRouteDialog : Form
    {
        /// <summary>
        /// Pairs each mode value with its display label; the popup, the current-selection lookup
        /// and ModeText all scan this list, so a mode missing from it shows as LabelNone.
        /// </summary>
        IList<LabeledItem<DirectionService.Mode>> autorouteModes = new List<LabeledItem<DirectionService.Mode>>();
        IList<LabeledItem<RouteEditingPreferences.AutorouteRoadSides>> autorouteSides = new List<LabeledItem<RouteEditingPreferences.AutorouteRoadSides>>();

        /// <summary>
        /// These defaults match the designer's initial check states (Finish, autoroute and extend
        /// time all checked), and the constructor's final RefreshControls writes them into the
        /// controls.
        /// </summary>
        RouteEditingPreferences.ExtendFromTypes extendFrom = RouteEditingPreferences.ExtendFromTypes.Finish;
        bool autoroute = true;
        DirectionService.Mode autorouteMode = DirectionService.Mode.Walking;
        RouteEditingPreferences.AutorouteRoadSides autorouteSide = RouteEditingPreferences.AutorouteRoadSides.Center;
        float autorouteSideDistanceMeters = 5;
        bool extendTime = true;
        /// <summary>
        /// Meters per second, as exposed by ExtendTimeMetersPerSecond; it is converted to and from
        /// the user's units only when displayed or parsed.
        /// </summary>
        double extendSpeed = 3;
        /// <summary>
        /// Reference distance used in speed and pace labels and conversions; SetUnits replaces it,
        /// and until then 1 km is used.
        /// </summary>
        Length speedLength = new Length(1.0, Length.Units.Kilometer);

        public ExtendRouteDialog()
        {
            // Designer controls must exist before the texts, the accessor and the handlers below
            // touch them.
            InitializeComponent();
            Icon = Resources.Icon_16_MapExtendRoute;
            Text = Resources.UI_Forms_ExtendRouteDialog_Title;

            extendFromLabel.Text = Resources.UI_Forms_ExtendRouteDialog_extendFromLabel_Text;
            fromStartRadio.Text = CommonResources.Text.LabelStart;
            fromFinishRadio.Text = Resources.UI_Forms_ExtendRouteDialog_fromFinishRadio_Text;
            autorouteCheckbox.Text = Resources.UI_Forms_ExtendRouteDialog_autorouteCheckbox_Text;
            autorouteModeLabel.Text = Resources.UI_Forms_ExtendRouteDialog_autorouteModeLabel_Text + ":";
            autorouteSideLabel.Text = Resources.UI_Forms_ExtendRouteDialog_autorouteSideLabel_Text + ":";
            // The accessor refers to the offset property by its name as a string, which a rename
            // of AutorouteSideDistanceMeters would not update.
            autorouteSideAmountAccessor = new TextBoxLengthModelAccessor(autorouteSideAmountTextBox, this, "AutorouteSideDistanceMeters");
            autorouteSideAmountAccessor.DisplayZeroAsBlank = true;
            extendTimeCheckbox.Text = Resources.UI_Forms_ExtendRouteDialog_extendTimeCheckbox_Text;
            extendTimeTextBox.Validated += OnExtendTimeTextBoxValidated;

            okButton.Text = CommonResources.Text.ActionOk;
            cancelButton.Text = CommonResources.Text.ActionCancel;

            autorouteModes.Add(new LabeledItem<DirectionService.Mode>(DirectionService.Mode.Walking, Resources.DirectionService_Mode_Walking_Text));
            autorouteModes.Add(new LabeledItem<DirectionService.Mode>(DirectionService.Mode.Bicycling, Resources.DirectionService_Mode_Bicycling_Text));
            autorouteModes.Add(new LabeledItem<DirectionService.Mode>(DirectionService.Mode.Driving, Resources.DirectionService_Mode_Driving_Text));

            autorouteSides.Add(new LabeledItem<RouteEditingPreferences.AutorouteRoadSides>(RouteEditingPreferences.AutorouteRoadSides.Left, Resources.UI_Forms_ExtendRouteDialog_AutorouteSide_Left_Text));
            autorouteSides.Add(new LabeledItem<RouteEditingPreferences.AutorouteRoadSides>(RouteEditingPreferences.AutorouteRoadSides.Center, Resources.UI_Forms_ExtendRouteDialog_AutorouteSide_Center_Text));
            autorouteSides.Add(new LabeledItem<RouteEditingPreferences.AutorouteRoadSides>(RouteEditingPreferences.AutorouteRoadSides.Right, Resources.UI_Forms_ExtendRouteDialog_AutorouteSide_Right_Text));

            // Handlers are attached after the item lists are filled, so the CheckedChanged events
            // raised by the final RefreshControls can already run against complete lists.
            fromStartRadio.CheckedChanged += new EventHandler(OnFromStartRadioCheckedChanged);
            fromFinishRadio.CheckedChanged += new EventHandler(OnFromFinishRadioCheckedChanged);
            autorouteCheckbox.CheckedChanged += new EventHandler(OnAutorouteCheckboxCheckedChanged);
            autorouteModeTextBox.ButtonClick += new EventHandler(OnAutorouteModeTextBoxButtonClick);
            autorouteSideTextBox.ButtonClick += new EventHandler(OnAutorouteSideTextBoxButtonClick);
            extendTimeCheckbox.CheckedChanged += new EventHandler(OnExtendTimeCheckboxCheckedChanged);
            okButton.Click += new EventHandler(OnOkButtonClick);
            cancelButton.Click += new EventHandler(OnCancelButtonClick);

            // With the FixedDialog border set by InitializeComponent, RestoreFormSize changes
            // nothing here; it only applies to sizable border styles.
            RestoreFormSize();

            RefreshControls();
        }

        /// <summary>
        /// Write-only: hiding the start/finish row does not change ExtendFrom, which still returns
        /// the stored value.
        /// </summary>
        public bool ShowExtendFrom
        {
            set
            {
                extendFromLabel.Visible = value;
                fromStartRadio.Visible = value;
                fromFinishRadio.Visible = value;
            }
        }

        public RouteEditingPreferences.ExtendFromTypes ExtendFrom
        {
            get { return extendFrom; }
            // Each setter stores the value and then refreshes, so the controls reflect a property
            // set before the dialog is shown.
            set { extendFrom = value; RefreshControls(); }
        }

        public bool DoAutoroute
        {
            get { return autoroute; }
            set { autoroute = value; RefreshControls(); }
        }

        public DirectionService.Mode AutorouteMode
        {
            get { return autorouteMode; }
            set { autorouteMode = value; RefreshControls(); }
        }

        public RouteEditingPreferences.AutorouteRoadSides AutorouteRoadSide
        {
            get { return autorouteSide; }
            set { autorouteSide = value; RefreshControls(); }
        }

        public float AutorouteSideDistanceMeters
        {
            get { return autorouteSideDistanceMeters; }
            set { autorouteSideDistanceMeters = value; RefreshControls(); }
        }

        public bool DoExtendTime
        {
            get { return extendTime; }
            set { extendTime = value; RefreshControls(); }
        }

        public double ExtendTimeMetersPerSecond
        {
            get { return extendSpeed; }
            set { extendSpeed = value; RefreshControls(); }
        }

        /// <summary>
        /// Besides recoloring, this stores the theme that OnPaint needs to draw the button row and
        /// that the list popups receive; before the first call theme is null and OnPaint skips that
        /// drawing.
        /// </summary>
        public void ThemeChanged(ITheme theme)
        {
            this.theme = theme;
            BackColor = theme.Control;

            extendFromLabel.ForeColor = theme.ControlText;
            fromStartRadio.ForeColor = theme.ControlText;
            fromFinishRadio.ForeColor = theme.ControlText;
            autorouteCheckbox.ForeColor = theme.ControlText;
            autorouteModeLabel.ForeColor = theme.ControlText;
            autorouteModeTextBox.ThemeChanged(theme);
            autorouteSideLabel.ForeColor = theme.ControlText;
            autorouteSideTextBox.ThemeChanged(theme);
            autorouteSideAmountTextBox.ThemeChanged(theme);
            autorouteSideAmountUnitsLabel.ForeColor = theme.ControlText;
            extendTimeSpeedLabel.ForeColor = theme.ControlText;
            extendTimeTextBox.ThemeChanged(theme);
            extendTimeSpeedUnitsLabel.ForeColor = theme.ControlText;
        }

        public void SetUnits(Length.Units distanceUnits, Common.Data.Measurement.Speed.Units speedUnits, Length speedLength)
        {
            // Road-side offsets are short, so large or tiny units collapse to meters or feet:
            // Kilometer and Centimeter become Meter, Mile or Inch become Foot, and any unit not
            // listed passes through unchanged.
            switch (distanceUnits)
            {
                case Length.Units.Centimeter:
                case Length.Units.Kilometer:
                    distanceUnits = Length.Units.Meter;
                    break;
                case Length.Units.Inch:
                case Length.Units.Yard:
                case Length.Units.Mile:
                case Length.Units.NauticalMile:
                    distanceUnits = Length.Units.Foot;
                    break;
            }
            autorouteSideAmountUnitsLabel.Text = Length.LabelPlural(distanceUnits);
            autorouteSideAmountAccessor.DisplayUnits = distanceUnits;

            // This method does not call RefreshControls, so the speed text keeps its old units
            // until a property setter or control event refreshes the dialog.
            this.speedUnits = speedUnits;
            this.speedLength = speedLength;
            extendTimeSpeedUnitsLabel.Text = Common.Data.Measurement.Speed.Label(speedUnits, speedLength);
        }

        #region internals

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (theme != null)
                MessageDialog.DrawButtonRowBackground(e.Graphics, this, theme);
        }

        protected virtual void OnOkButtonClick(object sender, EventArgs e)
        {
            // Moving focus to OK makes the text box being left raise Validated first, so a speed
            // typed but not yet committed is parsed before the dialog closes; if focus cannot
            // move, the click is ignored.
            if (!okButton.Focus())
                return;

            // Returns true here, so OK always closes unless a derived class overrides
            // ProcessOkButton to keep the dialog open.
            if (ProcessOkButton())
            {
                SaveFormSize();
                DialogResult = okButton.DialogResult;
                Close();
            }
        }

        protected virtual void OnCancelButtonClick(object sender, EventArgs e)
        {
            SaveFormSize();
            DialogResult = cancelButton.DialogResult;
            Close();
        }

        /// <summary>
        /// Hook for derived dialogs to check input before OK closes; returning false keeps the
        /// dialog open.
        /// </summary>
        protected virtual bool ProcessOkButton()
        {
            return true;
        }

        /// <summary>
        /// Restores the form size for non-resizable forms to the initial size
        /// or for resizable forms to the last size the user used.
        /// </summary>
        protected virtual void RestoreFormSize()
        {
            // Restores only when windowSize has been saved by an earlier instance, since it stays
            // null until the first save.
            if (FormBorderStyle == FormBorderStyle.Sizable
                || FormBorderStyle == FormBorderStyle.SizableToolWindow)
            {
                // Restore the old size of a resizable form.
                if (windowSize != null)
                    this.Size = (Size)windowSize;
            }
        }

        /// <summary>
        /// Saves the form size for resizable forms only.
        /// </summary>
        protected virtual void SaveFormSize()
        {
            // Stored in the static field, so every later instance of this dialog class opens at
            // the size the user last left.
            if (FormBorderStyle == FormBorderStyle.Sizable
                || FormBorderStyle == FormBorderStyle.SizableToolWindow)
            {
                // Save the size for next time for a resizable form.
                windowSize = Size;
            }
        }

        void OnFromStartRadioCheckedChanged(object sender, EventArgs e)
        {
            // Both radio handlers derive the value from fromStartRadio alone, so whichever of the
            // two fires as the pair toggles, the result is the same.
            extendFrom = fromStartRadio.Checked ? RouteEditingPreferences.ExtendFromTypes.Start : RouteEditingPreferences.ExtendFromTypes.Finish;
            RefreshControls();
        }

        void OnFromFinishRadioCheckedChanged(object sender, EventArgs e)
        {
            extendFrom = fromStartRadio.Checked ? RouteEditingPreferences.ExtendFromTypes.Start : RouteEditingPreferences.ExtendFromTypes.Finish;
            RefreshControls();
        }

        void OnAutorouteCheckboxCheckedChanged(object sender, EventArgs e)
        {
            // When unlicensed, the field is left unchanged and RefreshControls sets the box back
            // to it: checking it shows the trial error, the reset to unchecked raises this handler
            // again with Checked false, which shows nothing, and the next refresh changes nothing,
            // so it settles.
            if (SportTracks.Application.Instance.IsLicensed)
            {
                autoroute = autorouteCheckbox.Checked;
            }
            else if (autorouteCheckbox.Checked)
            {
                Licensing.ShowTrialError_CantAutoroute();
            }
            RefreshControls();
        }

        void OnAutorouteModeTextBoxButtonClick(object sender, EventArgs e)
        {
            // Finds the list entry for the current mode so the popup can mark it; if no entry
            // matches, null is passed.
            LabeledItem<DirectionService.Mode> selectedMode = null;
            foreach (LabeledItem<DirectionService.Mode> mode in autorouteModes)
            {
                if (mode.Item == autorouteMode)
                    selectedMode = mode;
            }
            ControlUtils.OpenListPopup<LabeledItem<DirectionService.Mode>>(theme, autorouteModes, autorouteModeTextBox, selectedMode, delegate(LabeledItem<DirectionService.Mode> selectedValue)
                {
                    // Runs when the user picks from the popup; the choice is stored first so
                    // RefreshControls writes the new label into the box.
                    autorouteMode = selectedValue.Item;
                    RefreshControls();
                });
        }

        void OnAutorouteSideTextBoxButtonClick(object sender, EventArgs e)
        {
            // Same lookup as for modes: the matching entry or null marks the current side in the
            // popup.
            LabeledItem<RouteEditingPreferences.AutorouteRoadSides> selectedSide = null;
            foreach (LabeledItem<RouteEditingPreferences.AutorouteRoadSides> side in autorouteSides)
            {
                if (side.Item == autorouteSide)
                    selectedSide = side;
            }
            ControlUtils.OpenListPopup<LabeledItem<RouteEditingPreferences.AutorouteRoadSides>>(theme, autorouteSides, autorouteSideTextBox, selectedSide, delegate(LabeledItem<RouteEditingPreferences.AutorouteRoadSides> selectedValue)
                {
                    autorouteSide = selectedValue.Item;
                    RefreshControls();
                });
        }

        void OnExtendTimeCheckboxCheckedChanged(object sender, EventArgs e)
        {
            extendTime = extendTimeCheckbox.Checked;
            RefreshControls();
        }

        /// <summary>
        /// If parsing throws, the previous speed is kept and RefreshControls overwrites the box
        /// with it, so text that cannot be read is reverted on leaving the box.
        /// </summary>
        void OnExtendTimeTextBoxValidated(object sender, EventArgs e)
        {
            try
            {
                string value = extendTimeTextBox.Text.Trim();
                this.extendSpeed = ParseSpeedToMetersPerSecond(value);
            }
            catch (Exception)
            {
                // Do nothing.
            }
            RefreshControls();
        }

        /// <summary>
        /// Converts text in the current display units to meters per second; which branch runs
        /// depends only on speedUnits, with pace handled by the default branch.
        /// </summary>
        double ParseSpeedToMetersPerSecond(string value)
        {
            switch (speedUnits)
            {
                case Common.Data.Measurement.Speed.Units.Speed:
                    {
                        // An empty box means zero speed rather than a parse error.
                        float speedPerHour = 0;
                        if (value.Length > 0)
                            speedPerHour = float.Parse(value);
                        // Example with speedLength 1 km: "3.6" gives 3.6 / 3600 = 0.001 km per
                        // second, the scaling is skipped, and converting 0.001 km yields 1 m/s.
                        double speedPerSecond = speedPerHour / 3600.0f;
                        // With a reference distance other than 1, say 5 km, the rate per reference
                        // is multiplied by 5 to get plain kilometers per second.
                        if (speedLength.Value != 1) // If not X meters/hour, scale speedLength.Value to equal 1
                            speedPerSecond = speedPerSecond * speedLength.Value;
                        return (float)Length.Convert(speedPerSecond, speedLength.ValueUnits, Length.Units.Meter);
                    }
                default:
                    {
                        // A pace is time per speedLength, parsed by Time.ParseTimeSpan; a pace
                        // under one second returns 0 instead of a huge speed.
                        TimeSpan pace = Time.ParseTimeSpan(value, true);
                        if (pace.TotalSeconds < 1)
                            return 0;
                        // Example with speedLength 1 km: a pace of 6:00 is 360 s, giving 1/360 km
                        // per second, about 2.78 m/s after conversion.
                        double speedPerSecond = 1.0f / pace.TotalSeconds;
                        if (speedLength.Value != 1) // If not X minutes/mile, scale speedLength.Value to equal 1
                            speedPerSecond = speedPerSecond * speedLength.Value;
                        return (float)Length.Convert(speedPerSecond, speedLength.ValueUnits, Length.Units.Meter);
                    }
            }
        }

        private void RefreshControls()
        {
            // A value other than Start or Finish leaves both radios as they are. Setting Checked
            // can raise the radio handlers, which call back into this method, but they compute the
            // same extendFrom, so the second pass changes nothing.
            switch (extendFrom)
            {
                case RouteEditingPreferences.ExtendFromTypes.Start:
                    fromStartRadio.Checked = true;
                    break;
                case RouteEditingPreferences.ExtendFromTypes.Finish:
                    fromFinishRadio.Checked = true;
                    break;
            }

            // The offset only matters when autorouting to the left or right of the road, so it is
            // editable only then; Center or no autoroute disables and blanks it.
            bool sideOk = autoroute && (autorouteSide != RouteEditingPreferences.AutorouteRoadSides.Center);

            autorouteCheckbox.Checked = autoroute;
            autorouteModeLabel.Enabled = autoroute;
            autorouteModeTextBox.Enabled = autoroute;
            autorouteSideLabel.Enabled = autoroute;
            autorouteSideTextBox.Enabled = autoroute;
            autorouteSideAmountTextBox.Enabled = sideOk;
            autorouteSideAmountUnitsLabel.Enabled = sideOk;

            extendTimeCheckbox.Checked = extendTime;
            extendTimeSpeedLabel.Enabled = extendTime;
            extendTimeTextBox.Enabled = extendTime;
            extendTimeSpeedUnitsLabel.Enabled = extendTime;

            // Disabled boxes are blanked instead of showing a stale value; the stored fields keep
            // their values and reappear when the option is re-enabled.
            autorouteModeTextBox.Text = autoroute ? ModeText(autorouteMode) : "";
            autorouteSideTextBox.Text = autoroute ? SideText(autorouteSide) : "";
            if (sideOk)
            {
                // The accessor writes the offset into the box, honoring DisplayZeroAsBlank and the
                // display units chosen in SetUnits.
                autorouteSideAmountAccessor.UpdateControl();
            }
            else
            {
                autorouteSideAmountTextBox.Text = "";
            }
            // The speed is re-formatted from the stored m/s value on every refresh, which is what
            // reverts rejected input.
            extendTimeTextBox.Text = extendTime ? ExtendSpeedText : "";
        }

        /// <summary>
        /// Linear scan of the three-entry list; a mode not in the list shows as LabelNone.
        /// </summary>
        string ModeText(DirectionService.Mode mode)
        {
            foreach (LabeledItem<DirectionService.Mode> item in autorouteModes)
            {
                if (item.Item == mode)
                    return item.Label;
            }
            return CommonResources.Text.LabelNone;
        }

        string SideText(RouteEditingPreferences.AutorouteRoadSides side)
        {
            foreach (LabeledItem<RouteEditingPreferences.AutorouteRoadSides> item in autorouteSides)
            {
                if (item.Item == side)
                    return item.Label;
            }
            return CommonResources.Text.LabelNone;
        }

        string ExtendSpeedText
        {
            get
            {
                // Formats the stored meters per second, given as distance covered in one second,
                // in the current speed units and reference distance, the reverse of
                // ParseSpeedToMetersPerSecond.
                return Common.Data.Measurement.Speed.ToString(extendSpeed, TimeSpan.FromSeconds(1), speedUnits, speedLength, "");
            }
        }
        #endregion

        /// <summary>
        /// Static, so it is shared by every instance of this class in the process; null means no
        /// resizable instance has saved a size yet.
        /// </summary>
        static Size? windowSize;
    }
}
