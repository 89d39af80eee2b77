/*
 * Shows a modal dialog for picking one entry from a drop-down list and editing a text value.
 * gFillForm must run before the dialog is shown. It loads the list with a blank first entry,
 * filters it by an optional enabled list, preselects an entry and leaves OK disabled. A later
 * selection change or text edit enables OK, and OK closes the dialog with DialogResult.OK. The
 * caller then reads poCmbItem and psValue.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Briritor.Data;

namespace Devices
{
	/// <summary>
	/// Dialog for choosing an item and editing its value.
	/// </summary>
	public class frmEditKeyConfigItem : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.TextBox edtValue;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblItem;
		private System.Windows.Forms.Label lblValue;
		private System.Windows.Forms.ComboBox cmbItems;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Constructors and destructor

		public frmEditKeyConfigItem()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		    // mLocalize is registered with the shared Localizer, and it sets the OK and Cancel
		    // captions.
		    Briritor.Data.Localizer.gRegister(new Briritor.Data.Localizer.EventLocalizerMethod(mLocalize), Briritor.Data.LocalizePriority.lpDependOnIndependent);
			Icon = IconManagers.oSmall.poProperties;
		}

		#endregion

		#region Variables

		/// <summary>
		/// Set on the first Activated event, so focus moves to the list only once.
		/// </summary>
		private bool fbActivated = false;
		#endregion // Variables
		
		#region Methods

		/// <summary>
		/// Sets form elemenst
		/// </summary>
		public void gFillForm (string sFormCaption, 
			string sCmbLabel, ICollection oCmbItems, ICollection oEnabledItems, string sCmbSelectedId, 
			string sValueLabel, string sValueDef, bool bEnableValue)
		{
			Text								= sFormCaption;
			cmbItems.Items.Clear();

			/// ... add empty item
			ParamItemEx oEmptyItem = new ParamItemEx();
			// The blank entry has a null sId and stays selected when no item matches
			// sCmbSelectedId.
			oEmptyItem.sId = null;
			oEmptyItem.sText = "";
			cmbItems.Items.Add(oEmptyItem);
			cmbItems.SelectedIndex = 0;

			foreach(ParamItemEx oItem in oCmbItems)
			{
				/// ... list of enabled items was submitted
				if (oEnabledItems != null)
				{
					/// ... check whether found item is on the list of enabled items
					bool bPresent = false;
					foreach(ParamItemEx oEnabledItem in oEnabledItems)
					{
						// Items match on sId alone, compared as strings.
						if (oEnabledItem.sId == oItem.sId)
						{
							bPresent = true;
							break;
						}
					}
					/// ... item was not found -> skip it, don't insert it into the combobox
					if (bPresent == false)
					{
						continue;
					}
				}

				cmbItems.Items.Add(oItem);
				
				// If several added items share sCmbSelectedId, the last one stays selected.
				if (oItem.sId == sCmbSelectedId)
					cmbItems.SelectedIndex = cmbItems.Items.Count - 1;
			}
			
			edtValue.Text= sValueDef;
			lblItem.Text= sCmbLabel;
			lblValue.Text= sValueLabel;
			edtValue.Enabled = bEnableValue;
			// Must stay last: setting SelectedIndex and edtValue.Text above fires the handler that
			// enables OK.
			btnOK.Enabled = false;
		}

		#endregion
		#region Properties

		public object poCmbItem
		{
			get
			{
				// Index 0 is the blank entry, so this can return an item whose sId is null.
				if (cmbItems.SelectedIndex > -1)
					return cmbItems.Items[cmbItems.SelectedIndex];
				else
					return null;				
			}
		}

		public string psValue
		{
			get
			{
				return edtValue.Text;
			}
		}
		#endregion // Properties

		#region Class overriden methods
		
		#region Dispose
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#endregion

		#region Windows Form Designer generated code

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.btnOK = new System.Windows.Forms.Button();
			this.edtValue = new System.Windows.Forms.TextBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblItem = new System.Windows.Forms.Label();
			this.lblValue = new System.Windows.Forms.Label();
			this.cmbItems = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(200, 92);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// edtValue
			// 
			this.edtValue.Location = new System.Drawing.Point(8, 68);
			this.edtValue.Name = "edtValue";
			this.edtValue.Size = new System.Drawing.Size(344, 20);
			this.edtValue.TabIndex = 2;
			this.edtValue.Text = "textBox2";
			this.edtValue.TextChanged += new System.EventHandler(this.cmbItems_SelectedIndexChanged);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(280, 92);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// lblItem
			// 
			this.lblItem.AutoSize = true;
			this.lblItem.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblItem.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblItem.Location = new System.Drawing.Point(8, 8);
			this.lblItem.Name = "lblItem";
			this.lblItem.Size = new System.Drawing.Size(39, 16);
			this.lblItem.TabIndex = 4;
			this.lblItem.Text = "lblItem";
			// 
			// lblValue
			// 
			this.lblValue.AutoSize = true;
			this.lblValue.Location = new System.Drawing.Point(8, 52);
			this.lblValue.Name = "lblValue";
			this.lblValue.Size = new System.Drawing.Size(45, 16);
			this.lblValue.TabIndex = 5;
			this.lblValue.Text = "lblValue";
			// 
			// cmbItems
			// 
			this.cmbItems.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbItems.Location = new System.Drawing.Point(8, 24);
			this.cmbItems.Name = "cmbItems";
			this.cmbItems.Size = new System.Drawing.Size(344, 21);
			this.cmbItems.TabIndex = 6;
			this.cmbItems.SelectedIndexChanged += new System.EventHandler(this.cmbItems_SelectedIndexChanged);
			// 
			// frmEditKeyConfigItem
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(360, 120);
			this.Controls.Add(this.cmbItems);
			this.Controls.Add(this.lblValue);
			this.Controls.Add(this.lblItem);
			this.Controls.Add(this.edtValue);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmEditKeyConfigItem";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "frmEditKeyConfigItem";
			this.Activated += new System.EventHandler(this.frmEditKeyConfigItem_Activated);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region Events handler

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// OK has no DialogResult of its own, so the dialog stays open unless this check
			// passes.
			if (!mbCheckForm())
				return;

			DialogResult = DialogResult.OK;
		}

		private void frmEditKeyConfigItem_Activated(object sender, System.EventArgs e)
		{
			if (fbActivated)
				return;

			fbActivated = true;

			if (cmbItems.CanFocus)
				cmbItems.Focus();
		}
		#endregion // Events hanlder
		
		#region Methods

		private bool mbCheckForm ()
		{
			/// ... control panel index
			if (cmbItems.SelectedIndex == -1)
			{
				Briritor.Data.Messages.MsgEmptyField(lblItem.Text);
				if (cmbItems.CanFocus)
					cmbItems.Focus();
				return false;
			}

			return true;
		}
		#endregion

		#region Localization

		private void mLocalize()
		{
			Localizer.gLocalize(1, 101, btnOK);
			Localizer.gLocalize(1, 102, btnCancel);
		}
		
		#endregion

		/// <summary>
		/// Also wired to edtValue.TextChanged, so any selection change or text edit enables OK.
		/// </summary>
		private void cmbItems_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			btnOK.Enabled = true;
		}
	}
}
