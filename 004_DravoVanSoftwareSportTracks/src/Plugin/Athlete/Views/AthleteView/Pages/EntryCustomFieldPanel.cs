/*
 * Shows the custom data fields for athlete info entries and binds each field's editor to the info
 * entry for the selected date. The selection is read through the inherited SelectionProvider, and
 * the date is turned into an entry by the logbook athlete's InfoEntries. Its RefreshControls
 * replaces the base version without calling it. So when no single entry is selected, the editors
 * are only cleared and no combined group text is shown.
 */
using System;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Controls.CustomData;

namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView.Pages
{
    class EntryCustomFieldPanel : CustomFieldsPage
    {
        public EntryCustomFieldPanel()
        {
            InitializeComponent();
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        }

        #endregion

        public DateTime SelectedDate
        {
            get
            {
                // Returns the single selected DateTime. SelectedEntry treats DateTime.MinValue
                // from here as meaning that no date is selected.
                return CollectionUtils.GetSingleItemOfType<DateTime>(SelectionProvider.SelectedItems);
            }
        }

        public IAthleteInfoEntry SelectedEntry
        {
            get
            {
                if (null == Logbook)
                {
                    return null;
                }
                DateTime selectedDate = SelectedDate;
                if (selectedDate == DateTime.MinValue)
                {
                    return null;
                }

                return Logbook.Athlete.InfoEntries.EntryForDate(selectedDate);
            }
        }

        /// <summary>
        /// Gets the entry that InfoEntries reports as last as of the selected group's EndDate.
        /// Returns null when there is no logbook or no selected group.
        /// </summary>
        public IAthleteInfoEntry SelectedGroupLastEntry
        {
            get
            {
                if (null == Logbook)
                {
                    return null;
                }
                GroupedAthleteInfoEntries entries = SelectedGroup;
                if (entries == null)
                {
                    return null;
                }
                return Logbook.Athlete.InfoEntries.LastEntryAsOfDate(entries.EndDate);
            }
        }

        public GroupedAthleteInfoEntries SelectedGroup
        {
            get
            {
                return CollectionUtils.GetSingleItemOfType<GroupedAthleteInfoEntries>(SelectionProvider.SelectedItems);
            }
        }

        /// <summary>
        /// Binds every created field editor to the entry for the selected date. When there is no
        /// logbook or no single date, it passes null to every editor instead. The base class's
        /// combined-text display for multi-item selections is skipped.
        /// </summary>
        protected override void RefreshControls()
        {
            IAthleteInfoEntry selected = SelectedEntry;

            if (null != selected)
            {
                foreach (ICustomDataFieldDefinition field in FieldDefinitions)
                {
                    SetEditorObject(field, selected);
                }
            }
            else
            {
                foreach (ICustomDataFieldDefinition field in FieldDefinitions)
                {
                    SetEditorObject(field, null);
                }
            }
        }
    }
}
