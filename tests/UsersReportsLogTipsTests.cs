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
