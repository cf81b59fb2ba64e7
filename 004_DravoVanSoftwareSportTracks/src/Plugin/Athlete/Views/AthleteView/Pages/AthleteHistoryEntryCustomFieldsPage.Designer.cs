
namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView.Pages
{
  partial class AthleteHistoryEntryCustomFieldsPage
  {
    private System.ComponentModel.IContainer components = null;
    private EntryCustomFieldPanel customFieldsPage;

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
      this.customFieldsPage = new EntryCustomFieldPanel();
      this.SuspendLayout();
      // 
      // customFieldsPage
      // 
      this.customFieldsPage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.customFieldsPage.AutoScroll = true;
      this.customFieldsPage.Location = new System.Drawing.Point(0, 0);
      this.customFieldsPage.Name = "customFieldsPage";
      this.customFieldsPage.Size = new System.Drawing.Size(600, 400);
      this.customFieldsPage.TabIndex = 0;
      // 
      // AthleteHistoryEntryCustomFieldsPage
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.AutoScroll = true;
      this.Controls.Add(this.customFieldsPage);
      this.Name = "AthleteHistoryEntryCustomFieldsPage";
      this.ResumeLayout(false);
    }
  }
}
