using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Drawing;
using DravoVanSoftware.Common.Data;
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Visuals.Fitness.CustomData;

namespace DravoVanSoftware.SportTracks.UI.Views
{
  /// <summary>
  /// Base class for the plugin categories corresponding to tabs in SportTracks
  /// This is functionally similar to an IView but with PageStatus (for breadcrumbtrail),
  /// Actions (shown in the tasks window) and
  /// links from the tasks asking to show a specific page/view.
  /// </summary>
  internal abstract class MainViewBase
  {
    private System.Guid viewId;
    private IViewMainWindow mainWindow;
    private bool subTitleHyperlink;

    /// <summary>
    /// The title of the tab
    /// </summary>
    public abstract string Title
    {
      get;
    }

		// *************************************** Constructors ****************************************************
    #region Constructors

		/// <summary>
		/// Own constructor
		/// </summary>
		public MainViewBase(Guid viewId)
		{
			this.viewId = viewId;
		}
		#endregion

    
		// *************************************** Tasks ****************************************************

    #region Tasks

    public virtual Guid Id
    {
      get { return viewId; }
    }

    public virtual string PageName
    {
      get { return Title; }
    }

    /// <summary>
    /// IPageStatus holds which page of the view is currently shown, e.g. for the breadcrumb view.  See
    /// IView.Status for more information.
    /// </summary>
    public virtual IPageStatus Status
    {
      // Null means the view reports no page status; override to feed the breadcrumb trail.
      get { return null; }
    }

		/// <summary>
		/// The subtitle of this view.  Usually also part of the IPageStatus, depending on how many
    /// pages of a view you want to show.
		/// </summary>
		public virtual string SubTitle
		{
      get { return ""; }
		}

    /// <summary>
    /// IAction adds a task in the task list for this tab.  This shows up as a button
    /// in the lower right corner.
    /// </summary>
    public virtual IList<IAction> Actions
    {
      // Each call returns a new empty list, so adding to the result does not add a task; override
      // to supply tasks.
      get { return new List<IAction>(); }
    }

		/// <summary>
    /// Title text for the tasks window when this tab is selected.
		/// </summary>
		public virtual string TasksHeading
		{
      get { return Title; }
		}
    #endregion

		// *************************************** Functionality ****************************************************

		/// <summary>
		/// Whether the subtitle is shown as a hyperlink.  Fires the
		/// PropertyChanged event when the value changes.
		/// </summary>
		public virtual bool SubTitleHyperlink
		{
			get { return subTitleHyperlink; }
			set 
			{ 
				// Raises PropertyChanged only on a real change, so setting the same value again
				// notifies no one.
				if (value != subTitleHyperlink) 
				{
					subTitleHyperlink = value;
					OnPropertyChanged("SubTitleHyperlink"); 
				}
			}
		}

		/// <summary>
		/// Is called when the subtitle has been clicked.
		/// </summary>
    public virtual void SubTitleClicked(Rectangle subTitleRect)
    {
      // Do nothing
    }

    public virtual void ShowPage(string bookmark)
    {
      // MainWindow stays null until a subclass assigns it, so this and the other forwarders do
      // nothing before then.
      if (MainWindow != null)
        MainWindow.ShowPage(bookmark);
    }

    /// <summary>
    /// Called when some other justification to switch pages has
    /// been detected.  If overriden be sure to also call this one
    /// to ensure sub pages get their call too.
    /// </summary>
		public virtual bool HidePage()
		{
      // Until a window is attached this returns true; after that the window's answer is passed
      // back unchanged.
      if (MainWindow != null) 
        return MainWindow.HidePage();

      return true;
		}

    /// <summary>
    /// Called when theme has changed.  Be sure to also call on any sub pages.
    /// </summary>
    public virtual void ThemeChanged(ITheme visualTheme)
    {
      if(MainWindow != null)
        MainWindow.ThemeChanged(visualTheme);
    }

    /// <summary>
    /// Called when the user interface culture has been changed (UI only - not data or measurements)
    /// </summary>
    public virtual void UICultureChanged(CultureInfo culture)
    {
      if (MainWindow != null)
        MainWindow.UICultureChanged(culture);
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Only subclasses can attach the window that the public page, theme and culture calls forward
    /// to.
    /// </summary>
    protected IViewMainWindow MainWindow
    {
      get { return mainWindow; }
      set
      {
        mainWindow = value;
        // A new window can change every value this view forwards, so listeners are told with an
        // empty property name rather than a single one.
        OnPropertyChanged("");
      }
    }
    
    protected void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
  }
}
