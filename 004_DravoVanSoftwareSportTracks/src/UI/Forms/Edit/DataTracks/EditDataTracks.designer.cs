namespace DravoVanSoftware.SportTracks.UI.Forms.Edit.DataTracks
{
   partial class EditDataTracks
   {
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose( bool disposing )
      {
         if ( disposing && ( components != null ) )
         {
            components.Dispose();
         }
         base.Dispose( disposing );
      }

      #region Windows Form Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         this.btnZoneBands = new DravoVanSoftware.Common.Visuals.Button();
         this.btnAdd = new DravoVanSoftware.Common.Visuals.Button();
         this.btnCenter = new DravoVanSoftware.Common.Visuals.Button();
         this.btnRemove = new DravoVanSoftware.Common.Visuals.Button();
         this.btnZoomOut = new DravoVanSoftware.Common.Visuals.Button();
         this.btnTrim = new DravoVanSoftware.Common.Visuals.Button();
         this.btnZoomIn = new DravoVanSoftware.Common.Visuals.Button();
         this.btnImport = new DravoVanSoftware.Common.Visuals.Button();
         this.btnExport = new DravoVanSoftware.Common.Visuals.Button();
         this.txtDuration = new DravoVanSoftware.Common.Visuals.TextBox();
         this.labelDuration = new System.Windows.Forms.Label();
         this.btnMoveOneSecondLater = new DravoVanSoftware.Common.Visuals.Button();
         this.txtStartTime = new DravoVanSoftware.Common.Visuals.TextBox();
         this.labelStartTime = new System.Windows.Forms.Label();
         this.btnMoveOneSecondEarlier = new DravoVanSoftware.Common.Visuals.Button();
         this.labelDataTrack = new System.Windows.Forms.Label();
         this.txtDataTrack = new DravoVanSoftware.Common.Visuals.TextBox();
         this.btnOk = new DravoVanSoftware.Common.Visuals.Button();
         this.btnCancel = new DravoVanSoftware.Common.Visuals.Button();
         this.timerMoveStartTime = new System.Windows.Forms.Timer( this.components );
         this.toolTip = new System.Windows.Forms.ToolTip( this.components );
         this.panelChart = new DravoVanSoftware.Common.Visuals.Panel();
         this.chart = new DravoVanSoftware.SportTracks.UI.Controls.ActivityDetailChart();
         this.btnReset = new DravoVanSoftware.Common.Visuals.Button();
         this.panelChart.SuspendLayout();
         this.SuspendLayout();
         // 
         // btnZoneBands
         // 
         this.btnZoneBands.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
         this.btnZoneBands.BackColor = System.Drawing.Color.Transparent;
         this.btnZoneBands.BorderColor = System.Drawing.Color.FromArgb( 100, 40, 50, 120 );
         this.btnZoneBands.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_ChartZoneBand;
         this.btnZoneBands.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnZoneBands.HyperlinkStyle = false;
         this.btnZoneBands.ImageMargin = 2;
         this.btnZoneBands.LeftImage = null;
         this.btnZoneBands.Location = new System.Drawing.Point( 456, 58 );
         this.btnZoneBands.Name = "btnZoneBands";
         this.btnZoneBands.PushStyle = true;
         this.btnZoneBands.RightImage = null;
         this.btnZoneBands.Size = new System.Drawing.Size( 23, 23 );
         this.btnZoneBands.TabIndex = 17;
         this.btnZoneBands.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnZoneBands.TextLeftMargin = 2;
         this.btnZoneBands.TextRightMargin = 2;
         // 
         // btnAdd
         // 
         this.btnAdd.BackColor = System.Drawing.Color.Transparent;
         this.btnAdd.BorderColor = System.Drawing.Color.FromArgb( 100, 40, 50, 120 );
         this.btnAdd.CenterImage = null;
         this.btnAdd.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnAdd.HyperlinkStyle = false;
         this.btnAdd.ImageMargin = 2;
         this.btnAdd.LeftImage = null;
         this.btnAdd.Location = new System.Drawing.Point( 12, 58 );
         this.btnAdd.Name = "btnAdd";
         this.btnAdd.PushStyle = true;
         this.btnAdd.RightImage = null;
         this.btnAdd.Size = new System.Drawing.Size( 23, 23 );
         this.btnAdd.TabIndex = 11;
         this.btnAdd.TextAlign = System.Drawing.StringAlignment.Near;
         this.btnAdd.TextLeftMargin = 2;
         this.btnAdd.TextRightMargin = 2;
         // 
         // btnCenter
         // 
         this.btnCenter.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
         this.btnCenter.BackColor = System.Drawing.Color.Transparent;
         this.btnCenter.BorderColor = System.Drawing.Color.FromArgb( 100, 40, 50, 120 );
         this.btnCenter.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_CenterChart;
         this.btnCenter.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnCenter.Enabled = false;
         this.btnCenter.HyperlinkStyle = false;
         this.btnCenter.ImageMargin = 2;
         this.btnCenter.LeftImage = null;
         this.btnCenter.Location = new System.Drawing.Point( 483, 58 );
         this.btnCenter.Name = "btnCenter";
         this.btnCenter.PushStyle = true;
         this.btnCenter.RightImage = null;
         this.btnCenter.Size = new System.Drawing.Size( 23, 23 );
         this.btnCenter.TabIndex = 18;
         this.btnCenter.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnCenter.TextLeftMargin = 2;
         this.btnCenter.TextRightMargin = 2;
         // 
         // btnRemove
         // 
         this.btnRemove.BackColor = System.Drawing.Color.Transparent;
         this.btnRemove.BorderColor = System.Drawing.Color.FromArgb( 100, 40, 50, 120 );
         this.btnRemove.CenterImage = null;
         this.btnRemove.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnRemove.HyperlinkStyle = false;
         this.btnRemove.ImageMargin = 2;
         this.btnRemove.LeftImage = null;
         this.btnRemove.Location = new System.Drawing.Point( 39, 58 );
         this.btnRemove.Name = "btnRemove";
         this.btnRemove.PushStyle = true;
         this.btnRemove.RightImage = null;
         this.btnRemove.Size = new System.Drawing.Size( 23, 23 );
         this.btnRemove.TabIndex = 12;
         this.btnRemove.TextAlign = System.Drawing.StringAlignment.Near;
         this.btnRemove.TextLeftMargin = 2;
         this.btnRemove.TextRightMargin = 2;
         // 
         // btnZoomOut
         // 
         this.btnZoomOut.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
         this.btnZoomOut.BackColor = System.Drawing.Color.Transparent;
         this.btnZoomOut.BorderColor = System.Drawing.Color.FromArgb( 100, 40, 50, 120 );
         this.btnZoomOut.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_ZoomOut;
         this.btnZoomOut.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnZoomOut.Enabled = false;
         this.btnZoomOut.HyperlinkStyle = false;
         this.btnZoomOut.ImageMargin = 2;
         this.btnZoomOut.LeftImage = null;
         this.btnZoomOut.Location = new System.Drawing.Point( 510, 58 );
         this.btnZoomOut.Name = "btnZoomOut";
         this.btnZoomOut.PushStyle = true;
         this.btnZoomOut.RightImage = null;
         this.btnZoomOut.Size = new System.Drawing.Size( 23, 23 );
         this.btnZoomOut.TabIndex = 19;
         this.btnZoomOut.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnZoomOut.TextLeftMargin = 2;
         this.btnZoomOut.TextRightMargin = 2;
         // 
         // btnTrim
         // 
         this.btnTrim.BackColor = System.Drawing.Color.Transparent;
         this.btnTrim.BorderColor = System.Drawing.Color.FromArgb( 100, 40, 50, 120 );
         this.btnTrim.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_TrimUpperLower;
         this.btnTrim.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnTrim.HyperlinkStyle = false;
         this.btnTrim.ImageMargin = 2;
         this.btnTrim.LeftImage = null;
         this.btnTrim.Location = new System.Drawing.Point( 66, 58 );
         this.btnTrim.Name = "btnTrim";
         this.btnTrim.PushStyle = true;
         this.btnTrim.RightImage = null;
         this.btnTrim.Size = new System.Drawing.Size( 23, 23 );
         this.btnTrim.TabIndex = 13;
         this.btnTrim.TextAlign = System.Drawing.StringAlignment.Near;
         this.btnTrim.TextLeftMargin = 2;
         this.btnTrim.TextRightMargin = 2;
         // 
         // btnZoomIn
         // 
         this.btnZoomIn.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
         this.btnZoomIn.BackColor = System.Drawing.Color.Transparent;
         this.btnZoomIn.BorderColor = System.Drawing.Color.FromArgb( 100, 40, 50, 120 );
         this.btnZoomIn.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_ZoomIn;
         this.btnZoomIn.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnZoomIn.Enabled = false;
         this.btnZoomIn.HyperlinkStyle = false;
         this.btnZoomIn.ImageMargin = 2;
         this.btnZoomIn.LeftImage = null;
         this.btnZoomIn.Location = new System.Drawing.Point( 537, 58 );
         this.btnZoomIn.Name = "btnZoomIn";
         this.btnZoomIn.PushStyle = true;
         this.btnZoomIn.RightImage = null;
         this.btnZoomIn.Size = new System.Drawing.Size( 23, 23 );
         this.btnZoomIn.TabIndex = 20;
         this.btnZoomIn.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnZoomIn.TextLeftMargin = 2;
         this.btnZoomIn.TextRightMargin = 2;
         // 
         // btnImport
         // 
         this.btnImport.BackColor = System.Drawing.Color.Transparent;
         this.btnImport.BorderColor = System.Drawing.Color.FromArgb( 100, 40, 50, 120 );
         this.btnImport.CenterImage = null;
         this.btnImport.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnImport.HyperlinkStyle = false;
         this.btnImport.ImageMargin = 2;
         this.btnImport.LeftImage = null;
         this.btnImport.Location = new System.Drawing.Point( 118, 58 );
         this.btnImport.Name = "btnImport";
         this.btnImport.PushStyle = true;
         this.btnImport.RightImage = null;
         this.btnImport.Size = new System.Drawing.Size( 23, 23 );
         this.btnImport.TabIndex = 15;
         this.btnImport.TextAlign = System.Drawing.StringAlignment.Near;
         this.btnImport.TextLeftMargin = 2;
         this.btnImport.TextRightMargin = 2;
         // 
         // btnExport
         // 
         this.btnExport.BackColor = System.Drawing.Color.Transparent;
         this.btnExport.BorderColor = System.Drawing.Color.FromArgb( 100, 40, 50, 120 );
         this.btnExport.CenterImage = null;
         this.btnExport.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnExport.HyperlinkStyle = false;
         this.btnExport.ImageMargin = 2;
         this.btnExport.LeftImage = null;
         this.btnExport.Location = new System.Drawing.Point( 145, 58 );
         this.btnExport.Name = "btnExport";
         this.btnExport.PushStyle = true;
         this.btnExport.RightImage = null;
         this.btnExport.Size = new System.Drawing.Size( 23, 23 );
         this.btnExport.TabIndex = 16;
         this.btnExport.TextAlign = System.Drawing.StringAlignment.Near;
         this.btnExport.TextLeftMargin = 2;
         this.btnExport.TextRightMargin = 2;
         // 
         // txtDuration
         // 
         this.txtDuration.AcceptsReturn = false;
         this.txtDuration.AcceptsTab = false;
         this.txtDuration.BackColor = System.Drawing.Color.White;
         this.txtDuration.BorderColor = System.Drawing.Color.FromArgb( 123, 114, 108 );
         this.txtDuration.ButtonImage = null;
         this.txtDuration.Location = new System.Drawing.Point( 394, 35 );
         this.txtDuration.MaxLength = 32767;
         this.txtDuration.Multiline = false;
         this.txtDuration.Name = "txtDuration";
         this.txtDuration.ReadOnly = true;
         this.txtDuration.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.txtDuration.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.txtDuration.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.txtDuration.Size = new System.Drawing.Size( 61, 19 );
         this.txtDuration.TabIndex = 10;
         this.txtDuration.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
         // 
         // labelDuration
         // 
         this.labelDuration.Location = new System.Drawing.Point( 308, 37 );
         this.labelDuration.Name = "labelDuration";
         this.labelDuration.Size = new System.Drawing.Size( 86, 14 );
         this.labelDuration.TabIndex = 9;
         this.labelDuration.Text = "Duration:";
         // 
         // btnMoveOneSecondLater
         // 
         this.btnMoveOneSecondLater.BackColor = System.Drawing.Color.Transparent;
         this.btnMoveOneSecondLater.BorderColor = System.Drawing.Color.FromArgb( 100, 40, 50, 120 );
         this.btnMoveOneSecondLater.CenterImage = null;
         this.btnMoveOneSecondLater.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnMoveOneSecondLater.HyperlinkStyle = false;
         this.btnMoveOneSecondLater.ImageMargin = 2;
         this.btnMoveOneSecondLater.LeftImage = null;
         this.btnMoveOneSecondLater.Location = new System.Drawing.Point( 282, 35 );
         this.btnMoveOneSecondLater.Name = "btnMoveOneSecondLater";
         this.btnMoveOneSecondLater.PushStyle = true;
         this.btnMoveOneSecondLater.RightImage = null;
         this.btnMoveOneSecondLater.Size = new System.Drawing.Size( 20, 20 );
         this.btnMoveOneSecondLater.TabIndex = 8;
         this.btnMoveOneSecondLater.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnMoveOneSecondLater.TextLeftMargin = 2;
         this.btnMoveOneSecondLater.TextRightMargin = 2;
         // 
         // txtStartTime
         // 
         this.txtStartTime.AcceptsReturn = false;
         this.txtStartTime.AcceptsTab = false;
         this.txtStartTime.BackColor = System.Drawing.Color.White;
         this.txtStartTime.BorderColor = System.Drawing.Color.FromArgb( 123, 114, 108 );
         this.txtStartTime.ButtonImage = null;
         this.txtStartTime.Location = new System.Drawing.Point( 118, 35 );
         this.txtStartTime.MaxLength = 32767;
         this.txtStartTime.Multiline = false;
         this.txtStartTime.Name = "txtStartTime";
         this.txtStartTime.ReadOnly = false;
         this.txtStartTime.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.txtStartTime.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.txtStartTime.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.txtStartTime.Size = new System.Drawing.Size( 136, 19 );
         this.txtStartTime.TabIndex = 6;
         this.txtStartTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
         // 
         // labelStartTime
         // 
         this.labelStartTime.Location = new System.Drawing.Point( 12, 37 );
         this.labelStartTime.Name = "labelStartTime";
         this.labelStartTime.Size = new System.Drawing.Size( 104, 14 );
         this.labelStartTime.TabIndex = 5;
         this.labelStartTime.Text = "Start time:";
         // 
         // btnMoveOneSecondEarlier
         // 
         this.btnMoveOneSecondEarlier.BackColor = System.Drawing.Color.Transparent;
         this.btnMoveOneSecondEarlier.BorderColor = System.Drawing.Color.FromArgb( 100, 40, 50, 120 );
         this.btnMoveOneSecondEarlier.CenterImage = null;
         this.btnMoveOneSecondEarlier.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnMoveOneSecondEarlier.HyperlinkStyle = false;
         this.btnMoveOneSecondEarlier.ImageMargin = 2;
         this.btnMoveOneSecondEarlier.LeftImage = null;
         this.btnMoveOneSecondEarlier.Location = new System.Drawing.Point( 259, 35 );
         this.btnMoveOneSecondEarlier.Name = "btnMoveOneSecondEarlier";
         this.btnMoveOneSecondEarlier.PushStyle = true;
         this.btnMoveOneSecondEarlier.RightImage = null;
         this.btnMoveOneSecondEarlier.Size = new System.Drawing.Size( 20, 20 );
         this.btnMoveOneSecondEarlier.TabIndex = 7;
         this.btnMoveOneSecondEarlier.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnMoveOneSecondEarlier.TextLeftMargin = 2;
         this.btnMoveOneSecondEarlier.TextRightMargin = 2;
         // 
         // labelDataTrack
         // 
         this.labelDataTrack.Location = new System.Drawing.Point( 12, 14 );
         this.labelDataTrack.Name = "labelDataTrack";
         this.labelDataTrack.Size = new System.Drawing.Size( 104, 14 );
         this.labelDataTrack.TabIndex = 3;
         this.labelDataTrack.Text = "Data track:";
         // 
         // txtDataTrack
         // 
         this.txtDataTrack.AcceptsReturn = false;
         this.txtDataTrack.AcceptsTab = false;
         this.txtDataTrack.BackColor = System.Drawing.Color.White;
         this.txtDataTrack.BorderColor = System.Drawing.Color.FromArgb( 123, 114, 108 );
         this.txtDataTrack.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
         this.txtDataTrack.Location = new System.Drawing.Point( 118, 12 );
         this.txtDataTrack.MaxLength = 32767;
         this.txtDataTrack.Multiline = false;
         this.txtDataTrack.Name = "txtDataTrack";
         this.txtDataTrack.ReadOnly = true;
         this.txtDataTrack.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.txtDataTrack.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.txtDataTrack.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.txtDataTrack.Size = new System.Drawing.Size( 136, 19 );
         this.txtDataTrack.TabIndex = 4;
         this.txtDataTrack.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
         // 
         // btnOk
         // 
         this.btnOk.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
         this.btnOk.BackColor = System.Drawing.Color.Transparent;
         this.btnOk.BorderColor = System.Drawing.Color.FromArgb( 100, 40, 50, 120 );
         this.btnOk.CenterImage = null;
         this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.btnOk.HyperlinkStyle = false;
         this.btnOk.ImageMargin = 2;
         this.btnOk.LeftImage = null;
         this.btnOk.Location = new System.Drawing.Point( 406, 446 );
         this.btnOk.Name = "btnOk";
         this.btnOk.PushStyle = true;
         this.btnOk.RightImage = null;
         this.btnOk.Size = new System.Drawing.Size( 75, 23 );
         this.btnOk.TabIndex = 1;
         this.btnOk.Text = "Ok";
         this.btnOk.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnOk.TextLeftMargin = 2;
         this.btnOk.TextRightMargin = 2;
         // 
         // btnCancel
         // 
         this.btnCancel.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
         this.btnCancel.BackColor = System.Drawing.Color.Transparent;
         this.btnCancel.BorderColor = System.Drawing.Color.FromArgb( 100, 40, 50, 120 );
         this.btnCancel.CenterImage = null;
         this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.btnCancel.HyperlinkStyle = false;
         this.btnCancel.ImageMargin = 2;
         this.btnCancel.LeftImage = null;
         this.btnCancel.Location = new System.Drawing.Point( 487, 446 );
         this.btnCancel.Name = "btnCancel";
         this.btnCancel.PushStyle = true;
         this.btnCancel.RightImage = null;
         this.btnCancel.Size = new System.Drawing.Size( 75, 23 );
         this.btnCancel.TabIndex = 2;
         this.btnCancel.Text = "Cancel";
         this.btnCancel.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnCancel.TextLeftMargin = 2;
         this.btnCancel.TextRightMargin = 2;
         // 
         // panelChart
         // 
         this.panelChart.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                     | System.Windows.Forms.AnchorStyles.Left )
                     | System.Windows.Forms.AnchorStyles.Right ) ) );
         this.panelChart.BackColor = System.Drawing.Color.Transparent;
         this.panelChart.BorderColor = System.Drawing.Color.Gray;
         this.panelChart.Controls.Add( this.chart );
         this.panelChart.HeadingBackColor = System.Drawing.Color.LightBlue;
         this.panelChart.HeadingFont = null;
         this.panelChart.HeadingLeftMargin = 0;
         this.panelChart.HeadingText = null;
         this.panelChart.HeadingTextColor = System.Drawing.Color.Black;
         this.panelChart.HeadingTopMargin = 3;
         this.panelChart.Location = new System.Drawing.Point( 12, 85 );
         this.panelChart.Name = "panelChart";
         this.panelChart.Size = new System.Drawing.Size( 548, 349 );
         this.panelChart.TabIndex = 17;
         // 
         // chart
         // 
         this.chart.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                     | System.Windows.Forms.AnchorStyles.Left )
                     | System.Windows.Forms.AnchorStyles.Right ) ) );
         this.chart.CanSelectMoreCharts = false;
         this.chart.Location = new System.Drawing.Point( 3, 4 );
         this.chart.Name = "chart";
         this.chart.ReadOnly = true;
         this.chart.Size = new System.Drawing.Size( 542, 342 );
         this.chart.TabIndex = 0;
         this.chart.ZoneCategory = null;
         // 
         // btnReset
         // 
         this.btnReset.BackColor = System.Drawing.Color.Transparent;
         this.btnReset.BorderColor = System.Drawing.Color.FromArgb( 100, 40, 50, 120 );
         this.btnReset.CenterImage = null;
         this.btnReset.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnReset.HyperlinkStyle = false;
         this.btnReset.ImageMargin = 2;
         this.btnReset.LeftImage = null;
         this.btnReset.Location = new System.Drawing.Point( 91, 58 );
         this.btnReset.Name = "btnReset";
         this.btnReset.PushStyle = true;
         this.btnReset.RightImage = null;
         this.btnReset.Size = new System.Drawing.Size( 23, 23 );
         this.btnReset.TabIndex = 14;
         this.btnReset.TextAlign = System.Drawing.StringAlignment.Near;
         this.btnReset.TextLeftMargin = 2;
         this.btnReset.TextRightMargin = 2;
         // 
         // EditDataTracks
         // 
         this.AcceptButton = this.btnOk;
         this.CancelButton = this.btnCancel;
         this.ClientSize = new System.Drawing.Size( 572, 474 );
         this.Controls.Add( this.btnReset );
         this.Controls.Add( this.btnZoneBands );
         this.Controls.Add( this.panelChart );
         this.Controls.Add( this.btnAdd );
         this.Controls.Add( this.btnCenter );
         this.Controls.Add( this.btnOk );
         this.Controls.Add( this.btnRemove );
         this.Controls.Add( this.btnCancel );
         this.Controls.Add( this.btnZoomOut );
         this.Controls.Add( this.labelDataTrack );
         this.Controls.Add( this.btnTrim );
         this.Controls.Add( this.txtDataTrack );
         this.Controls.Add( this.btnZoomIn );
         this.Controls.Add( this.btnMoveOneSecondEarlier );
         this.Controls.Add( this.btnImport );
         this.Controls.Add( this.labelStartTime );
         this.Controls.Add( this.btnExport );
         this.Controls.Add( this.txtStartTime );
         this.Controls.Add( this.txtDuration );
         this.Controls.Add( this.btnMoveOneSecondLater );
         this.Controls.Add( this.labelDuration );
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.MinimumSize = new System.Drawing.Size( 500, 320 );
         this.Name = "EditDataTracks";
         this.ShowInTaskbar = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
         this.Text = "Edit Data Tracks";
         this.panelChart.ResumeLayout( false );
         this.ResumeLayout( false );
            #endregion

         }
         private global::DravoVanSoftware.Common.Visuals.TextBox txtStartTime;
         private System.Windows.Forms.Label labelStartTime;
         private global::DravoVanSoftware.Common.Visuals.Button btnMoveOneSecondEarlier;
         private System.Windows.Forms.Label labelDataTrack;
         private global::DravoVanSoftware.Common.Visuals.TextBox txtDataTrack;
         private global::DravoVanSoftware.Common.Visuals.Button btnOk;
         private global::DravoVanSoftware.Common.Visuals.Button btnCancel;
         private global::DravoVanSoftware.Common.Visuals.Button btnMoveOneSecondLater;
         private System.Windows.Forms.Timer timerMoveStartTime;
         private System.Windows.Forms.Label labelDuration;
         private global::DravoVanSoftware.Common.Visuals.TextBox txtDuration;
         private global::DravoVanSoftware.Common.Visuals.Button btnAdd;
         private DravoVanSoftware.Common.Visuals.Button btnRemove;
         private global::DravoVanSoftware.Common.Visuals.Button btnTrim;
         private global::DravoVanSoftware.Common.Visuals.Button btnImport;
         private global::DravoVanSoftware.Common.Visuals.Button btnExport;
         private System.Windows.Forms.ToolTip toolTip;
         private global::DravoVanSoftware.SportTracks.UI.Controls.ActivityDetailChart chart;
         private global::DravoVanSoftware.Common.Visuals.Button btnZoneBands;
         private DravoVanSoftware.Common.Visuals.Button btnCenter;
         private DravoVanSoftware.Common.Visuals.Button btnZoomOut;
         private DravoVanSoftware.Common.Visuals.Button btnZoomIn;
         private DravoVanSoftware.Common.Visuals.Panel panelChart;
         private global::DravoVanSoftware.Common.Visuals.Button btnReset;
   }
}
