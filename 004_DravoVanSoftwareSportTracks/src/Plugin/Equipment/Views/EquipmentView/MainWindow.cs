/*
 * Hosts the equipment view: an equipment list on top, and below it a left column with a fixed
 * summary page plus banner-selected pages, and a right column of banner-selected pages. The window
 * is the selection provider for every detail page, forwarding the list's selection and its change
 * event. Setup runs through setters: the constructor builds the built-in pages, OwningView appends
 * plugin pages, Application passes the application to pages and subscribes to unit and logbook
 * changes, and Preferences attaches controllers for list layout and splitter positions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;

using System.ComponentModel;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Pages;
using DravoVanSoftware.SportTracks.UI.Views;
using DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Actions;
using DravoVanSoftware.SportTracks.Plugin.Equipment.Preferences;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView
{
  internal class MainWindow : UserControl, IViewMainWindow, ISelectionProvider
  {
    IApplication application;
    EquipmentItemDetailInfoPage detailInfoPage;
    EquipmentItemImportSettingsPage importSettingsPage;
    EquipmentItemCustomFieldsPage customFieldsPage;
    EquipmentItemPhotoPage photoPage;
    EquipmentItemHistoryPage historyPage;
    /// <summary>
    /// Every detail page, built-in and plugin, so theme, culture and application changes can be
    /// sent out in one loop; the constructor replaces this list with a fixed-size array.
    /// </summary>
    IList<IDetailPage> allDetailPages = new List<IDetailPage>();

    public MainWindow()
    {
      InitializeComponent();

      // Create instances of the other pages
      detailInfoPage = new EquipmentItemDetailInfoPage();
      importSettingsPage = new EquipmentItemImportSettingsPage();
      customFieldsPage = new EquipmentItemCustomFieldsPage();
      photoPage = new EquipmentItemPhotoPage();
      historyPage = new EquipmentItemHistoryPage();

      // Set up the selection providers to tell the other pages
      // which equipment item is selected
      summaryInfoPage.SelectionProvider = this;
      detailInfoPage.SelectionProvider = this;
      importSettingsPage.SelectionProvider = this;
      customFieldsPage.SelectionProvider = this;
      photoPage.SelectionProvider = this;
      historyPage.SelectionProvider = this;

      equipmentList.KeyDown += new KeyEventHandler(equipmentList_KeyDown);
      // Re-raised with the list as sender; the null check covers the case of no subscribers.
      equipmentList.SelectedItemsChanged += delegate(object sender, EventArgs e)
      {
        if (SelectedItemsChanged != null)
          SelectedItemsChanged(sender, e);
      };

      leftSideBanner.PageContentPanel = leftSidePagesContainer;
      leftSideBanner.Pages = new IDialogPage[] { detailInfoPage, importSettingsPage, customFieldsPage };
      rightSideBanner.PageContentPanel = rightSidePagesContainer;
      rightSideBanner.Pages = new IDialogPage[] { photoPage, historyPage };

      // The summary page is listed here although it sits outside both banners, so it still gets
      // theme and culture updates.
      allDetailPages = new IDetailPage[] { summaryInfoPage, detailInfoPage, importSettingsPage, customFieldsPage, photoPage, historyPage };
    }
        public virtual IEquipmentView OwningView
        {
            set
            {
                // The constructor left allDetailPages as an array, which cannot grow, so it is
                // copied into a List before AddPluginPages appends to it.
                allDetailPages = new List<IDetailPage>(allDetailPages);
                AddPluginPages(leftSideBanner, ExtendDetailPagesManager.Instance.GetEquipmentDetailPages(value, ExtendViewDetailPages.Location.LeftSide), null);
                AddPluginPages(rightSideBanner, ExtendDetailPagesManager.Instance.GetEquipmentDetailPages(value, ExtendViewDetailPages.Location.RightSide), null);
            }
        }

        /// <summary>
        /// Rebuilds the banner's page list with plugin pages appended and one separator before the
        /// first of them; for example built-in pages [A, B] with plugin pages [P, Q] become [A, B,
        /// separator, P, Q], while an empty plugin list leaves the pages as they were. Each plugin
        /// page is also added to allDetailPages and starts not maximized.
        /// </summary>
        private void AddPluginPages(PageSelectorBanner pageSelectorBanner, IList<IDetailPage> pluginDetailPages, PropertyChangedEventHandler pagePropertyChangedHandler)
        {
            IList<IDialogPage> pages = new List<IDialogPage>(pageSelectorBanner.Pages);
            // Becomes true once the separator has been added, so later plugin pages do not add
            // another.
            bool firstPluginPage = false;
            foreach (IDetailPage p in pluginDetailPages)
            {
                if (!firstPluginPage)
                {
                    firstPluginPage = true;
                    pages.Add(new PageSelectorBanner.PageSelectorSeparator());
                }
                pages.Add(p);
                allDetailPages.Add(p);
                p.PageMaximized = false;
                if (pagePropertyChangedHandler != null)
                {
                    p.PropertyChanged += pagePropertyChangedHandler;
                }
            }
            pageSelectorBanner.Pages = pages;
        }

    public virtual IApplication Application
    {
      set
      {
        application = value;
        equipmentList.DistanceUnits = application.SystemPreferences.DistanceUnits;
        equipmentList.Logbook = application.Logbook;

        // Only pages already in allDetailPages at this point receive the application, so plugin
        // pages added by a later OwningView set are not reached here.
        foreach (IDetailPage page in allDetailPages)
        {
          if (page is EquipmentItemsDetailPage)
            ((EquipmentItemsDetailPage)page).Application = value;
        }

        application.SystemPreferences.PropertyChanged += new PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
        application.PropertyChanged += new PropertyChangedEventHandler(application_PropertyChanged);
      }
    }

    /// <summary>
    /// The two bookmark parts act independently: an id selects an equipment item, and a pageid
    /// opens the matching page in whichever banner contains it.
    /// </summary>
    public virtual void ShowPage(string bookmark)
    {
      ViewBookmarkParameters queryParams = ViewBookmarkParameters.FromString(bookmark);
      IEquipmentItem equipItem = BookmarkItem(queryParams);
      if (equipItem != null)
      {
        SetSelectedEquipmentItem(equipItem);

        if (queryParams.HasParam("mode"))
        {
          string mode = queryParams.ParamValue("mode");
          if (mode == "add")
          {
            ItemAdded();
          }
        }
      }

      // Runs after ItemAdded, so a pageid in an add bookmark overrides the first-page reset; e.g.
      // id plus mode=add plus a matching pageid ends on that page.
      IDialogPage page = BookmarkPage(leftSideBanner.Pages, queryParams);
      if (page != null)
        leftSideBanner.CurrentPage = page;

      page = BookmarkPage(rightSideBanner.Pages, queryParams);
      if (page != null)
        rightSideBanner.CurrentPage = page;
    }

    public virtual bool HidePage()
    {
      return true;
    }

    public virtual void ThemeChanged(ITheme visualTheme)
    {
      equipmentList.ThemeChanged(visualTheme);

      leftSideBanner.ThemeChanged(visualTheme);
      rightSideBanner.ThemeChanged(visualTheme);

      // Every detail page is cast to IDialogPage, so each page in allDetailPages must implement it
      // or this throws InvalidCastException; UICultureChanged relies on the same rule.
      foreach (IDetailPage page in allDetailPages)
        ((IDialogPage)page).ThemeChanged(visualTheme);
    }

    public virtual void UICultureChanged(System.Globalization.CultureInfo culture)
    {
      equipmentList.UICultureChanged(culture);

      leftSideBanner.UICultureChanged(culture);
      rightSideBanner.UICultureChanged(culture);

      foreach (IDetailPage page in allDetailPages)
        ((IDialogPage)page).UICultureChanged(culture);
    }

    #region ISelectionProvider Members

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual System.Collections.IList SelectedItems
    {
      get
      {
        return equipmentList.SelectedItems;
      }
      set
      {
        equipmentList.SelectedItems = value;
      }
    }

    public event EventHandler SelectedItemsChanged;

    #endregion

    /// <summary>
    /// Resets each banner to its first page, if it has any, then moves focus to the first tab stop
    /// inside the summary page, descending into nested controls and wrapping.
    /// </summary>
    public virtual void ItemAdded()
    {
      if (leftSideBanner.Pages.Count > 0)
        leftSideBanner.CurrentPage = leftSideBanner.Pages[0];
      if (rightSideBanner.Pages.Count > 0)
        rightSideBanner.CurrentPage = rightSideBanner.Pages[0];

      summaryInfoPage.SelectNextControl(null, true, true, true, true);
    }

    internal EquipmentPreferences Preferences
    {
      set
      {
        // The tree-list controller is not kept in a field; its event subscriptions on the list and
        // preferences keep it reachable, and it unhooks itself when the list is disposed.
        EquipmentPreferences prefs = value;
        // Save divider positions as they're moved
        new SplitContainerController(mainSplitContainer, prefs.EquipmentView.List, "Height");
        new SplitContainerController(bottomSplitContainer, prefs.EquipmentView, "DetailWidth");
        // Save configured tree list info
        new EquipmentTreeListController(equipmentList, prefs.EquipmentView.List);

        historyPage.Preferences = value;
      }
    }

    private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "DistanceUnits")
        equipmentList.DistanceUnits = application.SystemPreferences.DistanceUnits;
    }


    private void application_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Logbook")
        equipmentList.Logbook = application.Logbook;
    }
    private void equipmentList_KeyDown(object sender, KeyEventArgs e)
    {
      // Delete runs the remove-item action against this window's selection, but only once
      // Application has been set.
      if (e.KeyCode == Keys.Delete)
      {
        if (application != null)
        {
          RemoveEquipmentItemAction action = new RemoveEquipmentItemAction(application, this);
          action.Run(Rectangle.Empty);
        }
      }
    }

    private void SetSelectedEquipmentItem(IEquipmentItem item)
    {
      // A null item leaves the current selection unchanged; otherwise the selection is replaced by
      // that single item.
      if (item == null)
      {
        return;
      }
      SelectedItems = new object[] { item };
    }

    /// <summary>
    /// Returns the first logbook equipment item whose ReferenceId matches the id parameter ignoring
    /// case, or null when there is no logbook, no id parameter or no match. Application must
    /// already be set, since its Logbook is read unconditionally.
    /// </summary>
    private IEquipmentItem BookmarkItem(ViewBookmarkParameters bookmarkParams)
    {
      if (application.Logbook != null)
      {
        if (bookmarkParams.HasParam("id"))
        {
          // find id "builtin:xxx"
          string matchstr = bookmarkParams.ParamValue("id");
          foreach (IEquipmentItem item in application.Logbook.Equipment)
          {
            if (item.ReferenceId.Equals(matchstr, StringComparison.InvariantCultureIgnoreCase))
            {
              return item;
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Searches one banner's pages for a detail page whose Id, as a string, matches pageid ignoring
    /// case; separators and other non-detail pages fail the as-cast and are skipped.
    /// </summary>
    private IDialogPage BookmarkPage(IList<IDialogPage> pages, ViewBookmarkParameters bookmarkParams)
    {

      if (bookmarkParams.HasParam("pageid"))
      {
        string matchstr = bookmarkParams.ParamValue("pageid");
        foreach (IDialogPage obj in pages)
        {
          IDetailPage page = obj as IDetailPage;
          if (page != null)
          {
            if (page.Id.ToString().Equals(matchstr, StringComparison.InvariantCultureIgnoreCase))
            {
              return page;
            }
          }
        }
      }
      return null;
    }

    #region Component Designer generated code

    private IContainer components = null;
    private SplitContainer mainSplitContainer;
    private EquipmentList equipmentList;
    private SplitContainer bottomSplitContainer;
    private EquipmentItemSummaryInfoPage summaryInfoPage;
    protected PageSelectorBanner leftSideBanner;
    private System.Windows.Forms.Panel leftSidePagesContainer;
    private System.Windows.Forms.Panel rightSidePagesContainer;
    protected PageSelectorBanner rightSideBanner;

    protected override void Dispose(bool disposing)
    {
      // components is never assigned in InitializeComponent, so only the base disposal runs here.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Puts the list in the top panel, which keeps its height when the window resizes, and in the
    /// bottom split stacks the left banner, summary page and left page container top to bottom,
    /// with the right banner above the right container.
    /// </summary>
    private void InitializeComponent()
    {
      mainSplitContainer = new SplitContainer();
      equipmentList = new EquipmentList();
      bottomSplitContainer = new SplitContainer();
      leftSidePagesContainer = new System.Windows.Forms.Panel();
      leftSideBanner = new PageSelectorBanner();
      summaryInfoPage = new EquipmentItemSummaryInfoPage();
      rightSidePagesContainer = new System.Windows.Forms.Panel();
      rightSideBanner = new PageSelectorBanner();
      mainSplitContainer.Panel1.SuspendLayout();
      mainSplitContainer.Panel2.SuspendLayout();
      mainSplitContainer.SuspendLayout();
      bottomSplitContainer.Panel1.SuspendLayout();
      bottomSplitContainer.Panel2.SuspendLayout();
      bottomSplitContainer.SuspendLayout();
      SuspendLayout();
      // 
      // mainSplitContainer
      // 
      mainSplitContainer.Dock = DockStyle.Fill;
      mainSplitContainer.FixedPanel = FixedPanel.Panel1;
      mainSplitContainer.Location = new Point(0, 0);
      mainSplitContainer.Name = "mainSplitContainer";
      mainSplitContainer.Orientation = Orientation.Horizontal;
      mainSplitContainer.Panel1.Controls.Add(equipmentList);
      mainSplitContainer.Panel2.Controls.Add(bottomSplitContainer);
      mainSplitContainer.Size = new Size(800, 600);
      mainSplitContainer.SplitterDistance = 300;
      mainSplitContainer.SplitterWidth = 3;
      mainSplitContainer.TabIndex = 0;
      // 
      // equipmentList
      // 
      equipmentList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      equipmentList.BackColor = Color.Transparent;
      equipmentList.Border = ControlBorder.Style.SmallRoundShadow;
      equipmentList.CheckBoxes = false;
      equipmentList.DefaultIndent = 15;
      equipmentList.DefaultRowHeight = -1;
      equipmentList.GroupBy = "";
      equipmentList.HeaderRowHeight = 21;
      equipmentList.Location = new Point(0, 0);
      equipmentList.MultiSelect = true;
      equipmentList.Name = "equipmentList";
      equipmentList.NumHeaderRows = TreeList.HeaderRows.Auto;
      equipmentList.NumLockedColumns = 0;
      equipmentList.RowAlternatingColors = true;
      equipmentList.RowHotlightColor = Color.FromArgb(200, 49, 106, 197);
      equipmentList.RowHotlightColorText = SystemColors.HighlightText;
      equipmentList.RowHotlightMouse = false;
      equipmentList.RowSelectedColor = SystemColors.Highlight;
      equipmentList.RowSelectedColorText = SystemColors.HighlightText;
      equipmentList.RowSeparatorLines = true;
      equipmentList.ShowLines = false;
      equipmentList.ShowPlusMinus = true;
      equipmentList.SimpleMultiSelect = false;
      equipmentList.Size = new Size(800, 300);
      equipmentList.SortAscend = true;
      equipmentList.SortColumn = "";
      equipmentList.TabIndex = 0;
      // 
      // bottomSplitContainer
      // 
      bottomSplitContainer.Dock = DockStyle.Fill;
      bottomSplitContainer.FixedPanel = FixedPanel.Panel1;
      bottomSplitContainer.Location = new Point(0, 0);
      bottomSplitContainer.Name = "bottomSplitContainer";
      bottomSplitContainer.Panel1.Controls.Add(leftSidePagesContainer);
      bottomSplitContainer.Panel1.Controls.Add(leftSideBanner);
      bottomSplitContainer.Panel1.Controls.Add(summaryInfoPage);
      bottomSplitContainer.Panel1MinSize = 300;
      bottomSplitContainer.Panel2.Controls.Add(rightSidePagesContainer);
      bottomSplitContainer.Panel2.Controls.Add(rightSideBanner);
      bottomSplitContainer.Size = new Size(800, 297);
      bottomSplitContainer.SplitterDistance = 300;
      bottomSplitContainer.SplitterWidth = 3;
      bottomSplitContainer.TabIndex = 0;
      // 
      // leftSidePagesContainer
      // 
      leftSidePagesContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      leftSidePagesContainer.AutoScroll = true;
      leftSidePagesContainer.Location = new Point(0, 94);
      leftSidePagesContainer.Name = "leftSidePagesContainer";
      leftSidePagesContainer.Size = new Size(300, 203);
      leftSidePagesContainer.TabIndex = 2;
      // 
      // leftSideBanner
      // 
      leftSideBanner.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      leftSideBanner.BackColor = Color.Transparent;
      leftSideBanner.HasMenuButton = true;
      leftSideBanner.Location = new Point(0, 0);
      leftSideBanner.Name = "leftSideBanner";
      leftSideBanner.RightToLeft = RightToLeft.No;
      leftSideBanner.Size = new Size(300, 24);
      leftSideBanner.Style = ActionBanner.BannerStyle.Header1;
      leftSideBanner.TabIndex = 1;
      leftSideBanner.UseStyleFont = true;
      // 
      // summaryInfoPage
      // 
      summaryInfoPage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      summaryInfoPage.Location = new Point(0, 27);
      summaryInfoPage.Name = "summaryInfoPage";
      summaryInfoPage.Size = new Size(300, 64);
      summaryInfoPage.TabIndex = 0;
      // 
      // rightSidePagesContainer
      // 
      rightSidePagesContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      rightSidePagesContainer.AutoScroll = true;
      rightSidePagesContainer.Location = new Point(0, 27);
      rightSidePagesContainer.Name = "rightSidePagesContainer";
      rightSidePagesContainer.Size = new Size(497, 270);
      rightSidePagesContainer.TabIndex = 4;
      // 
      // rightSideBanner
      // 
      rightSideBanner.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      rightSideBanner.BackColor = Color.Transparent;
      rightSideBanner.HasMenuButton = true;
      rightSideBanner.Location = new Point(0, 0);
      rightSideBanner.Name = "rightSideBanner";
      rightSideBanner.RightToLeft = RightToLeft.No;
      rightSideBanner.Size = new Size(497, 24);
      rightSideBanner.Style = ActionBanner.BannerStyle.Header1;
      rightSideBanner.TabIndex = 3;
      rightSideBanner.UseStyleFont = true;
      // 
      // MainWindow
      // 
      AutoScaleMode = AutoScaleMode.None;
      Controls.Add(mainSplitContainer);
      Name = "MainWindow";
      Size = new Size(800, 600);
      mainSplitContainer.Panel1.ResumeLayout(false);
      mainSplitContainer.Panel2.ResumeLayout(false);
      mainSplitContainer.ResumeLayout(false);
      bottomSplitContainer.Panel1.ResumeLayout(false);
      bottomSplitContainer.Panel2.ResumeLayout(false);
      bottomSplitContainer.ResumeLayout(false);
      ResumeLayout(false);
    }

    #endregion

    private class EquipmentTreeListController : ConfiguredTreeListPreferencesController
    {
      EquipmentList equipmentTreeList;
      EquipmentListPreferences equipmentPreferences;

      public EquipmentTreeListController(EquipmentList treeList, EquipmentListPreferences preferences)
        : base(treeList, preferences)
      {
        // Set initial values that depend on default values in preferences
        equipmentTreeList = treeList;
        equipmentPreferences = preferences;
        // Derived fields are set only after the base constructor has run, so the image size is
        // pushed here; the base class's private SetInitialControlValues is a separate method and
        // has already applied the shared properties.
        SetInitialControlValues();

        // Hook-up event handlers for UI changes that impact preferences
        equipmentTreeList.ImageSizeChanged += new EventHandler(OnTreeListImageSizeChanged);

        // Unhook event handlers at disposal
        equipmentTreeList.Disposed += delegate(System.Object sender, System.EventArgs e)
        {
          // Only the image-size handler is removed here; the base class's own Disposed handler
          // unhooks the rest.
          equipmentTreeList.ImageSizeChanged -= OnTreeListImageSizeChanged;
        };
      }

      protected override void OnPreferencesPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
        base.OnPreferencesPropertyChanged(sender, e);
        // The base method's early return only exits itself, so the guard is checked again before
        // handling ImageSize.
        if (IgnorePropertyChange)
          return;
        switch (e.PropertyName)
        {
          case "ImageSize":
            equipmentTreeList.ImageSize = equipmentPreferences.ImageSize;
            break;
        }
      }

      protected virtual void OnTreeListImageSizeChanged(object sender, EventArgs e)
      {
        bool oldIgnore = IgnorePropertyChange;
        try
        {
          IgnorePropertyChange = true;
          equipmentPreferences.ImageSize = equipmentTreeList.ImageSize;
        }
        finally
        {
          IgnorePropertyChange = oldIgnore;
        }
      }

      private void SetInitialControlValues()
      {
        equipmentTreeList.ImageSize = equipmentPreferences.ImageSize;
      }
    }
  }
}
