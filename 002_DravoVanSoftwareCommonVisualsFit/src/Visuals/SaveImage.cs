using System;
using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// The save image dialog under the name older callers use.
    /// </summary>
    public class SaveImage : Forms.SaveImageDialog
    {
        private bool saving;

        /// <summary>
        /// Set while the image is written: the dialog's controls are disabled, it shows the wait
        /// cursor and the user can't close it. Can be set from any thread.
        /// </summary>
        public bool Saving
        {
            get { return saving; }
            set
            {
                if (InvokeRequired)
                {
                    Invoke(new Action(delegate { Saving = value; }));
                    return;
                }
                saving = value;
                foreach (Control control in Controls)
                {
                    control.Enabled = !value;
                }
                UseWaitCursor = value;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (saving && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }
    }
}
