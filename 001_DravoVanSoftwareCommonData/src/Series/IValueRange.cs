namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// A closed range from Lower to Upper.
	/// </summary>
	public interface IValueRange<T>
	{
		T Lower { get; }

		T Upper { get; }
	}
}
