using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// A themed message box: an image, a message and a row of buttons. ShowDialog (and Show)
    /// return the DialogResult of the button pressed; closing the window counts as Cancel, or
    /// as the only button's result for OK alone, or No for Yes/No.
    /// </summary>
    public class MessageDialog : Form
    {
        /// <summary>Height of the button row at the bottom of dialogs.</summary>
        public const int ButtonRowHeight = 44;

        private const int ButtonWidth = 80;
        private const int ButtonHeight = 25;
        private const int Spacing = 12;

        private static ITheme dialogTheme;

        private readonly PictureBox pictureBox;
        private readonly Label label;
        private readonly List<Button> buttons = new List<Button>();
        private MessageBoxButtons buttonsType = MessageBoxButtons.OK;
        private ITheme theme;

        public MessageDialog()
        {
            theme = dialogTheme;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);

            pictureBox = new PictureBox();
            pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            pictureBox.BackColor = Color.Transparent;
            pictureBox.Location = new Point(Spacing, Spacing);

            label = new Label();
            label.AutoSize = false;
            label.BackColor = Color.Transparent;
            label.UseMnemonic = false;

            Controls.Add(pictureBox);
            Controls.Add(label);
            CreateButtons();
        }

        #region Static members

        /// <summary>
        /// Sets the theme every message dialog made from now on paints with.
        /// </summary>
        public static void ThemeChanged(ITheme visualTheme)
        {
            dialogTheme = visualTheme;
        }

        public static DialogResult Show(string text)
        {
            return Show(text, "", MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult Show(string text, string caption)
        {
            return Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return Show(text, caption, buttons, MessageBoxIcon.None);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            using (MessageDialog dialog = new MessageDialog())
            {
                dialog.Text = caption ?? "";
                dialog.LabelText = text;
                dialog.Buttons = buttons;
                dialog.Image = IconImage(icon);
                dialog.DefaultButton = defaultButton;
                return dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Paints the background of a dialog: window colour above a button row in the control
        /// colour, split by a border line.
        /// </summary>
        public static void DrawButtonRowBackground(Graphics graphics, Control dialog, ITheme visualTheme)
        {
            DrawButtonRowBackground(graphics, dialog.ClientRectangle, visualTheme);
        }

        public static void DrawButtonRowBackground(Graphics graphics, Rectangle clientRect, ITheme visualTheme)
        {
            ITheme t = DefaultTheme.Instance(visualTheme);
            int rowTop = Math.Max(clientRect.Top, clientRect.Bottom - ButtonRowHeight);
            using (Brush window = new SolidBrush(t.Window))
            using (Brush control = new SolidBrush(t.Control))
            using (Pen border = new Pen(t.Border))
            {
                graphics.FillRectangle(window, clientRect.Left, clientRect.Top, clientRect.Width, rowTop - clientRect.Top);
                graphics.FillRectangle(control, clientRect.Left, rowTop, clientRect.Width, clientRect.Bottom - rowTop);
                graphics.DrawLine(border, clientRect.Left, rowTop, clientRect.Right, rowTop);
            }
        }

        private static Image IconImage(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error:
                    return SystemIcons.Error.ToBitmap();
                case MessageBoxIcon.Warning:
                    return SystemIcons.Warning.ToBitmap();
                case MessageBoxIcon.Information:
                    return SystemIcons.Information.ToBitmap();
                case MessageBoxIcon.Question:
                    return SystemIcons.Question.ToBitmap();
                default:
                    return null;
            }
        }

        #endregion

        #region Properties

        /// <summary>The image left of the message; null shows none.</summary>
        public Image Image
        {
            get { return pictureBox.Image; }
            set { pictureBox.Image = value; LayoutDialog(); }
        }

        public string LabelText
        {
            get { return label.Text; }
            set { label.Text = value ?? ""; LayoutDialog(); }
        }

        public MessageBoxButtons Buttons
        {
            get { return buttonsType; }
            set { buttonsType = value; CreateButtons(); }
        }

        /// <summary>The button that has focus when the dialog opens.</summary>
        public MessageBoxDefaultButton DefaultButton { get; set; }

        #endregion

        private static DialogResult[] Results(MessageBoxButtons type)
        {
            switch (type)
            {
                case MessageBoxButtons.OKCancel:
                    return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore:
                    return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel:
                    return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo:
                    return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel:
                    return new[] { DialogResult.Retry, DialogResult.Cancel };
                default:
                    return new[] { DialogResult.OK };
            }
        }

        private static string ButtonText(DialogResult result)
        {
            switch (result)
            {
                case DialogResult.OK: return CommonResources.Text.ActionOk;
                case DialogResult.Cancel: return CommonResources.Text.ActionCancel;
                case DialogResult.Yes: return CommonResources.Text.ActionYes;
                case DialogResult.No: return CommonResources.Text.ActionNo;
                default: return result.ToString();
            }
        }

        private void CreateButtons()
        {
            foreach (Button old in buttons)
            {
                Controls.Remove(old);
                old.Dispose();
            }
            buttons.Clear();
            AcceptButton = null;
            CancelButton = null;
            foreach (DialogResult result in Results(buttonsType))
            {
                Button button = new Button();
                button.DialogResult = result;
                button.Text = ButtonText(result);
                button.Size = new Size(ButtonWidth, ButtonHeight);
                button.Name = result.ToString() + "Button";
                buttons.Add(button);
                Controls.Add(button);
                if (result == DialogResult.Cancel || (result == DialogResult.No && buttonsType == MessageBoxButtons.YesNo))
                {
                    CancelButton = button;
                }
            }
            if (buttons.Count == 1)
            {
                CancelButton = buttons[0];
            }
            AcceptButton = buttons[0];
            ApplyTheme();
            LayoutDialog();
        }

        private void ApplyTheme()
        {
            ITheme t = DefaultTheme.Instance(theme);
            BackColor = t.Window;
            label.ForeColor = t.ControlText;
            foreach (Button button in buttons)
            {
                button.ForeColor = t.ControlText;
                button.BorderColor = t.Border;
            }
        }

        private void LayoutDialog()
        {
            if (label == null)
            {
                return;
            }
            int left = Spacing;
            // With no image the picture box would keep its default size over the text.
            pictureBox.Visible = pictureBox.Image != null;
            if (pictureBox.Image != null)
            {
                left += pictureBox.Image.Width + Spacing;
            }
            Size textSize = TextRenderer.MeasureText(label.Text, label.Font, new Size(400, int.MaxValue), TextFormatFlags.WordBreak);
            int buttonsWidth = buttons.Count * (ButtonWidth + 6) + Spacing;
            int width = Math.Max(Math.Max(left + textSize.Width + Spacing * 2, buttonsWidth + Spacing), 220);
            int imageHeight = pictureBox.Image != null ? pictureBox.Image.Height : 0;
            int top = Math.Max(textSize.Height + Spacing * 2, imageHeight + Spacing * 2);
            label.Bounds = new Rectangle(left, Spacing + Math.Max(0, (imageHeight - textSize.Height) / 2), width - left - Spacing, textSize.Height + 4);
            ClientSize = new Size(width, top + ButtonRowHeight);
            int x = width - Spacing;
            for (int i = buttons.Count - 1; i >= 0; i--)
            {
                x -= ButtonWidth;
                buttons[i].Location = new Point(x, top + (ButtonRowHeight - ButtonHeight) / 2);
                x -= 6;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            int index = DefaultButton == MessageBoxDefaultButton.Button3 ? 2 : DefaultButton == MessageBoxDefaultButton.Button2 ? 1 : 0;
            if (index < buttons.Count)
            {
                buttons[index].Focus();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing by the window's close box gives the cancel button's result.
            if (DialogResult == DialogResult.None || (DialogResult == DialogResult.Cancel && CancelButton != null))
            {
                DialogResult = CancelButton != null ? CancelButton.DialogResult : DialogResult.Cancel;
            }
            base.OnFormClosing(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawButtonRowBackground(e.Graphics, this, theme);
        }
    }
}
