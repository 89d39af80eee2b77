/*
 * Runs a link-quality measurement between chosen source and destination devices through the shared
 * device handler, and shows its progress in a dialog. After the form is first activated,
 * mDoMeasure runs on the form's thread. It reads the routing table, measures DC-powered sources
 * directly against AC devices, and then lets the handler drive hop-by-hop measurements by calling
 * mDoMeasureRequest and mDoMeasureResult. Those callbacks share cursor fields (source,
 * destination, path and hop index) that walk every routed path. They write signal strengths and
 * quality into the global diagnostic matrix, and they marshal control updates back to the creating
 * thread with Invoke. When the run ends the dialog closes and detaches its callbacks, and for a
 * single pair it opens a path diagram.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Quabemex;
using Devices;
using Briritor.Data;
using Devices.Diagnostic;

namespace ExConfig
{
	public class frmMeasureProgress : frmBasicDialog
	{
		/// <summary>
		/// Delegate shapes used only to re-invoke the matching callback on the form's thread
		/// through Invoke.
		/// </summary>
		private delegate void EventMethodBool(bool bEnabled);
		private delegate void EventNotification(CDeviceHandler.HandlerNotificationType eType, string sNotification);
		private delegate void EventInformation(string sText, CDeviceHandler.HandlerInfoType hit);
		private delegate void EventMeasureResult(MeasureData rMeasure, int iResult);
		private delegate void EventRoutingTable(bool[][] abRoutingTable);

		bool fbActivated = false;
		/// <summary>
		/// Indices into DiagnosticData.poDiagDevices, set by gPassData; mDoMeasure dereferences
		/// both arrays, so they must be non-null before the form is activated.
		/// </summary>
		private int[] faiSrcDevs;
		private int[] faiDstDevs;
		private DiagnosticDiagramControl foDiagram;
		private ProgressBar prbQuality;
		private Label lblCurrentMeasure;
		private PictureBox imgDevSrc;
		private PictureBox imgDevDst;
		private Label lblAlternateWays;
		private Label lblMeasureInfo;
		/// <summary>
		/// Toggled on each mDoMeasureRequest call so that requests alternate between a new forward
		/// hop and the reverse of the previous one.
		/// </summary>
		private bool fbMeasuredSrcDest;
		private Router foRouter = null;
		/// <summary>
		/// Last forward request returned by mDoMeasureRequest; the reverse request and the DC
		/// guards in mDoMeasureResult read it.
		/// </summary>
		private MeasureData frMeasureData;
		/// <summary>
		/// Phase-two cursor: source index, destination index, path index and hop within that path,
		/// advanced by mDoMeasureRequestPhase2.
		/// </summary>
		private int fiCurrentSrcIndex = 0;
		private int fiCurrentDstIndex = 0;
		private int fiCurrentPathIndex = 0;
		private int fiPathStep = 0;
		/// <summary>
		/// Cached icon indices so the pictures are replaced only when they change; -1 forces the
		/// first update.
		/// </summary>
		private int fiImgLastSrc = -1;
		private int fiImgLastDst = -1;
		/// <summary>
		/// Paths of the current source/destination pair; setting it to null stops the next request
		/// from advancing the path index for the old pair.
		/// </summary>
		private DiagPaths foPaths = null;
		/// <summary>
		/// While false, Cancel asks the handler to abort; while true, Cancel just closes the
		/// dialog.
		/// </summary>
		bool fbMeasureCompleted = false;
		private bool fbAborted;
		private ProgressBar prbStep;
		private Label lblSource;
		private Label lblDestination;
		private System.Windows.Forms.Panel pnlLine;
		private bool fbForceMeasure = false;
		private bool fbForceRoutingTable = false;
		private frmDeviceViews foDeviceViews;
		private ZWV.frmNotification ffrmNotification;
		private PictureBox imgProgress;
		private RichTextBox rtbInformation;
		/// <summary>
		/// Thread that created the form; each callback compares against it to decide whether to
		/// marshal through Invoke.
		/// </summary>
		private Thread foThread;
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmMeasureProgress(frmDeviceViews ofrmDeviceViews)	
		{
			InitializeComponent();
			Icon = Globals.poIcons.poIconDeviceScan;
			foDeviceViews = ofrmDeviceViews;
			// Captured here because the constructor runs on the thread that owns the form's
			// controls.
			foThread = Thread.CurrentThread;
			ffrmNotification = new ZWV.frmNotification();
			mInitializeContainer();
			System.Reflection.Assembly oAssembly = System.Reflection.Assembly.GetExecutingAssembly();
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Undoes the registration made in mInitializeContainer, whether or not managed
			// resources are being disposed.
			Localizer.gUnregister(new Localizer.EventLocalizerMethod(mLocalize));
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Must be called before the form is activated, since activation starts mDoMeasure, which
		/// reads these values.
		/// </summary>
		public void gPassData(int [] aiSrcDevs, int [] aiDstDevs, DiagnosticDiagramControl oDiagram, bool bForceMeasure, bool bForceRoutingTable)
		{
			faiSrcDevs = aiSrcDevs;
			faiDstDevs = aiDstDevs;
			foDiagram = oDiagram;
			fbForceMeasure = bForceMeasure;
			fbForceRoutingTable = bForceRoutingTable;
		}

		/// <summary>
		/// Only for exactly one source and one destination: fills both bars and opens a modal
		/// diagram of the pair's paths, if the matrix item and its paths exist.
		/// </summary>
		protected void mDisplayGraphIfSingleMeasure()
		{
			if (faiDstDevs.Length == 1 && faiSrcDevs.Length == 1) 
			{ 
				prbQuality.Value = prbQuality.Maximum;
				prbStep.Value = prbStep.Maximum;
				DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(faiSrcDevs[0], faiDstDevs[0]);
				if (oItem == null) return; 
				DiagPaths oPaths = oItem.poPaths;
				if (oPaths != null)
				{
					using (ZWV.frmDiagnosticDlg oDialog = new ZWV.frmDiagnosticDlg())
					{
						oDialog.gPassData(oPaths, faiSrcDevs[0], faiDstDevs[0], foDiagram);
						oDialog.ShowDialog(CApplication.poApp.poDialogOwner);
					}
				}
			}
		}

		/// <summary>
		/// Whole measurement run: routing table, DC phase, then handler-driven hop measurements,
		/// then pruning of each pair's paths to the best ones. Every return inside the try still
		/// goes through the finally, which restores the Cancel button and closes the form.
		/// </summary>
		private void mDoMeasure()
		{
			fbAborted = false;
			
			lblSource.Text = "";
			lblDestination.Text = "";
			pnlLine.Visible = false;
			
			// If the routing-table check fails, the form closes before any handler callback is
			// attached.
			if (!frmHandler.gbCheckRoutingTable())
			{
				Close();
				return; 
			}

			foRouter = new Router();

			fiCurrentDstIndex = 0;
			fiCurrentSrcIndex = 0;
			fiCurrentPathIndex = 0;
			fbMeasuredSrcDest = false;
			fiPathStep = 0;
			foPaths = null;
			// Drops cached paths of the selected pairs, so moGetCreateItem routes them afresh with
			// the new Router.
			mClearPaths();

			prbStep.Maximum = faiSrcDevs.Length * faiDstDevs.Length;
			prbStep.Value = 0;
			// One step per source for the DC phase plus S*(D+1) for phase two; with 2 sources and
			// 3 destinations the maximum is 2 + 2*4 = 10.
			prbQuality.Maximum = faiSrcDevs.Length + faiSrcDevs.Length * (faiDstDevs.Length + 1);
			prbQuality.Value = 0;
			// Between this assignment and the reset below, a Cancel click only sets DialogResult
			// and does not request an abort while the handler is being prepared.
			fbMeasureCompleted = true;

			foreach (Device oDevice in Globals.poDevices)
				oDevice.piDiagIndex = DiagnosticData.poDiagDevices.giIndexOf(oDevice);
			CDeviceHandler oHandler = Globals.poDeviceHandler;
			oHandler.pevInformation += new CDeviceHandler.EventHandlerInformation(this.mDoInformation);
			int iRetResult;
			frmHandler.gPrepareHandler(oHandler, HandlerMode.hmMeasure, out iRetResult);
			fbMeasureCompleted = false;

			try
			{
				// Clears pbActual so that hops measured during this run can be told apart from
				// older results; phase two re-measures only non-actual hops when forced.
				DiagnosticData.poDiagMatrix.gClearActualFlag();
				oHandler.pevNotification += new CDeviceHandler.EventHandlerNotification(mDoNotification);
				oHandler.pevAbortControl = new CDeviceHandler.EventHandlerAbortControl(mDoAbortControl);
				oHandler.pevRoutingTable = new CDeviceHandler.EventHandlerRoutingTable(mDoRoutingTable);
				oHandler.pevMeasureRequest = new CDeviceHandler.EventHandlerMeasureRequest(mDoMeasureRequest);
				oHandler.pevMeasureResult = new CDeviceHandler.EventHandlerMeasureResult(mDoMeasureResult);
				oHandler.pbBusy = true;
				oHandler.pevIdle();
				oHandler.gMeasureRoutingTable(fbForceRoutingTable);
				
				if (oHandler.pbFailed || fbAborted) return;
				mDoMeasureDC(oHandler);
				if (oHandler.pbFailed || fbAborted) return;
				foRouter.gBuildMatrix();
				oHandler.gMeasure();

				foreach (int iDevSrc in faiSrcDevs)
				{
					foreach (int iDevDst in faiDstDevs)
					{
						DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iDevSrc, iDevDst);
						if (oItem == null || oItem.poPaths == null) { continue; }
						// When a pair has more paths than the quality limit, each path is scored
						// by the product of its hop strengths divided by 100, and only the best
						// are kept. Example: hop strengths 80 and 50 give 0.8*0.5 = 0.4.
						if (oItem.poPaths.piPathCount > DiagnosticData.poDiagMatrix.piLimitMaxQualRoutes)
						{
							double[] aQuals = new double[oItem.poPaths.piPathCount];
							for (int i = 0; i < oItem.poPaths.piPathCount; i ++)
							{
								int[] aiSectors = oItem.poPaths[i];
								double dQualiyCoef = 1;
								for (int j = 0; j < aiSectors.Length - 1; j ++)
								{
									DiagMatrixItem oSubItem = moGetCreateItem(aiSectors[j], aiSectors[j + 1]);
									dQualiyCoef *= oSubItem.pdSignalStrenght / 100;
								}
								aQuals[i] = dQualiyCoef;
							}
							DiagPaths oNewPaths = new DiagPaths();
							// Repeated maximum selection: with scores [0.5, 0.9, 0.2] and a limit
							// of 2, index 1 is taken first and then index 0. The score of each
							// chosen path is zeroed so the next pass finds the next best.
							for (int j = 0; j < DiagnosticData.poDiagMatrix.piLimitMaxQualRoutes; j ++)
							{
								double dMax = -1;
								int iMaxIndex = -1;
								for (int i = 0; i < aQuals.Length; i ++)
									if (aQuals[i] > dMax)
									{ dMax = aQuals[i]; iMaxIndex = i; }
								if (iMaxIndex > -1)
								{
									oNewPaths.giAddPath(oItem.poPaths[iMaxIndex]);
									aQuals[iMaxIndex] = 0;
								}
							}
							oItem.poPaths = oNewPaths;
						}
						DiagnosticData.poDiagMatrix.gCalcQuality(iDevSrc, iDevDst, false);
					}
				}
				foDiagram.Invalidate();						
				if (fbAborted) return;
			}
			finally
			{
				imgProgress.Image = null;

				btnCancel.Text = Localizer.gsText(1, 101);
				btnCancel.Enabled = true;
				prbQuality.Value = prbQuality.Maximum;
				prbStep.Value = prbStep.Maximum;
				fbMeasureCompleted = true;
				oHandler.pbBusy = false;
				Close();
				if (!fbAborted && !oHandler.pbFailed) mDisplayGraphIfSingleMeasure();
			}
		}

		/// <summary>
		/// Sum of (sector count + 1) over all paths; two paths of 3 and 4 sectors give 4 + 5 = 9.
		/// </summary>
		protected int miGetStepsCount(DiagPaths oPaths)
		{
			int iStepsCount = 0;
			for (int i = 0; i < oPaths.piPathCount; i ++)
				iStepsCount += oPaths[i].Length + 1;
			return iStepsCount;
		}

		protected void mClearPaths()
		{
			for (int i = 0; i < faiSrcDevs.Length; i ++)
			{
				for (int j = 0; j < faiDstDevs.Length; j ++)
				{
					DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(faiSrcDevs[i], faiDstDevs[j]);
					if (oItem != null) oItem.poPaths = null;
				}
			}
		}

		/// <summary>
		/// Gets or creates the matrix item and routes its paths lazily, up to the calculation
		/// limit, only when none are cached yet.
		/// </summary>
		protected DiagMatrixItem moGetCreateItem(int iDevSrc, int iDevDst)
		{
			DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iDevSrc, iDevDst);
			if (oItem == null) oItem = DiagnosticData.poDiagMatrix.goCreateItem(iDevSrc, iDevDst);
			if (oItem.poPaths == null)
			{
				oItem.poPaths = new DiagPaths();
				foRouter.gbRoute(iDevSrc, iDevDst, oItem.poPaths, DiagnosticData.poDiagMatrix.piLimitMaxCalcRoutes);
			}
			return oItem;
		}

		/// <summary>
		/// Like moGetCreateItem, but records the neighbour flag and routes at most one path.
		/// </summary>
		private DiagMatrixItem moInitPhase1Item(int iDevSrc, int iDevDst, bool bDirect)
		{
			DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iDevSrc, iDevDst);
			if (oItem == null) oItem = DiagnosticData.poDiagMatrix.goCreateItem(iDevSrc, iDevDst);
			oItem.pbNeighbours = bDirect;
			if (oItem.poPaths == null)
			{
				oItem.poPaths = new DiagPaths();
				foRouter.gbRoute(iDevSrc, iDevDst, oItem.poPaths, 1);
			}
			return oItem;
		}


		/// <summary>
		/// Measures each selected DC-powered source against every AC device in a single handler
		/// call, then reroutes its paths to all AC devices.
		/// </summary>
		protected void mDoMeasureDC(CDeviceHandler oHandler)
		{
			// Sized to the AC device count and filled in list order; the count and the fill rely
			// on the same power-source test.
			int [] aiDstIndex = new int[DiagnosticData.poDiagDevices.piACDevicesCount];
			int [] aiSignal = new int[DiagnosticData.poDiagDevices.piACDevicesCount];
			int iACDevicesCount = 0;
			for (int i = 0; i < DiagnosticData.poDiagDevices.piCount; i ++)
			{
				if (DiagnosticData.poDiagDevices[i].pePowerSource != PowerType.ptAC)
					continue;
				aiDstIndex[iACDevicesCount] = i;
				iACDevicesCount ++;
			}
			LinkTestItem oLinkItem = DiagnosticData.poDiagMatrix.poLinkTestItem;
			MeasureData oMeasure = new MeasureData();
			oMeasure.iFirstPowerLevel = oLinkItem.iFirstPowerLevel;
			oMeasure.iTestFrameCount = oLinkItem.iTestFrameCount;
			oMeasure.iTestFrameCountSuccess = oLinkItem.iTestFrameCountSuccess;
			oMeasure.iStepCount = oLinkItem.iStepCount;
			foreach (int iSourceIndex in faiSrcDevs)
			{
				Device oDevice = DiagnosticData.poDiagDevices[iSourceIndex];
				if (oDevice.pePowerSource != PowerType.ptDC) continue;

				int iSignalsCount = 0;
				imgDevSrc.Image = IconManagers.oDeviceLarge[oDevice.piIconLargeIndex];
				lblSource.Text = oDevice.psName;

				prbQuality.Value ++;
				if (!pnlLine.Visible) pnlLine.Visible = true;
				bool bMeasured = true;
				foreach (int iDstIndex in aiDstIndex)
				{
					DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iSourceIndex, iDstIndex);
					if (oItem == null || !oItem.pbMeasuredSignal)
					{
						bMeasured = false;
						break;
					}
				}
				// A source is skipped when every AC destination already has a measured signal,
				// unless a forced measurement was requested.
				if (bMeasured && !fbForceMeasure)
					continue;

				oHandler.gMeasureDC(iSourceIndex, aiDstIndex, oMeasure, ref aiSignal, ref iSignalsCount);
				if (oHandler.pbFailed || fbAborted) return;
				// The code pairs aiSignal[i] with aiDstIndex[i]. A negative value marks the two
				// devices as non-neighbours and sets their strength to 0; otherwise the value is
				// converted to a percentage.
				for (int i = 0; i < iSignalsCount; i ++)
				{
					bool bNeighbours = aiSignal[i] >= 0;
					DiagMatrixItem oItem = moInitPhase1Item(iSourceIndex, aiDstIndex[i], bNeighbours);
					oItem.pbNeighbours = bNeighbours;
					oItem.pdSignalStrenghtMeasured = aiSignal[i];
					oItem.pdSignalStrenght = DiagnosticData.poDiagMatrix.gdRecountDbToPercent(aiSignal[i]);
					if (aiSignal[i] < 0) oItem.pdSignalStrenght = 0;
					oItem.pbActual = true;
					oItem.pbMeasuredSignal = true;
					DiagnosticData.poDiagMatrix.gCalcQuality(iSourceIndex, aiDstIndex[i], false);
				}
				foDiagram.Refresh();
				// Lets queued window messages, including the Cancel click that sets fbAborted, run
				// between sources.
				Application.DoEvents();
				if (oHandler.pbFailed || fbAborted) return;
			}

			// Routes from each DC source to every other AC device are rebuilt with the full route
			// limit, replacing the single path created by moInitPhase1Item.
			foreach (int iSourceIndex in faiSrcDevs)
			{
				Device oSrcDevice = DiagnosticData.poDiagDevices[iSourceIndex];
				if (oSrcDevice.pePowerSource != PowerType.ptDC) continue;
				for (int i = 0; i < DiagnosticData.poDiagDevices.piCount; i ++)
				{
					if (iSourceIndex == i) continue;
					Device oDstDevice = DiagnosticData.poDiagDevices[i];
					if (oDstDevice.pePowerSource != PowerType.ptAC) continue;

					DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iSourceIndex, i);
					oItem.poPaths = new DiagPaths();
					foRouter.gbRoute(iSourceIndex, i, oItem.poPaths, DiagnosticData.poDiagMatrix.piLimitMaxCalcRoutes);
				}
			}
		}

		/// <summary>
		/// Resizes the step bar for the pair under the cursor to twice its step count, so each hop
		/// can account for a forward and a reverse request. With 9 steps the maximum is 18.
		/// </summary>
		private void mRecalcPhase2StepProgressBar()
		{
			if (!foThread.Equals(Thread.CurrentThread))
			{
				Invoke(new MethodInvoker(mRecalcPhase2StepProgressBar));
			}
			else
			{
				if (fiCurrentSrcIndex >= faiSrcDevs.Length) return;
				if (fiCurrentDstIndex >= faiDstDevs.Length) return;
				DiagPaths oPaths = moGetCreateItem(
					faiSrcDevs[fiCurrentSrcIndex], faiDstDevs[fiCurrentDstIndex]).poPaths;
                prbStep.Maximum = miGetStepsCount(oPaths) * 2;
                prbStep.Value = 0;
			}
		}

		/// <summary>
		/// Advances the shared cursor to the next hop that needs measuring and fills rMeasure for
		/// it. bCancel is set when the run is aborted or every source has been walked.
		/// </summary>
		protected void mDoMeasureRequestPhase2(ref MeasureData rMeasure, out bool bCancel)
		{
			bCancel = false;
			int iSrc = -1;
			int iDst = -1;
			DiagMatrixItem oItem = null;
			while (true)
			{
				while (true)
				{
					if (fbAborted)
					{
						bCancel = true;
						return;
					}
					// A hop index at the last sector, or an empty path set, moves to the next
					// path; after the last path the cursor moves to the next destination. For path
					// [3,7,5], steps 0 and 1 give hops 3-7 and 7-5, and step 2 moves on.
					if (foPaths != null)
						if (foPaths.piPathCount == 0 || fiPathStep >= foPaths[fiCurrentPathIndex].Length - 1)
						{
							fiPathStep = 0;
							fiCurrentPathIndex ++;
							if (fiCurrentPathIndex >= foPaths.piPathCount)
							{
								fiCurrentPathIndex = 0;
								fiCurrentDstIndex ++;
								mRecalcPhase2StepProgressBar();
							}
						 }

					// After the last destination, the cursor wraps to the first destination and
					// moves to the next source; running past the last source ends all requests.
					if (fiCurrentDstIndex >= faiDstDevs.Length) 
					{ 
						fiCurrentDstIndex = 0;
						fiCurrentSrcIndex ++;
						if (fiCurrentSrcIndex >= faiSrcDevs.Length)
						{
							bCancel = true;
							return;
						}
					}
					iSrc = faiSrcDevs[fiCurrentSrcIndex];
					iDst = faiDstDevs[fiCurrentDstIndex];
					// Pairs of a device with itself, and pairs whose destination is not
					// AC-powered, are skipped without any request.
					if (iSrc != iDst && DiagnosticData.poDiagDevices[iDst].pePowerSource == PowerType.ptAC)
						break; 
					fiCurrentDstIndex ++; 
					foPaths = null;
					mUpdateStatus(false);
					mRecalcPhase2StepProgressBar();
				}
				oItem = moGetCreateItem(iSrc, iDst);
				foPaths = oItem.poPaths;
				// The current hop is returned for measurement if its item is missing, has no
				// measured signal, or, when forced, was measured in an earlier run. Otherwise it
				// counts as done, and the loop marks the pair and tries the next hop.
				if (foPaths.piPathCount > 0)
				{
					int[] aiSectors = foPaths[fiCurrentPathIndex];
                    int iSourceSector = aiSectors[fiPathStep];
					int iTargetSector = aiSectors[fiPathStep + 1];
					oItem = DiagnosticData.poDiagMatrix.goGetItem(iSourceSector, iTargetSector);
					if (oItem == null) break;
					if (!oItem.pbMeasuredSignal) break;
					if (oItem.pbMeasuredSignal && !oItem.pbActual && fbForceMeasure) break;
				}
				oItem = moGetCreateItem(iSrc, iDst);
				oItem.pbMeasured = true;
				fiPathStep ++;
				mUpdateStatus(true);
			}
			int[] aiPath = foPaths[fiCurrentPathIndex];
			LinkTestItem oLinkItem = DiagnosticData.poDiagMatrix.poLinkTestItem;
			rMeasure.iFirstPowerLevel = oLinkItem.iFirstPowerLevel;
			rMeasure.iTestFrameCount = oLinkItem.iTestFrameCount;
			rMeasure.iTestFrameCountSuccess = oLinkItem.iTestFrameCountSuccess;
			rMeasure.iStepCount = oLinkItem.iStepCount;
			rMeasure.iTrace = fiCurrentPathIndex;
			rMeasure.iTraceFrom = iSrc;
			rMeasure.iTraceInto = iDst;
			rMeasure.iSectorFrom = aiPath[fiPathStep];
			rMeasure.iSectorInto = aiPath[fiPathStep + 1];
			// Moves past the hop just returned, so the next call continues from the following one.
			fiPathStep ++;
		}

		/// <summary>
		/// Shows the current pair on the UI thread: quality bar position, icons and names changed
		/// since the last call, and optionally one step on the step bar.
		/// </summary>
		private void mUpdateStatus(bool bMakeStep)
		{
			if (!foThread.Equals(Thread.CurrentThread)) 
				Invoke(new EventMethodBool(mUpdateStatus), new object[]{bMakeStep});
			else
			{
				bool bRedraw = false;
				int iSrc = faiSrcDevs[fiCurrentSrcIndex];
				int iDst = 0;
				if (fiCurrentDstIndex >= faiDstDevs.Length) return;
				if (fiCurrentSrcIndex >= faiSrcDevs.Length) return;
				int iDCPhaseOffset = faiSrcDevs.Length;
				// Quality position is the DC offset plus the destination index plus S times the
				// source index; with S=2, source index 1 and destination index 2 this gives 2 + 2
				// + 2 = 6.
				int iQualityProgress = fiCurrentDstIndex + faiSrcDevs.Length * fiCurrentSrcIndex + iDCPhaseOffset;
				if (iQualityProgress < prbQuality.Maximum)
					prbQuality.Value = iQualityProgress;
				iDst = faiDstDevs[fiCurrentDstIndex];

				int iNewImage = DiagnosticData.poDiagDevices[iSrc].piIconLargeIndex;
				if (iNewImage != fiImgLastSrc)
				{
					fiImgLastSrc = iNewImage;
					imgDevSrc.Image = IconManagers.oDeviceLarge[fiImgLastSrc];
					bRedraw = true;
				}

				iNewImage = DiagnosticData.poDiagDevices[iDst].piIconLargeIndex;
				if (iNewImage != fiImgLastDst)
				{
					fiImgLastDst = iNewImage;
					imgDevDst.Image = IconManagers.oDeviceLarge[fiImgLastDst];
					bRedraw = true;
				}

				string sSource = DiagnosticData.poDiagDevices[iSrc].psName;
				if (sSource != lblSource.Text)
					lblSource.Text = sSource;

				string sDestination = DiagnosticData.poDiagDevices[iDst].psName;
				if (sDestination != lblDestination.Text)
					lblDestination.Text = sDestination;

				if (!pnlLine.Visible) pnlLine.Visible = true;
				if (bMakeStep && prbStep.Value < prbStep.Maximum) prbStep.Value ++;
				if (bRedraw) foDiagram.Invalidate();
				Application.DoEvents();
			}
		}

		/// <summary>
		/// Handler callback for the next request. Calls alternate between a new forward hop and the
		/// same hop reversed, with the reversal only when the stored source sector is AC-powered.
		/// Because the flag starts false, the first call never reads frMeasureData.
		/// </summary>
		protected void mDoMeasureRequest(out MeasureData rMeasure, out bool bCancel)
		{
			mUpdateStatus(true);
			bCancel = false;
			fbMeasuredSrcDest = !fbMeasuredSrcDest;
			if (!fbMeasuredSrcDest)
			{
				Device oSrcDevice = DiagnosticData.poDiagDevices[frMeasureData.iSectorFrom];
				if (oSrcDevice.pePowerSource == PowerType.ptAC)
				{
					rMeasure = frMeasureData;
					rMeasure.gSwapDirection();
					moGetCreateItem(rMeasure.iSectorFrom, rMeasure.iSectorInto);
					return;
				}
				else fbMeasuredSrcDest = true;
			}
			rMeasure = new MeasureData();
			mDoMeasureRequestPhase2(ref rMeasure, out bCancel);
			// On a normal end of the requests, quality is recalculated for the last selected pair
			// with the final flag set.
			if (bCancel && !fbAborted)
				DiagnosticData.poDiagMatrix.gCalcQuality(faiSrcDevs[faiSrcDevs.Length - 1], faiDstDevs[faiDstDevs.Length - 1], true);
			frMeasureData = rMeasure.gClone();
		}

		private string msDDev(int iIndex){ return DiagnosticData.poDiagDevices[iIndex].psName; }

		/// <summary>
		/// Stores one hop result in the matrix as raw and percentage strength, marks it as measured
		/// in this run and recalculates quality for the traced pair.
		/// </summary>
		protected void mDoMeasureResult(MeasureData rMeasure, int iResult)
		{
			if (!foThread.Equals(Thread.CurrentThread)) 
				Invoke(new EventMeasureResult(mDoMeasureResult), new object[2]{rMeasure, iResult});
			else
			{
				// Guard against results for a stored request that has a DC-powered sector; it
				// throws on the form's thread.
				if (DiagnosticData.poDiagDevices[frMeasureData.iSectorInto].pePowerSource == PowerType.ptDC)
					throw new Exception("Targed device is DC powered");
				if (DiagnosticData.poDiagDevices[frMeasureData.iSectorFrom].pePowerSource == PowerType.ptDC)
					throw new Exception("Source device is DC powered");
			
				mUpdateStatus(false);
				DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(rMeasure.iSectorFrom, rMeasure.iSectorInto);
				if (oItem == null) oItem = DiagnosticData.poDiagMatrix.goCreateItem(rMeasure.iSectorFrom, rMeasure.iSectorInto);
				oItem.pdSignalStrenghtMeasured = iResult;
				oItem.pdSignalStrenght = DiagnosticData.poDiagMatrix.gdRecountDbToPercent(iResult);
				oItem.pbActual = true;
				oItem.pbMeasuredSignal = true;
				// The last argument is true unless the request carries trace -1.
				DiagnosticData.poDiagMatrix.gCalcQuality(rMeasure.iTraceFrom, rMeasure.iTraceInto, rMeasure.iTrace != -1);
				foDiagram.Invalidate();
			}
		}

		/// <summary>
		/// Copies the handler's neighbour table into every matrix item and keeps it as the original
		/// neighbour state. The array must be at least piDimension in both dimensions.
		/// </summary>
		protected void mDoRoutingTable(bool[][] abRoutingTable)
		{
			if (!foThread.Equals(Thread.CurrentThread)) 
				Invoke(new EventRoutingTable(mDoRoutingTable), new object[]{abRoutingTable});
			else
			{
				int iDimension = DiagnosticData.poDiagMatrix.piDimension;
				for (int i = 0; i < iDimension; i ++)
				{
                    for (int j = 0; j < iDimension; j ++)
					{
						DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(i, j);
						if (oItem == null) oItem = DiagnosticData.poDiagMatrix.goCreateItem(i, j); 
						oItem.pbNeighbours = abRoutingTable[i][j];
						oItem.pbNeighboursOrigin = oItem.pbNeighbours;
					}
				}
				Application.DoEvents();
			}
		}

		protected void mDoInformation(string sInformation, CDeviceHandler.HandlerInfoType hit)
		{ 
			Lib.gAppendFormatedTextToRichText(rtbInformation, sInformation); 
		}

		/// <summary>
		/// Shows the handler's notification as a child window centred on this form for hntShow and
		/// hides it for any other type. Once aborted, notifications are ignored.
		/// </summary>
		private void mDoNotification(CDeviceHandler.HandlerNotificationType eType, string sNotification)
		{
			if (fbAborted) return;
			if (!foThread.Equals(Thread.CurrentThread)) 
				Invoke(new EventNotification(mDoNotification), new object[]{eType, sNotification});
			else if (eType == CDeviceHandler.HandlerNotificationType.hntShow)
			{
				ffrmNotification.gSetNotification(sNotification);
				Lib.SetParent(ffrmNotification.Handle.ToInt32(), this.Handle.ToInt32());
				// Centres by outer sizes: a 690-wide form and a 300-wide notification give x =
				// 195.
				ffrmNotification.SetBounds((Width - ffrmNotification.Width) / 2, (Height - ffrmNotification.Height) / 2, 0, 0, BoundsSpecified.Location);
				ffrmNotification.Show();
                ffrmNotification.Refresh();
			}
			else ffrmNotification.Hide();
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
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
			this.prbStep.Location = new System.Drawing.Point(8, 136);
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
			this.prbQuality.Location = new System.Drawing.Point(8, 92);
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
			// frmMeasureProgress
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
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Name = "frmMeasureProgress";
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
		/// Activated fires each time the form regains focus; the flag starts the measurement only
		/// once. BeginInvoke lets the activation finish before the long run starts.
		/// </summary>
		private void frmMeasureProgress_Activated(object sender, System.EventArgs e)
		{
			if (fbActivated) return;
			fbActivated = true;
			BeginInvoke(new MethodInvoker(mDoMeasure));
		}

		private void mInitializeContainer()
		{
			Localizer.gRegister (new Localizer.EventLocalizerMethod (this.mLocalize), LocalizePriority.lpDependOnIndependent);
		}

		private void mLocalize ()
		{
			Localizer.gLocalize(1, 102, btnCancel);
			Localizer.gLocalize(125, 101, this);
			Localizer.gLocalize(125, 102, this.lblCurrentMeasure);
			Localizer.gLocalize(125, 103, this.lblAlternateWays);
			ffrmNotification.gSetCaption(Localizer.gsText(118, 106));
		}

		/// <summary>
		/// During a run, Cancel stays disabled while the handler decides whether an abort is
		/// allowed; the loops poll fbAborted. After completion the same button closes the dialog.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			if (!fbMeasureCompleted)
			{
				btnCancel.Enabled = false;
				btnCancel.Refresh();
				fbAborted = Globals.poDeviceHandler.gbAbortAllowed();
				if (fbAborted) 
					Globals.poDeviceHandler.gAbort();
				else
				{
					btnCancel.Enabled = true;
					btnCancel.Refresh();
				}
			}
			else DialogResult =  DialogResult.OK;
		}

		/// <summary>
		/// Handler callback that enables or disables Cancel and switches between the default cursor
		/// and the wait cursor to match.
		/// </summary>
		private void mDoAbortControl(bool bEnabled)
		{
			if (!foThread.Equals(Thread.CurrentThread)) 
				Invoke(new EventMethodBool(mDoAbortControl), new object[]{bEnabled});
			else
			{
				btnCancel.Enabled = bEnabled;
				btnCancel.Refresh();
				if (bEnabled) Cursor = Cursors.Default;
				else Cursor = Cursors.WaitCursor;
			}
		}

		/// <summary>
		/// Detaches every handler callback so the handler no longer calls into a closed form;
		/// mDoMeasure's finally triggers this through Close.
		/// </summary>
		private void frmMeasureProgress_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Globals.poDeviceHandler.pevInformation -= new CDeviceHandler.EventHandlerInformation(this.mDoInformation);
			Globals.poDeviceHandler.pevNotification -= new CDeviceHandler.EventHandlerNotification(this.mDoNotification);
			
			Globals.poDeviceHandler.pevAbortControl = null;
			Globals.poDeviceHandler.pevRoutingTable = null;
			Globals.poDeviceHandler.pevMeasureRequest = null;
			Globals.poDeviceHandler.pevMeasureResult = null;
		}

		private void frmMeasureProgress_Load(object sender, System.EventArgs e)
		{
		
		}
	}
}
