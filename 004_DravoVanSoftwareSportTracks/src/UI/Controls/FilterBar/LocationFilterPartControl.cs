/*
 * Edits a location filter through a text box: typing copies the text into the LocationFilterPart
 * and raises a filter change, and the box's button opens a tree popup built from the location of
 * each activity in the logbook. Picking a node writes its level path, quoted, into the text box.
 * Setting FilterPart copies the stored text into the box, so it must be set before the user types.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Data;
using static DravoVanSoftware.SportTracks.Data.ActivityFilter;
using DravoVanSoftware.SportTracks.Plugin.Activities;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterBar
{
	internal partial class LocationFilterPartControl : FilterPartControlBase, IFilterPartControl
	{
		private DravoVanSoftware.Common.Visuals.TextBox textBox;

		private LocationFilterPart filterPart;

		public LocationFilterPartControl()
		{
			InitializeComponent();
			textBox.TextChanged += new EventHandler( textBox_TextChanged );
			textBox.ButtonClick += new EventHandler( textBox_ButtonClick );
		}

		public override String LabelText
		{
			get { return CommonResources.Text.LabelLocation; }
		}

		public IFilterPart FilterPart
		{
			get
			{
				return filterPart;
			}
			set
			{
				// The value must be a LocationFilterPart; any other IFilterPart type makes this
				// cast throw.
				filterPart = (LocationFilterPart) value;
				RefreshControl();
			}
		}

		public override void ThemeChanged( ITheme visualTheme )
		{
			base.ThemeChanged( visualTheme );
			textBox.ThemeChanged( theme );
		}

		void textBox_TextChanged( object sender, EventArgs e )
		{
			// The comparison skips the notification when the box already matches the part, as
			// after RefreshControl copies EnteredText into it.
			if ( filterPart.EnteredText != textBox.Text )
			{
				filterPart.EnteredText = textBox.Text;
				OnFilterChanged( null );
			}
		}

		void textBox_ButtonClick( object sender, EventArgs e )
		{
			ILogbook logbook = ActivitiesPlugin.Instance.Application.Logbook;
			if ( logbook == null )
				return;

			// The popup opens against the text box's bounds in screen coordinates.
			Rectangle buttonRect = textBox.Parent.RectangleToScreen( textBox.Bounds );

			// One entry per activity, so the list can hold duplicates and empty locations; ':' is
			// passed as the level separator.
			IList<String> locations = new List<String>();
			foreach ( IActivity activity in logbook.Activities )
			{
				locations.Add( activity.Location );
			}
			IList<TreeListNode> hierarchy = TreeListUtils.BuildHierarchyNodes( locations, ':' );

			TreeListPopup popup = new TreeListPopup();
			popup.Height = 200;
			popup.ThemeChanged( theme );
			popup.Tree.Columns.Add( new Column() );
			popup.Tree.RowData = hierarchy;
			popup.Tree.ShowPlusMinus = true;
			popup.FitContent = false;
			popup.ItemSelected += new TreeListPopup.ItemSelectedEventHandler( popup_ItemSelected );
			popup.Popup( buttonRect );
		}

		void popup_ItemSelected( object sender, TreeListPopup.ItemSelectedEventArgs e )
		{
			if ( e.Item is TreeListNode )
			{
				// Levels are joined with ": " and wrapped in double quotes before being shown.
				textBox.Text = "\"" + TreeListUtils.HierarchyString( (TreeListNode) e.Item, ": " ) + "\"";
			}
		}

		private void RefreshControl()
		{
			textBox.Text = filterPart.EnteredText;
		}

		protected override void PackControls()
		{
			// The box sits 3 pixels right of the label before the base class lays out the rest.
			textBox.Left = label.Right + 3;
			base.PackControls();
		}
	}
}
