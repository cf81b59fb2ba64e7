#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using TreeListNode = DravoVanSoftware.Common.Visuals.TreeList.TreeListNode;
using Column = DravoVanSoftware.Common.Visuals.TreeList.Column;

namespace DravoVanSoftware.SportTracks.UI.Controls
{

	internal partial class SettingsPagesPanel : UserControl
	{
		public SettingsPagesPanel()
		{
			InitializeComponent();
			navigationManager.ViewContentPanel = panelSettingPage;
			treePages.Columns.Add(new Column());
			// Attached before LoadSettingsPages selects the first node.
			treePages.SelectedChanged += new EventHandler(treePages_SelectedChanged);
			// RootPages is read here, during base construction, so an override runs before the
			// derived constructor body.
			LoadSettingsPages();
		}

		public IView CurrentPage
		{
			get
			{
				IList selection = treePages.Selected;
				// An empty selection yields null.
				if (selection.Count > 0 && selection[0] is TreeListNode)
				{
					return (IView)((TreeListNode)selection[0]).Element;
				}
				return null;
			}
		}

        #region Events
        public event EventHandler PageChange;
        #endregion

        /// <summary>
        /// Refresh the theme of the controls
        /// </summary>
        /// <param name="visualTheme">The new theme.</param>
        public void ThemeChanged(ITheme visualTheme)
        {
            panelRight.ThemeChanged(visualTheme);
            panel.BackColor = visualTheme.Control;
            navigationManager.ThemeChanged(visualTheme);
            treePages.ThemeChanged(visualTheme);
            panelStatus.ThemeChanged(visualTheme);
        }

        public void UICultureChanged(CultureInfo culture)
		{
			navigationManager.UICultureChanged(culture);
			// force a refresh of the treelist
			treePages.Refresh();
		}

		/// <summary>
		///  Show the specified page
		/// </summary>
		/// <param name="bookmark"></param>
		public void ShowPage(string bookmark)
		{
			// find pageId in bookmark as "PageId=[Guid]"
			string pageIdString = null;
			if (bookmark != null)
			{
				// Arguments are '&'-separated "key=value" pairs; the key match is case-sensitive,
				// and a pair containing a second '=' is skipped.
				string[] arguments = bookmark.Split(new char[] { '&' });
				foreach (string argument in arguments)
				{
					string[] keyvalue = argument.Split(new char[] { '=' });
					// If "PageId" appears more than once, the last one wins.
					if (keyvalue.Length == 2 && keyvalue[0] == "PageId")
						pageIdString = keyvalue[1];
				}
			}

			if (pageIdString != null)
			{
				try
				{
					// A malformed id throws here; the empty catch leaves the selection unchanged,
					// and the current page is still shown below.
					Guid pageId = new Guid(pageIdString);
					// RowData holds the node list from LoadSettingsPages; if RootPages was null it
					// stays null and the resulting exception is also swallowed.
					IList<TreeListNode> pageNodes = (IList<TreeListNode>)treePages.RowData;
					TreeListNode node = FindPageNodeById(pageNodes, pageId);
					if(node!=null) treePages.Selected = new object[] { node };
				}
				catch { }
			}

			// Runs even without a PageId or a matching node, re-showing whichever page is
			// selected.
			if (CurrentPage != null)
			{
				CurrentPage.ShowPage(null);
				SetPageStatus(CurrentPage.Status);
			}
		}

		/// <summary>
		/// Hide the current page. Return false if hiding page is not successfull (e.g. validation error)
		/// </summary>
		public bool HidePage()
		{
			// With no page selected, hiding always succeeds.
			return CurrentPage == null || CurrentPage.HidePage();
		}

		#region Virtual
		/// <summary>
		/// Return list of settings pages that serve as root settings pages.
		/// </summary>
		protected virtual IList<ISettingsPage> RootPages { get { return new ISettingsPage[] { }; } }
		#endregion

		/// <summary>
		/// Load the settings pages
		/// </summary>
		private void LoadSettingsPages()
		{
			IList<ISettingsPage> pages = RootPages;
			if (pages != null)
			{
				RegisterPagePropertyChanged(pages);

				IList<TreeListNode> successTreeNodes = new List<TreeListNode>();
				// Builds one node per page, nesting sub-page nodes under their parent.
				AddPageNodes(pages, null, successTreeNodes);

				treePages.RowData = successTreeNodes;
				if (successTreeNodes.Count > 0)
					treePages.Selected = new object[] { successTreeNodes[0] };

				// Expands every level so all sub-pages are visible from the start.
				treePages.SetExpanded(successTreeNodes, true, true);
			}
		}

        /// <summary>
        /// Set up event handler for all pages and its sub pages to listen for property changes.
        /// </summary>
        /// <param name="pages"></param>
        private void RegisterPagePropertyChanged(IList<ISettingsPage> pages)
        {
            foreach (ISettingsPage p in pages)
            {
                p.PropertyChanged += new PropertyChangedEventHandler(page_PropertyChanged);
                if (p.SubPages != null && p.SubPages.Count > 0)
                {
                    // Also set up event handler on sub pages
                    RegisterPagePropertyChanged(p.SubPages);
                }
            }
        }

		/// <summary>
		/// Add the pages to the tree
		/// </summary>
		/// <param name="pages"></param>
		/// <param name="parent"></param>
		/// <param name="children"></param>
		private void AddPageNodes(IList<ISettingsPage> pages, TreeListNode parent, IList<TreeListNode> children)
		{
			foreach (ISettingsPage page in pages)
			{
				TreeListNode currNode = new TreeListNode(parent, new ViewSettingsPageAdapter(Application.Instance, page));
				children.Add(currNode);
				if (page.SubPages != null && page.SubPages.Count > 0)
				{
					AddPageNodes(page.SubPages, currNode, currNode.Children);
				}
			}
		}

        private void page_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PageName")
            {
                treePages.Refresh();
                OnPageChange();
            }
            else if (e.PropertyName == "Title")
            {
                return;
            }
            else if (e.PropertyName == "Status")
            {
                // Reads the status from the view currently shown, not from the sender, so a Status
                // change on another page still refreshes only the current page's message.
                SetPageStatus(((IDialogPage)navigationManager.CurrentView).Status);
            }
        }

        #region TreeList management
        /// <summary>
        /// Selects a specified settings pages when selection chages in the settings page treeview.
        /// </summary>
        private void treePages_SelectedChanged(object sender, EventArgs e)
		{
			IView newPage = CurrentPage;
			// Reselecting the view already shown does nothing, so ShowPage is not repeated.
			if (newPage != null && newPage != navigationManager.CurrentView)
			{
				navigationManager.ReplaceCurrentView(newPage, null);
				newPage.ShowPage(null);
				SetPageStatus(CurrentPage.Status);
				OnPageChange();
			}
		}
		#endregion

		private void btnSaveChanges_Click(object sender, EventArgs e)
		{
		}

        /// <summary>
        /// Find the tree node that is the view of the page
        /// </summary>
        /// <param name="treeNodes">Tree nodes to look at</param>
        /// <param name="pageId">The Id of the page to locate</param>
        /// <returns></returns>
        private TreeListNode FindPageNodeById(IList<TreeListNode> treeNodes, Guid pageId)
        {
            foreach (TreeListNode n in treeNodes)
            {
                // Depth-first search; the first node whose view Id matches is returned.
                if (((IView)n.Element).Id.Equals(pageId))
                    return n;
                else if (n.Children.Count > 0)
                {
                    TreeListNode child = FindPageNodeById(n.Children, pageId);
                    if (child != null)
                        return child;
                }
            }
            return null;
        }

        #region Event handling
        private void OnPageChange()
        {
            if (PageChange != null)
                PageChange(this, new EventArgs());
        }
        #endregion

        private void SetPageStatus(IPageStatus status)
        {
            // A null status or an empty message collapses the status strip to zero height.
            if (status == null || status.Message == null || status.Message.Length == 0)
            {
                panelStatus.Height = 0;
            }
            else
            {
                panelStatus.SetPageStatus(status);
                // 34 pixels, slightly taller than the 31 set in the designer.
                panelStatus.Height = 34;
            }
        }

    }
}
