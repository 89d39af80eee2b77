/*
 * Implements the shared part of a device handler for the host application: it answers toolbar
 * actions, project open, save and close events, option-dialog pages and navigator drag-and-drop,
 * and keeps the diagnostic device list and matrix in step with the project. Each user action
 * checks the selection, marks devices through pbHandlerPerform, saves the project, shows a modal
 * frmZWVHandler dialog, then saves and refreshes again. Devices handed in with gAddDevice are
 * worked through by gUpdate, gDelete, gSecurity, gRediscovery and the measuring methods, which
 * pass every single device to the abstract mbExecute, miMeasureLink and mbReadRoutingTable of a
 * subclass. Much of the state is static and shared by every instance: the views, the status-bar
 * panels, a neighbour bit matrix, rediscovery timings and device types. gbInit must therefore run
 * before any view, panel or refresh method is used, and gDone releases the views again.
 */
namespace Devices
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Resources;
    using System.Windows.Forms;
    using System.Xml;
    using Devices.Diagnostic;
    using Briritor.Data;
    using Quabemex;
    using ZWV;

    /// <summary>
    /// Abstract base; subclasses supply the per-device work, and everything else here drives
    /// dialogs, project data and diagnostics around it.
    /// </summary>
    public abstract class CZWaveCommonHandler : CDeviceHandler
    {        
        public const string csDeviceEvent_Program = "devProgram"; // Definition in de Localizer
        public const string csDeviceEvent_Delete = "devDelete";   // Definition in de Localizer
        
        private const string csModDevice     = "mod_Device";
        private const string csModDiagnose   = "mod_Diagnose";
        private const string csModBasket     = "mod_Basket";
        
        public const string csActConnect     = "act_Connect";
        public const string csActDisconnect  = "act_Disconnect";
        public const string csActScan        = "act_Scan";
        public const string csActProgram     = "act_Program";
        private const string csActRemove      = "act_Remove";
        private const string csActResetLock   = "act_ResetLock";
        private const string csActResetUnlock = "act_ResetUnlock";
        public const string csActRediscovery = "act_Rediscovery";
        public const string csActRecreatePrimary = "act_RecreatePrimary";
        private const string csActChangePrimary = "act_ChangePrimary";

        // Variables
        private static frmZwvModeDevice   foDeviceView     = null;
        private static frmDetailDiagnostic foDetailDiagnostic = null;
        private static frmZwvOption         foZwvOption = null;
        private static StatusBarPanel foConnectedPanel = null;
		private static StatusBarPanel foBatteryPanel = null;
        private static CDiagnosticState feDiagnosticChanged = CDiagnosticState.dsOK;
		
        /// <summary>
        /// Neighbour bit matrix: one row per node address 1..255, 32 bytes (256 bits) per row,
        /// where bit n-1 set in row r-1 means node r lists node n as a neighbour. Static, so every
        /// handler instance shares it.
        /// </summary>
        protected static byte[,]      mabyRoutingTable = new byte[255, 32];
        /// <summary>
        /// Replaced with localized text by mLocalizeConnected; these literals only show before that
        /// runs.
        /// </summary>
        protected static string       fsConnected    = "Connected...";    // StatusBar
        protected static string       fsDisconnected = "Disconnected..."; // StatusBar
        /// <summary>
        /// Keys are the integer type ids read by mLoadDeviceTypes and values are TypeZWVDeviceType
        /// entries; SortedList.Add throws on a duplicate key.
        /// </summary>
        protected static SortedList   foDeviceTypes  = new SortedList();
      
        // statische Var.
        public static  ArrayList poViewList
        {
            // Created lazily on first read, so callers never see null even though the field starts
            // as null.
            get 
            {
                if (foViewList == null) foViewList = new ArrayList();
                return foViewList;
            }
        }
        protected static ArrayList    foViewList     = null;
        /// <summary>
        /// True once mLoadRoutingTable has read at least one non-empty routeitem;
        /// gMeasureRoutingTable then skips reading devices unless asked to.
        /// </summary>
        protected static bool         fbRoutingInProject;
		protected static int          fiRediscoveryTimeOffset;
		protected static int          fiRediscoveryTimeNode;
        

        // Mode
        protected CHandlerAction feMode = CHandlerAction.hmNone;
        /// <summary>
        /// Set by gbConnect and read back through pdtLastActivity; stays DateTime.MinValue until
        /// the first connect.
        /// </summary>
        protected DateTime       fdtLastActivity = DateTime.MinValue;
        // The devices and links of the project, handed in by gAddDevice and gAddLink
        protected DeviceList   foHandled = new DeviceList (false);
        protected ArrayList    foLinks   = new ArrayList ();  // string[]: src guid, src part, dst guid, dst part, function
        /// <summary>
        /// Set by gAbort and cleared by gClear; the device and measure loops check it before each
        /// step and stop early.
        /// </summary>
        protected bool         fbAbort;
        protected CZWaveCommonHandler () : base ()
        {
            // Idle callback pumps the Windows message queue so the UI stays responsive while long
            // handler operations run.
            pevIdle = new EventHandlerIdle (Application.DoEvents);
        }

        // ---- Diag Diagram
        public static frmDetailDiagnostic poDetailDiagnostic
        {
            get { return foDetailDiagnostic; }
        }
        // the project's devices, in which a device name must be unique
        public DeviceList poDvcs
        {
            get { return CApplication.poApp.poDevices; }
        }
        // static Routing-Table
        public static void gSetRoutingTable (byte iRow, byte iColumn, bool bRoutingTable)
        {
            // Maps 1-based node numbers to the zero-based matrix: row iRow-1, byte (iColumn-1)/8,
            // bit (iColumn-1)%8. For iRow 5, iColumn 10 this is row 4, byte 1, mask 0x02. A value
            // of 0 gives index -1 and throws IndexOutOfRangeException.
            byte by = mabyRoutingTable[iRow-1, (iColumn-1) / 8];
            // Setting ORs the single bit in; clearing ANDs with its complement, so the other seven
            // neighbours in that byte keep their state.
            if (bRoutingTable) by |= (byte)(1 << (iColumn-1) %8);
                          else by &= (byte)(~(1 << (iColumn-1) % 8));
            mabyRoutingTable[iRow-1, (iColumn-1) / 8] = by;
        }
        public static bool gbGetRoutingTable (byte iRow, byte iColumn)
        {
            // Same index arithmetic as gSetRoutingTable, so a bit written there for (row, column)
            // is read back here for the same pair.
            return ((mabyRoutingTable[iRow-1, (iColumn-1) / 8] & (1 << (iColumn-1) % 8)) != 0);
        }
        protected void mClearRoutingTable()
        { // Tabelle loeschen
            // Zeroes all 255 rows, then drops the routing quality derived from them so the matrix
            // and the diagnostic view do not disagree.
            for (int row = 0; row < 255; row++) {
                for (byte col = 0; col < 32; col++)
                    mabyRoutingTable[row, col] = 0;
            }
            DiagnosticData.poDiagMatrix.gClearQualityRouting();
        }
        protected int miGetAddress(int iDiagIndex)
        { // from Index to ZwaveAddress
          // iDiagIndex = Index
            return Lib.giStrToIntDef (DiagnosticData.poDiagDevices[iDiagIndex].psDeviceAddress, -1);
        }
        public void gUpdateDiagRoutingTable (bool bIgnoreDC)
        {
            // Row and column are diagnostic indexes, not node addresses; miGetAddress turns each
            // into the address used in the bit matrix.
            int diagnosedDevices = DiagnosticData.poDiagMatrix.piDimension;
            for (int row = 0; row < diagnosedDevices; row++) {
                for (int col = 0; col < diagnosedDevices; col++) {
                    DiagMatrixItem diagItem = DiagnosticData.poDiagMatrix.goGetItem(row, col);
                    // Missing cells are created so every pair of diagnosed devices has an item to
                    // hold the neighbour flag.
                    if (diagItem == null)
                       diagItem = DiagnosticData.poDiagMatrix.goCreateItem(row, col);
                    if (bIgnoreDC) {
					   // when bIgnoreDC, skip all DC-Devices
                       if ((DiagnosticData.poDiagDevices[row].pePowerSource == PowerType.ptDC) && (!CDiagDiagramUnit.gbIsSlave (DiagnosticData.poDiagDevices[row]))) {
                          continue;
                       }
                    }
                    diagItem.pbNeighbours       = gbGetRoutingTable((byte)miGetAddress(row), (byte)miGetAddress(col));
                    // The origin copy keeps the value read from the table, separate from
                    // pbNeighbours, which later steps may change.
                    diagItem.pbNeighboursOrigin = diagItem.pbNeighbours;
                }
            }
            // Routing quality is recalculated once after the whole matrix is filled, not per cell.
            DiagnosticData.poDiagMatrix.gCalculateQualityRouting();
        }
        public static void gRefreshDeviceList()
        {
            // Static and relies on foDeviceView, which exists only between gbInit and gDone.
            foDeviceView.gRefreshDeviceList();    
        }
        public static void gRefreshPartsList()
        {
            foDeviceView.gRefreshParts();    
        }
        // ---- Properties
        // Aktivitaets-Mode
        public CHandlerAction peMode
        {
            get { return feMode; }
            set { feMode = value; }
        }

        // ---- implementierte Funktionen der Basis CDeviceHandler
        public override bool gbAddOnProject (EnumAddOnOps eOps, object[] oParams)
        {
            return true;
        }
        public override bool gbCheckProjectOverwrite (XmlNode oNode, string sFile)
        {
            // Compares the network id of the project being loaded against the one currently held;
            // the location of that id depends on the file's version attribute.
            string currentNetworkId = CZWVGlobals.poInstance.psNetworkId;
            string loadVersion = Lib.gsXmlAttr (oNode, "version");
            string openNetworkId = "";
            switch (loadVersion) {
               // Version 1.3 keeps the id in handlers/<this system>/zwvdata under the attribute
               // "network".
               case "1.3":
                  XmlNode    handlerSection = oNode["handlers"];
                  XmlNode    oHandler       = handlerSection[psSystem];
                  XmlNode    oZwaveData     = oHandler["zwvdata"];
                  openNetworkId = Lib.gsXmlAttr (oZwaveData, "network");
                  break;
               // Versions 1.0 to 1.2 keep it in properties/network, read as the "value" of the
               // "id" element.
               case "1.2":
               case "1.1":
               case "1.0":
                  XmlNode    properties = oNode["properties"];
                  XmlNode    network    = properties["network"];
                  openNetworkId = Lib.gsXmlNodeAttr (network, "id", "value");
                  break;
               default:
                  // No compare if version "REALLY" not matching exactly!
                  return true;
            }

            // A project with no network id, or the same id, may be loaded; otherwise the user is
            // warned with the file name and false refuses the overwrite.
            if ((Lib.gbNullOrEmpty(openNetworkId)) || (openNetworkId == currentNetworkId))
                 return true;
            string fmt = msGetMsg("lngMsg_MsgProjectOverwriteDiffNetID");
            Messages.MsgWarning (string.Format (fmt, sFile));
            return false;
        }
        public override bool gbAddOnOption (EnumAddOnOps eOps, object[] oParams)
        {
            // oParams holds the tree of option groups at 0 and the tab control at 1; at aooInit
            // index 2 holds the dialog's OK button.
            TreeView  tvwGroups      = oParams[0] as TreeView;
            TabControl tabControl    = oParams[1] as TabControl;
            switch (eOps) {
                case EnumAddOnOps.aooInit:
                    // aooInit must come first: it creates the static option form that aooCheck,
                    // aooSave, aooDefault and aooDone all use.
                    foZwvOption = new frmZwvOption ();
                    Button btnOk = oParams[2] as Button;
                    foZwvOption.gSetButtonOK (btnOk);
                    foZwvOption.gLoadFromDesktop();
                    // The form's own tab pages are moved into the host dialog, and each tree
                    // node's Tag points at its page so selecting the node can show it.
                    tabControl.TabPages.Add (foZwvOption.tabRF);
                    tabControl.TabPages.Add (foZwvOption.tabDiagnostic);
                    tvwGroups.Nodes.Add (foZwvOption.tabRF.Text).Tag         = foZwvOption.tabRF;
                    tvwGroups.Nodes.Add (foZwvOption.tabDiagnostic.Text).Tag = foZwvOption.tabDiagnostic;
                    // The advanced page is added only when the application runs with advanced
                    // options on.
                    if (CApplication.poApp.pbAdvancedOptions) {
                       tabControl.TabPages.Add (foZwvOption.tabAdvanced);
                       tvwGroups.Nodes.Add (foZwvOption.tabAdvanced.Text).Tag = foZwvOption.tabAdvanced;
                    }
                    break;
                case EnumAddOnOps.aooDone:
                    // Disposes the option form and clears the static reference; any later
                    // operation other than aooInit would find it null.
                    foZwvOption.Dispose ();
                    foZwvOption = null;
                    break;
                case EnumAddOnOps.aooCheck:
                    // Returns the form's verdict directly, so an invalid value keeps the dialog
                    // from closing.
                    return foZwvOption.gbCheckValues (tvwGroups);
                case EnumAddOnOps.aooSave:
                    // Saving writes the form values, stores the shared settings in the active
                    // desktop, then redraws the diagnostic view so new display options apply at
                    // once.
                    foZwvOption.gSave();
                    CZWVGlobals.poInstance.gSaveDesktop (CApplication.poApp.poActiveDesktop);
                    poDetailDiagnostic.gInvalidate();
                    break;
                case EnumAddOnOps.aooDefault:
                    foZwvOption.gSetDefaultValues();
                    break;
                default:
                    Messages.MsgWarning ("Unhandled  EnumAddOnOps:" + Enum.GetName(typeof (EnumAddOnOps), eOps));
                    break;
            }
            return true;
        }
        public override bool gbInit ()
        {
            // Settings come from the active desktop before anything else so the views created
            // below start with them.
            CZWVGlobals.poInstance.gLoadDesktop (CApplication.poApp.poActiveDesktop);
			
            // Registers this instance as the handler that static code and the diagnostic helpers
            // reach through CZWVGlobals.
            CZWVGlobals.poDeviceHandler = this;
            foDeviceView = new frmZwvModeDevice ();
            foDetailDiagnostic = new frmDetailDiagnostic ();
            CApplication.pevOnAppEvent += new EventOnAppEvent (mDoOnAppEvent);
            pevConnected += new EventHandlerConnected (mShowConnectionState);
            CApplication.poApp.gAddNavigatorDragDrop (mNavigatorDragOver, mNavigatorDragDrop);
            // The battery panel must exist before mCreateBattery, which writes its text at once;
            // the connected panel must exist before mLocalize sets its tooltip.
            foBatteryPanel   = CApplication.poApp.goCreateStatusBarPanel (100);
            foBatteryPanel.Alignment = HorizontalAlignment.Center;
            foConnectedPanel = CApplication.poApp.goCreateStatusBarPanel (50);
            foConnectedPanel.Alignment = HorizontalAlignment.Center;
            mCreateBattery ();
            mLocalize();
            return true;
        }
        private void mNavigatorDragOver (object sender, DragEventArgs e)
        {
            // Starts at None so every early return below refuses the drop.
            e.Effect = DragDropEffects.None;
            if (!(sender is ListView)) return;
            ListView lvwSender = (ListView) sender;
            Point mouse = lvwSender.PointToClient (new Point(e.X, e.Y));
            ListViewItem item = lvwSender.GetItemAt (mouse.X, mouse.Y);
            if (item == null) return;
            CHandlerModeItem mode = item.Tag as CHandlerModeItem;
            if (mode == null) return;
            // Only the basket mode entry of the navigator accepts drops.
            if (mode.psId != csModBasket) return;

            if (e.Data.GetDataPresent (typeof (DeviceList))) {
                DeviceList drag = (DeviceList) e.Data.GetData (typeof (DeviceList));
                // Dropping on the basket is allowed only when the basket is not already shown, and
                // only for exactly one device of this handler's system.
                if (!(foDeviceView.gbIsBasketVisible())) {
                    if ((drag.Count == 1) && (drag[0].psDeviceSystem == psSystem))
                        e.Effect = e.AllowedEffect;
                }
            }
        }
        private void mNavigatorDragDrop (object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent (typeof (DeviceList))) {
                DeviceList drag = (DeviceList) e.Data.GetData (typeof (DeviceList));
                if ((drag.Count == 1) && (drag[0].psDeviceSystem == psSystem)) {
                    // A drop puts the dragged device on the ignore path through the device view.
                    foDeviceView.gIgnoreDevice (drag[0]);
                    e.Effect = e.AllowedEffect;
                }
            }
        }
        public override bool gbConnect ()
        {
            // Only records the time; the actual link is built by the connect dialog, not here.
            fdtLastActivity = DateTime.Now;
            return true;
        }
        public override bool gbDisconnect ()
        {
            return true;
        }
        public override void gGenerateDemo()
        {
            XmlDocument  doc;
            XmlNode      node;
            XmlNode      parent;
            string       fileName;
            DeviceList   devices;
            
            // The user picks the target file; cancelling the dialog ends the export with nothing
            // written.
            using (SaveFileDialog dialog = new SaveFileDialog()) {
                dialog.Title  = "Export of demo.xml";
                dialog.Filter = "XmlFiles (*.xml)|*.xml";
                dialog.FileName = "demo.xml";
                dialog.InitialDirectory = "PRJ\\";
                DialogResult res = dialog.ShowDialog (CApplication.poApp.poDialogOwner);
                if (res != DialogResult.OK)
                    return;
                fileName = dialog.FileName;
            }

            doc = new XmlDocument();
            // The root holds a delay element with value 1, then a devices section and a diagnostic
            // section.
            doc.LoadXml ("<demo></demo>");
            node = Lib.goAppendNewElement (doc.DocumentElement, "delay");
            Lib.gSetNodeAttr (node, "value", "1");

            // Devices
            parent = Lib.goAppendNewElement (doc.DocumentElement, "devices");
            foreach (Device device in CApplication.poApp.goDevices (psSystem)) {
                node = Lib.goAppendNewElement (parent, "device");
                Lib.gSetNodeAttr (Lib.goAppendNewElement (node, "type"),          "value", device.psDeviceType);
                Lib.gSetNodeAttr (Lib.goAppendNewElement (node, "system"),        "value", device.psDeviceSystem);
                Lib.gSetNodeAttr (Lib.goAppendNewElement (node, "network"),       "value", CZWVGlobals.poInstance.psNetworkId);
                Lib.gSetNodeAttr (Lib.goAppendNewElement (node, "address"),       "value", device.psDeviceAddress);
                Lib.gSetNodeAttr (Lib.goAppendNewElement (node, "power"),         "value", Device.gsPowerToString (device.pePowerSource));
                Lib.gSetNodeAttr (Lib.goAppendNewElement (node, "multilevellinksupport"), "value", Lib.gsBoolToString (device.pbMultiLevelLinkSupport));
                // The multiaddress element is written only for devices that have at least one
                // extra address, each with its value and type.
                if (device.poMultiAddress.Count != 0) {
                    XmlNode multiNode = Lib.goAppendNewElement (node, "multiaddress");
                    foreach (DeviceMultiAddressItem multiAddress in device.poMultiAddress) {
                        XmlNode addressNode = Lib.goAppendNewElement (multiNode, "address");
                        Lib.gSetNodeAttr (addressNode, "value", multiAddress.iValue);
                        Lib.gSetNodeAttr (addressNode, "type",  multiAddress.iType);
                    }
                }
            }
           
           // Diag
           // Diag Items
           devices = CApplication.poApp.goDevices (psSystem);
           parent = Lib.goAppendNewElement (doc.DocumentElement, "diagnostic");
           XmlNode diagNode = Lib.goAppendNewElement (parent, "items");
           foreach (Device diagDevice in devices) {
              // Source and destination are looked up by diagnostic index; devices not in the
              // diagnostic list give an index the matrix has no item for, and those pairs are
              // skipped.
              int iSrcIndex = DiagnosticData.poDiagDevices.giIndexOf (diagDevice);
              // Alle Device
              foreach (Device item in devices) {
                 // A device is never paired with itself, so a project of n devices yields at most
                 // n*(n-1) items.
                 if (diagDevice == item) {
                    continue;
                 }
                 int iDstIndex = DiagnosticData.poDiagDevices.giIndexOf (item);
                 DiagMatrixItem iDiagItem = DiagnosticData.poDiagMatrix.goGetItem (iSrcIndex, iDstIndex);
                 if (iDiagItem == null) continue;

                 XmlNode itemNode = Lib.goAppendNewElement (diagNode, "item");
                 Lib.gSetNodeAttr (itemNode, "srcid",    diagDevice.psDeviceAddress);
                 Lib.gSetNodeAttr (itemNode, "dstid",    item.psDeviceAddress);
                 Lib.gSetNodeAttr (itemNode, "routing",  Lib.gsBoolToString (iDiagItem.pbNeighboursOrigin));
                 // The signal attribute is empty unless a signal was actually measured for that
                 // pair.
                 Lib.gSetNodeAttr (itemNode, "signal",   iDiagItem.pbMeasuredSignal ? iDiagItem.pdSignalStrenghtMeasured.ToString() : "");
             } // Foreach DeviceItems
           } // Foreach diagDevice


            // Write ZIP-Directory file
            ZipHandler.gSave (doc.OuterXml, fileName);

            Messages.MsgInfo (CApplication.poApp.poDialogOwner, "Generated to: " + fileName);
        }
        
        // ---- Properties
        // Last Activity
        public DateTime pdtLastActivity
        {
            get { return fdtLastActivity; }
        }

        // ---- virtual Functions
        // Scan
        public override void gScan()
        {}
        public override void gRediscovery()
        {
            // The message ids name the texts reported for each device that succeeds or fails.
            mExecute (HandlerMode.hmRediscovery, "lngMsg_HRediscoveryDone", "lngMsg_HRediscoveryFailed");
        }
        public override void gUpdate()
        {
            mExecute (HandlerMode.hmUpdate, "lngMsg_HUpdateDone", "lngMsg_HUpdateFailed");
        }
        public override void gDelete()
        {
            mExecute (HandlerMode.hmDelete, "lngMsg_HRemoveDeviceDone", "lngMsg_HRemoveDeviceFailed");
        }
        public override void gSecurity (bool bLock)
        {
            // One pair of texts serves both lock and unlock; only the operation differs.
            mExecute (bLock ? HandlerMode.hmSecurityLock : HandlerMode.hmSecurityUnlock, "lngMsg_HSecureDeviceDone", "lngMsg_HSecureDeviceFailed");
        }
        public override void gClear()
        {
            // Resets the work list before a new run; gAbort's flag is cleared here too, so an
            // abort from an earlier run does not stop the next one.
            foHandled.Clear();
            foLinks.Clear();
            fbAbort = false;
        }
        public override void gAddDevice (Device oDevice)
        {
            foHandled.Add (oDevice);
        }
        public override void gAddLink (string sSrcDevGuid, string sSrcPartId, string sDstDevGuid, string sDstPartId, string sFunctionId)
        {
            foLinks.Add (new string[] { sSrcDevGuid, sSrcPartId, sDstDevGuid, sDstPartId, sFunctionId });
        }
        public override void gAbort()
        {
            fbAbort = true;
        }
        /// <summary>
        /// One operation on one device: the controller's command, or the simulator's answer.
        /// </summary>
        protected abstract bool mbExecute (HandlerMode eOperation, Device oDevice);
        /// <summary>
        /// The signal of the link from the device of diagnostic index iSrc to that of iDst, -1 when
        /// the frames do not arrive.
        /// </summary>
        protected abstract int miMeasureLink (Device oSrc, Device oDst, MeasureData rData);
        /// <summary>
        /// Reads the neighbours of a device into the routing table.
        /// </summary>
        protected abstract bool mbReadRoutingTable (Device oDevice);
        /// <summary>
        /// Runs the operation on every device to perform and reports each outcome. A battery
        /// device must be woken up by its user, which a notification asks for.
        /// </summary>
        private void mExecute (HandlerMode eOperation, string sDone, string sFailed)
        {
            // Devices are counted first so the progress percentage can be reported per device;
            // with no devices to perform the loop body never runs, so the division by zero cannot
            // happen.
            int iDone = 0, iCount = 0;
            foreach (Device oDevice in foHandled)
                if (oDevice.pbHandlerPerform) iCount++;
            foreach (Device oDevice in foHandled) {
                if (!oDevice.pbHandlerPerform) continue;
                // An abort or a handler failure stops the whole run before the next device;
                // devices already done keep their results.
                if (fbAbort || pbFailed) return;
                // Battery-powered devices get a notification asking the user to wake them, which
                // is hidden again once the device's operation returns.
                if (oDevice.pePowerSource == PowerType.ptDC)
                    mNotify (HandlerNotificationType.hntShow, string.Format ("{0}: {1}", oDevice.psName, msGetMsg ("lngMsg_HUpdateWakeUp")));
                oDevice.pbHandlerExecuted = mbExecute (eOperation, oDevice);
                mNotify (HandlerNotificationType.hntHide, null);
                mInformation (oDevice.psName + ": " + msGetMsg (oDevice.pbHandlerExecuted ? sDone : sFailed), !oDevice.pbHandlerExecuted);
                // Progress is the share of performed devices done so far: with 3 devices it
                // reports 33, 66 and 100.
                if (pevPercentEstimation != null) pevPercentEstimation (++iDone * 100 / iCount);
                // Follow-up changes to the project are applied only for devices whose operation
                // succeeded.
                if (!oDevice.pbHandlerExecuted) continue;
                switch (eOperation) {
                    case HandlerMode.hmUpdate:
                        // A successful update clears every flag of the device, marking it as in
                        // step with the project.
                        oDevice.piFlags = 0;
                        break;
                    case HandlerMode.hmDelete:
                        // Removal also drops the device from the diagnostic data and refreshes the
                        // device list.
                        gRemoveDevice (oDevice, false);
                        break;
                    case HandlerMode.hmSecurityLock:
                        oDevice.prSecurity.peState = TypeDeviceSecurity.eState.ssLocked;
                        break;
                    case HandlerMode.hmSecurityUnlock:
                        oDevice.prSecurity.peState = TypeDeviceSecurity.eState.ssUnlocked;
                        break;
                    case HandlerMode.hmRediscovery:
                        // Clearing DiscoverDevice is what ends the out-of-date warning in
                        // mbCheckRoutingTable for this device; its neighbours are then read into
                        // the bit matrix.
                        oDevice.gClearFlags ((int)DeviceModeFlags.DiscoverDevice);
                        mbReadRoutingTable (oDevice);
                        break;
                }
            }
        }
        protected void mInformation (string sInformation, bool bError)
        {
            // Raised unconditionally, unlike mNotify, so a listener must be attached before any
            // device operation reports.
            pevInformation (sInformation, bError ? HandlerInfoType.hitError : HandlerInfoType.hitInfo);
        }
        protected void mNotify (HandlerNotificationType eType, string sNotification)
        {
            if (pevNotification != null) pevNotification (eType, sNotification);
        }
        protected void mSetConnected (bool bConnected)
        {
            // Stores the state and tells listeners with the localized text; gbInit subscribes
            // mShowConnectionState, which updates the status panel and action buttons.
            fbConnected = bConnected;
            if (pevConnected != null) pevConnected (bConnected, bConnected ? fsConnected : fsDisconnected);
        }
        /// <summary>
        /// The device of a diagnostic index: the measure forms set piDiagIndex before they hand
        /// the devices in.
        /// </summary>
        private Device moGetDiagDevice (int iIndex)
        {
            // Linear search over the handed-in devices; gives null when no device has that index.
            foreach (Device oDevice in foHandled)
                if (oDevice.piDiagIndex == iIndex) return oDevice;
            return null;
        }
        public virtual void gRecreatePrimary()
        {}
        public virtual bool gbChangePrimary (Device oDevice)
        {
            // The first non-ignored primary device loses the role and oDevice gains it; with no
            // primary found nothing changes and false is returned.
            foreach (Device dv in CApplication.poApp.goDevices (psSystem)) {
                if (dv.pbIgnore) continue;
                if (dv.pbPrimary) {
                    dv.pbPrimary = false;
                    oDevice.pbPrimary = true;
                    return true;
                }
            }
            return false;
        }
        // Measure
        /// <summary>
        /// Measures the links that pevMeasureRequest asks for until it cancels.
        /// </summary>
        public override void gMeasure()
        {
            MeasureData rMeasure;
            bool bCancel;
            // Pull loop: each request fills the next link to measure, and the result for it is
            // sent back before asking again, until the requester sets bCancel or the run is
            // aborted or failed.
            pevMeasureRequest (out rMeasure, out bCancel);
            while (!bCancel && !fbAbort && !pbFailed) {
                pevMeasureResult (rMeasure, miMeasureLink (moGetDiagDevice (rMeasure.iSectorFrom), moGetDiagDevice (rMeasure.iSectorInto), rMeasure));
                pevMeasureRequest (out rMeasure, out bCancel);
            }
        }
        /// <summary>
        /// Reads the neighbours of every diagnosed device (with bRoutingTable, or when the project
        /// holds none) and hands the table over by diagnostic index.
        /// </summary>
        public override void gMeasureRoutingTable (bool bRoutingTable)
        {
            int iCount = 0;
            // The table size is the highest diagnostic index plus one; indexes 0, 1 and 3 give 4.
            // Every index below that count must belong to a handed-in device, because
            // moGetDiagDevice is dereferenced for each.
            foreach (Device oDevice in foHandled)
                iCount = Math.Max (iCount, oDevice.piDiagIndex + 1);
            // Devices are read only when asked or when the project held no routing table;
            // otherwise the loaded bit matrix is reported as it stands.
            if (bRoutingTable || !fbRoutingInProject)
                for (int i = 0; i < iCount && !fbAbort && !pbFailed; i++)
                    if (!mbReadRoutingTable (moGetDiagDevice (i)))
                        mInformation (moGetDiagDevice (i).psName + ": " + msGetMsg ("lngMsg_HReadRoutingTableFailed"), true);
            bool[][] abRoutingTable = new bool[iCount][];
            for (int i = 0; i < iCount; i++) {
                abRoutingTable[i] = new bool[iCount];
                for (int j = 0; j < iCount; j++)
                    abRoutingTable[i][j] = (i != j) && gbGetRoutingTable (Lib.gbyStrToByte (moGetDiagDevice (i).psDeviceAddress), Lib.gbyStrToByte (moGetDiagDevice (j).psDeviceAddress));
            }
            if (pevRoutingTable != null) pevRoutingTable (abRoutingTable);
        }

        // ---- Handler
        public override void gMeasureDC (int iDCDevice, int[] aiACDevices, MeasureData rData,
                                        ref int[] aiSignals, ref int iProcessed)
        {
            // iProcessed counts the links measured; on abort or failure it stops early and tells
            // the caller how many leading entries of aiSignals hold results. aiSignals must be at
            // least as long as aiACDevices.
            for (iProcessed = 0; iProcessed < aiACDevices.Length && !fbAbort && !pbFailed; iProcessed++)
                aiSignals[iProcessed] = miMeasureLink (moGetDiagDevice (iDCDevice), moGetDiagDevice (aiACDevices[iProcessed]), rData);
        }
        public virtual void gMeasureAC (int iSrcDevice, int iDstDevice, MeasureData rData, ref int iSignal)
        {
            iSignal = miMeasureLink (moGetDiagDevice (iSrcDevice), moGetDiagDevice (iDstDevice), rData);
        }

        
        
        // Ueberschreiben Loaden des XML-Nodes
        protected override void mLoadHandlerSection (XmlNode oHandlerSection)
        {
            // The diagnostic matrix is built from the diagnose section before rediscovery timings
            // and device types are read.
            XmlNode         oDiagSection = oHandlerSection["diagnose"];
            DiagnosticData.gCreateDiagMatrix (oDiagSection);
            XmlNode         oRediscovery = oHandlerSection["rediscovery"];
            mLoadRediscovery (oRediscovery);
            XmlNode         oDevTypes = oHandlerSection["devicetypes"];
            mLoadDeviceTypes (oDevTypes);
        }
        
        private void mLoadRediscovery (XmlNode oRediscovery)
        {
            // Missing or unparsable values fall back to 420 for the offset and 200 per node.
            fiRediscoveryTimeOffset = Lib.giStrToIntDef (Lib.gsXmlNodeAttr (oRediscovery, "timeoffset", "value"), 420);
            fiRediscoveryTimeNode   = Lib.giStrToIntDef (Lib.gsXmlNodeAttr (oRediscovery, "timenode", "value"), 200);
        }
        private void mLoadDeviceTypes(XmlNode oDeviceTypes)
        {
            // With no devicetypes section the type list is left as it is.
            if (oDeviceTypes == null) return;
            
            foreach (XmlNode devicetype in oDeviceTypes.ChildNodes) {
                if (devicetype.Name == "devicetype") {
                    TypeZWVDeviceType deviceType;
                    deviceType.iID = Lib.giStrToIntDef(Lib.gsXmlAttr(devicetype, "id"), -1);
                    deviceType.sName = Lib.gsXmlAttr(devicetype, "value");
                    // An entry without a numeric id or a value ends loading of the rest of the
                    // section; entries already added stay.
                    if ((deviceType.iID == -1) || (deviceType.sName == null)) return;
                    foDeviceTypes.Add(deviceType.iID, deviceType);
                }
            }
        }

        protected struct TypeZWVDeviceType
        {
            public int iID;
            public string sName; 
        }
      
        public void gDiagnosticChanged (bool bNeedSnapshot)
        {
            // Records which kind of change happened: needing a snapshot asks the user on close,
            // needing a save does not.
            if (bNeedSnapshot)
               feDiagnosticChanged = CDiagnosticState.dsNeedSnapshot;
            else
               feDiagnosticChanged = CDiagnosticState.sdNeedSave;
        }
		
        // ---- private Functions
        private void mCreateBattery()
        {
           // Re-reads the battery state whenever the system reports a power mode change; the
           // initial call fills the panel right away.
           Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(SystemEvents_PowerModeChanged); 
           mUpdateBatteryStatus();
        }
         
        protected void mLocalizeConnected()
        {
          fsConnected    = msGetMsg ("lngMsg_StatusConnected");
          fsDisconnected = msGetMsg ("lngMsg_StatusDisconnected");
          // Before gbInit creates the panel only the texts are updated; afterwards the tooltip
          // follows the current connection state.
          if (foConnectedPanel == null) return;
          if (pbConnected) foConnectedPanel.ToolTipText = fsConnected;
          else             foConnectedPanel.ToolTipText = fsDisconnected;
        }
        protected override void mLocalize()
        {
           mLocalizeConnected ();
        }

        private void SystemEvents_PowerModeChanged (object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        { // neu anzeigen                                            
            mUpdateBatteryStatus();
        }
        private void mDoOnAppEvent (CAppEventObject oEventObject)
        {
            EnumTypeAppEvent eEvent = oEventObject.peAppEvent;
            switch (eEvent) {
                case EnumTypeAppEvent.aevProject:
                    mAppEventProject (oEventObject as CAppEventProject);
                   break;
            }
        }
        private void mDiagnosticNotChanged (bool bForce)
        {
            // Forced, any pending state is cleared; unforced, only a plain pending save is cleared
            // and a pending snapshot survives.
            if (bForce) 
                feDiagnosticChanged = CDiagnosticState.dsOK;
            else 
               if (feDiagnosticChanged == CDiagnosticState.sdNeedSave) // never changed after snapshot
                  feDiagnosticChanged = CDiagnosticState.dsOK;
        }
        private void mAppEventProject (CAppEventProject oEvent)
        {
            switch (oEvent.peAction) {
                case EnumProjectAction.apjUserChange:
                    // Changing user or opening another project is refused while connected, with a
                    // warning.
                    oEvent.pbCancel = pbConnected;
                    if (pbConnected) {
                        Messages.MsgWarning (msGetMsg("lngMsg_ChangeUser"));
                    }
                    break;
                case EnumProjectAction.apjProjectBeforeOpen:
                    oEvent.pbCancel = pbConnected;
                    if (pbConnected) {
                        Messages.MsgWarning (msGetMsg("lngMsg_NewProjectConnect"));
                    }
                    break;
                case EnumProjectAction.apjProjectBeforeClose:
                    if (pbConnected) {
                        // When the application quits while connected, an orderly disconnect is
                        // attempted and its refusal cancels the close; closing a project without
                        // quitting while connected is refused.
                        if (oEvent.pbQuit) { // Application wird beendet
                           oEvent.pbCancel = !mbDoActionDisconnect (true);
                        }
                        else {
                           Messages.MsgWarning (msGetMsg("lngMsg_NewProjectConnect"));
                           oEvent.pbCancel = true;
                        }
                    }
                    if (!oEvent.pbCancel) { // Diagnostic Speichern?
                       // A pending snapshot makes the user confirm closing; answering no cancels
                       // the close.
                       if (feDiagnosticChanged == CDiagnosticState.dsNeedSnapshot) {
                          oEvent.pbCancel = !Messages.MsgYNWarning (Messages.poMsgOwner, msGetMsg ("lngMsg_DiagnosticSave"));
                          if (oEvent.pbCancel) return;
                       }
                    }
                    break;
                case EnumProjectAction.apjProjectAfterOpen:
                    // After opening, a plain pending save is dropped but a pending snapshot stays.
                    mDiagnosticNotChanged (false);
                    break;
                case EnumProjectAction.apjProjectAfterSave:
                    mDiagnosticNotChanged (true);
                    break;
                case EnumProjectAction.apjProjectAfterClose:
                    // After closing, the network id, diagnostic views, device list and matrix are
                    // emptied so the next project starts clean; mClearProjectData lets subclasses
                    // add their own clearing.
                    CZWVGlobals.poInstance.psNetworkId = null;
                    foDetailDiagnostic.gClearViews ();
                    CZWVGlobals.poDiagDevices.gClear ();
                    CZWVGlobals.poDiagMatrix.gClear ();
                    DiagnosticData.gResyncMatrix ();
                    foDeviceView.gClear ();
                    mDiagnosticNotChanged (true);
                    mClearProjectData();
                    break;
            }
        }

        public override void gDone()
        {
            // Unsubscribing removes the project-event handler added in gbInit; the views are then
            // closed and disposed, so the refresh methods must not be called afterwards.
            CApplication.pevOnAppEvent -= new EventOnAppEvent (mDoOnAppEvent);
            foDeviceView.frmDeviceViews_Closed (null, null);
            foDeviceView.Dispose();
            foDeviceView = null;
            
            foDetailDiagnostic.frmDetailDiagnostic_Closed (null, null);
            foDetailDiagnostic.Dispose();
            foDetailDiagnostic = null;            

            foConnectedPanel = null;
            // Clears the global registration made in gbInit.
            CZWVGlobals.poDeviceHandler = null;
        }
        public override bool gbResetLayouts()
        {
            foDeviceView.gResetLayout ();
            foDetailDiagnostic.gResetLayout ();
            // Besides the two views, the saved layouts of the device editor, device order and part
            // editor are dropped from the desktop.
            CApplication.poApp.poActiveDesktop.gDeleteSection ("deviceeditor");
            CApplication.poApp.poActiveDesktop.gDeleteSection ("deviceorder");
            CApplication.poApp.poActiveDesktop.gDeleteSection ("deviceparteditor");
            return true;
        }
        public override bool gbUpdateSelection (string sMode, object oSelected)
        {
            if (sMode == csModDevice) {
                // A selected part shows the parts of its owning device; any other selection
                // empties the part list.
                if ((oSelected is Device) || (oSelected is DevicePart)) {
                    Device dev;
                    if (oSelected is Device)
                        dev = oSelected as Device;
                    else
                        dev = (oSelected as DevicePart).poOwner;

                    foDeviceView.gDisplayParts (foDeviceView.lvwDeviceParts, dev);
                }
                else {
                   foDeviceView.gClearPartList ();
                }
            }
            return true;
        }
        public override bool gbActivateMode (string sMode, bool bShow)
        {
            switch (sMode) {
                case csModDevice:
                case csModBasket:
                    {
                        if (bShow) {
                            // Showing a mode moves that view's panel into the application's main
                            // area; hiding moves it back onto its own hidden form.
                            foDeviceView.pnlContainer.Parent = CApplication.poApp.poControl;
                            CApplication.poApp.pbTopologyVisible = true;
                            foDeviceView.gClearPartList();
                            // Device and basket modes share one view; only the basket visibility
                            // differs.
                            foDeviceView.gBasketVisible(sMode == csModBasket);
                            gRefreshDeviceList();
                        } else {
                            foDeviceView.pnlContainer.Parent = foDeviceView;
                        }
                    } break;
                case csModDiagnose:
                    {
                        if (bShow) {
                            foDetailDiagnostic.pnlContainer.Parent = CApplication.poApp.poControl;
                            CApplication.poApp.pbTopologyVisible   = false;
                        } else {
                            foDetailDiagnostic.pnlContainer.Parent = foDetailDiagnostic;
                        }
                    } break;
                // A null mode with bShow resets the status panel to the disconnected look.
                case null:
                    if (bShow) mShowConnectionState(false, fsDisconnected);
                    break;
                default:
                    MessageBox.Show("gbActivateMode:" + sMode);
                    break;
            }
            // Always reports false whatever mode was handled.
            return false;
        }
        public override void gLoadFromProject (XmlNode oProjectNode, XmlNode oHandlerNode, Version oVersion)
        {
            // The routing table is loaded first because gLoadDiagnosticDevices fills the
            // diagnostic matrix from it.
            mLoadRoutingTable (oHandlerNode);   // Routing-Tabelle aus Projekt
            gLoadDiagnosticDevices ();      // Nodes die diagnostiziert werden ermitteln
            foDetailDiagnostic.gClearViews ();

            // Cleared first so a project that names no network leaves no id from the previous one.
            CZWVGlobals.poInstance.psNetworkId = null;
            // Files older than 1.3 keep the network id in the project properties; without a
            // project node nothing more is loaded.
            if (oVersion.CompareTo (new Version (1, 3)) < 0) {
            	if (oProjectNode == null) return;
                XmlNode    properties = oProjectNode["properties"];
                XmlNode    network    = properties["network"];
                string     id         = Lib.gsXmlNodeAttr (network, "id", "value");
                CZWVGlobals.poInstance.psNetworkId = id;
            } else {
                XmlNode diag = oHandlerNode["diagnostic"];
                if (diag != null) foDetailDiagnostic.gLoadFromProjectXml (diag, oVersion); // do this first so we already have something to sync and migrate
                CZWVGlobals.poInstance.gLoadFromProject (oHandlerNode);
            }
            // The diagnostic view is told once, after both paths, that its device set changed.
            foDetailDiagnostic.gDevicesChanged();
        }
        public override void gSaveIntoProject (XmlNode oHandlerNode)
        {
            // Written in the order diagnostic section, shared settings, then route table.
            XmlNode diag = Lib.goAppendNewElement (oHandlerNode, "diagnostic");
            foDetailDiagnostic.gSaveToProjectXml (diag);
            CZWVGlobals.poInstance.gSaveIntoProject (oHandlerNode);
            mSaveRoutingTable (oHandlerNode);   // Routing-Tabelle
        }
        
        protected void mSaveRoutingTable (XmlNode oHandlerNode)
        { // Tabelle sichern
          // <routetable>
          //   <routeitem id = "1" mask = "ABCD"
          XmlNode parent = Lib.goAppendNewElement (oHandlerNode, "routetable");

          // Each row becomes one routeitem with its zero-based row as id and its 32 bytes as 64
          // hex digits, first byte first; rows with no bit set are left out.
          for (int row = 0; row < 255; row++) {
              string str = "";
              byte bby = 0;
              for (byte col = 0; col < 32; col++) {
                  // OR-ing all bytes of a row gives zero only when the row is empty.
                  bby |= mabyRoutingTable[row, col];
                  str += string.Format("{0:X2}", mabyRoutingTable[row, col]);
              }
              if (bby == 0) continue;
              XmlNode node = Lib.goAppendNewElement (parent, "routeitem");
              Lib.gSetNodeAttr (node, "id", row);
              Lib.gSetNodeAttr (node, "mask", str);
          }
        }
        protected void mLoadRoutingTable (XmlNode oHandlerNode)
        { // Tabelle laden
          // <routetable>
          //   <routeitem id = "1" mask = "ABCD"
            fbRoutingInProject = false;
            mClearRoutingTable();
            if (oHandlerNode == null) return;
            XmlNode parent = oHandlerNode["routetable"];
            if (parent == null) return;

            foreach (XmlNode node in parent.ChildNodes) {
                if (node.Name != "routeitem") continue;
                int id = Lib.giStrToIntDef(Lib.gsXmlAttr(node, "id"), -1);
                // Items without a numeric id are skipped. The id is used as the zero-based row
                // directly, matching mSaveRoutingTable.
                if (id == -1) { // id is to be obligatory!
                    continue;
                }
                string mask = Lib.gsXmlAttr(node, "mask");
                if (Lib.gbNullOrEmpty(mask)) {
                    continue;
                }
                fbRoutingInProject = true;
                // The mask must hold at least 64 hex digits; each pair is parsed as one byte into
                // the row, so a short mask throws from Substring and a non-hex pair throws from
                // Convert.ToByte.
                for (byte col = 0; col < 32; col++) {
                    byte by = System.Convert.ToByte(mask.Substring(col*2, 2), 16);
                    mabyRoutingTable[id, col] = by;
                }
            }
        }

        protected string msGetMsg (int iItem, string sDefault)
        {
            // Numbered texts come from catalog 1000, falling back to sDefault.
            return Localizer.gsText (1000, iItem, sDefault);
        }

        protected string mLoadMessage (int iCatalog, int iItem)
        {
            return Localizer.gsText (iCatalog, iItem, null);
        }
        protected string msGetMsg (string sMsgId)
        {
            // Text ids such as lngMsg_... are looked up through the extended localizer rather than
            // the numbered catalogs.
            return foLocalizerEx.gsGetTextValue (sMsgId);
        }
        private void mResetHandlerTokens()
        {
            foreach (Device device in CApplication.poApp.goDevices(psSystem)) {
                // Both tokens are cleared on every device of the system, so marks from an earlier
                // action never leak into the next.
                device.pbHandlerPerform = false; // Reset required tokens
                device.pbHandlerExecuted = false;
            }
        }

        public void gRediscoveryList (ArrayList oSelection)
        {
            mbDoRediscovery (oSelection);
        }
        // ---- private Funktionen
        private bool mbRediscoverySupport (Device oDevice) 
        {
            // Ignored devices never take part; mains-powered devices always do; battery devices
            // only when their device info reports IsSlave as true.
            if (oDevice.pbIgnore) return false;
            if  (oDevice.pePowerSource == PowerType.ptAC) return true;
            if ((oDevice.pePowerSource == PowerType.ptDC) && (oDevice.poDeviceInfo != null)) {
                object oIsSlave = oDevice.poDeviceInfo.poProperty ("IsSlave");
                if (oIsSlave != null) return (bool) oIsSlave;
            }
            return false;
        }
        private bool mbDoRediscovery (ArrayList oSelection)
        {
            int acDevices = 0;
            int dcDevices = 0;
            DeviceList devices = CApplication.poApp.goDevices(psSystem);
            mResetHandlerTokens();
            
            foreach (Device device in devices) {
                if (!mbRediscoverySupport(device)) continue;
                switch (device.pePowerSource) {
                    case PowerType.ptAC: acDevices++; break;
                    case PowerType.ptDC: dcDevices++; break;
                    default: break;
                }
            }
            // Rediscovery needs at least one mains device, and a single mains device with no
            // battery devices has nothing to discover against.
            if (acDevices == 0) return false;
            if ((acDevices == 1) && (dcDevices == 0)) return false;
            foreach (Device device in devices) {
                // With no selection, devices whose DiscoverDevice flag is set are redone. With a
                // selection, only the selected devices are.
                if (oSelection == null)
                    device.pbHandlerPerform = device.gbCheckFlags ((int)DeviceModeFlags.DiscoverDevice);
                else 
                    device.pbHandlerPerform = oSelection.Contains (device);
                if (!device.pbHandlerPerform) continue;
                device.pbHandlerPerform = false;
                if (!mbRediscoverySupport (device)) continue;
                
                // Mains devices are rediscovered only when there are at least two of them; a lone
                // mains device with battery devices present is left out and only the battery
                // devices run.
                if ((device.pePowerSource == PowerType.ptAC) && (acDevices > 1)) 
                    device.pbHandlerPerform = true;
                else 
                    if (device.pePowerSource == PowerType.ptDC) 
                        device.pbHandlerPerform = true;
                
                // The DiscoverDevice flag marks a device for pending rediscovery.
                // mbCheckRoutingTable reads it to warn that the routing table is out of date.
                if (device.pbHandlerPerform) {
                    // The flag stays set until a successful rediscovery clears it in mExecute, so
                    // a failed one keeps the project marked as out of date.
                    device.gSetFlags ((int)DeviceModeFlags.DiscoverDevice);
                }
            }
            base.poHandlerData.pbSelection = (oSelection != null);
            // The project is saved before the dialog runs; a refused save ends the action before
            // any device is touched.
            if (!CApplication.poApp.gbProjectSave (null))
                return false;
            using (frmZWVHandler form = new frmZWVHandler(CHandlerAction.hmRediscovery)) {
                form.gbShowDialog();
            }
            foreach (Device device in devices) {
                if (!device.pbHandlerPerform) continue;
                // Measured signals are dropped for every rediscovered device that is in the
                // diagnostic list, since its neighbours may have changed.
                int index = DiagnosticData.poDiagDevices.giIndexOf (device);
                if (index < 0) {
                    continue;
                }
                DiagnosticData.poDiagMatrix.gClearMeasuredSignal(index);
            }
            // wir aktualisieren das routing-table aus der frame
            gUpdateDiagRoutingTable(false);
            // After copying the new bit matrix into the diagnostic matrix, the matrix is
            // recalculated and the project saved again.
            DiagnosticData.poDiagMatrix.gRecalculate (false, false, false);
            CApplication.poApp.gbProjectSave(null);
            gRefreshDeviceList();
            return true;
        }
        /// <summary>
        /// Loops until no non-ignored device carries the DiscoverDevice flag, or the user declines.
        /// No continues without rediscovery. Cancel returns false so the caller stops. If a
        /// rediscovery leaves the flag set, Yes asks again.
        /// </summary>
        private bool mbCheckRoutingTable()
        {
            bool needsRediscovery;
            while (true) {
                needsRediscovery = false;
                // Only non-ignored devices count; an ignored device still flagged does not trigger
                // the question.
                foreach (Device device in CApplication.poApp.goDevices(psSystem)) {
                    if (device.pbIgnore) continue;
                    if (device.gbCheckFlags ((int)DeviceModeFlags.DiscoverDevice)) {
                        needsRediscovery = true;
                        break;
                    }
                }
                if (!needsRediscovery)
                    return true;
                string msg = msGetMsg ("lngMsg_RoutingTableOutOfDate");
                switch (Messages.MsgYNCancel (Messages.poMsgOwner, msg)) {
                    case DialogResult.No:
                        return true;
                    case DialogResult.Yes:
                        // After a rediscovery the loop checks the flags again, so the question
                        // repeats as long as any device stays flagged.
                        mbDoRediscovery(null);
                        break;
                    default:
                        return false;
                }
            }
        }
        private bool mbCheckDeviceContainerIsPresent()
        {
            ArrayList devices = new ArrayList();
            // Connecting or scanning needs at least one device container in the topology.
            CApplication.poApp.poTopology.gGetDeviceContainersTopology (devices);
            if (devices.Count == 0) {
                Messages.MsgWarning (msGetMsg ("lngMsg_MsgDeviceScanNotAllowed"));
                return false;
            }
            return true;
        }
        private bool mbActivateDeviceMode()
        {
            return CApplication.poApp.gbActivateMode (psSystem, csModDevice);
        }
        /// <summary>
        /// Returns false only if an event listener set pbCancel. When no listener is subscribed,
        /// it always returns true.
        /// </summary>
        private bool mbInvokeHandlerAction (EnumHandlerAction eAction, string sAction, bool bSelection)
        {
            bool bCancel = false;
            // The event object is created only when someone listens, and its pbCancel is read back
            // after the event returns.
            if (CApplication.pbAppEventSubscribed) {
                CAppEventHandlerAction appEvent = new CAppEventHandlerAction (eAction, psSystem, sAction, bSelection);
                CApplication.pevOnAppEvent (appEvent);
                bCancel = appEvent.pbCancel;
            }
            return !bCancel;
        }
        private bool mbDoActionRecreatePrimary()
        {
            DeviceList devices = CApplication.poApp.goDevices(psSystem);
            // Recreating needs at least one device and a disconnected handler.
            if (devices.Count == 0) return false;
            if (pbConnected) {
                Messages.MsgWarning (msGetMsg ("lngMsg_RecreateConnect"));
                return false;
            }
            if (!CApplication.poApp.gbProjectSave (null))
                return false;
            // Every device of the system takes part, not just a selection.
            foreach (Device device in devices)
               device.pbHandlerPerform = true;
            using (frmZWVHandler form = new frmZWVHandler(CHandlerAction.hmRecreate)) {
                form.gbShowDialog();
            }
            gRefreshDeviceList();
            CApplication.poApp.gbProjectSave(null);
            // Ends by running the full connect action, which asks the user again before
            // connecting.
            return mbDoActionConnect(); 
        }
        private bool mbDoActionChangePrimary() 
        {
            if (!pbConnected) {
               Messages.MsgWarning (msGetMsg ("lngMsg_ChangePrimaryNotConnected"));
               return false;
            }
            // The first selected device in the device list is the candidate; it must support the
            // primary role and not already hold it.
            if (foDeviceView.lvwDevices.SelectedItems.Count == 0) {
               Messages.MsgWarning (msGetMsg ("lngMsg_ChangePrimaryNoSelection"));
               return false;
            }
            Device dev = (Device) foDeviceView.lvwDevices.SelectedItems[0].Tag;
            if (!dev.pbPrimarySupport) {
               Messages.MsgWarning (msGetMsg ("lngMsg_ChangePrimarySupport"));
               return false;
            }
            if (dev.pbPrimary) {
               Messages.MsgWarning (msGetMsg ("lngMsg_ChangePrimaryIsPrimary"));
               return false;
            }
            if (!Messages.MsgYN (String.Format (msGetMsg ("lngMsg_ChangePrimaryConfirmation"), dev.psName))) {
               return false;
            }
            
            if (!CApplication.poApp.gbProjectSave(null)) return false;
            
            // Saves before and after the change, and returns the result of gbChangePrimary.
            bool bStatus = gbChangePrimary (dev);
            gRefreshDeviceList();
            CApplication.poApp.gbProjectSave (null);
            return bStatus;
        }
        private bool mbDoActionConnect()
        {
            if (!mbCheckDeviceContainerIsPresent()) return false;

            if (!Messages.MsgYN (msGetMsg ("lngMsg_QueryConnect")))
                return false;

            // The device mode is switched on even when the user declines nothing more; its result
            // is not checked.
            mbActivateDeviceMode();

            if (!CApplication.poApp.gbProjectSave (null))
                return false;

            using (frmZWVHandler form = new frmZWVHandler(CHandlerAction.hmConnect)) {
                form.gbShowDialog();
            }
            // The connect dialog may have changed the bit matrix, so it is copied into the
            // diagnostic matrix before saving.
            gUpdateDiagRoutingTable(false);
            CApplication.poApp.gbProjectSave (null);
            // Devices neu anzeigen
            gRefreshDeviceList();
            // Success means the dialog left the handler connected.
            return pbConnected;
        }
        private bool mbSomeDeviceUpdateNeeded()
        {
            foreach (Device device in CApplication.poApp.goDevices(psSystem)) {
                // Ignored devices do not count as needing an update.
                if (!device.pbIgnore && device.pbUpdateNeeded) return true;
            }
            return false;
        }
        private bool mbDoActionDisconnect (bool bClosing)
        {
            if (!pbConnected) 
                return true;
            try {
                // On closing, pending device changes ask first; then Cancel stops the close, No
                // lets it close without disconnecting, and Yes goes on to disconnect.
                if (bClosing) {
                   if (mbSomeDeviceUpdateNeeded()) {
                      if (!Messages.MsgYNWarning (Messages.poMsgOwner, msGetMsg ("lngMsg_DeviceChangedReallyDisconnectClose")))
                          return false; // Abbruch Closing
                   }
                   switch (Messages.MsgYNCancel (msGetMsg ("lngMsg_QueryDisconnectClose"))) {
                       case DialogResult.Cancel:
                           return false;
                       case DialogResult.No:
                           return true;
                   }
                }
                else {
                   // A user-started disconnect asks first, then warns about devices that still
                   // need an update.
                   if (!Messages.MsgYN (msGetMsg ("lngMsg_QueryDisconnect")))
                      return false;
                   if (mbSomeDeviceUpdateNeeded()) {
                      if (!Messages.MsgYNWarning (Messages.poMsgOwner, msGetMsg ("lngMsg_DeviceChangedReallyDisconnect")))
                          return false;
                   }
                }
                mbActivateDeviceMode();

                // An out-of-date routing table is offered a rediscovery before disconnecting;
                // Cancel there stops the disconnect.
                if (!mbCheckRoutingTable()) return false;

                if (!CApplication.poApp.gbProjectSave (null))
                    return false;

                using (frmZWVHandler form = new frmZWVHandler(CHandlerAction.hmDisconnect)) {
                    form.gbShowDialog();
                }
                CApplication.poApp.gbProjectSave (null);
                // Success means the dialog left the handler disconnected.
                return !pbConnected;
            }
            finally {
            }
        }
        private bool mbDoActionScan()
        {
            if (!mbCheckDeviceContainerIsPresent()) return false;
            
            mbActivateDeviceMode();

            if (!CApplication.poApp.gbProjectSave (null))
                return false;

            using (frmZWVHandler form = new frmZWVHandler(CHandlerAction.hmScan)) {
                form.gbShowDialog();
            }
            gUpdateDiagRoutingTable(false);

            // All measured marks are cleared after a scan so the following recalculation treats
            // every link as unmeasured.
            for (int row = 0; row < DiagnosticData.poDiagDevices.piCount; row++) {
                for(int col = 0; col < DiagnosticData.poDiagDevices.piCount; col++) {
                    DiagMatrixItem item = DiagnosticData.poDiagMatrix.goGetItem(row, col);
                    if(item != null)item.pbMeasured = false;
                }
            }

            DiagnosticData.poDiagMatrix.gRecalculate (true, true, true);

            CApplication.poApp.gbProjectSave (null);
            gRefreshDeviceList();
            return true;
        }
        public void gProgramDeviceList (ArrayList oDeviceList)
        {
            mbDoActionProgram(oDeviceList);
        }
        private bool mbDoActionProgram (ArrayList oSelection)
        {
            DeviceList devices = CApplication.poApp.goDevices(psSystem);

            if (devices.Count == 0) {
                Messages.MsgWarning (msGetMsg ("lngMsg_MsgDeviceProgramNotAllowed"));
                return false;
            }
            
            mbActivateDeviceMode();

            if (!mbCheckRoutingTable()) return false;

            foreach (Device device in devices) {
                // With a selection only the selected devices are programmed; without one, every
                // device flagged as needing an update is.
                if (oSelection != null)
                    device.pbHandlerPerform = oSelection.Contains (device);
                else
                    device.pbHandlerPerform = device.pbUpdateNeeded;
            }

            // Tells the handler dialog whether it runs on a user selection or on the whole
            // project.
            base.poHandlerData.pbSelection = (oSelection != null);

            if (!CApplication.poApp.gbProjectSave (null))
                return false;
            // Pre- and post-action events are raised only when a listener is subscribed to the
            // application event (see mbInvokeHandlerAction). Their cancel results are ignored here.
            mbInvokeHandlerAction (EnumHandlerAction.ahaHandlerActionBefore, csActProgram, base.poHandlerData.pbSelection);
            using (frmZWVHandler form = new frmZWVHandler(CHandlerAction.hmUpdate)) {
                form.gbShowDialog();
            }
            gRefreshDeviceList();
            mbInvokeHandlerAction (EnumHandlerAction.ahaHandlerActionAfter, csActProgram, base.poHandlerData.pbSelection);
            CApplication.poApp.gbProjectSave (null);

            return true;
        }
        private bool mbDoActionRediscovery()
        {
            return mbDoRediscovery (null);
        }
        private bool mbIsLastDevice (Device oDevice)
        {
            foreach (Device item in CApplication.poApp.goDevices(psSystem)) {
                // Any other non-ignored device of this system means oDevice is not the last one.
                if (item.psDeviceSystem != psSystem) continue;
                if (item == oDevice) continue;
                if (item.pbIgnore) continue;
                // Doch noch was vorhanden
                return false;
            }
            return true;
        }
        private bool mbNoDeviceSelection()
        {
            if (foDeviceView.lvwDevices.SelectedItems.Count == 0) {
               Messages.MsgWarning (msGetMsg ("lngMsg_NoDeviceSelected"));
               return true;
            }
            return false;
        }
        private bool mbDoActionRemove()
        {
            bool bLinked = false; string sList = "";

            if (mbNoDeviceSelection()) return false;

            mResetHandlerTokens();
            
            // Every selected device is checked; one that may never be deleted, or may only be
            // deleted last while others remain, stops the whole removal with a warning.
            foreach (ListViewItem item in foDeviceView.lvwDevices.SelectedItems) {
                Device oDevice = (Device) item.Tag;
                oDevice.pbHandlerPerform = true;
                sList += string.Format("{0}\r", oDevice.psName);
                if (oDevice.peDeleteTerm == DeleteTerm.dtNever) {
                    Messages.MsgWarning (string.Format (msGetMsg ("lngMsg_DeviceCantBeDeleted"), oDevice.psName));
                    return false;
                }
                if (oDevice.peDeleteTerm == DeleteTerm.dtLast) {
                    if (!mbIsLastDevice (oDevice)) {
                        Messages.MsgWarning (string.Format (msGetMsg ("lngMsg_DeviceDeleteLast"), oDevice.psName));
                        return false;
                    }
                }
                // Links on any selected device lead to an extra confirmation that all connections
                // will be deleted.
                if (CApplication.poApp.poLinkControler.gbDeviceIsLinked (oDevice))
                    bLinked = true;
            }
            if (!Messages.MsgDelete ("\r" + sList + "\r")) return false;
            if (bLinked) { // Zusatzfrage, ob verlinkung geloescht werden sollen
               if (!Messages.MsgYN (msGetMsg (216, "All connections will be deleted. Continue?")))
                   return false;
            }

            mbActivateDeviceMode();

            if (!CApplication.poApp.gbProjectSave (null))
                return false;

            using (frmZWVHandler form = new frmZWVHandler(CHandlerAction.hmDelete)) {
                form.gbShowDialog();
            }
            // After the delete dialog the project is switched to demo state and saved.
            CApplication.poApp.gSetProjectToDemo();
            CApplication.poApp.gbProjectSave (null);

            // Devices nehu anzeigen
            gRefreshDeviceList();
            // Alle  neu verdrahten
            CApplication.poApp.gUpdateAvailableModules();
            return true;
        }
        public void gLoadDiagnosticDevices ()
        {
            ArrayList oList = new ArrayList ();
            foreach (Device oDevice in CApplication.poApp.goDevices(psSystem)) {
                if (oDevice.psDeviceSystem != CZWVGlobals.poDeviceHandler.psSystem) continue;
                // A device is diagnosed when it is marked for diagnostics or is mains-powered, the
                // same rule as gAddDeviceToDiagnostic.
                if (!oDevice.pbDiagnostic && oDevice.pePowerSource != PowerType.ptAC) continue;
                oList.Add (oDevice);
            }
            CZWVGlobals.poDiagDevices.gLoadFromDevices (oList, true);
            // The matrix is emptied and resynchronised to the new device list, then filled from
            // the bit matrix without skipping battery devices.
            CZWVGlobals.poDiagMatrix.gClear();
            DiagnosticData.gResyncMatrix();
            gUpdateDiagRoutingTable(false);
        }
        internal void gRemoveDeviceFromDiagnostic (Device oDevice)
        {
            int index = DiagnosticData.poDiagDevices.giIndexOf (oDevice);
            DiagnosticData.poDiagDevices.gRemoveDevice (index);
            DiagnosticData.poDiagMatrix.gRemoveDevice (index);
            // Berechnen ueberspringen und selber triggern
            DiagnosticData.poDiagMatrix.gRecalculate (true, false, false);
            // Anzeigen in den einzelnen Diagrammen
            foDetailDiagnostic.gDevicesChanged ();
        }
        internal static void gAddDeviceToDiagnostic (Device oDevice)
        {
            // The condition reduces to pbDiagnostic or mains power; other devices are not added,
            // but the view is told of a change either way.
            if (oDevice.pbDiagnostic ||
                (!oDevice.pbDiagnostic && oDevice.pePowerSource == PowerType.ptAC)) {
                CZWVGlobals.poDiagDevices.gAddDevice(oDevice);
                CZWVGlobals.poDiagMatrix.gAddDevice(CZWVGlobals.poDiagDevices.giIndexOf(oDevice));
            }
            poDetailDiagnostic.gDevicesChanged ();
        }
        internal void gRemoveDevice (Device oDevice, bool bKeepInProject)
        {
            // After removing from the project and from diagnostics, an empty system also forgets
            // its network id.
            CApplication.poApp.gbRemoveDevice (oDevice, bKeepInProject);
            gRemoveDeviceFromDiagnostic (oDevice);
            gRefreshDeviceList();
            if (CApplication.poApp.goDevices(psSystem).Count == 0)
                base.poHandlerData.psNetwork = null;
        }
        private bool mbDoActionResetLockUnlock (bool bLock)
        {
            string sList = "";

            if (mbNoDeviceSelection()) return false;

            mResetHandlerTokens();
            
            foreach (ListViewItem item in foDeviceView.lvwDevices.SelectedItems) {
                Device oDevice = (Device) item.Tag;
                // Ignored devices in the selection are skipped; any device without security
                // support stops the whole action with a warning.
                if (oDevice.pbIgnore)  continue;
                
                if (oDevice.prSecurity.peState == TypeDeviceSecurity.eState.ssUnsupported) {
                    Messages.MsgWarning (msGetMsg ("lngMsg_DeviceDoesntSupportSecurity"));
                    return false;
                }
                oDevice.pbHandlerPerform = true;
                sList += string.Format ("{0}\r", oDevice.psName);
            }
            string msg;
            if (bLock) msg = msGetMsg ("lngMsg_DeviceLock");
            else msg = msGetMsg ("lngMsg_DeviceUnlock");
            // The lock or unlock question lists the selected names, one per line.
            if (!Messages.MsgYN (msg + "\r\r" + sList + "\r")) return false;
            mbActivateDeviceMode();

            if (!CApplication.poApp.gbProjectSave (null))
                return false;

            using (frmZWVHandler form = new frmZWVHandler(bLock ? CHandlerAction.hmSecurityLock : CHandlerAction.hmSecurityUnlock)) {
                form.gbShowDialog();
            }
            CApplication.poApp.gbProjectSave (null);

            // Devices nehu anzeigen
            gRefreshDeviceList();
            return true;
        }
        public override bool gbDoAction(string sAction)
        {
            // The admin user is refused every action with a warning.
            if (CApplication.poApp.pbIsAdmin) {
                Messages.MsgWarning (msGetMsg (236, "You are logged on as the admin user. The admin user cannot use all program functions. Restart the program and log on as an other user!"));
                return false;
            }
            switch (sAction) {
                case csActConnect:
                    return mbDoActionConnect();
                case csActRecreatePrimary:
                    return mbDoActionRecreatePrimary();
                case csActChangePrimary:
                    return mbDoActionChangePrimary();
                case csActDisconnect:
                    return mbDoActionDisconnect (false);
                case csActScan:
                    return mbDoActionScan();
                case csActProgram:
                    return mbDoActionProgram(null);
                case csActRemove:
                    return mbDoActionRemove();
                case csActResetLock:
                    return mbDoActionResetLockUnlock (true);
                case csActResetUnlock:
                    return mbDoActionResetLockUnlock (false);
                case csActRediscovery:
                    return mbDoActionRediscovery();
            }
            // An action name not handled here returns false.
            return false;
        }
        protected void mShowConnectionState (bool bConnected, string sInformation)
        {
            // The status panel shows the connect or disconnect icon and text, and exactly one of
            // the two actions is enabled at a time.
            foConnectedPanel.Icon = CZWVGlobals.poDeviceHandler.goGetHandlerActionIcon(bConnected ? csActConnect : csActDisconnect);
            foConnectedPanel.ToolTipText = sInformation;
            CApplication.poApp.gSetHandlerActionEnabled (psSystem, csActConnect, !bConnected);
            CApplication.poApp.gSetHandlerActionEnabled (psSystem, csActDisconnect,  bConnected);
        }

        private void mUpdateBatteryStatus()
        {
            Battery.ACLineStatus enPowerStatus    = Battery.GetPowerLineStatus();
            Battery.BatteryFlag  enBatteryFlags   = Battery.GetBatteryFlag();
            int iPercentage = Battery.GetBatteryLifePercentage();
            string PowerText = "";

            // AC line power shows "AC", running on battery shows "DC", and any other status shows
            // "??".
            switch (enPowerStatus) {
                case Battery.ACLineStatus.AC:
                   PowerText = "AC";
                   break;
                case Battery.ACLineStatus.Battery:
                   PowerText = "DC";
                   break;
                default:
                   PowerText = "??";
                   break;
            }
            foBatteryPanel.Text = PowerText;
            // On battery, the low three bits of the battery flags are shown by enum name together
            // with the charge, for example "DC: ... [80%]".
            if (enPowerStatus == Battery.ACLineStatus.Battery) 
                foBatteryPanel.Text += string.Format (": {0} [{1}]", (Battery.BatteryFlag) (((int) enBatteryFlags) & 7), iPercentage + "%");
        }
        protected virtual void mClearProjectData()
        {
            // Subclasses may override this to clear their own project data; they should keep
            // clearing the routing table as done here.
            fbRoutingInProject = false;
            mClearRoutingTable();
        }
        internal static bool gbRestoreIgnoredDevice (Device oDevice)
        {
            // Undoes gIgnoreDevice: the device rejoins diagnostics, modules and the topology tree,
            // and the project is marked changed.
            oDevice.pbIgnore = false;
            gAddDeviceToDiagnostic (oDevice); // Nach Restore in Diag einhaengen
            CApplication.poApp.gUpdateAvailableModules();
            CApplication.poApp.gBindDeviceToTopologyTree (oDevice);
            CApplication.poApp.gProjectChanged();
            return true;
        }
        private bool mbRediscoveryCheck (Device oDevice)
        {
            if (!mbRediscoverySupport (oDevice)) return false;
            // Only mains-powered devices that support rediscovery qualify; battery devices are
            // never rediscovered before ignoring.
            if (oDevice.pePowerSource == PowerType.ptDC) {
               return false;
            }
            return true;
        }
        internal void gIgnoreDevice(Device oDevice)
        {
            ArrayList selection = new ArrayList();
            // A qualifying device is rediscovered first; if that succeeds the device is still
            // present in the network, so it is not ignored and a warning is shown.
            if (mbRediscoveryCheck (oDevice)) {
                selection.Add (oDevice);
                mbDoRediscovery (selection);
                // Wenn rediscovery geklappt hat, dann daneben nicht interviewn
                if (oDevice.pbHandlerExecuted) {
                    Messages.MsgWarning (msGetMsg ("lngMsg_View_IgnoreExist"));
                    return;
                }
            }
            oDevice.pbIgnore = true;
            gRemoveDeviceFromDiagnostic (oDevice);
            CApplication.poApp.gUpdateAvailableModules();
            selection.Clear();
            // Once ignored, every non-ignored device whose row in the bit matrix lists the ignored
            // address as a neighbour is rediscovered, so its routes stop using that node.
            byte ignoreZwave = Lib.gbyStrToByte (oDevice.psDeviceAddress);
            foreach (Device ap in CApplication.poApp.goDevices(psSystem))
                if (!ap.pbIgnore && gbGetRoutingTable (Lib.gbyStrToByte (ap.psDeviceAddress), ignoreZwave))
                    selection.Add (ap);
            if (selection.Count > 0) 
                mbDoRediscovery (selection);

        }
    }
}
