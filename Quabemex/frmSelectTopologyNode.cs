/*
 * Lets the user pick a node from the application's topology tree for a device part. The caller
 * passes the part through gPrepareForm before showing the dialog. On Load, the tree is built from
 * the global topology root items together with the part's logical location, and the GUID of
 * whatever node is then selected is recorded as the origin. Once OK is pressed, the chosen node's
 * text and its TopologyItem tag can be read through the properties.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Briritor.Data;
using Devices;

namespace Quabemex 
{
	/// <summary>
	/// Dialog to select a topology node from all devices
	/// </summary>
	public class frmSelectTopologyNode : frmBasicDialog
	{	
		#region instance fields

		/// <summary>
		/// Set by gPrepareForm and read during Load, so gPrepareForm has to run before the form is
		/// shown.
		/// </summary>
		private DevicePart				foPart;

		private System.Windows.Forms.Panel pnlTree;
		private System.Windows.Forms.TreeView treeTopology;

		/// <summary>
		/// GUID of the node that is selected right after the tree is built, or null when no node is
		/// selected at that point.
		/// </summary>
		private string fsOriginTopology;
		private TopologyItem foTargedTopology;
		private string fsTargetNodeText;

		private System.ComponentModel.IContainer components = null;
		#endregion

		#region construction and destruction
		public frmSelectTopologyNode()
		{
			InitializeComponent();
		}
       
		protected override void Dispose(bool disposing)
		//---------------------------------------------------------------
		// Benutzte Ressourcen freigeben
		//---------------------------------------------------------------
		{
			Localizer.gUnregister(new Localizer.EventLocalizerMethod(mLocalize));

			if (disposing)
				if (components != null)
					components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		#region properties
		public string psTargetNodeText
		{
			get
			{
				return fsTargetNodeText;
			}
		}
		public string psOriginTopology
		{
			get
			{
				return fsOriginTopology;
			}
		}
		public TopologyItem poTargetTopology
		{
			get
			{
				return foTargedTopology;
			}
		}

		#endregion

		#region methods
		public void gPrepareForm(DevicePart oPart)
		{
			Icon		= CIcons.poInstance.poIconDialog;
			foPart		= oPart;

			// OK stays disabled until treeTopology_AfterSelect finds a selected node that carries
			// a Tag.
			btnOK.Enabled = false;
		}
		protected override void mLocalize()
		{
			base.mLocalize();

			Localizer.gLocalize(124, 101, this);
		}
		protected override int miGetCatalog()
		{
			return 124;
		}
		protected override void mInitRights()
		//---------------------------------------------------------------
		// Zugriffsrechte auf einzelne Felder einstellen
		//---------------------------------------------------------------
		{

		}
		#endregion
		
		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.pnlTree = new System.Windows.Forms.Panel();
			this.treeTopology = new System.Windows.Forms.TreeView();
			this.pnlTree.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(306, 288);
			this.btnCancel.Name = "btnCancel";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(226, 288);
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// pnlTree
			// 
			this.pnlTree.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.pnlTree.Controls.Add(this.treeTopology);
			this.pnlTree.Location = new System.Drawing.Point(0, 0);
			this.pnlTree.Name = "pnlTree";
			this.pnlTree.Size = new System.Drawing.Size(386, 280);
			this.pnlTree.TabIndex = 7;
			// 
			// treeTopology
			// 
			this.treeTopology.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeTopology.FullRowSelect = true;
			this.treeTopology.HideSelection = false;
			this.treeTopology.HotTracking = true;
			this.treeTopology.ImageIndex = -1;
			this.treeTopology.Location = new System.Drawing.Point(0, 0);
			this.treeTopology.Name = "treeTopology";
			this.treeTopology.SelectedImageIndex = -1;
			this.treeTopology.Size = new System.Drawing.Size(386, 280);
			this.treeTopology.TabIndex = 0;
			this.treeTopology.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeTopology_MouseDown);
			this.treeTopology.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeTopology_AfterSelect);
			// 
			// frmSelectTopologyNode
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(386, 319);
			this.Controls.Add(this.pnlTree);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.Name = "frmSelectTopologyNode";
			this.Text = "Select a topology node";
			this.Load += new System.EventHandler(this.frmSelectTopologyNode_Load);
			this.Controls.SetChildIndex(this.pnlTree, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.pnlTree.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region eventhandlers

		#region buttons
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if(treeTopology.SelectedNode==null)return;
			TreeNode node = treeTopology.SelectedNode;
			fsTargetNodeText = node.Text;
			// The as-cast yields null when the Tag is not a TopologyItem, so poTargetTopology can
			// be null even after OK.
			foTargedTopology = node.Tag as TopologyItem;

			DialogResult = DialogResult.OK;
			Close();
		}
		#endregion

		#region tree stuff
		private void treeTopology_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			System.Drawing.Point mousePosition = new System.Drawing.Point(e.X, e.Y);
			treeTopology.PointToClient(mousePosition);
			// GetNodeAt takes the event's own X and Y, which are relative to the tree, so any
			// mouse button, including the right one, moves the selection.
			TreeNode node = treeTopology.GetNodeAt(mousePosition);

			if(node==null)return;

			treeTopology.SelectedNode = node;
		}
		private void treeTopology_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			btnOK.Enabled = treeTopology.SelectedNode!=null && 
				treeTopology.SelectedNode.Tag!=null;
		}
		#endregion


	
		private void frmSelectTopologyNode_Load(object sender, System.EventArgs e)
		{
			treeTopology.Nodes.Clear();
			// The selection used for fsOriginTopology below is whatever node the build step leaves
			// selected for this location.
			CTreeViewUtils.gBuildTreeView(CApplication.poApp.poTopology.poRootItems, 
				treeTopology.Nodes, this.foPart.psLogicalLocation);
			treeTopology.ImageList =		IconManagers.oSmall.poImageList;

			fsOriginTopology = null;
			if(treeTopology.SelectedNode!=null)
				fsOriginTopology = (treeTopology.SelectedNode.Tag as TopologyItem).psGuid;

			treeTopology.ExpandAll();
			// Falls back to the first root node, which needs at least one root item to exist.
			if(treeTopology.SelectedNode==null)
				treeTopology.SelectedNode = treeTopology.Nodes[0];

			// Registered here and unregistered in Dispose, so each load is paired with one
			// unregister.
			Localizer.gRegister(new Localizer.EventLocalizerMethod(mLocalize), Briritor.Data.LocalizePriority.lpDependOnIndependent);
		}
		#endregion
	}
}
