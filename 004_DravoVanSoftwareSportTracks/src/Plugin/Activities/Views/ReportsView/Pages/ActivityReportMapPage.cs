/*
 * Shows a report's activities as routes on a map and keeps the map's route selection in step with
 * the page's selection provider. RefreshControls rebuilds the route items from the report
 * activities and highlights the selected ones, while the selection-changed handler pushes user
 * picks back to the provider. A shared flag stops the map's own selection event from feeding back
 * while the page sets items itself. Culture and active-report changes refresh the label shown on
 * the map banner.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing.Design;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages
{
   internal partial class ActivityReportMapPage : ActivityReportPage
   {
      /// <summary>
      /// True only while RefreshControls assigns items and selection, so those programmatic changes
      /// are not sent back to SelectionProvider.
      /// </summary>
      private bool ignoreRouteSelectionChange;

      public ActivityReportMapPage()
         : base(new Guid("e9c1e323-7392-448f-bb2c-3aa09f2be513"))
      {
         InitializeComponent();

         // The view-state and lap-type buttons are hidden on this page.
         routeControl.HasViewStateButton = false;
         routeControl.HasLapTypeButton = false;
         routeControl.SelectedItemsChanged += new EventHandler(OnRouteControlSelectedItemsChanged);
         routeControl.ItemDoubleClick += new RouteControlEvents.ItemEventHandler(OnRouteControlItemDoubleClick);
      }

      #region Public properties

      public override string PageName
      {
         get { return CommonResources.Text.LabelMap; }
      }

      #endregion

      #region Public functions

      public override void ThemeChanged(ITheme visualTheme)
      {
         base.ThemeChanged(visualTheme);
         routeControl.ThemeChanged(visualTheme);
      }

      public override void UICultureChanged(System.Globalization.CultureInfo culture)
      {
         base.UICultureChanged(culture);
         routeControl.UICultureChanged(culture);
         // The fallback item name comes from localized resources, so it is set again after a
         // culture change.
         RefreshRouteItemName();
      }

      #endregion

      #region Protected functions

      protected override void OnActiveReportChanged(IActivityReport report)
      {
         base.OnActiveReportChanged(report);
         RefreshRouteItemName();
      }

      protected override void RefreshControls()
      {
      	IList<IActivity> activities = ReportActivities;

      	// Keyed by ReferenceId for fast lookup; Add throws if two selected activities share an id.
      	IDictionary<string, IActivity> allSelectedActivities = new Dictionary<string, IActivity>();
      	foreach (IActivity act in AllSelectedActivities)
      	{
      		allSelectedActivities.Add(act.ReferenceId, act);
      	}
         IList<IRouteControlItem> items = new List<IRouteControlItem>();
         IList<IRouteControlSelection> selection = new List<IRouteControlSelection>();
         bool hasData = false;
         foreach (IActivity activity in activities)
         {
            // Activities with no GPS points get no route item and cannot be selected on the map.
            if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
            {
               var routeControlItem = new RouteControlItem(false, activity);
               items.Add(routeControlItem);

               // Highlighting happens only when a strict subset is selected: with 3 report
               // activities and 1 selected, that route is highlighted; with all 3 selected, none
               // is.
               if (allSelectedActivities.Count < activities.Count && allSelectedActivities.ContainsKey(activity.ReferenceId))
               {
                  // this item is controlled by the ISelectionProvider as this is a selected activity
                  selection.Add(new RouteControlSelection(routeControlItem));
               }

               hasData = true;
            }
         }
         // The finally block clears the flag even if a setter throws, so later user selections
         // still reach the provider.
         try
         {
            ignoreRouteSelectionChange = true;
            // With no route data the map itself is not displayed.
            routeControl.DisplayMap = hasData;
            routeControl.Items = items;
            routeControl.SelectedItems = selection;
         }
         finally
         {
            ignoreRouteSelectionChange = false;
         }
      }

      #endregion

      #region Private functions

      private void RefreshRouteItemName()
      {
         // Without an active report the banner falls back to the main reports view title.
         routeControl.ItemName = (ActiveReport != null) ? ActiveReport.Name : Properties.Resources.UI_Views_Activities_Reports_MainView_Title;
      }

      private void OnRouteControlSelectedItemsChanged(object sender, EventArgs e)
      {
         if (ignoreRouteSelectionChange)
         {
            return;
         }

         IList<IRouteControlSelection> selectedItems = routeControl.SelectedItems;

         // Selections whose underlying item is not an IActivity are dropped before updating the
         // provider.
         IList activities = new ArrayList();
         foreach (IRouteControlSelection sel in selectedItems)
         {
            if (sel.Item.Item is IActivity)
            {
               activities.Add((IActivity)sel.Item.Item);
            }
         }

         SelectionProvider.SelectedItems = activities;
      }

      private void OnRouteControlItemDoubleClick(object sender, RouteControlEvents.ItemEventArgs e)
      {
         if (e.Item.Item is IActivity)
         {
            IActivity activity = (IActivity)e.Item.Item;
            // The daily activity view receives the activity as an "id=" argument built from its
            // ReferenceId.
            string argumentString = "id=" + activity.ReferenceId;
            Application.ShowView(UI.StandardViewIds.DailyActivity, argumentString);
         }
      }

      #endregion
   }
}
