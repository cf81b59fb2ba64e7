using System;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Views.Settings.Page;
using DravoVanSoftware.SportTracks.Data.Settings;

namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page.Display
{
    /// <summary>
    /// Display sub-page for how routes are drawn on maps.
    /// </summary>
    internal class RoutesPage : PropertySettingsPageBase, ISettingsPage
    {
        public RoutesPage()
        {
            AddRows(((SystemPreferences)Application.Instance.SystemPreferences).RouteSettings,
                "RouteWidth", "ShowRouteArrows", "MarkerSize", "ShowGPSPoints", "ShowStoppedMarkers", "ShowLatLonLines", "LatLonLineWidth");
        }

        /// <summary>The page's id, for bookmarks that open the settings view on it.</summary>
        public static readonly Guid PageId = new Guid("9a4b6c13-2e7d-4f80-b5c1-3d9e0f2a7b48");

        public Guid Id
        {
            get { return PageId; }
        }

        public override string PageName
        {
            get { return "Routes"; }
        }
    }
}
