using System;
using System.ComponentModel;
using System.Drawing;

namespace DravoVanSoftware.SportTracks.Actions
{
    /// <summary>
    /// This is a base implementation of IAction to be used in ActionListContainers.
    /// It provides default behavior for the properties and defaults to a text only action.
    /// </summary>
    internal abstract class ActionBase : DravoVanSoftware.Common.Visuals.IAction
    {
        /// <summary>
        /// The strings here are the names passed to PropertyChanged, so a listener compares against
        /// these values; renaming one changes what listeners receive.
        /// </summary>
        public class PropertyName
        {
            public static string Title = "Title";
            public static string Image = "Image";
            public static string HasMenuArrow = "HasMenuArrow";
            public static string Enabled = "Enabled";
        }
        
        /// <summary>
        /// Title must be overriden in the derived class.
        /// </summary>
        public abstract string Title { get; }

        /// <summary>
        /// Image must be overriden in the derived class.
        /// </summary>
        public abstract Image Image { get; }
        
        /// <summary>
        /// This is default to true, if the action is not to be enabled, override with <code>Enabled = false;</code> in the subclass.
        /// </summary>
        public bool Enabled
        {
            get { return bEnabled; }
            set
            {
                // Raising only on a real change keeps repeated Refresh calls from flooding
                // listeners with events for an unchanged state.
                if (bEnabled != value)
                {
                    bEnabled = value;
                    OnPropertyChanged(PropertyName.Enabled);
                }
            }
        }
        /// <summary>
        /// Starts true, so a subclass that never sets Enabled is usable; setting it in a
        /// constructor raises PropertyChanged before anyone can have subscribed.
        /// </summary>
        private bool bEnabled = true;

        /// <summary>
        /// Actions are shown unless a subclass hides them.
        /// </summary>
        public virtual bool Visible
        {
            get { return true; }
        }

        /// <summary>
        /// Set HasMenuArrow to true to support sub-menus for an action.
        /// </summary>
        public bool HasMenuArrow
        {
            get { return bHasMenuArrow; }
            set
            {
                if (bHasMenuArrow != value)
                {
                    bHasMenuArrow = value;
                    OnPropertyChanged(PropertyName.HasMenuArrow);
                }
            }
        }
        /// <summary>
        /// Starts false, so an action shows no menu arrow unless a subclass turns it on.
        /// </summary>
        private bool bHasMenuArrow = false;

        /// <summary>
        /// No default behavior.
        /// </summary>
        virtual public void Refresh()
        {
        }

        /// <summary>
        /// The default behavior is to do nothing.
        /// </summary>
        /// <param name="rect"></param>
        virtual public void Run(Rectangle rect)
        {
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler is read twice, so a listener removed on another thread between the check and
        /// the call could leave it null; handlers run synchronously on the caller's thread.
        /// </summary>
        protected void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
