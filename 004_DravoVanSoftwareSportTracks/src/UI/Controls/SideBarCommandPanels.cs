using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.Actions.OtherTasks;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    /// <summary>
    /// The side bar's command area: the views to go to, the current view's tasks under its
    /// TasksHeading, and the other tasks (select view, logbook, import, settings).
    /// </summary>
    internal class SideBarCommandPanels : UserControl
    {
        private IApplication application;
        private ActionPanel viewsPanel = new ActionPanel();
        private ActionPanel viewTasksPanel = new ActionPanel();
        private ActionPanel otherTasksPanel = new ActionPanel();
        private IList<IView> standardViews = new List<IView>();
        private IList<IView> pluginViews = new List<IView>();
        private IView currentView;

        public SideBarCommandPanels()
        {
            // The stacked panels can be taller than the side bar, so it scrolls.
            AutoScroll = true;
            // Added in reverse: the last control docked to the top sits highest.
            foreach (ActionPanel panel in new ActionPanel[] { otherTasksPanel, viewTasksPanel, viewsPanel })
            {
                panel.Dock = DockStyle.Top;
                panel.AutoSize = true;
                panel.ShowCollapseButton = true;
                Controls.Add(panel);
            }
            otherTasksPanel.Actions = new IAction[] {
                new SelectView(),
                new LogbookMenuAction(),
                new ImportAction(),
                new OpenSettingsViewAction() };
            // Headings are set from the start, in the current UI culture.
            UICultureChanged(CultureInfo.CurrentUICulture);
        }

        public IApplication Application
        {
            set { application = value; }
        }

        /// <summary>
        /// Lists the standard views and then the plug-in views, each as an action that shows it.
        /// </summary>
        public void SetViews(IList<IView> standardViews, IList<IView> pluginViews)
        {
            this.standardViews = standardViews;
            this.pluginViews = pluginViews;
            List<IAction> actions = new List<IAction>();
            // Standard views are listed before plug-in views.
            foreach (IView view in standardViews)
                actions.Add(new GoToViewAction(this, view));
            foreach (IView view in pluginViews)
                actions.Add(new GoToViewAction(this, view));
            viewsPanel.Actions = actions;
        }

        /// <summary>
        /// Shows the tasks of the view now shown; a view without tasks hides the tasks panel.
        /// </summary>
        public void SetCurrentView(IView view)
        {
            // The heading follows the view's title (a report's name, ...) while it is shown.
            if (currentView is INotifyPropertyChanged)
                ((INotifyPropertyChanged)currentView).PropertyChanged -= OnCurrentViewPropertyChanged;
            // The old view is unsubscribed first, so only the view shown updates the heading.
            // Passing the same view again leaves a single subscription.
            if (view is INotifyPropertyChanged)
                ((INotifyPropertyChanged)view).PropertyChanged += OnCurrentViewPropertyChanged;
            currentView = view;
            // A null view or null Actions gives the panel an empty list and hides it.
            IList<IAction> actions = view != null ? view.Actions : null;
            viewTasksPanel.Actions = actions != null ? actions : new List<IAction>();
            viewTasksPanel.Heading = view != null ? view.TasksHeading : "";
            viewTasksPanel.Visible = actions != null && actions.Count > 0;
            // Task actions are refreshed only when the panel is shown.
            foreach (IAction action in viewTasksPanel.Visible ? actions : new List<IAction>())
                action.Refresh();
        }

        private void OnCurrentViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a "Title" change updates the heading; a change reported with a null name does
            // not.
            if (e.PropertyName == "Title" && currentView != null)
                viewTasksPanel.Heading = currentView.TasksHeading;
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            foreach (ActionPanel panel in new ActionPanel[] { viewsPanel, viewTasksPanel, otherTasksPanel })
                panel.ThemeChanged(visualTheme);
        }

        public void UICultureChanged(CultureInfo culture)
        {
            viewsPanel.Heading = Properties.Resources.Actions_OtherTasks_SelectView_Title;
            otherTasksPanel.Heading = Properties.Resources.UI_Controls_SideBar_OtherTasks_Title;
            // With no current view, the tasks heading keeps its previous text.
            if (currentView != null)
                viewTasksPanel.Heading = currentView.TasksHeading;
            foreach (ActionPanel panel in new ActionPanel[] { viewsPanel, viewTasksPanel, otherTasksPanel })
                panel.UICultureChanged(culture);
        }

        /// <summary>Shows one view; the view shown is greyed.</summary>
        private class GoToViewAction : DravoVanSoftware.SportTracks.Actions.ActionBase
        {
            private SideBarCommandPanels owner;
            private IView view;

            public GoToViewAction(SideBarCommandPanels owner, IView view)
            {
                this.owner = owner;
                this.view = view;
            }

            public override string Title { get { return view.PageName; } }
            public override Image Image { get { return null; } }

            public override void Refresh()
            {
                // Compared by reference: the entry for the view now current is disabled.
                Enabled = owner.currentView != view;
            }

            public override void Run(Rectangle rect)
            {
                // Until Application is set, choosing a view does nothing.
                if (owner.application != null)
                    owner.application.ShowView(view.Id, null);
            }
        }

        /// <summary>The logbook menu: new, open and properties.</summary>
        private class LogbookMenuAction : ActionMenuAction
        {
            public LogbookMenuAction()
            {
                Actions = new IAction[] { new NewLogbookAction(), new OpenLogbookAction(), new LogbookPropertiesAction() };
            }

            public override string Title { get { return Properties.Resources.Actions_OtherTasks_Logbook_Title; } }
            public override Image Image { get { return CommonResources.Images.Folder16; } }
        }

        /// <summary>Opens the import wizard.</summary>
        private class ImportAction : DravoVanSoftware.SportTracks.Actions.ActionBase
        {
            public override string Title { get { return Properties.Resources.Actions_OtherTasks_Import_Title; } }
            public override Image Image { get { return CommonResources.Images.Import16; } }

            public override void Run(Rectangle rect)
            {
                DravoVanSoftware.SportTracks.UI.Forms.Import.ImportDataWizard wizard = new DravoVanSoftware.SportTracks.UI.Forms.Import.ImportDataWizard();
                // The wizard gets the application's theme before it is shown modally.
                wizard.ThemeChanged(DravoVanSoftware.SportTracks.Application.Instance.VisualTheme);
                wizard.ShowDialog();
            }
        }
    }
}
