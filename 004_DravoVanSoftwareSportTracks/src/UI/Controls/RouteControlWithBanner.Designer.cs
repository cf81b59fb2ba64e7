namespace DravoVanSoftware.SportTracks.UI.Controls
{
   partial class RouteControlWithBanner
   {
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components;

      #region Component Designer generated code

      /// <summary>
      /// Required method for Designer support.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         this.banner = new ViewPanelBanner();
         this.animationBusy = new DravoVanSoftware.Common.Visuals.Animation();
         this.routeControl = new RouteControlWithToolbar();
         this.toolTip = new System.Windows.Forms.ToolTip(this.components);
         this.banner.SuspendLayout();
         this.SuspendLayout();
         // 
         // banner
         // 
         this.banner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.banner.BackColor = System.Drawing.Color.Transparent;
         this.banner.Controls.Add(this.animationBusy);
         this.banner.HasMenuButton = true;
         this.banner.Location = new System.Drawing.Point(0, 0);
         this.banner.Name = "banner";
         this.banner.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.banner.Size = new System.Drawing.Size(733, 24);
         this.banner.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Header1;
         this.banner.TabIndex = 0;
         this.banner.UseStyleFont = true;
         // 
         // animationBusy
         // 
         this.animationBusy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.animationBusy.BackColor = System.Drawing.Color.Transparent;
         this.animationBusy.FrameSpeedMs = 40;
         this.animationBusy.Images = new System.Drawing.Image[0];
         this.animationBusy.Location = new System.Drawing.Point(664, 2);
         this.animationBusy.Name = "animationBusy";
         this.animationBusy.Size = new System.Drawing.Size(18, 18);
         this.animationBusy.TabIndex = 2;
         // 
         // routeControl
         // 
         this.routeControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.routeControl.Location = new System.Drawing.Point(0, 24);
         this.routeControl.Name = "routeControl";
         this.routeControl.Size = new System.Drawing.Size(733, 401);
         this.routeControl.TabIndex = 1;
         // 
         // RouteControlWithBanner
         // 
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
         this.Controls.Add(this.routeControl);
         this.Controls.Add(this.banner);
         this.Name = "RouteControlWithBanner";
         this.Size = new System.Drawing.Size(733, 425);
         this.banner.ResumeLayout(false);
         this.ResumeLayout(false);
      }

      #endregion

      protected ViewPanelBanner banner;
      protected RouteControlWithToolbar routeControl;
      protected DravoVanSoftware.Common.Visuals.Animation animationBusy;
      protected System.Windows.Forms.ToolTip toolTip;
   }
}
