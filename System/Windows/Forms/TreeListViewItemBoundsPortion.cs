using System;

namespace System.Windows.Forms
{
	/// <summary>
	/// Represent portions of TreeListViewItems
	/// </summary>
	[Serializable]
	public enum TreeListViewItemBoundsPortion
	{
		/// <summary>
		///Entire bounds
		/// </summary>
		Entire=0,
		/// <summary>
		/// Icon Bounds
		/// </summary>
		Icon=1,
		/// <summary>
		/// Label bounds
		/// </summary>
		Label = 2,
		/// <summary>
		/// ItemOnly bounds
		/// </summary>
		ItemOnly=3,
		/// <summary>
		/// PlusMinus bounds
		/// </summary>
		PlusMinus=4
	}
}
