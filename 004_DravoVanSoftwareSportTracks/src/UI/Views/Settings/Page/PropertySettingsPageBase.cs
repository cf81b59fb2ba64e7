/*
 * Builds one settings page from property names: a subclass calls AddRows with a settings object
 * and names, and each property is found by reflection. A bool property gets a check box that spans
 * both columns; any other property gets a label and a small text box. A dictionary maps each
 * control back to its property. Check boxes write their value at once, while text boxes write only
 * when they are validated and hold a whole number of at least 0. RefreshControls reads every
 * property back into its control, with the refreshing flag set so those changes are not written
 * back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page
{
    /// <summary>
    /// A settings page that edits bool and int properties of one settings object: a check box per
    /// bool and a text box per int, one row each, labelled from the property's name.
    /// </summary>
    internal class PropertySettingsPageBase : SettingsPageBase
    {
        private object settings;
        private TableLayoutPanel table;
        /// <summary>
        /// Maps each editing control to the property it shows; both the refresh and the change
        /// handlers look rows up here.
        /// </summary>
        private IDictionary<Control, PropertyInfo> rows = new Dictionary<Control, PropertyInfo>();
        /// <summary>
        /// Only text-box rows get labels; a check box carries its own text.
        /// </summary>
        private List<Label> labels = new List<Label>();
        private List<Control> dataControls = new List<Control>();
        private bool refreshing;

        protected PropertySettingsPageBase()
        {
            table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 2;
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 200));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            Controls.Add(table);
        }

        /// <summary>
        /// Adds a row for each named property of the settings object.
        /// </summary>
        protected void AddRows(object settings, params string[] propertyNames)
        {
            this.settings = settings;
            foreach (string name in propertyNames)
            {
                // Looks up the public property with exactly this name on the settings object's
                // runtime type.
                PropertyInfo property = settings.GetType().GetProperty(name);
                Control control;
                // Only bool becomes a check box; every other type gets a text box, and edits to it
                // are parsed as int.
                if (property.PropertyType == typeof(bool))
                {
                    CheckBox checkBox = new CheckBox();
                    checkBox.AutoSize = true;
                    checkBox.Text = Words(name);
                    checkBox.CheckedChanged += new EventHandler(OnCheckBoxCheckedChanged);
                    table.Controls.Add(checkBox, 0, table.RowCount);
                    table.SetColumnSpan(checkBox, 2);
                    control = checkBox;
                }
                else
                {
                    Label label = new Label();
                    label.AutoSize = true;
                    label.Text = Words(name) + ":";
                    labels.Add(label);
                    DravoVanSoftware.Common.Visuals.TextBox textBox = new DravoVanSoftware.Common.Visuals.TextBox();
                    textBox.Size = new System.Drawing.Size(80, 19);
                    textBox.Validated += new EventHandler(OnTextBoxValidated);
                    table.Controls.Add(label, 0, table.RowCount);
                    table.Controls.Add(textBox, 1, table.RowCount);
                    control = textBox;
                }
                // RowCount is the index of the next free row, so each property gets the next row
                // in the order the names are given.
                table.RowCount++;
                rows.Add(control, property);
                dataControls.Add(control);
            }
            AllLabelControls = labels;
            AllDataControls = dataControls;
            // Fills the new controls from the settings object's current values.
            RefreshControls();
        }

        /// <summary>
        /// Splits a property name at its capitals, for example "IncludeStopped" becomes "Include
        /// stopped" and "SpeedSmoothingSeconds" becomes "Speed smoothing seconds". The first
        /// character is kept as it is, because the text is still empty when it is read.
        /// </summary>
        private static string Words(string name)
        {
            StringBuilder text = new StringBuilder();
            foreach (char c in name)
            {
                if (char.IsUpper(c) && text.Length > 0)
                    text.Append(' ').Append(char.ToLowerInvariant(c));
                else
                    text.Append(c);
            }
            return text.ToString();
        }

        protected override void RefreshControls()
        {
            base.RefreshControls();
            refreshing = true;
            try
            {
                foreach (KeyValuePair<Control, PropertyInfo> row in rows)
                {
                    // GetValue takes null index arguments because these properties are not
                    // indexed.
                    object value = row.Value.GetValue(settings, null);
                    if (row.Key is CheckBox)
                        ((CheckBox)row.Key).Checked = (bool)value;
                    else
                        row.Key.Text = Convert.ToString(value, CultureInfo.CurrentCulture);
                }
            }
            finally
            {
                refreshing = false;
            }
        }

        private void OnCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            // Skips the write while RefreshControls is setting Checked itself.
            if (!refreshing)
                rows[(Control)sender].SetValue(settings, ((CheckBox)sender).Checked, null);
        }

        private void OnTextBoxValidated(object sender, EventArgs e)
        {
            int value;
            // Text that is no whole number of at least 0 leaves the setting as it was.
            if (int.TryParse(((Control)sender).Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value) && value >= 0)
                rows[(Control)sender].SetValue(settings, value, null);
            // Rewrites every control from the settings, so rejected text such as "-5" or "12a"
            // gives way to the stored value, and an accepted "015" shows as "15".
            RefreshControls();
        }
    }
}
