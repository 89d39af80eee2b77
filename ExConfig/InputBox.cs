using System;
using System.Drawing;
using System.Windows.Forms;
using Quabemex;

namespace ExConfig
{
	/// <summary>
	/// Eingabedialog für einen einzelnen Textwert.
	/// </summary>
	public class InputBox : Quabemex.frmBasicDialog
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.TextBox edtData;
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public InputBox()
		{
			//
			// Erforderlich für die Unterstützung des Windows Form-Designer
			//
			InitializeComponent();
		}
		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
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

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.edtData = new System.Windows.Forms.TextBox();
			this.lblTitle = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(288, 64);
			this.btnCancel.Name = "btnCancel";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(208, 64);
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// edtData
			// 
			this.edtData.Location = new System.Drawing.Point(8, 32);
			this.edtData.Name = "edtData";
			this.edtData.Size = new System.Drawing.Size(352, 20);
			this.edtData.TabIndex = 7;
			this.edtData.Text = "";
			this.edtData.TextChanged += new System.EventHandler(this.edtData_TextChanged);
			// 
			// lblTitle
			// 
			this.lblTitle.AutoSize = true;
			this.lblTitle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblTitle.Location = new System.Drawing.Point(8, 8);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(35, 16);
			this.lblTitle.TabIndex = 8;
			this.lblTitle.Text = "label1";
			// 
			// InputBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(368, 95   );
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.edtData);
			this.Name = "InputBox";
			this.Activated += new System.EventHandler(this.InputBox_Activated);
			this.Controls.SetChildIndex(this.edtData, 0);
			this.Controls.SetChildIndex(this.lblTitle, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Show an input box for an string value. This is used for the passwords
		/// </summary>
		/// <param name="sDlgTitle">Title of the dialog</param>
		/// <param name="sTitle"></param>
		/// <param name="sDefault"></param>
		/// <param name="bPassword">if true * is shown</param>
		/// <returns></returns>
		public static String gsShowInputBox( 
			string sDlgTitle, 
			String sTitle,
			String sDefault,
			bool bPassword )
		{
            // null means the dialog was not confirmed with OK, so callers can tell that apart from
            // any entered text.
            string sResult = null;
            using( InputBox oInputBox = new InputBox() )
            {
                oInputBox.Icon = Globals.poIcons.poIconInsert;
                // Assigning the default raises TextChanged, so the OK button state already
                // reflects the default before the dialog is shown.
                oInputBox.edtData.Text = sDefault;
                oInputBox.Text = sDlgTitle;
                oInputBox.lblTitle.Text = sTitle;
                if( bPassword )
                    oInputBox.edtData.PasswordChar = '*';
                oInputBox.edtData.SelectAll();
                if( oInputBox.ShowDialog()== DialogResult.OK )
                    sResult = oInputBox.edtData.Text;
            }
			return sResult;
		}
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}
		private void edtData_TextChanged(object sender, System.EventArgs e)
		{
			// Whitespace-only input keeps OK disabled, but the text returned is not trimmed.
			this.btnOK.Enabled = ( this.edtData.Text.Trim().Length > 0 );
		}

		private void InputBox_Activated(object sender, System.EventArgs e)
		{
			// Selection and focus are repeated on every activation, so the default is replaced by
			// typing as soon as the dialog appears.
			this.edtData.SelectAll();
			if( this.edtData.CanFocus )
				this.edtData.Focus();
		}
    }
}
