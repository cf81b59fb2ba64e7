/*
 * Shows a "week of" date label beside back, forward and today buttons, and forwards each click to
 * the MainWindow assigned through the MainWindow property. The label text is rebuilt from that
 * window's WeekStartDate whenever the window raises WeekStartDateChanged, the UI culture changes,
 * or CurrentStartChanged is called. Until a window is assigned, clicks do nothing and the label
 * shows DateTime.MinValue.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using System.Globalization;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView
{
   public class MainWindowButtonPanel : UserControl
   {
      private MainWindow mainWindow;
      private IContainer components;
      private DravoVanSoftware.Common.Visuals.Button todayButton;
      private DravoVanSoftware.Common.Visuals.Button backButton;
      private DravoVanSoftware.Common.Visuals.Button forwardButton;
      private System.Windows.Forms.Label viewDatesLabel;
      private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;

      /// <summary>
      /// User control that displays the left and right buttons (and text) to move to the
      /// next or previous periods in the main window.
      /// </summary>
      public MainWindowButtonPanel()
      {
         InitializeComponent();
         todayButton.LeftImage = CommonResources.Images.Calendar16;
         // The null checks make clicks that arrive before a window is assigned do nothing, instead
         // of throwing.
         backButton.Click += delegate { if (mainWindow != null) { mainWindow.GoBackOneWeek(); } };
         forwardButton.Click += delegate { if (mainWindow != null) { mainWindow.GoForwardOneWeek(); } };
         todayButton.Click += delegate { if (mainWindow != null) { mainWindow.GoToToday(); } };
      }

      public void ThemeChanged(ITheme visualTheme)
      {
         viewDatesLabel.ForeColor = visualTheme.ControlText;
      }

      public void UICultureChanged(CultureInfo culture)
      {
         // In a right-to-left layout the two arrow images are swapped, so the back button shows
         // the forward image and the forward button shows the back image.
         backButton.CenterImage = RightToLeft == RightToLeft.No ? Resources.Image_16_Back : Resources.Image_16_Forward;
         forwardButton.CenterImage = RightToLeft == RightToLeft.No ? Resources.Image_16_Forward : Resources.Image_16_Back;
         todayButton.Text = CommonResources.Text.LabelToday;
         // The localized "Today" text can differ in length, so the button is resized to fit it
         // after the text is set.
         ControlUtils.FitControlToContents<DravoVanSoftware.Common.Visuals.Button>(new DravoVanSoftware.Common.Visuals.Button[] { todayButton });

         RefreshViewDatesText();
      }

      public void CurrentStartChanged()
      {
         RefreshViewDatesText();
      }

      internal MainWindow MainWindow
      {
         // Each assignment subscribes one more handler to the given window, and a window assigned
         // earlier keeps its handler. A null value throws when the event is accessed.
         set { mainWindow = value; mainWindow.WeekStartDateChanged += delegate { RefreshViewDatesText(); } ; }
      }

      private void RefreshViewDatesText()
      {
         // The resource string's {0} placeholder receives the week start as a short date in the
         // current culture.
         viewDatesLabel.Text = String.Format(Resources.UI_Views_Activities_Daily_MainWindow_labelViewDates_Weekly_Text,
                                              WeekStartDate.ToShortDateString());
      }

      private DateTime WeekStartDate
      {
         get
         {
            if (mainWindow != null)
            {
               return mainWindow.WeekStartDate;
            }
            // With no window assigned, the label shows the smallest possible date.
            return DateTime.MinValue;
         }
      }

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
         this.todayButton = new DravoVanSoftware.Common.Visuals.Button();
         this.backButton = new DravoVanSoftware.Common.Visuals.Button();
         this.forwardButton = new DravoVanSoftware.Common.Visuals.Button();
         this.viewDatesLabel = new System.Windows.Forms.Label();
         this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         this.tableLayoutPanel.SuspendLayout();
         this.SuspendLayout();
         // 
         // todayButton
         // 
         this.todayButton.BackColor = System.Drawing.Color.Transparent;
         this.todayButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         this.todayButton.CenterImage = null;
         this.todayButton.DialogResult = System.Windows.Forms.DialogResult.None;
         this.todayButton.HyperlinkStyle = false;
         this.todayButton.ImageMargin = 2;
         this.todayButton.LeftImage = null;
         this.todayButton.Location = new System.Drawing.Point(246, 0);
         this.todayButton.Margin = new System.Windows.Forms.Padding(0);
         this.todayButton.Name = "todayButton";
         this.todayButton.PushStyle = true;
         this.todayButton.RightImage = null;
         this.todayButton.Size = new System.Drawing.Size(65, 21);
         this.todayButton.TabIndex = 11;
         this.todayButton.Text = "Today";
         this.todayButton.TextAlign = System.Drawing.StringAlignment.Near;
         this.todayButton.TextLeftMargin = 2;
         this.todayButton.TextRightMargin = 2;
         // 
         // backButton
         // 
         this.backButton.BackColor = System.Drawing.Color.Transparent;
         this.backButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         this.backButton.CenterImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Back;
         this.backButton.DialogResult = System.Windows.Forms.DialogResult.None;
         this.backButton.HyperlinkStyle = false;
         this.backButton.ImageMargin = 2;
         this.backButton.LeftImage = null;
         this.backButton.Location = new System.Drawing.Point(200, 0);
         this.backButton.Margin = new System.Windows.Forms.Padding(0, 0, 2, 0);
         this.backButton.Name = "backButton";
         this.backButton.PushStyle = true;
         this.backButton.RightImage = null;
         this.backButton.Size = new System.Drawing.Size(21, 21);
         this.backButton.TabIndex = 9;
         this.backButton.TextAlign = System.Drawing.StringAlignment.Center;
         this.backButton.TextLeftMargin = 2;
         this.backButton.TextRightMargin = 2;
         // 
         // forwardButton
         // 
         this.forwardButton.BackColor = System.Drawing.Color.Transparent;
         this.forwardButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         this.forwardButton.CenterImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Forward;
         this.forwardButton.DialogResult = System.Windows.Forms.DialogResult.None;
         this.forwardButton.HyperlinkStyle = false;
         this.forwardButton.ImageMargin = 2;
         this.forwardButton.LeftImage = null;
         this.forwardButton.Location = new System.Drawing.Point(223, 0);
         this.forwardButton.Margin = new System.Windows.Forms.Padding(0, 0, 2, 0);
         this.forwardButton.Name = "forwardButton";
         this.forwardButton.PushStyle = true;
         this.forwardButton.RightImage = null;
         this.forwardButton.Size = new System.Drawing.Size(21, 21);
         this.forwardButton.TabIndex = 10;
         this.forwardButton.TextAlign = System.Drawing.StringAlignment.Center;
         this.forwardButton.TextLeftMargin = 2;
         this.forwardButton.TextRightMargin = 2;
         // 
         // viewDatesLabel
         // 
         this.viewDatesLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.viewDatesLabel.Location = new System.Drawing.Point(0, 3);
         this.viewDatesLabel.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
         this.viewDatesLabel.Name = "viewDatesLabel";
         this.viewDatesLabel.Size = new System.Drawing.Size(194, 19);
         this.viewDatesLabel.TabIndex = 8;
         this.viewDatesLabel.Text = "Week of {0}";
         // 
         // tableLayoutPanel
         // 
         this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.tableLayoutPanel.ColumnCount = 4;
         this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
         this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
         this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
         this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tableLayoutPanel.Controls.Add(this.viewDatesLabel, 0, 0);
         this.tableLayoutPanel.Controls.Add(this.todayButton, 3, 0);
         this.tableLayoutPanel.Controls.Add(this.backButton, 1, 0);
         this.tableLayoutPanel.Controls.Add(this.forwardButton, 2, 0);
         this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
         this.tableLayoutPanel.Name = "tableLayoutPanel";
         this.tableLayoutPanel.RowCount = 1;
         this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tableLayoutPanel.Size = new System.Drawing.Size(455, 24);
         this.tableLayoutPanel.TabIndex = 12;
         // 
         // MainWindowButtonPanel
         // 
         this.Controls.Add(this.tableLayoutPanel);
         this.Name = "MainWindowButtonPanel";
         this.Size = new System.Drawing.Size(455, 24);
         this.tableLayoutPanel.ResumeLayout(false);
         this.ResumeLayout(false);

      }
      #endregion
   }
}
