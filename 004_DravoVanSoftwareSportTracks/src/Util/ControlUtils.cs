/*
 * Static helpers for Windows Forms controls: collecting tree nodes that have children, setting
 * enabled state, visibility, text and theme on groups of controls, sizing and packing a row of
 * controls, parsing a date from a text box, and opening calendar, list and directory popups. The
 * packing methods call FitControlToContents first and then position controls from the new widths.
 * Each popup opener takes a delegate that receives the user's choice and places the popup over the
 * given control's screen rectangle, which needs the control to have a parent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Util
{
    class ControlUtils
    {
        /// <summary>
        /// Returns, in depth-first order, every element that has at least one child; leaves are
        /// left out. Example: roots A and D, A has child B and B has child C, gives [A, B].
        /// </summary>
        public static System.Collections.IList GetAllNodesWithChildren(object rowData, IContentProvider contentProvider) {
            System.Collections.IList nodes = new System.Collections.ArrayList();
            AddNodesWithChildren(nodes, contentProvider.GetElements(rowData), contentProvider);
            return nodes;
        }

        private static void AddNodesWithChildren(System.Collections.IList nodes, System.Collections.IList parents, IContentProvider contentProvider)
        {
            if (nodes == null)
            {
                return;
            }
            foreach (object parent in parents)
            {
                System.Collections.IList children = contentProvider.GetChildren(parent);
                // A node is only descended into when it has children, so a child appears in the
                // result only if its own children list is non-empty.
                if (children != null && children.Count > 0)
                {
                   nodes.Add(parent);
                   AddNodesWithChildren(nodes, children, contentProvider);
                }
            }
        }

        /// <summary>
        /// ImageSelector controls are left untouched in both directions. Button and TextBox are
        /// cast so the assignment goes through the Enabled member as seen on those types rather
        /// than on Control.
        /// </summary>
        public static void SetEnabled<ControlType>(bool enabled, ICollection<ControlType> controls) where ControlType : Control
        {
            foreach (Control control in controls)
            {
                if (control is DravoVanSoftware.Common.Visuals.Button)
                {
                    ((DravoVanSoftware.Common.Visuals.Button)control).Enabled = enabled;
                }
                else if (control is ImageSelector) {
                // Don't disable image selectors.
                }
                else if (control is DravoVanSoftware.Common.Visuals.TextBox)
                {
                    ((DravoVanSoftware.Common.Visuals.TextBox)control).Enabled = enabled;
                }
                else
                {
                    control.Enabled = enabled;
                }
            }
        }

        public static void SetVisible<ControlType>(bool visible, ICollection<ControlType> controls) where ControlType : Control
        {
            foreach (Control control in controls)
            {
                control.Visible = visible;
            }
        }

        /// <summary>
        /// A null text is written as an empty string.
        /// </summary>
        public static void SetText<ControlType>(string text, ICollection<ControlType> controls) where ControlType : Control
        {
            if (text == null)
            {
                text = "";
            }
            foreach (Control control in controls)
            {
                control.Text = text;
            }
        }

        /// <summary>
        /// An array implements ICollection&lt;T&gt;, so this overload just forwards to the
        /// collection version.
        /// </summary>
        public static void ThemeChanged<ControlType>(ITheme visualTheme, params ControlType[] controls) where ControlType : Control
        {
            ThemeChanged(visualTheme, (ICollection<ControlType>)controls);
        }

        /// <summary>
        /// A null theme does nothing. The first matching type wins, so a control deriving from two
        /// listed types takes the earlier branch, and types not listed are left as they are.
        /// Labels, Buttons, CheckBoxes and RadioButtons only get the control text colour; TrackBars
        /// only get the control background colour.
        /// </summary>
        public static void ThemeChanged<ControlType>(ITheme visualTheme, ICollection<ControlType> controls) where ControlType : Control
        {
            if (visualTheme == null)
            {
                return;
            }
            foreach (Control control in controls)
            {
                if (control is Label)
                {
                    control.ForeColor = visualTheme.ControlText;
                }
                else if (control is DravoVanSoftware.Common.Visuals.TextBox)
                {
                    ((DravoVanSoftware.Common.Visuals.TextBox)control).ThemeChanged(visualTheme);
                }
                else if (control is DravoVanSoftware.Common.Visuals.ActionBanner)
                {
                    ((DravoVanSoftware.Common.Visuals.ActionBanner)control).ThemeChanged(visualTheme);
                }
                else if (control is DravoVanSoftware.Common.Visuals.Calendar)
                {
                    ((DravoVanSoftware.Common.Visuals.Calendar)control).ThemeChanged(visualTheme);
                }
                else if (control is DravoVanSoftware.Common.Visuals.ImageSelector)
                {
                    ((DravoVanSoftware.Common.Visuals.ImageSelector)control).ThemeChanged(visualTheme);
                }
                else if (control is DravoVanSoftware.Common.Visuals.Panel)
                {
                    ((DravoVanSoftware.Common.Visuals.Panel)control).ThemeChanged(visualTheme);
                } else if (control is DravoVanSoftware.Common.Visuals.TreeList)
                {
                    ((DravoVanSoftware.Common.Visuals.TreeList)control).ThemeChanged(visualTheme);
                }
                else if (control is DravoVanSoftware.Common.Visuals.Button)
                {
                    control.ForeColor = visualTheme.ControlText;
                }
                else if (control is DravoVanSoftware.Common.Visuals.ItemSelectorBase)
                {
                    ((DravoVanSoftware.Common.Visuals.ItemSelectorBase)control).ThemeChanged(visualTheme);
                }
                else if (control is CheckBox)
                {
                    control.ForeColor = visualTheme.ControlText;
                }
                else if (control is RadioButton)
                {
                    control.ForeColor = visualTheme.ControlText;
                }
                else if (control is TrackBar)
                {
                    control.BackColor = visualTheme.Control;
                }
            }
        }

        /// <summary>
        /// Returns the first non-null control, or null when the list is empty or holds only nulls.
        /// </summary>
        private static ControlType FirstControl<ControlType>(IList<ControlType> controls) where ControlType : Control
        {
            foreach (ControlType control in controls)
            {
                if (control != null)
                {
                    return control;
                }
            }
            return null;
        }

        public static void FitControlToContents<ControlType>(IList<ControlType> controls) where ControlType : Control
        {
            FitControlToContents(controls, 20);
        }

        /// <summary>
        /// Width is the measured text plus fixed padding per type: CheckBox 15, Label 6,
        /// RadioButton 22, Button 5, plus 8 if it has text and each image's width plus 2; other
        /// types get the text width alone. Example: a Button whose text measures 40.3 with a
        /// 16-pixel left image gives 40.3+5+8+18 = 71.3, truncated to 71, then raised to
        /// minimumWidth if smaller. Nulls are skipped; a list of only nulls changes nothing.
        /// </summary>
        public static void FitControlToContents<ControlType>(IList<ControlType> controls, int minimumWidth) where ControlType : Control
        {
            Control control0 = FirstControl(controls);
            if (control0 == null)
            {
                return;
            }
            // One Graphics from the first non-null control measures every control's text.
            using (Graphics graphics = control0.CreateGraphics())
            {
                for (int index = 0; index < controls.Count; index++)
                {
                    Control control = controls[index];
                    if (control != null)
                    {
                        float width = 0;
                        if (control.Text.Length > 0) {
                           width += graphics.MeasureString(control.Text, control.Font).Width;    
                        }
                        if (control is System.Windows.Forms.CheckBox) {
                            width += 15;
                        } else if (control is Label) {
                            width += 6;
                        }
                        else if (control is System.Windows.Forms.RadioButton) {
                            width += 22;
                        } else if (control is DravoVanSoftware.Common.Visuals.Button) {
                            width += 5;
                            if (control.Text.Length > 0) {
                                width += 8;
                             }
                             DravoVanSoftware.Common.Visuals.Button button = (DravoVanSoftware.Common.Visuals.Button)control;
                            if (button.LeftImage != null) {
                                width += button.LeftImage.Width + 2;
                            }
                            if (button.RightImage != null) {
                                width += button.RightImage.Width + 2;
                            }
                        }
                        control.Width = Math.Max(minimumWidth, (int)width);
                    }
                }
            }
        }

        public static void PackControlsLeft<ControlType>(IList<ControlType> controls) where ControlType : Control
        {
            // Defaults: minimum width 20, gap 3.
            PackControlsLeft(controls, 20, 3);
        }

        /// <summary>
        /// The first non-null control keeps its Left; each later non-null control is placed margin
        /// pixels to the right of the previous one, and nulls are skipped without breaking the
        /// chain. Example: first at Left 10 fitted to width 50 ends at 60, so the next starts at
        /// 63.
        /// </summary>
        public static void PackControlsLeft<ControlType>(IList<ControlType> controls, int minimumWidth, int margin) where ControlType : Control
        {
            FitControlToContents(controls, minimumWidth);
            Control previous = null;
            for (int i = 0; i < controls.Count; i++)
            {
                Control control = controls[i];
                if (control != null)
                {
                    if (previous != null)
                    {
                        controls[i].Left = previous.Right + margin;
                    }
                    previous = control;
                }
            }
        }

        public static void PackControlsRight<ControlType>(IList<ControlType> controls) where ControlType : Control
        {
            PackControlsRight(controls, 20, 3);
        }

        /// <summary>
        /// Keeps the row's right edge fixed: the last control is resized and moved back so its
        /// Right stays where it was, then earlier controls are placed leftwards from it. Example:
        /// last control Right 400 fitted to width 80 moves to Left 320; a previous control fitted
        /// to width 60 goes to 320-3-60 = 257.
        /// </summary>
        public static void PackControlsRight<ControlType>(IList<ControlType> controls, int minimumWidth, int margin) where ControlType : Control
        {
            if (controls.Count == 0)
            {
                return;
            }
            Control previous = controls[controls.Count-1]; // should not be null
            // Captured before fitting, because changing Width moves Right.
            int originalRight = previous.Right;
            FitControlToContents(controls, minimumWidth);
            previous.Left = originalRight - previous.Width;
            // Reset so the loop, which starts at the last index, does not move the already placed
            // last control.
            previous = null;
            for (int i = controls.Count - 1; i >= 0; i--)
            {
                Control control = controls[i];
                if (control != null)
                {
                    if (previous != null)
                    {
                        controls[i].Left = previous.Left - margin - controls[i].Width;
                    }
                    previous = control;
                }
            }
        }

        /// <summary>
        /// Parse a TextBox for a DateTime, kept defensive so that we can 
        /// keep the previous value
        /// </summary>
        /// <param name="currentValue">value to update</param>
        /// <param name="text">TextBox to parse</param>
        /// <returns>updated value</returns>
        public static DateTime GetValue(DateTime currentValue, DravoVanSoftware.Common.Visuals.TextBox text)
        {
            // Blank text returns DateTime.MinValue, not currentValue, so clearing the box clears
            // the date; only unparseable text keeps currentValue. Parsing uses the current
            // culture.
            if (text.Text.Trim().Length == 0)
            {
                return DateTime.MinValue;
            }
            try
            {
                return DateTime.Parse(text.Text.Trim());
            }
            catch
            {
                // Just use old value.  Might be empty.
            }
            return currentValue;
        }

        public delegate void ItemSelectHandler<T>(T selected);
        public delegate void DateSelectHandler(DateTime selectedDate);

        public static void OpenCalendarPopup(ITheme theme, DayOfWeek startOfWeek, Control control, DateTime selectedDate, bool toLocal, DateSelectHandler selectHandler)
        {
            CalendarPopup popup = new CalendarPopup();
            popup.RightToLeft = control.RightToLeft;
            popup.ThemeChanged(theme);
            popup.Calendar.StartOfWeek = startOfWeek;
            // DateTime.MinValue means no date, matching what GetValue returns for blank text, so
            // nothing is preselected.
            if (selectedDate != DateTime.MinValue) {
                if (toLocal)
                {
                    // The value is converted to local time before the time of day is dropped, so a
                    // value near midnight can land on a different day than its raw date.
                    popup.Calendar.SetSelected(selectedDate.ToLocalTime().Date);
                }
                else
                {
                    popup.Calendar.SetSelected(selectedDate.Date);
                }
            }
            // Capture and set what user selected
            popup.ItemSelected += 
                  delegate(object sender, CalendarPopup.ItemSelectedEventArgs e)
                  {
                    // The item is cast straight to DateTime, so the popup must report DateTime
                    // items.
                    selectHandler((DateTime)e.Item);
                  };
                // Bounds are in the parent's coordinates, so the parent converts them to a screen
                // rectangle for placement.
                popup.Popup(control.Parent.RectangleToScreen(control.Bounds));
        }


        public static void OpenListPopup<T>(ITheme theme, IList<T> items, Control control, T selected, ItemSelectHandler<T> selectHandler)
        {
            // A flat list is shown with the tree popup, as a one-column tree.
            OpenTreeListPopup(theme, items, control, selected, selectHandler);
        }

        public static void OpenTreeListPopup<T>(ITheme theme, IList<T> items, Control control, T selected, ItemSelectHandler<T> selectHandler)
        {
            TreeListPopup popup = ConfigureTreeListPopup(theme, items, control, selected, selectHandler);
            popup.Popup(control.Parent.RectangleToScreen(control.Bounds));
        }

        /** Support function where we can configure a popup, without showing it.
         */
        public static TreeListPopup ConfigureTreeListPopup<T>(ITheme theme, IList<T> items, Control control, T selected, ItemSelectHandler<T> selectHandler)
        {
            TreeListPopup popup = new TreeListPopup();
            popup.RightToLeft = control.RightToLeft;
            popup.ThemeChanged(theme);
            popup.Tree.Columns.Add(new TreeList.Column());
            popup.Tree.RowData = items;
            if (selected != null)
            {
                popup.Tree.Selected = new object[] { selected };
            }
            popup.ItemSelected +=
                  delegate(object sender, TreeListPopup.ItemSelectedEventArgs e)
                  {
                      if (e.Item is T)
                      {
                          selectHandler((T)e.Item);
                      }
                  };
            return popup;
        }

        public static void OpenDirectoryTreePopup(ITheme theme, Control control, string selected, ItemSelectHandler<string> selectHandler)
        {
            DirectoryTreePopup popup = new DirectoryTreePopup();
            popup.RightToLeft = control.RightToLeft;
            popup.ThemeChanged(theme);
            // Fixed popup height of 400 pixels.
            popup.Height = 400;
            // The path is trimmed; null or blank preselects nothing, otherwise the path is
            // expanded and selected.
            selected = (selected != null) ? selected.Trim() : "";
            if (selected.Length > 0)
            {
                popup.Tree.ExpandedPaths = new string[] { selected };
                popup.Tree.SelectedPath = selected;
            }
            popup.ItemSelected +=
                 delegate(object sender, DirectoryTreePopup.ItemSelectedEventArgs e)
                 {
                     // Null or empty paths from the popup are not passed to the handler.
                     if (e.Path != null && e.Path.Length > 0)
                     {
                         selectHandler(e.Path);
                     }
                 };
            popup.Popup(control.Parent.RectangleToScreen(control.Bounds));
        }
    }
}
