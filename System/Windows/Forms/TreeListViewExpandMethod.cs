namespace System.Windows.Forms
{
	/// <summary>
	/// Determines method for launch Expand and Collaps of TreeListView
	/// </summary>
	[Serializable]
	public enum TreeListViewExpandMethod
	{
		/// <summary>
		/// Double click is only related to icon
		/// </summary>
		IconDbleClick,
		/// <summary>
		/// Double click is related to all node
		/// </summary>
		EntireItemDbleClick,
		/// <summary>
		/// Ducle click is only related to label and subitems
		/// </summary>
		ItemOnlyDbleClick,
		/// <summary>
		/// None of above
		/// </summary>
		None
	}
}
