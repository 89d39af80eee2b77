/*
 * Shows text in a read-only rich text box with an OK button. gSetText replaces the text and
 * optionally the caption, and gAddMessage appends one line per call. The caption starts as
 * localized text from catalog 126, the value miGetCatalog returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Briritor.Common;

namespace Quabemex
{
	/// <summary>
	/// Сводная информация 
	/// </summary>
	public class frmMessage : frmBasic
	{
		//Window Controls
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.RichTextBox memText;

		//Private members
		private System.ComponentModel.IContainer components = null;

		public frmMessage()
        {
			//This call is required by the Windows Form Designer.
			InitializeComponent();
			Icon = Briritor.Data.CIcons.poInstance.poIconProperties;
			Text = Briritor.Data.Localizer.gsText(126, 101);
		}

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

		//Public methods
		public void gAddMessage(string sMsg)
		{
			// Each call appends the message plus CRLF, so messages accumulate as separate lines.
			memText.Text = memText.Text + sMsg + "\r\n";
		}

		public void gSetText(string sMsg, string sCaption)
		{
			memText.Text = sMsg;
			// An empty caption keeps the current title.
			if (sCaption!="")
				Text = sCaption;
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnOK = new System.Windows.Forms.Button();
			this.memText = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnOK.Location = new System.Drawing.Point(444, 249);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// memText
			// 
			this.memText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.memText.BackColor = System.Drawing.SystemColors.Control;
			this.memText.Location = new System.Drawing.Point(4, 4);
			this.memText.Name = "memText";
			this.memText.ReadOnly = true;
			this.memText.Size = new System.Drawing.Size(516, 241);
			this.memText.TabIndex = 2;
			this.memText.Text = "";
			// 
			// frmMessage
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(524, 278);
			this.Controls.Add(this.memText);
			this.Controls.Add(this.btnOK);
			this.Name = "frmMessage";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Message";
			this.Activated += new System.EventHandler(this.frmMessage_Activated);
			this.ResumeLayout(false);
		}
		#endregion

		//Event methods
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult closes the form when it is shown modally.
			DialogResult = DialogResult.OK;
		}

		private void frmMessage_Activated(object sender, System.EventArgs e)
		{
			// Focusing OK on each activation lets the keyboard dismiss the window without
			// clicking.
			if (btnOK.CanFocus)
				btnOK.Focus();
		}


		protected override int miGetCatalog()
		{
			return 126;
		}

		protected override void mInitRights()
		{
		}

	}
}
