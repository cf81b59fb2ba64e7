using System;
using System.Drawing;
using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// A borderless window shown under a control to pick something. It closes when it loses
    /// activation or Escape is pressed, or when a subclass calls ClosePopup after a pick.
    /// </summary>
    public class PopupFormBase : Form
    {
        private bool closing;

        public PopupFormBase()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;
            ControlBox = false;
            MinimizeBox = false;
            MaximizeBox = false;
        }

        public virtual void ThemeChanged(ITheme visualTheme)
        {
        }

        /// <summary>
        /// Shows the popup below rect (screen coordinates), or above it when there is no room
        /// below, kept inside the working area of that screen.
        /// </summary>
        public void Popup(Rectangle rect)
        {
            ResizePopupToContents(rect);
            Rectangle area = Screen.FromRectangle(rect).WorkingArea;
            int x = RightToLeft == RightToLeft.Yes ? rect.Right - Width : rect.Left;
            int y = rect.Bottom;
            if (y + Height > area.Bottom && rect.Top - Height >= area.Top)
            {
                y = rect.Top - Height;
            }
            x = Math.Max(area.Left, Math.Min(x, area.Right - Width));
            y = Math.Max(area.Top, Math.Min(y, area.Bottom - Height));
            Location = new Point(x, y);
            isShowing = true;
            try
            {
                Show();
                Activate();
                RefreshPopupSelection();
            }
            finally
            {
                isShowing = false;
            }
        }

        /// <summary>
        /// True while Popup is opening the window and setting its selection, so a subclass can
        /// tell those selection changes from the user's.
        /// </summary>
        protected bool IsShowing
        {
            get { return isShowing; }
        }
        private bool isShowing;

        /// <summary>
        /// For a child control's PreviewKeyDown: Escape in the control closes the popup, as it
        /// does in the window.
        /// </summary>
        protected void OnControlPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                ClosePopup();
            }
        }

        /// <summary>Sets the size before showing; rect is the area the popup opens under.</summary>
        protected virtual void ResizePopupToContents(Rectangle rect)
        {
            Width = Math.Max(Width, rect.Width);
        }

        /// <summary>Shows the current value as selected once the popup is open.</summary>
        protected virtual void RefreshPopupSelection()
        {
        }

        protected void ClosePopup()
        {
            if (!closing && !IsDisposed)
            {
                closing = true;
                Close();
            }
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            ClosePopup();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                ClosePopup();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
