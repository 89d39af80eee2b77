/*
 * Dialog that collects a diagnostic view name and a comment, and accepts them only when the
 * trimmed name is not blank and matches no existing view name. The constructor keeps the list of
 * existing views and the view being edited. Load copies that view's name into the name box. The
 * first activation moves focus there. OK runs mbCheckForm before closing with DialogResult.OK.
 * Both text boxes are public fields.
 */
namespace ZWV
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Devices;
	using Devices.Diagnostic;
	using Briritor.Data;

	/// <summary>
	/// Summary description for frmZWVEditDiagnosticView.
	/// </summary>
	public partial class frmZWVEditDiagnosticView : Quabemex.frmBasicDialog
	{
		private Panel pnlDevicesSelection;
		/// <summary>
		/// Composite format string: mbCheckForm fills {0} with the trimmed name, and mLocalize
		/// replaces the text with a localized one, which should keep the {0} placeholder so the
		/// name still appears.
		/// </summary>
		private string			fsMsgDuplicatedName			= "View name [{0}] already exists.";
		/// <summary>
		/// Existing views searched for a clashing name; the field holds the caller's list by
		/// reference.
		/// </summary>
		private ArrayList		foViews						= null;
		/// <summary>
		/// View whose name prefills the box; when null the box starts empty and goGetCheckedDevices
		/// returns null.
		/// </summary>
		private CDiagnosticView	foView						= null;

		/// <summary>
		/// Instance fields
		/// </summary>
		public TextBox edtViewName;
		private Label lblViewName;
		private System.Windows.Forms.ContextMenu popEditDiagView;
		private Label lblComment;
		public TextBox edtComment;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set by the first Activated event so that focusing the name box and disabling OK happen
		/// once, not every time the dialog regains focus.
		/// </summary>
		private bool	fbActivated					= false;
		public frmZWVEditDiagnosticView(ArrayList oViews, CDiagnosticView oView)
		{
			InitializeComponent();
			mInitializeContainer(oViews, oView);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Form Designer support.
		/// Do not change the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlDevicesSelection = new System.Windows.Forms.Panel();
			this.edtComment = new System.Windows.Forms.TextBox();
			this.lblComment = new System.Windows.Forms.Label();
			this.edtViewName = new System.Windows.Forms.TextBox();
			this.lblViewName = new System.Windows.Forms.Label();
			this.popEditDiagView = new System.Windows.Forms.ContextMenu();
			this.pnlDevicesSelection.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(410, 176);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Enabled = false;
			this.btnOK.Location = new System.Drawing.Point(330, 176);
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// pnlDevicesSelection
			// 
			this.pnlDevicesSelection.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top
				| System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlDevicesSelection.Controls.Add(this.edtComment);
			this.pnlDevicesSelection.Controls.Add(this.lblComment);
			this.pnlDevicesSelection.Controls.Add(this.edtViewName);
			this.pnlDevicesSelection.Controls.Add(this.lblViewName);
			this.pnlDevicesSelection.Location = new System.Drawing.Point(0, 0);
			this.pnlDevicesSelection.Name = "pnlDevicesSelection";
			this.pnlDevicesSelection.Size = new System.Drawing.Size(490, 174);
			this.pnlDevicesSelection.TabIndex = 7;
			// 
			// edtComment
			// 
			this.edtComment.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top
				| System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edtComment.Location = new System.Drawing.Point(8, 64);
			this.edtComment.MaxLength = 1000;
			this.edtComment.Multiline = true;
			this.edtComment.Name = "edtComment";
			this.edtComment.Size = new System.Drawing.Size(472, 104);
			this.edtComment.TabIndex = 4;
			this.edtComment.Text = "";
			this.edtComment.TextChanged += new System.EventHandler(this.edtComment_TextChanged);
			// 
			// lblComment
			// 
			this.lblComment.AutoSize = true;
			this.lblComment.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblComment.Location = new System.Drawing.Point(8, 48);
			this.lblComment.Name = "lblComment";
			this.lblComment.Size = new System.Drawing.Size(53, 16);
			this.lblComment.TabIndex = 3;
			this.lblComment.Text = "Comment";
			// 
			// edtViewName
			// 
			this.edtViewName.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edtViewName.Location = new System.Drawing.Point(8, 22);
			this.edtViewName.MaxLength = 80;
			this.edtViewName.Name = "edtViewName";
			this.edtViewName.Size = new System.Drawing.Size(472, 20);
			this.edtViewName.TabIndex = 2;
			this.edtViewName.Text = "";
			this.edtViewName.TextChanged += new System.EventHandler(this.edtViewName_TextChanged);
			// 
			// lblViewName
			// 
			this.lblViewName.AutoSize = true;
			this.lblViewName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblViewName.Location = new System.Drawing.Point(8, 6);
			this.lblViewName.Name = "lblViewName";
			this.lblViewName.Size = new System.Drawing.Size(62, 16);
			this.lblViewName.TabIndex = 1;
			this.lblViewName.Text = "View name";
			// 
			// frmZWVEditDiagnosticView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(490, 206);
			this.Controls.Add(this.pnlDevicesSelection);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.Name = "frmZWVEditDiagnosticView";
			this.Text = "Diagnostic view";
			this.Load += new System.EventHandler(this.frmEditDiagnosticDevices_Load);
			this.Activated += new System.EventHandler(this.frmEditDiagnosticDevices_Activated);
			this.Controls.SetChildIndex(this.pnlDevicesSelection, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.pnlDevicesSelection.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		private void mInitializeContainer(ArrayList oViews, CDiagnosticView oView)
		{
			foViews = oViews;
			foView = oView;
		}
		private void frmEditDiagnosticDevices_Load(object sender, System.EventArgs e)
		{
			if (foView != null)
			{
				edtViewName.Text = foView.psName;
			}
		} // private void frmEditDiagnosticDevices_Load(object sender, System.EventArgs e)
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		} // private void btnCancel_Click(object sender, System.EventArgs e)
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if (!mbCheckForm()) return;

			this.DialogResult = DialogResult.OK;
			this.Close();
		} // private void btnOK_Click(object sender, System.EventArgs e)

		private void edtViewName_TextChanged(object sender, System.EventArgs e)
		{
			mChanged();
		} // private void edtViewName_TextChanged(object sender, System.EventArgs e)

		private void frmEditDiagnosticDevices_Activated(object sender, System.EventArgs e)
		{
			if (fbActivated) return;

			if (edtViewName.CanFocus) edtViewName.Focus();
			btnOK.Enabled = false;

			fbActivated = true;
		} // private void frmEditDiagnosticDevices_Activated(object sender, System.EventArgs e)

		private DeviceList goGetCheckedDevices()
		{
			if (foView == null) return null;
			return foView.poDevices;
		}
		private bool mbCheckForm()
		{
			// Whitespace-only names count as empty; the label text is passed so the message names
			// the field in the current language.
			if (edtViewName.Text.Trim() == "")
			{
				mMsgEmptyField(lblViewName.Text);
				if (edtViewName.CanFocus) edtViewName.Focus();
				return false;
			}
			string				 sViewName	= edtViewName.Text.Trim();
			// Exact, case-sensitive comparison of the trimmed input with each stored name, so
			// "View" and "view" do not clash.
			foreach(CDiagnosticView oView in foViews)
			{
				if (oView.psName == sViewName)
				{
					mMsgWarning(String.Format(fsMsgDuplicatedName, sViewName));
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Localize the strings on the form. 
		/// </summary>
		protected override void mLocalize()
		{
			base.mLocalize();
			CLocalizerEx L = CZWVGlobals.poDeviceHandler.poLocalizerEx;
			
			this.Text  = L.gsGetTextValue("lngMsg_Diag_CreateSnapshot");
			 this.lblViewName.Text = L.gsGetTextValue("lngMsg_Diag_SnapshotName");
			 this.lblComment.Text  = L.gsGetTextValue("lngMsg_Diag_Comment");

			fsMsgDuplicatedName  	   = Localizer.gsText(1000,133); // View name [{0}] already exists.
		}

		#region quabemex functions to implements
		/// <summary>
		/// mInitRights not used in this class, so we must disable its call. 
		/// </summary>
		protected override int miGetCatalog()			{return 0;}
		/// <summary>
		/// No rights setup for this dialog: the catalog hook returns 0 and the rights hook does
		/// nothing.
		/// </summary>
		protected override void mInitRights()			{}
		#endregion

		private void edtComment_TextChanged(object sender, System.EventArgs e)
		{
			mChanged();
		}
	} // public class frmZWVEditDiagnosticView : Quabemex.frmBasicDialog
}
