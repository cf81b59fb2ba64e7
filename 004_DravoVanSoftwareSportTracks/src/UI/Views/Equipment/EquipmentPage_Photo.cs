/*
 * Shows and edits the photo of one equipment item through an embedded image selector. Setting the
 * item calls RefreshPage, which loads the photo from the image cache or, on a miss, hands a new
 * photo with a fresh reference id to ImageCache.DownloadImageAndSaveToCache and stores it on the
 * item. User edits in the selector raise ImageChanged, which either clears the item's photo or
 * downloads the newly chosen location. DoRefreshLoadedImage, the download callback, updates the
 * selector only while the returned photo's reference id still matches the item's photo. The shared
 * flag bIgnoreImageChange keeps the page's own writes to the selector from being treated as user
 * edits.
 */
namespace DravoVanSoftware.SportTracks.UI.Views.Equipment
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using DravoVanSoftware.Common.Data;
	using DravoVanSoftware.Common.Data.Fitness;
	using DravoVanSoftware.Common.Visuals;
    using DravoVanSoftware.SportTracks.Plugin.Equipment;
    using DravoVanSoftware.SportTracks.Data;
    using DravoVanSoftware.SportTracks.UI.Views.Browser;

	internal class EquipmentPage_Photo : UserControl, IEquipmentDetailPage, IDialogPage, INotifyPropertyChanged
    {
		private IContainer components;
		private ImageSelector selectorPhoto;
		ITheme theme;
		IEquipmentItem equipmentItem;
		/// <summary>
		/// Set true while the page itself writes selector properties, so selectorPhoto_ImageChanged
		/// returns early instead of starting another download.
		/// </summary>
		bool bIgnoreImageChange;
		/// <summary>
		/// Callback signature passed to ImageCache; it receives the photo object that was
		/// downloaded.
		/// </summary>
		private delegate void RefreshLoadedImageCallback(IWebImage photo);

		public EquipmentPage_Photo()
		{
			InitializeComponent();
            selectorPhoto.ImageChanged += new EventHandler(selectorPhoto_ImageChanged);
            selectorPhoto.ImageClicked += new EventHandler(selectorPhoto_ImageClicked);

			// No item is set yet, so this clears the selector's image and hides it.
			RefreshPage();
        }

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.selectorPhoto = new ImageSelector();
            this.SuspendLayout();
            // 
            // selectorPhoto
            // 
            this.selectorPhoto.AllowDrop = true;
            this.selectorPhoto.BackColor = Color.Transparent;
            this.selectorPhoto.Border = ControlBorder.Style.SmallRoundShadow;
            this.selectorPhoto.Dock = DockStyle.Fill;
            this.selectorPhoto.ImageLocation = null;
            this.selectorPhoto.ImageSelectLocation = null;
            this.selectorPhoto.Location = new Point(0, 0);
            this.selectorPhoto.MaximumImageSize = new Size(0, 0);
            this.selectorPhoto.Name = "selectorPhoto";
            this.selectorPhoto.Size = new Size(330, 200);
            this.selectorPhoto.TabIndex = 9;
            // 
            // EquipmentPage_Photo
            // 
            this.Controls.Add(this.selectorPhoto);
            this.MinimumSize = new Size(80, 80);
            this.Name = "EquipmentPage_Photo";
            this.Size = new Size(330, 200);
            this.ResumeLayout(false);
        }

        #endregion

        #region IDialogPage Members

        public string PageName
        {
            get { return Properties.Resources.UI_Views_Equipment_EquipmentPage_Photo_Title; }
        }

        public IPageStatus Status
        {
            get { return null; }
        }

        public string Title
        {
            get { return PageName; }
        }

        #endregion

        #region IMenuTaskAction Members

        public bool HidePage()
        {
			return true;
        }

        public Control CreatePageControl() { return this; }
        public void ShowPage(string bookmark) {}

        public void ThemeChanged(ITheme visualTheme)
        {
			this.theme = visualTheme;
            selectorPhoto.ThemeChanged(visualTheme);
        }

        public void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            selectorPhoto.UICultureChanged(culture);
        }

       #endregion

        #region IEquipmentDetailPage Members

        public IEquipmentItem EquipmentItem
        {
            // Write-only property; assigning the same item again does nothing, so a refresh
            // happens only when the item reference changes.
            set 
            {
                if (equipmentItem != value)
                {
                    equipmentItem = value;
                    RefreshPage();
                }
            }
        }

        public void RefreshPage()
        {
            if (equipmentItem == null)
            {
                selectorPhoto.ImageLocation = null;
            }
            else
            {
                try
                {
                    // setup
                    bIgnoreImageChange = true;

                    // On a cache miss the selector shows a placeholder, and the item's photo is
                    // replaced by a new CachedImage with the same Url but a new Guid reference id.
                    // DoRefreshLoadedImage later compares against that id.
                    if (!ImageCache.RefreshSelectorImageFromCache(equipmentItem.Photo, selectorPhoto))
                    {
                        // We didn't find the URL, so just update the picture to the placeholder and put the new image in the cache
                        selectorPhoto.ImageLocation = null;
                        IWebImage photo_new = new CachedImage(equipmentItem.Photo.Url, Guid.NewGuid().ToString());
                        ImageCache.DownloadImageAndSaveToCache(new RefreshLoadedImageCallback(DoRefreshLoadedImage), photo_new, selectorPhoto);
                        equipmentItem.Photo = photo_new;
                    }
                }
                finally
                {
                    // done
                    bIgnoreImageChange = false;
                }
            }

            // make sure it's visible
            selectorPhoto.Visible = (equipmentItem == null) ? false : true;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Internal Methods

        private void selectorPhoto_ImageChanged(object sender, EventArgs e)
        {
            if (bIgnoreImageChange)
            {
                return;
            }

            // make sure we have an item to set
            if (equipmentItem == null)
            {
                return;
            }

            // if the user just cleared the image
            string url = selectorPhoto.ImageLocation;
            // A null or empty location means the user cleared the image, so the photo is removed
            // and the selector is refreshed from the cache with a null photo.
            if (url == null || url.Length == 0)
            {
                equipmentItem.Photo = null;
                ImageCache.RefreshSelectorImageFromCache(equipmentItem.Photo, selectorPhoto);
                return;
            }
            
            // download the image and put it in the cache
            IWebImage photo = new CachedImage(url, Guid.NewGuid().ToString());
            // Each new location gets a new Guid reference id, so a callback from an earlier
            // download no longer matches the item's photo and is ignored.
            ImageCache.DownloadImageAndSaveToCache(new RefreshLoadedImageCallback(DoRefreshLoadedImage), photo, selectorPhoto);

            // save the image URL into the item
            equipmentItem.Photo = photo;
        }

        private void selectorPhoto_ImageClicked(object sender, EventArgs e)
        {
            // make sure we have an item to set
            if (equipmentItem == null)
            {
                return;
            }

            // launch page for the current URL, if any
            if (equipmentItem.Photo != null)
            {
                // Opens the main browser view at the photo's source URL.
                EquipmentPlugin.Instance.Application.ShowView(MainView.ViewId, equipmentItem.Photo.Url);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        
        private void DoRefreshLoadedImage(IWebImage photo)
        {
            // The reference-id check drops stale callbacks. For example, if the user picks image A
            // (id a) and then image B (id b), the item holds b. A's callback then arrives with id
            // a, fails the comparison and changes nothing.
            if (equipmentItem != null && equipmentItem.Photo != null && photo != null 
                && equipmentItem.Photo.ReferenceId == photo.ReferenceId)
            {
                try
                {
                    // update the control to reflect the new image
                    bIgnoreImageChange = true;
                    // The selector displays the cached copy's location, while ImageSelectLocation
                    // keeps the original URL. The flag stops these two writes from re-entering the
                    // change handler.
                    selectorPhoto.ImageLocation = ImageCache.ImageCacheLocation(equipmentItem.Photo);
                    selectorPhoto.ImageSelectLocation = equipmentItem.Photo.Url;
                    // Swaps in the callback's photo object, which has the same reference id as the
                    // one it replaces.
                    equipmentItem.Photo = photo;
                }
                finally
                {
                    bIgnoreImageChange = false;
                }
            }
        }

        #endregion
    }
}
