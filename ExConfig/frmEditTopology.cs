/*
 * Dialog for naming a topology item and choosing its type from an existing type list. The caller
 * first runs gPassObject to fill and preselect the type combo and to record the item being edited.
 * Edits to the name or the type call mChanged. OK runs mbCheckForm and closes with DialogResult.OK
 * only when every check passes. The caller then reads the public edtName and cmbType fields.
 */
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Briritor.Data;

using Devices;

namespace ExConfig
{
	public partial class frmEditTopology : Quabemex.frmBasicDialog
	{
		private System.Windows.Forms.Label lblName;
		public System.Windows.Forms.TextBox edtName;

		private System.Windows.Forms.Label lblType;
		public System.Windows.Forms.ComboBox cmbType;

		private System.Windows.Forms.PictureBox pbxLogo;

		/// <summary>
		/// Built-in English messages that mLocalize replaces with catalog text; the duplicate
		/// message takes the name as {0}.
		/// </summary>
		private string fsFormCaption = "";
		private string fsTopologyAlreadyExist = "Topology object [{0}] already exists.";
		private string fsTopologyTypeCantChanged = "Type can't be changed because devices with this location exist \r\nand new selected type isn't device container.";
		/// <summary>
		/// Item being edited, or null for a new one; it is passed to the global name and limit
		/// lookups in mbCheckForm.
		/// </summary>
		private TopologyItem foTopology = null;
		/// <summary>
		/// When true, the chosen type must be a device container.
		/// </summary>
		private bool fbDevicesPhysicalLocation = false;
		/// <summary>
		/// Makes the Activated handler focus the name box only on the first activation.
		/// </summary>
		private bool fbActivated = false;

		private System.ComponentModel.IContainer components = null;

		public frmEditTopology()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Must run before the dialog is shown, because it builds the combo contents that
		/// mbCheckForm indexes into.
		/// </summary>
		public void gPassObject(TopologyItemList oList, TopologyItem oSelectedNode, bool bCanEditType, bool bDevices)
		{		
			this.foTopology = oSelectedNode;
			this.fbDevicesPhysicalLocation = bDevices;
			
			this.cmbType.Items.Clear();
			TopologyItem oDefault = oList.goGetDefault();
			foreach (TopologyItem oItem in oList)
			{
				this.cmbType.Items.Add(oItem);
				if (oSelectedNode != null)
				{
					// Types are matched by psTopologyDef, not by reference, so the edited node's
					// own type is preselected even though it is not itself in the list.
					if (oItem.psTopologyDef == oSelectedNode.psTopologyDef)
						this.cmbType.SelectedIndex = this.cmbType.Items.Count - 1;
				}
				else if (oDefault == oItem)
					this.cmbType.SelectedIndex = this.cmbType.Items.Count - 1;
			}

			this.cmbType.Enabled = bCanEditType;
			// OK starts disabled even when a type is preselected.
			this.btnOK.Enabled = false;
		}

		/// <summary>
		/// Checks run in a fixed order, and the first failure shows a message and returns false:
		/// empty name, empty type, duplicate name, type count limit, device container rule.
		/// </summary>
		private bool mbCheckForm()
		{
			string sName = this.edtName.Text.Trim();
			// Writes the trimmed name back so the caller reads the same text that was checked.
			this.edtName.Text = sName;

			if (sName == "")
			{
				Messages.MsgEmptyField(this.lblName.Text); 
				if (this.edtName.CanFocus)
					this.edtName.Focus();
				return false;
			}

			if (this.cmbType.Text == "")
			{
				Messages.MsgEmptyField(this.lblType.Text); 
				if (this.cmbType.CanFocus)
					this.cmbType.Focus();
				return false;
			}
			
			// The edited item is passed in, so it is not reported as a clash with its own name.
			TopologyItem oTopology = Globals.poTopology.goFindTopologyName(sName, this.foTopology);
			if (oTopology != null)
			{
				Messages.MsgWarning(string.Format(this.fsTopologyAlreadyExist, sName));
				if (this.edtName.CanFocus)
					this.edtName.Focus();
				return false;
			}

			// Safe to index here because the combo is a DropDownList, so non-empty Text means an
			// item is selected.
			TopologyItem oNode = (TopologyItem)this.cmbType.Items[this.cmbType.SelectedIndex];
			int iMax;
			// iMax receives the allowed count for this type and is used only in the warning text.
			if (!Globals.poTopology.gbCheckLimits(oNode.psTopologyDef, this.foTopology, out iMax, true))
			{
				Messages.MsgWarning(string.Format(Topology.psTopologyTypeExcessMaxCount, oNode.psTopologyDef, iMax));
				return false;
			}

			if (this.fbDevicesPhysicalLocation)
			{
				if (!oNode.pbIsDeviceContainer)
				{
					Messages.MsgWarning(this.fsTopologyTypeCantChanged);
					return false;
				}
			}
			
			return true;
		}

		/// <summary>
		/// Loads the caption, label texts and both messages from catalogs 106 and 1000.
		/// </summary>
		protected override void mLocalize()
		{
			base.mLocalize();
			
			this.fsFormCaption = Localizer.gsText(106, 103);
			this.fsTopologyAlreadyExist = Localizer.gsText(1000, 127);

			Localizer.gLocalize(106, 101, this.lblName);
			Localizer.gLocalize(106, 102, this.lblType);

			this.fsTopologyTypeCantChanged = Localizer.gsText(1000, 203);
		}
		protected override int miGetCatalog(){return 106;}
		protected override void mInitRights()
		{
			// Registers the name box under catalog 106, item 101, with the rights manager.
			Globals.poRightManager.gAddItem(this.edtName, this.miGetCatalog(), 101, this);
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if (this.mbCheckForm() == false)
				return;

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();		
		}

		private void frmEditTreeHierarchy_Load(object sender, System.EventArgs e)
		{
			// Takes the caption prepared in mLocalize.
			this.Text = this.fsFormCaption;
		}

		private void frmEditTreeHierarchy_Activated(object sender, System.EventArgs e)
		{
			if (this.fbActivated)
				return;

			this.fbActivated = true;
			if (this.edtName.CanFocus)
				this.edtName.Focus();
		}

		private void edtName_TextChanged(object sender, System.EventArgs e)
		{
			this.mChanged();		
		}

		private void cmbType_SelectedValueChanged(object sender, System.EventArgs e)
		{
			this.mChanged();		
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			ResourceManager oResManager = new ResourceManager(typeof(frmEditTopology));
			this.lblName = new System.Windows.Forms.Label();
			this.edtName = new System.Windows.Forms.TextBox();
			this.lblType = new System.Windows.Forms.Label();
			this.cmbType = new System.Windows.Forms.ComboBox();
			this.pbxLogo = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(181, 96);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(100, 96);
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lblName
			// 
			this.lblName.AutoSize = true;
			this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblName.Location = new System.Drawing.Point(8, 8);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(35, 16);
			this.lblName.TabIndex = 7;
			this.lblName.Text = "Name";
			// 
			// edtName
			// 
			this.edtName.Location = new System.Drawing.Point(8, 24);
			this.edtName.Name = "edtName";
			this.edtName.Size = new System.Drawing.Size(216, 20);
			this.edtName.TabIndex = 7;
			this.edtName.Text = "";
			this.edtName.TextChanged += new System.EventHandler(this.edtName_TextChanged);
			// 
			// lblType
			// 
			this.lblType.AutoSize = true;
			this.lblType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblType.Location = new System.Drawing.Point(8, 48);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(30, 16);
			this.lblType.TabIndex = 8;
			this.lblType.Text = "Type";
			// 
			// cmbType
			// 
			this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbType.Location = new System.Drawing.Point(8, 66);
			this.cmbType.Name = "cmbType";
			this.cmbType.Size = new System.Drawing.Size(248, 21);
			this.cmbType.TabIndex = 9;
			this.cmbType.SelectedValueChanged += new System.EventHandler(this.cmbType_SelectedValueChanged);
			// 
			// pbxLogo
			// 
			this.pbxLogo.Image = ((System.Drawing.Image)(oResManager.GetObject("pbxLogo.Image")));
			this.pbxLogo.Location = new System.Drawing.Point(232, 8);
			this.pbxLogo.Name = "pbxLogo";
			this.pbxLogo.Size = new System.Drawing.Size(32, 32);
			this.pbxLogo.TabIndex = 10;
			this.pbxLogo.TabStop = false;
			// 
			// frmEditTreeHierarchy
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(266, 128);
			this.Controls.Add(this.pbxLogo);
			this.Controls.Add(this.cmbType);
			this.Controls.Add(this.lblType);
			this.Controls.Add(this.edtName);
			this.Controls.Add(this.lblName);
			this.Icon = ((System.Drawing.Icon)(oResManager.GetObject("$this.Icon")));
			this.Name = "frmEditTreeHierarchy";
			this.Text = "Edit hierarchy in tree";
			this.Load += new System.EventHandler(this.frmEditTreeHierarchy_Load);
			this.Activated += new System.EventHandler(this.frmEditTreeHierarchy_Activated);
			this.Controls.SetChildIndex(this.lblName, 0);
			this.Controls.SetChildIndex(this.edtName, 0);
			this.Controls.SetChildIndex(this.lblType, 0);
			this.Controls.SetChildIndex(this.cmbType, 0);
			this.Controls.SetChildIndex(this.pbxLogo, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
