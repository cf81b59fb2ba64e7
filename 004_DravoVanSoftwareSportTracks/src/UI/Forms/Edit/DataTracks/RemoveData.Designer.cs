namespace DravoVanSoftware.SportTracks.UI.Forms.Edit.DataTracks
{
  partial class RemoveData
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

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      this.labelRemove = new System.Windows.Forms.Label();
      this.btnYes = new DravoVanSoftware.Common.Visuals.Button();
      this.btnNo = new DravoVanSoftware.Common.Visuals.Button();
      this.chkRemoveTime = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // labelRemove
      // 
      this.labelRemove.Location = new System.Drawing.Point(54, 14);
      this.labelRemove.Name = "labelRemove";
      this.labelRemove.Size = new System.Drawing.Size(370, 36);
      this.labelRemove.TabIndex = 0;
      this.labelRemove.Text = "Are you sure you want to remove all data points between {1} and {2} ?";
      // 
      // btnYes
      // 
      this.btnYes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnYes.BackColor = System.Drawing.Color.Transparent;
      this.btnYes.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
      this.btnYes.CenterImage = null;
      this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
      this.btnYes.HyperlinkStyle = false;
      this.btnYes.ImageMargin = 2;
      this.btnYes.LeftImage = null;
      this.btnYes.Location = new System.Drawing.Point(275, 98);
      this.btnYes.Name = "btnYes";
      this.btnYes.PushStyle = true;
      this.btnYes.RightImage = null;
      this.btnYes.Size = new System.Drawing.Size(75, 23);
      this.btnYes.TabIndex = 2;
      this.btnYes.Text = "Yes";
      this.btnYes.TextAlign = System.Drawing.StringAlignment.Center;
      this.btnYes.TextLeftMargin = 2;
      this.btnYes.TextRightMargin = 2;
      // 
      // btnNo
      // 
      this.btnNo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnNo.BackColor = System.Drawing.Color.Transparent;
      this.btnNo.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
      this.btnNo.CenterImage = null;
      this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
      this.btnNo.HyperlinkStyle = false;
      this.btnNo.ImageMargin = 2;
      this.btnNo.LeftImage = null;
      this.btnNo.Location = new System.Drawing.Point(356, 98);
      this.btnNo.Name = "btnNo";
      this.btnNo.PushStyle = true;
      this.btnNo.RightImage = null;
      this.btnNo.Size = new System.Drawing.Size(75, 23);
      this.btnNo.TabIndex = 3;
      this.btnNo.Text = "No";
      this.btnNo.TextAlign = System.Drawing.StringAlignment.Center;
      this.btnNo.TextLeftMargin = 2;
      this.btnNo.TextRightMargin = 2;
      // 
      // chkRemoveTime
      // 
      this.chkRemoveTime.Location = new System.Drawing.Point(56, 53);
      this.chkRemoveTime.Name = "chkRemoveTime";
      this.chkRemoveTime.Size = new System.Drawing.Size(368, 17);
      this.chkRemoveTime.TabIndex = 1;
      this.chkRemoveTime.Text = "Also remove this section of time from the data track.";
      this.chkRemoveTime.UseVisualStyleBackColor = true;
      // 
      // RemoveData
      // 
      this.AcceptButton = this.btnYes;
      this.CancelButton = this.btnNo;
      this.ClientSize = new System.Drawing.Size(441, 126);
      this.Controls.Add(this.chkRemoveTime);
      this.Controls.Add(this.btnYes);
      this.Controls.Add(this.btnNo);
      this.Controls.Add(this.labelRemove);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "RemoveData";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Remove";
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Label labelRemove;
    private DravoVanSoftware.Common.Visuals.Button btnYes;
    private DravoVanSoftware.Common.Visuals.Button btnNo;
    private System.Windows.Forms.CheckBox chkRemoveTime;
  }
}
