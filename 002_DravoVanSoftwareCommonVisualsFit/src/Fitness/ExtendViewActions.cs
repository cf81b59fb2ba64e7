namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Where in a view the actions asked of an IExtend...ViewActions go.
	/// </summary>
	public static class ExtendViewActions
	{
		/// <summary>
		/// The menus of a view. Edit, Export and Analyze are other names for the same menus as
		/// EditMenu, ExportMenu and AnalyzeMenu.
		/// </summary>
		public enum Location
		{
			FileMenu,
			EditMenu,
			ViewMenu,
			ExportMenu,
			AnalyzeMenu,
			HelpMenu,
			Edit = EditMenu,
			Export = ExportMenu,
			Analyze = AnalyzeMenu
		}
	}
}
