namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// What the import fills in by itself, and whether long recordings are split into activities
	/// at gaps longer than SplitActivityHours.
	/// </summary>
	public interface IImportSettings
	{
		bool PrefillLocation { get; }
		bool PrefillCategory { get; }
		bool SplitActivity { get; }
		float SplitActivityHours { get; }
	}
}
