/*
 * Keeps a row of part controls in step with an ActivityFilter and lays them out. Assigning Filter
 * throws away the old part controls and builds one for each filter part it recognises. The user's
 * edits, removals and additions go back into the same filter and raise FilterChanged. Every change
 * that can move a control ends in PackControls. That one layout pass also adds or drops "and"
 * labels and updates PreferredHeight. The theme and culture are stored so that controls made later
 * start with the same look and text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Properties;
using static DravoVanSoftware.SportTracks.Data.ActivityFilter;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterBar
{
    /// <summary>
    /// Edits an activity filter as a row of part controls joined by "and", followed by a button
    /// that adds a part. The row wraps when it is wider than the bar; PreferredHeight is the
    /// height all rows need, and PreferredHeightChanged tells the owner to resize the bar.
    /// </summary>
    internal class ActivityFilterBar : UserControl
    {
        /// <summary>
        /// Each add-menu item holds one of these, so every click makes a fresh part instead of
        /// sharing one instance.
        /// </summary>
        private delegate IFilterPart PartCreator();

        /// <summary>
        /// Height of one layout row; it is also the starting preferredHeight, the height of a bar
        /// holding only the add button.
        /// </summary>
        private const int RowHeight = 24;
        /// <summary>
        /// Horizontal gap in pixels after each control in a row.
        /// </summary>
        private const int Spacing = 3;

        /// <summary>
        /// The setter can store null; then RebuildPartControls builds no part controls.
        /// </summary>
        private ActivityFilter filter = new ActivityFilter();
        /// <summary>
        /// Part controls in the order their parts appear in the filter; after SyncAndLabels
        /// andLabels holds one fewer entry than this list, or none when it is empty.
        /// </summary>
        private IList<IFilterPartControl> partControls = new List<IFilterPartControl>();
        private IList<Label> andLabels = new List<Label>();
        /// <summary>
        /// Null until ThemeChanged is first called; until then new controls keep their default
        /// colours.
        /// </summary>
        private ITheme theme = null;
        /// <summary>
        /// Null until UICultureChanged is called; new part controls then get
        /// CultureInfo.CurrentUICulture.
        /// </summary>
        private CultureInfo uiCulture = null;
        /// <summary>
        /// The height computed by the last PackControls pass.
        /// </summary>
        private int preferredHeight = RowHeight;

        public ActivityFilterBar()
        {
            // Must run first, because btnAddField is created here and the next lines use it.
            InitializeComponent();
            btnAddField.RightImage = Resources.Image_12_MenuCascadeArrowDown;
            btnAddField.Click += new EventHandler(btnAddField_Click);
            RefreshAddFieldButton();
        }

        /// <summary>
        /// Raised when the user changes, adds or removes a part; not when Filter is assigned.
        /// </summary>
        public event EventHandler FilterChanged;
        /// <summary>
        /// Raised by PackControls only when the computed height differs from the previous value.
        /// </summary>
        public event EventHandler PreferredHeightChanged;

        /// <summary>
        /// The filter edited in place: the part controls change its parts directly.
        /// </summary>
        public ActivityFilter Filter
        {
            get
            {
                return filter;
            }
            set
            {
                filter = value;
                // Rebuilding does not raise FilterChanged; only user edits do.
                RebuildPartControls();
            }
        }

        public int PreferredHeight
        {
            get
            {
                return preferredHeight;
            }
        }

        /// <summary>
        /// Only colours change here, so no layout pass is needed; the stored theme is given to
        /// labels and part controls made later.
        /// </summary>
        public void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;
            btnAddField.ForeColor = visualTheme.ControlText;
            foreach (Label andLabel in andLabels)
            {
                andLabel.ForeColor = visualTheme.ControlText;
            }
            foreach (IFilterPartControl partControl in partControls)
            {
                partControl.ThemeChanged(visualTheme);
            }
        }

        /// <summary>
        /// Texts in the new culture can change control widths, so the row is packed again at the
        /// end.
        /// </summary>
        public void UICultureChanged(CultureInfo culture)
        {
            uiCulture = culture;
            RefreshAddFieldButton();
            foreach (Label andLabel in andLabels)
            {
                andLabel.Text = Resources.UI_Controls_ActivityFilterBar_labelAnd_Text;
            }
            foreach (IFilterPartControl partControl in partControls)
            {
                partControl.UICultureChanged(culture);
            }
            PackControls();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A new width can move controls onto another row, or bring them back onto a shorter
            // one.
            PackControls();
        }

        /// <summary>
        /// The old part controls are disposed, not reused, even when the new filter holds the same
        /// kinds of parts.
        /// </summary>
        private void RebuildPartControls()
        {
            SuspendLayout();
            foreach (IFilterPartControl partControl in partControls)
            {
                Controls.Remove(partControl.TheControl);
                partControl.TheControl.Dispose();
            }
            partControls.Clear();

            // Parts that have no control in the bar (date, distance) stay in the filter and still
            // apply; they are only not shown.
            if (filter != null)
            {
                foreach (IFilterPart part in filter.Parts)
                {
                    IFilterPartControl partControl = CreatePartControl(part);
                    if (partControl != null)
                    {
                        AddPartControl(partControl);
                    }
                }
            }
            // Layout is not run here; PackControls sets every location right after.
            ResumeLayout(false);
            PackControls();
        }

        /// <summary>
        /// Matches the part with "is" tests in a fixed order and returns null for a part type that
        /// is not listed.
        /// </summary>
        private IFilterPartControl CreatePartControl(IFilterPart part)
        {
            IFilterPartControl partControl = null;
            if (part is CategoryFilterPart) partControl = new CategoryFilterPartControl();
            else if (part is DayOfWeekFilterPart) partControl = new DayOfWeekFilterPartControl();
            else if (part is LocationFilterPart) partControl = new LocationFilterPartControl();
            else if (part is NameFilterPart) partControl = new NameFilterPartControl();
            else if (part is NotesFilterPart) partControl = new NotesFilterPartControl();
            else if (part is PaceFilterPart) partControl = new PaceFilterPartControl();
            else if (part is SpeedFilterPart) partControl = new SpeedFilterPartControl();
            else if (part is TimeFilterPart) partControl = new TimeFilterPartControl();
            else if (part is TimeOfDayFilterPart) partControl = new TimeOfDayFilterPartControl();

            if (partControl != null)
            {
                // The part is set first: the controls' text handlers and layout read it.
                partControl.FilterPart = part;
                if (theme != null)
                {
                    partControl.ThemeChanged(theme);
                }
                // The culture is always passed, falling back to the current UI culture, so the
                // control's texts are set before it is shown.
                partControl.UICultureChanged(uiCulture != null ? uiCulture : CultureInfo.CurrentUICulture);
            }
            return partControl;
        }

        /// <summary>
        /// Subscribes to the control's events and adds it to the list and to Controls; the caller
        /// must run PackControls to place it.
        /// </summary>
        private void AddPartControl(IFilterPartControl partControl)
        {
            partControl.FilterChanged += new EventHandler(partControl_FilterChanged);
            partControl.RemoveControlClicked += new EventHandler(partControl_RemoveControlClicked);
            // A part control changes its width when its editors change (e.g. Between shows a
            // second value), so the row is laid out again.
            partControl.TheControl.SizeChanged += new EventHandler(partControl_SizeChanged);
            partControls.Add(partControl);
            Controls.Add(partControl.TheControl);
        }

        private void partControl_FilterChanged(object sender, EventArgs e)
        {
            OnFilterChanged();
        }

        private void partControl_SizeChanged(object sender, EventArgs e)
        {
            PackControls();
        }

        private void partControl_RemoveControlClicked(object sender, EventArgs e)
        {
            IFilterPartControl partControl = (IFilterPartControl)sender;
            // The part is removed from the filter first, so FilterChanged below reports a filter
            // without it.
            filter.Parts.Remove(partControl.FilterPart);
            partControls.Remove(partControl);
            Controls.Remove(partControl.TheControl);
            partControl.TheControl.Dispose();
            // Besides placing the remaining controls, this drops the "and" label that is no longer
            // needed, through SyncAndLabels.
            PackControls();
            OnFilterChanged();
        }

        private void btnAddField_Click(object sender, EventArgs e)
        {
            // A new menu is built on each click, so its texts always come from the current
            // resource strings.
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.ShowCheckMargin = false;
            menu.ShowImageMargin = false;
            menu.Renderer = new ThemedContextMenuStripRenderer(theme);
            menu.Items.Add(CreateMenuItem(CommonResources.Text.LabelCategory, delegate { return new CategoryFilterPart(); }));
            menu.Items.Add(CreateMenuItem(CommonResources.Text.LabelDayOfWeek, delegate { return new DayOfWeekFilterPart(); }));
            menu.Items.Add(CreateMenuItem(CommonResources.Text.LabelLocation, delegate { return new LocationFilterPart(); }));
            menu.Items.Add(CreateMenuItem(CommonResources.Text.LabelName, delegate { return new NameFilterPart(); }));
            menu.Items.Add(CreateMenuItem(CommonResources.Text.LabelNotes, delegate { return new NotesFilterPart(); }));
            menu.Items.Add(CreateMenuItem(CommonResources.Text.LabelPace, delegate { return new PaceFilterPart(); }));
            menu.Items.Add(CreateMenuItem(CommonResources.Text.LabelSpeed, delegate { return new SpeedFilterPart(); }));
            menu.Items.Add(CreateMenuItem(CommonResources.Text.LabelTime, delegate { return new TimeFilterPart(); }));
            menu.Items.Add(CreateMenuItem(CommonResources.Text.LabelTimeOfDay, delegate { return new TimeOfDayFilterPart(); }));

            // The menu opens just under the button's bottom-left corner, converted to screen
            // coordinates.
            Point location = PointToScreen(new Point(btnAddField.Left, btnAddField.Bottom));
            menu.Show(location);
        }

        /// <summary>
        /// Each of the nine menu part types has a branch in CreatePartControl, so the control made
        /// in the handler is never null for these items.
        /// </summary>
        private ToolStripMenuItem CreateMenuItem(string text, PartCreator creator)
        {
            return new ToolStripMenuItem(text, null, delegate(object sender, EventArgs e)
            {
                IFilterPart part = creator();
                // The new part is added at the end of the filter, so its control comes last, just
                // before the add button.
                filter.Parts.Add(part);
                IFilterPartControl partControl = CreatePartControl(part);
                AddPartControl(partControl);
                PackControls();
                // Focus is given after PackControls, once the control is in its final place.
                partControl.TheControl.Focus();
                OnFilterChanged();
            });
        }

        private void OnFilterChanged()
        {
            if (FilterChanged != null)
            {
                FilterChanged(this, EventArgs.Empty);
            }
        }

        private void RefreshAddFieldButton()
        {
            btnAddField.Text = Resources.UI_Controls_ActivityFilterBar_btnAddField_Text;
            // Example: text 60 px wide, text margins 2 and 2, image margin 2 gives 60 + 2 + 2 + 4
            // + 12 = 80 px.
            btnAddField.Width = TextRenderer.MeasureText(btnAddField.Text, btnAddField.Font).Width
                + btnAddField.TextLeftMargin + btnAddField.TextRightMargin + 2 * btnAddField.ImageMargin + 12;
        }

        /// <summary>
        /// One "and" label stands before every part control but the first.
        /// </summary>
        private void SyncAndLabels()
        {
            // Math.Max keeps the target at 0 when there are no parts; labels are removed from the
            // end and disposed.
            while (andLabels.Count > Math.Max(0, partControls.Count - 1))
            {
                Label andLabel = andLabels[andLabels.Count - 1];
                andLabels.Remove(andLabel);
                Controls.Remove(andLabel);
                andLabel.Dispose();
            }
            // New labels get the stored theme colour when a theme has been set.
            while (andLabels.Count < partControls.Count - 1)
            {
                Label andLabel = new Label();
                andLabel.AutoSize = true;
                andLabel.BackColor = Color.Transparent;
                andLabel.Text = Resources.UI_Controls_ActivityFilterBar_labelAnd_Text;
                if (theme != null)
                {
                    andLabel.ForeColor = theme.ControlText;
                }
                andLabels.Add(andLabel);
                Controls.Add(andLabel);
            }
        }

        /// <summary>
        /// Places parts, "and" labels and the add button left to right, each vertically centred
        /// in its row, starting a new row when the next one does not fit the width.
        /// </summary>
        private void PackControls()
        {
            // Resize can come before InitializeComponent has made the button.
            if (btnAddField == null) return;
            SyncAndLabels();

            // Gives the order part0, and0, part1, and1, … and then the add button at the very end.
            List<Control> rowControls = new List<Control>();
            for (int i = 0; i < partControls.Count; i++)
            {
                if (i > 0)
                {
                    rowControls.Add(andLabels[i - 1]);
                }
                rowControls.Add(partControls[i].TheControl);
            }
            rowControls.Add(btnAddField);

            int x = 0;
            int y = 0;
            foreach (Control control in rowControls)
            {
                // A control wider than the bar still starts its row instead of leaving one empty.
                if (x > 0 && x + control.Width > Width)
                {
                    x = 0;
                    y += RowHeight;
                }
                // Centres the control in its row; a 16 px high control gets (24 − 1 − 16) / 2 = 3
                // px offset by integer division.
                control.Location = new Point(x, y + (RowHeight - 1 - control.Height) / 2);
                x += control.Width + Spacing;
            }

            // With two rows the last row starts at y = 24, so the preferred height becomes 48.
            if (preferredHeight != y + RowHeight)
            {
                preferredHeight = y + RowHeight;
                if (PreferredHeightChanged != null)
                {
                    PreferredHeightChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Null until InitializeComponent runs; PackControls checks for that.
        /// </summary>
        private DravoVanSoftware.Common.Visuals.Button btnAddField;

        /// <summary>
        /// Sets up the add button and gives the bar a 632 × 24 size with no auto-scaling.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnAddField = new DravoVanSoftware.Common.Visuals.Button();
            this.SuspendLayout();
            // 
            // btnAddField
            // 
            this.btnAddField.BackColor = System.Drawing.Color.Transparent;
            this.btnAddField.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.btnAddField.CenterImage = null;
            this.btnAddField.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnAddField.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnAddField.HyperlinkStyle = true;
            this.btnAddField.ImageMargin = 2;
            this.btnAddField.LeftImage = null;
            this.btnAddField.Location = new System.Drawing.Point(0, 4);
            this.btnAddField.Name = "btnAddField";
            this.btnAddField.PushStyle = false;
            this.btnAddField.RightImage = null;
            this.btnAddField.Size = new System.Drawing.Size(90, 16);
            this.btnAddField.TabIndex = 0;
            this.btnAddField.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnAddField.TextLeftMargin = 2;
            this.btnAddField.TextRightMargin = 2;
            // 
            // ActivityFilterBar
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.btnAddField);
            this.Name = "ActivityFilterBar";
            this.Size = new System.Drawing.Size(632, 24);
            this.ResumeLayout(false);
        }
    }
}
