// Stands in for the TreeListView control (namespace System.Windows.Forms) whose enums and delegates are in
// System/Windows/Forms: a ListView with the event argument types and Items.Sort(bool).
using System;
using System.ComponentModel;

namespace System.Windows.Forms
{
	public class TreeListView : ListView
	{
		private TreeListViewItemCollection foItems;

		public TreeListView()
		{
			foItems = new TreeListViewItemCollection(this);
		}

		public new TreeListViewItemCollection Items
		{
			get { return foItems; }
		}
	}

	/// <summary>
	/// The items are the ListView's own (reached through a ListView reference); this adds the
	/// tree sort.
	/// </summary>
	public class TreeListViewItemCollection
	{
		private ListView foOwner;

		public TreeListViewItemCollection(ListView oOwner)
		{
			foOwner = oOwner;
		}

		/// <summary>
		/// Sorts the items with the owner's ListViewItemSorter. The items have no children here, so
		/// bRecursively changes nothing.
		/// </summary>
		public void Sort(bool bRecursively)
		{
			foOwner.Sort();
		}
	}

	public class TreeListViewEventArgs : EventArgs
	{
	}

	public class TreeListViewCancelEventArgs : CancelEventArgs
	{
	}

	public class TreeListViewBeforeLabelEditEventArgs : CancelEventArgs
	{
	}
}
