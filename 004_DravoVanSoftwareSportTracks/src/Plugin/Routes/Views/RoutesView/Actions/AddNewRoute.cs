/*
 * Builds a fixed-size modal dialog entirely in code, with a name box, two radio choices, an
 * activity list and OK and Cancel buttons. The caller sets RouteName and Activities before showing
 * it and reads RouteName and Activity after it closes with OK. Checking the from-activity radio
 * enables the list and selects its first entry if none is selected yet. Activity yields an
 * activity only while that radio is checked and an entry is selected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Actions
{
    /// <summary>
    /// Asks for a new route's name and whether it starts empty or from the GPS track of one of the
    /// activities given (only activities with a track are offered).
    /// </summary>
    class AddNewRoute : Form
    {
        private System.Windows.Forms.TextBox nameTextBox = new System.Windows.Forms.TextBox();
        private RadioButton newRouteRadio = new RadioButton();
        private RadioButton fromActivityRadio = new RadioButton();
        private ListBox activitiesListBox = new ListBox();
        private System.Windows.Forms.Button okButton = new System.Windows.Forms.Button();
        private System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();

        public AddNewRoute()
        {
            Text = Resources.UI_Views_Routes_AddNewRoute_Title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(360, 300);

            nameTextBox.SetBounds(12, 12, 336, 20);
            newRouteRadio.SetBounds(12, 42, 336, 20);
            newRouteRadio.Text = Resources.UI_Views_Routes_AddNewRoute_rdoNewRoute_Text;
            // Starting on the empty-route choice means Activity stays null unless the user
            // switches over.
            newRouteRadio.Checked = true;
            fromActivityRadio.SetBounds(12, 64, 336, 20);
            fromActivityRadio.Text = Resources.UI_Views_Routes_AddNewRoute_rdoFromActivity_Text;
            activitiesListBox.SetBounds(30, 88, 318, 170);
            // The list stays disabled until the from-activity radio is checked, through the
            // handler below.
            activitiesListBox.Enabled = false;
            okButton.SetBounds(192, 266, 75, 23);
            okButton.Text = CommonResources.Text.ActionOk;
            // With a DialogResult on the button, a click closes the modal form with that result,
            // so no click handler is needed; AcceptButton and CancelButton add Enter and Escape.
            okButton.DialogResult = DialogResult.OK;
            cancelButton.SetBounds(273, 266, 75, 23);
            cancelButton.Text = CommonResources.Text.ActionCancel;
            cancelButton.DialogResult = DialogResult.Cancel;
            AcceptButton = okButton;
            CancelButton = cancelButton;
            // Both radio buttons sit in the same container, the form, so Windows Forms checks them
            // exclusively.
            Controls.AddRange(new Control[] { nameTextBox, newRouteRadio, fromActivityRadio, activitiesListBox, okButton, cancelButton });

            fromActivityRadio.CheckedChanged += delegate(object sender, EventArgs e)
            {
                activitiesListBox.Enabled = fromActivityRadio.Checked;
                // Selecting the first entry means pressing OK right after switching gives an
                // activity rather than null; an entry the user already chose is kept, and an empty
                // list is left alone.
                if (fromActivityRadio.Checked && activitiesListBox.SelectedIndex < 0 && activitiesListBox.Items.Count > 0)
                    activitiesListBox.SelectedIndex = 0;
            };
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            // A null theme leaves the current colors as they are.
            if (visualTheme != null)
            {
                BackColor = visualTheme.Control;
                ForeColor = visualTheme.ControlText;
            }
        }

        public string RouteName
        {
            get { return nameTextBox.Text; }
            set { nameTextBox.Text = value; }
        }

        /// <summary>
        /// The activities offered; those without a GPS track are left out, and with none left the
        /// from-activity choice is disabled.
        /// </summary>
        public IEnumerable<IActivity> Activities
        {
            set
            {
                // Clearing first makes every assignment replace the list; a null value leaves it
                // empty.
                activitiesListBox.Items.Clear();
                if (value != null)
                {
                    foreach (IActivity activity in value)
                    {
                        if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
                            activitiesListBox.Items.Add(new ActivityEntry(activity));
                    }
                }
                // With no usable activity the from-activity radio is disabled, so only an empty
                // route can be chosen.
                fromActivityRadio.Enabled = activitiesListBox.Items.Count > 0;
            }
        }

        /// <summary>
        /// The chosen activity, or null when the route starts empty.
        /// </summary>
        public IActivity Activity
        {
            get
            {
                ActivityEntry entry = activitiesListBox.SelectedItem as ActivityEntry;
                // Example: the radio is checked but nothing is selected, so the result is null;
                // the radio is unchecked with an entry selected, and the result is still null.
                return fromActivityRadio.Checked && entry != null ? entry.Activity : null;
            }
        }

        /// <summary>
        /// Wraps an activity so the list box shows its ToString text while SelectedItem still gives
        /// back the activity itself.
        /// </summary>
        private class ActivityEntry
        {
            public readonly IActivity Activity;

            public ActivityEntry(IActivity activity)
            {
                Activity = activity;
            }

            public override string ToString()
            {
                // The "g" format gives the local start time as a short date and time in the
                // current culture; a non-empty name follows after two spaces.
                string text = Activity.StartTime.ToLocalTime().ToString("g");
                return string.IsNullOrEmpty(Activity.Name) ? text : text + "  " + Activity.Name;
            }
        }
    }
}
