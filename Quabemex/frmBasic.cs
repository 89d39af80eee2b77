using System;
using System.IO;
using System.Windows.Forms;
using Briritor.Data;

namespace Quabemex
{
	/// <summary>
	/// Base of the program's forms. When the form loads, the rights of its fields are set and its
	/// texts are localized, both before the subclass's Load handlers run.
	/// </summary>
	public class frmBasic : Form
	{
		protected override void OnLoad(EventArgs e)
		{
			mInitRights();
			mLocalize();
			base.OnLoad(e);
		}

		/// <summary>
		/// Sets the form's texts in the active language.
		/// </summary>
		protected virtual void mLocalize()
		{
		}

		/// <summary>
		/// Registers the form's fields with the right manager.
		/// </summary>
		protected virtual void mInitRights()
		{
		}

		/// <summary>
		/// Catalogue of the form's texts and rights.
		/// </summary>
		protected virtual int miGetCatalog()
		{
			return 0;
		}

		/// <summary>
		/// Shows the form modally; true when it was closed with OK.
		/// </summary>
		public bool gbShowDialog()
		{
			return ShowDialog() == DialogResult.OK;
		}

		public bool gbShowDialog(IWin32Window oOwner)
		{
			return ShowDialog(oOwner) == DialogResult.OK;
		}

		/// <summary>
		/// Full path of the help file that the active language names in the HLP folder, or of the
		/// default help file when it names none. Null, after a message, when the file is missing.
		/// </summary>
		protected string msGetHelpFileName()
		{
			string sFile = Localizer.psHelpFile;
			if (sFile == null || sFile == "")
				sFile = CInstallationDir.csChmFileNameDefault;
			sFile = CInstallationDir.psExePath + CInstallationDir.csHelpDir + sFile;
			if (!File.Exists(sFile))
			{
				Messages.MsgFileNotExist(sFile);
				return null;
			}
			return sFile;
		}
	}
}
