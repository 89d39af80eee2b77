/*
 * Lets a named user change their password in the zipped access.sys XML file. The OK handler runs
 * the check: both password fields must be non-empty, the first element whose login attribute
 * equals the user must hold a password hash matching the old password, and the retyped new
 * password must match. Only then is the hash replaced and the file saved. The dialog closes with
 * OK only when that save succeeds. Load localizes captions and messages, and the first activation
 * puts focus in the old-password box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ExConfig
{
	public class frmEditChangePassword : Quabemex.frmBasicDialog
	{
		private System.Windows.Forms.Label lblNewPassword;
		private System.Windows.Forms.Label lblNewPasswordRetype;
		private System.Windows.Forms.TextBox edtNewPassword;
		private System.Windows.Forms.TextBox edtNewPasswordRetype;
		private System.Windows.Forms.Label lblOldPassword;
		private System.Windows.Forms.TextBox edtOldPassword;

		/// <summary>
		/// Login value matched exactly against the XML entries; also inserted into the caption and
		/// the success message.
		/// </summary>
		private	string	fsUser			= "";
		private	string	fsFormCaption	= "";
		/// <summary>
		/// English defaults, replaced by localized text in mLocalize; the saving-error format takes
		/// the file path as {0} and the exception message as {1}.
		/// </summary>
		private	string	fsMessageDifferentPasswords	= "Passwords are different";
		private	string	fsInvalidOldPassword		= "Invalid old password";
		private	string	fsMessageSavingError		= "XML file [{0}] saving error.\r\n {1}";
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Makes the initial focus happen only on the first activation, so reactivating the window
		/// later keeps the user's current field.
		/// </summary>
		private bool fbActivated = false;

		public frmEditChangePassword(string sUser)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			fsUser = sUser;

			Icon = Globals.poIcons.poIconPassword;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Returns true only after the new hash is saved. It returns false on an empty field, a
		/// wrong old password, mismatched new passwords or a save error. It also returns false,
		/// with no message, when no element has the user's login.
		/// </summary>
		private bool mbCheckPassword()
		{
			bool	bRet = false;
			string	sOldPsw, sNewPsw;
			string	sXml;
			System.Xml.XmlDocument poXml = new System.Xml.XmlDocument();

			// Trimmed, so surrounding spaces are not part of the password and an all-space entry
			// counts as empty.
			sOldPsw = edtOldPassword.Text.Trim();
			if (sOldPsw == "")
			{
				Devices.CApplication.poApp.geMessageBox(Devices.EnumMessageBox.mgbEmptyField, lblOldPassword.Text);
				edtOldPassword.Focus();
				bRet = false;
				return bRet;
			}

			sNewPsw = edtNewPassword.Text.Trim();
			if (sNewPsw == "")
			{
				Devices.CApplication.poApp.geMessageBox(Devices.EnumMessageBox.mgbEmptyField, lblNewPassword.Text);
				edtNewPassword.Focus();
				bRet = false;
				return bRet;
			}

			// loading users file
			sXml = Briritor.Data.ZipHandler.gsLoad(Briritor.Data.CInstallationDir.psExePath + "SYS\\access.sys");
			poXml.LoadXml(sXml);
			System.Xml.XmlElement poRoot = poXml.DocumentElement;

			System.Xml.XmlAttribute poLogin		= null;
			int		i = 0;
			for (i = 0; i < poRoot.ChildNodes.Count; i++) 
			{
				poLogin = poRoot.ChildNodes[i].Attributes["login"];
				// Children without a login attribute are skipped; the breaks below stop at the
				// first matching element.
				if (poLogin == null) continue;

				if (poLogin.Value == fsUser)
				{
					// Evaluating password
					System.Xml.XmlAttribute poPassword	= poRoot.ChildNodes[i].Attributes["password"];
					// The name is lowercased, so "Admin" and "admin" hash the same prefix,
					// although the login match above is case-sensitive.
					string	sPsw = Quabemex.Lib.StringToMD5Hash(fsUser.ToLower() + Login.csPasswordAddition + sOldPsw);
					if (poPassword.Value != sPsw)
					{
						mMsgWarning(fsInvalidOldPassword); 
						bRet = false;
						break;
					}

					// The old password is checked first, so a wrong old password is reported even
					// if the new ones also differ.
					if (sNewPsw != edtNewPasswordRetype.Text.Trim())
					{
						mMsgWarning(fsMessageDifferentPasswords); 
						edtNewPassword.Focus();
						bRet = false;
						break;
					}
					// Only the in-memory document changes here; if saving throws, the file keeps
					// the old hash.
					poPassword.Value = Quabemex.Lib.StringToMD5Hash(fsUser.ToLower() + Login.csPasswordAddition + sNewPsw);

					try
					{
						Briritor.Data.ZipHandler.gSave(poXml.OuterXml, Briritor.Data.CInstallationDir.psExePath + "SYS\\access.sys");
						Devices.CApplication.poApp.geMessageBox(Devices.EnumMessageBox.mgbInformation, string.Format(Briritor.Data.Localizer.gsText(104, 107), fsUser));
						bRet = true;
					}
					catch (System.Exception ex)
					{
						mMsgWarning (string.Format(fsMessageSavingError, Briritor.Data.CInstallationDir.psExePath + "SYS\\access.sys", ex.Message));
						bRet = false;
					}
					break;
				}
			}

			return bRet;
		}

		#region Abstract functions
		protected override void mLocalize()
		{
			base.mLocalize ();
			this.Text = string.Format(Briritor.Data.Localizer.gsText(104, 103), fsUser);
			Briritor.Data.Localizer.gLocalize(104, 101, lblNewPassword);
			Briritor.Data.Localizer.gLocalize(104, 102, lblNewPasswordRetype);
			Briritor.Data.Localizer.gLocalize(104, 104, lblOldPassword);

			fsMessageDifferentPasswords	= Briritor.Data.Localizer.gsText(1000, 109);
			fsMessageSavingError		= Briritor.Data.Localizer.gsText(1000, 108);
			fsInvalidOldPassword		= Briritor.Data.Localizer.gsText(104, 105);
		}

		protected override int miGetCatalog()
		{
			return 104;
		}

		protected override void mInitRights()
		{
			
		}
		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblNewPassword = new System.Windows.Forms.Label();
			this.lblNewPasswordRetype = new System.Windows.Forms.Label();
			this.edtNewPassword = new System.Windows.Forms.TextBox();
			this.edtNewPasswordRetype = new System.Windows.Forms.TextBox();
			this.edtOldPassword = new System.Windows.Forms.TextBox();
			this.lblOldPassword = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(204, 128);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(76, 23);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(120, 128);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(76, 23);
			this.btnOK.TabIndex = 6;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lblNewPassword
			// 
			this.lblNewPassword.AutoSize = true;
			this.lblNewPassword.Location = new System.Drawing.Point(8, 44);
			this.lblNewPassword.Name = "lblNewPassword";
			this.lblNewPassword.Size = new System.Drawing.Size(78, 16);
			this.lblNewPassword.TabIndex = 2;
			this.lblNewPassword.Text = "New password";
			// 
			// lblNewPasswordRetype
			// 
			this.lblNewPasswordRetype.AutoSize = true;
			this.lblNewPasswordRetype.Location = new System.Drawing.Point(8, 84);
			this.lblNewPasswordRetype.Name = "lblNewPasswordRetype";
			this.lblNewPasswordRetype.Size = new System.Drawing.Size(115, 16);
			this.lblNewPasswordRetype.TabIndex = 4;
			this.lblNewPasswordRetype.Text = "Retype new password";
			// 
			// edtNewPassword
			// 
			this.edtNewPassword.Location = new System.Drawing.Point(8, 60);
			this.edtNewPassword.Name = "edtNewPassword";
			this.edtNewPassword.PasswordChar = '*';
			this.edtNewPassword.Size = new System.Drawing.Size(272, 20);
			this.edtNewPassword.TabIndex = 3;
			this.edtNewPassword.Text = "";
			// 
			// edtNewPasswordRetype
			// 
			this.edtNewPasswordRetype.Location = new System.Drawing.Point(8, 100);
			this.edtNewPasswordRetype.Name = "edtNewPasswordRetype";
			this.edtNewPasswordRetype.PasswordChar = '*';
			this.edtNewPasswordRetype.Size = new System.Drawing.Size(272, 20);
			this.edtNewPasswordRetype.TabIndex = 5;
			this.edtNewPasswordRetype.Text = "";
			// 
			// edtOldPassword
			// 
			this.edtOldPassword.Location = new System.Drawing.Point(8, 20);
			this.edtOldPassword.Name = "edtOldPassword";
			this.edtOldPassword.PasswordChar = '*';
			this.edtOldPassword.Size = new System.Drawing.Size(272, 20);
			this.edtOldPassword.TabIndex = 1;
			this.edtOldPassword.Text = "";
			// 
			// lblOldPassword
			// 
			this.lblOldPassword.AutoSize = true;
			this.lblOldPassword.Location = new System.Drawing.Point(8, 4);
			this.lblOldPassword.Name = "lblOldPassword";
			this.lblOldPassword.Size = new System.Drawing.Size(73, 16);
			this.lblOldPassword.TabIndex = 0;
			this.lblOldPassword.Text = "Old password";
			// 
			// frmEditChangePassword
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(288, 160);
			this.Controls.Add(this.edtOldPassword);
			this.Controls.Add(this.lblOldPassword);
			this.Controls.Add(this.edtNewPasswordRetype);
			this.Controls.Add(this.edtNewPassword);
			this.Controls.Add(this.lblNewPasswordRetype);
			this.Controls.Add(this.lblNewPassword);
			this.Name = "frmEditChangePassword";
			this.Text = "frmEditPassword";
			this.Load += new System.EventHandler(this.frmEditPassword_Load);
			this.Activated += new System.EventHandler(this.frmEditPassword_Activated);
			this.Controls.SetChildIndex(this.lblNewPassword, 0);
			this.Controls.SetChildIndex(this.lblNewPasswordRetype, 0);
			this.Controls.SetChildIndex(this.edtNewPassword, 0);
			this.Controls.SetChildIndex(this.edtNewPasswordRetype, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.lblOldPassword, 0);
			this.Controls.SetChildIndex(this.edtOldPassword, 0);
			this.ResumeLayout(false);

		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// On failure the dialog stays open for correction.
			if (! mbCheckPassword ()) return;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();		
		}

		private void frmEditPassword_Load(object sender, System.EventArgs e)
		{
			mLocalize();
		}

		private void frmEditPassword_Activated(object sender, System.EventArgs e)
		{
			if (fbActivated) return;
			fbActivated = true;
			if (edtOldPassword.CanFocus) edtOldPassword.Focus();
		}
	}
}
