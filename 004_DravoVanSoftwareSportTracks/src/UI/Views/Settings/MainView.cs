/*
 * Settings view that hosts a MainWindow as its page control. The window is created on the first
 * CreatePageControl call and reused after that. The subtitle shows the window's current page name,
 * and a handler raises a SubTitle property change each time the current page changes so that bound
 * headers refresh.
 */
using System;
using System.Windows.Forms;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Views.Settings
{
    class MainView : MainViewBase, IView
    {
        MainWindow myMainWindow = null;

        public MainView() : base(ViewId) { }

        /// <summary>
        /// Each call builds a new Guid, but the value never changes, so comparisons by value are
        /// unaffected.
        /// </summary>
        public static Guid ViewId
        {
            get { return new Guid("df106ae5-c497-11db-96fe-005056c00008"); }
        }

        public override string Title
        {
            get
            {
                return Properties.Resources.UI_Views_Settings_MainView_Title;
            }
        }

        public override string SubTitle
        {
            get
            {
                // Before CreatePageControl has run there is no window, so the subtitle is empty.
                if (myMainWindow != null)
                {
                    return myMainWindow.PageName;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Create the PageControl that will be added by system above the list of available pages
        /// </summary>
        /// <returns></returns>
        public virtual Control CreatePageControl()
        {
            
            // Creating the window only once means repeated calls return the same control and
            // attach the page-change handler only once.
            if (myMainWindow == null)
            {

                myMainWindow = new MainWindow();
                myMainWindow.CurrentPageChanged += delegate(object sender, EventArgs e)
                    {
                        OnPropertyChanged("SubTitle");
                    };
                // Hands the window to the base class property as well as keeping it in
                // myMainWindow.
                MainWindow = myMainWindow;

            }

            return myMainWindow;

        }
    }
}
