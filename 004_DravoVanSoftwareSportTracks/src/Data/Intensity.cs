/*
 * Turns an intensity of 1 to 10 into localized text.
 */
using System.Text;

namespace DravoVanSoftware.SportTracks.Data
{
	public class Intensity
	{
		public static string ToString(int intensity)
		{
			if (intensity < 1 || intensity > 10) return "";
			// For example, 3 looks up "Data_Activity_Intensity_3_Text".
			return Properties.Resources.ResourceManager.GetString("Data_Activity_Intensity_" + intensity + "_Text");
		}
	}
}
