/*
 * Lets the user pick one stored diagnostic view from a drop-down list and shows that view's
 * comment read-only. The constructor fills the list from the given ArrayList and preselects the
 * current view. OK stays disabled until an item is selected. Only clicking OK copies the choice
 * into foView, so poSelectedView stays null when the dialog is cancelled.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;


using Briritor.Data;
using Briritor.Common;

using Devices;
using Devices.Diagnostic;

namespace ZWV
{
	public partial class frmSelectDiagnosticView : Quabemex.frmBasicDialog
	{
		#region Designer created variables
		private System.Windows.Forms.Panel pnlDevicesSelection;
		private System.Windows.Forms.ComboBox cmbSelectView;
		private System.Windows.Forms.Label lblComment;
		public System.Windows.Forms.TextBox edtComment;
		private System.Windows.Forms.Label lblSelectView;
		#endregion

		private System.ComponentModel.Container components = null;

		bool fbActivated = false;
		ArrayList foViews = null;
		CDiagnosticView foView = null;

		public frmSelectDiagnosticView(ArrayList oViews, CDiagnosticView oSelectedView)
		{
			InitializeComponent();
			mInitializeContainer(oViews, oSelectedView);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlDevicesSelection = new System.Windows.Forms.Panel();
			this.cmbSelectView = new System.Windows.Forms.ComboBox();
			this.edtComment = new System.Windows.Forms.TextBox();
			this.lblComment = new System.Windows.Forms.Label();
			this.lblSelectView = new System.Windows.Forms.Label();
			this.pnlDevicesSelection.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(410, 176);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Enabled = false;
			this.btnOK.Location = new System.Drawing.Point(330, 176);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 2;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// pnlDevicesSelection
			// 
			this.pnlDevicesSelection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.pnlDevicesSelection.Controls.Add(this.cmbSelectView);
			this.pnlDevicesSelection.Controls.Add(this.edtComment);
			this.pnlDevicesSelection.Controls.Add(this.lblComment);
			this.pnlDevicesSelection.Controls.Add(this.lblSelectView);
			this.pnlDevicesSelection.Location = new System.Drawing.Point(0, 0);
			this.pnlDevicesSelection.Name = "pnlDevicesSelection";
			this.pnlDevicesSelection.Size = new System.Drawing.Size(490, 174);
			this.pnlDevicesSelection.TabIndex = 0;
			// 
			// cmbSelectView
			// 
			this.cmbSelectView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSelectView.Location = new System.Drawing.Point(8, 24);
			this.cmbSelectView.Name = "cmbSelectView";
			this.cmbSelectView.Size = new System.Drawing.Size(472, 21);
			this.cmbSelectView.TabIndex = 1;
			this.cmbSelectView.SelectedIndexChanged += new System.EventHandler(this.cmbSelectView_SelectedIndexChanged);
			// 
			// edtComment
			// 
			this.edtComment.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.edtComment.Location = new System.Drawing.Point(8, 64);
			this.edtComment.Multiline = true;
			this.edtComment.Name = "edtComment";
			this.edtComment.ReadOnly = true;
			this.edtComment.Size = new System.Drawing.Size(472, 104);
			this.edtComment.TabIndex = 3;
			this.edtComment.Text = "";
			// 
			// lblComment
			// 
			this.lblComment.AutoSize = true;
			this.lblComment.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblComment.Location = new System.Drawing.Point(8, 48);
			this.lblComment.Name = "lblComment";
			this.lblComment.Size = new System.Drawing.Size(53, 16);
			this.lblComment.TabIndex = 2;
			this.lblComment.Text = "Comment";
			// 
			// lblSelectView
			// 
			this.lblSelectView.AutoSize = true;
			this.lblSelectView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblSelectView.Location = new System.Drawing.Point(8, 6);
			this.lblSelectView.Name = "lblSelectView";
			this.lblSelectView.TabIndex = 0;
			this.lblSelectView.Text = "Select a Snapshot";
			// 
			// frmSelectDiagnosticView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(490, 206);
			this.Controls.Add(this.pnlDevicesSelection);
			this.Name = "frmSelectDiagnosticView";
			this.Text = "Stored snapshots";
			this.Load += new System.EventHandler(this.frmEditDiagnosticDevices_Load);
			this.Activated += new System.EventHandler(this.frmEditDiagnosticDevices_Activated);
			this.Controls.SetChildIndex(this.pnlDevicesSelection, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.pnlDevicesSelection.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Lists the stored views and selects the one shown now.
		/// </summary>
		private void mInitializeContainer(ArrayList oViews, CDiagnosticView oSelectedView)
		{
			foViews = oViews;
			cmbSelectView.Items.AddRange(oViews.ToArray());
			// Setting SelectedItem raises cmbSelectView_SelectedIndexChanged, which enables OK and
			// shows the comment. If oSelectedView is null or not in the list, nothing is selected
			// and OK stays disabled.
			cmbSelectView.SelectedItem = oSelectedView;
		}

		private void frmEditDiagnosticDevices_Load(object sender, System.EventArgs e)
		{
	
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The cast holds because the list holds only the views from oViews, and OK is enabled
			// only while an item is selected.
			foView = (CDiagnosticView)cmbSelectView.SelectedItem;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		#region Implementation of the Dialog
		private void frmEditDiagnosticDevices_Activated(object sender, System.EventArgs e)
		{
			// Focus moves to the list on the first activation only, so later activations keep the
			// user's focus.
			if(fbActivated == true) return;
			if(cmbSelectView.CanFocus) cmbSelectView.Focus();
			fbActivated = true;
		}

		#endregion

		#region Implementation of the providers

		protected override void mLocalize()
		{
			base.mLocalize ();
		
			CLocalizerEx lx = CZWVGlobals.poDeviceHandler.poLocalizerEx;

			this.Text							= lx.gsGetTextValue("lngMsg_Diag_SelectSnap");
			this.lblSelectView.Text				= lx.gsGetTextValue("lngMsg_Diag_StoredSnaps");
			this.lblComment.Text				= lx.gsGetTextValue("lngMsg_Diag_Comment");
		}

		protected override int miGetCatalog()
		{
			return 0;
		}

		protected override void		mInitRights()			{}

		#endregion

		public CDiagnosticView poSelectedView
		{
			get {return foView;}
		}

		private void cmbSelectView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// SelectedIndex is -1 when nothing is chosen, which disables OK and clears the comment
			// box.
			btnOK.Enabled = cmbSelectView.SelectedIndex != -1;
			if(cmbSelectView.SelectedItem != null)
				edtComment.Text = ((CDiagnosticView)cmbSelectView.SelectedItem).psComment;
			else
				edtComment.Text = "";
		}
	}
}
