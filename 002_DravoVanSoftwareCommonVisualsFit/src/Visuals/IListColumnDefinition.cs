using System.Drawing;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// A column a list can show: id, heading, group, default width and alignment.
    /// </summary>
    public interface IListColumnDefinition
    {
        string Id { get; }
        string Text(string columnId);
        string GroupName { get; }
        int Width { get; }
        StringAlignment Align { get; }
    }
}
