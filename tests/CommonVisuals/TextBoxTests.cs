/*
 * Checks when the common visuals text box commits its text, that is, when it raises Validated.
 * Enter commits unless a Validating handler cancels, or unless the box keeps Enter for a new line.
 * Moving focus to another control on a shown form also commits. Key presses go straight to the
 * inner edit field through reflection, without a window message.
 */
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DravoVanSoftware.Tests.CommonVisuals
{
    using VisualsTextBox = DravoVanSoftware.Common.Visuals.TextBox;

    /// <summary>
    /// Tests in one xUnit collection run one after another, so these window tests never compete for
    /// focus or the message loop.
    /// </summary>
    [Collection("CommonVisuals windows")]
    public class TextBoxTests
    {
        /// <summary>Presses a key in the edit field inside the text box.</summary>
        private static void PressKey(VisualsTextBox textBox, Keys key)
        {
            // The first child control is taken as the edit field that receives keys, so the helper
            // depends on that field sitting at index 0.
            Control field = textBox.Controls[0];
            // OnKeyDown is protected on Control, so reflection is the way to call it from here.
            // The call raises the field's KeyDown handlers with the key and no modifiers, without
            // a real key press.
            MethodInfo onKeyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
            onKeyDown.Invoke(field, new object[] { new KeyEventArgs(key) });
        }

        [Fact]
        public void EnterCommitsTheTextUnlessValidatingCancels()
        {
            using (VisualsTextBox textBox = new VisualsTextBox())
            {
                string committed = null;
                bool cancel = false;
                int changes = 0;
                // Counting TextChanged shows that setting Text raises it exactly once and does not
                // commit anything by itself.
                textBox.TextChanged += delegate { changes++; };
                // The cancel flag is read each time the event fires, so changing it later changes
                // how the next Enter ends.
                textBox.Validating += delegate(object sender, CancelEventArgs e) { e.Cancel = cancel; };
                // committed only changes when validation passes, and it is the value every
                // assertion reads.
                textBox.Validated += delegate { committed = textBox.Text; };

                textBox.Text = "12.5";
                Assert.Equal(1, changes);
                Assert.Null(committed);

                PressKey(textBox, Keys.Enter);
                Assert.Equal("12.5", committed);

                // With Validating cancelled, Enter must leave committed at the last accepted
                // "12.5" rather than "bad".
                cancel = true;
                textBox.Text = "bad";
                PressKey(textBox, Keys.Enter);
                Assert.Equal("12.5", committed);

                // A multi-line box that accepts Return keeps Enter for a new line.
                cancel = false;
                // cancel is false again and the text is "bad", so committed staying at "12.5"
                // shows Enter was not taken as a commit at all. A cancelled validation is ruled
                // out as the reason.
                textBox.Multiline = true;
                textBox.AcceptsReturn = true;
                PressKey(textBox, Keys.Enter);
                Assert.Equal("12.5", committed);
            }
        }

        [Fact]
        public void LeavingTheBoxCommitsTheText()
        {
            // Leaving needs a real focus change, so the tested box and a plain WinForms box share
            // a shown form.
            using (Form form = new Form())
            using (VisualsTextBox textBox = new VisualsTextBox())
            using (System.Windows.Forms.TextBox other = new System.Windows.Forms.TextBox())
            {
                // Both controls would otherwise sit at the form's top left corner; 40 pixels down
                // keeps them apart.
                other.Top = 40;
                form.Controls.Add(textBox);
                form.Controls.Add(other);
                string committed = null;
                textBox.Validated += delegate { committed = textBox.Text; };
                form.Show();
                form.Activate();
                // Focus may not arrive at once after Show. The loop makes up to 50 tries, each
                // pumping pending messages, and the assertion after it fails if focus never came.
                for (int i = 0; i < 50 && !textBox.ContainsFocus; i++)
                {
                    textBox.Focus();
                    Application.DoEvents();
                }
                Assert.True(textBox.ContainsFocus);

                textBox.Text = "Morning run";
                // Moving focus and pumping messages lets the leave raise Validating and Validated
                // on the tested box before the assertion.
                other.Focus();
                Application.DoEvents();

                Assert.Equal("Morning run", committed);
                form.Close();
            }
        }
    }
}
