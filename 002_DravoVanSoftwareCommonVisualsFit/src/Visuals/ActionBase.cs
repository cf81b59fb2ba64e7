using System.ComponentModel;
using System.Drawing;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
    /// <summary>
    /// Base of actions: a subclass gives Title, Image and Run; Enabled, Visible and Greyed
    /// changes are reported through PropertyChanged.
    /// </summary>
    public abstract class ActionBase : IAction
    {
        private bool enabled = true;

        public abstract string Title { get; }

        public abstract Image Image { get; }

        /// <summary>Setting a new value raises PropertyChanged("Enabled").</summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
        }

        /// <summary>False hides the action; true by default.</summary>
        public virtual bool Visible
        {
            get { return true; }
        }

        /// <summary>True shows the action greyed while it can still run (e.g. to explain a limit).</summary>
        public virtual bool Greyed
        {
            get { return false; }
        }

        public virtual bool HasMenuArrow
        {
            get { return false; }
        }

        public virtual void Refresh()
        {
        }

        public virtual void Run(Rectangle rectButton)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
