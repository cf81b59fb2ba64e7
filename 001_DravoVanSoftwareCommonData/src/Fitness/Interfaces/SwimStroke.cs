namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// Swimming strokes of a pool length.
	/// </summary>
	public class SwimStroke
	{
		public enum Type
		{
			Unknown,
			Freestyle,
			Backstroke,
			Breaststroke,
			Butterfly,
			Drill,
			Mixed,
			Back = Backstroke,
			Breast = Breaststroke
		}

		/// <summary>
		/// Text shown for a stroke; empty for Unknown.
		/// </summary>
		public static string Label(Type stroke)
		{
			switch (stroke)
			{
				case Type.Freestyle: return "Freestyle";
				case Type.Backstroke: return "Backstroke";
				case Type.Breaststroke: return "Breaststroke";
				case Type.Butterfly: return "Butterfly";
				case Type.Drill: return "Drill";
				case Type.Mixed: return "Mixed";
				default: return "";
			}
		}
	}
}
