using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.IO;

namespace DravoVanSoftware.SportTracks.Jobs
{
    /// <summary>
    /// Reads a logbook file and makes it the application's logbook. A file that can't be read
    /// leaves the current logbook as it is; the results carry the error for the job dialog.
    /// </summary>
    class LoadLogbook : IJob
    {
        private string filename;
        private JobResults results = new JobResults(JobResults.FinishStatusType.Ok);

        public LoadLogbook(string filename)
        {
            this.filename = filename;
        }

        #region IJob Members

        public string Name
        {
            get { return Properties.Resources.Jobs_LoadLogbook_Name; }
        }

        public void Run(IJobMonitor monitor)
        {
            monitor.StatusText = filename;
            Logbook logbook = LogbookIO.Open(filename, monitor, out results);
            if (logbook != null)
            {
                monitor.PercentComplete = 100;
                Application.Instance.SetLogbook(logbook);
            }
        }

        public JobResults Results
        {
            get { return results; }
        }

        #endregion
    }
}
