/*
 * Tests a slide show's FTP settings. gShowDialog first builds a directory URL and credentials,
 * then lists the matching picture files, and opens the dialog only when the listing succeeds.
 * Selecting a file downloads it into the preview using the same URL and credentials, so those two
 * fields must be set before anything else runs.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Briritor.Data;

namespace Devices.Central
{
	/// <summary>
	/// Tests a slide show's FTP settings: lists the pictures the central unit would show and
	/// previews the selected one.
	/// </summary>
	public class frmSlideTester : System.Windows.Forms.Form
	{
		/// <summary>
		/// The directory URL either ends with "/" or is the server root with a trailing "/", so a
		/// file name can be appended to it directly.
		/// </summary>
		private string fsUrl;
		private NetworkCredential foCredentials;

		private System.Windows.Forms.Label lblFtpFiles;
		private System.Windows.Forms.ListBox lsbFiles;
		private System.Windows.Forms.Label lblImagePreview;
		private System.Windows.Forms.PictureBox picPreview;
		private System.Windows.Forms.Button btnOK;
		private System.ComponentModel.IContainer components = null;

		public frmSlideTester()
		{
			InitializeComponent();
			lblFtpFiles.Text = DeviceParamSlideTest.psLblFtpFiles;
			lblImagePreview.Text = DeviceParamSlideTest.psLblImagePreview;
		}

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

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblFtpFiles = new System.Windows.Forms.Label();
			this.lsbFiles = new System.Windows.Forms.ListBox();
			this.lblImagePreview = new System.Windows.Forms.Label();
			this.picPreview = new System.Windows.Forms.PictureBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblFtpFiles
			// 
			this.lblFtpFiles.AutoSize = true;
			this.lblFtpFiles.Location = new System.Drawing.Point(8, 8);
			this.lblFtpFiles.Name = "lblFtpFiles";
			this.lblFtpFiles.TabIndex = 0;
			// 
			// lsbFiles
			// 
			this.lsbFiles.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
			this.lsbFiles.Location = new System.Drawing.Point(8, 28);
			this.lsbFiles.Name = "lsbFiles";
			this.lsbFiles.Size = new System.Drawing.Size(200, 290);
			this.lsbFiles.TabIndex = 1;
			this.lsbFiles.SelectedIndexChanged += new System.EventHandler(this.lsbFiles_SelectedIndexChanged);
			// 
			// lblImagePreview
			// 
			this.lblImagePreview.AutoSize = true;
			this.lblImagePreview.Location = new System.Drawing.Point(216, 8);
			this.lblImagePreview.Name = "lblImagePreview";
			this.lblImagePreview.TabIndex = 2;
			// 
			// picPreview
			// 
			this.picPreview.Anchor = (AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Left);
			this.picPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.picPreview.Location = new System.Drawing.Point(216, 28);
			this.picPreview.Name = "picPreview";
			this.picPreview.Size = new System.Drawing.Size(376, 290);
			this.picPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.picPreview.TabStop = false;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(516, 328);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			// 
			// frmSlideTester
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(600, 360);
			this.Controls.Add(this.lblFtpFiles);
			this.Controls.Add(this.lsbFiles);
			this.Controls.Add(this.lblImagePreview);
			this.Controls.Add(this.picPreview);
			this.Controls.Add(this.btnOK);
			this.MinimizeBox = false;
			this.Name = "frmSlideTester";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Lists the files in sPath on the FTP server sFtp whose names start with sPictPrefix and end
		/// with sPictType. When the server cannot be reached it warns and shows no dialog.
		/// </summary>
		public static void gShowDialog(string sName, string sFtp, string sPath, string sUser, string sPassword,
			string sPictPrefix, string sPictType)
		{
			using (frmSlideTester oForm = new frmSlideTester())
			{
				oForm.Text = sName;
				oForm.fsUrl = "ftp://" + sFtp + "/" + (sPath.Trim('/') + "/").TrimStart('/');
				oForm.foCredentials = new NetworkCredential(sUser, sPassword);
				// The using block disposes the form whether or not it was shown.
				if (oForm.mbListFiles(sPictPrefix, sPictType))
					oForm.ShowDialog(CApplication.poApp.poDialogOwner);
			}
		}

		private bool mbListFiles(string sPictPrefix, string sPictType)
		{
			try
			{
				FtpWebRequest oRequest = (FtpWebRequest)WebRequest.Create(fsUrl);
				oRequest.Method = WebRequestMethods.Ftp.ListDirectory;
				oRequest.Credentials = foCredentials;
				using (WebResponse oResponse = oRequest.GetResponse())
				using (StreamReader oReader = new StreamReader(oResponse.GetResponseStream()))
				{
					string sLine;
					while ((sLine = oReader.ReadLine()) != null)
					{
						// Some servers list names with the directory in front.
						string sFile = sLine.Substring(sLine.LastIndexOf('/') + 1);
						// Both tests ignore case. An empty prefix or type matches every name,
						// because StartsWith and EndsWith return true for an empty string.
						if (sFile.StartsWith(sPictPrefix, StringComparison.OrdinalIgnoreCase) &&
							sFile.EndsWith(sPictType, StringComparison.OrdinalIgnoreCase))
							lsbFiles.Items.Add(sFile);
					}
				}
			}
			catch (Exception)
			{
				// Any failure, including one partway through reading, reports that the server
				// cannot be reached. Names already added are dropped because the dialog is not
				// shown.
				Messages.MsgWarning(CApplication.poApp.poDialogOwner, DeviceParamSlideTest.psFtpCannotConnect);
				return false;
			}
			return true;
		}

		private void lsbFiles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// SelectedIndex is -1 when nothing is selected, and there is nothing to download then.
			if (lsbFiles.SelectedIndex < 0) return;
			// A download failure clears the picture and warns. Data that Image.FromStream cannot
			// decode raises ArgumentException, which only clears the picture.
			try
			{
				using (WebClient oClient = new WebClient())
				{
					oClient.Credentials = foCredentials;
					// The MemoryStream stays open because GDI+ needs an image's source stream for
					// as long as the image lives.
					picPreview.Image = Image.FromStream(new MemoryStream(oClient.DownloadData(fsUrl + lsbFiles.SelectedItem)));
				}
			}
			catch (WebException)
			{
				picPreview.Image = null;
				Messages.MsgWarning(this, DeviceParamSlideTest.psFtpCannotConnect);
			}
			catch (ArgumentException)
			{
				// not a picture
				picPreview.Image = null;
			}
		}
	}
}
