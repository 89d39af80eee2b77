/*
 * Drives the device jobs and device-definition loading through the running program.
 * DeviceJobsTests gets a freshly scanned demo project from the shared ProgramFixture in its
 * constructor. It then runs menu handlers by name through ProgramFixture.gInvoke, while a
 * ModalAnswer delegate receives each modal window the job opens, fills its controls and presses
 * its buttons. Results are read back from Globals and from the device objects.
 * DeviceDefinitionTests writes a one-device DVC file into a temp folder, loads it through
 * DeviceDefs.gLoad and expects an error text and no registered type.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Briritor.Data;
using Devices;
using Xunit;

namespace ExConfig.Tests
{
	/// <summary>
	/// The device jobs run as the program's menus run them, each on a new project into which the
	/// demo network was scanned: Switch1 (address 2), Dimmer1 (3), Motion sensor1 (4) and Remote
	/// control1 (5).
	/// </summary>
	[Collection("Program")]
	public class DeviceJobsTests
	{
		/// <summary>
		/// The fixture is shared by the Program collection, so Globals and the open windows carry
		/// over from test to test.
		/// </summary>
		private ProgramFixture foProgram;

		public DeviceJobsTests(ProgramFixture oProgram)
		{
			foProgram = oProgram;
			// xUnit builds the class again for each test, so every test starts from its own
			// freshly scanned demo project.
			foProgram.gNewScannedProject();
		}

		private static Device moDevice(string sAddress)
		{
			// Looks a device up by system "zwv" and address text; the delete test expects null
			// here once the device is gone.
			return Globals.poDevices.goDeviceByAddress("zwv", sAddress);
		}

		[Fact]
		public void ScanInDemoModeAddsTheFoundDevices()
		{
			Assert.Equal(4, Globals.poDevices.Count);
			Assert.Equal(4, foProgram.poDeviceViews.lvwDevices.Items.Count);
			Assert.Equal("Switch1", moDevice("2").psName);
			Assert.IsType<CZWaveDevice>(moDevice("5"));
			Assert.IsType<CZWaveDevicePart>(moDevice("5").poDeviceParts["scene1"]);
			// The battery-powered motion sensor (address 4) is marked as needing an update right
			// after the scan.
			Assert.True(moDevice("4").pbUpdateNeeded);
			// The mains devices join the diagnostic matrix that links are counted in.
			Assert.True(Devices.Diagnostic.DiagnosticData.poDiagDevices.giIndexOf(moDevice("2")) >= 0);
		}

		[Fact]
		public void EditedParameterIsKeptAfterSaveAndOpen()
		{
			// The answer picks the first location, types 20 into the minlevel parameter control
			// and presses OK.
			using (new ModalAnswer(delegate(Form oForm)
			{
				((ComboBox)oForm.Controls.Find("cmbLocation", true)[0]).SelectedIndex = 0;
				ModalAnswer.goParamControl(oForm, "minlevel").Text = "20";
				ModalAnswer.gClick(oForm, "btnOK");
				return DialogResult.None;
			}))
				Assert.True(moDevice("3").gbEdit(new CDeviceEditorCfg(false, false)));
			// The project is saved, disconnected and opened again from its own file name, so the
			// asserted value must come back from the file.
			Assert.True(foProgram.poMain.gbProjectSave(null));
			// geDisconnect answers the windows that the disconnect and the reopen raise.
			using (new ModalAnswer(ModalAnswer.geDisconnect))
			{
				ProgramFixture.gInvoke(foProgram.poMain, "miToolsDisconnect_Click");
				Assert.True(foProgram.poMain.gbProjectOpen(Globals.poProject.psFileName, null));
			}
			Assert.Equal("20", moDevice("3").poUsedParams["minlevel"].psValue);
		}

		[Fact]
		public void ProgrammingOrderIsSetInItsDialog()
		{
			Device oRemote = moDevice("5");
			int iOrder = oRemote.piProgramOrder;
			bool bDone = false;
			using (new ModalAnswer(delegate(Form oForm)
			{
				// bDone makes the answer act only on the first window; any later window gets
				// DialogResult.None.
				if (bDone) return DialogResult.None;
				bDone = true;
				// Only the remote's row is selected, matched by the device held in each item's
				// Tag.
				foreach (ListViewItem oItem in ((ListView)oForm.Controls.Find("lvwDevices", true)[0]).Items)
					oItem.Selected = oItem.Tag == oRemote;
				ModalAnswer.gClick(oForm, "btnUp");
				ModalAnswer.gClick(oForm, "btnOK");
				return DialogResult.None;
			}))
				ProgramFixture.gInvoke(foProgram.poDeviceViews, "miDeviceSetOrder_Click");
			// One step up lowers the remote's order by one, and the motion sensor now holds the
			// remote's old order.
			Assert.Equal(iOrder - 1, oRemote.piProgramOrder);
			Assert.Equal(iOrder, moDevice("4").piProgramOrder);
		}

		[Fact]
		public void PartIsPlacedInTheTopologyByMenu()
		{
			Device oSwitch = moDevice("2");
			// The switch's parts are listed and the first one is selected, so the position menu
			// acts on that part.
			foProgram.poDeviceViews.gDisplayParts(foProgram.poDeviceViews.lvwDeviceParts, oSwitch);
			foProgram.poDeviceViews.lvwDeviceParts.Items[0].Selected = true;
			using (new ModalAnswer(delegate(Form oForm)
			{
				TreeView oTree = (TreeView)oForm.Controls.Find("treeTopology", true)[0];
				// The first child of the first top node is chosen; the assert below expects that
				// item's GUID on the switch's out part.
				oTree.SelectedNode = oTree.Nodes[0].Nodes[0];
				ModalAnswer.gClick(oForm, "btnOK");
				return DialogResult.None;
			}))
				ProgramFixture.gInvoke(foProgram.poDeviceViews, "miPartsPosition_Click");
			Assert.Equal("b0000000-0000-0000-0000-000000000002", oSwitch.poDeviceParts["out"].psLogicalLocation);
		}

		[Fact]
		public void StepByStepScanOpensTheEditorOfEachFoundDevice()
		{
			ArrayList oEdited = new ArrayList();
			// Step-by-step scan is a global option, so it is turned off again right after the
			// scan.
			Globals.poOptions.pbStepByStepScan = true;
			using (new ModalAnswer(delegate(Form oForm)
			{
				// The scan's handler window is left alone, and each device editor is answered only
				// once, keyed by its title.
				if (oForm is frmHandler || oEdited.Contains(oForm.Text)) return DialogResult.None;
				oEdited.Add(oForm.Text);
				((ComboBox)oForm.Controls.Find("cmbLocation", true)[0]).SelectedIndex = 1;
				ModalAnswer.gClick(oForm, "btnOK");
				return DialogResult.None;
			}))
			{
				// The sensor is removed first so that the rescan finds it as new; the asserts
				// expect its editor to be the only one opened.
				foProgram.poMain.gbRemoveDevice(moDevice("4"));
				ProgramFixture.gInvoke(foProgram.poMain, "miToolsScanDevices_Click");
			}
			Globals.poOptions.pbStepByStepScan = false;
			Assert.Equal("Device Properties [Motion sensor1]", Assert.Single(oEdited));
			// The location picked at index 1 in that editor is stored as the sensor's location.
			Assert.Equal("b0000000-0000-0000-0000-000000000002", moDevice("4").psLocation);
		}

		[Fact]
		public void ProgramSelectedProgramsThoseDevicesOnly()
		{
			// Only the dimmer is selected; the handler window runs on its own and every other
			// window is answered Yes.
			foProgram.gSelect(moDevice("3"));
			using (new ModalAnswer(delegate(Form oForm) { return oForm is frmHandler ? DialogResult.None : DialogResult.Yes; }))
				ProgramFixture.gInvoke(foProgram.poDeviceViews, "miDeviceProgramSelected_Click");
			// Programming clears the dimmer's update flag, while the unselected switch keeps its
			// own flag.
			Assert.False(moDevice("3").pbUpdateNeeded);
			Assert.True(moDevice("2").pbUpdateNeeded);
		}

		[Fact]
		public void DeleteRemovesTheDeviceFromNetworkAndProject()
		{
			foProgram.gSelect(moDevice("4"));
			using (new ModalAnswer(delegate(Form oForm) { return oForm is frmHandler ? DialogResult.None : DialogResult.Yes; }))
				ProgramFixture.gInvoke(foProgram.poMain, "miToolsDeleteDevice_Click");
			// The lookup returns null once the sensor is gone, and the count drops from 4 to 3.
			Assert.Null(moDevice("4"));
			Assert.Equal(3, Globals.poDevices.Count);
		}

		[Fact]
		public void DeviceThatMustStayIsNotDeleted()
		{
			// dtNever marks the switch as a device that must not be deleted.
			moDevice("2").peDeleteTerm = DeleteTerm.dtNever;
			foProgram.gSelect(moDevice("2"));
			ModalAnswer oAnswer;
			using (oAnswer = new ModalAnswer(delegate(Form oForm) { return oForm is frmHandler ? DialogResult.None : DialogResult.Yes; }))
				ProgramFixture.gInvoke(foProgram.poMain, "miToolsDeleteDevice_Click");
			// Two messages are raised, and the second one names the switch that was kept; all four
			// devices remain.
			Assert.Equal(2, oAnswer.poMessages.Count);
			Assert.Contains("Switch1", (string)oAnswer.poMessages[1]);
			Assert.Equal(4, Globals.poDevices.Count);
		}

		[Fact]
		public void LockAndUnlock()
		{
			Device oSwitch = moDevice("2");
			foProgram.gSelect(oSwitch);
			using (new ModalAnswer(delegate(Form oForm) { return oForm is frmHandler ? DialogResult.None : DialogResult.Yes; }))
			{
				// Both calls sit inside the answer, so the confirmation windows of both lock and
				// unlock get Yes.
				ProgramFixture.gInvoke(foProgram.poMain, "miToolsSecurityLock_Click");
				Assert.Equal(TypeDeviceSecurity.eState.ssLocked, oSwitch.prSecurity.peState);
				ProgramFixture.gInvoke(foProgram.poMain, "miToolsSecurityUnlock_Click");
			}
			Assert.Equal(TypeDeviceSecurity.eState.ssUnlocked, oSwitch.prSecurity.peState);
		}

		[Fact]
		public void DeviceMenuCommandRestoresTheDefaults()
		{
			Device oDimmer = moDevice("3");
			// The dimmer is moved away from its defaults (minlevel 50, no flags), so the menu
			// command has something to restore.
			oDimmer.poUsedParams["minlevel"].psValue = "50";
			oDimmer.piFlags = 0;
			foProgram.gSelect(oDimmer);
			// The menu opens with the pointer over the list's items.
			Cursor.Position = foProgram.poDeviceViews.lvwDevices.PointToScreen(new System.Drawing.Point(10, 40));
			ProgramFixture.gInvoke(foProgram.poDeviceViews, "popDevices_Popup");
			// After the Popup handler has run, the private menu is read by reflection and the item
			// whose Tag is a DeviceMenuItem with the defaults id is clicked.
			ContextMenu oMenu = (ContextMenu)typeof(frmDeviceViews).GetField("popDevices", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(foProgram.poDeviceViews);
			foreach (Quabemex.Components.IconMenuItem oItem in oMenu.MenuItems)
				if (oItem.Tag is DeviceMenuItem && ((DeviceMenuItem)oItem.Tag).sId == CZWaveDevice.csMenuDefaults)
					oItem.PerformClick();
			// The defaults put minlevel back to 1 and mark the dimmer for an update.
			Assert.Equal("1", oDimmer.poUsedParams["minlevel"].psValue);
			Assert.True(oDimmer.pbUpdateNeeded);
		}

		[Fact]
		public void DeviceFoundAtAnAddressInUseIsRefused()
		{
			Device oSwitch = moDevice("2");
			ArrayList oInformation = new ArrayList();
			// Information texts from the handler are collected, so the refusal message can be
			// checked.
			CDeviceHandler.EventHandlerInformation pInformation = delegate(string sText, CDeviceHandler.HandlerInfoType eType) { oInformation.Add(sText); };
			Globals.poDeviceHandler.pevInformation += pInformation;
			// A dimmer reported at the switch's address 2 in the zwv system; the third argument of
			// mDoFound is checked afterwards and must still be null.
			object[] aoArgs = new object[] { "<device><type value=\"ZW_DIMMER\"/><system value=\"zwv\"/><address value=\"2\"/></device>", false, null };
			using (frmHandler oHandler = new frmHandler(HandlerMode.hmScan))
				typeof(frmHandler).GetMethod("mDoFound", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oHandler, aoArgs);
			// The handler is detached again because Globals.poDeviceHandler outlives this test.
			Globals.poDeviceHandler.pevInformation -= pInformation;
			Assert.Null(aoArgs[2]);
			// The device at address 2 is still the original switch object.
			Assert.Same(oSwitch, moDevice("2"));
			Assert.Equal("Device address [2] is not unique in [zwv] system.", Assert.Single(oInformation));
		}

		[Fact]
		public void SelectedDeviceShowsItsPartsAndPage()
		{
			// The device info tab is made current first; the timer tick then fills the parts list
			// and the browser page for the selected remote.
			foProgram.poDeviceViews.tbcPages.SelectedTab = (TabPage)typeof(frmDeviceViews).GetField("tabDeviceInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(foProgram.poDeviceViews);
			foProgram.gSelect(moDevice("5"));
			// The timer's Tick handler is called directly instead of waiting for the timer.
			ProgramFixture.gInvoke(foProgram.poDeviceViews, "tmrDisplayParts_Tick");
			Assert.Equal(2, foProgram.poDeviceViews.lvwDeviceParts.Items.Count);
			Control oBrowser = (Control)typeof(frmDeviceViews).GetField("WebBrowser", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(foProgram.poDeviceViews);
			Assert.StartsWith("Remote control\nA battery powered remote control", oBrowser.Controls[0].Text);
		}

		[Fact]
		public void ModuleIsInsertedAndRemoved()
		{
			// scene1 is a module part of the remote: it is renamed to Evening through its editor,
			// then removed through the menu.
			DevicePart oScene = moDevice("5").poDeviceParts["scene1"];
			using (new ModalAnswer(delegate(Form oForm)
			{
				oForm.Controls.Find("edtPartName", true)[0].Text = "Evening";
				ModalAnswer.gClick(oForm, "btnOK");
				return DialogResult.None;
			}))
				Assert.True(oScene.gbEdit(new CDevicePartEditorCfg(false, true)));
			Assert.Equal("Evening", oScene.psName);
			foProgram.poDeviceViews.gDisplayParts(foProgram.poDeviceViews.lvwDeviceParts, moDevice("5"));
			foreach (ListViewItem oItem in foProgram.poDeviceViews.lvwDeviceParts.Items)
				oItem.Selected = oItem.Tag == oScene;
			using (new ModalAnswer(delegate(Form oForm) { return DialogResult.Yes; }))
				ProgramFixture.gInvoke(foProgram.poDeviceViews, "miFBlockRemove_Click");
			Assert.False(oScene.gbIsAliveModule());
		}

		[Fact]
		public void PartEditorKeepsTheEnteredValue()
		{
			DevicePart oButton = moDevice("5").poDeviceParts["b1"];
			using (new ModalAnswer(delegate(Form oForm)
			{
				ModalAnswer.goParamControl(oForm, "label").Text = "Door";
				ModalAnswer.gClick(oForm, "btnOK");
				return DialogResult.None;
			}))
				Assert.True(oButton.gbEdit(new CDevicePartEditorCfg(false, false)));
			Assert.Equal("Door", oButton.poUsedParams["label"].psValue);
		}

		[Fact]
		public void RediscoveryRunsOnTheBatteryDevices()
		{
			// The routing entry from 5 to 3 and the sensor's handler-executed flag are cleared
			// first, so the effect of the rediscovery on both can be seen.
			CZWaveCommonHandler.gSetRoutingTable(5, 3, false);
			moDevice("4").pbHandlerExecuted = false;
			using (new ModalAnswer(delegate(Form oForm) { return oForm is frmHandler ? DialogResult.None : DialogResult.Yes; }))
				ProgramFixture.gInvoke(foProgram.poMain, "mDoRediscovery");
			Assert.True(moDevice("4").pbHandlerExecuted);
			// Rediscovery also clears the sensor's DiscoverDevice flag and sets the cleared
			// routing entry again, while the mains switch is not performed.
			Assert.False(moDevice("4").gbCheckFlags((int)DeviceModeFlags.DiscoverDevice));
			Assert.True(CZWaveCommonHandler.gbGetRoutingTable(5, 3));
			Assert.False(moDevice("2").pbHandlerPerform);
		}

		[Fact]
		public void DeviceMovedToTheWastebasketIsRestored()
		{
			Device oSensor = moDevice("4");
			// The handler's private static device view is read by reflection.
			ZWV.frmZwvModeDevice oView = (ZWV.frmZwvModeDevice)typeof(CZWaveCommonHandler).GetField("foDeviceView", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			using (new ModalAnswer(delegate(Form oForm) { return oForm is ZWV.frmZWVHandler ? DialogResult.None : DialogResult.Yes; }))
			{
				oView.gIgnoreDevice(oSensor);
				Assert.True(oSensor.pbIgnore);
				// An ignored device leaves the diagnostic device list (its index is below 0) and
				// joins it again once it is restored.
				Assert.True(Devices.Diagnostic.DiagnosticData.poDiagDevices.giIndexOf(oSensor) < 0);
				// The wastebasket list is shown so the sensor's row can be selected there; it is
				// hidden again afterwards.
				oView.gBasketVisible(true);
				foreach (ListViewItem oItem in oView.lvwBasketDevices.Items)
					oItem.Selected = oItem.Tag == oSensor;
				ProgramFixture.gInvoke(oView, "miDeviceRestoreIgnore_Click");
			}
			oView.gBasketVisible(false);
			Assert.False(oSensor.pbIgnore);
			Assert.True(Devices.Diagnostic.DiagnosticData.poDiagDevices.giIndexOf(oSensor) >= 0);
		}

		[Fact]
		public void PartsOfDraggedDevicesArePlacedInTheTopology()
		{
			TreeView oTree = foProgram.poMain.treeData;
			oTree.ExpandAll();
			// A DeviceList holding only the switch is used as the dragged data.
			DeviceList oDevices = new DeviceList(false);
			oDevices.Add(moDevice("2"));
			// Before the drop, the switch's out part is not yet in that location.
			Assert.NotEqual("b0000000-0000-0000-0000-000000000002", moDevice("2").poDeviceParts["out"].psLogicalLocation);
			// The point lies two pixels inside the third-level node; it is converted to screen
			// terms because DragEventArgs carries screen coordinates.
			System.Drawing.Point oDrop = oTree.PointToScreen(oTree.Nodes[0].Nodes[0].Nodes[0].Bounds.Location + new System.Drawing.Size(2, 2));
			using (new ModalAnswer(delegate(Form oForm) { return DialogResult.Yes; }))
				ProgramFixture.goCall(oTree, "OnDragDrop", new DragEventArgs(new DataObject(oDevices), 0, oDrop.X, oDrop.Y, DragDropEffects.Move, DragDropEffects.Move));
			Assert.Equal("b0000000-0000-0000-0000-000000000002", moDevice("2").poDeviceParts["out"].psLogicalLocation);
		}

		[Fact]
		public void ValueOutsideItsRangeIsRefused()
		{
			ModalAnswer oAnswer;
			using (oAnswer = new ModalAnswer(delegate(Form oForm)
			{
				if (ModalAnswer.gbIsMessage(oForm)) return DialogResult.OK;
				// After the range message, the editor comes up again still holding 200; cancelling
				// it then makes gbEdit return false.
				if (ModalAnswer.goParamControl(oForm, "minlevel").Text == "200") return DialogResult.Cancel;
				((ComboBox)oForm.Controls.Find("cmbLocation", true)[0]).SelectedIndex = 0;
				ModalAnswer.goParamControl(oForm, "minlevel").Text = "200";
				ModalAnswer.gClick(oForm, "btnOK");
				return DialogResult.None;
			}))
				Assert.False(moDevice("3").gbEdit(new CDeviceEditorCfg(false, false)));
			// The single message names the field and its range of 1-99, and the stored value stays
			// at its default of 1.
			Assert.Equal("Value in field [Lowest level (%)] is out of parameter range [1-99]!", Assert.Single(oAnswer.poMessages));
			Assert.Equal("1", moDevice("3").poUsedParams["minlevel"].psValue);
		}
	}

	/// <summary>
	/// The rules that a device definition must keep, checked as gInit loads the DVC folder.
	/// </summary>
	[Collection("Program")]
	public class DeviceDefinitionTests : IUpdateStartupInfo
	{
		public DeviceDefinitionTests(ProgramFixture oProgram)
		{
		}

		public void gUpdateStartUpInfo(string sText)
		{
		}

		/// <summary>
		/// Writes one DVC file with the given device type, required major app version and parameter
		/// type into a new temp folder, loads that folder and returns the collected error text.
		/// </summary>
		private string msLoad(string sType, string sMajor, string sParameterType)
		{
			string sDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + "/";
			Directory.CreateDirectory(sDir);
			// &gt;= is the XML-escaped form of >=, so the file asks for an app version of at least
			// sMajor.0.
			File.WriteAllText(sDir + "test.dvc", "<dvc version=\"1.0\"><appchecks><appcheck compare=\"&gt;=\" major=\"" + sMajor + "\" minor=\"0\"/></appchecks>" +
				"<parameters><parameter id=\"p\" type=\"" + sParameterType + "\"><name value=\"P\"/></parameter></parameters><device><type value=\"" + sType + "\"/></device></dvc>");
			string sErrors = "";
			DeviceDefs.gLoad("", this, sDir, ref sErrors);
			// A refused file must not register its device type.
			Assert.Null(DeviceDefs.goDeviceByTypeString(sType));
			return sErrors;
		}

		[Fact]
		public void DvcForALaterProgramIsRefused()
		{
			Assert.Contains("The DVC file is not designed for this application version!", msLoad("ZW_LATER", "99", "Int"));
		}

		[Fact]
		public void DvcWithAnUnknownParameterTypeIsRefused()
		{
			// Major 0 passes the version check, so the refusal comes from the parameter type Nope
			// alone.
			Assert.Contains("Unknown parameter type [Nope]!", msLoad("ZW_NOPE", "0", "Nope"));
		}
	}
}
