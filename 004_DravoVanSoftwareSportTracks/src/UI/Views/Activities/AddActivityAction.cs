/*
 * Action that adds an empty activity to the logbook on the calendar's selected day. The activity's
 * category comes from the current category filter, and its weather is filled in when a weather
 * provider is selected. The new activity is then selected and ItemAdded is raised. Run does
 * nothing when there is no logbook.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.Data.Settings;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Actions
{
   class AddActivityAction : SportTracks.Actions.ActionBase
   {
      private IApplication application;
      private ISelectionProvider selectionProvider;
      /// <summary>
      /// Set from the singleton at construction; Run reads ActivitiesPlugin.Instance directly
      /// instead.
      /// </summary>
      private ActivitiesPlugin plugin = ActivitiesPlugin.Instance;

      /// <summary>
      /// Occurs after the new activity is added to the logbook.
      /// </summary>
      public event EventHandler ItemAdded;

      public AddActivityAction(IApplication application, ISelectionProvider selectionProvider)
      {
         this.application = application;
         this.selectionProvider = selectionProvider;
      }

      public override string Title
      {
         get { return Properties.Resources.UI_Views_Activities_AddActivityAction_Text; }
      }

      public override System.Drawing.Image Image
      {
         get { return CommonResources.Images.DocumentAdd16; }
      }

      public override void Run(System.Drawing.Rectangle rectButton)
      {
         ILogbook logbook = ActivitiesPlugin.Instance.Application.Logbook;
         if (logbook != null)
         {
         	//Create new activity
         	Activity newActivity = new Activity();
         	
         	//Set date of selected date with time 12:00 AM
          newActivity.StartTime = ActivitiesPlugin.Instance.Application.Calendar.Selected.Date.ToUniversalTime();
          // Date gives midnight of the selected day, which is then converted to UTC; at UTC+2, for
          // example, the stored start is 22:00 of the previous day. HasStartTime is cleared.
          newActivity.HasStartTime = false;
          
          //Set category
          newActivity.Category = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter;
          
          //Set weather
          WeatherProviderManager weatherProvider = WeatherProviderManager.Instance.IsWeatherProviderSelected ? WeatherProviderManager.Instance : null;
          // Weather is fetched for the preferences' location and configuration at the activity's
          // start time; the cast requires SystemPreferences to be the concrete type.
          if (weatherProvider != null)
          {
            SystemPreferences preferences = (SystemPreferences)application.SystemPreferences;
          	Activity.CopyWeatherInfo(weatherProvider.GetWeatherInfo(preferences.WeatherLocation,
          	                                                         preferences.WeatherConfiguration,
          	                                                         newActivity.StartTime,
          	                                                         null), newActivity.Weather);
          }
         	
         	//Add to logbook
            logbook.Activities.Add(newActivity);
            // The new activity becomes the only selection before ItemAdded fires, so handlers see
            // it selected.
            selectionProvider.SelectedItems = new object[] { newActivity };
            if (ItemAdded != null) ItemAdded(this, EventArgs.Empty);
         }
      }

      private object SelectedItem
      {
         get
         {
            IList selItemList = selectionProvider.SelectedItems;
            // Returns the single selected item, or null when nothing or more than one item is
            // selected.
            if (selItemList == null || selItemList.Count != 1) return null;
            return selItemList[0];
         }
      }
   }
}
