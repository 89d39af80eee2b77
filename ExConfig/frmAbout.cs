using System;
using System.Drawing;
using System.Windows.Forms;
using Briritor.Data;
using Quabemex;

namespace ExConfig
{
	/// <summary>
	/// Help > About: the logo, version, copyright and web address from the system file.
	/// </summary>
	public class frmAbout : frmBasicDialog
	{
		private System.Windows.Forms.PictureBox imgLogo;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblCopyright;
		private System.Windows.Forms.Label lblWww;
		private System.ComponentModel.Container components = null;

		public frmAbout()
		{
			InitializeComponent();
			imgLogo.Image = Globals.poLogoImage;
			lblVersion.Text = Globals.psViewAppVersion;
			lblCopyright.Text = Globals.psCopyright;
			lblWww.Text = Globals.psWww;
			// Uses the same catalogue 117, item 104 title text as the login form.
			Text = Localizer.gsText(117, 104);
			Icon = Globals.poMainIcon;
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
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblCopyright = new System.Windows.Forms.Label();
			this.lblWww = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// imgLogo
			// 
			this.imgLogo.Location = new System.Drawing.Point(8, 8);
			this.imgLogo.Name = "imgLogo";
			this.imgLogo.Size = new System.Drawing.Size(320, 120);
			this.imgLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(8, 136);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(320, 20);
			// 
			// lblCopyright
			// 
			this.lblCopyright.Location = new System.Drawing.Point(8, 160);
			this.lblCopyright.Name = "lblCopyright";
			this.lblCopyright.Size = new System.Drawing.Size(320, 20);
			// 
			// lblWww
			// 
			this.lblWww.Location = new System.Drawing.Point(8, 184);
			this.lblWww.Name = "lblWww";
			this.lblWww.Size = new System.Drawing.Size(320, 20);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(252, 212);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(76, 23);
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			// 
			// btnCancel
			// 
			this.btnCancel.Visible = false;
			// 
			// frmAbout
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(336, 244);
			this.Controls.Add(this.imgLogo);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblCopyright);
			this.Controls.Add(this.lblWww);
			this.Name = "frmAbout";
			this.ResumeLayout(false);
		}
	}
}
