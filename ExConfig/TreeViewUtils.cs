/*
 * Static helpers keep a Windows Forms tree in step with a topology model. Topology items form the
 * branches, built by gBuildTreeView, and device parts sit as leaves whose Tag holds the part
 * object. Nodes are found by a recursive GUID search over topology-tagged nodes. Part nodes are
 * created, moved, removed or resynced so that a part's psLogicalLocation GUID and location text
 * follow the node that holds it. Most lookups start from the children of the view's first root
 * node, so the tree needs a root before these calls.
 */
using System;
using System.Windows.Forms;
using Devices;

namespace ExConfig
{
	public class TreeViewUtils
	{
		public TreeViewUtils()
		{
			
		}

		/// <summary>
		/// Sets the caption, tag and icon, then places the node. A negative piLocationOrder appends
		/// it; otherwise miGetDeviceNodePosition picks an index that keeps the children sorted by
		/// order. The location text is always overwritten with the parent's caption.
		/// </summary>
		public static TreeNode goCreatePartNode(TreeView oView, TreeNode oParentNode, DevicePart oPart, bool bStoreOwnerGuid)
		{
			TreeNode oNode = new TreeNode();
			gUpdateDeviceCaptions(oNode, oPart);
			oNode.Tag = oPart;
			gSetNodeIconIndex(oNode, oPart.piIconSmallIndex);

			oPart.psLogicalLocationText = oParentNode.Text;

			if (oPart.piLocationOrder < 0)
				oParentNode.Nodes.Add(oNode);
			else
			{
				int i = miGetDeviceNodePosition(oParentNode, oPart.piLocationOrder);
				oParentNode.Nodes.Insert(i, oNode);
			}
			// Resync passes false because the part was found through this same GUID. A true value
			// needs the parent's Tag to be a TopologyItem.
			if (bStoreOwnerGuid)
				oPart.psLogicalLocation = ((TopologyItem)oParentNode.Tag).psGuid;
			return oNode;
		}
		
		/// <summary>
		/// Counts leading children whose order is at or below iOrder and stops at the first higher
		/// one. With orders 1, 3, 5 and iOrder 3 it returns 2, so equal orders keep insertion
		/// order. Children that are not parts are counted as lower.
		/// </summary>
		private static int miGetDeviceNodePosition(TreeNode oParentNode, int iOrder)
		{
			int iRes = 0;
			foreach (TreeNode oNode in oParentNode.Nodes)
			{
				DevicePart oPart = oNode.Tag as DevicePart;
				if (oPart == null || oPart.piLocationOrder <= iOrder)
					iRes++;
				else
					break;
			}
			return iRes;
		}

		/// <summary>
		/// Depth-first, pre-order search that returns the first topology node whose GUID equals
		/// sGuid, or null. Nodes not tagged with a TopologyItem are skipped along with their whole
		/// subtree.
		/// </summary>
		public static TreeNode goGetTopoNodeByGuidStr(TreeNodeCollection oNodes, string sGuid)
		{
			foreach (TreeNode oNode in oNodes)
			{
				if (!(oNode.Tag is TopologyItem)) continue;
				if (((TopologyItem)oNode.Tag).psGuid == sGuid) return oNode;

				TreeNode oResNode = goGetTopoNodeByGuidStr(oNode.Nodes, sGuid);
				if (oResNode != null) return oResNode;
			}
			return null;
		}

		/// <summary>
		/// Returns the part's index among the direct children of the topology node named by its
		/// psLogicalLocation. It returns -1 when the tree is empty, when that node is absent, or
		/// when the part is not a direct child of it.
		/// </summary>
		public static int giGetPartLocationOrder(TreeView oTree, DevicePart oPart)
		{
			if (oTree == null || oTree.Nodes.Count == 0)
				return -1;
			TreeNodeCollection oNodes = oTree.Nodes[0].Nodes;
			TreeNode oTopNode = goGetTopoNodeByGuidStr(oNodes, oPart.psLogicalLocation);

			if (oTopNode != null)
				foreach (TreeNode oNode in oTopNode.Nodes)
					if (oNode.Tag == oPart)
						return oNode.Index;

			return -1;
		}

		public static void gUpdateDeviceCaptions(TreeNode oNode,DevicePart oPart)
		{
			// For example, a device named Pump with a part named Inlet gives "Pump (Inlet)".
			oNode.Text = string.Format("{0} ({1})", oPart.poOwner.psName, oPart.psName);
		}

		public static void gRefreshDevicePartsCaptions(TreeNode oRootNode)
		{
			// Recursion also enters the children of part nodes, so every descendant is visited.
			for(int i=0;i<oRootNode.Nodes.Count;i++)
			{
				TreeNode oNode = oRootNode.Nodes[i];
				if(oNode.Tag is DevicePart)
					gUpdateDeviceCaptions(oNode, (DevicePart)oNode.Tag);
				gRefreshDevicePartsCaptions(oNode);
			}
		}

		public static void gRefreshNodesIcon(TreeNode oRootNode)
		{
			for(int i=0;i<oRootNode.Nodes.Count;i++)
			{
				TreeNode oNode = oRootNode.Nodes[i];
				// Only topology nodes get their icon reset; part icons are left as they were set
				// at creation.
				if(oNode.Tag is TopologyItem)
				{
					TopologyItem oTopologyItem = ((TopologyItem)oNode.Tag);
					int iIcon = oTopologyItem.piIconIndex;
					oNode.ImageIndex = iIcon;
					oNode.SelectedImageIndex = iIcon;
				}
				gRefreshNodesIcon(oNode);
			}
		}
		/// <summary>
		/// Removes the nodes of all parts contained in the list
		/// </summary>
		/// <param name="oRootNode"></param>
		/// <param name="oList"></param>
		public static void gRemovePartsByList(TreeNode oRootNode, DevicePartList oList)
		{
			// Iterates backwards so that removing a node does not shift the indexes still to be
			// visited. Only topology nodes are descended into.
			for(int i=oRootNode.Nodes.Count-1;i>=0;i--)
			{
				TreeNode oNode = oRootNode.Nodes[i];
				if(oNode.Tag is TopologyItem)
					gRemovePartsByList(oNode, oList);
				if(oNode.Tag is DevicePart)
				{
					DevicePart oPart = (DevicePart)oNode.Tag;
					if(oList.gbPartExist(oPart))
						oNode.Remove();
				}
			}
		}

		public static void gRemoveDeviceWithParts(TreeNode oRootNode, Device oDev)
		{
			// Backwards for the same reason as above; the device's own node and every part node it
			// owns are removed at each level reached.
			for(int i=oRootNode.Nodes.Count-1;i>=0;i--)
			{
				TreeNode oNode = oRootNode.Nodes[i];
				if(oNode.Tag is TopologyItem)
					gRemoveDeviceWithParts(oNode, oDev);
				if(oNode.Tag is Device && ((Device)oNode.Tag)==oDev)
					oNode.Remove();
				if(oNode.Tag is DevicePart && ((DevicePart)oNode.Tag).poOwner==oDev)
					oNode.Remove();
			}
		}

		/// <summary>
		/// For each part of the device whose location GUID resolves under oRootNode, adds a missing
		/// node when the part is active and removes the existing one when it is inactive. Parts
		/// with a null or unknown location are skipped. BeginUpdate and EndUpdate sit in
		/// try/finally so that repainting resumes even if an exception is thrown.
		/// </summary>
		public static void gResyncTreeWithDevice(TreeNode oRootNode, Device oDev)
		{
			oRootNode.TreeView.BeginUpdate();
			try
			{
				foreach(DevicePart oPart in oDev.poDeviceParts.poPartsList)
				{
					if(oPart.psLogicalLocation==null) continue;
					TreeNode oTopoNode = goGetTopoNodeByGuidStr(oRootNode.Nodes, oPart.psLogicalLocation);
					if(oTopoNode == null) continue;
					TreeNode oPartNode = null;
					foreach(TreeNode oNode in oTopoNode.Nodes)
						if(oNode.Tag == oPart) { oPartNode = oNode; break;}

					if(oPart.pbActive)
					{
						if(oPartNode != null) continue;
						goCreatePartNode(oRootNode.TreeView, oTopoNode, oPart, false);
					}
					else if (oPartNode != null)
						oPartNode.Remove();
				}
			}
			finally
			{
				oRootNode.TreeView.EndUpdate();
			}
		}

		/// <summary>
		/// Adds one node per item in list order and selects the node whose GUID equals sGuid. The
		/// node is added before SelectedNode is set because a node's TreeView is null until it
		/// joins a tree.
		/// </summary>
		public static void gBuildTreeView(TopologyItemList oItems, TreeNodeCollection oNodes, string sGuid)
		{
			foreach (TopologyItem oTopologyItem in oItems)
			{
				TreeNode oNode = new TreeNode(oTopologyItem.psText);
				oNode.Tag = oTopologyItem;
				gSetNodeIcon(oNode, oTopologyItem);
				oNodes.Add(oNode);
				if(oTopologyItem.psGuid==sGuid)
					oNode.TreeView.SelectedNode = oNode;
				if(oTopologyItem.poItems!=null)
					gBuildTreeView(oTopologyItem.poItems, oNode.Nodes, sGuid);
			}
		}
		public static void gSetNodeIconIndex(TreeNode oNode, int iIcon)
		{
			oNode.ImageIndex = iIcon;
			oNode.SelectedImageIndex = iIcon;
		}
		public static void gSetNodeIcon(TreeNode oNode, TopologyItem oTopology)
		{
			gSetNodeIconIndex(oNode, oTopology.piIconIndex);
		}

		/// <summary>
		/// Resolves the target GUID to a node and delegates the move.
		/// </summary>
		public static TreeNode goMovePartInTree(TreeView oView, string sTopologyOrigin, string sTopologyTarget, DevicePart oPart)
		{
			TreeNode oTopTarget = goGetTopoNodeByGuidStr(oView.Nodes[0].Nodes, sTopologyTarget);
			TreeNode oRes = goMovePartInTreeTargetNode(oView, sTopologyOrigin, oTopTarget, oPart);
			// The move event is raised only when a listener is subscribed to the application event.
			if(CApplication.pbAppEventSubscribed)
			{
				CAppEventTopologyChange oAppEvent = new CAppEventTopologyChange(EnumTopologyAction.atcPartMove, sTopologyTarget, oPart, sTopologyOrigin);
				CApplication.pevOnAppEvent(oAppEvent);
			}
			return oRes;
		}

		/// <summary>
		/// If the part's node is found under the origin, it is detached and appended at the end of
		/// the target, ignoring piLocationOrder, and the part's GUID and location text are updated.
		/// Otherwise a new node is created under the target. The target is then fully expanded.
		/// </summary>
		public static TreeNode goMovePartInTreeTargetNode(TreeView oView, string sTopologyOrigin, TreeNode oTopTarget, DevicePart oPart)
		{
			TreeNode oTopOrigin = goGetTopoNodeByGuidStr(oView.Nodes[0].Nodes, sTopologyOrigin);
			TreeNode oNode = null;

			if (oTopOrigin != null)
			{
				for (int i=0;i<oTopOrigin.Nodes.Count;i++)
					if(oTopOrigin.Nodes[i].Tag ==  oPart)
					{
						oNode = oTopOrigin.Nodes[i];
						oNode.Remove();
						break;
					}
			}

			if(oNode==null)
				oNode = goCreatePartNode(oView, oTopTarget, oPart, true);
			else
			{
				oTopTarget.Nodes.Add(oNode);
				oPart.psLogicalLocation = ((TopologyItem)oTopTarget.Tag).psGuid;
				oPart.psLogicalLocationText = oTopTarget.Text;
			}
			oTopTarget.ExpandAll();
			return oNode;
		}

		/// <summary>
		/// Returns the node itself when it is a device-container topology item, otherwise its
		/// nearest ancestor that is one, or null if there is none.
		/// </summary>
		public static TreeNode goGetFirstDeviceContainer(TreeNode oTreeNode)
		{
			TreeNode oTargetNode=null;
			if ((!(oTreeNode.Tag is TopologyItem)) || !((TopologyItem)oTreeNode.Tag).pbIsDeviceContainer)
			{
				for (TreeNode oParentNode = oTreeNode.Parent; oParentNode != null; oParentNode = oParentNode.Parent)
				{
					if (oParentNode.Tag is TopologyItem && ((TopologyItem)oParentNode.Tag).pbIsDeviceContainer)
					{
						return oParentNode;
					}
				}
			}
			else
				oTargetNode = oTreeNode;
			return oTargetNode;
		}

		/// <summary>
		/// A device node adds all its parts and a part node adds itself; neither is descended into.
		/// Topology or untagged nodes recurse into their children, and nodes with any other tag are
		/// ignored.
		/// </summary>
		public static void gGetPartList(DevicePartList oList, TreeNode oNode)
		{
			if(oNode.Tag is Device)
			{
				foreach(DevicePart oPart in ((Device)oNode.Tag).poDeviceParts.poPartsList)
					oList.giAddPart(oPart);
			}
			else if(oNode.Tag is DevicePart)
				oList.giAddPart((DevicePart)oNode.Tag);
			else if(oNode.Tag is TopologyItem || oNode.Tag==null)
			{
				for(int i=0;i<oNode.Nodes.Count;i++)
					gGetPartList(oList, oNode.Nodes[i]);
			}
		}
	}
}
