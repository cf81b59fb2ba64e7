/*
 * Hosts a settings screen with a tree of settings pages on the left and, on the right, the
 * selected page plus a status strip. Setting RootSettingPages wraps each page and its sub-pages in
 * an adapter, builds a tree node for each, indexes the nodes by page Id and selects the first
 * root. A tree selection change makes the navigation manager show that adapter, then refreshes the
 * status strip. Bookmarks of the form "PageId=<guid>" select a page directly. Adapters pass on
 * their page's PropertyChanged events, so renames repaint the tree and status changes resize the
 * status row; the adapter list, the Id map and the tree rows are rebuilt and cleared together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.UI.Controls;

namespace DravoVanSoftware.SportTracks.UI.Views
{
    internal class SettingPagesPanel : UserControl, IViewMainWindow
    {
        /// <summary>
        /// Shows the chosen page adapter inside panelSettingPage, which the constructor assigns as
        /// its content panel.
        /// </summary>
        private ViewNavigationManager navigationManager = new ViewNavigationManager();
        /// <summary>
        /// Holds every adapter created for the tree, so RemoveSettingPages can unhook and dispose
        /// each one.
        /// </summary>
        private IList<SettingsPageViewAdapter> pages =
            new List<SettingsPageViewAdapter>();
        /// <summary>
        /// Maps page Id to tree node for bookmark lookups; two pages with the same Id anywhere in
        /// the tree make Dictionary.Add throw while building.
        /// </summary>
        private IDictionary<Guid, TreeListNode> pageTreeNodesByPageId =
            new Dictionary<Guid, TreeListNode>();
        private bool pageBorder = true;
        
        public SettingPagesPanel()
        {
            InitializeComponent();
            navigationManager.ViewContentPanel = panelSettingPage;
            pagesTree.Columns.Add(new Column());
            pagesTree.SelectedItemsChanged += new EventHandler(OnPagesTreeSelectedChanged);
        }

        /// <summary>
        /// Returns an empty string, not null, when no page is selected.
        /// </summary>
        public string PageName
        {
            get
            {
                if (CurrentSettingPage != null)
                    return CurrentSettingPage.PageName;
                else
                    return "";
            }
        }

        public event EventHandler CurrentPageChanged;

        public void ThemeChanged(ITheme visualTheme)
        {
            ControlUtils.ThemeChanged<Control>(visualTheme, pagesTree, panelRight);
            navigationManager.ThemeChanged(visualTheme);
            panelStatus.ThemeChanged(visualTheme);
        }

        public void UICultureChanged(CultureInfo culture)
        {
            pagesTree.Invalidate();
            navigationManager.UICultureChanged(culture);
        }

        /// <summary>
        /// Selects the page named by the bookmark's PageId, then hands the whole bookmark to
        /// whatever page is current. That page is the previously selected one when the Id is
        /// missing, malformed or unknown.
        /// </summary>
        public void ShowPage(string bookmark)
        {
            ShowSettingPage(GetPageIdFromBookmark(bookmark));
            if (CurrentSettingPage != null)
                CurrentSettingPage.ShowPage(bookmark);
            RefreshPageStatus();
        }

        public bool HidePage()
	    {
		    // Returns true when no page is shown; otherwise it returns the current page's own
		    // answer.
		    return CurrentSettingPage == null || CurrentSettingPage.HidePage();
	    }

        public bool PageBorder
        {
            get
            {
                return pageBorder;
            }
            set
            {
                // Returns early on an unchanged value, so the border and padding are not
                // reapplied.
                if (pageBorder == value) return;

                pageBorder = value;
                panelRight.Border = pageBorder ? ControlBorder.Style.RoundShadow : ControlBorder.Style.None;
                // The 8-pixel padding matches the padding set for the bordered style at
                // construction.
                panelRight.Padding =
                    pageBorder ? new Padding(8,8,8,8) : new Padding(0,0,0,0);
            }
        }

        /// <summary>
        /// Replaces the whole tree: old adapters are first unhooked and disposed, and null counts
        /// as an empty list. The first root, if any, is selected, and the root nodes are then
        /// passed to SetExpanded with true.
        /// </summary>
        protected IList<ISettingsPage> RootSettingPages
        {
            set
            {
                RemoveSettingPages();
                if (value == null)
                   value = new List<ISettingsPage>();
                IList<TreeListNode> rootNodes = new List<TreeListNode>();
                AddSettingPages(value, null, rootNodes);
                pagesTree.RowData = rootNodes;
                if (rootNodes.Count > 0)
                    pagesTree.Selected = new object[] { rootNodes[0] };
                pagesTree.SetExpanded(rootNodes, true, true);
            }
        }

        private SettingsPageViewAdapter CurrentSettingPage
        {
            get
            {
                // Takes the first TreeListNode among the selected items. Every node's Element is
                // an adapter built in AddSettingPages, so the cast holds.
                TreeListNode node = DravoVanSoftware.Common.Visuals.Util.CollectionUtils.GetFirstItemOfType<TreeListNode>(pagesTree.SelectedItems);
                if (node == null)
                    return null;
                else
                    return (SettingsPageViewAdapter) node.Element;
            }
        }

        private void OnSettingPagePropertyChanged(
            object sender, PropertyChangedEventArgs e)
        {
            // A rename repaints the tree labels and raises CurrentPageChanged even when the
            // renamed page is not the current one. A status change always refreshes the strip for
            // the current page, whichever page sent it.
            switch (e.PropertyName)
            {
                case "PageName":
                    pagesTree.Invalidate();
                    OnCurrentSettingPageChanged();
                    break;
                case "Status":
                    RefreshPageStatus();
                    break;
            }
        }

        private void OnPagesTreeSelectedChanged(object sender, EventArgs e)
        {
            IView selectedPage = CurrentSettingPage;
            // Re-selecting the page that is already shown does nothing, so the page is not
            // replaced and shown again.
            if (selectedPage != null && selectedPage != navigationManager.CurrentView)
            {
                navigationManager.ReplaceCurrentView(selectedPage, null);
                // Null means no bookmark; ShowPage(string) forwards a real bookmark separately
                // after this.
                selectedPage.ShowPage(null);
                RefreshPageStatus();
                OnCurrentSettingPageChanged();
            }
        }

        private void OnCurrentSettingPageChanged()
        {
            if (CurrentPageChanged != null)
            {
                CurrentPageChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Parses an '&amp;'-separated list of key=value pairs, e.g. "x=1&amp;PageId=abc" yields
        /// "abc". Pairs without exactly one '=' are skipped, the key match is case-sensitive, and a
        /// later PageId overrides an earlier one. Returns null when no PageId is present.
        /// </summary>
        private string GetPageIdFromBookmark(string bookmark)
        {
            string pageId = null;
            if (bookmark != null)
            {
                string[] keyValues = bookmark.Split('&');
                foreach (string keyValue in keyValues)
                {
                    string[] entry = keyValue.Split('=');
                    if (entry.Length == 2)
                    {
                        if (entry[0] == "PageId")
                            pageId = entry[1];
                    }
                }
            }
            return pageId;
        }

        private void ShowSettingPage(string pageId)
        {
            // A null Id leaves the selection unchanged.
            if (pageId == null) return;
            try
            {
                // A string not in Guid format makes this constructor throw, and the empty catch
                // swallows it; an Id that is well formed but unknown is also ignored.
                Guid id = new Guid(pageId);
                if (pageTreeNodesByPageId.ContainsKey(id))
                    pagesTree.Selected = new object[] { pageTreeNodesByPageId[id] };
            }
            catch { }
        }

        private void RemoveSettingPages()
        {
            foreach (SettingsPageViewAdapter pageView in pages)
            {
                // Unhooks before Dispose so that adapters being discarded no longer call back into
                // this panel.
                pageView.PropertyChanged -=
                    new PropertyChangedEventHandler(OnSettingPagePropertyChanged);
                pageView.Dispose();
            }
            pages.Clear();
            pageTreeNodesByPageId.Clear();
            // Clears the tree rows so that no node refers to a disposed adapter.
            pagesTree.RowData = null;
        }

        /// <summary>
        /// Works depth-first: each page is wrapped, subscribed, added to the caller's child list,
        /// the adapter list and the Id map, and then its sub-pages are added under its node. A page
        /// with no sub-pages, or a null list of them, ends the recursion.
        /// </summary>
        private void AddSettingPages(
            IList<ISettingsPage> settingPages,
	        TreeListNode parent,
            IList<TreeListNode> children)
        {
            foreach (ISettingsPage settingsPage in settingPages)
            {
                SettingsPageViewAdapter viewAdapter =
                    new SettingsPageViewAdapter(settingsPage);
                viewAdapter.PropertyChanged +=
		            new PropertyChangedEventHandler(OnSettingPagePropertyChanged);
		        TreeListNode node = new TreeListNode(parent, viewAdapter);
                children.Add(node);
                pages.Add(viewAdapter);
                pageTreeNodesByPageId.Add(viewAdapter.Id, node);
                if (settingsPage.SubPages != null && settingsPage.SubPages.Count > 0)
                    AddSettingPages(settingsPage.SubPages, node, node.Children);
            }
        }

        private void RefreshPageStatus()
        {
            if (CurrentSettingPage == null)
                return;

            // Row 1 of the page layout holds the status strip. It gets its 34-pixel height only
            // when the status has a non-empty message; a null status or an empty message collapses
            // the row to 0.
            IPageStatus status = CurrentSettingPage.Status;
            panelStatus.SetPageStatus(status);
            bool visible = status != null && status.Message != null && status.Message.Length > 0;
            pageTableLayoutPanel.RowStyles[1].Height = visible ? 34 : 0;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.panelRight = new DravoVanSoftware.Common.Visuals.Panel();
            this.pageTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.panelStatus = new DravoVanSoftware.SportTracks.UI.Views.PageStatusPanel();
            this.panelSettingPage = new DravoVanSoftware.SportTracks.UI.Controls.PagePanel();
            this.pagesTree = new DravoVanSoftware.Common.Visuals.TreeList();
            this.mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.panelRight.SuspendLayout();
            this.pageTableLayoutPanel.SuspendLayout();
            this.mainTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelRight
            // 
            this.panelRight.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelRight.BackColor = System.Drawing.Color.Transparent;
            this.panelRight.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.RoundShadow;
            this.panelRight.BorderColor = System.Drawing.Color.Gray;
            this.panelRight.Controls.Add(this.pageTableLayoutPanel);
            this.panelRight.HeadingBackColor = System.Drawing.Color.LightBlue;
            this.panelRight.HeadingFont = null;
            this.panelRight.HeadingLeftMargin = 0;
            this.panelRight.HeadingText = null;
            this.panelRight.HeadingTextColor = System.Drawing.Color.Black;
            this.panelRight.HeadingTopMargin = 3;
            this.panelRight.Location = new System.Drawing.Point(191, 0);
            this.panelRight.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.panelRight.Name = "panelRight";
            this.panelRight.Padding = new System.Windows.Forms.Padding(8, 8, 8, 8);
            this.panelRight.Size = new System.Drawing.Size(547, 495);
            this.panelRight.TabIndex = 6;
            // 
            // pageTableLayoutPanel
            // 
            this.pageTableLayoutPanel.ColumnCount = 1;
            this.pageTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pageTableLayoutPanel.Controls.Add(this.panelStatus, 0, 1);
            this.pageTableLayoutPanel.Controls.Add(this.panelSettingPage, 0, 0);
            this.pageTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pageTableLayoutPanel.Location = new System.Drawing.Point(8, 8);
            this.pageTableLayoutPanel.Name = "pageTableLayoutPanel";
            this.pageTableLayoutPanel.RowCount = 2;
            this.pageTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pageTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.pageTableLayoutPanel.Size = new System.Drawing.Size(531, 479);
            this.pageTableLayoutPanel.TabIndex = 3;
            // 
            // panelStatus
            // 
            this.panelStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelStatus.BackColor = System.Drawing.Color.Transparent;
            this.panelStatus.Location = new System.Drawing.Point(0, 445);
            this.panelStatus.Margin = new System.Windows.Forms.Padding(0);
            this.panelStatus.Name = "panelStatus";
            this.panelStatus.Size = new System.Drawing.Size(531, 34);
            this.panelStatus.TabIndex = 1;
            // 
            // panelSettingPage
            // 
            this.panelSettingPage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelSettingPage.Location = new System.Drawing.Point(0, 0);
            this.panelSettingPage.Margin = new System.Windows.Forms.Padding(0);
            this.panelSettingPage.Name = "panelSettingPage";
            this.panelSettingPage.Size = new System.Drawing.Size(531, 445);
            this.panelSettingPage.TabIndex = 2;
            // 
            // pagesTree
            // 
            this.pagesTree.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.pagesTree.BackColor = System.Drawing.Color.Transparent;
            this.pagesTree.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.Inset;
            this.pagesTree.CheckBoxes = false;
            this.pagesTree.DefaultIndent = 15;
            this.pagesTree.DefaultRowHeight = -1;
            this.pagesTree.HeaderRowHeight = 21;
            this.pagesTree.Location = new System.Drawing.Point(0, 0);
            this.pagesTree.Margin = new System.Windows.Forms.Padding(0);
            this.pagesTree.MultiSelect = false;
            this.pagesTree.Name = "pagesTree";
            this.pagesTree.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.None;
            this.pagesTree.NumLockedColumns = 0;
            this.pagesTree.RowAlternatingColors = false;
            this.pagesTree.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(94)))), ((int)(((byte)(168)))));
            this.pagesTree.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
            this.pagesTree.RowHotlightMouse = true;
            this.pagesTree.RowSelectedColor = System.Drawing.SystemColors.Highlight;
            this.pagesTree.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
            this.pagesTree.RowSeparatorLines = false;
            this.pagesTree.ShowLines = false;
            this.pagesTree.ShowPlusMinus = true;
            this.pagesTree.SimpleMultiSelect = false;
            this.pagesTree.Size = new System.Drawing.Size(188, 495);
            this.pagesTree.TabIndex = 5;
            // 
            // mainTableLayoutPanel
            // 
            this.mainTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mainTableLayoutPanel.ColumnCount = 2;
            this.mainTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 188F));
            this.mainTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.mainTableLayoutPanel.Controls.Add(this.pagesTree, 0, 0);
            this.mainTableLayoutPanel.Controls.Add(this.panelRight, 1, 0);
            this.mainTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.mainTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.mainTableLayoutPanel.Name = "mainTableLayoutPanel";
            this.mainTableLayoutPanel.RowCount = 1;
            this.mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainTableLayoutPanel.Size = new System.Drawing.Size(738, 495);
            this.mainTableLayoutPanel.TabIndex = 7;
            // 
            // SettingPagesPanel
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.mainTableLayoutPanel);
            this.Name = "SettingPagesPanel";
            this.Size = new System.Drawing.Size(738, 495);
            this.panelRight.ResumeLayout(false);
            this.pageTableLayoutPanel.ResumeLayout(false);
            this.mainTableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components = null;
        private DravoVanSoftware.Common.Visuals.TreeList pagesTree;
        private DravoVanSoftware.Common.Visuals.Panel panelRight;
        private PageStatusPanel panelStatus;
        private DravoVanSoftware.SportTracks.UI.Controls.PagePanel panelSettingPage;
        private System.Windows.Forms.TableLayoutPanel mainTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel pageTableLayoutPanel;

        /// <summary>
        /// Lets an ISettingsPage be shown as an IView. Title, Id, SubPages, PageName, Status and
        /// the page lifecycle calls go to the wrapped page; the other IView members return fixed
        /// values. The constructor subscribes to the page's PropertyChanged and Dispose removes
        /// that subscription. Forwarded events keep the page as sender.
        /// </summary>
        private class SettingsPageViewAdapter : IView, ISettingsPage
        {
            private ISettingsPage page;
            
            public SettingsPageViewAdapter(ISettingsPage page)
            {
                this.page = page;
                page.PropertyChanged +=
                    new PropertyChangedEventHandler(OnPagePropertyChanged);
            }

            public override string ToString()
            {
                return PageName;
            }

            #region IView Members

            public string Title
            {
                get { return page.Title; }
            }

            public string SubTitle
            {
                // There is never a subtitle, so SubTitleHyperlink is false and SubTitleClicked
                // does nothing.
                get { return null; }
            }

            public string TasksHeading
            {
                // The tasks heading repeats the page name.
                get { return PageName; }
            }

            public IList<IAction> Actions
            {
                // Returns a new empty list on every read; settings pages offer no actions.
                get { return new List<IAction>(); }
            }

            public bool SubTitleHyperlink
            {
                get { return false; }
            }

            public void SubTitleClicked(Rectangle subTitleRect) { }

            #endregion

            #region IDialogPage Members

            public Control CreatePageControl()
            {
                return page.CreatePageControl();
            }

            public void ShowPage(string bookmark)
            {
                page.ShowPage(bookmark);
            }

            public bool HidePage()
            {
                return page.HidePage();
            }

            public void ThemeChanged(ITheme visualTheme)
            {
                page.ThemeChanged(visualTheme);
            }

            public void UICultureChanged(CultureInfo culture)
            {
                page.UICultureChanged(culture);
            }

            #endregion

            #region ISettingsPage Members

            public Guid Id
            {
                get { return page.Id; }
            }

            public IList<ISettingsPage> SubPages
            {
                get { return page.SubPages; }
            }
            #endregion

            #region IDialogPage Members


            public string PageName
            {
                get { return page.PageName; }
            }

            public IPageStatus Status
            {
                get { return page.Status; }
            }

            #endregion

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Only detaches from the wrapped page; the page itself is not disposed here.
            /// </summary>
            public void Dispose()
            {
                page.PropertyChanged -=
                    new PropertyChangedEventHandler(OnPagePropertyChanged);
            }

            private void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Does nothing while no handler is attached, so page events before the panel
                // subscribes are dropped.
                if (PropertyChanged != null)
                    PropertyChanged(sender, e);
            }
        }
    }
}
