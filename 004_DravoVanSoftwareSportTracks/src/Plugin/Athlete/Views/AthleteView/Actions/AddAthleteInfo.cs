/*
 * Shows a fixed-size modal dialog with a one-month calendar and OK/Cancel buttons. The caller can
 * set Date before showing it and reads Date back after an OK result. Clicking a day selects it
 * through the DayClick handler. ThemeChanged recolours the form and passes the theme on to the
 * calendar.
 */
using System;
using System.Windows.Forms;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView.Actions
{
    /// <summary>
    /// Asks for the date of a new athlete info entry on a one-month calendar. Date is
    /// DateTime.MinValue when no day is chosen.
    /// </summary>
    class AddAthleteInfo : Form
    {
        private Calendar calendar = new Calendar();
        private System.Windows.Forms.Button okButton = new System.Windows.Forms.Button();
        private System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();

        public AddAthleteInfo()
        {
            Text = Resources.UI_Views_Athlete_AddAthleteInfo_Title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(240, 220);

            calendar.SetBounds(12, 12, 216, 166);
            calendar.OneMonthOnly = true;
            calendar.SelectMode = Calendar.SelectModeType.SingleDate;
            // Each click replaces the selection with the clicked day, so StartSelection names the
            // last day clicked.
            calendar.DayClick += delegate(object sender, Calendar.DayClickEventArgs e)
            {
                calendar.SetSelected(e.DateClicked);
            };
            okButton.SetBounds(72, 188, 75, 23);
            okButton.Text = CommonResources.Text.ActionOk;
            okButton.DialogResult = DialogResult.OK;
            cancelButton.SetBounds(153, 188, 75, 23);
            cancelButton.Text = CommonResources.Text.ActionCancel;
            cancelButton.DialogResult = DialogResult.Cancel;
            // Enter closes the dialog as OK and Escape as Cancel, because these buttons carry
            // those DialogResult values.
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.AddRange(new Control[] { calendar, okButton, cancelButton });
        }

        /// <summary>
        /// A null theme leaves the current colours as they are.
        /// </summary>
        public void ThemeChanged(ITheme visualTheme)
        {
            if (visualTheme == null)
                return;
            BackColor = visualTheme.Control;
            ForeColor = visualTheme.ControlText;
            calendar.ThemeChanged(visualTheme);
        }

        /// <summary>
        /// Only the day part is read and written. The setter drops the time, so a value at 14:30
        /// selects that day at midnight.
        /// </summary>
        public DateTime Date
        {
            get { return calendar.StartSelection.Date; }
            set { calendar.SetSelected(value.Date); }
        }
    }
}
