/*
 * A WinForms bar that lets the user build an activity filter from a row of per-field editor
 * controls plus an "add field" button with a drop-down menu. Picking a menu entry creates a part
 * control through a factory keyed on the field's data type, or else its field type, and adds it to
 * the bar. A shared ActivityFilterCriteria is watched through PropertyChanged, and its filter
 * parts are handed out to the part controls whenever the criteria or the set of controls changes.
 * A nested layout engine flows the children left to right, wrapping to new rows, and always places
 * the add button last. Preferred size is cached and cleared whenever content or size changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using System.Globalization;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
    public class ActivityFilterSelector : UserControl
    {
        public ActivityFilterSelector()
        {
            InitializeComponent();

            // The setter calls Parent.PerformLayout on the button, so it must run after
            // InitializeComponent has added the button to Controls.
            layoutEngine.AddFieldButton = addFieldButton;
            addFieldButton.LeftImage = CommonResources.Images.ZoomIn16;
            addFieldButton.RightImage = Resources.Image_12_MenuCascadeArrowDown;
            addFieldButton.Text = Resources.UI_Controls_ActivityFilterBar_btnAddField_Text;

            addFieldButton.Click += OnAddFieldButtonClick;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public IList<ActivityFilterCriteria.SearchField> SearchFields
        {
            // Builds a new list on each call, in the order the part controls were added, so
            // callers may change the result freely.
            get
            {
                IList<ActivityFilterCriteria.SearchField> fields = new List<ActivityFilterCriteria.SearchField>();
                foreach (IFilterPartControl partControl in partControls)
                {
                    fields.Add(partControl.SearchField);
                }
                return fields;
            }
            set
            {
                // When the list already matches per SearchField.Equal, nothing is torn down, so no
                // focus or editing state is lost.
                if (ActivityFilterCriteria.SearchField.Equal(SearchFields, value))
                {
                    return;
                }

                // Layout is suspended so the bar lays out once at ResumeLayout rather than after
                // each removal and addition.
                SuspendLayout();

                // Clearing raises no SearchFieldsChanged; only AddPartControl does, once for each
                // field in value, so an empty value raises no event at all.
                foreach (IFilterPartControl partControl in partControls)
                {
                    Controls.Remove(partControl.Control);
                    partControl.Control.Dispose();
                }
                partControls.Clear();

                foreach (ActivityFilterCriteria.SearchField field in value)
                {
                    // Each AddPartControl call also reruns RefreshControlFilters, so the rebuilt
                    // controls pick up the current criteria's parts.
                    AddPartControl(CreatePartControl(field));
                }

                ResumeLayout(true);
            }
        }

        public event EventHandler SearchFieldsChanged;

        public bool FilterEdited
        {
            get
            {
                // True once the current criteria has raised PropertyChanged, and reset to false
                // whenever a different criteria object is assigned.
                return filterEdited;
            }
        }

        public ActivityFilterCriteria Criteria
        {
            set
            {
                if (criteria == value)
                {
                    return;
                }
                // Assigning the same object returns early above, so filterEdited only resets for a
                // real replacement.
                filterEdited = false;

                if (criteria != null)
                {
                    // Unhooking the old object means later edits to a replaced criteria no longer
                    // refresh this bar.
                    criteria.PropertyChanged -= OnCriteriaPropertyChanged;
                }

                criteria = value;

                if (criteria != null)
                {
                    criteria.PropertyChanged += OnCriteriaPropertyChanged;
                }

                // The new criteria's parts are handed out at once; a null criteria gives every
                // control a null part.
                RefreshControlFilters();
            }
        }

        public ILogbook Logbook
        {
            set
            {
                // Stored so that part controls added later receive it through
                // RefreshControlFilters in AddPartControl.
                logbook = value;
                foreach (IFilterPartControl partControl in partControls)
                {
                    partControl.Logbook = value;
                }
            }
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            // Kept so AddPartControl can apply the theme to controls created after this call.
            theme = visualTheme;
            foreach (IFilterPartControl partControl in partControls)
            {
                partControl.ThemeChanged(visualTheme);
            }
        }

        public void UICultureChanged(CultureInfo culture)
        {
            uiCulture = culture;
            // The button text is reassigned from the resource here because the constructor set it
            // only once.
            addFieldButton.Text = Resources.UI_Controls_ActivityFilterBar_btnAddField_Text;
            foreach (IFilterPartControl partControl in partControls)
            {
                partControl.UICultureChanged(culture);
            }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            // Recomputes only when nothing is cached, the proposed width is zero, or the width
            // differs from the last call. Two calls at width 800 compute once, while a call at 600
            // recomputes; height alone never forces a recalculation.
            if (preferredSize == Size.Empty || proposedSize.Width == 0 || this.proposedSize.Width != proposedSize.Width)
            {
                this.proposedSize = proposedSize;
                preferredSize = CalculatePreferredSize(proposedSize);
            }
            return preferredSize;
        }

        public override LayoutEngine LayoutEngine
        {
            get
            {
                return layoutEngine;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Clearing the cache makes the next GetPreferredSize recompute the wrapped height for
            // the new width.
            preferredSize = Size.Empty;
        }

        private void PreferredSizeChanged()
        {
            preferredSize = Size.Empty;
            // Clears the cache and asks for a layout pass; called after any change to the set of
            // children or their filter parts.
            PerformLayout();
        }

        private Size CalculatePreferredSize(Size proposedSize)
        {
            Size calculated = layoutEngine.CalculateSize(this, proposedSize);

            // The result is never smaller than the proposed size in either direction; the wrapped
            // content can only make it larger.
            return new Size(Math.Max(proposedSize.Width, calculated.Width),
                    Math.Max(proposedSize.Height, calculated.Height));
        }

        private void OnCriteriaPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change counts as an edit; the parts are then redistributed and the bar
            // re-laid out, because the parts may now fit different controls.
            filterEdited = true;

            RefreshControlFilters();

            PreferredSizeChanged();
        }

        private IList<ActivityFilterCriteria.SearchField> DateSearchFields
        {
            get
            {
                // StartDate appears with three different data types; PartControlFactory switches
                // on DataType first, so each gives a different control (date, month or year).
                ActivityFilterCriteria.SearchField[] fields = {
															  new ActivityFilterCriteria.SearchField(ActivityFilterCriteria.SearchField.Types.StartDate,
																 ActivityFilterCriteria.SearchField.DataTypes.Date),
															  new ActivityFilterCriteria.SearchField(ActivityFilterCriteria.SearchField.Types.DayOfWeek,
																 ActivityFilterCriteria.SearchField.DataTypes.DayOfWeek),
															  new ActivityFilterCriteria.SearchField(ActivityFilterCriteria.SearchField.Types.StartDate,
																 ActivityFilterCriteria.SearchField.DataTypes.Month),
															  new ActivityFilterCriteria.SearchField(ActivityFilterCriteria.SearchField.Types.StartDate,
																 ActivityFilterCriteria.SearchField.DataTypes.Year),
														  };
                return fields;
            }
        }

        private IList<ActivityFilterCriteria.SearchField> CommonSearchFields
        {
            get
            {
                List<ActivityFilterCriteria.SearchField> fields = new List<ActivityFilterCriteria.SearchField>();
                fields.Add(new ActivityFilterCriteria.SearchField(ActivityFilterCriteria.SearchField.Types.Category,
                                 ActivityFilterCriteria.SearchField.DataTypes.Text));
                fields.Add(new ActivityFilterCriteria.SearchField(ActivityFilterCriteria.SearchField.Types.Location,
                                 ActivityFilterCriteria.SearchField.DataTypes.Text));
                fields.Add(new ActivityFilterCriteria.SearchField(ActivityFilterCriteria.SearchField.Types.Name,
                                 ActivityFilterCriteria.SearchField.DataTypes.Text));
                fields.Add(new ActivityFilterCriteria.SearchField(ActivityFilterCriteria.SearchField.Types.TimeOfDay,
                                 ActivityFilterCriteria.SearchField.DataTypes.TimeOfDay));
                fields.Add(new ActivityFilterCriteria.SearchField(ActivityFilterCriteria.SearchField.Types.Time,
                                 ActivityFilterCriteria.SearchField.DataTypes.ElapsedTime));
                fields.Add(new ActivityFilterCriteria.SearchField(ActivityFilterCriteria.SearchField.Types.Distance,
                                 ActivityFilterCriteria.SearchField.DataTypes.Distance));
                fields.Add(new ActivityFilterCriteria.SearchField(ActivityFilterCriteria.SearchField.Types.AvgSpeed,
                                 ActivityFilterCriteria.SearchField.DataTypes.Speed));
                fields.Add(new ActivityFilterCriteria.SearchField(ActivityFilterCriteria.SearchField.Types.AvgPace,
                                 ActivityFilterCriteria.SearchField.DataTypes.Pace));
                fields.Add(new ActivityFilterCriteria.SearchField(ActivityFilterCriteria.SearchField.Types.Calories,
                                 ActivityFilterCriteria.SearchField.DataTypes.Number));
                fields.Add(new ActivityFilterCriteria.SearchField(ActivityFilterCriteria.SearchField.Types.Equipment,
                                 ActivityFilterCriteria.SearchField.DataTypes.Text));
                fields.Add(new ActivityFilterCriteria.SearchField(ActivityFilterCriteria.SearchField.Types.Notes,
                                 ActivityFilterCriteria.SearchField.DataTypes.Text));
                // Sorted by NameComparer so the menu lists these fields in that order rather than
                // the order they are added here.
                fields.Sort(new ActivityFilterCriteria.SearchField.NameComparer());
                return fields;
            }
        }

        private IList<ICustomDataFieldDefinition> AvailableCustomFieldSearchFields
        {
            get
            {
                // Dereferences logbook, so it may only be read when a logbook is set, as
                // OnAddFieldButtonClick checks.
                IList<ICustomDataFieldDefinition> fieldDefinitions =
                    CustomDataFieldDefinition.FieldDefinitionsForObjectType(logbook.CustomDataFieldDefinitions, typeof(IActivity));
                List<ICustomDataFieldDefinition> handledDefinitions = new List<ICustomDataFieldDefinition>();
                foreach (ICustomDataFieldDefinition fieldDefinition in fieldDefinitions)
                {
                    // Only number, text and time-span custom fields are offered; custom fields of
                    // any other data type never appear in the menu.
                    if (fieldDefinition.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.NumberDataTypeId
                        || fieldDefinition.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.TextDataTypeId
                        || fieldDefinition.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.TimeSpanDataTypeId)
                    {
                        handledDefinitions.Add(fieldDefinition);
                    }
                }
                handledDefinitions.Sort(new CustomDataFieldDefinition.NameSorter());
                return handledDefinitions;
            }
        }

        private IFilterPartControl CreatePartControl(ActivityFilterCriteria.SearchField field)
        {
            // Can return null when the factory has no control for the field.
            IFilterPartControl partControl = PartControlFactory(field);
            if (partControl != null)
            {
                partControl.SearchField = field;
                // The anonymous method captures this exact partControl, so its remove button
                // removes only its own control.
                partControl.RemoveButtonClicked += delegate(object sender, EventArgs e)
                {
                    RemovePartControl(partControl);
                };
            }
            return partControl;
        }

        private IFilterPartControl PartControlFactory(ActivityFilterCriteria.SearchField field)
        {
            // Data type is checked first; only Text and any unlisted data types fall through to
            // the field-type switch. For example Calories with Number gives
            // NumberFilterPartControl, Category with Text gives CategoryFilterPartControl, and
            // Name with Text gives TextFilterPartControl.
            switch (field.DataType)
            {
                case ActivityFilterCriteria.SearchField.DataTypes.ElapsedTime:
                    return new ElapsedTimeFilterPartControl();
                case ActivityFilterCriteria.SearchField.DataTypes.DayOfWeek:
                    return new DayOfWeekFilterPartControl();
                case ActivityFilterCriteria.SearchField.DataTypes.TimeOfDay:
                    return new TimeOfDayFilterPartControl();
                case ActivityFilterCriteria.SearchField.DataTypes.Distance:
                    return new DistanceFilterPartControl();
                case ActivityFilterCriteria.SearchField.DataTypes.Number:
                    return new NumberFilterPartControl();
                case ActivityFilterCriteria.SearchField.DataTypes.Speed:
                    return new SpeedFilterPartControl();
                case ActivityFilterCriteria.SearchField.DataTypes.Pace:
                    return new PaceFilterPartControl();
                case ActivityFilterCriteria.SearchField.DataTypes.Year:
                    return new YearFilterPartControl();
                case ActivityFilterCriteria.SearchField.DataTypes.Month:
                    return new MonthFilterPartControl();
                case ActivityFilterCriteria.SearchField.DataTypes.Date:
                    return new DateFilterPartControl();
                default:
                    switch (field.Type)
                    {
                        case ActivityFilterCriteria.SearchField.Types.Category:
                            return new CategoryFilterPartControl();
                        case ActivityFilterCriteria.SearchField.Types.Location:
                            return new LocationFilterPartControl();
                        case ActivityFilterCriteria.SearchField.Types.Equipment:
                            return new EquipmentFilterPartControl();
                        default:
                            // Any other field type gets a generic text control only for Text data;
                            // everything else reaches the null return.
                            if (field.DataType == ActivityFilterCriteria.SearchField.DataTypes.Text)
                            {
                                return new TextFilterPartControl();
                            }
                            break;
                    }
                    break;
            }
            return null;
        }

        private ToolStripItem CreateFieldToolItem(ActivityFilterCriteria.SearchField field)
        {
            // The menu label is the same text the part control uses for its field.
            string fieldName = FilterPartControlBase.SearchFieldLabelText(field);
            ToolStripMenuItem item = new ToolStripMenuItem(fieldName, null, delegate(object sender, EventArgs e)
            {
                // Each click creates a fresh control, so the same field can be added to the bar
                // more than once.
                IFilterPartControl partControl = CreatePartControl(field);
                if (partControl != null)
                {
                    AddPartControl(partControl);
                    // Focus moves to the new control so the user can start entering a value
                    // straight away.
                    partControl.Control.Focus();
                }
            });
            return item;
        }

        private void OnAddFieldButtonClick(object sender, EventArgs e)
        {
            // The menu is rebuilt on every click, so it reflects the current logbook's custom
            // fields and the current theme.
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.ShowCheckMargin = false;
            menu.ShowImageMargin = false;
            menu.Renderer = new ThemedContextMenuStripRenderer(theme);

            List<ToolStripItem> dateItems = new List<ToolStripItem>();
            foreach (ActivityFilterCriteria.SearchField field in DateSearchFields)
            {
                dateItems.Add(CreateFieldToolItem(field));
            }
            // Date fields are grouped in a submenu at the top, followed by a separator and then
            // the common fields as top-level items.
            ToolStripMenuItem dateMenu = new ToolStripMenuItem(CommonResources.Text.LabelDate, null, dateItems.ToArray());
            menu.Items.Add(dateMenu);
            menu.Items.Add(new ToolStripSeparator());

            foreach (ActivityFilterCriteria.SearchField field in CommonSearchFields)
            {
                menu.Items.Add(CreateFieldToolItem(field));
            }

            // The custom-fields submenu is added only when a logbook is set and at least one of
            // its fields has a supported type.
            if (logbook != null)
            {
                IList<ICustomDataFieldDefinition> customSearchFields = AvailableCustomFieldSearchFields;
                if (customSearchFields.Count > 0)
                {
                    List<ToolStripItem> customItems = new List<ToolStripItem>();
                    foreach (ICustomDataFieldDefinition customSearchField in customSearchFields)
                    {
                        customItems.Add(CreateFieldToolItem(new ActivityFilterCriteria.SearchField(customSearchField)));
                    }
                    ToolStripMenuItem customMenu = new ToolStripMenuItem(Resources.UI_Views_LogbookProperties_CustomDataFieldsPage_Title, null, customItems.ToArray());
                    menu.Items.Add(customMenu);
                }
            }

            // Keeps the drop-down at least as wide as the button it opens from.
            menu.Width = Math.Max(menu.Width, addFieldButton.Width);

            // The button's bottom-left corner is in its parent's coordinates, so the parent
            // converts it to the screen point where the menu opens directly below the button.
            Point location = ((Control)addFieldButton).Parent.PointToScreen(new Point(addFieldButton.Left, addFieldButton.Bottom));
            menu.Show(location.X, location.Y);
        }

        private void AddPartControl(IFilterPartControl partControl)
        {
            // Theme and culture are applied before the control is shown, so a newly added control
            // matches ones added earlier.
            if (theme != null)
            {
                partControl.ThemeChanged(theme);
            }
            if (uiCulture != null)
            {
                partControl.UICultureChanged(uiCulture);
            }

            Control control = partControl.Control;
            // The right margin of 3 and bottom margin of 1 feed the layout engine's row spacing;
            // anchoring to top-left keeps the control where the engine places it.
            control.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            control.Margin = new Padding(0, 0, 3, 1);
            // ChildControls moves the add button to the end, so the new control appears just
            // before it, whatever its position in Controls.
            Controls.Add(control);

            partControls.Add(partControl);

            // Runs after the control joins partControls so the new control can claim a matching
            // part of the current criteria.
            RefreshControlFilters();

            PreferredSizeChanged();

            if (SearchFieldsChanged != null)
            {
                SearchFieldsChanged(this, new EventArgs());
            }
        }

        private void RemovePartControl(IFilterPartControl partControl)
        {
            // The control is disposed after removal and dropped from partControls; the criteria's
            // parts are not redistributed here.
            Controls.Remove(partControl.Control);
            partControl.Control.Dispose();
            partControls.Remove(partControl);

            PreferredSizeChanged();

            if (SearchFieldsChanged != null)
            {
                SearchFieldsChanged(this, new EventArgs());
            }
        }

        private void RefreshControlFilters()
        {
            // A working copy: controls are struck from it as they claim a part, and the original
            // list is left intact.
            IList<IFilterPartControl> partsLeft = new List<IFilterPartControl>(partControls);

            // Clear all control filters
            foreach (IFilterPartControl partControl in partsLeft)
            {
                partControl.Logbook = logbook;
                partControl.FilterCriteria = criteria;
            }

            // Set the corresponding filters for the fields we know
            if (criteria != null)
            {
                foreach (ActivityFilterCriteria.IActivityFilterPart part in criteria.FilterParts)
                {
                    // Parts of type Any are never offered to a control.
                    if (part.SearchField.Type == ActivityFilterCriteria.SearchField.Types.Any)
                        continue;
                    // Parts go to the first remaining control that accepts one, in the order the
                    // controls were added. With two text controls and one name part, the first to
                    // accept takes it and the second is left for the clear pass below. Each
                    // control takes at most one part.
                    for (int i = 0; i < partsLeft.Count; i++)
                    {
                        IFilterPartControl partControl = partsLeft[i];
                        if (partControl.SetFilterPart(part))
                        {
                            // Removing from the list inside the for loop only works because the
                            // loop breaks immediately afterwards.
                            partsLeft.Remove(partControl);
                            break;
                        }
                    }
                }
            }

            // Clear the filters for the fields that we don't know
            foreach (IFilterPartControl partControl in partsLeft)
            {
                partControl.SetFilterPart(null);
            }
        }

        #region Private members

        /// <summary>
        /// Set by OnCriteriaPropertyChanged and read through FilterEdited.
        /// </summary>
        private bool filterEdited = false;

        private IContainer components;
        /// <summary>
        /// The width last passed to GetPreferredSize, used to tell whether the cached preferredSize
        /// is still valid.
        /// </summary>
        private Size proposedSize = Size.Empty;
        /// <summary>
        /// Size.Empty marks the cache as stale; OnResize and PreferredSizeChanged set it.
        /// </summary>
        private Size preferredSize = Size.Empty;

        #endregion

        #region Windows Form Designer code
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates the add button and adds it to Controls, which the layout engine setter in the
        /// constructor relies on.
        /// </summary>
        private void InitializeComponent()
        {
            this.addFieldButton = new DravoVanSoftware.Common.Visuals.Button();

            this.SuspendLayout();

            addFieldButton.AutoSize = true;
            addFieldButton.BackColor = Color.Transparent;
            addFieldButton.BorderColor = Color.FromArgb(100, 40, 50, 120);
            addFieldButton.CenterImage = null;
            addFieldButton.DialogResult = DialogResult.None;
            addFieldButton.HyperlinkStyle = false;
            addFieldButton.ImageMargin = 2;
            addFieldButton.LeftImage = null;
            addFieldButton.Location = new Point(0, 1);
            addFieldButton.Margin = new Padding(0, 1, 3, 1);
            addFieldButton.Name = "addFieldButton";
            addFieldButton.PushStyle = true;
            addFieldButton.RightImage = null;
            addFieldButton.Size = new Size(65, 23);
            addFieldButton.TabIndex = 3;
            addFieldButton.TextAlign = StringAlignment.Center;
            addFieldButton.TextLeftMargin = 2;
            addFieldButton.TextRightMargin = 2;

            this.AutoScaleMode = AutoScaleMode.None;
            this.AutoSize = true;
            this.BackColor = Color.LemonChiffon;
            this.Controls.Add(this.addFieldButton);
            this.Name = "ActivityFilterSelector";
            this.Size = new Size(847, 44);

            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region FilterBar custom layout
        /// <summary>
        /// Created at field initialisation, before the constructor body runs, and returned through
        /// the LayoutEngine override so WinForms uses it for every layout pass.
        /// </summary>
        private MyLayoutEngine layoutEngine = new MyLayoutEngine();
        /// <summary>
        /// Part controls in the order they were added; this order decides both SearchFields and
        /// which control claims a filter part first.
        /// </summary>
        private IList<IFilterPartControl> partControls = new List<IFilterPartControl>();

        private ITheme theme = null;
        private CultureInfo uiCulture = null;

        private ILogbook logbook;

        private ActivityFilterCriteria criteria;

        /// <summary>
        /// Flow layout that places children left to right and wraps to a new row when the next
        /// child would pass the width.
        /// </summary>
        private class MyLayoutEngine : LayoutEngine
        {
            public Control AddFieldButton { set { addFieldButton = value; addFieldButton.Parent.PerformLayout(); } }

            /// <summary>
            /// Runs the same flow as Layout but against the given width and without moving
            /// anything. Width is the largest rowX plus left margin seen, and height the lowest
            /// bottom edge seen.
            /// </summary>
            public Size CalculateSize(Control parentControl, Size size)
            {
                IList<Control> childControls = ChildControls(parentControl);

                int width = 0;
                int height = 0;

                int rowX = 0;
                int rowY = 0;
                int rowHeight = 0;
                foreach (Control childControl in childControls)
                {
                    // The first child of a row is never wrapped, even if it alone is wider than
                    // the limit.
                    if (rowX != 0)
                    {
                        // For example, with a limit of 300 and part controls 100 wide and 23 high
                        // with margins 0,0,3,1: they land at x 0 and 103, rowX reaches 206, and
                        // the third needs 306 so it wraps to y 24.
                        if (rowX + childControl.Margin.Left + childControl.Width > size.Width)
                        {
                            rowY += rowHeight;
                            rowX = 0;
                            rowHeight = 0;
                        }
                    }

                    width = Math.Max(width, rowX + childControl.Margin.Left);
                    height = Math.Max(height, rowY + childControl.Margin.Top + childControl.Height);

                    rowX += childControl.Margin.Left + childControl.Width + childControl.Margin.Right;
                    // The row height is the tallest child including its top and bottom margins,
                    // which sets where the next row starts.
                    rowHeight = Math.Max(rowHeight, childControl.Margin.Top + childControl.Height + childControl.Margin.Bottom);
                }

                return new Size(width, height);
            }

            public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
            {
                // Containers other than a UserControl fall back to the default engine.
                UserControl parentControl = container as UserControl;
                if (parentControl == null)
                {
                    return base.Layout(container, layoutEventArgs);
                }

                IList<Control> childControls = ChildControls(parentControl);

                int rowX = 0;
                int rowY = 0;
                int rowHeight = 0;
                foreach (Control childControl in childControls)
                {
                    if (rowX != 0)
                    {
                        // Wraps against the container's actual width, while CalculateSize uses the
                        // width it is given.
                        if (rowX + childControl.Margin.Left + childControl.Width > parentControl.Width)
                        {
                            rowY += rowHeight;
                            rowX = 0;
                            rowHeight = 0;
                        }
                    }

                    childControl.Location = new Point(rowX + childControl.Margin.Left, rowY + childControl.Margin.Top);

                    rowX += childControl.Margin.Left + childControl.Width + childControl.Margin.Right;
                    rowHeight = Math.Max(rowHeight, childControl.Margin.Top + childControl.Height + childControl.Margin.Bottom);
                }

                // Typically autosize is indication that we want the control to resize at this point.
                return parentControl.AutoSize;
            }

            /// <summary>
            /// Returns the children in Controls order with the add button moved to the end, so it
            /// always trails the part controls.
            /// </summary>
            private IList<Control> ChildControls(Control parent)
            {
                IList<Control> childControls = new List<Control>();
                foreach (Control childControl in parent.Controls)
                {
                    if (childControl == addFieldButton)
                        continue;
                    childControls.Add(childControl);
                }
                // Before the button has been set, nothing is appended and the children keep their
                // Controls order.
                if (addFieldButton != null)
                    childControls.Add(addFieldButton);
                return childControls;
            }

            private Control addFieldButton = null;
        }

        #endregion

        private DravoVanSoftware.Common.Visuals.Button addFieldButton;
    }
}
