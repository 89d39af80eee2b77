using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Briritor.Data;
using Devices;
using Xunit;

namespace ExConfig.Tests
{
	/// <summary>
	/// The main window's own jobs run from its menus, each on a new project with the building
	/// House and its room Kitchen.
	/// </summary>
	[Collection("Program")]
	public class MainWindowTests
	{
		private ProgramFixture foProgram;
		private frmMain foMain;

		public MainWindowTests(ProgramFixture oProgram)
		{
			foProgram = oProgram;
			foMain = oProgram.poMain;
			foProgram.gNewProject();
		}

		private void mInvoke(string sHandler)
		{
			ProgramFixture.gInvoke(foMain, sHandler);
		}

		private object moField(string sField)
		{
			return ProgramFixture.goField(foMain, sField);
		}

		private TreeNode moRoot()
		{
			return foMain.treeData.Nodes[0];
		}

		/// <summary>
		/// Messages are answered with sAnswer, a file dialog gets sFileName and every other window
		/// is cancelled.
		/// </summary>
		private static Func<Form, DialogResult> mAnswer(DialogResult eAnswer, string sFileName)
		{
			return delegate(Form oForm)
			{
				if (ModalAnswer.gbIsMessage(oForm)) return eAnswer;
				return ModalAnswer.gbFileDialog(oForm, sFileName) ? DialogResult.None : DialogResult.Cancel;
			};
		}

		[Fact]
		public void LoginRefusesAWrongPasswordAndTakesTheRightOne()
		{
			string[] asLogin;
			Login.gGetLoginList(out asLogin);
			ModalAnswer oAnswer = null;
			using (frmLogin oLogin = new frmLogin(asLogin))
			{
				using (oAnswer = new ModalAnswer(delegate(Form oForm)
				{
					if (ModalAnswer.gbIsMessage(oForm)) return DialogResult.OK;
					Control oPassword = oForm.Controls.Find("edtPassword", true)[0];
					if (oPassword.Text == "" || oPassword.Text == "wrong" && oAnswer.poMessages.Count == 1)
					{
						oPassword.Text = oPassword.Text == "" ? "wrong" : "admin";
						ModalAnswer.gClick(oForm, "btnOK");
					}
					return DialogResult.None;
				}))
					Assert.Equal(DialogResult.OK, oLogin.ShowDialog());
				Assert.Equal("admin", oLogin.Controls.Find("cmbLogin", true)[0].Text);
			}
			Assert.Equal("Wrong login or password.", Assert.Single(oAnswer.poMessages));
		}

		[Fact]
		public void StartReopensTheLastProject()
		{
			string sFile = Globals.poProject.psFileName;
			Globals.poProject.psName = "Other";
			System.Collections.Generic.List<string> oShown = new System.Collections.Generic.List<string>();
			using (new ModalAnswer(delegate(Form oForm)
			{
				oShown.Add(oForm.GetType().Name);
				return ModalAnswer.gbIsMessage(oForm) ? DialogResult.OK : DialogResult.Cancel;
			}))
				mInvoke("frmMain_Load");
			Assert.Equal(sFile, Globals.poProject.psFileName);
			Assert.Equal("Test", moRoot().Text);
			Assert.Equal("House", moRoot().Nodes[0].Text);
			Assert.DoesNotContain("frmEditPrjProperties", oShown);
		}

		[Fact]
		public void StartWithoutTheLastProjectAsksForANewOneAndSavesItAs()
		{
			string sFile = foProgram.psRoot + "PRJ/" + Guid.NewGuid() + ".prj";
			Globals.goDesktops.poActive.gWriteString("project", "last", foProgram.psRoot + "PRJ/missing.prj");
			ModalAnswer oAnswer;
			using (oAnswer = new ModalAnswer(delegate(Form oForm)
			{
				if (!(oForm is frmEditPrjProperties)) return mAnswer(DialogResult.No, sFile)(oForm);
				if (oForm.Controls.Find("edtName", true)[0].Text == "Villa") return DialogResult.None;
				oForm.Controls.Find("edtName", true)[0].Text = "Villa";
				oForm.Controls.Find("edtDescription", true)[0].Text = "Two floors";
				oForm.Controls.Find("edtManufacturer", true)[0].Text = "Smart Homes Ltd";
				ModalAnswer.gClick(oForm, "btnOK");
				return DialogResult.None;
			}))
				mInvoke("frmMain_Load");
			Assert.Equal(sFile, Globals.poProject.psFileName);
			Assert.Equal("Villa", moRoot().Text);
			Assert.Equal(0, moRoot().Nodes.Count);
			Assert.Equal("Two floors", Globals.poProject.psDescription);
			Assert.Equal("Smart Homes Ltd", Globals.poProject.poInstaller.psName);
			Assert.True(File.Exists(sFile));
		}

		[Fact]
		public void ProjectSavedAndOpenedAgainIsTheSame()
		{
			foProgram.gScan();
			Device oRemote = Globals.poDevices.goDeviceByAddress("zwv", "5");
			Device oSwitch = Globals.poDevices.goDeviceByAddress("zwv", "2");
			DeviceLink oLink = new DeviceLink();
			oLink.poSrc = oRemote;
			oLink.poDst = oSwitch;
			oLink.psSrcPartId = "b1";
			oLink.psDstPartId = "out";
			oLink.poFunction = FunctionDefs.goFindById("onoff").gDeepClone(oLink);
			Globals.poLinkControler.giAddLink(oLink);
			Globals.poProject.psDescription = "First";
			Globals.poProject.poInstaller.psName = "Smart Homes Ltd";
			string sFile = foProgram.psRoot + "PRJ/" + Guid.NewGuid() + ".prj";
			using (new ModalAnswer(mAnswer(DialogResult.Yes, sFile)))
				mInvoke("miProjectSaveAs_Click");
			Globals.poProject.psDescription = "Second";
			mInvoke("miProjectSave_Click");
			string sTopology = Globals.poTopology.gsGetXml();
			using (new ModalAnswer(mAnswer(DialogResult.Yes, sFile)))
				mInvoke("miProjectOpen_Click");

			Assert.Equal(sFile, Globals.poProject.psFileName);
			Assert.Equal("Test", Globals.poProject.psName);
			Assert.Equal("Second", Globals.poProject.psDescription);
			Assert.Equal("Smart Homes Ltd", Globals.poProject.poInstaller.psName);
			Assert.Equal(sTopology, Globals.poTopology.gsGetXml());
			Assert.Equal(4, Globals.poDevices.Count);
			Assert.Equal("Remote control1", Globals.poDevices.goDeviceByAddress("zwv", "5").psName);
			DeviceLink oLoaded = (DeviceLink)Assert.Single(Globals.poLinkControler.poList);
			Assert.Same(Globals.poDevices.goDeviceByAddress("zwv", "2"), oLoaded.poDst);
			Assert.Equal("onoff", oLoaded.poFunction.psId);
		}

		[Fact]
		public void PropertiesRenameTheProject()
		{
			using (new ModalAnswer(delegate(Form oForm)
			{
				if (oForm.Controls.Find("edtName", true)[0].Text == "Villa") return DialogResult.None;
				oForm.Controls.Find("edtName", true)[0].Text = "Villa";
				oForm.Controls.Find("edtDescription", true)[0].Text = "Two floors";
				oForm.Controls.Find("edtCity", true)[0].Text = "Brno";
				ModalAnswer.gClick(oForm, "btnOK");
				return DialogResult.None;
			}))
				mInvoke("miProjectProperites_Click");
			Assert.Equal("Villa", Globals.poProject.psName);
			Assert.Equal("Two floors", Globals.poProject.psDescription);
			Assert.Equal("Brno", Globals.poProject.poInstaller.psCity);
			Assert.Equal("Villa", moRoot().Text);
			Assert.EndsWith(" - Villa", foMain.Text);
		}

		[Fact]
		public void ExitAsksToSaveAChangedProject()
		{
			foMain.gProjectChanged();
			ModalAnswer oAnswer;
			using (oAnswer = new ModalAnswer(mAnswer(DialogResult.Cancel, null)))
				mInvoke("miProjectExit_Click");
			Assert.False(foMain.IsDisposed);
			Assert.Equal("The project has changed. Do you want to save it?", Assert.Single(oAnswer.poMessages));
		}
	}
}
