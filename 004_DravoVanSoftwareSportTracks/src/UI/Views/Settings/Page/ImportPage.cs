/*
 * A settings page for import options with two prefill check boxes, a split check box and an hours
 * box. Each control is bound to the application's import settings through a model accessor, and
 * the page hands these accessors to its base class. The hours box is enabled and shows a value
 * only while SplitActivity is on. For this, the page listens to the settings' PropertyChanged
 * event and, when that property changes, sets the box's Enabled state and refills its text. The
 * hours accessor raises entries below a quarter hour to 0.25, and it blanks the box when splitting
 * is off.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page
{
   internal class ImportPage : SettingsPageBase, ISettingsPage
   {
      /// <summary>
      /// This accessor binds SplitActivityHours and also reads SplitActivity when it formats the
      /// value for display.
      /// </summary>
      private class SplitHoursAccessor : TextBoxFloatModelAccessor
      {
         private IImportSettings importSettings;

         public SplitHoursAccessor(DravoVanSoftware.Common.Visuals.TextBox textBox, IImportSettings importSettings)
           : base(textBox, importSettings, "SplitActivityHours")
         {
            this.importSettings = importSettings;

            // Under the inherited MinMaxValue handling, an entry of 0.1 becomes 0.25 hours;
            // MaximumValue stays NaN, so there is no upper bound.
            MinimumValue = 0.25f;
         }

         protected override string ToString(float value)
         {
            // While splitting is off, the box stays blank whatever hours are stored; a null
            // settings object falls through to normal formatting.
            if (importSettings != null && !importSettings.SplitActivity)
               return "";
            else
               return base.ToString(value);
         }
      }

      #region Settings
      private Common.Visuals.Fitness.IImportSettings importSettings;

      #endregion

      #region Private Fields
      private SplitHoursAccessor splitHoursAccessor;

      #endregion //Private Fields

      #region GUI Designer code
      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.CheckBox prefillLocationCheckBox;
      private System.Windows.Forms.CheckBox prefillCategoryCheckBox;
      private DravoVanSoftware.Common.Visuals.Button editFileExtensionsButton;
      private CheckBox splitCheckBox;
      private DravoVanSoftware.Common.Visuals.TextBox splitHoursTextBox;
      private Label splitHoursLabel;
      private TableLayoutPanel tableLayoutPanel;

      #endregion

      #region Constructors
      public ImportPage()
      {
         InitializeComponent();

         // Without an application instance the page is still built, and every accessor then gets a
         // null settings object.
         importSettings = Application.Instance != null ? Application.Instance.SystemPreferences.ImportSettings : null;
         if (importSettings != null)
         {
            // The cast needs the preferences to return the concrete ImportSettings type; any other
            // implementation throws InvalidCastException here.
            ImportSettings s = (ImportSettings)importSettings;
            // Only the property name is passed on, and OnImportSettingsPropertyChanged decides
            // which controls to refresh.
            s.PropertyChanged += new PropertyChangedEventHandler((sender, e) => {
               OnImportSettingsPropertyChanged(e.PropertyName);
            });
         }

         // The accessor is kept in a field as well as in the list below, so
         // RefreshSplitHoursTextBox can refill this one box on its own.
         splitHoursAccessor = new SplitHoursAccessor(splitHoursTextBox, importSettings);
         ModelAccessors = new IControlModelAccessor[]{
            new CheckBoxModelAccessor(prefillLocationCheckBox, importSettings, "PrefillLocation"),
            new CheckBoxModelAccessor(prefillCategoryCheckBox, importSettings, "PrefillCategory"),
            new CheckBoxModelAccessor(splitCheckBox, importSettings, "SplitActivity"),
            splitHoursAccessor};
         AllLabelControls = new Label[] { splitHoursLabel };

         AllDataControls = new Control[] {
            prefillLocationCheckBox,
            prefillCategoryCheckBox,
            splitCheckBox,
            splitHoursTextBox
         };
      }

      #endregion

      #region Properties
      public Guid Id
      {
         get
         {
            // The same identifier value is returned each time, although a new Guid instance is
            // built per call.
            return new Guid("C245CB78-EB7D-4545-BC48-74F386485031");
         }
      }

      public override string PageName
      {
         get { return Resources.UI_Views_Settings_Page_ImportPage_Title; }
      }

      #endregion

      #region Methods

      public override void UICultureChanged(CultureInfo culture)
      {
         base.UICultureChanged(culture);

         prefillLocationCheckBox.Text = Resources.UI_Views_Settings_Page_ImportPage_chkPrefillLocation_Text;
         prefillCategoryCheckBox.Text = Resources.UI_Views_Settings_Page_ImportPage_chkPrefillCategory_Text;
         splitCheckBox.Text = Resources.UI_Views_Settings_Page_ImportPage_chkSplit_Text;
         // The hours caption comes from the time unit's plural label, not from this page's own
         // resources.
         splitHoursLabel.Text = Time.LabelPlural(Time.TimeRange.Hours);
         editFileExtensionsButton.Text = Resources.UI_Views_Settings_Page_ImportPage_btnFileExtensions_Text;
      }

      protected override void RefreshControls()
      {
         base.RefreshControls();

         // After the base refresh, the hours box's enabled state and text are applied again,
         // because both depend on SplitActivity.
         RefreshSplitHoursTextBox();
      }

      protected virtual void OnImportSettingsPropertyChanged(string propertyName)
      {
         switch (propertyName)
         {
            // Only SplitActivity affects another control; changes to any other property are
            // ignored here.
            case "SplitActivity":
               RefreshSplitHoursTextBox();
               break;
         }
      }

      protected virtual void RefreshSplitHoursTextBox()
      {
         // The box is disabled when there are no settings or splitting is off, and the refill then
         // blanks it through SplitHoursAccessor.ToString.
         splitHoursTextBox.Enabled = importSettings != null && importSettings.SplitActivity;
         splitHoursAccessor.UpdateControl();
      }

      #region Clean up

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #endregion
      #endregion

      #region Component Designer generated code
      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.prefillLocationCheckBox = new System.Windows.Forms.CheckBox();
         this.prefillCategoryCheckBox = new System.Windows.Forms.CheckBox();
         this.editFileExtensionsButton = new DravoVanSoftware.Common.Visuals.Button();
         this.splitCheckBox = new CheckBox();
         this.splitHoursTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
         this.splitHoursLabel = new Label();
         this.tableLayoutPanel = new TableLayoutPanel();

         this.tableLayoutPanel.SuspendLayout();
         this.SuspendLayout();
         // 
         // prefillLocationCheckBox 
         // 
         this.prefillLocationCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
         this.tableLayoutPanel.SetColumnSpan(this.prefillLocationCheckBox, 3);
         this.prefillLocationCheckBox.Location = new System.Drawing.Point(0, 2);
         this.prefillLocationCheckBox.Margin = new System.Windows.Forms.Padding(0, 2, 3, 3);
         this.prefillLocationCheckBox.Name = "prefillLocationCheckBox";
         this.prefillLocationCheckBox.Size = new System.Drawing.Size(397, 17);
         this.prefillLocationCheckBox.TabIndex = 0;
         this.prefillLocationCheckBox.Text = "Prefill location based on GPS track";
         this.prefillLocationCheckBox.UseVisualStyleBackColor = true;
         // 
         // prefillCategoryCheckBox 
         // 
         this.prefillCategoryCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
         this.tableLayoutPanel.SetColumnSpan(this.prefillCategoryCheckBox, 3);
         this.prefillCategoryCheckBox.Location = new System.Drawing.Point(0, 24);
         this.prefillCategoryCheckBox.Margin = new System.Windows.Forms.Padding(0, 2, 3, 3);
         this.prefillCategoryCheckBox.Name = "prefillCategoryCheckBox";
         this.prefillCategoryCheckBox.Size = new System.Drawing.Size(397, 17);
         this.prefillCategoryCheckBox.TabIndex = 1;
         this.prefillCategoryCheckBox.Text = "Prefill category based on pace/speed";
         this.prefillCategoryCheckBox.UseVisualStyleBackColor = true;
         // 
         // editFileExtensionsButton 
         // 
         this.editFileExtensionsButton.BackColor = System.Drawing.Color.Transparent;
         this.editFileExtensionsButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
         this.editFileExtensionsButton.CenterImage = null;
         this.tableLayoutPanel.SetColumnSpan(this.editFileExtensionsButton, 3);
         this.editFileExtensionsButton.DialogResult = System.Windows.Forms.DialogResult.None;
         this.editFileExtensionsButton.HyperlinkStyle = false;
         this.editFileExtensionsButton.ImageMargin = 2;
         this.editFileExtensionsButton.LeftImage = null;
         this.editFileExtensionsButton.Location = new System.Drawing.Point(0, 112);
         this.editFileExtensionsButton.Margin = new System.Windows.Forms.Padding(0);
         this.editFileExtensionsButton.Name = "editFileExtensionsButton";
         this.editFileExtensionsButton.PushStyle = true;
         this.editFileExtensionsButton.RightImage = null;
         this.editFileExtensionsButton.Size = new System.Drawing.Size(167, 23);
         this.editFileExtensionsButton.TabIndex = 10;
         this.editFileExtensionsButton.Text = "Edit File Extensions";
         this.editFileExtensionsButton.TextAlign = System.Drawing.StringAlignment.Center;
         this.editFileExtensionsButton.TextLeftMargin = 2;
         this.editFileExtensionsButton.TextRightMargin = 2;
         this.editFileExtensionsButton.Visible = false;
         // 
         // splitCheckBox 
         // 
         this.splitCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
         this.tableLayoutPanel.SetColumnSpan(this.splitCheckBox, 3);
         this.splitCheckBox.Location = new System.Drawing.Point(0, 46);
         this.splitCheckBox.Margin = new System.Windows.Forms.Padding(0, 2, 3, 3);
         this.splitCheckBox.Name = "splitCheckBox";
         this.splitCheckBox.Size = new System.Drawing.Size(397, 17);
         this.splitCheckBox.TabIndex = 2;
         this.splitCheckBox.Text = "Split activities which have a gap in GPS points greater than:";
         this.splitCheckBox.UseVisualStyleBackColor = true;
         //
         // splitHoursTextBox
         //
         this.splitHoursTextBox.AcceptsReturn = false;
         this.splitHoursTextBox.AcceptsTab = false;
         this.splitHoursTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
               | System.Windows.Forms.AnchorStyles.Right)));
         this.splitHoursTextBox.BackColor = System.Drawing.Color.White;
         this.splitHoursTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
         this.splitHoursTextBox.ButtonImage = null;
         this.splitHoursTextBox.Location = new System.Drawing.Point(60, 66);
         this.splitHoursTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
         this.splitHoursTextBox.MaxLength = 32767;
         this.splitHoursTextBox.Multiline = false;
         this.splitHoursTextBox.Name = "splitHoursTextBox";
         this.splitHoursTextBox.PasswordChar = '\0';
         this.splitHoursTextBox.ReadOnly = false;
         this.splitHoursTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.splitHoursTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.splitHoursTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.splitHoursTextBox.Size = new System.Drawing.Size(47, 19);
         this.splitHoursTextBox.TabIndex = 3;
         this.splitHoursTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
         //
         // splitHoursLabel
         //
         this.splitHoursLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
         this.splitHoursLabel.Location = new System.Drawing.Point(110, 69);
         this.splitHoursLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
         this.splitHoursLabel.Name = "splitHoursLabel";
         this.splitHoursLabel.Size = new System.Drawing.Size(287, 14);
         this.splitHoursLabel.TabIndex = 4;
         this.splitHoursLabel.Text = "hours";
         // 
         // tableLayoutPanel 
         // 
         this.tableLayoutPanel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)
               | AnchorStyles.Right));
         this.tableLayoutPanel.ColumnCount = 4;
         this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60));
         this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50));
         this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 290));
         this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
         this.tableLayoutPanel.Controls.Add(this.prefillLocationCheckBox, 0, 0);
         this.tableLayoutPanel.Controls.Add(this.editFileExtensionsButton, 0, 5);
         this.tableLayoutPanel.Controls.Add(this.splitHoursLabel, 2, 3);
         this.tableLayoutPanel.Controls.Add(this.prefillCategoryCheckBox, 0, 1);
         this.tableLayoutPanel.Controls.Add(this.splitHoursTextBox, 1, 3);
         this.tableLayoutPanel.Controls.Add(this.splitCheckBox, 0, 2);
         this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
         this.tableLayoutPanel.Name = "tableLayoutPanel";
         this.tableLayoutPanel.RowCount = 6;
         this.tableLayoutPanel.RowStyles.Add(new RowStyle());
         this.tableLayoutPanel.RowStyles.Add(new RowStyle());
         this.tableLayoutPanel.RowStyles.Add(new RowStyle());
         this.tableLayoutPanel.RowStyles.Add(new RowStyle());
         this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24));
         this.tableLayoutPanel.RowStyles.Add(new RowStyle());
         this.tableLayoutPanel.Size = new System.Drawing.Size(400, 200);
         this.tableLayoutPanel.TabIndex = 11;
         // 
         // ImportPage 
         // 
         this.Controls.Add(this.tableLayoutPanel);
         this.MinimumSize = new System.Drawing.Size(400, 200);
         this.Name = "ImportPage";
         this.Size = new System.Drawing.Size(400, 200);
         this.tableLayoutPanel.ResumeLayout(false);
         this.ResumeLayout(false);
      }
      #endregion
   }
}
