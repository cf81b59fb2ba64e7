/*
 * Hosts a WinForms WebBrowser with a toolbar made of back, forward, stop, refresh and home
 * buttons, a URL box, a busy animation and a favorites popup filled from the plugin's Favorites.
 * The constructor wires the control handlers and opens the plugin homepage when one is set.
 * Browser events keep the toolbar in step: Navigating and Navigated start the animation,
 * DocumentCompleted stops it, Navigated copies the loaded address into the URL box, and the CanGo
 * events enable or disable the history buttons. The favorites popup is built once on first use and
 * reused; picking a shortcut in it navigates the browser.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Plugin.Browser;
using DravoVanSoftware.SportTracks.Plugin.Browser.Preferences;

namespace DravoVanSoftware.SportTracks.UI.Views.Browser
{
	internal partial class MainWindow : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Shared plugin singleton; its Favorites are read at construction and again on every
		/// favorites click.
		/// </summary>
		private BrowserPlugin plugin = BrowserPlugin.Instance;

		public MainWindow()
		{
			InitializeComponent();

			btnFavorites.CenterImage = CommonResources.Images.Favorite16;
			btnRefresh.CenterImage = CommonResources.Images.Refresh16;
			btnStop.CenterImage = CommonResources.Images.Delete16;
			// Frames of the busy animation, which runs from Navigating or Navigated until
			// DocumentCompleted.
			animationBusy.Images = new Image[] {
				global::DravoVanSoftware.SportTracks.Properties.Resources.Image_24_Working01, global::DravoVanSoftware.SportTracks.Properties.Resources.Image_24_Working02,
                global::DravoVanSoftware.SportTracks.Properties.Resources.Image_24_Working03, global::DravoVanSoftware.SportTracks.Properties.Resources.Image_24_Working04, 
                global::DravoVanSoftware.SportTracks.Properties.Resources.Image_24_Working05, global::DravoVanSoftware.SportTracks.Properties.Resources.Image_24_Working06,
                global::DravoVanSoftware.SportTracks.Properties.Resources.Image_24_Working07, global::DravoVanSoftware.SportTracks.Properties.Resources.Image_24_Working08, 
                global::DravoVanSoftware.SportTracks.Properties.Resources.Image_24_Working09, global::DravoVanSoftware.SportTracks.Properties.Resources.Image_24_Working10,
                global::DravoVanSoftware.SportTracks.Properties.Resources.Image_24_Working11, global::DravoVanSoftware.SportTracks.Properties.Resources.Image_24_Working12,
                global::DravoVanSoftware.SportTracks.Properties.Resources.Image_24_Working13, global::DravoVanSoftware.SportTracks.Properties.Resources.Image_24_Working14,
                global::DravoVanSoftware.SportTracks.Properties.Resources.Image_24_Working15, global::DravoVanSoftware.SportTracks.Properties.Resources.Image_24_Working16 };

			btnFavorites.Click += new System.EventHandler(this.btnFavorites_Click);
			txtUrl.Enter += new System.EventHandler(this.txtUrl_Enter);
			txtUrl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.txtUrl_MouseDown);
			txtUrl.MouseUp += new System.Windows.Forms.MouseEventHandler(this.txtUrl_MouseUp);
			txtUrl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtUrl_KeyDown);
			btnGo.Click += new System.EventHandler(this.btnGo_Click);
			btnBack.Click += new System.EventHandler(this.btnBack_Click);
			btnForward.Click += new System.EventHandler(this.btnForward_Click);
			btnStop.Click += new System.EventHandler(this.btnStop_Click);
			btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			btnHome.Click += new System.EventHandler(this.btnHome_Click);

			webBrowser.CanGoBackChanged += new System.EventHandler(this.webBrowser_CanGoBackChanged);
			webBrowser.CanGoForwardChanged += new System.EventHandler(this.webBrowser_CanGoForwardChanged);
			webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted);
			webBrowser.DocumentTitleChanged += new System.EventHandler(this.webBrowser_DocumentTitleChanged);
			webBrowser.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.webBrowser_Navigated);
			webBrowser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowser_Navigating);
			// With no homepage set, the browser stays empty until the user navigates.
			if (plugin.Favorites.Homepage != null) {
				webBrowser.Navigate(plugin.Favorites.Homepage.Url);
			}
		}

		public string DocumentTitle
		{
			get {
				if (webBrowser != null) {
					return webBrowser.DocumentTitle;
				}
				// Returns an empty string rather than null when there is no browser control.
				return "";
			}
		}

		public UrlShortcut SelectedShortcut
		{
			get {
				// Builds a new shortcut from the current page's title and address on each call;
				// the first argument is passed as null.
				return new UrlShortcut(null, webBrowser.DocumentTitle, webBrowser.Url.ToString());
			}
		}

		public event System.EventHandler DocumentTitleChanged;

		public void ThemeChanged(ITheme visualTheme)
		{
			txtUrl.ThemeChanged(visualTheme);
			btnGo.ForeColor = visualTheme.ControlText;
			panelBrowser.ThemeChanged(visualTheme);
			// Calling FavoritesPopup creates the popup if needed, so the theme is applied even
			// before it is first opened.
			FavoritesPopup().ThemeChanged(visualTheme);
		}

		public void UICultureChanged(CultureInfo culture)
		{
			btnGo.Text = global::DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Browser_MainView_btnGo_Text;
		}

		public void ShowPage(String bookmark)
		{
			// Null or empty bookmarks are ignored.
			if (bookmark != null && bookmark.Length > 0) {
				webBrowser.Navigate(bookmark);
			}
		}

		public bool HidePage()
		{
			// Always allows the view to be hidden, since there is no state to save or confirm.
			return true; // OK to hide.
		}

		private void btnFavorites_Click(object sender, System.EventArgs e)
		{
			TreeListPopup popup = FavoritesPopup();
			// Rows are reloaded on each opening so edits to the favorites show up, and the
			// previous selection is cleared.
			popup.Tree.RowData = plugin.Favorites.Items;
			popup.Tree.Selected = null;
			// Stretches the popup from just below the button to the bottom of the browser panel,
			// one pixel short.
			popup.Height = panelBrowser.Bottom - btnFavorites.Bottom - 1;
			// Converts the button bounds to screen coordinates so the popup opens anchored at the
			// button.
			popup.Popup(btnFavorites.Parent.RectangleToScreen(btnFavorites.Bounds));
		}

		/// <summary>
		/// Set when the URL box gains focus and cleared by the first mouse-up or key press, so the
		/// click that focuses the box selects the whole URL while later clicks place the caret
		/// normally.
		/// </summary>
		private bool urlSelectAll;

		private void txtUrl_Enter(object sender, System.EventArgs e)
		{
			urlSelectAll = true;
			txtUrl.SelectAll();
		}

		private void txtUrl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (urlSelectAll) {
				txtUrl.SelectAll();
			}
		}

		private void txtUrl_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			urlSelectAll = false;
		}

		private void txtUrl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			urlSelectAll = false;
			// Enter acts as Go; suppressing the key press stops the text box from also handling
			// the key.
			if (e.KeyCode == Keys.Return) {
				btnGo.PerformClick();
				e.SuppressKeyPress = true;
				e.Handled = true;
			}
		}

		private void btnGo_Click(object sender, System.EventArgs e)
		{
			String url = txtUrl.Text;
			if (url.IndexOf("://") < 0) {
				if (url.IndexOf(".") < 0) {
					url = "www." + url + ".com";
				}
				url = "http://" + url;
			}
			// Exceptions from Navigate are swallowed, so an unusable address leaves the current
			// page as it is.
			try {
				webBrowser.Navigate(url);
			} catch { }
		}

		private void btnBack_Click(object sender, System.EventArgs e)
		{
			webBrowser.GoBack();
		}

		private void btnForward_Click(object sender, System.EventArgs e)
		{
			webBrowser.GoForward();
		}

		private void btnStop_Click(object sender, System.EventArgs e)
		{
			webBrowser.Stop();
		}

		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			webBrowser.Refresh();
		}

		private void btnHome_Click(object sender, System.EventArgs e)
		{
			webBrowser.GoHome();
		}

		private void webBrowser_CanGoBackChanged(object sender, System.EventArgs e)
		{
			btnBack.Enabled = webBrowser.CanGoBack;
		}

		private void webBrowser_CanGoForwardChanged(object sender, System.EventArgs e)
		{
			btnForward.Enabled = webBrowser.CanGoForward;
		}

		private void webBrowser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
		{
			animationBusy.Visible = false;
			animationBusy.Stop();
		}

		private void webBrowser_DocumentTitleChanged(object sender, System.EventArgs e)
		{
			// Relays the browser's title change to subscribers of this control, with the control
			// as sender.
			if (DocumentTitleChanged != null) {
				DocumentTitleChanged(this, e);
			}
		}

		private void webBrowser_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
		{
			// Replaces the typed text with the address the browser actually loaded, for example
			// the completed form built in btnGo_Click.
			txtUrl.Text = webBrowser.Url.ToString();
			animationBusy.Start();
			animationBusy.Visible = true;
		}

		private void webBrowser_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
		{
			animationBusy.Start();
			animationBusy.Visible = true;
		}

		/// <summary>
		/// Cached popup; create it only through FavoritesPopup, which wires its handlers once.
		/// </summary>
		private DravoVanSoftware.Common.Visuals.TreeListPopup popup;

		private DravoVanSoftware.Common.Visuals.TreeListPopup FavoritesPopup()
		{
			if (popup == null) {
				popup = new TreeListPopup();
				popup.FitContent = false;
				// A single Name column, 220 pixels wide, with left-aligned text.
				popup.Tree.Columns.Add(new TreeList.Column("Name", null, 220, StringAlignment.Near));
				popup.Tree.LabelProvider = new FavoritesTreeLabelProvider();
				popup.Tree.ContentProvider = new FavoritesTreeContentProvider();
				popup.Tree.BeforeSelectedChange += new TreeList.BeforeSelectedChangeEventHandler(Tree_BeforeSelectedChange);
				popup.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popup_ItemSelected);
			}
			return popup;
		}

		private void Tree_BeforeSelectedChange(object sender, TreeList.BeforeSelectedChangeEventArgs e)
		{
			// Clicking a folder toggles its expansion and sets the selection to null, so a folder
			// is never reported as a chosen item.
			if (e.Selected != null && e.Selected.Count > 0 && e.Selected[0] is ShortcutsFolder) {
				popup.Tree.SetExpanded(e.Selected[0], !popup.Tree.IsExpanded(e.Selected[0]));
				e.Selected = null;
			}
		}

		void popup_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
		{
			// Only shortcuts navigate; any other item type is ignored.
			if (e.Item is UrlShortcut) {
				webBrowser.Navigate(((UrlShortcut)e.Item).Url);
			}
		}

	}
}
