namespace Telbetec.Controls.ExtendedListViews
{
	/// <summary>
	///  Occurs when a context menu is about to be shown due to the click of a mouse button
	/// </summary>
	public delegate void ContextMenuEventHandler(object sender, System.Windows.Forms.MouseEventArgs e);
	/// <summary>
	///  Occurs when a context menu is about to be shown due to the click of a mouse button
	/// </summary>
	public delegate void HeaderMenuEventHandler(object sender, System.Windows.Forms.MouseEventArgs e);
	/// <summary>
	///  Occurs when a context menu is about to be shown due to the click of a mouse button
	/// </summary>
	public delegate void ItemMenuEventHandler(object sender, System.Windows.Forms.MouseEventArgs e);

	/// <summary>
	/// Occurs when the user selects or unselects an item.
	/// </summary>
	public delegate void ItemsChangedEventHandler(object sender, ItemsChangedEventArgs e);
}
