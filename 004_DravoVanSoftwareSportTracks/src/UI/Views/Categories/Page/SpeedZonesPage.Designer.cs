namespace DravoVanSoftware.SportTracks.UI.Views.Categories.Page
{
	partial class SpeedZonesPage
	{
		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.zoneCategoryDetailsPage = new SpeedZoneDetailsPage();
			this.panelCategoryDetail.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelCategoryDetail
			// 
			this.panelCategoryDetail.Controls.Add(this.zoneCategoryDetailsPage);
			this.panelCategoryDetail.Controls.SetChildIndex(this.zoneCategoryDetailsPage, 0);
			// 
			// zoneCategoryDetailsPage
			// 
			this.zoneCategoryDetailsPage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.zoneCategoryDetailsPage.Application = null;
			this.zoneCategoryDetailsPage.Location = new System.Drawing.Point(0, 28);
			this.zoneCategoryDetailsPage.Name = "zoneCategoryDetailsPage";
			this.zoneCategoryDetailsPage.Size = new System.Drawing.Size(450, 199);
			this.zoneCategoryDetailsPage.TabIndex = 6;
			// 
			// SpeedZonesPage
			// 
			this.Name = "SpeedZonesPage";
			this.panelCategoryDetail.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
