/*
 * Read-only dialog showing one diagnostic link: the names and large icons of its two devices and
 * the signal strength as a percentage. Its fields stay empty until gPassData fills them. The only
 * visible button closes the form and also answers Esc.
 */
namespace ZWV
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Devices;
	using Devices.Diagnostic;
	using Briritor.Data;
	/// <summary>
	/// Summary description for frmEditMeasure.
	/// </summary>
	public class frmZWVEditMeasure : Quabemex.frmBasicDialog
	{
		private Label lblDevice1;
		private TextBox edtDevice1;
		private Label lblDevice2;
		private TextBox edtDevice2;
		private Label lblSignalStrength;
		private TextBox edtSignalStrength;
		private Panel panel1;
		private PictureBox imgDevSrc;
		private PictureBox imgDevDest;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;// Required designer variable.
		public frmZWVEditMeasure()
		{
			InitializeComponent();
		}
		//
		// gPassData
		//
		public void gPassData(DiagnosticLink oLink, CDiagnosticView oView)
		{
			// Without a view the link's own device references are used; with a view the link's two
			// indices pick devices from that view's list, so they must be valid positions in it.
			Device		poDevSrc = (oView == null) ? oLink.poDevice1 : oView.poDevices[oLink.piDevice1];
			Device		poDevDest = (oView == null) ? oLink.poDevice2 : oView.poDevices[oLink.piDevice2];
			edtDevice1.Text = poDevSrc.psName;
			edtDevice2.Text = poDevDest.psName;
			// The matrix value for the two indices and the view gets a percent sign appended, so
			// 75 shows as "75%".
			edtSignalStrength.Text = string.Format("{0}%", DiagnosticData.poDiagMatrix.gdGetSignalRevert(oLink.piDevice1, oLink.piDevice2, oView));
			imgDevSrc.Image = IconManagers.oDeviceLarge[poDevSrc.piIconLargeIndex];
			imgDevDest.Image = IconManagers.oDeviceLarge[poDevDest.piIconLargeIndex];
		} // public void gPassData(DiagnosticLink oLink, CDiagnosticView oView)
		#region quabemex functions to implements
		/// <summary>
		/// Localize the strings on the form. 
		/// </summary>
		protected override void mLocalize()
		{
			base.mLocalize();
			// Text entries 101–104 of group 129 replace the designer captions quoted in the
			// trailing comments.
			Localizer.gLocalize(129, 101, this);				// 	Text="Measure Detail Information"
			Localizer.gLocalize(129, 102, lblDevice1);			// 	Text="Source Device"
			Localizer.gLocalize(129, 103, lblDevice2);			// 	Text="Destination Device"
			Localizer.gLocalize(129, 104, lblSignalStrength);	//		Text="Signal Strength"
		}
		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Form Designer support.
		/// Do not change the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblDevice1 = new System.Windows.Forms.Label();
			this.edtDevice1 = new System.Windows.Forms.TextBox();
			this.lblDevice2 = new System.Windows.Forms.Label();
			this.edtDevice2 = new System.Windows.Forms.TextBox();
			this.lblSignalStrength = new System.Windows.Forms.Label();
			this.edtSignalStrength = new System.Windows.Forms.TextBox();
			this.imgDevSrc = new System.Windows.Forms.PictureBox();
			this.imgDevDest = new System.Windows.Forms.PictureBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(418, 1283);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Visible = false;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnOK.Location = new System.Drawing.Point(216, 200);
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lblDevice1
			// 
			this.lblDevice1.AutoSize = true;
			this.lblDevice1.Location = new System.Drawing.Point(8, 56);
			this.lblDevice1.Name = "lblDevice1";
			this.lblDevice1.Size = new System.Drawing.Size(78, 16);
			this.lblDevice1.TabIndex = 7;
			this.lblDevice1.Text = "Source Device";
			// 
			// edtDevice1
			// 
			this.edtDevice1.Location = new System.Drawing.Point(8, 72);
			this.edtDevice1.Name = "edtDevice1";
			this.edtDevice1.ReadOnly = true;
			this.edtDevice1.Size = new System.Drawing.Size(280, 20);
			this.edtDevice1.TabIndex = 8;
			this.edtDevice1.Text = "";
			// 
			// lblDevice2
			// 
			this.lblDevice2.AutoSize = true;
			this.lblDevice2.Location = new System.Drawing.Point(8, 104);
			this.lblDevice2.Name = "lblDevice2";
			this.lblDevice2.Size = new System.Drawing.Size(99, 16);
			this.lblDevice2.TabIndex = 9;
			this.lblDevice2.Text = "Destination Device";
			// 
			// edtDevice2
			// 
			this.edtDevice2.Location = new System.Drawing.Point(8, 120);
			this.edtDevice2.Name = "edtDevice2";
			this.edtDevice2.ReadOnly = true;
			this.edtDevice2.Size = new System.Drawing.Size(280, 20);
			this.edtDevice2.TabIndex = 10;
			this.edtDevice2.Text = "";
			// 
			// lblSignalStrength
			// 
			this.lblSignalStrength.AutoSize = true;
			this.lblSignalStrength.Location = new System.Drawing.Point(8, 152);
			this.lblSignalStrength.Name = "lblSignalStrength";
			this.lblSignalStrength.Size = new System.Drawing.Size(82, 16);
			this.lblSignalStrength.TabIndex = 11;
			this.lblSignalStrength.Text = "Signal Strength";
			// 
			// edtSignalStrength
			// 
			this.edtSignalStrength.Location = new System.Drawing.Point(8, 168);
			this.edtSignalStrength.Name = "edtSignalStrength";
			this.edtSignalStrength.ReadOnly = true;
			this.edtSignalStrength.Size = new System.Drawing.Size(280, 20);
			this.edtSignalStrength.TabIndex = 12;
			this.edtSignalStrength.Text = "";
			// 
			// imgDevSrc
			// 
			this.imgDevSrc.Location = new System.Drawing.Point(61, 17);
			this.imgDevSrc.Name = "imgDevSrc";
			this.imgDevSrc.Size = new System.Drawing.Size(32, 32);
			this.imgDevSrc.TabIndex = 13;
			this.imgDevSrc.TabStop = false;
			// 
			// imgDevDest
			// 
			this.imgDevDest.Location = new System.Drawing.Point(205, 17);
			this.imgDevDest.Name = "imgDevDest";
			this.imgDevDest.Size = new System.Drawing.Size(32, 32);
			this.imgDevDest.TabIndex = 14;
			this.imgDevDest.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Location = new System.Drawing.Point(101, 33);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(96, 2);
			this.panel1.TabIndex = 15;
			// 
			// frmEditMeasure
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(298, 232);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.imgDevDest);
			this.Controls.Add(this.imgDevSrc);
			this.Controls.Add(this.edtSignalStrength);
			this.Controls.Add(this.lblSignalStrength);
			this.Controls.Add(this.edtDevice2);
			this.Controls.Add(this.lblDevice2);
			this.Controls.Add(this.edtDevice1);
			this.Controls.Add(this.lblDevice1);
			this.Name = "frmEditMeasure";
			this.Text = "Measure Detail Information";
			this.Controls.SetChildIndex(this.lblDevice1, 0);
			this.Controls.SetChildIndex(this.edtDevice1, 0);
			this.Controls.SetChildIndex(this.lblDevice2, 0);
			this.Controls.SetChildIndex(this.edtDevice2, 0);
			this.Controls.SetChildIndex(this.lblSignalStrength, 0);
			this.Controls.SetChildIndex(this.edtSignalStrength, 0);
			this.Controls.SetChildIndex(this.imgDevSrc, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.imgDevDest, 0);
			this.Controls.SetChildIndex(this.panel1, 0);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// btnOK carries DialogResult.Cancel and is the form's CancelButton, so this click and Esc
		/// both end with Cancel while btnCancel stays hidden.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	} // public class frmZWVEditMeasure : Quabemex.frmBasicDialog
}
