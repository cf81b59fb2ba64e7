/*
 * Athlete page that passes the host's view and dialog-page calls on to a MainWindow control, which
 * it creates lazily. CreatePageControl creates the control once; until then, selection, adding an
 * item, theme and culture calls do nothing or return null. The view is also the selection provider
 * for its add-info and clear-info actions. It refreshes both actions when the page is shown and
 * when the control's selection changes, and only then raises SelectedItemsChanged to listeners.
 * ColumnIds holds named string keys for column identifiers.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Actions;
using System.ComponentModel;

namespace DravoVanSoftware.SportTracks.UI.Views.Athlete
{
  class MainView : IView, IDialogPage, INotifyPropertyChanged, ISelectionProvider
  {
    #region Members
    MainWindow viewControl;

    IAction addInfoAction;
    IAction clearInfoAction;

    Plugin.Athlete.AthletePlugin plugin = Plugin.Athlete.AthletePlugin.Instance;
    #endregion

    public MainView()
    {
      // Both actions get this view as their selection provider, so they read SelectedItems from
      // here.
      addInfoAction = new AddAthleteInfoAction(Plugin.Athlete.AthletePlugin.Instance.Application, this);
      clearInfoAction = new ClearAthleteInfoAction(Plugin.Athlete.AthletePlugin.Instance.Application, this);
    }

    #region IView Members
    static public Guid ViewId
    {
      get
      {
        // A fixed GUID, so the view has the same identity on every call; Id returns this value
        // too.
        return new Guid("709e607b-cb51-431c-ba3f-197ab4df3de0");
      }
    }

    public System.Collections.IList SelectedItems
    {
      get
      {
        // Returns null before CreatePageControl has run, so callers must handle a null list.
        if (viewControl == null)
          return null;
        return viewControl.SelectedItems;
      }
      set
      {
        // A value set before the control exists is dropped.
        if (viewControl != null)
          viewControl.SelectedItems = value;
      }
    }
    public event EventHandler SelectedItemsChanged;

    public void AddItem(DateTime date)
    {
      // Does nothing until the control exists.
      if (viewControl == null)
        return;
      viewControl.AddItem(date);
    }

    public Guid Id
    {
      get
      {
        return ViewId;
      }
    }

    public string PageName
    {
      get
      {
        return Title;
      }
    }

    public IPageStatus Status
    {
      get
      {
        return null;
      }
    }

    public string Title
    {
      get
      {
        return Resources.UI_Views_Athlete_MainView_Title;
      }
    }

    public string SubTitle
    {
      get
      {
        return null;
      }
    }

    public string TasksHeading
    {
      get
      {
        return Title;
      }
    }

    public System.Collections.Generic.IList<IAction> Actions
    {
      get
      {
        // Builds a new array on each call, but it holds the same two action instances, so
        // RefreshActions always reaches those instances.
        return new IAction[] { addInfoAction, clearInfoAction };
      }
    }

    public bool SubTitleHyperlink
    {
      get
      {
        return false;
      }
    }

    public void SubTitleClicked(System.Drawing.Rectangle subTitleRect)
    {
    }

    public Control CreatePageControl()
    {
      // The control is created at most once, so later calls return the same control and the
      // SelectedChanged handler is attached only once.
      if (viewControl == null)
      {
        viewControl = new MainWindow();
        viewControl.SelectedChanged += new EventHandler(viewControl_SelectedChanged);
      }
      return viewControl;
    }

    public void ShowPage(string bookmark)
    {
      // Actions are refreshed even when the control has not been created yet.
      RefreshActions();
      if (viewControl != null)
        viewControl.ShowPage(bookmark);
    }

    public bool HidePage()
    {
      // Always allows the page to be hidden.
      return true;
    }

    public void ThemeChanged(ITheme visualTheme)
    {
      if (viewControl != null)
        viewControl.ThemeChanged(visualTheme);
    }

    public void UICultureChanged(CultureInfo culture)
    {
      if (viewControl != null)
        viewControl.UICultureChanged(culture);
    }
    #endregion

    private void viewControl_SelectedChanged(object sender, EventArgs e)
    {
      // Actions are refreshed before listeners are told, so listeners see the updated enabled
      // states.
      RefreshActions();
      // Forwards the control's event args unchanged, with this view as sender.
      if (SelectedItemsChanged != null)
        SelectedItemsChanged(this, e);
    }

    public class ColumnIds
    {
      /// <summary>
      /// These are public static fields rather than constants, so their values can be reassigned at
      /// run time.
      /// </summary>
      public static string Date = "Date";
      public static string Weight = "Weight";
      public static string BodyFatPct = "BodyFatPct";
      public static string BMI = "BMI";
      public static string Skinfold = "Skinfold";
      public static string RestingHeartRate = "RestingHeartRate";
      public static string MaximumHeartRate = "MaximumHeartRate";
      public static string BloodPressure = "BloodPressure";
      public static string CaloriesConsumed = "CaloriesConsumed";
      public static string Mood = "Mood";
      public static string SleepHours = "SleepHours";
      public static string SleepQuality = "SleepQuality";
      public static string Sick = "Sick";
      public static string Injured = "Injured";
      public static string MissedWorkout = "MissedWorkout";
      public static string Diary = "Diary";
      public static string Photo = "Photo";
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged only if a handler is subscribed.
    /// </summary>
    private void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion

    #region Private Members

    private void RefreshActions()
    {
      foreach (IAction a in Actions)
        a.Refresh();
    }
    #endregion
  }
}
