/*
 * Shows the measured paths between one source device and one destination device, both as a graph
 * and as a text list, and lets the user measure them again. gPassData must run first: it binds the
 * graph and fills the list, and the measure handlers, the context menu and printing all read the
 * state it stores. Each measurement runs in a modal frmZWVMeasureProgress, and the graph repaints
 * afterwards. The selected tab is saved to the active desktop when the dialog closes and restored
 * on its first activation.
 */
namespace ZWV
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using Quabemex.Components;

	using Briritor.Data;
	using Briritor.Common;

	using Devices;
	using Devices.Diagnostic;

	public class frmDiagnosticDlg : Quabemex.frmBasicDialog
	{
		/// <summary>
		/// Section and key in the active desktop under which the name of the selected tab page is
		/// stored on closing and read back on first activation.
		/// </summary>
		private const string csDesktopSection = "diagnosticdialog";
		private const string csDesktopKeySelectedPage = "selectedpage";

		#region Designer created variables
		private System.ComponentModel.IContainer components;
		private Panel pnlGraph;
		private GraphDiagramControl foGraph;
		private ListBox listBox1;
		private TabControl tabMeasureDetail;
		private TabPage tpGraph;
		private TabPage tpPaths;
		private Button btnPrint;
		#endregion

		
		bool		fbActivated = false;
		/// <summary>
		/// Source and destination device indexes of the shown paths. They stay -1 until gPassData
		/// sets them, and mDoMeasureItem measures this pair.
		/// </summary>
		int			fiSrcDev = -1;
		int			fiDstDev = -1;
		/// <summary>
		/// Set by gPassData. popGraph_Popup reads its path count, so gPassData must run before the
		/// context menu opens.
		/// </summary>
		DiagPaths	foPaths = null;
		/// <summary>
		/// Names of the first and last device on the first path. mFillListBox fills them and
		/// btnPrint_Click passes them to the print.
		/// </summary>
		string		fsSrcDevice;
		string		fsDstDevice;
		DiagnosticDiagramControl	foddcDiagram;

		/// <summary>
		/// The graph sits in the graph page with the context menu; a click on a link opens its
		/// measure detail, and hovering shows the link's signal.
		/// </summary>
		public frmDiagnosticDlg()
		{
			InitializeComponent();
			components = new Container();
			foToolTip = new ToolTip(components);
			foGraph = new GraphDiagramControl(CZWVGlobals.poInstance.poDiagnosticOptions);
			foGraph.Dock = DockStyle.Fill;
			foGraph.BackColor = Color.White;
			// popGraph is created in InitializeComponent, so that call must come before this line
			// and before mBuildMenu fills the menu.
			foGraph.ContextMenu = popGraph;
			foGraph.MouseUp += new MouseEventHandler(foGraph_MouseUp);
			foGraph.MouseMove += new MouseEventHandler(foGraph_MouseMove);
			foGraph.DoubleClick += new EventHandler(foGraph_DoubleClick);
			pnlGraph.Controls.Add(foGraph);
			mBuildMenu();
		}

		#region Context menu stuff

		ContextMenu popGraph;

		void	mBuildMenu()
		{
			this.miMeasureAgain = 
				new IconMenuItem(CZWVGlobals.poDeviceHandler.poLocalizerEx.gsGetTextValue("lngMsg_DiagnosticMeasureVisible"), new System.EventHandler(this.miMeasureAgain_Click), null, null);
			this.miMeasureRest = 
				new IconMenuItem(CZWVGlobals.poDeviceHandler.poLocalizerEx.gsGetTextValue("lngMsg_DiagnosticMeasureRest"), new System.EventHandler(this.miMeasureRest_Click), null, null);
			this.miMeasureSelected = 
				new IconMenuItem(CZWVGlobals.poDeviceHandler.poLocalizerEx.gsGetTextValue("lngMsg_DiagnosticMeasureSelected"), new System.EventHandler(this.miMeasureSelected_Click), null, null);

			popGraph.MenuItems.Add(miMeasureAgain);
			popGraph.MenuItems.Add(miMeasureRest);
			popGraph.MenuItems.Add(miMeasureSelected);
		}

		IconMenuItem miMeasureAgain;

		private void miMeasureAgain_Click(object sender, System.EventArgs e)
		{
			mDoMeasureItem(true);
		}

		IconMenuItem miMeasureRest;

		private void miMeasureRest_Click(object sender, System.EventArgs e)
		{
			mDoMeasureItem(false);
		}

		/// <summary>
		/// Shows a warning and returns false when the device handler is not connected. Callers
		/// check this last, so the warning appears only for a request that passed every other
		/// check.
		/// </summary>
		private bool mbCheckConnected()
		{
			if(CZWVGlobals.poDeviceHandler.pbConnected == false)
			{
				Messages.MsgWarning(Localizer.gsText(1000, 209, "Can't start diagnostic. Please connect first."));
				return false;
			}
			return true;
		}

		IconMenuItem miMeasureSelected;

		private void miMeasureSelected_Click(object sender, System.EventArgs e)
		{
			// Measures the device pair of the selected link rather than the pair passed to
			// gPassData.
			if(CApplication.poApp.gbActionAccess(EnumActionAccess.aacDiagnoseRun) == false) return;
			if(foGraph.poSelectedLink == null) return;
			int iSrcDev = foGraph.poSelectedLink.piDevice1;
			int iDstDev = foGraph.poSelectedLink.piDevice2;
			Device dstDevice = DiagnosticData.poDiagDevices[iDstDev];
			// A DC-powered destination for which gbIsSlaveListen is false, or a link from a device
			// to itself, is skipped without any message.
			if(dstDevice.pePowerSource == PowerType.ptDC && CDiagDiagramUnit.gbIsSlaveListen(dstDevice) == false) return;
			if(iDstDev == iSrcDev) return;
			DiagMatrixItem oDMI = DiagnosticData.poDiagMatrix.goGetItem(iSrcDev, iDstDev);
			if(mbCheckConnected() == false) return;
			using(frmZWVMeasureProgress frm = new frmZWVMeasureProgress())
			{
				frm.gPassData(new int[]{iSrcDev}, new int[]{iDstDev}, foddcDiagram, true, false, false, true, true, true);
				frm.gbShowDialog();
			}
			foGraph.Invalidate();
		}
		#endregion

		/// <summary>
		/// Measures the fiSrcDev/fiDstDev pair again. miMeasureAgain passes true and miMeasureRest
		/// passes false, and the flag goes to the progress dialog as its fourth argument.
		/// </summary>
		private void mDoMeasureItem(bool bForceMeasure)
		{
			if(CApplication.poApp.gbActionAccess(EnumActionAccess.aacDiagnoseRun) == false) return;
			int iSrcDev = fiSrcDev;
			int iDstDev = fiDstDev;
			Device dstDevice = DiagnosticData.poDiagDevices[iDstDev];
			if(dstDevice.pePowerSource == PowerType.ptDC && CDiagDiagramUnit.gbIsSlaveListen(dstDevice) == false) return;
			if(iDstDev == iSrcDev) return;
			// The matrix item is fetched before measuring so that its paths can be rebound to the
			// graph afterwards, keeping the graph's current view.
			DiagMatrixItem oDMI = DiagnosticData.poDiagMatrix.goGetItem(iSrcDev, iDstDev);
			if(mbCheckConnected() == false) return;
			using(frmZWVMeasureProgress frm = new frmZWVMeasureProgress())
			{
				frm.gPassData(new int[]{iSrcDev}, new int[]{iDstDev}, foddcDiagram, bForceMeasure, false, false, false, false, true);
				frm.gbShowDialog();
			}
			foGraph.gPassData(oDMI.poPaths, foGraph.poView);
			foGraph.Invalidate();
		}

		/// <summary>
		/// Must be called before the dialog is shown. It binds the graph to the paths and the
		/// diagram's selected view, stores the pair and diagram for the measure handlers, and fills
		/// the list.
		/// </summary>
		public void gPassData(DiagPaths oPaths, int iSrcDev, int iDstDev, DiagnosticDiagramControl ddcDiagram)
		{
			foPaths = oPaths;
			foGraph.gPassData(oPaths, ddcDiagram.poSelectedView);
			fiSrcDev = iSrcDev;
			fiDstDev = iDstDev;
			foddcDiagram = ddcDiagram;
			
			mFillListBox(oPaths);
		}

		private void InitializeComponent()
		{
			this.pnlGraph = new System.Windows.Forms.Panel();
			this.tabMeasureDetail = new System.Windows.Forms.TabControl();
			this.tpGraph = new System.Windows.Forms.TabPage();
			this.tpPaths = new System.Windows.Forms.TabPage();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.btnPrint = new System.Windows.Forms.Button();
			this.popGraph = new System.Windows.Forms.ContextMenu();
			this.tabMeasureDetail.SuspendLayout();
			this.tpGraph.SuspendLayout();
			this.tpPaths.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(4, 344);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Visible = false;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnOK.Location = new System.Drawing.Point(576, 344);
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// pnlGraph
			// 
			this.pnlGraph.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlGraph.Location = new System.Drawing.Point(0, 0);
			this.pnlGraph.Name = "pnlGraph";
			this.pnlGraph.Size = new System.Drawing.Size(644, 310);
			this.pnlGraph.TabIndex = 7;
			// 
			// tabMeasureDetail
			// 
			this.tabMeasureDetail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.tabMeasureDetail.Controls.Add(this.tpGraph);
			this.tabMeasureDetail.Controls.Add(this.tpPaths);
			this.tabMeasureDetail.Location = new System.Drawing.Point(0, 0);
			this.tabMeasureDetail.Name = "tabMeasureDetail";
			this.tabMeasureDetail.SelectedIndex = 0;
			this.tabMeasureDetail.Size = new System.Drawing.Size(652, 336);
			this.tabMeasureDetail.TabIndex = 0;
			this.tabMeasureDetail.SelectedIndexChanged += new System.EventHandler(this.tabMeasureDetail_SelectedIndexChanged);
			// 
			// tpGraph
			// 
			this.tpGraph.Controls.Add(this.pnlGraph);
			this.tpGraph.Location = new System.Drawing.Point(4, 22);
			this.tpGraph.Name = "tpGraph";
			this.tpGraph.Size = new System.Drawing.Size(644, 310);
			this.tpGraph.TabIndex = 0;
			this.tpGraph.Text = "Graph";
			// 
			// tpPaths
			// 
			this.tpPaths.Controls.Add(this.listBox1);
			this.tpPaths.Location = new System.Drawing.Point(4, 22);
			this.tpPaths.Name = "tpPaths";
			this.tpPaths.Size = new System.Drawing.Size(644, 310);
			this.tpPaths.TabIndex = 1;
			this.tpPaths.Text = "Paths";
			// 
			// listBox1
			// 
			this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBox1.Location = new System.Drawing.Point(0, 0);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(644, 310);
			this.listBox1.TabIndex = 0;
			// 
			// btnPrint
			// 
			this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnPrint.Location = new System.Drawing.Point(4, 344);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(72, 23);
			this.btnPrint.TabIndex = 7;
			this.btnPrint.Text = "Print";
			this.btnPrint.Visible = false;
			this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// popGraph
			// 
			this.popGraph.Popup += new System.EventHandler(this.popGraph_Popup);
			// 
			// frmDiagnosticDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(656, 373);
			this.Controls.Add(this.btnPrint);
			this.Controls.Add(this.tabMeasureDetail);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.Name = "frmDiagnosticDlg";
			this.Text = "Detail";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmDiagnosticDlg_Closing);
			this.Activated += new System.EventHandler(this.frmDiagnosticDlg_Activated);
			this.Controls.SetChildIndex(this.tabMeasureDetail, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnPrint, 0);
			this.tabMeasureDetail.ResumeLayout(false);
			this.tpGraph.ResumeLayout(false);
			this.tpPaths.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Writes one line per path with each device resolved through moDevice, so device indexes
		/// 3, 5, 7 become "[addr:name] -&gt; [addr:name] -&gt; [addr:name]". With zero paths the
		/// list stays empty and the print names keep their old values.
		/// </summary>
		private void mFillListBox(DiagPaths oPaths)
		{
			listBox1.Items.Clear();
			for(int i = 0; i < oPaths.piPathCount; i++)
			{
				string s = "";
				int[] p = oPaths[i];
				for(int j = 0; j < p.Length; j++)
				{
					Device dev = moDevice(p[j]);
					s+=String.Format("[{0}:{1}]", dev.psDeviceAddress, dev.psName);
					if(j < p.Length - 1) s+= " -> ";

					if(i == 0 && j == 0) fsSrcDevice = dev.psName;
					if(i == 0 && j == p.Length - 1) fsDstDevice = dev.psName;
				}
				listBox1.Items.Add(s);
			}
		}

		protected override int miGetCatalog() 							{return 0;}
		protected override void		mInitRights()						{}

		#region Implementation of the providers

		protected override void mLocalize()
		{
			base.mLocalize ();
		
			CLocalizerEx lx = CZWVGlobals.poDeviceHandler.poLocalizerEx;

			this.Text						= lx.gsGetTextValue("lngMsg_Diag_EditorCaption");
			this.tpGraph.Text				= lx.gsGetTextValue("lngMsg_Diag_TabGraph");
			this.tpPaths.Text				= lx.gsGetTextValue("lngMsg_Diag_TabPaths");
		}
		#endregion

		/// <summary>
		/// Resolves an index against the global diagnostic devices when the graph shows no view,
		/// and against the view's own device list otherwise.
		/// </summary>
		private Device moDevice(int iIndex)
		{
			if(foGraph.poView == null) return DiagnosticData.poDiagDevices[iIndex];
			return foGraph.poView.poDevices[iIndex];
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		private void foGraph_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only a left-button release over a selected link opens the modal measurement editor,
			// for that link in the current view.
			if(foGraph.poSelectedLink == null || e.Button != MouseButtons.Left) return;
			using(frmZWVEditMeasure frm = new frmZWVEditMeasure())
			{
				frm.gPassData(foGraph.poSelectedLink, foGraph.poView);
				frm.gbShowDialog(this);
			}
		}

		private void foGraph_DoubleClick(object sender, System.EventArgs e)
		{
			if(foGraph.poSelectedItem == null) return;
			// The device is resolved through moDevice, so the editor gets the view's device when a
			// view is shown.
			moDevice(foGraph.poSelectedItem.piDevice).gbEdit(new CDeviceEditorCfg(true, false));
		}

		#region Provider & Dialog stuff

		private void frmDiagnosticDlg_Activated(object sender, System.EventArgs e)
		{
			if(fbActivated == true) return;
			fbActivated = true;

			Desktop oDesktop = CApplication.poApp.poActiveDesktop;
			// The tab name written by mSaveDesktop goes to gSetSelectedTab with tpGraph as the
			// fallback page. The print button is then enabled only while the graph page is
			// selected.
			string s = oDesktop.gsReadString(csDesktopSection, csDesktopKeySelectedPage, "");
			Methods.gSetSelectedTab(tabMeasureDetail, s, tpGraph);
			this.btnPrint.Enabled = tabMeasureDetail.SelectedTab == tpGraph;
		}

		private void mSaveDesktop()
		{
			Desktop oDesktop = CApplication.poApp.poActiveDesktop;
			oDesktop.gWriteString(csDesktopSection, csDesktopKeySelectedPage, tabMeasureDetail.SelectedTab.Name);
		}

		private void frmDiagnosticDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			mSaveDesktop();
		}

		#endregion

		private void btnPrint_Click(object sender, System.EventArgs e)
		{
			foGraph.gPrint(CApplication.poApp.psProjectName, fsSrcDevice, fsDstDevice);
		}

		private void tabMeasureDetail_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.btnPrint.Enabled = tabMeasureDetail.SelectedTab == tpGraph;
		}

		ToolTip foToolTip;

		/// <summary>
		/// While a link is selected, the tooltip shows its signal value with a percent sign, so
		/// 42.5 gives "42.5%". When pbDisplaySignal is on, the signals follow it. Otherwise the
		/// tooltip text is cleared.
		/// </summary>
		private void foGraph_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(foGraph.poSelectedLink != null)
			{
				double dSignalRevert = DiagnosticData.poDiagMatrix.gdGetSignalRevert(foGraph.poSelectedLink.piDevice1, foGraph.poSelectedLink.piDevice2, foGraph.poView);
				string sToolTip = String.Format("{0}%", dSignalRevert);
				if(CZWVGlobals.poInstance.poDiagnosticOptions.pbDisplaySignal)
					sToolTip += ", " + DiagnosticData.poDiagMatrix.gsGetSignals(foGraph.poSelectedLink.piDevice1, foGraph.poSelectedLink.piDevice2, foGraph.poView);
				foToolTip.SetToolTip(foGraph, sToolTip);
			}
			else
				foToolTip.SetToolTip(foGraph, string.Empty);
		}

		/// <summary>
		/// Each of the three items needs at least one path and no view on the graph. Measuring the
		/// selected link also needs a selected link.
		/// </summary>
		private void popGraph_Popup(object sender, System.EventArgs e)
		{
			this.miMeasureAgain.Enabled = foPaths.piPathCount > 0 && foGraph.poView == null;
			this.miMeasureRest.Enabled = foPaths.piPathCount > 0 && foGraph.poView == null;
			this.miMeasureSelected.Enabled = foPaths.piPathCount > 0 && foGraph.poSelectedLink != null && foGraph.poView == null;
		}
	}
}
