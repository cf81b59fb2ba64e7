/*
 * Holds string constants naming wizard page properties: page name, title, status, and whether
 * next, previous or finish is allowed.
 */
namespace DravoVanSoftware.SportTracks.UI
{
  internal class WizardPage
  {
    public class PropertyName
    {
      public const string PageName = "PageName";
      public const string Title = "Title";
      public const string Status = "Status";
      public const string CanNext = "CanNext";
      public const string CanPrev = "CanPrev";
      public const string CanFinish = "CanFinish";
    }
  }
}
