using System;
using System.Drawing;
using System.Windows.Forms;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes
{
    /// <summary>
    /// The last mouse click of a pointer mode: a click counts as a double click when it comes with
    /// the same button within the system double-click time and area of the recorded one.
    /// </summary>
    internal class ClickInfo
    {
        private DateTime time = DateTime.MinValue;
        private Point location;
        private MouseButtons button = MouseButtons.None;

        public bool IsDoubleClick(DateTime now, MouseEventArgs e)
        {
            if (button == MouseButtons.None || e.Button != button)
                return false;
            Size area = SystemInformation.DoubleClickSize;
            return (now - time).TotalMilliseconds <= SystemInformation.DoubleClickTime &&
                   Math.Abs(e.X - location.X) <= area.Width / 2 &&
                   Math.Abs(e.Y - location.Y) <= area.Height / 2;
        }

        /// <summary>
        /// Records the click; a click completing a double click is forgotten so a third click
        /// starts anew.
        /// </summary>
        public void RecordClick(DateTime now, MouseEventArgs e)
        {
            if (IsDoubleClick(now, e))
            {
                button = MouseButtons.None;
                return;
            }
            time = now;
            location = e.Location;
            button = e.Button;
        }
    }
}
