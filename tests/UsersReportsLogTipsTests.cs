using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Briritor.Data;
using Devices;
using Quabemex;
using Xunit;

namespace ExConfig.Tests
{
	/// <summary>
	/// A fresh copy of the install data beside the tests (SYS, LNG, HTM) as the program's root,
	/// with the catalogue loaded; and an answer to every message box that the code opens.
	/// </summary>
	static class Install
	{
		public static string gsPrepare()
		{
			string sRoot = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + "/";
			foreach (string sDir in new string[] { "SYS", "LNG", "HTM/tips" })
			{
				Directory.CreateDirectory(sRoot + sDir);
				foreach (string sFile in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sDir)))
					File.Copy(sFile, sRoot + sDir + "/" + Path.GetFileName(sFile));
			}
			Directory.CreateDirectory(sRoot + "DSK");
			typeof(CInstallationDir).GetField("fsExePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, sRoot);
			Localizer.gbInit();
			Localizer.gPrepareLanguage("en");
			if (CApplication.poApp == null)
				new frmMain();
			return sRoot;
		}

		/// <summary>
		/// Runs oAction; each message box it opens is answered Yes (or OK) and its text kept, and
		/// a file dialog gets sFileName.
		/// </summary>
		public static List<string> goAnswered(Action oAction, string sFileName = null)
		{
			List<string> oTexts = new List<string>();
			using (Timer oTimer = new Timer())
			{
				oTimer.Interval = 50;
				oTimer.Tick += (s, e) =>
				{
					foreach (Form oForm in new ArrayList(Application.OpenForms))
						if (oForm.Modal && oForm.Visible && oForm.GetType().Name == "MessageBoxForm")
						{
							oTexts.Add((string)goGet(oForm, "msgbox_text"));
							oForm.DialogResult = DialogResult.Yes;
						}
						else if (oForm.Modal && oForm.Visible && oForm.GetType().Name == "DialogForm")
						{
							foreach (Control oControl in oForm.Controls)
								if (oControl.GetType() == typeof(ComboBox) && ((ComboBox)oControl).DropDownStyle == ComboBoxStyle.DropDown)
									oControl.Text = sFileName;
							oForm.AcceptButton.PerformClick();
						}
				};
				oTimer.Start();
				oAction();
			}
			return oTexts;
		}

		public static object goGet(object o, string sField)
		{
			return o.GetType().GetField(sField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		public static object goCall(object o, string sMethod, params object[] aoArgs)
		{
			return o.GetType().GetMethod(sMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, aoArgs);
		}
	}

	public class UserTests
	{
		private string fsAccess = Install.gsPrepare() + "SYS/access.sys";

		/// <summary>Fills the add-user form as a user would and presses OK.</summary>
		private List<string> moAddUser(string sLogin, string sPassword, string sRetype)
		{
			using (frmEditUser oDlg = new frmEditUser(UserEditorState.add, ""))
			{
				oDlg.edtLogin.Text = sLogin;
				oDlg.edtFirstName.Text = "Jan";
				oDlg.edtLastName.Text = "Novak";
				oDlg.edtPassword.Text = sPassword;
				oDlg.edtPasswordRetype.Text = sRetype;
				return Install.goAnswered(() => Install.goCall(oDlg, "btnOK_Click", null, EventArgs.Empty));
			}
		}

		private bool mbChangePassword(string sLogin, string sOld, string sNew, out List<string> oTexts)
		{
			using (frmEditChangePassword oDlg = new frmEditChangePassword(sLogin))
			{
				((TextBox)Install.goGet(oDlg, "edtOldPassword")).Text = sOld;
				((TextBox)Install.goGet(oDlg, "edtNewPassword")).Text = sNew;
				((TextBox)Install.goGet(oDlg, "edtNewPasswordRetype")).Text = sNew;
				bool bOK = false;
				oTexts = Install.goAnswered(() => bOK = (bool)Install.goCall(oDlg, "mbCheckPassword"));
				return bOK;
			}
		}

		[Fact]
		public void AddedUserLogsInChangesPasswordAndIsDeleted()
		{
			Assert.Empty(moAddUser("jan", "pw1", "pw1"));
			Assert.True(Login.gbCheckLogin("jan", "pw1"));
			Assert.Equal("Jan Novak [jan]", UserInformation.gsGetFullName());

			List<string> oTexts;
			Assert.True(mbChangePassword("jan", "pw1", "pw2", out oTexts));
			Assert.Single(oTexts);
			Assert.True(Login.gbCheckLogin("jan", "pw2"));
			Assert.False(Login.gbCheckLogin("jan", "pw1"));

			// The administrator resets the password and deletes the user on the Users page.
			Assert.True(Login.gbCheckLogin("admin", "admin"));
			using (frmEditPassword oDlg = new frmEditPassword("jan"))
			{
				((TextBox)Install.goGet(oDlg, "edtNewPassword")).Text = "pw3";
				((TextBox)Install.goGet(oDlg, "edtNewPasswordRetype")).Text = "pw3";
				Install.goAnswered(() => Install.goCall(oDlg, "mbCheckPassword"));
			}
			Assert.True(Login.gbCheckLogin("jan", "pw3"));
			Assert.True(Login.gbCheckLogin("admin", "admin"));
			using (frmDetailUser oPage = new frmDetailUser((frmMain)CApplication.poApp))
			{
				ListView oList = (ListView)Install.goGet(oPage, "lvwUsers");
				Assert.Equal(2, oList.Items.Count);
				// Mono keeps a selection only in a list that has its window.
				Assert.NotEqual(IntPtr.Zero, oList.Handle);
				foreach (ListViewItem oItem in oList.Items)
					oItem.Selected = oItem.Text == "jan";
				Assert.Single(Install.goAnswered(() => Install.goCall(oPage, "mDeleteUser")));
				Assert.Single(oList.Items);
			}
			Assert.False(Login.gbCheckLogin("jan", "pw3"));
		}

		[Fact]
		public void WrongOldPasswordIsRefused()
		{
			moAddUser("jan", "pw1", "pw1");
			string sBefore = File.ReadAllText(fsAccess);
			List<string> oTexts;
			Assert.False(mbChangePassword("jan", "wrong", "pw2", out oTexts));
			Assert.Single(oTexts);
			Assert.Equal(sBefore, File.ReadAllText(fsAccess));
			Assert.True(Login.gbCheckLogin("jan", "pw1"));
		}

		[Fact]
		public void LoginEqualToTheGlobalDesktopsNameIsRefused()
		{
			string sBefore = File.ReadAllText(fsAccess);
			Assert.Single(moAddUser(Globals.goDesktops.psGlobalDesktopName, "pw1", "pw1"));
			Assert.Equal(sBefore, File.ReadAllText(fsAccess));
		}
	}

	public class ReportTests
	{
		private string fsRoot = Install.gsPrepare();

		/// <summary>Preprocesses sTemplate as mDoCreateReport does and returns the report.</summary>
		private string msReport(string sTemplate)
		{
			Directory.CreateDirectory(fsRoot + "HTM/report");
			File.WriteAllText(fsRoot + "HTM/report/report.htm", sTemplate);
			new TagPreprocessor().gPreprocess(fsRoot + "HTM/report/report.htm", "r.htm", "r/", fsRoot + "HTM/report/", fsRoot + "RPT/",
				new TagPreprocessor.EventProcessTagHandler(Tags.gePreprocesTag));
			return File.ReadAllText(fsRoot + "RPT/r.htm");
		}

		[Fact]
		public void ReportCarriesProjectInstallerAndDevices()
		{
			Globals.poProject.psName = "Villa Novak";
			CApplication.poApp.poInstaller.psName = "Elektro Jan";
			Globals.poDevices.Clear();
			foreach (string sName in new string[] { "Switch Hall", "Dimmer Kitchen" })
			{
				Device oDevice = new Device();
				oDevice.psName = sName;
				Globals.poDevices.Add(oDevice);
			}
			string sReport = msReport("<h1>[%project.name%]</h1><p>[%installer.name%]</p>" +
				"<ul>[%repeater:device%]<li>[%device.name%]</li>\r\n[/%repeater:device%]</ul>");
			Assert.Equal("<h1>Villa Novak</h1><p>Elektro Jan</p><ul><li>Switch Hall</li>\r\n<li>Dimmer Kitchen</li>\r\n</ul>", sReport);
		}

		[Fact]
		public void TagThePreprocessorDoesNotKnowStaysAsItIs()
		{
			Assert.Equal("<p>[%project.owner%]</p>", msReport("<p>[%project.owner%]</p>"));
		}
	}

	public class GlobalLogTests
	{
		[Fact]
		public void HandlerReportsAreLoggedAndSavedAsRtf()
		{
			string sFile = Install.gsPrepare() + "log";
			using (frmDetailGlobalLog oLog = new frmDetailGlobalLog())
			{
				CDeviceHandler.EventHandlerInformation oReport = new CDeviceHandler.EventHandlerInformation(oLog.gAppendText);
				oReport("Device [Switch Hall] found.", CDeviceHandler.HandlerInfoType.hitInfo);
				oReport("Device [Dimmer Kitchen] does not answer.", CDeviceHandler.HandlerInfoType.hitError);
				Assert.Empty(Install.goAnswered(() => Install.goCall(oLog, "miSaveLog_Click", null, EventArgs.Empty), sFile));
			}
			string sRtf = File.ReadAllText(sFile + ".rtf");
			Assert.StartsWith(@"{\rtf", sRtf);
			Assert.Contains("Device [Switch Hall] found.", sRtf);
			Assert.Contains("Device [Dimmer Kitchen] does not answer.", sRtf);
		}
	}

	public class TipTests
	{
		[Fact]
		public void NextAndPreviousTipWrapAround()
		{
			Install.gsPrepare();
			using (frmTips oTips = new frmTips())
			{
				Assert.Equal(4, oTips.giLoadDoc());
				RichTextBox oText = (RichTextBox)Install.goGet(oTips, "rtfEdit");
				Install.goCall(oTips, "btnNextTip_Click", null, EventArgs.Empty);
				Assert.StartsWith("Templates", oText.Text);
				Install.goCall(oTips, "btnPrev_Click", null, EventArgs.Empty);
				Install.goCall(oTips, "btnPrev_Click", null, EventArgs.Empty);
				Assert.StartsWith("Users", oText.Text);
				Install.goCall(oTips, "btnNextTip_Click", null, EventArgs.Empty);
				Assert.StartsWith("Topology", oText.Text);
			}
		}
	}
}
