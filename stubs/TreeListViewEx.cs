// Stands in for the Telbetec.Controls.ExtendedListViews tree-list control (TreeListViewEx, TreeListNode,
// ToggleColumnHeader): a details ListView whose top-level nodes are rows; the members frmListViewSearch/Sorter call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Telbetec.Controls.ExtendedListViews
{
	public class ToggleColumnHeader : ColumnHeader
	{
	}

	/// <summary>
	/// One row. Text is column 0; SubItems[i] is column i + 1.
	/// </summary>
	public class TreeListNode
	{
		private ListViewItem foItem;
		private TreeListSubItemCollection foSubItems;

		public TreeListNode(string sText, params string[] asSubItems)
		{
			foItem = new ListViewItem(sText);
			foItem.SubItems.AddRange(asSubItems);
			foItem.Tag = this;
			foSubItems = new TreeListSubItemCollection(foItem);
		}

		public string Text
		{
			get { return foItem.Text; }
		}

		public TreeListSubItemCollection SubItems
		{
			get { return foSubItems; }
		}

		public bool Selected
		{
			get { return foItem.Selected; }
			set { foItem.Selected = value; }
		}

		internal ListViewItem poItem
		{
			get { return foItem; }
		}
	}

	public class TreeListSubItemCollection
	{
		private ListViewItem foItem;

		public TreeListSubItemCollection(ListViewItem oItem)
		{
			foItem = oItem;
		}

		public int Count
		{
			get { return foItem.SubItems.Count - 1; }
		}

		public ListViewItem.ListViewSubItem this[int iIndex]
		{
			get { return foItem.SubItems[iIndex + 1]; }
		}
	}

	public class TreeListNodeCollection
	{
		private ArrayList foNodes = new ArrayList();
		private TreeListViewEx foOwner;

		public TreeListNodeCollection(TreeListViewEx oOwner)
		{
			foOwner = oOwner;
		}

		public int Count
		{
			get { return foNodes.Count; }
		}

		public TreeListNode this[int iIndex]
		{
			get { return (TreeListNode)foNodes[iIndex]; }
		}

		public int IndexOf(TreeListNode oNode)
		{
			return foNodes.IndexOf(oNode);
		}

		public void Add(TreeListNode oNode)
		{
			foNodes.Add(oNode);
			foOwner.Items.Add(oNode.poItem);
		}

		internal void mSort(IComparer oComparer)
		{
			foNodes.Sort(oComparer);
		}
	}

	public class TreeListViewEx : ListView
	{
		private TreeListNodeCollection foNodes;
		private IComparer foTreeViewItemSorter;

		public TreeListViewEx()
		{
			View = View.Details;
			FullRowSelect = true;
			HideSelection = false;
			foNodes = new TreeListNodeCollection(this);
		}

		public TreeListNodeCollection Nodes
		{
			get { return foNodes; }
		}

		public List<TreeListNode> SelectedNodes
		{
			get
			{
				List<TreeListNode> aoNodes = new List<TreeListNode>();
				foreach (ListViewItem oItem in SelectedItems)
					aoNodes.Add((TreeListNode)oItem.Tag);
				return aoNodes;
			}
		}

		/// <summary>
		/// Compares TreeListNode objects (e.g. CColumnTreeSorter); Sort() applies it.
		/// </summary>
		public IComparer TreeViewItemSorter
		{
			get { return foTreeViewItemSorter; }
			set { foTreeViewItemSorter = value; }
		}

		/// <summary>
		/// Orders the nodes with TreeViewItemSorter and shows the rows in that order.
		/// </summary>
		public new void Sort()
		{
			if (foTreeViewItemSorter == null) return;
			foNodes.mSort(foTreeViewItemSorter);
			BeginUpdate();
			Items.Clear();
			for (int i = 0; i < foNodes.Count; i++)
				Items.Add(foNodes[i].poItem);
			EndUpdate();
		}

		/// <summary>
		/// Scrolls the first selected node into view.
		/// </summary>
		public void gEnsureVisible()
		{
			if (SelectedIndices.Count > 0)
				EnsureVisible(SelectedIndices[0]);
		}
	}
}
