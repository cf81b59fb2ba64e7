/*
 * Shows the display preferences as a two-column table of five rows, each with a label and a
 * read-only text box with a drop-down button. Each button goes through SelectFromList, which
 * builds a labelled list, marks the current value and opens a popup. The popup's callback writes
 * the choice to the shared SystemPreferences and then redraws every text box from them. The unit
 * system is not stored: it is derived from the distance units, and choosing one sets four unit
 * preferences at once. Label texts are set in UICultureChanged, which the constructor calls once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page
{
    /// <summary>
    /// Display settings: units, energy units, language, first day of the week and theme. Its
    /// sub-pages (routes, analysis, themes) are added by the settings window.
    /// </summary>
    internal class DisplayPage : SettingsPageBase, ISettingsPage
    {
        /// <summary>
        /// A choice for this page only: read back from the distance units and never stored as such.
        /// </summary>
        private enum UnitSystem { Metric, English }

        private SystemPreferences preferences;
        private TableLayoutPanel table;
        private Label unitsLabel, energyUnitsLabel, languageLabel, startOfWeekLabel, themeLabel;
        private DravoVanSoftware.Common.Visuals.TextBox unitsTextBox, energyUnitsTextBox, languageTextBox, startOfWeekTextBox, themeTextBox;

        public DisplayPage()
        {
            // One preferences object, read by RefreshControls and written by every selection
            // callback.
            preferences = (SystemPreferences)Application.Instance.SystemPreferences;
            table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 2;
            // Labels get a fixed 130-pixel column; the text boxes take the rest of the width.
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            // The order of these calls fixes the order of the rows, because AddRow always appends
            // at the table's current row count.
            unitsTextBox = AddRow(out unitsLabel);
            energyUnitsTextBox = AddRow(out energyUnitsLabel);
            languageTextBox = AddRow(out languageLabel);
            startOfWeekTextBox = AddRow(out startOfWeekLabel);
            themeTextBox = AddRow(out themeLabel);
            Controls.Add(table);

            unitsTextBox.ButtonClick += new EventHandler(OnUnitsButtonClick);
            energyUnitsTextBox.ButtonClick += new EventHandler(OnEnergyUnitsButtonClick);
            languageTextBox.ButtonClick += new EventHandler(OnLanguageButtonClick);
            startOfWeekTextBox.ButtonClick += new EventHandler(OnStartOfWeekButtonClick);
            themeTextBox.ButtonClick += new EventHandler(OnThemeButtonClick);

            AllLabelControls = new Label[] { unitsLabel, energyUnitsLabel, languageLabel, startOfWeekLabel, themeLabel };
            AllDataControls = new Control[] { unitsTextBox, energyUnitsTextBox, languageTextBox, startOfWeekTextBox, themeTextBox };
            // Called here so the labels have their texts before the page is first shown.
            UICultureChanged(CultureInfo.CurrentUICulture);
        }

        private DravoVanSoftware.Common.Visuals.TextBox AddRow(out Label label)
        {
            label = new Label();
            label.AutoSize = true;
            DravoVanSoftware.Common.Visuals.TextBox textBox = new DravoVanSoftware.Common.Visuals.TextBox();
            textBox.Size = new System.Drawing.Size(170, 19);
            textBox.ReadOnly = true;
            textBox.ButtonImage = Properties.Resources.Image_12_MenuCascadeArrowDown;
            // table.RowCount is the index of the next free row: the first call places its controls
            // in row 0 and leaves RowCount at 1, the second uses row 1, and so on.
            table.Controls.Add(label, 0, table.RowCount);
            table.Controls.Add(textBox, 1, table.RowCount);
            table.RowCount++;
            return textBox;
        }

        public Guid Id
        {
            get { return new Guid("b7e1c4d2-6a3f-4e58-9c0b-1d2e3f4a5b6c"); }
        }

        public override string PageName
        {
            get { return Properties.Resources.UI_Views_Settings_Page_DisplayPage_Title; }
        }

        public override void UICultureChanged(CultureInfo culture)
        {
            unitsLabel.Text = Properties.Resources.UI_Views_Settings_Page_DisplayPage_labelUnits_Text;
            energyUnitsLabel.Text = Properties.Resources.UI_Views_Settings_Page_DisplayPage_labelEnergyUnits_Text;
            languageLabel.Text = Properties.Resources.UI_Views_Settings_Page_DisplayPage_labelLanguage_Text;
            startOfWeekLabel.Text = Properties.Resources.UI_Views_Settings_Page_DisplayPage_labelStartOfWeek_Text;
            themeLabel.Text = Properties.Resources.UI_Views_Settings_Page_DisplayPage_labelTheme_Text;
            base.UICultureChanged(culture);
        }

        protected override void RefreshControls()
        {
            base.RefreshControls();
            // Shows the enum member's name, "Metric" or "English".
            unitsTextBox.Text = CurrentUnitSystem.ToString();
            energyUnitsTextBox.Text = Energy.Label(preferences.EnergyUnits);
            languageTextBox.Text = LanguageLabel(preferences.UICulture);
            // Day names come from the current culture, not from the UI language preference.
            startOfWeekTextBox.Text = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(preferences.StartOfWeek);
            // Empty when no theme is set.
            themeTextBox.Text = preferences.VisualTheme != null ? preferences.VisualTheme.Name : "";
        }

        private UnitSystem CurrentUnitSystem
        {
            // Only Mile counts as English; any other distance unit reads as Metric.
            get { return preferences.DistanceUnits == Length.Units.Mile ? UnitSystem.English : UnitSystem.Metric; }
        }

        private static string LanguageLabel(CultureInfo culture)
        {
            // A null culture stands for the system's language and is shown with the default text;
            // any other culture is shown by its native name.
            return culture == null ? Properties.Resources.UI_Views_Settings_Page_DisplayPage_popupLanguage_Default_Text : culture.NativeName;
        }

        /// <summary>
        /// Builds one labelled item per value and marks the one equal to current so the popup opens
        /// on it; if none matches, no item is marked. On a choice, apply stores the value and
        /// RefreshControls redraws every text box.
        /// </summary>
        private void SelectFromList<T>(Control control, IEnumerable<T> values, T current, Converter<T, string> label, Action<T> apply)
        {
            List<LabeledItem<T>> items = new List<LabeledItem<T>>();
            LabeledItem<T> selected = null;
            foreach (T value in values)
            {
                LabeledItem<T> item = new LabeledItem<T>(value, label(value));
                items.Add(item);
                // The static object.Equals also handles nulls, so the null entry in the language
                // list matches a null UICulture.
                if (object.Equals(value, current))
                    selected = item;
            }
            ControlUtils.OpenListPopup(Theme, items, control, selected, delegate(LabeledItem<T> chosen)
            {
                apply(chosen.Item);
                RefreshControls();
            });
        }

        private void OnUnitsButtonClick(object sender, EventArgs e)
        {
            SelectFromList<UnitSystem>(unitsTextBox, new UnitSystem[] { UnitSystem.Metric, UnitSystem.English }, CurrentUnitSystem,
                delegate(UnitSystem system) { return system.ToString(); },
                delegate(UnitSystem system)
                {
                    // Choosing English, for example, sets Mile, Foot, Pound and Fahrenheit; Metric
                    // sets Kilometer, Meter, Kilogram and Celsius. Energy units are left alone.
                    bool metric = system == UnitSystem.Metric;
                    preferences.DistanceUnits = metric ? Length.Units.Kilometer : Length.Units.Mile;
                    preferences.ElevationUnits = metric ? Length.Units.Meter : Length.Units.Foot;
                    preferences.WeightUnits = metric ? Weight.Units.Kilogram : Weight.Units.Pound;
                    preferences.TemperatureUnits = metric ? Temperature.Units.Celsius : Temperature.Units.Fahrenheit;
                });
        }

        private void OnEnergyUnitsButtonClick(object sender, EventArgs e)
        {
            SelectFromList<Energy.Units>(energyUnitsTextBox, new Energy.Units[] { Energy.Units.Calories, Energy.Units.Kilojoules }, preferences.EnergyUnits,
                Energy.Label, delegate(Energy.Units units) { preferences.EnergyUnits = units; });
        }

        private void OnLanguageButtonClick(object sender, EventArgs e)
        {
            // The program's texts are in English only: the choice is the system's language or English.
            SelectFromList<CultureInfo>(languageTextBox, new CultureInfo[] { null, CultureInfo.GetCultureInfo("en") }, preferences.UICulture,
                LanguageLabel, delegate(CultureInfo culture) { preferences.UICulture = culture; });
        }

        private void OnStartOfWeekButtonClick(object sender, EventArgs e)
        {
            // Enum.GetValues returns all seven days in the enum's order, Sunday first.
            SelectFromList<DayOfWeek>(startOfWeekTextBox, (DayOfWeek[])Enum.GetValues(typeof(DayOfWeek)), preferences.StartOfWeek,
                CultureInfo.CurrentCulture.DateTimeFormat.GetDayName, delegate(DayOfWeek day) { preferences.StartOfWeek = day; });
        }

        private void OnThemeButtonClick(object sender, EventArgs e)
        {
            // The list is the themes held in the preferences; the current theme is matched by
            // object.Equals.
            SelectFromList<ITheme>(themeTextBox, preferences.Themes, preferences.VisualTheme,
                delegate(ITheme theme) { return theme.Name; }, delegate(ITheme theme) { preferences.VisualTheme = theme; });
        }
    }
}
