/*
 * Edits the number format options and the group aggregation of the single selected custom data
 * field definition. RefreshControls reads the definition and parses its Options string into a
 * NumberDataTypeOptions, but only for the standard number data type. It then fills and enables the
 * controls. Edit handlers change the shared options object, write it back into definition.Options,
 * and refresh so the controls show the stored values. The summarize box lists only the aggregation
 * types valid for the field.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.UI.Forms;
using System.Collections.Generic;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Util;

using CollectionUtils = DravoVanSoftware.SportTracks.Util.CollectionUtils;
namespace DravoVanSoftware.SportTracks.UI.Views.LogbookProperties.DataTypePages
{
    internal partial class NumberOptionsPage : DetailPageBase, IDetailPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Null when no single definition is selected or the field is not a number; the edit
        /// handlers then write nothing.
        /// </summary>
        private NumberDataTypeOptions options;
        /// <summary>
        /// True only while RefreshControls sets control values, so handlers ignore the events those
        /// programmatic changes raise.
        /// </summary>
        private bool refreshingControls;

        public NumberOptionsPage() : base(new Guid("e566157c-9ad4-4ccc-a1cd-6f83f6d0fb33"))
        {
            InitializeComponent();

            // Validated fires once the value is committed when focus leaves, not on every
            // keystroke.
            decimalPlacesTextBox.Validated += new EventHandler(OnDecimalPlacesTextBoxValidated);
            commaCheckBox.CheckedChanged += new EventHandler(OnCommaCheckBoxCheckedChanged);
            summarizeTextBox.ButtonClick += new EventHandler(OnSummarizeTextBoxButtonClick);
        }

        public override void ThemeChanged(Common.Visuals.ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);

            ControlUtils.ThemeChanged(visualTheme, new Control[]
            {
                decimalPlacesLabel,
                decimalPlacesTextBox,
                commaLabel,
                summarizeLabel,
                summarizeTextBox,
            });
        }

        public override void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            base.UICultureChanged(culture);

            decimalPlacesLabel.Text = Properties.Resources.UI_Views_LogbookProperties_DataTypePages_Number_decimalPlacesLabel_Text;
            commaLabel.Text = Properties.Resources.UI_Views_LogbookProperties_DataTypePages_Number_commaLabel_Text;
            summarizeLabel.Text = Properties.Resources.UI_Views_LogbookProperties_summarizeLabel_Text;
        }

        protected override void RefreshControls()
        {
            base.RefreshControls();

            try
            {
                refreshingControls = true;

                // Cleared first so options from a previous selection are never applied to a
                // different field.
                options = null;
                ICustomDataFieldDefinition definition = SelectedFieldDefinition;
                if (definition != null && definition.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.NumberDataTypeId)
                {
                    options = new NumberDataTypeOptions(definition.Options);
                }

                if (options != null)
                {
                    decimalPlacesTextBox.Text = options.DecimalPlaces.ToString();
                    commaCheckBox.Checked = options.Comma;
                }
                else
                {
                    decimalPlacesTextBox.Text = "";
                    commaCheckBox.Checked = false;
                }
                // Aggregation applies to any data type, so it depends only on a definition being
                // selected.
                summarizeTextBox.Text = definition != null ? CustomDataFieldGroupAggregation.Label(definition.GroupAggregation) : "";

                decimalPlacesTextBox.Enabled = (options != null);
                commaCheckBox.Enabled = (options != null);
                summarizeTextBox.Enabled = (definition != null);
            }
            finally
            {
                refreshingControls = false;
            }
        }

        private ICustomDataFieldDefinition SelectedFieldDefinition
        {
            get
            {
                // A null result here disables every control and makes each handler return early.
                return CollectionUtils.GetSingleItemOfType<ICustomDataFieldDefinition>(SelectionProvider.SelectedItems);
            }
        }

        private void OnDecimalPlacesTextBoxValidated(object sender, EventArgs e)
        {
            if (refreshingControls) return;

            ICustomDataFieldDefinition definition = SelectedFieldDefinition;
            if (definition == null || options == null) return;

            try
            {
                // A parsed value is clamped to 0..10, so -3 becomes 0. Non-numeric text throws;
                // the exception is caught and the previous DecimalPlaces is kept.
                int value = int.Parse(decimalPlacesTextBox.Text);
                if (value < 0) value = 0;
                if (value > 10) value = 10;

                options.DecimalPlaces = value;
            }
            catch { }

            // This runs even when parsing failed. The following refresh then replaces the typed
            // text with the stored value.
            definition.Options = options.ToString();

            RefreshControls();
        }

        private void OnCommaCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            if (refreshingControls) return;

            ICustomDataFieldDefinition definition = SelectedFieldDefinition;
            if (definition == null || options == null) return;

            options.Comma = commaCheckBox.Checked;
            definition.Options = options.ToString();

            RefreshControls();
        }

        private void OnSummarizeTextBoxButtonClick(object sender, EventArgs e)
        {
            ICustomDataFieldDefinition selected = SelectedFieldDefinition;
            if (selected == null) return;

            LabeledItem<CustomDataFieldGroupAggregation.AggregationType> selectedItem = null;
            IList<LabeledItem<CustomDataFieldGroupAggregation.AggregationType>> items = new List<LabeledItem<CustomDataFieldGroupAggregation.AggregationType>>();
            // Only aggregation types valid for this definition are offered. selectedItem stays
            // null if the current aggregation is not among them.
            foreach (CustomDataFieldGroupAggregation.AggregationType type in selected.DataType.ValidAggregationTypes(selected))
            {
                LabeledItem<CustomDataFieldGroupAggregation.AggregationType> item = new LabeledItem<CustomDataFieldGroupAggregation.AggregationType>(type, CustomDataFieldGroupAggregation.Label(type));
                items.Add(item);
                if (selected.GroupAggregation == type)
                {
                    selectedItem = item;
                }
            }

            // The callback stores the chosen aggregation and refreshes so the summarize box shows
            // its label.
            ControlUtils.OpenListPopup(Theme, items, summarizeTextBox, selectedItem, delegate(LabeledItem<CustomDataFieldGroupAggregation.AggregationType> selectedValue)
            {
                selected.GroupAggregation = selectedValue.Item;
                RefreshControls();
            });
        }

        /// <summary>
        /// Serialized form is Cookie, decimal places and 1 or 0 for Comma, separated by '|'.
        /// </summary>
        public class NumberDataTypeOptions
        {
            private static String Cookie = "#$x02";
            public int DecimalPlaces;
            public bool Comma = true; //Default Comma, as attributes don't exist if empty.

            /// <summary>
            /// Text that does not start with Cookie leaves the defaults of 0 places and Comma true.
            /// For example, Cookie + "|2|0" gives DecimalPlaces 2 and Comma false. If parsing field
            /// 1 throws, Comma keeps its default because field 2 is never read.
            /// </summary>
            public NumberDataTypeOptions(String text)
            {
                try
                {
                    string[] vals = text.Split('|');
                    if (vals.Length < 1 || vals[0] != Cookie)
                    {
                        return;
                    }
                    if (vals.Length > 1)
                    {
                        DecimalPlaces = int.Parse(vals[1]);
                    }
                    if (vals.Length > 2)
                    {
                        Comma = vals[2] == "1";
                    }
                }
                catch { }
            }

            /// <summary>
            /// For DecimalPlaces 3 and Comma true this yields Cookie + "|3|1", which the
            /// constructor parses back to the same values.
            /// </summary>
            public override string ToString()
            {
                string text = Cookie + '|';
                text += DecimalPlaces.ToString();
                text += '|';
                text += Comma ? "1" : "0";
                return text;
            }
        }
    }
}
