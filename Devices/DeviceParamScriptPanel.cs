/*
 * Builds an editor panel for conditions on x, with two rows that each hold a caption label, an
 * operator drop-down and a value box. gCreateControls must run before any public field is read,
 * because it creates all six controls. It places them inside one suspended layout pass and fills
 * both drop-downs from the same operator list. It then hides the second row, so only the first
 * condition is shown by default.
 */
using Briritor;
using System.Windows.Forms;
using System.Drawing;
using Quabemex;

namespace Devices
{
	public class DeviceParamScriptPanel: Panel
	{
		public TextBox edtValue1;
		public ComboBox cmbOperator1;
		public Label lblX1;
		public TextBox edtValue2;
		public ComboBox cmbOperator2;
		public Label lblX2;
		/// <summary>
		/// The rows sit 22 pixels apart (y 8 and 30). The second row is still created and filled,
		/// so callers can read and set its fields while it is hidden.
		/// </summary>
		public void gCreateControls(string[] asOperators)
		{
			this.edtValue1=new TextBox();
			this.cmbOperator1=new ComboBox();
			this.lblX1=new Label();

			this.edtValue2=new TextBox();
			this.cmbOperator2=new ComboBox();
			this.lblX2=new Label();


			// Suspending layout while six controls are positioned and added avoids a relayout
			// after each one. ResumeLayout(false) then skips the immediate layout pass.
			this.SuspendLayout();

			this.lblX1.AutoSize = true;
			this.lblX1.Location = new System.Drawing.Point(4, 12);
			this.lblX1.Name = "lblX1";
			this.lblX1.Size = new Size(12, 16);
			this.lblX1.TabIndex = 2;
			this.lblX1.Text = "x";
			this.cmbOperator1.Location = new System.Drawing.Point(70, 8);
			this.cmbOperator1.Name = "cmbOperator1";
			this.cmbOperator1.Size = new Size(50, 21);
			this.cmbOperator1.TabIndex = 0;
			this.edtValue1.Location = new System.Drawing.Point(130, 8);
			this.edtValue1.Name = "edtValue1";
			this.edtValue1.Size = new Size(64, 20);
			this.edtValue1.TabIndex = 1;

			this.lblX2.AutoSize = true;
			this.lblX2.Location = new System.Drawing.Point(4, 34);
			this.lblX2.Name = "lblX2";
			this.lblX2.Size = new Size(12, 16);
			this.lblX2.TabIndex = 2;
			this.lblX2.Text = "x";
			this.cmbOperator2.Location = new System.Drawing.Point(70, 30);
			this.cmbOperator2.Name = "cmbOperator2";
			this.cmbOperator2.Size = new Size(50, 21);
			this.cmbOperator2.TabIndex = 5;
			this.edtValue2.Location = new System.Drawing.Point(130, 30);
			this.edtValue2.Name = "edtValue2";
			this.edtValue2.Size = new Size(64, 20);
			this.edtValue2.TabIndex = 4;

			mFillCombo(this.cmbOperator1,asOperators);
			mFillCombo(this.cmbOperator2,asOperators);

			this.Controls.Add(this.lblX1);
			this.Controls.Add(this.cmbOperator1);
			this.Controls.Add(this.edtValue1);
			this.Controls.Add(this.lblX2);
			this.Controls.Add(this.cmbOperator2);
			this.Controls.Add(this.edtValue2);

			this.ResumeLayout(false);

			// Hiding happens after the controls are added. The second-row controls still exist, so
			// gSetValue-style code can read them without null checks.
			this.edtValue2.Visible=false;
			this.lblX2.Visible=false;
			this.cmbOperator2.Visible=false;
		}

		private void mFillCombo(ComboBox oCmb, string[] asOperators)
		{
			// DropDownList blocks typed text, so SelectedIndex is always a position in
			// asOperators, or -1 when nothing is picked.
			oCmb.DropDownStyle=ComboBoxStyle.DropDownList;
			foreach(string s in asOperators)
				oCmb.Items.Add(s);
		}
	}
}
