using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Briritor.Data;
using Devices;
using Xunit;

namespace ExConfig.Tests
{
	/// <summary>
	/// The program started as MainApp starts it, without its login and message loop: the install
	/// data copied to a new folder, the system file, the user admin in demo mode, frmMain with its
	/// gInit, shown. The demo network of PRJ\demo.xml answers at once.
	/// </summary>
	public class ProgramFixture
	{
		public string psRoot = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + "/";
		public frmMain poMain;

		public const string csHouse = "<building name=\"House\" guid=\"b0000000-0000-0000-0000-000000000001\"><room name=\"Kitchen\" guid=\"b0000000-0000-0000-0000-000000000002\"/></building>";
		private const string csProject = "<project version=\"1.3\"><properties><network><id value=\"\"/></network>" +
			"<projectproperties><name value=\"Test\" demoproject=\"1\"/><description/>" +
			"<created datetime=\"05.03.2009 14:07:30\" login=\"admin\"/><modified datetime=\"05.03.2009 14:07:30\" login=\"admin\"/></projectproperties></properties>" +
			"<topology>{0}</topology>" +
			"<devices/><links/><positions/><diagnostic/><handlers><zwv version=\"1.0\"><diagnostic/><zwvdata network=\"\"/><routetable/></zwv></handlers></project>";

		public ProgramFixture()
		{
			string sBin = AppDomain.CurrentDomain.BaseDirectory;
			foreach (string sDir in new string[] { "SYS", "LNG", "DSK", "DVC", "PAR", "HTM", "PRJ", "TPL", "RPT" })
				mCopy(Path.Combine(sBin, sDir), psRoot + sDir);
			XmlDocument oDemo = new XmlDocument();
			oDemo.Load(psRoot + "PRJ/demo.xml");
			Quabemex.Lib.gSetNodeAttr(oDemo.DocumentElement["delay"], "value", "0");
			oDemo.Save(psRoot + "PRJ/demo.xml");
			typeof(CInstallationDir).GetField("fsExePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, psRoot);
			typeof(CInstallationDir).GetField("fsBinPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Path.GetDirectoryName(typeof(frmMain).Assembly.Location) + "/");
			Assert.True(Localizer.gbInit());
			Assert.True(Globals.gbInit());
			Assert.True(Login.gbCheckLogin("admin", "admin"));
			Globals.poOptions.pbDemoMode = true;
			Globals.poOptions.pbStepByStepScan = false;
			MainApp.oMain = poMain = new frmMain();
			using (frmSplash oSplash = new frmSplash())
			{
				oSplash.gShowSplash();
				poMain.gInit(oSplash);
			}
			// Application.Run shows the main window; its Load opens the start's windows, each closed.
			using (new ModalAnswer(delegate(Form oForm) { return ModalAnswer.gbIsMessage(oForm) ? DialogResult.OK : DialogResult.Cancel; }))
				poMain.Show();
		}

		private static void mCopy(string sFrom, string sTo)
		{
			Directory.CreateDirectory(sTo);
			foreach (string sFile in Directory.GetFiles(sFrom))
				File.Copy(sFile, Path.Combine(sTo, Path.GetFileName(sFile)));
			foreach (string sDir in Directory.GetDirectories(sFrom))
				mCopy(sDir, Path.Combine(sTo, Path.GetFileName(sDir)));
		}

		/// <summary>
		/// A new project with one room, saved in its own file, and the demo network scanned into it.
		/// </summary>
		public void gNewScannedProject()
		{
			gNewProject();
			gScan();
		}

		public void gScan()
		{
			using (new ModalAnswer(ModalAnswer.geDisconnect))
				gInvoke(poMain, "miToolsScanDevices_Click");
		}

		/// <summary>
		/// A new project with the topology (by default the building House with the room Kitchen),
		/// saved in its own file and opened.
		/// </summary>
		public void gNewProject(string sTopology = csHouse)
		{
			string sFile = psRoot + "PRJ/" + Guid.NewGuid() + ".prj";
			File.WriteAllText(sFile, string.Format(csProject, sTopology));
			using (new ModalAnswer(ModalAnswer.geDisconnect))
			{
				gInvoke(poMain, "miToolsDisconnect_Click");
				Assert.True(poMain.gbProjectOpen(sFile, null));
			}
		}

		public frmDeviceViews poDeviceViews
		{
			get { return (frmDeviceViews)typeof(frmMain).GetField("fofrmDeviceViews", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(poMain); }
		}

		/// <summary>
		/// Selects the device in the device list, as a click does.
		/// </summary>
		public void gSelect(Device oDevice)
		{
			foreach (ListViewItem oItem in poDeviceViews.lvwDevices.Items)
				oItem.Selected = oItem.Tag == oDevice;
		}

		public static object goField(object oObject, string sField)
		{
			return oObject.GetType().GetField(sField, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oObject);
		}

		public static object goCall(object oObject, string sMethod, params object[] aoArgs)
		{
			return oObject.GetType().GetMethod(sMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oObject, aoArgs);
		}

		public static void gInvoke(object oForm, string sHandler)
		{
			oForm.GetType().GetMethod(sHandler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oForm, new object[] { null, EventArgs.Empty });
		}
	}

	/// <summary>
	/// Answers the modal windows that a job opens, as a user would: each one open at a tick of the
	/// timer is activated (Xvfb has no window manager to do it) and passed to the answer, which
	/// returns the result to close it with, or None to leave it open. The texts of the message boxes
	/// are kept.
	/// </summary>
	public class ModalAnswer : IDisposable
	{
		public ArrayList poMessages = new ArrayList();
		private ArrayList foActivated = new ArrayList();
		private Timer foTimer = new Timer();
		private Func<Form, DialogResult> fAnswer;

		public ModalAnswer(Func<Form, DialogResult> pAnswer)
		{
			fAnswer = pAnswer;
			foTimer.Interval = 200;
			foTimer.Tick += mTick;
			foTimer.Start();
		}

		private void mTick(object sender, EventArgs e)
		{
			foreach (Form oForm in new ArrayList(Application.OpenForms))
			{
				if (!oForm.Modal || !oForm.Visible) continue;
				if (!foActivated.Contains(oForm))
				{
					foActivated.Add(oForm);
					typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oForm, new object[] { EventArgs.Empty });
					FieldInfo oText = oForm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					if (oText != null) poMessages.Add(oText.GetValue(oForm));
				}
				DialogResult eResult = fAnswer(oForm);
				if (eResult != DialogResult.None) oForm.DialogResult = eResult;
			}
		}

		public void Dispose()
		{
			foTimer.Dispose();
		}

		public static bool gbIsMessage(Form oForm)
		{
			return oForm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance) != null;
		}

		/// <summary>
		/// Disconnects and leaves the project unsaved when a new one is opened.
		/// </summary>
		public static DialogResult geDisconnect(Form oForm)
		{
			if (!gbIsMessage(oForm)) return oForm is frmHandler ? DialogResult.None : DialogResult.Cancel;
			string sText = (string)oForm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oForm);
			return sText.Contains("disconnect") ? DialogResult.Yes : DialogResult.No;
		}

		/// <summary>
		/// Gives a file dialog the file name and accepts it; true when oForm was a file dialog.
		/// </summary>
		public static bool gbFileDialog(Form oForm, string sFileName)
		{
			if (oForm.GetType().Name != "DialogForm") return false;
			foreach (Control oControl in oForm.Controls)
				if (oControl.GetType() == typeof(ComboBox) && ((ComboBox)oControl).DropDownStyle == ComboBoxStyle.DropDown)
					oControl.Text = sFileName;
			oForm.AcceptButton.PerformClick();
			return true;
		}

		/// <summary>
		/// The control that shows a parameter of the device in an editor.
		/// </summary>
		public static Control goParamControl(Control oParent, string sParamId)
		{
			foreach (Control oControl in oParent.Controls)
			{
				if (oControl.Tag is DeviceParam && ((DeviceParam)oControl.Tag).psId == sParamId && !(oControl is Button)) return oControl;
				Control oFound = goParamControl(oControl, sParamId);
				if (oFound != null) return oFound;
			}
			return null;
		}

		/// <summary>
		/// Clicks the button after the timer's tick, so that a window which the click opens is
		/// answered at the next tick.
		/// </summary>
		public static void gClick(Form oForm, string sButton)
		{
			Button oButton = (Button)oForm.Controls.Find(sButton, true)[0];
			oForm.BeginInvoke((MethodInvoker)oButton.PerformClick);
		}
	}

	[CollectionDefinition("Program", DisableParallelization = true)]
	public class ProgramCollection : ICollectionFixture<ProgramFixture>
	{
	}
}
