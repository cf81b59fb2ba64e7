namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// A way a list can group its rows, offered in the list settings dialog.
    /// </summary>
    public interface IListGroupByDefinition
    {
        string Id { get; }
        string Text { get; }
    }
}
