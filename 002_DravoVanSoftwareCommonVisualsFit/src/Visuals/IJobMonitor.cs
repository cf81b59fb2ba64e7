namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// What a running job reports to, and the user's request to cancel it.
    /// </summary>
    public interface IJobMonitor
    {
        string StatusText { set; }
        float PercentComplete { set; }
        string ErrorText { set; }
        bool Cancelled { get; }
    }
}
