/*
 * A WinForms page of the daily activity view that shows and edits one activity's start date, start
 * time, category and location, or shows a read-only summary when several activities are selected.
 * The constructor binds text boxes to activity properties through four accessors.
 * OnSelectedItemsChanged makes the selected activity their model, and RefreshControls either
 * pushes model values into the controls or builds a combined date range, category and location for
 * the whole selection. The data button opens a menu that toggles UseEnteredData. Picking a
 * category on a freshly created activity refills its equipment from the equipment tree. The nested
 * date and time accessors convert between activity-local text and the universal start time held by
 * the model, updating the activity's time-zone offset when it no longer matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.Util;
using TextBox = DravoVanSoftware.Common.Visuals.TextBox;
using Button = DravoVanSoftware.Common.Visuals.Button;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages
{
  internal class ActivitySummaryInfoPage : ActivityDetailPage
  {
    ////////////////////////////////////////////////////////////////////////////////////////////////////
    ///<summary>Default constructor.</summary>
    ////////////////////////////////////////////////////////////////////////////////////////////////////
    public ActivitySummaryInfoPage() :
      base(new Guid("E4BCE22C-658D-4cfc-B9F4-734E45E5E594"))
    {
      // Must run first: the accessors and arrays below reference the text boxes and buttons
      // created here.
      InitializeComponent();

      // The date and time accessors both bind "StartTime", so each edits only its own part of the
      // same value. Every accessor starts with a null model until OnSelectedItemsChanged assigns
      // the selected activity.
      ActivityStartDateAccessor dateAccessor = new ActivityStartDateAccessor(
        dateTextBox, null, "StartTime");
      dateSelector.CenterImage = CommonResources.Images.Calendar16;
      dateSelector.Click += delegate(object sender, EventArgs e)
        {
          // The calendar starts at the activity's local date and uses the week start from the
          // system preferences.
          dateAccessor.SelectFromCalendar(Theme, Application.SystemPreferences.StartOfWeek);
        };

      ActivityCategoryAccessor categoryAccessor = new ActivityCategoryAccessor(
        categoryTextBox, null, "Category");
      categoryTextBox.ButtonClick += delegate(object sender, EventArgs e)
        {
          categoryAccessor.SelectCategory(Theme, Logbook.ActivityCategories);
        };
      // Fires after a category is picked; PrefillEquipmentOnNewActivity ignores activities created
      // more than ten minutes ago.
      categoryAccessor.ModelValueChanged += delegate(object sender, PropertyChangedEventArgs e)
        {
          PrefillEquipmentOnNewActivity(this.SelectedActivity);
        };

      LocationAccessor locationAccessor = new LocationAccessor(locationTextBox, null, "Location");
      locationTextBox.ButtonClick += delegate(object sender, EventArgs e)
        {
          locationAccessor.SelectLocation(Theme, Logbook.Activities);
        };

      useEnteredButton.Click += new EventHandler(OnUseEnteredButtonClick);

      // SetModel and UpdateControls walk this list, so an accessor left out here would never be
      // bound to an activity or refreshed.
      this.modelAccessors = new IControlModelAccessor[]
        {
          dateAccessor,
          new ActivityStartTimeAccessor(timeTextBox, null, "StartTime"),
          categoryAccessor,
          locationAccessor,
        };

      // Used only for theming.
      this.allLabelControls = new Label[]
        {
          dateLabel,
          categoryLabel,
          locationLabel,
        };

      // Themed and enabled as one group. dataLabel and useEnteredButton are not in this list
      // because RefreshUseEnteredControls enables them from track-data availability instead.
      this.allDataControls = new Control[]
        {
          dateTextBox,
          dateSelector,
          timeTextBox,
          categoryTextBox,
          locationTextBox,
        };

      // Cleared together when the page switches to multi-selection summary mode.
      this.allTextControls = new TextBox[]
        {
          dateTextBox,
          timeTextBox,
          categoryTextBox,
          locationTextBox,
        };
    }

    #region Component Designer generated code
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing && (components != null) )
      {
        // components owns the tool tip created in InitializeComponent.
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.categoryTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
      this.categoryLabel = new System.Windows.Forms.Label();
      this.dateTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
      this.dateLabel = new System.Windows.Forms.Label();
      this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.dataLabel = new System.Windows.Forms.Label();
      this.useEnteredButton = new DravoVanSoftware.Common.Visuals.Button();
      this.timeTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
      this.dateSelector = new DravoVanSoftware.Common.Visuals.Button();
      this.locationLabel = new System.Windows.Forms.Label();
      this.locationTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.tableLayoutPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // categoryTextBox
      // 
      this.categoryTextBox.AcceptsReturn = false;
      this.categoryTextBox.AcceptsTab = false;
      this.categoryTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.categoryTextBox.BackColor = System.Drawing.Color.White;
      this.categoryTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
      this.categoryTextBox.ButtonImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
      this.tableLayoutPanel.SetColumnSpan(this.categoryTextBox, 5);
      this.categoryTextBox.Location = new System.Drawing.Point(92, 22);
      this.categoryTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
      this.categoryTextBox.MaxLength = 32767;
      this.categoryTextBox.Multiline = false;
      this.categoryTextBox.Name = "categoryTextBox";
      this.categoryTextBox.PasswordChar = '\0';
      this.categoryTextBox.ReadOnly = true;
      this.categoryTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
      this.categoryTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
      this.categoryTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.categoryTextBox.Size = new System.Drawing.Size(300, 19);
      this.categoryTextBox.TabIndex = 5;
      this.categoryTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      // 
      // categoryLabel
      // 
      this.categoryLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.categoryLabel.Location = new System.Drawing.Point(0, 25);
      this.categoryLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.categoryLabel.Name = "categoryLabel";
      this.categoryLabel.Size = new System.Drawing.Size(89, 14);
      this.categoryLabel.TabIndex = 4;
      this.categoryLabel.Text = "Category:";
      // 
      // dateTextBox
      // 
      this.dateTextBox.AcceptsReturn = false;
      this.dateTextBox.AcceptsTab = false;
      this.dateTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.dateTextBox.BackColor = System.Drawing.Color.White;
      this.dateTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
      this.dateTextBox.ButtonImage = null;
      this.dateTextBox.Location = new System.Drawing.Point(92, 0);
      this.dateTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
      this.dateTextBox.MaxLength = 32767;
      this.dateTextBox.Multiline = false;
      this.dateTextBox.Name = "dateTextBox";
      this.dateTextBox.PasswordChar = '\0';
      this.dateTextBox.ReadOnly = false;
      this.dateTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
      this.dateTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
      this.dateTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.dateTextBox.Size = new System.Drawing.Size(80, 19);
      this.dateTextBox.TabIndex = 1;
      this.dateTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      // 
      // dateLabel
      // 
      this.dateLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.dateLabel.Location = new System.Drawing.Point(0, 3);
      this.dateLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.dateLabel.Name = "dateLabel";
      this.dateLabel.Size = new System.Drawing.Size(89, 14);
      this.dateLabel.TabIndex = 0;
      this.dateLabel.Text = "Date:";
      // 
      // tableLayoutPanel
      // 
      this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutPanel.ColumnCount = 6;
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 92F));
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 83F));
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 22F));
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 68F));
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 22F));
      this.tableLayoutPanel.Controls.Add(this.dataLabel, 4, 0);
      this.tableLayoutPanel.Controls.Add(this.useEnteredButton, 5, 0);
      this.tableLayoutPanel.Controls.Add(this.timeTextBox, 3, 0);
      this.tableLayoutPanel.Controls.Add(this.dateSelector, 2, 0);
      this.tableLayoutPanel.Controls.Add(this.dateLabel, 0, 0);
      this.tableLayoutPanel.Controls.Add(this.categoryTextBox, 1, 1);
      this.tableLayoutPanel.Controls.Add(this.locationLabel, 0, 2);
      this.tableLayoutPanel.Controls.Add(this.dateTextBox, 1, 0);
      this.tableLayoutPanel.Controls.Add(this.categoryLabel, 0, 1);
      this.tableLayoutPanel.Controls.Add(this.locationTextBox, 1, 2);
      this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      this.tableLayoutPanel.RowCount = 3;
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.Size = new System.Drawing.Size(392, 63);
      this.tableLayoutPanel.TabIndex = 4;
      // 
      // dataLabel
      // 
      this.dataLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.dataLabel.Location = new System.Drawing.Point(265, 3);
      this.dataLabel.Margin = new System.Windows.Forms.Padding(0, 3, 6, 3);
      this.dataLabel.Name = "dataLabel";
      this.dataLabel.Size = new System.Drawing.Size(99, 14);
      this.dataLabel.TabIndex = 23;
      this.dataLabel.Text = "Data:";
      this.dataLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // useEnteredButton
      // 
      this.useEnteredButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.useEnteredButton.BackColor = System.Drawing.Color.Transparent;
      this.useEnteredButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
      this.useEnteredButton.CenterImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_EditMore;
      this.useEnteredButton.Cursor = System.Windows.Forms.Cursors.Hand;
      this.useEnteredButton.DialogResult = System.Windows.Forms.DialogResult.None;
      this.useEnteredButton.HyperlinkStyle = true;
      this.useEnteredButton.ImageMargin = 2;
      this.useEnteredButton.LeftImage = null;
      this.useEnteredButton.Location = new System.Drawing.Point(370, 0);
      this.useEnteredButton.Margin = new System.Windows.Forms.Padding(0);
      this.useEnteredButton.Name = "useEnteredButton";
      this.useEnteredButton.PushStyle = true;
      this.useEnteredButton.RightImage = null;
      this.useEnteredButton.Size = new System.Drawing.Size(22, 20);
      this.useEnteredButton.TabIndex = 22;
      this.useEnteredButton.TabStop = false;
      this.useEnteredButton.TextAlign = System.Drawing.StringAlignment.Center;
      this.useEnteredButton.TextLeftMargin = 2;
      this.useEnteredButton.TextRightMargin = 2;
      // 
      // timeTextBox
      // 
      this.timeTextBox.AcceptsReturn = false;
      this.timeTextBox.AcceptsTab = false;
      this.timeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.timeTextBox.BackColor = System.Drawing.Color.White;
      this.timeTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
      this.timeTextBox.ButtonImage = null;
      this.timeTextBox.Location = new System.Drawing.Point(197, 0);
      this.timeTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
      this.timeTextBox.MaxLength = 32767;
      this.timeTextBox.Multiline = false;
      this.timeTextBox.Name = "timeTextBox";
      this.timeTextBox.PasswordChar = '\0';
      this.timeTextBox.ReadOnly = false;
      this.timeTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
      this.timeTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
      this.timeTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.timeTextBox.Size = new System.Drawing.Size(65, 19);
      this.timeTextBox.TabIndex = 3;
      this.timeTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      // 
      // dateSelector
      // 
      this.dateSelector.BackColor = System.Drawing.Color.Transparent;
      this.dateSelector.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
      this.dateSelector.CenterImage = null;
      this.dateSelector.DialogResult = System.Windows.Forms.DialogResult.None;
      this.dateSelector.HyperlinkStyle = false;
      this.dateSelector.ImageMargin = 2;
      this.dateSelector.LeftImage = null;
      this.dateSelector.Location = new System.Drawing.Point(175, 0);
      this.dateSelector.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.dateSelector.Name = "dateSelector";
      this.dateSelector.PushStyle = true;
      this.dateSelector.RightImage = null;
      this.dateSelector.Size = new System.Drawing.Size(19, 19);
      this.dateSelector.TabIndex = 2;
      this.dateSelector.TabStop = false;
      this.dateSelector.TextAlign = System.Drawing.StringAlignment.Center;
      this.dateSelector.TextLeftMargin = 2;
      this.dateSelector.TextRightMargin = 2;
      // 
      // locationLabel
      // 
      this.locationLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.locationLabel.Location = new System.Drawing.Point(0, 47);
      this.locationLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.locationLabel.Name = "locationLabel";
      this.locationLabel.Size = new System.Drawing.Size(89, 14);
      this.locationLabel.TabIndex = 6;
      this.locationLabel.Text = "Location:";
      // 
      // locationTextBox
      // 
      this.locationTextBox.AcceptsReturn = false;
      this.locationTextBox.AcceptsTab = false;
      this.locationTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.locationTextBox.BackColor = System.Drawing.Color.White;
      this.locationTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
      this.locationTextBox.ButtonImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
      this.tableLayoutPanel.SetColumnSpan(this.locationTextBox, 5);
      this.locationTextBox.Location = new System.Drawing.Point(92, 44);
      this.locationTextBox.Margin = new System.Windows.Forms.Padding(0);
      this.locationTextBox.MaxLength = 32767;
      this.locationTextBox.Multiline = false;
      this.locationTextBox.Name = "locationTextBox";
      this.locationTextBox.PasswordChar = '\0';
      this.locationTextBox.ReadOnly = false;
      this.locationTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
      this.locationTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
      this.locationTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.locationTextBox.Size = new System.Drawing.Size(300, 19);
      this.locationTextBox.TabIndex = 7;
      this.locationTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      // 
      // ActivitySummaryInfoPage
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.Controls.Add(this.tableLayoutPanel);
      this.Name = "ActivitySummaryInfoPage";
      this.Size = new System.Drawing.Size(392, 63);
      this.tableLayoutPanel.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    private IContainer components;
    private TextBox categoryTextBox;
    private Label categoryLabel;
    private TextBox dateTextBox;
    private Label dateLabel;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
    private DravoVanSoftware.Common.Visuals.TextBox locationTextBox;
    private System.Windows.Forms.Label locationLabel;
    private Button dateSelector;
    private DravoVanSoftware.Common.Visuals.TextBox timeTextBox;
    private Button useEnteredButton;
    private Label dataLabel;
    private System.Windows.Forms.ToolTip toolTip;

    /// <summary>
    /// One accessor per editable field; the arrays below group the same controls by how they are
    /// themed, enabled or cleared.
    /// </summary>
    private IList<IControlModelAccessor> modelAccessors;
    private IList<Label> allLabelControls;
    private IList<Control> allDataControls;
    private IList<TextBox> allTextControls;

    ////////////////////////////////////////////////////////////////////////////////////////////////////
    ///<summary>Themes changed.</summary>
    ///
    ///<param name="visualTheme">The visual theme.</param>
    ////////////////////////////////////////////////////////////////////////////////////////////////////
    public override void ThemeChanged(ITheme visualTheme)
    {
      base.ThemeChanged(visualTheme);

      ControlUtils.ThemeChanged(visualTheme, this.allLabelControls);
      ControlUtils.ThemeChanged(visualTheme, this.allDataControls);

      // These two controls sit outside allDataControls, so they need their own theming call.
      ControlUtils.ThemeChanged(visualTheme, new Control[] {
        dataLabel,
        useEnteredButton });
    }

    ////////////////////////////////////////////////////////////////////////////////////////////////////
    ///<summary>UIs the culture changed.</summary>
    ///
    ///<param name="culture">The culture.</param>
    ////////////////////////////////////////////////////////////////////////////////////////////////////
    public override void UICultureChanged(CultureInfo culture)
    {
      base.UICultureChanged(culture);
      // Labels are rebuilt from localized resources with a trailing colon, replacing the
      // designer's English text.
      this.dateLabel.Text = CommonResources.Text.LabelDate + ":";
      this.dataLabel.Text = CommonResources.Text.LabelData + ":";
      this.categoryLabel.Text = CommonResources.Text.LabelCategory + ":";
      this.locationLabel.Text = CommonResources.Text.LabelLocation + ":";
    }

    ////////////////////////////////////////////////////////////////////////////////////////////////////
    ///<summary>Event Handler (virtual) - called when the selected activities changed.</summary>
    ////////////////////////////////////////////////////////////////////////////////////////////////////
    protected override void OnSelectedItemsChanged()
    {
      // Models are assigned before the base handler runs, so anything it triggers works with
      // accessors already bound to the new activity.
      ControlModelAccessors.SetModel(this.SelectedActivity, this.modelAccessors);

      base.OnSelectedItemsChanged();
    }

    ////////////////////////////////////////////////////////////////////////////////////////////////////
    ///<summary>Refreshes the controls.</summary>
    ////////////////////////////////////////////////////////////////////////////////////////////////////
    protected override void RefreshControls()
    {
      // A null SelectedActivity puts the page in summary mode over AllSelectedActivities.
      IActivity selectedActivity = this.SelectedActivity;

      if (selectedActivity != null)
      {
        this.dateSelector.Visible = true;
        this.timeTextBox.Visible = true;
        // Single-activity layout: the date box occupies only column 1, leaving columns 2 and 3 for
        // the calendar button and the time box.
        this.tableLayoutPanel.SetColumnSpan(this.dateTextBox, 1);
        ControlModelAccessors.UpdateControls(this.modelAccessors);
      }
      else
      {
        this.dateSelector.Visible = false;
        this.timeTextBox.Visible = false;
        // Summary layout: the selector and time box are hidden, and the date box spans columns 1–3
        // (83 + 22 + 68 = 173 px) so a date range fits.
        this.tableLayoutPanel.SetColumnSpan(this.dateTextBox, 3);

        // Blanking first means an empty selection leaves all fields empty.
        ControlUtils.SetText(string.Empty, allTextControls);

        IList<IActivity> activities = this.AllSelectedActivities;
        if (activities.Count > 0)
        {
          // Find the first date among the activities and the last date among them
          GroupedActivities totals = GroupedActivities.CreateTotalsRow((IActivityCategory)null, activities);
          this.categoryTextBox.Text = totals.CategoryName;
          this.locationTextBox.Text = totals.Location;
          
          // Tracks the earliest and latest local start. Example: local starts of day 3 at 09:00,
          // day 1 at 18:00 and day 2 at 07:00 give startDate day 1 and lastDate day 3.
          DateTime startDate = Activity.LocalTime(activities[0], activities[0].StartTime);
          DateTime lastDate = startDate;
          foreach (IActivity activity in activities)
          {
            DateTime activityLocalTime = Activity.LocalTime(activity, activity.StartTime);
            if (activityLocalTime < startDate)
              startDate = activityLocalTime;
            
            if (activityLocalTime > lastDate)
              lastDate = activityLocalTime;
          }

          // Truncating to dates makes two activities on the same day at different hours show a
          // single date instead of a range.
          startDate = startDate.Date;
          lastDate = lastDate.Date;

          if (startDate != lastDate)
            this.dateTextBox.Text = startDate.ToShortDateString() + " - " + lastDate.ToShortDateString();
          else
            this.dateTextBox.Text = startDate.ToShortDateString();
        }
      }

      // Data controls are enabled only for a single activity, so summary text can't be edited back
      // into a model.
      ControlUtils.SetEnabled(selectedActivity != null, this.allDataControls);

      // Runs in both modes; with a null activity the data button is disabled.
      this.RefreshUseEnteredControls(selectedActivity);
    }

    private void OnUseEnteredButtonClick(object sender, EventArgs e)
    {
      IActivity activity = this.SelectedActivity;
      if (activity == null)
        return;

      // A fresh menu is built on every click. Each item's check mark mirrors UseEnteredData, so
      // exactly one item is checked.
      ContextMenuStrip menu = new ContextMenuStrip();
      menu.RightToLeft = RightToLeft;
      menu.ShowCheckMargin = true;
      menu.Renderer = new ThemedContextMenuStripRenderer(this.Theme);

      ToolStripMenuItem menuItem = new ToolStripMenuItem(
        DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_ActivityPage_Summary_btnUseEntered_No_Tooltip,
        CommonResources.Images.Calculator16,
        delegate(object sender2, EventArgs e2)
        {
          activity.UseEnteredData = false;
        });
      menuItem.Checked = !activity.UseEnteredData;
      menu.Items.Add(menuItem);

      menuItem = new ToolStripMenuItem(
        DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_ActivityPage_Summary_btnUseEntered_Yes_Tooltip,
        CommonResources.Images.Edit16,
        delegate(object sender2, EventArgs e2)
        {
          // Entered values are seeded from the calculated ones, using the selected climb zone,
          // before the flag switches.
          Activity.PrefillEnteredFromCalculated(activity, SelectedClimbZone);
          activity.UseEnteredData = true;
        });
      menuItem.Checked = activity.UseEnteredData;
      menu.Items.Add(menuItem);

      // The menu opens beside the button's outer edge: 2 px past its right side in left-to-right
      // layout, or 2 px left of it in right-to-left. It also starts 2 px above the top.
      Point menuAnchor = new Point((RightToLeft == RightToLeft.No) ? this.useEnteredButton.Width + 2 : -2, -2);
      ToolStripDropDownDirection direction = (RightToLeft == RightToLeft.No) ? ToolStripDropDownDirection.BelowRight : ToolStripDropDownDirection.BelowLeft;
      menu.Show(this.useEnteredButton.PointToScreen(menuAnchor), direction);
    }

    private void RefreshUseEnteredControls(IActivity activity)
    {
      bool useEntered = false;
      bool hasTrackData = false;
      if (activity != null)
      {
        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
        
        // Was going to restrict this further so wouldnt be switched if no route,
        // but realized you may be on a treadmill with heartrate sensor etc
        useEntered = activity.UseEnteredData || !info.HasAnyTrackData;
        hasTrackData = info.HasAnyTrackData;
      }

      Image editMoreImage = (RightToLeft == RightToLeft.No) ?
        DravoVanSoftware.SportTracks.Properties.Resources.Image_16_EditMore :
        DravoVanSoftware.SportTracks.Properties.Resources.Image_16_EditMore_RTL;

      Image calcMoreImage = (RightToLeft == RightToLeft.No) ?
        DravoVanSoftware.SportTracks.Properties.Resources.Image_16_CalculatorMore :
        DravoVanSoftware.SportTracks.Properties.Resources.Image_16_CalculatorMore_RTL;

      this.useEnteredButton.CenterImage = useEntered ? editMoreImage : calcMoreImage;
      this.toolTip.SetToolTip(this.useEnteredButton, useEntered ?
        DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_ActivityPage_Summary_btnUseEntered_Yes_Tooltip :
        DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_ActivityPage_Summary_btnUseEntered_No_Tooltip);

      // Switching data sources only makes sense when track data exists, so the label and button
      // are disabled otherwise.
      ControlUtils.SetEnabled(hasTrackData, new Control[] { this.dataLabel, this.useEnteredButton });
    }

    private void PrefillEquipmentOnNewActivity(IActivity activity)
    {
      if (activity == null)
        return;

      // Only prefill if this is a new activity.
      DateTime created = activity.Metadata.Created;
      // Created is compared against UTC now. Example: created at 12:00 and now 12:09 goes on,
      // while now 12:11 returns without touching equipment.
      if (created.AddMinutes(10) < DateTime.Now.ToUniversalTime())
        return;

      IList<IEquipmentItem> prefilled = new List<IEquipmentItem>();
      GetCategoryEquipmentPrefills(prefilled, this.Logbook.Equipment, activity.Category);

      // Existing equipment is replaced only when at least one item matched the category; otherwise
      // it is left as it was.
      if (prefilled.Count > 0)
      {
        activity.EquipmentUsed.Clear();
        foreach (IEquipmentItem item in prefilled)
          activity.EquipmentUsed.Add(item);
      }
    }

    private void GetCategoryEquipmentPrefills(IList<IEquipmentItem> prefilled, IEnumerable<IEquipmentItem> equipmentItems, IActivityCategory category)
    {
      foreach (IEquipmentItem equipmentItem in equipmentItems)
      {
        // Contains guards against adding an item twice.
        if (equipmentItem.InUse && equipmentItem.PrefillCategories.Contains(category) && !prefilled.Contains(equipmentItem))
          prefilled.Add(equipmentItem);

        // Recurses depth-first into sub-parts even when the parent is not in use, so an in-use
        // part under a retired item can still be prefilled.
        if (equipmentItem.SubParts.Count > 0)
          GetCategoryEquipmentPrefills(prefilled, equipmentItem.SubParts, category);
      }
    }

    #region ActivityControlModelAccessors
    private class ActivityStartDateAccessor : TextBoxModelAccessor<DateTime>
    {
      public ActivityStartDateAccessor(TextBox textBox, object model, string propertyName) :
        base(textBox, model, propertyName)
      {
        this.UpdateStyle = UpdateStyleType.Validated;
      }
      
      public void SelectFromCalendar(ITheme theme, DayOfWeek startOfWeek)
      {
        DateTime oldTime = this.ModelValue;
        // ModelValue is read before the type check; when the model is not an activity, the method
        // returns without opening the calendar.
        if (!(this.Model is IActivity))
          return;

        IActivity activity = (IActivity)this.Model;
        DateTime startTime = Activity.LocalTime(activity, oldTime);
        ControlUtils.OpenCalendarPopup(theme, startOfWeek, this.TextBox, startTime, false,
          delegate(DateTime selectedDate)
          {
            // The picked date keeps the current local time of day, and the text box is refreshed
            // from the new model value.
            this.ModelValue = SetStartTimeYearMonthDay(activity, selectedDate);
            this.UpdateControl();
          });
      }

      protected override DateTime DoGetControlValue()
      {
        return this.ToDateTime(this.TextBox.Text);
      }

      protected override void DoSetControlValue(DateTime value)
      {
        this.TextBox.Text = this.ToString(value);
      }

      protected virtual DateTime ToDateTime(string value)
      {
        // Null text, blank text, a non-activity model and unparsable text all yield the current
        // model value, so invalid input reverts on refresh.
        if ((value == null) || !(this.Model is IActivity))
          return this.ModelValue;

        value = value.Trim();
        if (value.Length == 0)
          return this.ModelValue;

        IActivity activity = (IActivity)this.Model;

        try
        {
          DateTime oldLocalTime = Activity.LocalTime(activity, activity.StartTime);
          // Parsed with the current culture, the same one ToShortDateString uses for display.
          DateTime selectedDate = DateTime.Parse(value);

          // Changing the date when already on the correct date is always buggy, causes time changes when converting timezone back and forth.
          if (selectedDate != oldLocalTime.Date)
            selectedDate = SetStartTimeYearMonthDay(activity, selectedDate);
          else
            selectedDate = this.ModelValue;
          
          return selectedDate;
        }
        catch { /* parsing failed, we'll ignore that entirely */ }

        return this.ModelValue;
      }

      protected virtual string ToString(DateTime value)
      {
        // MinValue shows as an empty box instead of a formatted minimum date.
        if ((value == DateTime.MinValue) || !(this.Model is IActivity))
          return "";

        IActivity activity = (IActivity)this.Model;
        return Activity.LocalTime(activity, value).ToShortDateString();
      }

      /// <summary>
      /// Sets the date (year, month, day) on the activity start time.
      /// This method successfully keeps the time on the very same time on their respective dates.
      /// </summary>
      private DateTime SetStartTimeYearMonthDay(IActivity activity, DateTime startTime)
      {
        DateTime localTime = Activity.LocalTime(activity, activity.StartTime);
        // Takes year, month and day from the picked date and hour, minute and second from the
        // current local start time. Milliseconds are dropped.
        localTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, localTime.Hour, localTime.Minute, localTime.Second);

        DateTime utcTime = Activity.UniversalTime(activity, localTime);
        // The offset comes from the machine's time zone at the new instant. If the new date falls
        // on the other side of a daylight-saving change (for example +2 h instead of the stored +1
        // h), the activity's offset is replaced.
        TimeSpan timeZoneOffset = utcTime.ToLocalTime() - utcTime;
        if (timeZoneOffset.TotalHours != activity.TimeZoneUtcOffset.TotalHours)
          activity.TimeZoneUtcOffset = timeZoneOffset;

        // Converted again so the returned universal time uses the offset that may have just been
        // updated.
        return Activity.UniversalTime(activity, localTime);
      }
    }

    private class ActivityStartTimeAccessor : TextBoxModelAccessor<DateTime>
    {
      public ActivityStartTimeAccessor(TextBox textBox, object model, string propertyName) :
        base(textBox, model, propertyName)
      {
        this.UpdateStyle = UpdateStyleType.Validated;
      }

      protected override DateTime DoGetControlValue()
      {
        return this.ToDateTime(this.TextBox.Text);
      }

      protected override void DoSetControlValue(DateTime value)
      {
        this.TextBox.Text = this.ToString(value);
      }

      protected virtual DateTime ToDateTime(string value)
      {
        if (!(this.Model is IActivity))
          return this.ModelValue;

        value = (value == null) ? "" : value.Trim();

        IActivity activity = (IActivity)this.Model;

        // Clearing the box only turns off HasStartTime; the date part of the start time stays as
        // it is.
        if (value.Length == 0)
        {
          // Empty Time textbox means no time.
          if (activity.HasStartTime)
            activity.HasStartTime = false;

          return this.ModelValue;
        }

        DateTime oldLocalTime = Activity.LocalTime(activity, activity.StartTime);

        TimeSpan time = oldLocalTime.TimeOfDay;
        try
        {
          time = TextUtils.ParseTimeOfDayText(value);
          // The old seconds are added back. Example: an old start of 07:30:45 with text "07:30"
          // gives 07:30:45, which equals the old time, so nothing changes.
          time = time.Add(TimeSpan.FromSeconds(oldLocalTime.Second));

          // Changing a time even to say the same value can get rounded with seconds being zeroed. Dont want it to get modified when unnecessary.
          if ((time != oldLocalTime.TimeOfDay) || !activity.HasStartTime)
          {
            DateTime newLocalTime = new DateTime(oldLocalTime.Year, oldLocalTime.Month, oldLocalTime.Day, time.Hours, time.Minutes, time.Seconds);
            
            // Same offset check as SetStartTimeYearMonthDay: the machine zone's offset at the new
            // instant replaces a differing activity offset before the final conversion.
            DateTime utcTime = Activity.UniversalTime(activity, newLocalTime);
            TimeSpan timeZoneOffset = utcTime.ToLocalTime() - utcTime;
            if (timeZoneOffset.TotalHours != activity.TimeZoneUtcOffset.TotalHours)
              activity.TimeZoneUtcOffset = timeZoneOffset;

            if (!activity.HasStartTime)
              activity.HasStartTime = true;
            return Activity.UniversalTime(activity, newLocalTime);
          }
        }
        catch { /* parsing failed, we'll ignore that entirely */ }

        // Reached on parse failure or unchanged time; the model keeps its value.
        return this.ModelValue;
      }

      protected virtual string ToString(DateTime value)
      {
        if ((value == DateTime.MinValue) || !(this.Model is IActivity))
          return "";

        IActivity activity = (IActivity)this.Model;
        // An activity without a start time shows an empty box, even though its StartTime still
        // holds a date.
        if (activity.HasStartTime)
          return Activity.LocalTime(activity, value).ToShortTimeString();
        
        return "";
      }
    }

    private class ActivityCategoryAccessor : TextBoxModelAccessor<IActivityCategory>
    {
      public ActivityCategoryAccessor(TextBox textBox, object model, string propertyName) :
        base(textBox, model, propertyName)
      {
        // Read-only because text can't be converted back to a category; values come in only
        // through SelectCategory.
        textBox.ReadOnly = true;
      }
      
      public void SelectCategory(ITheme theme, IEnumerable<IActivityCategory> activityCategories)
      {
        IActivityCategory oldCategory = this.ModelValue;

        TreeListPopup popup = new TreeListPopup();
        popup.RightToLeft = TextBox.RightToLeft;
        popup.ThemeChanged(theme);
        popup.Height = 200;
        popup.FitContent = false;

        popup.Tree.Columns.Add(new TreeList.Column("Name"));
        popup.Tree.RowData = activityCategories;
        popup.Tree.ContentProvider = new ActivityCategoryContentProvider();
        popup.Tree.ShowPlusMinus = true;
        // The current category is preselected and expanded, so the popup opens at the current
        // choice.
        popup.Tree.Selected = new object[] { oldCategory };
        popup.Tree.SetExpanded(oldCategory, true);
        popup.ItemSelected += delegate(object sender, TreeListPopup.ItemSelectedEventArgs e)
        {
          // Only category rows are accepted; any other item is ignored.
          if (e.Item is IActivityCategory)
          {
            this.ModelValue = (IActivityCategory) e.Item;
            this.UpdateControl();
          }
        };
        // The popup is anchored to the text box's screen rectangle, found through its parent's
        // coordinates.
        popup.Popup(this.TextBox.Parent.RectangleToScreen(this.TextBox.Bounds));
      }

      protected override IActivityCategory DoGetControlValue()
      {
        // Never reached through typing because the box is read-only.
        throw new NotImplementedException("Cannot convert TextBox text to an IActivityCategory.");
      }

      protected override void DoSetControlValue(IActivityCategory value)
      {
        // Shows the category's full path, not just its own name.
        this.TextBox.Text = ActivityCategory.CategoryPath(value);
      }
    }

    private class LocationAccessor : TextBoxStringModelAccessor
    {
      public LocationAccessor(TextBox textBox, object model, string propertyName) :
        base(textBox, model, propertyName)
      {
      }

      public void SelectLocation(ITheme theme, IEnumerable<IActivity> activities)
      {
        // Offers every location used by the given activities as a tree, splitting each location on
        // ':' into levels.
        SelectFromHierarchyTree(theme, Activity.Locations(activities), ':');
      }
    }
    #endregion
  }
}
