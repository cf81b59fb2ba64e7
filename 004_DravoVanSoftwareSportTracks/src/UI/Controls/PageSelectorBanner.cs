/*
 * Switches a content panel between dialog pages chosen from a menu on a titled banner. Choosing a
 * page first asks the visible page to hide, and a refusal leaves everything as it was. The new
 * page's control is created once, cached and kept hidden when not shown, then brought up to the
 * current theme and UI culture before it is shown. The banner follows the current page's
 * PropertyChanged to keep its text equal to the page title.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    /// <summary>
    /// A banner titled with the current page. Its menu button lists the pages (a
    /// PageSelectorSeparator entry becomes a menu separator); choosing one hides the current page
    /// and shows the chosen one's control in PageContentPanel. A page whose control can't be
    /// created shows a ViewLoadErrorPanel instead.
    /// </summary>
    internal class PageSelectorBanner : ActionBanner
    {
        /// <summary>Marks where the page menu puts a separator; it is never shown.</summary>
        public class PageSelectorSeparator : IDialogPage
        {
            public string PageName { get { return ""; } }
            public string Title { get { return ""; } }
            public IPageStatus Status { get { return null; } }
            public Control CreatePageControl() { return null; }
            public void ShowPage(string bookmark) { }
            public bool HidePage() { return true; }
            public void ThemeChanged(ITheme visualTheme) { }
            public void UICultureChanged(CultureInfo culture) { }
            /// <summary>
            /// Handlers are dropped, so subscribing to a separator does nothing.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        }

        private IList<IDialogPage> pages = new List<IDialogPage>();
        /// <summary>
        /// currentPage is the page chosen; currentVisiblePage is the one whose control is on
        /// screen, and stays null while no PageContentPanel is set, so the two can differ.
        /// </summary>
        private IDialogPage currentPage;
        private IDialogPage currentVisiblePage;
        /// <summary>
        /// Each page's control, or its error panel, made on first show and never removed, so a page
        /// that failed to load is not tried again.
        /// </summary>
        private IDictionary<IDialogPage, Control> pageControls = new Dictionary<IDialogPage, Control>();
        private System.Windows.Forms.Panel pageContentPanel;
        private ITheme theme;
        private CultureInfo uiCulture;
        /// <summary>
        /// The one handler moved from page to page in ShowPage.
        /// </summary>
        private PropertyChangedEventHandler pagePropertyChangedHandler;

        public PageSelectorBanner()
        {
            // Pages shown before any UICultureChanged get the thread's UI culture.
            uiCulture = Thread.CurrentThread.CurrentUICulture;
            pagePropertyChangedHandler = new PropertyChangedEventHandler(OnPagePropertyChanged);
            MenuClicked += new EventHandler(OnMenuClicked);
        }

        /// <summary>The panel the page controls are shown in; set before the first page shows.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public System.Windows.Forms.Panel PageContentPanel
        {
            set { pageContentPanel = value; }
        }

        /// <summary>Setting the pages shows the first one unless the current page is among them.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public IList<IDialogPage> Pages
        {
            get { return pages; }
            set
            {
                // A null list becomes empty; with no page other than separators, the current page
                // stays as it was.
                pages = value != null ? value : new List<IDialogPage>();
                // More than one page: the title offers the menu to choose among them.
                if (pages.Count > 1) HasMenuButton = true;
                if (currentPage == null || !pages.Contains(currentPage))
                {
                    // The first non-separator is shown: for [separator, A, B] that is A. ShowPage
                    // can still refuse if the visible page won't hide.
                    foreach (IDialogPage page in pages)
                    {
                        if (!(page is PageSelectorSeparator))
                        {
                            ShowPage(page);
                            break;
                        }
                    }
                }
                RefreshText();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public IDialogPage CurrentPage
        {
            get { return currentPage; }
            // Goes through ShowPage, so null, a separator or the page already current is ignored.
            set { ShowPage(value); }
        }

        /// <summary>Shows a page unless the current one refuses to hide.</summary>
        public void ShowPage(IDialogPage page)
        {
            if (page == null || page is PageSelectorSeparator || page == currentPage)
                return;
            // Hiding comes first: when the visible page refuses, the current page and its
            // subscription don't change.
            if (!HideCurrentPage())
                return;
            // Only the current page is followed, so a title change on any other page leaves the
            // text alone.
            if (currentPage != null)
                currentPage.PropertyChanged -= pagePropertyChangedHandler;
            currentPage = page;
            currentPage.PropertyChanged += pagePropertyChangedHandler;
            ShowCurrentPage();
            RefreshText();
        }

        public new void ThemeChanged(ITheme visualTheme)
        {
            // Kept for pages shown later and for the page menu.
            theme = visualTheme;
            base.ThemeChanged(visualTheme);
            if (currentPage != null)
            {
                currentPage.ThemeChanged(visualTheme);
                // A page whose control failed shows the error panel, which is themed too.
                ViewLoadErrorPanel errorPanel = CurrentErrorPanel;
                if (errorPanel != null)
                    errorPanel.ThemeChanged(visualTheme);
            }
        }

        public void UICultureChanged(CultureInfo culture)
        {
            uiCulture = culture;
            if (currentPage != null)
            {
                currentPage.UICultureChanged(culture);
                ViewLoadErrorPanel errorPanel = CurrentErrorPanel;
                if (errorPanel != null)
                    errorPanel.UICultureChanged(culture);
            }
            RefreshText();
        }

        private ViewLoadErrorPanel CurrentErrorPanel
        {
            get
            {
                Control control;
                // Only a cached ViewLoadErrorPanel is returned; a page whose control loaded gives
                // null.
                return currentPage != null && pageControls.TryGetValue(currentPage, out control) ? control as ViewLoadErrorPanel : null;
            }
        }

        private void ShowCurrentPage()
        {
            // Nothing to do when the page is already on screen or there is no panel to show it in.
            if (currentPage == currentVisiblePage || pageContentPanel == null)
                return;
            if (!pageControls.ContainsKey(currentPage))
            {
                Control pageControl;
                try
                {
                    pageControl = currentPage.CreatePageControl();
                    // A null control is treated as a failure, so the error panel shows this
                    // message with its stack trace.
                    if (pageControl == null)
                        throw new Exception("CreatePageControl() returned a null control.");
                }
                catch (Exception e)
                {
                    ViewLoadErrorPanel errorPanel = new ViewLoadErrorPanel();
                    errorPanel.ErrorText = e.Message + Environment.NewLine + Environment.NewLine + e.StackTrace;
                    pageControl = errorPanel;
                }
                // The control is added hidden and filling the panel; it becomes visible below,
                // after the page is prepared.
                pageControls.Add(currentPage, pageControl);
                pageControl.Dock = DockStyle.Fill;
                pageControl.Visible = false;
                pageContentPanel.Controls.Add(pageControl);
            }
            // Theme and culture are applied on every show, since the page may have missed changes
            // while hidden; this also re-reads the banner text.
            if (theme != null)
                ThemeChanged(theme);
            UICultureChanged(uiCulture);
            currentPage.ShowPage(null);

            Control control = pageControls[currentPage];
            control.Visible = true;
            // The panel scrolls when it is smaller than the page's minimum size.
            pageContentPanel.AutoScrollMinSize = control.MinimumSize;
            currentVisiblePage = currentPage;
        }

        private bool HideCurrentPage()
        {
            if (currentVisiblePage == null)
                return true;
            // HidePage returning false vetoes the switch, and the control stays visible.
            if (!currentVisiblePage.HidePage())
                return false;
            Control control;
            if (pageControls.TryGetValue(currentVisiblePage, out control))
                control.Visible = false;
            currentVisiblePage = null;
            return true;
        }

        private void RefreshText()
        {
            Text = currentPage != null ? currentPage.Title : "";
        }

        private void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null property name, by the INotifyPropertyChanged convention, means every property
            // may have changed, the title included.
            if (sender == currentPage && (e.PropertyName == "Title" || e.PropertyName == null))
                RefreshText();
        }

        private void OnMenuClicked(object sender, EventArgs e)
        {
            // Built on each click, so the items follow the current pages, titles and check mark.
            ContextMenuStrip menu = new ContextMenuStrip();
            if (theme != null)
                menu.Renderer = new ThemedContextMenuStripRenderer(theme);
            foreach (IDialogPage page in pages)
            {
                if (page is PageSelectorSeparator)
                {
                    menu.Items.Add(new ToolStripSeparator());
                    continue;
                }
                ToolStripMenuItem item = new ToolStripMenuItem(page.Title);
                item.Checked = page == currentPage;
                // A copy per iteration, so each item's handler shows its own page.
                IDialogPage target = page;
                item.Click += delegate { ShowPage(target); };
                menu.Items.Add(item);
            }
            menu.Show(this, new Point(0, Height));
        }
    }
}
