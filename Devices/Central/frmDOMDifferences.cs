/*
 * Shows two compared DOM collections side by side. gPassData fills the local and the central tree,
 * each with a root and seven category nodes; their children come from NodeData lists and are red
 * when pbIsDifferent is set. Both trees share one selection handler, which fills the list below
 * from the NodeData kept in the selected node's Tag.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Devices.Central
{
	/// <summary>
	/// Shows the local and the central unit's DOM side by side; nodes that differ are red. The
	/// values of the selected node are listed below.
	/// </summary>
	public class frmDOMDifferences : System.Windows.Forms.Form
	{
		/// <summary>
		/// Texts for the caption, the two roots and the seven categories. They are read only while
		/// gPassData fills the trees, so any change must come before that call.
		/// </summary>
		protected string fsCaption = "DOM differences";
		protected string fsLocal = "Local";
		protected string fsCentral = "Central unit";
		protected string fsFloors = "Floors";
		protected string fsRooms = "Rooms";
		protected string fsScenes = "Scenes";
		protected string fsFunctions = "Functions";
		protected string fsTimers = "Timers";
		protected string fsAlarms = "Alarms";
		protected string fsCommonConfig = "Common configuration";

		private System.Windows.Forms.TreeView tvwLocal;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.TreeView tvwCentral;
		private System.Windows.Forms.ListView lvwData;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colValue;
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Button btnOK;
		private System.ComponentModel.IContainer components = null;

		public frmDOMDifferences()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Docking runs in reverse order of adding: the button panel takes the bottom edge first,
		/// then the list sits above it, the local tree and the splitter take the left side, and the
		/// central tree fills the rest. btnOK is both the accept and the cancel button, so Enter
		/// and Escape both close with OK.
		/// </summary>
		private void InitializeComponent()
		{
			this.tvwLocal = new System.Windows.Forms.TreeView();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.tvwCentral = new System.Windows.Forms.TreeView();
			this.lvwData = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colValue = new System.Windows.Forms.ColumnHeader();
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnOK = new System.Windows.Forms.Button();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// tvwLocal
			// 
			this.tvwLocal.Dock = System.Windows.Forms.DockStyle.Left;
			this.tvwLocal.HideSelection = false;
			this.tvwLocal.Name = "tvwLocal";
			this.tvwLocal.Size = new System.Drawing.Size(316, 260);
			this.tvwLocal.TabIndex = 0;
			this.tvwLocal.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvw_AfterSelect);
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Left;
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(4, 260);
			this.splitter1.TabStop = false;
			// 
			// tvwCentral
			// 
			this.tvwCentral.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvwCentral.HideSelection = false;
			this.tvwCentral.Name = "tvwCentral";
			this.tvwCentral.TabIndex = 1;
			this.tvwCentral.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvw_AfterSelect);
			// 
			// lvwData
			// 
			this.lvwData.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.colName,
				this.colValue});
			this.lvwData.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lvwData.FullRowSelect = true;
			this.lvwData.Name = "lvwData";
			this.lvwData.Size = new System.Drawing.Size(636, 140);
			this.lvwData.TabIndex = 2;
			this.lvwData.View = System.Windows.Forms.View.Details;
			this.colName.Width = 200;
			this.colValue.Width = 400;
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnOK);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(636, 40);
			this.pnlButtons.TabIndex = 3;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(552, 8);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			// 
			// frmDOMDifferences
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(636, 440);
			this.Controls.Add(this.tvwCentral);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.tvwLocal);
			this.Controls.Add(this.lvwData);
			this.Controls.Add(this.pnlButtons);
			this.MinimizeBox = false;
			this.Name = "frmDOMDifferences";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Fills both trees; call it after the comparison, which sets the nodes' difference flags.
		/// </summary>
		public void gPassData(CompareCollections oLocal, CompareCollections oCentral)
		{
			Text = fsCaption;
			mFillTree(tvwLocal, fsLocal, oLocal);
			mFillTree(tvwCentral, fsCentral, oCentral);
		}

		private void mFillTree(TreeView oTree, string sTitle, CompareCollections oCollections)
		{
			// Redrawing is held back while nodes are added. Only the root is expanded, so the
			// categories start collapsed.
			oTree.BeginUpdate();
			TreeNode oRoot = oTree.Nodes.Add(sTitle);
			mAddCategory(oRoot, fsFloors, oCollections.poFloors);
			mAddCategory(oRoot, fsRooms, oCollections.poRooms);
			mAddCategory(oRoot, fsScenes, oCollections.poScenes);
			mAddCategory(oRoot, fsFunctions, oCollections.poFunctions);
			mAddCategory(oRoot, fsTimers, oCollections.poTimers);
			mAddCategory(oRoot, fsAlarms, oCollections.poAlarms);
			mAddCategory(oRoot, fsCommonConfig, oCollections.poCommonConfig);
			oRoot.Expand();
			oTree.EndUpdate();
		}

		private void mAddCategory(TreeNode oRoot, string sName, ArrayList aoNodes)
		{
			TreeNode oCategory = oRoot.Nodes.Add(sName);
			foreach (NodeData oNodeData in aoNodes)
			{
				// Only the top node of each NodeData is coloured here; its subnodes come as
				// gaoGenerateSubnodes builds them.
				TreeNode oNode = new TreeNode(oNodeData.psText, oNodeData.gaoGenerateSubnodes());
				if (oNodeData.pbIsDifferent)
					oNode.ForeColor = Color.Red;
				oNode.Tag = oNodeData;
				oCategory.Nodes.Add(oNode);
			}
		}

		/// <summary>
		/// Lists the datapoint's or the enum's values, or else the node's own text and value.
		/// </summary>
		private void tvw_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// The list is cleared first, so selecting a root or category node, which has no Tag,
			// leaves it empty.
			lvwData.Items.Clear();
			NodeData oNodeData = e.Node.Tag as NodeData;
			if (oNodeData == null) return;
			// A datapoint tag is checked before an enum tag; a node with neither shows one row
			// with its text and value.
			if (oNodeData.poDpTag is DPData)
				lvwData.Items.AddRange(((DPData)oNodeData.poDpTag).gaoGetDataInfo());
			else if (oNodeData.poEnumTag is EnumData)
				lvwData.Items.AddRange(((EnumData)oNodeData.poEnumTag).gaoGetDataInfo());
			else
				lvwData.Items.Add(new ListViewItem(new string[] {oNodeData.psText, oNodeData.psValue}));
		}
	}
}
