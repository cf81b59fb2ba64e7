namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// An image kept by reference: a local file or a web address.
	/// </summary>
	public interface IWebImage
	{
		/// <summary>
		/// Address of the image; local files come as file:// addresses.
		/// </summary>
		string Url { get; }

		/// <summary>
		/// Id under which a copy of the image is cached.
		/// </summary>
		string ReferenceId { get; }
	}
}
