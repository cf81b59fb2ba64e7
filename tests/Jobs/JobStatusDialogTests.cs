/*
 * Checks the layout of the job status dialog by reaching its private controls and its click
 * handler through reflection. The check runs inside the Shown handler, once the dialog is on
 * screen and laid out, and closes the dialog so ShowDialog returns before the assertion.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.Jobs;
using Xunit;

namespace DravoVanSoftware.Tests.Jobs
{
    /// <summary>
    /// The job status dialog of a job that failed: opening its details must leave the buttons
    /// that close it uncovered.
    /// </summary>
    [Collection("Application instance")]
    public class JobStatusDialogTests
    {
        private static Control Field(JobStatusMonitorDialog dialog, string name)
        {
            // Reads a private instance field of the dialog by name; if the field is renamed,
            // GetField returns null and the call throws.
            return (Control)typeof(JobStatusMonitorDialog).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
        }

        [Fact]
        public void OpenedDetailsLeaveTheCloseButtonUncovered()
        {
            using (JobStatusMonitorDialog dialog = new JobStatusMonitorDialog())
            {
                Control details = Field(dialog, "txtDetails"), close = Field(dialog, "btnClose");
                bool covered = true;
                dialog.Shown += delegate
                {
                    typeof(JobStatusMonitorDialog).GetMethod("btnErrorDetails_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(dialog, new object[] { dialog, EventArgs.Empty });
                    covered = details.Bounds.IntersectsWith(close.Bounds);
                    dialog.Close();
                };
                dialog.ShowDialog();
                Assert.False(covered);
            }
        }
    }
}
