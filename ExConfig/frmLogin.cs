/*
 * The constructor fills the drop-down with the non-null names it is given, preselects the last
 * login and puts the focus in the password box. OK checks the pair through Login.gbCheckLogin.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Briritor.Data;

namespace ExConfig
{
	/// <summary>
	/// Login at start: MainApp runs it with Application.Run and goes on only with DialogResult.OK.
	/// </summary>
	public class frmLogin : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox imgLogo;
		private System.Windows.Forms.Label lblLogin;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.ComboBox cmbLogin;
		private System.Windows.Forms.TextBox edtPassword;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components = null;

		private string fsMsgWrongLogin = "Wrong login or password.";

		public frmLogin(string[] asLogin)
		{
			InitializeComponent();
			foreach (string sLogin in asLogin)
				if (sLogin != null)
					cmbLogin.Items.Add(sLogin);
			// If the last login is not in the list, nothing is selected and cmbLogin.Text is
			// empty.
			cmbLogin.SelectedItem = Login.gsGetLastLogin();
			ActiveControl = edtPassword;
			imgLogo.Image = Globals.poLogoImage;
			Icon = Globals.poMainIcon;
			Text = Localizer.gsText(117, 104);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.imgLogo = new System.Windows.Forms.PictureBox();
			this.lblLogin = new System.Windows.Forms.Label();
			this.lblPassword = new System.Windows.Forms.Label();
			this.cmbLogin = new System.Windows.Forms.ComboBox();
			this.edtPassword = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// imgLogo
			// 
			this.imgLogo.Location = new System.Drawing.Point(8, 8);
			this.imgLogo.Name = "imgLogo";
			this.imgLogo.Size = new System.Drawing.Size(320, 120);
			this.imgLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			// 
			// lblLogin
			// 
			this.lblLogin.Location = new System.Drawing.Point(8, 140);
			this.lblLogin.Name = "lblLogin";
			this.lblLogin.Size = new System.Drawing.Size(90, 20);
			this.lblLogin.Text = "Login";
			// 
			// cmbLogin
			// 
			this.cmbLogin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbLogin.Location = new System.Drawing.Point(100, 138);
			this.cmbLogin.Name = "cmbLogin";
			this.cmbLogin.Size = new System.Drawing.Size(228, 21);
			this.cmbLogin.TabIndex = 0;
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(8, 168);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(90, 20);
			this.lblPassword.Text = "Password";
			// 
			// edtPassword
			// 
			this.edtPassword.Location = new System.Drawing.Point(100, 166);
			this.edtPassword.Name = "edtPassword";
			this.edtPassword.PasswordChar = '*';
			this.edtPassword.Size = new System.Drawing.Size(228, 20);
			this.edtPassword.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(170, 200);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(76, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(252, 200);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(76, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// frmLogin
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(336, 232);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.imgLogo, this.lblLogin, this.cmbLogin, this.lblPassword, this.edtPassword, this.btnOK, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmLogin";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "frmLogin";
			this.ResumeLayout(false);
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Because of the DropDownList style, Text can only be a listed name or empty.
			if (Login.gbCheckLogin(cmbLogin.Text, edtPassword.Text))
			{
				DialogResult = DialogResult.OK;
				// A form that is not shown modally is not closed by setting DialogResult, so Close
				// is called explicitly.
				Close();
				return;
			}
			Messages.MsgWarning(this, fsMsgWrongLogin);
			// The wrong password is selected, so the next keystrokes replace it.
			edtPassword.SelectAll();
			edtPassword.Focus();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// btnCancel's DialogResult has already set Cancel on the form, and Close ends the form
			// with that result.
			Close();
		}
	}
}
