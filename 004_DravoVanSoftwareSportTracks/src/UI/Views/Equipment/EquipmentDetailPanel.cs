/*
 * Shows one equipment item across a split view: the left side holds a details pages panel, and on
 * the right a banner picks between a history page and a photo page shown in a content panel below
 * it. Showing an item, a group or nothing all go through SetEquipmentItem, which hands the same
 * item, or null, to the left panel and to every right-side page. Theme and culture changes go only
 * to the left panel and the banner. A data change redraws the left panel and then each right-side
 * page. Splitter moves are passed on to listeners as DetailSplitterMoved.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Controls;

namespace DravoVanSoftware.SportTracks.UI.Views.Equipment
{
    /// <summary>
    /// Lower part of the equipment view: the item's details and their pages on the left (Panel1),
    /// the history and photo pages on the right (Panel2). Every page shows the same item.
    /// </summary>
    internal class EquipmentDetailPanel : UserControl
    {
        private SplitContainer splitContainerMain;
        private EquipmentDetailPagesPanel panelDetailPages;
        private PageSelectorBanner bannerPage;
        private System.Windows.Forms.Panel panelPages;
        /// <summary>
        /// The right-side pages; the same instances are given to the banner, so the banner's pages
        /// are the ones that receive the item and refreshes.
        /// </summary>
        private IList<IEquipmentDetailPage> pages = new List<IEquipmentDetailPage>();

        public EquipmentDetailPanel()
        {
            InitializeComponent();
            // Hooked after InitializeComponent because the split container exists only from then
            // on.
            splitContainerMain.SplitterMoved += new SplitterEventHandler(splitContainerMain_SplitterMoved);

            bannerPage.PageContentPanel = panelPages;
            pages.Add(new EquipmentPage_History());
            pages.Add(new EquipmentPage_Photo());
            // An IList<IEquipmentDetailPage> cannot be used as an IList<IDialogPage>, because
            // generic lists are not covariant, so the pages are copied into a new list of the
            // wider type.
            IList<IDialogPage> dialogPages = new List<IDialogPage>();
            foreach (IEquipmentDetailPage page in pages)
                dialogPages.Add(page);
            bannerPage.Pages = dialogPages;
        }

        /// <summary>
        /// Width of the details side in pixels; resizing the control changes only the right side.
        /// </summary>
        public int DetailWidth
        {
            get { return splitContainerMain.SplitterDistance; }
            set { splitContainerMain.SplitterDistance = value; }
        }

        public event SplitterEventHandler DetailSplitterMoved;

        public void ThemeChanged(ITheme visualTheme)
        {
            panelDetailPages.ThemeChanged(visualTheme);
            bannerPage.ThemeChanged(visualTheme);
        }

        public void UICultureChanged(CultureInfo culture)
        {
            panelDetailPages.UICultureChanged(culture);
            bannerPage.UICultureChanged(culture);
        }

        public void ShowEquipmentItem(IEquipmentItem item)
        {
            SetEquipmentItem(item);
        }

        /// <summary>
        /// A group has no single item to edit, so the pages show none.
        /// </summary>
        public void ShowEquipmentItemGroup(GroupedEquipmentItems group)
        {
            SetEquipmentItem(null);
        }

        public void ClearAll()
        {
            SetEquipmentItem(null);
        }

        /// <summary>
        /// Moves to the details page with the model selected, for a newly added item.
        /// </summary>
        public void AddedItem()
        {
            panelDetailPages.AddedItem();
        }

        /// <summary>
        /// Redraws every page from the item shown; any changed property can show on several pages.
        /// </summary>
        public void DataChanged(IList<string> propertiesSet)
        {
            panelDetailPages.RefreshPage();
            foreach (IEquipmentDetailPage page in pages)
                page.RefreshPage();
        }

        private void SetEquipmentItem(IEquipmentItem item)
        {
            panelDetailPages.EquipmentItem = item;
            foreach (IEquipmentDetailPage page in pages)
                page.EquipmentItem = item;
        }

        private void splitContainerMain_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // With no subscribers the event delegate is null, and invoking it would throw a
            // NullReferenceException.
            if (DetailSplitterMoved != null)
                DetailSplitterMoved(this, e);
        }

        /// <summary>
        /// Layout is suspended while the controls are set up, so it is computed once at the end.
        /// panelPages is added to Panel2 before bannerPage, so the Top-docked banner is laid out
        /// first and the Fill-docked page panel takes the space below it.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainerMain = new SplitContainer();
            this.panelDetailPages = new EquipmentDetailPagesPanel();
            this.bannerPage = new PageSelectorBanner();
            this.panelPages = new System.Windows.Forms.Panel();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.Dock = DockStyle.Fill;
            this.splitContainerMain.FixedPanel = FixedPanel.Panel1;
            this.splitContainerMain.Location = new Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            this.splitContainerMain.Panel1.Controls.Add(this.panelDetailPages);
            this.splitContainerMain.Panel2.Controls.Add(this.panelPages);
            this.splitContainerMain.Panel2.Controls.Add(this.bannerPage);
            this.splitContainerMain.Size = new Size(700, 334);
            this.splitContainerMain.SplitterDistance = 300;
            this.splitContainerMain.SplitterWidth = 3;
            this.splitContainerMain.TabIndex = 0;
            // 
            // panelDetailPages
            // 
            this.panelDetailPages.Dock = DockStyle.Fill;
            this.panelDetailPages.Location = new Point(0, 0);
            this.panelDetailPages.Name = "panelDetailPages";
            this.panelDetailPages.TabIndex = 0;
            // 
            // bannerPage
            // 
            this.bannerPage.BackColor = Color.Transparent;
            this.bannerPage.Dock = DockStyle.Top;
            this.bannerPage.HasMenuButton = true;
            this.bannerPage.Name = "bannerPage";
            this.bannerPage.Size = new Size(397, 24);
            this.bannerPage.Style = ActionBanner.BannerStyle.Standard;
            this.bannerPage.TabIndex = 0;
            this.bannerPage.UseStyleFont = true;
            // 
            // panelPages
            // 
            this.panelPages.AutoScroll = true;
            this.panelPages.Dock = DockStyle.Fill;
            this.panelPages.Name = "panelPages";
            this.panelPages.TabIndex = 1;
            // 
            // EquipmentDetailPanel
            // 
            this.Controls.Add(this.splitContainerMain);
            this.Name = "EquipmentDetailPanel";
            this.Size = new Size(700, 334);
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            this.splitContainerMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
