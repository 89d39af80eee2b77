/*
 * Tests three areas of the device pages. First, an HTML page shown in the device-views form, whose
 * browser document reports the form as its UI handler. Second, the column-sorter and search
 * dialogs of a list, driven by calling their private button handlers by name through
 * Install.goCall. Third, two central-unit parameter types loaded from inline DVC XML. Each test
 * starts with Install.gsPrepare, and the folder it returns is where the locale test puts its
 * language packs.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Briritor.Common;
using Devices.Central;
using Xunit;

namespace ExConfig.Tests
{
	public class DevicePageTests
	{
		[Fact]
		public void DevicePageShowsThePageAndHooksTheForm()
		{
			Install.gsPrepare();
			using (frmDeviceViews oForm = new frmDeviceViews())
			{
				oForm.tbcPages.SelectedIndex = 1;
				// The page is loaded from the HTM/devices folder under the test binaries, so that
				// folder must be deployed next to the tests.
				oForm.gDisplayHtml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HTM", "devices", "switch.html"));
				AxSHDocVw.AxWebBrowser oBrowser = (AxSHDocVw.AxWebBrowser)Install.goGet(oForm, "WebBrowser");
				// The browser's first child control holds the rendered text, whose start is the
				// page heading and its description separated by a newline.
				Assert.StartsWith("Switch\nA mains powered on/off switch.", oBrowser.Controls[0].Text);
				// The document's foUIHandler being the form itself shows that gDisplayHtml hooked
				// the form into the loaded page.
				Assert.Same(oForm, Install.goGet(oBrowser.Document, "foUIHandler"));
			}
		}
	}

	/// <summary>
	/// A list as frmZWVEditDeviceOrder has it: a CColumnSorter, and an address column sorted as
	/// numbers.
	/// </summary>
	public class ListSortSearchTests
	{
		/// <summary>
		/// Addresses are added as 12, 9, 30, so a text comparison would give 12, 30, 9 and only a
		/// numeric one gives 9, 12, 30. CreateControl makes the handle exist before the dialogs
		/// select or reorder items.
		/// </summary>
		private static ListView moList()
		{
			ListView oList = new ListView();
			oList.Columns.Add("Name", 80, HorizontalAlignment.Left);
			oList.Columns.Add("Address", 40, HorizontalAlignment.Left);
			oList.Items.Add(new ListViewItem(new string[] { "Lamp", "12" }));
			oList.Items.Add(new ListViewItem(new string[] { "Switch", "9" }));
			oList.Items.Add(new ListViewItem(new string[] { "Lamp hall", "30" }));
			oList.ListViewItemSorter = new CColumnSorter();
			oList.CreateControl();
			return oList;
		}

		[Fact]
		public void SortingByANumberColumnOrdersTheItems()
		{
			Install.gsPrepare();
			ListView oList = moList();
			using (frmListViewSorter oForm = new frmListViewSorter(oList, new ArrayList(new object[] { oList.Columns[1] })))
			{
				oForm.Show();
				((ListBox)Install.goGet(oForm, "lsbAvailableColumns")).SelectedIndex = 1;
				Install.goCall(oForm, "btnToSelected_Click", null, EventArgs.Empty);
				Install.goCall(oForm, "btnOK_Click", null, EventArgs.Empty);
			}
			// The numeric order 9, 12, 30 confirms that the address column was compared as numbers
			// and not as text.
			Assert.Equal(new string[] { "9", "12", "30" }, new string[] { oList.Items[0].SubItems[1].Text, oList.Items[1].SubItems[1].Text, oList.Items[2].SubItems[1].Text });
		}

		[Fact]
		public void SearchFindsTheItemAndRepeatsForwardAndBackward()
		{
			Install.gsPrepare();
			ListView oList = moList();
			using (frmListViewSearch oForm = new frmListViewSearch(oList))
			{
				oForm.Show();
				((ComboBox)Install.goGet(oForm, "cmbSearchText")).Text = "LAMP";
				// "LAMP" in capitals still selects "Lamp" in row 0, so the match ignores case.
				Install.goCall(oForm, "btnOK_Click", null, EventArgs.Empty);
			}
			Assert.True(oList.Items[0].Selected);
			// An empty text with no dialog repeats the last search. Forward from row 0 it skips
			// "Switch" and lands on row 2, "Lamp hall", and the old selection is cleared.
			Assert.True(frmListViewSearch.gbSearch("", oList, null, SearchDirection.sdForward, false));
			Assert.True(oList.Items[2].Selected && !oList.Items[0].Selected);
			// Backward from row 2 it wraps to nothing new and returns to row 0.
			Assert.True(frmListViewSearch.gbSearch("", oList, null, SearchDirection.sdBackward, false));
			Assert.True(oList.Items[0].Selected && !oList.Items[2].Selected);
			// A backward search from the dialog starts at the last row.
			using (new ModalAnswer(oMessage => DialogResult.OK))
			using (frmListViewSearch oForm = new frmListViewSearch(oList))
			{
				// Any message box the backward search raises is answered OK by the ModalAnswer
				// above.
				oForm.Show();
				((ComboBox)Install.goGet(oForm, "cmbSearchText")).Text = "switch";
				((RadioButton)Install.goGet(oForm, "rbtBackward")).Checked = true;
				Install.goCall(oForm, "btnOK_Click", null, EventArgs.Empty);
			}
			// "Switch" is row 1, reached from the end of the list.
			Assert.True(oList.Items[1].Selected);
		}
	}

	public class CentralParamTests
	{
		/// <summary>
		/// Only the packs whose file lies in the central unit's folder can be chosen; a saved
		/// language whose pack is missing is dropped.
		/// </summary>
		[Fact]
		public void LocaleLoadsFromTheDvcAndKeepsOnlyInstalledPacks()
		{
			string sRoot = Install.gsPrepare();
			// The "m@h" folder under the prepared root holds only de.clf, so of the two items only
			// de has its pack installed.
			Directory.CreateDirectory(sRoot + "m@h");
			File.WriteAllText(sRoot + "m@h/de.clf", "");
			XmlDocument oDoc = new XmlDocument();
			oDoc.LoadXml("<parameter id='locale' type='CentralLocale'><name value='Language'/><extracentrallocale><items>"
				+ "<item id='en' name='English' data='file={en.clf}'/><item id='de' name='Deutsch' data='file={de.clf} codepage={1252}'/>"
				+ "</items><default id='de'/></extracentrallocale><value value='de'/><saved value='en'/></parameter>");
			DeviceParamCentralLocale oParam = new DeviceParamCentralLocale();
			// Loading the definition marks items by whether their pack file exists: en is missing,
			// so it is not selectable.
			oParam.gLoadFromDvcXml(oDoc.DocumentElement, false);
			Assert.False(oParam.goFindItem("en").bSelected);
			Assert.True(oParam.goFindItem("de").bSelected);

			// Reading the value de and writing it back yields de, so an installed language
			// round-trips unchanged.
			oParam.gValueFromXml(oDoc.DocumentElement["value"], false);
			XmlElement oOut = oDoc.CreateElement("out");
			oParam.gValueToXml(oOut);
			Assert.Equal("de", oOut.GetAttribute("value"));
			// The saved value en names a missing pack, so it is dropped and poValue ends up null
			// instead of keeping the stale id.
			oParam.gValueFromXml(oDoc.DocumentElement["saved"], false);
			Assert.Null(oParam.poValue);
		}

		/// <summary>
		/// A saved key of another action group than its default's loses its group, and the panel
		/// then offers the templates of the default's group.
		/// </summary>
		[Fact]
		public void KeyPanelOffersTheTemplatesOfTheDefaultsActionGroup()
		{
			Install.gsPrepare();
			XmlDocument oDoc = new XmlDocument();
			// Template t1 belongs to group g1 and t2 to g2, and the default is g1/t1; the saved
			// item instead uses g2/t2.
			oDoc.LoadXml("<parameter id='key' type='CentralKey'><name value='Key'/><extracentralkey>"
				+ "<actiongroups><actiongroup id='g1' name='Lights'/><actiongroup id='g2' name='Blinds'/></actiongroups><templates>"
				+ "<template id='t1' name='Light on'><actiongroup id='g1'/></template><template id='t2' name='Blind up'><actiongroup id='g2'/></template>"
				+ "</templates><default actiongroup='g1' template='t1'/></extracentralkey><saved><item><actiongroup id='g2'/><template id='t2'/></item></saved></parameter>");
			DeviceParamCentralKey oDefinition = new DeviceParamCentralKey();
			oDefinition.gLoadFromDvcXml(oDoc.DocumentElement, false);
			DeviceParamCentralKey oParam = new DeviceParamCentralKey();
			// The parameter used by the editor is a copy of the loaded definition made with
			// gAssign.
			oParam.gAssign(oDefinition, false);
			// The panel lays out the editor of the device that owns the key.
			Devices.Device oDevice = new Devices.Device();
			oDevice.poUsedParams.poParamsPanel = new Panel();
			oParam.poOwner = oDevice;
			// The saved g2 item arrives after gAssign, so the group check runs against the
			// definition's default g1.
			oParam.gValueFromXml(oDoc.DocumentElement["saved"], false);
			using (Control oPanel = oParam.goCreateControl(delegate { }, false))
			{
				ComboBox oTemplates = (ComboBox)ProgramFixture.goField(oPanel, "cmbTemplates");
				// Exactly one template is offered, and it is t1 of g1, not t2 of the saved group.
				Assert.Equal("t1", ((DeviceParamCentralKeyListItem)Assert.Single(oTemplates.Items)).psId);
			}
		}
	}
}
