/*
 * Part of the main window that handles drag and drop in the topology tree, builds the docked
 * detail panels and the toolbar, and runs the project lifecycle, topology templates, view
 * switching and device connect/disconnect commands. A drop is handled by its payload type (tree
 * node, list item, or part/device list), and a move updates both the TreeView and the model
 * objects held in Globals before mCheckInvokeTopologyChanged and mProjectChanged are called. Most
 * commands first call mbCheckActionAccess and return when access is denied. Project state is
 * shared through Globals.poProject, Globals.poDevices and Globals.poTopology, and fsErrorMessages
 * gathers load errors that are shown and then cleared. fiSelectedPage holds the active page, with
 * values 101 to 105 set by the view menu handlers.
 */
namespace ExConfig
{
      using System;
      using System.Drawing;
      using System.Collections;
      using System.Data;
      using System.IO;
      using System.Windows.Forms;

      using Devices;
      using Quabemex;

      using Devices.Diagnostic;

      using AxSHDocVw;




      public partial class frmMain : Quabemex.frmBasic, Devices.IApplication
      {


            #region TreeView events

            /// <summary>
            /// Moves oNode to sit next to oDropNode among oDropNode's siblings. For a topology item
            /// it also reorders the model, and for a part it reports a position change or a move.
            /// It always finishes by marking the project changed. A null oNode returns at once, so
            /// nothing is removed or reported.
            /// </summary>
            private void mChangePosition(TreeNode oNode, TreeNode oDropNode)
            {
                  if (oNode == null) return;
                  // The old index must be read before Remove(), because after removal the node no
                  // longer has a position among the siblings.
                  int siOldIndex = oNode.Index;
                  oNode.Remove();
                  int siNewPosition;
                  // Worked example with siblings A(0), B(1), C(2), D(3). Dragging A onto C: after
                  // A is removed, C has index 1, and 0 <= 1 gives position 2, so the order becomes
                  // B, C, A, D. Dragging D onto B: B keeps index 1, 3 <= 1 is false, so D goes to
                  // position 1 and the order becomes A, D, B, C.
                  if (siOldIndex <= oDropNode.Index)      //after drag&drop oDropNode has new index, which dpends on place where draggeditem was places, so index has to be corrected
                        siNewPosition = oDropNode.Index + 1;
                  else
                        siNewPosition = oDropNode.Index;
                  // Only topology items have a model order that must be kept in step with the
                  // tree. Other nodes only change their place in the TreeView here.
                  if (oNode.Tag is TopologyItem)
                  {      //new position is set according previously get index
                        // The model is reordered with the same index that is used for the tree
                        // insertion on the next line, so the topology level and the node
                        // collection keep the same order.
                        Globals.poTopology.gChangePositionInLevel(siNewPosition, oNode.Tag as TopologyItem);
                        oDropNode.Parent.Nodes.Insert(siNewPosition, oNode);
                        // The notification is keyed by the GUID of the parent topology item, which
                        // is the level whose child order changed.
                        mCheckInvokeTopologyChanged(EnumTopologyAction.atcTopologyPosition, (oDropNode.Parent.Tag as TopologyItem).psGuid, null, null);
                  }
                  else
                        oDropNode.Parent.Nodes.Insert(siNewPosition, oNode);



                  // Part notifications are sent only when both the dragged node and the drop node
                  // carry DevicePart tags. A topology item dropped onto a part does not reach this
                  // branch.
                  if (oNode.Tag is DevicePart && oDropNode.Tag is DevicePart)
                  {
                        // Both parts are cast here, but only oPart is passed on, as the moved part
                        // of an atcPartMove notification.
                        DevicePart oPart = oNode.Tag as DevicePart;
                        DevicePart oDropPart = oDropNode.Tag as DevicePart;

                        string sOldLocation = (oNode.Parent.Tag as TopologyItem).psGuid;
                        string sNewLocation = (oDropNode.Parent.Tag as TopologyItem).psGuid;

                        if (sOldLocation == sNewLocation)
                              mCheckInvokeTopologyChanged(EnumTopologyAction.atcPartPosition, sOldLocation, null, null);
                        else
                              mCheckInvokeTopologyChanged(EnumTopologyAction.atcPartMove, sNewLocation, oPart, sOldLocation);
                  }




                  // Called on every path past the null check, whatever the kind of node that was
                  // moved.
                  mProjectChanged();
            }


            /// <summary>
            /// Handles a drop on the tree. It finds the node under the cursor, then branches on the
            /// dragged data: a TreeNode is repositioned or reparented, a ListViewItem holding a
            /// part is added as a new part node, and a DevicePartList or DeviceList places many
            /// parts under a topology item at once.
            /// </summary>
            private void treeData_DragDrop(object sender, DragEventArgs e)
            {
                  //point where the current start is done
                  Point pTargetPoint = new Point(e.X, e.Y);
                  // DragEventArgs gives screen coordinates, so they must be turned into tree
                  // client coordinates before GetNodeAt can hit-test them.
                  pTargetPoint = treeData.PointToClient(pTargetPoint);


                  //Get TreeViewNode and changed node for DropOver
                  TreeNode oDropTarget = treeData.GetNodeAt(pTargetPoint.X, pTargetPoint.Y);
                  // A drop on empty space in the tree, where no node is hit, is ignored.
                  if (oDropTarget == null) return;

                  if (e.Data.GetDataPresent(typeof(TreeNode)) == true)
                  {
                        // Payload formats are tested in a fixed order (TreeNode, then
                        // ListViewItem, then part/device lists), so the first format found in the
                        // data object decides the branch.
                        TreeNode oDraggedNode = (TreeNode)e.Data.GetData(typeof(TreeNode));

                        #region drag tree node
                        // A topology item is only reordered among the drop target's siblings. It
                        // is never reparented by this branch.
                        if (oDraggedNode.Tag is TopologyItem)
                        {
                              if (!mbCheckActionAccess(EnumActionAccess.aacTopologyPlace)) return;

                              // The node is removed before the target index is read. The item
                              // therefore goes in at the target's index after removal, which
                              // places it in front of the target, and the model and tree receive
                              // the same index.
                              oDraggedNode.Remove();
                              Globals.poTopology.gChangePositionInLevel(oDropTarget.Index, oDraggedNode.Tag as TopologyItem);
                              oDropTarget.Parent.Nodes.Insert(oDropTarget.Index, oDraggedNode);

                              mCheckInvokeTopologyChanged(EnumTopologyAction.atcTopologyPosition, (oDropTarget.Parent.Tag as TopologyItem).psGuid, null, null);
                              mProjectChanged();
                        }
                        #endregion
                        #region drag device
                        else
                        {
                              // Each node kind has its own access right. When the right is
                              // missing, the method returns before the tree is changed.
                              if (oDraggedNode.Tag is Device && !mbCheckActionAccess(EnumActionAccess.aacDevicePlace)) return;

                              if (oDraggedNode.Tag is DevicePart && !mbCheckPartAccessPlace(oDraggedNode.Tag as DevicePart)) return;
                              // remove node from one parent and adds it to the selected one
                              oDraggedNode.Remove();

                              // Dropping on a topology item makes the dragged node that item's
                              // last child. Dropping on a device or part node inserts it before
                              // that node in the target's parent.
                              if (oDropTarget.Tag is TopologyItem)
                                    oDropTarget.Nodes.Add(oDraggedNode);
                              else
                                    oDropTarget.Parent.Nodes.Insert(oDropTarget.Index, oDraggedNode);


                              // chang location of the device
                              if (oDraggedNode.Tag is Device)
                              {
                                    Device oDevice = oDraggedNode.Tag as Device;
                                    // The device takes its location from its new parent topology
                                    // node: the GUID is stored and the node text is kept as
                                    // display text.
                                    oDevice.psLocation = (oDraggedNode.Parent.Tag as TopologyItem).psGuid;
                                    oDevice.psLocationText = oDraggedNode.Parent.Text;
                              }
                              else if (oDraggedNode.Tag is DevicePart)
                              {
                                    DevicePart oPart = oDraggedNode.Tag as DevicePart;

                                    // The part's logical location is compared with the new
                                    // parent's GUID to tell a move to another topology item from a
                                    // reorder within the same one.
                                    string sNewLogicalLocation = (oDraggedNode.Parent.Tag as TopologyItem).psGuid;
                                    if (sNewLogicalLocation != oPart.psLogicalLocation)
                                    {
                                          // The old location has to be saved before
                                          // psLogicalLocation is overwritten, because the
                                          // atcPartMove notification carries both the new and the
                                          // old location.
                                          string sOldLocation = oPart.psLogicalLocation;

                                          oPart.psLogicalLocationText = oDraggedNode.Parent.Text;
                                          oPart.psLogicalLocation = sNewLogicalLocation;
                                          mCheckInvokeTopologyChanged(EnumTopologyAction.atcPartMove, sNewLogicalLocation, oPart, sOldLocation);
                                    }
                                    else
                                          mCheckInvokeTopologyChanged(EnumTopologyAction.atcPartPosition, sNewLogicalLocation, oPart, null);
                              }


                              // The moved node is selected and the detail view is refreshed, so
                              // the panel shows the object that was just placed.
                              treeData.SelectedNode = oDraggedNode;
                              mUpdateDetailOfSelectedNode();
                              mProjectChanged();
                        }
                        #endregion
                  }
                  else
                        if (e.Data.GetDataPresent(typeof(ListViewItem)) == true)
                  {
                        #region drag list item
                        // A list item comes from the device list view. Its tag decides which
                        // access check applies.
                        ListViewItem oSelected = (ListViewItem)e.Data.GetData(typeof(ListViewItem));
                        if (oSelected.Tag is Device)
                        {
                              if (!mbCheckActionAccess(EnumActionAccess.aacDevicePlace)) return;
                              Device oDevice = (Device)oSelected.Tag;
                        }
                        else if (oSelected.Tag is DevicePart)
                        {
                              if (!mbCheckPartAccessPlace(oSelected.Tag as DevicePart)) return;
                              DevicePart oPart = (DevicePart)oSelected.Tag;
                              // When the part's owning device is not yet in the project device
                              // list (IndexOf returns -1), it is added first, so the placed part
                              // always belongs to a device the project holds.
                              int siRelation = Globals.poDevices.IndexOf(oPart.poOwner);
                              if (siRelation == -1) Globals.poDevices.giAddDevice(oPart.poOwner);



                              // The new node is created under the drop target. Its parent's GUID
                              // is then read back and used as the location in the move
                              // notification, which is sent with no old location.
                              TreeNode oNewNode = TreeViewUtils.goCreatePartNode(treeData, oDropTarget, oPart, true);
                              treeData.SelectedNode = oNewNode;
                              string sLocation = (oNewNode.Parent.Tag as TopologyItem).psGuid;
                              mCheckInvokeTopologyChanged(EnumTopologyAction.atcPartMove, sLocation, oPart, null);
                        }
                        mUpdateDetailOfSelectedNode();
                        mProjectChanged();
                        #endregion
                  }
                  else
                        if (e.Data.GetDataPresent(typeof(DevicePartList)) || e.Data.GetDataPresent(typeof(DeviceList)))
                  {
                        #region drag DevicePartList
                        // Stays null when neither list type is present. The check after both
                        // branches then ends the drop.
                        DevicePartList oDevicesToPlace = null;

                        if (e.Data.GetDataPresent(typeof(DevicePartList)))
                              oDevicesToPlace = (DevicePartList)e.Data.GetData(typeof(DevicePartList));

                        // When a DeviceList is present it is tested after the DevicePartList and
                        // replaces it. The user must confirm, and the list is reduced to active
                        // parts by moGetActiveParts.
                        if (e.Data.GetDataPresent(typeof(DeviceList)))
                        {
                              if (!mbMsgYN(string.Format(fsMsgPlacePartsOfSelectedDevicesIntoTopology, oDropTarget.Text))) return;
                              oDevicesToPlace = moGetActiveParts((DeviceList)e.Data.GetData(typeof(DeviceList)));
                        }
                        if (oDevicesToPlace == null) return;

                        // Counts the parts that passed the access check, including ones skipped
                        // later because they already sit at the target. Example: for 5 parts with
                        // 2 denied, the count ends at 3.
                        int siPartWasPlaced = 0;
                        // Every part in this drop goes to the same topology item, the drop target.
                        string sNewLocationGuid = (oDropTarget.Tag as TopologyItem).psGuid;// Place to where the devices are moving

                        foreach (DevicePart oDevPart in oDevicesToPlace)
                        {
                              // A part without the placement right is skipped and not counted, and
                              // the loop continues with the next part.
                              if (!mbCheckPartAccessPlace(oDevPart)) continue;
                              siPartWasPlaced++;
                              int siDeviceRelation = Globals.poDevices.IndexOf(oDevPart.poOwner);
                              if (siDeviceRelation == -1) Globals.poDevices.giAddDevice(oDevPart.poOwner);


                              // The old location has to be read before the part is moved, because
                              // the notification reports both locations.
                              string sOldLocationGuid = oDevPart.psLogicalLocation;//Old Location is needed to conform change place

                              // A part already at the target location is counted as placed but is
                              // neither moved nor reported.
                              if (sOldLocationGuid == sNewLocationGuid) continue;
                              TreeNode oNewNode = TreeViewUtils.goMovePartInTreeTargetNode(treeData, oDevPart.psLogicalLocation, oDropTarget, oDevPart);
                              mCheckInvokeTopologyChanged(EnumTopologyAction.atcPartMove, sNewLocationGuid, oDevPart, sOldLocationGuid);
                        }

                        // After a bulk placement the drop target is selected, and the device views
                        // reload their parts so any change in placement is shown.
                        treeData.SelectedNode = oDropTarget;
                        fofrmDeviceViews.gRefreshParts();


                        // A warning is given only when some parts were refused and the list had
                        // more than one entry. Example: 3 placed of 5 gives the warning with 3 and
                        // 5. A single refused part gives no warning, and an empty list gives 0 of
                        // 0 with no warning.
                        if ((siPartWasPlaced != oDevicesToPlace.Count) && (oDevicesToPlace.Count != 1))
                              mMsgWarning(string.Format(fsMsgNotAllItemsPlaced, siPartWasPlaced, oDevicesToPlace.Count));

                        // The project is marked changed only when at least one part passed the
                        // access check.
                        if (siPartWasPlaced > 0)
                              mProjectChanged();
                        #endregion
                  }
            }


            /// <summary>
            /// Builds a new part list from every part of every given device, in device order and
            /// then in part order. Module parts without module data and inactive parts are left
            /// out. An empty device list gives an empty list, not null.
            /// </summary>
            private DevicePartList moGetActiveParts(DeviceList oDevices)
            {
                  DevicePartList oList = new DevicePartList();
                  foreach (Device oDev in oDevices)
                        foreach (DevicePart oPart in oDev.poDeviceParts.poPartsList)
                        {
                              // A part that reports itself as a module but has no module data is
                              // skipped before the active flag is checked.
                              if (oPart.gbIsModule() && oPart.poModuleData == null)
                                    continue;
                              if (!oPart.pbActive)//part is active and suports usage in logical structure
                                    continue;
                              oList.Add(oPart);
                        }

                  return oList;
            }

            /// <summary>
            /// Maps a part kind to the action right needed to place it. Modules, actions and
            /// redundancy parts each have their own right, and any other kind may be placed without
            /// a check.
            /// </summary>
            private bool mbCheckPartAccessPlace(DevicePart oPart)
            {
                  switch (oPart.peKind)
                  {
                        case PartKinds.pkModule:
                              return mbCheckActionAccess(EnumActionAccess.aacDeviceModulePlace);
                        case PartKinds.pkAction:
                              return mbCheckActionAccess(EnumActionAccess.aacDeviceActuatorPlace);
                        case PartKinds.pkRedundancy:
                              return mbCheckActionAccess(EnumActionAccess.aacRedundancyPlace);
                        default:
                              return true;
                  }
            }

            #endregion

            #region Other methods
            /// <summary>
            /// Creates the detail forms and docks their pnlContainer panels into this window. The
            /// device views form must be created first, because the link and diagnostic forms
            /// receive it in their constructors.
            /// </summary>
            private void mCreateDetails()
            {
                  fofrmDeviceViews = new frmDeviceViews();
                  // The device views form gets a reference back to this main window before its
                  // panel is docked.
                  fofrmDeviceViews.gPassMainForm(this);

                  fofrmDeviceViews.pnlContainer.Dock = DockStyle.Fill;
                  pnlDeviceViews.Controls.Add(fofrmDeviceViews.pnlContainer);


                  // The handler is attached to the embedded list view and then called once by hand
                  // with null event arguments, so the state that depends on the selection matches
                  // the list from the start.
                  fofrmDeviceViews.lvwDevices.SelectedIndexChanged += new EventHandler(lvwDevices_SelectedIndexChanged);
                  lvwDevices_SelectedIndexChanged(this, null);


                  // User detail
                  fofrmDetailUser = new frmDetailUser(this);
                  // The user, link, diagnostic and global log panels all share pnlContainers and
                  // begin hidden. Each is hidden before it is added to the container.
                  fofrmDetailUser.pnlContainer.Visible = false;
                  pnlContainers.Controls.Add(fofrmDetailUser.pnlContainer);
                  fofrmDetailUser.pnlContainer.Dock = DockStyle.Fill;

                  // Diagram
                  fofrmDetailLink = new frmDetailLink(fofrmDeviceViews, treeData);
                  fofrmDetailLink.pnlContainer.Visible = false;
                  pnlContainers.Controls.Add(fofrmDetailLink.pnlContainer);
                  fofrmDetailLink.pnlContainer.Dock = DockStyle.Fill;

                  // Diagnostic
                  fofrmDetailDiagnostic = new frmDetailDiagnostic(fofrmDeviceViews);
                  fofrmDetailDiagnostic.pnlContainer.Visible = false;
                  pnlContainers.Controls.Add(fofrmDetailDiagnostic.pnlContainer);
                  fofrmDetailDiagnostic.pnlContainer.Dock = DockStyle.Fill;

                  // Login / Logout
                  fofrmDetailGlobalLog = new frmDetailGlobalLog();
                  fofrmDetailGlobalLog.pnlContainer.Visible = false;
                  pnlContainers.Controls.Add(fofrmDetailGlobalLog.pnlContainer);
                  fofrmDetailGlobalLog.pnlContainer.Dock = DockStyle.Fill;
            }

            /// <summary>
            /// Assigns toolbar button images from the shared icon list, then appends the lock and
            /// unlock images and records the index of each.
            /// </summary>
            private void mPrepareToolBar()
            {
                  btnToolNew.ImageIndex = Globals.poIcons.giIconInsert;
                  btnToolOpen.ImageIndex = Globals.poIcons.giIconEdit;
                  btnToolSave.ImageIndex = Globals.poIcons.giIconSave;

                  btnToolScan.ImageIndex = Globals.poIcons.giIconDeviceScan;
                  btnToolProgram.ImageIndex = Globals.poIcons.giIconDeviceProgram;
                  btnToolDeleteDevice.ImageIndex = Globals.poIcons.giIconDelete;

                  btnToolReport.ImageIndex = Globals.poIcons.giIconReportCreate;
                  btnToolReportArchive.ImageIndex = Globals.poIcons.giIconReportOpen;
                  btnToolRediscovery.ImageIndex = Globals.poIcons.giIconRediscovery;

                  Globals.poIcons.poImageList.Images.Add(Devices.IconManagers.oSmall.poLock);
                  // The index is Count - 1 read right after Add, so each image's position is taken
                  // before the next Add. Example: with 40 images already present, lock gets index
                  // 40 and unlock gets 41.
                  fiLockIconIndex = Globals.poIcons.poImageList.Images.Count - 1;

                  Globals.poIcons.poImageList.Images.Add(Devices.IconManagers.oSmall.poUnlock);
                  fiUnlockIconIndex = Globals.poIcons.poImageList.Images.Count - 1;

                  // The security button starts with the lock image.
                  btnToolSecurity.ImageIndex = fiLockIconIndex;

                  // The toolbar's image list is set after the two additions, so it includes the
                  // lock and unlock images.
                  toolbar.ImageList = Globals.poIcons.poImageList;
            }

            #region project handling
            /// <summary>
            /// Shows the collected fsErrorMessages text in a modal message dialog. The using block
            /// disposes the dialog when it closes.
            /// </summary>
            private void mShowErrDlg()
            {
                  using (frmMessage oErrDlg = new frmMessage())
                  {

                        oErrDlg.gAddMessage(fsErrorMessages);
                        oErrDlg.gbShowDialog(this);
                  }
            }
            /// <summary>
            /// Shows load errors, if any, under a header naming the project, and then always clears
            /// the buffer so errors from one load do not carry into the next. Example: for "a.prj"
            /// the text starts with "[a.prj]" followed by a line break.
            /// </summary>
            private void mCheckErrorMessages(string sProjectName)
            {
                  if (fsErrorMessages != "")
                  {
                        fsErrorMessages = string.Format("[{0}]{1}", sProjectName, "\r\n") + fsErrorMessages;
                        mShowErrDlg();
                  }
                  fsErrorMessages = "";
            }

            #endregion project handling

            /// <summary>
            /// Startup sequence. The window is styled first and any pending errors are shown. An
            /// empty project is then created without a dialog, and the last project named in the
            /// desktop settings is loaded. When that fails, the user may open the autosave file or
            /// create a new project.
            /// </summary>
            private void frmMain_Load(object sender, EventArgs e)
            {
                  this.Icon = Globals.poMainIcon;

                  pnlLogo.BackColor = Globals.poToolbarColor;
                  imgLogo.Image = Globals.poToolbarImage;
                  // The logo box is made 20 pixels wider than its image.
                  imgLogo.Width = imgLogo.Image.Width + 20;
                  imgLogo.Refresh();

                  Briritor.Data.Desktop oDesktop = Globals.goDesktops.poActive;

                  // Errors collected before the form loaded are shown and cleared here, so they
                  // are not mixed with the project load errors below.
                  if (fsErrorMessages != "")
                        mShowErrDlg();
                  fsErrorMessages = "";

                  // Nachste Projekt laden oder ein neuer Projekt erzaugen
                  bool bChanged = false;
                  string sAutoSaveFilename = null;

                  // Called with false, so no dialog is shown and no close is asked. The window
                  // always has an empty project before any file is loaded.
                  mbProjectNew(false);
                  // The last project path comes from the active desktop settings. An empty string
                  // means none was stored.
                  string sFilename = oDesktop.gsReadString(csDSKProject, csDSKProjectLast, "");
                  bool bOpenOK = false;
                  if (sFilename != "")
                  {
                        bOpenOK = mbProjectLoadFromFile(sFilename, null);
                        mCheckErrorMessages(sFilename);
                  }

                  //  Only if Project was not defined or was not possible to open
                  if ((!bOpenOK) && mbCheckActionAccess(EnumActionAccess.aacProjectOpen))
                  {
                        // The autosave path is only built when the normal open failed and opening
                        // is allowed. Otherwise it stays null.
                        sAutoSaveFilename = Briritor.Data.CInstallationDir.psExePath + @"PRJ\autosave.prj";
                        if (File.Exists(sAutoSaveFilename))
                              if (mbMsgYN(fsMsgAutoSaveFound))
                              {
                                    bOpenOK = mbProjectLoadFromFile(sAutoSaveFilename, null);
                                    // A project loaded from autosave is treated as changed, so it
                                    // is saved under a new name below.
                                    bChanged = bOpenOK;
                                    mCheckErrorMessages(sAutoSaveFilename);
                              }
                  }

                  // The window starts in the not connected state.
                  mSwitchConnectedStatus(false, null);

                  if (Globals.poOptions.pbShowTipsOnStart)
                  {
                        // Refreshing before the tips dialog paints the main window behind it.
                        this.Refresh();
                        frmTips.gShowDialog();
                  }

                  // Pokud se nepodarilo otevrit zadny projekt, zalozit novy
                  if ((!bOpenOK) && mbCheckActionAccess(EnumActionAccess.aacProjectNew))
                        bChanged = mbProjectNew(true);

                  if (bChanged)
                  {
                        // The file name is cleared so that mbProjectSave goes through the Save As
                        // path and asks for a name.
                        Globals.poProject.psFileName = null;
                        mProjectChanged();
                        mUpdateProjectInfo();
                        if (!mbProjectSave(false, null))
                        {
                              // If Save As fails, the project name goes back to the autosave path,
                              // which is null when the autosave branch was not entered.
                              Globals.poProject.psFileName = sAutoSaveFilename;
                              mUpdateProjectInfo();
                        }
                  }

                  // For an administrator, a warning is shown, the users page is opened and the
                  // add-user step in the user detail is started.
                  if (UserInformation.pbAdmin == true)
                  {
                        mMsgWarning(Briritor.Data.Localizer.gsText(1000, 234));
                        miViewActualModeUsers_Click(null, null);
                        fofrmDetailUser.gAddUser();
                  }




            }






            /// <summary>
            /// Adds a topology node under the selected node. A selected node whose Tag is null is
            /// treated as no selection, and null is passed to moAddTreeViewNode.
            /// </summary>
            private void miTreeAddItem_Click(object sender, EventArgs e)
            {
                  if (!mbCheckActionAccess(EnumActionAccess.aacTopologyInsert)) return;
                  TreeNode oNode = null;
                  if (treeData.SelectedNode != null)
                  {
                        oNode = treeData.SelectedNode;
                        if (oNode.Tag == null)
                              oNode = null;
                  }
                  moAddTreeViewNode(oNode);
            }

            private void miTreeExpand_Click(object sender, EventArgs e)
            {
                  treeData.ExpandAll();
            }

            /// <summary>
            /// Replaces the topology with a template. If the template cannot be loaded it returns
            /// false with nothing else changed. Otherwise all links are removed, device locations
            /// and graph positions are cleared, the tree is rebuilt and listeners are notified.
            /// </summary>
            private bool mbLoadTopologyTpl(string sFilename)
            {

                  if (!Globals.poTopology.gbLoadFromTemplate(sFilename)) return false;

                  // Removes the first link over and over while the controller reports a positive
                  // count, then passes the resulting list to the diagnostic data.
                  while (Globals.poLinkControler.giCount() > 0)
                        Globals.poLinkControler.gRemoveLink(Globals.poLinkControler[0]);
                  DiagnosticData.gUpdateLinks(Globals.poLinkControler.poList);

                  mClearDeviceLocations();
                  Globals.poGraphPos.Clear();
                  mCreateTopologyTree();
                  // The template notification carries no location, part or old location, because
                  // the whole topology was replaced.
                  mCheckInvokeTopologyChanged(EnumTopologyAction.atcTopologyTemplate, null, null, null);

                  if (Globals.poOptions.pbExpandTopologyAfterOpen) treeData.ExpandAll();
                  fofrmDeviceViews.gDisplayDeviceFromList(fofrmDeviceViews.lvwDevices, Globals.poDevices);
          
                
                  
                  return true;
            }


            /// <summary>
            /// True as soon as any part of any project device has logical location text. It returns
            /// false for an empty device list.
            /// </summary>
            private bool mbIsSomeDevicePlaced()
            {
                  foreach (Device oDevice  in Globals.poDevices)
                        foreach (DevicePart oPart in oDevice.poDeviceParts.poPartsList)
                              if (oPart.psLogicalLocationText != null)
                                    return true;
                  return false;
            }

            /// <summary>
            /// Refreshes icons starting from the first root node only. An empty tree is skipped.
            /// </summary>
            private void mUpdateTreeIcons()
            {
                  if (treeData.Nodes.Count>0)
                  {
                        TreeNode oRoot = treeData.Nodes[0];
                        TreeViewUtils.gRefreshNodesIcon(oRoot);
                  }
            }

            /// <summary>
            /// Loads a topology template after confirmation. Only one question is asked: about
            /// placed devices if any part is placed, otherwise about overwriting if the logical
            /// root already has children. With neither, no question is asked.
            /// </summary>
            private void miTreeOpenTpl_Click(object sender, EventArgs e)
            {
                  if (!mbCheckActionAccess(EnumActionAccess.aacTopologyTemplateOpen)) return;



                  if (mbIsSomeDevicePlaced())
                  {
                        if (!mbMsgYN(fsMsgSomeDevicePlaced)) return;
                  }
                  else
                        if (moGetRootLogicalNode().Nodes.Count > 0)
                        if (!mbMsgYN(fsMsgTopologyOverwrite)) return;



                  using (OpenFileDialog oDialog = new OpenFileDialog())
                  {
                        oDialog.InitialDirectory = Briritor.Data.CInstallationDir.psExePath + @"TPL\";
                        // Existence checks are turned off, so the dialog may return a name for
                        // which mbLoadTopologyTpl then decides whether loading succeeds.
                        oDialog.CheckFileExists = false;
                        oDialog.CheckPathExists = false;
                        oDialog.Filter = fsTemplateFilter;
                        oDialog.FilterIndex = 0;

                        int siRes = (int)oDialog.ShowDialog(this);
                        if (siRes == (int)DialogResult.OK)
                              if (mbLoadTopologyTpl(oDialog.FileName))
                              {
                                    mProjectChanged();
                                    // After a successful load the logical root is selected.
                                    treeData.SelectedNode = moGetRootLogicalNode();
                              }
                  }
            }

            /// <summary>
            /// Saves the topology as a template file. The dialog's own overwrite prompt is turned
            /// off so that the existence check runs on the final name after the extension has been
            /// added.
            /// </summary>
            private void miTreeSaveTpl_Click(object sender, EventArgs e)
            {
                  if (!mbCheckActionAccess(EnumActionAccess.aacTopologyTemplateNew)) return;
                  using (SaveFileDialog oDialog = new SaveFileDialog())
                  {
                        oDialog.InitialDirectory = Briritor.Data.CInstallationDir.psExePath + @"TPL\";
                        oDialog.CheckFileExists = false;
                        oDialog.CheckPathExists = false;
                        oDialog.OverwritePrompt = false;
                        oDialog.Filter = fsTemplateFilter;
                        oDialog.FilterIndex = 0;

                        int siRes = (int)oDialog.ShowDialog(this);
                        if (siRes == (int)DialogResult.OK)
                        {
                              string sFileName = oDialog.FileName;

                              // A name with no extension gets ".tpl". Example: "plant" becomes
                              // "plant.tpl" before the existence check.
                              if (Path.GetExtension(sFileName) == "") sFileName += ".tpl";

                              if (File.Exists(sFileName))
                                    if (!mbMsgYN(string.Format(fsMsgFileExist, sFileName))) return;

                              // Any exception during the save is caught and shown as a warning
                              // naming the file and the exception message.
                              try
                              {
                                    mSaveTopologyTpl(sFileName);
                              }
                              catch (Exception ex)
                              {
                                    mMsgWarning(string.Format(fsErrorDuringSave, sFileName, ex.Message));
    
                              }
                        }
                  }
            }

            /// <summary>
            /// Collapses the tree, focuses it if it can be focused, selects the logical root and
            /// calls the AfterSelect handler directly with null arguments, so the detail refresh
            /// runs even when the root was already selected.
            /// </summary>
            private void miTreeCollapse_Click(object sender, EventArgs e)
            {
                  treeData.CollapseAll();
                  if (treeData.CanFocus) treeData.Focus();
                  //focus is place off the cursor in the tree
                  treeData.SelectedNode = moGetRootLogicalNode();
                  treeData_AfterSelect(treeData, null);
            }
  
            /// <summary>
            /// Shows the selected node's device properties in the link detail, with null as the
            /// second argument. It acts only when the tag is a Device.
            /// </summary>
            private void miTreeMenuDeviceProperties_Click(object sender, EventArgs e)
            {
                  TreeNode oNode = treeData.SelectedNode;
                  if (oNode.Tag is Device)
                        fofrmDetailLink.gDisplayDeviceProperties(oNode.Tag as Device, null);
            }

            private void miTreeMenuPartProperties_Click(object sender, EventArgs e)
            {
                  TreeNode oNode = treeData.SelectedNode;
                  if (oNode.Tag is DevicePart)
                        fofrmDetailLink.gDisplayPartProperties(oNode.Tag as DevicePart);
            }

            #endregion
            #region Project Handling

            /// <summary>
            /// Marks the project as saved. The tree, device and link change flags are cleared, Save
            /// is disabled and the current time is recorded as the last save.
            /// </summary>
            private void mResetChanges()
            {
                  fbTopologyTreeChanged = false;
                  Globals.poDevices.pbChanged = false;
                  Globals.poLinkControler.pbChanged = false;
                  btnToolSave.Enabled = false;
                  dtLastProjectSave = DateTime.Now;
            }


      #endregion


      #region Menu
      #region View

      /// <summary>
      /// Toggles the navigator panel, then stores the layout through mSaveDesktop.
      /// </summary>
      private void miViewShowModeList_Click(object sender, EventArgs e)
            {
                  miViewShowModeList.Checked = !miViewShowModeList.Checked;
                  pnlNavigator.Visible = miViewShowModeList.Checked;
                  mSaveDesktop();
            }

            private void miViewShowTopologyTree_Click(object sender, EventArgs e)
            {
                  miViewShowTopologyTree.Checked = !miViewShowTopologyTree.Checked;
                  // The tree and its splitter are shown only when the menu item is checked and the
                  // page is 101 or 102, the values set by the device and links mode handlers.
                  bool bShowTree = ((fiSelectedPage == 101 | fiSelectedPage == 102) && miViewShowTopologyTree.Checked);
                  pnlTree.Visible = bShowTree;
                  splTreeTabControl.Visible = bShowTree;
                  mSaveDesktop();
            }

            private void miViewActualModeDevice_Click(object sender, EventArgs e)
            {
                  fiSelectedPage = 101;
                  mSelectPageInNavigator();
            }

            private void miViewActualModeLinks_Click(object sender, EventArgs e)
            {
                  fiSelectedPage = 102;
                  mSelectPageInNavigator();
            }


            /// <summary>
            /// True only while fiSelectedPage is 102, the value set by miViewActualModeLinks_Click.
            /// </summary>
            public bool pbLinkViewMode { get { return fiSelectedPage == 102; } }

            private void miViewActualModeUsers_Click(object sender, EventArgs e)
            {
                  fiSelectedPage = 103;
                  mSelectPageInNavigator();
            }

            private void miViewActualModeDiagnostic_Click(object sender, EventArgs e)
            {
                  fiSelectedPage = 104;
                  mSelectPageInNavigator();
            }

            private void miViewActualModeGlobalLog_Click(object sender, EventArgs e)
            {
                  fiSelectedPage = 105;
                  mSelectPageInNavigator();
            }
            #endregion




            #region mInvokeEventMethod

            /// <summary>
            /// Offers the event to each device in DeviceDefs.poAvailableDevices, which is not the
            /// project device list. The boolean each call returns is ignored.
            /// </summary>
            private void mInvokeEvent(DeviceEvent eEvent, DeviceEventType eType)
            {
                  foreach (Device oDevice in DeviceDefs.poAvailableDevices)
                        oDevice.gbCheckInvokeEvent(eEvent, eType);

            }
            #endregion



            #region Project
            /// <summary>
            /// Starts a new project. With bDialog true, a candidate project is filled with the
            /// current user and the time and shown in the properties dialog. If the dialog is
            /// cancelled or the open project is not closed, it returns false with the current
            /// project kept. With bDialog false it resets at once without prompts. It returns true
            /// once the reset is done.
            /// </summary>
            private bool mbProjectNew(bool bDialog)
            {
                  CProject oNewProject = null;
                  bool bCanChangeProperty;

                  // only if dialog should be shown
                  if (bDialog)
                  {
                        // Without the new-project right the dialog opens read-only, but it is
                        // still shown.
                        bCanChangeProperty = mbCheckActionAccess(EnumActionAccess.aacProjectNew);
                        oNewProject = new CProject();
                        oNewProject.psFileName = null;
                        oNewProject.pdtCreatedDateTime = DateTime.Now;

                        oNewProject.psCreatedLogin = UserInformation.psLogin;
                        oNewProject.psCreatedSurname = UserInformation.psSurname;
                        oNewProject.psCreatedFirstname = UserInformation.psFirstName;
                        //Modification is used as well when is the project  EditProperties viewed. Modified by is filed then changed as well.
                        oNewProject.pdtModifiedDateTime = DateTime.Now;
                        oNewProject.psModifiedLogin =      UserInformation.psLogin;
                        oNewProject.psModifiedSurname =    UserInformation.psSurname;
                        oNewProject.psModifiedFirstname =  UserInformation.psFirstName;
                        oNewProject.pbDemoProject = Globals.poOptions.pbDemoModeBoot;
                        if (!mbShowPrjProperties(true, oNewProject, !bCanChangeProperty))
                              return false;
                        // if the dialog wasn't canceled, now the old project can be closed
                        if (!mbProjectClose(true,false))
                              return false;
                  }
                  
                  // The global project is reset in place, then its creation fields are set to the
                  // current user and time.
                  mClearProject();
                  gSetProjectToDemo();

                  CProject oProject = Globals.poProject;
                  oProject.psFileName = null;
                  oProject.pdtCreatedDateTime = DateTime.Now;

                  oProject.psCreatedLogin = UserInformation.psLogin;
                  oProject.psCreatedSurname = UserInformation.psSurname;
                  oProject.psCreatedFirstname = UserInformation.psFirstName;

                  // The name, description and installer are copied from the candidate only when
                  // the dialog path ran.
                  if (oNewProject != null)
                  {
                        oProject.psName = oNewProject.psName;
                        oProject.psDescription = oNewProject.psDescription;
                        oProject.poInstaller = oNewProject.poInstaller;

                        //old tree nodes are removed
                        treeData.Nodes.Clear();
                        treeData.SelectedNode = moGetRootLogicalNode();
                        mProjectChanged();
                  }

                  // A fresh logical root is created and selected after the reset, in both modes.
                  treeData.SelectedNode = moCreateRootLogicalNode();
                  mUpdateProjectInfo();

                  // A full collection is forced and pending finalizers are waited for after the
                  // old project has been cleared.
                  System.GC.Collect();
                  System.GC.WaitForPendingFinalizers();

                  // Autosave is turned back on for the new project.
                  fbDisableAutosaveForThisProject = false;
                  return true;
            }


            /// <summary>
            /// Shows the project properties dialog and returns whether it was confirmed. For an
            /// existing project, confirming also marks the project changed and refreshes the
            /// project info. For a new project the caller handles the data.
            /// </summary>
            private bool mbShowPrjProperties(bool bProjectNew, CProject oProject, bool bReadOnly)
            {
                  using (frmEditPrjProperties oFrm = new frmEditPrjProperties())
                  {
                        oFrm.gPassData(bProjectNew, oProject, bReadOnly);
                        if (oFrm.gbShowDialog(this))
                        {
                              if (!bProjectNew)
                              {
                                    mProjectChanged();
                                    mUpdateProjectInfo();
                              }
                              return true;
                        }
                        else
                              return false;
                  }
            }

            /// <summary>
            /// A new project cannot be started while connected to devices. A warning is shown
            /// instead.
            /// </summary>
            private void miProjectNew_Click(object sender, EventArgs e)
            {
                  if (!mbCheckActionAccess(EnumActionAccess.aacProjectNew)) return;
      
                  if (Globals.poDeviceHandler.pbConnected)
                        mMsgWarning(fsMsgNewProjectConnect);
                  else
                        if (!mbProjectNew(true)) { };
            }

            /// <summary>
            /// Opens a project file. This is refused while connected. The error buffer is cleared
            /// before the old project is closed so that only this load's errors are shown, and a
            /// failed load goes on to the new-project dialog.
            /// </summary>
            private void miProjectOpen_Click(object sender, EventArgs e)
            {
                  if (!mbCheckActionAccess(EnumActionAccess.aacProjectOpen)) return;
                  if (Globals.poDeviceHandler.pbConnected)
                        mMsgWarning(fsMsgNewProjectConnect);
                  else
                  {
                        using (OpenFileDialog oDialog = new OpenFileDialog())
                        {
                              oDialog.InitialDirectory = Briritor.Data.CInstallationDir.psExePath + @"PRJ\";
                              oDialog.CheckFileExists = false;
                              oDialog.CheckPathExists = false;
                              oDialog.Filter = fsProjectFilter;
                              oDialog.FilterIndex = 0;

                              if (oDialog.ShowDialog(this) != DialogResult.OK) return;

                              fsErrorMessages = "";
                              // When the current project is not closed, opening stops and the
                              // chosen file is not loaded.
                              if (!mbProjectClose(true, false)) return;
                              bool bOpen = mbProjectLoadFromFile(oDialog.FileName, null);
                              mCheckErrorMessages(oDialog.FileName);
                              if (!bOpen) mbProjectNew(true);
                        }

                  }
            }

            private void miProjectSave_Click(object sender, EventArgs e)
            {
                  mbProjectSave(false, null);
            }

            /// <summary>
            /// Saves the project. A manual save with no file name goes to Save As, which asks for
            /// one. An autosave, or a project that has a name, is saved straight to the current
            /// file name. It returns false without saving when the save right is missing.
            /// </summary>
            private bool mbProjectSave(bool bAutoSave, object oCaller)
            {
                  if (!mbCheckActionAccess(EnumActionAccess.aacProjectSave)) return false;
                  if ( !bAutoSave && (Globals.poProject.psFileName == null))
                        return mbProjectSaveAs(oCaller);
                  else
                        return mbProjectSaveCursor(Globals.poProject.psFileName, oCaller);
            }

            private void miProjectSaveAs_Click(object sender, EventArgs e)
            {
                  if (!mbCheckActionAccess(EnumActionAccess.aacProjectSave)) return;
                  mbProjectSaveAs(null);
            }

            private void miProjectProperites_Click(object sender, EventArgs e)
            {
                  bool bCanChangeProperty = mbCheckActionAccess(EnumActionAccess.aacProjectProperties);
                  // The properties dialog opens read-only when the user lacks the properties
                  // right.
                  mbShowPrjProperties(false, Globals.poProject,!bCanChangeProperty);
            }

            private void miProjectExit_Click(object sender, EventArgs e)
            {
                  this.Close();
            }
            #endregion

            #region Tools
            private void miToolsOption_Click(object sender, EventArgs e)
            {
                  using (ZWV.frmZwvOption oFrmOption = new ZWV.frmZwvOption())
                  {
                        if (!oFrmOption.gbShowDialog()) return;
                        // The diagram is refreshed only when the options dialog was confirmed.
                        fofrmDetailLink.gRefreshDiagram(false);
                  }
            }

            private void miToolsResetLayouts_Click(object sender, EventArgs e)
            {
                  mResetLayouts();
            }

            /// <summary>
            /// Scans for devices. The device page is selected first, since devices can be placed
            /// only there. The topology must hold at least one device container. The project is
            /// saved before the scan, and the scan is abandoned if that save fails, then saved
            /// again afterwards.
            /// </summary>
            private void miToolsScanDevices_Click(object sender, EventArgs e)
            {
                  if (!mbCheckActionAccess(EnumActionAccess.aacNetScan)) return;

                  // The devices can be placed only in device tab
                  if (fiSelectedPage != 101)
                  {
                        fiSelectedPage = 101;
                        mSelectPageInNavigator();
                  }

                  // Test if scanning is possible - administration nodes are not created
                  ArrayList oList = new ArrayList();
                  Globals.poTopology.gGetDeviceContainersTopology(oList);
                  if (oList.Count == 0)
                        mMsgWarning(fsMsgDeviceScanNotAllowed);

                  // Can be scanning
                  else
                  {
                        // Save project to have a backup of the current status
                        if (!mbProjectSave(false, null)) return;

                        // Start scanning
                        using (frmHandler oFrm = new frmHandler(HandlerMode.hmScan))
                        {
                              // Devices found while scanning are passed to mDoOnDeviceAdded as
                              // they are added.
                              oFrm.pevOnDeviceAdded +=
                                    new frmHandler.EventDeviceAdded(mDoOnDeviceAdded);
                              oFrm.gbShowDialog();
                        }

                        // Save project to have a backup of the current status
                        mbProjectSave(false, null);

                        fofrmDeviceViews.gDisplayDeviceFromList(fofrmDeviceViews.lvwDevices, Globals.poDevices);
                        fofrmDetailLink.gUpdateAvailableModules();

                  }
            }

            private void mMsgWarning(string sMsg)
            {
                  CApplication.poApp.geMessageBox(EnumMessageBox.mgbWarning,sMsg);
            }

            /// <summary>
            /// Returns true only for a Yes answer. Any other result counts as No.
            /// </summary>
            private bool mbMsgYN(string sMsg)
            {
                  EnumMessageResult eResult = CApplication.poApp.geMessageBox(EnumMessageBox.mgbQuestionYesNo, sMsg);
                  return (eResult == EnumMessageResult.mgrYes);
            }

            #endregion
            #region Connect / Disconnect / Security

            /// <summary>
            /// Connects to the devices. It needs the connect right and at least one device
            /// container in the topology. The user confirms before the backup save, and the process
            /// is abandoned if that save fails.
            /// </summary>
            private void mDoConnect()
            {

                  if (!mbCheckActionAccess(EnumActionAccess.aacNetConnect)) return;

                  ArrayList oList = new ArrayList();
                  Globals.poTopology.gGetDeviceContainersTopology(oList);
                  if (oList.Count == 0)
                        mMsgWarning(fsMsgDeviceScanNotAllowed);


                  else
                  {
                        if (!mbMsgYN(fsMsgConnectApplication)) return;
                        // Save project to have a backup of the current status
                        if (!mbProjectSave(false, null)) return;

                        // Start process
                        using (frmHandler oFrm = new frmHandler(HandlerMode.hmConnect))
                        {
                              oFrm.pevOnDeviceAdded +=
                                    new frmHandler.EventDeviceAdded(mDoOnDeviceAdded);
                              oFrm.gbShowDialog();
                        }

                        // Save project to have a backup of the current status
                        mbProjectSave(false, null);
                  }
            }

            /// <summary>
            /// Disconnects from the devices. It returns true when not connected at all or when the
            /// handler reports disconnected afterwards. bCanceled is true only when the user
            /// declines at the changed-device question, and other refusals return false with
            /// bCanceled false.
            /// </summary>
            private bool mbDoDisconnect(out bool bCanceled)
            {
                  bCanceled = false;
                  // The flag is set for the whole call and reset in the finally block, whether the
                  // method returns early or throws.
                  fbAutoDisconnecting = true;
                  try
                  {
                        // Not connected
                        if (!Globals.poDeviceHandler.pbConnected) return true;

                        // Test access rights
                        if (!mbCheckActionAccess(EnumActionAccess.aacNetDisconnect)) return false;

                        // Confirm 
                        if (!mbMsgYN(fsMsgDisconnectApplication)) return false;

                        // Test changes
                        foreach (Device oDevice in Globals.poDevices) if (oDevice.pbIgnore) { }
                              else if (oDevice.pbUpdateNeeded)
                              {
                                    // Devices marked pbIgnore are skipped. The first device that
                                    // needs an update brings up one question: No cancels the
                                    // disconnect, and Yes breaks the loop, so the question is
                                    // asked at most once.
                                    bCanceled = !mbMsgYN(fsMsgDeviceChangedReallyDisconnect);
                                    if (bCanceled) return false;
                                    break;
                              }

                        // Save project to have a backup of the current status
                        if (!mbProjectSave(false, null)) return false;

                        // Start process
                        using (frmHandler oFrm = new frmHandler(HandlerMode.hmDisconnect))
                              oFrm.gbShowDialog();

                        // Save project to have a backup of the current status
                        mbProjectSave(false, null);

                        // Return true if disconnect was performed
                        return !Globals.poDeviceHandler.pbConnected;
                  }
                  finally
                  {
                        // Runs on every exit path, so the flag never stays set after the call.
                        fbAutoDisconnecting = false;
                  }
            }

            private void miToolsConnect_Click(object sender, EventArgs e)
            {
                  mDoConnect();
            }

            private void miToolsDisconnect_Click(object sender, EventArgs e)
            {
                  bool bCanceled;
                  // The result and the cancel flag are ignored. This menu path only starts the
                  // disconnect.
                  mbDoDisconnect(out bCanceled);
            }

            private void miToolsSecurityLock_Click(object sender, EventArgs e)
            {
                  // Passes true to the shared security action for locking. The unlock handler
                  // below passes false.
                  mbDoSecurityAction(true);
            }

            private void miToolsSecurityUnlock_Click(object sender, EventArgs e)
            {
                  mbDoSecurityAction(false);
            }
            #endregion
            #endregion

      }
}
