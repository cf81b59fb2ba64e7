/*
 * Resolves the page's current selection, either a single date or a group of athlete info entries,
 * into athlete history entries from the logbook, and redraws the page whenever the logbook's
 * athlete raises PropertyChanged. A logbook change first detaches the handler from the previously
 * observed athlete and then attaches it to the new one. Disposal detaches it again. Notifications
 * that arrive off the UI thread are re-posted to it before the controls refresh.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Forms;
using DravoVanSoftware.Common.Visuals.Util;

using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;

namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView
{
  internal class AthleteHistoryDetailPage : DetailPageBase
  {
    /// <summary>
    /// Remembers the exact object that was subscribed to, so the handler can be detached from it
    /// even after Logbook has moved on to another athlete.
    /// </summary>
    private INotifyPropertyChanged observedAthlete;

    private AthleteHistoryDetailPage() : this(Guid.Empty)
    {
    }

    public AthleteHistoryDetailPage(Guid id) : base(id)
    {
      // Detaching on dispose stops the athlete from keeping this page alive and from calling into
      // a control that no longer exists.
      this.Disposed += delegate(object sender, EventArgs e)
      {
        RemoveAthleteListeners();
      };
    }

    public DateTime SelectedDate
    {
      get { return CollectionUtils.GetSingleItemOfType<DateTime>(SelectionProvider.SelectedItems); }
    }

    public IAthleteInfoEntry SelectedEntry
    {
      get
      {
        if (Logbook == null) return null;
        DateTime selectedDate = SelectedDate;
        // DateTime.MinValue is what comes back when no single date is selected, so it means there
        // is no entry to show.
        if (selectedDate == DateTime.MinValue) return null;
        return Logbook.Athlete.InfoEntries.EntryForDate(selectedDate);
      }
    }

    public IAthleteInfoEntry SelectedGroupLastEntry
    {
      get
      {
        if (Logbook == null) return null;
        GroupedAthleteInfoEntries selectedGroup = SelectedGroup;
        if (selectedGroup == null) return null;
        // Takes the latest entry on or before the group's EndDate, which gives the athlete's state
        // at the close of that group.
        return Logbook.Athlete.InfoEntries.LastEntryAsOfDate(selectedGroup.EndDate);
      }
    }

    public GroupedAthleteInfoEntries SelectedGroup
    {
      get
      {
        return CollectionUtils.GetSingleItemOfType<GroupedAthleteInfoEntries>(SelectionProvider.SelectedItems);
      }
    }

    internal IAthlete Athlete
    {
      get
      {
        if (Application == null || Application.Logbook == null) return null;
        return Application.Logbook.Athlete;
      }
    }

    protected override void OnLogbookChanged()
    {
      AddAthleteListeners();
      base.OnLogbookChanged();
    }

    protected virtual void AddAthleteListeners()
    {
      // Removing first means repeated logbook changes never leave two subscriptions on the same
      // athlete.
      RemoveAthleteListeners();
      if (Logbook != null)
      {
        Logbook.Athlete.PropertyChanged += new PropertyChangedEventHandler(OnAthleteDataChanged);
        observedAthlete = Logbook.Athlete;
      }
    }

    protected virtual void RemoveAthleteListeners()
    {
      if (observedAthlete != null)
      {
        // A freshly created delegate still unsubscribes, because delegates compare equal by target
        // and method.
        observedAthlete.PropertyChanged -= new PropertyChangedEventHandler(OnAthleteDataChanged);
        observedAthlete = null;
      }
    }

    protected virtual void OnAthleteDataChanged(object sender, PropertyChangedEventArgs e)
    {
      // Without a window handle BeginInvoke cannot be used, so changes that arrive before the
      // handle exists are dropped.
      if (!IsHandleCreated) return;

      if (InvokeRequired)
      {
        // Re-enters this method asynchronously on the UI thread, where InvokeRequired is false and
        // the refresh runs.
        BeginInvoke(new MethodInvoker(delegate { OnAthleteDataChanged(sender, e); }));
        return;
      }

      RefreshControls();
    }
  }
}
