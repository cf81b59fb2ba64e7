/*
 * Builds a Windows Forms cursor from cursor data held in a byte array.
 */
using System.IO;

namespace DravoVanSoftware.SportTracks.Util
{
	class ResourceUtils
	{
		public static System.Windows.Forms.Cursor Cursor(byte[] btyes)
		{
			using (System.IO.Stream memory = new System.IO.MemoryStream(btyes))
			{
				return new System.Windows.Forms.Cursor(memory);
			}
		}

	}
}
