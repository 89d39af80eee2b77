/*
 * Shows a read-only, multi-line message window that callers fill line by line through gAddMessage
 * and that the user closes with OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Briritor.Data;

namespace ExConfig
{
	/// <summary>
	/// Zusammenfassung für frmMessage.
	/// </summary>
	public class frmMessage : Quabemex.frmBasic
	{
		private System.Windows.Forms.TextBox edtMessage;
		private System.Windows.Forms.Button btnOK;
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmMessage()
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();

			// Text, Icon für Warnungen
			this.Icon = Globals.poIcons.poIconProperties;

			// Runs after InitializeComponent, so this localized title from catalog 126, entry 101,
			// replaces the "Message" caption the designer code sets.
			this.Text = Localizer.gsText( 126, 101 );
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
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
		#region Vom Windows Form-Designer generierter Code
		public void gAddMessage( string sMsg )
		{
			// Each call appends the message plus CRLF, so consecutive messages appear on separate
			// lines in the multi-line box.
			this.edtMessage.Text = this.edtMessage.Text+sMsg+"\r\n";
		}

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.edtMessage = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// edtMessage
			// 
			this.edtMessage.Anchor = ( (AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
			this.edtMessage.Location = new System.Drawing.Point(4, 4);
			this.edtMessage.Multiline = true;
			this.edtMessage.Name = "edtMessage";
			this.edtMessage.ReadOnly = true;
			this.edtMessage.Size = new System.Drawing.Size(480, 212);
			this.edtMessage.TabIndex = 0;
			this.edtMessage.Text = "";
			// 
			// btnOK
			// 
			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOK.FlatStyle = FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(408, 224);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// frmMessage
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(488, 253);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.edtMessage);
			this.Name = "frmMessage";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Message";
			this.Activated += new System.EventHandler(this.frmMessage_Activated);
			this.ResumeLayout(false);

		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult closes the form when it is shown modally.
			this.DialogResult = DialogResult.OK;
		}

		private void frmMessage_Activated(object sender, System.EventArgs e)
		{
			// Focusing OK on each activation lets Enter or Space confirm straight away; the
			// CanFocus check skips this when the button cannot take focus.
			if( this.btnOK.CanFocus ) this.btnOK.Focus();
		}

		/// <summary>
		/// Returns the same catalog number the constructor uses for the title.
		/// </summary>
		protected override int			miGetCatalog() { return 126; }

		protected override void			mInitRights() { }
	}
}
