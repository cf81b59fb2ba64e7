using System.Drawing;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// The set of colours every themed control paints with.
    /// </summary>
    public interface ITheme
    {
        string ReferenceId { get; }
        string Name { get; }
        Color Border { get; }
        Color Control { get; }
        Color ControlText { get; }
        Color Highlight { get; }
        Color HighlightText { get; }
        Color MainHeader { get; }
        Color MainHeaderText { get; }
        Color Selected { get; }
        Color SelectedText { get; }
        Color SubHeader { get; }
        Color SubHeaderText { get; }
        Color Window { get; }
    }
}
