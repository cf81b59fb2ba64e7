/*
 * Runs an IJob on a thread-pool thread and acts as its IJobMonitor, showing status text and
 * progress, then a finished or error state. StartJob queues RunJob first. It then either shows the
 * dialog modally at once, or, when CloseOnFinishOk is set, starts a timer that decides later
 * whether to show the dialog at all. The worker thread writes bCompleted, percentComplete and
 * jobRunException. The UI thread reads them in the timer and in JobCompleted. GetJobResults merges
 * the job's own results with any exception caught from Run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Jobs
{
    internal class JobStatusMonitorDialog : Form, IJobMonitor
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelStatus;
        private DravoVanSoftware.Common.Visuals.ProgressBar progressBar;
        private DravoVanSoftware.Common.Visuals.Button btnClose;
        private DravoVanSoftware.Common.Visuals.Button btnErrorDetails;
        private DravoVanSoftware.Common.Visuals.TextBox txtDetails;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.Timer timer;

        private ITheme theme;
        private IJob job;
        private JobOptions options;
        private bool bCompleted;
        private int delayShowTickCount;
        private float percentComplete;
        private Exception jobRunException;
        private bool bDetailExpanded;

        /// <summary>
        /// collapsedSize is fixed. expandedSize is static and is overwritten by OnResize while the
        /// details are expanded, so every dialog instance reopens the details at the last size a
        /// user chose.
        /// </summary>
        private static Size collapsedSize = new Size(406, 154);
        private static Size expandedSize = new Size(600, 500);

        /// <summary>
        /// These delegates let worker-thread calls be marshalled to the UI thread through Invoke.
        /// </summary>
        private delegate void JobCompletedCallback();
        private delegate void SetPercentCompleteCallback(float percent);
        private delegate void SetStatusTextCallback(string text);

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelStatus = new System.Windows.Forms.Label();
            this.progressBar = new DravoVanSoftware.Common.Visuals.ProgressBar();
            this.btnClose = new DravoVanSoftware.Common.Visuals.Button();
            this.btnErrorDetails = new DravoVanSoftware.Common.Visuals.Button();
            this.txtDetails = new DravoVanSoftware.Common.Visuals.TextBox();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.timer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // labelStatus
            // 
            this.labelStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.labelStatus.Location = new System.Drawing.Point(55, 9);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(333, 32);
            this.labelStatus.TabIndex = 0;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.AnimateSpeedMs = 200;
            this.progressBar.BackColor = System.Drawing.SystemColors.Window;
            this.progressBar.Location = new System.Drawing.Point(58, 51);
            this.progressBar.Name = "progressBar";
            this.progressBar.Percent = 0F;
            this.progressBar.Size = new System.Drawing.Size(331, 20);
            this.progressBar.TabIndex = 1;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.BackColor = System.Drawing.Color.Transparent;
            this.btnClose.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnClose.CenterImage = null;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnClose.Enabled = false;
            this.btnClose.HyperlinkStyle = false;
            this.btnClose.ImageMargin = 2;
            this.btnClose.LeftImage = null;
            this.btnClose.Location = new System.Drawing.Point(313, 165);
            this.btnClose.Name = "btnClose";
            this.btnClose.PushStyle = true;
            this.btnClose.RightImage = null;
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            this.btnClose.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnClose.TextLeftMargin = 2;
            this.btnClose.TextRightMargin = 2;
            // 
            // btnErrorDetails
            // 
            this.btnErrorDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnErrorDetails.BackColor = System.Drawing.Color.Transparent;
            this.btnErrorDetails.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnErrorDetails.CenterImage = null;
            this.btnErrorDetails.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnErrorDetails.HyperlinkStyle = false;
            this.btnErrorDetails.ImageMargin = 2;
            this.btnErrorDetails.LeftImage = null;
            this.btnErrorDetails.Location = new System.Drawing.Point(191, 165);
            this.btnErrorDetails.Name = "btnErrorDetails";
            this.btnErrorDetails.PushStyle = true;
            this.btnErrorDetails.RightImage = null;
            this.btnErrorDetails.Size = new System.Drawing.Size(116, 23);
            this.btnErrorDetails.TabIndex = 3;
            this.btnErrorDetails.Text = "Error Details";
            this.btnErrorDetails.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnErrorDetails.TextLeftMargin = 2;
            this.btnErrorDetails.TextRightMargin = 2;
            this.btnErrorDetails.Visible = false;
            // 
            // txtDetails
            // 
            this.txtDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDetails.BackColor = System.Drawing.Color.White;
            this.txtDetails.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtDetails.ButtonImage = null;
            this.txtDetails.Location = new System.Drawing.Point(15, 77);
            this.txtDetails.Multiline = true;
            this.txtDetails.Name = "txtDetails";
            this.txtDetails.ReadOnly = true;
            this.txtDetails.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtDetails.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtDetails.Size = new System.Drawing.Size(373, 65);
            this.txtDetails.TabIndex = 4;
            this.txtDetails.Visible = false;
            // 
            // pictureBox
            // 
            this.pictureBox.Location = new System.Drawing.Point(15, 9);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(32, 32);
            this.pictureBox.TabIndex = 5;
            this.pictureBox.TabStop = false;
            // 
            // timer
            // 
            this.timer.Interval = 200;
            // 
            // JobStatusMonitorDialog
            // 
            this.ClientSize = new System.Drawing.Size(400, 194);
            this.ControlBox = false;
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.txtDetails);
            this.Controls.Add(this.btnErrorDetails);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.labelStatus);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "JobStatusMonitorDialog";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Running...";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Setting the minimum and maximum sizes equal to collapsedSize stops resizing until the
        /// details panel is expanded.
        /// </summary>
        public JobStatusMonitorDialog()
        {
            InitializeComponent();
            this.ResizeRedraw = true;
            timer.Tick += new EventHandler(timer_Tick);
            btnErrorDetails.Text = Resources.Common_Action_Details + " >>";
            btnClose.Text = CommonResources.Text.ActionClose;
            btnErrorDetails.Click += new EventHandler(btnErrorDetails_Click);
            btnClose.Click += new EventHandler(btnClose_Click);
            Size = collapsedSize;
            MaximumSize = collapsedSize;
            MinimumSize = collapsedSize;
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;
            BackColor = visualTheme.Control;
            labelStatus.ForeColor = visualTheme.ControlText;
            progressBar.ThemeChanged(visualTheme);
            txtDetails.ThemeChanged(visualTheme);
        }

        /// <summary>
        /// The job is queued before ShowDialog because ShowDialog blocks until the form closes.
        /// With CloseOnFinishOk the method returns at once and the timer may show the dialog later.
        /// Otherwise the caller blocks until the user closes the dialog, which only the Close
        /// button allows, and that button is enabled only in JobCompleted.
        /// </summary>
        public void StartJob(IJob job, JobOptions options)
        {
            this.job = job;
            this.options = options;
            Text = job.Name;
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(RunJob));
            if (options.CloseOnFinishOk)
            {
                timer.Enabled = true;
                return;
            }
            ShowDialog();
        }

        #region IJobMonitor Members

        public string StatusText
        {
            set { SetStatusText(value); }
        }

        public float PercentComplete
        {
            set { SetPercentComplete(value); }
        }

        /// <summary>
        /// This monitor offers no way to cancel, so a job polling Cancelled always runs to the end.
        /// </summary>
        public bool Cancelled
        {
            get { return false; }
        }

        public string ErrorText
        {
            // Error text a job sets is discarded. Error details come only from an exception in the
            // job results.
            set { }
        }

        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Uses the theme last passed to ThemeChanged.
            MessageDialog.DrawButtonRowBackground(e.Graphics, this, theme);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The size is recorded only while expanded, so the collapsed size never overwrites
            // expandedSize.
            if (bDetailExpanded)
            {
                expandedSize = Size;
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            delayShowTickCount++;
            // Seven ticks at 200 ms is about 1.4 s. A finished job shows the dialog only for a
            // non-Ok result, and JobCompleted runs first because SetCompleted invokes it only once
            // the dialog is visible. An unfinished job shows the dialog only while it is under
            // half done; otherwise the timer keeps running until the job finishes.
            if (delayShowTickCount > 6 || bCompleted)
            {
                if (bCompleted)
                {
                    timer.Enabled = false;
                    if (GetJobResults().FinishStatus != JobResults.FinishStatusType.Ok)
                    {
                        JobCompleted();
                        ShowDialog();
                    }
                }
                else if (percentComplete < 0.5)
                {
                    timer.Enabled = false;
                    ShowDialog();
                }
            }
        }

        private void btnErrorDetails_Click(object sender, EventArgs e)
        {
            if (!bDetailExpanded)
            {
                btnErrorDetails.Text = Resources.Common_Action_Details + " <<";
                MinimumSize = new Size(collapsedSize.Width, 250);
                // A (0, 0) maximum lifts the size limit, so the expanded dialog can be resized
                // freely above the 250-pixel minimum height.
                MaximumSize = new Size(0, 0);
                Size = expandedSize;
                // Mono does not lay out the hidden details box, so it would reach over the buttons.
                txtDetails.Height = btnClose.Top - txtDetails.Top - 6;
                bDetailExpanded = true;
            }
            else
            {
                bDetailExpanded = false;
                btnErrorDetails.Text = Resources.Common_Action_Details + " >>";
                MinimumSize = collapsedSize;
                MaximumSize = collapsedSize;
                Size = collapsedSize;
            }
            txtDetails.Visible = bDetailExpanded;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs on a pool thread. An exception from Run is stored rather than rethrown, and the
        /// finally block makes SetCompleted run on every path.
        /// </summary>
        private void RunJob(object state)
        {
            try
            {
                try
                {
                    job.Run(this);
                }
                catch (Exception ex)
                {
                    jobRunException = ex;
                }
            }
            finally
            {
                SetCompleted();
            }
        }

        private void SetCompleted()
        {
            try
            {
                // percentComplete is set before bCompleted, so the timer never sees a completed
                // job with a stale progress value.
                percentComplete = 1f;
                bCompleted = true;
                // Waits at most 50 × 100 ms = 5 s for the dialog to appear. If it never appears,
                // for example an Ok result under CloseOnFinishOk, JobCompleted is not invoked from
                // here.
                for (int waitCount = 50; !Visible && waitCount > 0; waitCount--)
                {
                    System.Threading.Thread.Sleep(100);
                }
                if (Visible)
                {
                    // Invoke blocks this worker thread until JobCompleted has run on the UI
                    // thread. A failure, such as a disposed form, is swallowed by the catch.
                    Invoke(new JobCompletedCallback(JobCompleted));
                }
            }
            catch
            {
            }
        }

        private void SetStatusText(string text)
        {
            try
            {
                // Called on the worker thread through the StatusText setter. This re-enters itself
                // on the UI thread through Invoke.
                if (labelStatus.InvokeRequired)
                {
                    Invoke(new SetStatusTextCallback(SetStatusText), new object[] { text });
                }
                else
                {
                    labelStatus.Text = text;
                }
            }
            catch
            {
            }
        }

        private void SetPercentComplete(float percent)
        {
            try
            {
                // The stored value is clamped to 0..1 (1.3 becomes 1, -0.2 becomes 0) for the
                // timer's half-done check. The bar is updated only while the dialog is visible.
                percentComplete = Math.Max(0f, Math.Min(1f, percent));
                if (Visible)
                {
                    if (progressBar.InvokeRequired)
                    {
                        Invoke(new SetPercentCompleteCallback(SetPercentComplete), new object[] { percent });
                    }
                    else
                    {
                        progressBar.Percent = percent;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on the UI thread. An Ok result closes the dialog when CloseOnFinishOk is set. Any
        /// other outcome leaves the dialog open with Close enabled, and the details button is shown
        /// for any non-Ok result.
        /// </summary>
        private void JobCompleted()
        {
            SetPercentComplete(1f);
            JobResults results = GetJobResults();
            if (results.FinishStatus == JobResults.FinishStatusType.Ok && options.CloseOnFinishOk)
            {
                Close();
                return;
            }
            if (results.FinishStatus == JobResults.FinishStatusType.Ok)
            {
                labelStatus.Text = Resources.Jobs_Message_Finished;
            }
            else
            {
                labelStatus.Text = Resources.Jobs_Message_FinishedErrors;
                if (results.FinishStatus == JobResults.FinishStatusType.ErrorException)
                {
                    pictureBox.Image = CommonResources.Images.Error32;
                    if (results.ErrorException != null)
                    {
                        // Only an ErrorException result with an exception fills the details box,
                        // as the message, a blank line and the stack trace.
                        txtDetails.Text = results.ErrorException.Message + Environment.NewLine + Environment.NewLine + results.ErrorException.StackTrace;
                    }
                }
            }
            btnClose.Enabled = true;
            btnErrorDetails.Visible = results.FinishStatus != JobResults.FinishStatusType.Ok;
        }

        private JobResults GetJobResults()
        {
            JobResults results = job.Results;
            // A job that reports Ok but threw from Run is treated as ErrorException carrying that
            // exception. A non-Ok result is returned unchanged even if Run also threw.
            if (results.FinishStatus == JobResults.FinishStatusType.Ok && jobRunException != null)
            {
                results = new JobResults(JobResults.FinishStatusType.ErrorException);
                results.ErrorException = jobRunException;
            }
            return results;
        }
    }
}
