/*
 * Binds one text box to the EnteredText of a NotesFilterPart in both directions. Assigning
 * FilterPart casts it and copies its text into the box, and typing copies the box text back and
 * raises a filter change.
 */
using System;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.SportTracks.Data.ActivityFilter;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterBar
{
	internal partial class NotesFilterPartControl : FilterPartControlBase, IFilterPartControl
	{
      private NotesFilterPart filterPart;

		public NotesFilterPartControl()
		{
         InitializeComponent();

         this.textBox.TextChanged += new EventHandler(textBox_TextChanged);
		}

		#region IFilterPartControl Members

		public override string LabelText { get { return CommonResources.Text.LabelNotes; } }

		public IFilterPart FilterPart
		{
			get { return filterPart; }
			set
			{
				filterPart = (NotesFilterPart)value;

				RefreshControl();
			}
		}

		public override void ThemeChanged(ITheme visualTheme)
		{
			base.ThemeChanged(visualTheme);
			this.textBox.ThemeChanged(theme);
		}

		#endregion

		void textBox_TextChanged(object sender, EventArgs e)
		{
         // Text written by RefreshControl already equals EnteredText, so a refresh never raises a
         // filter change; only a real edit does.
         if (filterPart.EnteredText != textBox.Text)
         {
            filterPart.EnteredText = textBox.Text;
            OnFilterChanged(null);
         }
		}

		private void RefreshControl()
		{
         textBox.Text = filterPart.EnteredText;
		}

		protected override void PackControls()
		{
         // Places the box 3 pixels right of the label before the base layout runs.
         textBox.Left = label.Right + 3;
			
			base.PackControls();
		}
	}
}
