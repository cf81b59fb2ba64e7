using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Jobs
{
    /// <summary>
    /// Represents a generic job that the application can perform.
    /// </summary>
    public interface IJob
    {
        /// <summary>
        /// The name of the job.  This will be displayed in the UI.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Perform the job.
        /// </summary>
        /// <param name="monitor">A job monitor for providing progress information and checking for aborts.</param>
        void Run(IJobMonitor monitor);
        /// <summary>
        /// The results of the job if any.
        /// </summary>
        JobResults Results { get; }
    }
}
