/*
 * Drives the links and diagnostic pages of the running program. LinksProject builds a project XML
 * with four devices in one room, loads it through the main form's private mbProjectLoad, and
 * selects the room in the tree. Every step runs inside goAnswered, so message boxes are answered
 * Yes and other dialogs go to a callback. LinksTests and DiagnosticsTests share the "Program"
 * fixture and reopen the project in their constructors, so each test starts from the same freshly
 * loaded devices, links and diagnostic data in Globals and DiagnosticData. DiagnosticsTests
 * measures against the connected handler and disconnects again in Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Briritor.Diagram;
using Devices;
using Devices.Diagnostic;
using Xunit;

namespace ExConfig.Tests
{
	/// <summary>
	/// The links and diagnostic pages of the started program (ProgramFixture), on a project of a
	/// switch (address 2), a dimmer (3), a battery sensor (4) and a remote (5) with its first
	/// scene module, each part in the room Kitchen, which the tree selects.
	/// </summary>
	static class LinksProject
	{
		/// <summary>
		/// The same room guid is written into the topology, each device's location and each part's
		/// location, which ties all parts to Kitchen.
		/// </summary>
		private const string csRoom = "00000000-0000-0000-0000-0000000000a2";

		public static frmDetailLink goOpen(ProgramFixture oProgram)
		{
			// A handler left connected is disconnected through frmHandler before the project is
			// replaced.
			if (Globals.poDeviceHandler.pbConnected)
				goAnswered(() => new frmHandler(HandlerMode.hmDisconnect).gbShowDialog());
			string sDevices = "";
			// Each entry is "type partid power"; entry i gets address i + 2 and a guid ending in
			// that digit, so the switch is 2, the dimmer 3, the sensor 4 and the remote 5.
			string[] asDevices = { "ZW_SWITCH out AC", "ZW_DIMMER out AC", "ZW_SENSOR in DC", "ZW_REMOTE b1 DC" };
			for (int i = 0; i < asDevices.Length; i++)
			{
				string[] asDevice = asDevices[i].Split(' ');
				// Format arguments: {0} type, also used as the name; {1} address; {2} part id; {3}
				// power; {4} room guid; {5} an extra scene1 part, added only for the remote (i ==
				// 3).
				sDevices += string.Format("<device type=\"{0}\" name=\"{0}\" guid=\"00000000-0000-0000-0000-00000000000{1}\" address=\"{1}\" system=\"zwv\" power=\"{3}\"><data><location>{4}</location></data><parts><part partid=\"{2}\" location=\"{4}\"/>{5}</parts></device>",
					asDevice[0], i + 2, asDevice[1], asDevice[2], csRoom, i == 3 ? "<part partid=\"scene1\" name=\"Scene 1\" location=\"" + csRoom + "\"/>" : "");
			}
			string sProject = "<project version=\"1.3\"><properties><network><id value=\"\"/></network><projectproperties><name value=\"Links\" demoproject=\"1\"/></projectproperties></properties>"
				+ "<topology><building name=\"House\" guid=\"00000000-0000-0000-0000-0000000000a1\"><room name=\"Kitchen\" guid=\"" + csRoom + "\"/></building></topology>"
				+ "<devices>" + sDevices + "</devices><links/><positions/><diagnostic/><handlers><zwv version=\"1.0\"/></handlers></project>";
			// The XML is passed as the first argument with no file name; gSaveAndOpen instead
			// passes only the file as the second argument.
			goAnswered(() => ProgramFixture.goCall(oProgram.poMain, "mbProjectLoad", sProject, null, null));
			return goShowRoom(oProgram);
		}

		/// <summary>
		/// The links page, and the room selected in the tree, which shows it in the diagram.
		/// </summary>
		public static frmDetailLink goShowRoom(ProgramFixture oProgram)
		{
			goAnswered(() => ProgramFixture.gInvoke(oProgram.poMain, "miViewActualModeLinks_Click"));
			// Three levels below the first root is the Kitchen node, and selecting it makes the
			// diagram show that room.
			oProgram.poMain.treeData.SelectedNode = oProgram.poMain.treeData.Nodes[0].Nodes[0].Nodes[0];
			return (frmDetailLink)ProgramFixture.goField(oProgram.poMain, "fofrmDetailLink");
		}

		public static void gSaveAndOpen(ProgramFixture oProgram)
		{
			// A new guid file name under PRJ keeps each save from overwriting an earlier one.
			string sFile = oProgram.psRoot + "PRJ/" + Guid.NewGuid() + ".prj";
			goAnswered(() => ProgramFixture.goCall(oProgram.poMain, "mProjectSave", sFile, null));
			goAnswered(() => ProgramFixture.goCall(oProgram.poMain, "mbProjectLoad", null, sFile, null));
			// After reloading, the view and the room selection are set again, since the tree has
			// been rebuilt from the file.
			goShowRoom(oProgram);
		}

		public static DevicePart goPart(int iAddress)
		{
			// The part id is picked by address - 2 from the same order as asDevices, so address 4
			// gives index 2, "in". Any address outside 2 to 5 throws IndexOutOfRangeException.
			return Globals.poDevices.goDeviceByAddress("zwv", iAddress.ToString()).poDeviceParts[new string[] { "out", "out", "in", "b1" }[iAddress - 2]];
		}

		public static void gSet(object o, string sField, object oValue)
		{
			// Only a non-public instance field declared on the runtime type is found; an unknown
			// name gives null, and SetValue then throws NullReferenceException.
			o.GetType().GetField(sField, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, oValue);
		}

		/// <summary>
		/// Runs oAction; message boxes are answered Yes and their texts returned, other dialogs
		/// go to pAnswer.
		/// </summary>
		public static List<string> goAnswered(Action oAction, Action<Form> pAnswer = null)
		{
			ModalAnswer oAnswer = new ModalAnswer(delegate(Form oForm)
			{
				if (ModalAnswer.gbIsMessage(oForm)) return DialogResult.Yes;
				if (pAnswer != null) pAnswer(oForm);
				return DialogResult.None;
			});
			// Disposing the ModalAnswer right after oAction ends the answering even if oAction
			// throws.
			using (oAnswer)
				oAction();
			// The texts of the answered message boxes are returned in the order they appeared.
			return oAnswer.poMessages.Cast<string>().ToList();
		}

		/// <summary>
		/// OK on each dialog other than the measurement progress, which closes itself.
		/// </summary>
		public static void gOK(Form oForm)
		{
			if (!(oForm is frmMeasureProgress))
				oForm.AcceptButton.PerformClick();
		}
	}

	[Collection("Program")]
	public class LinksTests
	{
		private ProgramFixture foProgram;
		private frmDetailLink foLinks;

		public LinksTests(ProgramFixture oProgram)
		{
			foProgram = oProgram;
			// xUnit builds the class once per test, so every test reloads the project and starts
			// with no links.
			foLinks = LinksProject.goOpen(oProgram);
		}

		private DeviceDiagramControl moDiagram()
		{
			return (DeviceDiagramControl)ProgramFixture.goField(foLinks, "ddcLink");
		}

		private List<string> moLink(int iSrc, int iDst)
		{
			return moLink(LinksProject.goPart(iSrc), LinksProject.goPart(iDst));
		}

		private List<string> moLink(DevicePart oSrc, DevicePart oDst)
		{
			// Calls the diagram's link handler directly, as a drag between the two parts would,
			// with gOK accepting any dialog it opens.
			return LinksProject.goAnswered(() => foLinks.ddcLink_OnDeviceLinked(oSrc.poOwner, oDst.poOwner, oSrc, oDst), LinksProject.gOK);
		}

		[Fact]
		public void DiagramShowsThePartsOfTheSelectedRoom()
		{
			// Kitchen holds two sensor parts and two action parts; the remote's scene part is
			// counted among the modules instead.
			Assert.Equal("Kitchen", moDiagram().psLocation);
			Assert.Equal(2, moDiagram().poSensors.Count);
			Assert.Equal(2, moDiagram().poActions.Count);
		}

		[Fact]
		public void LinkIsCreatedWithTheFunctionBothEndsAllow()
		{
			// Sensor 4 to switch 2 raises no message, and the result is the first link in the
			// controller.
			Assert.Empty(moLink(4, 2));
			DeviceLink oLink = Globals.poLinkControler[0];
			Assert.Equal("onoff", oLink.poFunction.psId);
			// The link is visible and the target part is marked as changed.
			Assert.True(oLink.pbVisible && LinksProject.goPart(2).pbLinkChanged);
		}

		[Fact]
		public void LinkIsEditedAndDeletedAndSoAreAllLinksOfAPart()
		{
			moLink(5, 3);
			// Both links go to the dimmer, so removing all of its links later clears the
			// controller.
			moLink(4, 3);
			LinksProject.goAnswered(() => foLinks.gDisplayDeviceLinkProperties(Globals.poLinkControler[0], false), oForm =>
			{
				ComboBox oFunctions = (ComboBox)ProgramFixture.goField(oForm, "cmbFunction");
				// The last function in the list changes the first link's function from its default
				// to "level".
				oFunctions.SelectedIndex = oFunctions.Items.Count - 1;
				oForm.AcceptButton.PerformClick();
			});
			Assert.Equal("level", Globals.poLinkControler[0].poFunction.psId);
			// Deleting one link asks for confirmation, which goAnswered answers Yes.
			Assert.Equal(new string[] { "Do you really want to delete this link?" }, LinksProject.goAnswered(() => foLinks.ddcLink_OnRemoveLink(Globals.poLinkControler[0])));
			Assert.Equal(1, Globals.poLinkControler.giCount());
			LinksProject.goAnswered(() => foLinks.ddcLink_OnRemoveAllLinks(LinksProject.goPart(3)));
			Assert.Equal(0, Globals.poLinkControler.giCount());
		}

		[Fact]
		public void LinkIsRefusedInsideADeviceWithoutAFunctionAndOverAModuleLimit()
		{
			// A part linked to its own device is refused with "not allowed", and sensor 4 to
			// remote 5 has no common function.
			Assert.Contains("not allowed", moLink(2, 2)[0]);
			Assert.Contains("Incorrect connection", moLink(4, 5)[0]);
			DevicePart oScene = Globals.poDevices.goDeviceByAddress("zwv", "5").poDeviceParts["scene1"];
			Assert.Empty(moLink(oScene, LinksProject.goPart(2)));
			// The scene accepts one output link to the switch, and its limit then refuses a second
			// one to the dimmer.
			Assert.Contains("exceeded", moLink(oScene, LinksProject.goPart(3))[0]);
			Assert.Equal(1, Globals.poLinkControler.giCount());
		}

		[Fact]
		public void LinkOverAModulesTotalLimitCountsItsInputsToo()
		{
			DevicePart oScene = Globals.poDevices.goDeviceByAddress("zwv", "5").poDeviceParts["scene1"];
			DeviceModuleLimitItem oLimit = oScene.poOwner.poModuleLimits.goGetLimits("scene");
			// The limit item belongs to the device in the shared program, so the original values
			// are kept and restored in finally.
			int iOutLinkCount = oLimit.iOutLinkCount;
			int iLinkCount = oLimit.iLinkCount;
			oLimit.iOutLinkCount = int.MaxValue;
			// An unlimited output count with a total of 1 means only the total limit can refuse a
			// link.
			oLimit.iLinkCount = 1;
			// Only a button feeds a scene, and the remote's button sits on the scene's own device.
			LinksProject.gSet(oScene.poOwner, "fbEnableInsideLink", true);
			try
			{
				// The button-to-scene input link succeeds and uses up the total of 1, so the
				// following output link is refused with the "Max of link count [1]" message.
				Assert.Empty(moLink(LinksProject.goPart(5), oScene));
				Assert.StartsWith("Max of link count [1] ", moLink(oScene, LinksProject.goPart(2))[0]);
				Assert.Equal(1, Globals.poLinkControler.giCount());
			}
			finally
			{
				oLimit.iOutLinkCount = iOutLinkCount;
				oLimit.iLinkCount = iLinkCount;
			}
		}

		[Fact]
		public void ModuleIsRemovedAndInsertedFromTheToolbar()
		{
			DevicePart oScene = Globals.poDevices.goDeviceByAddress("zwv", "5").poDeviceParts["scene1"];
			// Only the scene part is shown as a module.
			Assert.Single(moDiagram().poModules);
			LinksProject.goAnswered(() => foLinks.ddcLink_OnRemoveModule(oScene));
			Assert.False(oScene.gbIsAliveModule());
			Assert.Empty(moDiagram().poModules);
			ToolBar oToolBar = (ToolBar)ProgramFixture.goField(foLinks, "tlbFblocks");
			// The first toolbar button inserts the removed module again, and gOK accepts its
			// dialog.
			LinksProject.goAnswered(() => ProgramFixture.goCall(foLinks, "tlbFblocks_ButtonClick", oToolBar, new ToolBarButtonClickEventArgs(oToolBar.Buttons[0])), LinksProject.gOK);
			Assert.True(oScene.gbIsAliveModule());
			Assert.Single(moDiagram().poModules);
		}

		[Fact]
		public void LayoutCommandsArrangeSnapFixAndShowTheFixedParts()
		{
			DeviceDiagramControl oDiagram = moDiagram();
			DevicePart oSwitch = LinksProject.goPart(2);
			oSwitch.pDiaPos = new Point(71, 500);
			// The menu handlers are called by name with a null sender; snapping moves (71, 500) to
			// (48, 480).
			ProgramFixture.goCall(oDiagram, "miOnSnapToGrid", null, EventArgs.Empty);
			Assert.Equal(new Point(48, 480), oSwitch.pDiaPos);
			ProgramFixture.goCall(oDiagram, "miOnAutoArrange", null, EventArgs.Empty);
			Assert.Equal(400, oSwitch.pDiaPos.X);
			ProgramFixture.goCall(oDiagram, "miOnMarkAllActors", null, EventArgs.Empty);
			// Marking all actors fixes the switch, an action part, but not the sensor.
			Assert.True(oSwitch.pbFixedView && !LinksProject.goPart(4).pbFixedView);
			ProgramFixture.goCall(oDiagram, "miOnShowFixed", null, EventArgs.Empty);
			Assert.True(oDiagram.pbShowFixed);
			// With fixed parts shown, only the two fixed actions appear and no sensors.
			Assert.Equal(2, oDiagram.poActions.Count);
			Assert.Empty(oDiagram.poSensors);
			ProgramFixture.goCall(oDiagram, "miOnMassUnFixedAll", null, EventArgs.Empty);
			// After unfixing all, the fixed-only view is empty, and toggling it off brings the two
			// sensors back.
			Assert.Empty(oDiagram.poActions);
			ProgramFixture.goCall(oDiagram, "miOnShowFixed", null, EventArgs.Empty);
			Assert.Equal(2, oDiagram.poSensors.Count);
		}

		[Fact]
		public void DraggedPartIsInPlaceAfterSaveAndOpen()
		{
			DeviceDiagramControl oDiagram = moDiagram();
			DevicePart oPart = LinksProject.goPart(2);
			// The grab point is 5 pixels inside the part's top-left corner.
			Point pGrab = new Point(oPart.pDiaPos.X + 5, oPart.pDiaPos.Y + 5);
			ProgramFixture.goCall(oDiagram, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, pGrab.X, pGrab.Y, 0));
			// What OnMouseDown does when Ctrl is held (Xvfb keeps no key state): drag, keeping the grab offset.
			LinksProject.gSet(oDiagram, "fbDragging", true);
			// Records the offset between the mouse and the part, so the drag moves the part by the
			// same amount as the mouse.
			ProgramFixture.goCall(oDiagram, "mUpdateRelativeMousePos");
			ProgramFixture.goCall(oDiagram, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, pGrab.X + 40, pGrab.Y + 300, 0));
			ProgramFixture.goCall(oDiagram, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, pGrab.X + 40, pGrab.Y + 300, 0));
			Point pMoved = oPart.pDiaPos;
			// The mouse moves 40 to the right, so the part's X becomes the old X + 40, which is
			// pGrab.X - 5 + 40 = pGrab.X + 35.
			Assert.Equal(pGrab.X + 35, pMoved.X);
			LinksProject.gSaveAndOpen(foProgram);
			// The dragged position must survive a save to a file and a reload.
			Assert.Equal(pMoved, LinksProject.goPart(2).pDiaPos);
		}
	}

	[Collection("Program")]
	public class DiagnosticsTests : IDisposable
	{
		private ProgramFixture foProgram;
		private frmDetailDiagnostic foDiagnostic;
		private DiagnosticDiagramControl foGrid;

		public DiagnosticsTests(ProgramFixture oProgram)
		{
			foProgram = oProgram;
			LinksProject.goOpen(oProgram);
			// The diagnostic page and its grid are private fields of the main form and of the
			// page.
			foDiagnostic = (frmDetailDiagnostic)ProgramFixture.goField(oProgram.poMain, "fofrmDetailDiagnostic");
			foGrid = (DiagnosticDiagramControl)ProgramFixture.goField(foDiagnostic, "ddcDiagram");
		}

		public void Dispose()
		{
			// Measurement tests leave the handler connected; disconnecting keeps the next test's
			// goOpen from finding it busy.
			if (Globals.poDeviceHandler.pbConnected)
				LinksProject.goAnswered(() => new frmHandler(HandlerMode.hmDisconnect).gbShowDialog());
		}

		/// <summary>
		/// A new view of the given type, with every listed device checked.
		/// </summary>
		private void mNewView(string sName, bool bDevices)
		{
			LinksProject.goAnswered(() => ProgramFixture.goCall(foDiagnostic, "mbNewView"), oForm =>
			{
				frmEditDiagnosticView oDialog = (frmEditDiagnosticView)oForm;
				oDialog.edtViewName.Text = sName;
				// bDevices picks the piViewTypeDD type, and false picks piViewTypeSA.
				oDialog.cmbViewTypes.SelectedIndex = bDevices ? oDialog.piViewTypeDD : oDialog.piViewTypeSA;
				foreach (ListViewItem oItem in ((ListView)ProgramFixture.goField(oDialog, "lvwDevicesView")).Items)
					oItem.Checked = true;
				oDialog.AcceptButton.PerformClick();
			});
		}

		/// <summary>
		/// Connected through frmHandler, a devices x devices view of all four, then the measurement
		/// sMethod of the grid's cell iRow, iCol; returns the dialogs that opened.
		/// </summary>
		private List<string> moMeasure(string sMethod, int iRow, int iCol, params object[] aoArgs)
		{
			LinksProject.goAnswered(() => new frmHandler(HandlerMode.hmConnect).gbShowDialog());
			// A view is created only when none is selected, so the first call makes "All" and
			// later calls reuse it.
			if (foDiagnostic.poSelectedView == null)
				mNewView("All", true);
			// The page's popup cell and the grid's hover cell are both set to iRow and iCol, so
			// whichever one the handler reads names the same cell.
			LinksProject.gSet(foDiagnostic, "fiPopUpRow", iRow);
			LinksProject.gSet(foDiagnostic, "fiPopUpCol", iCol);
			LinksProject.gSet(foGrid, "fiMouseOverRow", iRow);
			LinksProject.gSet(foGrid, "fiMouseOverCol", iCol);
			List<string> oDialogs = new List<string>();
			LinksProject.goAnswered(() => ProgramFixture.goCall(foDiagnostic, sMethod, aoArgs), oForm =>
			{
				// Each dialog type is recorded once, in the order it first opened.
				if (!oDialogs.Contains(oForm.GetType().Name))
					oDialogs.Add(oForm.GetType().Name);
				LinksProject.gOK(oForm);
			});
			return oDialogs;
		}

		private DiagMatrixItem moItem(int iSrc, int iDst)
		{
			return DiagnosticData.poDiagMatrix.goGetItem(iSrc, iDst);
		}

		[Fact]
		public void ViewsAreCreatedEditedDeletedAndKeptInTheProject()
		{
			mNewView("All", true);
			mNewView("Pairs", false);
			// The "Pairs" view is selected last and lists three sensors.
			Assert.Equal(3, foDiagnostic.poSelectedView.poSensors.Count);
			LinksProject.goAnswered(() => ProgramFixture.goCall(foDiagnostic, "mEditView", foDiagnostic.poSelectedView), oForm =>
			{
				((frmEditDiagnosticView)oForm).edtViewName.Text = "Sensors";
				oForm.AcceptButton.PerformClick();
			});
			LinksProject.gSaveAndOpen(foProgram);
			ArrayList oViews = (ArrayList)ProgramFixture.goField(foDiagnostic, "foViewList");
			// After save and reopen, the views are "All" and the renamed "Sensors", and the "All"
			// view with its four devices is selected.
			Assert.Equal("All Sensors", string.Join(" ", oViews.ToArray()));
			Assert.Equal(4, foDiagnostic.poSelectedView.poDevices.Count);
			LinksProject.goAnswered(() => ProgramFixture.goCall(foDiagnostic, "mDeleteView", foDiagnostic.poSelectedView));
			Assert.Single(oViews);
		}

		[Fact]
		public void EachMeasurementPutsSignalsPathsAndQualityInTheMatrix()
		{
			// Measuring cell 0, 1 opens the progress dialog and then the result dialog; the signal
			// becomes 70 and the only path is the direct one, 0 to 1.
			Assert.Equal(new string[] { "frmMeasureProgress", "frmDiagnosticDlg" }, moMeasure("mDoMeasureItem", 0, 1, true, true));
			Assert.Equal(70, moItem(0, 1).pdSignalStrenght);
			Assert.Equal(new int[] { 0, 1 }, moItem(0, 1).poPaths[0]);
			moMeasure("mDoMeasureRow", 1, 0, true, true);
			Assert.True(moItem(1, 0).pbMeasured);
			moMeasure("mDoMeasureAll", 0, 0, true);
			// Measuring all fills row 2: cell 2, 0 gets 40, and the second path from 3 to 1 runs
			// through device 0.
			Assert.Equal(40, moItem(2, 0).pdSignalStrenght);
			Assert.Equal(new int[] { 3, 0, 1 }, moItem(3, 1).poPaths[1]);
			// Clearing cell 2, 0 lets mDoMeasureRest refill it with the same 40, while the paths
			// of cell 3, 1 stay as before.
			DiagnosticData.poDiagMatrix.gSetItem(2, 0, null);
			moMeasure("mDoMeasureRest", 0, 0);
			Assert.Equal(40, moItem(2, 0).pdSignalStrenght);
			Assert.Equal(new int[] { 3, 0, 1 }, moItem(3, 1).poPaths[1]);
		}

		[Fact]
		public void MeasurementCancelledDuringTheBatteryDevicesStopsBeforeTheMainsLinks()
		{
			// Cell 0, 1 is measured first, so its cleared flag afterwards shows that mDoMeasureAll
			// started over and stopped before reaching it.
			moMeasure("mDoMeasureItem", 0, 1, true, true);
			bool bCancelled = false;
			// The simulator answers after 0.3 s here, so Cancel comes while the battery devices are measured.
			System.Xml.XmlNode oDelay = ((System.Xml.XmlDocument)ProgramFixture.goCall(Globals.poDeviceHandler, "moGetDemo")).DocumentElement["delay"];
			// The simulator's delay lives in the handler's demo document and is set back to 0
			// after the run.
			Quabemex.Lib.gSetNodeAttr(oDelay, "value", "0.3");
			LinksProject.goAnswered(() => ProgramFixture.goCall(foDiagnostic, "mDoMeasureAll", true), oForm =>
			{
				// Cancel is clicked only once, at the first point where the quality bar has moved.
				if (!bCancelled && ((ProgressBar)ProgramFixture.goField(oForm, "prbQuality")).Value > 0)
				{
					bCancelled = true;
					ProgramFixture.goCall(oForm, "btnCancel_Click", null, EventArgs.Empty);
				}
			});
			Quabemex.Lib.gSetNodeAttr(oDelay, "value", "0");
			Assert.True(bCancelled);
			Assert.False(moItem(0, 1).pbMeasuredSignal);
			// The cancelled run must leave the handler free for the next command.
			Assert.False(Globals.poDeviceHandler.pbBusy);
		}

		[Fact]
		public void PathGraphShowsThePathsAndALinksMeasureDetail()
		{
			moMeasure("mDoMeasureAll", 0, 0, true);
			List<string> oTexts = new List<string>();
			using (ZWV.frmDiagnosticDlg oDialog = new ZWV.frmDiagnosticDlg())
			{
				// The list names devices by address and type: matrix index 3 is the remote at
				// address 5, and index 1 is the dimmer at address 3.
				oDialog.gPassData(moItem(3, 1).poPaths, 3, 1, foGrid);
				Assert.Contains("[5:ZW_REMOTE] -> [3:ZW_DIMMER]", ((ListBox)ProgramFixture.goField(oDialog, "listBox1")).Items.Cast<string>());
				GraphDiagramControl oGraph = (GraphDiagramControl)ProgramFixture.goField(oDialog, "foGraph");
				// A link between indexes 3 and 0, the remote and the switch, is selected before
				// the click opens its detail.
				oGraph.poSelectedLink = new DiagnosticLink();
				oGraph.poSelectedLink.piDevice1 = 3;
				oGraph.poSelectedLink.piDevice2 = 0;
				LinksProject.goAnswered(() => ProgramFixture.goCall(oDialog, "foGraph_MouseUp", oGraph, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)), oForm =>
				{
					foreach (Control oControl in oForm.Controls)
						if (oControl is TextBox)
							oTexts.Add(oControl.Text);
					oForm.AcceptButton.PerformClick();
				});
			}
			// The texts are sorted, so the assertion does not depend on the order of the dialog's
			// controls.
			Assert.Equal(new string[] { "70%", "ZW_REMOTE", "ZW_SWITCH" }, oTexts.OrderBy(s => s));
		}
	}
}
