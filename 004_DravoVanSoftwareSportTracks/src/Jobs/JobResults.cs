/*
 * Holds the outcome of a job: a finish status given at construction and changeable later, plus an
 * exception property set on its own, which nothing in the class ties to the status.
 */
using System;


//-----------------------------SyncJob-related types-----------------------
namespace DravoVanSoftware.SportTracks.Jobs
{
  public class JobResults
  {
    public JobResults(FinishStatusType status)
    {
      this.status = status;
    }
    public enum FinishStatusType
    {
      Ok, ErrorException
    };
    public FinishStatusType FinishStatus
    {
      get { return status; }
      set { status = value; }
    }
    public Exception ErrorException
    {
      get { return errorException; }
      set { errorException = value; }
    }
    private FinishStatusType status;
    private Exception errorException;

  }
}
