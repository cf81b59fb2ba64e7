namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// The save image dialog under the name older callers use.
    /// </summary>
    public class SaveImage : Forms.SaveImageDialog
    {
    }
}
