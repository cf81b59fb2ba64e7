/*
 * An action that turns the selected activities or routes into a KML document and passes it to
 * GoogleEarth.OpenApplication. Visible follows whether the selection holds any route items, and
 * Enabled whether one of them has GPS points; both are re-announced on each selection change. Run
 * pairs CreateDocument, which picks activities over routes, with Options, which reads the route
 * colour and width from the system preferences at that moment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Xml.Google;

namespace DravoVanSoftware.SportTracks.Actions.Activity
{
    /// <summary>
    /// Sends the selected activities, or else the selected routes, to the globe viewer as one KML
    /// document drawn in the route colour and width of the user's route settings.
    /// </summary>
    internal class ExportToGoogleEarth : IAction, INotifyPropertyChanged
    {
        private ISelectionProvider selectionProvider;

        public ExportToGoogleEarth(ISelectionProvider selectionProvider)
        {
            this.selectionProvider = selectionProvider;
            selectionProvider.SelectedItemsChanged += delegate(object sender, EventArgs e)
            {
                OnPropertyChanged("Visible");
                OnPropertyChanged("Enabled");
            };
        }

        #region IAction Members
        public virtual IList<string> MenuPath
        {
            get { return null; }
        }

        /// <summary>
        /// Enabled when at least one selected item has GPS points.
        /// </summary>
        public virtual bool Enabled
        {
            get
            {
                // Stops at the first item with a non-null, non-empty route; a selection whose
                // items all lack points stays visible but disabled.
                foreach (IGPSRouteItem item in RouteItems)
                    if (item.GPSRoute != null && item.GPSRoute.Count > 0)
                        return true;
                return false;
            }
        }

        public virtual bool Visible
        {
            get { return RouteItems.Count > 0; }
        }

        public bool HasMenuArrow
        {
            get { return false; }
        }

        public Image Image
        {
            get { return Properties.Resources.Image_16_GoogleEarth; }
        }

        public string Title
        {
            get { return Properties.Resources.Actions_Activity_ExportToGoogleEarth_Title; }
        }

        public void Refresh()
        {
        }

        public void Run(Rectangle rectButton)
        {
            if (Application.Instance.Logbook == null)
            {
                return;
            }
            // Options is read at each run, so changes to the route settings apply to the next
            // export.
            GoogleEarth.OpenApplication(CreateDocument(RouteItems, Options));
        }
        #endregion

        /// <summary>
        /// Activities with GPS points are exported when there are any; otherwise the routes.
        /// </summary>
        internal static XmlDocument CreateDocument(IList<IGPSRouteItem> items, KmlConvert.OptionsInfo options)
        {
            List<IActivity> activities = new List<IActivity>();
            List<IRoute> routes = new List<IRoute>();
            // Items without points are skipped, and an item that is neither an activity nor a
            // route is dropped.
            foreach (IGPSRouteItem item in items)
            {
                if (item.GPSRoute == null || item.GPSRoute.Count == 0)
                    continue;
                if (item is IActivity)
                    activities.Add((IActivity)item);
                else if (item is IRoute)
                    routes.Add((IRoute)item);
            }
            // Activities win: with two activities and one route selected, the document holds the
            // two activities and the route is left out. When nothing has points, the routes
            // overload gets an empty list.
            if (activities.Count > 0)
                return KmlConvert.CreateDocument(options, activities);
            return KmlConvert.CreateDocument(options, routes);
        }

        private static KmlConvert.OptionsInfo Options
        {
            get
            {
                KmlConvert.OptionsInfo options = new KmlConvert.OptionsInfo();
                // The cast expects the application's preferences to be the concrete
                // Data.Settings.SystemPreferences, which is where RouteSettings is read.
                DravoVanSoftware.Common.Visuals.Fitness.IRouteSettings routeSettings = ((Data.Settings.SystemPreferences)Application.Instance.SystemPreferences).RouteSettings;
                options.RouteColor = routeSettings.RouteColor;
                options.RouteWidth = routeSettings.RouteWidth;
                return options;
            }
        }

        private IList<IGPSRouteItem> RouteItems
        {
            // Rebuilt from the selection on every read, so Enabled, Visible and Run each see the
            // current selection.
            get { return CollectionUtils.GetAllContainedItems<IGPSRouteItem>(selectionProvider.SelectedItems); }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
