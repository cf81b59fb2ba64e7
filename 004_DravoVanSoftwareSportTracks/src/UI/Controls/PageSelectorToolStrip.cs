/*
 * Runs a bottom-tab tool strip that chooses which page's control is shown inside a host panel.
 * Assigning Pages or OtherPages rebuilds the buttons and then makes sure a current page is set.
 * Each main page gets a checkable item, separator entries get separators, and one drop-down item
 * lists the secondary pages. ShowPage asks the visible page to hide, and that page may refuse. It
 * then builds the new page's control on first show and caches it, applies the stored theme and UI
 * culture, swaps visibility, updates the check marks and raises CurrentPageChanged.
 * PageContentPanel must be set before any page is shown, because created controls are added to it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DravoVanSoftware.Common.Visuals;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
   internal class PageSelectorToolStrip : ActionToolStrip
   {
	  /// <summary>
	  /// Never null: both list setters replace null with an empty list.
	  /// </summary>
	  private IList<IDialogPage> pages = new List<IDialogPage>();
	  private IList<IDialogPage> otherPages = new List<IDialogPage>();
	  private IDialogPage currentPage;
	  private IDialogPage currentVisiblePage;
	  /// <summary>
	  /// Holds one control per page that has been shown; nothing here removes entries, so a page's
	  /// control is reused every time it is shown again.
	  /// </summary>
	  private IDictionary<IDialogPage, Control> pageControls = new Dictionary<IDialogPage, Control>();
	  /// <summary>
	  /// Rebuilt with the items and holds only pages that got a button, never separators.
	  /// </summary>
	  private IDictionary<IDialogPage, ActionToolStripItem> itemsByPage = new Dictionary<IDialogPage, ActionToolStripItem>();
	  private System.Windows.Forms.Panel pageContentPanel;
	  private EventHandler currentPageChanged;
	  private SelectOtherPageToolStripItem otherItem;
	  private ITheme theme;
	  private CultureInfo uiCulture;
	  /// <summary>
	  /// Kept as a single delegate instance so the remove-then-add pair in ShowCurrentPage matches
	  /// and a page is never subscribed twice.
	  /// </summary>
	  private PropertyChangedEventHandler pagePropertyChangedHandler;

	  public PageSelectorToolStrip()
	  {
		 // Starts from the thread's UI culture until UICultureChanged supplies another.
		 uiCulture = Thread.CurrentThread.CurrentUICulture;
		 this.RenderStyle = RenderStyles.BottomTab;
		 pagePropertyChangedHandler = new PropertyChangedEventHandler(OnPagePropertyChanged);
	  }

	  public System.Windows.Forms.Panel PageContentPanel
	  {
		 set
		 {
			pageContentPanel = value;
		 }
	  }

	  public IList<IDialogPage> Pages
	  {
		 get
		 {
			return pages;
		 }

		 set
		 {
			if (value == null)
			{
			   value = new List<IDialogPage>();
			}
			pages = value;
			// Items are rebuilt before the current page is reset, so the check marks set in
			// ShowPage land on the new items.
			RefreshToolStripItems();
			ResetCurrentPage();
		 }
	  }

	  internal ActionToolStripItem GetToolStripItemForPage(IDialogPage page)
	  {
		 // Returns null for separators and for pages that are not main pages.
		 if (itemsByPage.ContainsKey(page))
		 {
			return itemsByPage[page];
		 }
		 else
		 {
			return null;
		 }
	  }

	  public IList<IDialogPage> OtherPages
	  {
		 set
		 {
			if (value == null)
			{
			   value = new List<IDialogPage>();
			}
			otherPages = value;
			RefreshToolStripItems();
			ResetCurrentPage();
		 }
	  }

	  public IDialogPage CurrentPage
	  {
		 get
		 {
			return currentPage;
		 }
	  }

	  public event EventHandler CurrentPageChanged
	  {
		 add
		 {
			currentPageChanged += value;
		 }

		 remove
		 {
			currentPageChanged -= value;
		 }
	  }

	  public override void ThemeChanged(ITheme visualTheme)
	  {
		 base.ThemeChanged(visualTheme);
		 this.theme = visualTheme;
		 // Only the current page gets the theme here; other pages receive it when they are next
		 // shown through ShowCurrentPage.
		 SetCurrentPageTheme(theme);
		 if (otherItem != null)
		 {
			otherItem.ThemeChanged(visualTheme);
		 }
	  }

	  public override void UICultureChanged(CultureInfo culture)
	  {
		 base.UICultureChanged(culture);
		 this.uiCulture = culture;
		 RefreshOtherItemText();
		 SetCurrentPageUICulture(culture);
	  }

	  private void RefreshToolStripItems()
	  {
		 this.Items.Clear();
		 itemsByPage.Clear();
		 otherItem = null;
		 foreach (IDialogPage page in pages)
		 {
			// Separator entries get a plain separator and no button, so they are left out of
			// itemsByPage.
			if (page is PageSelectorBanner.PageSelectorSeparator)
			{
			   Items.Add(new ToolStripSeparator());
			}
			else
			{
			   ActionToolStripItem item = CreateToolStripItem(page);
   
			   if (item != null)
			   {
				  Items.Add(item);
				  itemsByPage.Add(page, item);
			   }
			}
		 }

		 if (otherPages.Count > 0)
		 {
			otherItem = new SelectOtherPageToolStripItem(this, otherPages);
			// The new drop-down item receives the stored theme at once, which is null until
			// ThemeChanged has run.
			otherItem.ThemeChanged(this.theme);
			this.Items.Add(this.otherItem);
		 }
	  }

	  private void ResetCurrentPage()
	  {
		 if (pages.Count > 0)
		 {
			// The current page is kept if it is still in either list; otherwise the first main
			// page is shown. With no main pages nothing changes, even if there are secondary
			// pages.
			if (currentPage == null ||
			   (!pages.Contains(currentPage) &&
				!otherPages.Contains(currentPage)))
			{
			   ShowPage(pages[0]);
			}
		 }
	  }

	  public void ShowPage(IDialogPage page)
	  {
		 if (currentPage != page)
		 {
			// If the visible page refuses to hide, the selection stays as it is and no event is
			// raised.
			if (HideCurrentPage())
			{
			   currentPage = page;
			   this.ShowCurrentPage();
			   foreach (KeyValuePair<IDialogPage, ActionToolStripItem> item in itemsByPage)
			   {
				  item.Value.Checked = (currentPage == item.Key);
			   }
   
			   if (currentPageChanged != null)
			   {
				  currentPageChanged(this, new System.EventArgs());
			   }
			}
		 }
	  }

	  protected virtual ActionToolStripItem CreateToolStripItem(IDialogPage page)
	  {
		 // Checked is set at creation so that a rebuilt strip marks the current page straight
		 // away.
		 return new ActionToolStripItem(new SelectPageAction(this, page))
		 {
			TextAlign = ContentAlignment.MiddleCenter,
			Padding = new Padding(5, 0, 5, 1),
			Margin = new Padding(0, 0, 0, 0),
			Checked = (currentPage == page),
			Text = page.Title
		 };
	  }

	  private void SetCurrentPageTheme(ITheme theme)
	  {
		 if (currentPage != null)
		 {
			currentPage.ThemeChanged(theme);
			if (pageControls.ContainsKey(currentPage) &&
			   pageControls[currentPage] is ViewLoadErrorPanel)
			{
			   ((ViewLoadErrorPanel)(pageControls[currentPage])).ThemeChanged(theme);
			}
		 }
	  }

	  private void SetCurrentPageUICulture(CultureInfo culture)
	  {
		 if (currentPage != null)
		 {
			currentPage.UICultureChanged(culture);
			if (pageControls.ContainsKey(currentPage) &&
			   pageControls[currentPage] is ViewLoadErrorPanel)
			{
			   ((ViewLoadErrorPanel)(pageControls[currentPage])).UICultureChanged(culture);
			}
		 }
	  }

	  private void ShowCurrentPage()
	  {
		 //Hooks up to the property changed in case the tabstrip title ever gets changed.
		 currentPage.PropertyChanged -= pagePropertyChangedHandler;
		 currentPage.PropertyChanged += pagePropertyChangedHandler;

		 //If the pages are different, hide the old page.
		 if (currentPage != currentVisiblePage)
		 {
			if (!pageControls.ContainsKey(currentPage))
			{
			   Control newPageControl = null;
			   try
			   {
				  // An exception or a null control is turned into a ViewLoadErrorPanel showing the
				  // message and stack trace. That panel is cached like a normal control, so a
				  // failed page is not retried on later shows.
				  newPageControl = currentPage.CreatePageControl();
				  if (newPageControl == null)
				  {
					 throw new System.Exception("PageControl() returned a null control.");
				  }
			   }
			   catch (Exception e)
			   {
				  newPageControl = new ViewLoadErrorPanel()
				  {
					 ErrorText = e.Message + System.Environment.NewLine + System.Environment.NewLine + e.StackTrace
				  };
			   }
			   pageControls.Add(currentPage, newPageControl);
			   if (newPageControl != null)
			   {
				  newPageControl.Dock = DockStyle.Fill;
				  // Kept hidden until the theme, the culture and the page's ShowPage have been
				  // applied.
				  newPageControl.Visible = false;
				  pageContentPanel.Controls.Add(newPageControl);
			   }
			}

			//Make sure we've got the correct theme and UI culture.
			if (theme != null)
			{
			   SetCurrentPageTheme(theme);
			}
			SetCurrentPageUICulture(uiCulture);
			currentPage.ShowPage(null);

			if (pageControls.ContainsKey(currentPage))
			{
			   Control pageControl = pageControls[currentPage];
			   pageControl.Visible = true;
			   // The host panel scrolls once it is smaller than the page control's minimum size.
			   pageContentPanel.AutoScrollMinSize = pageControl.MinimumSize;
			   if (currentVisiblePage != null && pageControls.ContainsKey(currentVisiblePage))
			   {
				  // The old control is hidden only after the new one is visible, so the panel is
				  // never left empty in between.
				  pageControls[currentVisiblePage].Visible = false;
			   }
			   currentVisiblePage = currentPage;
			}

			RefreshOtherItemText();
		 }
	  }

	  private bool HideCurrentPage()
	  {
		 // With nothing visible yet, there is no page that could veto the switch.
		 if (currentVisiblePage == null)
		 {
			return true;
		 }
		 else if (currentVisiblePage.HidePage())
		 {
			if (pageControls.ContainsKey(currentVisiblePage))
			{
			   pageControls[currentVisiblePage].Visible = false;
			}
			return true;
		 }
		 else
		 {
			return false;
		 }
	  }

	  protected virtual void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
	  {
		 // Any title change relabels every button from its page, whichever page sent the event.
		 if (e.PropertyName == "Title")
		 {
			foreach (KeyValuePair<IDialogPage, ActionToolStripItem> item in itemsByPage)
			{
			   item.Value.Text = item.Key.Title;
			}
			RefreshOtherItemText();
		 }
	  }

	  private void RefreshOtherItemText()
	  {
		 if (otherItem != null)
		 {
			// The text is read again from the action: the current page's title when that page is a
			// secondary one, otherwise the resource label for the others entry.
			otherItem.Text = otherItem.ActionTitle;
			otherItem.Checked = otherPages.Contains(currentPage);
		 }
	  }

	  #region Select Page Action
	  private class SelectPageAction : IAction, INotifyPropertyChanged
	  {
		 private PageSelectorToolStrip pageSelector;
		 private IDialogPage page;
		 private PropertyChangedEventHandler propertyChanged;

		 public SelectPageAction(PageSelectorToolStrip pageSelector, IDialogPage page)
		 {
			this.pageSelector = pageSelector;
			this.page = page;
		 }

		 #region IAction Members
		 public virtual IList<String> MenuPath { get { return null; } }
		 public virtual bool Enabled { get { return true; } }
		 public virtual bool Visible { get { return true; } }
		 public bool HasMenuArrow { get { return false; } }
		 public Image Image { get { return null; } }
		 public void Refresh() { }
		 public void Run(Rectangle rectButton)
		 {
			pageSelector.ShowPage(page);
		 }
		 public string Title { get { return page.Title; } }

		 #endregion
		 #region INotifyPropertyChanged Members
		 public event PropertyChangedEventHandler PropertyChanged
		 {
			add { this.propertyChanged += value; }
			remove { this.propertyChanged -= value; }
		 }
		 #endregion
	  }
	  #endregion

	  private class SelectOtherPageToolStripItem : ActionToolStripItem
	  {
		 private SelectOtherPageAction action;

		 #region Constructors
		 public SelectOtherPageToolStripItem(PageSelectorToolStrip pageSelector, IList<IDialogPage> otherPages)
			: base(new SelectOtherPageAction(pageSelector, otherPages), global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown, 2)
		 {
			this.action = (SelectOtherPageAction)this.Action;
			this.TextAlign = ContentAlignment.MiddleCenter;
			// The base's existing right padding is added on top of the 5-pixel margin.
			this.Padding = new Padding(5, 0, 5 + this.Padding.Right, 1);
			this.Margin = new Padding(0, 0, 0, 0);
			this.Checked = otherPages.Contains(pageSelector.CurrentPage);
		 } 
		 #endregion

		 public void ThemeChanged(ITheme visualTheme)
		 {
			action.ThemeChanged(visualTheme);
		 }

		 public string ActionTitle
		 {
			get { return Action.Title; }
		 }
	  }

	  private class SelectOtherPageAction : IAction, INotifyPropertyChanged
	  {
		 private PageSelectorToolStrip pageSelector;
		 private IList<IDialogPage> pages;
		 private ITheme theme;
		 private PropertyChangedEventHandler propertyChanged;

		 public SelectOtherPageAction(PageSelectorToolStrip pageSelector, IList<IDialogPage> pages)
		 {
			this.pageSelector = pageSelector;
			this.pages = pages;
		 }

		 #region IAction Members
		 public virtual IList<String> MenuPath { get { return null; } }
		 public virtual bool Enabled { get { return true; } }
		 public virtual bool Visible { get { return true; } }
		 public bool HasMenuArrow { get { return false; } }
		 public Image Image { get { return null; } }
		 public void Refresh() { }
		 /// <summary>
		 /// A fresh context menu is built on each click and styled with the last theme given to
		 /// this action.
		 /// </summary>
		 public void Run(Rectangle rectButton)
		 {
			ContextMenuStrip menu = new ContextMenuStrip();
			menu.ShowCheckMargin = false;
			menu.ShowImageMargin = false;
			menu.Renderer = new DravoVanSoftware.Common.Visuals.ThemedContextMenuStripRenderer(theme);

			foreach (IDialogPage page in pages)
			{
			   // Entries with a null PageName are shown as separators.
			   if (page.PageName != null)
			   {
				  ToolStripMenuItem menuItem = new ToolStripMenuItem(page.PageName, null, Menu_Select);
				  menuItem.Tag = page;
				  menu.Items.Add(menuItem);
			   }
			   else
			   {
				  menu.Items.Add(new ToolStripSeparator());
			   }
			}
			menu.Width = 100;
			// The menu opens one pixel below the button's bottom-left corner.
			menu.Show(new Point(rectButton.Left, rectButton.Bottom + 1));
		 }

		 void Menu_Select(object sender, EventArgs e)
		 {
			if (sender is ToolStripItem)
			{
			   ToolStripItem item = (ToolStripItem)sender;
			   // The page is read back from the Tag set when the menu was built.
			   if (item.Tag is IDialogPage)
			   {
				  IDialogPage page = (IDialogPage)item.Tag;
				  pageSelector.ShowPage(page);
			   }
			}
		 }

		 public string Title
		 {
			get
			{
			   // Shows the selected secondary page's title on the drop-down button, so the user
			   // sees which page is active.
			   if (pages.Contains(pageSelector.CurrentPage))
			   {
				  return pageSelector.CurrentPage.Title;
			   }
			   else
			   {
				  return global::DravoVanSoftware.SportTracks.Properties.Resources.UI_Controls_PageSelectorToolStrip_OthersPage_Title;
			   }
			}
		 }

		 public void ThemeChanged(ITheme visualTheme)
		 {
			this.theme = visualTheme;
		 }
		 #endregion
		 #region INotifyPropertyChanged Members

		 public event PropertyChangedEventHandler PropertyChanged
		 {
			add { this.propertyChanged += value; }
			remove { this.propertyChanged -= value; }
		 }

		 #endregion
	  }
   }
}
