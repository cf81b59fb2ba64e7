/*
 * Shows and edits the settings of the single activity category picked in the page's selection,
 * writing each change straight into that category. A ten-row table holds a label and a text box or
 * check box for each setting. Most boxes are read-only and open a pick list through
 * SelectFromList, while the name is typed. RefreshControls reloads every control from the category
 * and sets which ones can be edited, with refreshingControls set so the change handlers it
 * triggers don't write values back. Renaming and reparenting raise CategoryNameEdited and
 * CategoryParentChanged for listeners, and Status reports a blank name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Util;

using CollectionUtils = DravoVanSoftware.SportTracks.Util.CollectionUtils;
using TextBox = DravoVanSoftware.Common.Visuals.TextBox;
using Button = DravoVanSoftware.Common.Visuals.Button;
namespace DravoVanSoftware.SportTracks.UI.Views.Categories.Page
{
    /// <summary>
    /// Details of the activity category selected in the categories tree: name, parent, whether it
    /// takes its parent's settings, units, speed or pace with its advanced options, heart rate
    /// and speed zones and the calorie calculation method.
    /// </summary>
    internal class ActivityCategoryDetailsPage : DetailPageBase
    {
        /// <summary>
        /// Units a pace or speed distance may be given in.
        /// </summary>
        public static readonly IList<Length.Units> AvailableDistanceUnits = Array.AsReadOnly(new Length.Units[]
        {
            Length.Units.Kilometer, Length.Units.Mile, Length.Units.Meter, Length.Units.Yard, Length.Units.NauticalMile
        });

        /// <summary>
        /// Elevation may only be shown in meters or feet, a shorter list than the one for
        /// distances.
        /// </summary>
        private static readonly Length.Units[] elevationUnits = new Length.Units[] { Length.Units.Meter, Length.Units.Foot };

        /// <summary>
        /// Raised after typing changes the category's name and again after the name box is
        /// validated; not raised while RefreshControls loads a name.
        /// </summary>
        public event EventHandler CategoryNameEdited;
        /// <summary>
        /// Raised only when the picked parent differs from the old one.
        /// </summary>
        public event EventHandler CategoryParentChanged;

        private TableLayoutPanel table;
        private Label nameLabel, parentLabel, unitsLabel, distanceUnitsLabel, elevationUnitsLabel, speedLabel, heartRateZoneLabel, speedZoneLabel, calorieLabel;
        private TextBox nameTextBox, parentTextBox, distanceUnitsTextBox, elevationUnitsTextBox, speedTextBox, heartRateZoneTextBox, speedZoneTextBox, calorieTextBox;
        private CheckBox useParentCheckBox, useSystemUnitsCheckBox;
        private Button optionsButton;
        /// <summary>
        /// True while RefreshControls writes values into the controls; the name and check box
        /// handlers then return without touching the category.
        /// </summary>
        private bool refreshingControls;
        /// <summary>
        /// The last name loaded from or confirmed on the category; written back into the category
        /// when the name box is emptied.
        /// </summary>
        private string savedName = "";

        public ActivityCategoryDetailsPage() : base(new Guid("8f0a9b1d-2c3e-4f56-8a7b-9c0d1e2f3a4b"))
        {
            table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            // Ten rows are taller than the categories page's detail area: the last ones scroll into view.
            table.AutoScroll = true;
            // Column 0 holds labels, column 1 the boxes, and the auto-sized column 2 only the
            // options button.
            table.ColumnCount = 3;
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 180));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            // Rows appear top to bottom in this order, since AddRow and AddCheckBox each append
            // one row at the end.
            nameTextBox = AddRow(out nameLabel, false);
            parentTextBox = AddRow(out parentLabel, true);
            useParentCheckBox = AddCheckBox();
            useSystemUnitsCheckBox = AddCheckBox();
            // AddCheckBox hands back its row label only through the check box's Tag; this one
            // becomes the units heading.
            unitsLabel = useSystemUnitsCheckBox.Tag as Label;
            distanceUnitsTextBox = AddRow(out distanceUnitsLabel, true);
            elevationUnitsTextBox = AddRow(out elevationUnitsLabel, true);
            speedTextBox = AddRow(out speedLabel, true);
            optionsButton = new Button();
            optionsButton.Size = new System.Drawing.Size(75, 20);
            // Added right after the speed row so it sits in column 2 of that same row; moving this
            // line would put the button beside another row.
            table.Controls.Add(optionsButton, 2, table.RowCount - 1);
            heartRateZoneTextBox = AddRow(out heartRateZoneLabel, true);
            speedZoneTextBox = AddRow(out speedZoneLabel, true);
            calorieTextBox = AddRow(out calorieLabel, true);
            Controls.Add(table);
            Name = "ActivityCategoryDetailsPage";

            nameTextBox.TextChanged += new EventHandler(OnNameTextBoxTextChanged);
            nameTextBox.Validated += new EventHandler(OnNameTextBoxValidated);
            parentTextBox.ButtonClick += new EventHandler(OnParentButtonClick);
            useParentCheckBox.CheckedChanged += new EventHandler(OnUseParentCheckedChanged);
            useSystemUnitsCheckBox.CheckedChanged += new EventHandler(OnUseSystemUnitsCheckedChanged);
            distanceUnitsTextBox.ButtonClick += new EventHandler(OnDistanceUnitsButtonClick);
            elevationUnitsTextBox.ButtonClick += new EventHandler(OnElevationUnitsButtonClick);
            speedTextBox.ButtonClick += new EventHandler(OnSpeedButtonClick);
            optionsButton.Click += new EventHandler(OnOptionsButtonClick);
            heartRateZoneTextBox.ButtonClick += new EventHandler(OnHeartRateZoneButtonClick);
            speedZoneTextBox.ButtonClick += new EventHandler(OnSpeedZoneButtonClick);
            calorieTextBox.ButtonClick += new EventHandler(OnCalorieButtonClick);

            // Fills in the localized captions and, through RefreshControls, the selected
            // category's values.
            UICultureChanged(CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Appends a row with the label in column 0 and a 170-wide text box in column 1. Popup rows
        /// are read-only and carry a drop-down arrow, so their values change only through the
        /// button click handlers.
        /// </summary>
        private TextBox AddRow(out Label label, bool popup)
        {
            label = new Label();
            label.AutoSize = true;
            TextBox textBox = new TextBox();
            textBox.Size = new System.Drawing.Size(170, 19);
            if (popup)
            {
                textBox.ReadOnly = true;
                textBox.ButtonImage = Properties.Resources.Image_12_MenuCascadeArrowDown;
            }
            table.RowCount++;
            table.Controls.Add(label, 0, table.RowCount - 1);
            table.Controls.Add(textBox, 1, table.RowCount - 1);
            return textBox;
        }

        /// <summary>
        /// Appends a row whose check box spans columns 1 and 2, leaving no room for the options
        /// button's column.
        /// </summary>
        private CheckBox AddCheckBox()
        {
            Label label = new Label();
            label.AutoSize = true;
            CheckBox checkBox = new CheckBox();
            checkBox.AutoSize = true;
            checkBox.Tag = label;
            table.RowCount++;
            table.Controls.Add(label, 0, table.RowCount - 1);
            table.Controls.Add(checkBox, 1, table.RowCount - 1);
            table.SetColumnSpan(checkBox, 2);
            return checkBox;
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);
            // Applies the theme to the labels, text boxes and options button in one call, after
            // the base page has taken it.
            ControlUtils.ThemeChanged(visualTheme, new Control[] { nameLabel, parentLabel, unitsLabel, distanceUnitsLabel, elevationUnitsLabel,
                speedLabel, heartRateZoneLabel, speedZoneLabel, calorieLabel, nameTextBox, parentTextBox, distanceUnitsTextBox,
                elevationUnitsTextBox, speedTextBox, heartRateZoneTextBox, speedZoneTextBox, calorieTextBox, optionsButton });
        }

        /// <summary>
        /// Resets every caption for the new culture, then reloads values, since the unit and speed
        /// texts shown in the boxes are localized too.
        /// </summary>
        public override void UICultureChanged(CultureInfo culture)
        {
            base.UICultureChanged(culture);
            nameLabel.Text = CommonResources.Text.LabelName + ":";
            parentLabel.Text = Properties.Resources.UI_Views_Categories_Page_ActivityCategoriesPage_labelSubcategoryOf_Text;
            useParentCheckBox.Text = Properties.Resources.UI_Views_Categories_Page_ActivityCategoriesPage_chkUseParentSettings_Text;
            unitsLabel.Text = Properties.Resources.UI_Views_Categories_Page_ActivityCategoriesPage_labelUnits_Text;
            useSystemUnitsCheckBox.Text = Properties.Resources.UI_Views_Categories_Page_ActivityCategoriesPage_chkUseSystemUnits_Text;
            distanceUnitsLabel.Text = CommonResources.Text.LabelDistance + ":";
            elevationUnitsLabel.Text = CommonResources.Text.LabelElevation + ":";
            speedLabel.Text = CommonResources.Text.LabelSpeed + ":";
            optionsButton.Text = Properties.Resources.UI_Views_Categories_Page_ActivityCategoriesPage_labelOptions_Text;
            heartRateZoneLabel.Text = Properties.Resources.UI_Views_Categories_Page_ActivityCategoriesPage_labelHeartRateZone_Text;
            speedZoneLabel.Text = Properties.Resources.UI_Views_Categories_Page_ActivityCategoriesPage_labelSpeedZones_Text;
            calorieLabel.Text = Properties.Resources.UI_Views_Categories_Page_ActivityCategoriesPage_labelCalorieCalc_Text;
            RefreshControls();
        }

        public override string PageName
        {
            get { return Properties.Resources.UI_Views_Categories_Page_ActivityCategoriesPage_bannerDetail_Text; }
        }

        public override IPageStatus Status
        {
            // A selected category whose name box is blank or all spaces gives an error that points
            // at the name box; otherwise the base page's status stands.
            get
            {
                if (SelectedCategory != null && nameTextBox.Text.Trim().Length == 0)
                    return new PageStatus(Properties.Resources.UI_Views_Categories_Page_ActivityCategoriesPage_Error_BlankName, MessageBoxIcon.Hand, nameTextBox);
                return base.Status;
            }
        }

        /// <summary>
        /// Called after a category was added: selects its name for typing over.
        /// </summary>
        public void ItemAdded()
        {
            nameTextBox.SelectAll();
            nameTextBox.Focus();
        }

        /// <summary>
        /// Every caller treats null as nothing to show or change.
        /// </summary>
        private IActivityCategory SelectedCategory
        {
            get { return CollectionUtils.GetSingleItemOfType<IActivityCategory>(SelectionProvider.SelectedItems); }
        }

        protected override void OnSelectedItemsChanged()
        {
            base.OnSelectedItemsChanged();
            RefreshControls();
        }

        protected override void RefreshControls()
        {
            base.RefreshControls();
            // Returns early on any call made before the constructor has built the table.
            if (table == null)
                return;
            // The finally block clears the flag even if reading the category throws, so later user
            // edits are not ignored.
            refreshingControls = true;
            try
            {
                IActivityCategory category = SelectedCategory;
                bool has = category != null;
                // Example: a subcategory with UseParentSettings on gives own false, so only the
                // name, parent and use-parent box stay editable; a top-level category always has
                // own true, and ownUnits further needs system length units off.
                bool own = has && (category.Parent == null || !category.UseParentSettings);
                bool ownUnits = own && !category.UseSystemLengthUnits;

                nameTextBox.Text = has ? category.Name : "";
                // Taken after the box is filled, so savedName matches the stored name.
                savedName = nameTextBox.Text;
                parentTextBox.Text = has && category.Parent != null ? category.Parent.Name : "";
                // A top-level category never shows the use-parent box checked, whatever its flag
                // holds.
                useParentCheckBox.Checked = has && category.Parent != null && category.UseParentSettings;
                useSystemUnitsCheckBox.Checked = has && category.UseSystemLengthUnits;
                distanceUnitsTextBox.Text = has ? Length.LabelPlural(category.DistanceUnits) : "";
                elevationUnitsTextBox.Text = has ? Length.LabelPlural(category.ElevationUnits) : "";
                speedTextBox.Text = has ? SpeedUnitsLabel(category.SpeedUnits) : "";
                heartRateZoneTextBox.Text = has && category.HeartRateZone != null ? category.HeartRateZone.Name : "";
                speedZoneTextBox.Text = has && category.SpeedZone != null ? category.SpeedZone.Name : "";
                calorieTextBox.Text = has && category.CalorieCalculationMethod != null ? category.CalorieCalculationMethod.Name : "";

                nameTextBox.Enabled = has;
                parentTextBox.Enabled = has && category.Parent != null;
                useParentCheckBox.Enabled = has && category.Parent != null;
                useSystemUnitsCheckBox.Enabled = own;
                distanceUnitsTextBox.Enabled = ownUnits;
                elevationUnitsTextBox.Enabled = ownUnits;
                speedTextBox.Enabled = own;
                optionsButton.Enabled = own;
                heartRateZoneTextBox.Enabled = own;
                speedZoneTextBox.Enabled = own;
                calorieTextBox.Enabled = own;
            }
            finally
            {
                refreshingControls = false;
            }
        }

        private static string SpeedUnitsLabel(Speed.Units units)
        {
            // Pace for the Pace unit; every other value is labeled as speed.
            return units == Speed.Units.Pace ? CommonResources.Text.LabelPace : CommonResources.Text.LabelSpeed;
        }

        private void OnNameTextBoxTextChanged(object sender, EventArgs e)
        {
            // Skips values written by RefreshControls so they are not sent back to the category.
            if (refreshingControls)
                return;
            IActivityCategory category = SelectedCategory;
            // Each keystroke renames the category at once. Example: with "Run" stored, typing "s"
            // makes "Runs" the name; clearing the box writes savedName back, and the event still
            // fires.
            if (category != null && category.Name != nameTextBox.Text)
            {
                // An emptied box never blanks the stored name; Status flags the blank box.
                category.Name = nameTextBox.Text.Length > 0 ? nameTextBox.Text : savedName;
                OnCategoryNameEdited();
            }
        }

        /// <summary>
        /// When focus leaves the box, it takes the stored name again, so a cleared box shows the
        /// last good name. That assignment fires TextChanged, but the names then match and nothing
        /// is written; savedName moves to the new name.
        /// </summary>
        private void OnNameTextBoxValidated(object sender, EventArgs e)
        {
            IActivityCategory category = SelectedCategory;
            if (category != null)
            {
                nameTextBox.Text = category.Name;
                savedName = category.Name;
                OnCategoryNameEdited();
            }
        }

        private void OnCategoryNameEdited()
        {
            if (CategoryNameEdited != null)
                CategoryNameEdited(this, EventArgs.Empty);
        }

        private void OnParentButtonClick(object sender, EventArgs e)
        {
            IActivityCategory category = SelectedCategory;
            // Top-level categories and a missing logbook open no list, so only subcategories can
            // be moved here.
            if (category == null || category.Parent == null || Logbook == null)
                return;
            // A category can't move under itself or one of its own subcategories.
            List<LabeledItem<IActivityCategory>> items = new List<LabeledItem<IActivityCategory>>();
            LabeledItem<IActivityCategory> current = null;
            // The choices are the whole category tree from its roots, indented by level, with the
            // current parent pre-selected.
            foreach (IActivityCategory root in Logbook.ActivityCategories)
                AddParentChoices(items, root, category, "", ref current);
            ControlUtils.OpenListPopup(Theme, items, parentTextBox, current, delegate(LabeledItem<IActivityCategory> selected)
            {
                // Picking the present parent again changes nothing and raises no event.
                if (selected.Item != category.Parent)
                {
                    category.Parent = selected.Item;
                    RefreshControls();
                    if (CategoryParentChanged != null)
                        CategoryParentChanged(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// Walks the tree depth-first, adding the candidate and then its subcategories with four
        /// more spaces of indent. Reaching the category being moved returns before its subtree, so
        /// neither it nor any of its descendants is offered. Example: for a tree A &gt; B &gt; C,
        /// moving B offers A but not B or C, and a grandchild such as C elsewhere would carry eight
        /// spaces.
        /// </summary>
        private static void AddParentChoices(IList<LabeledItem<IActivityCategory>> items, IActivityCategory candidate, IActivityCategory category, string indent, ref LabeledItem<IActivityCategory> current)
        {
            if (candidate == category)
                return;
            LabeledItem<IActivityCategory> item = new LabeledItem<IActivityCategory>(candidate, indent + candidate.Name);
            items.Add(item);
            // Marks the entry for the current parent so the popup opens on it.
            if (candidate == category.Parent)
                current = item;
            foreach (IActivityCategory sub in candidate.SubCategories)
                AddParentChoices(items, sub, category, indent + "    ", ref current);
        }

        private void OnUseParentCheckedChanged(object sender, EventArgs e)
        {
            IActivityCategory category = SelectedCategory;
            if (refreshingControls || category == null)
                return;
            // Changing this flag reloads the page, which turns the own-settings controls on or
            // off.
            category.UseParentSettings = useParentCheckBox.Checked;
            RefreshControls();
        }

        private void OnUseSystemUnitsCheckedChanged(object sender, EventArgs e)
        {
            IActivityCategory category = SelectedCategory;
            if (refreshingControls || category == null)
                return;
            // With system units on, the reload disables the distance and elevation unit boxes.
            category.UseSystemLengthUnits = useSystemUnitsCheckBox.Checked;
            RefreshControls();
        }

        /// <summary>
        /// Shared by the popup boxes: it builds labeled entries from values, pre-selects the one
        /// equal to current, and on a pick writes the value through apply and reloads the page.
        /// object.Equals compares enum values and a null current alike; with no match, null is
        /// passed as the selected entry. A pick equal to current still runs apply.
        /// </summary>
        private void SelectFromList<T>(Control control, IEnumerable<T> values, T current, Converter<T, string> label, Action<T> apply)
        {
            List<LabeledItem<T>> items = new List<LabeledItem<T>>();
            LabeledItem<T> selected = null;
            foreach (T value in values)
            {
                LabeledItem<T> item = new LabeledItem<T>(value, label(value));
                items.Add(item);
                if (object.Equals(value, current))
                    selected = item;
            }
            ControlUtils.OpenListPopup(Theme, items, control, selected, delegate(LabeledItem<T> chosen)
            {
                apply(chosen.Item);
                RefreshControls();
            });
        }

        private void OnDistanceUnitsButtonClick(object sender, EventArgs e)
        {
            IActivityCategory category = SelectedCategory;
            // Only the listed units can be picked; a stored unit outside the list leaves nothing
            // pre-selected.
            if (category != null)
                SelectFromList<Length.Units>(distanceUnitsTextBox, AvailableDistanceUnits, category.DistanceUnits, Length.LabelPlural, delegate(Length.Units u) { category.DistanceUnits = u; });
        }

        private void OnElevationUnitsButtonClick(object sender, EventArgs e)
        {
            IActivityCategory category = SelectedCategory;
            if (category != null)
                SelectFromList<Length.Units>(elevationUnitsTextBox, elevationUnits, category.ElevationUnits, Length.LabelPlural, delegate(Length.Units u) { category.ElevationUnits = u; });
        }

        private void OnSpeedButtonClick(object sender, EventArgs e)
        {
            IActivityCategory category = SelectedCategory;
            // Only two choices: speed or pace.
            if (category != null)
                SelectFromList<Speed.Units>(speedTextBox, new Speed.Units[] { Speed.Units.Speed, Speed.Units.Pace }, category.SpeedUnits, SpeedUnitsLabel, delegate(Speed.Units u) { category.SpeedUnits = u; });
        }

        /// <summary>
        /// Cancel leaves the category as it was; OK turns advanced speed options on and stores both
        /// distances, even unchanged ones.
        /// </summary>
        private void OnOptionsButtonClick(object sender, EventArgs e)
        {
            IActivityCategory category = SelectedCategory;
            if (category == null)
                return;
            // The using block disposes the dialog whichever way it closes.
            using (ActivityCategoryAdvancedSpeedOptions dialog = new ActivityCategoryAdvancedSpeedOptions())
            {
                if (Theme != null)
                    dialog.ThemeChanged(Theme);
                dialog.PaceDistance = category.PaceDistance;
                dialog.SpeedDistance = category.SpeedDistance;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    category.UseAdvancedSpeedOptions = true;
                    category.PaceDistance = dialog.PaceDistance;
                    category.SpeedDistance = dialog.SpeedDistance;
                    RefreshControls();
                }
            }
        }

        /// <summary>
        /// A null zone gets an empty label, as a null calorie method does below.
        /// </summary>
        private static string ZoneName(IZoneCategory zone)
        {
            return zone != null ? zone.Name : "";
        }

        private void OnHeartRateZoneButtonClick(object sender, EventArgs e)
        {
            IActivityCategory category = SelectedCategory;
            // Zone lists come from the logbook, so without one the click does nothing.
            if (category != null && Logbook != null)
                SelectFromList<IZoneCategory>(heartRateZoneTextBox, Logbook.HeartRateZones, category.HeartRateZone, ZoneName, delegate(IZoneCategory z) { category.HeartRateZone = z; });
        }

        private void OnSpeedZoneButtonClick(object sender, EventArgs e)
        {
            IActivityCategory category = SelectedCategory;
            if (category != null && Logbook != null)
                SelectFromList<IZoneCategory>(speedZoneTextBox, Logbook.SpeedZones, category.SpeedZone, ZoneName, delegate(IZoneCategory z) { category.SpeedZone = z; });
        }

        private void OnCalorieButtonClick(object sender, EventArgs e)
        {
            IActivityCategory category = SelectedCategory;
            // The calorie methods come from the shared manager, so this list needs no logbook.
            if (category != null)
                SelectFromList<ICalorieCalculationMethod>(calorieTextBox, CalorieCalculationManager.Instance.AllCalorieCalculationMethods, category.CalorieCalculationMethod,
                    delegate(ICalorieCalculationMethod m) { return m != null ? m.Name : ""; }, delegate(ICalorieCalculationMethod m) { category.CalorieCalculationMethod = m; });
        }
    }
}
