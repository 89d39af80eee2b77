/*
 * Part of the main form that applies localized text to its list items, menus, tool buttons and
 * stored message strings, picks a help catalog by focus, and builds and edits the topology tree.
 * The tree has one root node named after the project, with a null Tag; topology items sit below it
 * with TopologyItem tags. Devices and active device parts are attached by matching their location
 * GUID strings against those nodes. Adding or editing a node goes through a modal frmEditTopology
 * dialog, then updates Globals.poTopology, device location texts, the link detail view and the
 * project-changed state. mCreateTopologyTree must run before mBindDeviceAndPartsToTopologyTree,
 * because binding dereferences the root node.
 */
using System;
using System.IO.Ports;
using System.Security.Permissions;
using System.Windows.Forms;
using Briritor.Data;
using Devices;
using Quabemex;
using Quabemex.Components;

using FBrwsr = AxSHDocVw.AxWebBrowser;

namespace ExConfig
{
	public partial class frmMain : Quabemex.frmBasic, IApplication
	{
		/// <summary>
		/// Each caption is fetched by a catalog and id pair; the three-argument gsText calls also
		/// pass the field's current value along.
		/// </summary>
		protected override void mLocalize()
		{
			Localizer.gLocalize(109, 101, lviDevices);
			Localizer.gLocalize(109, 102, lviLinks);
			Localizer.gLocalize(109, 103, lviUsers);
			Localizer.gLocalize(109, 104, lviDiagnostic);
			Localizer.gLocalize(109, 105, lviGlobalLog);

			Localizer.gLocalize(109, 101, miViewActualModeDevice);
			Localizer.gLocalize(109, 102, miViewActualModeLinks);
			Localizer.gLocalize(109, 103, miViewActualModeUsers);
			Localizer.gLocalize(109, 104, miViewActualModeDiagnostic);
			Localizer.gLocalize(109, 105, miViewActualModeGlobalLog);
			
			Localizer.gLocalize(3, 101, miMainProject);
			Localizer.gLocalize(3, 102, miProjectNew);
			Localizer.gLocalize(3, 103, miProjectOpen);
			Localizer.gLocalize(3, 104, miProjectSave);
			Localizer.gLocalize(3, 105, miProjectSaveAs);
			Localizer.gLocalize(3, 106, miProjectExit);
			Localizer.gLocalize(3, 107, miProjectProperties);
			Localizer.gLocalize(3, 108, miProjectReport);
			Localizer.gLocalize(3, 110, miProjectReportCreate);
			Localizer.gLocalize(3, 109, miProjectReportOpen);

			Localizer.gLocalize(3, 201, miMainTopology);
			Localizer.gLocalize(3, 203, miTopologyInsertItem);
			Localizer.gLocalize(3, 202, miTopologyEditItem);
			Localizer.gLocalize(3, 204, miTopologyDeleteItem);
			Localizer.gLocalize(3, 205, miTopologyExpandAllItem);
			Localizer.gLocalize(3, 206, miTopologyCollapseAllItem);
			Localizer.gLocalize(3, 207, miTopologyOpenTopologyTplItem);
			Localizer.gLocalize(3, 208, miTopologySaveAsTopologyTplItem);

			Localizer.gLocalize(3, 301, miMainDevice);
			Localizer.gLocalize(3, 302, miDeviceProperties);
			Localizer.gLocalize(3, 303, miDeviceRemove);

			Localizer.gLocalize(3, 401, miMainView);
			Localizer.gLocalize(3, 402, miViewActualMode);
			Localizer.gLocalize(3, 410, miViewShowModeList);
			Localizer.gLocalize(3, 411, miViewShowTopologyTree);

			Localizer.gLocalize(3, 601, miMainTools);
			Localizer.gLocalize(3, 602, miToolsOption);
			Localizer.gLocalize(3, 603, miToolsScan);
			Localizer.gLocalize(3, 604, miToolsProgram);
			Localizer.gLocalize(117, 106, miToolsRemoveDevice);
			Localizer.gLocalize(3, 605, miToolsConnect);
			Localizer.gLocalize(3, 606, miToolsDisconnect);
			Localizer.gLocalize(3, 610, miToolsRediscovery);
			Localizer.gLocalize(3, 611, miViewResetLayouts);
			Localizer.gLocalize(3, 607, miToolsSecurity);
			Localizer.gLocalize(3, 608, miToolsSecurityLock);
			Localizer.gLocalize(3, 609, miToolsSecurityUnlock);
			Localizer.gLocalize(3, 608, miSecurityButtonLock);
			Localizer.gLocalize(3, 609, miSecurityButtonUnlock);

			Localizer.gLocalize(3, 701, miMainHelp);
			Localizer.gLocalize(3, 702, miHelpAbout);
			Localizer.gLocalize(3, 703, miHelpHelp);
			Localizer.gLocalize(3, 704, miHelpTips);

			Localizer.gLocalize(5, 101, miTreeAddItem);
			Localizer.gLocalize(5, 102, miTreeDeleteItem);
			Localizer.gLocalize(5, 103, miTreeEditItem);
			Localizer.gLocalize(5, 104, miTreeExpandAllItem);
			Localizer.gLocalize(5, 105, miTreeCollapseAllItem);
			Localizer.gLocalize(5, 106, miTreeSaveAsTopologyTplItem);
			Localizer.gLocalize(5, 107, miTreeOpenTopologyTplItem);
			Localizer.gLocalize(5, 108, miTreeDeviceProperties);
			Localizer.gLocalize(5, 109, miTreeDeviceRemove);
			Localizer.gLocalize(5, 110, miTreePartProperties);
			Localizer.gLocalize(5, 111, miTreePartRemove);
			Localizer.gLocalize(5, 112, miTreeModuleRemove);
			Localizer.gLocalize(5, 113, miTreePartsFixedToggle);

			fsProjectFilter = Localizer.gsText(117, 102);
			fsTemplateFilter = Localizer.gsText(117, 103);
			fsAppName = Localizer.gsText(117, 104);
			fsLoggedUser = Localizer.gsText(117, 105);

			// Runs after fsAppName and fsLoggedUser are assigned, so the status bar can use the
			// freshly localized texts.
			gUpdateStatusBar();

			fsMsgBadProjectFile = Localizer.gsText(1000, 119);
			fsMsgFileNotExist = Localizer.gsText(1000, 103);
			fsMsgProjectChanged = Localizer.gsText(1000, 120);
			fsMsgDeviceScanNotAllowed = Localizer.gsText(1000, 121);
			fsMsgDeviceProgramNotAllowed = Localizer.gsText(1000, 160);
			fsMsgSomeDevicePlaced = Localizer.gsText(1000, 122);
			fsMsgTopologyOverwrite = Localizer.gsText(1000, 177);
			fsNoTopologyChildNode = Localizer.gsText(1000, 128);
			fsMsgDeviceLinked = Localizer.gsText(1000, 161);
			fsToolTipDeviceDelete = Localizer.gsText(117, 106, fsToolTipDeviceDelete);
			fsNoDeviceSelected = Localizer.gsText(117, 107, fsNoDeviceSelected);
			fsMsgDeviceDeleteNotAllowed = Localizer.gsText(1000, 164, fsMsgDeviceDeleteNotAllowed);
			fsMsgFileExist = Localizer.gsText(1000, 165, fsMsgFileExist);
			fsMsgDeviceChangedReallyDisconnect = Localizer.gsText(1000, 173, fsMsgDeviceChangedReallyDisconnect);
			fsMsgErrorDownloadProject = Localizer.gsText(1000, 184, fsMsgErrorDownloadProject);
			fsMsgProjectDemoInReal = Localizer.gsText(1000, 198, fsMsgProjectDemoInReal);
			fsErrorDuringSave = Localizer.gsText(1000, 108, fsErrorDuringSave);
			fsMsgProjectSavingError = Localizer.gsText(1000, 232, fsMsgProjectSavingError);
			fsMsgTemporaryDisableAutosave = Localizer.gsText(1000, 233, fsMsgTemporaryDisableAutosave);
			fsMsgLoggedAsAdminNoAccess = Localizer.gsText(1000, 236, fsMsgLoggedAsAdminNoAccess);
			fsMsgNotAllItemsPlaced = Localizer.gsText(1000, 237, fsMsgNotAllItemsPlaced);

			// Tooltips copy menu item text, so this block has to stay after the menu items above
			// are localized.
			btnToolNew.ToolTipText = miProjectNew.Text;
			btnToolOpen.ToolTipText = miProjectOpen.Text;
			btnToolSave.ToolTipText = miProjectSave.Text;
			btnToolScan.ToolTipText = miToolsScan.Text;
			btnToolProgram.ToolTipText = miToolsProgram.Text;
			btnToolDeleteDevice.ToolTipText = miToolsRemoveDevice.Text;
			btnToolReport.ToolTipText = Localizer.gsText(1002, 102);
			btnToolReportArchive.ToolTipText = Localizer.gsText(1002, 103);
			btnToolConnect.ToolTipText = miToolsConnect.Text;
			btnToolDisconnect.ToolTipText = miToolsDisconnect.Text;
			// The Tag holds a bool; when it is false the tooltip offers Lock, when it is true or
			// null it offers Unlock.
			btnToolSecurity.ToolTipText = (btnToolSecurity.Tag != null) && (!((bool)btnToolSecurity.Tag)) ? miToolsSecurityLock.Text : miToolsSecurityUnlock.Text;
			btnToolRediscovery.ToolTipText = miToolsRediscovery.Text;

			fsMsgConnectApplication = Localizer.gsText(1000, 169, fsMsgConnectApplication);
			fsMsgDisconnectApplication = Localizer.gsText(1000, 170, fsMsgDisconnectApplication);
			fsDemoMode = Localizer.gsText(1, 504, fsDemoMode);
			fsFullMode = Localizer.gsText(1, 503, fsFullMode);

			fsStoredProject = Localizer.gsText(1000, 175, fsStoredProject);
			fsMsgDeviceChangeSecurityNotAllowed = Localizer.gsText(1000, 178, fsMsgDeviceChangeSecurityNotAllowed);
			fsMsgDeviceDoesntSupportSecurity = Localizer.gsText(1000, 179, fsMsgDeviceDoesntSupportSecurity);
			fsMsgDeviceLock = Localizer.gsText(1000, 180, fsMsgDeviceLock);
			fsMsgDeviceUnlock = Localizer.gsText(1000, 181, fsMsgDeviceUnlock);
			fsMsgDeviceCantBeDeleted = Localizer.gsText(1000, 182, fsMsgDeviceCantBeDeleted);
			fsMsgDeviceDeletedLast = Localizer.gsText(1000, 219, fsMsgDeviceDeletedLast);
			fsMsgAutoSaveFound = Localizer.gsText(1000, 183, fsMsgAutoSaveFound);
			fsMsgNewProjectConnect = Localizer.gsText(1000, 202, fsMsgNewProjectConnect);
			fsMsgDisconnectFailed = Localizer.gsText(1000, 220, fsMsgDisconnectFailed);
			fsMsgPlacePartsOfSelectedDevicesIntoTopology = Localizer.gsText(1000, 227, fsMsgPlacePartsOfSelectedDevicesIntoTopology);

			mUpdateProjectInfo();
			mUpdateTreeIcons();

			// Called last, after fsDemoMode and fsFullMode hold their localized texts.
			mSetApplicationMode(Globals.poOptions.pbDemoModeBoot);
		}

		/// <summary>
		/// Does nothing while the tree has no root node; otherwise re-captions the device part
		/// nodes under the root and the appended device common items.
		/// </summary>
		protected void mLocalizeDepended()
		{
			TreeNode oRootNode = moGetRootLogicalNode();
			if (oRootNode == null)
				return;

			TreeViewUtils.gRefreshDevicePartsCaptions(oRootNode);

			mLocaliseAppendedDeviceCommonItems();
		}

		protected override void mInitRights()
		{
			fofrmDeviceViews.gAddRight();
			fofrmDetailUser.gAddRight();
			fofrmDetailDiagnostic.gAddRight();
			fofrmDetailLink.gAddRight();
		}

		/// <summary>
		/// Returns the catalog for the focused area: the tree or the navigator gives 117, otherwise
		/// the selected page decides, so page 103 gives 102 and any unlisted page falls back to
		/// 117.
		/// </summary>
		protected override int miGetCatalog()
		{
			if (treeData.Focused || lvNavigator.Focused)
				return 117;
			else
				switch (fiSelectedPage)
				{
					case 101:
						return 108;
					case 102:
						return 110;
					case 103:
						return 102;
					case 104:
						return 119;
					default:
						return 117;
				}
		}

		/// <summary>
		/// EndUpdate sits in finally so the tree resumes redrawing even if building throws.
		/// </summary>
		private void mCreateTopologyTree()
		{
			treeData.BeginUpdate();
			try
			{
				// Recreating the root clears the whole tree first, so any previously bound device
				// and part nodes are dropped too.
				moCreateRootLogicalNode();
				TreeViewUtils.gBuildTreeView(Globals.poTopology.poRootItems, moGetRootLogicalNode().Nodes, "" );
			}
			finally
			{
				treeData.EndUpdate();
			}
		}

		/// <summary>
		/// The root is always the node at index 0; null means the tree has not been built, and
		/// callers that use .Nodes on the result assume it has.
		/// </summary>
		private TreeNode moGetRootLogicalNode()
		{
			if( treeData.Nodes.Count == 0 )
				return null;

			return treeData.Nodes[0];
		}

		private TreeNode moCreateRootLogicalNode()
		{
			treeData.Nodes.Clear();
			TreeNode oNode = new TreeNode( Globals.poProject.psName, IconManagers.oSmall.iDefaultSmallTopologyRootIconIndex, IconManagers.oSmall.iDefaultSmallTopologyRootIconIndex );
			// The null Tag marks the root as not a TopologyItem, so callers reading Tag as
			// TopologyItem treat the root like no parent and get top-level definitions.
			oNode.Tag = null;
			treeData.Nodes.Add( oNode );
			return oNode;
		}

		/// <summary>
		/// Each device is placed under the node whose GUID equals psLocation; each active part is
		/// placed separately by psLogicalLocation, so a part may land under a different node than
		/// its device. Unmatched devices or parts get no node.
		/// </summary>
		private void mBindDeviceAndPartsToTopologyTree()
		{
			treeData.BeginUpdate();
			try
			{
				foreach (Device oDevice in Globals.poDevices)
				{
					TreeNode oNode = TreeViewUtils.goGetTopoNodeByGuidStr(moGetRootLogicalNode().Nodes, oDevice.psLocation);
					if (oNode != null)
						this.mAddDeviceToTopology(oNode, oDevice, false);

					foreach (DevicePart oPart in oDevice.poDeviceParts.poPartsList)
					{
						if (!oPart.pbActive)
							continue;

						TreeNode oPartNode = TreeViewUtils.goGetTopoNodeByGuidStr(moGetRootLogicalNode().Nodes, oPart.psLogicalLocation);
						if (oPartNode != null)
							TreeViewUtils.goCreatePartNode(treeData, oPartNode, oPart, false);
					}
				}
			}
			finally
			{
				treeData.EndUpdate();
			}
		}

		/// <summary>
		/// Returns the new node, or null when no child type is allowed or the dialog is cancelled.
		/// A null parent and the root both resolve to a null parent definition, so both offer
		/// top-level types.
		/// </summary>
		private TreeNode moAddTreeViewNode(TreeNode oParent)
		{
			TopologyItem oParentDef = null;
			if (oParent != null)
				oParentDef = oParent.Tag as TopologyItem;

			TopologyItemList oDefList = TopologyDef.goGetDefinitionNodesByParent(oParentDef);

			if (oDefList == null || oDefList.Count == 0)
			{
				// The message names the tree's currently selected node.
				Messages.MsgInfo(string.Format(fsNoTopologyChildNode, treeData.SelectedNode.Text));
				return null;
			}

			frmEditTopology oEditTopology = new frmEditTopology();
			try
			{
				// A new item: no existing item, type always editable, no devices to consider.
				oEditTopology.gPassObject(oDefList, null, true, false);
				if (!oEditTopology.gbShowDialog(this))
					return null;

				TreeNode oNewNode = new TreeNode(oEditTopology.edtName.Text);
				// The type combo holds TopologyItem definitions; the chosen one becomes the new
				// item's type under the parent definition.
				TopologyItem oItem = Globals.poTopology.goAppend(oEditTopology.edtName.Text, (TopologyItem)oEditTopology.cmbType.Items[oEditTopology.cmbType.SelectedIndex], oParentDef, null);
				oNewNode.Tag = oItem;
				if (oParent != null)
				{
					TreeViewUtils.gSetNodeIcon(oNewNode, oItem);
					// Insert at index 0 puts the new node first among its siblings.
					oParent.Nodes.Insert(0, oNewNode);
					oParent.Expand();
				}
				else
				{
					TreeViewUtils.gSetNodeIcon(oNewNode, oItem);
					moGetRootLogicalNode().Nodes.Insert(0, oNewNode);
					moGetRootLogicalNode().Expand();
				}

				// Notifies the topology change with the new GUID, updates the link detail view,
				// then marks the project changed before selecting the node.
				mCheckInvokeTopologyChanged(EnumTopologyAction.atcTopologyInsert, (oNewNode.Tag as TopologyItem).psGuid, null, null);
				fofrmDetailLink.gLocationUpdated(oEditTopology.edtName.Text);
				mProjectChanged();
				treeData.SelectedNode = oNewNode;
				return oNewNode;
			}
			finally
			{
				// The dialog is disposed on every path, including the cancel return.
				if (oEditTopology != null)
					oEditTopology.Dispose();
			}
		}

		/// <summary>
		/// Matches by GUID and only rewrites the cached display text; inactive parts are updated as
		/// well since no pbActive check is made.
		/// </summary>
		private void mUpdateDevicesLocation(string sOldLocationGuid, string sNewLocationText)
		{
			foreach (Device oDevice in Globals.poDevices)
			{
				if (oDevice.psLocation == sOldLocationGuid)
					oDevice.psLocationText = sNewLocationText;

				foreach (DevicePart oPart in oDevice.poDeviceParts.poPartsList) 
				{
					if (oPart.psLogicalLocation == sOldLocationGuid)
						oPart.psLogicalLocationText = sNewLocationText;
				}
			}
		}

		/// <summary>
		/// Looks only at devices' psLocation, not at parts, and returns on the first match.
		/// </summary>
		private bool mbAnyDevice(TopologyItem oSelectedTopology)
		{
			string sGuid = oSelectedTopology.psGuid;
			foreach (Device oDev in Globals.poDevices)
				if (oDev.psLocation == sGuid) 
					return true;

			return false;
		}

		private TreeNode moEditTreeViewNode(TreeNode oNode)
		{
			// Without update access the method returns null before any dialog is shown.
			if (!mbCheckActionAccess(EnumActionAccess.aacTopologyUpdate))
				return null;

			TreeNode oParentNode = oNode.Parent;
			TopologyItem oParentDef = null;
			TopologyItem oItem = null;
			if (oParentNode != null)
				oParentDef = oParentNode.Tag as TopologyItem;

			oItem = oNode.Tag as TopologyItem;

			TopologyItemList oDefList = TopologyDef.goGetDefinitionNodesByParent(oParentDef);

			frmEditTopology oEditTopology = new frmEditTopology();
			try
			{
				// The type may change only on a leaf; for example a node with one child node keeps
				// its type and only its name can be edited.
				bool bCanEditType = oNode.Nodes.Count == 0;
				bool bAnyDevice = mbAnyDevice(oItem);
				oEditTopology.edtName.Text = oNode.Text;
				oEditTopology.gPassObject(oDefList, oItem, bCanEditType, bAnyDevice);
				if (!oEditTopology.gbShowDialog(this))
					return null;

				oNode.Text = oEditTopology.edtName.Text;
				if (bCanEditType)
				{
					TopologyItem oUpdateItem = oNode.Tag as TopologyItem;
					TopologyItem oNewDef = (TopologyItem)oEditTopology.cmbType.Items[oEditTopology.cmbType.SelectedIndex];
					// The item keeps its GUID and takes the chosen definition's psTopologyDef.
					oUpdateItem.gChangeType(oNewDef.psTopologyDef);
					string sEditText = oNode.Text;
					oUpdateItem.psText = sEditText;
					// In this branch location texts and the device list are refreshed only when
					// some device sits on the node; the other branch refreshes them
					// unconditionally.
					if (bAnyDevice)
					{
						mUpdateDevicesLocation(oUpdateItem.psGuid, sEditText);
						fofrmDeviceViews.gRefreshDeviceList();
					}
				
					TreeViewUtils.gSetNodeIcon(oNode, oUpdateItem);
				}
				else
				{
					string sEditText = oNode.Text;
					TopologyItem oUpdateItem = oNode.Tag as TopologyItem;
					oUpdateItem.psText = sEditText;
					mUpdateDevicesLocation(oUpdateItem.psGuid, sEditText);
					fofrmDeviceViews.gRefreshDeviceList();
				}

				// Same notification order as in moAddTreeViewNode, using the edited item's GUID.
				mCheckInvokeTopologyChanged(EnumTopologyAction.atcTopologyUpdate, (oNode.Tag as TopologyItem).psGuid, null, null);
				fofrmDetailLink.gLocationUpdated(oEditTopology.edtName.Text);
				mProjectChanged();
				treeData.SelectedNode = oNode;
				return oNode;
			}
			finally
			{
				if (oEditTopology != null)
					oEditTopology.Dispose();
			}
		}

		/// <summary>
		/// Creates the lock and unlock entries for the security button popup with the current menu
		/// texts and lock icons; mLocalize also localizes these two items.
		/// </summary>
		private void mBuildSecurityButtonMenu()
		{
			miSecurityButtonLock = 
				new Quabemex.Components.IconMenuItem(
				miToolsSecurityLock.Text, 
				new System.EventHandler(miSecurityButtonLock_Click), 
				IconManagers.oSmall.poLock);

			miSecurityButtonUnlock = 
				new Quabemex.Components.IconMenuItem(
				miToolsSecurityUnlock.Text, 
				new System.EventHandler(miSecurityButtonUnlock_Click), 
				IconManagers.oSmall.poUnlock);

			popSecurityButton.MenuItems.Add(miSecurityButtonLock);
			popSecurityButton.MenuItems.Add(miSecurityButtonUnlock);
		}

		/// <summary>
		/// Ignored when nothing is selected or the node is not a part; otherwise flips the part's
		/// fixed-view flag and refreshes both the part views and the link diagram so they show the
		/// new state.
		/// </summary>
		private void miTreePartsFixedToggle_Click(object sender, System.EventArgs e)
		{
			TreeNode oNode = treeData.SelectedNode;
			if (oNode == null)
				return;

			if (!(oNode.Tag is DevicePart))
				return;

			DevicePart oPart = oNode.Tag as DevicePart;
			oPart.pbFixedView = !oPart.pbFixedView;
			this.fofrmDeviceViews.gRefreshParts();
			Devices.CApplication.poApp.gRefreshLinkDiagram();
		}
	}
}
