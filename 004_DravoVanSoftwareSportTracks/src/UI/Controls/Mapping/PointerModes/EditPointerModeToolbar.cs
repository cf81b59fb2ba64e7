/*
 * A row of push buttons for editing a displayed GPS route on the map: select range, extend route,
 * undo, redo, delete points and finish. It turns the route control's current selections, given as
 * time or distance ranges, into per-item lists of GPS entry index ranges, passes them to the edit
 * pointer mode, and deletes them through a DeletePointsCommand run by that mode. Events from the
 * pointer mode, the route items, the selection and the system preferences trigger recalculation
 * and a button refresh. Keys on the map control drive Delete, Ctrl+Z and Ctrl+Y, and every
 * subscription made in the constructor is removed when the control is disposed.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Mapping;
using System.Windows.Forms;
using System.Drawing;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes.EditCommands;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes
{
	internal class EditPointerModeToolbar : UserControl
	{
		private System.ComponentModel.IContainer components;

		private IRouteControl routeControl;
		private EditPointerMode pointerMode;
		private IMapControl mapControl;
		/// <summary>
		/// True only while a delete command runs, so that events raised during the command do not
		/// recalculate the selection part way through; the finally block in DeleteSelectedItems
		/// recalculates once afterwards.
		/// </summary>
		private bool deletingItems;
		/// <summary>
		/// Maps each item to index ranges into its GPSRoute. An item gets an entry only when at
		/// least one non-null range was found, so a Count above zero means there is something to
		/// delete.
		/// </summary>
		private IDictionary<IRouteControlItem, IList<IValueRange<int>>> selectedIndexes;

		protected DravoVanSoftware.Common.Visuals.Button deleteButton;
		protected ToolTip toolTip;
		protected DravoVanSoftware.Common.Visuals.Button selectRangeButton;
		private TableLayoutPanel tableLayoutPanel;
		protected DravoVanSoftware.Common.Visuals.Button extendRouteButton;
		protected DravoVanSoftware.Common.Visuals.Button finishButton;
		protected DravoVanSoftware.Common.Visuals.Button redoButton;
		protected DravoVanSoftware.Common.Visuals.Button undoButton;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The six buttons share one table row, and their column index sets their order: select
		/// range, extend route, undo, redo, delete, finish. The undo, redo and delete images are
		/// set in the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.selectRangeButton = new DravoVanSoftware.Common.Visuals.Button();
			this.deleteButton = new DravoVanSoftware.Common.Visuals.Button();
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.redoButton = new DravoVanSoftware.Common.Visuals.Button();
			this.undoButton = new DravoVanSoftware.Common.Visuals.Button();
			this.finishButton = new DravoVanSoftware.Common.Visuals.Button();
			this.extendRouteButton = new DravoVanSoftware.Common.Visuals.Button();
			this.tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// selectRangeButton
			// 
			this.selectRangeButton.BackColor = System.Drawing.Color.Transparent;
			this.selectRangeButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.selectRangeButton.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MapSelectRange;
			this.selectRangeButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.selectRangeButton.HyperlinkStyle = false;
			this.selectRangeButton.ImageMargin = 2;
			this.selectRangeButton.LeftImage = null;
			this.selectRangeButton.Location = new System.Drawing.Point(0, 0);
			this.selectRangeButton.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.selectRangeButton.Name = "selectRangeButton";
			this.selectRangeButton.PushStyle = true;
			this.selectRangeButton.RightImage = null;
			this.selectRangeButton.Size = new System.Drawing.Size(21, 21);
			this.selectRangeButton.TabIndex = 28;
			this.selectRangeButton.TextAlign = System.Drawing.StringAlignment.Center;
			this.selectRangeButton.TextLeftMargin = 2;
			this.selectRangeButton.TextRightMargin = 2;
			// 
			// deleteButton
			// 
			this.deleteButton.BackColor = System.Drawing.Color.Transparent;
			this.deleteButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.deleteButton.CenterImage = null;
			this.deleteButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.deleteButton.HyperlinkStyle = false;
			this.deleteButton.ImageMargin = 2;
			this.deleteButton.LeftImage = null;
			this.deleteButton.Location = new System.Drawing.Point(106, 0);
			this.deleteButton.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.PushStyle = true;
			this.deleteButton.RightImage = null;
			this.deleteButton.Size = new System.Drawing.Size(21, 21);
			this.deleteButton.TabIndex = 32;
			this.deleteButton.TextAlign = System.Drawing.StringAlignment.Center;
			this.deleteButton.TextLeftMargin = 2;
			this.deleteButton.TextRightMargin = 2;
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.ColumnCount = 8;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel.Controls.Add(this.redoButton, 3, 0);
			this.tableLayoutPanel.Controls.Add(this.undoButton, 2, 0);
			this.tableLayoutPanel.Controls.Add(this.finishButton, 5, 0);
			this.tableLayoutPanel.Controls.Add(this.selectRangeButton, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.extendRouteButton, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.deleteButton, 4, 0);
			this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 1;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Size = new System.Drawing.Size(282, 23);
			this.tableLayoutPanel.TabIndex = 30;
			// 
			// redoButton
			// 
			this.redoButton.BackColor = System.Drawing.Color.Transparent;
			this.redoButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.redoButton.CenterImage = null;
			this.redoButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.redoButton.HyperlinkStyle = false;
			this.redoButton.ImageMargin = 2;
			this.redoButton.LeftImage = null;
			this.redoButton.Location = new System.Drawing.Point(77, 0);
			this.redoButton.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
			this.redoButton.Name = "redoButton";
			this.redoButton.PushStyle = true;
			this.redoButton.RightImage = null;
			this.redoButton.Size = new System.Drawing.Size(21, 21);
			this.redoButton.TabIndex = 31;
			this.redoButton.TextAlign = System.Drawing.StringAlignment.Center;
			this.redoButton.TextLeftMargin = 2;
			this.redoButton.TextRightMargin = 2;
			// 
			// undoButton
			// 
			this.undoButton.BackColor = System.Drawing.Color.Transparent;
			this.undoButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.undoButton.CenterImage = null;
			this.undoButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.undoButton.HyperlinkStyle = false;
			this.undoButton.ImageMargin = 2;
			this.undoButton.LeftImage = null;
			this.undoButton.Location = new System.Drawing.Point(53, 0);
			this.undoButton.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.undoButton.Name = "undoButton";
			this.undoButton.PushStyle = true;
			this.undoButton.RightImage = null;
			this.undoButton.Size = new System.Drawing.Size(21, 21);
			this.undoButton.TabIndex = 30;
			this.undoButton.TextAlign = System.Drawing.StringAlignment.Center;
			this.undoButton.TextLeftMargin = 2;
			this.undoButton.TextRightMargin = 2;
			// 
			// finishButton
			// 
			this.finishButton.BackColor = System.Drawing.Color.Transparent;
			this.finishButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.finishButton.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_GreenRoundCheck;
			this.finishButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.finishButton.HyperlinkStyle = false;
			this.finishButton.ImageMargin = 2;
			this.finishButton.LeftImage = null;
			this.finishButton.Location = new System.Drawing.Point(130, 0);
			this.finishButton.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
			this.finishButton.Name = "finishButton";
			this.finishButton.PushStyle = true;
			this.finishButton.RightImage = null;
			this.finishButton.Size = new System.Drawing.Size(21, 21);
			this.finishButton.TabIndex = 33;
			this.finishButton.TextAlign = System.Drawing.StringAlignment.Center;
			this.finishButton.TextLeftMargin = 2;
			this.finishButton.TextRightMargin = 2;
			// 
			// extendRouteButton
			// 
			this.extendRouteButton.BackColor = System.Drawing.Color.Transparent;
			this.extendRouteButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.extendRouteButton.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MapExtendRoute;
			this.extendRouteButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.extendRouteButton.HyperlinkStyle = false;
			this.extendRouteButton.ImageMargin = 2;
			this.extendRouteButton.LeftImage = null;
			this.extendRouteButton.Location = new System.Drawing.Point(24, 0);
			this.extendRouteButton.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
			this.extendRouteButton.Name = "extendRouteButton";
			this.extendRouteButton.PushStyle = true;
			this.extendRouteButton.RightImage = null;
			this.extendRouteButton.Size = new System.Drawing.Size(21, 21);
			this.extendRouteButton.TabIndex = 29;
			this.extendRouteButton.TextAlign = System.Drawing.StringAlignment.Center;
			this.extendRouteButton.TextLeftMargin = 2;
			this.extendRouteButton.TextRightMargin = 2;
			// 
			// EditPointerModeToolbar
			// 
			this.Controls.Add(this.tableLayoutPanel);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "EditPointerModeToolbar";
			this.Size = new System.Drawing.Size(282, 23);
			this.tableLayoutPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		public EditPointerModeToolbar(IRouteControl routeControl, EditPointerMode pointerMode)
		{
			// Created before anything can call CalculateSelectedIndexes, which clears and fills
			// it.
			selectedIndexes = new Dictionary<IRouteControlItem, IList<IValueRange<int>>>();

			InitializeComponent();

			this.routeControl = routeControl;
			this.pointerMode = pointerMode;
			this.mapControl = routeControl.MapControl;

			undoButton.CenterImage = global::DravoVanSoftware.Common.Visuals.CommonResources.Images.Undo16;
			redoButton.CenterImage = global::DravoVanSoftware.Common.Visuals.CommonResources.Images.Redo16;
			deleteButton.CenterImage = global::DravoVanSoftware.Common.Visuals.CommonResources.Images.Delete16;

			selectRangeButton.Click += new EventHandler(OnSelectRangeButtonClick);
			extendRouteButton.Click += new EventHandler(OnExtendRouteButtonClick);
			undoButton.Click += new EventHandler(OnUndoButtonClick);
			redoButton.Click += new EventHandler(OnRedoButtonClick);
			deleteButton.Click += new EventHandler(OnDeleteButtonClick);
			finishButton.Click += new EventHandler(OnFinishButtonClick);

			// Subscribes to preferences only when an application instance exists; the Disposed
			// handler makes the same check before unsubscribing.
			if (Application.Instance != null)
			{
				Application.Instance.SystemPreferences.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
			}
			pointerMode.RefreshToolbar += new EventHandler(pointerMode_RefreshToolbar);
			routeControl.ItemsChanged += new EventHandler(routeControl_ItemsChanged);
			routeControl.SelectedItemsChanged += new EventHandler(routeControl_SelectedItemsChanged);
			routeControl.MapControlChanged += new EventHandler(routeControl_MapControlChanged);
			mapControl.KeyDown += new KeyEventHandler(mapControl_KeyDown);
			mapControl.KeyUp += new KeyEventHandler(mapControl_KeyUp);

			// Newly built delegates remove the earlier ones because delegates compare equal by
			// target and method. Inside this handler, pointerMode and routeControl are the
			// captured constructor parameters, while mapControl is the field, so the handlers come
			// off whichever map control is current at disposal.
			this.Disposed += delegate(object sender, EventArgs e)
			{
				if (Application.Instance != null)
				{
					Application.Instance.SystemPreferences.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
				}
				pointerMode.RefreshToolbar -= new EventHandler(pointerMode_RefreshToolbar);
				routeControl.ItemsChanged -= new EventHandler(routeControl_ItemsChanged);
				routeControl.SelectedItemsChanged -= new EventHandler(routeControl_SelectedItemsChanged);
				routeControl.MapControlChanged -= new EventHandler(routeControl_MapControlChanged);
				mapControl.KeyDown -= new KeyEventHandler(mapControl_KeyDown);
				mapControl.KeyUp -= new KeyEventHandler(mapControl_KeyUp);
			};

			// Sets the tooltips, selection and button state once at startup.
			UICultureChanged();
			CalculateSelectedIndexes();
			RefreshButtons();
		}

		protected virtual void UICultureChanged()
		{
			toolTip.SetToolTip(selectRangeButton, Resources.Visuals_MapControl_PointerMode_Select_Text);
			toolTip.SetToolTip(extendRouteButton, Resources.Visuals_MapControl_PointerMode_Extend_Route);
			toolTip.SetToolTip(undoButton, UndoButtonTooltipText);
			toolTip.SetToolTip(redoButton, RedoButtonTooltipText);
			toolTip.SetToolTip(deleteButton, DravoVanSoftware.Common.Visuals.CommonResources.Text.ActionRemove);
			toolTip.SetToolTip(finishButton, FinishButtonTooltipText);
		}

		private void OnSelectRangeButtonClick(object sender, EventArgs e)
		{
			// Focus goes back to the map so that its key handlers keep receiving Delete and the
			// undo and redo shortcuts after a button click.
			routeControl.MapControl.Control.Focus();
			if (pointerMode.IsSelectingRange)
			{
				pointerMode.EndSelectRange();
			}
			else
			{
				pointerMode.StartRangeSelection();
			}
		}

		private void OnDeleteButtonClick(object sender, EventArgs e)
		{
			DeleteSelectedItems();
			routeControl.MapControl.Control.Focus();

			RefreshButtons();
		}

		private void OnExtendRouteButtonClick(object sender, EventArgs e)
		{
			routeControl.MapControl.Control.Focus();
			// With no route items there is nothing to extend.
			if (routeControl.Items.Count == 0)
				return;

			pointerMode.ExtendRoute(RouteEditingPreferences.ExtendFromTypes.None);
		}

		private void OnUndoButtonClick(object sender, EventArgs e)
		{
			pointerMode.UndoCommand();
			routeControl.MapControl.Control.Focus();
		}

		private void OnRedoButtonClick(object sender, EventArgs e)
		{
			pointerMode.RedoCommand();
			routeControl.MapControl.Control.Focus();
		}

		private void OnFinishButtonClick(object sender, EventArgs e)
		{
			routeControl.MapControl.Control.Focus();
			pointerMode.StartSelect();
		}

		private void SystemPreferences_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			//   Refresh all the strings on the controls that use the UI Culture.
			if ((e.PropertyName == null) || (e.PropertyName == "UICulture"))
			{
				UICultureChanged();
			}
		}

		private void pointerMode_RefreshToolbar(object sender, EventArgs e)
		{
			// Changes raised by a running delete command are ignored here; DeleteSelectedItems
			// recalculates when it ends.
			if (deletingItems)
				return;

			CalculateSelectedIndexes();
			RefreshButtons();
		}

		private void routeControl_ItemsChanged(object sender, EventArgs e)
		{
			if (deletingItems)
				return;

			CalculateSelectedIndexes();
			RefreshButtons();
		}

		private void routeControl_SelectedItemsChanged(object sender, EventArgs e)
		{
			if (deletingItems)
				return;

			CalculateSelectedIndexes();
			RefreshButtons();
		}

		/// <summary>
		/// Moves both key handlers from the old map control to the new one, so the field and the
		/// subscriptions stay in step.
		/// </summary>
		private void routeControl_MapControlChanged(object sender, EventArgs e)
		{
			mapControl.KeyDown -= new KeyEventHandler(mapControl_KeyDown);
			mapControl.KeyUp -= new KeyEventHandler(mapControl_KeyUp);
			mapControl = routeControl.MapControl;
			mapControl.KeyDown += new KeyEventHandler(mapControl_KeyDown);
			mapControl.KeyUp += new KeyEventHandler(mapControl_KeyUp);
		}

		private void mapControl_KeyDown(object sender, KeyEventArgs e)
		{
			// Acts only while this toolbar's pointer mode, matched by provider Id, is the route
			// control's active mode.
			if (routeControl.PointerMode.Provider.Id != pointerMode.Provider.Id)
				return;

			if (e.KeyCode == Keys.Delete)
			{
				DeleteSelectedItems();
				RefreshButtons();
			}
		}

		private void mapControl_KeyUp(object sender, KeyEventArgs e)
		{
			// Reads the live modifier state when the key is released, so Z or Y only counts while
			// Control is still held.
			bool ctrl = (System.Windows.Forms.Control.ModifierKeys & Keys.Control) != Keys.None;
			if (e.KeyCode == Keys.Z)
			{
				if (ctrl && pointerMode.CanUndo)
				{
					pointerMode.UndoCommand();
				}
			}
			if (e.KeyCode == Keys.Y)
			{
				if (ctrl && pointerMode.CanRedo)
				{
					pointerMode.RedoCommand();
				}
			}
		}

		private void RefreshButtons()
		{
			// The whole button row is hidden unless the items display a route.
			if (RouteControlItem.IsDisplayingRoute(routeControl.Items))
			{
				tableLayoutPanel.Visible = true;

				deleteButton.Enabled = selectedIndexes.Count > 0;
				selectRangeButton.Selected = pointerMode.IsSelectingRange;
				// Range selection is disabled while a route is being extended or added, and the
				// extend button shows as selected in either of those modes.
				selectRangeButton.Enabled = (!pointerMode.IsExtendingRoute && !pointerMode.IsAddRouteMode);
				extendRouteButton.Visible = true;
				extendRouteButton.Selected = pointerMode.IsExtendingRoute || pointerMode.IsAddRouteMode;
				undoButton.Enabled = pointerMode.CanUndo;
				redoButton.Enabled = pointerMode.CanRedo;

				// Finish appears only while extending. It shows a green check once a point has
				// been added and a red error mark before that, matching the Finish or Cancel
				// tooltip.
				finishButton.Visible = pointerMode.IsExtendingRoute;
				finishButton.CenterImage = pointerMode.HasAddedRoutePoint ? global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_GreenRoundCheck : Resources.Image_16_RedRoundError;

				toolTip.SetToolTip(undoButton, UndoButtonTooltipText);
				toolTip.SetToolTip(redoButton, RedoButtonTooltipText);
				toolTip.SetToolTip(finishButton, FinishButtonTooltipText);
			}
			else
			{
				tableLayoutPanel.Visible = false;
			}
		}

		/// <summary>
		/// Rebuilds the index map from scratch on every call. Selections on items that do not
		/// display a route are skipped, and when a selection has both kinds of range, its time
		/// ranges are used and its distance ranges are ignored. The result is passed to the pointer
		/// mode even when it is empty, so the mode never keeps a stale selection.
		/// </summary>
		private void CalculateSelectedIndexes()
		{
			selectedIndexes.Clear();

			if (routeControl != null)
			{
				// Caches the cumulative distance track for each item, because several selections
				// can refer to the same item and the track would otherwise be rebuilt each time.
				IDictionary<IRouteControlItem, IList<double>> distanceMetersTracks = new Dictionary<IRouteControlItem, IList<double>>();
				foreach (IRouteControlSelection selection in routeControl.SelectedItems)
				{
					if (!selection.Item.DisplayRoute)
						continue;

					IRouteControlItem item = selection.Item;

					if (selection.TimeRanges != null)
					{
						foreach (IValueRange<DateTime> timeRange in selection.TimeRanges)
						{
							AddSelectedIndexes(item, GPSUtils.EntryIndexesInsideTimeRange(item.Item.GPSRoute, timeRange));
						}
					}
					else if (selection.DistanceMetersRanges != null)
					{
						if (!distanceMetersTracks.ContainsKey(item))
						{
							distanceMetersTracks.Add(item, GPSUtils.DistanceMetersTrack(item.Item.GPSRoute));
						}
						IList<double> distanceMetersTrack = distanceMetersTracks[item];
						foreach (IValueRange<Double> distanceMetersRange in selection.DistanceMetersRanges)
						{
							AddSelectedIndexes(item, GPSUtils.EntryIndexesInsideDistanceRange(distanceMetersTrack, distanceMetersRange));

						}
					}
				}

				pointerMode.SetSelectedIndexes(selectedIndexes);
			}
		}

		private void AddSelectedIndexes(IRouteControlItem item, IValueRange<int> range)
		{
			// A null range means no entries matched, so no empty list is added and
			// selectedIndexes.Count still means deletable points.
			if (range == null)
				return;

			if (!selectedIndexes.ContainsKey(item))
				selectedIndexes.Add(item, new List<IValueRange<int>>());

			selectedIndexes[item].Add(range);
		}

		private void DeleteSelectedItems()
		{
			// Does nothing when no points are selected; this also keeps an empty command off the
			// undo stack.
			if (routeControl == null || selectedIndexes.Count == 0)
				return;

			// The finally block clears the flag and recalculates the selection even if the command
			// throws.
			try
			{
				deletingItems = true;
				pointerMode.DoCommand(new DeletePointsCommand(routeControl, selectedIndexes));
			}
			finally
			{
				deletingItems = false;
				CalculateSelectedIndexes();
			}
		}

		/// <summary>
		/// Returns the plain undo text, followed by ": " and the pending command's text when that
		/// text is not empty.
		/// </summary>
		private string UndoButtonTooltipText
		{
			get
			{
				string result = DravoVanSoftware.Common.Visuals.CommonResources.Text.ActionUndo;
				string undoCommandText = pointerMode.UndoCommandText;
				if (undoCommandText.Length > 0)
				{
					result = result + ": " + undoCommandText;
				}
				return result;
			}
		}

		/// <summary>
		/// Built the same way as the undo tooltip, from the redo command's text.
		/// </summary>
		private string RedoButtonTooltipText
		{
			get
			{
				string result = DravoVanSoftware.Common.Visuals.CommonResources.Text.ActionRedo;
				string redoCommandText = pointerMode.RedoCommandText;
				if (redoCommandText.Length > 0)
				{
					result = result + ": " + redoCommandText;
				}
				return result;
			}
		}

		/// <summary>
		/// Before any route point has been added, finishing acts as a cancel, so the tooltip says
		/// Cancel.
		/// </summary>
		private string FinishButtonTooltipText
		{
			get
			{
				if (pointerMode.HasAddedRoutePoint)
				{
					return DravoVanSoftware.Common.Visuals.CommonResources.Text.ActionFinish;
				}
				return DravoVanSoftware.Common.Visuals.CommonResources.Text.ActionCancel;
			}
		}
	}
}
