/*
 * Runs one device-handler operation in a progress dialog, chosen by the mode given to the
 * constructor: connect, disconnect, scan, update, delete, measure, security lock or unlock,
 * rediscovery or recreate. On the first activation the form queues mDoProcess. That method hooks
 * the handler's callbacks to this form and loads the handler with this system's devices and every
 * link. It then runs the action and closes the form, whatever the outcome. During a scan, each
 * found device arrives as XML in mDoFound, which replaces any device at the same address, builds
 * and names a new one, and adds it to the application. Closing clears the handler's busy flag,
 * unhooks the callbacks and saves the window position.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Briritor.Data;
using Quabemex;
using Devices;
using Devices.Diagnostic;

namespace ZWV
{
    public partial class frmZWVHandler : frmBasicDialog
    {
        #region Constants -----------------------------------------------------
        #endregion

        #region Publics -------------------------------------------------------
        public delegate void EventDeviceAdded(Device oDevice);
        #endregion

        #region Constructor ---------------------------------------------------
        /// <summary>
        /// Stores the mode that mDoProcess, mLocalize and miGetCatalog all switch on, and creates
        /// the notification form and editor settings once for the dialog's lifetime.
        /// </summary>
        public frmZWVHandler(CHandlerAction eMode)
            : base()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            feMode = eMode;
            ffrmNotification = new frmNotification();
            foEditParams = new CDeviceEditorCfg(false, true);
        }
        #endregion

        #region Overrides -----------------------------------------------------
        #endregion

        #region Privates ------------------------------------------------------

        /// <summary>
        /// English defaults, replaced by localized text in mLocalize.
        /// </summary>
        private string fsScanningAbort = "Scanning aborted.";
        private string fsDeviceAddressNotUnique = "Device address [{0}] is not unique in [{1}] system.";
        private string fsOK = "OK";
        private string fsCancel = "Cancel";
        private string fsTimeEstimation = "Time estimation";
        private string fsPercentEstimation = "Percent estimation";
        #endregion

        #region Methods -------------------------------------------------------
        /// <summary>
        /// Resets the handler and fills it for one run. Only devices whose system matches the
        /// handler's are added, in ascending program order, while every link in the link controller
        /// is added with no system filter. iMaxScanOrder returns the highest scan order among the
        /// added devices, or 0 when there are none.
        /// </summary>
        public static void gPrepareHandler(CZWaveCommonHandler oHandler, CHandlerAction eMode, out int iMaxScanOrder)
        {
            int iDevice;
            Device oDevice;

            // Clearing first drops devices and links left from a previous run, so the same handler
            // can be reused.
            oHandler.gClear();
            oHandler.peMode = eMode;
            oHandler.poHandlerData.psNetwork = CZWVGlobals.poInstance.psNetworkId;
            oHandler.poHandlerData.pbAutoLock = CZWVGlobals.poInstance.pbAutoLockDevice;

            //Collecting devices for programming
            DeviceList oDevices = new DeviceList(false);
            foreach (Device oListed in CApplication.poApp.goDevices())
            {
                if (oListed.psDeviceSystem == oHandler.psSystem)
                    oDevices.Add(oListed);
            }
            // Devices are handed to the handler in this sorted order. Example: program orders 5,
            // 2, 9 are added as 2, 5, 9.
            oDevices.Sort(new DeviceProgramOrderComparer());

            // Starts at 0, so scan orders of zero or below never raise it. Example: scan orders 3
            // and 7 give 7.
            iMaxScanOrder = 0;
            //Adding devices
            for (iDevice = 0; iDevice < oDevices.Count; iDevice++)
            {
                oDevice = (Device)oDevices[iDevice];
                oHandler.gAddDevice(oDevice);
                if (oDevice.piScanOrder > iMaxScanOrder)
                    iMaxScanOrder = oDevice.piScanOrder;
            }

            //Collecting links for programming
            for (iDevice = 0; iDevice < CApplication.poApp.poLinkControler.poList.Count; iDevice++)
            {
                DeviceLink oLink = (DeviceLink)CApplication.poApp.poLinkControler.poList[iDevice];
                // Links are passed as GUID strings, part ids and a function id rather than as
                // objects.
                oHandler.gAddLink(oLink.poSrc.pGuid.ToString(), oLink.psSrcPartId, oLink.poDst.pGuid.ToString(), oLink.psDstPartId, oLink.poFunction.psId);
            }
        }

        private delegate void EventProcess();
        /// <summary>
        /// Runs on the UI thread through BeginInvoke from the Activated handler, so the handler
        /// calls below block the form. Application.DoEvents calls here and in the callbacks keep it
        /// repainting.
        /// </summary>
        private void mDoProcess()
        {
            CZWaveCommonHandler oHandler = CZWVGlobals.poDeviceHandler;

            // Information and notification are multicast events and are added with +=, while the
            // other four callbacks are single delegates that are overwritten. mCleanUpEvents
            // undoes both kinds.
            oHandler.pevInformation += new CDeviceHandler.EventHandlerInformation(mDoInformation);
            oHandler.pevNotification += new CDeviceHandler.EventHandlerNotification(mDoNotification);

            oHandler.pevFound = new CDeviceHandler.EventHandlerFound(mDoFound);
            oHandler.pevTimeEstimation = new CDeviceHandler.EventHandlerTimeEstimation(mDoTimeEstimation);
            oHandler.pevPercentEstimation = new CDeviceHandler.EventHandlerPercentEstimation(mDoPercentEstimation);
            oHandler.pevAbortControl = new CDeviceHandler.EventHandlerAbortControl(mDoAbortControl);

            // Marks the handler as in use until frmHandler_Closed clears the flag.
            oHandler.pbBusy = true;

            try
            {
                Cursor = Cursors.WaitCursor;
                try
                {
                    Application.DoEvents();
                    // Seeds fiScanOrder with the highest existing scan order, so each device found
                    // in mDoFound gets the next number after it.
                    gPrepareHandler(oHandler, feMode, out fiScanOrder);
                    btnOK.Enabled = true;
                    // From here on, the OK button acts as the abort button (see btnOK_Click).
                    btnOK.Text = fsCancel;
                    btnOK.Refresh();
                    Application.DoEvents();
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
                // Every mode except connect, disconnect and measure runs its work only if
                // connecting succeeds. Measure only connects. A mode not listed here does nothing,
                // and the form still closes.
                switch (feMode)
                {
                    case CHandlerAction.hmConnect:
                        oHandler.gbConnect();
                        break;
                    case CHandlerAction.hmDisconnect:
                        oHandler.gbDisconnect();
                        break;
                    case CHandlerAction.hmScan:
                        if (oHandler.gbConnect())
                            oHandler.gScan();
                        break;
                    case CHandlerAction.hmUpdate:
                        if (oHandler.gbConnect())
                            oHandler.gUpdate();
                        break;
                    case CHandlerAction.hmDelete:
                        if (oHandler.gbConnect())
                            oHandler.gDelete();
                        break;
                    case CHandlerAction.hmMeasure:
                        oHandler.gbConnect();
                        break;
                    case CHandlerAction.hmSecurityLock:
                        if (oHandler.gbConnect())
                            oHandler.gSecurity(true);
                        break;
                    case CHandlerAction.hmSecurityUnlock:
                        if (oHandler.gbConnect())
                            oHandler.gSecurity(false);
                        break;
                    case CHandlerAction.hmRediscovery:
                        if (oHandler.gbConnect())
                            oHandler.gRediscovery();
                        break;
                    case CHandlerAction.hmRecreate:
                        if (oHandler.gbConnect())
                            oHandler.gRecreatePrimary();
                        break;
                }
            }
            finally
            {
                // Sits in finally, so the dialog always reports OK and closes, even after an
                // exception or a failed connect.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Swaps the English field defaults for localized text and picks the caption by mode. Scan
        /// and delete share one caption. Measure and the security modes keep the designer title.
        /// </summary>
        protected override void mLocalize()
        {
            CLocalizerEx loLocal = CZWVGlobals.poDeviceHandler.poLocalizerEx;

            fsScanningAbort = loLocal.gsGetTextValue("lngMsg_ScanningAborted");
            fsDeviceAddressNotUnique = Localizer.gsText(1000, 159);
            fsOK = Localizer.gsText(1, 101);
            fsCancel = Localizer.gsText(1, 102);
            fsTimeEstimation = loLocal.gsGetTextValue("lngMsg_TimeEstimation");
            fsPercentEstimation = loLocal.gsGetTextValue("lngMsg_PercentEstimation");

            //Notification
            ffrmNotification.gSetCaption(loLocal.gsGetTextValue("lngMsg_UserInteractivity"));

            lblProgressInfo.Text = loLocal.gsGetTextValue("lngMsg_ProgressInfo");

            switch (feMode)
            {
                case CHandlerAction.hmScan:
                    Text = loLocal.gsGetTextValue("lngMsg_ScanFormCaption");
                    break;
                case CHandlerAction.hmUpdate:
                    Text = loLocal.gsGetTextValue("lngMsg_Program");
                    break;
                case CHandlerAction.hmDelete:
                    Text = loLocal.gsGetTextValue("lngMsg_ScanFormCaption");
                    break;
                case CHandlerAction.hmConnect:
                    Text = loLocal.gsGetTextValue("lngMsg_Connecting");
                    break;
                case CHandlerAction.hmDisconnect:
                    Text = loLocal.gsGetTextValue("lngMsg_Disconnecting");
                    break;
                case CHandlerAction.hmRediscovery:
                    Text = loLocal.gsGetTextValue("lngMsg_Rediscovery");
                    break;
                case CHandlerAction.hmRecreate:
                    Text = loLocal.gsGetTextValue("lngAct_RecreatePrimary");
                    break;
            }

            // Repaints at once because the form may not get a normal paint cycle before the
            // blocking work in mDoProcess.
            Refresh();
            Application.DoEvents();
        }

        /// <summary>
        /// Reports a duplicate address as an error through the handler's information event. While
        /// the callbacks are hooked, that event reaches mDoInformation and so both the progress box
        /// and the log.
        /// </summary>
        protected void mDumpNotUnique(string sDeviceAddress, string sDeviceSystem)
        {
            string sMsg = string.Format(fsDeviceAddressNotUnique, sDeviceAddress, sDeviceSystem);
            CZWVGlobals.poDeviceHandler.pevInformation(sMsg, CDeviceHandler.HandlerInfoType.hitError);
        }

        /// <summary>
        /// Returns true if any diagnostic view holds a device with the same psGuid, comparing by
        /// GUID rather than by reference. An empty view list gives false.
        /// </summary>
        protected bool mbIsDeviceInSnapshot(Device oDev)
        {
            foreach (CDiagnosticView oView in CZWaveCommonHandler.poViewList)
            {
                foreach (Device oDevice in oView.poDevices)
                {
                    if (oDev.psGuid == oDevice.psGuid)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Found-device callback. Its bCancel output tells the handler to stop scanning, and
        /// oDevice returns the created device. oDevice stays null whenever the method returns
        /// early: on a refused or disallowed replacement, or when no device can be created.
        /// </summary>
        protected void mDoFound(string sDeviceXml, out bool bCancel, out Device oDevice)
        {
            int iIndex;
            Device oOldDevice;

            bCancel = false;
            oDevice = null;

            XmlDocument oXml = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities referenced by the
            // scanned XML.
            oXml.XmlResolver = null;
            oXml.LoadXml(sDeviceXml);

            XmlNode oRoot = oXml.DocumentElement;
            string sType = Lib.gsXmlNodeAttr(oRoot, "type", "value");
            string sSystem = Lib.gsXmlNodeAttr(oRoot, "system", "value");
            string sAddress = Lib.gsXmlNodeAttr(oRoot, "address", "value");
            string sNetwork = Lib.gsXmlNodeAttr(oRoot, "network", "value");
            string sPower = Lib.gsXmlNodeAttr(oRoot, "power", "value");
            string sTag = Lib.gsXmlNodeAttr(oRoot, "tag", "value");
            string sFlags = Lib.gsXmlNodeAttr(oRoot, "flags", "value");
            string sDeleteTerm = Lib.gsXmlNodeAttr(oRoot, "deleteterm", "value");
            string sApplVer = Lib.gsXmlNodeAttr(oRoot, "applicationversion", "value");
            string sFirmwareVer = Lib.gsXmlNodeAttr(oRoot, "firmwareversion", "value");
            string sMultiLevelLinkSupport = Lib.gsXmlNodeAttr(oRoot, "multilevellinksupport", "value");
            string sProducer = Lib.gsXmlNodeAttr(oRoot, "producer", "value");

            // oDevice replacement check
            oOldDevice = CApplication.poApp.goDevices().goDeviceByAddress(sSystem, sAddress);
            // A device already at this system and address may be replaced only if it is known and
            // replaceable. If it is linked, the user must first confirm removing its links. A
            // refusal, or a device that cannot be replaced, reports the address as not unique and
            // skips the new device.
            if (oOldDevice != null)
            {
                if (!oOldDevice.pbUnknownDevice && oOldDevice.pbReplaceable)
                {
                    if (CApplication.poApp.poLinkControler.gbDeviceIsLinked(oOldDevice))
                    {
                        string sMsg = Localizer.gsText(1000, 216);
                        if (!Messages.MsgYN(CApplication.poApp.poDialogOwner, sMsg + string.Format(" [{0}]", oOldDevice.psName)))
                        {
                            mDumpNotUnique(sAddress, sSystem);
                            return;
                        }
                        CApplication.poApp.poLinkControler.gRemoveLinkByDevice(oOldDevice);
                    }
                }
                else
                {
                    mDumpNotUnique(sAddress, sSystem);
                    return;
                }
                // A device still shown in a diagnostic view is removed with the true flag and its
                // reference is kept, so its tag can later point to the new device's GUID.
                // Otherwise the reference is cleared and no tag is set.
                if (!mbIsDeviceInSnapshot(oOldDevice))
                {
                    CZWVGlobals.poDeviceHandler.gRemoveDevice(oOldDevice, false);
                    oOldDevice.gDone();
                    oOldDevice = null;
                }
                else
                {
                    CZWVGlobals.poDeviceHandler.gRemoveDevice(oOldDevice, true);
                    oOldDevice.gDone();
                }
            }
            Device oDeviceType = DeviceDefs.goDeviceByTypeString(sType);
            if (oDeviceType == null)
            {
                string sMsg = string.Format(DeviceList.gsMsgDeviceTypeUnknown, sType, sSystem);
                CZWVGlobals.poDeviceHandler.pevInformation(sMsg, CDeviceHandler.HandlerInfoType.hitError);
            }

            // An unknown type falls back to the handler's generic device. A known type gets a
            // fresh instance of the definition's runtime type, which needs a parameterless
            // constructor.
            if (oDeviceType == null)
                oDevice = CZWVGlobals.poDeviceHandler.goCreateDevice();
            else
                oDevice = (Device)Activator.CreateInstance(oDeviceType.GetType());

            if (oDevice == null)
            {
                string sMsg = string.Format(DeviceList.gsMsgDeviceTypeUnknown, sType, sSystem);
                CZWVGlobals.poDeviceHandler.pevInformation(sMsg, CDeviceHandler.HandlerInfoType.hitError);
                mMsgWarning(sMsg);
                return;
            }

            oDevice.gInit(false); //kvuli funkcnimu ID

            // Scan order and program order both take the next number. Example: with existing
            // maximum 7, the first found device gets 8 and the next gets 9.
            fiScanOrder++;
            string sNamePrefix = null;

            // Unknown devices use their type string as device name, type and name prefix. An empty
            // type becomes the formatted unknown-type message with "???".
            if (oDeviceType == null)
            {
                //Unknown device
                if (sType == null || sType == "")
                    sType = string.Format(DeviceList.gsMsgDeviceTypeUnknown, "???", sSystem);

                oDevice.psDeviceName = sType;
                oDevice.psDeviceType = sType;

                sNamePrefix = sType;
            }
            else
            {
                //Set parameters from devicedefs
                oDevice.gAssign(oDeviceType, false);
                sNamePrefix = oDeviceType.psDeviceName;
            }

            oDevice.pbUnknownDevice = oDeviceType == null;
            oDevice.piScanOrder = fiScanOrder;
            oDevice.piProgramOrder = fiScanOrder;
            oDevice.psDeviceAddress = sAddress;
            oDevice.psDeviceSystem = sSystem;
            oDevice.pePowerSource = Device.gePowerFromString(sPower);
            // Flags that do not parse default to 0.
            oDevice.piFlags = Lib.giStrToIntDef(sFlags, 0);
            oDevice.gDeleteTermFromString(sDeleteTerm);
            oDevice.psApplicationVersion = sApplVer;
            oDevice.psFirmwareVersion = sFirmwareVer;
            oDevice.pbMultiLevelLinkSupport = Lib.gbStringToBool(sMultiLevelLinkSupport);
            oDevice.psTag = sTag;
            oDevice.psProducerId = sProducer;

            Producer oProducer = ProducersDefs.goProducer(sSystem, sProducer);
            if (oProducer != null)
                oDevice.psProducer = oProducer.psName;
            else
                oDevice.psProducer = ProducersDefs.psUnknown;


            oDevice.poMultiAddress.gLoadFromXml(oRoot["multiaddress"]);

            // The handler's initialization runs before driver parameters and dependencies are
            // filled, and the name is chosen after all of these.
            CZWVGlobals.poDeviceHandler.gInitFounded(oDevice);

            oDevice.gFillParametersFromDriver();
            oDevice.poDeviceParts.gSetDependency();
            oDevice.gApplyFunctionDependency(oDeviceType);
            oDevice.gActiveParamUpdate(CApplication.poApp.poLinkControler);

            // Appends the first free index to the prefix. Example: if "Switch1" and "Switch2"
            // exist, the new device is named "Switch3".
            iIndex = 1;
            string sName = string.Format(sNamePrefix + "{0}", iIndex);
            while (!CApplication.poApp.goDevices().gbIsDeviceNameUnique(sName, null))
                sName = string.Format(sNamePrefix + "{0}", ++iIndex);
            oDevice.psName = sName;

            oDevice.gParametersChanged();

            if (oOldDevice != null)
                oOldDevice.psTag = oDevice.psGuid;

            //Actions dependend on runtime environment - preview
            if (CZWVGlobals.poInstance.pbStepByStepScan)
                bCancel = !oDevice.gbEdit(foEditParams);
            // Parts start with no pending link change after setup.
            foreach (DevicePart oPart in oDevice.poDeviceParts.poPartsList)
                oPart.pbLinkChanged = false;
            string sActualNetwork = CZWVGlobals.poInstance.psNetworkId;
            // Only the first network id reported while none is set is adopted, and later devices
            // never overwrite it.
            if ((sActualNetwork == null) || (sActualNetwork == ""))
            {
                if (sNetwork != null)
                    CZWVGlobals.poInstance.psNetworkId = sNetwork;
            }
            CApplication.poApp.gAddDevice(oDevice);
            Refresh();
            mDoOnDeviceAdded(oDevice);
            if (bCancel)
                CZWVGlobals.poDeviceHandler.pevInformation(fsScanningAbort, CDeviceHandler.HandlerInfoType.hitWarning);
            Application.DoEvents();
        }

        /// <summary>
        /// Ignored devices skip the diagnostic view, the list refresh and the module update. Demo
        /// handling and the project-changed signal run for every device.
        /// </summary>
        private void mDoOnDeviceAdded(Device oDevice)
        {
            if (!oDevice.pbIgnore)
            {
                // Only devices of the handler's own system go into the diagnostic view.
                if (oDevice.psDeviceSystem == CZWVGlobals.poDeviceHandler.psSystem)
                    CZWaveCommonHandler.gAddDeviceToDiagnostic(oDevice);

                CZWaveCommonHandler.gRefreshDeviceList();
                CApplication.poApp.gUpdateAvailableModules();
            }
            if (CApplication.poApp.pbDemoModeBoot)
                CApplication.poApp.gSetProjectToDemo();
            CApplication.poApp.gProjectChanged();
        }

        /// <summary>
        /// Appends the text to the progress box and writes it to the application log with a "ZWV -
        /// " prefix. Only hitError is logged as an error; warnings and all other types are logged
        /// as info.
        /// </summary>
        protected void mDoInformation(string sInformation, CDeviceHandler.HandlerInfoType hit)
        {
            Lib.gAppendFormatedTextToRichText(edtProgressInfo, sInformation);
            CApplication.poApp.gLog("ZWV - " + sInformation, (hit == CDeviceHandler.HandlerInfoType.hitError) ? EnumLogType.lgtError : EnumLogType.lgtInfo);
            Application.DoEvents();
        }

        /// <summary>
        /// Centers the notification within this form. Example: form width 700 and notification
        /// width 300 give x = 200. The 0 width and height are ignored because only Location is
        /// specified.
        /// </summary>
        private void mCenterNotification()
        {
            ffrmNotification.SetBounds((Width - ffrmNotification.Width) / 2, (Height - ffrmNotification.Height) / 2, 0, 0, BoundsSpecified.Location);
        }

        private delegate void EventNotification(CDeviceHandler.HandlerNotificationType eType, string sNotification);
        /// <summary>
        /// Only a show request (hntShow) shows the notification, re-parented into this form so it
        /// stays inside the dialog. Any other notification type hides it.
        /// </summary>
        private void mDoNotification(CDeviceHandler.HandlerNotificationType eType, string sNotification)
        {
            // SetParent makes the notification a child window of this form, so
            // mCenterNotification's coordinates are relative to it.
            if (eType == CDeviceHandler.HandlerNotificationType.hntShow)
            {
                ffrmNotification.gSetNotification(sNotification);
                Quabemex.Lib.SetParent(ffrmNotification.Handle.ToInt32(), Handle.ToInt32());

                mCenterNotification();
                ffrmNotification.Show();
                ffrmNotification.Refresh();
            }
            else
                ffrmNotification.Hide();
        }

        private delegate void EventPercentEstimation(int iPercent);
        /// <summary>
        /// An empty string clears the label. Otherwise it shows the localized prefix, for example
        /// "Time estimation 2 min".
        /// </summary>
        private void mDoTimeEstimation(string sTime)
        {
            if (sTime != "")
                lblTimeEstimation.Text = string.Format("{0} {1}", fsTimeEstimation, sTime);
            else
                lblTimeEstimation.Text = "";
            lblTimeEstimation.Refresh();
        }
        /// <summary>
        /// Exactly 100 clears the label. Example: 42 shows "Percent estimation 42%".
        /// </summary>
        private void mDoPercentEstimation(int iPercent)
        {
            if (iPercent == 100)
                lblTimeEstimation.Text = "";
            else
                lblTimeEstimation.Text = string.Format("{0} {1}%", fsPercentEstimation, iPercent);
        }

        /// <summary>
        /// Lets the handler enable or block aborting. The cursor shows a wait state while aborting
        /// is blocked.
        /// </summary>
        private void mDoAbortControl(bool bEnabled)
        {
            btnOK.Enabled = bEnabled;
            btnOK.Refresh();
            if (bEnabled)
                Cursor = Cursors.Default;
            else
                Cursor = Cursors.WaitCursor;
        }

        /// <summary>
        /// The button is disabled first so repeated clicks cannot reach the handler. When aborting
        /// is allowed, callbacks are unhooked before gAbort, so no further progress reaches this
        /// form. Otherwise the button is re-enabled.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            btnOK.Enabled = false;
            btnOK.Refresh();
            if (CZWVGlobals.poDeviceHandler == null)
                return;
            if (CZWVGlobals.poDeviceHandler.gbAbortAllowed())
            {
                mCleanUpEvents();
                CZWVGlobals.poDeviceHandler.gAbort();
            }
            else
            {
                btnOK.Enabled = true;
                btnOK.Refresh();
            }
        }

        private bool fbActivated = false;
        /// <summary>
        /// Activated fires each time the form regains focus, so the flag lets the operation start
        /// only once. BeginInvoke defers it until the form has finished activating and is visible.
        /// </summary>
        private void frmHandler_Activated(object sender, System.EventArgs e)
        {
            if (fbActivated)
                return;

            fbActivated = true;
            BeginInvoke(new EventProcess(mDoProcess));
        }

        /// <summary>
        /// Mode-specific catalog number; modes other than update and scan fall back to 0.
        /// </summary>
        protected override int miGetCatalog()
        {
            switch (feMode)
            {
                case CHandlerAction.hmUpdate:
                    return 123; // Programming in progress
                case CHandlerAction.hmScan:
                    return 118; // Scanning
            }
            return 0; // Undefined
        }

        protected override void mInitRights()
        {
            // Override the default rights for handler form - handler operations without rights check
        }

        /// <summary>
        /// Must mirror the hookup in mDoProcess. The -= calls need the same method targets to
        /// remove the right handlers, and the single delegates are set to null.
        /// </summary>
        private void mCleanUpEvents()
        {
            CDeviceHandler oHandler = CZWVGlobals.poDeviceHandler;
            oHandler.pevInformation -= new CDeviceHandler.EventHandlerInformation(mDoInformation);
            oHandler.pevNotification -= new CDeviceHandler.EventHandlerNotification(mDoNotification);
            oHandler.pevFound = null;
            oHandler.pevTimeEstimation = null;
            oHandler.pevPercentEstimation = null;
            oHandler.pevAbortControl = null;
        }

        /// <summary>
        /// Releases the handler for other users and unhooks the callbacks. It also resets process
        /// priority to Normal and stores the size and location under the same section and key that
        /// frmHandler_Load reads.
        /// </summary>
        private void frmHandler_Closed(object sender, System.EventArgs e)
        {
            CZWVGlobals.poDeviceHandler.pbBusy = false;
            mCleanUpEvents();
            Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.Normal;
            CApplication.poApp.poActiveDesktop.gWritePosition(csDesktopSection, "formpos", new Position(Size, Location, 0));
        }

        private void frmHandler_Load(object sender, System.EventArgs e)
        {
            // The current designer size and location serve as the default when no position has
            // been saved yet.
            Position oPosition = CApplication.poApp.poActiveDesktop.goReadPosition(csDesktopSection, "formpos", new Position(Size, Location, 0));
            Location = oPosition.goLocation();
            Size = oPosition.goSize();
        }
        /// <summary>
        /// Keeps the notification centered as the dialog is resized.
        /// </summary>
        private void frmHandler_Resize(object sender, System.EventArgs e)
        {
            mCenterNotification();
        }

        #endregion

        #region Membres -------------------------------------------------------
        private const string csDesktopSection = "frmhandler";
        /// <summary>
        /// Last scan order handed out. It is seeded in mDoProcess and incremented for each found
        /// device.
        /// </summary>
        private int fiScanOrder;
        private System.Windows.Forms.PictureBox imgScan;
        private System.Windows.Forms.Label lblProgressInfo;
        private CDeviceEditorCfg foEditParams;
        private CHandlerAction feMode;
        private System.Windows.Forms.RichTextBox edtProgressInfo;
        private frmNotification ffrmNotification;
        private Label lblTimeEstimation;
        private System.ComponentModel.IContainer components = null;

        #endregion
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.imgScan = new System.Windows.Forms.PictureBox();
            this.lblProgressInfo = new System.Windows.Forms.Label();
            this.edtProgressInfo = new System.Windows.Forms.RichTextBox();
            this.lblTimeEstimation = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(362, 247);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Visible = false;
            // 
            // btnOK
            // 
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(610, 247);
            this.btnOK.Name = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // imgScan
            // 
            this.imgScan.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.imgScan.Location = new System.Drawing.Point(40, 176);
            this.imgScan.Name = "imgScan";
            this.imgScan.Size = new System.Drawing.Size(48, 50);
            this.imgScan.TabIndex = 8;
            this.imgScan.TabStop = false;
            this.imgScan.Visible = false;
            // 
            // lblProgressInfo
            // 
            this.lblProgressInfo.AutoSize = true;
            this.lblProgressInfo.Location = new System.Drawing.Point(8, 8);
            this.lblProgressInfo.Name = "lblProgressInfo";
            this.lblProgressInfo.Size = new System.Drawing.Size(109, 16);
            this.lblProgressInfo.TabIndex = 9;
            this.lblProgressInfo.Text = "Progress information";
            // 
            // edtProgressInfo
            // 
            this.edtProgressInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.edtProgressInfo.HideSelection = false;
            this.edtProgressInfo.Location = new System.Drawing.Point(8, 32);
            this.edtProgressInfo.Name = "edtProgressInfo";
            this.edtProgressInfo.ReadOnly = true;
            this.edtProgressInfo.Size = new System.Drawing.Size(678, 207);
            this.edtProgressInfo.TabIndex = 10;
            this.edtProgressInfo.Text = "";
            // 
            // lblTimeEstimation
            // 
            this.lblTimeEstimation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom)));
            this.lblTimeEstimation.Location = new System.Drawing.Point(8, 250);
            this.lblTimeEstimation.Name = "lblTimeEstimation";
            this.lblTimeEstimation.Size = new System.Drawing.Size(360, 16);
            this.lblTimeEstimation.TabIndex = 11;
            // 
            // frmHandler
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(692, 278);
            this.Controls.Add(this.lblTimeEstimation);
            this.Controls.Add(this.edtProgressInfo);
            this.Controls.Add(this.lblProgressInfo);
            this.Controls.Add(this.imgScan);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.MinimumSize = new System.Drawing.Size(700, 312);
            this.Name = "frmHandler";
            this.Text = "Handle devices";
            this.Resize += new System.EventHandler(this.frmHandler_Resize);
            this.Load += new System.EventHandler(this.frmHandler_Load);
            this.Closed += new System.EventHandler(this.frmHandler_Closed);
            this.Activated += new System.EventHandler(this.frmHandler_Activated);
            this.Controls.SetChildIndex(this.imgScan, 0);
            this.Controls.SetChildIndex(this.lblProgressInfo, 0);
            this.Controls.SetChildIndex(this.edtProgressInfo, 0);
            this.Controls.SetChildIndex(this.lblTimeEstimation, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.ResumeLayout(false);

        }
        #endregion
    }


    /// <summary>
    /// Orders devices by ascending piProgramOrder for ArrayList-style sorting. Example: orders 2
    /// and 5 compare negative, so 2 sorts first. A non-Device argument fails the cast with
    /// InvalidCastException.
    /// </summary>
    public class DeviceProgramOrderComparer : IComparer
    {
        int IComparer.Compare(object x, object y)
        {
            Device oTmpX = (Device)x;
            Device oTmpY = (Device)y;
            return oTmpX.piProgramOrder.CompareTo(oTmpY.piProgramOrder);
        }
    }

}
