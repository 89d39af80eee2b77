/*
 * Drives a Z-Wave controller through ZWrapper. gbConnect subscribes to the wrapper's static
 * events, starts ZW_Main on a background thread and asks for the controller's info. Each later
 * operation builds one AppCmdData command and passes it to mbRun. The command crosses threads
 * through foRequest and its answer comes back through foResult. Timeout, lost-controller and
 * information events arrive as flags and a queue, which mbRun polls on the program's thread. mStop
 * ends the thread and clears the events, both on a failed connect and on disconnect.
 */
namespace Devices
{
    using System;
    using System.Collections;
    using System.Threading;
    using Quabemex;
    using ZWrapperLib;

    /// <summary>
    /// The handler of the USB controller, through ZWrapper. ZW_Main runs on its own thread and
    /// takes one command at a time in OnAppCmdRequest; the program waits for the command's
    /// result, staying responsive, until OnAppCmdResult, a timeout, a lost controller or gAbort.
    /// </summary>
    public class CZWaveHandler : CZWaveCommonHandler
    {
        private const uint ciTimeout = 60000;          // ms a command may take

        private ZWrapper foWrapper = null;
        private Thread foThread = null;               // runs ZW_Main
        private AppCmdData foRequest = null;          // the command that OnAppCmdRequest hands out next
        private AppCmdData foResult = null;           // the command that OnAppCmdResult answered
        private bool fbTimeout;
        private bool fbFailed;                        // the controller is lost
        private int fiError;                          // its error
        private string fsHomeId;                      // the controller's network
        private Queue foInformation = Queue.Synchronized (new Queue ()); // the loop's information, shown on the program's thread

        public override bool pbFailed
        {
            get { return fbFailed; }
        }

        public override bool pbSimulatorSupport
        {
            get { return true; }
        }

        /// <summary>
        /// The simulator answers from its data file instead of a controller.
        /// </summary>
        public override CDeviceHandler goCreateSimulator ()
        {
            return new CZWaveDemoHandler ();
        }

        public override Device goCreateDevice ()
        {
            return new CZWaveDevice ();
        }

        /// <summary>
        /// Opens the controller, starts ZW_Main and reads the controller's network; a port that
        /// has no controller fails with its error.
        /// </summary>
        public override bool gbConnect ()
        {
            base.gbConnect ();
            if (pbConnected) return true;
            mInformation (msGetMsg ("lngMsg_HNetConnecting"), false);
            fbFailed = false;
            // The wrapper's events are static, so they are cleared before subscribing; otherwise
            // each connect would add another set of handlers, and every event would be handled
            // more than once.
            ZWrapper.RemoveAllEvents ();
            ZWrapper.OnAppCmdRequest += new AppCmdRequestEvent (mDoAppCmdRequest);
            ZWrapper.OnAppCmdResult += new AppCmdResultEvent (mDoAppCmdResult);
            ZWrapper.OnTimeout += new TimeoutEvent (mDoTimeout);
            ZWrapper.OnDongleDisconnected += new DongleDisconnectedEvent (mDoDongleDisconnected);
            ZWrapper.OnInformation += new InformationEvent (mDoInformation);
            foWrapper = new ZWrapper ();
            foWrapper.ZW_Init (0);
            foThread = new Thread (new ThreadStart (foWrapper.ZW_Main));
            // As a background thread, ZW_Main does not keep the process alive.
            foThread.IsBackground = true;
            foThread.Start ();
            AppCmdDataGetControllerInfo oInfo = new AppCmdDataGetControllerInfo (TypeApplicationCommand.ZW_APPCMD_GET_CONTROLLER_INFO);
            // The controller-info request is the first command. If nothing answers within
            // ciTimeout, or a disconnect is reported, the connect fails and the thread and events
            // are torn down again.
            if (!mbRun (oInfo)) {
                // fiError holds the last code reported by mDoDongleDisconnected.
                mInformation (string.Format ("{0} ({1})", msGetMsg ("lngMsg_HNetFailed"), fiError), true);
                mStop ();
                return false;
            }
            // The answer is read from the same oInfo object that was handed in. The home ID
            // becomes eight upper-case hex digits (255 gives 000000FF) and is the network of every
            // device gScan reports.
            fsHomeId = oInfo.iHomeID.ToString ("X8");
            mInformation (msGetMsg (oInfo.bIsPrimary ? "lngMsg_HControllerInfoIsPrimary" : "lngMsg_HControllerInfoIsNotPrimary"), false);
            mSetConnected (true);
            return true;
        }

        public override bool gbDisconnect ()
        {
            // Disconnecting while not connected does nothing, so mStop is not called on a handler
            // that never connected.
            if (!pbConnected) return true;
            mInformation (msGetMsg ("lngMsg_HNetDisconnecting"), false);
            mStop ();
            mSetConnected (false);
            return true;
        }

        /// <summary>
        /// Adds devices until no further one answers.
        /// </summary>
        public override void gScan ()
        {
            // Each pass adds one device. The loop stops when an add command fails or times out, on
            // abort or a lost controller, or when pevFound sets bCancel.
            while (!fbAbort && !fbFailed) {
                AppCmdDataAddDevice oAdd = new AppCmdDataAddDevice (TypeApplicationCommand.ZW_APPCMD_ADD_DEVICE);
                mNotify (HandlerNotificationType.hntShow, msGetMsg ("lngMsg_HAddDeviceInit"));
                bool bAdded = mbRun (oAdd);
                mNotify (HandlerNotificationType.hntHide, null);
                if (!bAdded) return;
                mInformation (msGetMsg ("lngMsg_HAddDeviceDone"), false);
                // foDeviceTypes is looked up by the reported device type; a null entry gives an
                // empty type name.
                object oType = foDeviceTypes[(int)oAdd.oDeviceInfo.byDeviceType];
                bool bCancel;
                Device oDevice;
                // The node ID becomes the device's address and the home ID its network; the
                // manufacturer ID goes into the extra XML as a producer element.
                pevFound (string.Format (csDeviceXml, (oType == null) ? "" : ((TypeZWVDeviceType)oType).sName, psSystem, oAdd.byNodeID, fsHomeId,
                                         Device.gsPowerToString (oAdd.oDeviceInfo.bACPowered ? PowerType.ptAC : PowerType.ptDC), 0, "",
                                         string.Format ("<producer value=\"{0}\" />", oAdd.oDeviceInfo.wManufacturerID)),
                          out bCancel, out oDevice);
                if (bCancel) return;
            }
        }

        protected override bool mbExecute (HandlerMode eOperation, Device oDevice)
        {
            byte byNodeID = Lib.gbyStrToByte (oDevice.psDeviceAddress);
            // hmUpdate, hmDelete and hmRediscovery have their own commands. Every other mode falls
            // through to the secure command, with byMode 1 only for hmSecurityLock.
            switch (eOperation) {
                case HandlerMode.hmUpdate:
                    AppCmdDataUpdateDevice oUpdate = new AppCmdDataUpdateDevice (TypeApplicationCommand.ZW_APPCMD_UPDATE_DEVICE);
                    oUpdate.byNodeID = byNodeID;
                    oUpdate.arGroups = maGetGroups (oDevice);
                    oUpdate.iGroups = oUpdate.arGroups.Length;
                    return mbRun (oUpdate);
                case HandlerMode.hmDelete:
                    AppCmdDataRemoveNode oRemove = new AppCmdDataRemoveNode (TypeApplicationCommand.ZW_APPCMD_REMOVE_NODE);
                    oRemove.byNodeID = byNodeID;
                    return mbRun (oRemove);
                case HandlerMode.hmRediscovery:
                    AppCmdDataRediscoverDevice oRediscover = new AppCmdDataRediscoverDevice (TypeApplicationCommand.ZW_APPCMD_REDISCOVER_DEVICE);
                    oRediscover.byNodeID = byNodeID;
                    return mbRun (oRediscover);
            }
            AppCmdDataSecureDevice oSecure = new AppCmdDataSecureDevice (TypeApplicationCommand.ZW_APPCMD_SECURE_DEVICE);
            oSecure.byNodeID = byNodeID;
            oSecure.byMode = (byte)((eOperation == HandlerMode.hmSecurityLock) ? 1 : 0);
            return mbRun (oSecure);
        }

        /// <summary>
        /// The link test gives the power level at which the test frames still arrive, or -1.
        /// </summary>
        protected override int miMeasureLink (Device oSrc, Device oDst, MeasureData rData)
        {
            AppCmdDataMeasureLink oLink = new AppCmdDataMeasureLink (TypeApplicationCommand.ZW_APPCMD_MEASURE_LINK);
            oLink.byNodeSrcID = Lib.gbyStrToByte (oSrc.psDeviceAddress);
            oLink.byNodeDstID = Lib.gbyStrToByte (oDst.psDeviceAddress);
            oLink.iTestFrameCount = rData.iTestFrameCount;
            oLink.iStepCount = rData.iStepCount;
            oLink.iFirstPowerLevel = rData.iFirstPowerLevel;
            oLink.bWakeUp = oSrc.pePowerSource == PowerType.ptDC;
            // A failed run and too few answered frames both give -1. For example, with 8 frames
            // required and 6 received, the link counts as not reached, whatever power level was
            // reported.
            if (!mbRun (oLink) || oLink.iTestFrameCountSuccess < rData.iTestFrameCountSuccess) return -1;
            return oLink.iPowerLevel;
        }

        protected override bool mbReadRoutingTable (Device oDevice)
        {
            AppCmdDataRoutingTable oTable = new AppCmdDataRoutingTable (TypeApplicationCommand.ZW_APPCMD_ROUTING_TABLE);
            oTable.byNodeID = Lib.gbyStrToByte (oDevice.psDeviceAddress);
            if (!mbRun (oTable)) return false;
            // Bit i of the mask, counted from the lowest bit of each byte, stands for node i + 1.
            // For i = 10 that is byte 1, mask 0x04, node 11. The limit of 255 keeps i + 1 within a
            // byte.
            for (int i = 0; i < oTable.abyRoutingMask.Length * 8 && i < 255; i++)
                gSetRoutingTable (oTable.byNodeID, (byte)(i + 1), (oTable.abyRoutingMask[i / 8] & (1 << (i % 8))) != 0);
            return true;
        }

        /// <summary>
        /// The device's associations: one group for each link from one of its parts, numbered by
        /// the part's place, to the destination device.
        /// </summary>
        private TypeLinkGroup[] maGetGroups (Device oDevice)
        {
            ArrayList oGroups = new ArrayList ();
            foreach (string[] asLink in foLinks) {
                Device oDst = foHandled.goFindDeviceByGuid (asLink[2]);
                // Each foLinks entry holds the source device's GUID, a part key and the
                // destination's GUID. Links from other devices, and links whose destination GUID
                // the handled devices no longer contain, are skipped.
                if (asLink[0] != oDevice.psGuid || oDst == null) continue;
                TypeLinkGroup rGroup;
                // Group IDs start at 1, so a link from the device's first part goes to group 1.
                // Two links from the same part make two groups with the same ID, each with one
                // destination.
                rGroup.iGroupID = oDevice.poDeviceParts.giPartIndex (oDevice.poDeviceParts[asLink[1]]) + 1;
                rGroup.iDestinations = 1;
                rGroup.arDestinations = new TypeLinkDestination[1];
                rGroup.arDestinations[0].byNodeID = Lib.gbyStrToByte (oDst.psDeviceAddress);
                oGroups.Add (rGroup);
            }
            return (TypeLinkGroup[])oGroups.ToArray (typeof (TypeLinkGroup));
        }

        /// <summary>
        /// Runs one command and waits for its result; a timeout or gAbort aborts it.
        /// </summary>
        private bool mbRun (AppCmdData oCommand)
        {
            // The result and the timeout flag are reset before foRequest is set, so values left by
            // an earlier command do not end this wait at once.
            foResult = null;
            fbTimeout = false;
            ZWrapper.InitTimeout (ciTimeout);
            // Setting foRequest hands the command to ZW_Main: its next OnAppCmdRequest takes it
            // and clears the field.
            foRequest = oCommand;
            while (foResult == null && !fbTimeout && !fbFailed && !fbAbort) {
                pevIdle ();
                // Information queued on ZW_Main's thread is shown here, so it appears only while a
                // command is being waited for.
                while (foInformation.Count > 0)
                    mInformation ((string)foInformation.Dequeue (), false);
                Thread.Sleep (10);
            }
            ZWrapper.DoneTimeout ();
            // Without a result, the request is withdrawn in case ZW_Main has not taken it yet, and
            // the wrapper is told to abort the command.
            if (foResult == null) {
                foRequest = null;
                foWrapper.ZW_AbortCommand ();
            }
            // True only when an answer arrived and reports success; a timeout, abort or lost
            // controller gives false.
            return foResult != null && foResult.pbResult;
        }

        /// <summary>
        /// Stops ZW_Main and closes the controller.
        /// </summary>
        private void mStop ()
        {
            // Join waits until ZW_Main's thread has returned, so the controller is closed and the
            // events cleared only after the loop has ended.
            foWrapper.ZW_Abort ();
            foThread.Join ();
            foWrapper.ZW_Done ();
            ZWrapper.RemoveAllEvents ();
        }

        // ---- ZW_Main's events, on its thread
        private void mDoAppCmdRequest (out AppCmdData oAppCmdData)
        {
            oAppCmdData = foRequest;
            // Clearing the field hands out each command only once.
            foRequest = null;
        }

        private void mDoAppCmdResult (AppCmdData oAppCmdData)
        {
            foResult = oAppCmdData;
        }

        private void mDoTimeout ()
        {
            fbTimeout = true;
        }

        private void mDoDongleDisconnected (int iError)
        {
            // fiError is set before fbFailed, the flag that the waiting loops check.
            fiError = iError;
            fbFailed = true;
        }

        private void mDoInformation (TypeInformation eInfo, int iCode)
        {
            // Only the start and the end of a communication problem are shown; other information
            // kinds and iCode are ignored.
            if (eInfo == TypeInformation.ZW_INFO_PROBLEM_COMMUNICATION_INIT)
                foInformation.Enqueue (msGetMsg ("lngMsg_HNetProblemInit"));
            else if (eInfo == TypeInformation.ZW_INFO_PROBLEM_COMMUNICATION_DONE)
                foInformation.Enqueue (msGetMsg ("lngMsg_HNetProblemDone"));
        }
    }
}
