using System;

namespace System.Windows.Forms
{
	/// <summary>
	/// Represent delegate for ClickItem, ItemSelected and ItemDeselected events of TreeListView
	/// </summary>
	public delegate void TreeListViewEventHandler(Object sender,TreeListViewEventArgs e);
	/// <summary>
	/// Represent delegate for Clicking, Selecting and Deselecting events of TreeListView
	/// </summary>
	public delegate void TreeListViewCancelEventHandler(Object sender,TreeListViewCancelEventArgs e);
	/// <summary>
	/// Represent delegate for BeforeLabelEdit of TreeListView
	/// </summary>
	public delegate void TreeListViewBeforeLabelEditEventHandler(Object sender,TreeListViewBeforeLabelEditEventArgs e);
}
