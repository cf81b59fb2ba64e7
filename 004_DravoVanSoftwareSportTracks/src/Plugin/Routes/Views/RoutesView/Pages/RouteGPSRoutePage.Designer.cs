namespace DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Pages
{
  partial class RouteGPSRoutePage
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
      this.routeControl = new DravoVanSoftware.SportTracks.UI.Controls.RouteControlWithToolbar();
      this.SuspendLayout();
      // 
      // routeControl
      // 
      this.routeControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.routeControl.Location = new System.Drawing.Point(0, 0);
      this.routeControl.Name = "routeControl";
      this.routeControl.Size = new System.Drawing.Size(600, 300);
      this.routeControl.TabIndex = 0;
      // 
      // RouteGPSRoutePage
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.Controls.Add(this.routeControl);
      this.Name = "RouteGPSRoutePage";
      this.Size = new System.Drawing.Size(600, 300);
      this.ResumeLayout(false);

    }

    #endregion

    private DravoVanSoftware.SportTracks.UI.Controls.RouteControlWithToolbar routeControl;
  }
}
