/*
 * A WinForms control that shows the logbook's activity categories as a tree and lets the user add,
 * remove and reorder them, with a banner of detail pages below for the selected category. The
 * constructor builds the layout, wires the tree and button events, puts the built-in details page
 * first among the banner pages, and loads the logbook from the application instance. Most changes
 * funnel through RefreshControls, which reloads the tree and then recomputes which buttons are
 * enabled from the selected category. Status, ShowPage and HidePage are forwarded to whichever
 * banner page is current, if it is an IDetailPage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.Util;

using CollectionUtils = DravoVanSoftware.SportTracks.Util.CollectionUtils;
namespace DravoVanSoftware.SportTracks.UI.Views.Categories.Page {
   /// <summary>
   /// Acts as its own page control: CreatePageControl returns this instance, and it raises
   /// PropertyChanged for "Status" when a category name is edited.
   /// </summary>
   class ActivityCategoriesPage : UserControl, IActivityCategoryView, INotifyPropertyChanged {
      #region Designer
      private System.ComponentModel.IContainer components;
      private DravoVanSoftware.Common.Visuals.TreeList categoriesTreeList;
      private System.Windows.Forms.Panel categoryDetailPanel;
      private System.Windows.Forms.Panel categoryListPanel;
      private DravoVanSoftware.SportTracks.UI.Controls.PageSelectorBanner detailBanner;
      private DravoVanSoftware.Common.Visuals.Button addButton;
      private DravoVanSoftware.Common.Visuals.Button moveDownButton;
      private DravoVanSoftware.Common.Visuals.Button moveUpButton;
      private DravoVanSoftware.Common.Visuals.Button removeButton;
      private System.Windows.Forms.ToolTip toolTip;
      private System.Windows.Forms.Panel buttonsPanel;
      private System.Windows.Forms.Panel pagesContainer;

      /// <summary>
      /// Disposes the designer container, which owns the tooltip, only on an explicit dispose; the
      /// base control then disposes its child controls.
      /// </summary>
      protected override void Dispose(bool disposing) {
         if (disposing) {
            if(components != null) {
               components.Dispose();
            }
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Layout: the list panel fills the space above the detail panel, which is docked to the
      /// bottom; the tree sits below a 25 pixel strip of right-anchored buttons.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         this.categoriesTreeList = new DravoVanSoftware.Common.Visuals.TreeList();
         this.categoryDetailPanel = new System.Windows.Forms.Panel();
         this.detailBanner = new DravoVanSoftware.SportTracks.UI.Controls.PageSelectorBanner();
         this.categoryListPanel = new System.Windows.Forms.Panel();
         this.buttonsPanel = new System.Windows.Forms.Panel();
         this.addButton = new DravoVanSoftware.Common.Visuals.Button();
         this.moveDownButton = new DravoVanSoftware.Common.Visuals.Button();
         this.removeButton = new DravoVanSoftware.Common.Visuals.Button();
         this.moveUpButton = new DravoVanSoftware.Common.Visuals.Button();
         this.toolTip = new System.Windows.Forms.ToolTip(this.components);
         this.pagesContainer = new System.Windows.Forms.Panel();
         this.categoryDetailPanel.SuspendLayout();
         this.categoryListPanel.SuspendLayout();
         this.buttonsPanel.SuspendLayout();
         this.SuspendLayout();
         // 
         // categoriesTreeList
         // 
         this.categoriesTreeList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right));
         this.categoriesTreeList.BackColor = System.Drawing.Color.Transparent;
         this.categoriesTreeList.Border = ((DravoVanSoftware.Common.Visuals.ControlBorder.Style)(((DravoVanSoftware.Common.Visuals.ControlBorder.Style.Etched | DravoVanSoftware.Common.Visuals.ControlBorder.Style.Highlight) 
            | DravoVanSoftware.Common.Visuals.ControlBorder.Style.Threed)));
         this.categoriesTreeList.CheckBoxes = false;
         this.categoriesTreeList.DefaultIndent = 15;
         this.categoriesTreeList.DefaultRowHeight = -1;
         this.categoriesTreeList.HeaderRowHeight = 21;
         this.categoriesTreeList.Location = new System.Drawing.Point(0, 25);
         this.categoriesTreeList.MultiSelect = false;
         this.categoriesTreeList.Name = "categoriesTreeList";
         this.categoriesTreeList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Zero;
         this.categoriesTreeList.NumLockedColumns = 0;
         this.categoriesTreeList.RowAlternatingColors = false;
         this.categoriesTreeList.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(94)))), ((int)(((byte)(168)))));
         this.categoriesTreeList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
         this.categoriesTreeList.RowHotlightMouse = true;
         this.categoriesTreeList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
         this.categoriesTreeList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
         this.categoriesTreeList.RowSeparatorLines = false;
         this.categoriesTreeList.ShowLines = false;
         this.categoriesTreeList.ShowPlusMinus = false;
         this.categoriesTreeList.SimpleMultiSelect = false;
         this.categoriesTreeList.Size = new System.Drawing.Size(450, 136);
         this.categoriesTreeList.TabIndex = 0;
         // 
         // categoryDetailPanel
         // 
         this.categoryDetailPanel.Controls.Add(this.pagesContainer);
         this.categoryDetailPanel.Controls.Add(this.detailBanner);
         this.categoryDetailPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
         this.categoryDetailPanel.Location = new System.Drawing.Point(0, 165);
         this.categoryDetailPanel.Name = "panelCategoryDetail";
         this.categoryDetailPanel.Size = new System.Drawing.Size(450, 258);
         this.categoryDetailPanel.TabIndex = 7;
         // 
         // detailBanner
         // 
         this.detailBanner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.detailBanner.BackColor = System.Drawing.Color.Transparent;
         this.detailBanner.HasMenuButton = false;
         this.detailBanner.Location = new System.Drawing.Point(0, 0);
         this.detailBanner.Name = "detailBanner";
         this.detailBanner.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.detailBanner.Size = new System.Drawing.Size(450, 22);
         this.detailBanner.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.UseHeaderControl;
         this.detailBanner.TabIndex = 5;
         this.detailBanner.Text = "Category Details";
         this.detailBanner.UseStyleFont = true;
         // 
         // categoryListPanel
         // 
         this.categoryListPanel.Controls.Add(this.buttonsPanel);
         this.categoryListPanel.Controls.Add(this.categoriesTreeList);
         this.categoryListPanel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.categoryListPanel.Location = new System.Drawing.Point(0, 0);
         this.categoryListPanel.Name = "panelCategoryList";
         this.categoryListPanel.Size = new System.Drawing.Size(450, 165);
         this.categoryListPanel.TabIndex = 8;
         // 
         // buttonsPanel
         // 
         this.buttonsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.buttonsPanel.Controls.Add(this.addButton);
         this.buttonsPanel.Controls.Add(this.moveDownButton);
         this.buttonsPanel.Controls.Add(this.removeButton);
         this.buttonsPanel.Controls.Add(this.moveUpButton);
         this.buttonsPanel.Location = new System.Drawing.Point(0, 0);
         this.buttonsPanel.Name = "buttonsPanel";
         this.buttonsPanel.Size = new System.Drawing.Size(450, 25);
         this.buttonsPanel.TabIndex = 5;
         // 
         // addButton
         // 
         this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.addButton.BackColor = System.Drawing.Color.Transparent;
         this.addButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
         this.addButton.CenterImage = null;
         this.addButton.DialogResult = System.Windows.Forms.DialogResult.None;
         this.addButton.HyperlinkStyle = false;
         this.addButton.ImageMargin = 2;
         this.addButton.LeftImage = null;
         this.addButton.Location = new System.Drawing.Point(344, 0);
         this.addButton.Name = "addButton";
         this.addButton.PushStyle = true;
         this.addButton.RightImage = null;
         this.addButton.Size = new System.Drawing.Size(106, 23);
         this.addButton.TabIndex = 4;
         this.addButton.Text = "Add Category";
         this.addButton.TextAlign = System.Drawing.StringAlignment.Near;
         this.addButton.TextLeftMargin = 2;
         this.addButton.TextRightMargin = 2;
         // 
         // moveDownButton
         // 
         this.moveDownButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.moveDownButton.BackColor = System.Drawing.Color.Transparent;
         this.moveDownButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
         this.moveDownButton.CenterImage = null;
         this.moveDownButton.DialogResult = System.Windows.Forms.DialogResult.None;
         this.moveDownButton.HyperlinkStyle = false;
         this.moveDownButton.ImageMargin = 2;
         this.moveDownButton.LeftImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MoveDown;
         this.moveDownButton.Location = new System.Drawing.Point(283, 0);
         this.moveDownButton.Name = "moveDownButton";
         this.moveDownButton.PushStyle = true;
         this.moveDownButton.RightImage = null;
         this.moveDownButton.Size = new System.Drawing.Size(23, 23);
         this.moveDownButton.TabIndex = 2;
         this.moveDownButton.TextAlign = System.Drawing.StringAlignment.Near;
         this.moveDownButton.TextLeftMargin = 2;
         this.moveDownButton.TextRightMargin = 2;
         // 
         // removeButton
         // 
         this.removeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.removeButton.BackColor = System.Drawing.Color.Transparent;
         this.removeButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
         this.removeButton.CenterImage = null;
         this.removeButton.DialogResult = System.Windows.Forms.DialogResult.None;
         this.removeButton.HyperlinkStyle = false;
         this.removeButton.ImageMargin = 2;
         this.removeButton.LeftImage = null;
         this.removeButton.Location = new System.Drawing.Point(315, 0);
         this.removeButton.Name = "removeButton";
         this.removeButton.PushStyle = true;
         this.removeButton.RightImage = null;
         this.removeButton.Size = new System.Drawing.Size(23, 23);
         this.removeButton.TabIndex = 3;
         this.removeButton.TextAlign = System.Drawing.StringAlignment.Near;
         this.removeButton.TextLeftMargin = 2;
         this.removeButton.TextRightMargin = 2;
         // 
         // moveUpButton
         // 
         this.moveUpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.moveUpButton.BackColor = System.Drawing.Color.Transparent;
         this.moveUpButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
         this.moveUpButton.CenterImage = null;
         this.moveUpButton.DialogResult = System.Windows.Forms.DialogResult.None;
         this.moveUpButton.HyperlinkStyle = false;
         this.moveUpButton.ImageMargin = 2;
         this.moveUpButton.LeftImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MoveUp;
         this.moveUpButton.Location = new System.Drawing.Point(257, 0);
         this.moveUpButton.Name = "moveUpButton";
         this.moveUpButton.PushStyle = true;
         this.moveUpButton.RightImage = null;
         this.moveUpButton.Size = new System.Drawing.Size(23, 23);
         this.moveUpButton.TabIndex = 1;
         this.moveUpButton.TextAlign = System.Drawing.StringAlignment.Near;
         this.moveUpButton.TextLeftMargin = 2;
         this.moveUpButton.TextRightMargin = 2;
         // 
         // pagesContainer
         // 
         this.pagesContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.pagesContainer.Location = new System.Drawing.Point(0, 28);
         this.pagesContainer.Margin = new System.Windows.Forms.Padding(0);
         this.pagesContainer.Name = "pagesContainer";
         this.pagesContainer.Size = new System.Drawing.Size(450, 230);
         this.pagesContainer.TabIndex = 6;
         // 
         // ActivityCategoriesPage
         // 
         this.BackColor = System.Drawing.Color.Transparent;
         this.Controls.Add(this.categoryListPanel);
         this.Controls.Add(this.categoryDetailPanel);
         this.MaximumSize = new System.Drawing.Size(500, 533);
         this.MinimumSize = new System.Drawing.Size(450, 390);
         this.Name = "ActivityCategoriesPage";
         this.Size = new System.Drawing.Size(450, 423);
         this.categoryDetailPanel.ResumeLayout(false);
         this.categoryListPanel.ResumeLayout(false);
         this.buttonsPanel.ResumeLayout(false);
         this.ResumeLayout(false);
      }
      #endregion

      /// <summary>
      /// The controls that receive theme changes; the constructor replaces this empty list with a
      /// fixed array.
      /// </summary>
      IList<Control> allControls = new List<Control>();

      private ILogbook logbook;
      /// <summary>
      /// Typed view of the tree list's selection that exposes only IActivityCategory items.
      /// </summary>
      private ISelectionProvider<IActivityCategory> selectionProvider;
      private ActivityCategoryDetailsPage activityCategoryDetailsPage;

      public ActivityCategoriesPage() {
         InitializeComponent();

         // The details page must exist before it is added to the banner pages and before its
         // events are subscribed further down.
         activityCategoryDetailsPage = new ActivityCategoryDetailsPage();
         selectionProvider = new ActivityCategorySelectionProvider(this.categoriesTreeList);

         removeButton.LeftImage = DravoVanSoftware.Common.Visuals.CommonResources.Images.Delete16;
         addButton.LeftImage = DravoVanSoftware.Common.Visuals.CommonResources.Images.DocumentAdd16;

         // With no application instance the control still builds, but the tree stays empty until
         // Logbook is set.
         if (Application.Instance != null)
            Application.Instance.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnApplicationPropertyChanged);
         categoriesTreeList.Columns.Add(new Common.Visuals.TreeList.Column("Name", null, 0, System.Drawing.StringAlignment.Near));
         categoriesTreeList.ContentProvider = new ActivityCategoryContentProvider();
         categoriesTreeList.SelectedItemsChanged += new EventHandler(this.OnCategoriesTreeSelectedItemsChanged);
         categoriesTreeList.ShowPlusMinus = false;

         moveUpButton.Click += new EventHandler(this.OnMoveUpButtonClick);
         moveDownButton.Click += new EventHandler(this.OnMoveDownButtonClick);
         removeButton.Click += new EventHandler(this.OnRemoveButtonClick);
         addButton.Click += new EventHandler(this.OnAddButtonClick);

         // The built-in details page goes first, then any extension pages, which receive this
         // view.
         List<IDialogPage> detailPages = new List<IDialogPage>();
         detailPages.Add(activityCategoryDetailsPage);
         foreach (IDialogPage page in ExtendDetailPagesManager.Instance.GetActivityCategoryDetailPages(this)) {
            detailPages.Add(page);
         }
         this.detailBanner.PageContentPanel = this.pagesContainer;
         this.detailBanner.Pages = detailPages;

         activityCategoryDetailsPage.CategoryParentChanged += new EventHandler(this.OnCategoryParentChanged);
         activityCategoryDetailsPage.CategoryNameEdited += new EventHandler(this.OnCategoryNameEdited);
         activityCategoryDetailsPage.Application = Application.Instance;
         // The details page is given the raw tree list rather than the typed selectionProvider
         // wrapper.
         activityCategoryDetailsPage.SelectionProvider = this.categoriesTreeList;

         allControls = new Control[] { categoriesTreeList, moveUpButton, moveDownButton, removeButton, addButton,
            detailBanner };

         // Assigning through the Logbook setter also runs RefreshControls, so the tree is filled
         // during construction.
         if (Application.Instance != null) {
            Logbook = Application.Instance.Logbook;
         }
      }

      public static Guid ViewId {
         get {
            // A fixed GUID, so the view keeps the same identity on every run; Id returns the same
            // value.
            return new Guid("4eb33fe0-d8d7-11db-9705-005056c00008");
         }
      }

      #region IActivityCategoryView Members
      public Guid Id {
         get {
            return ViewId;
         }
      }

      public IList<ISettingsPage> SubPages {
         get {
            return null;
         }
      }

      public string PageName {
         get {
            return SportTracks.Properties.Resources.UI_Views_Categories_Page_ActivityCategoriesPage_Title;
         }
      }

      public string Title {
         get {
            return PageName;
         }
      }

      public Control CreatePageControl() {
         return this;
      }

      /// <summary>
      /// Null when the current banner page is not an IDetailPage.
      /// </summary>
      public IPageStatus Status {
         get {
            if (DetailsPage != null)
               return DetailsPage.Status;
            else
               return null;
         }
      }

      /// <summary>
      /// Reloads the tree first so changes made to the logbook while the page was hidden are shown,
      /// then passes the bookmark to the current detail page.
      /// </summary>
      public void ShowPage(string bookmark) {
         RefreshControls();
         if (DetailsPage != null)
            DetailsPage.ShowPage(bookmark);
      }

      public bool HidePage() {
         // With no detail page hiding is always allowed; otherwise the detail page decides and can
         // return false to keep the page shown.
         return (DetailsPage == null) ? true : DetailsPage.HidePage();
      }

      public void ThemeChanged(ITheme visualTheme) {
         ControlUtils.ThemeChanged(visualTheme, allControls);
      }

      /// <summary>
      /// After the Add label changes, the four buttons are repacked in the Right direction so their
      /// positions follow the new text width.
      /// </summary>
      public void UICultureChanged(CultureInfo culture) {
         toolTip.SetToolTip(moveUpButton, CommonResources.Text.ActionMoveUp);
         toolTip.SetToolTip(moveDownButton, CommonResources.Text.ActionMoveDown);
         toolTip.SetToolTip(removeButton, CommonResources.Text.ActionRemove);

         addButton.Text = SportTracks.Properties.Resources.UI_Views_Categories_Page_ActivityCategoriesPage_btnAdd_Text;

         ControlPackManager<Control> buttonPacker = new ControlPackManager<Control>(new Control[] { moveUpButton, moveDownButton, removeButton, addButton });
         buttonPacker.PackDirection = ControlPackManager<Control>.Direction.Right;
         buttonPacker.PackControls();

         RefreshControls();

         detailBanner.UICultureChanged(culture);
      }

      public ISelectionProvider<IActivityCategory> SelectionProvider {
         get {
            return selectionProvider;
         }
      }
      #endregion


      #region INotifyPropertyChanged Members
      public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
      #endregion

      /// <summary>
      /// Every assignment, including the same logbook again, reloads the tree and button states.
      /// </summary>
      protected virtual ILogbook Logbook {
         get {
            return logbook;
         }
         set {
            logbook = value;
            RefreshControls();
         }
      }

      protected IDetailPage DetailsPage {
         get {
            return this.detailBanner.CurrentPage as IDetailPage;
         }
      }

      #region Controls
      protected virtual IActivityCategory SelectedActivityCategory {
         get {
            // Copies the typed selection into a list for GetSingleItemOfType; every caller here
            // treats a null result as nothing to act on.
            return CollectionUtils.GetSingleItemOfType<IActivityCategory>(new List<IActivityCategory>(selectionProvider.SelectedItems));
         }
      }

      protected virtual void RefreshControls() {
         RefreshActivityCategoriesTree();
         RefreshButtonState();
      }

      /// <summary>
      /// EndUpdate runs only when BeginUpdate returned true, so the pairing stays balanced when
      /// this runs inside the batch opened by RefreshControlsAndSelectActivityCategory.
      /// </summary>
      protected virtual void RefreshActivityCategoriesTree() {
         bool bChanges = false;
         try {
            bChanges = categoriesTreeList.BeginUpdate();
            if (logbook != null) {
               categoriesTreeList.RowData = logbook.ActivityCategories;
               // Every node that has children is expanded, so the whole hierarchy is visible.
               categoriesTreeList.Expanded = ControlUtils.GetAllNodesWithChildren(categoriesTreeList.RowData, categoriesTreeList.ContentProvider);
               // With nothing selected and at least one category, the first top-level category is
               // selected; with an empty list the selection stays empty and the buttons below end
               // up disabled.
               if (categoriesTreeList.SelectedItems == null || (categoriesTreeList.SelectedItems.Count == 0 && logbook.ActivityCategories.Count > 0)) {
                  categoriesTreeList.SelectedItems = new object[] { logbook.ActivityCategories[0] };
               }
            } else {
               categoriesTreeList.RowData = null;
            }
         } finally {
            if (bChanges)
               categoriesTreeList.EndUpdate();
         }
      }

      /// <summary>
      /// Moving is only possible within the parent's subcategory list, so a category with no parent
      /// can move neither up nor down. Example: at index 0 of 3, canMoveUp is false and canMoveDown
      /// is true (0 &lt; 2); at index 2, up is true and down is false.
      /// </summary>
      protected virtual void RefreshButtonState() {
         IActivityCategory selectedCategory = SelectedActivityCategory;
         bool canMoveUp = false, canMoveDown = false;
         if (selectedCategory != null) {
            IActivityCategoryList list = (selectedCategory.Parent != null && selectedCategory.Parent.SubCategories != null) ?
            selectedCategory.Parent.SubCategories : null;

            if (list != null) {
               canMoveUp = (list.IndexOf(selectedCategory) > 0);
               canMoveDown = (list.IndexOf(selectedCategory) < list.Count - 1);
            }
         }

         // Add needs a selection because the new category becomes a child of it.
         addButton.Enabled = selectedCategory != null;
         // The two categories with the MyCategories and MyFriendsCategories reference ids can
         // never be removed.
         removeButton.Enabled = selectedCategory != null && selectedCategory.ReferenceId != ActivityCategory.MyCategories_ID
            && selectedCategory.ReferenceId != ActivityCategory.MyFriendsCategories_ID;
         moveUpButton.Enabled = canMoveUp;
         moveDownButton.Enabled = canMoveDown;
      }
      #endregion

      /// <summary>
      /// Only a change of the "Logbook" property reloads the page.
      /// </summary>
      protected virtual void OnApplicationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
         if (e.PropertyName == "Logbook") {
            Logbook = Application.Instance.Logbook;
         }
      }

      #region Event handlers
      private void OnPropertyChanged(string propertyName) {
         if (PropertyChanged != null)
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
      }

      private void OnCategoriesTreeSelectedItemsChanged(object sender, EventArgs e) {
         RefreshButtonState();
      }

      /// <summary>
      /// Treats a "Name" property change like an edit made in the details page.
      /// </summary>
      protected virtual void OnActivityCategoryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
         if (e.PropertyName == "Name") {
            OnCategoryNameEdited(sender, new EventArgs());
         }
      }

      protected virtual void OnCategoryParentChanged(object sender, EventArgs e) {
         RefreshActivityCategoriesTree();
      }

      /// <summary>
      /// A rename only repaints the tree rather than reloading it, then tells listeners that Status
      /// may have changed.
      /// </summary>
      protected virtual void OnCategoryNameEdited(object sender, EventArgs e) {
         categoriesTreeList.Invalidate();
         OnPropertyChanged("Status");
      }

      /// <summary>
      /// MoveUp reports whether the order changed; the controls are refreshed only in that case.
      /// </summary>
      protected virtual void OnMoveUpButtonClick(object sender, EventArgs e) {
         IActivityCategory category = SelectedActivityCategory;
         if (category == null || category.Parent == null)
            return;

         if (category.Parent.SubCategories.MoveUp(category)) {
            RefreshControls();
         }
      }

      protected virtual void OnMoveDownButtonClick(object sender, EventArgs e) {
         IActivityCategory category = SelectedActivityCategory;
         if (category == null || category.Parent == null)
            return;

         if (category.Parent.SubCategories.MoveDown(category)) {
            RefreshControls();
         }
      }

      /// <summary>
      /// Activities in the category are first moved to its parent after an OK/Cancel prompt; with
      /// none affected a Yes/No prompt is used instead. Then the category is cleared from equipment
      /// prefill lists and removed from its parent.
      /// </summary>
      protected virtual void OnRemoveButtonClick(object sender, EventArgs e) {
         IActivityCategory cat = SelectedActivityCategory;
         if (cat == null)
            return;

         IList<IActivity> activities = ActivityCategory.ActivitiesForCategory(logbook.Activities, cat, true);
         if (activities.Count > 0) {
            string parentName = "";
            // The single and multiple prompts differ only in wording; both are formatted with the
            // parent's name, not the activity count.
            if (activities.Count == 1) {
               parentName = string.Format(SportTracks.Properties.Resources.UI_Views_Categories_Page_ActivityCategoriesPage_Prompt_RemoveSingle_Text, cat.Parent.Name);
            } else {
               parentName = string.Format(SportTracks.Properties.Resources.UI_Views_Categories_Page_ActivityCategoriesPage_Prompt_RemoveMultiple_Text, cat.Parent.Name);
            }

            DialogResult result = Common.Visuals.MessageDialog.Show(parentName,
               SportTracks.Properties.Resources.Common_Prompt_ConfirmRemove_Title, MessageBoxButtons.OKCancel,
               MessageBoxIcon.Exclamation);
            if (result == DialogResult.Cancel)
               return;
            
            foreach (IActivity activity in activities) {
               activity.Category = cat.Parent;
            }
         } else { // when no activities affected, simply see if they really want to delete
            if (MessageDialog.Show(SportTracks.Properties.Resources.Common_Prompt_ConfirmRemove_Message,
               SportTracks.Properties.Resources.Common_Prompt_ConfirmRemove_Title,
               MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
               return;
         }

         RemovePrefillCategories(cat, this.logbook.Equipment);

         // The next selection is found before removal, while the category is still in the tree.
         object next = categoriesTreeList.FindNextSelectedAfterDelete(cat);
         cat.Parent.SubCategories.Remove(cat);
         RefreshControlsAndSelectActivityCategory(next);
      }

      /// <summary>
      /// Adapter from the tree's untyped selection to IActivityCategory: the getter filters by
      /// type, the setter copies into an ArrayList, and change events are forwarded with the
      /// original sender.
      /// </summary>
      private class ActivityCategorySelectionProvider : ISelectionProvider<IActivityCategory> {
         public ActivityCategorySelectionProvider(ISelectionProvider selectionProvider) {
            this.selectionProvider = selectionProvider;
            this.selectionProvider.SelectedItemsChanged += delegate(object sender, EventArgs e) {
               if (SelectedItemsChanged != null) {
                  SelectedItemsChanged(sender, e);
               }
            };
         }

         public IList<IActivityCategory> SelectedItems {
            get {
               return CollectionUtils.GetItemsOfType<IActivityCategory>(selectionProvider.SelectedItems);
            }
            set {
               ArrayList selectedItems = new ArrayList();
               // A null value throws here, since foreach cannot enumerate null.
               foreach (IActivityCategory cat in value) {
                  selectedItems.Add(cat);
               }
               selectionProvider.SelectedItems = selectedItems;
            }
         }

         public event EventHandler SelectedItemsChanged;

         private ISelectionProvider selectionProvider;
      }

      /// <summary>
      /// Creates a child of the selected category with the default name, selects it, switches the
      /// banner to the details page and notifies that page of the new item.
      /// </summary>
      private void OnAddButtonClick(object sender, EventArgs e) {
         IActivityCategory parentCategory = SelectedActivityCategory;
         if (parentCategory == null)
            return;
         // The category is placed under its parent only by assigning Parent; no list insert
         // happens in this method.
         ActivityCategory newCategory = new Data.ActivityCategory(logbook, SportTracks.Properties.Resources.UI_Views_Categories_Page_ActivityCategoriesPage_NewCategory_Text);
         newCategory.Parent = parentCategory;

         RefreshControlsAndSelectActivityCategory(newCategory);

         detailBanner.CurrentPage = activityCategoryDetailsPage;
         activityCategoryDetailsPage.ItemAdded();
      }

      /// <summary>
      /// The selection is set and the controls refreshed inside one update batch, so the tree is
      /// redrawn once when the batch ends.
      /// </summary>
      protected void RefreshControlsAndSelectActivityCategory(object selection) {
         bool bChanges = false;
         try {
            bChanges = categoriesTreeList.BeginUpdate();
            categoriesTreeList.Selected = new object[] { selection };
            RefreshControls();
         } finally {
            if (bChanges)
               categoriesTreeList.EndUpdate();
         }
      }

      /// <summary>
      /// Walks the equipment tree: each item is cleared of the category and all its subcategories,
      /// then its subparts are handled the same way, to any depth.
      /// </summary>
      private void RemovePrefillCategories(IActivityCategory category, IEnumerable<IEquipmentItem> equipmentItems) {
         foreach (IEquipmentItem equipmentItem in equipmentItems) {
            RemovePrefillCategories(category, equipmentItem);
            equipmentItem.PrefillCategories.Remove(category);
            if (equipmentItem.SubParts.Count > 0) {
               RemovePrefillCategories(category, equipmentItem.SubParts);
            }
         }
      }

      /// <summary>
      /// Removes the category and, recursively, every descendant from one item's prefill list.
      /// Example: removing a category with one child and one grandchild removes all three entries
      /// from the item.
      /// </summary>
      private void RemovePrefillCategories(IActivityCategory category, IEquipmentItem equipmentItem) {
         equipmentItem.PrefillCategories.Remove(category);
         foreach (IActivityCategory subCategory in category.SubCategories) {
            RemovePrefillCategories(subCategory, equipmentItem);
         }
      }
      #endregion
   }
}
