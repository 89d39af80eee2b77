/*
 * Dialog that adds a user to the user list or edits the first and last name of an existing one. In
 * add mode, OK takes the login from edtLogin, validates it with mbCheckForm, and appends a user
 * element to the XML stored in SYS\access.sys under the install directory. In edit mode the login
 * and password boxes are read only, nothing is written to the file, and OK only updates
 * UserInformation when the edited login is the current one. fsUserName is shared state: the
 * constructor fills it in edit mode, and btnOK_Click fills it in add mode.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using Briritor.Data;
using Quabemex;

using Devices;


namespace ExConfig
{
	public partial class frmEditUser : Quabemex.frmBasicDialog
	{
		/// <summary>
		/// Fixed at construction; chooses the caption, the focus target and the OK path.
		/// </summary>
		private UserEditorState feEditorState;
		private System.Windows.Forms.Label lblFirstName;
		public System.Windows.Forms.TextBox edtFirstName;
		private System.Windows.Forms.Label lblLastName;
		public System.Windows.Forms.TextBox edtLastName;
		private System.Windows.Forms.Label lblLogin;
		public System.Windows.Forms.TextBox edtLogin;
		private System.Windows.Forms.Label lblPassword;
		public System.Windows.Forms.TextBox edtPassword;
		private System.Windows.Forms.Label lblPasswordRetype;
		public System.Windows.Forms.TextBox edtPasswordRetype;
		private string fsFormCaption;
		/// <summary>
		/// Login being edited or added. In add mode it stays unset until OK is clicked.
		/// </summary>
		private string fsUserName;

		/// <summary>
		/// Built-in English messages that mLocalize replaces; {0} is the login and {1} in the
		/// saving error is the exception message.
		/// </summary>
		private string fsMessageUserExist = "User name [{0}] already exists.";
		private string fsMessageUserNotAllowed = "User name [{0}] is not allowed.";
		private string fsMessageSavingError = "XML file [{0}] saving error.\r\n {1}";
		private string fsMessageDifferentPassword = "Passwords are different";
		private string fsMessageIncorrectChars = "User name [{0}] contains incorrect characters (*, .).";

		private System.ComponentModel.Container components = null;

		public frmEditUser(UserEditorState eState, string sUserName)
		{
			this.InitializeComponent();
			
			this.feEditorState = eState;

			// Edit mode locks login and both password boxes, so only the name fields can change.
			if (eState == UserEditorState.edit)
			{
				this.edtLogin.ReadOnly = true;
				this.edtPassword.ReadOnly = true;
				this.edtPasswordRetype.ReadOnly = true;
				this.edtFirstName.Focus();
				this.Icon = Globals.poIcons.poIconEdit;
				this.fsUserName = sUserName;
			}
			// Add mode makes the login and password labels bold.
			if (eState == UserEditorState.add)
			{
				Font oFont = new Font(this.lblLogin.Font.FontFamily, this.lblLogin.Font.Size, FontStyle.Bold);
				this.lblLogin.Font = oFont;
				this.lblPassword.Font = oFont;
				this.lblPasswordRetype.Font = oFont;
				this.Icon = Globals.poIcons.poIconInsert;
			}
		}

		/// <summary>
		/// Returns false without writing when a child element already has a login attribute equal
		/// to sLogin. The comparison is exact and case sensitive, so "Admin" and "admin" count as
		/// different. Children without a login attribute are skipped.
		/// </summary>
		private bool mbTryAddUser(string sLogin)
		{
			XmlDocument oXmlWriteDoc = new XmlDocument();
			// The whole file is loaded and rewritten for each added user.
			string sXml = ZipHandler.gsLoad(CInstallationDir.psExePath + "SYS\\access.sys");
			oXmlWriteDoc.LoadXml(sXml);
			XmlElement oRootElem = oXmlWriteDoc.DocumentElement;
			XmlAttribute oAtt = null;
			int i;
			for (i = 0; i < oRootElem.ChildNodes.Count; i++)
			{
				oAtt = oRootElem.ChildNodes[i].Attributes["login"];
				if (oAtt == null)
					continue;
				if (oAtt.Value == sLogin)
				{
					Messages.MsgWarning(string.Format(this.fsMessageUserExist, sLogin));
					return false;
				}
			}

			// Set before the save attempt, so it holds the login even when saving then fails.
			frmDetailUser.sNewUser = sLogin;
			
			XmlElement oChild = oXmlWriteDoc.CreateElement("user");
			oAtt = oXmlWriteDoc.CreateAttribute("login");
			oAtt.Value = sLogin;
			XmlAttribute oAtt2 = oXmlWriteDoc.CreateAttribute("firstname");
			oAtt2.Value = this.edtFirstName.Text.Trim();
			XmlAttribute oAtt3= oXmlWriteDoc.CreateAttribute("surname");
			oAtt3.Value = this.edtLastName.Text.Trim();
			XmlAttribute oAtt4 = oXmlWriteDoc.CreateAttribute("password");
			// The stored password is the hash of the lowercased login, Login.csPasswordAddition
			// and the trimmed password, so the same password gives different values for different
			// logins.
			oAtt4.Value = Lib.StringToMD5Hash(sLogin.ToLower() + Login.csPasswordAddition + this.edtPassword.Text.Trim());
			oChild.Attributes.Append(oAtt);
			oChild.Attributes.Append(oAtt2);
			oChild.Attributes.Append(oAtt3);
			oChild.Attributes.Append(oAtt4);
			oXmlWriteDoc.DocumentElement.AppendChild(oChild);

			// A save exception is turned into a warning with the file path, and the method returns
			// false.
			try
			{
				ZipHandler.gSave(oXmlWriteDoc.OuterXml, CInstallationDir.psExePath + "SYS\\access.sys");
				return true;
			}
			catch(Exception ex)
			{
				Messages.MsgWarning(string.Format(this.fsMessageSavingError, CInstallationDir.psExePath + "SYS\\access.sys", ex.Message));
				return false;
			}
		}

		/// <summary>
		/// Called only in add mode, after fsUserName is copied from the login box. Checks run in
		/// this order: empty login, empty password, password mismatch (both sides trimmed), the
		/// reserved global desktop name, bad characters. Only after all of them pass does it write
		/// the user to the file.
		/// </summary>
		private bool mbCheckForm()
		{
			if (this.fsUserName == "")
			{
				Messages.MsgEmptyField(this.lblLogin.Text); 
				this.edtLogin.Focus();
				return false;
			}

			if (this.edtPassword.Text.Trim() == "")
			{
				Messages.MsgEmptyField(this.lblPassword.Text); 
				this.edtPassword.Focus();
				return false;
			}

			if (this.edtPassword.Text.Trim() != this.edtPasswordRetype.Text.Trim())
			{
				Messages.MsgWarning(this.fsMessageDifferentPassword); 
				this.edtPassword.Focus();
				return false;
			}

			if (this.fsUserName == Globals.goDesktops.psGlobalDesktopName)
			{
				Messages.MsgWarning(string.Format(this.fsMessageUserNotAllowed, this.fsUserName));
				this.edtLogin.Focus();
				return false;
			}
			
			//User name must not contain '*', '?' and can't consist of only '.', reserved characters are '*', '?'
			bool cond = this.fsUserName.IndexOf("*") >= 0 || this.fsUserName.IndexOf("?") >= 0;
			// A name with no * or ? is still rejected if every character is a dot. For example,
			// "..." is rejected while "a.b" passes. The earlier empty check keeps this loop from
			// accepting an empty string.
			if (!cond)
			{
				cond = true;
				for (int i = 0; i < this.fsUserName.Length; i++)
					if (this.fsUserName[i] != '.')
					{
						cond = false;
						break;
					}
			}
	
			if (cond)
			{
				Messages.MsgWarning(string.Format(this.fsMessageIncorrectChars, this.fsUserName));
				this.edtLogin.Focus();
				return false;
			}
			

			//zapis do XML
			if (!this.mbTryAddUser(this.fsUserName))
			{
				this.edtLogin.Focus();
				return false;
			}

			return true;
		}

		/// <summary>
		/// Catalog 103 gives a different caption for add and edit mode; the messages come from
		/// catalog 1000.
		/// </summary>
		protected override void mLocalize()
		{
			base.mLocalize();
			if (this.feEditorState == UserEditorState.add)
				this.fsFormCaption = Localizer.gsText(103, 106);
			if (this.feEditorState == UserEditorState.edit)
				this.fsFormCaption = Localizer.gsText(103, 107);

			Localizer.gLocalize(103, 102, this.lblFirstName);
			Localizer.gLocalize(103, 103, this.lblLastName);
			Localizer.gLocalize(103, 101, this.lblLogin);
			Localizer.gLocalize(103, 104, this.lblPassword);
			Localizer.gLocalize(103, 105, this.lblPasswordRetype);

			fsMessageUserExist = Localizer.gsText(1000, 110);
			fsMessageUserNotAllowed = Localizer.gsText(1000, 111);
			fsMessageSavingError = Localizer.gsText(1000, 108);
			fsMessageDifferentPassword = Localizer.gsText(1000, 109);
			fsMessageIncorrectChars = Localizer.gsText(1000, 124);
		}
		protected override int miGetCatalog(){return 103;}
		protected override void mInitRights()
		{
		}
		
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblFirstName = new System.Windows.Forms.Label();
			this.edtFirstName = new System.Windows.Forms.TextBox();
			this.lblLastName = new System.Windows.Forms.Label();
			this.edtLastName = new System.Windows.Forms.TextBox();
			this.lblLogin = new System.Windows.Forms.Label();
			this.edtLogin = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.edtPassword = new System.Windows.Forms.TextBox();
			this.lblPasswordRetype = new System.Windows.Forms.Label();
			this.edtPasswordRetype = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(216, 215);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 12;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Enabled = false;
			this.btnOK.Location = new System.Drawing.Point(136, 215);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 11;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lblFirstName
			// 
			this.lblFirstName.AutoSize = true;
			this.lblFirstName.Location = new System.Drawing.Point(8, 48);
			this.lblFirstName.Name = "lblFirstName";
			this.lblFirstName.Size = new System.Drawing.Size(58, 16);
			this.lblFirstName.TabIndex = 3;
			this.lblFirstName.Text = "First name";
			// 
			// edtFirstName
			// 
			this.edtFirstName.Location = new System.Drawing.Point(8, 64);
			this.edtFirstName.MaxLength = 50;
			this.edtFirstName.Name = "edtFirstName";
			this.edtFirstName.Size = new System.Drawing.Size(282, 20);
			this.edtFirstName.TabIndex = 4;
			this.edtFirstName.Text = "";
			this.edtFirstName.TextChanged += new System.EventHandler(this.edtFirstName_TextChanged);
			// 
			// lblLastName
			// 
			this.lblLastName.AutoSize = true;
			this.lblLastName.Location = new System.Drawing.Point(8, 88);
			this.lblLastName.Name = "lblLastName";
			this.lblLastName.Size = new System.Drawing.Size(57, 16);
			this.lblLastName.TabIndex = 5;
			this.lblLastName.Text = "Last name";
			// 
			// edtLastName
			// 
			this.edtLastName.Location = new System.Drawing.Point(8, 104);
			this.edtLastName.MaxLength = 50;
			this.edtLastName.Name = "edtLastName";
			this.edtLastName.Size = new System.Drawing.Size(282, 20);
			this.edtLastName.TabIndex = 6;
			this.edtLastName.Text = "";
			this.edtLastName.TextChanged += new System.EventHandler(this.edtLastName_TextChanged);
			// 
			// lblLogin
			// 
			this.lblLogin.AutoSize = true;
			this.lblLogin.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblLogin.Location = new System.Drawing.Point(8, 8);
			this.lblLogin.Name = "lblLogin";
			this.lblLogin.Size = new System.Drawing.Size(61, 16);
			this.lblLogin.TabIndex = 1;
			this.lblLogin.Text = "&User name";
			// 
			// edtLogin
			// 
			this.edtLogin.Location = new System.Drawing.Point(8, 24);
			this.edtLogin.MaxLength = 50;
			this.edtLogin.Name = "edtLogin";
			this.edtLogin.Size = new System.Drawing.Size(282, 20);
			this.edtLogin.TabIndex = 2;
			this.edtLogin.Text = "";
			this.edtLogin.TextChanged += new System.EventHandler(this.edtLogin_TextChanged);
			// 
			// lblPassword
			// 
			this.lblPassword.AutoSize = true;
			this.lblPassword.Location = new System.Drawing.Point(8, 128);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(54, 16);
			this.lblPassword.TabIndex = 7;
			this.lblPassword.Text = "Password";
			// 
			// edtPassword
			// 
			this.edtPassword.Location = new System.Drawing.Point(8, 144);
			this.edtPassword.MaxLength = 50;
			this.edtPassword.Name = "edtPassword";
			this.edtPassword.PasswordChar = '*';
			this.edtPassword.Size = new System.Drawing.Size(282, 20);
			this.edtPassword.TabIndex = 8;
			this.edtPassword.Text = "";
			this.edtPassword.TextChanged += new System.EventHandler(this.edtPassword_TextChanged);
			// 
			// lblPasswordRetype
			// 
			this.lblPasswordRetype.AutoSize = true;
			this.lblPasswordRetype.Location = new System.Drawing.Point(8, 168);
			this.lblPasswordRetype.Name = "lblPasswordRetype";
			this.lblPasswordRetype.Size = new System.Drawing.Size(92, 16);
			this.lblPasswordRetype.TabIndex = 9;
			this.lblPasswordRetype.Text = "Retype password";
			// 
			// edtPasswordRetype
			// 
			this.edtPasswordRetype.Location = new System.Drawing.Point(8, 184);
			this.edtPasswordRetype.MaxLength = 50;
			this.edtPasswordRetype.Name = "edtPasswordRetype";
			this.edtPasswordRetype.PasswordChar = '*';
			this.edtPasswordRetype.Size = new System.Drawing.Size(282, 20);
			this.edtPasswordRetype.TabIndex = 10;
			this.edtPasswordRetype.Text = "";
			this.edtPasswordRetype.TextChanged += new System.EventHandler(this.edtPasswordRetype_TextChanged);
			// 
			// frmEditUser
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(298, 247);
			this.Controls.Add(this.edtPasswordRetype);
			this.Controls.Add(this.lblPasswordRetype);
			this.Controls.Add(this.edtPassword);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.edtLogin);
			this.Controls.Add(this.lblLogin);
			this.Controls.Add(this.edtLastName);
			this.Controls.Add(this.lblLastName);
			this.Controls.Add(this.edtFirstName);
			this.Controls.Add(this.lblFirstName);
			this.Name = "frmEditUser";
			this.Text = "Add user";
			this.Load += new System.EventHandler(this.frmEditUser_Load);
			this.Activated += new System.EventHandler(this.frmEditUser_Activated);
			this.Controls.SetChildIndex(this.lblFirstName, 0);
			this.Controls.SetChildIndex(this.edtFirstName, 0);
			this.Controls.SetChildIndex(this.lblLastName, 0);
			this.Controls.SetChildIndex(this.edtLastName, 0);
			this.Controls.SetChildIndex(this.lblLogin, 0);
			this.Controls.SetChildIndex(this.edtLogin, 0);
			this.Controls.SetChildIndex(this.lblPassword, 0);
			this.Controls.SetChildIndex(this.edtPassword, 0);
			this.Controls.SetChildIndex(this.lblPasswordRetype, 0);
			this.Controls.SetChildIndex(this.edtPasswordRetype, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The add path returns early on any failed check and leaves the dialog open.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if (this.feEditorState == UserEditorState.add)
			{
				this.fsUserName = this.edtLogin.Text.Trim();
				if (this.mbCheckForm() == false)
					return;
			}
			else
			{
				// Edit mode only refreshes the in-memory names of the logged-in user, and only
				// when the edited login matches it.
				if (this.fsUserName == UserInformation.psLogin)
				{
					UserInformation.psFirstName = this.edtFirstName.Text.Trim();
					UserInformation.psSurname = this.edtLastName.Text.Trim();
				}
			}

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void frmEditUser_Load(object sender, System.EventArgs e)
		{
			this.Text = this.fsFormCaption;
		}

		/// <summary>
		/// Unlike the topology dialog, this sets focus on every activation, not just the first.
		/// </summary>
		private void frmEditUser_Activated(object sender, System.EventArgs e)
		{
			if (this.feEditorState == UserEditorState.add)
				if (this.edtLogin.CanFocus)
					this.edtLogin.Focus();
			if (this.feEditorState == UserEditorState.edit)
				if (this.edtFirstName.CanFocus)
					this.edtFirstName.Focus();
		}

		private void edtLogin_TextChanged(object sender, System.EventArgs e)
		{
			this.mChanged();
		}

		private void edtFirstName_TextChanged(object sender, System.EventArgs e)
		{
			this.mChanged();
		}

		private void edtLastName_TextChanged(object sender, System.EventArgs e)
		{
			this.mChanged();
		}

		private void edtPassword_TextChanged(object sender, System.EventArgs e)
		{
			this.mChanged();
		}

		private void edtPasswordRetype_TextChanged(object sender, System.EventArgs e)
		{
			this.mChanged();
		}
	}
}
