using System;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.Common.Data.Fitness;


namespace DravoVanSoftware.SportTracks.Controller
{
	/// <summary>
	/// Provides IControlModelAccessor implementation for the <see cref="ImageSelector"/> control.
	/// </summary>
	internal class ImageSelectorModelAccessor : ModelReflectionAccessor<IWebImage>, IControlModelAccessor
	{

		#region Public Properties

		/// <summary>
		/// Fires when the image is clicked (either with a single image or with multiple, a new one was just selected).
		/// </summary>
		public event EventHandler ImageClicked;

		#endregion

		#region Public Methods/Event Handlers

		/// <summary>
		/// Creates a new model accessor using reflection to get/set the specified model's designated property value.
		/// </summary>
		/// <param name="imageSelector">The control to use for this accessor.</param>
		/// <param name="model">The model object to get/set the property value on.</param>
		/// <param name="modelPropertyName">The name of the property on the model to get/set.</param>
		public ImageSelectorModelAccessor(ImageSelector imageSelector, Object model, String modelPropertyName)
			: base(model, modelPropertyName)
		{
			this.imageSelector = imageSelector;

			// Both handlers are detached when the selector is disposed, so a disposed control no
			// longer calls into this accessor.
			imageSelector.ImageChanged += new EventHandler(imageSelector_ImageChanged);
			imageSelector.ImageClicked += new EventHandler(imageSelector_ImageClicked);
			imageSelector.Disposed += delegate
			{
				imageSelector.ImageChanged -= new EventHandler(imageSelector_ImageChanged);
				imageSelector.ImageClicked -= new EventHandler(imageSelector_ImageClicked);
			};
		}

		/// <summary>
		/// Updates the user control to reflect the underlying model value.
		/// </summary>
		public virtual void UpdateControl()
		{
			// Prevent infinite loops if the control is updated in case something else gets updated
			// as a result of this.
			bool ignoreControlChanged = this.ignoreControlChange;
			// The previous flag is restored rather than cleared, so a call nested inside another
			// suppressed update keeps suppression on.
			try
			{
				this.ignoreControlChange = true;

				IWebImage image = this.ModelValue;
				// On a cache miss the selector is blanked and the model gets a new cached image
				// for the same URL. When its download completes, DoRefreshLoadedImage is called.
				if (UI.ImageCache.RefreshSelectorImageFromCache(image, imageSelector) == false)
				{
					imageSelector.ImageLocation = null;
					SetModelValueAndDownloadNewImage(image.Url);
				}
			}
			finally
			{
				this.ignoreControlChange = ignoreControlChanged;
			}
		}

		/// <summary>
		/// Updates the underlying model to reflect the user control's value.
		/// </summary>
		public virtual void UpdateModel()
		{
			if (this.Model == null)
			{
				// No need to do any work if there's no model to update.
				return;
			}

			// Prevent infinite loops if the control is updated in case something else gets updated
			// as a result of this.
			bool ignoreControlChanged = this.ignoreControlChange;
			try
			{
				this.ignoreControlChange = true;

				String imageLocation = this.imageSelector.ImageLocation;
				// An empty location means the image was removed: the model is set to null and the
				// selector is refreshed for that null value.
				if (imageLocation == null || imageLocation.Length == 0)
				{
					ModelValue = null;
					UI.ImageCache.RefreshSelectorImageFromCache(ModelValue, imageSelector);
				}
				else
				{
					SetModelValueAndDownloadNewImage(imageLocation);
				}
			}
			finally
			{
				this.ignoreControlChange = ignoreControlChanged;
			}

		}

		#endregion

		#region Protected Members

		protected ImageSelector ImageSelector
		{
			get
			{
				return imageSelector;
			}
		}

		#endregion

		#region Private Members

		private ImageSelector imageSelector;
		private bool ignoreControlChange;

		private delegate void RefreshLoadedImageCallback(IWebImage photo);

		private void SetModelValueAndDownloadNewImage(String imageUrl)
		{
			// Each call creates a fresh reference id. The download callback compares this id with
			// the current model value, so a download for an image that has since been replaced is
			// ignored.
			IWebImage modelValue = new CachedImage(imageUrl, Guid.NewGuid().ToString());
			UI.ImageCache.DownloadImageAndSaveToCache(new RefreshLoadedImageCallback(DoRefreshLoadedImage), modelValue, imageSelector);
			ModelValue = modelValue;
		}

		private void DoRefreshLoadedImage(IWebImage photo)
		{
			if (this.Model == null)
			{
				// No need to do any work if there's no model to update.
				return;
			}

			IWebImage photo2 = this.ModelValue;
			// Only the download that matches the current model value updates the selector; results
			// of superseded downloads are dropped.
			if (photo2 != null && photo != null && photo2.ReferenceId == photo.ReferenceId)
			{
				// Prevent infinite loops if the control is updated in case something else gets updated
				// as a result of this.
				bool ignoreControlChanged = this.ignoreControlChange;
				try
				{
					this.ignoreControlChange = true;

					imageSelector.ImageLocation = UI.ImageCache.ImageCacheLocation(photo2);
					imageSelector.ImageSelectLocation = photo2.Url;
					// The downloaded photo replaces the placeholder; it carries the same reference
					// id.
					ModelValue = photo;
				}
				finally
				{
					this.ignoreControlChange = ignoreControlChanged;
				}
			}
		}

		private void imageSelector_ImageChanged(object sender, EventArgs e)
		{
			OnControlValueChanged();
		}

		private void imageSelector_ImageClicked(object sender, EventArgs e)
		{
			if (ImageClicked != null)
			{
				ImageClicked(this, new EventArgs());
			}
		}

		protected void OnControlValueChanged()
		{
			// Changes raised while this accessor is writing to the control are ignored, so its own
			// writes never loop back into UpdateModel.
			if (ignoreControlChange)
			{
				return;
			}

			// Update the underlying model.
			UpdateModel();
		}

		#endregion

	}
}
