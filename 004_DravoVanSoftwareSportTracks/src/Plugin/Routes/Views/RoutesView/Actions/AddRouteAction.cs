/*
 * Adds a route to the open logbook and selects it. Run stops when no logbook is loaded, then calls
 * CreateNewRoute, selects the new route and raises ItemAdded. When the logbook has any activities,
 * CreateNewRoute shows a dialog to name the route and optionally copy an activity's GPS track, and
 * cancelling adds nothing. Otherwise the route gets a default name. It then takes location or
 * category from the selected route or group.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Actions
{
    class AddRouteAction : ActionBase
    {
        private EventHandler eventHandler_itemAdded;
        private IApplication application;
        private ListPreferences listPreferences;
        private ISelectionProvider selectionProvider;

        public AddRouteAction(IApplication application, ListPreferences listPreferences, ISelectionProvider selectionProvider)
        {
            this.application = application;
            this.listPreferences = listPreferences;
            this.selectionProvider = selectionProvider;
        }

        public override string Title 
        {
            get 
            {
                return Resources.UI_Views_Routes_AddRouteAction_Text;
            }
        }
        
        public override Image Image 
        {
            get 
            {
        		return CommonResources.Images.DocumentAdd16;
            }
        }

        public override void Run(Rectangle rectButton)
        {
            if (application.Logbook == null)
            {
                return;
            }
            
            IRoute item = CreateNewRoute();
			
			// Null means either no logbook or a cancelled dialog, so the selection is left alone
			// and ItemAdded is not raised.
			if (item == null) {
				return;
			}
			
            // Select the new item
            selectionProvider.SelectedItems = new object[] { item };
            
            // The delegate is null while no handler is attached through ItemAdded.
            if (eventHandler_itemAdded != null)
            {
				eventHandler_itemAdded(this, new EventArgs());
            }
        }
        
        public event EventHandler ItemAdded {
        	add { eventHandler_itemAdded += value; }
        	remove { eventHandler_itemAdded -= value; }
        }

        protected object SelectedItem
        {
            get
            {
                return CollectionUtils.GetSingleItemOfType<Object>(selectionProvider.SelectedItems);
            }
        }

		protected virtual IRoute CreateNewRoute() {
            if (application.Logbook == null)
            {
                return null;
            }

            IRoute newRoute = null;
            ILogbookActivityList activityList = application.Logbook.Activities;

            // If we have any activities with GPS data, then give the user the option of
            // using one of them to define the route
			if (activityList.Count > 0)
			{
				AddNewRoute anr = new AddNewRoute();
				anr.ThemeChanged(application.VisualTheme);
				anr.RouteName = Resources.UI_Views_Routes_AddRouteAction_NewRoute_Text;
				anr.Activities = activityList;

				// Any result other than OK returns before anything is added to the logbook.
				DialogResult dr = anr.ShowDialog();
				
				if (dr != DialogResult.OK)
				    return null;
				    
				// The route is added before the track is copied, so it exists even when no
				// activity or no track was chosen in the dialog.
				newRoute = application.Logbook.Routes.Add();
				newRoute.Name = anr.RouteName;
				if (anr.Activity != null && anr.Activity.GPSRoute != null)
				{
				    newRoute.GPSRoute = new GPSRoute2();
				    
				    // Each point is stored at an absolute time, the track start plus its elapsed
				    // seconds. For example, a start of 10:00:00 with 90 elapsed seconds gives
				    // 10:01:30. Latitude, longitude and elevation are copied into a new GPSPoint.
				    foreach (var point in anr.Activity.GPSRoute)
				        newRoute.GPSRoute.Add(anr.Activity.GPSRoute.StartTime.AddSeconds(point.ElapsedSeconds),
				                              new GPSPoint(point.Value.LatitudeDegrees, point.Value.LongitudeDegrees, point.Value.ElevationMeters)
				                             );
				}
			}

            
            // If a Route or group already selected in the UI, then copy that route/group's properties 
            // (cannot rely solely on this since no activities exist with GPS routes - user won't get to choose)
            if (newRoute == null)
            {
                // This is reached only when the logbook has no activities, so the route gets the
                // default name and no track.
                newRoute = application.Logbook.Routes.Add();
                newRoute.Name = Resources.UI_Views_Routes_AddRouteAction_NewRoute_Text;
            }

            // The selection is read before Run replaces it with the new route, so it still refers
            // to what the user had chosen.
            object selectedItem = SelectedItem;
            if (selectedItem is IRoute)
            {
                IRoute route = (IRoute) selectedItem;
                newRoute.Location = route.Location;
                newRoute.Category = route.Category;
            }
            else if (selectedItem is GroupedRoutes)
            {
                GroupedRoutes groupedRoute = (GroupedRoutes) selectedItem;
                // The group's hierarchy string is applied according to the list's current grouping
                // preference, and other grouping kinds copy nothing.
                switch (GroupedRoutes.ParseGroupBy(listPreferences.GroupBy))
                {
                    case GroupedRoutes.GroupBy.CategoryHierarchy:
                    case GroupedRoutes.GroupBy.CategoryList:
                        newRoute.Category = groupedRoute.GroupHierarchy;
                        break;

                    case GroupedRoutes.GroupBy.LocationHierarchy:
                    case GroupedRoutes.GroupBy.LocationList:
                        // The group holding routes without a location is labelled with the none
                        // text in parentheses. It is skipped so that this label is never stored as
                        // a location.
                        string noLocation = "(" + CommonResources.Text.LabelNone + ")";
                        if (groupedRoute.GroupHierarchy != noLocation)
                        {
                            newRoute.Location = groupedRoute.GroupHierarchy;
                        }
                        break;
                }
            }
			
			return newRoute;
        }
   }
}
