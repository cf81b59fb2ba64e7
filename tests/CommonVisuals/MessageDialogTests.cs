/*
 * Drives the library's MessageDialog on a real WinForms window. Each test sets the text and the
 * buttons, hooks Shown to act once the form is on screen, then runs the modal ShowDialog.
 * ShowDialog returns when the handler clicks a button or closes the form.
 */
using System.Linq;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using Xunit;

namespace DravoVanSoftware.Tests.CommonVisuals
{
    using VisualsButton = DravoVanSoftware.Common.Visuals.Button;

    /// <summary>
    /// Tests in the same xUnit collection run one at a time rather than in parallel.
    /// </summary>
    [Collection("CommonVisuals windows")]
    public class MessageDialogTests
    {
        /// <summary>
        /// Shows the dialog and, once it is up, clicks the button with the given result, or
        /// closes the window when press is None. Returns what ShowDialog returned.
        /// </summary>
        private static DialogResult Answer(MessageBoxButtons buttons, DialogResult press)
        {
            using (MessageDialog dialog = new MessageDialog())
            {
                dialog.Text = "Logbook";
                dialog.LabelText = "Save the changes?";
                dialog.Buttons = buttons;
                // Shown fires after the modal loop has started, so the click happens inside
                // ShowDialog and ends it.
                dialog.Shown += delegate
                {
                    if (press == DialogResult.None)
                    {
                        // None stands for closing the window without pressing a button.
                        dialog.Close();
                        return;
                    }
                    // Only direct children of the dialog are searched, and controls that are not
                    // the library's Button are skipped.
                    foreach (Control control in dialog.Controls)
                    {
                        VisualsButton button = control as VisualsButton;
                        if (button != null && button.DialogResult == press)
                        {
                            button.PerformClick();
                        }
                    }
                };
                // The value returned is the result the dialog ends with after the click or close.
                return dialog.ShowDialog();
            }
        }

        [Fact]
        public void ShowDialogReturnsTheResultOfTheButtonPressed()
        {
            Assert.Equal(DialogResult.Yes, Answer(MessageBoxButtons.YesNoCancel, DialogResult.Yes));
            Assert.Equal(DialogResult.No, Answer(MessageBoxButtons.YesNoCancel, DialogResult.No));
            Assert.Equal(DialogResult.Cancel, Answer(MessageBoxButtons.YesNoCancel, DialogResult.Cancel));
            Assert.Equal(DialogResult.OK, Answer(MessageBoxButtons.OKCancel, DialogResult.OK));

            // Closing the window counts as the cancelling button: Cancel, No for Yes/No, OK alone.
            Assert.Equal(DialogResult.Cancel, Answer(MessageBoxButtons.YesNoCancel, DialogResult.None));
            Assert.Equal(DialogResult.No, Answer(MessageBoxButtons.YesNo, DialogResult.None));
            Assert.Equal(DialogResult.OK, Answer(MessageBoxButtons.OK, DialogResult.None));
        }

        [Fact]
        public void TextOfADialogWithNoIconIsNotCoveredByAnotherControl()
        {
            using (MessageDialog dialog = new MessageDialog())
            {
                dialog.LabelText = "Save changes to the logbook before closing?";
                dialog.Buttons = MessageBoxButtons.YesNoCancel;
                // The flag starts true, so the test fails if the check in Shown never ran.
                bool covered = true;
                dialog.Shown += delegate
                {
                    // Single throws unless the dialog has exactly one Label.
                    Label label = dialog.Controls.OfType<Label>().Single();
                    // Only visible controls other than the label count; bounds are compared in the
                    // dialog's client coordinates, since all are its children.
                    covered = dialog.Controls.Cast<Control>().Any(c => c != label && c.Visible && c.Bounds.IntersectsWith(label.Bounds));
                    dialog.Close();
                };
                dialog.ShowDialog();
                // The assertion runs after ShowDialog returns, outside the event handler, so a
                // failure surfaces in xUnit and not inside the message loop.
                Assert.False(covered);
            }
        }
    }
}
