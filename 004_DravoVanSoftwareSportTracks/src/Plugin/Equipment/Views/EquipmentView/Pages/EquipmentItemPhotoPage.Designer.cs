using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Controller;

namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Pages
{
    partial class EquipmentItemPhotoPage : EquipmentItemsDetailPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
			this.photoImageSelector = new DravoVanSoftware.Common.Visuals.ImageSelector();
			this.SuspendLayout();
			// 
			// photoImageSelector
			// 
			this.photoImageSelector.AllowDrop = true;
			this.photoImageSelector.BackColor = System.Drawing.Color.Transparent;
			this.photoImageSelector.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.None;
			this.photoImageSelector.Dock = System.Windows.Forms.DockStyle.Fill;
			this.photoImageSelector.ImageLocation = null;
			this.photoImageSelector.ImageSelectLocation = null;
			this.photoImageSelector.Location = new System.Drawing.Point(0, 0);
			this.photoImageSelector.MaximumImageSize = new System.Drawing.Size(0, 0);
			this.photoImageSelector.Name = "photoImageSelector";
			this.photoImageSelector.ReadOnly = false;
			this.photoImageSelector.Size = new System.Drawing.Size(600, 300);
			this.photoImageSelector.TabIndex = 0;
			// 
			// EquipmentItemPhotoPage
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.photoImageSelector);
			this.Name = "EquipmentItemPhotoPage";
			this.Size = new System.Drawing.Size(600, 300);
			this.ResumeLayout(false);
        }

        #endregion

		private ImageSelector photoImageSelector;
		#region IEquipmentDetailPage Members
		private IList<IControlModelAccessor> modelAccessors;

		public EquipmentItemPhotoPage() : base(new Guid("908d8b94-2776-44a4-b3ba-a20ae67b6fad"))
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

			// * Listen for any UI changes from all controls
			photoImageSelector.ImageClicked += new EventHandler(photoImageSelector_ImageClicked);

			// * Setup bindings between controls and data model
			modelAccessors = new IControlModelAccessor[]
			{
				new ImageSelectorModelAccessor(photoImageSelector, null, "Photo")
			};
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            // Note: Custom UI controls will want to pass this event along
            base.ThemeChanged(visualTheme);
			photoImageSelector.ThemeChanged(visualTheme);
        }

		public override void UICultureChanged(System.Globalization.CultureInfo culture)
		{
			base.UICultureChanged(culture);
			photoImageSelector.UICultureChanged(culture);
		}

        public override string PageName
        {
            get
            {
				return Properties.Resources.UI_Views_Equipment_EquipmentPage_Photo_Title; 
            }
        }

		protected override void OnSelectedItemsChanged()
		{
			ControlModelAccessors.SetModel(SelectedEquipmentItem, modelAccessors);
			base.OnSelectedItemsChanged();
		}

        protected override void RefreshControls()
        {
          IEquipmentItem equipmentItem = SelectedEquipmentItem;
          if (equipmentItem != null)
          {
                ControlModelAccessors.UpdateControls(modelAccessors); ;
            }
          else
          {
            photoImageSelector.ImageLocation = null;
			}
            photoImageSelector.Visible = equipmentItem != null;
        }

		private void photoImageSelector_ImageClicked(object sender, EventArgs e)
		{
			IEquipmentItem equipmentItem = SelectedEquipmentItem;
          if (equipmentItem == null)
          {
				return;
			}
          if (equipmentItem.Photo != null)
          {
                Application.ShowView(UI.StandardViewIds.Browser, equipmentItem.Photo.Url);
			}
		}

		#endregion
	}
}
