/*
 * Runs the main window's jobs through its menus on the shared program. Menu items are read from
 * frmMain's private fields and clicked. Modal windows are answered by ModalAnswer delegates built
 * from small helpers that type a name, fill the project properties or serve a file dialog. Results
 * are checked in the tree, in Globals (project, topology, devices, links) and in the active
 * desktop's stored settings. Tests that change global options put them back in finally blocks,
 * because later tests share the same program.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Briritor.Data;
using Devices;
using Xunit;

namespace ExConfig.Tests
{
	/// <summary>
	/// The main window's own jobs run from its menus, each on a new project with the building
	/// House and its rooms Kitchen and Bath, on the devices page.
	/// </summary>
	[Collection("Program")]
	public class MainWindowTests
	{
		private ProgramFixture foProgram;
		/// <summary>
		/// Shortcut to the fixture's main window.
		/// </summary>
		private frmMain foMain;

		public MainWindowTests(ProgramFixture oProgram)
		{
			foProgram = oProgram;
			foMain = oProgram.poMain;
			// A second room, Bath, is inserted before the building's closing tag, so House holds
			// Kitchen first and then Bath.
			foProgram.gNewProject(ProgramFixture.csHouse.Replace("</building>", "<room name=\"Bath\"/></building>"));
			// The devices page is shown before each test.
			mClick("miViewActualModeDevice");
		}

		/// <summary>
		/// Clicks a private menu item of the main window, found by its field name.
		/// </summary>
		private void mClick(string sMenuItem)
		{
			((MenuItem)moField(sMenuItem)).PerformClick();
		}

		private object moField(string sField)
		{
			return ProgramFixture.goField(foMain, sField);
		}

		private TreeNode moRoot()
		{
			// The project's root node; House is its first child.
			return foMain.treeData.Nodes[0];
		}

		private TreeNode moHouse()
		{
			return moRoot().Nodes[0];
		}

		private static TopologyItem moItem(TreeNode oNode)
		{
			return (TopologyItem)oNode.Tag;
		}

		/// <summary>
		/// Types sName into the topology item's dialog and presses OK, once.
		/// </summary>
		private static DialogResult meTopologyName(Form oForm, string sName)
		{
			// Messages get OK; once the name field already holds sName, the window is left alone,
			// so a dialog that comes back after OK is not filled twice.
			if (ModalAnswer.gbIsMessage(oForm)) return DialogResult.OK;
			if (oForm.Controls.Find("edtName", true)[0].Text == sName) return DialogResult.None;
			oForm.Controls.Find("edtName", true)[0].Text = sName;
			ModalAnswer.gClick(oForm, "btnOK");
			return DialogResult.None;
		}

		/// <summary>
		/// Types the name Villa, a description and an installer into the project's properties and
		/// presses OK, once.
		/// </summary>
		private static DialogResult meProperties(Form oForm)
		{
			// The name Villa shows that the dialog was already filled.
			if (oForm.Controls.Find("edtName", true)[0].Text == "Villa") return DialogResult.None;
			oForm.Controls.Find("edtName", true)[0].Text = "Villa";
			oForm.Controls.Find("edtDescription", true)[0].Text = "Two floors";
			oForm.Controls.Find("edtManufacturer", true)[0].Text = "Smart Homes Ltd";
			ModalAnswer.gClick(oForm, "btnOK");
			return DialogResult.None;
		}

		/// <summary>
		/// Messages are answered with eAnswer, a file dialog gets sFileName and every other window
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
			// The logins are read from the access file to fill the login dialog.
			Login.gGetLoginList(out asLogin);
			ModalAnswer oAnswer = null;
			using (frmLogin oLogin = new frmLogin(asLogin))
			{
				using (oAnswer = new ModalAnswer(delegate(Form oForm)
				{
					if (ModalAnswer.gbIsMessage(oForm)) return DialogResult.OK;
					Control oPassword = oForm.Controls.Find("edtPassword", true)[0];
					// The first pass types wrong and presses OK; after the one error message,
					// wrong is replaced by admin and OK is pressed again. Any other state is left
					// untouched.
					if (oPassword.Text == "" || oPassword.Text == "wrong" && oAnswer.poMessages.Count == 1)
					{
						oPassword.Text = oPassword.Text == "" ? "wrong" : "admin";
						ModalAnswer.gClick(oForm, "btnOK");
					}
					return DialogResult.None;
				}))
					Assert.Equal(DialogResult.OK, oLogin.ShowDialog());
				// The combo box shows admin, the login that was accepted.
				Assert.Equal("admin", oLogin.Controls.Find("cmbLogin", true)[0].Text);
			}
			Assert.Equal("Wrong login or password.", Assert.Single(oAnswer.poMessages));
		}

		[Fact]
		public void StartReopensTheLastProject()
		{
			string sFile = Globals.poProject.psFileName;
			// The name is changed in memory so the asserts can show that the project was reloaded
			// from its file.
			Globals.poProject.psName = "Other";
			List<string> oShown = new List<string>();
			using (new ModalAnswer(delegate(Form oForm)
			{
				oShown.Add(oForm.GetType().Name);
				return ModalAnswer.gbIsMessage(oForm) ? DialogResult.OK : DialogResult.Cancel;
			}))
				ProgramFixture.goCall(foMain, "OnLoad", EventArgs.Empty);
			Assert.Equal(sFile, Globals.poProject.psFileName);
			Assert.Equal("Test", moRoot().Text);
			Assert.Equal("House", moRoot().Nodes[0].Text);
			Assert.DoesNotContain("frmEditPrjProperties", oShown);
		}

		[Fact]
		public void StartWithoutTheLastProjectAsksForANewOneAndSavesItAs()
		{
			string sFile = foProgram.psRoot + "PRJ/" + Guid.NewGuid() + ".prj";
			// The desktop's last project points at a file that does not exist, so the start asks
			// for a new project.
			Globals.goDesktops.poActive.gWriteString("project", "last", foProgram.psRoot + "PRJ/missing.prj");
			// The properties dialog gets Villa, messages are answered No, and the save dialog gets
			// sFile.
			using (new ModalAnswer(delegate(Form oForm) { return oForm is frmEditPrjProperties ? meProperties(oForm) : mAnswer(DialogResult.No, sFile)(oForm); }))
				ProgramFixture.goCall(foMain, "OnLoad", EventArgs.Empty);
			Assert.Equal(sFile, Globals.poProject.psFileName);
			Assert.Equal("Villa", moRoot().Text);
			// The new project has no topology items.
			Assert.Equal(0, moRoot().Nodes.Count);
			Assert.Equal("Two floors", Globals.poProject.psDescription);
			Assert.Equal("Smart Homes Ltd", Globals.poProject.poInstaller.psName);
			Assert.True(File.Exists(sFile));
		}

		[Fact]
		public void ProjectSavedAndOpenedAgainIsTheSame()
		{
			// Scans the demo devices into the project, then links the remote's button b1 to the
			// switch's out part with a copy of the onoff function.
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
			// Save As gets the new file name, and messages are answered Yes.
			using (new ModalAnswer(mAnswer(DialogResult.Yes, sFile)))
				mClick("miProjectSaveAs");
			using (new ModalAnswer(ModalAnswer.geDisconnect))
				mClick("miToolsDisconnect");
			// Second is written by a plain save to the same file; Unsaved and the removal of the
			// switch that follow are not saved.
			Globals.poProject.psDescription = "Second";
			mClick("miProjectSave");
			// The topology XML is taken after the save, to compare with what is loaded back.
			string sTopology = Globals.poTopology.gsGetXml();
			Globals.poProject.psDescription = "Unsaved";
			foMain.gbRemoveDevice(oSwitch);
			// Open gets the file in its dialog; other windows are answered as for a disconnect.
			using (new ModalAnswer(delegate(Form oForm) { return ModalAnswer.gbFileDialog(oForm, sFile) ? DialogResult.None : ModalAnswer.geDisconnect(oForm); }))
				mClick("miProjectOpen");

			Assert.Equal(sFile, Globals.poProject.psFileName);
			Assert.Equal("Test", Globals.poProject.psName);
			Assert.Equal("Second", Globals.poProject.psDescription);
			Assert.Equal("Smart Homes Ltd", Globals.poProject.poInstaller.psName);
			Assert.Equal(sTopology, Globals.poTopology.gsGetXml());
			// The removed switch is back: four devices, and one link whose destination is the
			// reloaded switch object.
			Assert.Equal(4, Globals.poDevices.Count);
			Assert.Equal("Remote control1", Globals.poDevices.goDeviceByAddress("zwv", "5").psName);
			DeviceLink oLoaded = (DeviceLink)Assert.Single(Globals.poLinkControler.poList);
			Assert.Same(Globals.poDevices.goDeviceByAddress("zwv", "2"), oLoaded.poDst);
			Assert.Equal("onoff", oLoaded.poFunction.psId);
		}

		[Fact]
		public void DemoScanMakesADemoProjectAndANewRealProjectIsNone()
		{
			// The demo flag is cleared so that only the scan can set it; the reopened project
			// carries it again.
			Globals.poProject.pbDemoProject = false;
			foProgram.gScan();
			using (new ModalAnswer(ModalAnswer.geDisconnect))
				mClick("miToolsDisconnect");
			mClick("miProjectSave");
			// The flag is cleared again before opening, to show that it comes from the file.
			Globals.poProject.pbDemoProject = false;
			using (new ModalAnswer(ModalAnswer.geDisconnect))
				Assert.True(foMain.gbProjectOpen(Globals.poProject.psFileName, null));
			Assert.True(Globals.poProject.pbDemoProject);
			// With demo boot off, a new project is a real one; demo boot is turned back on in
			// finally so later tests keep demo mode.
			Globals.poOptions.pbDemoModeBoot = false;
			try
			{
				using (new ModalAnswer(delegate(Form oForm) { return oForm is frmEditPrjProperties ? meProperties(oForm) : mAnswer(DialogResult.No, null)(oForm); }))
					mClick("miProjectNew");
			}
			finally
			{
				Globals.poOptions.pbDemoModeBoot = true;
			}
			Assert.Equal("Villa", moRoot().Text);
			Assert.False(Globals.poProject.pbDemoProject);
			// The window title reads ExConfig - followed by the project name.
			Assert.Equal("ExConfig - Villa", foMain.Text);
		}

		[Fact]
		public void PropertiesRenameTheProject()
		{
			using (new ModalAnswer(meProperties))
				mClick("miProjectProperties");
			Assert.Equal("Villa", Globals.poProject.psName);
			Assert.Equal("Two floors", Globals.poProject.psDescription);
			Assert.Equal("Smart Homes Ltd", Globals.poProject.poInstaller.psName);
			Assert.Equal("Villa", moRoot().Text);
			Assert.EndsWith(" - Villa", foMain.Text);
		}

		[Fact]
		public void ExitAsksToSaveAChangedProject()
		{
			// The project is marked as changed, so exit has to ask about saving.
			foMain.gProjectChanged();
			ModalAnswer oAnswer;
			using (oAnswer = new ModalAnswer(mAnswer(DialogResult.Cancel, null)))
				mClick("miProjectExit");
			// Cancel at the save question keeps the window open.
			Assert.False(foMain.IsDisposed);
			Assert.Equal("The project has changed. Do you want to save it?", Assert.Single(oAnswer.poMessages));
		}

		[Fact]
		public void TopologyItemIsInsertedAtTheTop()
		{
			// With the root selected, the inserted item goes to the top level as a building, first
			// among the root items.
			foMain.treeData.SelectedNode = moRoot();
			using (new ModalAnswer(delegate(Form oForm) { return meTopologyName(oForm, "Garage"); }))
				mClick("miTopologyInsertItem");
			Assert.Equal("Garage", moRoot().Nodes[0].Text);
			Assert.Equal("building", moItem(moRoot().Nodes[0]).psTopologyDef);
			Assert.Same(moItem(moRoot().Nodes[0]), Globals.poTopology.poRootItems[0]);
		}

		[Fact]
		public void TopologyItemIsRenamed()
		{
			// The first room under House is Kitchen, the item whose GUID is looked up below.
			foMain.treeData.SelectedNode = moHouse().Nodes[0];
			using (new ModalAnswer(delegate(Form oForm) { return meTopologyName(oForm, "Dining room"); }))
				mClick("miTopologyEditItem");
			Assert.Equal("Dining room", moHouse().Nodes[0].Text);
			Assert.Equal("Dining room", Globals.poTopology.goGetTopologyByGuid("b0000000-0000-0000-0000-000000000002").psText);
		}

		[Fact]
		public void TopologyItemIsDeleted()
		{
			foMain.treeData.SelectedNode = moHouse().Nodes[0];
			using (new ModalAnswer(mAnswer(DialogResult.Yes, null)))
				mClick("miTopologyDeleteItem");
			// Only Bath is left, and the Kitchen GUID is gone from the topology.
			Assert.Equal("Bath", Assert.Single(moHouse().Nodes.Cast<TreeNode>()).Text);
			Assert.Null(Globals.poTopology.goGetTopologyByGuid("b0000000-0000-0000-0000-000000000002"));
		}

		[Fact]
		public void TreeExpandsAndCollapsesAll()
		{
			mClick("miTopologyExpandAllItem");
			Assert.True(moHouse().IsExpanded);
			mClick("miTopologyCollapseAllItem");
			Assert.False(moHouse().IsExpanded);
			// Collapsing everything leaves the root selected.
			Assert.Same(moRoot(), foMain.treeData.SelectedNode);
		}

		[Fact]
		public void TopologyItemMovesUpAndDownByKeys()
		{
			foMain.treeData.ExpandAll();
			// Bath, the second room, is selected; Ctrl+Up moves it to first place and Ctrl+Down
			// moves it back, in both the tree and the item's poItems.
			foMain.treeData.SelectedNode = moHouse().Nodes[1];
			foMain.treeData.Focus();
			// The form previews the keys of its controls.
			ProgramFixture.goCall(foMain, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.Up));
			Assert.Equal("Bath", moHouse().Nodes[0].Text);
			Assert.Equal("Bath", moItem(moHouse()).poItems[0].ToString());
			ProgramFixture.goCall(foMain, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.Down));
			Assert.Equal("Kitchen", moHouse().Nodes[0].Text);
			Assert.Equal("Kitchen", moItem(moHouse()).poItems[0].ToString());
		}

		[Fact]
		public void TopologyItemDroppedOnItsSiblingTakesItsPlace()
		{
			foMain.treeData.ExpandAll();
			TreeNode oBath = moHouse().Nodes[1];
			// The drop point lies inside Kitchen's node, so Bath dropped there takes Kitchen's
			// place.
			System.Drawing.Point oDrop = foMain.treeData.PointToScreen(moHouse().Nodes[0].Bounds.Location + new System.Drawing.Size(2, 2));
			ProgramFixture.goCall(foMain.treeData, "OnDragDrop", new DragEventArgs(new DataObject(oBath), 0, oDrop.X, oDrop.Y, DragDropEffects.Move, DragDropEffects.Move));
			Assert.Same(oBath, moHouse().Nodes[0]);
			Assert.Equal("Bath", moItem(moHouse()).poItems[0].ToString());
		}

		[Fact]
		public void TopologySavedAsTemplateIsLoadedWithNewGuids()
		{
			// The topology is saved as a template, then the first room is renamed in both tree and
			// item before the template is loaded again.
			string sFile = foProgram.psRoot + "TPL/" + Guid.NewGuid() + ".tpl";
			using (new ModalAnswer(mAnswer(DialogResult.Yes, sFile)))
				mClick("miTopologySaveAsTopologyTplItem");
			moHouse().Nodes[0].Text = moItem(moHouse().Nodes[0]).psText = "Changed";
			using (new ModalAnswer(mAnswer(DialogResult.Yes, sFile)))
				mClick("miTopologyOpenTopologyTplItem");
			Assert.Equal("Kitchen", moHouse().Nodes[0].Text);
			Assert.Equal("Kitchen", moItem(moHouse()).poItems[0].ToString());
			// Loading replaces the renamed room with the template's Kitchen, which gets a new
			// GUID.
			Assert.NotEqual("b0000000-0000-0000-0000-000000000002", moItem(moHouse().Nodes[0]).psGuid);
		}

		[Fact]
		public void TemplateOverATypesMaximumCountIsRefused()
		{
			string sFile = foProgram.psRoot + "TPL/" + Guid.NewGuid() + ".tpl";
			// Eleven buildings in one template.
			File.WriteAllText(sFile, "<topology_template>" + string.Concat(Enumerable.Repeat("<building name=\"B\"/>", 11)) + "</topology_template>");
			ModalAnswer oAnswer;
			using (oAnswer = new ModalAnswer(mAnswer(DialogResult.Yes, sFile)))
				mClick("miTopologyOpenTopologyTplItem");
			// The second message names the limit of 10 buildings; the template is not applied, so
			// only House remains.
			Assert.Equal("Topology type [building] exceeds its maximum count [10]!", (string)oAnswer.poMessages[1]);
			Assert.Equal("House", Assert.Single(Globals.poTopology.poRootItems).ToString());
			Assert.Equal("House", Assert.Single(moRoot().Nodes.Cast<TreeNode>()).Text);
		}

		[Fact]
		public void PagesAreSwitchedByMenuAndNavigator()
		{
			// Page names and their detail form fields, in the same order.
			string[] asPages = { "Device", "Links", "Users", "Diagnostic", "GlobalLog" };
			string[] asDetails = { "fofrmDeviceViews", "fofrmDetailLink", "fofrmDetailUser", "fofrmDetailDiagnostic", "fofrmDetailGlobalLog" };
			for (int i = 0; i < asPages.Length; i++)
			{
				using (new ModalAnswer(mAnswer(DialogResult.Yes, null)))
					mClick("miViewActualMode" + asPages[i]);
				for (int j = 0; j < asPages.Length; j++)
					Assert.Equal(i == j || i == 1 && j == 0, ((Control)ProgramFixture.goField(moField(asDetails[j]), "pnlContainer")).Visible);
				// The topology tree shows on the Device and Links pages only.
				Assert.Equal(i < 2, foMain.treeData.Visible);
			}
			ListView oNavigator = (ListView)moField("lvNavigator");
			// Selecting the navigator's first item goes back to the devices page.
			oNavigator.Items[0].Selected = true;
			Assert.True(foProgram.poDeviceViews.pnlContainer.Visible);
			Assert.False(((Control)ProgramFixture.goField(moField("fofrmDetailGlobalLog"), "pnlContainer")).Visible);
		}

		[Fact]
		public void LinksPageLooksTheSameFromEveryPage()
		{
			Control oDiagram = (Control)ProgramFixture.goField(moField("fofrmDetailLink"), "ddcLink");
			Control oLists = (Control)moField("pnlDeviceViews");
			List<string> oSeen = new List<string>();
			foreach (string sFrom in new string[] { "Device", "Users", "Diagnostic", "GlobalLog" })
			{
				// Each start page is opened first, then Links; the device list panel and the
				// diagram must end with the same bounds every time, and the diagram taller than
				// 100 pixels.
				mClick("miViewActualMode" + sFrom);
				using (new ModalAnswer(mAnswer(DialogResult.Yes, null)))
					mClick("miViewActualModeLinks");
				Assert.True(oDiagram.Height > 100, sFrom);
				oSeen.Add(oLists.Bounds.ToString() + oDiagram.Bounds);
			}
			// One distinct bounds text means the layout did not depend on the page the user came
			// from.
			Assert.Single(oSeen.Distinct());
		}

		[Fact]
		public void TreeAndNavigatorAreHiddenAndShownAgain()
		{
			Control oNavigator = (Control)moField("lvNavigator");
			// Each menu item toggles: the first pair hides the tree and navigator and stores
			// false, the second pair shows them again and stores true.
			mClick("miViewShowTopologyTree");
			mClick("miViewShowModeList");
			Assert.False(foMain.treeData.Visible);
			Assert.False(oNavigator.Visible);
			Assert.False(Globals.goDesktops.poActive.gbReadBoolean("mainview", "showtree", true));
			mClick("miViewShowTopologyTree");
			mClick("miViewShowModeList");
			Assert.True(foMain.treeData.Visible);
			Assert.True(oNavigator.Visible);
			Assert.True(Globals.goDesktops.poActive.gbReadBoolean("mainview", "showmodelist", false));
		}

		[Fact]
		public void ResetLayoutsGivesTheDeviceListItsColumns()
		{
			ListView oDevices = foProgram.poDeviceViews.lvwDevices;
			// The column is narrowed and the view changed, so the reset must restore a width of
			// 117 and the Details view.
			oDevices.Columns[0].Width = 10;
			oDevices.View = View.List;
			mClick("miViewResetLayouts");
			Assert.Equal(117, oDevices.Columns[0].Width);
			Assert.Equal(View.Details, oDevices.View);
		}

		/// <summary>
		/// Options of the program's page and of the handler's set in the dialog, OK pressed: read back
		/// from the desktop after the Tips window, which saves the program's options, has closed.
		/// </summary>
		[Fact]
		public void OptionsAreSavedWithOKAndKept()
		{
			ZWV.CZWVGlobals oGlobals = ZWV.CZWVGlobals.poInstance;
			// The current handler options are kept so their inverses can be set and the originals
			// restored in finally; bInside records whether every button fits inside its panel and
			// the form.
			bool bLegend = oGlobals.poDiagnosticOptions.pbDisplayNrInLegend, bLock = oGlobals.pbAutoLockDevice, bInside = true;
			try
			{
				using (new ModalAnswer(delegate(Form oForm)
				{
					CheckBox oLegend = (CheckBox)oForm.Controls.Find("cbDiagDisplayQualityNrLegend", true)[0];
					// Once the legend box differs from its start value, the dialog has already
					// been filled, so it is left alone.
					if (oLegend.Checked != bLegend) return DialogResult.None;
					oLegend.Checked = !bLegend;
					((CheckBox)oForm.Controls.Find("cbAutoLock", true)[0]).Checked = !bLock;
					((CheckBox)oForm.Controls.Find("cbDemoMode", true)[0]).Checked = false;
					((ComboBox)oForm.Controls.Find("cmbLinkWidth", true)[0]).SelectedIndex = 1;
					((CheckBox)oForm.Controls.Find("cbShowFunctionNameAboveLink", true)[0]).Checked = false;
					((NumericUpDown)oForm.Controls.Find("nudPartWrapPixelText", true)[0]).Value = 300;
					// Buttons one level down inside the form's panels are checked for fit; OK is
					// clicked through BeginInvoke, so the click runs after this answer returns.
					foreach (Control oPanel in oForm.Controls)
						foreach (Control oButton in oPanel.Controls)
							if (oButton is Button)
							{
								bInside &= oButton.Right <= oPanel.ClientSize.Width && oPanel.Right <= oForm.ClientSize.Width;
								if (oButton.Text == "OK") oForm.BeginInvoke((MethodInvoker)((Button)oButton).PerformClick);
							}
					return DialogResult.None;
				}))
					mClick("miToolsOption");
				using (new ModalAnswer(mAnswer(DialogResult.OK, null)))
					mClick("miHelpTips");
				Desktop oDesktop = Globals.goDesktops.poActive;
				// Fresh Options and handler globals are loaded from the desktop, so the values
				// come from what was stored and not from the live objects.
				Options oOptions = new Options();
				oOptions.gLoadDesktop(oDesktop);
				ZWV.CZWVGlobals oRead = new ZWV.CZWVGlobals();
				oRead.gLoadDesktop(oDesktop);
				Assert.True(bInside);
				// Index 1 of the link width combo is stored by name as elwThin, and the live
				// diagram's width becomes 1.
				Assert.Equal(new object[] { !bLegend, !bLock, false, 300, "elwThin", false },
					new object[] { oRead.poDiagnosticOptions.pbDisplayNrInLegend, oRead.pbAutoLockDevice, oOptions.pbDemoMode, oOptions.piPartWrapTextPixels,
					oDesktop.gsReadString("diagramlinkstyle", "linkwidth", null), oDesktop.gbReadBoolean("diagramlinkstyle", "showfunctionnameabovelink", true) });
				Assert.Equal(1f, ProgramFixture.goField(ProgramFixture.goField(moField("fofrmDetailLink"), "ddcLink"), "ffLinkWidth"));
			}
			finally
			{
				// The global options changed through the dialog are put back, so later tests see
				// the defaults.
				oGlobals.poDiagnosticOptions.pbDisplayNrInLegend = bLegend;
				oGlobals.pbAutoLockDevice = bLock;
				Globals.poOptions.pbDemoMode = true;
				Globals.poOptions.piPartWrapTextPixels = Options.ciPartWrapTextPixel;
				DiagramOptions.peLinkWidth = DiagramOptions.ceLinkWidth;
				DiagramOptions.pbShowFunctionNameAboveLink = DiagramOptions.cbShowFunctionNameAboveLink;
			}
		}

		[Fact]
		public void HelpMenuShowsTipsAndAboutAndNamesAMissingHelpFile()
		{
			List<string> oShown = new List<string>();
			ModalAnswer oAnswer;
			using (oAnswer = new ModalAnswer(delegate(Form oForm)
			{
				oShown.Add(oForm is frmAbout ? oForm.Controls.Find("lblVersion", true)[0].Text : oForm.GetType().Name);
				return DialogResult.OK;
			}))
			{
				// Help raises a message box for its missing file; Tips and About follow, and for
				// About its version label is recorded instead of its type name.
				mClick("miHelpHelp");
				mClick("miHelpTips");
				mClick("miHelpAbout");
			}
			Assert.Equal(new string[] { "MessageBoxForm", "frmTips", Globals.psViewAppVersion }, oShown);
			// The message names the help file path under the install root.
			Assert.Equal("File doesn't exist [" + foProgram.psRoot + "HLP\\ExConfig.chm].", Assert.Single(oAnswer.poMessages));
		}

		[Fact]
		public void DemoProjectIsRefusedInRealMode()
		{
			string sFile = Globals.poProject.psFileName;
			string sErrors = null;
			// With demo boot off, the current demo project cannot be opened; demo boot is turned
			// back on in finally.
			Globals.poOptions.pbDemoModeBoot = false;
			try
			{
				using (new ModalAnswer(delegate(Form oForm)
				{
					// The error window's text box holds the full error text, which is captured for
					// the assert.
					if (oForm is Quabemex.frmMessage) sErrors = oForm.Controls.Find("memText", true)[0].Text;
					return DialogResult.OK;
				}))
					Assert.False(foMain.gbProjectOpen(sFile, null));
			}
			finally
			{
				Globals.poOptions.pbDemoModeBoot = true;
			}
			Assert.Equal("[" + sFile + "]\r\nA demo project cannot be opened in real mode.\r\n\r\n", sErrors);
			// A refused open leaves no project file and an empty topology.
			Assert.Null(Globals.poProject.psFileName);
			Assert.Empty(Globals.poTopology.poRootItems);
		}

		[Fact]
		public void CorruptAccessFileStopsTheLogin()
		{
			string sAccess = foProgram.psRoot + "SYS/access.sys";
			string sContent = File.ReadAllText(sAccess);
			// The access file is cut off mid-element so it no longer parses; the original text is
			// written back in finally.
			File.WriteAllText(sAccess, "<users><user login=\"admin\"");
			string[] asLogin = null;
			ModalAnswer oAnswer;
			// The list's Application.Exit asks the open main window too, which stays when its
			// changed project is not given up.
			foMain.gProjectChanged();
			try
			{
				// Cancel also answers the main window's save question, so the window stays open.
				using (oAnswer = new ModalAnswer(mAnswer(DialogResult.Cancel, null)))
					Login.gGetLoginList(out asLogin);
			}
			finally
			{
				File.WriteAllText(sAccess, sContent);
			}
			// The login list comes back null, and the first message names the corrupt file.
			Assert.Null(asLogin);
			Assert.StartsWith("XML file [" + foProgram.psRoot + "SYS\\access.sys] is corrupted.", (string)oAnswer.poMessages[0]);
			Assert.False(foMain.IsDisposed);
		}
	}
}
