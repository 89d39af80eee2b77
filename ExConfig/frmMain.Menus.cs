/*
 * Handles the main form's menu, tree and toolbar commands for a device project: locking and
 * unlocking devices, deleting, programming and rediscovering devices, opening and creating
 * reports, editing the topology tree, saving, closing and clearing the project, shutting down, and
 * building device-specific menus. Most device commands follow the same order: check the user's
 * action access, confirm with the user, save the project, flag the target devices with
 * pbHandlerPerform, run a modal frmHandler in a matching mode, then save again and refresh the
 * device views. State is shared through Globals: the device list, link controller, topology,
 * project and device handler. The handler data's pbSelection tells each run whether it targets an
 * explicit selection. Tree commands work on treeData.SelectedNode and dispatch on the type of its
 * Tag: Device, DevicePart, TopologyItem, or null for a folder.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using AxSHDocVw;
using Briritor.Data;
using Quabemex;
using Quabemex.Components;
using Devices;
using Devices.Diagnostic;

namespace ExConfig
{
    public partial class frmMain : frmBasic, IApplication
    {
        #region Methods

        #region Device Menu

        /// <summary>
        /// Every command below starts with this gate and returns early without a message when the
        /// application denies the action.
        /// </summary>
        private bool mbCheckActionAccess(EnumActionAccess eAction)
        {
            return CApplication.poApp.gbActionAccess(eAction);
        }

        /// <summary>
        /// Allows user to lock devices and set passwords
        /// </summary>
        /// <returns>bool</returns>
        private bool mbDoSecurityAction(bool bLock)
        {
            // The access check comes first, so a denied user never sees the selection warning or
            // the confirmation prompt.
            if (!mbCheckActionAccess(EnumActionAccess.aacNetLockUnlock))
                return false;

            // Get the selected devices
            if (fofrmDeviceViews.lvwDevices.SelectedItems.Count == 0)
            {
                mMsgWarning(fsNoDeviceSelected);
                return false;
            }

            // The list starts empty and is filled from the list view selection by
            // msGetSelectedDevicesName, which also builds the device names shown in the prompt.
            DeviceList oDevices = new DeviceList(false);
            string sMessageSelectedDevices = msGetSelectedDevicesName(oDevices);

            // Prepare security lock/unlock all Devices attempt
            foreach (Device oDevice in oDevices)
            {
                // Ignored devices are skipped in this check. A single selected, non-ignored device
                // that reports unsupported security stops the whole action before the user is
                // asked anything.
                if (oDevice.pbIgnore)
                    continue;

                if (oDevice.prSecurity.peState == TypeDeviceSecurity.eState.ssUnsupported)
                {
                    mMsgWarning(fsMsgDeviceDoesntSupportSecurity);
                    return false;
                }
            }

            // Test if the user is sure to send code to the devices
            if (!mbMsgYN((bLock ? fsMsgDeviceLock : fsMsgDeviceUnlock) + "\r\r" + sMessageSelectedDevices + "\r"))
                return false;

            // The project is saved before anything is sent. If mbProjectSave returns false, the
            // action ends and no device flags are set.
            if (!mbProjectSave(false, null))
                return false;

            // Tokens are reset before flagging. Every selected device whose security state is not
            // unsupported is then flagged, including ignored ones, which the earlier check
            // skipped.
            mResetHandlerTokens();
            foreach (Device oDevice in oDevices)
            {
                if (oDevice.prSecurity.peState != TypeDeviceSecurity.eState.ssUnsupported)
                    oDevice.pbHandlerPerform = true;
            }

            // bLock picks the handler mode. The dialog is modal and is disposed as soon as it
            // returns.
            using (frmHandler oFrmHandler = new frmHandler(bLock ? HandlerMode.hmSecurityLock : HandlerMode.hmSecurityUnlock))
            {
                oFrmHandler.gbShowDialog();
            }

            // Update devices list to show the new device's password state
            mbProjectSave(false, null);
            // The second save's result is not checked. The method returns true once the handler
            // dialog has run, whatever each device's outcome was, and the caller uses that to
            // update the lock button.
            fofrmDeviceViews.gRefreshDeviceList();
            fofrmDeviceViews.gUpdateDeviceInfo(null);
            return true;
        }

        /// <summary>
        /// Adds each selected item's Tag to oList and returns the names, each followed by "\r".
        /// Selecting devices named A and B gives "A\rB\r", which callers place between blank lines
        /// in their prompts.
        /// </summary>
        private string msGetSelectedDevicesName(DeviceList oList)
        {
            string sNames = "";
            foreach (ListViewItem oItem in fofrmDeviceViews.lvwDevices.SelectedItems)
            {
                Device oDevice = oItem.Tag as Device;
                oList.giAddDevice(oDevice);
                sNames += string.Format("{0}\r", oDevice.psName);
            }
            return sNames;
        }

        /// <summary>
        /// Returns true when every other device in Globals.poDevices is ignored, or when there is
        /// no other device. Whether oDevice itself is ignored does not matter. With devices A and
        /// B, where B is ignored, mbIsLastDevice(A) is true.
        /// </summary>
        private bool mbIsLastDevice(Device oDevice)
        {
            foreach (Device oAvailableDevice in Globals.poDevices)
            {
                if (oAvailableDevice == oDevice)
                    continue;
                if (oAvailableDevice.pbIgnore)
                    continue;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletion asks for confirmation first, then checks each device's delete term, then asks
        /// about diagram links, and only then saves and runs the handler in delete mode.
        /// </summary>
        private void miToolsDeleteDevice_Click(object sender, EventArgs e)
        {
            if (!mbCheckActionAccess(EnumActionAccess.aacNetDelete))
                return;

            // Get the selected devices
            if (fofrmDeviceViews.lvwDevices.SelectedItems.Count == 0)
            {
                mMsgWarning(fsNoDeviceSelected);
                return;
            }

            DeviceList oDevices = new DeviceList(false);
            string sMessageSelectedDevices = msGetSelectedDevicesName(oDevices);

            // Test if the user is sure to delete the selected devices
            if (!Messages.MsgDelete("\r\r" + sMessageSelectedDevices + "\r"))
                return;

            // Prepare delete attempt
            foreach (Device oDevice in oDevices)
            {
                // These checks run after the user has confirmed. The first device that is dtNever,
                // or dtLast with other live devices present, stops the whole delete with a warning
                // that names it.
                if (oDevice.peDeleteTerm == DeleteTerm.dtNever)
                {
                    mMsgWarning(string.Format(fsMsgDeviceCantBeDeleted, oDevice.psName));
                    return;
                }
                // A dtLast device may only be removed when it is the last non-ignored device
                // left in the project.
                if (oDevice.peDeleteTerm == DeleteTerm.dtLast && !mbIsLastDevice(oDevice))
                {
                    mMsgWarning(string.Format(fsMsgDeviceDeletedLast, oDevice.psName));
                    return;
                }
            }

            // Test if one of the devices is linked
            bool bOneDeviceIsLinked = false;
            // Finding one linked device is enough. A single extra prompt covers the whole
            // selection.
            foreach (Device oDevice in oDevices)
            {
                if (Globals.poLinkControler.gbDeviceIsLinked(oDevice))
                {
                    bOneDeviceIsLinked = true;
                    break;
                }
            }

            // Test if the user is sure to remove a diagram link that is affected
            if (bOneDeviceIsLinked)
            {
                // The prompt text is looked up by the localizer from these two numbers.
                string sMsgFmt = Localizer.gsText(1000, 216);
                if (!mbMsgYN(sMsgFmt))
                    return;
            }

            if (!mbProjectSave(false, null))
                return;

            // Unlike the security path, every selected device is flagged here, ignored ones
            // included.
            mResetHandlerTokens();
            foreach (Device oDevice in oDevices)
            {
                oDevice.pbHandlerPerform = true;
            }

            using (frmHandler oFrmHandler = new frmHandler(HandlerMode.hmDelete))
            {
                // Devices that the handler adds during the delete run are passed to
                // mDoOnDeviceAdded.
                oFrmHandler.pevOnDeviceAdded += mDoOnDeviceAdded;
                oFrmHandler.gbShowDialog();

                // Once no devices remain, the project's network id is emptied. The demo flag is
                // always reset from the boot option after a delete run.
                if (Globals.poDevices.Count == 0)
                    Globals.poProject.psNetworkId = "";

                Globals.poProject.pbDemoProject = Globals.poOptions.pbDemoModeBoot;

                fofrmDeviceViews.gRefreshDeviceList();
                fofrmDetailLink.gUpdateAvailableModules();
                // The final save runs inside the using block, before the handler is disposed, and
                // its result is not checked.
                mbProjectSave(false, null);
            }
        }

        /// <summary>
        /// A null oDeviceList programs every device whose pbUpdateNeeded is set. A non-null list
        /// programs exactly the devices it contains. The choice also decides which event is raised
        /// before and after the dialog.
        /// </summary>
        private void mDoProgramDevices(DeviceList oDeviceList)
        {
            if (!mbCheckActionAccess(EnumActionAccess.aacNetProgram))
                return;

            // Prepare program all Devices attempt			
            if (!mbProjectSave(false, null))
                return;

            bool advanceMode = oDeviceList != null;
            mInvokeEvent(advanceMode ? DeviceEvent.dePrototypeNetProgramSelected : DeviceEvent.dePrototypeNetProgram, DeviceEventType.detBefore);

            // Every device's flag is overwritten here, so flags left over from an earlier run do
            // not carry into this one. This path does not call mResetHandlerTokens.
            foreach (Device oDevice in Globals.poDevices)
            {
                if (oDeviceList != null)
                    oDevice.pbHandlerPerform = oDeviceList.IndexOf(oDevice) > -1;
                else
                    oDevice.pbHandlerPerform = oDevice.pbUpdateNeeded;
            }
            // pbSelection tells the handler data whether this run came from an explicit device
            // list.
            Globals.poDeviceHandler.poHandlerData.pbSelection =  oDeviceList != null;

            using (frmHandler oFrmHandler = new frmHandler(HandlerMode.hmUpdate))
            {
                oFrmHandler.gbShowDialog();
            }

            gRefreshDeviceList();
            // The after-event fires once the list is refreshed and before the final save, whose
            // result is not checked.
            mInvokeEvent(advanceMode ? DeviceEvent.dePrototypeNetProgramSelected : DeviceEvent.dePrototypeNetProgram, DeviceEventType.detAfter); 

            mbProjectSave(false, null);			
        }

        private void miToolsProgramDevices_Click(object sender, EventArgs e)
        {
            // Switches the navigator to page 101, the Devices entry tagged in mBuildNavigator,
            // before programming starts.
            if (fiSelectedPage != 101)
            {
                fiSelectedPage = 101;
                mSelectPageInNavigator();
            }
            // An empty project only gets a warning. Otherwise the null argument programs the
            // devices that need an update, and then the list and the available modules are
            // redrawn.
            if (Globals.poDevices.Count == 0)
                mMsgWarning(fsMsgDeviceProgramNotAllowed);
            else
            {
                mDoProgramDevices(null);
                fofrmDeviceViews.gDisplayDeviceFromList(fofrmDeviceViews.lvwDevices, Globals.poDevices);
                fofrmDetailLink.gUpdateAvailableModules();
            }
        }

        private void miMainMenuDeviceTopology_Popup(object sender, EventArgs e)
        {
            // With no selected node, all three flags are false, so every item below is disabled.
            bool bTopologyItem = treeData.SelectedNode != null && treeData.SelectedNode.Tag is TopologyItem;
            bool bDevice = treeData.SelectedNode != null && treeData.SelectedNode.Tag is Device;
            bool bFolder = treeData.SelectedNode != null && treeData.SelectedNode.Tag == null;

            miDeviceProperties.Enabled = bDevice;
            miDeviceRemove.Enabled = bDevice;

            miTopologyEditItem.Enabled = bTopologyItem;
            // Insert is allowed on a topology item or on a folder node, meaning a node with a null
            // Tag. Delete is allowed only on a topology item that has no child nodes.
            miTopologyInsertItem.Enabled = bTopologyItem ? true : bFolder;
            miTopologyDeleteItem.Enabled = bTopologyItem && treeData.SelectedNode.Nodes.Count == 0;
        }

        #endregion Device Menu

        #region Project Menu

        private bool mbProjectChanged()
        {
            // The project counts as changed if any one of the tree, the links or the device list
            // reports a change. This drives whether Save is enabled.
            return fbTopologyTreeChanged || Globals.poLinkControler.pbChanged || Globals.poDevices.pbChanged;
        }

        private void miMainMenuProject_Popup(object sender, EventArgs e)
        {
            miProjectSave.Enabled = mbProjectChanged();
        }

        #endregion

        #region Help Menu

        private void miHelpAbout_Click(object sender, System.EventArgs e)
        {
            using (frmAbout oForm = new frmAbout())
            {
                oForm.gbShowDialog(this);
            }
        }

        private void miHelpHelp_Click(object sender, System.EventArgs e)
        {
            // A null help file name ends the command silently. Otherwise help opens at its table
            // of contents.
            string sHelpFileName = msGetHelpFileName();
            if (sHelpFileName == null) 
                return;
            Help.ShowHelp(this, sHelpFileName, HelpNavigator.TableOfContents);
        }
        #endregion

        private void miHelpTips_Click(object sender, System.EventArgs e)
        {
            frmTips.gShowDialog();
        }

        #endregion Methods

        #region Event Handlers

        #region Devices Menu

        /// <summary>
        /// Opens an existing report. The report folder sits under the executable path and is
        /// created if it is missing, so the dialog always has a valid start folder.
        /// </summary>
        private void mDoOpenReport(object sender, EventArgs e)
        {
            // Check if the access rights are correct
            if (!mbCheckActionAccess(EnumActionAccess.aacReportOpen))
                return;

            string sFilePath = null;
            string sRepPath;
            using (OpenFileDialog oDialog = new OpenFileDialog())
            {
                sRepPath = CInstallationDir.psExePath + @"RPT\";
                if (!Directory.Exists(sRepPath))
                    Directory.CreateDirectory(sRepPath);
                oDialog.InitialDirectory = sRepPath;
                oDialog.Filter = fsReportFilter;
                // The initial file name is a wildcard on the report extension, which makes the
                // dialog list only matching files.
                oDialog.FileName = "*" + fsReportExt;

                if (oDialog.ShowDialog(this) != DialogResult.OK)
                    return;
                sFilePath = oDialog.FileName;
            }
            // The working directory is the folder of the chosen file, with a trailing separator
            // added.
            string sWorkingDir = Path.GetDirectoryName(sFilePath) + Path.DirectorySeparatorChar;
            try
            {
                Process oPr = new Process();
                oPr.StartInfo.WorkingDirectory = sWorkingDir;
                oPr.StartInfo.FileName = sFilePath;
                // Any exception from starting the process is caught and shown to the user as a
                // warning, so a failed open never propagates.
                oPr.Start();
            }
            catch (Exception oEx)
            {
                mMsgWarning(oEx.Message);
            }
        }

        private void mDoRediscovery(object sender, EventArgs e)
        {
            mDoRediscoveryDevices(null);
        }

        /// <summary>
        /// Rediscovery runs only when at least two non-ignored DC-powered devices exist in the
        /// whole project, even when a list is given. With zero or one such device, it returns
        /// without any message.
        /// </summary>
        private void mDoRediscoveryDevices(DeviceList oDeviceList)
        {
            if (!mbCheckActionAccess(EnumActionAccess.aacNetRouting))
                return;

            int iBatteryCount = 0;
            foreach (Device oDevice in Globals.poDevices)
                if (!oDevice.pbIgnore  && oDevice.pePowerSource == PowerType.ptDC)
                    iBatteryCount++;
            if (iBatteryCount <= 1)
                return;

            // Prepare all Devices discovery attempt
            if (!mbProjectSave(false, null))
                return;

            // A device is a candidate either because no list was given, or because it is in the
            // list. The else binds to the inner if, so a candidate that is ignored or not
            // DC-powered loses its flag. A device outside the list stays unflagged and is left
            // untouched.
            foreach (Device oDevice in Globals.poDevices)
            {
                if (oDeviceList == null)
                    oDevice.pbHandlerPerform = true;
                else
                    oDevice.pbHandlerPerform = oDeviceList.Contains(oDevice);
                if (oDevice.pbHandlerPerform)
                    if (!oDevice.pbIgnore && oDevice.pePowerSource == PowerType.ptDC)
                        oDevice.gSetFlags((int)DeviceModeFlags.DiscoverDevice);
                    else
                        oDevice.pbHandlerPerform = false;
            }
            // pbSelection is true only when an explicit device list was given, telling the handler
            // this is a targeted run rather than a run over the whole project.
            Globals.poDeviceHandler.poHandlerData.pbSelection = oDeviceList != null;

            using (frmHandler oFrmHandler = new frmHandler(HandlerMode.hmRediscovery))
            {
                oFrmHandler.gbShowDialog();
            }

            // The project is saved again after the handler closes, and the result is not checked.
            // The device list and the available modules are then redrawn from Globals.poDevices.
            mbProjectSave(false, null);

            // Update the device display
            fofrmDeviceViews.gDisplayDeviceFromList(fofrmDeviceViews.lvwDevices, Globals.poDevices);
            fofrmDetailLink.gUpdateAvailableModules();
        }

        /// <summary>
        /// Builds a report from an HTML template named by Localizer.psReportFile in the HTM folder.
        /// A null or empty name returns silently, and a missing template file shows a message
        /// instead.
        /// </summary>
        private void mDoCreateReport(object sender, EventArgs e)
        {
            // Check if the access rights are correct.
            if (!mbCheckActionAccess(EnumActionAccess.aacReportNew))
                return;

            if (Localizer.psReportFile == null || Localizer.psReportFile == "")
                return;
            string sHtmSource = CInstallationDir.psExePath + @"HTM\" + Localizer.psReportFile;
            if (!File.Exists(sHtmSource))
            {
                Messages.MsgFileNotExist(sHtmSource);
                return;
            }
            TagPreprocessor oPrep = new TagPreprocessor();

            string sHtmOutputFile = null;
            string sRepPath;
            using (SaveFileDialog oDialog = new SaveFileDialog())
            {
                oDialog.Title = Localizer.gsText(1002, 101);
                sRepPath = CInstallationDir.psExePath + @"RPT\";
                if (!Directory.Exists(sRepPath))
                    Directory.CreateDirectory(sRepPath);
                oDialog.InitialDirectory = sRepPath;
                // The suggested file name is built by inserting a timestamp in yyyyMMdd_HHmmss
                // form into csRepOutFileName, so each new report gets a distinct default name.
                oDialog.FileName = string.Format(csRepOutFileName, DateTime.Now.ToString("yyyyMMdd_HHmmss"));
                oDialog.Filter = fsReportFilter;

                if (oDialog.ShowDialog(this) != DialogResult.OK)
                    return;
                sHtmOutputFile = oDialog.FileName;
            }

            if (sHtmOutputFile == null)
                return;
            string sOutputWorkingDir = Path.GetDirectoryName(sHtmOutputFile) + Path.DirectorySeparatorChar;
            // The preprocessor gets the output file name, a subfolder named after that file
            // without its extension, the template's folder, the output folder, and
            // Tags.gePreprocesTag as the tag callback.
            oPrep.gPreprocess(sHtmSource,
                Path.GetFileName(sHtmOutputFile),
                Path.GetFileNameWithoutExtension(sHtmOutputFile) + Path.DirectorySeparatorChar,
                Path.GetDirectoryName(sHtmSource) + Path.DirectorySeparatorChar,
                sOutputWorkingDir,
                new TagPreprocessor.EventProcessTagHandler(Tags.gePreprocesTag));

            // The generated file is opened straight away with the output folder as the working
            // directory.
            Process oPrv = new Process();
            oPrv.StartInfo.WorkingDirectory = sOutputWorkingDir;
            oPrv.StartInfo.FileName = sHtmOutputFile;
            oPrv.Start();
        }

        #endregion Devices Menu

        #region TreeMenu

        /// <summary>
        /// Removing a part detaches it from its logical location. It needs tree focus, a selected
        /// DevicePart node, place access for that part and the user's confirmation. If the part is
        /// linked, a further yes is needed, and then its links are removed.
        /// </summary>
        private void miTreeMenuRemovePart_Click(object sender, EventArgs e)
        {
            if (!treeData.Focused)
                return;

            if (treeData.SelectedNode == null)
                return;
            if (!(treeData.SelectedNode.Tag is DevicePart))
                return;

            DevicePart oPart = treeData.SelectedNode.Tag as DevicePart;

            if (!mbCheckPartAccessPlace(oPart))
                return;

            if (!Messages.MsgDelete(treeData.SelectedNode.Text))
                return;

            if (Globals.poLinkControler.gbPartIsLinked(oPart))
            {
                if (!mbMsgYN(fofrmDetailLink.sMsgAllLinksRemoved))
                    return;
                Globals.poLinkControler.gRemoveLinkByPart(oPart);
            }

            // The old location is saved before it is cleared, because the topology-changed call
            // below needs to know where the part came from.
            string sLocation = oPart.psLogicalLocation;

            oPart.psLogicalLocationText = null;
            oPart.psLogicalLocation = null;

            // The node is removed first. The move is then reported with a null target and the old
            // location, and the parts view, the detail pane and the changed state are updated.
            treeData.Nodes.Remove(treeData.SelectedNode);
            mCheckInvokeTopologyChanged(EnumTopologyAction.atcPartMove, null, oPart, sLocation);
            fofrmDeviceViews.gRefreshParts();
            mUpdateDetailOfSelectedNode();
            mProjectChanged();
        }

        /// <summary>
        /// Follows the same steps as part removal, but uses the module-delete access right. It acts
        /// only when the part is a module, and it also drops the part's module data, resets its
        /// instance to 0 and clears its used parameter values.
        /// </summary>
        private void miTreeMenuModuleRemove_Click(object sender, EventArgs e)
        {
            if (!treeData.Focused)
                return;

            if (treeData.SelectedNode == null)
                return;
            if (!(treeData.SelectedNode.Tag is DevicePart))
                return;
            DevicePart oPart = treeData.SelectedNode.Tag as DevicePart;

            if (!mbCheckActionAccess(EnumActionAccess.aacDeviceModuleDelete))
                return;

            if (!Messages.MsgDelete(treeData.SelectedNode.Text))
                return;

            if (!oPart.gbIsModule())
                return;

            if (Globals.poLinkControler.gbPartIsLinked(oPart))
            {
                if (!mbMsgYN(fofrmDetailLink.sMsgAllLinksRemoved))
                    return;
                Globals.poLinkControler.gRemoveLinkByPart(oPart);
            }

            string sLocation = oPart.psLogicalLocation;

            oPart.psLogicalLocationText = null;
            oPart.psLogicalLocation = null;
            oPart.poModuleData = null;
            oPart.piModuleInstance = 0;
            oPart.poUsedParams.gClearValues();

            treeData.Nodes.Remove(treeData.SelectedNode);
            mCheckInvokeTopologyChanged(EnumTopologyAction.atcPartMove, null, oPart, sLocation);
            fofrmDeviceViews.gRefreshParts();
            mUpdateDetailOfSelectedNode();
            mProjectChanged();
        }

        /// <summary>
        /// Focus is returned to the tree on each path that follows the focus check. If the selected
        /// node is not a Device, the confirmation is still shown, but nothing is removed.
        /// </summary>
        private void miTreeMenuRemoveDevice_Click(object sender, EventArgs e)
        {
            if (!treeData.Focused)
                return;

            if (treeData.SelectedNode == null)
            {
                if (treeData.CanFocus) treeData.Focus();
                return;
            }
            if (!Messages.MsgDelete(treeData.SelectedNode.Text))
            {
                if (treeData.CanFocus) treeData.Focus();
                return;
            }

            if (treeData.SelectedNode.Tag is Device)
            {
                Device oDevice = treeData.SelectedNode.Tag as Device;
                // The tree node is removed before gbRemoveDevice is called with the device.
                treeData.Nodes.Remove(treeData.SelectedNode);
                gbRemoveDevice(oDevice);

                mProjectChanged();
                mUpdateDetailOfSelectedNode();
            }
            if (treeData.CanFocus) treeData.Focus();
        }

        /// <summary>
        /// Shared by the context menu and the main menu. The Delete-key check ignores a Delete
        /// pressed while another control has focus, so typing Delete elsewhere cannot remove tree
        /// items.
        /// </summary>
        private void mDoRemoveTreeItem(TreeNode oNode)
        {
            if (!mbCheckActionAccess(EnumActionAccess.aacTopologyDelete))
                return;

            if (Lib.gbKeyPressed(Keys.Delete) && !treeData.Focused)
                return;

            if (oNode == null)
            {
                if (treeData.CanFocus)
                    treeData.Focus();
                return;
            }
            if (!Messages.MsgDelete(oNode.Text))
            {
                if (treeData.CanFocus)
                    treeData.Focus();
                return;
            }

            // For a topology node, the item is taken out of its parent list and its guid is kept.
            // The node's Tag is then cleared, and every device placed at that guid loses its
            // location and location text before the deletion is reported.
            if (oNode.Tag is TopologyItem)
            {
                TopologyItem oTopoItem = oNode.Tag as TopologyItem;
                TopologyItemList oTopoItemList = oTopoItem.poParent;
                oTopoItemList.Remove(oTopoItem);
                string sRemoved = (oNode.Tag as TopologyItem).psGuid;
                oNode.Tag = null;

                foreach (Device oDevice in Globals.poDevices)
                {
                    if (oDevice.psLocation == oTopoItem.psGuid)
                    {
                        oDevice.psLocation = null;
                        oDevice.psLocationText = null;
                    }
                }
                fofrmDeviceViews.gRefreshDeviceList();
                mProjectChanged();

                mCheckInvokeTopologyChanged(EnumTopologyAction.atcTopologyDelete, sRemoved, null, null);
            }
            // The node itself is removed whatever its Tag holds, including folder nodes.
            oNode.Remove();

            if (treeData.CanFocus)
                treeData.Focus();
        }

        private void miTreeDeleteItem_Click(object sender, EventArgs e)
        {
            // The context-menu route needs the tree to have focus. The main-menu route below only
            // needs the tree panel to be visible.
            if (!treeData.Focused)
                return;
            mDoRemoveTreeItem(treeData.SelectedNode);
        }

        private void miTreeDeleteItemMainMenu_Click(object sender, EventArgs e)
        {
            if (!pnlTree.Visible)
                return;
            mDoRemoveTreeItem(treeData.SelectedNode);
        }

        #endregion TreeMenu

        #region Extra

        private void miTreeEditItem_Click(object sender, EventArgs e)
        {
            if (treeData.SelectedNode == null)
                return;
            moEditTreeViewNode(treeData.SelectedNode);
        }

        #endregion Extra

        #region LeftBar

        private void miSecurityButtonLock_Click(object sender, System.EventArgs e)
        {
            // Try locking the device. If that's a failure, skip updating the lock button
            if (!mbDoSecurityAction(true))
                return;

            // The button's Tag records the state the last successful action set: true after
            // locking, false after unlocking.
            btnToolSecurity.Tag = true;
            btnToolSecurity.ImageIndex = fiLockIconIndex;
            btnToolSecurity.ToolTipText = miToolsSecurityLock.Text;
        }

        private void miSecurityButtonUnlock_Click(object sender, System.EventArgs e)
        {
            // Try unlocking the device. If that's a failure, skip updating the lock button
            if (!mbDoSecurityAction(false))
                return;

            btnToolSecurity.Tag = false;
            btnToolSecurity.ImageIndex = fiUnlockIconIndex;
            btnToolSecurity.ToolTipText = miToolsSecurityUnlock.Text;
        }

        #endregion LeftBar

        #region Save

        /// <summary>
        /// Shows a wait cursor while saving. The inner finally restores the cursor before the outer
        /// catch shows the warning, so the message appears with the normal cursor. Errors are
        /// reported and turned into a false result.
        /// </summary>
        private bool mbProjectSaveCursor(string sFileName, object oCaller)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                try
                {
                    mProjectSave(sFileName, oCaller);
                    return true;
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }
            catch (Exception oEx)
            {
                mMsgWarning(string.Format(fsMsgProjectSavingError, sFileName, oEx.Message));
                return false;
            }
        }

        #endregion Save

        #region Tree View

        private void mDoDefaultTreeAction(object sender)
        {
            // The first visible and enabled item wins, in this order: edit the tree item, device
            // properties, part properties. When none qualifies, nothing happens.
            if (treeData.SelectedNode != null)
            {
                // On Double Click goto Edit
                if (miTreeEditItem.Enabled && miTreeEditItem.Visible)
                    moEditTreeViewNode(treeData.SelectedNode);
                else if (miTreeDeviceProperties.Enabled && miTreeDeviceProperties.Visible)
                    miTreeMenuDeviceProperties_Click(sender, null);
                else if (miTreePartProperties.Enabled && miTreePartProperties.Visible)
                    miTreeMenuPartProperties_Click(sender, null);
            }
        }

        private void treeData_KeyDown(object sender, KeyEventArgs e)
        {
            if (treeData.Focused)
            {
                // The Apps key or Shift+F10 opens the tree's context menu at the bottom-left
                // corner of the selected node's bounds.
                if (e.KeyCode == Keys.Apps || (e.KeyCode == Keys.F10 && e.Shift))
                {
                    Point oMenuLocation = new Point(treeData.SelectedNode.Bounds.Left, treeData.SelectedNode.Bounds.Bottom);
                    treeData.ContextMenu.Show(treeData, oMenuLocation);
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Enter)
                {
                    mDoDefaultTreeAction(sender);
                    e.Handled = true;
                }
                else
                {
                    // Delete tries part removal first, then module removal, whichever menu item is
                    // visible. If neither is visible, the key falls through to the Control
                    // handling below.
                    if (e.KeyCode == Keys.Delete)
                    {
                        if (miTreePartRemove.Visible)
                        {
                            e.Handled = true;
                            miTreePartRemove.PerformClick();
                            return;
                        }
                        if (miTreeModuleRemove.Visible)
                        {
                            e.Handled = true;
                            miTreeModuleRemove.PerformClick();
                            return;
                        }
                    }

                    if (e.Control)
                    {
                        #region Move Nodes
                        if (treeData.SelectedNode == null)
                            return;
                        TreeNode itnParent = treeData.SelectedNode.Parent;

                        TreeNode tnSel = treeData.SelectedNode;
                        if (e.KeyCode == Keys.Up)
                        {
                            // Ctrl+Up and Ctrl+Down swap the selected node with its neighbour only
                            // when both Tags have the same runtime type. Reselecting the node
                            // afterwards keeps the selection on the node that moved.
                            if (tnSel.PrevNode != null && tnSel.PrevNode.Tag.GetType() == tnSel.Tag.GetType())
                            {
                                mChangePosition(tnSel, tnSel.PrevNode);
                                treeData.SelectedNode = tnSel;
                                e.Handled = true;
                            }
                        }
                        else if (e.KeyCode == Keys.Down)
                        {
                            if (tnSel.NextNode != null && tnSel.NextNode.Tag.GetType() == tnSel.Tag.GetType())
                            {
                                mChangePosition(tnSel, tnSel.NextNode);
                                treeData.SelectedNode = tnSel;
                                e.Handled = true;
                            }
                        }
                        #endregion Move Nodes
                    }
                }
            }
        }

        #endregion Tree View

        #region Shutdown

        private void frmMain_Closed(object sender, System.EventArgs e)
        {
            // Each child view gets its Closed handler called with this form's arguments. The
            // device handler is then shut down and released.
            if (lvNavigator.CanFocus) lvNavigator.Focus();

            fofrmDetailLink.frmDetailLink_Closed(sender, e);
            fofrmDetailUser.frmDetailUser_Closed(sender, e);
            fofrmDeviceViews.frmDeviceViews_Closed(sender, e);
            fofrmDetailDiagnostic.frmDetailDiagnostic_Closed(sender, e);
            fofrmDetailGlobalLog.frmDetailGlobalLog_Closed(sender, e);

            // Clean the Handlers - (e.g. close open ports...)
            Globals.poDeviceHandler.gDone();
            Globals.poDeviceHandler = null;

            // Calling SetThreadExecutionState with ES_CONTINUOUS alone clears any earlier system
            // or display requirements the thread had set. The returned state is not used.
            Lib.EXECUTION_STATE eState = Lib.SetThreadExecutionState(unchecked(Lib.EXECUTION_STATE.ES_CONTINUOUS));
        }

        #endregion Shutdown

        #endregion Event Handlers

        #region Helpers

        /// <summary>
        /// Empties the tree, the diagnostics, the links, the devices, the topology, the graph
        /// positions and the project data, then the dependent views. Finally it selects the root
        /// logical node again.
        /// </summary>
        private void mClearProject()
        {
            treeData.Nodes.Clear();
            DiagnosticData.gClear();
            Globals.poLinkControler.gClear();
            Globals.poDevices.gClear();
            Globals.poTopology.gClear();
            Globals.poGraphPos.Clear();
            Globals.poProject.gClear();
            
            fofrmDeviceViews.gClear();
            fofrmDetailDiagnostic.gClearViews();

            treeData.SelectedNode = moGetRootLogicalNode();
        }

        private bool mbProjectClose(bool bShowDisconnectDlg, bool bAskIfDisconnectFailed)
        {
            // Closing stops, returning false, when access is denied, when the before-close project
            // action vetoes, or when mbAbortDueChangedProject says to abort.
            if (!mbCheckActionAccess(EnumActionAccess.aacProjectClose))
                return false;

            if (!mbCheckInvokeProjectAction(EnumProjectAction.apjProjectBeforeClose, Globals.poProject.psName, Globals.poProject.psFileName, Globals.poProject.psVersion, Globals.poProject.psToolVersion, null))
                return false;

            if (mbAbortDueChangedProject())
                return false;

            // If the user cancels the disconnect, the close stops. Any other failed disconnect
            // stops it only if bAskIfDisconnectFailed is set and the user answers no.
            bool bUserCancelled;
            if (!mbDoDisconnect(out bUserCancelled))
            {
                if (bUserCancelled)
                    return false; // user has aborted the action
                if (bAskIfDisconnectFailed)
                {
                    if (!mbMsgYN(fsMsgDisconnectFailed))
                        return false;
                }
            }
            // The name is saved before mClearProject so the after-close action reports the
            // project's name. psFileName is still read afterwards for the desktop entry and that
            // action, and it is nulled only after both.
            string sOldProjectName = Globals.poProject.psName;

            mClearProject();

            Desktop oDesk = Globals.goDesktops.poActive;
            oDesk.gWriteString(csDSKProject, csDSKProjectLast, Globals.poProject.psFileName);

            mbCheckInvokeProjectAction(EnumProjectAction.apjProjectAfterClose, sOldProjectName, Globals.poProject.psFileName, Globals.poProject.psVersion, Globals.poProject.psToolVersion, null);

            Globals.poProject.psFileName = null;
            mResetChanges();
            mUpdateProjectInfo();
            
            // clear diagram
            fofrmDetailLink.gClearDiagram();
            fofrmDetailLink.gUpdateAvailableModules();
            
            return true;
        }

        private void mCreateBattery()
        {
            // Subscribes to system power mode changes, then reads the battery status once right
            // away so it is correct before the first event arrives.
            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
            mUpdateBatteryStatus();
        }

        private string msPrjVersionString()
        {
            // Always returns "1.2".
            return string.Format("{0}.{1}", 1, 2);
        }

        public Version poAppVersion
        {
            get { return Globals.poAppVersion; }
        }

        private string msToolVersionString()
        {
            return Globals.psAppVersion;
        }

        /// <summary>
        /// Tags 101 to 105 are the page numbers checked elsewhere through fiSelectedPage, such as
        /// 101 in miToolsProgramDevices_Click. Items are added with Diagnostic before Users, so
        /// display order differs from tag order.
        /// </summary>
        private void mBuildNavigator()
        {
            lviDevices = new ListViewItem("Devices", 0);
            lviDevices.Tag = 101;
            lviLinks = new ListViewItem("Links", 1);
            lviLinks.Tag = 102;
            lviUsers = new ListViewItem("Users", 2);
            lviUsers.Tag = 103;
            lviDiagnostic = new ListViewItem("Diagnostic", 3);
            lviDiagnostic.Tag = 104;
            lviGlobalLog = new ListViewItem("Log", 4);
            lviGlobalLog.Tag = 105;
            lvNavigator.Items.Add(lviDevices);
            lvNavigator.Items.Add(lviLinks);
            lvNavigator.Items.Add(lviDiagnostic);
            lvNavigator.Items.Add(lviUsers);
            lvNavigator.Items.Add(lviGlobalLog);
        }

        public void gUpdateStatusBar()
        {
            sbpUser.Text = string.Format(fsLoggedUser, UserInformation.gsGetFullName());
        }
        #endregion

        /// <summary>
        /// Hängt Devicespezifischen Device-Menüs hinten im Main-Menü an.
        /// </summary>
        protected void mAppendDeviceMenuToMainMenu(MenuItem oMenuItem)
        {
            // A single separator goes before the first device that has common menu items. Devices
            // without any are skipped, and if none qualify, no separator is added.
            bool bSeperatorAdded = false;
            IconMenuItem oDeviceMenu;
            foreach (Device oDevice in DeviceDefs.poAvailableDevices)
            {
                if(oDevice.poMenuCommonItems.Count == 0)
                    continue;

                if (!bSeperatorAdded)
                {
                    oMenuItem.MenuItems.Add(new IconMenuItem("-", null));
                    bSeperatorAdded = true;
                }

                oDeviceMenu = new IconMenuItem(oDevice.psDeviceName, null);
                oDeviceMenu.Tag = oDevice;
                // The icon is made from the device's entry in the small image list. Each Device
                // becomes the submenu's Tag, which mLocalizeLevelAppendedDeviceCommonItems relies
                // on to relabel it.
                oDeviceMenu.Icon = Icon.FromHandle((IconManagers.oSmall[oDevice.piIconSmallIndex] as Bitmap).GetHicon());
                oMenuItem.MenuItems.Add(oDeviceMenu);
                // The submenu's items are built from the device's common items, and each item is
                // wired to mDeviceMenuExtension_Click.
                frmDeviceViews.gBuildMenu(oDeviceMenu.MenuItems, oDevice.poMenuCommonItems, oDevice, new EventHandler(mDeviceMenuExtension_Click));
            }
        }

        protected void mLocaliseAppendedDeviceCommonItems()
        {
            // Relabels every menu under the Tools menu, at every depth.
            mLocalizeLevelAppendedDeviceCommonItems(miMainTools.MenuItems);
        }

        protected void mLocalizeLevelAppendedDeviceCommonItems(Menu.MenuItemCollection oItems)
        {
            // Every item in the collection is cast to IconMenuItem. A DeviceMenuItem Tag takes its
            // sName, and a Device Tag takes its device name. The method then recurses into the
            // item's children.
            foreach (IconMenuItem oMenu in oItems)
            {
                if (oMenu.Tag is DeviceMenuItem)
                    oMenu.Text = ((DeviceMenuItem)oMenu.Tag).sName;
                if (oMenu.Tag is Device)
                    oMenu.Text = ((Device)oMenu.Tag).psDeviceName;
                mLocalizeLevelAppendedDeviceCommonItems(oMenu.MenuItems);
            }
        }

        private void mDeviceMenuExtension_Click(object sender, EventArgs e)
        {
            // The clicked item's Tag must be a DeviceMenuItem whose oTag holds the owning Device.
            // A null device ends the click.
            if (!(sender is IconMenuItem))
                return;

            DeviceMenuItem oMenu = (DeviceMenuItem)(sender as IconMenuItem).Tag;
            Device oDevice = (Device)oMenu.oTag;
            if (oDevice == null)
                return;

            // When bSave is set, the project must save successfully before the device runs the
            // command with the menu item's id.
            if (oMenu.bSave && !mbProjectSave(false, null))
                return;
                
            oDevice.gbDoMenuCommonItem(oMenu.sId);
        }
    }
}
