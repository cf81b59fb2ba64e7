/*
 * Pointer mode that gives the base class its text key and image and exposes a fixed Id. Entering
 * it only shows a message dialog.
 */
using System;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.SportTracks;
using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals.GPS.PointerMode
{
	internal class MapControlPointerModePlayback : MapControlPointerModeBase, IMapControlPointerMode
	{
		internal MapControlPointerModePlayback(MapControl control) :
			base(control, "Visuals_MapControl_PointerMode_Playback_Text", DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MapPointerPlayback)
		{
		}

		#region IMapControlPointerMode Members


		/// <summary>
		/// Built anew on each read, but always with the same value.
		/// </summary>
		public Guid Id
		{
			get { return new Guid("71499d7a-4bf1-4dc2-aeb5-db5bd77038e8"); }
		}
		public override void EnterMode()
		{
			MessageDialog.Show("TODO\n\nNot yet!");
		}

		#endregion
	}
}
