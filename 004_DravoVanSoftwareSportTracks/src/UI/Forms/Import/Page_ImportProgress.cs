/*
 * Wizard page that shows import status text and a progress bar, updated from a background import
 * thread. The setters move each call onto the UI thread before touching the controls. Its wizard
 * members allow every navigation and return the page itself as its control, so the page keeps no
 * state beyond its two controls.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI.Forms.Import
{
  internal partial class Page_ImportProgress : UserControl, IWizardPage
  {
    #region public Custom_Page_ImportProgress

    public Page_ImportProgress(ImportDataWizard wizard)
    {
      InitializeComponent();
    }

    #endregion


    #region Methods

    /// <summary>
    /// Can be called from any thread. Off the UI thread it calls itself again through Invoke, so
    /// the label is only set on the thread that owns it. Any exception is swallowed, such as one
    /// raised while the thread is being torn down.
    /// </summary>
    internal void SetStatusText(string text)
    {
      try
      {
        if (labelStatus.InvokeRequired)
          Invoke(new SetStatusTextCallback(SetStatusText), new object[] { text });
        else
          labelStatus.Text = text;
      }
      catch
      {
        //ignore - probably thread abort
      }
    }

    internal void SetPercentComplete(float percent)
    {
      try
      {
        // Clamps to the 0..1 range before the recursive Invoke, so 1.3 becomes 1 and -0.2 becomes
        // 0. While the page is hidden the value is dropped, not queued.
        percent = Math.Max(0f, Math.Min(1f, percent));
        if (Visible)
        {
          if (progressBar.InvokeRequired)
            Invoke(new SetPercentCompleteCallback(SetPercentComplete), new object[] { percent });
          else
            progressBar.Percent = percent;
        }
      }
      catch
      {
        //ignore - probably thread abort
      }
    }

    /// <summary>
    /// Delegate types that Invoke uses to call the setters back on the UI thread.
    /// </summary>
    private delegate void SetStatusTextCallback(string text);
    private delegate void SetPercentCompleteCallback(float percent);

    #endregion

    #region IWizardPage Members

    public bool CanFinish
    {
      get { return true; }
    }

    public bool CanNext
    {
      get { return true; }
    }

    public bool CanPrev
    {
      get { return true; }
    }

    public Control CreatePageControl()
    {
      return this;
    }

    public bool HidePage()
    {
      return true;
    }

    public string PageName
    {
      get { return Title; }
    }

    public void ShowPage(string bookmark)
    {
    }

    public IPageStatus Status
    {
      get { return null; }
    }

    public void ThemeChanged(ITheme visualTheme)
    {
      labelStatus.ForeColor = visualTheme.ControlText;
      progressBar.ThemeChanged(visualTheme);
    }

    public string Title
    {
      get { return Properties.Resources.UI_Forms_Import_Page_ImportProgress_Title ; }
    }

    public void UICultureChanged(CultureInfo culture)
    {
    }

    #endregion

    #region INotifyPropertyChanged Members

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region support methods

    #region protected override void Dispose(bool disposing)
    /// <summary>
    /// Virtual method to dispose of object
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion


    private void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    #endregion

  }
}
