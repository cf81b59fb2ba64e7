/*
 * Builds a two-column table of label and edit rows and records every control in shared lists, so
 * theming, culture changes, clearing and enabling act on all of them at once. Most fields are
 * bound by property name through model accessors: SetModel points them at the selected entry and
 * UpdateControls fills them. Whole-number fields and flag check boxes use their own Validated and
 * CheckedChanged handlers, plus refresher delegates that copy values into the controls.
 * RefreshControls raises the refreshing flag while it writes, so those handlers do not write the
 * values back. Selection, logbook and provider changes rebind the accessors before the base
 * handler runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Util;
using Resources = DravoVanSoftware.SportTracks.Properties.Resources;

namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView.Pages
{
    /// <summary>
    /// Editable values of the athlete's info entry for the selected date: body measures, heart
    /// rates, blood pressure, calories, mood, sleep, injured/sick/missed-workout notes and diary.
    /// Editing a field of a date that has no entry yet creates it. With a group or nothing
    /// selected every field is cleared and disabled.
    /// </summary>
    internal class AthleteHistoryEntryDetailPage : AthleteHistoryDetailPage
    {
        private TableLayoutPanel table = new TableLayoutPanel();
        /// <summary>
        /// Accessors for every field bound by property name. SetModel and UpdateControls act on
        /// this whole list together.
        /// </summary>
        private IList<IControlModelAccessor> modelAccessors = new List<IControlModelAccessor>();
        private TextBoxWeightModelAccessor weightAccessor;
        private IList<Label> allLabelControls = new List<Label>();
        /// <summary>
        /// Every edit control, including the nested row panels and the controls inside them, so
        /// enabling and theming reach each of them.
        /// </summary>
        private IList<Control> allDataControls = new List<Control>();
        /// <summary>
        /// Text boxes that are emptied when no entry is selected. This includes the blood pressure
        /// boxes and flag notes inside nested panels.
        /// </summary>
        private IList<DravoVanSoftware.Common.Visuals.TextBox> allTextControls = new List<DravoVanSoftware.Common.Visuals.TextBox>();
        /// <summary>
        /// The source of each label's text, read again on every culture change so the labels follow
        /// the UI language.
        /// </summary>
        private IDictionary<Label, Func<string>> labelTexts = new Dictionary<Label, Func<string>>();
        /// <summary>
        /// Fillers for the fields no accessor binds: mood, sleep quality and the flag check boxes.
        /// Each one copies a single value from the entry into its control.
        /// </summary>
        private IList<Action<IAthleteInfoEntry>> refreshers = new List<Action<IAthleteInfoEntry>>();
        /// <summary>
        /// True while RefreshControls writes into the controls, so the change handlers skip writing
        /// those values back into the entry.
        /// </summary>
        private bool refreshing;

        public AthleteHistoryEntryDetailPage()
            : base(new Guid("6e2b84c4-04c7-4f6c-9a8c-2d7f0e3b5a19"))
        {
            table.Dock = DockStyle.Fill;
            table.AutoScroll = true;
            table.ColumnCount = 2;
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130F));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            Controls.Add(table);

            // The weight accessor is also kept in its own field, so its display units can be
            // changed later when the application or preferences change.
            weightAccessor = new TextBoxWeightModelAccessor(AddTextRow(delegate { return Resources.Common_Label_Weight; }), null, "WeightKilograms");
            modelAccessors.Add(weightAccessor);
            AddFloatRow(delegate { return Resources.Common_Label_BodyFatPct; }, "BodyFatPercentage", "N1");
            AddFloatRow(delegate { return Resources.Common_Label_BMI; }, "BMI", "N1");
            AddFloatRow(delegate { return Resources.Common_Label_Skinfold; }, "Skinfold", "N1");
            AddFloatRow(delegate { return Resources.Common_Label_RestingHR; }, "RestingHeartRatePerMinute", "N0");
            AddFloatRow(delegate { return Resources.Common_Label_MaxHR; }, "MaximumHeartRatePerMinute", "N0");
            AddBloodPressureRow();
            AddFloatRow(delegate { return Resources.Common_Label_CaloriesConsumed; }, "CaloriesConsumed", "N0");
            // Mood and sleep quality are whole numbers read and written through delegates rather
            // than accessors, so they show up in the refreshers list.
            AddIntRow(delegate { return Resources.Common_Label_Mood; }, delegate(IAthleteInfoEntry e) { return e.Mood; }, delegate(IAthleteInfoEntry e, int v) { e.Mood = v; });
            AddFloatRow(delegate { return Resources.Common_Label_SleepHours; }, "SleepHours", "N1");
            AddIntRow(delegate { return Resources.Common_Label_SleepQuality; }, delegate(IAthleteInfoEntry e) { return e.SleepQuality; }, delegate(IAthleteInfoEntry e, int v) { e.SleepQuality = v; });
            // Each flag row binds its note text through an accessor and its check box by property
            // name through reflection.
            AddFlagRow(delegate { return Resources.Common_Label_Injured; }, "Injured", "InjuredText");
            AddFlagRow(delegate { return Resources.Common_Label_Sick; }, "Sick", "SickText");
            AddFlagRow(delegate { return Resources.Common_Label_MissedWorkout; }, "MissedWorkout", "MissedWorkoutText");
            DravoVanSoftware.Common.Visuals.TextBox diary = AddTextRow(delegate { return Resources.Common_Label_Diary; });
            diary.Multiline = true;
            diary.Height = 80;
            // The diary is a taller multi-line box but is bound like any other string field.
            modelAccessors.Add(new TextBoxStringModelAccessor(diary, null, "DiaryText"));

            // Sets the label texts right away, since labels are created empty.
            UICultureChanged(CultureInfo.CurrentUICulture);
        }

        private Label AddLabel(Func<string> text)
        {
            // The post-increment returns the old count as the new row's index. For example, with
            // RowCount 3 the label goes into row 3 and RowCount becomes 4. AddEdit then uses
            // RowCount - 1 = 3, so AddLabel must run before AddEdit for each row.
            int row = table.RowCount++;
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            Label label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Left;
            table.Controls.Add(label, 0, row);
            labelTexts[label] = text;
            allLabelControls.Add(label);
            return label;
        }

        private void AddEdit(Control edit)
        {
            edit.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            table.Controls.Add(edit, 1, table.RowCount - 1);
            allDataControls.Add(edit);
        }

        private DravoVanSoftware.Common.Visuals.TextBox AddTextRow(Func<string> text)
        {
            AddLabel(text);
            DravoVanSoftware.Common.Visuals.TextBox textBox = new DravoVanSoftware.Common.Visuals.TextBox();
            AddEdit(textBox);
            allTextControls.Add(textBox);
            return textBox;
        }

        private void AddFloatRow(Func<string> text, string property, string format)
        {
            TextBoxFloatModelAccessor accessor = new TextBoxFloatModelAccessor(AddTextRow(text), null, property);
            accessor.DisplayEmptyAsBlank = true;
            // For these fields a missing value is NaN, and the accessor is set to show it as blank
            // text.
            accessor.EmptyValue = float.NaN;
            // Standard numeric formats in the current culture: "N1" shows one decimal place and
            // "N0" none.
            accessor.FormatString = format;
            modelAccessors.Add(accessor);
        }

        /// <summary>
        /// Systolic and diastolic pressure side by side, as "systolic / diastolic".
        /// </summary>
        private void AddBloodPressureRow()
        {
            AddLabel(delegate { return Resources.Common_Label_BloodPressure; });
            FlowLayoutPanel row = new FlowLayoutPanel();
            row.AutoSize = true;
            row.WrapContents = false;
            DravoVanSoftware.Common.Visuals.TextBox systolic = new DravoVanSoftware.Common.Visuals.TextBox();
            DravoVanSoftware.Common.Visuals.TextBox diastolic = new DravoVanSoftware.Common.Visuals.TextBox();
            systolic.Width = diastolic.Width = 50;
            Label slash = new Label();
            slash.AutoSize = true;
            slash.Text = "/";
            row.Controls.AddRange(new Control[] { systolic, slash, diastolic });
            AddEdit(row);
            // AddEdit registers only the flow panel, so the two boxes inside it are added to the
            // data and text lists here.
            foreach (DravoVanSoftware.Common.Visuals.TextBox textBox in new DravoVanSoftware.Common.Visuals.TextBox[] { systolic, diastolic })
            {
                allDataControls.Add(textBox);
                allTextControls.Add(textBox);
                TextBoxFloatModelAccessor accessor = new TextBoxFloatModelAccessor(textBox, null, textBox == systolic ? "SystolicBloodPressure" : "DiastolicBloodPressure");
                accessor.DisplayEmptyAsBlank = true;
                accessor.EmptyValue = float.NaN;
                accessor.FormatString = "N0";
                modelAccessors.Add(accessor);
            }
        }

        /// <summary>
        /// A whole-number field; blank text or text that is no number stores 0, which shows blank.
        /// </summary>
        private void AddIntRow(Func<string> text, Func<IAthleteInfoEntry, int> get, Action<IAthleteInfoEntry, int> set)
        {
            DravoVanSoftware.Common.Visuals.TextBox textBox = AddTextRow(text);
            textBox.Validated += delegate(object sender, EventArgs e)
            {
                IAthleteInfoEntry entry = SelectedEntry;
                int value;
                // The value is written only when the box is validated, with an entry selected and
                // no refresh running. NumberStyles.Integer allows only a sign and surrounding
                // white space, so "1,000" fails to parse and stores 0.
                if (!refreshing && entry != null)
                    set(entry, int.TryParse(textBox.Text.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out value) ? value : 0);
            };
            refreshers.Add(delegate(IAthleteInfoEntry entry)
            {
                int value = get(entry);
                // Zero shows as an empty box, the same as what blank text stores.
                textBox.Text = value != 0 ? value.ToString(CultureInfo.CurrentCulture) : "";
            });
        }

        /// <summary>
        /// A yes/no flag with its note: the check box sets the flag, the text box holds the note.
        /// </summary>
        private void AddFlagRow(Func<string> text, string flagProperty, string textProperty)
        {
            AddLabel(text);
            TableLayoutPanel row = new TableLayoutPanel();
            row.ColumnCount = 2;
            row.RowCount = 1;
            row.AutoSize = true;
            row.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            CheckBox checkBox = new CheckBox();
            checkBox.AutoSize = true;
            DravoVanSoftware.Common.Visuals.TextBox textBox = new DravoVanSoftware.Common.Visuals.TextBox();
            textBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            row.Controls.Add(checkBox, 0, 0);
            row.Controls.Add(textBox, 1, 0);
            AddEdit(row);
            allDataControls.Add(checkBox);
            allDataControls.Add(textBox);
            allTextControls.Add(textBox);
            modelAccessors.Add(new TextBoxStringModelAccessor(textBox, null, textProperty));

            // flagProperty must name a bool property of IAthleteInfoEntry. Both the handler and
            // the refresher read and write it through this one lookup, and the refresher casts the
            // value to bool.
            System.Reflection.PropertyInfo flag = typeof(IAthleteInfoEntry).GetProperty(flagProperty);
            checkBox.CheckedChanged += delegate(object sender, EventArgs e)
            {
                IAthleteInfoEntry entry = SelectedEntry;
                if (!refreshing && entry != null)
                    flag.SetValue(entry, checkBox.Checked, null);
            };
            refreshers.Add(delegate(IAthleteInfoEntry entry) { checkBox.Checked = (bool)flag.GetValue(entry, null); });
        }

        public override string PageName
        {
            get { return CommonResourcesLabelDetails; }
        }

        private static string CommonResourcesLabelDetails
        {
            get { return DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelDetails; }
        }

        public override void ThemeChanged(DravoVanSoftware.Common.Visuals.ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);
            // Labels and every edit control, including nested panels, take the new theme colours.
            ControlUtils.ThemeChanged<Label>(visualTheme, allLabelControls);
            ControlUtils.ThemeChanged<Control>(visualTheme, allDataControls);
        }

        public override void UICultureChanged(CultureInfo culture)
        {
            base.UICultureChanged(culture);
            foreach (KeyValuePair<Label, Func<string>> label in labelTexts)
                label.Key.Text = label.Value() + ":";
        }

        protected override void OnApplicationChanged()
        {
            base.OnApplicationChanged();
            // The weight box shows its value in the WeightUnits units. These are read again here
            // and on every system preference change.
            weightAccessor.DisplayUnits = WeightUnits;
        }

        protected override void OnSystemPreferencesPropertyChanged(string propertyName)
        {
            base.OnSystemPreferencesPropertyChanged(propertyName);
            weightAccessor.DisplayUnits = WeightUnits;
            // Refreshes after the units are updated, so the weight box is rewritten in the new
            // units.
            RefreshControls();
        }

        protected override void OnSelectedItemsChanged()
        {
            // The accessors are rebound before the base handler runs, so anything the base does
            // next works against the new entry, or null.
            ControlModelAccessors.SetModel(SelectedEntry, modelAccessors);
            base.OnSelectedItemsChanged();
        }

        protected override void OnLogbookChanged()
        {
            // The selected date stays, but its entry is now the new logbook's.
            ControlModelAccessors.SetModel(SelectedEntry, modelAccessors);
            // The controls are refreshed explicitly because the entry behind the same date is a
            // different object now.
            RefreshControls();
            base.OnLogbookChanged();
        }

        protected override void OnSelectionProviderChanged()
        {
            ControlModelAccessors.SetModel(SelectedEntry, modelAccessors);
            base.OnSelectionProviderChanged();
        }

        protected override void RefreshControls()
        {
            IAthleteInfoEntry entry = SelectedEntry;
            refreshing = true;
            try
            {
                if (entry != null)
                {
                    // UpdateControls fills the accessor-bound boxes, and the refreshers fill the
                    // whole-number boxes and check boxes.
                    ControlModelAccessors.UpdateControls(modelAccessors);
                    foreach (Action<IAthleteInfoEntry> refresh in refreshers)
                        refresh(entry);
                }
                else
                {
                    // With no entry, every text box is emptied and every check box unchecked. The
                    // refreshing flag keeps the unchecking from reaching the flag handlers.
                    ControlUtils.SetText(string.Empty, allTextControls);
                    foreach (Control control in allDataControls)
                        if (control is CheckBox)
                            ((CheckBox)control).Checked = false;
                }
            }
            finally
            {
                // The finally block resets the flag even when a refresher throws, so later user
                // edits are still stored.
                refreshing = false;
            }
            // Enabling runs after the flag is reset and covers all edit controls, so a group or
            // empty selection leaves every field disabled.
            ControlUtils.SetEnabled(entry != null, allDataControls);
        }
    }
}
