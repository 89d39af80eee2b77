/*
 * Shows a notification text next to an icon in a fixed tool window with no control box. Callers
 * set the text and the window title through gSetNotification and gSetCaption.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZWV
{
	public class frmNotification : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label lblNotification;
		private System.Windows.Forms.PictureBox imgIcon;

		public frmNotification()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmNotification));
			this.lblNotification = new System.Windows.Forms.Label();
			this.imgIcon = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// lblNotification
			// 
			this.lblNotification.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblNotification.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblNotification.Location = new System.Drawing.Point(48, 8);
			this.lblNotification.Name = "lblNotification";
			this.lblNotification.Size = new System.Drawing.Size(580, 80);
			this.lblNotification.TabIndex = 0;
			// 
			// imgIcon
			// 
			this.imgIcon.BackColor = System.Drawing.Color.Transparent;
			this.imgIcon.Image = ((System.Drawing.Image)(resources.GetObject("imgIcon.Image")));
			this.imgIcon.Location = new System.Drawing.Point(4, 28);
			this.imgIcon.Name = "imgIcon";
			this.imgIcon.Size = new System.Drawing.Size(32, 32);
			this.imgIcon.TabIndex = 1;
			this.imgIcon.TabStop = false;
			// 
			// frmNotification
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(634, 96);
			this.ControlBox = false;
			this.Controls.Add(this.imgIcon);
			this.Controls.Add(this.lblNotification);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "frmNotification";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "User-interactivity";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmNotification_Closing);
			this.ResumeLayout(false);

		}
		#endregion


		public void gSetNotification(string sNotification)
		{
			this.lblNotification.Text = sNotification;
		}
		public void gSetCaption(string sCaption)
		{
			this.Text = sCaption;
		}

		private void frmNotification_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Every close request is cancelled, including calls to Close(), so this form cannot be
			// closed the normal way.
			e.Cancel = true;
		}
	}
}
