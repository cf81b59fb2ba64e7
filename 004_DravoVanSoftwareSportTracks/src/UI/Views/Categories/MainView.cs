using System.ComponentModel;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;


namespace DravoVanSoftware.SportTracks.UI.Views.Categories
{
  /// <summary>
  /// The Manage Categories View - the user can manage the categories of sports here
  /// </summary>
	internal class MainView : MainViewBase, IView, IDialogPage, INotifyPropertyChanged
	{
    private MainWindow myMainWindow;

    public MainView()
      : base(StandardViewIds.Categories) // So that the categories view has the same guid
    {
    }

    // *************************************** Tasks ****************************************************
    #region IView Members
    /// <summary>
    /// The title of the tab
    /// </summary>
    public override string Title
    {
      get
      {
        return Properties.Resources.UI_Views_Categories_MainView_Title;
      }
    }

    public override string SubTitle
    {
      get
      {
        if (myMainWindow != null)
          return myMainWindow.PageName;

        // The subtitle stays empty until the page control exists.
        return "";
      }
    }


		// *************************************** Functionality ****************************************************

    public Control CreatePageControl()
    {
      // The page control is built once and then reused, so this handler is attached only once
      // however often this is called.
      if (myMainWindow == null)
      {
        myMainWindow = new MainWindow();
        myMainWindow.OwningView = this;
        // Page changes are raised as a SubTitle change because SubTitle reads the window's current
        // PageName.
        myMainWindow.CurrentPageChanged += (sender, e) => OnPropertyChanged("SubTitle");
        // Assigning the base MainWindow turns on forwarding of page, theme and culture calls and
        // notifies listeners.
        MainWindow = myMainWindow;
      }

      return myMainWindow;
    }
    #endregion

	}
}
