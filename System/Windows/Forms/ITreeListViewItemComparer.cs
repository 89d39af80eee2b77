using System.Collections;

namespace System.Windows.Forms
{
	/// <summary>
	/// Represent classes witch represent ComparerList for TreeListView
	/// </summary>
	public interface ITreeListViewItemComparer:IComparer
	{
		#region Properties
		/// <summary>
		/// Sort Order (Ascending, Descending, 
		/// Hierarchical Ascending and Hierarchical Descending)
		/// </summary>
		SortOrder SortOrder
		{
			// Both properties have setters, so implementers must allow the order and column to
			// change after construction.
			get; set;
		}
		/// <summary>
		/// Sort Column
		/// </summary>
		int Column
		{
			get; set;
		}
		#endregion Properties
	}
}
