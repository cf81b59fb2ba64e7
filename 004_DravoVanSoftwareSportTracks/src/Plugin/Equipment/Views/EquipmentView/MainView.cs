/*
 * Hosts the equipment view: builds its command list and lazily creates the single main window that
 * displays equipment. The actions are built in the constructor before any window exists, so they
 * receive a selection-provider proxy. CreatePageControl later creates the window once and points
 * that proxy at it, so the actions and IEquipmentView.SelectionProvider then follow the window's
 * selection. The add action's ItemAdded event is forwarded to the window.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Plugin.Equipment.Preferences;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView
{
    class MainView : UI.Views.MainViewBase, DravoVanSoftware.Common.Visuals.Fitness.IEquipmentView
    {
        /// <summary>
        /// Parameter names used in bookmarks for this view, plus "add" as a value for the Mode
        /// parameter.
        /// </summary>
        public class BookmarkParamId
        {
            public const string EquipmentId = "id";
            public const string PageId = "pageid";
            public const string Mode = "mode";
            public const string Mode_Add = "add";
        }

        #region Infrastructure
        
        private IApplication application;
        /// <summary>
        /// Created eagerly so it can be handed to actions in the constructor; it has no target
        /// until CreatePageControl sets one.
        /// </summary>
        private UI.SelectionProviderProxy viewSelectionProvider = new UI.SelectionProviderProxy();
        private EquipmentPreferences preferences;
        private IList<IAction> actions;

        /// <summary>
        /// The view instance.  See comment in CreatePageControl() for more info.
        /// </summary>
        private MainWindow myMainWindow;

        public MainView(IApplication application, EquipmentPreferences preferences) :
            base(UI.StandardViewIds.Equipment)
        {
            this.application = application;
            this.preferences = preferences;
            Actions.AddEquipmentItemAction addAction = 
                new DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Actions.AddEquipmentItemAction(application, viewSelectionProvider);
            // The lambda reads myMainWindow only when the event fires, so it depends on
            // CreatePageControl having created the window by then.
            addAction.ItemAdded += (sender, e) => myMainWindow.ItemAdded();
            SportTracks.Actions.ActionMenuAction actionMenu = new SportTracks.Actions.EditMenuAction(application,
                ExtendActionsManager.Instance.GetEquipmentViewActions(ExtendViewActions.Location.EditMenu, this));
            actionMenu.AlwaysVisible = true;
            // The array order is the order exposed by Actions; the edit, export and analyze menus
            // are filled with the extension actions registered for each menu location of this
            // view.
            actions = new IAction[] {
                addAction,
                new Actions.RemoveEquipmentItemAction(application, viewSelectionProvider),
                actionMenu,
                new SportTracks.Actions.ExportMenuAction(application, ExtendActionsManager.Instance.GetEquipmentViewActions(ExtendViewActions.Location.ExportMenu, this)),
                new SportTracks.Actions.AnalyzeMenuAction(application, ExtendActionsManager.Instance.GetEquipmentViewActions(ExtendViewActions.Location.AnalyzeMenu, this)),
            };
        }

        #endregion

        #region Member implementations

        public override string Title
        {
            get { return Properties.Resources.UI_Views_Equipment_MainView_Title; }
        }

        public override IList<IAction> Actions
        {
            get { return actions; }
        }

        #endregion

        #region IEquipmentView Members

        public virtual System.Windows.Forms.Control CreatePageControl()
        {
            //
            //  NOTE: if the view supports only one page (i.e. Page mode is not needed in UI),
            //  make this method should create and return the main UI control.
            //  If you need to support multiple pages, keep a single instance of the control and 
            //  always return the same in CreatePageControl (narrow clients like hand-held programs may only 
            //  use one object at a time).
            //

            if (myMainWindow == null)
            {
                // Only the first call builds and wires the window; every later call returns the
                // same instance.
                myMainWindow = new MainWindow();
                myMainWindow.OwningView = this;
                myMainWindow.Application = application;
                myMainWindow.Preferences = preferences;
                // Retargeting the proxy here is what connects the add and remove actions to the
                // window's selection.
                viewSelectionProvider.SelectionProvider = myMainWindow;
                this.MainWindow = myMainWindow;
            }

            return myMainWindow;
        }

        DravoVanSoftware.Common.Visuals.ISelectionProvider DravoVanSoftware.Common.Visuals.Fitness.IEquipmentView.SelectionProvider
        {
            // Returns the proxy rather than the window, so the value is valid even before the
            // window exists.
            get { return viewSelectionProvider; }
        }

        #endregion
    }
}
