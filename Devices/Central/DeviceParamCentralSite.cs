/*
 * Holds a central-site setting made of a mode (floor, rooms, groups or programs) and a target
 * within that mode, and moves it between XML, a DeviceParamCentralSitePanel editor and display
 * text. Floor and room targets are TopologyItem objects, matched by GUID against a topology list
 * fetched anew at each use. Group and program targets are int ids, checked against static lists
 * that every instance shares. mValidateValue drops a target that is no longer listed, and runs
 * before the value is handed out or shown. Because the lists are static, filling them once serves
 * every instance; while they are empty, no group or program target survives loading or validation.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using Quabemex;


namespace Devices.Central
{
	public class DeviceParamCentralSite : DeviceParam
	{
		protected const string csDVCParamExtraCentralSite = "extracentralsite";
		protected static bool fbSearchedMH = false;
		/// <summary>
		/// Shared by all instances; goCreateControl hands this same list object to each panel
		/// rather than a copy.
		/// </summary>
		protected static ArrayList foGroups = new ArrayList();
		protected static ArrayList foImages = new ArrayList();
		protected static ArrayList foPrograms = new ArrayList();
		/// <summary>
		/// Values are the ParamItem entries offered in the mode combo, in key order; there is no
		/// setter, so the list is filled in place through poModes.
		/// </summary>
		protected static SortedList foModes = new SortedList();

		protected const string csXmlParamItem = "item";
		protected const string csXmlParamMode = "mode";
		protected const string csXmlParamValue = "value";

		public const int ciModeFloor = 1;
		public const int ciModeRooms = 2;
		public const int ciModeGroups = 3;
		public const int ciModePrograms = 4;

		/// <summary>
		/// Set by goCreateControl, so only the handler from the most recently created panel is kept
		/// and called by Changed.
		/// </summary>
		protected EventHandler feChanged = null;

		public DeviceParamCentralSite()
		{
			foValue = new DeviceParamCentralSiteItem();
		}

		public static ArrayList poImages
		{
			get { return foImages; }
			set { foImages = value; }
		}
		public static ArrayList poGroups
		{
			get { return foGroups; }
			set { foGroups = value; }
		}
		public static ArrayList poPrograms
		{
			get { return foPrograms; }
			set { foPrograms = value; }
		}
		public static SortedList poModes
		{
			get { return foModes; }
		}



		public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
		{
			base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
			XmlNode oXmlNode = oPartNode[csDVCParamExtraCentralSite];
			if (oXmlNode == null) return;
		}



		/// <summary>
		/// Validates first, so the caller gets either a target that still exists or a null oValue,
		/// never a stale one.
		/// </summary>
		public DeviceParamCentralSiteItem goGetItem()
		{
			mValidateValue((DeviceParamCentralSiteItem)foValue);
			return (DeviceParamCentralSiteItem)foValue;
		}

		public override bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
		{
			return false;
		}
		/// <summary>
		/// Makes sure an item exists, then overwrites it with the default if there is one; with no
		/// default the current value is left as it was.
		/// </summary>
		public override void gClear()
		{
			if (foValue == null) foValue = new DeviceParamCentralSiteItem();
			DeviceParamCentralSiteItem oItem = (DeviceParamCentralSiteItem)foValue;

			if (foDefault != null)
				oItem.gAssign(foDefault as DeviceParamCentralSiteItem);
		}
		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			// The default is saved before base.gAssign and put back on a localize-only assign, so
			// such an assign leaves this parameter's default unchanged.
			object oDefault = foDefault;
			base.gAssign(oParam, bLocalizeOnly);
			if (bLocalizeOnly) foDefault = oDefault;

			if (oParam is DeviceParamCentralSite == false) return;
			if (bLocalizeOnly) return;

			// A new item is built and filled by copying, so the two parameters do not share one
			// value object.
			poValue = new DeviceParamCentralSiteItem();
			((DeviceParamCentralSiteItem)poValue).gAssign((DeviceParamCentralSiteItem)oParam.poValue);
		}

		public override void gSetValue(Control oControl)
		{
			DeviceParamCentralSitePanel oPanel = (DeviceParamCentralSitePanel)oControl;
			DeviceParamCentralSiteItem oItem = (DeviceParamCentralSiteItem)foValue;

			// Resetting first means an incomplete selection in either combo leaves mode 0 and no
			// target.
			oItem.iMode = 0;
			oItem.oValue = null;
			if (oPanel.cmbMode.SelectedIndex < 0) return;
			if (oPanel.cmbValue.SelectedIndex < 0) return;

			// The mode is the iValue of the selected ParamItem, not the combo index.
			oItem.iMode = ((ParamItem)oPanel.cmbMode.Items[oPanel.cmbMode.SelectedIndex]).iValue;

			switch (oItem.iMode)
			{
				case ciModeFloor:
				case ciModeRooms:
					// The panel's TopologyItem is kept only if its GUID is still in a freshly
					// fetched list; otherwise oValue stays null.
					ArrayList oList = new ArrayList();
					if (oItem.iMode == ciModeRooms)
						mGetTopologyList(oList);
					else
						mGetEtageList(oList);

					TopologyItem oTopoNode = (TopologyItem)oPanel.cmbValue.Items[oPanel.cmbValue.SelectedIndex];
					foreach (TopologyItem oTmp in oList)
						if (oTmp.psGuid == oTopoNode.psGuid)
						{
							oItem.oValue = oTopoNode;
							break;
						}
					break;
				case ciModeGroups:
				{
					// Groups and programs store only the int id, not the ParamItem.
					ParamItem oPI = (ParamItem)oPanel.cmbValue.Items[oPanel.cmbValue.SelectedIndex];
					oItem.oValue = oPI.iValue;
			 }
					break;
				case ciModePrograms:
				{
					ParamItem oPI = (ParamItem)oPanel.cmbValue.Items[oPanel.cmbValue.SelectedIndex];
					oItem.oValue = oPI.iValue;
				}
					break;
			}
		}
		public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
		{
			return true;
		}

		private void mGetTopologyList(IList oList)
		{
			CApplication.poApp.poTopology.gGetDeviceContainersTopologyNoOutside(oList, "outside");
		}
		private void mGetEtageList(IList oList)
		{
			CApplication.poApp.poTopology.gGetEtages(oList, "floor");
		}





		/// <summary>
		/// Runs validation first, so a deleted target shows as an empty string. Floor and room
		/// targets show their TopologyItem text; group and program ids are looked up in the shared
		/// lists.
		/// </summary>
		public override string ToString()
		{
			DeviceParamCentralSiteItem oItem = (DeviceParamCentralSiteItem)foValue;
			if (oItem == null) return "";

			mValidateValue(oItem);

			if (oItem.iMode == 0 || oItem.oValue == null)
				return "";

			switch (oItem.iMode)
			{
				case ciModeFloor:
				case ciModeRooms:
					return ((TopologyItem)oItem.oValue).psText;
				case ciModeGroups:
					return msGetItem(foGroups, (int)oItem.oValue);
				case ciModePrograms:
					return msGetItem(foPrograms, (int)oItem.oValue);
			}
			return "";
		}
		private string msGetItem(ArrayList oList, int iValue)
		{
			ParamItem oParamItem = moGetItem(oList, iValue);
			if (oParamItem == null) return "";
			return oParamItem.sText;
		}
		/// <summary>
		/// Mode 0 always clears the target, and a null target is left alone. Otherwise the target
		/// is kept only if it is still listed. For example, mode 3 with value 5, while foGroups
		/// holds ids 1 and 2, sets oValue to null and keeps mode 3.
		/// </summary>
		private void mValidateValue(DeviceParamCentralSiteItem oItem)
		{
			if (oItem == null) return;
			if (oItem.iMode == 0)
			{  //set off allways delegated  
				oItem.oValue = null;
				return;
			}
			if (oItem.oValue == null) return;

			switch (oItem.iMode)
			{
				case ciModeFloor:
				case ciModeRooms:
					ArrayList oList = new ArrayList();
					if (oItem.iMode == ciModeRooms)
						mGetTopologyList(oList);
					else
						mGetEtageList(oList);

					foreach (TopologyItem oTopoNode in oList)
						if (oTopoNode.psGuid == ((TopologyItem)oItem.oValue).psGuid)
							return;
					oItem.oValue = null;
					break;
				case ciModeGroups:
					foreach (ParamItem oParamItem in foGroups)
						if (oParamItem.iValue == (int)oItem.oValue)
							return;
					oItem.oValue = null;
					break;
				case ciModePrograms:
					foreach (ParamItem oParamItem in foPrograms)
						if (oParamItem.iValue == (int)oItem.oValue)
							return;
					oItem.oValue = null;
					break;
			}
		}


		/// <summary>
		/// Floors and rooms are fetched into new lists for each panel, while the group and program
		/// lists are passed by reference.
		/// </summary>
		public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
		{
			DeviceParamCentralSitePanel oPanel = new DeviceParamCentralSitePanel();

			oPanel.oFloors = new ArrayList();
			oPanel.oGroups = foGroups;
			oPanel.oRooms = new ArrayList();
			oPanel.oPrograms = foPrograms;
			mGetTopologyList(oPanel.oRooms);
			mGetEtageList(oPanel.oFloors);
		
			oPanel.gCreateControls(foImages);

			DeviceParamCentralSiteItem oItem = (DeviceParamCentralSiteItem)foValue;

			oPanel.Enabled = !bForceReadOnly;
			// The two combos follow the panel's enabled state, so a forced read-only panel also
			// disables them.
			mEnableSubControls(oPanel);

			oPanel.cmbMode.Items.Clear();
			foreach (ParamItem oParamItem in foModes.Values)
			{
				oPanel.cmbMode.Items.Add(oParamItem);

				// The mode is selected as soon as its entry is added; if no entry matches,
				// SelectedIndex stays -1.
				if (oParamItem.iValue == oItem.iMode)
					oPanel.cmbMode.SelectedIndex = oPanel.cmbMode.Items.Count-1;
			}

			if (oItem.iMode != 0)
			{
				// Fills the value combo for the stored mode before looking for the stored target
				// in it.
				oPanel.gFillValuesByMode(oItem.iMode);

				if (oItem.oValue != null)
				{
					switch (oItem.iMode)
					{
						case ciModeFloor:
						case ciModeRooms:
							TopologyItem oTopo = (TopologyItem)oItem.oValue;
							// iCount tracks the index of the current entry, so a GUID match can be
							// turned into SelectedIndex.
							int iCount = -1;
							foreach (TopologyItem oTmp in oPanel.cmbValue.Items)
							{
								iCount++;
								if (oTmp.psGuid == oTopo.psGuid)
								{
									oPanel.cmbValue.SelectedIndex = iCount;
									break;
								}
							}
							break;
						case ciModeGroups:
						case ciModePrograms:
							int iValue = (int)oItem.oValue;
							iCount = -1;
							foreach (ParamItem oParamItem in oPanel.cmbValue.Items)
							{
								iCount++;
								if (oParamItem.iValue == iValue)
								{
									oPanel.cmbValue.SelectedIndex = iCount;
									break;
								}
							}
							break;
					}
				}
			}

			oPanel.Width = 200;
			oPanel.Height = 100;

			// The handlers are attached only after the initial selections, so filling the combos
			// does not raise Changed.
			oPanel.cmbMode.SelectedIndexChanged += new EventHandler(Changed);
			oPanel.cmbValue.SelectedIndexChanged += new EventHandler(Changed);
			feChanged = eChanged;
			oPanel.eChanged = eChanged;

			return oPanel;
		}



		/// <summary>
		/// Linear search; returns the first entry with a matching id, or null.
		/// </summary>
		private ParamItem moGetItem(ArrayList oList, int iValue)
		{
			foreach (ParamItem oParamItem in oList)
				if (oParamItem.iValue == iValue)
					return oParamItem;
			return null;
		}

		private void mEnableSubControls(DeviceParamCentralSitePanel oPanel)
		{
			bool bEnabled = oPanel.Enabled;
			oPanel.cmbMode.Enabled = bEnabled;
			oPanel.cmbValue.Enabled = bEnabled;
		}
		/// <summary>
		/// Forwards with foControl as sender rather than the combo that changed.
		/// </summary>
		private void Changed(object sender, EventArgs e)
		{
			if (feChanged == null) return;
			feChanged(foControl, e);
		}


		/// <summary>
		/// Root and non-root backups are separate slots, and each call stores a new copy, so later
		/// edits to foValue do not reach them.
		/// </summary>
		public override void gBackup(bool bRoot)
		{
			DeviceParamCentralSiteItem oBackup;
			if (bRoot)
			{
				foBackupRoot = new DeviceParamCentralSiteItem();
				oBackup = (DeviceParamCentralSiteItem)foBackupRoot;
			}
			else
			{
				foBackup = new DeviceParamCentralSiteItem();
				oBackup = (DeviceParamCentralSiteItem)foBackup;
			}

			oBackup.gAssign((DeviceParamCentralSiteItem)foValue);
		}
		/// <summary>
		/// Copies into the existing foValue object, so references already held to that item see the
		/// restored state.
		/// </summary>
		public override void gRestore(bool bRoot)
		{
			DeviceParamCentralSiteItem oBackup;
			if (bRoot)
				oBackup = (DeviceParamCentralSiteItem)foBackupRoot;
			else
				oBackup = (DeviceParamCentralSiteItem)foBackup;

			((DeviceParamCentralSiteItem)foValue).gAssign(oBackup);
		}
		/// <summary>
		/// Nothing is done while the default is loading. Otherwise the mode comes from the item
		/// element's mode attribute, giving 0 when it is missing or not a number.
		/// </summary>
		public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
		{
			if (bLoadingDefault == false)
			{
				DeviceParamCentralSiteItem oItem = new DeviceParamCentralSiteItem();
				foValue = oItem;

				XmlNode oTmp = oXmlNode[csXmlParamItem];
				oItem.iMode = Lib.giStrToIntDef(Lib.gsXmlAttr(oTmp, csXmlParamMode), 0);
				string sValue = Lib.gsXmlAttr(oTmp, csXmlParamValue);

				oItem.oValue = null;
				switch(oItem.iMode)
				{ 
					case ciModeFloor:
					case ciModeRooms:
					{
						ArrayList oList = new ArrayList();
						if (oItem.iMode == ciModeRooms)
							mGetTopologyList(oList);
						else
							mGetEtageList(oList);

						// The first GUID match in a fresh list becomes the target. Returning early
						// is harmless, since foValue already refers to oItem.
						foreach (TopologyItem oTopoNode in oList)
							if (oTopoNode.psGuid == sValue)
							{
								oItem.oValue = oTopoNode;
								return;
							}
						oItem.oValue = null;
							break;
					}
					case ciModeGroups:
					{
						// A value that is not a number gives -1. The id is kept only if the shared
						// list has it: value "7" with a group id 7 stores 7.
						int iValue = Lib.giStrToIntDef(sValue, -1);
						foreach(ParamItem oParamItem in foGroups)
							if (oParamItem.iValue == iValue)
							{
								oItem.oValue = iValue;
								return;
							}
						oItem.oValue = null;
						break;
					}
					case ciModePrograms:
					{
						int iValue = Lib.giStrToIntDef(sValue, -1);
						foreach (ParamItem oParamItem in foPrograms)
							if (oParamItem.iValue == iValue)
							{
								oItem.oValue = iValue;
								return;
							}
						break;
					}
				}

				foValue = oItem;
			}
		}
		/// <summary>
		/// Parses the matching entry's sData, falling back to iDefData, then truncates to ushort:
		/// 70000 gives 4464 and -1 gives 65535.
		/// </summary>
		private int miGetDataForValue(ArrayList oList, int iValue, int iDefData)
		{
			foreach (ParamItem oParamItem in oList)
				if (oParamItem.iValue == iValue)
					return (ushort)Lib.giStrToIntDef(oParamItem.sData, iDefData);

			return (ushort)iDefData;
		}
		/// <summary>
		/// Writes nothing for mode 0 or a missing target; otherwise it writes an item element whose
		/// value is the GUID for floor and room, or the decimal id for groups and programs.
		/// </summary>
		public override void gValueToXml(XmlNode oNode)
		{
			DeviceParamCentralSiteItem oItem = (DeviceParamCentralSiteItem)poValue;
			if (oItem.iMode == 0 || oItem.oValue == null) return;

			XmlNode oTmp = Lib.goAppendNewElement(oNode, csXmlParamItem);
			Lib.gSetNodeAttr(oTmp, csXmlParamMode, oItem.iMode);

			switch (oItem.iMode)
			{
				case ciModeFloor:
				case ciModeRooms:
					TopologyItem oTopoNode = (TopologyItem)oItem.oValue;
					Lib.gSetNodeAttr(oTmp, csXmlParamValue, oTopoNode.psGuid);
					break;
				case ciModeGroups:
				case ciModePrograms:
					Lib.gSetNodeAttr(oTmp, csXmlParamValue, oItem.oValue.ToString());
					break;
			}
		}

		
	}
}
