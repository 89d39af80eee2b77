namespace Briritor.Common
{
	/// <summary>
	/// Direction of a search.
	/// </summary>
	public enum SearchDirection
	{
		/// <summary>
		/// Explicit values keep the integer mapping stable when cast or stored.
		/// </summary>
		sdForward = 0,
		sdBackward = 1
	}

	/// <summary>
	/// Order of a sort.
	/// </summary>
	public enum SortingType
	{
		stAscending = 0,
		stDescending = 1
	}
}
