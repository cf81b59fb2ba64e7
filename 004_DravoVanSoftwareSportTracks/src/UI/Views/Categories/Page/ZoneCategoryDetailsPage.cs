/*
 * Edits one zone category: its name and an ordered list of named zones, each with a low and a high
 * bound, shown in a tree list beside a panel for the selected zone's name, bounds and color. The
 * selection provider supplies the category through SetSelectedZoneCategory, and RefreshControls
 * fills the name box, the tree and the side panel in that order. Model accessors bind the
 * side-panel controls to the page's Selected* properties, and their change events resave the zone
 * list and repaint the tree. Bound edits, splits and removals go through an
 * INamedLowHighZoneEditInfo, which checks a new bound against its neighbours, rounds it and moves
 * the shared edge of the adjacent zone so the zones stay contiguous. An INamedLowHighZoneLabelInfo
 * turns values and whole zones into display text.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Util;
using System.Globalization;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Data;

using CollectionUtils = DravoVanSoftware.SportTracks.Util.CollectionUtils;
namespace DravoVanSoftware.SportTracks.UI.Views.Categories.Page
{
	/// <summary>
	/// A detail page that edits the zone category found first in the selection provider's selected
	/// items; every change is written straight into that category object.
	/// </summary>
	internal class ZoneCategoryDetailsPage : DetailPageBase
	{
		#region Protected Members

		protected System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		protected System.Windows.Forms.Label nameLabel;
		protected System.Windows.Forms.Label zonesLabel;
		protected DravoVanSoftware.Common.Visuals.TextBox zoneCategoryNameTextBox;
		protected DravoVanSoftware.Common.Visuals.TreeList zoneRangesTreeList;
		protected DravoVanSoftware.Common.Visuals.TextBox rangeNameTextBox;
		protected System.Windows.Forms.Label fromLabel;
		protected System.Windows.Forms.Label toLabel;
		protected DravoVanSoftware.Common.Visuals.TextBox rangeFromValueTextBox;
		protected DravoVanSoftware.Common.Visuals.TextBox rangeToValueTextBox;
		protected System.Windows.Forms.Label fromUnitsLabel;
		protected System.Windows.Forms.Label toUnitsLabel;
		protected DravoVanSoftware.Common.Visuals.Button splitRangeButton;
		protected DravoVanSoftware.Common.Visuals.Button removeRangeButton;
		protected System.Windows.Forms.Label colorLabel;
		private ColorSelector zoneColorSelector;

		/// <summary>
		/// Chains to the Guid constructor with Guid.Empty, so the controls, handlers and accessors
		/// are still built.
		/// </summary>
		private ZoneCategoryDetailsPage()
			: this(Guid.Empty)
		{}
		#endregion

		/// <summary>
		/// Raised after a keystroke changes the category name and again each time the name box is
		/// validated, so listeners can redraw the name.
		/// </summary>
		public event EventHandler ZoneCategoryNameEdited;

		/// <summary>
		/// InitializeComponent must run first, because every line after it uses controls it
		/// creates. The zoneLabelInfo field initializer has already run by this point, so the edit
		/// info and the tree label provider both get the DefaultLabelInfo.
		/// </summary>
		public ZoneCategoryDetailsPage(Guid id)
			: base(id)
		{
			InitializeComponent();

			removeRangeButton.LeftImage = CommonResources.Images.Delete16;

			// The grey passed here becomes the color of every zone created by Split until
			// ZoneEditInfo is replaced.
			zoneEditInfo = new DefaultEditInfo(zoneLabelInfo, Color.FromArgb(100, 100, 100));
			zoneRangesTreeLabelProvider = new NamedLowHighZoneLabelProvider(zoneLabelInfo);

			zoneCategoryNameTextBox.TextChanged += new EventHandler(OnZoneCategoryNameTextBoxTextChanged);
			zoneCategoryNameTextBox.Validated += new EventHandler(OnZoneCategoryNameTextBoxValidated);

			zoneRangesTreeList.LabelProvider = zoneRangesTreeLabelProvider;
			// The column ids matter: NamedLowHighZoneLabelProvider replaces the text only for the
			// column whose id is "Range" and leaves "Name" to the default provider.
			zoneRangesTreeList.Columns.Add(new DravoVanSoftware.Common.Visuals.TreeList.Column("Name", CommonResources.Text.LabelName, 120, StringAlignment.Near));
			zoneRangesTreeList.Columns.Add(new DravoVanSoftware.Common.Visuals.TreeList.Column("Range", CommonResources.Text.LabelRange, 120, StringAlignment.Center));
			zoneRangesTreeList.SelectedItemsChanged += new EventHandler(OnZoneRangesTreeSelectedChanged);
			zoneRangesTreeList.RowDataRenderer = new RowDataRenderer(zoneRangesTreeList);
			splitRangeButton.Click += new EventHandler(OnSplitRangeButtonClick);
			removeRangeButton.Click += new EventHandler(OnRemoveRangeButtonClick);

			// Each accessor links one side-panel control to the page property named by its
			// PropertyName constant; all four report changes to OnZoneRangePropertyChanged.
			TextBoxStringModelAccessor zoneRangeNameAccessor = new TextBoxStringModelAccessor(rangeNameTextBox, this, PropertyName.SelectedZoneRangeName);
			zoneRangeNameAccessor.ModelValueChanged += OnZoneRangePropertyChanged;
			ZoneRangeValueAccessor zoneRangeFromValueAccessor = new ZoneRangeValueAccessor(rangeFromValueTextBox, this, PropertyName.SelectedZoneRangeFromValue);
			zoneRangeFromValueAccessor.ModelValueChanged += OnZoneRangePropertyChanged;
			ZoneRangeValueAccessor zoneRangeToValueAccessor = new ZoneRangeValueAccessor(rangeToValueTextBox, this, PropertyName.SelectedZoneRangeToValue);
			zoneRangeToValueAccessor.ModelValueChanged += OnZoneRangePropertyChanged;
			ColorSelectorAccessor zoneColorSelectorAccessor = new ColorSelectorAccessor(zoneColorSelector, null, this, PropertyName.SelectedZoneColor);
			zoneColorSelectorAccessor.ModelValueChanged += OnZoneRangePropertyChanged;

			// RefreshSelectedZoneRange passes this array to ControlModelAccessors.UpdateControls
			// to copy the current model values into the controls.
			modelAccessors = new IControlModelAccessor[] {
				zoneRangeNameAccessor,
				zoneRangeFromValueAccessor,
				zoneRangeToValueAccessor,
				zoneColorSelectorAccessor
			};

			// ThemeChanged uses this array, so a control left out of it keeps the old theme.
			allControls = new Control[] {
				nameLabel, zoneCategoryNameTextBox,
				zonesLabel, zoneRangesTreeList,
				rangeNameTextBox, fromLabel, rangeFromValueTextBox, fromUnitsLabel, toLabel, rangeToValueTextBox, toUnitsLabel, colorLabel, zoneColorSelector,
				splitRangeButton, removeRangeButton
			};
		}

		/// <summary>
		/// Draws a 20-pixel color swatch at the left of each tree cell and then lets the base
		/// renderer draw the text in what remains of the cell.
		/// </summary>
		private class RowDataRenderer : DravoVanSoftware.Common.Visuals.TreeList.DefaultRowDataRenderer
		{
			public RowDataRenderer(DravoVanSoftware.Common.Visuals.TreeList tree) :
				base(tree)
			{
			}

			protected override void DrawTreeColumnCell(Graphics graphics, DravoVanSoftware.Common.Visuals.TreeList.DrawItemState rowState, object element, DravoVanSoftware.Common.Visuals.TreeList.Column column, Rectangle cellRect, string cellText)
			{
				Color zoneColor = Color.Empty;
				// Any exception while reading the color is swallowed and leaves Color.Empty, so
				// the cell gets only the outline and no fill.
				try 
				{ 
					INamedLowHighZone zoneRange = element as INamedLowHighZone;
					if (zoneRange != null)
					{
						zoneColor = zoneRange.Color;
					}
				}
				catch {}

				Rectangle rectangle = new Rectangle(cellRect.X, cellRect.Y, 20, cellRect.Height);
				if (!zoneColor.IsEmpty)
				{
					using (Brush brush = new SolidBrush(zoneColor))
					{
						graphics.FillRectangle(brush, rectangle);
					}
				}
				// A one-pixel GDI+ DrawRectangle covers width + 1 pixels, so the rectangle is
				// shrunk to keep the outline inside the 20 pixels that were filled.
				rectangle.Width -= 1;
				rectangle.Height -= 1;
				using (Pen pen = new Pen(Color.FromArgb(100, Color.Black)))
				{
					graphics.DrawRectangle(pen, rectangle);
				}
				// Example: with cellRect.X = 0 and Width = 120, the outline is 19 wide, so the
				// text starts at X = 21 with Width = 99, two pixels right of the swatch.
				cellRect.X += rectangle.Width + 2;
				cellRect.Width -= rectangle.Width + 2;

				base.DrawTreeColumnCell(graphics, rowState, element, column, cellRect, cellText);
			}
		}

		/// <summary>
		/// Each string equals the name of a page property below; the accessors are built with them,
		/// and OnZoneRangePropertyChanged compares e.PropertyName against them.
		/// </summary>
		private class PropertyName
		{
			public const string SelectedZoneRangeName = "SelectedZoneRangeName";
			public const string SelectedZoneRangeFromValue = "SelectedZoneRangeFromValue";
			public const string SelectedZoneRangeToValue = "SelectedZoneRangeToValue";
			public const string SelectedZoneColor = "SelectedZoneColor";
		}

		public override void ThemeChanged(ITheme visualTheme)
		{
			base.ThemeChanged(visualTheme);
			ControlUtils.ThemeChanged(visualTheme, allControls);
		}

		/// <summary>
		/// Resets every caption from the resources for the new culture and refreshes the unit
		/// labels, because the label info may give text that depends on the culture.
		/// </summary>
		public override void UICultureChanged(CultureInfo culture)
		{
			base.UICultureChanged(culture);

			nameLabel.Text = CommonResources.Text.LabelName + ":";
			zonesLabel.Text = DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_labelZones_Text;
			fromLabel.Text = CommonResources.Text.LabelFrom + ":";
			toLabel.Text = CommonResources.Text.LabelTo + ":";
			colorLabel.Text = DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Settings_Page_RoutesPage_labelMarkerColor_Text;

			splitRangeButton.Text = DravoVanSoftware.SportTracks.Properties.Resources.Common_Action_Split;
			removeRangeButton.Text = CommonResources.Text.ActionRemove;
			RefreshUnitLabels();
		}

		/// <summary>
		/// A name box that is empty or holds only whitespace gives an error status pointing at that
		/// box, even though the category itself keeps savedName (see
		/// OnZoneCategoryNameTextBoxTextChanged).
		/// </summary>
		public override IPageStatus Status
		{
			get
			{
				IZoneCategory zoneCategory = this.SelectedZoneCategory;
				if ((zoneCategory != null) && (zoneCategoryNameTextBox.Text.Trim().Length == 0))
				{
					return new PageStatus(DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Error_BlankName, MessageBoxIcon.Hand, zoneCategoryNameTextBox);
				}
				return base.Status;
			}
		}

		/// <summary>
		/// Selects all the text and gives the name box focus, so typing replaces the name of the
		/// category that was just added.
		/// </summary>
		public void ItemAdded()
		{
			zoneCategoryNameTextBox.SelectAll();
			zoneCategoryNameTextBox.Focus();
		}

		#region IModelProvider Members

		/// <summary>
		/// Returns "" when no zone is selected, and the setter does nothing then, so an enabled box
		/// with no zone behind it writes nowhere.
		/// </summary>
		public string SelectedZoneRangeName
		{
			get
			{
				INamedLowHighZone range = SelectedZoneRange;
				return ((range != null) ? range.Name : "");
			}
			set
			{
				INamedLowHighZone range = SelectedZoneRange;
				if (range != null)
				{
					range.Name = value;
				}
			}
		}

		/// <summary>
		/// The getter returns NaN when no zone is selected. When SwitchLowHighValues is true the
		/// "From" box shows and edits the zone's High, so the setter goes through SetHighValue, and
		/// SelectedZoneRangeToValue does the same in reverse.
		/// </summary>
		public float SelectedZoneRangeFromValue
		{
			get
			{

				INamedLowHighZone range = SelectedZoneRange;
				float low, high;
				GetLowHighValues(range, out low, out high);
				return low;
			}
			set
			{
				IZoneCategory category = SelectedZoneCategory;
				INamedLowHighZone range = SelectedZoneRange;
				if (range != null)
				{
					if (!zoneEditInfo.SwitchLowHighValues)
					{
						// SetLowValue may refuse the value after showing an error dialog; the zone
						// then keeps its old bound.
						zoneEditInfo.SetLowValue(category, range, value);
					}
					else
					{
						zoneEditInfo.SetHighValue(category, range, value);
					}
				}
			}
		}

		public float SelectedZoneRangeToValue
		{
			get
			{
				INamedLowHighZone range = SelectedZoneRange;
				float low, high;
				GetLowHighValues(range, out low, out high);
				return high;
			}
			set
			{
				IZoneCategory category = SelectedZoneCategory;
				INamedLowHighZone range = SelectedZoneRange;
				if (range != null)
				{
					if (!zoneEditInfo.SwitchLowHighValues)
					{
						zoneEditInfo.SetHighValue(category, range, value);
					}
					else
					{
						zoneEditInfo.SetLowValue(category, range, value);
					}
				}
			}
		}

		/// <summary>
		/// The setter forces alpha to 255, so a color picked with any transparency is stored opaque
		/// and the tree swatch always covers the cell.
		/// </summary>
		public Color SelectedZoneColor
		{
			get
			{
				INamedLowHighZone range = SelectedZoneRange;
				return ((range != null) ? range.Color : Color.Empty);
			}
			set
			{
				INamedLowHighZone range = SelectedZoneRange;
				if (range != null)
				{
					range.Color = Color.FromArgb(255, value);
				}
			}
		}
		#endregion

		/// <summary>
		/// The category is updated before the base handler runs, so anything that handler triggers
		/// reads the new category.
		/// </summary>
		protected override void OnSelectionProviderChanged()
		{
			SetSelectedZoneCategory();
			base.OnSelectionProviderChanged();
		}

		protected override void OnSelectedItemsChanged()
		{
			SetSelectedZoneCategory();
			base.OnSelectedItemsChanged();
		}

		/// <summary>
		/// refreshingControls blocks OnZoneCategoryNameTextBoxTextChanged while the text is set
		/// from code; without it, loading a category would write its own name back and raise
		/// ZoneCategoryNameEdited. The tree is refreshed before the side panel so SelectedZoneRange
		/// already points into the new category's zones.
		/// </summary>
		protected override void RefreshControls()
		{
			try
			{
				refreshingControls = true;

				IZoneCategory zoneCategory = SelectedZoneCategory;
				zoneCategoryNameTextBox.Text = ((zoneCategory != null) ? zoneCategory.Name : "");
				zoneCategoryNameTextBox.Enabled = (zoneCategory != null);
			}
			finally
			{
				refreshingControls = false;
			}

			RefreshZoneRangeTree();
			RefreshSelectedZoneRange();
			RefreshUnitLabels();
		}

		/// <summary>
		/// BeginUpdate returns whether this call started the update, and EndUpdate is called only
		/// in that case, so calling this inside RefreshZoneRangeTreeAndSetFocus leaves the outer
		/// update open. With no category the tree gets an empty list.
		/// </summary>
		protected virtual void RefreshZoneRangeTree()
		{
			bool updating = false;
			try
			{
				updating = zoneRangesTreeList.BeginUpdate();
				IZoneCategory category = this.SelectedZoneCategory;
				IList<INamedLowHighZone> ranges = ((category != null) ? category.Zones : new List<INamedLowHighZone>());
				zoneRangesTreeList.RowData = ranges;
				// Selects the first range when the tree has no selection, or keeps one from another
				// category, so the edit boxes always have a range of this category after a refresh.
				if ((zoneRangesTreeList.Selected == null) || ((ranges != null) && (ranges.Count > 0) && ((zoneRangesTreeList.Selected.Count == 0) || !ranges.Contains(SelectedZoneRange))))
				{
					zoneRangesTreeList.Selected = new object[] { ranges[0] };
				}
			}
			finally
			{
				if (updating)
				{
					zoneRangesTreeList.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Both unit labels use the same ValueUnits text, because From and To hold the same kind of
		/// value.
		/// </summary>
		protected virtual void RefreshUnitLabels()
		{
			fromUnitsLabel.Text = zoneLabelInfo.ValueUnits;
			toUnitsLabel.Text = zoneLabelInfo.ValueUnits;
		}

		protected IZoneCategory SelectedZoneCategory
		{
			get
			{
				return selectedZoneCategory;
			}
		}

		/// <summary>
		/// Returns null when there is no category, even if the tree still has a selection from
		/// earlier, and otherwise the first zone in the tree's selected items.
		/// </summary>
		protected INamedLowHighZone SelectedZoneRange
		{
			get
			{
				IZoneCategory category = SelectedZoneCategory;
				if (category == null)
				{
					return null;
				}
				return CollectionUtils.GetFirstItemOfType<INamedLowHighZone>(zoneRangesTreeList.SelectedItems);
			}
		}

		/// <summary>
		/// The setter updates the tree's label provider and redraws everything. The edit info
		/// receives the label info only when ZoneEditInfo is set, so set ZoneLabelInfo first if
		/// both are replaced, or the error messages will use the old units and formatting.
		/// </summary>
		internal INamedLowHighZoneLabelInfo ZoneLabelInfo
		{
			get
			{
				return zoneLabelInfo;
			}
			set
			{
				zoneLabelInfo = value;
				zoneRangesTreeLabelProvider.ZoneLabelInfo = value;
				RefreshControls();
			}
		}

		internal INamedLowHighZoneEditInfo ZoneEditInfo
		{
			get
			{
				return zoneEditInfo;
			}
			set
			{
				// value must not be null, because its LabelInfo is assigned before it is stored.
				value.LabelInfo = ZoneLabelInfo;
				zoneEditInfo = value;
				RefreshControls();
			}
		}

		/// <summary>
		/// savedName is captured only when the category actually changes to a non-null one; it is
		/// the name put back when the user empties the name box.
		/// </summary>
		private void SetSelectedZoneCategory()
		{
			IZoneCategory category = CollectionUtils.GetFirstItemOfType<IZoneCategory>(SelectionProvider.SelectedItems);
			if (selectedZoneCategory != category)
			{
				selectedZoneCategory = category;
				if (selectedZoneCategory != null)
				{
					savedName = selectedZoneCategory.Name;
				}
			}
		}

		/// <summary>
		/// Copies every keystroke into category.Name. An empty box stores savedName instead of a
		/// blank name: with savedName "Running" and the box cleared, the category stays "Running"
		/// while the box shows nothing.
		/// </summary>
		private void OnZoneCategoryNameTextBoxTextChanged(object sender, EventArgs e)
		{
			if (refreshingControls)
			{
				return;
			}

			IZoneCategory category = SelectedZoneCategory;
			if (category != null)
			{
				string v = zoneCategoryNameTextBox.Text;
				if (category.Name != v)
				{
					category.Name = (v.Length > 0 ? v : savedName);
					if (ZoneCategoryNameEdited != null) { ZoneCategoryNameEdited.Invoke(this, new EventArgs()); }
				}
			}
		}

		/// <summary>
		/// Writes the category's name back into the box, which puts the saved name back into a box
		/// that was left empty, and makes it the new savedName. The TextChanged this triggers does
		/// nothing, because the text already equals category.Name.
		/// </summary>
		private void OnZoneCategoryNameTextBoxValidated(object sender, EventArgs e)
		{
			IZoneCategory category = SelectedZoneCategory;
			if (category != null)
			{
				zoneCategoryNameTextBox.Text = category.Name;
				savedName = category.Name;
				if (ZoneCategoryNameEdited != null) { ZoneCategoryNameEdited.Invoke(this, new EventArgs()); }
			}
		}

		private void OnZoneRangesTreeSelectedChanged(object sender, EventArgs e)
		{
			RefreshSelectedZoneRange();
		}

		/// <summary>
		/// Reassigning Zones to itself makes the category's setter run after an in-place change to
		/// one zone; every edit in this file ends the same way. Only a change to From or To can
		/// change a zone's size, so only those recheck whether Split is allowed.
		/// </summary>
		private void OnZoneRangePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			IZoneCategory category = this.SelectedZoneCategory;
			if (category != null)
			{
				category.Zones = category.Zones;
				zoneRangesTreeList.Invalidate();
				if ((e.PropertyName == PropertyName.SelectedZoneRangeFromValue) || (e.PropertyName == PropertyName.SelectedZoneRangeToValue))
				{
					RefreshSplitButton();
				}
			}
		}

		/// <summary>
		/// Splits the selected zone in two and selects the new part. (-inf, +inf) becomes (-inf, 0)
		/// plus [0, +inf). With a split increment of 2, (-inf, 100) becomes (-inf, 98) new plus
		/// [98, 100) old; [150, +inf) becomes [150, 152) old plus [152, +inf) new. A finite [100,
		/// 140) splits at 120 via ZoneSplitValue. In each case the new zone is inserted on the side
		/// that keeps the list in ZoneValuesAscending order.
		/// </summary>
		protected virtual void OnSplitRangeButtonClick(object sender, EventArgs e)
		{
			IZoneCategory category = this.SelectedZoneCategory;
			if (category == null)
			{
				return;
			}

			IList<INamedLowHighZone> ranges = category.Zones;
			INamedLowHighZone range = this.SelectedZoneRange;
			if ((ranges == null) || (range == null))
			{
				return;
			}

			// The created zone's bounds are overwritten below; only its name and color are kept.
			INamedLowHighZone newRange = zoneEditInfo.CreateNewZone();

			if (float.IsNegativeInfinity(range.Low))
			{
				if (float.IsPositiveInfinity(range.High))
				{
					newRange.High = float.PositiveInfinity;
					newRange.Low = 0;
					range.High = newRange.Low;
					if (zoneEditInfo.ZoneValuesAscending)
					{
						ranges.Add(newRange);
					}
					else
					{
						ranges.Insert(0, newRange);
					}
				}
				else
				{
					newRange.Low = float.NegativeInfinity;
					newRange.High = range.High - zoneEditInfo.SplitEndIncrement(range);
					range.Low = newRange.High;
					if (zoneEditInfo.ZoneValuesAscending)
					{
						ranges.Insert(0, newRange);
					}
					else
					{
						ranges.Add(newRange);
					}
				}
			}
			else if (float.IsPositiveInfinity(range.High))
			{
				newRange.High = float.PositiveInfinity;
				newRange.Low = range.Low + zoneEditInfo.SplitEndIncrement(range);
				range.High = newRange.Low;
				if (zoneEditInfo.ZoneValuesAscending)
				{
					ranges.Add(newRange);
				}
				else
				{
					ranges.Insert(0, newRange);
				}
			}
			else
			{
				newRange.High = range.High;
				newRange.Low = zoneEditInfo.ZoneSplitValue(range.Low, range.High);
				range.High = newRange.Low;
				if (zoneEditInfo.ZoneValuesAscending)
				{
					ranges.Insert(ranges.IndexOf(range) + 1, newRange);
				}
				else
				{
					ranges.Insert(ranges.IndexOf(range), newRange);
				}
			}

			category.Zones = ranges;
			RefreshZoneRangeTreeAndSetFocus(newRange);
		}

		/// <summary>
		/// Before removal a neighbour is widened over the gap: the zone after the first takes its
		/// Low, the zone before the last takes its High, and for a middle zone both neighbours meet
		/// at the rounded midpoint. Example: removing [100, 120) between [80, 100) and [120, 140)
		/// gives [80, 110) and [110, 140). A sole zone is removed without any neighbour being
		/// changed.
		/// </summary>
		protected virtual void OnRemoveRangeButtonClick(object sender, EventArgs e)
		{
			IZoneCategory category = this.SelectedZoneCategory;
			if (category == null)
			{
				return;
			}

			IList<INamedLowHighZone> ranges = category.Zones;
			INamedLowHighZone range = this.SelectedZoneRange;
			if ((ranges == null) || (range == null))
			{
				return;
			}

			int index = ranges.IndexOf(range);
			if (index == 0)
			{
				if (ranges.Count > 1)
				{
					if (zoneEditInfo.ZoneValuesAscending)
					{
						ranges[1].Low = range.Low;
					}
					else
					{
						ranges[1].High = range.High;
					}
				}
			}
			else if (index == ranges.Count - 1)
			{
				if (ranges.Count > 1)
				{
					if (zoneEditInfo.ZoneValuesAscending)
					{
						ranges[ranges.Count - 2].High = range.High;
					}
					else
					{
						ranges[ranges.Count - 2].Low = range.Low;
					}
				}
			}
			else
			{
				float mid = (range.Low + range.High) / 2;
				mid = zoneEditInfo.SetValue(mid);
				if (zoneEditInfo.ZoneValuesAscending)
				{
					ranges[index - 1].High = mid;
					ranges[index + 1].Low = mid;
				}
				else
				{
					ranges[index - 1].Low = mid;
					ranges[index + 1].High = mid;
				}
			}
			// The next selection is found while the zone is still in the tree's row data, because
			// it depends on the zone's position there.
			object afterDelete = zoneRangesTreeList.FindNextSelectedAfterDelete(range);

			ranges.Remove(range);
			category.Zones = ranges;
			RefreshZoneRangeTreeAndSetFocus(afterDelete);
		}

		/// <summary>
		/// Holds one update over the refresh and the new selection so the tree redraws once. A
		/// selection that is not a zone, such as null, leaves the selection chosen by
		/// RefreshZoneRangeTree.
		/// </summary>
		protected void RefreshZoneRangeTreeAndSetFocus(object selection)
		{
			bool updating = false;
			try
			{
				updating = zoneRangesTreeList.BeginUpdate();
				RefreshZoneRangeTree();

				if (selection is INamedLowHighZone)
				{
					zoneRangesTreeList.SelectedItems = new object[] { selection };
				}
			}
			finally
			{
				if (updating)
				{
					zoneRangesTreeList.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Any exception from ParseZoneValue returns defaultValue; ZoneRangeValueAccessor passes
		/// the current model value, so text that cannot be parsed leaves the bound unchanged.
		/// </summary>
		private float TryParseZoneValue(DravoVanSoftware.Common.Visuals.TextBox textBox, float defaultValue)
		{
			float value = defaultValue;
			try
			{
				value = zoneEditInfo.ParseZoneValue(textBox.Text);
			}
			catch { }
			return value;
		}

		private string RangeTextValue(float value)
		{
			return zoneLabelInfo.RangeValueText(value);
		}

		/// <summary>
		/// Accessors push the model values into the controls first, then each control is enabled
		/// from the edit info. An open end (-inf shown in From, +inf in To) stays disabled, and
		/// RangeValueText shows it as an empty box.
		/// </summary>
		private void RefreshSelectedZoneRange()
		{
			ControlModelAccessors.UpdateControls(modelAccessors);
			fromUnitsLabel.Text = zoneLabelInfo.ValueUnits;
			toUnitsLabel.Text = zoneLabelInfo.ValueUnits;

			IZoneCategory category = SelectedZoneCategory;
			INamedLowHighZone range = SelectedZoneRange;
			float low, high;
			GetLowHighValues(range, out low, out high);

			rangeNameTextBox.Enabled = (range != null) && zoneEditInfo.CanModifyName(category, range);
			rangeFromValueTextBox.Enabled = (range != null) && !float.IsNegativeInfinity(low) && zoneEditInfo.CanModifyLow(category, range);
			rangeToValueTextBox.Enabled = (range != null) && !float.IsPositiveInfinity(high) && zoneEditInfo.CanModifyHigh(category, range);
			RefreshSplitButton();
			removeRangeButton.Enabled = (range != null) && zoneEditInfo.CanRemove(category, range);
		}

		/// <summary>
		/// Both outputs are NaN with no zone, and the bounds swap when SwitchLowHighValues is true,
		/// matching the Selected*Value properties.
		/// </summary>
		private void GetLowHighValues(INamedLowHighZone zone, out float from, out float to)
		{
			from = float.NaN;
			to = float.NaN;
			if (zone == null)
			{
				return;
			}

			if (!zoneEditInfo.SwitchLowHighValues)
			{
				from = zone.Low;
				to = zone.High;
			}
			else
			{
				to = zone.Low;
				from = zone.High;
			}
		}

		/// <summary>
		/// Split is allowed only when each half can keep at least MinimumZoneRange. With a minimum
		/// of 1, [100, 102) has size 2, which is not above 2, so Split is disabled; [100, 103) is
		/// allowed. A zone with an infinite end always passes this size test.
		/// </summary>
		private void RefreshSplitButton()
		{
			IZoneCategory category = SelectedZoneCategory;
			INamedLowHighZone range = SelectedZoneRange;
			splitRangeButton.Enabled = (range != null) && (ZoneRangeSize(range) > zoneEditInfo.MinimumZoneRange * 2) && zoneEditInfo.CanSplit(category, range);
		}

		/// <summary>
		/// Returns +inf when either end is open, so the comparison in RefreshSplitButton always
		/// succeeds for those zones.
		/// </summary>
		private float ZoneRangeSize(INamedLowHighZone zone)
		{
			if (float.IsNegativeInfinity(zone.Low) || float.IsPositiveInfinity(zone.High))
			{
				return float.PositiveInfinity;
			}
			return zone.High - zone.Low;
		}

		#region Private classes

		/// <summary>
		/// Binds a float property to a text box through the page's edit and label info, so parsing
		/// and formatting follow the current ZoneEditInfo and ZoneLabelInfo instead of a fixed
		/// float format.
		/// </summary>
		private class ZoneRangeValueAccessor : TextBoxFloatModelAccessor
		{
			public ZoneRangeValueAccessor(DravoVanSoftware.Common.Visuals.TextBox textBox, ZoneCategoryDetailsPage page, string modelPropertyName) :
				base(textBox, page, modelPropertyName)
			{
				this.page = page;
			}

			protected override float DoGetControlValue()
			{
				float v = ModelValue;
				try
				{
					v = page.TryParseZoneValue(TextBox, v);
				}
				catch { }
				return v;
			}

			protected override void DoSetControlValue(float value)
			{
				TextBox.Text = page.RangeTextValue(value);
			}

			/// <summary>
			/// Declared with new because it hides a member of the same name inherited from the
			/// accessor base class; this one has the page's own type.
			/// </summary>
			private new ZoneCategoryDetailsPage page;
		}

		/// <summary>
		/// The default label info: no units, infinities shown as "", and whole-zone text picked by
		/// which ends are open, e.g. (-inf, 98) gives the Below format with "98".
		/// </summary>
		internal class DefaultLabelInfo : INamedLowHighZoneLabelInfo
		{
			#region INamedLowHighZoneLabelInfo Members

			public virtual string ValueUnits
			{
				get
				{
					return "";
				}
			}

			public virtual string RangeValueText(float value)
			{
				if (float.IsPositiveInfinity(value) || float.IsNegativeInfinity(value))
				{
					return "";
				}
				// Uses the current culture's number format, the same one float.Parse uses in
				// DefaultEditInfo.ParseZoneValue.
				return value.ToString();
			}

			public virtual string RangeText(INamedLowHighZone zone)
			{
				if (float.IsNegativeInfinity(zone.Low))
				{
					if (float.IsPositiveInfinity(zone.High))
					{
						return AllText;
					}
					return string.Format(BelowText, RangeValueText(zone.High) + ValueUnits);
				}
				if (float.IsPositiveInfinity(zone.High))
				{
					return string.Format(AboveText, RangeValueText(zone.Low) + ValueUnits);
				}
				return string.Format(FromToText, RangeValueText(zone.Low) + ValueUnits, RangeValueText(zone.High) + ValueUnits);
			}
			#endregion

			protected virtual string AllText
			{
				get
				{
					return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_All;
				}
			}

			protected virtual string AboveText
			{
				get
				{
					return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Above;
				}
			}

			protected virtual string BelowText
			{
				get
				{
					return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Below;
				}
			}

			protected virtual string FromToText
			{
				get
				{
					return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Range;
				}
			}
		}

		/// <summary>
		/// The default edit rules: ascending zones, bounds not switched, at least one zone kept, a
		/// split increment of 2 for open zones, a minimum zone size of 1, no rounding and no
		/// absolute minimum. The numeric settings can be changed through the public properties, and
		/// the rules through overrides.
		/// </summary>
		internal class DefaultEditInfo : INamedLowHighZoneEditInfo
		{
			#region INamedLowHighZoneEditInfo Members

			public DefaultEditInfo(INamedLowHighZoneLabelInfo labelInfo, Color zoneDefaultColor)
			{
				this.labelInfo = labelInfo;
				this.zoneDefaultColor = zoneDefaultColor;
			}

			public Color ZoneDefaultColor
			{
				get
				{
					return zoneDefaultColor;
				}
			}

			public INamedLowHighZoneLabelInfo LabelInfo
			{
				set
				{
					labelInfo = value;
				}
			}

			public float SplitEndIncrementValue
			{
				get
				{
					return splitEndIncrementValue;
				}
				set
				{
					splitEndIncrementValue = value;
				}
			}

			public float MinimumZoneRangeValue
			{
				get
				{
					return minimumZoneRangeValue;
				}
				set
				{
					minimumZoneRangeValue = value;
				}
			}

			public float AbsoluteMinimum
			{
				get
				{
					return absoluteMinimum;
				}
				set
				{
					absoluteMinimum = value;
				}
			}

			public int RoundingPrecision
			{
				get
				{
					return roundingPrecision;
				}
				set
				{
					roundingPrecision = value;
				}
			}

			public virtual bool ZoneValuesAscending
			{
				get
				{
					return true;
				}
			}

			public virtual bool SwitchLowHighValues
			{
				get
				{
					return false;
				}
			}

			public virtual INamedLowHighZone CreateNewZone()
			{
				return new NamedLowHighZone(DravoVanSoftware.SportTracks.Properties.Resources.Data_NamedLowHighZone_DefaultName, ZoneDefaultColor, float.NegativeInfinity, float.PositiveInfinity);
			}

			/// <summary>
			/// Throws on text that is not a number; TryParseZoneValue catches this.
			/// </summary>
			public virtual float ParseZoneValue(string text)
			{
				return float.Parse(text);
			}

			public virtual float SplitEndIncrement(INamedLowHighZone zone)
			{
				return splitEndIncrementValue;
			}

			public virtual bool OneZoneRequired
			{
				get
				{
					return true;
				}
			}

			public virtual float MinimumZoneRange
			{
				get
				{
					return minimumZoneRangeValue;
				}
			}

			/// <summary>
			/// Math.Round(double, int) rounds midpoints to even: low 100 and high 141 give 120.5,
			/// which becomes 120 with a RoundingPrecision of 0.
			/// </summary>
			public virtual float ZoneSplitValue(float low, float high)
			{
				float mid = (high + low) / 2;
				if (roundingPrecision != NoRounding)
				{
					mid = (float)Math.Round(mid, roundingPrecision);
				}
				return mid;
			}

			/// <summary>
			/// Every stored or checked bound passes through here, so with rounding on, the checked
			/// value is the value that gets stored.
			/// </summary>
			public virtual float SetValue(float value)
			{
				if (roundingPrecision != NoRounding)
				{
					return (float)Math.Round(value, roundingPrecision);
				}
				else
				{
					return value;
				}
			}

			/// <summary>
			/// NaN means no absolute minimum; otherwise the lower limit is raised to it, e.g. a
			/// neighbour-based limit of -inf with an absoluteMinimum of 0 becomes 0.
			/// </summary>
			protected virtual void GetLowMinMax(IZoneCategory category, INamedLowHighZone zone, ref float low, ref float high)
			{
				if (!float.IsNaN(absoluteMinimum))
				{
					low = Math.Max(absoluteMinimum, low);
				}
			}

			protected virtual void GetHighMinMax(IZoneCategory category, INamedLowHighZone zone, ref float low, ref float high)
			{ }

			public virtual bool CanModifyName(IZoneCategory category, INamedLowHighZone zone)
			{
				return true;
			}

			public virtual bool CanModifyLow(IZoneCategory category, INamedLowHighZone zone)
			{
				return true;
			}

			public virtual bool CanModifyHigh(IZoneCategory category, INamedLowHighZone zone)
			{
				return true;
			}

			public virtual bool CanSplit(IZoneCategory category, INamedLowHighZone zone)
			{
				return true;
			}

			/// <summary>
			/// With OneZoneRequired, the last remaining zone cannot be removed.
			/// </summary>
			public virtual bool CanRemove(IZoneCategory category, INamedLowHighZone zone)
			{
				if (!OneZoneRequired)
				{
					return true;
				}
				return ((category != null) && (category.Zones.Count > 1));
			}

			public virtual void SetLowValue(IZoneCategory category, INamedLowHighZone zone, float value)
			{
				if (category == null)
				{
					return;
				}

				if (CheckLowValue(category, zone, value))
				{
					SetLowValueNoCheck(category, zone, value);
				}
			}

			public virtual void SetHighValue(IZoneCategory category, INamedLowHighZone zone, float value)
			{
				if (category == null)
				{
					return;
				}

				if (CheckHighValue(category, zone, value))
				{
					SetHighValueNoCheck(category, zone, value);
				}
			}
			#endregion

			/// <summary>
			/// The allowed Low lies between the previous zone's Low + MinimumZoneRange (the next
			/// zone's when descending) and this zone's High - MinimumZoneRange. Example: with [80,
			/// 100), [100, 120), [120, 140) and a minimum of 1, the middle Low may be 81 to 119, so
			/// 119.5 shows an error and returns false.
			/// </summary>
			protected virtual bool CheckLowValue(IZoneCategory category, INamedLowHighZone zone, float value)
			{
				if (category == null)
				{
					return true;
				}

				value = SetValue(value);

				IList<INamedLowHighZone> zones = category.Zones;
				int i = zones.IndexOf(zone);

				float min = float.NegativeInfinity;
				float max = float.PositiveInfinity;

				if (!float.IsPositiveInfinity(zone.High))
				{
					max = zone.High - MinimumZoneRange;
				}

				if (ZoneValuesAscending)
				{
					if ((i > 0) && (!float.IsNegativeInfinity(zones[i - 1].Low)))
					{
						min = zones[i - 1].Low + MinimumZoneRange;
					}
				}
				else
				{
					if ((i < zones.Count - 1) && (!float.IsNegativeInfinity(zones[i + 1].Low)))
					{
						min = zones[i + 1].Low + MinimumZoneRange;
					}
				}

				GetLowMinMax(category, zone, ref min, ref max);
				return CheckMinMax(value, min, max);
			}

			/// <summary>
			/// Mirrors CheckLowValue: the High must be at least this zone's Low + MinimumZoneRange
			/// and at most the next zone's High - MinimumZoneRange (the previous zone's when
			/// descending).
			/// </summary>
			protected virtual bool CheckHighValue(IZoneCategory category, INamedLowHighZone zone, float value)
			{
				if (category == null)
				{
					return true;
				}

				value = SetValue(value);

				IList<INamedLowHighZone> zones = category.Zones;
				int i = zones.IndexOf(zone);

				float min = float.NegativeInfinity;
				float max = float.PositiveInfinity;

				if (ZoneValuesAscending)
				{
					if ((i < zones.Count - 1) && (!float.IsPositiveInfinity(zones[i + 1].High)))
					{
						max = zones[i + 1].High - MinimumZoneRange;
					}
				}
				else
				{
					if ((i > 0) && (!float.IsPositiveInfinity(zones[i - 1].High)))
					{
						max = zones[i - 1].High - MinimumZoneRange;
					}
				}

				if (!float.IsNegativeInfinity(zone.Low))
				{
					min = zone.Low + MinimumZoneRange;
				}

				GetHighMinMax(category, zone, ref min, ref max);
				return CheckMinMax(value, min, max);
			}

			/// <summary>
			/// Both limits are inclusive. On failure it shows an error dialog whose text depends on
			/// which limit is infinite; when SwitchLowHighValues is true, the above/below wording
			/// and the order of the two limits are swapped to match the reversed From/To boxes.
			/// </summary>
			protected bool CheckMinMax(float value, float min, float max)
			{
				if ((value >= min) && (value <= max))
				{
					return true;
				}

				string message;
				if (float.IsPositiveInfinity(max))
				{
					if (!SwitchLowHighValues)
					{
						message = string.Format(DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_RangeErrorAbove, RangeValueText(min) + ValueUnits);
					}
					else
					{
						message = string.Format(DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_RangeErrorBelow, RangeValueText(min) + ValueUnits);
					}
				}
				else if (float.IsNegativeInfinity(min))
				{
					if (!SwitchLowHighValues)
					{
						message = string.Format(DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_RangeErrorBelow, RangeValueText(max) + ValueUnits);
					}
					else
					{
						message = string.Format(DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_RangeErrorAbove, RangeValueText(max) + ValueUnits);
					}
				}
				else
				{
					if (!SwitchLowHighValues)
					{
						message = string.Format(DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_RangeErrorBetween, RangeValueText(min), RangeValueText(max) + ValueUnits);
					}
					else
					{
						message = string.Format(DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_RangeErrorBetween, RangeValueText(max), RangeValueText(min) + ValueUnits);
					}
				}
				MessageDialog.Show(message, DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_RangeError_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			/// <summary>
			/// Moves the neighbour's High along with this zone's Low so no gap or overlap appears;
			/// nothing is written when the rounded value equals the current Low.
			/// </summary>
			protected void SetLowValueNoCheck(IZoneCategory category, INamedLowHighZone zone, float value)
			{
				if (category == null)
				{
					return;
				}

				IList<INamedLowHighZone> zones = category.Zones;
				int i = zones.IndexOf(zone);

				value = SetValue(value);

				if (zone.Low != value)
				{
					zone.Low = value;
					if (ZoneValuesAscending)
					{
						if (i > 0)
						{
							zones[i - 1].High = value;
						}
					}
					else
					{
						if (i < zones.Count - 1)
						{
							zones[i + 1].High = value;
						}
					}
					category.Zones = zones;
				}
			}

			/// <summary>
			/// Same as SetLowValueNoCheck for the High edge, moving the neighbour's Low along with
			/// it.
			/// </summary>
			protected void SetHighValueNoCheck(IZoneCategory category, INamedLowHighZone zone, float value)
			{
				if (category == null)
				{
					return;
				}

				IList<INamedLowHighZone> zones = category.Zones;
				int i = zones.IndexOf(zone);

				value = SetValue(value);

				if (zone.High != value)
				{
					zone.High = value;
					if (ZoneValuesAscending)
					{
						if (i < zones.Count - 1)
						{
							zones[i + 1].Low = value;
						}
					}
					else
					{
						if (i > 0)
						{
							zones[i - 1].Low = value;
						}
					}
					category.Zones = zones;
				}
			}

			#region Private properties

			private string ValueUnits
			{
				get
				{
					return labelInfo.ValueUnits;
				}
			}

			private string RangeValueText(float value)
			{
				return labelInfo.RangeValueText(value);
			}
			#endregion

			#region Private fields

			private Color zoneDefaultColor;
			private INamedLowHighZoneLabelInfo labelInfo;
			/// <summary>
			/// These defaults feed SplitEndIncrement and MinimumZoneRange; NaN turns off the
			/// absolute minimum and NoRounding (-1) turns off rounding.
			/// </summary>
			private float splitEndIncrementValue = 2;
			private float minimumZoneRangeValue = 1;
			private float absoluteMinimum = float.NaN;
			private int roundingPrecision = NoRounding;
			public const int NoRounding = -1;
			#endregion
		}

		/// <summary>
		/// Gives the "Range" column each zone's range text from the current label info; other
		/// columns use the default provider.
		/// </summary>
		private class NamedLowHighZoneLabelProvider : DravoVanSoftware.Common.Visuals.TreeList.DefaultLabelProvider
		{
			public NamedLowHighZoneLabelProvider(INamedLowHighZoneLabelInfo zoneLabelInfo)
			{
				this.zoneLabelInfo = zoneLabelInfo;
			}

			public INamedLowHighZoneLabelInfo ZoneLabelInfo
			{
				set
				{
					zoneLabelInfo = value;
				}
			}

			public override string GetText(object element, DravoVanSoftware.Common.Visuals.TreeList.Column column)
			{
				if ((element is INamedLowHighZone) && (column.Id == "Range"))
				{
					return zoneLabelInfo.RangeText((INamedLowHighZone)element);
				}
				return base.GetText(element, column);
			}

			private INamedLowHighZoneLabelInfo zoneLabelInfo;
		}
		#endregion

		#region Private members

		/// <summary>
		/// A 6-column, 8-row table: the zone tree spans columns 0 to 1 and rows 2 to 7, the name
		/// box fills row 0, and the zone editors and buttons sit in columns 2 to 5.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.nameLabel = new System.Windows.Forms.Label();
			this.zonesLabel = new System.Windows.Forms.Label();
			this.zoneCategoryNameTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
			this.zoneRangesTreeList = new DravoVanSoftware.Common.Visuals.TreeList();
			this.rangeNameTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
			this.fromLabel = new System.Windows.Forms.Label();
			this.toLabel = new System.Windows.Forms.Label();
			this.rangeFromValueTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
			this.rangeToValueTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
			this.fromUnitsLabel = new System.Windows.Forms.Label();
			this.toUnitsLabel = new System.Windows.Forms.Label();
			this.splitRangeButton = new DravoVanSoftware.Common.Visuals.Button();
			this.removeRangeButton = new DravoVanSoftware.Common.Visuals.Button();
			this.colorLabel = new System.Windows.Forms.Label();
			this.zoneColorSelector = new DravoVanSoftware.Common.Visuals.ColorSelector();
			this.tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right;
			this.tableLayoutPanel.ColumnCount = 6;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 123F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 57F));
			this.tableLayoutPanel.Controls.Add(this.nameLabel, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.zonesLabel, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.zoneCategoryNameTextBox, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.zoneRangesTreeList, 0, 2);
			this.tableLayoutPanel.Controls.Add(this.rangeNameTextBox, 2, 2);
			this.tableLayoutPanel.Controls.Add(this.fromLabel, 2, 3);
			this.tableLayoutPanel.Controls.Add(this.toLabel, 2, 4);
			this.tableLayoutPanel.Controls.Add(this.rangeFromValueTextBox, 3, 3);
			this.tableLayoutPanel.Controls.Add(this.rangeToValueTextBox, 3, 4);
			this.tableLayoutPanel.Controls.Add(this.fromUnitsLabel, 5, 3);
			this.tableLayoutPanel.Controls.Add(this.toUnitsLabel, 5, 4);
			this.tableLayoutPanel.Controls.Add(this.splitRangeButton, 2, 6);
			this.tableLayoutPanel.Controls.Add(this.removeRangeButton, 4, 6);
			this.tableLayoutPanel.Controls.Add(this.colorLabel, 2, 5);
			this.tableLayoutPanel.Controls.Add(this.zoneColorSelector, 3, 5);
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 8;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Size = new System.Drawing.Size(450, 199);
			this.tableLayoutPanel.TabIndex = 0;
			// 
			// nameLabel
			// 
			this.nameLabel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.nameLabel.Location = new System.Drawing.Point(0, 3);
			this.nameLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.nameLabel.Name = "nameLabel";
			this.nameLabel.Size = new System.Drawing.Size(120, 14);
			this.nameLabel.TabIndex = 7;
			this.nameLabel.Text = "Name:";
			// 
			// zonesLabel
			// 
			this.zonesLabel.Location = new System.Drawing.Point(0, 30);
			this.zonesLabel.Margin = new System.Windows.Forms.Padding(0, 8, 3, 3);
			this.zonesLabel.Name = "zonesLabel";
			this.zonesLabel.Size = new System.Drawing.Size(117, 14);
			this.zonesLabel.TabIndex = 9;
			this.zonesLabel.Text = "Zones:";
			// 
			// zoneCategoryNameTextBox
			// 
			this.zoneCategoryNameTextBox.AcceptsReturn = false;
			this.zoneCategoryNameTextBox.AcceptsTab = false;
			this.zoneCategoryNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.zoneCategoryNameTextBox.BackColor = System.Drawing.Color.White;
			this.zoneCategoryNameTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.zoneCategoryNameTextBox.ButtonImage = null;
			this.tableLayoutPanel.SetColumnSpan(this.zoneCategoryNameTextBox, 5);
			this.zoneCategoryNameTextBox.Location = new System.Drawing.Point(123, 0);
			this.zoneCategoryNameTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
			this.zoneCategoryNameTextBox.MaxLength = 32767;
			this.zoneCategoryNameTextBox.Multiline = false;
			this.zoneCategoryNameTextBox.Name = "zoneCategoryNameTextBox";
			this.zoneCategoryNameTextBox.ReadOnly = false;
			this.zoneCategoryNameTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.zoneCategoryNameTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.zoneCategoryNameTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.zoneCategoryNameTextBox.Size = new System.Drawing.Size(324, 19);
			this.zoneCategoryNameTextBox.TabIndex = 10;
			this.zoneCategoryNameTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// zoneRangesTreeList
			// 
			this.zoneRangesTreeList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.zoneRangesTreeList.BackColor = System.Drawing.Color.Transparent;
			this.zoneRangesTreeList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.FixedSingle;
			this.zoneRangesTreeList.CheckBoxes = false;
			this.tableLayoutPanel.SetColumnSpan(this.zoneRangesTreeList, 2);
			this.zoneRangesTreeList.DefaultIndent = 15;
			this.zoneRangesTreeList.DefaultRowHeight = -1;
			this.zoneRangesTreeList.HeaderRowHeight = 21;
			this.zoneRangesTreeList.Location = new System.Drawing.Point(0, 47);
			this.zoneRangesTreeList.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.zoneRangesTreeList.MultiSelect = false;
			this.zoneRangesTreeList.Name = "zoneRangesTreeList";
			this.zoneRangesTreeList.NumHeaderRows = TreeList.HeaderRows.One;
			this.zoneRangesTreeList.NumLockedColumns = 0;
			this.zoneRangesTreeList.RowAlternatingColors = false;
			this.zoneRangesTreeList.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(94)))), ((int)(((byte)(168)))));
			this.zoneRangesTreeList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
			this.zoneRangesTreeList.RowHotlightMouse = true;
			this.zoneRangesTreeList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
			this.zoneRangesTreeList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
			this.zoneRangesTreeList.RowSeparatorLines = false;
			this.tableLayoutPanel.SetRowSpan(this.zoneRangesTreeList, 6);
			this.zoneRangesTreeList.ShowLines = false;
			this.zoneRangesTreeList.ShowPlusMinus = false;
			this.zoneRangesTreeList.Size = new System.Drawing.Size(225, 152);
			this.zoneRangesTreeList.TabIndex = 11;
			// 
			// rangeNameTextBox
			// 
			this.rangeNameTextBox.AcceptsReturn = false;
			this.rangeNameTextBox.AcceptsTab = false;
			this.rangeNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.rangeNameTextBox.BackColor = System.Drawing.Color.White;
			this.rangeNameTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.rangeNameTextBox.ButtonImage = null;
			this.tableLayoutPanel.SetColumnSpan(this.rangeNameTextBox, 4);
			this.rangeNameTextBox.Location = new System.Drawing.Point(228, 47);
			this.rangeNameTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
			this.rangeNameTextBox.MaxLength = 32767;
			this.rangeNameTextBox.Multiline = false;
			this.rangeNameTextBox.Name = "rangeNameTextBox";
			this.rangeNameTextBox.ReadOnly = false;
			this.rangeNameTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.rangeNameTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.rangeNameTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.rangeNameTextBox.Size = new System.Drawing.Size(219, 19);
			this.rangeNameTextBox.TabIndex = 12;
			this.rangeNameTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// fromLabel
			// 
			this.fromLabel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.fromLabel.Location = new System.Drawing.Point(228, 72);
			this.fromLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.fromLabel.Name = "fromLabel";
			this.fromLabel.Size = new System.Drawing.Size(87, 14);
			this.fromLabel.TabIndex = 13;
			this.fromLabel.Text = "From:";
			// 
			// toLabel
			// 
			this.toLabel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.toLabel.Location = new System.Drawing.Point(228, 94);
			this.toLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.toLabel.Name = "toLabel";
			this.toLabel.Size = new System.Drawing.Size(87, 14);
			this.toLabel.TabIndex = 15;
			this.toLabel.Text = "To:";
			// 
			// rangeFromValueTextBox
			// 
			this.rangeFromValueTextBox.AcceptsReturn = false;
			this.rangeFromValueTextBox.AcceptsTab = false;
			this.rangeFromValueTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.rangeFromValueTextBox.BackColor = System.Drawing.Color.White;
			this.rangeFromValueTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.rangeFromValueTextBox.ButtonImage = null;
			this.tableLayoutPanel.SetColumnSpan(this.rangeFromValueTextBox, 2);
			this.rangeFromValueTextBox.Location = new System.Drawing.Point(318, 69);
			this.rangeFromValueTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
			this.rangeFromValueTextBox.MaxLength = 32767;
			this.rangeFromValueTextBox.Multiline = false;
			this.rangeFromValueTextBox.Name = "rangeFromValueTextBox";
			this.rangeFromValueTextBox.ReadOnly = false;
			this.rangeFromValueTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.rangeFromValueTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.rangeFromValueTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.rangeFromValueTextBox.Size = new System.Drawing.Size(72, 19);
			this.rangeFromValueTextBox.TabIndex = 16;
			this.rangeFromValueTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// rangeToValueTextBox
			// 
			this.rangeToValueTextBox.AcceptsReturn = false;
			this.rangeToValueTextBox.AcceptsTab = false;
			this.rangeToValueTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.rangeToValueTextBox.BackColor = System.Drawing.Color.White;
			this.rangeToValueTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.rangeToValueTextBox.ButtonImage = null;
			this.tableLayoutPanel.SetColumnSpan(this.rangeToValueTextBox, 2);
			this.rangeToValueTextBox.Location = new System.Drawing.Point(318, 91);
			this.rangeToValueTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
			this.rangeToValueTextBox.MaxLength = 32767;
			this.rangeToValueTextBox.Multiline = false;
			this.rangeToValueTextBox.Name = "rangeToValueTextBox";
			this.rangeToValueTextBox.ReadOnly = false;
			this.rangeToValueTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.rangeToValueTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.rangeToValueTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.rangeToValueTextBox.Size = new System.Drawing.Size(72, 19);
			this.rangeToValueTextBox.TabIndex = 17;
			this.rangeToValueTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// fromUnitsLabel
			// 
			this.fromUnitsLabel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.fromUnitsLabel.Location = new System.Drawing.Point(393, 72);
			this.fromUnitsLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.fromUnitsLabel.Name = "fromUnitsLabel";
			this.fromUnitsLabel.Size = new System.Drawing.Size(54, 14);
			this.fromUnitsLabel.TabIndex = 18;
			// 
			// toUnitsLabel
			// 
			this.toUnitsLabel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.toUnitsLabel.Location = new System.Drawing.Point(393, 94);
			this.toUnitsLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.toUnitsLabel.Name = "toUnitsLabel";
			this.toUnitsLabel.Size = new System.Drawing.Size(54, 14);
			this.toUnitsLabel.TabIndex = 19;
			// 
			// splitRangeButton
			// 
			this.splitRangeButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.splitRangeButton.BackColor = System.Drawing.Color.Transparent;
			this.splitRangeButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.splitRangeButton.CenterImage = null;
			this.tableLayoutPanel.SetColumnSpan(this.splitRangeButton, 2);
			this.splitRangeButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.splitRangeButton.HyperlinkStyle = false;
			this.splitRangeButton.ImageMargin = 2;
			this.splitRangeButton.LeftImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Split;
			this.splitRangeButton.Location = new System.Drawing.Point(228, 139);
			this.splitRangeButton.Margin = new System.Windows.Forms.Padding(0, 3, 3, 0);
			this.splitRangeButton.Name = "splitRangeButton";
			this.splitRangeButton.PushStyle = true;
			this.splitRangeButton.RightImage = null;
			this.splitRangeButton.Size = new System.Drawing.Size(112, 23);
			this.splitRangeButton.TabIndex = 20;
			this.splitRangeButton.Text = "Split";
			this.splitRangeButton.TextAlign = System.Drawing.StringAlignment.Near;
			this.splitRangeButton.TextLeftMargin = 2;
			this.splitRangeButton.TextRightMargin = 2;
			// 
			// removeRangeButton
			// 
			this.removeRangeButton.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.removeRangeButton.BackColor = System.Drawing.Color.Transparent;
			this.removeRangeButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.removeRangeButton.CenterImage = null;
			this.tableLayoutPanel.SetColumnSpan(this.removeRangeButton, 2);
			this.removeRangeButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.removeRangeButton.HyperlinkStyle = false;
			this.removeRangeButton.ImageMargin = 2;
			this.removeRangeButton.LeftImage = null;
			this.removeRangeButton.Location = new System.Drawing.Point(343, 139);
			this.removeRangeButton.Margin = new System.Windows.Forms.Padding(0, 3, 3, 0);
			this.removeRangeButton.Name = "removeRangeButton";
			this.removeRangeButton.PushStyle = true;
			this.removeRangeButton.RightImage = null;
			this.removeRangeButton.Size = new System.Drawing.Size(104, 23);
			this.removeRangeButton.TabIndex = 21;
			this.removeRangeButton.Text = "Remove";
			this.removeRangeButton.TextAlign = System.Drawing.StringAlignment.Near;
			this.removeRangeButton.TextLeftMargin = 2;
			this.removeRangeButton.TextRightMargin = 2;
			// 
			// colorLabel
			// 
			this.colorLabel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.colorLabel.Location = new System.Drawing.Point(228, 116);
			this.colorLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.colorLabel.Name = "colorLabel";
			this.colorLabel.Size = new System.Drawing.Size(87, 14);
			this.colorLabel.TabIndex = 22;
			this.colorLabel.Text = "Color:";
			// 
			// zoneColorSelector
			// 
			this.zoneColorSelector.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.zoneColorSelector.BackColor = System.Drawing.Color.Transparent;
			this.zoneColorSelector.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.zoneColorSelector.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
			this.tableLayoutPanel.SetColumnSpan(this.zoneColorSelector, 2);
			this.zoneColorSelector.Location = new System.Drawing.Point(318, 113);
			this.zoneColorSelector.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
			this.zoneColorSelector.Name = "zoneColorSelector";
			this.zoneColorSelector.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.zoneColorSelector.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.zoneColorSelector.Selected = System.Drawing.Color.Empty;
			this.zoneColorSelector.Size = new System.Drawing.Size(72, 20);
			this.zoneColorSelector.TabIndex = 23;
			// 
			// ZoneCategoryDetailsPage
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.tableLayoutPanel);
			this.Name = "ZoneCategoryDetailsPage";
			this.Size = new System.Drawing.Size(450, 199);
			this.tableLayoutPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Both collections start empty and are replaced by arrays in the constructor.
		/// </summary>
		private IList<IControlModelAccessor> modelAccessors = new List<IControlModelAccessor>();
		private IList<Control> allControls = new List<Control>();

		private System.ComponentModel.IContainer components;

		private IZoneCategory selectedZoneCategory;
		private string savedName = "";
		/// <summary>
		/// True only while RefreshControls sets the name box, so its TextChanged handler can ignore
		/// those changes.
		/// </summary>
		private bool refreshingControls;
		/// <summary>
		/// Supplies the unit text, the text for a single value and the text for a whole zone, for
		/// the tree, the side panel and the error messages.
		/// </summary>
		internal interface INamedLowHighZoneLabelInfo
		{
			string ValueUnits { get; }
			string RangeValueText(float value);
			string RangeText(INamedLowHighZone zone);
		}

		private INamedLowHighZoneLabelInfo zoneLabelInfo = new DefaultLabelInfo();
		/// <summary>
		/// Holds the ordering, validation, splitting, rounding and permission rules the page calls
		/// for every zone edit.
		/// </summary>
		internal interface INamedLowHighZoneEditInfo
		{
			INamedLowHighZoneLabelInfo LabelInfo { set; }
			bool ZoneValuesAscending { get; }
			bool SwitchLowHighValues { get; }
			INamedLowHighZone CreateNewZone();
			float ParseZoneValue(string text);
			float SplitEndIncrement(INamedLowHighZone zone);
			float MinimumZoneRange { get; }
			float ZoneSplitValue(float low, float high);
			float SetValue(float value);
			bool CanModifyName(IZoneCategory category, INamedLowHighZone zone);
			bool CanModifyLow(IZoneCategory category, INamedLowHighZone zone);
			bool CanModifyHigh(IZoneCategory category, INamedLowHighZone zone);
			bool CanSplit(IZoneCategory category, INamedLowHighZone zone);
			bool CanRemove(IZoneCategory category, INamedLowHighZone zone);
			void SetLowValue(IZoneCategory category, INamedLowHighZone zone, float value);
			void SetHighValue(IZoneCategory category, INamedLowHighZone zone, float value);
		}

		private INamedLowHighZoneEditInfo zoneEditInfo;
		private NamedLowHighZoneLabelProvider zoneRangesTreeLabelProvider;
		#endregion
	}
}
