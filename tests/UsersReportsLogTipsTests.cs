/*
 * These tests drive the program's forms and helpers as a user would, largely through reflection on
 * private fields and handlers, inside the program started by the shared "Program" fixture. Install
 * builds a throwaway program root by copying install data and pointing CInstallationDir at it. The
 * user tests work against SYS/access.sys. The report tests preprocess a small template into RPT,
 * the log test saves the global log through a file dialog that ModalAnswer fills in, and the tip
 * test pages through the tips. Tests share the logged-in user and the files on disk.
 */
using System;
using System.Collections;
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
	/// with the catalogue loaded, for tests that need no started program.
	/// </summary>
	static class Install
	{
		/// <summary>
		/// The root is a GUID-named temp folder with a trailing slash, so callers can append
		/// relative paths directly. Only the files directly inside SYS, LNG and HTM/tips are
		/// copied, not subfolders, and a missing source folder makes GetFiles throw. DSK is created
		/// empty. Setting the private static fsExePath makes the program resolve its paths under
		/// this root. Localizer is then prepared for English, and frmMain is created only when
		/// CApplication.poApp is still null.
		/// </summary>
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
		/// The field is looked up on the object's runtime type. A private field declared on a base
		/// class is therefore not found, and a wrong name leads to a NullReferenceException.
		/// </summary>
		public static object goGet(object o, string sField)
		{
			return o.GetType().GetField(sField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>
		/// Looks up the private method on the runtime type and invokes it. Any exception the method
		/// throws comes back wrapped in a TargetInvocationException.
		/// </summary>
		public static object goCall(object o, string sMethod, params object[] aoArgs)
		{
			return o.GetType().GetMethod(sMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, aoArgs);
		}
	}

	/// <summary>
	/// The users page's forms driven as a user fills them, on the program's SYS\access.sys; logins
	/// through Login.gbCheckLogin, as frmLogin checks them. Each test ends logged in as admin.
	/// </summary>
	[Collection("Program")]
	public class UserTests
	{
		private ProgramFixture foProgram;
		/// <summary>
		/// access.sys is read before and after a refused change to show that the file was not
		/// rewritten.
		/// </summary>
		private string fsAccess;

		public UserTests(ProgramFixture oProgram)
		{
			foProgram = oProgram;
			fsAccess = oProgram.psRoot + "SYS/access.sys";
		}

		/// <summary>Runs oAction; message boxes are answered Yes and their texts returned.</summary>
		private static ArrayList moMessages(Action oAction)
		{
			// The list is taken while the answerer is still active and is returned before the
			// using block disposes it.
			using (ModalAnswer oAnswer = new ModalAnswer(delegate(Form oForm) { return DialogResult.Yes; }))
			{
				oAction();
				return oAnswer.poMessages;
			}
		}

		/// <summary>
		/// The password and its retype always match here. An empty result means the dialog accepted
		/// the user, and a message means it refused.
		/// </summary>
		private static ArrayList moAddUser(string sLogin, string sPassword)
		{
			using (frmEditUser oDlg = new frmEditUser(UserEditorState.add, ""))
			{
				oDlg.edtLogin.Text = sLogin;
				oDlg.edtFirstName.Text = "Jan";
				oDlg.edtLastName.Text = "Novak";
				oDlg.edtPassword.Text = sPassword;
				oDlg.edtPasswordRetype.Text = sPassword;
				return moMessages(delegate { ProgramFixture.gInvoke(oDlg, "btnOK_Click"); });
			}
		}

		/// <summary>
		/// The text boxes are private and are filled by reflection. bOK is set inside the closure
		/// because the delegate passed to moMessages returns nothing.
		/// </summary>
		private static bool mbChangePassword(string sLogin, string sOld, string sNew, out ArrayList oMessages)
		{
			using (frmEditChangePassword oDlg = new frmEditChangePassword(sLogin))
			{
				((TextBox)ProgramFixture.goField(oDlg, "edtOldPassword")).Text = sOld;
				((TextBox)ProgramFixture.goField(oDlg, "edtNewPassword")).Text = sNew;
				((TextBox)ProgramFixture.goField(oDlg, "edtNewPasswordRetype")).Text = sNew;
				bool bOK = false;
				oMessages = moMessages(delegate { bOK = (bool)Install.goCall(oDlg, "mbCheckPassword"); });
				return bOK;
			}
		}

		[Fact]
		public void AddedUserLogsInChangesPasswordAndIsDeleted()
		{
			Assert.Empty(moAddUser("jan", "pw1"));
			Assert.True(Login.gbCheckLogin("jan", "pw1"));
			// The full name is built as "first last [login]" from the names the add dialog filled
			// in.
			Assert.Equal("Jan Novak [jan]", UserInformation.gsGetFullName());

			ArrayList oMessages;
			// A successful change shows exactly one message, which is answered Yes.
			Assert.True(mbChangePassword("jan", "pw1", "pw2", out oMessages));
			Assert.Single(oMessages);
			Assert.True(Login.gbCheckLogin("jan", "pw2"));
			Assert.False(Login.gbCheckLogin("jan", "pw1"));

			// The administrator resets the password and deletes the user on the users page.
			Assert.True(Login.gbCheckLogin("admin", "admin"));
			// This dialog asks for no old password; the admin login just above comes first.
			using (frmEditPassword oDlg = new frmEditPassword("jan"))
			{
				((TextBox)ProgramFixture.goField(oDlg, "edtNewPassword")).Text = "pw3";
				((TextBox)ProgramFixture.goField(oDlg, "edtNewPasswordRetype")).Text = "pw3";
				moMessages(delegate { Install.goCall(oDlg, "mbCheckPassword"); });
			}
			Assert.True(Login.gbCheckLogin("jan", "pw3"));
			Assert.True(Login.gbCheckLogin("admin", "admin"));
			// Two pages list the same users, and jan is selected on both, so that deleting on one
			// page leaves a stale row on the other.
			using (frmDetailUser oPage = new frmDetailUser(foProgram.poMain))
			using (frmDetailUser oOtherPage = new frmDetailUser(foProgram.poMain))
			{
				ListView oList = (ListView)ProgramFixture.goField(oPage, "lvwUsers");
				ListView oOtherList = (ListView)ProgramFixture.goField(oOtherPage, "lvwUsers");
				// Mono keeps a selection only in a list that has its window.
				Assert.NotEqual(IntPtr.Zero, oList.Handle);
				Assert.NotEqual(IntPtr.Zero, oOtherList.Handle);
				int iCount = oList.Items.Count;
				foreach (ListView oUsers in new ListView[] { oList, oOtherList })
					foreach (ListViewItem oItem in oUsers.Items)
						oItem.Selected = oItem.Text == "jan";
				// The delete shows one message, which is answered Yes, and only the deleting
				// page's list shrinks by one.
				Assert.Single(moMessages(delegate { Install.goCall(oOtherPage, "mDeleteUser"); }));
				Assert.Equal(iCount - 1, oOtherList.Items.Count);
				// The first page still lists the user that the other one deleted; Edit opens nothing.
				Assert.Empty(moMessages(delegate { Install.goCall(oPage, "mEditUser"); }));
			}
			// After the delete, jan's last password no longer logs in.
			Assert.False(Login.gbCheckLogin("jan", "pw3"));
		}

		[Fact]
		public void WrongOldPasswordIsRefused()
		{
			moAddUser("eva", "pw1");
			string sBefore = File.ReadAllText(fsAccess);
			ArrayList oMessages;
			// The refusal shows one message and leaves access.sys unchanged, and the old password
			// still works.
			Assert.False(mbChangePassword("eva", "wrong", "pw2", out oMessages));
			Assert.Single(oMessages);
			Assert.Equal(sBefore, File.ReadAllText(fsAccess));
			Assert.True(Login.gbCheckLogin("eva", "pw1"));
			Assert.True(Login.gbCheckLogin("admin", "admin"));
		}

		[Fact]
		public void LoginEqualToTheGlobalDesktopsNameIsRefused()
		{
			string sBefore = File.ReadAllText(fsAccess);
			// A login equal to the global desktop name is refused with one message, and access.sys
			// is not written.
			Assert.Single(moAddUser(Globals.goDesktops.psGlobalDesktopName, "pw1"));
			Assert.Equal(sBefore, File.ReadAllText(fsAccess));
		}
	}

	/// <summary>
	/// Reports preprocessed as mDoCreateReport preprocesses HTM\&lt;report&gt;, from a small
	/// template in HTM\report.
	/// </summary>
	[Collection("Program")]
	public class ReportTests
	{
		private ProgramFixture foProgram;

		public ReportTests(ProgramFixture oProgram)
		{
			foProgram = oProgram;
		}

		/// <summary>
		/// The template is written to HTM/report/small.htm and preprocessed with
		/// Tags.gePreprocesTag handling each tag. The result is read back from RPT/small.htm.
		/// </summary>
		private string msReport(string sTemplate)
		{
			string sDir = foProgram.psRoot + "HTM/report/";
			File.WriteAllText(sDir + "small.htm", sTemplate);
			new TagPreprocessor().gPreprocess(sDir + "small.htm", "small.htm", "small/", sDir, foProgram.psRoot + "RPT/",
				new TagPreprocessor.EventProcessTagHandler(Tags.gePreprocesTag));
			return File.ReadAllText(foProgram.psRoot + "RPT/small.htm");
		}

		[Fact]
		public void ReportCarriesProjectInstallerDevicesAndTopology()
		{
			// The scanned project is named Test, holds the four devices listed below and has a
			// House with a Kitchen. The repeater emits its body once per device in that order, and
			// topology.tree renders a pre block with CRLF lines and └ branches.
			foProgram.gNewScannedProject();
			CApplication.poApp.poInstaller.psName = "Elektro Novak";
			string sReport = msReport("<h1>[%project.name%]</h1><p>[%installer.name%]</p>" +
				"<ul>[%repeater:device%]<li>[%device.name%]</li>[/%repeater:device%]</ul>[%topology.tree%]");
			Assert.Equal("<h1>Test</h1><p>Elektro Novak</p><ul><li>Switch1</li><li>Dimmer1</li><li>Motion sensor1</li><li>Remote control1</li></ul>" +
				"<pre>\r\nTest\r\n└House\r\n   └Kitchen\r\n</pre>", sReport);
		}

		[Fact]
		public void TagThePreprocessorDoesNotKnowStaysAsItIs()
		{
			// A tag no handler knows is copied out verbatim, brackets included.
			Assert.Equal("<p>[%project.owner%]</p>", msReport("<p>[%project.owner%]</p>"));
		}
	}

	[Collection("Program")]
	public class GlobalLogTests
	{
		private ProgramFixture foProgram;

		public GlobalLogTests(ProgramFixture oProgram)
		{
			foProgram = oProgram;
		}

		[Fact]
		public void HandlerReportsAreLoggedAndSavedAsRtf()
		{
			string sFile = foProgram.psRoot + "PRJ/log";
			CApplication.poApp.gLog("ZWV - Device [Switch1] found.", EnumLogType.lgtInfo);
			CApplication.poApp.gLog("ZWV - Device [Dimmer1] does not answer.", EnumLogType.lgtError);
			object oLog = ProgramFixture.goField(foProgram.poMain, "fofrmDetailGlobalLog");
			// The file dialog is filled with sFile and the form is answered None. The save appends
			// .rtf, which is why the file is read as sFile + ".rtf".
			using (new ModalAnswer(delegate(Form oForm) { ModalAnswer.gbFileDialog(oForm, sFile); return DialogResult.None; }))
				ProgramFixture.gInvoke(oLog, "miSaveLog_Click");
			string sRtf = File.ReadAllText(sFile + ".rtf");
			Assert.StartsWith(@"{\rtf", sRtf);
			Assert.Contains("ZWV - Device [Switch1] found.", sRtf);
			Assert.Contains("ZWV - Device [Dimmer1] does not answer.", sRtf);
		}
	}

	[Collection("Program")]
	public class TipTests
	{
		public TipTests(ProgramFixture oProgram)
		{
		}

		[Fact]
		public void NextAndPreviousTipWrapAround()
		{
			using (frmTips oTips = new frmTips())
			{
				// Four tips are loaded. The clicks trace Topology, then Templates, back to
				// Topology, then Users, then Topology again, so the first tip shown is Topology
				// and Users comes before it.
				Assert.Equal(4, oTips.giLoadDoc());
				RichTextBox oText = (RichTextBox)ProgramFixture.goField(oTips, "rtfEdit");
				ProgramFixture.gInvoke(oTips, "btnNextTip_Click");
				Assert.StartsWith("Templates", oText.Text);
				ProgramFixture.gInvoke(oTips, "btnPrev_Click");
				ProgramFixture.gInvoke(oTips, "btnPrev_Click");
				Assert.StartsWith("Users", oText.Text);
				ProgramFixture.gInvoke(oTips, "btnNextTip_Click");
				Assert.StartsWith("Topology", oText.Text);
			}
		}
	}
}
