/*
 * Builds in code a fixed-size dialog that asks for a count of days, whether they start or end on a
 * given date, and a note. The caller sets DayText, Date and, if wanted, Comment before showing it.
 * On OK it reads NumDays, StartEndOption and Comment back. The form computes no dates itself, and
 * Date is shown as a label, so only the caller can change it.
 */
using System;
using System.Windows.Forms;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Views.Athlete
{
    /// <summary>
    /// Asks for a number of days starting or ending on a date, and a comment, to mark those days
    /// of the athlete history (sick, injured, missed workout) at once.
    /// </summary>
    class AddMultipleCheckedDays : Form
    {
        /// <summary>
        /// Which end of the range Date is: the first of the NumDays days, or the last.
        /// </summary>
        public enum StartEndOptionType
        {
            StartingOnDate,
            EndingOnDate
        }

        private NumericUpDown numDays = new NumericUpDown();
        private Label labelDayText = new Label();
        private RadioButton radioStartingOn = new RadioButton();
        private RadioButton radioEndingOn = new RadioButton();
        private Label labelDate = new Label();
        private Label labelComment = new Label();
        private System.Windows.Forms.TextBox txtComment = new System.Windows.Forms.TextBox();
        private System.Windows.Forms.Button okButton = new System.Windows.Forms.Button();
        private System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
        /// <summary>
        /// Read back through Date; the constructor passes it through the setter so the label shows
        /// it.
        /// </summary>
        private DateTime date = DateTime.Today;

        public AddMultipleCheckedDays()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(300, 170);

            numDays.SetBounds(12, 12, 60, 20);
            // The spin box keeps the count between 1 and 365, so NumDays is never zero or
            // negative.
            numDays.Minimum = 1;
            numDays.Maximum = 365;
            labelDayText.SetBounds(80, 14, 208, 20);
            radioStartingOn.SetBounds(12, 42, 110, 20);
            radioStartingOn.Text = Resources.UI_Views_Athlete_AddMultipleCheckedDays_radioStartingOn_Text;
            // Starting on the date is the default; both radio buttons sit directly on this form,
            // so checking one unchecks the other and exactly one stays checked.
            radioStartingOn.Checked = true;
            radioEndingOn.SetBounds(12, 64, 110, 20);
            radioEndingOn.Text = Resources.UI_Views_Athlete_AddMultipleCheckedDays_radioEndingOn_Text;
            labelDate.SetBounds(130, 53, 158, 20);
            labelComment.SetBounds(12, 96, 80, 20);
            labelComment.Text = CommonResources.Text.LabelNotes;
            txtComment.SetBounds(96, 94, 192, 20);
            okButton.SetBounds(132, 136, 75, 23);
            okButton.Text = CommonResources.Text.ActionOk;
            okButton.DialogResult = DialogResult.OK;
            cancelButton.SetBounds(213, 136, 75, 23);
            cancelButton.Text = CommonResources.Text.ActionCancel;
            cancelButton.DialogResult = DialogResult.Cancel;
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.AddRange(new Control[] { numDays, labelDayText, radioStartingOn, radioEndingOn, labelDate, labelComment, txtComment, okButton, cancelButton });
            // Runs the Date setter so the label shows today before the caller sets another day.
            Date = date;
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            // A null theme leaves the current colours as they are.
            if (visualTheme == null)
                return;
            BackColor = visualTheme.Control;
            ForeColor = visualTheme.ControlText;
        }

        /// <summary>
        /// Text after the number of days, e.g. what the days are marked as.
        /// </summary>
        public string DayText
        {
            get { return labelDayText.Text; }
            set { labelDayText.Text = value; }
        }

        /// <summary>
        /// The day the range starts or ends on, shown beside the choice.
        /// </summary>
        public DateTime Date
        {
            get { return date; }
            set
            {
                // Keeps only the day: a value with a time of day is stored as midnight of that
                // day, so Date always reads back as a whole day.
                date = value.Date;
                labelDate.Text = date.ToShortDateString();
            }
        }

        public string Comment
        {
            get { return txtComment.Text; }
            // Null is shown as an empty box, so after any set the getter returns text, never null.
            set { txtComment.Text = value != null ? value : ""; }
        }

        public StartEndOptionType StartEndOption
        {
            // Reads only the ending radio button; any other state counts as starting on the date.
            get { return radioEndingOn.Checked ? StartEndOptionType.EndingOnDate : StartEndOptionType.StartingOnDate; }
        }

        /// <summary>
        /// At least 1, Date included.
        /// </summary>
        public int NumDays
        {
            // Value is a decimal held between 1 and 365; the cast turns it into a whole day count.
            get { return (int)numDays.Value; }
        }
    }
}
