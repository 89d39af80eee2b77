using System.Windows.Forms;
using Briritor.Data;

namespace Quabemex
{
	/// <summary>
	/// Base of the program's dialogs: an OK and a Cancel button, which the subclass places. OK is
	/// the accept button and does not close the dialog by itself; Cancel closes it with Cancel.
	/// </summary>
	public class frmBasicDialog : frmBasic
	{
		protected Button btnOK;
		protected Button btnCancel;

		public frmBasicDialog()
		{
			btnOK = new Button();
			btnOK.Text = "OK";
			btnCancel = new Button();
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			Controls.Add(btnOK);
			Controls.Add(btnCancel);
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		protected override void mLocalize()
		{
			Localizer.gLocalize(1, 101, btnOK);
			Localizer.gLocalize(1, 102, btnCancel);
		}

		/// <summary>
		/// Called by the subclass when the user changes something: OK becomes enabled.
		/// </summary>
		protected void mChanged()
		{
			btnOK.Enabled = true;
		}

		protected void mMsgWarning(string sMsg)
		{
			Messages.MsgWarning(this, sMsg);
		}

		protected void mMsgInformation(string sMsg)
		{
			Messages.MsgInfo(this, sMsg);
		}

		protected void mMsgEmptyField(string sField)
		{
			Messages.gMsgEmptyField(this, sField);
		}
	}
}
