/*
 * Two bounds kept as given, in either order; ValueRangeSeries puts reversed bounds in order before
 * storing them.
 */
namespace DravoVanSoftware.Common.Data
{
	/// <inheritdoc cref="IValueRange{T}"/>
	public class ValueRange<T> : IValueRange<T>
	{
		private T lower;
		private T upper;

		public ValueRange(T lower, T upper)
		{
			this.lower = lower;
			this.upper = upper;
		}

		public T Lower
		{
			get { return lower; }
		}

		public T Upper
		{
			get { return upper; }
		}
	}
}
