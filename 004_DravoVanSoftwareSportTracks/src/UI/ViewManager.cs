/*
 * Keeps a single, lazily created registry of the views the application can show, and answers
 * lookups by Guid. The private constructor builds the list once. It first adds the built-in views,
 * each created with its plugin's application and preferences, then adds every view from the plugin
 * view provider manager. It also records the standard activity-bar ids, the ids that came from
 * plugins, and the default view id. Lookups scan the list in insertion order, so the first view
 * registered under an id is the one returned.
 */
using System;
using System.Collections.Generic;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.UI
{
  /// <summary>
  /// Manages all of the views including standard ones.
  /// </summary>
  internal class ViewManager
  {
    private static ViewManager instance;
    /// <summary>
    /// Created on first access; later calls return the same instance, so the constructor's view
    /// list is built only once.
    /// </summary>
    public static ViewManager Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new ViewManager();
        }
        return instance;
      }
    }

    private IList<IView> views = new List<IView>();

    /// <summary>
    /// Linear search that returns the first view whose Id matches, or null. Because standard views
    /// are added before plugin views, a plugin reusing a standard Guid never shadows it.
    /// </summary>
    public IView GetViewById(Guid id)
    {
      foreach (IView view in views)
      {
        if (view.Id.Equals(id)) return view;
      }
      return null;
    }

    /// <summary>
    /// Results follow the order of ids. Ids with no matching view are skipped, so three ids with
    /// one unknown give two views, and an empty input gives an empty list.
    /// </summary>
    public IList<IView> TryGetViewsById(IList<Guid> ids)
    {
      IList<IView> returnViews = new List<IView>();
      IView view;
      foreach (Guid id in ids)
      {
        view = GetViewById(id);
        if (view != null) returnViews.Add(view);
      }
      return returnViews;
    }

    /// <summary>
    /// The properties below return these lists themselves rather than copies, so every caller sees,
    /// and can change, the same instances.
    /// </summary>
    private IList<Guid> standardViewIds = new List<Guid>();
    private IList<Guid> pluginViewIds = new List<Guid>();
    private Guid defaultViewId;

    public Guid DefaultViewId { get { return defaultViewId; } }
    public IList<Guid> StandardViewIds { get { return standardViewIds; } }
    public IList<Guid> PluginViewIds { get { return pluginViewIds; } }

    private ViewManager()
    {
      // Add the views in the order that they appear on the activity bar.
      views.Add(
        new DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.MainView(
          DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.Application,
          DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.Preferences));
      views.Add(
        new DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.MainView(
          DravoVanSoftware.SportTracks.Plugin.Equipment.EquipmentPlugin.Instance.Application,
          DravoVanSoftware.SportTracks.Plugin.Equipment.EquipmentPlugin.Instance.Preferences));
      views.Add(
        new DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView.MainView(
          DravoVanSoftware.SportTracks.Plugin.Athlete.AthletePlugin.Instance.Application,
          DravoVanSoftware.SportTracks.Plugin.Athlete.AthletePlugin.Instance.Preferences));
      views.Add(
        new DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.MainView(
          DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.Application,
          DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.Preferences));
      views.Add(new DravoVanSoftware.SportTracks.Plugin.Activities.Views.OrganizeReportsView());
      views.Add(
        new DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.MainView(DravoVanSoftware.SportTracks.Plugin.Routes.RoutesPlugin.Instance.Application, DravoVanSoftware.SportTracks.Plugin.Routes.RoutesPlugin.Instance.Preferences));
      views.Add(new Views.Categories.MainView());
      views.Add(new Plugin.Browser.Views.BrowserView.MainView(DravoVanSoftware.SportTracks.Plugin.Browser.BrowserPlugin.Instance.Application));
      views.Add(new Plugin.Browser.Views.OrganizeFavoritesView());
      views.Add(new Views.Settings.MainView());
      views.Add(new Views.LogbookProperties.MainView());

      defaultViewId = DravoVanSoftware.SportTracks.UI.StandardViewIds.DailyActivity;

      // Define the standard views in the order that they appear on the activity bar.
      standardViewIds.Add(DravoVanSoftware.SportTracks.UI.StandardViewIds.DailyActivity);
      standardViewIds.Add(DravoVanSoftware.SportTracks.UI.StandardViewIds.Equipment);
      standardViewIds.Add(DravoVanSoftware.SportTracks.UI.StandardViewIds.Athlete);
      standardViewIds.Add(DravoVanSoftware.SportTracks.UI.StandardViewIds.Reports);
      standardViewIds.Add(DravoVanSoftware.SportTracks.UI.StandardViewIds.Routes);
      standardViewIds.Add(DravoVanSoftware.SportTracks.UI.StandardViewIds.Categories);
      standardViewIds.Add(DravoVanSoftware.SportTracks.UI.StandardViewIds.Browser);

      // Add each view provider's view to the list of views. 
      // This needs to be done AFTER the required standard views are added to ensure
      // that if two different plugins use the same GUID, the standard one takes precedence.
      foreach (IView view in Plugin.ViewProviderManager.Instance.AllViews)
      {
        views.Add(view);
        // A plugin id is recorded even when it duplicates a standard id; GetViewById then still
        // resolves it to the earlier standard view.
        pluginViewIds.Add(view.Id);
      }
    }
  }
}
