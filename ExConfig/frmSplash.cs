/*
 * Shows a borderless splash window that fades in and writes the version and startup progress text
 * onto its picture. Opacity starts at zero, so the window stays invisible until callers invoke
 * gUpdateSplash repeatedly. Each call to gUpdateStartUpInfo draws onto the same shared image,
 * whose white strip hides the previous text at that spot.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Devices;

using Briritor.Data;

namespace ExConfig
{
	public class frmSplash : System.Windows.Forms.Form, Devices.IUpdateStartupInfo
	{
    private const int cSPLASH_TEXT_WIDTH = 120;
    private const int cSPLASH_INFO_TEXT_WIDTH = 400;

    private System.Windows.Forms.PictureBox imgSplash;
		private System.ComponentModel.Container components = null;

		public frmSplash()
		{
			InitializeComponent();
      this.Opacity = 0.0;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
      this.imgSplash = new System.Windows.Forms.PictureBox();
      this.SuspendLayout();
      // 
      // imgSplash
      // 
      this.imgSplash.Dock = System.Windows.Forms.DockStyle.Fill;
      this.imgSplash.Location = new System.Drawing.Point(0, 0);
      this.imgSplash.Name = "imgSplash";
      this.imgSplash.Size = new System.Drawing.Size(800, 600);
      this.imgSplash.TabIndex = 0;
      this.imgSplash.TabStop = false;
      // 
      // frmSplash
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(800, 600);
      this.Controls.Add(this.imgSplash);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "frmSplash";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "frmSplash";
      this.Load += new System.EventHandler(this.frmSplash_Load);
      this.ResumeLayout(false);

		}

    private void mDrawText(int iX, int iWidth, string sText)
    {
      Image poImage = imgSplash.Image;
      
      imgSplash.Image = null;

      Graphics poGr = Graphics.FromImage(poImage);

      
      // The text strip is 18 pixels high and sits 40 pixels above the image's bottom edge.
      int iYPos = poImage.Height - 40;
      poGr.FillRectangle(Brushes.White, iX, iYPos, iWidth, 18);
      Font poF = new Font("Arial", 10.0f, FontStyle.Bold);
      poGr.DrawString(sText, poF, Brushes.Black, new RectangleF(iX + 4, iYPos, iWidth, 18));

      poGr.DrawImage(poImage, 0, 0, poImage.Width, poImage.Height);


      imgSplash.Image = poImage;
      poGr.Dispose();

    }

    private void frmSplash_Load(object sender, System.EventArgs e)
    {
      this.Text = Localizer.gsText(117, 104);
      this.Icon = Globals.poMainIcon;
      this.ShowInTaskbar = true;
      
      imgSplash.Image = Globals.poSplashImage;

      // For an 800-pixel-wide image, x = 800 - 120 - 30 = 650, so the version text spans 650 to
      // 770.
      int iPosX = imgSplash.Image.Width - cSPLASH_TEXT_WIDTH - 30;
      mDrawText(iPosX, cSPLASH_TEXT_WIDTH, Globals.psViewAppVersion);
    }


    /// <summary>
    /// Mono's X11 driver can still deliver a mouse move to the splash after MainApp has closed
    /// and disposed it; that message would recreate the handle and throw.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
      if (!IsDisposed)
        base.WndProc(ref m);
    }

    public void gShowSplash()
    {
      this.Show();
    }

    public void gUpdateSplash()
    {
      // Each call adds 0.05, so about 20 calls take the form from invisible to fully opaque.
      if (this.Opacity < 1.0) this.Opacity += 0.05;
      this.Refresh();
      // Pumps messages so the repaint shows while startup work holds the UI thread.
      System.Windows.Forms.Application.DoEvents();
    }

    public void gUpdateStartUpInfo(string sText)
    {
      mDrawText(20, cSPLASH_INFO_TEXT_WIDTH, sText);
      imgSplash.Refresh();
    }



	}
}
