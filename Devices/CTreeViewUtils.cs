using System;
using System.Windows.Forms;
using Briritor.Data;

namespace Devices
{
   /// <summary>
   /// TreeView utilities
   /// </summary>
   public class CTreeViewUtils
   {
      /// <summary>
      /// Create a new device part node with attributes for the tree view
      /// </summary>
      /// <param name="oView">used for tree view unspecific attributes</param>
      /// <param name="oParentNode">Insert the part node into this tree node</param>
      /// <param name="oPart">with this device part</param>
      /// <param name="bStoreOwnerGuid">if true, also store GUID of topology node into device part</param>
      /// <returns></returns>
      public static TreeNode goCreatePartNode( TreeView oView, TreeNode oParentNode, DevicePart oPart, bool bStoreOwnerGuid )
      {
         TreeNode oPartNode = new TreeNode();

			gUpdateDeviceCaptions( oPartNode, oPart );

			oPartNode.Tag = oPart;

      	gSetNodeIconIndex( oPartNode, oPart.piIconSmallIndex);

			// remember owners description
      	oPart.psLogicalLocationText = oParentNode.Text;

      	// A negative location order appends the node at the end; otherwise it is placed by order
      	// among its siblings.
      	if( oPart.piLocationOrder < 0 )
            oParentNode.Nodes.Add( oPartNode );
         else
         {
         	int iInsert = miGetDeviceNodePosition( oParentNode, oPart.piLocationOrder );
            oParentNode.Nodes.Insert( iInsert, oPartNode );
         }

         if( bStoreOwnerGuid)
         	oPart.psLogicalLocation = ((TopologyItem)oParentNode.Tag).psGuid;

		return oPartNode;
      }

      /// <summary>
      /// find node index 
      /// </summary>
      private static int miGetDeviceNodePosition( TreeNode oParentNode, int iOrder )
      {
      	int iInsert = 0;

      	foreach( TreeNode oTreeNode in oParentNode.Nodes )
      	{
      		DevicePart oPart = oTreeNode.Tag as DevicePart;

      		// The count covers the leading siblings whose order is less than or equal to iOrder,
      		// so a part with an equal order goes after them. Example: sibling orders 1, 3, 3, 5
      		// with iOrder 3 give index 3, just before the 5. Children that hold no DevicePart
      		// are counted as leading siblings.
      		if( oPart == null || oPart.piLocationOrder <= iOrder )
      			++iInsert;
      		else
      			break;
      	}
      	return iInsert;
      }

      /// <summary>
      /// recursive 
      /// </summary>
      public static TreeNode goGetTopoNodeByGuidStr( TreeNodeCollection oNodes, string sGuid )
      {
         foreach( TreeNode oNode in oNodes )
         {
            // Nodes that are not topology items are skipped together with their subtrees, so
            // device parts are never searched.
            if( !(oNode.Tag is TopologyItem) )
               continue;

      		if( ((TopologyItem)oNode.Tag).psGuid == sGuid )
      			return oNode;

         	TreeNode oFound = goGetTopoNodeByGuidStr( oNode.Nodes, sGuid );

         	if( oFound != null )
            	return oFound;
         }
         return null;
      }

      /// <summary>
      /// get NodeIndex of DevicePart in TopologyTreeView
      /// </summary>
      /// <param name="oTree">Tree to search in</param>
      /// <param name="oPart">Find this part</param>
      /// <returns>-1 or NodeIndex</returns>
      public static int giGetPartLocationOrder( TreeView oTree, DevicePart oPart )
      {
         if( oTree == null || oTree.Nodes.Count == 0 )
            return -1;

         // Only the children of the first root node are searched.
         TreeNodeCollection oDeviceParts = oTree.Nodes[0].Nodes;

         TreeNode oPartsParent = goGetTopoNodeByGuidStr( oDeviceParts, oPart.psLogicalLocation );

         if( oPartsParent != null )
         {
            // search this part
            foreach( TreeNode oNode in oPartsParent.Nodes )
               if( oNode.Tag == oPart )
                  return oNode.Index;
         }

         return -1;
      }

      public static void gUpdateDeviceCaptions( TreeNode oNode, DevicePart oPart )
      {
         oNode.Text = string.Format( "{0} ({1})", oPart.poOwner.psName, oPart.psName );
      }

      public static void gRefreshDevicePartsCaptions( TreeNode oRootNode )
      {
         for( int i = 0; i < oRootNode.Nodes.Count; i++ )
         {
            TreeNode oNode = oRootNode.Nodes[i];

            if (oNode.Tag is DevicePart)
               gUpdateDeviceCaptions( oNode, (DevicePart)oNode.Tag );

            gRefreshDevicePartsCaptions( oNode );
         }
      }

      /// <summary>
      /// refresh the icons of the topology items according to the Topology settings.
      /// </summary>
      /// <param name="oRootNode">this node should be the demo subtree</param>
      public static void gRefreshNodesIcon(  TreeNode oRootNode )
      {
         for( int i = 0; i < oRootNode.Nodes.Count; i++ )
         {
            TreeNode oNode = oRootNode.Nodes[i];

            if (oNode.Tag is TopologyItem)
            {
            int iImageIndex = ((TopologyItem)oNode.Tag).piIconIndex;
            oNode.ImageIndex = iImageIndex;
            oNode.SelectedImageIndex = iImageIndex;
            }
            gRefreshNodesIcon( oNode );
         }
      }

      public static void gRemovePartsByList( TreeNode oRootNode, DevicePartList oList )
      {
         // The loop runs backwards because nodes are removed while iterating, and a forward index
         // would then skip siblings.
         for( int i = oRootNode.Nodes.Count - 1; i >= 0; i-- )
         {
            TreeNode oNode = oRootNode.Nodes[i];

            // Topology subtrees are cleaned first, then the node itself is checked; only topology
            // items are descended into.
            if (oNode.Tag is TopologyItem)
               gRemovePartsByList( oNode, oList );

            if (oNode.Tag is DevicePart)
            {
            DevicePart oPart = (DevicePart)oNode.Tag;

            if (oList.gbPartExist(oPart))
               oNode.Remove();
            }
         }
      }

      public static void gRemoveDeviceWithParts( TreeNode oRootNode, Device oDev )
      {
         for( int i = oRootNode.Nodes.Count - 1; i >= 0; i-- )
         {
            TreeNode oNode = oRootNode.Nodes[i];

            if (oNode.Tag is TopologyItem)
               gRemoveDeviceWithParts( oNode, oDev );

            if (oNode.Tag is Device && (Device)oNode.Tag == oDev )
               oNode.Remove();

            if (oNode.Tag is DevicePart  && ((DevicePart)oNode.Tag).poOwner == oDev )
               oNode.Remove();
         }
      }

      public static void gResyncTreeWithDevice( TreeNode oRootNode, Device oDev )
      {
         // BeginUpdate and EndUpdate are paired through finally, so the tree redraws again even if
         // the resync throws.
         oRootNode.TreeView.BeginUpdate();
         try
         {
         	// walk through all device parts
         	foreach( DevicePart oPart in oDev.poDeviceParts.poPartsList )
         	{
         		// Parts with no location, or whose location node is not in the tree, are left
         		// alone.
         		if( oPart.psLogicalLocation == null )
         			continue;

         		TreeNode oTopNode = goGetTopoNodeByGuidStr( oRootNode.Nodes, oPart.psLogicalLocation );

         		if( oTopNode == null )
         			continue;

         		// search the part in items
         		TreeNode oPartNode = null;

         		foreach( TreeNode oNode in oTopNode.Nodes )
         			if( oNode.Tag == oPart )
         			{
         				oPartNode = oNode;
         				break;
         			}

         		// Active parts get a node if none exists and inactive parts lose theirs, so
         		// running this twice does not create duplicates.
         		if( oPart.pbActive )
         		{
         			if( oPartNode == null )
         				goCreatePartNode( oRootNode.TreeView, oTopNode, oPart, false );
         		}
         		else
         		{
         			if( oPartNode != null )
						  oPartNode.Remove();
         		}
         	}
         }
         finally
         {
            oRootNode.TreeView.EndUpdate();
         }
      }

      public static void gBuildTreeView( TopologyItemList oItems, TreeNodeCollection oNodes, string sGuid )
      {
         foreach (TopologyItem oTopology in oItems)
         {
            TreeNode oNode = new TreeNode(oTopology.psText);
            oNode.Tag = oTopology;

            gSetNodeIcon( oNode, oTopology);
            oNodes.Add(oNode);

            // Selecting needs oNode.TreeView, which is set only once the node is in a tree, so
            // this check must come after Add.
            if (oTopology.psGuid == sGuid)
               oNode.TreeView.SelectedNode = oNode;

            if ( oTopology.poItems != null )
               gBuildTreeView ( oTopology.poItems, oNode.Nodes, sGuid );
         }
      }

      public static void gSetNodeIconIndex( TreeNode oNode, int iIcon )
      {
         oNode.ImageIndex = iIcon;
         oNode.SelectedImageIndex = iIcon;
      }
   
      public static void gSetNodeIcon( TreeNode oNode, TopologyItem oTopology )
      {
         gSetNodeIconIndex( oNode, oTopology.piIconIndex );
      }


      public static TreeNode goMovePartInTree( TreeView oView, string sTopologyOrigin, string sTopologyTarget, DevicePart oPart)
      {
         // find target node
         TreeNode oTopTarget = goGetTopoNodeByGuidStr( oView.Nodes[0].Nodes, sTopologyTarget );
     
         TreeNode oNode = goMovePartInTreeTargetNode( oView, sTopologyOrigin, oTopTarget, oPart );

         // The topology change event is raised only when pbAppEventSubscribed is true.
         if( CApplication.pbAppEventSubscribed )
         {
         CAppEventTopologyChange oTEvent = 
            new CAppEventTopologyChange( EnumTopologyAction.atcPartMove, sTopologyTarget, oPart, sTopologyOrigin );
            CApplication.pevOnAppEvent( oTEvent );
         }
      return oNode;
   }

      public static TreeNode goMovePartInTreeTargetNode( TreeView oView, string sTopologyOrigin, TreeNode oTopTarget, DevicePart oPart )
      {
         // find bin node
         TreeNode oTopOrigin = goGetTopoNodeByGuidStr( oView.Nodes[0].Nodes, sTopologyOrigin );
         TreeNode oMovePartNode = null;

         if( oTopOrigin != null )
            for (int i = 0; i < oTopOrigin.Nodes.Count; ++i)
            {
               if( oTopOrigin.Nodes[i].Tag == oPart )
               {
                  oMovePartNode = oTopOrigin.Nodes[i];
                  oMovePartNode.Remove(); 
                  break;
               }
            }

         // If the part was not found under the origin node, a new node is created under the target
         // and the location is stored by goCreatePartNode.
         if( oMovePartNode == null )
         {                                  
            oMovePartNode = goCreatePartNode(oView, oTopTarget, oPart, true);
         }
         else
         {
            // A moved node is appended at the end, ignoring its location order, and the part's
            // location GUID and text are updated by hand.
            oTopTarget.Nodes.Add(oMovePartNode);
            oPart.psLogicalLocation = ((TopologyItem)oTopTarget.Tag).psGuid;
            oPart.psLogicalLocationText = oTopTarget.Text;
         }
         oTopTarget.ExpandAll();
         
         return oMovePartNode;
      }

      public static TreeNode goGetFirstDeviceContainer( TreeNode oTreeNode)
      {
         TreeNode oContainerNode = null;
      
         // Cnt node auch Container?
         if (!(oTreeNode.Tag is TopologyItem) || !((TopologyItem)(oTreeNode.Tag)).pbIsDeviceContainer )
         {                                                            
            // Eltern auf container überprüfen
            for (TreeNode oParentCnt = oTreeNode.Parent; oParentCnt != null; oParentCnt = oParentCnt.Parent)
               if (oParentCnt.Tag is TopologyItem && ((TopologyItem)(oParentCnt.Tag)).pbIsDeviceContainer)
                  return oParentCnt;               
         }
         else
            oContainerNode = oTreeNode;

         return oContainerNode;
      }

      /// <summary>
      /// used in IRC to get the list of all devices in node
      /// </summary>
      /// <param name="oList">fill the list with the devices</param>
      /// <param name="oNode">search this node</param>
      public static void gGetPartList( DevicePartList oList, TreeNode oNode )
      {
         if( oNode.Tag is Device )
         {
            foreach( DevicePart oPart in ((Device)oNode.Tag).poDeviceParts.poPartsList )
               oList.giAddPart( oPart );
         }

         else if( oNode.Tag is DevicePart )
            oList.giAddPart( oNode.Tag as DevicePart );

         else if( oNode.Tag is TopologyItem || oNode.Tag == null )
         {
            // just iterate all nodes
            for(int i = 0; i < oNode.Nodes.Count; ++i )
               gGetPartList( oList, oNode.Nodes[i] );
         }
      }
   }

}
