#region Using directives

using System.Drawing;
using DravoVanSoftware.SportTracks.Properties;

#endregion

namespace DravoVanSoftware.SportTracks.UI
{
	/// <summary>
	/// This class is only used to create a constant list of images for the busy/working animation.
	/// </summary>
	class BusyAnimation
	{
		/// <summary>
		/// Sixteen frames in order. A new array is built on every get, so a caller changing its
		/// array does not affect other callers.
		/// </summary>
		public static Image[] Images24
		{
			get { return new Image[] 
            { 
		        Resources.Image_24_Working01, Resources.Image_24_Working02, Resources.Image_24_Working03, Resources.Image_24_Working04,
		        Resources.Image_24_Working05, Resources.Image_24_Working06, Resources.Image_24_Working07, Resources.Image_24_Working08, 
		        Resources.Image_24_Working09, Resources.Image_24_Working10, Resources.Image_24_Working11, Resources.Image_24_Working12, 
		        Resources.Image_24_Working13, Resources.Image_24_Working14, Resources.Image_24_Working15, Resources.Image_24_Working16
            }; }
		}
	}

}
