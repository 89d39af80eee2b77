/*
 * Dialog that sets a new password for one user in the access.sys user file under the
 * installation's SYS folder. On OK, mbCheckPassword checks the two entries, loads the file through
 * ZipHandler as XML, replaces the matching user's password attribute with an MD5 hash and saves
 * the file back. The dialog closes with OK only when that save succeeds; Cancel closes it without
 * touching the file.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Briritor.Data;
using Devices;
using Quabemex;
using System.Xml;

namespace ExConfig
{
  public class frmEditPassword : frmBasicDialog
  {
    private System.Windows.Forms.Label lblNewPassword;
	private System.Windows.Forms.Label lblNewPasswordRetype;
	private System.Windows.Forms.TextBox edtNewPassword;
	private System.Windows.Forms.TextBox edtNewPasswordRetype;
    private string  fsUser = "";
	private string fsMessageDifferentPasswords = "Passwords are different";
	private string fsMessageSavingError = "XML file [{0}] saving error.\r\n {1}";
    private System.ComponentModel.Container components = null;

    public frmEditPassword(string sUser)
    {
      InitializeComponent();
      fsUser = sUser;
      // This title is replaced by the localized one once the Load handler runs mLocalize.
      Text = string.Format("Reset password for user [{0}]", sUser);
      Icon = Globals.poIcons.poIconPassword;
    }

    private bool mbCheckPassword()
    {
      string sPassword = edtNewPassword.Text.Trim();
      if (sPassword == "")
      {
        CApplication.poApp.geMessageBox(EnumMessageBox.mgbEmptyField, lblNewPassword.Text);
        edtNewPassword.Focus();
        return false;
      }
      // Both entries are compared after trimming, so leading or trailing spaces are ignored.
      if (sPassword != edtNewPasswordRetype.Text.Trim())
      {
        mMsgWarning(fsMessageDifferentPasswords);
        return false;
      }

      string sAccessFile = ZipHandler.gsLoad(CInstallationDir.psExePath + @"SYS\access.sys");
      XmlDocument xmlFile = new XmlDocument();
      // With no resolver, external DTDs or entities referenced by the file are not fetched while
      // parsing.
      xmlFile.XmlResolver = null;
      xmlFile.LoadXml(sAccessFile);
      XmlElement root = xmlFile.DocumentElement;
      XmlAttribute aUser = null;

      for(int i = 0; i < root.ChildNodes.Count; i++)
      {
        // Child nodes without a login attribute are skipped; the login must equal fsUser exactly,
        // including case, and only the first match is updated.
        aUser = root.ChildNodes[i].Attributes["login"];
        if (aUser == null)
          continue;

        if (aUser.Value == fsUser)
        {
          XmlAttribute aPassword = root.ChildNodes[i].Attributes["password"];
          // The hash input is the lowercased login, then Login.csPasswordAddition, then the
          // trimmed password, so the stored hash does not depend on the login's letter case.
          aPassword.Value = Lib.StringToMD5Hash(fsUser.ToLower() + Login.csPasswordAddition + sPassword);

          try
          {
            ZipHandler.gSave(xmlFile.OuterXml, CInstallationDir.psExePath + @"SYS\access.sys");
            CApplication.poApp.geMessageBox(EnumMessageBox.mgbInformation, string.Format(Localizer.gsText(104, 107), fsUser));
            return true;
          }
          catch(Exception ex)
          {
            mMsgWarning(string.Format(fsMessageSavingError, CInstallationDir.psExePath + @"SYS\access.sys", ex.Message));
            return false;
          }
        }
      }
      // Reached when no node matches the user; no message is shown and the dialog stays open.
      return false;
    }

    protected override void mLocalize()
    {
      base.mLocalize();

      Text = string.Format(Localizer.gsText(104, 106), fsUser);

      Briritor.Data.Localizer.gLocalize(104, 101, lblNewPassword);
      Briritor.Data.Localizer.gLocalize(104, 102, lblNewPasswordRetype);

      fsMessageDifferentPasswords = Localizer.gsText(1000, 109);
      fsMessageSavingError        = Localizer.gsText(1000, 108);
    }

    #region Vom Windows Form Designer generierter Code
    private void InitializeComponent()
    {
      this.lblNewPassword = new System.Windows.Forms.Label();
      this.lblNewPasswordRetype = new System.Windows.Forms.Label();
      this.edtNewPassword = new System.Windows.Forms.TextBox();
      this.edtNewPasswordRetype = new System.Windows.Forms.TextBox();
      this.SuspendLayout();
      // 
      // btnCancel
      // 
      this.btnCancel.Location = new System.Drawing.Point(202, 88);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(76, 23);
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // btnOK
      // 
      this.btnOK.Location = new System.Drawing.Point(118, 88);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(76, 23);
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // lblNewPassword
      // 
      this.lblNewPassword.AutoSize = true;
      this.lblNewPassword.Location = new System.Drawing.Point(8, 4);
      this.lblNewPassword.Name = "lblNewPassword";
      this.lblNewPassword.Size = new System.Drawing.Size(78, 16);
      this.lblNewPassword.TabIndex = 7;
      this.lblNewPassword.Text = "New password";
      // 
      // lblNewPasswordRetype
      // 
      this.lblNewPasswordRetype.AutoSize = true;
      this.lblNewPasswordRetype.Location = new System.Drawing.Point(8, 44);
      this.lblNewPasswordRetype.Name = "lblNewPasswordRetype";
      this.lblNewPasswordRetype.Size = new System.Drawing.Size(115, 16);
      this.lblNewPasswordRetype.TabIndex = 8;
      this.lblNewPasswordRetype.Text = "Retype new password";
      // 
      // edtNewPassword
      // 
      this.edtNewPassword.Location = new System.Drawing.Point(8, 20);
      this.edtNewPassword.Name = "edtNewPassword";
      this.edtNewPassword.PasswordChar = '*';
      this.edtNewPassword.Size = new System.Drawing.Size(272, 20);
      this.edtNewPassword.TabIndex = 9;
      this.edtNewPassword.Text = "";
      // 
      // edtNewPasswordRetype
      // 
      this.edtNewPasswordRetype.Location = new System.Drawing.Point(8, 60);
      this.edtNewPasswordRetype.Name = "edtNewPasswordRetype";
      this.edtNewPasswordRetype.PasswordChar = '*';
      this.edtNewPasswordRetype.Size = new System.Drawing.Size(272, 20);
      this.edtNewPasswordRetype.TabIndex = 10;
      this.edtNewPasswordRetype.Text = "";
      // 
      // frmEditPassword
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(288, 120);
      this.Controls.Add(this.edtNewPasswordRetype);
      this.Controls.Add(this.edtNewPassword);
      this.Controls.Add(this.lblNewPasswordRetype);
      this.Controls.Add(this.lblNewPassword);
      this.Name = "frmEditPassword";
      this.Text = "frmEditPassword";
      this.Load += new System.EventHandler(this.frmEditPassword_Load);
      this.Activated += new System.EventHandler(this.frmEditPassword_Activated);
      this.Controls.SetChildIndex(this.lblNewPassword, 0);
      this.Controls.SetChildIndex(this.lblNewPasswordRetype, 0);
      this.Controls.SetChildIndex(this.edtNewPassword, 0);
      this.Controls.SetChildIndex(this.edtNewPasswordRetype, 0);
      this.Controls.SetChildIndex(this.btnOK, 0);
      this.Controls.SetChildIndex(this.btnCancel, 0);
      this.ResumeLayout(false);

    }
    #endregion

    private void btnOK_Click(object sender, System.EventArgs e)
    {
      if (!mbCheckPassword())
        return;

      DialogResult = DialogResult.OK;
      Close();
    }

    private void btnCancel_Click(object sender, System.EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    /// <summary>
    /// Returns catalog 104, the same number this form passes to the localizer for its own texts.
    /// </summary>
    protected override int miGetCatalog()     { return 104; }
    protected override void mInitRights(){}

    private void frmEditPassword_Load(object sender, System.EventArgs e)
    {
      mLocalize();
    }

    private void frmEditPassword_Activated(object sender, System.EventArgs e)
    {
      if (edtNewPassword.CanFocus)
        edtNewPassword.Focus();
    }

  }
}
