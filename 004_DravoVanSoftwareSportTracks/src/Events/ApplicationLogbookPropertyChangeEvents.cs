/*
 * Relays activity-category and zone-category property change events from whichever logbook event
 * source is currently set to this object's own subscribers, so listeners can stay attached while
 * that source is swapped.
 */
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.Events
{
   internal class ApplicationLogbookPropertyChangeEvents
   {
      Application application;
      LogbookPropertyChangeEvents events;

      internal ApplicationLogbookPropertyChangeEvents(Application application)
      {
         this.application = application;
      }

      /// <summary>
      /// Detaching before reassigning stops the old source from still calling in, and stops a
      /// repeated set of the same source from subscribing twice; passing null leaves nothing
      /// attached.
      /// </summary>
      internal void SetLogbookEvents(LogbookPropertyChangeEvents events)
      {
         RemoveEventListeners();
         this.events = events;
         AddEventListeners();
      }

      private void RemoveEventListeners()
      {
         if (events == null)
         {
            return;
         }

         // Removal with fresh delegate instances works because delegates compare equal by target
         // and method.
         events.ActivityCategoryPropertyChanged -= new ActivityCategoryPropertyChangeEventHandler(OnActivityCategoryPropertyChanged);
         events.ZoneCategoryPropertyChanged -= new ZoneCategoryPropertyChangeEventHandler(OnZoneCategoryPropertyChanged);
      }

      private void AddEventListeners()
      {
         if (events == null)
         {
            return;
         }

         events.ActivityCategoryPropertyChanged += new ActivityCategoryPropertyChangeEventHandler(OnActivityCategoryPropertyChanged);
         events.ZoneCategoryPropertyChanged += new ZoneCategoryPropertyChangeEventHandler(OnZoneCategoryPropertyChanged);
      }

      #region Events for ActivityCategoryPropertyChange

      public event ActivityCategoryPropertyChangeEventHandler ActivityCategoryPropertyChanged;
      /// <summary>
      /// Forwards the original sender and arguments unchanged; with no subscribers the event is
      /// simply dropped.
      /// </summary>
      private void OnActivityCategoryPropertyChanged(object sender, ActivityCategoryPropertyChangeEventArgs e)
      {
         if (ActivityCategoryPropertyChanged != null)
         {
            ActivityCategoryPropertyChanged(sender, e);
         }
      }

      #endregion

      #region Events for ZoneCategoryPropertyChange

      public event ZoneCategoryPropertyChangeEventHandler ZoneCategoryPropertyChanged;
      private void OnZoneCategoryPropertyChanged(object sender, ZoneCategoryPropertyChangeEventArgs e)
      {
         if (ZoneCategoryPropertyChanged != null)
         {
            ZoneCategoryPropertyChanged(sender, e);
         }
      }

      #endregion
   }
}
