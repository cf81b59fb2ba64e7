namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Where in a view the detail pages asked of an IExtend...Pages go.
	/// </summary>
	public static class ExtendViewDetailPages
	{
		public enum Location
		{
			/// <summary>
			/// Among the view's own pages.
			/// </summary>
			Insert,
			/// <summary>
			/// After the view's own pages.
			/// </summary>
			Append,
			/// <summary>
			/// In the left-hand page banner of a view with two sides.
			/// </summary>
			LeftSide,
			/// <summary>
			/// In the right-hand page banner of a view with two sides.
			/// </summary>
			RightSide
		}
	}
}
