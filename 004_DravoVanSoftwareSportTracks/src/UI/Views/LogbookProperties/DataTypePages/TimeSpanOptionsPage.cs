/*
 * Edits how a group of items sums up a time span custom field: a label and a read-only text box
 * whose drop-down button opens a list of aggregation types. The field definition is read from the
 * page's selection each time it is needed. The list offers only the aggregation types the field's
 * data type allows for that field. Picking one writes it to the definition's GroupAggregation and
 * then redraws the text box. With no definition selected, the text box is empty and disabled, and
 * the button does nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Forms;
using DravoVanSoftware.SportTracks.Util;

using CollectionUtils = DravoVanSoftware.SportTracks.Util.CollectionUtils;
namespace DravoVanSoftware.SportTracks.UI.Views.LogbookProperties.DataTypePages
{
    /// <summary>
    /// Options of a time span custom field: a time span has no format options, only how a group
    /// of items sums it up.
    /// </summary>
    internal class TimeSpanOptionsPage : DetailPageBase
    {
        private Label summarizeLabel;
        private DravoVanSoftware.Common.Visuals.TextBox summarizeTextBox;

        public TimeSpanOptionsPage() : base(new Guid("3b1e2c55-7f0d-4a8e-9d5b-1c6a2e4f8b90"))
        {
            summarizeLabel = new Label();
            summarizeLabel.Location = new System.Drawing.Point(0, 3);
            summarizeLabel.Size = new System.Drawing.Size(120, 14);
            summarizeLabel.Text = Properties.Resources.UI_Views_LogbookProperties_summarizeLabel_Text;

            summarizeTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            summarizeTextBox.Location = new System.Drawing.Point(123, 0);
            summarizeTextBox.Size = new System.Drawing.Size(117, 19);
            // Read-only, so the value changes only through the button's popup list.
            summarizeTextBox.ReadOnly = true;
            summarizeTextBox.ButtonImage = Properties.Resources.Image_12_MenuCascadeArrowDown;
            summarizeTextBox.ButtonClick += new EventHandler(OnSummarizeTextBoxButtonClick);

            Controls.Add(summarizeLabel);
            Controls.Add(summarizeTextBox);
            Name = "TimeSpanOptionsPage";
            Size = new System.Drawing.Size(450, 40);
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);
            ControlUtils.ThemeChanged(visualTheme, new Control[] { summarizeLabel, summarizeTextBox });
        }

        public override void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            base.UICultureChanged(culture);
            // The label's text is read again from the resources, so it follows the new UI
            // language.
            summarizeLabel.Text = Properties.Resources.UI_Views_LogbookProperties_summarizeLabel_Text;
        }

        protected override void RefreshControls()
        {
            base.RefreshControls();
            ICustomDataFieldDefinition definition = SelectedFieldDefinition;
            // For example, with nothing selected the box shows "" and is disabled, so its button
            // can't be used.
            summarizeTextBox.Text = definition != null ? CustomDataFieldGroupAggregation.Label(definition.GroupAggregation) : "";
            summarizeTextBox.Enabled = (definition != null);
        }

        private ICustomDataFieldDefinition SelectedFieldDefinition
        {
            // Worked out anew on every read, so the refresh and the click handler each see the
            // current selection.
            get { return CollectionUtils.GetSingleItemOfType<ICustomDataFieldDefinition>(SelectionProvider.SelectedItems); }
        }

        private void OnSummarizeTextBoxButtonClick(object sender, EventArgs e)
        {
            ICustomDataFieldDefinition selected = SelectedFieldDefinition;
            // Guards against a click when no single field definition is selected.
            if (selected == null) return;

            LabeledItem<CustomDataFieldGroupAggregation.AggregationType> selectedItem = null;
            IList<LabeledItem<CustomDataFieldGroupAggregation.AggregationType>> items = new List<LabeledItem<CustomDataFieldGroupAggregation.AggregationType>>();
            // The data type decides which aggregations are valid for this field, so types it does
            // not allow never appear in the list.
            foreach (CustomDataFieldGroupAggregation.AggregationType type in selected.DataType.ValidAggregationTypes(selected))
            {
                LabeledItem<CustomDataFieldGroupAggregation.AggregationType> item = new LabeledItem<CustomDataFieldGroupAggregation.AggregationType>(type, CustomDataFieldGroupAggregation.Label(type));
                items.Add(item);
                // Marks the current aggregation so the popup opens on it; if it is not among the
                // valid types, selectedItem stays null.
                if (selected.GroupAggregation == type)
                    selectedItem = item;
            }

            // The callback runs only when the user picks an entry. It writes to the definition
            // captured at click time, then refreshes so the text box shows the new label.
            ControlUtils.OpenListPopup(Theme, items, summarizeTextBox, selectedItem, delegate(LabeledItem<CustomDataFieldGroupAggregation.AggregationType> selectedValue)
            {
                selected.GroupAggregation = selectedValue.Item;
                RefreshControls();
            });
        }
    }
}
