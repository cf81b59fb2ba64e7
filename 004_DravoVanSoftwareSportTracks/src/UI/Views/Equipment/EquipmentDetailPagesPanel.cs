/*
 * A WinForms panel that edits one equipment item's model, brand, purchase date and thumbnail
 * photo, and hosts further detail pages that a page-selector banner switches between. Setting
 * EquipmentItem hands the item to every page and fills the fields, while the text, date and image
 * handlers write each edit straight back to the item. The brand box's button opens a popup listing
 * the distinct brands already in the logbook. Thumbnails are loaded through ImageCache with a
 * callback, and the bIgnoreImageChange flag makes the ImageChanged handler ignore images the panel
 * sets itself, so refreshes are not taken as user edits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Plugin.Equipment;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Views.Browser;

namespace DravoVanSoftware.SportTracks.UI.Views.Equipment
{
	internal class EquipmentDetailPagesPanel : UserControl
	{
		public EquipmentDetailPagesPanel()
		{
            InitializeComponent();
			// The banner draws the selected page's content into panelPages, so the panel is
			// attached before Pages is assigned below.
			bannerPage.PageContentPanel = panelPages;
            btnSelectDatePurchased.CenterImage = CommonResources.Images.Calendar16;

			txtModel.TextChanged += new EventHandler(txtModel_TextChanged);
			txtBrand.TextChanged += new EventHandler(txtBrand_TextChanged);
			txtBrand.ButtonClick += new EventHandler(txtBrand_ButtonClick);
            txtDatePurchased.Validated += new EventHandler(txtDatePurchased_Validated);
            btnSelectDatePurchased.Click += new EventHandler(btnSelectDatePurchased_Click);
            selectorThumbnail.ImageChanged += new System.EventHandler(this.selectorThumbnail_ImageChanged);
            selectorThumbnail.ImageClicked += new System.EventHandler(this.selectorThumbnail_ImageClicked);

			// Order matters: AddedItem shows pages[0], so the details page must stay first.
			pages.Add(new EquipmentPage_Details());
			pages.Add(new EquipmentPage_ImportSettings());
			
			// The pages are copied into a new list because C# list interfaces are invariant, so an
			// IList<IEquipmentDetailPage> cannot be assigned where an IList<IDialogPage> is
			// expected.
			IList<IDialogPage> dialogPages = new List<IDialogPage>();
			foreach(IEquipmentDetailPage page in pages)
				dialogPages.Add(page);
			bannerPage.Pages = dialogPages;
		}

		public IEquipmentItem EquipmentItem
		{
			set
			{
				// A new item, null included, is pushed to every page and the fields are reloaded;
				// assigning the same item again only refreshes. Null clears and disables the
				// fields.
				if (equipmentItem != value)
				{
					equipmentItem = value;
					foreach(IEquipmentDetailPage page in this.pages)
						page.EquipmentItem = value;
					RefreshSelectedEquipmentItemDetails();
				}
				else
					RefreshPage();
			}
		}

        /// <summary>
        /// The value is stored in UTC and shown as a local short date. DateTime.MinValue means no
        /// date and leaves the box empty. The setter does nothing while no item is loaded.
        /// </summary>
        public DateTime DatePurchased
        {
            set
            {
                if (equipmentItem == null)
                    return;

                if (value == DateTime.MinValue)
                {
                    equipmentItem.DatePurchased = DateTime.MinValue;
                    txtDatePurchased.Text = "";
                }
                else
                {
                    equipmentItem.DatePurchased = value.ToUniversalTime();
                    txtDatePurchased.Text = equipmentItem.DatePurchased.ToLocalTime().ToShortDateString();
                }
            }
        }

		public void ThemeChanged(ITheme visualTheme)
		{
			theme = visualTheme;
			bannerPage.ThemeChanged(visualTheme);
			labelModel.ForeColor = visualTheme.ControlText;
			this.txtModel.ThemeChanged(visualTheme);
			labelBrand.ForeColor = visualTheme.ControlText;
			this.txtBrand.ThemeChanged(visualTheme);
            this.txtDatePurchased.ThemeChanged(visualTheme);
            this.labelDatePurchased.ForeColor = visualTheme.ControlText;
            this.selectorThumbnail.ThemeChanged(visualTheme);
		}

		public void UICultureChanged(System.Globalization.CultureInfo culture)
		{
			bannerPage.UICultureChanged(culture);
			labelModel.Text = DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_Model + ":";
			labelBrand.Text = DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_Brand + ":";
            labelDatePurchased.Text = DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_DatePurchased + ":";
            this.selectorThumbnail.UICultureChanged(culture);
		}

		/// <summary>
		/// The panel's own fields are reloaded before each page refreshes.
		/// </summary>
		public void RefreshPage()
		{
			RefreshSelectedEquipmentItemDetails();
			foreach(IEquipmentDetailPage page in this.pages)
				page.RefreshPage();
		}

		public void AddedItem()
		{
			// Switches to the details page first so the Model box is visible when it gets focus.
			bannerPage.ShowPage(pages[0]);
            //Select text and move focus to the Model field to make it easier for the user to 
            //change the item's model.
			txtModel.SelectAll();
            txtModel.Focus();
		}
		
        /// <summary>
        /// Keeps the thumbnail pinned to the parent's right edge whenever the size changes.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.RefreshThumbnailSelectorBounds();
        }

        /// <summary>
        /// The same alignment also runs when visibility changes, so the thumbnail is placed
        /// correctly once shown.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            this.RefreshThumbnailSelectorBounds();
        }

        private void txtModel_TextChanged(object sender, EventArgs e)
		{
			if (equipmentItem == null)
				return;

			string newModel = txtModel.Text;
			// The check skips the write when the text already matches. This happens when
			// RefreshSelectedEquipmentItemDetails loads the item's own value into the box and
			// TextChanged fires.
			if (newModel != equipmentItem.Model)
				equipmentItem.Model = newModel;
		}

		private void txtBrand_TextChanged(object sender, EventArgs e)
		{
            if (equipmentItem == null)
                return;

            string newBrand = txtBrand.Text;
			if (newBrand != equipmentItem.Brand)
				equipmentItem.Brand = newBrand;
		}

		/// <summary>
		/// Collects the distinct brands used across the logbook, matched without regard to case or
		/// surrounding spaces. For example, "Trek" and " trek" both get the key "trek", and the
		/// first spelling seen is the one kept. Empty brands are skipped. selectedItem is set to
		/// the kept spelling, so it matches a row in the popup.
		/// </summary>
		private void txtBrand_ButtonClick(object sender, EventArgs e)
		{
			if (equipmentItem == null || Logbook == null)
				return;

			SortedList<string, string> brands = new SortedList<string, string>();
			IList<IEquipmentItem> items = Logbook.Equipment;

			object selectedItem = null;

			foreach (IEquipmentItem item in items)
			{
				// Get the item's brand, and create a "normalized" key for storing in our
				// SortedList - removes case
				string brand = item.Brand.Trim();
				if (brand.Length > 0)
				{
					string key = brand.ToLower();
					if (!brands.ContainsKey(key))
						brands.Add(key, brand);
					else 
						brand = brands[key]; // "Existing" version 

					if(equipmentItem == item)
						selectedItem = brand;
				}
			}

			// Now add the entries to the popup to show all the brands
			TreeListPopup popupBrand = new TreeListPopup();
			popupBrand.ThemeChanged(theme);
			popupBrand.Tree.Columns.Add(new TreeList.Column());
			// SortedList orders the values by their lowercased keys, so the popup lists brands
			// alphabetically regardless of case.
			popupBrand.Tree.RowData = brands.Values;
			if (selectedItem != null)
				popupBrand.Tree.Selected = new object[] { selectedItem };
			popupBrand.ItemSelected +=new TreeListPopup.ItemSelectedEventHandler(popupBrand_ItemSelected);

			// txtBrand.Bounds is in the parent's client coordinates, so the parent converts it to
			// screen coordinates to place the popup over the box.
			popupBrand.Popup(txtBrand.Parent.RectangleToScreen(txtBrand.Bounds));
		}

		private void popupBrand_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
		{
            if (equipmentItem == null)
                return;
			// Only strings are accepted, since the rows are brand strings.
			if (e.Item is string)
			{
				equipmentItem.Brand = (string)e.Item;
				txtBrand.Text = equipmentItem.Brand;
			}
		}

        private void txtDatePurchased_Validated(object sender, EventArgs e)
        {
            if (equipmentItem == null)
                return;

            // Going through the DatePurchased setter stores the value in UTC and rewrites the box
            // in the local short-date form.
            this.DatePurchased = ControlUtils.GetValue(equipmentItem.DatePurchased, this.txtDatePurchased);
        }

        void btnSelectDatePurchased_Click(object sender, EventArgs e)
        {
            // The typed text is committed first, so the calendar opens on the date currently in
            // the box.
            this.DatePurchased = ControlUtils.GetValue(equipmentItem.DatePurchased, this.txtDatePurchased);

            ControlUtils.OpenCalendarPopup(theme,
                           EquipmentPlugin.Instance.Application.SystemPreferences.StartOfWeek,
                           this.txtDatePurchased,
                           equipmentItem.DatePurchased,
                           true,
                           delegate(DateTime selectedDate)
                           {
                               // A date picked in the calendar goes through the same setter as
                               // typed input.
                               this.DatePurchased = selectedDate;
                           });
        }

        void selectorThumbnail_ImageChanged(object sender, EventArgs e)
        {
            // The flag is set while refresh code assigns the image itself; those changes must not
            // replace the item's photo.
            if (bIgnoreImageChange) return;

            if (equipmentItem == null)
                return;

            string photoLocation = selectorThumbnail.ImageLocation;
            // A cleared selector removes the item's photo.
            if (photoLocation == null || photoLocation.Length == 0)
            {
                equipmentItem.PhotoThumbnail = null;
                ImageCache.RefreshSelectorImageFromCache(equipmentItem.PhotoThumbnail, selectorThumbnail);
            }
            else
            {
                // Each new photo gets a fresh GUID reference id, so DoRefreshLoadedThumbnailImage
                // can tell whether a finished download still belongs to the current photo.
                IWebImage newPhoto = new CachedImage(photoLocation, Guid.NewGuid().ToString());

                ImageCache.DownloadImageAndSaveToCache(new RefreshLoadedImageCallback(DoRefreshLoadedThumbnailImage), newPhoto, selectorThumbnail);

                // The download is already running when the photo is assigned. The callback
                // compares against this object's reference id.
                equipmentItem.PhotoThumbnail = newPhoto;
            }
        }

        void selectorThumbnail_ImageClicked(object sender, EventArgs e)
        {
            if (equipmentItem == null)
                return;

            // Clicking the thumbnail opens the main view at the photo's URL.
            if (equipmentItem.PhotoThumbnail != null)
                EquipmentPlugin.Instance.Application.ShowView(MainView.ViewId, equipmentItem.PhotoThumbnail.Url);
        }

		private ILogbook Logbook
		{
            get { return EquipmentPlugin.Instance.Application.Logbook; }
		}

        private void RefreshThumbnailSelectorBounds()
        {
            // The x position is the parent's width minus the thumbnail's width; top and size are
            // kept. For example, a parent 300 wide and a thumbnail 65 wide give x = 235, the
            // position set in the designer.
            this.selectorThumbnail.Bounds = new Rectangle(new Point(this.selectorThumbnail.Parent.Width - this.selectorThumbnail.Width, this.selectorThumbnail.Top), this.selectorThumbnail.Size);        
        }

        private void RefreshSelectedEquipmentItemDetails()
        {
            if (equipmentItem == null)
            {
                this.txtModel.Text = "";
                this.txtBrand.Text = "";
                this.txtDatePurchased.Text = "";
                this.selectorThumbnail.ImageLocation = null;
            }

            else
            {
                this.txtModel.Text = equipmentItem.Model;
                this.txtBrand.Text = equipmentItem.Brand;
                if (equipmentItem.DatePurchased != DateTime.MinValue)
                    this.txtDatePurchased.Text = equipmentItem.DatePurchased.ToLocalTime().ToShortDateString();
                else
                    this.txtDatePurchased.Text = "";

                try
                {
                    bIgnoreImageChange = true;
                    // If the cache cannot supply the image, the selector is cleared and the photo
                    // is downloaded again from its URL under a new reference id, which replaces
                    // the item's photo.
                    if (!ImageCache.RefreshSelectorImageFromCache(equipmentItem.PhotoThumbnail, selectorThumbnail))
                    {
                        this.selectorThumbnail.ImageLocation = null;
                        IWebImage photo = new CachedImage(equipmentItem.PhotoThumbnail.Url, Guid.NewGuid().ToString());

                        ImageCache.DownloadImageAndSaveToCache(new RefreshLoadedImageCallback(DoRefreshLoadedThumbnailImage), photo, selectorThumbnail);

                        equipmentItem.PhotoThumbnail = photo;
                    }
                }
                finally
                {
                    bIgnoreImageChange = false;
                }
            }

            // The fields are editable, and the thumbnail is visible, only while an item is loaded.
            this.txtModel.Enabled = equipmentItem != null;
            this.txtBrand.Enabled = equipmentItem != null;
            this.txtDatePurchased.Enabled = equipmentItem != null;
            this.btnSelectDatePurchased.Enabled = equipmentItem != null;
            this.selectorThumbnail.Visible = equipmentItem != null;
        }

        delegate void RefreshLoadedImageCallback(IWebImage photo);

        /// <summary>
        /// Called when a download finishes. It may arrive after the user has moved to another item
        /// or picked another photo, hence the reference id check.
        /// </summary>
        private void DoRefreshLoadedThumbnailImage(IWebImage photo)
        {
            //Check we are still showing the same equipment item's thumbnail
            if (equipmentItem != null && equipmentItem.PhotoThumbnail != null && photo != null && equipmentItem.PhotoThumbnail.ReferenceId == photo.ReferenceId)
            {
                try
                {
                    bIgnoreImageChange = true;
                    // The selector shows the cached file, while ImageSelectLocation keeps the
                    // original URL.
                    selectorThumbnail.ImageLocation = ImageCache.ImageCacheLocation(equipmentItem.PhotoThumbnail);
                    selectorThumbnail.ImageSelectLocation = equipmentItem.PhotoThumbnail.Url;
                    equipmentItem.PhotoThumbnail = photo;
                }
                finally
                {
                    bIgnoreImageChange = false;
                }
            }
        }

		#region Vars

		private ITheme theme;
		/// <summary>
		/// True while the panel itself changes selectorThumbnail's image, so
		/// selectorThumbnail_ImageChanged ignores those changes.
		/// </summary>
		private bool bIgnoreImageChange = false;
		/// <summary>
		/// The item being edited, or null when nothing is selected. Every handler checks it before
		/// writing.
		/// </summary>
		private IEquipmentItem equipmentItem = null;
		/// <summary>
		/// The detail pages, in banner order. Each one receives the current item and the refresh
		/// calls.
		/// </summary>
		private IList<IEquipmentDetailPage> pages = new List<IEquipmentDetailPage>();
		#endregion

		#region Designer generated code

		private System.ComponentModel.IContainer components = null;
		private DravoVanSoftware.SportTracks.UI.Controls.PageSelectorBanner bannerPage;
		private System.Windows.Forms.Label labelModel;
		private DravoVanSoftware.Common.Visuals.TextBox txtModel;
		private System.Windows.Forms.Label labelBrand;
		private DravoVanSoftware.Common.Visuals.TextBox txtDatePurchased;
		private System.Windows.Forms.Label labelDatePurchased;
		private DravoVanSoftware.Common.Visuals.TextBox txtBrand;
		private System.Windows.Forms.Panel panelPages;
		private DravoVanSoftware.Common.Visuals.Button btnSelectDatePurchased;
		private DravoVanSoftware.Common.Visuals.ImageSelector selectorThumbnail;

		/// <summary>
		/// Disposes the designer's component container when disposing managed resources, then lets
		/// the base class release the child controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Lays out a 300 by 240 panel: the banner across the top, three labelled rows, the
		/// thumbnail at the right, and the page panel filling the rest, anchored to grow with the
		/// control.
		/// </summary>
		private void InitializeComponent()
		{
            this.labelModel = new System.Windows.Forms.Label();
            this.labelBrand = new System.Windows.Forms.Label();
            this.txtDatePurchased = new DravoVanSoftware.Common.Visuals.TextBox();
            this.txtModel = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelDatePurchased = new System.Windows.Forms.Label();
            this.txtBrand = new DravoVanSoftware.Common.Visuals.TextBox();
            this.panelPages = new System.Windows.Forms.Panel();
            this.btnSelectDatePurchased = new DravoVanSoftware.Common.Visuals.Button();
            this.selectorThumbnail = new DravoVanSoftware.Common.Visuals.ImageSelector();
            this.bannerPage = new DravoVanSoftware.SportTracks.UI.Controls.PageSelectorBanner();
            this.SuspendLayout();
            // 
            // labelModel
            // 
            this.labelModel.Location = new System.Drawing.Point(0, 30);
            this.labelModel.Name = "labelModel";
            this.labelModel.Size = new System.Drawing.Size(106, 16);
            this.labelModel.TabIndex = 1;
            this.labelModel.Text = "Model:";
            // 
            // labelBrand
            // 
            this.labelBrand.Location = new System.Drawing.Point(0, 53);
            this.labelBrand.Name = "labelBrand";
            this.labelBrand.Size = new System.Drawing.Size(106, 16);
            this.labelBrand.TabIndex = 3;
            this.labelBrand.Text = "Brand:";
            // 
            // txtDatePurchased
            // 
            this.txtDatePurchased.BackColor = System.Drawing.Color.White;
            this.txtDatePurchased.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtDatePurchased.ButtonImage = null;
            this.txtDatePurchased.Location = new System.Drawing.Point(109, 73);
            this.txtDatePurchased.Multiline = false;
            this.txtDatePurchased.Name = "txtDatePurchased";
            this.txtDatePurchased.ReadOnly = false;
            this.txtDatePurchased.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtDatePurchased.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtDatePurchased.Size = new System.Drawing.Size(80, 19);
            this.txtDatePurchased.TabIndex = 6;
            this.txtDatePurchased.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // txtModel
            // 
            this.txtModel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtModel.BackColor = System.Drawing.Color.White;
            this.txtModel.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtModel.ButtonImage = null;
            this.txtModel.Location = new System.Drawing.Point(109, 27);
            this.txtModel.Multiline = false;
            this.txtModel.Name = "txtModel";
            this.txtModel.ReadOnly = false;
            this.txtModel.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtModel.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtModel.Size = new System.Drawing.Size(120, 19);
            this.txtModel.TabIndex = 2;
            this.txtModel.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // labelDatePurchased
            // 
            this.labelDatePurchased.Location = new System.Drawing.Point(0, 76);
            this.labelDatePurchased.Name = "labelDatePurchased";
            this.labelDatePurchased.Size = new System.Drawing.Size(106, 16);
            this.labelDatePurchased.TabIndex = 5;
            this.labelDatePurchased.Text = "Date purchased:";
            // 
            // txtBrand
            // 
            this.txtBrand.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBrand.BackColor = System.Drawing.Color.White;
            this.txtBrand.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtBrand.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.txtBrand.Location = new System.Drawing.Point(109, 50);
            this.txtBrand.Multiline = false;
            this.txtBrand.Name = "txtBrand";
            this.txtBrand.ReadOnly = false;
            this.txtBrand.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtBrand.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtBrand.Size = new System.Drawing.Size(120, 19);
            this.txtBrand.TabIndex = 4;
            this.txtBrand.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // panelPages
            // 
            this.panelPages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelPages.AutoScroll = true;
            this.panelPages.Location = new System.Drawing.Point(0, 96);
            this.panelPages.Name = "panelPages";
            this.panelPages.Size = new System.Drawing.Size(300, 144);
            this.panelPages.TabIndex = 9;
            // 
            // btnSelectDatePurchased
            // 
            this.btnSelectDatePurchased.BackColor = System.Drawing.Color.Transparent;
            this.btnSelectDatePurchased.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.btnSelectDatePurchased.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnSelectDatePurchased.HyperlinkStyle = false;
            this.btnSelectDatePurchased.ImageMargin = 2;
            this.btnSelectDatePurchased.LeftImage = null;
            this.btnSelectDatePurchased.Location = new System.Drawing.Point(192, 73);
            this.btnSelectDatePurchased.Name = "btnSelectDatePurchased";
            this.btnSelectDatePurchased.PushStyle = true;
            this.btnSelectDatePurchased.RightImage = null;
            this.btnSelectDatePurchased.Size = new System.Drawing.Size(20, 20);
            this.btnSelectDatePurchased.TabIndex = 7;
            this.btnSelectDatePurchased.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnSelectDatePurchased.TextLeftMargin = 2;
            this.btnSelectDatePurchased.TextRightMargin = 2;
            // 
            // selectorThumbnail
            // 
            this.selectorThumbnail.AllowDrop = true;
            this.selectorThumbnail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.selectorThumbnail.BackColor = System.Drawing.Color.Transparent;
            this.selectorThumbnail.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.Sunken;
            this.selectorThumbnail.ImageLocation = null;
            this.selectorThumbnail.ImageSelectLocation = null;
            this.selectorThumbnail.Location = new System.Drawing.Point(235, 27);
            this.selectorThumbnail.MaximumImageSize = new System.Drawing.Size(300, 300);
            this.selectorThumbnail.MaximumSize = new System.Drawing.Size(800, 200);
            this.selectorThumbnail.Name = "selectorThumbnail";
            this.selectorThumbnail.ReadOnly = false;
            this.selectorThumbnail.Size = new System.Drawing.Size(65, 66);
            this.selectorThumbnail.TabIndex = 8;
            // 
            // bannerPage
            // 
            this.bannerPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bannerPage.BackColor = System.Drawing.Color.Transparent;
            this.bannerPage.HasMenuButton = true;
            this.bannerPage.Location = new System.Drawing.Point(0, 0);
            this.bannerPage.Name = "bannerPage";
            this.bannerPage.Size = new System.Drawing.Size(300, 24);
            this.bannerPage.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Standard;
            this.bannerPage.TabIndex = 0;
            this.bannerPage.UseStyleFont = true;
            // 
            // EquipmentDetailPagesPanel
            // 
            this.Controls.Add(this.selectorThumbnail);
            this.Controls.Add(this.btnSelectDatePurchased);
            this.Controls.Add(this.panelPages);
            this.Controls.Add(this.txtBrand);
            this.Controls.Add(this.labelDatePurchased);
            this.Controls.Add(this.txtDatePurchased);
            this.Controls.Add(this.labelBrand);
            this.Controls.Add(this.txtModel);
            this.Controls.Add(this.labelModel);
            this.Controls.Add(this.bannerPage);
            this.MinimumSize = new System.Drawing.Size(300, 240);
            this.Name = "EquipmentDetailPagesPanel";
            this.Size = new System.Drawing.Size(300, 240);
            this.ResumeLayout(false);

		}

		#endregion
    }
}
