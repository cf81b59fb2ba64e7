/*
 * An offset and a value that never change; TimeDataSeries changes an entry by replacing it with a
 * new one.
 */
namespace DravoVanSoftware.Common.Data
{
	/// <inheritdoc cref="ITimeValueEntry{T}"/>
	public class TimeValueEntry<T> : ITimeValueEntry<T>
	{
		private uint elapsedSeconds;
		private T value;

		public TimeValueEntry(uint elapsedSeconds, T value)
		{
			this.elapsedSeconds = elapsedSeconds;
			this.value = value;
		}

		public uint ElapsedSeconds
		{
			get { return elapsedSeconds; }
		}

		public T Value
		{
			get { return value; }
		}
	}
}
