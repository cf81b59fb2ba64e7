using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// A message a page shows about its state, such as an input error.
    /// </summary>
    public interface IPageStatus
    {
        string Message { get; }
        MessageBoxIcon Icon { get; }
    }

    /// <summary>
    /// Plain <see cref="IPageStatus"/>.
    /// </summary>
    public class PageStatus : IPageStatus
    {
        private readonly string message;
        private readonly MessageBoxIcon icon;
        private readonly Control control;

        public PageStatus(string message, MessageBoxIcon icon, Control control)
        {
            this.message = message;
            this.icon = icon;
            this.control = control;
        }

        public string Message { get { return message; } }
        public MessageBoxIcon Icon { get { return icon; } }
        /// <summary>The control the message is about, or null.</summary>
        public Control Control { get { return control; } }
    }
}
