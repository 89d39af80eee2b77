/*
 * Measures link signal strength between chosen source and destination devices and writes the
 * results into DiagnosticData.poDiagMatrix while showing progress. gPassData must run first; the
 * first Activated event posts mDoMeasure, which runs the stages in order: routing table update,
 * mDoMeasureDC, mDoMeasureDCSlave twice, then either direct measurement or path-based queue
 * building. The handler then pulls queued pairs through mDoMeasureRequest and reports each through
 * mDoMeasureResult, which advances the shared index into foMeasureItems. Callbacks arriving on
 * another thread are re-sent with Invoke to the thread captured in the constructor, and Closing
 * detaches every handler callback.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Devices;
using Devices.Diagnostic;
using Briritor.Data;
using Quabemex;

namespace ZWV
{
    /// <summary>
    /// Progress dialog for one measurement run; it is meant to be shown once, as each run ends by
    /// closing the form in mDoMeasure's finally block.
    /// </summary>
    public class frmZWVMeasureProgress: frmBasicDialog
    {
        /// <summary>
        /// Child window centered over this form while the handler asks for user interaction;
        /// mDoNotification shows and hides it.
        /// </summary>
        frmNotification ffrmNotification;
        PictureBox imgProgress;
        RichTextBox rtbInformation;
        /// <summary>
        /// Indexes into DiagnosticData.poDiagDevices, stored by gPassData; mDoMeasure reads their
        /// Length at once, so both arrays must be set before the form is activated.
        /// </summary>
        int[] faiSrcDevs;
        int[] faiDstDevs;

        /// <summary>
        /// Thread that constructed the form; the callbacks compare it with the current thread to
        /// decide whether they must marshal through Invoke.
        /// </summary>
        Thread foThread;
        DiagnosticDiagramControl foDiagram;
        ProgressBar prbQuality;
        private Label lblCurrentMeasure;
        private PictureBox imgDevSrc;
        private PictureBox imgDevDst;
        private Label lblAlternateWays;
        private Label lblMeasureInfo;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Activated fires on every focus change; this flag makes the measurement start only on the
        /// first one.
        /// </summary>
        bool fbActivated = false;
        /// <summary>
        /// Set by the Cancel button only when the handler allows an abort; mDoMeasure and the phase
        /// loops check it between steps, and mDoNotification ignores notifications once it is set.
        /// </summary>
        private bool fbAborted;
        private bool fbDisableSpiderDiagram;

        /// <summary>
        /// Replaced with a new Router at the start of each mDoMeasure run, so routes computed by
        /// moGetCreateItem and the gbRoute calls belong to the current run.
        /// </summary>
        Router foRouter = null;

        /// <summary>
        /// Queue of CMeasureItem pairs for the handler, filled by miAddMeasureItem and consumed in
        /// order through fiCurrentMeasureIndex.
        /// </summary>
        ArrayList foMeasureItems = new ArrayList();

        /// <summary>
        /// Inverse of the bDisableRouter argument of gPassData; when false, no paths are cleared or
        /// computed in this form.
        /// </summary>
        bool fbEnableRouter = false;

        /// <summary>
        /// Position of the next queued pair; only mDoMeasureResult advances it, and
        /// mDoMeasureRequest cancels once it reaches the queue size.
        /// </summary>
        int fiCurrentMeasureIndex = 0;

        private ProgressBar prbStep;
        private Label lblSource;
        private Label lblDestination;
        private Panel pnlLine;

        /// <summary>
        /// Icon indexes last shown; -1 makes the first mUpdateStatus call always load both images,
        /// later calls swap them and repaint the diagram only when the index changes.
        /// </summary>
        int fiImgLastSrc = -1;
        int fiImgLastDst = -1;
        /// <summary>
        /// While false, Cancel tries to abort the handler; while true, Cancel just ends the dialog
        /// with OK. mDoMeasure clears it after handler preparation and sets it again in its finally
        /// block.
        /// </summary>
        bool fbMeasureCompleted = false;

        /// <summary>
        /// When true, pairs are measured again even if the matrix already holds a non-negative
        /// measured value for them.
        /// </summary>
        bool fbForceMeasure = false;
        bool fbForceRoutingTable = false;
        bool fbOnlyDC = false;
        bool fbOnlyDirectConnection = false;

        /// <summary>
        /// One source/destination pair waiting for the handler; miAddMeasureItem keeps the queue
        /// free of duplicate pairs.
        /// </summary>
        private class CMeasureItem
        {
            int fiDeviceSrc;
            int fiDeviceDst;

            public int piDeviceSrc
            {
                get
                {
                    return fiDeviceSrc;
                }
                set
                {
                    fiDeviceSrc = value;
                }
            }

            public int piDeviceDst
            {
                get
                {
                    return fiDeviceDst;
                }
                set
                {
                    fiDeviceDst = value;
                }
            }

            public CMeasureItem(int iDeviceSrc, int iDeviceDst)
            {
                this.piDeviceDst = iDeviceDst;
                this.piDeviceSrc = iDeviceSrc;
            }

        }

        /// <summary>
        /// Captures the creating thread for later marshaling and registers mLocalize, which Dispose
        /// unregisters.
        /// </summary>
        public frmZWVMeasureProgress()
        {
            InitializeComponent();
            this.Icon = CZWVGlobals.poDeviceHandler.goGetHandlerActionIcon("act_Scan");
            this.foThread = Thread.CurrentThread;
            this.ffrmNotification = new frmNotification();
            this.mInitializeContainer();
            Assembly assemblyThis = Assembly.GetExecutingAssembly();
        }

        /// <summary>
        /// Unregisters the localizer callback first so it cannot run against a form whose controls
        /// are being disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Localizer.gUnregister(new Localizer.EventLocalizerMethod(this.mLocalize));
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }


        /// <summary>
        /// Předá vstupní data formuláři
        /// </summary>
        /// <param name="aiSrcDevs">pole indexů zařízení ze kterých bude provedeno měření</param>
        /// <param name="aiDstDevs">pole indexů zařízení kde se má provést měření</param>
        /// <param name="oDiagram">ukazatek na diagramovací komponent</param>
        /// <param name="bForceMeasure">Zda vynutit měření vždy. Default false</param>
        public void gPassData(int[] aiSrcDevs, int[] aiDstDevs, DiagnosticDiagramControl oDiagram,
                     bool bForceMeasure, bool bForceRoutingTable, bool bOnlyDC, bool bOnlyDirectConnection, bool bDisableRouter, bool bDisableSpiderDiagram)
        {
            // The arrays are stored by reference, so changing them after this call changes what
            // the run measures.
            this.faiSrcDevs = aiSrcDevs;
            this.faiDstDevs = aiDstDevs;
                this.foDiagram = oDiagram;
            this.fbForceMeasure = bForceMeasure;
            this.fbForceRoutingTable = bForceRoutingTable;
            // Stored inverted: the caller passes a disable flag, the form keeps an enable flag.
            this.fbEnableRouter = !bDisableRouter;
            this.fbOnlyDC = bOnlyDC;
            this.fbOnlyDirectConnection = bOnlyDirectConnection;
            this.fbDisableSpiderDiagram = bDisableSpiderDiagram;
        }

        /// <summary>
        /// Same as the full overload with the spider diagram left enabled.
        /// </summary>
        public void gPassData(int[] aiSrcDevs, int[] aiDstDevs, DiagnosticDiagramControl oDiagram,
            bool bForceMeasure, bool bForceRoutingTable, bool bOnlyDC, bool bOnlyDirectConnection, bool bDisableRouter)
        {
            this.gPassData(aiSrcDevs, aiDstDevs, oDiagram, bForceMeasure, bForceRoutingTable, bOnlyDC, bOnlyDirectConnection, bDisableRouter, false);
        }


        /// <summary>
        /// Runs only when exactly one source and one destination were measured: it fills both bars
        /// and opens the diagnostic dialog for that pair modally, unless the matrix has no item,
        /// the item has no paths, or the spider diagram was disabled.
        /// </summary>
        protected void mDisplayGraphIfSingleMeasure()
        {
            if (this.faiDstDevs.Length == 1 && this.faiSrcDevs.Length == 1)
            {
                this.prbQuality.Value = this.prbQuality.Maximum;
                this.prbStep.Value = this.prbStep.Maximum;
                DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(this.faiSrcDevs[0], this.faiDstDevs[0]);
                if (oItem == null)
                    return;
                DiagPaths oPaths = oItem.poPaths;
                if (oPaths != null && !fbDisableSpiderDiagram)
                {
                    using (frmDiagnosticDlg oDlg = new frmDiagnosticDlg())
                    {
                        oDlg.gPassData(oPaths, this.faiSrcDevs[0], this.faiDstDevs[0], this.foDiagram);
                        oDlg.gbShowDialog();
                    }
                }
            }
        }

        private void mClearMeasureItems()
        {
            this.foMeasureItems.Clear();
        }

        /// <summary>
        /// Returns the new queue index, or -1 when the pair is skipped. A pair already holding a
        /// measured signal is skipped when it has a non-negative value and measuring is not forced,
        /// or when pbActual shows it was measured in this run; an equal pair already queued is
        /// skipped too. For example, a measured value of -1 with pbActual false is queued again.
        /// </summary>
        private int miAddMeasureItem(int iDeviceSrc, int iDeviceDst)
        {
            // Creates the matrix item if needed (routing it when the router is enabled), so every
            // queued pair has an item for mDoMeasureResult to update.
            DiagMatrixItem oItem = this.moGetCreateItem(iDeviceSrc, iDeviceDst, false);
            if (oItem.pbMeasuredSignal)
            {
                if (!this.fbForceMeasure && oItem.pdSignalStrenghtMeasured >= 0)
                    return -1;
                if (oItem.pbActual)
                    return -1;
            }
            foreach (CMeasureItem oMeasureItem in foMeasureItems)
                if (oMeasureItem.piDeviceDst == iDeviceDst &&
                        oMeasureItem.piDeviceSrc == iDeviceSrc)
                    return -1;
            return this.foMeasureItems.Add(new CMeasureItem(iDeviceSrc, iDeviceDst));
        }

        private void mRecalculate()
        {
            DiagnosticData.poDiagMatrix.gRecalculate(false, false, true);
        }

        /// <summary>
        /// Fills the trace fields of r for one hop. When the source is not diagnostic, no
        /// measurement is queued: the item gets a placeholder of measured 0, strength
        /// pdLimitAvailable and neighbours true, plus routes if it had none. A diagnostic source
        /// queues the pair for the handler instead.
        /// </summary>
        private void mDirectMeasure(int iSrcDev, int iDstDev, ref MeasureData r)
        {
            const int iRSSI = -1;

            r.iSectorFrom = iSrcDev;
            r.iSectorInto = iDstDev;
            r.iStepCount = 1;
            r.iTrace = 1;
            r.iTraceFrom = iSrcDev;
            r.iTraceInto = iDstDev;
            // Nothing is written when the matrix has no item for the pair, since the method
            // returns at the null check.
            if (!DiagnosticData.poDiagDevices[iSrcDev].pbDiagnostic)
            {
                const int iRSSIForDiagnosticUnuse = 0;
                double dSignalStrenght = DiagnosticData.poDiagMatrix.pdLimitAvailable;

                DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iSrcDev, iDstDev);
                if (oItem == null)
                    return;
                if (oItem.poPaths == null)
                {
                    oItem.poPaths = new DiagPaths();
                    this.foRouter.gbRoute(iSrcDev, iDstDev, oItem.poPaths, DiagnosticData.poDiagMatrix.piLimitMaxCalcRoutes);
                }

                oItem.pdSignalStrenghtMeasured = iRSSIForDiagnosticUnuse;
                oItem.pdSignalStrenght = dSignalStrenght;
                oItem.pbNeighbours = (iRSSIForDiagnosticUnuse >= 0);
                oItem.pbMeasuredSignal = true;
            }
            else
                miAddMeasureItem(iSrcDev, iDstDev);
        }

        /// <summary>
        /// Copies only the four link-test settings from the matrix into r; the sector and trace
        /// fields are left as they are.
        /// </summary>
        private void mSetMeasureData(ref MeasureData r)
        {
            LinkTestItem oMatrixLinkTestItem = DiagnosticData.poDiagMatrix.poLinkTestItem;
            r.iFirstPowerLevel = oMatrixLinkTestItem.iFirstPowerLevel;
            r.iTestFrameCount = oMatrixLinkTestItem.iTestFrameCount;
            r.iTestFrameCountSuccess = oMatrixLinkTestItem.iTestFrameCountSuccess;
            r.iStepCount = oMatrixLinkTestItem.iStepCount;
        }

        /// <summary>
        /// Measures one source against all given destinations in a single handler call. Results are
        /// read back by position: aiRSSI[i] belongs to aiDstDev[i], for the first iRSSICount
        /// entries only. A negative value marks the pair as not neighbours; unlike mDoMeasureDC,
        /// pbActual is not set here.
        /// </summary>
        private void mDirectMeasureDC(int iSrcDev, int[] aiDstDev, ref MeasureData r)
        {
            int[] aiRSSI = new int[aiDstDev.Length];
            int iRSSICount = 0;

            mSetMeasureData(ref r);

            CZWVGlobals.poDeviceHandler.gMeasureDC(iSrcDev, aiDstDev, r, ref aiRSSI, ref iRSSICount);
            for (int iIndex = 0; iIndex < iRSSICount; iIndex++)
            {
                DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iSrcDev, aiDstDev[iIndex]);
                if (oItem == null)
                {
                    continue;
                }
                if (oItem.poPaths == null)
                {
                    oItem.poPaths = new DiagPaths();
                    this.foRouter.gbRoute(iSrcDev, aiDstDev[iIndex], oItem.poPaths, DiagnosticData.poDiagMatrix.piLimitMaxCalcRoutes);
                }
                
                oItem.pdSignalStrenghtMeasured = aiRSSI[iIndex];
                oItem.pdSignalStrenght = DiagnosticData.poDiagMatrix.gdRecountDbToPercent(aiRSSI[iIndex]);
                oItem.pbNeighbours = (aiRSSI[iIndex] >= 0);
                oItem.pbMeasuredSignal = true;
            }
        }

        /// <summary>
        /// Builds the handler queue from cached paths. Each path is walked hop by hop; a path [2,
        /// 5, 7] gives hops (2, 5) and (5, 7). Hops between two non-diagnostic devices are filled
        /// in both directions with a placeholder and never measured. A non-diagnostic source with a
        /// diagnostic next device queues the reverse hop. A diagnostic source that is not ptAC
        /// queues the hop, plus its reverse when the next device is diagnostic and is ptDC or a
        /// listening slave.
        /// </summary>
        private void mPrepareMeasureForHandler()
        {
            foreach (int iDeviceIndexSrc in faiSrcDevs)
                foreach (int iDeviceIndexDst in faiDstDevs)
                {
                    Device oDst = DiagnosticData.poDiagDevices[iDeviceIndexDst];
                    // Pairs from a device to itself, and destinations that are ptAC but not
                    // listening slaves, are left out.
                    bool bIsDCNotSlaveListen = (oDst.pePowerSource == PowerType.ptAC) && (!this.mbIsSlaveListen(oDst));
                    if ((iDeviceIndexSrc != iDeviceIndexDst) && (!bIsDCNotSlaveListen))
                    {
                        DiagMatrixItem oMatrixItem = this.moGetCreateItem(iDeviceIndexSrc, iDeviceIndexDst, false);

                        // poPaths is read without a null check, so the item must already carry a
                        // routing result from the earlier phases or from routing inside
                        // moGetCreateItem.
                        DiagPaths oDevicePaths = oMatrixItem.poPaths;
                        if (oDevicePaths.piPathCount > 0)
                        {
                            // Prochází všechny cesty pro konkrétní cíl
                            for (int iPathIndex = 0; iPathIndex < oDevicePaths.piPathCount; iPathIndex++)
                            {
                                int[] aiDevices = oDevicePaths[iPathIndex];
                                // Prochází střídavě zařízení src a další zařízení na cestě
                                for (int iPathStepIndex = 0; iPathStepIndex < aiDevices.Length - 1; iPathStepIndex++)
                                {
                                    int iIndexSrc = aiDevices[iPathStepIndex];
                                    int iIndexDst = aiDevices[iPathStepIndex + 1];
                                    if (!DiagnosticData.poDiagDevices[iIndexSrc].pbDiagnostic)
                                    {
                                        oMatrixItem = DiagnosticData.poDiagMatrix.goGetItem(iIndexSrc, iIndexDst);
                                        if (oMatrixItem == null)
                                            oMatrixItem = moGetCreateItem(iIndexSrc, iIndexDst, false);
                                        if (!DiagnosticData.poDiagDevices[iIndexDst].pbDiagnostic)
                                        {
                                            oMatrixItem.pbMeasuredSignal = true;
                                            oMatrixItem.pdSignalStrenght = DiagnosticData.poDiagMatrix.pdLimitAvailable;
                                            oMatrixItem.pdSignalStrenghtMeasured = 0;
                                            oMatrixItem = DiagnosticData.poDiagMatrix.goGetItem(iIndexDst, iIndexSrc);
                                            if (oMatrixItem == null)
                                                oMatrixItem = moGetCreateItem(iIndexDst, iIndexSrc, false);
                                            oMatrixItem.pbMeasuredSignal = true;
                                            oMatrixItem.pdSignalStrenght = DiagnosticData.poDiagMatrix.pdLimitAvailable;
                                            oMatrixItem.pdSignalStrenghtMeasured = 0;
                                        }
                                        else
                                        {
                                            oMatrixItem = this.moGetCreateItem(iIndexDst, iIndexSrc, false);
                                            miAddMeasureItem(iIndexDst, iIndexSrc);
                                        }
                                    }
                                    else
                                    {
                                        Device oDevSrc = DiagnosticData.poDiagDevices[iIndexSrc];
                                        Device oDevDst = DiagnosticData.poDiagDevices[iIndexDst];
                                        // Hops starting at a diagnostic ptAC device are not queued
                                        // here; those pairs were covered by the DC phases before.
                                        if (oDevSrc.pePowerSource != PowerType.ptAC)
                                        {
                                            miAddMeasureItem(iIndexSrc, iIndexDst);
                                            if ((oDevDst.pePowerSource == PowerType.ptDC) || this.mbIsSlaveListen(oDevDst))
                                                if (oDevDst.pbDiagnostic)
                                                    miAddMeasureItem(iIndexDst, iIndexSrc);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

        }

        /// <summary>
        /// Adjusts measured values for every ordered device pair where at least one side is not
        /// diagnostic and both directions exist in the matrix. A non-diagnostic first device gets
        /// -3 on the forward item when the reverse value is below -1, otherwise 0; a non-diagnostic
        /// second device gets the same treatment on the reverse item. For example, with device 0
        /// non-diagnostic and device 1 diagnostic, a reverse value of -2 turns the forward value
        /// into -3 and leaves the reverse value unchanged.
        /// </summary>
        private void mFixLinkTestErrorOnNonDiagnosticDevices()
        {
            for (int iIndex0 = 0; iIndex0 < DiagnosticData.poDiagDevices.piCount; iIndex0++)
                for (int iIndex1 = 0; iIndex1 < DiagnosticData.poDiagDevices.piCount; iIndex1++)
                    if (!DiagnosticData.poDiagDevices[iIndex0].pbDiagnostic || !DiagnosticData.poDiagDevices[iIndex1].pbDiagnostic)
                    {
                        DiagMatrixItem oMatrixItem = DiagnosticData.poDiagMatrix.goGetItem(iIndex0, iIndex1);
                        if (oMatrixItem == null)
                        {
                            continue;
                        }
                        DiagMatrixItem oRevMatrixItem = DiagnosticData.poDiagMatrix.goGetItem(iIndex1, iIndex0);
                        if (oRevMatrixItem == null)
                        {
                            continue;
                        }
                        /* Pokud ani jedno není diagnostické tak v jednom z nich achytám chybu LinkTestu a upravím -2 na hodnotu nebo -3 */
                        if (!DiagnosticData.poDiagDevices[iIndex0].pbDiagnostic)
                            if (oRevMatrixItem.pdSignalStrenghtMeasured < -1)
                                oMatrixItem.pdSignalStrenghtMeasured = -3;
                            else
                                oMatrixItem.pdSignalStrenghtMeasured = 0;
                        // Runs after the forward item may have been rewritten, so when both
                        // devices are non-diagnostic the reverse item is judged by the new forward
                        // value.
                        if (!DiagnosticData.poDiagDevices[iIndex1].pbDiagnostic)
                            if (oMatrixItem.pdSignalStrenghtMeasured < -1)
                                oRevMatrixItem.pdSignalStrenghtMeasured = -3;
                            else
                                oRevMatrixItem.pdSignalStrenghtMeasured = 0;
                    }
        }


        /// <summary>
        /// Runs the whole measurement on the UI thread, posted by the Activated handler. Every
        /// return inside the try block still goes through finally, which restores the controls,
        /// clears the busy flag and closes the form.
        /// </summary>
        private void mDoMeasure()
        {
            MeasureData oMeasureData;

            this.fbAborted = false;
            this.lblSource.Text = "";
            this.lblDestination.Text = "";
            this.pnlLine.Visible = false;

            // A fresh router per run, so routes computed earlier do not leak into this run.
            this.foRouter = new Router();
            this.mClearMeasureItems();
            this.fiCurrentMeasureIndex = 0;

            // Clearing paths only for the requested pairs makes the later phases route them again.
            if (this.fbEnableRouter)
                this.mClearPaths();

            // During the stages the step bar counts phases 0 to 4 through mStage, which needs the
            // value within this maximum.
            this.prbStep.Maximum = 4;
            this.mStage(0); // výchozí fáze


            // One step per source plus one per source/destination pair and one more per source;
            // with 2 sources and 3 destinations that gives 2 + 2 * 4 = 10. mUpdateStatus later
            // resets the maximum to the queue size.
            this.prbQuality.Maximum = this.faiSrcDevs.Length + (this.faiSrcDevs.Length * (this.faiDstDevs.Length + 1));
            this.prbQuality.Value = 0;

            // Kept true during handler preparation so that a Cancel click in that window closes
            // with OK instead of asking the handler to abort.
            this.fbMeasureCompleted = true;

            CZWaveCommonHandler oHandler = CZWVGlobals.poDeviceHandler;

            DeviceList oWaveDevices = CApplication.poApp.goDevices(oHandler.psSystem);
            // Stores each device's position in the diagnostic device list on the device itself.
            foreach (Device oDev in oWaveDevices)
                oDev.piDiagIndex = DiagnosticData.poDiagDevices.giIndexOf(oDev);

            // Subscribed before preparation so handler messages already reach the information box;
            // the Closing handler removes it.
            oHandler.pevInformation += new Devices.CDeviceHandler.EventHandlerInformation(this.mDoInformation);

            int iRetVal;						
            frmZWVHandler.gPrepareHandler(oHandler, CHandlerAction.hmMeasure, out iRetVal);

            this.fbMeasureCompleted = false;

            try
            {
                // Clearing pbActual first lets miAddMeasureItem tell pairs measured during this
                // run from older results.
                DiagnosticData.poDiagMatrix.gClearActualFlag();

                // Notification is added with += while the other callbacks are assigned outright,
                // replacing any earlier ones; Closing clears all of them.
                oHandler.pevNotification += new Devices.CDeviceHandler.EventHandlerNotification(this.mDoNotification);
                oHandler.pevAbortControl = new Devices.CDeviceHandler.EventHandlerAbortControl(this.mDoAbortControl);
                oHandler.pevMeasureRequest = new Devices.CDeviceHandler.EventHandlerMeasureRequest(this.mDoMeasureRequest);
                oHandler.pevMeasureResult = new Devices.CDeviceHandler.EventHandlerMeasureResult(this.mDoMeasureResult);

                // Reset in the finally block whether the run succeeds, fails or is aborted.
                oHandler.pbBusy = true;
                oHandler.gDiagnosticChanged(true);

                CApplication.poApp.gIdle();

                if (!this.fbOnlyDirectConnection)
                    oHandler.gUpdateDiagRoutingTable(true);


                if (this.fbAborted)
                    return;

                if (!this.fbOnlyDirectConnection)
                {
                    this.mDoMeasureDC(oHandler); // 1. fáze

                    this.mStage(1); // 2. fáze
                    // Failure, abort or a DC-only request ends the run after phase 1, but the
                    // matrix is still recalculated and the diagram repainted with what was
                    // measured.
                    if (oHandler.pbFailed || fbAborted || fbOnlyDC)
                    {
                        this.mRecalculate();
                        foDiagram.Invalidate();
                        return;
                    }
                    /* Alespoň jeden z dvojce zařízení uzlů je mainsy, alespoň jeden z dizařízenívojce bateriový
                       a současně alespoň jedno z nich je diagnosticky měřitelný (pokud ovšem není vyžadováno ignorování nastavení spiderdiagramu) */
                    this.mDoMeasureDCSlave(oHandler, false); // 2. fáze measure

                    if (oHandler.pbFailed || this.fbAborted)
                        return;
                    /* Alespoň jeden ze dvojice zařízení uzlů je mainsy, alespoň jeden z dvojce je bateriový se stále naslouchajícím
                       a současně alespoň jedno z nich je diagnosticky měřitelný (pokud ovšem není vyžadováno ignorování nastavení spiderdiagramu) */
                    this.mDoMeasureDCSlave(oHandler, true); // 2. fáze measure

                    if (oHandler.pbFailed || this.fbAborted)
                        return;
                }

                this.mStage(2);// 3. fáze
                foRouter.gBuildMatrix(null);

                // Direct mode skips path analysis. A ptAC source is measured against all
                // destinations in one call, and a listening-slave source also gets each
                // destination-to-source hop; any other source gets both directions for each
                // destination. Only hops from diagnostic devices end up queued for gMeasure.
                if (fbOnlyDirectConnection)
                {
                    oMeasureData = new MeasureData();
                    foreach (int devSrc in faiSrcDevs)
                        if (DiagnosticData.poDiagDevices[devSrc].pePowerSource == PowerType.ptAC)
                        {
                            mDirectMeasureDC(devSrc, faiDstDevs, ref oMeasureData);
                            if (mbIsSlaveListen(DiagnosticData.poDiagDevices[devSrc]))
                            {
                                foreach (int devDst in faiDstDevs)
                                    mDirectMeasure(devDst, devSrc, ref oMeasureData);
                            }
                        }
                        else
                        {
                            foreach (int devDst in faiDstDevs)
                            {
                                mDirectMeasure(devSrc, devDst, ref oMeasureData);
                                mDirectMeasure(devDst, devSrc, ref oMeasureData);
                            }
                        }
                    this.mStage(3);// 4. fáze
                    // gMeasure drives the queue: it asks mDoMeasureRequest for each pair and
                    // reports through mDoMeasureResult until the request cancels.
                    oHandler.gMeasure();
                }
                else
                {
                    this.mPrepareMeasureForHandler();
                    this.mStage(3);// 4. fáze
                    oHandler.gMeasure();
                }

                if (!this.fbOnlyDirectConnection)
                {
                    /* Nastaví pbMeasured na true pro každý pár zařízení, které je
                       v seznamu zdrojů a současně v seznamu cílů. */
                    foreach (int iDevSrc in this.faiSrcDevs)
                        foreach (int iDevDst in this.faiDstDevs)
                        {
                            DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iDevSrc, iDevDst);
                            if (oItem != null)
                                oItem.pbMeasured = true;
                        }
                }

                // Runs after the handler results are in, so placeholder values for non-diagnostic
                // devices overwrite what the link test reported before the recalculation.
                mFixLinkTestErrorOnNonDiagnosticDevices();
                this.mStage(4);// 5. fáze
                this.mRecalculate();


                this.foDiagram.Invalidate();

                if (fbAborted)
                    return;
            }
            finally
            {
                this.imgProgress.Image = null;
                this.btnCancel.Text = Localizer.gsText(1, 101, "");
                this.btnCancel.Enabled = true;
                this.prbQuality.Value = this.prbQuality.Maximum;
                this.prbStep.Value = this.prbStep.Maximum;
                this.fbMeasureCompleted = true;
                oHandler.pbBusy = false;
                this.Close();

                if (!this.fbAborted && !oHandler.pbFailed)
                    this.mDisplayGraphIfSingleMeasure();
            }
        }


        /// <summary>
        /// Sums path length plus one over all paths; two paths of lengths 3 and 2 give 4 + 3 = 7,
        /// and no paths give 0.
        /// </summary>
        protected int miGetStepsCount(DiagPaths oPaths)
        {
            int retVal = 0;
            for (int iIndex = 0; iIndex < oPaths.piPathCount; iIndex++)
                retVal += oPaths[iIndex].Length + 1;
            return retVal;
        }

        /// <summary>
        /// cleans-up cached routing information from the diagnostic matrix
        /// </summary>
        protected void mClearPaths()
        {
            // Only pairs from the requested source and destination lists are cleared; a null
            // poPaths is what the later phases test before routing again.
            for (int iIndex0 = 0; iIndex0 < this.faiSrcDevs.Length; iIndex0++)
            {

                for (int iIndex1 = 0; iIndex1 < this.faiDstDevs.Length; iIndex1++)
                {
                    DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(this.faiSrcDevs[iIndex0], this.faiDstDevs[iIndex1]);
                    if (oItem != null)
                        oItem.poPaths = null;
                }
            }
        }

        /// <summary>
        /// Passes the enable flag and the current run's router to the matrix, so foRouter must be
        /// set first, which mDoMeasure does.
        /// </summary>
        protected DiagMatrixItem moGetCreateItem(int iDevSrc, int iDevDst, bool bForceRoute)
        {
            return DiagnosticData.poDiagMatrix.goCreateItem(iDevSrc, iDevDst, bForceRoute, fbEnableRouter,foRouter);
        }

        /// <summary>
        /// Get-or-create with no routing, used where paths are set explicitly afterwards.
        /// </summary>
        private DiagMatrixItem moInitItemCore(int iDevSrc, int iDevDst)
        {
            DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iDevSrc, iDevDst);
            if (oItem == null)
                oItem = DiagnosticData.poDiagMatrix.goCreateItem(iDevSrc, iDevDst);
            return oItem;
        }

        /// <summary>
        /// Get-or-create that also records the neighbour flag and, when the router is enabled and
        /// no paths exist yet, routes the pair with a limit of 1.
        /// </summary>
        private DiagMatrixItem moInitPhase1Item(int iDevSrc, int iDevDst, bool bDirect)
        {
            DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iDevSrc, iDevDst);
            if (oItem == null)
                oItem = DiagnosticData.poDiagMatrix.goCreateItem(iDevSrc, iDevDst);
            oItem.pbNeighbours = bDirect;
            if (oItem.poPaths == null && fbEnableRouter)
            {
                oItem.poPaths = new DiagPaths();
                this.foRouter.gbRoute(iDevSrc, iDevDst, oItem.poPaths, 1);
            }
            return oItem;
        }

        /// <summary>
        /// Returns true if slave is defined in device info
        /// </summary>
        private bool mbIsSlave(Device oDev)
        {
            // A missing property counts as not a slave; a stored value that is not a bool would
            // make the unboxing cast throw InvalidCastException.
            object oObject = oDev.poDeviceInfo.poProperty("IsSlave");
            if (oObject == null) return false;
            return ((bool)oObject);
        }

        /// <summary>
        /// Returns true if is slave listening, specific for ZWave
        /// </summary>
        private bool mbIsSlaveListen(Device oDev)
        {
            return (oDev.pbAlwaysListen && mbIsSlave(oDev));
        }

        /// <summary>
        /// Phase 1: each ptAC source that is not a slave is measured in one handler call against
        /// every device that is ptDC or a listening slave. This target list covers all devices, not
        /// just the requested destinations. Afterwards, when the router is enabled, each such
        /// source is routed again to the same kind of devices.
        /// </summary>
        protected void mDoMeasureDC(CZWaveCommonHandler oHandler)
        {
            int iDevCount = DiagnosticData.poDiagDevices.piCount;
            int[] aiDevIndexes = new int[iDevCount];
            int iRSSICount = 0;
            int iDeviceIndex;
            Device oDev;

            for (iDeviceIndex = 0; iDeviceIndex < DiagnosticData.poDiagDevices.piCount; iDeviceIndex++)
            {
                oDev = DiagnosticData.poDiagDevices[iDeviceIndex];

                // With devices [ptDC, ptAC non-slave, ptAC listening slave], the list becomes [0,
                // 2].
                if (oDev.pePowerSource != PowerType.ptDC && ! mbIsSlaveListen(oDev))
                    continue;
                aiDevIndexes[iRSSICount] = iDeviceIndex;
                iRSSICount += 1;
            }

            // Shrinks the array to the iRSSICount entries actually filled, so the handler gets
            // only real targets.
            aiDevIndexes = (int[])Lib.gaResizeArray(aiDevIndexes, iRSSICount);
            int[] aiRSSI = new int[iRSSICount];

            LinkTestItem oMatrixLinkTestItem = DiagnosticData.poDiagMatrix.poLinkTestItem;

            MeasureData oMeasureData = new MeasureData();
            oMeasureData.iFirstPowerLevel = oMatrixLinkTestItem.iFirstPowerLevel;
            oMeasureData.iTestFrameCount = oMatrixLinkTestItem.iTestFrameCount;
            oMeasureData.iTestFrameCountSuccess = oMatrixLinkTestItem.iTestFrameCountSuccess;
            oMeasureData.iStepCount = oMatrixLinkTestItem.iStepCount;

            foreach (int iDevIndex in faiSrcDevs)
            {
                Device oDevSrc = DiagnosticData.poDiagDevices[iDevIndex];
                if (oDevSrc.pePowerSource != PowerType.ptAC)
                    continue;
                if (mbIsSlave(oDevSrc))
                    continue;

                // Reset before the handler call because the handler reports through this variable
                // how many results it wrote.
                iRSSICount = 0;
                this.imgDevSrc.Image = IconManagers.oDeviceLarge[oDevSrc.piIconLargeIndex];
                this.lblSource.Text = oDevSrc.psName;
                this.prbQuality.Value += 1;
                if (!this.pnlLine.Visible)
                    this.pnlLine.Visible = true;

                // A source is skipped only when every target item exists, carries a measured
                // signal and has a non-negative value; an empty target list also counts as done,
                // and fbForceMeasure overrides the skip.
                bool bDone = true;
                foreach (int iDevIndexDest in aiDevIndexes)
                {
                    DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iDevIndex, iDevIndexDest);
                    if (oItem == null || (!oItem.pbMeasuredSignal || (oItem.pbMeasuredSignal && (oItem.pdSignalStrenghtMeasured < 0))))
                    {
                        bDone = false;
                        break;
                    }
                }
                if (bDone && !fbForceMeasure) continue;

                oHandler.gMeasureDC(iDevIndex, aiDevIndexes, oMeasureData, ref aiRSSI, ref iRSSICount);
                if (oHandler.pbFailed || this.fbAborted)
                    return;

                for (int iIndex = 0; iIndex < iRSSICount; iIndex++)
                {
                    bool bNeighbours = (aiRSSI[iIndex] >= 0);
                    // Results pair with targets by position in aiDevIndexes.
                    DiagMatrixItem oItem = this.moInitPhase1Item(iDevIndex, aiDevIndexes[iIndex], bNeighbours);
                    oItem.pbNeighbours = bNeighbours;
                    oItem.pdSignalStrenghtMeasured = aiRSSI[iIndex];
                    oItem.pdSignalStrenght = DiagnosticData.poDiagMatrix.gdRecountDbToPercent(aiRSSI[iIndex]);
                    // A negative reading means no link, so strength is forced to 0 whatever the
                    // conversion returns.
                    if (aiRSSI[iIndex] < 0)
                        oItem.pdSignalStrenght = 0;
                    oItem.pbActual = true;
                    oItem.pbMeasuredSignal = true;

                    DiagnosticData.poDiagMatrix.gCalcQuality(iDevIndex, aiDevIndexes[iIndex], false);
                }
                // Repainting and pumping messages between sources keeps the UI responsive and lets
                // a Cancel click set fbAborted, which is checked right after.
                foDiagram.Refresh();
                Application.DoEvents();

                if (oHandler.pbFailed || this.fbAborted)
                    return;
            }

            // Routing is redone for each eligible source after all readings exist, so routes
            // reflect the fresh neighbour data.
            foreach (int iDevIndex in faiSrcDevs)
            {
                Device oDevSrc = DiagnosticData.poDiagDevices[iDevIndex];
                if (oDevSrc.pePowerSource != PowerType.ptAC)
                    continue;
                if (mbIsSlave(oDevSrc))
                    continue;

                for (int iIndex1 = 0; iIndex1 < DiagnosticData.poDiagDevices.piCount; iIndex1++)
                {
                    if (iDevIndex == iIndex1)
                        continue;

                    Device oDevDst = DiagnosticData.poDiagDevices[iIndex1];
                    if (oDevDst.pePowerSource == PowerType.ptAC && !mbIsSlaveListen(oDevDst))
                        continue;

                    DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iDevIndex, iIndex1);
                    if (this.fbEnableRouter)
                    {
                        oItem.poPaths = new DiagPaths();
                        this.foRouter.gbRoute(iDevIndex, iIndex1, oItem.poPaths, DiagnosticData.poDiagMatrix.piLimitMaxCalcRoutes);
                    }
                }
            }
        }


        /* Změřím DC zařízení přímo na DC obojiživelné slave zařízení. 
           Mainsy -> Batt 
           Batt(Only DC meas) -> Battery */
        // Sepcificky z důvodu technických omezení implementace ZWave - Jen toto DC obojiživelné slave zařízení může vracet Linktest.
        protected void mDoMeasureDCSlave(CZWaveCommonHandler oHandler, bool bListeningSlave)
        {
            // One settings object is shared by every handler call in this method; mSetMeasureData
            // resets its link-test fields before each reverse measurement.
            LinkTestItem oMatrixLinkTestItem = DiagnosticData.poDiagMatrix.poLinkTestItem;

            MeasureData oMeasureData = new MeasureData();
            oMeasureData.iFirstPowerLevel = oMatrixLinkTestItem.iFirstPowerLevel;
            oMeasureData.iTestFrameCount = oMatrixLinkTestItem.iTestFrameCount;
            oMeasureData.iTestFrameCountSuccess = oMatrixLinkTestItem.iTestFrameCountSuccess;
            oMeasureData.iStepCount = oMatrixLinkTestItem.iStepCount;
            foreach (int iDevIndex in faiSrcDevs)
            {
                Device oDevSrc = DiagnosticData.poDiagDevices[iDevIndex];
                if (oDevSrc.pePowerSource != PowerType.ptAC)
                    continue;
                if (!this.mbIsSlave(oDevSrc)) // specifické pro ZWave
                    continue;
                // Selects the sources for this pass: the listening pass takes only
                // always-listening slaves, the other pass only slaves that do not always listen.
                if (bListeningSlave)
                {
                    if (!oDevSrc.pbAlwaysListen)
                        continue;
                }
                else if (oDevSrc.pbAlwaysListen)
                    continue;

                int iDevCount = DiagnosticData.poDiagDevices.piCount;
                int[] aiDevIndexes = new int[iDevCount];
                int iRSSICount = 0;
                // Targets are ptDC devices, plus listening slaves in the non-listening pass, and
                // only those already marked as neighbours of the source by an earlier phase.
                for (int iDevIndexDst = 0; iDevIndexDst < iDevCount; iDevIndexDst++)
                {
                    if (DiagnosticData.poDiagDevices[iDevIndexDst].pePowerSource != PowerType.ptDC)
                    {
                        if (bListeningSlave)
                            continue;
                        if (!mbIsSlaveListen(DiagnosticData.poDiagDevices[iDevIndexDst]))
                            continue;
                    }

                    DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iDevIndex, iDevIndexDst);
                    if (oItem != null)
                        if (oItem.pbNeighbours)
                        {
                            aiDevIndexes[iRSSICount] = iDevIndexDst;
                            iRSSICount += 1;
                        }
                }
                aiDevIndexes = (int[])Lib.gaResizeArray(aiDevIndexes, iRSSICount);

                int[] aiRSSI = new int[iRSSICount];
                // Reset so the handler call below can report how many readings it wrote.
                iRSSICount = 0;
                this.imgDevSrc.Image = IconManagers.oDeviceLarge[oDevSrc.piIconLargeIndex];
                this.lblSource.Text = oDevSrc.psName;
                this.prbQuality.Value += 1;
                if (!this.pnlLine.Visible)
                    this.pnlLine.Visible = true;

                bool bDone = true;
                foreach (int iDevIndexDest in aiDevIndexes)
                {
                    DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iDevIndex, iDevIndexDest);
                    if (oItem == null || (!oItem.pbMeasuredSignal || (oItem.pbMeasuredSignal && (oItem.pdSignalStrenghtMeasured < 0))))
                    {
                        bDone = false;
                        break;
                    }
                }
                if (bDone && !fbForceMeasure) continue;

                oHandler.gMeasureDC(iDevIndex, aiDevIndexes, oMeasureData, ref aiRSSI, ref iRSSICount);
                if (oHandler.pbFailed || this.fbAborted)
                    return;

                // In the listening pass, each target that the reverse item marks as a neighbour
                // also gets a target-to-source value; only diagnostic targets are measured with
                // gMeasureAC, others keep the initial 0.
                if (bListeningSlave)
                {
                    foreach (int iDevIndexDst in aiDevIndexes)
                    {
                        DiagMatrixItem oMatrixItem = this.moInitItemCore(iDevIndexDst, iDevIndex);
                        if (oMatrixItem.pbNeighbours)
                        {
                            int iRSSI = 0;
                            this.mSetMeasureData(ref oMeasureData);
                            Device oDev = DiagnosticData.poDiagDevices[iDevIndexDst];
                            /* v případě mainsů se diagnostic Linktest vrací i v případě 
                               nasleodování vysílání slave*/
                            if (oDev.pbDiagnostic)
                                oHandler.gMeasureAC(iDevIndexDst, iDevIndex, oMeasureData, ref iRSSI);
                            oMatrixItem.pdSignalStrenghtMeasured = iRSSI;
                            oMatrixItem.pdSignalStrenght = DiagnosticData.poDiagMatrix.gdRecountDbToPercent(iRSSI);
                            oMatrixItem.pbMeasuredSignal = true;
                            oMatrixItem.pbActual = true;
                        }
                    }
                }

                // This loop writes to every device of the eligible kind, including those not
                // measured, so stale values from earlier runs are overwritten.
                for (int iIndex1 = 0; iIndex1 < DiagnosticData.poDiagDevices.piCount; iIndex1++)
                {
                    Device oDevDst = DiagnosticData.poDiagDevices[iIndex1];
                    if (oDevDst.pePowerSource != PowerType.ptDC)
                    {
                        if (bListeningSlave)
                            continue;
                        if (!mbIsSlaveListen(oDevDst))
                            continue;
                    }

                    DiagMatrixItem oItem = this.moInitItemCore(iDevIndex, iIndex1);
                    // Targets that were not measured or not answered are recorded as -1, meaning no
                    // link.
                    int iIndex = Array.IndexOf(aiDevIndexes, iIndex1);
                    // A target found after the returned count is also treated as unanswered; with
                    // targets [3, 8] and a returned count of 1, device 8 gets -1.
                    if (iIndex > -1 && iIndex < iRSSICount)
                    {
                        oItem.pdSignalStrenghtMeasured = aiRSSI[iIndex];
                        oItem.pdSignalStrenght = DiagnosticData.poDiagMatrix.gdRecountDbToPercent(aiRSSI[iIndex]);
                    }
                    else
                    {
                        oItem.pdSignalStrenghtMeasured = -1;
                        //Vychází z RSSI= -100 dBm (ZWAVE datasheet) pro < -100 je pdSignalStrenght = 0%, 
                        oItem.pdSignalStrenght = DiagnosticData.poDiagMatrix.gdRecountDbToPercent(-1);
                    }
                    oItem.pbActual = true;
                    oItem.pbMeasuredSignal = true;


                    // The pass flag is passed on so the quality calculation knows which slave kind
                    // produced the reading.
                    DiagnosticData.poDiagMatrix.gCalcQualityDCSlave(iDevIndex, iIndex1, bListeningSlave, false);
                }
                foDiagram.Refresh();
                Application.DoEvents();

                if (oHandler.pbFailed || this.fbAborted)
                    return;
            }

            // Unlike phase 1, routing here covers only the requested destinations, skipping the
            // source itself and ptAC devices that are not listening slaves.
            foreach (int iDevIndex in this.faiSrcDevs)
            {
                Device oDevSrc = DiagnosticData.poDiagDevices[iDevIndex];
                if (oDevSrc.pePowerSource != PowerType.ptAC)
                    continue;
                if (!this.mbIsSlave(oDevSrc)) // specifické pro ZWave
                    continue;

                foreach (int iDevIndexDst in faiDstDevs)
                {
                    if (iDevIndex == iDevIndexDst)
                        continue;

                    Device oDevDst = DiagnosticData.poDiagDevices[iDevIndexDst];
                    if (oDevDst.pePowerSource == PowerType.ptAC && !mbIsSlaveListen(oDevDst))
                        continue;

                    DiagMatrixItem oItem = this.moInitItemCore(iDevIndex, iDevIndexDst);
                    if (this.fbEnableRouter)
                    {
                        oItem.poPaths = new DiagPaths();
                        this.foRouter.gbRoute(iDevIndex, iDevIndexDst, oItem.poPaths, DiagnosticData.poDiagMatrix.piLimitMaxCalcRoutes);
                    }
                }
            }
        }


        /// <summary>
        /// Marshals to the form's thread, then turns the step bar into a count of queued pairs,
        /// clamping the value so it never exceeds the new maximum.
        /// </summary>
        private void mRecalcPhase2StepProgressBar()
        {
            if (!foThread.Equals(Thread.CurrentThread))
            {
                this.Invoke(new MethodInvoker(this.mRecalcPhase2StepProgressBar));
                return;
            }
            this.prbStep.Maximum = this.foMeasureItems.Count;
            this.prbStep.Value = this.fiCurrentMeasureIndex < this.prbStep.Maximum ? this.fiCurrentMeasureIndex : this.prbStep.Maximum;
        }

        /// <summary>
        /// Marshals to the form's thread; ProgressBar.Value throws ArgumentOutOfRangeException
        /// outside the range, so iStage must stay within 0 to 4 as set by mDoMeasure.
        /// </summary>
        private void mStage(int iStage)
        {
            if (!foThread.Equals(Thread.CurrentThread))
            {
                this.Invoke(new EventMethodInt(this.mStage), iStage);
                return;
            }

            this.prbStep.Value = iStage;
            this.prbStep.Refresh();
        }

        private delegate void EventMethodInt(int iValue);

        /// <summary>
        /// Marshals to the form's thread, then shows the pair at fiCurrentMeasureIndex. That index
        /// must be below the queue size: mDoMeasureRequest checks it, and mDoMeasureResult calls
        /// this before advancing it.
        /// </summary>
        private void mUpdateStatus(bool bMakeStep)
        {
            if (!foThread.Equals(Thread.CurrentThread))
            {
                this.Invoke(new EventMethodBool(this.mUpdateStatus), bMakeStep);
                return;
            }

            this.prbQuality.Maximum = foMeasureItems.Count;
            // Clamps because Value may not exceed Maximum; with 5 queued pairs and an index of 6
            // the bar shows 5.
            if (this.fiCurrentMeasureIndex <= this.prbQuality.Maximum)
                this.prbQuality.Value = this.fiCurrentMeasureIndex;
            else
                this.prbQuality.Value = this.prbQuality.Maximum;
            bool bInvalidateDiagram = false;
            CMeasureItem oMeasureItem = (CMeasureItem)foMeasureItems[this.fiCurrentMeasureIndex];
            int iDeviceSrc = oMeasureItem.piDeviceSrc;
            int iDeviceDst = oMeasureItem.piDeviceDst;

            Device oDevDst;
            Device oDevSrc;

            int iImgLast = Devices.Diagnostic.DiagnosticData.poDiagDevices[iDeviceSrc].piIconLargeIndex;
            if (iImgLast != this.fiImgLastSrc)
            {
                this.fiImgLastSrc = iImgLast;
                this.imgDevSrc.Image = IconManagers.oDeviceLarge[fiImgLastSrc];
                bInvalidateDiagram = true;
            }
            iImgLast = Devices.Diagnostic.DiagnosticData.poDiagDevices[iDeviceDst].piIconLargeIndex;
            if (iImgLast != this.fiImgLastDst)
            {
                this.fiImgLastDst = iImgLast;
                this.imgDevDst.Image = IconManagers.oDeviceLarge[fiImgLastDst];
                bInvalidateDiagram = true;
            }
            oDevSrc = Devices.Diagnostic.DiagnosticData.poDiagDevices[iDeviceSrc];
            oDevDst = Devices.Diagnostic.DiagnosticData.poDiagDevices[iDeviceDst];
            string sName = oDevSrc.psName;
            if (sName != this.lblSource.Text)
                this.lblSource.Text = sName;
            sName = oDevDst.psName;
            if (sName != this.lblDestination.Text)
                this.lblDestination.Text = sName;
            if (!this.pnlLine.Visible)
                this.pnlLine.Visible = true;
            if (bInvalidateDiagram)
                foDiagram.Invalidate();
            // Pumps messages so Cancel clicks are handled while the handler works.
            Application.DoEvents();
        }

        private delegate void EventMethodBool(bool bEnabled);

        /// <summary>
        /// Called by the handler for the next pair. The out parameters are assigned before the
        /// early return because C# requires it. The index is not advanced here, so the same pair is
        /// handed out again until mDoMeasureResult reports it.
        /// </summary>
        protected void mDoMeasureRequest(out MeasureData rMeasure, out bool bCancel)
        {
            rMeasure = new MeasureData();

            // Stops the handler's loop when the queue is used up or the handler has failed.
            bCancel = this.fiCurrentMeasureIndex >= this.foMeasureItems.Count || CZWVGlobals.poDeviceHandler.pbFailed;

            if (bCancel)
                return;

            this.mUpdateStatus(false);

            rMeasure = new MeasureData();
            CMeasureItem oMeasureItem = (CMeasureItem)foMeasureItems[this.fiCurrentMeasureIndex];
            mSetMeasureData(ref rMeasure);
            // Trace and sector both name the queued pair; mDoMeasureResult stores by sector and
            // calculates quality by trace.
            rMeasure.iTrace = 0;
            rMeasure.iTraceFrom = oMeasureItem.piDeviceSrc;
            rMeasure.iTraceInto = oMeasureItem.piDeviceDst;
            rMeasure.iSectorFrom = oMeasureItem.piDeviceSrc;
            rMeasure.iSectorInto = oMeasureItem.piDeviceDst;

        }

        private string msDDev(int iIndex)
        {
            return DiagnosticData.poDiagDevices[iIndex].psName;
        }

        private delegate void EventMeasureResult(MeasureData rMeasure, int iResult);

        /// <summary>
        /// Stores the handler's reading for the pair and advances the queue. After a handler
        /// failure it returns before advancing, so the index stays put. Endpoints that are ptAC but
        /// not listening slaves raise an exception; the queue-building code does not queue such
        /// pairs.
        /// </summary>
        protected void mDoMeasureResult(MeasureData rMeasure, int iResult)
        {

            if (!foThread.Equals(Thread.CurrentThread))
            {
                this.Invoke(new EventMeasureResult(this.mDoMeasureResult), rMeasure, iResult);
                return;
            }

            if (CZWVGlobals.poDeviceHandler.pbFailed) return;

            Device oDev = DiagnosticData.poDiagDevices[rMeasure.iSectorInto];
            Device oDevSrc = DiagnosticData.poDiagDevices[rMeasure.iSectorFrom];
            if (oDev.pePowerSource == PowerType.ptAC && !mbIsSlaveListen(oDev))
                throw new Exception("Targed device is DC powered not listen slave");

            if (oDevSrc.pePowerSource == PowerType.ptAC && !mbIsSlaveListen(oDevSrc))
                throw new Exception("Source device is DC powered");

            this.mUpdateStatus(false);

            DiagMatrixItem oItem;
            oItem = DiagnosticData.poDiagMatrix.goGetItem(rMeasure.iSectorFrom, rMeasure.iSectorInto);
            if (oItem == null)
                oItem = DiagnosticData.poDiagMatrix.goCreateItem(rMeasure.iSectorFrom, rMeasure.iSectorInto);
            oItem.pdSignalStrenghtMeasured = iResult;
            oItem.pdSignalStrenght = DiagnosticData.poDiagMatrix.gdRecountDbToPercent(iResult);
            oItem.pbActual = true;
            oItem.pbMeasuredSignal = true;

            /* Jeden ze dvojice rozhodně není napájen, pokud ano tak druhý není bateriové napájen 
             * V případě že je DC potom Measure je na DC se naslouchajícím requestovaný přes for zamčený */
            if (oDev.pePowerSource == PowerType.ptAC)
                DiagnosticData.poDiagMatrix.gCalcQualityDCSlave(rMeasure.iTraceFrom, rMeasure.iTraceInto, true, false);
            else
                DiagnosticData.poDiagMatrix.gCalcQuality(rMeasure.iTraceFrom, rMeasure.iTraceInto, false);

            this.foDiagram.Invalidate();

            // Advanced last, after the item is written, so mDoMeasureRequest hands out the next
            // pair only once this one is stored.
            this.fiCurrentMeasureIndex++;
        }

        private delegate void EventInformation(string sText, Devices.CDeviceHandler.HandlerInfoType hit);

        /// <summary>
        /// Unlike the other callbacks, this one does not compare threads before writing to the rich
        /// text box.
        /// </summary>
        protected void mDoInformation(string sInformation, Devices.CDeviceHandler.HandlerInfoType hit)
        {
            Lib.gAppendFormatedTextToRichText(this.rtbInformation, sInformation);
        }

        private delegate void EventNotification(Devices.CDeviceHandler.HandlerNotificationType eType, string sNotification);

        /// <summary>
        /// Ignores notifications after an abort. hntShow sets the text, makes the notification
        /// window a child of this form, centers it and shows it; any other type hides it.
        /// </summary>
        private void mDoNotification(Devices.CDeviceHandler.HandlerNotificationType eType, string sNotification)
        {
            if (fbAborted)
                return;

            if (!foThread.Equals(Thread.CurrentThread))
            {
                this.Invoke(new EventNotification(this.mDoNotification), eType, sNotification);
                return;
            }

            if (eType == Devices.CDeviceHandler.HandlerNotificationType.hntShow)
            {
                this.ffrmNotification.gSetNotification(sNotification);
                Lib.SetParent(this.ffrmNotification.Handle.ToInt32(), this.Handle.ToInt32());
                // Centering uses the outer sizes; a 700-wide form and a 300-wide notification give
                // X = 200, and only X and Y are changed.
                this.ffrmNotification.SetBounds((this.Width - this.ffrmNotification.Width) / 2,
                                        (this.Height - this.ffrmNotification.Height) / 2, 0, 0,
                                        BoundsSpecified.X | BoundsSpecified.Y);
                this.ffrmNotification.Show();
                this.ffrmNotification.Refresh();
            }
            else
                this.ffrmNotification.Hide();

        }
        #region Initialization

        /// <summary>
        /// Lays out the controls; btnOK is hidden, so Cancel is the only action button, and the
        /// Closing, Load and Activated handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.prbStep = new System.Windows.Forms.ProgressBar();
            this.lblCurrentMeasure = new System.Windows.Forms.Label();
            this.prbQuality = new System.Windows.Forms.ProgressBar();
            this.imgDevSrc = new System.Windows.Forms.PictureBox();
            this.imgDevDst = new System.Windows.Forms.PictureBox();
            this.lblAlternateWays = new System.Windows.Forms.Label();
            this.pnlLine = new System.Windows.Forms.Panel();
            this.lblMeasureInfo = new System.Windows.Forms.Label();
            this.lblSource = new System.Windows.Forms.Label();
            this.lblDestination = new System.Windows.Forms.Label();
            this.imgProgress = new System.Windows.Forms.PictureBox();
            this.rtbInformation = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(596, 356);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(596, 44);
            this.btnOK.Name = "btnOK";
            this.btnOK.Visible = false;
            // 
            // prbStep
            // 
            this.prbStep.Location = new System.Drawing.Point(8, 96);
            this.prbStep.Name = "prbStep";
            this.prbStep.Size = new System.Drawing.Size(668, 23);
            this.prbStep.TabIndex = 1;
            // 
            // lblCurrentMeasure
            // 
            this.lblCurrentMeasure.AutoSize = true;
            this.lblCurrentMeasure.Location = new System.Drawing.Point(8, 76);
            this.lblCurrentMeasure.Name = "lblCurrentMeasure";
            this.lblCurrentMeasure.Size = new System.Drawing.Size(116, 16);
            this.lblCurrentMeasure.TabIndex = 2;
            this.lblCurrentMeasure.Text = "Currently measuring...";
            // 
            // prbQuality
            // 
            this.prbQuality.Location = new System.Drawing.Point(8, 136);
            this.prbQuality.Name = "prbQuality";
            this.prbQuality.Size = new System.Drawing.Size(668, 23);
            this.prbQuality.TabIndex = 5;
            // 
            // imgDevSrc
            // 
            this.imgDevSrc.Location = new System.Drawing.Point(124, 44);
            this.imgDevSrc.Name = "imgDevSrc";
            this.imgDevSrc.Size = new System.Drawing.Size(32, 32);
            this.imgDevSrc.TabIndex = 6;
            this.imgDevSrc.TabStop = false;
            // 
            // imgDevDst
            // 
            this.imgDevDst.Location = new System.Drawing.Point(412, 44);
            this.imgDevDst.Name = "imgDevDst";
            this.imgDevDst.Size = new System.Drawing.Size(32, 32);
            this.imgDevDst.TabIndex = 7;
            this.imgDevDst.TabStop = false;
            // 
            // lblAlternateWays
            // 
            this.lblAlternateWays.AutoSize = true;
            this.lblAlternateWays.Location = new System.Drawing.Point(8, 120);
            this.lblAlternateWays.Name = "lblAlternateWays";
            this.lblAlternateWays.Size = new System.Drawing.Size(167, 16);
            this.lblAlternateWays.TabIndex = 8;
            this.lblAlternateWays.Text = "Measuring transmition devices...";
            // 
            // pnlLine
            // 
            this.pnlLine.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlLine.Location = new System.Drawing.Point(172, 60);
            this.pnlLine.Name = "pnlLine";
            this.pnlLine.Size = new System.Drawing.Size(228, 2);
            this.pnlLine.TabIndex = 9;
            // 
            // lblMeasureInfo
            // 
            this.lblMeasureInfo.AutoSize = true;
            this.lblMeasureInfo.Location = new System.Drawing.Point(8, 12);
            this.lblMeasureInfo.Name = "lblMeasureInfo";
            this.lblMeasureInfo.Size = new System.Drawing.Size(95, 16);
            this.lblMeasureInfo.TabIndex = 10;
            this.lblMeasureInfo.Text = "Measure progress";
            this.lblMeasureInfo.Visible = false;
            // 
            // lblSource
            // 
            this.lblSource.Location = new System.Drawing.Point(116, 8);
            this.lblSource.Name = "lblSource";
            this.lblSource.Size = new System.Drawing.Size(252, 28);
            this.lblSource.TabIndex = 1;
            this.lblSource.Text = "lblSource";
            // 
            // lblDestination
            // 
            this.lblDestination.Location = new System.Drawing.Point(408, 8);
            this.lblDestination.Name = "lblDestination";
            this.lblDestination.Size = new System.Drawing.Size(252, 28);
            this.lblDestination.TabIndex = 0;
            this.lblDestination.Text = "lblDestination";
            // 
            // imgProgress
            // 
            this.imgProgress.Location = new System.Drawing.Point(12, 28);
            this.imgProgress.Name = "imgProgress";
            this.imgProgress.Size = new System.Drawing.Size(40, 40);
            this.imgProgress.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imgProgress.TabIndex = 12;
            this.imgProgress.TabStop = false;
            // 
            // rtbInformation
            // 
            this.rtbInformation.BackColor = System.Drawing.SystemColors.Control;
            this.rtbInformation.Location = new System.Drawing.Point(12, 168);
            this.rtbInformation.Name = "rtbInformation";
            this.rtbInformation.ReadOnly = true;
            this.rtbInformation.Size = new System.Drawing.Size(660, 176);
            this.rtbInformation.TabIndex = 13;
            this.rtbInformation.Text = "";
            // 
            // frmZWVMeasureProgress
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(682, 383);
            this.Controls.Add(this.lblMeasureInfo);
            this.Controls.Add(this.lblAlternateWays);
            this.Controls.Add(this.lblCurrentMeasure);
            this.Controls.Add(this.rtbInformation);
            this.Controls.Add(this.imgProgress);
            this.Controls.Add(this.lblDestination);
            this.Controls.Add(this.lblSource);
            this.Controls.Add(this.pnlLine);
            this.Controls.Add(this.imgDevDst);
            this.Controls.Add(this.imgDevSrc);
            this.Controls.Add(this.prbQuality);
            this.Controls.Add(this.prbStep);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "frmZWVMeasureProgress";
            this.Text = "Measure Progress";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMeasureProgress_Closing);
            this.Load += new System.EventHandler(this.frmMeasureProgress_Load);
            this.Activated += new System.EventHandler(this.frmMeasureProgress_Activated);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.prbStep, 0);
            this.Controls.SetChildIndex(this.prbQuality, 0);
            this.Controls.SetChildIndex(this.imgDevSrc, 0);
            this.Controls.SetChildIndex(this.imgDevDst, 0);
            this.Controls.SetChildIndex(this.pnlLine, 0);
            this.Controls.SetChildIndex(this.lblSource, 0);
            this.Controls.SetChildIndex(this.lblDestination, 0);
            this.Controls.SetChildIndex(this.imgProgress, 0);
            this.Controls.SetChildIndex(this.rtbInformation, 0);
            this.Controls.SetChildIndex(this.lblCurrentMeasure, 0);
            this.Controls.SetChildIndex(this.lblAlternateWays, 0);
            this.Controls.SetChildIndex(this.lblMeasureInfo, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.ResumeLayout(false);
        
        }
        #endregion

        /// <summary>
        /// BeginInvoke posts mDoMeasure to run after this handler returns, so activation finishes
        /// before the measurement takes over the UI thread.
        /// </summary>
        private void frmMeasureProgress_Activated(object sender, System.EventArgs e)
        {
            if (this.fbActivated)
                return;
            this.fbActivated = true;
            this.BeginInvoke(new MethodInvoker(mDoMeasure));
        }


        // *** Multiple language support ***
        private void mInitializeContainer()
        {
            // Registered here and unregistered in Dispose; mLocalize runs whenever the localizer
            // requests it.
            Localizer.gRegister(new Localizer.EventLocalizerMethod(this.mLocalize), LocalizePriority.lpDependOnIndependent);
        }

        /// <summary>
        /// Texts come from the handler's localizer keys, and the notification window's caption is
        /// set here too.
        /// </summary>
        private void mLocalize()
        {
            CLocalizerEx loLocalizer = CZWVGlobals.poDeviceHandler.poLocalizerEx;
            Localizer.gLocalize(1, 102, this.btnCancel);
            this.Text = loLocalizer.gsGetTextValue("lngMsg_Measure_Measurement");
            this.lblCurrentMeasure.Text = loLocalizer.gsGetTextValue("lngMsg_Measure_Progress");
            this.lblAlternateWays.Text = loLocalizer.gsGetTextValue("lngMsg_Measure_MeasurementPaths");
            this.ffrmNotification.gSetCaption(loLocalizer.gsGetTextValue("lngMsg_UserInteractivity"));
        }

        private delegate void EventRoutingTable(bool[][] abRoutingTable);

        /// <summary>
        /// While a run is active, the button is disabled and repainted at once because the UI
        /// thread is busy; the handler decides whether an abort is allowed, and if not the button
        /// is enabled again. After completion, setting DialogResult ends the dialog.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            if (!this.fbMeasureCompleted)
            {
                this.btnCancel.Enabled = false;
                this.btnCancel.Refresh();
                this.fbAborted = CZWVGlobals.poDeviceHandler.gbAbortAllowed();

                if (this.fbAborted)
                    CZWVGlobals.poDeviceHandler.gAbort();
                else
                {
                    this.btnCancel.Enabled = true;
                    this.btnCancel.Refresh();
                }
            }
            else
                this.DialogResult = DialogResult.OK;
        }


    

        /// <summary>
        /// Lets the handler enable or disable Cancel during critical steps; the wait cursor marks
        /// the disabled state.
        /// </summary>
        private void mDoAbortControl(bool bEnabled)
        {
            if (!foThread.Equals(Thread.CurrentThread))
            {
                this.Invoke(new EventMethodBool(this.mDoAbortControl), bEnabled);
                return;
            }

            this.btnCancel.Enabled = bEnabled;
            this.btnCancel.Refresh();
            if (bEnabled)
                this.Cursor = Cursors.Default;
            else
                this.Cursor = Cursors.WaitCursor;
        }

        /// <summary>
        /// Runs when mDoMeasure closes the form. Removing with new delegate instances works because
        /// delegates compare equal when they share target and method; the other callbacks are set
        /// to null so the handler keeps no references to this form.
        /// </summary>
        private void frmMeasureProgress_Closing(object sender, CancelEventArgs e)
        {
            CDeviceHandler oHandler = CZWVGlobals.poDeviceHandler;
            oHandler.pevInformation -= new CDeviceHandler.EventHandlerInformation(this.mDoInformation);
            oHandler.pevNotification -= new CDeviceHandler.EventHandlerNotification(this.mDoNotification);
            oHandler.pevAbortControl = null;
            oHandler.pevRoutingTable = null;
            oHandler.pevMeasureRequest = null;
            oHandler.pevMeasureResult = null;

        }

        private void frmMeasureProgress_Load(object sender, System.EventArgs e)
        {

        }
    }
}
