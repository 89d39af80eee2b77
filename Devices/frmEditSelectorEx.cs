/*
 * Provides a small modal dialog that asks for an item and its value. The caller sets the caption,
 * labels and starting texts with gFillForm, shows the form and, after an OK result, reads psItem
 * and psValue. OK closes the form only when both fields hold non-blank text, while Cancel closes
 * it through CancelButton.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Briritor.Data;

namespace Devices
{
	/// <summary>
	/// Summary description for frmEditSelector.
	/// </summary>
	public class frmEditSelectorEx : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.TextBox edtItem;
		private System.Windows.Forms.TextBox edtValue;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblItem;
		private System.Windows.Forms.Label lblValue;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private bool fbActivated = false;

		public frmEditSelectorEx()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Localizer.gRegister(new Localizer.EventLocalizerMethod( mLocalize ), LocalizePriority.lpDependOnIndependent);
			this.Icon = IconManagers.oSmall.poProperties;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Call after construction and before showing, since it overwrites the placeholder texts
		/// set in InitializeComponent.
		/// </summary>
		public void gFillForm(string sFormCaption, string sItemLabel, string sItemDef, string sValueLabel, string sValueDef)
		{
			this.Text = sFormCaption;
			this.edtItem.Text = sItemDef;
			this.edtValue.Text = sValueDef;
			this.lblItem.Text = sItemLabel;
			this.lblValue.Text = sValueLabel;
		}


		public string psItem
		{
			get { return this.edtItem.Text; }
		}


		public string psValue
		{
			get { return this.edtValue.Text; }
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnOK = new System.Windows.Forms.Button();
			this.edtItem = new System.Windows.Forms.TextBox();
			this.edtValue = new System.Windows.Forms.TextBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblItem = new System.Windows.Forms.Label();
			this.lblValue = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(200, 120);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			// 
			// edtItem
			// 
			this.edtItem.Location = new System.Drawing.Point(8, 32);
			this.edtItem.Name = "edtItem";
			this.edtItem.Size = new System.Drawing.Size(344, 20);
			this.edtItem.TabIndex = 1;
			this.edtItem.Text = "textBox1";
			// 
			// edtValue
			// 
			this.edtValue.Location = new System.Drawing.Point(8, 88);
			this.edtValue.Name = "edtValue";
			this.edtValue.Size = new System.Drawing.Size(344, 20);
			this.edtValue.TabIndex = 2;
			this.edtValue.Text = "textBox2";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(280, 120);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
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
			this.lblValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblValue.Location = new System.Drawing.Point(8, 64);
			this.lblValue.Name = "lblValue";
			this.lblValue.Size = new System.Drawing.Size(46, 16);
			this.lblValue.TabIndex = 5;
			this.lblValue.Text = "lblValue";
			// 
			// frmEditSelectorEx
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(360, 149);
			this.Controls.Add(this.lblValue);
			this.Controls.Add(this.lblItem);
			this.Controls.Add(this.edtValue);
			this.Controls.Add(this.edtItem);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmEditSelectorEx";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "frmEditSelectorEx";
			this.Activated += new System.EventHandler(this.frmEditSelectorEx_Activated);
			this.ResumeLayout(false);

		}
		#endregion

		#region frmForm
		/// <summary>
		/// Setting DialogResult to OK closes the modal form; when a check fails the form stays open
		/// with focus on the empty field.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if(!this.mbCheckForm())
				return;
			this.DialogResult = DialogResult.OK;
		}
		
		/// <summary>
		/// Puts focus on the item field when the form is activated.
		/// </summary>
		private void frmEditSelectorEx_Activated(object sender, System.EventArgs e)
		{
			if( this.fbActivated )
				return;
			if( this.edtItem.CanFocus )
				this.edtItem.Focus();

		}
		#endregion

		/// <summary>
		/// Checks the item field first, so when both are blank only the item field is reported;
		/// text of only whitespace counts as blank. The label text names the field in the message.
		/// </summary>
		private bool mbCheckForm()
		{
			if( this.edtItem.Text.Trim() == "" )
			{
				Messages.MsgEmptyField( this.lblItem.Text );
				if( this.edtItem.CanFocus )
					this.edtItem.Focus();
				return false;
			}
			else if( this.edtValue.Text.Trim() == "" )
			{
				Messages.MsgEmptyField( this.lblValue.Text );
				if( this.edtValue.CanFocus )
					this.edtValue.Focus();
				return false;
			}
			return true;
		}

		private void mLocalize()
		{
			// Button captions come from the localizer, while the labels and form caption come from
			// gFillForm.
			Localizer.gLocalize(1, 101, btnOK);
			Localizer.gLocalize(1, 102, btnCancel);
		}

	}
}
