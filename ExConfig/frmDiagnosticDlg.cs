using Devices;
using Devices.Diagnostic;

namespace ExConfig
{
	public class frmDiagnosticDlg : Quabemex.frmBasicDialog
	{
		private const string csDesktopSection = "diagnosticdialog";
		private const string csDesktopKeySelectedPage = "selectedpage";

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Panel pnlGraph;
		private GraphDiagramControl foGraph;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.TabControl tabMeasureDetail;
		private System.Windows.Forms.TabPage tpGraph;
		private System.Windows.Forms.TabPage tpPaths;
		private System.Windows.Forms.Button btnPrint;
		private bool fbActivated = false;
		private string fsSrcDevice;
		private string fsDstDevice;
		private System.Windows.Forms.ToolTip foToolTip;

		public void gPassData(DiagPaths oPaths)
		{
			foGraph.gPassData(oPaths);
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
			// frmDiagnosticDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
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

		private void mFillListBox(DiagPaths oPaths)
		{
			listBox1.Items.Clear();
			for (int l = 0; l < oPaths.piPathCount; l++)
			{
				string ls = "";
				int[] liPath = oPaths[l];

				for (int ll = 0; ll < liPath.Length; ll++)
				{
					Device loDevice = DiagnosticData.poDiagDevices[liPath[ll]];
					ls += string.Format("[{0}:{1}]", loDevice.psDeviceAddress, loDevice.psName);
					if (ll < liPath.Length - 1)
						ls += " -> ";

					if ((l == 0) && (ll == 0))
						fsSrcDevice = loDevice.psName;
					if ((l == 0) && (ll == liPath.Length - 1))
						fsDstDevice = loDevice.psName;
				}
				listBox1.Items.Add(ls);
			}
		}

		protected override int miGetCatalog()
		{
			return 127;
		}

		protected override void mInitRights()
		{
		}

		protected override void mLocalize()
		{
			base.mLocalize();
			Briritor.Data.Localizer.gLocalize(127, 101, this);
			Briritor.Data.Localizer.gLocalize(127, 102, tpGraph);
			Briritor.Data.Localizer.gLocalize(127, 103, tpPaths);
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void foGraph_Click(object sender, System.EventArgs e)
		{
			if (foGraph.poSelectedLink != null)
			{
				using (frmEditMeasure dlg = new frmEditMeasure())
				{
					dlg.gPassData(foGraph.poSelectedLink);
					dlg.ShowDialog(this);
				}
			}
		}

		private void foGraph_DoubleClick(object sender, System.EventArgs e)
		{
			if (foGraph.poSelectedItem != null)
				foGraph.poSelectedItem.poDevice.gbEdit(new CDeviceEditorCfg(true, false));
		}

		private void frmDiagnosticDlg_Activated(object sender, System.EventArgs e)
		{
			if (!fbActivated)
			{
				fbActivated = true;
				string ls = Globals.goDesktops.poActive.gsReadString(csDesktopSection, csDesktopKeySelectedPage, "");
				Briritor.Common.Methods.gSetSelectedTab(this.tabMeasureDetail, ls, tpGraph);
				this.btnPrint.Enabled = (tabMeasureDetail.SelectedTab == tpGraph);
			}
		}

		private void mSaveDesktop()
		{
			Briritor.Data.Desktop loCurrent = Globals.goDesktops.poActive;
			loCurrent.gWriteString(csDesktopSection, csDesktopKeySelectedPage, this.tabMeasureDetail.SelectedTab.Name);
		}

		private void frmDiagnosticDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			mSaveDesktop();
		}

		private void btnPrint_Click(object sender, System.EventArgs e)
		{
			foGraph.gPrint(Globals.poProject.psName, fsSrcDevice, fsDstDevice);
		}

		private void tabMeasureDetail_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.btnPrint.Enabled = (tabMeasureDetail.SelectedTab == tpGraph);
		}

		private void foGraph_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (foGraph.poSelectedLink != null)
			{
				string ls = (DiagnosticData.poDiagMatrix.goGetItem(foGraph.poSelectedLink.piDevice1, foGraph.poSelectedLink.piDevice2)).pdSignalStrenght + "%";
				foToolTip.SetToolTip(foGraph, ls);
			}
			else
				foToolTip.SetToolTip(foGraph, string.Empty);
		}
	}
}
