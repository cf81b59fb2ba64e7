namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// Computes a value part way between two values.
	/// </summary>
	public interface IInterpolateValues<T>
	{
		/// <param name="percent">0 gives from, 1 gives to.</param>
		T Interpolate(T from, T to, double percent);
	}
}
