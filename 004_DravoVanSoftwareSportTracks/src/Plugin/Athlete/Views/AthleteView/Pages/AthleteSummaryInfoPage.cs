/*
 * Lets the user view and edit the current logbook athlete's name, sex, date of birth and height.
 * The constructor binds each text box to a named athlete property through a model accessor, with
 * no model yet. OnLogbookChanged points every accessor at Logbook.Athlete, or at null when there
 * is no logbook, and then calls RefreshControls. RefreshControls either copies the model values
 * into the controls, or blanks the text boxes and disables them. Height is shown in the
 * small-distance unit that matches the current elevation units, and theme and culture changes
 * restyle and relabel the controls.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Data.Measurement;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.Util;
using TextBox=DravoVanSoftware.Common.Visuals.TextBox;
using Button=DravoVanSoftware.Common.Visuals.Button;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.UI.Forms;
using System.Globalization;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.Common.Data.Fitness;
using Controller = DravoVanSoftware.SportTracks.Controller;

namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView.Pages
{
   internal class AthleteSummaryInfoPage : AthleteHistoryDetailPage
   {
      public AthleteSummaryInfoPage()
         : base(new Guid("29133771-ad15-4e4c-8d97-b4e4b1fd1adb"))
      {
         InitializeComponent();

         // The accessor is created before the click handler so the delegate can capture it; its
         // model stays null until OnLogbookChanged supplies the athlete.
         AthleteSexAccessor sexAccessor = new AthleteSexAccessor(sexTextBox, null, "Sex");
         sexTextBox.ButtonClick += delegate { sexAccessor.SelectFromList(Theme); };

         TextBoxDateModelAccessor dateOfBirthAccessor = new TextBoxDateModelAccessor(dateOfBirthTextBox, null, "DateOfBirth");
         dateOfBirthAccessor.LocalTime = false;
         dateOfBirthDateSelector.CenterImage = CommonResources.Images.Calendar16;
         // The week start is read from system preferences at click time, so a later change to that
         // preference applies to the next calendar that opens.
         dateOfBirthDateSelector.Click += delegate { dateOfBirthAccessor.SelectFromCalendar(Theme, Application.SystemPreferences.StartOfWeek); };

        // Kept in a field rather than only in the list, because its DisplayUnits must be
        // reassigned whenever the elevation units change.
        heightAccessor = new TextBoxSmallLengthModelAccessor(heightTextBox, null, "HeightCentimeters");

         // SetModel and UpdateControls work only on this list, so a control missing an accessor
         // here never follows the athlete or the logbook state.
         modelAccessors = new IControlModelAccessor[] {
            new TextBoxStringModelAccessor(nameTextBox, null, "Name"),
            sexAccessor,
            dateOfBirthAccessor,
            heightAccessor,
         };

         // The data controls include the date selector button so it is themed and enabled together
         // with the boxes. The text controls leave it out because only text boxes are blanked when
         // there is no logbook.
         allLabelControls = new Label[] { nameLabel, dateOfBirthLabel, heightLabel, sexLabel, };
         allDataControls = new Control[] { nameTextBox, dateOfBirthTextBox, dateOfBirthDateSelector, heightTextBox, sexTextBox, };
         allTextControls = new TextBox[] { nameTextBox, dateOfBirthTextBox, heightTextBox, sexTextBox, };
      }

      #region ThemeChanged, UICultureChanged

      public override void ThemeChanged(ITheme visualTheme)
      {
         base.ThemeChanged(visualTheme);

         ControlUtils.ThemeChanged(visualTheme, allLabelControls);
         ControlUtils.ThemeChanged(visualTheme, allDataControls);
      }

      public override void UICultureChanged(CultureInfo culture)
      {
         base.UICultureChanged(culture);

         nameLabel.Text = Resources.UI_Views_Athlete_Name_Text;
         // The shared resource labels have a colon appended here, while the name label text from
         // the plugin resources is used unchanged.
         sexLabel.Text = CommonResources.Text.LabelSex + ":";
         dateOfBirthLabel.Text = CommonResources.Text.LabelDateOfBirth + ":";
         heightLabel.Text = CommonResources.Text.LabelHeight + ":";
      }

      #endregion

      #region System and Application Preferences Changed

      protected override void OnApplicationChanged()
      {
        // Height follows the elevation unit setting, so the matching small-distance unit is
        // applied each time the application changes.
        heightAccessor.DisplayUnits = SmallDistance.DefaultType(ElevationUnits);

        base.OnApplicationChanged();
      }

      protected override void OnSystemPreferencesPropertyChanged(string propertyName)
      {
         switch (propertyName)
         {
            // ElevationUnits is the only preference handled here; every property name, this one
            // included, still goes on to the base class.
            case "ElevationUnits":
              heightAccessor.DisplayUnits = SmallDistance.DefaultType(ElevationUnits);
              break;
         }
         base.OnSystemPreferencesPropertyChanged(propertyName);
      }

      #endregion

      protected override void OnLogbookChanged()
      {
         // Passing null when there is no logbook detaches the accessors, so RefreshControls then
         // blanks the fields instead of showing the old athlete's values.
         ControlModelAccessors.SetModel((Logbook != null ? Logbook.Athlete : null), modelAccessors);
         RefreshControls();
         base.OnLogbookChanged();
      }

      protected override void RefreshControls()
      {
         // With a logbook, each accessor pushes its property value into its control; without one,
         // the text is cleared.
         if (Logbook != null)
         {
            ControlModelAccessors.UpdateControls(modelAccessors);
         }
         else
         {
            ControlUtils.SetText("", allTextControls);
         }
         // The controls are editable only while a logbook is loaded.
         ControlUtils.SetEnabled(Logbook != null, allDataControls);
      }

      #region AthleteSexAccessor

      /// <summary>
      /// A list picker limited to Male and Female, with display text taken from the localized
      /// resource labels.
      /// </summary>
      private class AthleteSexAccessor : ControlItemListModelAccessor<AthleteSex>
      {
         public AthleteSexAccessor(TextBox textBox, object model, string propertyName)
            : base(textBox, model, propertyName)
         {
            ItemList = new AthleteSex[] { AthleteSex.Male, AthleteSex.Female };
            LabelProvider = new ToStringConverter();
         }

         public class ToStringConverter : UI.IToStringConverter<AthleteSex>
         {
            public string ToString(AthleteSex value)
            {
               switch (value)
               {
                  case AthleteSex.Male:
                     return CommonResources.Text.LabelSexMale;
                  case AthleteSex.Female:
                     return CommonResources.Text.LabelSexFemale;
                  default:
                     // Any other AthleteSex value is shown as empty text.
                     return "";
               }
            }
         }
      }

      #endregion

      #region Data

      /// <summary>
      /// An accessor that can updates a control based on model values, and vice-versa.
      /// </summary>
      private IList<IControlModelAccessor> modelAccessors;

      private IList<Label> allLabelControls;
      private IList<Control> allDataControls;
      private IList<TextBox> allTextControls;

      #endregion

      #region Component Designer generated code
      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated methods

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
        this.dateOfBirthTextBox = new TextBox();
        this.dateOfBirthLabel = new System.Windows.Forms.Label();
        this.nameTextBox = new TextBox();
        this.nameLabel = new System.Windows.Forms.Label();
        this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
        this.sexTextBox = new TextBox();
        this.sexLabel = new System.Windows.Forms.Label();
        this.heightTextBox = new TextBox();
        this.dateOfBirthDateSelector = new Button();
        this.heightLabel = new System.Windows.Forms.Label();
        this.tableLayoutPanel.SuspendLayout();
        this.SuspendLayout();
        // 
        // dateOfBirthTextBox
        // 
        this.dateOfBirthTextBox.AcceptsReturn = false;
        this.dateOfBirthTextBox.AcceptsTab = false;
        this.dateOfBirthTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.dateOfBirthTextBox.BackColor = System.Drawing.Color.White;
        this.dateOfBirthTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
        this.dateOfBirthTextBox.ButtonImage = null;
        this.dateOfBirthTextBox.Location = new System.Drawing.Point(124, 22);
        this.dateOfBirthTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
        this.dateOfBirthTextBox.MaxLength = 32767;
        this.dateOfBirthTextBox.Multiline = false;
        this.dateOfBirthTextBox.Name = "dateOfBirthTextBox";
        this.dateOfBirthTextBox.ReadOnly = false;
        this.dateOfBirthTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
        this.dateOfBirthTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
        this.dateOfBirthTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.dateOfBirthTextBox.Size = new System.Drawing.Size(80, 19);
        this.dateOfBirthTextBox.TabIndex = 5;
        this.dateOfBirthTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
        // 
        // dateOfBirthLabel
        // 
        this.dateOfBirthLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.dateOfBirthLabel.Location = new System.Drawing.Point(0, 25);
        this.dateOfBirthLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
        this.dateOfBirthLabel.Name = "dateOfBirthLabel";
        this.dateOfBirthLabel.Size = new System.Drawing.Size(121, 14);
        this.dateOfBirthLabel.TabIndex = 4;
        this.dateOfBirthLabel.Text = "Date of birth:";
        // 
        // nameTextBox
        // 
        this.nameTextBox.AcceptsReturn = false;
        this.nameTextBox.AcceptsTab = false;
        this.nameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.nameTextBox.BackColor = System.Drawing.Color.White;
        this.nameTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
        this.nameTextBox.ButtonImage = null;
        this.tableLayoutPanel.SetColumnSpan(this.nameTextBox, 2);
        this.nameTextBox.Location = new System.Drawing.Point(124, 0);
        this.nameTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
        this.nameTextBox.MaxLength = 32767;
        this.nameTextBox.Multiline = false;
        this.nameTextBox.Name = "nameTextBox";
        this.nameTextBox.ReadOnly = false;
        this.nameTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
        this.nameTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
        this.nameTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.nameTextBox.Size = new System.Drawing.Size(107, 19);
        this.nameTextBox.TabIndex = 1;
        this.nameTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
        // 
        // nameLabel
        // 
        this.nameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.nameLabel.Location = new System.Drawing.Point(0, 3);
        this.nameLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
        this.nameLabel.Name = "nameLabel";
        this.nameLabel.Size = new System.Drawing.Size(121, 14);
        this.nameLabel.TabIndex = 0;
        this.nameLabel.Text = "Name:";
        // 
        // tableLayoutPanel
        // 
        this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
        this.tableLayoutPanel.ColumnCount = 7;
        this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 124F));
        this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 83F));
        this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 27F));
        this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 65F));
        this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 24F));
        this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
        this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanel.Controls.Add(this.sexTextBox, 4, 0);
        this.tableLayoutPanel.Controls.Add(this.sexLabel, 3, 0);
        this.tableLayoutPanel.Controls.Add(this.nameLabel, 0, 0);
        this.tableLayoutPanel.Controls.Add(this.dateOfBirthTextBox, 1, 1);
        this.tableLayoutPanel.Controls.Add(this.dateOfBirthLabel, 0, 1);
        this.tableLayoutPanel.Controls.Add(this.nameTextBox, 1, 0);
        this.tableLayoutPanel.Controls.Add(this.heightTextBox, 5, 1);
        this.tableLayoutPanel.Controls.Add(this.dateOfBirthDateSelector, 2, 1);
        this.tableLayoutPanel.Controls.Add(this.heightLabel, 3, 1);
        this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
        this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
        this.tableLayoutPanel.Name = "tableLayoutPanel";
        this.tableLayoutPanel.RowCount = 3;
        this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanel.Size = new System.Drawing.Size(404, 50);
        this.tableLayoutPanel.TabIndex = 4;
        // 
        // sexTextBox
        // 
        this.sexTextBox.AcceptsReturn = false;
        this.sexTextBox.AcceptsTab = false;
        this.sexTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.sexTextBox.BackColor = System.Drawing.Color.White;
        this.sexTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
        this.sexTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
        this.tableLayoutPanel.SetColumnSpan(this.sexTextBox, 2);
        this.sexTextBox.Location = new System.Drawing.Point(299, 0);
        this.sexTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
        this.sexTextBox.MaxLength = 32767;
        this.sexTextBox.Multiline = false;
        this.sexTextBox.Name = "sexTextBox";
        this.sexTextBox.ReadOnly = false;
        this.sexTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
        this.sexTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
        this.sexTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.sexTextBox.Size = new System.Drawing.Size(84, 19);
        this.sexTextBox.TabIndex = 3;
        this.sexTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
        // 
        // sexLabel
        // 
        this.sexLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.sexLabel.Location = new System.Drawing.Point(234, 3);
        this.sexLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
        this.sexLabel.Name = "sexLabel";
        this.sexLabel.Size = new System.Drawing.Size(62, 14);
        this.sexLabel.TabIndex = 2;
        this.sexLabel.Text = "Sex:";
        // 
        // heightTextBox
        // 
        this.heightTextBox.AcceptsReturn = false;
        this.heightTextBox.AcceptsTab = false;
        this.heightTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.heightTextBox.BackColor = System.Drawing.Color.White;
        this.heightTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
        this.heightTextBox.ButtonImage = null;
        this.heightTextBox.Location = new System.Drawing.Point(323, 22);
        this.heightTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
        this.heightTextBox.MaxLength = 32767;
        this.heightTextBox.Multiline = false;
        this.heightTextBox.Name = "heightTextBox";
        this.heightTextBox.ReadOnly = false;
        this.heightTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
        this.heightTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
        this.heightTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.heightTextBox.Size = new System.Drawing.Size(60, 19);
        this.heightTextBox.TabIndex = 8;
        this.heightTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
        // 
        // dateOfBirthDateSelector
        // 
        this.dateOfBirthDateSelector.BackColor = System.Drawing.Color.Transparent;
        this.dateOfBirthDateSelector.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
        this.dateOfBirthDateSelector.CenterImage = null;
        this.dateOfBirthDateSelector.DialogResult = System.Windows.Forms.DialogResult.None;
        this.dateOfBirthDateSelector.HyperlinkStyle = false;
        this.dateOfBirthDateSelector.ImageMargin = 2;
        this.dateOfBirthDateSelector.LeftImage = null;
        this.dateOfBirthDateSelector.Location = new System.Drawing.Point(207, 22);
        this.dateOfBirthDateSelector.Margin = new System.Windows.Forms.Padding(0);
        this.dateOfBirthDateSelector.Name = "dateOfBirthDateSelector";
        this.dateOfBirthDateSelector.PushStyle = true;
        this.dateOfBirthDateSelector.RightImage = null;
        this.dateOfBirthDateSelector.Size = new System.Drawing.Size(20, 20);
        this.dateOfBirthDateSelector.TabIndex = 6;
        this.dateOfBirthDateSelector.TextAlign = System.Drawing.StringAlignment.Center;
        this.dateOfBirthDateSelector.TextLeftMargin = 2;
        this.dateOfBirthDateSelector.TextRightMargin = 2;
        // 
        // heightLabel
        // 
        this.heightLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.tableLayoutPanel.SetColumnSpan(this.heightLabel, 2);
        this.heightLabel.Location = new System.Drawing.Point(234, 25);
        this.heightLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
        this.heightLabel.Name = "heightLabel";
        this.heightLabel.Size = new System.Drawing.Size(86, 14);
        this.heightLabel.TabIndex = 7;
        this.heightLabel.Text = "Height:";
        // 
        // AthleteSummaryInfoPage
        // 
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        this.Controls.Add(this.tableLayoutPanel);
        this.Name = "AthleteSummaryInfoPage";
        this.Size = new System.Drawing.Size(404, 50);
        this.tableLayoutPanel.ResumeLayout(false);
        this.ResumeLayout(false);

      }

      #endregion

      #endregion

      #region Data
      /// <summary>
      /// Shared by the constructor and both unit-change handlers.
      /// </summary>
      TextBoxSmallLengthModelAccessor heightAccessor;
      private TableLayoutPanel tableLayoutPanel;
      private Label heightLabel;
      private TextBox dateOfBirthTextBox;
      private Label dateOfBirthLabel;
      private TextBox nameTextBox;
      private Label nameLabel;
      private TextBox heightTextBox;
      private Button dateOfBirthDateSelector;
      private TextBox sexTextBox;
      private Label sexLabel;
      #endregion
   }
}
