using System.Drawing;
using System.ComponentModel;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Plugin.Browser;

namespace DravoVanSoftware.SportTracks.Plugin.Browser.Actions
{
    /// <summary>
    /// Toolbar or menu action that opens the organize-favorites view. It is always enabled and
    /// visible, and has no drop-down arrow.
    /// </summary>
    class OrganizeFavoritesAction : IAction, INotifyPropertyChanged
    {
        #region Private Members
        private IApplication application;
        /// <summary>
        /// Holds the shared plugin instance captured when the action is created.
        /// </summary>
        BrowserPlugin plugin = BrowserPlugin.Instance;
        #endregion

        public OrganizeFavoritesAction(IApplication application)
        {
            this.application = application;
        }

        #region IAction Members

        public bool Enabled
        {
            get { return true; }
        }

        public bool Visible
        {
            get { return true; }
        }

        public bool HasMenuArrow
        {
            get { return false; }
        }

        public Image Image
        {
            get { return DravoVanSoftware.Common.Visuals.CommonResources.Images.Folder16; }
        }

        /// <summary>
        /// The button rectangle is ignored, and the view opens with a null bookmark.
        /// </summary>
        public void Run(Rectangle rectButton)
        {
            application.ShowView(Views.OrganizeFavoritesView.ViewId, null);
        }

        public string Title
        {
            get { return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Browser_OrganizeFavoritesAction_Text; ; }
        }

        #endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is raised only when at least one handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region IAction Members

        /// <summary>
        /// Nothing here depends on state, so refreshing the action leaves it unchanged.
        /// </summary>
        public void Refresh()
        {
        }

        #endregion
    }
}
