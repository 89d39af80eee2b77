using System;
using System.Threading;
using System.Windows.Forms;

namespace Quabemex
{
	/// <summary>
	/// Shows an exception that nothing else caught, in front of the main form once it is set.
	/// </summary>
	public class ThreadExceptionHandler
	{
		private static Form foMainForm = null;

		/// <summary>
		/// Exceptions thrown in the UI thread's event handlers come to gbShowDialog; the program
		/// quits when the user does not choose to go on.
		/// </summary>
		public static void gRegister()
		{
			Application.ThreadException += new ThreadExceptionEventHandler(mOnThreadException);
		}

		public static void gSetMainForm(Form oForm)
		{
			foMainForm = oForm;
		}

		/// <summary>
		/// True when the user chooses to go on (OK), false for Cancel.
		/// </summary>
		public static bool gbShowDialog(Exception oEx)
		{
			IWin32Window oOwner = (foMainForm != null && !foMainForm.IsDisposed) ? foMainForm : null;
			string sText = oEx.Message + "\r\n\r\nOK: continue, Cancel: quit the program.\r\n\r\n" + oEx.ToString();
			return MessageBox.Show(oOwner, sText, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.OK;
		}

		private static void mOnThreadException(object sender, ThreadExceptionEventArgs e)
		{
			if (!gbShowDialog(e.Exception))
				Application.Exit();
		}
	}
}
