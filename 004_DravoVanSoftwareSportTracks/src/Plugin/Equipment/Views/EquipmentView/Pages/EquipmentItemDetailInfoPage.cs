/*
 * Edits one selected equipment item in a three-column table that holds a label, an editor and an
 * optional trailing units label. The text boxes are bound through model accessors that read and
 * write named properties of the item. The two check boxes write InUse and DisplayWithActivity
 * directly from their change handlers. When the selection changes, the accessors are pointed at
 * the new item before the base class handles the change. RefreshControls copies the item's values
 * into the controls while a refreshing flag mutes the check-box handlers, then enables the
 * controls only if an item is selected. Preference changes re-apply units and label texts, then
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Util;
using Resources = DravoVanSoftware.SportTracks.Properties.Resources;

namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Pages
{
    /// <summary>
    /// Details of one selected equipment item: type, expected life, extra distance used, weight,
    /// purchase location and price, whether it is in use and shown with activities, and notes.
    /// With nothing selected every field is cleared and disabled.
    /// </summary>
    internal class EquipmentItemDetailInfoPage : EquipmentItemsDetailPage
    {
        private TableLayoutPanel table = new TableLayoutPanel();
        private Label typeLabel = new Label();
        private Label expectedLifeLabel = new Label();
        private Label expectedLifeUnitsLabel = new Label();
        private Label extraDistanceLabel = new Label();
        private Label weightLabel = new Label();
        private Label purchaseLocationLabel = new Label();
        private Label purchasePriceLabel = new Label();
        private Label notesLabel = new Label();
        private DravoVanSoftware.Common.Visuals.TextBox typeTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
        private DravoVanSoftware.Common.Visuals.TextBox expectedLifeTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
        private DravoVanSoftware.Common.Visuals.TextBox extraDistanceTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
        private DravoVanSoftware.Common.Visuals.TextBox weightTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
        private DravoVanSoftware.Common.Visuals.TextBox purchaseLocationTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
        private DravoVanSoftware.Common.Visuals.TextBox purchasePriceTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
        private DravoVanSoftware.Common.Visuals.TextBox notesTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
        private CheckBox inUseCheckBox = new CheckBox();
        private CheckBox showWithActivityCheckBox = new CheckBox();

        /// <summary>
        /// These three accessors are kept as fields, besides being in modelAccessors, because
        /// SetUnits changes their units and RefreshControls reads the expected-life type label.
        /// </summary>
        private ExpectedLifeValueAccessor expectedLifeAccessor;
        private TextBoxLengthModelAccessor extraDistanceAccessor;
        private TextBoxWeightModelAccessor weightAccessor;
        /// <summary>
        /// Holds every text box's accessor. SetModel points all of them at the selected item, and
        /// UpdateControls copies the item's values into the boxes.
        /// </summary>
        private IList<IControlModelAccessor> modelAccessors;
        private IList<Label> allLabelControls;
        private IList<Control> allDataControls;
        private IList<DravoVanSoftware.Common.Visuals.TextBox> allTextControls;
        /// <summary>
        /// True while RefreshControls sets the check boxes, so their CheckedChanged handlers do not
        /// write those values straight back into the item.
        /// </summary>
        private bool refreshing;

        public EquipmentItemDetailInfoPage()
            : base(new Guid("3c0e5b9d-9a51-4e0b-8d2f-6c0f2b7f41a5"))
        {
            table.Dock = DockStyle.Fill;
            table.AutoScroll = true;
            // Column 0 is a fixed 130 wide for labels, column 1 takes the remaining width for
            // editors, and column 2 sizes to its content for the units label.
            table.ColumnCount = 3;
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130F));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            // The order of the AddRow calls sets the order of the rows from top to bottom.
            AddRow(typeLabel, typeTextBox, null);
            AddRow(expectedLifeLabel, expectedLifeTextBox, expectedLifeUnitsLabel);
            AddRow(extraDistanceLabel, extraDistanceTextBox, null);
            AddRow(weightLabel, weightTextBox, null);
            AddRow(purchaseLocationLabel, purchaseLocationTextBox, null);
            AddRow(purchasePriceLabel, purchasePriceTextBox, null);
            // The check boxes have no label and sit in the editor column.
            AddRow(null, inUseCheckBox, null);
            AddRow(null, showWithActivityCheckBox, null);
            notesTextBox.Multiline = true;
            notesTextBox.Height = 80;
            AddRow(notesLabel, notesTextBox, null);
            Controls.Add(table);

            // The type list offers the types already used in the logbook's equipment.
            TextBoxStringModelAccessor typeAccessor = new TextBoxStringModelAccessor(typeTextBox, null, "Type");
            // The accessors start with a null model. SetModel supplies the selected item later.
            expectedLifeAccessor = new ExpectedLifeValueAccessor(expectedLifeTextBox, null);
            extraDistanceAccessor = new TextBoxLengthModelAccessor(extraDistanceTextBox, null, "ExtraKilometersUsed");
            // Declares the stored value as kilometres, separately from the display units that
            // SetUnits assigns.
            extraDistanceAccessor.ModelValueUnits = Length.Units.Kilometer;
            weightAccessor = new TextBoxWeightModelAccessor(weightTextBox, null, "WeightKilograms");
            modelAccessors = new IControlModelAccessor[]
            {
                typeAccessor,
                expectedLifeAccessor,
                extraDistanceAccessor,
                weightAccessor,
                new TextBoxStringModelAccessor(purchaseLocationTextBox, null, "PurchaseLocation"),
                new TextBoxStringModelAccessor(purchasePriceTextBox, null, "PurchasePrice"),
                new TextBoxStringModelAccessor(notesTextBox, null, "Notes"),
            };

            // Ignores changes made during a refresh and changes made while nothing is selected.
            inUseCheckBox.CheckedChanged += delegate(object sender, EventArgs e)
            {
                if (!refreshing && SelectedEquipmentItem != null)
                    SelectedEquipmentItem.InUse = inUseCheckBox.Checked;
            };
            showWithActivityCheckBox.CheckedChanged += delegate(object sender, EventArgs e)
            {
                if (!refreshing && SelectedEquipmentItem != null)
                    SelectedEquipmentItem.DisplayWithActivity = showWithActivityCheckBox.Checked;
            };

            // These lists let the theme, refresh and enable code handle the controls as groups
            // instead of one by one.
            allLabelControls = new Label[] { typeLabel, expectedLifeLabel, expectedLifeUnitsLabel, extraDistanceLabel, weightLabel, purchaseLocationLabel, purchasePriceLabel, notesLabel };
            allTextControls = new DravoVanSoftware.Common.Visuals.TextBox[] { typeTextBox, expectedLifeTextBox, extraDistanceTextBox, weightTextBox, purchaseLocationTextBox, purchasePriceTextBox, notesTextBox };
            allDataControls = new Control[] { typeTextBox, expectedLifeTextBox, extraDistanceTextBox, weightTextBox, purchaseLocationTextBox, purchasePriceTextBox, notesTextBox, inUseCheckBox, showWithActivityCheckBox };
            // Runs once here so the labels have text before any culture or preference change
            // arrives.
            UICultureChanged(System.Globalization.CultureInfo.CurrentUICulture);
        }

        private void AddRow(Label label, Control edit, Control after)
        {
            // RowCount++ yields the old count, so the first call fills row 0 and each call adds
            // one row.
            int row = table.RowCount++;
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            if (label != null)
            {
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Left;
                table.Controls.Add(label, 0, row);
            }
            edit.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            table.Controls.Add(edit, 1, row);
            if (after != null)
            {
                ((Label)after).AutoSize = true;
                after.Anchor = AnchorStyles.Left;
                table.Controls.Add(after, 2, row);
            }
        }

        public override string PageName
        {
            get { return Resources.UI_Views_Equipment_EquipmentPage_Details_Title; }
        }

        public override void ThemeChanged(DravoVanSoftware.Common.Visuals.ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);
            ControlUtils.ThemeChanged<Label>(visualTheme, allLabelControls);
            ControlUtils.ThemeChanged<Control>(visualTheme, allDataControls);
        }

        public override void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            base.UICultureChanged(culture);
            typeLabel.Text = Resources.Common_Label_Type + ":";
            expectedLifeLabel.Text = Resources.Common_Label_ExpectedLife + ":";
            // This label includes the current distance-unit abbreviation, so it must be rebuilt
            // whenever the units change.
            extraDistanceLabel.Text = string.Format(Resources.Common_Label_ExtraDistanceUsed, Length.LabelAbbr(DistanceUnits)) + ":";
            weightLabel.Text = Resources.Common_Label_Weight + ":";
            purchaseLocationLabel.Text = Resources.Common_Label_PurchaseLocation + ":";
            purchasePriceLabel.Text = Resources.Common_Label_PurchasePrice + ":";
            notesLabel.Text = Resources.Common_Label_Notes + ":";
            inUseCheckBox.Text = Resources.Common_Label_CurrentlyInUse;
            showWithActivityCheckBox.Text = DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelShow;
        }

        protected override void OnApplicationChanged()
        {
            base.OnApplicationChanged();
            // Re-applies the distance and weight units to the accessors after the base class has
            // handled the new application.
            SetUnits();
        }

        protected override void OnSystemPreferencesPropertyChanged(string propertyName)
        {
            base.OnSystemPreferencesPropertyChanged(propertyName);
            // Units are set first, then the labels are rebuilt and the controls refreshed, so both
            // the label texts and the field values use the new units.
            SetUnits();
            UICultureChanged(System.Globalization.CultureInfo.CurrentUICulture);
            RefreshControls();
        }

        private void SetUnits()
        {
            expectedLifeAccessor.DistanceUnits = DistanceUnits;
            extraDistanceAccessor.DisplayUnits = DistanceUnits;
            weightAccessor.DisplayUnits = WeightUnits;
        }

        protected override void OnSelectedItemsChanged()
        {
            // The accessors get the new item before the base handling runs, so anything that
            // handling triggers reads the new item.
            ControlModelAccessors.SetModel(SelectedEquipmentItem, modelAccessors);
            base.OnSelectedItemsChanged();
        }

        protected override void OnSelectionProviderChanged()
        {
            ControlModelAccessors.SetModel(SelectedEquipmentItem, modelAccessors);
            base.OnSelectionProviderChanged();
        }

        protected override void RefreshControls()
        {
            // The selection is read once, so the value copy, the units label and the enable step
            // all use the same item.
            IEquipmentItem item = SelectedEquipmentItem;
            // The try/finally clears the flag even if an update throws, so the check-box handlers
            // are not left muted.
            refreshing = true;
            try
            {
                if (item != null)
                {
                    ControlModelAccessors.UpdateControls(modelAccessors);
                    inUseCheckBox.Checked = item.InUse;
                    showWithActivityCheckBox.Checked = item.DisplayWithActivity;
                }
                else
                {
                    // With no selection, the text boxes are emptied and both check boxes are
                    // unchecked.
                    ControlUtils.SetText(string.Empty, allTextControls);
                    inUseCheckBox.Checked = false;
                    showWithActivityCheckBox.Checked = false;
                }
                // The units label shows the accessor's current type label, or nothing if no item
                // is selected.
                expectedLifeUnitsLabel.Text = item != null ? expectedLifeAccessor.TypeLabelText : "";
            }
            finally
            {
                refreshing = false;
            }
            // Done after the flag is reset: controls are enabled only when an item is selected.
            ControlUtils.SetEnabled(item != null, allDataControls);
        }
    }
}
