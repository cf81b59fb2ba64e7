/*
 * Lets the user pick the day of the week that a DayOfWeekFilterPart matches. A read-only text box
 * shows the current choice, and its button opens a popup list of the seven days, ordered from the
 * system start-of-week preference, followed by Weekday, Weekend and Any. Picking a different entry
 * writes it to the filter part, refreshes the text and raises the filter-changed event. FilterPart
 * needs to be set before a refresh or a button click, since both read the stored part without a
 * null check.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.SportTracks.Data.ActivityFilter;
using DravoVanSoftware.SportTracks.UI.Controls.FilterBar;

#endregion

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterBar
{
    internal class DayOfWeekFilterPartControl : FilterPartControlBase, IFilterPartControl
    {
        #region Private members
        private IContainer components;
        private DravoVanSoftware.Common.Visuals.TextBox textBox;
        /// <summary>
        /// The setter casts any IFilterPart to this type, so a part of another type throws
        /// InvalidCastException.
        /// </summary>
        private DayOfWeekFilterPart filterPart;
        #endregion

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
            this.textBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.BackColor = System.Drawing.Color.White;
            this.textBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.textBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.textBox.Location = new System.Drawing.Point(109, 2);
            this.textBox.Multiline = false;
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            this.textBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.textBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.textBox.Size = new System.Drawing.Size(148, 19);
            this.textBox.TabIndex = 0;
            this.textBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // DayOfWeekFilterPartControl
            // 
            this.Controls.Add(this.textBox);
            this.Name = "DayOfWeekFilterPartControl";
            this.Size = new System.Drawing.Size(316, 23);
            this.ResumeLayout(false);
        }

        public DayOfWeekFilterPartControl()
        {
            InitializeComponent();

            // Without this handler the box's button would open no list.
            textBox.ButtonClick += new EventHandler(textBox_ButtonClick);
        }

        public override string LabelText
        {
            get
            {
                return CommonResources.Text.LabelDayOfWeek;
            }
        }

        public IFilterPart FilterPart
        {
            get
            {
                return filterPart;
            }
            set
            {
                this.filterPart = (DayOfWeekFilterPart)value;
                RefreshControl();
            }
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);
            textBox.ThemeChanged(theme);
        }  

        private void textBox_ButtonClick(object sender, EventArgs e)
        {
            // Ten slots: seven days in week order, then the three grouped values.
            int[] allValues = new int[10];
            int firstDayOfWeek = (int)Application.Instance.SystemPreferences.StartOfWeek;
            for (int i = 0; i < 7; ++i)
            {
                allValues[i] = firstDayOfWeek;
                ++firstDayOfWeek;
                // Wraps from 6 back to 0; for example, a start of 5 fills the slots as 5, 6, 0, 1,
                // 2, 3, 4.
                if (firstDayOfWeek > 6) firstDayOfWeek = 0;
            }
            allValues[7] = DayOfWeekFilterPart.Weekday;
            allValues[8] = DayOfWeekFilterPart.Weekend;
            allValues[9] = DayOfWeekFilterPart.Any;
            TreeListPopup popup = new TreeListPopup();
            popup.ThemeChanged(theme);
            popup.Tree.Columns.Add(new TreeList.Column());

            LabeledItem<int> selectedItem = null;
            IList<LabeledItem<int>> items = new List<LabeledItem<int>>();
            foreach (int value in allValues)
            {
                LabeledItem<int> item = new LabeledItem<int>(value, DayOfWeekText(value));
                items.Add(item);
                // The entry equal to the current value is preselected; if none matches, the popup
                // opens with nothing selected.
                if (item.Item == filterPart.DayOfWeek)
                {
                    selectedItem = item;
                }
            }
            popup.Tree.RowData = items;
            if (selectedItem != null) popup.Tree.Selected = new object[] { selectedItem};
            popup.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popup_ItemSelected);
            // The popup is anchored at the text box's bounds converted to screen coordinates.
            popup.Popup(textBox.Parent.RectangleToScreen(textBox.Bounds));
        }

        private void popup_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
        {
            int newDayOfWeek = ((LabeledItem<int>)(e.Item)).Item;
            // Reselecting the current entry changes nothing and raises no event.
            if (filterPart.DayOfWeek != newDayOfWeek)
            {
                filterPart.DayOfWeek = newDayOfWeek;
                RefreshControl();
                OnFilterChanged(null);
            }
        }

        private void RefreshControl()
        {
            textBox.Text = DayOfWeekText(filterPart.DayOfWeek);
        }

        private string DayOfWeekText(int dayOfWeek)
        {
            if (dayOfWeek == DayOfWeekFilterPart.Weekday)  return CommonResources.Text.LabelWeekday;
            if (dayOfWeek == DayOfWeekFilterPart.Weekend)  return CommonResources.Text.LabelWeekend;
            if (dayOfWeek == DayOfWeekFilterPart.Any)      return CommonResources.Text.LabelAny;
            // Values 0 to 6 index the culture's DayNames, which start at Sunday; any other
            // unmatched value shows empty text.
            if (dayOfWeek >= 0 && dayOfWeek < 7)           return Thread.CurrentThread.CurrentCulture.DateTimeFormat.DayNames[dayOfWeek];
            return "";
        }

        protected override void PackControls()
        {
            // Places the text box 3 pixels right of the label before the base layout runs.
            textBox.Left = label.Right + 3;
            base.PackControls();
        }
    }
}
