using System.Windows.Forms;

namespace DravoVanSoftware.SportTracks.UI.Forms.Import
{
  partial class Page_ImportProgress
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.labelStatus = new System.Windows.Forms.Label();
      this.progressBar = new DravoVanSoftware.Common.Visuals.ProgressBar();
      this.SuspendLayout();
      // 
      // labelStatus
      // 
      this.labelStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.labelStatus.Location = new System.Drawing.Point(3, 10);
      this.labelStatus.Name = "labelStatus";
      this.labelStatus.Size = new System.Drawing.Size(477, 73);
      this.labelStatus.TabIndex = 0;
      // 
      // progressBar
      // 
      this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.progressBar.AnimateSpeedMs = 200;
      this.progressBar.BackColor = System.Drawing.SystemColors.Window;
      this.progressBar.Location = new System.Drawing.Point(3, 86);
      this.progressBar.Name = "progressBar";
      this.progressBar.Percent = 0F;
      this.progressBar.Size = new System.Drawing.Size(474, 20);
      this.progressBar.TabIndex = 1;
      // 
      // Page_ImportProgress
      // 
      this.Controls.Add(this.progressBar);
      this.Controls.Add(this.labelStatus);
      this.Name = "Page_ImportProgress";
      this.Size = new System.Drawing.Size(483, 293);
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Label labelStatus;
    private DravoVanSoftware.Common.Visuals.ProgressBar progressBar;
  }
}
