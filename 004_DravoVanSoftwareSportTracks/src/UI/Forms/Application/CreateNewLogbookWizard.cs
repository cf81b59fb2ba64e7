/*
 * Collects the athlete details and activity-category choices for a new Logbook that the form
 * creates itself, and writes each edited value into that logbook as soon as its box is validated.
 * The constructor wires the handlers, loads the logbook's categories into a checkable tree with
 * every entry checked, and reads the unit preferences. Each Validated handler parses its text into
 * the athlete and then calls a Refresh method, which rewrites the box in the preferred units. When
 * a category is checked, its parents are checked too; when one is unchecked, its subcategories are
 * unchecked. OK prunes the unchecked categories from the logbook before closing, and callers then
 * read the Logbook property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.UI.Content;
using CommonText = DravoVanSoftware.Common.Visuals.CommonResources.Text;
using SD = DravoVanSoftware.SportTracks.Data.Measurement.SmallDistance;

namespace DravoVanSoftware.SportTracks.UI.Forms.Application
{
  partial class CreateNewLogbookWizard : System.Windows.Forms.Form
  {
    #region Private fields
    /// <summary>
    /// Created with the form and never replaced, so every handler and the Logbook property work on
    /// this same instance.
    /// </summary>
    private Logbook logbook = new Logbook();
    /// <summary>
    /// Stays null until ThemeChanged is called; OnPaint and both popups receive whatever value it
    /// holds at that moment.
    /// </summary>
    private ITheme theme;
    /// <summary>
    /// Supplies the start of the week and the weight and height units; it is obtained with an as
    /// cast.
    /// </summary>
    private SystemPreferences preferences;
    #endregion

    #region Public Constructors
    public CreateNewLogbookWizard()
    {
      // Must run first, because every line below sets properties on controls that the designer
      // code creates.
      InitializeComponent();
      btnSelectDate.CenterImage = CommonResources.Images.Calendar16;

      preferences = DravoVanSoftware.SportTracks.Application.Instance.SystemPreferences as SystemPreferences;

      logbook.Unsaved = true;
      // Male is the starting value, so RefreshSex at the end of the constructor shows the male
      // label instead of an empty box.
      logbook.Athlete.Sex = AthleteSex.Male;

      this.Icon = Properties.Resources.Icon_16_DocumentAdd;

      this.Text = Properties.Resources.UI_Forms_CreateNewLogbook_Title;

      labelAthleteName.Text = CommonText.LabelAthleteName + ":";
      labelDateOfBirth.Text = CommonText.LabelDateOfBirth + ":";
      sexLabel.Text = CommonText.LabelSex + ":";
      labelHeight.Text = CommonText.LabelHeight + ":";
      labelWeight.Text = CommonText.LabelWeight + ":";
      labelActivityCategories.Text =
        Properties.Resources.Common_Label_ActivityCategories + ":";
      btnOk.Text = CommonText.ActionOk;
      btnCancel.Text = CommonText.ActionCancel;

      txtAthleteName.Validated += new EventHandler(txtAthleteName_Validated);
      txtDateOfBirth.Validated += new EventHandler(txtDateOfBirth_Validated);
      sexTextBox.ButtonClick += new EventHandler(sexTextBox_ButtonClick);
      btnSelectDate.Click += new EventHandler(btnSelectDate_Click);
      txtHeight.Validated += new EventHandler(txtHeight_Validated);
      txtWeight.Validated += new EventHandler(txtWeight_Validated);

      treeCategories.ContentProvider = new ActivityCategoryContentProvider();
      treeCategories.Columns.Add(new TreeList.Column("Name", null,
                                                     0, StringAlignment.Near));

      treeCategories.CheckedChanged += treeCategories_CheckedChanged;
      RefreshCategoriesListRowData();
      // Checks every category and every subcategory, so if the user changes nothing, SaveChanges
      // keeps them all.
      SetCheckedState(logbook.ActivityCategories, CheckState.Checked);
      
      btnOk.Click += new EventHandler(btnOk_Click);
      btnCancel.Click += new EventHandler(btnCancel_Click);

      // The designer already set RightToLeftLayout, so the form is mirrored whenever the current
      // UI culture reads right to left.
      RightToLeft = System.Threading.Thread.CurrentThread.CurrentUICulture.
                    TextInfo.IsRightToLeft ? RightToLeft.Yes : RightToLeft.No;
      // The label always shows the centimetre abbreviation. It becomes visible only when the
      // preferred units map to the centimetre type; otherwise it stays hidden, as the designer
      // left it.
      labelHeightUnits.Text = Length.LabelAbbr(Length.Units.Centimeter);
      {
        Length.Units units = HeightUnits;
        labelHeightUnits.Visible = SD.DefaultType(units) ==
                                  SD.DistanceType.Centimeters;
      }
      labelWeightUnits.Text = Weight.LabelAbbr(WeightUnits);

      RefreshSex();
    }
    #endregion

    #region Public properties
    /// <summary>
    /// After OK, this returns the logbook with its unchecked categories already removed by
    /// SaveChanges.
    /// </summary>
    public Logbook Logbook { get { return logbook; } }

    /// <summary>
    /// Write-only; it enables or disables the Cancel button.
    /// </summary>
    public bool AllowCancel { set { btnCancel.Enabled = value; } }
    #endregion

    #region Public methods
    /// <summary>
    /// Stores the theme for OnPaint and the popups, and recolours every label and themed control.
    /// </summary>
    public void ThemeChanged(ITheme theme)
    {
      this.theme = theme;
      this.BackColor = theme.Control;

      labelAthleteName.ForeColor = theme.ControlText;
      txtAthleteName.ThemeChanged(theme);
      labelDateOfBirth.ForeColor = theme.ControlText;
       txtDateOfBirth.ThemeChanged(theme);
      sexLabel.ForeColor = theme.ControlText;
      sexTextBox.ThemeChanged(theme);
      labelHeight.ForeColor = theme.ControlText;
      txtHeight.ThemeChanged(theme);
      labelHeightUnits.ForeColor = theme.ControlText;
      labelWeight.ForeColor = theme.ControlText;
      txtWeight.ThemeChanged(theme);
      labelWeightUnits.ForeColor = theme.ControlText;
      labelActivityCategories.ForeColor = theme.ControlText;
      treeCategories.ThemeChanged(theme);
    }
    #endregion

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      // The designer reserves 47 pixels of bottom padding, and this row background is painted
      // behind OK and Cancel there.
      MessageDialog.DrawButtonRowBackground(e.Graphics, this, theme);
    }

    #region Private event handlers
    /// <summary>
    /// Stores the trimmed name. A non-empty name also sets FileLocation: the file-name resource is
    /// formatted with the name, illegal path characters are replaced by spaces, and the result is
    /// placed under the data folder. An empty name sets FileLocation to an empty string.
    /// </summary>
    private void txtAthleteName_Validated(object sender, EventArgs e)
    {
      logbook.Athlete.Name = txtAthleteName.Text.Trim();
      if (logbook.Athlete.Name.Length > 0)
      {
        SystemPreferences sysPreferences =
          DravoVanSoftware.SportTracks.Application.Instance.SystemPreferences as SystemPreferences;
        logbook.FileLocation = Path.Combine(sysPreferences.DataFileSettings.DataFolder,
                                            PathUtils.ReplaceIllegalChars(
                                            string.Format(Properties.Resources.
                                                          CreateNewLogbookWizard_FileName,
                                                          logbook.Athlete.Name), ' '));
      }
      else
      {
        logbook.FileLocation = "";
      }
    }

    /// <summary>
    /// Write-only. It stores only the date part and then redisplays it as a short date, showing
    /// DateTime.MinValue as empty text. Nothing happens if the logbook or its athlete is null.
    /// </summary>
    private DateTime DateOfBirth
    {
      set
      {
        if (logbook == null || logbook.Athlete == null)
          return;

        logbook.Athlete.DateOfBirth = value.Date;
        if (logbook.Athlete.DateOfBirth == DateTime.MinValue)
          txtDateOfBirth.Text = "";
        else
          txtDateOfBirth.Text = logbook.Athlete.DateOfBirth.Date.ToShortDateString();
      }
    }

    /// <summary>
    /// Parses the typed text with ControlUtils.GetValue, passing the current date of birth as the
    /// first argument. The setter then rewrites the box in short-date form.
    /// </summary>
    private void txtDateOfBirth_Validated(object sender, EventArgs e)
    {
      DateOfBirth = ControlUtils.GetValue(logbook.Athlete.DateOfBirth.Date,
                                 txtDateOfBirth);
    }

    private void btnSelectDate_Click(object sender, EventArgs e)
    {
      // Commits any typed text first, so the calendar opens on the date just entered rather than
      // on the older stored one.
      DateOfBirth = ControlUtils.GetValue(logbook.Athlete.DateOfBirth.Date,
                                 txtDateOfBirth);

      ControlUtils.OpenCalendarPopup(theme, preferences.StartOfWeek,
                                     txtDateOfBirth, logbook.Athlete.DateOfBirth, false,
                                     delegate(DateTime selectedDate)
      {
        // The chosen date goes through the same setter, so it is stored and displayed the same way
        // as a typed date.
        DateOfBirth = selectedDate;
      });

    }

    private void sexTextBox_ButtonClick(object sender, EventArgs e)
    {
      // Builds the two choices again on every click.
      IList<LabeledItem<AthleteSex>> sexList =
        new LabeledItem<AthleteSex>[]
          {
            new LabeledItem<AthleteSex>(AthleteSex.Male,
                                        CommonResources.Text.LabelSexMale),
            new LabeledItem<AthleteSex>(AthleteSex.Female,
                                        CommonResources.Text.LabelSexFemale)
          };
      // Stays null when the sex is Unknown, because neither entry matches; the popup then has no
      // preselected item.
      LabeledItem<AthleteSex> selectedSex = null;
      foreach (LabeledItem<AthleteSex> labeledSex in sexList)
        if (labeledSex.Item == logbook.Athlete.Sex)
          selectedSex = labeledSex;

      ControlUtils.OpenListPopup<LabeledItem<AthleteSex>>(theme,
        sexList, sexTextBox, selectedSex,
        delegate(LabeledItem<AthleteSex> selectedValue)
        {
          logbook.Athlete.Sex = selectedValue.Item;
          RefreshSex();
        });
    }

    /// <summary>
    /// Empty text stores NaN, which means no height. Otherwise the text is parsed into centimetres
    /// using the distance type for the preferred units. A parse exception is swallowed and the old
    /// value is kept. RefreshHeight then always rewrites the box, so invalid input reverts to the
    /// stored height.
    /// </summary>
    private void txtHeight_Validated(object sender, EventArgs e)
    {
      if (logbook == null || logbook.Athlete == null)
        return;

      if (txtHeight.Text.Trim().Length == 0)
      {
        logbook.Athlete.HeightCentimeters = float.NaN;
      }
      else
      {
        try
        {
          float cm = SD.ParseCentimeters(SD.DefaultType(HeightUnits), txtHeight.Text);
          if (cm != logbook.Athlete.HeightCentimeters)
            logbook.Athlete.HeightCentimeters = cm;
        }
        catch { }
      }
      RefreshHeight();
    }

    /// <summary>
    /// Weight is stored on today's info entry, not on the athlete. Empty text gives NaN. Otherwise
    /// the text is parsed with NumberStyles.Any in the current culture and converted from the
    /// preferred units to kilograms. Any exception leaves the entry unchanged, and RefreshWeight
    /// then restores the box.
    /// </summary>
    private void txtWeight_Validated(object sender, EventArgs e)
    {
      IAthleteInfoEntry entry = HistoryEntry;
      float oldValue = entry.WeightKilograms;
      try
      {
        float newValue = float.NaN;
        if (txtWeight.Text.Trim().Length > 0)
          newValue = (float)Weight.Convert(double.Parse(txtWeight.Text, NumberStyles.Any),
                                           WeightUnits, Weight.Units.Kilogram);
        if (newValue != oldValue)
        {
          entry.WeightKilograms = newValue;

          // Update the BMI if possible
          if (!float.IsNaN(newValue))
          {
            // BMI needs a known, positive height; a weight entered before the height leaves BMI
            // unset.
            if (logbook != null && logbook.Athlete != null &&
                !float.IsNaN(logbook.Athlete.HeightCentimeters) &&
                logbook.Athlete.HeightCentimeters > 0)
            {
              float oldBMI = entry.BMI;
              
              // Because BMI is written only while it is NaN, changing the weight or height again
              // afterwards leaves the first value in place.
              if (float.IsNaN(oldBMI)) // don't update BMI if it is set.
              {
                float height = logbook.Athlete.HeightCentimeters / 100; // Height in m
                // Weight divided by height in metres squared; for example, 70 kg at 175 cm gives
                // 70 / (1.75 × 1.75) ≈ 22.86.
                entry.BMI = newValue / (height * height);
              }

            }
          }
        }
      }
      catch { }
      RefreshWeight();
    }
    #endregion

    private void treeCategories_CheckedChanged(object sender, TreeList.ItemEventArgs e)
    {
      // Tree items that are not categories are ignored.
      IActivityCategory category = e.Item as IActivityCategory;
      if (category == null)
        return;

      CheckState newState = treeCategories.ElementCheckState(e.Item);
      switch (newState)
      {
        case CheckState.Unchecked:
          // Any root that gets unchecked is rechecked at once, so every top-level category stays
          // checked.
          if (category.Parent == null)
          {
            // At least one top level category has to be checked
            treeCategories.SetChecked(category, true);
          }
          else
          {
            // Unchecking a subcategory that has children cascades the unchecked state down through
            // its whole subtree.
            if (category.SubCategories.Count > 0)
            {
              // Uncheck all sub-categories
              try
              {
                treeCategories.BeginUpdate();
                SetCheckedState(category.SubCategories, newState);
              }
              finally
              {
                treeCategories.EndUpdate();
              }
            }
          }
          break;

        case CheckState.Checked:
          // Check all parent categories
          try
          {
            treeCategories.BeginUpdate();
            // Walks up the Parent chain, so checking C under B under A also checks B and A; a
            // checked category never sits under an unchecked one.
            for (IActivityCategory parent = category.Parent;
                 parent != null; parent = parent.Parent)
              treeCategories.SetChecked(parent, true);
          }
          finally
          {
            treeCategories.EndUpdate();
          }
          break;
      }
    }

    private void btnOk_Click(object sender, EventArgs e)
    {
      // SaveChanges runs before Close, so the logbook is already pruned when the caller reads it.
      DialogResult = btnOk.DialogResult;
      SaveChanges();
      Close();
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
      DialogResult = btnCancel.DialogResult;
      Close();
    }

    /// <summary>
    /// Applies the state depth-first to each category and all of its descendants.
    /// </summary>
    private void SetCheckedState(IEnumerable<IActivityCategory> categories,
                                 CheckState checkState)
    {
      foreach (IActivityCategory category in categories)
      {
        treeCategories.SetCheckedState(category, checkState);
        if (category.SubCategories.Count > 0)
          SetCheckedState(category.SubCategories, checkState);
      }
    }

    private void RefreshCategoriesListRowData()
    {
      // With no categories, the tree is cleared and its selection reset, and nothing is expanded.
      if (logbook == null || logbook.ActivityCategories.Count == 0)
      {
        treeCategories.RowData = null;
        treeCategories.Selected = null;
        return;
      }

      try
      {
        // Do all at once to prevent flicker
        treeCategories.BeginUpdate();
        treeCategories.RowData = logbook.ActivityCategories;

        // Expand the MyCategories category
        IList parentCategories = new ArrayList();
        // The collected list is used only to test whether any category has children; if none do,
        // Expanded is not assigned.
        AddAllParentCategories(logbook.ActivityCategories, parentCategories);
        if (parentCategories.Count > 0)
        {
          IList expanded = new ArrayList();
          IActivityCategory myCategory =
            ActivityCategory.FindCategoryById(logbook.ActivityCategories,
                                              ActivityCategory.MyCategories_ID);
          if (myCategory != null)
            expanded.Add(myCategory);
          // Only the My Categories entry is expanded, and only when it is found; the new list
          // replaces any earlier expansion.
          treeCategories.Expanded = expanded;
        }
      }
      finally
      {
        treeCategories.EndUpdate();
      }
    }

    /// <summary>
    /// Adds every category that has subcategories, at any depth, parent before children.
    /// </summary>
    private void AddAllParentCategories(IEnumerable<IActivityCategory> categories,
                                        IList parentCategories)
    {
      foreach (IActivityCategory category in categories)
      {
        if (category.SubCategories.Count > 0)
        {
          parentCategories.Add(category);
          AddAllParentCategories(category.SubCategories, parentCategories);
        }
      }
    }

    /// <summary>
    /// Values other than the three listed leave the text unchanged.
    /// </summary>
    private void RefreshSex()
    {
      switch (logbook.Athlete.Sex)
      {
        case AthleteSex.Unknown: sexTextBox.Text = ""; break;
        case AthleteSex.Male: sexTextBox.Text = CommonResources.Text.LabelSexMale; break;
        case AthleteSex.Female: sexTextBox.Text = CommonText.LabelSexFemale; break;
      }
    }

    private void RefreshHeight()
    {
      if (!float.IsNaN(logbook.Athlete.HeightCentimeters))
      {
        Length.Units heightunits = HeightUnits;
        SD.DistanceType heighttype = SD.DefaultType(heightunits);
        float height = logbook.Athlete.HeightCentimeters;
        // A stored height of 180 cm, for example, is displayed as about 70.87 when the type is
        // inches; any other type shows the centimetre value.
        if (heighttype == SD.DistanceType.Inches)
        {
          height = (float)Length.Convert(height,
                      Length.Units.Centimeter, Length.Units.Inch);
        }
        txtHeight.Text = SD.ToString(height, heighttype);
      }
      else
      {
        txtHeight.Text = "";
      }
    }

    /// <summary>
    /// Converts today's stored kilograms into the preferred units; NaN shows an empty box.
    /// </summary>
    private void RefreshWeight()
    {
      float weight = HistoryEntry.WeightKilograms;
      if (!float.IsNaN(weight))
      {
        txtWeight.Text = Weight.ToString(Weight.Convert(weight,
                                         Weight.Units.Kilogram, WeightUnits),
                                         WeightUnits);
      }
      else
      {
        txtWeight.Text = "";
      }
    }

    /// <summary>
    /// Looked up on every access, so reads and writes go to the entry for the date at the time of
    /// the call.
    /// </summary>
    private IAthleteInfoEntry HistoryEntry
    {
      get { return logbook.Athlete.InfoEntries.EntryForDate(DateTime.Today); }
    }

    private Weight.Units WeightUnits
    {
      get { return preferences.WeightUnits; }
    }

    /// <summary>
    /// Height display and parsing follow the elevation-units preference.
    /// </summary>
    private Length.Units HeightUnits
    {
      get { return preferences.ElevationUnits; }
    }

    private void SaveChanges()
    {
      IList checkedCategories = treeCategories.CheckedElements;
      RemoveUncheckedCategories(logbook.ActivityCategories, checkedCategories);
    }

    /// <summary>
    /// Recurses only into checked categories. An unchecked category is removed from its parent
    /// along with its whole subtree, so its children are never visited.
    /// </summary>
    private void RemoveUncheckedCategories(IEnumerable<IActivityCategory> categories,
                                           IList checkedCategories)
    {
      IList<IActivityCategory> uncheckedCategories =
        new List<IActivityCategory>();

      foreach (IActivityCategory category in categories)
      {
        if (checkedCategories.Contains(category))
        {
          if (category.SubCategories.Count > 0)
            RemoveUncheckedCategories(category.SubCategories, checkedCategories);
        }
        else
        {
          uncheckedCategories.Add(category);
        }
      }

      //remove unckecked categories in a second loop to not mess up the first foreach loop
      foreach (IActivityCategory category in uncheckedCategories)
      {
        // Roots have no Parent and are never removed here; CheckedChanged keeps them checked
        // anyway.
        if (category.Parent != null)
          category.Parent.SubCategories.Remove(category);
      }

    }
  }
}
