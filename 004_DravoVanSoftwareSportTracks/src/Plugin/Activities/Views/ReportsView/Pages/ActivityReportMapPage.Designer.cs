using System.ComponentModel;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages
{
   partial class ActivityReportMapPage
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

      private void InitializeComponent()
      {
      	this.routeControl = new DravoVanSoftware.SportTracks.UI.Controls.RouteControlWithBanner();
      	this.SuspendLayout();
      	// 
      	// routeControl
      	// 
      	this.routeControl.Dock = System.Windows.Forms.DockStyle.Fill;
      	this.routeControl.Location = new System.Drawing.Point(0, 0);
      	this.routeControl.Name = "routeControl";
      	this.routeControl.Size = new System.Drawing.Size(600, 450);
      	this.routeControl.TabIndex = 0;
      	// 
      	// ActivityReportMapPage
      	// 
      	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      	this.Controls.Add(this.routeControl);
      	this.Name = "ActivityReportMapPage";
      	this.Size = new System.Drawing.Size(600, 450);
      	this.ResumeLayout(false);

      }

   	private DravoVanSoftware.SportTracks.UI.Controls.RouteControlWithBanner routeControl;
   }
}
