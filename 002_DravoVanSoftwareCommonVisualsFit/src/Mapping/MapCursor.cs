using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// A mouse cursor for a map, named by its CSS cursor value. Standard cursors map to a Windows
	/// Forms cursor; a cursor given by URL is loaded by the map.
	/// </summary>
	public class MapCursor
	{
		public enum StandardTypes
		{
			Default,
			Pointer,
			Move,
			Crosshair,
			Text,
			Wait,
			Help,
			OpenHand,
			ClosedHand
		}

		private static readonly string[] standardCss = { "default", "pointer", "move", "crosshair", "text", "wait", "help", "grab", "grabbing" };

		private StandardTypes standardType;

		public MapCursor(StandardTypes standardType)
		{
			this.standardType = standardType;
		}

		/// <summary>
		/// Shown over a map that can be dragged.
		/// </summary>
		public static MapCursor DefaultDraggableCursor
		{
			get { return new MapCursor(StandardTypes.OpenHand); }
		}

		/// <summary>
		/// Shown while the map is dragged.
		/// </summary>
		public static MapCursor DefaultDraggingCursor
		{
			get { return new MapCursor(StandardTypes.ClosedHand); }
		}

		/// <summary>
		/// The CSS cursor value; two cursors with the same value look the same.
		/// </summary>
		public string Css
		{
			get { return standardCss[(int)standardType]; }
		}

		/// <summary>
		/// URL of a cursor file to load, or "" for standard cursors.
		/// </summary>
		public string CursorUrl
		{
			get { return ""; }
		}

		/// <summary>
		/// The Windows Forms cursor of a standard type. The hands have no cursor of their own and
		/// use the hand and the four-way arrow.
		/// </summary>
		public Cursor StandardCursor
		{
			get
			{
				switch (standardType)
				{
					case StandardTypes.Pointer: return Cursors.Hand;
					case StandardTypes.Move: return Cursors.SizeAll;
					case StandardTypes.Crosshair: return Cursors.Cross;
					case StandardTypes.Text: return Cursors.IBeam;
					case StandardTypes.Wait: return Cursors.WaitCursor;
					case StandardTypes.Help: return Cursors.Help;
					case StandardTypes.OpenHand: return Cursors.Hand;
					case StandardTypes.ClosedHand: return Cursors.SizeAll;
					default: return Cursors.Default;
				}
			}
		}
	}
}
