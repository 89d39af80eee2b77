/*
 * A topmost countdown dialog that closes itself with DialogResult.OK when its one-second timer
 * finds the counter at zero, or earlier when Disconnect is pressed. Each tick decrements
 * fiTimeToDisconnect and shows the new value in lblTime, and on first activation the reason label
 * gets one of the texts that mLocalize loads.
 */
#region Using Directives
using System;
using System.Windows.Forms;
using System.Drawing;

using Briritor.Data;
using Quabemex;

#endregion

namespace ZWV
{
	public class frmAutoDisconnect : frmBasicDialog 
	{
		private System.Windows.Forms.Label lblAutoDisconnect;
		private System.Windows.Forms.Label lblTime;
		private System.Windows.Forms.Timer tmrDisconnect;
		private System.ComponentModel.IContainer components;
		private int	fiTimeToDisconnect;
		private System.Windows.Forms.Label lblTimeToDisconnect;
		private System.Windows.Forms.PictureBox pictureBox1;
		private string fsSeconds;
		private System.Windows.Forms.Label lblDisconnectReason;
		private AutoDisconnectReason	feAutoDisconnectReason;
		private string	fsReasonInactivity;
		private string fsReasonBatteryLow;
		bool fbActivated;
	
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmAutoDisconnect));
			this.lblAutoDisconnect = new System.Windows.Forms.Label();
			this.lblTime = new System.Windows.Forms.Label();
			this.lblTimeToDisconnect = new System.Windows.Forms.Label();
			this.tmrDisconnect = new System.Windows.Forms.Timer(this.components);
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblDisconnectReason = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(264, 75);
			this.btnCancel.Name = "btnCancel";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(184, 75);
			this.btnOK.Name = "btnOK";
			this.btnOK.Text = "Disconnect";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lblAutoDisconnect
			// 
			this.lblAutoDisconnect.AutoSize = true;
			this.lblAutoDisconnect.Location = new System.Drawing.Point(24, 32);
			this.lblAutoDisconnect.Name = "lblAutoDisconnect";
			this.lblAutoDisconnect.Size = new System.Drawing.Size(329, 16);
			this.lblAutoDisconnect.TabIndex = 7;
			this.lblAutoDisconnect.Text = "Your computer will be disconnect automatically after 15 seconds.";
			// 
			// lblTime
			// 
			this.lblTime.AutoSize = true;
			this.lblTime.Location = new System.Drawing.Point(192, 56);
			this.lblTime.Name = "lblTime";
			this.lblTime.Size = new System.Drawing.Size(0, 16);
			this.lblTime.TabIndex = 8;
			// 
			// lblTimeToDisconnect
			// 
			this.lblTimeToDisconnect.AutoSize = true;
			this.lblTimeToDisconnect.Location = new System.Drawing.Point(88, 56);
			this.lblTimeToDisconnect.Name = "lblTimeToDisconnect";
			this.lblTimeToDisconnect.Size = new System.Drawing.Size(102, 16);
			this.lblTimeToDisconnect.TabIndex = 9;
			this.lblTimeToDisconnect.Text = "Time to disconnect:";
			// 
			// tmrDisconnect
			// 
			this.tmrDisconnect.Interval = 1000;
			this.tmrDisconnect.Tick += new System.EventHandler(this.tmrDisconnect_Tick);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(32, 56);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(48, 50);
			this.pictureBox1.TabIndex = 10;
			this.pictureBox1.TabStop = false;
			// 
			// lblDisconnectReason
			// 
			this.lblDisconnectReason.AutoSize = true;
			this.lblDisconnectReason.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblDisconnectReason.Location = new System.Drawing.Point(24, 11);
			this.lblDisconnectReason.Name = "lblDisconnectReason";
			this.lblDisconnectReason.Size = new System.Drawing.Size(36, 16);
			this.lblDisconnectReason.TabIndex = 11;
			this.lblDisconnectReason.Text = "label1";
			// 
			// frmAutoDisconnect
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(362, 112);
			this.Controls.Add(this.lblDisconnectReason);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.lblTimeToDisconnect);
			this.Controls.Add(this.lblTime);
			this.Controls.Add(this.lblAutoDisconnect);
			this.Name = "frmAutoDisconnect";
			this.Text = "Auto disconnect";
			this.TopMost = true;
			this.Activated += new System.EventHandler(this.frmAutoDisconnect_Activated);
			this.Controls.SetChildIndex(this.lblAutoDisconnect, 0);
			this.Controls.SetChildIndex(this.lblTime, 0);
			this.Controls.SetChildIndex(this.lblTimeToDisconnect, 0);
			this.Controls.SetChildIndex(this.pictureBox1, 0);
			this.Controls.SetChildIndex(this.lblDisconnectReason, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.ResumeLayout(false);

		}

		protected override void mLocalize()
		{
			base.mLocalize () ;

			Localizer.gLocalize(134, 101, this);
			Localizer.gLocalize(134, 104, btnOK);
			Localizer.gLocalize(134, 102, lblAutoDisconnect);
			Localizer.gLocalize(134, 103, lblTimeToDisconnect);

			fsReasonBatteryLow= Localizer.gsText(134,202,fsReasonBatteryLow);
			fsReasonInactivity = Localizer.gsText(134,201,fsReasonInactivity);
		}

		private void tmrDisconnect_Tick(object sender, System.EventArgs e)
		{
			// With the counter at 2, the ticks show 1, then 0, and the third tick closes, so the
			// dialog closes one tick after showing 0.
			if (fiTimeToDisconnect == 0)
			{
				DialogResult	= DialogResult.OK;
				Close () ;
			}
			else
			{
				fiTimeToDisconnect--;
				lblTime.Text = String.Format("{0} {1}.", fiTimeToDisconnect, fsSeconds);
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			DialogResult	= DialogResult.OK;
			Close () ;
		}

		private void frmAutoDisconnect_Activated(object sender, System.EventArgs e)
		{
			// Activated fires each time the form regains focus, so this flag sets the reason label
			// only once.
			if (fbActivated)
			{
				return;
			}
			else
			{
				fbActivated=true;
			}

			// Any other reason leaves the label text unchanged.
			switch (feAutoDisconnectReason)
			{
				case AutoDisconnectReason.adrInactivity:
					lblDisconnectReason.Text = fsReasonInactivity;
					break;
				case AutoDisconnectReason.adrLowBattery:
					lblDisconnectReason.Text = fsReasonBatteryLow;
					break;
			}
		}
	}
}
