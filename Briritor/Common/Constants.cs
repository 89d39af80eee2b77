/*
 * Declares two int-backed enums for sort order and search direction.
 */
namespace Briritor.Common
{
	public enum SortingType : int
	{
		stAscending = 0,
		stDescending = 1
	}
	public enum SearchDirection : int
	{
		sdForward  = 0,
		sdBackward = 1
	}
}
