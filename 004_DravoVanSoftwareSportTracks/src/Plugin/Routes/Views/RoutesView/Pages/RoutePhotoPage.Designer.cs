namespace DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Pages
{
    partial class RoutePhotoPage
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.photoImageSelector = new DravoVanSoftware.Common.Visuals.ImageSelector();
            this.SuspendLayout();
            // 
            // photoImageSelector
            // 
            this.photoImageSelector.AllowDrop = true;
            this.photoImageSelector.BackColor = System.Drawing.Color.Transparent;
            this.photoImageSelector.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.SmallRoundShadow;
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
            // RoutePhotoPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.photoImageSelector);
            this.Name = "RoutePhotoPage";
            this.Size = new System.Drawing.Size(600, 300);
            this.ResumeLayout(false);
        }

        #endregion

        private DravoVanSoftware.Common.Visuals.ImageSelector photoImageSelector;
    }
}
