using System.ComponentModel;
using System.Drawing;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// A task shown as a button or menu entry; it raises PropertyChanged when its title, image or
    /// state changes.
    /// </summary>
    public interface IAction : INotifyPropertyChanged
    {
        string Title { get; }
        Image Image { get; }
        bool Enabled { get; }
        /// <summary>False when the action does not apply where it is offered and is left out.</summary>
        bool Visible { get; }
        /// <summary>True when running the action opens a menu of its own.</summary>
        bool HasMenuArrow { get; }
        /// <summary>Brings Enabled and the other state up to date.</summary>
        void Refresh();
        /// <summary>Runs the action; rect is the screen area of the button that started it.</summary>
        void Run(Rectangle rect);
    }
}
