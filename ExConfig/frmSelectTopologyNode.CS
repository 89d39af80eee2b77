using Briritor.Data;
using System;
using System.Drawing;
using System.Windows.Forms;
using Quabemex;

namespace ExConfig
{
    public partial class frmSelectTopologyNode : frmBasicDialog
    {
        Devices.DevicePart foPart;
        private System.Windows.Forms.Panel pnlTree;
        private System.Windows.Forms.TreeView treeTopology;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        string fsOriginTopology;
        Devices.TopologyItem foTargedTopology;
        string fsTargetNodeText;
        public frmSelectTopologyNode()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        public string psTargetNodeText { get { return fsTargetNodeText; } }
        public string psOriginTopology { get { return fsOriginTopology; } }
        public Devices.TopologyItem poTargetTopology { get { return foTargedTopology; } }

        public void gPrepareForm(Devices.DevicePart oPart)
        {
            Icon = Globals.poIcons.poIconDialog;
            foPart = oPart;
            btnOK.Enabled = false;
        }
        /// <summary>
        /// lokalisiert die Controls auf der Form
        /// </summary>
        protected override void mLocalize()
        {
            base.mLocalize();
            Localizer.gLocalize(124, 101, this);
        }
        protected override int miGetCatalog() { return 124; }
        protected override void mInitRights()
        {
        }

        #region Vom Windows Form Designer generierter Code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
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
            this.pnlTree.Anchor = (AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Left);
            this.pnlTree.Controls.Add(this.treeTopology);
            this.pnlTree.Location = new System.Drawing.Point(0, 0);
            this.pnlTree.Name = "pnlTree";
            this.pnlTree.Size = new System.Drawing.Size(386, 280);
            this.pnlTree.TabIndex = 7;
            // 
            // treeTopology
            // 
            this.treeTopology.Dock = DockStyle.Fill;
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
            this.FormBorderStyle = FormBorderStyle.Sizable;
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

        #region Click-Events
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            if(treeTopology.SelectedNode == null)
                return;
            TreeNode oNode;
            oNode = treeTopology.SelectedNode;
            fsTargetNodeText = oNode.Text;
            foTargedTopology = oNode.Tag as Devices.TopologyItem;

            DialogResult = DialogResult.OK;
            Close();
        }
        #endregion

        private void treeTopology_MouseDown(object sender, MouseEventArgs e)
        {
            Point oPnt;
            oPnt = new Point(e.X, e.Y);
            treeTopology.PointToClient(oPnt);
            TreeNode oNode;
            oNode = treeTopology.GetNodeAt(oPnt);
            if(oNode == null)
                return;
            treeTopology.SelectedNode = oNode;
        }

        private void treeTopology_AfterSelect(object sender, TreeViewEventArgs e)
        {
            btnOK.Enabled = ((treeTopology.SelectedNode != null) && (treeTopology.SelectedNode.Tag != null));
        }
    }
}
