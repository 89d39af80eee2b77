/*
 * A dialog that lists problem lines in a read-only, scrollable box and lets the caller read OK or
 * Cancel from ShowDialog. Call gPrepareAsWarningList before showing it, because that call fills
 * the caption, the message and the list. Enter and Escape map to the two buttons through
 * AcceptButton and CancelButton.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Devices.Central
{
	/// <summary>
	/// Lists the problems found in the project; OK goes on in spite of them, Cancel goes back.
	/// </summary>
	public class frmDetectedProblems : System.Windows.Forms.Form
	{
		protected string fsCaptionWarnings = "Detected problems";
		protected string fsMsgWarnings = "The following problems were found. Continue anyway?";

		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.TextBox edtProblems;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.IContainer components = null;

		public frmDetectedProblems()
		{
			InitializeComponent();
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
			this.lblInfo = new System.Windows.Forms.Label();
			this.edtProblems = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.lblInfo.AutoSize = true;
			this.lblInfo.Location = new System.Drawing.Point(8, 8);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.TabIndex = 0;
			// 
			// edtProblems
			// 
			this.edtProblems.Anchor = (AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Left);
			this.edtProblems.Location = new System.Drawing.Point(8, 32);
			this.edtProblems.Multiline = true;
			this.edtProblems.Name = "edtProblems";
			this.edtProblems.ReadOnly = true;
			this.edtProblems.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.edtProblems.Size = new System.Drawing.Size(432, 200);
			this.edtProblems.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(280, 240);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(364, 240);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// frmDetectedProblems
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(448, 272);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.edtProblems);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.MinimizeBox = false;
			this.Name = "frmDetectedProblems";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Shows the problem lines (strings that end with their own line break) as warnings.
		/// </summary>
		public void gPrepareAsWarningList(ArrayList aoProblems)
		{
			Text = fsCaptionWarnings;
			lblInfo.Text = fsMsgWarnings;
			// The lines are joined with no separator, so each entry must carry its own line break.
			// An empty list leaves the box empty, and a non-string element makes ToArray throw.
			edtProblems.Text = String.Concat((string[])aoProblems.ToArray(typeof(string)));
		}
	}
}
