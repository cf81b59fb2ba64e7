/*
 * Hosts a web browser inside the view, with a URL box, a Go button, back, forward, stop, refresh
 * and home buttons, a favorites popup and a busy animation. Typed addresses pass through FixUrl
 * before WebBrowser.Navigate. Browser events flow back into the controls: Navigated rewrites the
 * URL box, DocumentTitleChanged raises SubTitleChanged, and history changes enable or disable back
 * and forward. The nested selection provider reports the current page as a UrlShortcut list and
 * navigates when one is assigned. Under Mono, where the browser has no engine, the URL box stands
 * in for the current page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Xml.Serialization;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Views;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Browser.Preferences;
using DravoVanSoftware.SportTracks.Plugin.Browser.Views.BrowserView;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Browser.Views.BrowserView
{
  /// <summary>
  /// Needs to be both a Control and IViewMainWindow SubTitle
  /// </summary>
  class MainWindow : UserControl, IViewMainWindow
  {
    /// <summary>
    /// Raised on every document title change, passing the browser's own event args; listeners read
    /// SubTitle for the new text.
    /// </summary>
    public event EventHandler SubTitleChanged;

    /// <summary>
    /// Source of Favorites, used both for the start page in the constructor and for the popup's
    /// list.
    /// </summary>
    private BrowserPlugin plugin = BrowserPlugin.Instance;

    /// <summary>
    /// True from the moment the URL box gains focus until the next mouse up or key press. While it
    /// is set, a mouse down re-selects all text, so the click that gives focus does not collapse
    /// the selection.
    /// </summary>
    private bool urlSelectAll = false;
    /// <summary>
    /// Last theme passed to ThemeChanged, kept so popups opened later match it; null until the
    /// first call.
    /// </summary>
    private ITheme theme = null;

    private IContainer components;

    protected DravoVanSoftware.Common.Visuals.Button favoritesButton;
    protected DravoVanSoftware.Common.Visuals.TextBox urlTextBox;
    protected Animation busyAnimation;
    protected DravoVanSoftware.Common.Visuals.Button homeButton;
    protected DravoVanSoftware.Common.Visuals.Button refreshButton;
    protected DravoVanSoftware.Common.Visuals.Button stopButton;
    protected DravoVanSoftware.Common.Visuals.Button forwardButton;
    protected DravoVanSoftware.Common.Visuals.Button backButton;
    protected DravoVanSoftware.Common.Visuals.Button goButton;
    protected DravoVanSoftware.Common.Visuals.Panel browserPanel;
    protected System.Windows.Forms.WebBrowser webBrowser;
    protected System.Windows.Forms.Panel buttonPanel;
    private TableLayoutPanel tableLayoutPanel;

    public MainWindow()
    {
      // Must run first: every control is created here, and each line below dereferences them.
      InitializeComponent();

      // Set button icons.
      favoritesButton.CenterImage = CommonResources.Images.Favorite16;
      refreshButton.CenterImage = CommonResources.Images.Refresh16;
      stopButton.CenterImage = CommonResources.Images.Delete16;
      busyAnimation.Images = BusyAnimation.Images24;

      // Hook events.
      favoritesButton.Click += delegate(object sender, EventArgs e) { OpenFavoritesPopup(); };
      urlTextBox.Enter += new System.EventHandler(urlTextBox_Enter);
      urlTextBox.MouseDown += delegate(object sender, MouseEventArgs e) { if (urlSelectAll) urlTextBox.SelectAll(); };
      urlTextBox.MouseUp += delegate(object sender, MouseEventArgs e) { urlSelectAll = false; };
      urlTextBox.KeyDown += new KeyEventHandler(urlTextBox_KeyDown);
      goButton.Click += delegate(object sender, EventArgs e) { NavigateToEnteredUrl(); };
      backButton.Click += delegate(object sender, EventArgs e) { webBrowser.GoBack(); };
      forwardButton.Click += delegate(object sender, EventArgs e) { webBrowser.GoForward(); };
      stopButton.Click += delegate(object sender, EventArgs e) { webBrowser.Stop(); };
      refreshButton.Click += delegate(object sender, EventArgs e) { webBrowser.Refresh(); };
      homeButton.Click += delegate(object sender, EventArgs e) { webBrowser.GoHome(); };
      // Back and forward start disabled in the designer and afterwards track the browser history
      // only through these two events.
      webBrowser.CanGoBackChanged += delegate(object sender, EventArgs e) { backButton.Enabled = webBrowser.CanGoBack; };
      webBrowser.CanGoForwardChanged += delegate(object sender, EventArgs e) { forwardButton.Enabled = webBrowser.CanGoForward; };
      webBrowser.DocumentTitleChanged += delegate(object sender, EventArgs e) { if (SubTitleChanged != null) SubTitleChanged(this, e); };
      // Navigating and Navigated both start the animation, and only DocumentCompleted stops it, so
      // it stays visible until the page has fully loaded.
      webBrowser.Navigating += delegate(object sender, WebBrowserNavigatingEventArgs e) { StartBusyAnimation(); };
      webBrowser.Navigated += new WebBrowserNavigatedEventHandler(webBrowser_Navigated);
      webBrowser.DocumentCompleted += delegate(object sender, WebBrowserDocumentCompletedEventArgs e) { StopBusyAnimation(); };

      // Navigate to homepage.     
      if (Application.Instance != null && plugin.Favorites.Homepage != null)
        NavigateTo(plugin.Favorites.Homepage.Url);
    }

    /// <summary>
    /// Mono's WebBrowser has no engine: its Url stays empty and Navigated never comes. There the
    /// URL asked for is put in the URL box, which then stands for the current page.
    /// </summary>
    private void NavigateTo(string url)
    {
      // The address is passed on unchanged, without FixUrl, so a homepage or bookmark must already
      // be a full URL.
      webBrowser.Navigate(url);
      // Url is checked right after Navigate. A null value on Mono means no engine took the
      // request, so the box is filled by hand.
      if (Application.IsMonoRunning && webBrowser.Url == null)
        urlTextBox.Text = url;
    }

    /// <summary>
    /// The subtitle for the currently viewed page.  (For the view heading.)
    /// </summary>
    public virtual string SubTitle
    {
      get
      {
        // Falls back to an empty string, never null, when there is no browser.
        if (webBrowser != null)
          return webBrowser.DocumentTitle;                                    
        else
          return "";
      }
    }

    /// <summary>
    /// Change theme.
    /// </summary>
    public virtual void ThemeChanged(ITheme visualTheme)
    {
      // Only the URL box, the Go button's text colour and the browser panel follow the theme here;
      // the toolbar buttons keep their designer colours.
      this.theme = visualTheme;
      urlTextBox.ThemeChanged(visualTheme);      
      goButton.ForeColor = visualTheme.ControlText;
      browserPanel.ThemeChanged(visualTheme);
    }

    /// <summary>
    /// Change language.
    /// </summary>
    public virtual void UICultureChanged(System.Globalization.CultureInfo culture)
    {
      goButton.Text = global::DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Browser_MainView_btnGo_Text;
      // In right-to-left layouts the images are mirrored: Go takes its RTL arrow, and back and
      // forward swap arrows so each points along the reading direction.
      goButton.LeftImage = (RightToLeft == RightToLeft.No) ? global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Go : global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Go_RTL;
      backButton.CenterImage = (RightToLeft == RightToLeft.No) ? global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Back : global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Forward;
      forwardButton.CenterImage = (RightToLeft == RightToLeft.No) ? global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Forward : global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Back;

      // The five toolbar buttons are handed over in their left-to-right order, after their images
      // have been set.
      ControlPackManager<Control> manager = new ControlPackManager<Control>(new Control[] { backButton, forwardButton, stopButton, refreshButton, homeButton });
      manager.PackControls();
    }

    /// <summary>
    /// Navigate to bookmark.
    /// </summary>
    /// <param name="bookmark">Url</param>
    public virtual void ShowPage(string bookmark)
    {
      // A null or empty bookmark is ignored and the current page stays shown.
      if (bookmark != null && bookmark.Length > 0)
        NavigateTo(bookmark);
    }

    /// <summary>
    /// Hide page.
    /// </summary>
    /// <returns>false if the view shouldn't be switched.</returns>
    public virtual bool HidePage()
    {
      // Always allows the view to be switched away; no page state is checked.
      return true;
    }

    /// <summary>
    /// Provides the currently viewed URL (for the details panel.)
    /// </summary>
    internal ISelectionProvider UrlSelectionProvider
    {
      // Each read builds a new provider that holds this browser and URL box and hooks its own
      // Navigated handler.
      get { return new UrlSelectionProviderImpl(this.webBrowser, this.urlTextBox); }
    }

    /// <summary>
    /// Opens the popup window containing the list of favorite shortcuts.
    /// </summary>
    protected virtual void OpenFavoritesPopup()
    {
      BrowserFavoritesPopup popup = new BrowserFavoritesPopup();
      // The popup takes this view's text direction and stored theme; if ThemeChanged has not run
      // yet, the theme passed is null.
      popup.RightToLeft = this.favoritesButton.RightToLeft;      
      popup.ThemeChanged(this.theme);
      popup.ShortcutSelected += delegate(object sender, EventArgs e) 
      { 
        // Selecting nothing does not navigate.
        if (popup.Selected != null)                
          NavigateTo(popup.Selected.Url); 
      };

      popup.Favorites = plugin.Favorites;
      // The popup fills the space from just below the favorites button to the bottom of the
      // browser panel, minus one pixel. With the designer layout that is 400 - 23 - 1 = 376.
      popup.Height = (this.browserPanel.Bottom - this.favoritesButton.Bottom) - 1;

      // Bounds are in the parent's coordinates, so they are converted through the parent to get
      // the screen rectangle the popup anchors to.
      popup.Popup(favoritesButton.Parent.RectangleToScreen(favoritesButton.Bounds));
    }

    /// <summary>
    /// When user clicks on the URL, select the text.   
    /// This is tricky on mouse-up, since they also might have clicked just to set the 
    /// carent position.  The way we do get this right is to clear the "urlSelectAll" 
    /// flag on mouse up, so if they have only clicked once, then it won't select again.  
    /// We set the flag when the user moves focus, typically via tab.
    /// </summary>    
    private void urlTextBox_Enter(object sender, System.EventArgs e)
    {
      urlSelectAll = true;
      urlTextBox.SelectAll();
    }

    private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
    {
      // Any key clears the flag, so later clicks place the caret instead of selecting everything.
      urlSelectAll = false;
      if (e.KeyCode == Keys.Return) // Fix "enter" key to trigger navigation to the url as displayed.
      {
        NavigateToEnteredUrl();
        e.SuppressKeyPress = true;   // Disables the "clank" sound.
        e.Handled = true;            // Disables the local handling of the control.
      }
    }

    /// <summary>
    /// As the webBrowser loads the new page, change the Url field.
    /// </summary>    
    private void webBrowser_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
    {
      urlTextBox.Text = webBrowser.Url.ToString();
      StartBusyAnimation();
    }

    private void NavigateToEnteredUrl()
    {
      // Any exception from FixUrl or Navigate is caught and dropped, so a bad address leaves the
      // current page and URL box unchanged.
      try
      {
        webBrowser.Navigate(FixUrl(urlTextBox.Text));
      }
      catch (Exception e)
      {
        // Handle invalid urls gracefully.
      }
    }

    private void StartBusyAnimation()
    {
      busyAnimation.Start();
      busyAnimation.Visible = true;
    }

    private void StopBusyAnimation()
    {
      busyAnimation.Visible = false;            
      busyAnimation.Stop();
    }

    /// <summary>
    /// Convert url from address bar into a valid http address.
    /// </summary>
    private static string FixUrl(string url)
    {

      if (url.IndexOf("://") < 0)
      {
        if (url.IndexOf(".") < 0)
        {
          url = "www." + url + ".com";
        }

        url = "http://" + url;
      }
      return url;
    }

    protected override void Dispose(bool disposing)
    {
      // The managed components are released only on an explicit dispose; the base class is always
      // called.
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            this.favoritesButton = new DravoVanSoftware.Common.Visuals.Button();
            this.urlTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.busyAnimation = new DravoVanSoftware.Common.Visuals.Animation();
            this.homeButton = new DravoVanSoftware.Common.Visuals.Button();
            this.refreshButton = new DravoVanSoftware.Common.Visuals.Button();
            this.stopButton = new DravoVanSoftware.Common.Visuals.Button();
            this.forwardButton = new DravoVanSoftware.Common.Visuals.Button();
            this.backButton = new DravoVanSoftware.Common.Visuals.Button();
            this.goButton = new DravoVanSoftware.Common.Visuals.Button();
            this.browserPanel = new DravoVanSoftware.Common.Visuals.Panel();
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.browserPanel.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // favoritesButton
            // 
            this.favoritesButton.BackColor = System.Drawing.Color.Transparent;
            this.favoritesButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.favoritesButton.CenterImage = null;
            this.favoritesButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.favoritesButton.HyperlinkStyle = false;
            this.favoritesButton.ImageMargin = 2;
            this.favoritesButton.LeftImage = null;
            this.favoritesButton.Location = new System.Drawing.Point(0, 2);
            this.favoritesButton.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.favoritesButton.Name = "favoritesButton";
            this.favoritesButton.PushStyle = true;
            this.favoritesButton.RightImage = null;
            this.favoritesButton.Size = new System.Drawing.Size(21, 21);
            this.favoritesButton.TabIndex = 0;
            this.favoritesButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.favoritesButton.TextLeftMargin = 2;
            this.favoritesButton.TextRightMargin = 2;
            // 
            // urlTextBox
            // 
            this.urlTextBox.AcceptsReturn = false;
            this.urlTextBox.AcceptsTab = false;
            this.urlTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.urlTextBox.BackColor = System.Drawing.Color.White;
            this.urlTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.urlTextBox.ButtonImage = null;
            this.urlTextBox.Location = new System.Drawing.Point(26, 3);
            this.urlTextBox.Margin = new System.Windows.Forms.Padding(0, 3, 3, 0);
            this.urlTextBox.MaxLength = 32767;
            this.urlTextBox.Multiline = false;
            this.urlTextBox.Name = "urlTextBox";
            this.urlTextBox.PasswordChar = '\0';
            this.urlTextBox.ReadOnly = false;
            this.urlTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.urlTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.urlTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.urlTextBox.Size = new System.Drawing.Size(236, 19);
            this.urlTextBox.TabIndex = 1;
            this.urlTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // busyAnimation
            // 
            this.busyAnimation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.busyAnimation.BackColor = System.Drawing.Color.Transparent;
            this.busyAnimation.FrameSpeedMs = 40;
            this.busyAnimation.Location = new System.Drawing.Point(441, 0);
            this.busyAnimation.Margin = new System.Windows.Forms.Padding(0);
            this.busyAnimation.Name = "busyAnimation";
            this.busyAnimation.Size = new System.Drawing.Size(24, 24);
            this.busyAnimation.TabIndex = 8;
            this.busyAnimation.TabStop = false;
            this.busyAnimation.Visible = false;
            // 
            // homeButton
            // 
            this.homeButton.BackColor = System.Drawing.Color.Transparent;
            this.homeButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.homeButton.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Home;
            this.homeButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.homeButton.HyperlinkStyle = false;
            this.homeButton.ImageMargin = 2;
            this.homeButton.LeftImage = null;
            this.homeButton.Location = new System.Drawing.Point(92, 2);
            this.homeButton.Name = "homeButton";
            this.homeButton.PushStyle = true;
            this.homeButton.RightImage = null;
            this.homeButton.Size = new System.Drawing.Size(21, 21);
            this.homeButton.TabIndex = 7;
            this.homeButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.homeButton.TextLeftMargin = 2;
            this.homeButton.TextRightMargin = 2;
            // 
            // refreshButton
            // 
            this.refreshButton.BackColor = System.Drawing.Color.Transparent;
            this.refreshButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.refreshButton.CenterImage = null;
            this.refreshButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.refreshButton.HyperlinkStyle = false;
            this.refreshButton.ImageMargin = 2;
            this.refreshButton.LeftImage = null;
            this.refreshButton.Location = new System.Drawing.Point(69, 2);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.PushStyle = true;
            this.refreshButton.RightImage = null;
            this.refreshButton.Size = new System.Drawing.Size(21, 21);
            this.refreshButton.TabIndex = 6;
            this.refreshButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.refreshButton.TextLeftMargin = 2;
            this.refreshButton.TextRightMargin = 2;
            // 
            // stopButton
            // 
            this.stopButton.BackColor = System.Drawing.Color.Transparent;
            this.stopButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.stopButton.CenterImage = null;
            this.stopButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.stopButton.HyperlinkStyle = false;
            this.stopButton.ImageMargin = 2;
            this.stopButton.LeftImage = null;
            this.stopButton.Location = new System.Drawing.Point(46, 2);
            this.stopButton.Name = "stopButton";
            this.stopButton.PushStyle = true;
            this.stopButton.RightImage = null;
            this.stopButton.Size = new System.Drawing.Size(21, 21);
            this.stopButton.TabIndex = 5;
            this.stopButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.stopButton.TextLeftMargin = 2;
            this.stopButton.TextRightMargin = 2;
            // 
            // forwardButton
            // 
            this.forwardButton.BackColor = System.Drawing.Color.Transparent;
            this.forwardButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.forwardButton.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Forward;
            this.forwardButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.forwardButton.Enabled = false;
            this.forwardButton.HyperlinkStyle = false;
            this.forwardButton.ImageMargin = 2;
            this.forwardButton.LeftImage = null;
            this.forwardButton.Location = new System.Drawing.Point(23, 2);
            this.forwardButton.Name = "forwardButton";
            this.forwardButton.PushStyle = true;
            this.forwardButton.RightImage = null;
            this.forwardButton.Size = new System.Drawing.Size(21, 21);
            this.forwardButton.TabIndex = 4;
            this.forwardButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.forwardButton.TextLeftMargin = 2;
            this.forwardButton.TextRightMargin = 2;
            // 
            // backButton
            // 
            this.backButton.BackColor = System.Drawing.Color.Transparent;
            this.backButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.backButton.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Back;
            this.backButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.backButton.Enabled = false;
            this.backButton.HyperlinkStyle = false;
            this.backButton.ImageMargin = 2;
            this.backButton.LeftImage = null;
            this.backButton.Location = new System.Drawing.Point(0, 2);
            this.backButton.Name = "backButton";
            this.backButton.PushStyle = true;
            this.backButton.RightImage = null;
            this.backButton.Size = new System.Drawing.Size(21, 21);
            this.backButton.TabIndex = 3;
            this.backButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.backButton.TextLeftMargin = 2;
            this.backButton.TextRightMargin = 2;
            // 
            // goButton
            // 
            this.goButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.goButton.BackColor = System.Drawing.Color.Transparent;
            this.goButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.goButton.CenterImage = null;
            this.goButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.goButton.HyperlinkStyle = false;
            this.goButton.ImageMargin = 2;
            this.goButton.LeftImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Go;
            this.goButton.Location = new System.Drawing.Point(265, 2);
            this.goButton.Margin = new System.Windows.Forms.Padding(0, 2, 3, 0);
            this.goButton.Name = "goButton";
            this.goButton.PushStyle = true;
            this.goButton.RightImage = null;
            this.goButton.Size = new System.Drawing.Size(55, 21);
            this.goButton.TabIndex = 2;
            this.goButton.Text = "Go";
            this.goButton.TextAlign = System.Drawing.StringAlignment.Near;
            this.goButton.TextLeftMargin = 2;
            this.goButton.TextRightMargin = 2;
            // 
            // browserPanel
            // 
            this.browserPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.browserPanel.BackColor = System.Drawing.Color.White;
            this.browserPanel.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.None;
            this.browserPanel.BorderColor = System.Drawing.Color.Gray;
            this.tableLayoutPanel.SetColumnSpan(this.browserPanel, 5);
            this.browserPanel.Controls.Add(this.webBrowser);
            this.browserPanel.HeadingBackColor = System.Drawing.Color.LightBlue;
            this.browserPanel.HeadingFont = null;
            this.browserPanel.HeadingLeftMargin = 0;
            this.browserPanel.HeadingText = null;
            this.browserPanel.HeadingTextColor = System.Drawing.Color.Black;
            this.browserPanel.HeadingTopMargin = 3;
            this.browserPanel.Location = new System.Drawing.Point(0, 29);
            this.browserPanel.Margin = new System.Windows.Forms.Padding(0);
            this.browserPanel.Name = "browserPanel";
            this.browserPanel.Size = new System.Drawing.Size(465, 371);
            this.browserPanel.TabIndex = 9;
            // 
            // webBrowser
            // 
            this.webBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.webBrowser.Location = new System.Drawing.Point(4, 3);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(455, 362);
            this.webBrowser.TabIndex = 0;
            // 
            // buttonPanel
            // 
            this.buttonPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonPanel.Controls.Add(this.backButton);
            this.buttonPanel.Controls.Add(this.forwardButton);
            this.buttonPanel.Controls.Add(this.stopButton);
            this.buttonPanel.Controls.Add(this.homeButton);
            this.buttonPanel.Controls.Add(this.refreshButton);
            this.buttonPanel.Location = new System.Drawing.Point(323, 0);
            this.buttonPanel.Margin = new System.Windows.Forms.Padding(0);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(115, 24);
            this.buttonPanel.TabIndex = 11;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.ColumnCount = 5;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 58F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 115F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanel.Controls.Add(this.goButton, 2, 0);
            this.tableLayoutPanel.Controls.Add(this.buttonPanel, 3, 0);
            this.tableLayoutPanel.Controls.Add(this.busyAnimation, 4, 0);
            this.tableLayoutPanel.Controls.Add(this.favoritesButton, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.urlTextBox, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.browserPanel, 0, 1);
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(465, 400);
            this.tableLayoutPanel.TabIndex = 12;
            // 
            // MainWindow
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.tableLayoutPanel);
            this.MinimumSize = new System.Drawing.Size(200, 0);
            this.Name = "MainWindow";
            this.Size = new System.Drawing.Size(465, 400);
            this.browserPanel.ResumeLayout(false);
            this.buttonPanel.ResumeLayout(false);
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Turns the browser's current page into a selection for other panels, and navigates when a
    /// selection is assigned.
    /// </summary>
    class UrlSelectionProviderImpl : ISelectionProvider             
    {
      public event EventHandler SelectedItemsChanged;
      System.Windows.Forms.WebBrowser webBrowser;
      DravoVanSoftware.Common.Visuals.TextBox urlTextBox;

      /// <summary>
      /// Provides the currently viewed URL (for the details panel.)
      /// The value is a collection containing either Url or Browsershortcut.
      /// </summary>
      public UrlSelectionProviderImpl(System.Windows.Forms.WebBrowser webBrowser, DravoVanSoftware.Common.Visuals.TextBox urlTextBox)
      {
        this.webBrowser = webBrowser;
        this.urlTextBox = urlTextBox;
        // Fires after each navigation so that listeners re-read SelectedItems; the args carry
        // nothing.
        webBrowser.Navigated += delegate(object sender, WebBrowserNavigatedEventArgs e) { if (SelectedItemsChanged != null) SelectedItemsChanged(this, new EventArgs()); };
      }

      public IList SelectedItems
      {
        set
        {
          // Only the first UrlShortcut in the list counts, and other item types are skipped; if
          // there is none, nothing happens. Its URL passes through FixUrl like typed text.
          UrlShortcut item = Common.Visuals.Util.CollectionUtils.GetFirstItemOfType<UrlShortcut>(value);
          if (item != null)
            webBrowser.Navigate(FixUrl(item.Url));
        }
        get
        {
          if (webBrowser.Url == null || webBrowser.Url.ToString().Length == 0)
          {
            // Without an engine (Mono) the URL box holds the page asked for.
            if (Application.IsMonoRunning && urlTextBox.Text.Trim().Length > 0)
              return new UrlShortcut[] { new UrlShortcut(null, urlTextBox.Text.Trim(), FixUrl(urlTextBox.Text.Trim())) };
            // An empty array rather than null, so callers can always enumerate the result.
            return new UrlShortcut[0];
          }
          else
            return new UrlShortcut[] { new UrlShortcut(null, webBrowser.DocumentTitle, webBrowser.Url.ToString()) };
        }
      }
    }
  }
}
