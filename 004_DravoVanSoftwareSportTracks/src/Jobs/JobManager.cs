/*
 * Runs IJob work either at once or later from a queue, in the manner set by a JobOptions.
 * JobManager is a single shared instance that holds the current theme and a list of deferred jobs.
 * ScheduleJob either runs a job straight away or appends it to that list under a lock, and
 * RunScheduledJobs drains the list and runs each job in order. RunJob chooses between a themed
 * JobStatusMonitorDialog and a direct run with a monitor that ignores all progress reports.
 */
#region Using directives

using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.UI.Forms;

#endregion

namespace DravoVanSoftware.SportTracks.Jobs
{
    internal class JobOptions
    {
        public enum RunModeType
        {
            ForegroundProgressDialog,
            ForegroundSilent
        }

        private RunModeType runMode;
        /// <summary>
        /// Defaults to false; it is not read here but travels inside the options handed to
        /// JobStatusMonitorDialog.StartJob.
        /// </summary>
        private bool bCloseOnFinishOk = false;

        public JobOptions(RunModeType runMode)
        {
            this.runMode = runMode;
        }

        public RunModeType RunMode
        {
            get { return this.runMode; }
            set { this.runMode = value; }
        }

        public bool CloseOnFinishOk
        {
            get { return this.bCloseOnFinishOk; }
            set { this.bCloseOnFinishOk = value; }
        }
    }

    internal class JobManager
    {
        private class QueuedJob
        {
            private IJob job;
            private JobOptions options;
            public QueuedJob(IJob job, JobOptions options)
            {
                this.job = job;
                this.options = options;
            }
            public IJob Job
            {
                get { return this.job; }
            }
            public JobOptions Options
            {
                get { return this.options; }
            }
        }

        /// <summary>
        /// Jobs waiting for RunScheduledJobs; every access locks on the list itself.
        /// </summary>
        IList<QueuedJob> jobQueue = new List<QueuedJob>();

        private static JobManager instance;
        /// <summary>
        /// Null until ThemeChanged is called; each progress dialog opened by RunJob receives
        /// whatever theme is held at that moment.
        /// </summary>
        private ITheme theme = null;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static JobManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new JobManager();
                }
                return JobManager.instance;
            }
        }

        public void ThemeChanged(ITheme theme)
        {
            this.theme = theme;
        }

        public void ScheduleJob(IJob job, JobOptions options, bool bImmediate)
        {
            // Immediate jobs are handed to RunJob at once and never enter the queue.
            if (bImmediate)
            {
                this.RunJob(new QueuedJob(job, options));
            }
            else
            {
                lock (this.jobQueue)
                {
                    this.jobQueue.Add(new QueuedJob(job, options));
                }
            }
        }

        public void RunScheduledJobs()
        {
            List<QueuedJob> jobs;
            lock (this.jobQueue)
            {
                // Copying and clearing inside the lock lets the jobs run without holding it; a job
                // scheduled while these run lands in the emptied queue and waits for the next
                // call.
                jobs = new List<QueuedJob>(this.jobQueue);
                this.jobQueue.Clear();
            }
            foreach (QueuedJob queuedJob in jobs)
            {
                this.RunJob(queuedJob);
            }
        }

        /// <summary>
        /// Monitor for runs without a dialog: status, progress and error text are discarded and
        /// Cancelled is always false, so a job run with it is never asked to stop.
        /// </summary>
        private class NullJobMonitor : IJobMonitor
        {
            #region IJobMonitor Members

            public string StatusText
            {
                set
                {
                }
            }

            public float PercentComplete
            {
                set
                {
                }
            }

            public bool Cancelled
            {
                get
                {
                    return false;
                }
            }

            public string ErrorText
            {
                set
                {
                }
            }

            #endregion
        }

        private void RunJob(QueuedJob queuedJob)
        {
            switch (queuedJob.Options.RunMode)
            {
                case JobOptions.RunModeType.ForegroundProgressDialog:
                    // With the Job_debug setting on, the dialog is skipped and the job runs
                    // directly, the same as ForegroundSilent.
                    if (Properties.Settings.Default.Job_debug)
                    {
                        queuedJob.Job.Run(new NullJobMonitor());
                    }
                    else
                    {
                        JobStatusMonitorDialog jobDialog = new JobStatusMonitorDialog();
                        jobDialog.ThemeChanged(this.theme);
                        jobDialog.StartJob(queuedJob.Job, queuedJob.Options);
                    }
                    break;
                case JobOptions.RunModeType.ForegroundSilent:
                    queuedJob.Job.Run(new NullJobMonitor());
                    break;
            }
        }
    }
}
