using System;
using System.Drawing;
using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// A popup with one month of a Calendar; clicking a day raises ItemSelected with that date
    /// and closes the popup.
    /// </summary>
    public class CalendarPopup : PopupFormBase
    {
        public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs e);

        public class ItemSelectedEventArgs : EventArgs
        {
            private readonly object item;

            public ItemSelectedEventArgs(object item)
            {
                this.item = item;
            }

            /// <summary>The date picked.</summary>
            public object Item
            {
                get { return item; }
            }
        }

        private readonly Calendar calendar;

        public CalendarPopup()
        {
            calendar = new Calendar();
            calendar.OneMonthOnly = true;
            calendar.Border = ControlBorder.Style.FixedSingle;
            calendar.Dock = DockStyle.Fill;
            calendar.DayClick += OnCalendarDayClick;
            Controls.Add(calendar);
            BackColor = SystemColors.Window;
            ClientSize = new Size(178, calendar.Height);
        }

        public event ItemSelectedEventHandler ItemSelected;

        public Calendar Calendar
        {
            get { return calendar; }
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            if (visualTheme != null)
            {
                BackColor = visualTheme.Window;
            }
            calendar.ThemeChanged(visualTheme);
        }

        protected override void ResizePopupToContents(Rectangle rect)
        {
            ClientSize = new Size(Math.Max(178, Math.Min(rect.Width, 260)), ClientSize.Height);
        }

        protected override void RefreshPopupSelection()
        {
            calendar.Focus();
        }

        /// <summary>
        /// Arrow keys move the selected day without closing; Enter picks it.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            int days = 0;
            switch (e.KeyCode)
            {
                case Keys.Left: days = RightToLeft == RightToLeft.Yes ? 1 : -1; break;
                case Keys.Right: days = RightToLeft == RightToLeft.Yes ? -1 : 1; break;
                case Keys.Up: days = -7; break;
                case Keys.Down: days = 7; break;
                case Keys.Enter:
                    e.Handled = true;
                    SelectDate(calendar.StartSelection);
                    return;
            }
            if (days != 0)
            {
                e.Handled = true;
                calendar.SetSelected(calendar.StartSelection.AddDays(days));
            }
        }

        private void OnCalendarDayClick(object sender, Calendar.DayClickEventArgs e)
        {
            SelectDate(e.DateClicked);
        }

        private void SelectDate(DateTime date)
        {
            calendar.SetSelected(date);
            if (ItemSelected != null)
            {
                ItemSelected(this, new ItemSelectedEventArgs(date));
            }
            ClosePopup();
        }
    }
}
