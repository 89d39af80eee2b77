/*
 * Lets a device parameter pick one multimedia device and two commands for it, each either a
 * predefined item or a typed direct command. gLoadFromDvcXml builds a catalog of devices and their
 * items from device XML into foMMDevices. DeviceParamMediaCmds shows a device combo above two
 * DeviceParamMediaCmdPanel editors, and gSetValue reads the user's choices back into the
 * MediaCmdItem value. gValueFromXml and gValueToXml move the value to and from XML.
 * gsGetSelectedCommand and gsGetSelectedCommandDouble turn the stored choice into the command
 * text, using an item's data when it has any and the direct command when it is empty.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using Quabemex;


namespace Devices
{
	#region MediaCmdDeviceItem
	/// <summary>
	/// One catalog device; poItems maps int item ids to ParamItem entries, and ToString gives the
	/// name shown in the device combo.
	/// </summary>
	public class MediaCmdDeviceItem
	{
		public string sId;
		public string sName;
		public SortedList poItems;

		public override string ToString()
		{
			return sName;
		}
	}
	#endregion

	#region MediaCmdItem
	/// <summary>
	/// Both commands use the single sDeviceId; each command is an item id (iValue or iValue2)
	/// paired with a direct command string.
	/// </summary>
	public class MediaCmdItem
	{
		public string sDeviceId;
		public int iValue;
		public string sCommand;
		public int iValue2;
		public string sCommand2;

		/// <summary>
		/// Copies all five fields; a null source leaves this item unchanged.
		/// </summary>
		public void gAssign(MediaCmdItem oItem)
		{
			if (oItem != null)
			{
				iValue = oItem.iValue;
				sCommand = oItem.sCommand;
				iValue2 = oItem.iValue2;
				sCommand2 = oItem.sCommand2;
				sDeviceId = oItem.sDeviceId;
			}
		}
	}
	#endregion


	#region DeviceParamMediaCmd
	public class DeviceParamMediaCmd : DeviceParam
	{
		#region consts
		private const string csDVCParamMediaCmd = "extramediacmd";

		private const string csDVCParamMMDevice = "mmdevice";
		private const string csDVCParamMMDevices = "mmdevices";

		private const string csXmlParamItem = "item";
		private const string csXmlParamItems = "items";
		private const string csXmlParamMMDeviceId = "mmdeviceid";

		private const string csXmlParamMMDefDevice = "mmdevice";
		private const string csXmlParamMMDefItem = "item";
		private const string csXmlParamMMDefItem2 = "item2";
		private const string csXmlParamMMDefDirect = "direct";
		private const string csXmlParamMMDefDirect2 = "direct2";
		private const string csXmlValueSelected = "selected";
		private const string csXmlValueSelected2 = "selected2";
		private const string csXmlValueCmd = "cmd";
		private const string csXmlValueCmd2 = "cmd2";

		private const string csXmlDirectCommand = "directcommand";

		private const string csDVCDouble = "double";

		#endregion


		/// <summary>
		/// Keyed by device id string; gAssign makes this the same list object as the source
		/// parameter's, so the catalog is shared.
		/// </summary>
		protected SortedList foMMDevices;
		public DeviceParamMediaCmd()
		{
			foMMDevices = new SortedList();
			foValue = new MediaCmdItem();
		}

		public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
		{
			// Read-only when the parameter itself is read-only or the caller forces it.
			bool bReadOnly = bReadOnly = fbReadOnly ? true : bForceReadOnly;

			DeviceParamMediaCmds oPanel = new DeviceParamMediaCmds();

			// Width must be set before gCreateMMDevicesComp, because the combo width is taken from
			// Width - 20, here 384.
			oPanel.Width = 404;
			oPanel.Height = 130;

			oPanel.gCreateMMDevicesComp(foMMDevices, poMediaCmdItem.sDeviceId);
			oPanel.Enabled = !bReadOnly;
			oPanel.peChanged = eChanged;

			// The first editor sits on the left and the second at x 204; each is filled from the
			// same device combo with its own item id and command.
			oPanel.oControl1 = new DeviceParamMediaCmdPanel();
			oPanel.oControl1.gCreateControls(true, bReadOnly);
			oPanel.oControl1.Width = 200;
			oPanel.oControl1.Height = 88;
			oPanel.oControl1.gFillComboBox(oPanel.cmbDevices, poMediaCmdItem.sDeviceId, poMediaCmdItem.iValue, poMediaCmdItem.sCommand);
			oPanel.oControl1.peChanged = eChanged;
			oPanel.oControl1.Parent = oPanel;
			oPanel.Controls.Add(oPanel.oControl1);
			oPanel.oControl1.Left = 2;
			oPanel.oControl1.Top = 30;


			oPanel.oControl2 = new DeviceParamMediaCmdPanel();
			oPanel.oControl2.gCreateControls(false, bReadOnly);
			oPanel.oControl2.Top = 30;
			oPanel.oControl2.Left = 204;
			oPanel.oControl2.Width = 196;
			oPanel.oControl2.Height = 88;
			oPanel.oControl2.gFillComboBox(oPanel.cmbDevices, poMediaCmdItem.sDeviceId, poMediaCmdItem.iValue2, poMediaCmdItem.sCommand2);
			oPanel.oControl2.peChanged = eChanged;
			oPanel.oControl2.Parent = oPanel;
			oPanel.Controls.Add(oPanel.oControl2);

			return oPanel;
		}
		public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
		{
			return true;
		}
		public MediaCmdItem poMediaCmdItem
		{
			get { return (MediaCmdItem)foValue; }
		}
		public override void gClear()
		{
			if (foDefault != null)
				poMediaCmdItem.gAssign(foDefault as MediaCmdItem);
		}

		public override void gSetValue(Control oControl)
		{
			DeviceParamMediaCmds oPanel = (DeviceParamMediaCmds)oControl;

			// Reset first, so with no device selected the value ends as ids -1 and null strings.
			poMediaCmdItem.iValue = -1;
			poMediaCmdItem.iValue2 = -1;
			poMediaCmdItem.sCommand = null;
			poMediaCmdItem.sCommand2 = null;
			poMediaCmdItem.sDeviceId = null;

			if (oPanel.cmbDevices.SelectedIndex == -1) return;
			poMediaCmdItem.sDeviceId = (oPanel.cmbDevices.Items[oPanel.cmbDevices.SelectedIndex] as MediaCmdDeviceItem).sId;
			// The out arguments write straight into the item's fields.
			oPanel.oControl1.gGetData(out poMediaCmdItem.iValue, out poMediaCmdItem.sCommand);
			if (oPanel.oControl2 == null) return;
			oPanel.oControl2.gGetData(out poMediaCmdItem.iValue2, out poMediaCmdItem.sCommand2);
		}

		/// <summary>
		/// Builds the device catalog. A localize-only load just renames devices and items already
		/// present and never adds any. Devices without an id are skipped.
		/// </summary>
		public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
		{
			base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);

			XmlNode oXmlNode = oPartNode[csDVCParamMediaCmd];
			if (oXmlNode == null) return;

			XmlNode oNode = oXmlNode[csDVCParamMMDevices];
			if (oNode == null) return;

			foreach (XmlNode oNodeTmp in oNode)
			{
				if (oNodeTmp.Name != csDVCParamMMDevice) continue;
				string sMMDeviceId = Lib.gsXmlAttr(oNodeTmp, "id");
				if (sMMDeviceId == null) continue;
				string sMMDeviceName = Lib.gsXmlAttr(oNodeTmp, "name");

				// An existing device is reused, so a full load merges into it; SortedList.Add
				// throws if an item id is already present under that device.
				MediaCmdDeviceItem oDevice = (MediaCmdDeviceItem)foMMDevices[sMMDeviceId];
				if (bLocalizeOnly)
				{
					if (oDevice == null) continue;
					if (sMMDeviceName != null) oDevice.sName = sMMDeviceName;
				}
				else
				{
					if (oDevice == null)
					{
						oDevice = new MediaCmdDeviceItem();

						oDevice.sId = sMMDeviceId;
						oDevice.poItems = new SortedList();

						foMMDevices.Add(sMMDeviceId, oDevice);
					}
					oDevice.sName = sMMDeviceName;
				}

				XmlNode oList = oNodeTmp[csXmlParamItems];
				if (oList == null) continue;
				foreach (XmlNode oItem in oList)
					if (oItem.Name == csXmlParamItem)
					{
						string sValue = null;
						sValue = Lib.gsXmlAttr(oItem, "id");
						// Items whose id is missing, not a number or -1 are skipped, as are items
						// without a name.
						int iValue = Lib.giStrToIntDef(sValue, -1);
						if (iValue == -1) continue;
						sValue = Lib.gsXmlAttr(oItem, "name");
						if (sValue == null) continue;

						if (bLocalizeOnly)
						{
							// Renaming needs an existing item id and a non-empty name.
							if (oDevice.poItems.ContainsKey(iValue) && sValue != "")
								((ParamItem)oDevice.poItems[iValue]).sText = sValue;
						}
						else
						{
							ParamItem oMMItem = new ParamItem();

							oMMItem.iValue = iValue;
							oMMItem.sText = sValue;
							oMMItem.sData = Lib.gsXmlAttr(oItem, "data");
							oDevice.poItems.Add(iValue, oMMItem);
						}
					}

			}

			mLoadDefault(oXmlNode, bLocalizeOnly);
		}
		/// <summary>
		/// The value is copied into a new item unless localizing; the catalog is shared by
		/// reference, and the default is always copied into a new MediaCmdItem.
		/// </summary>
		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			base.gAssign(oParam, bLocalizeOnly);

			if (oParam is DeviceParamMediaCmd)
			{
				DeviceParamMediaCmd oCmd = (DeviceParamMediaCmd)oParam;

				if (!bLocalizeOnly)
				{
					foValue = new MediaCmdItem();
					poMediaCmdItem.gAssign(oCmd.poMediaCmdItem);
				}

				foMMDevices = oCmd.foMMDevices;
				foDefault = new MediaCmdItem();
				((MediaCmdItem)foDefault).gAssign((MediaCmdItem)oParam.poDefault);
			}
		}

		/// <summary>
		/// Root and non-root backups are separate slots, each a new copy of the current value.
		/// </summary>
		public override void gBackup(bool bRoot)
		{
			MediaCmdItem oBackup;
			if (bRoot)
			{
				foBackupRoot = new MediaCmdItem();
				oBackup = (MediaCmdItem)foBackupRoot;
			}
			else
			{
				foBackup = new MediaCmdItem();
				oBackup = (MediaCmdItem)foBackup;
			}

			oBackup.gAssign(poMediaCmdItem);
		}
		/// <summary>
		/// Copies into the existing value object rather than replacing it.
		/// </summary>
		public override void gRestore(bool bRoot)
		{
			MediaCmdItem oBackup;
			if (bRoot)
				oBackup = (MediaCmdItem)foBackupRoot;
			else
				oBackup = (MediaCmdItem)foBackup;


			poMediaCmdItem.gAssign(oBackup);
		}
		/// <summary>
		/// Two layouts are read. A default is read from attributes on the node itself (mmdevice,
		/// item, direct, item2, direct2). A saved value is read from an item child (mmdeviceid,
		/// selected, cmd, selected2, cmd2). In both, a missing id becomes 0.
		/// </summary>
		public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
		{
			if (bLoadingDefault)
			{
				if (oXmlNode == null) return;

				poMediaCmdItem.sDeviceId = Lib.gsXmlAttr(oXmlNode, csXmlParamMMDefDevice);
				poMediaCmdItem.iValue = Lib.giStrToIntDef(Lib.gsXmlAttr(oXmlNode, csXmlParamMMDefItem), 0);
				poMediaCmdItem.sCommand = Lib.gsXmlAttr(oXmlNode, csXmlParamMMDefDirect);

				poMediaCmdItem.iValue2 = Lib.giStrToIntDef(Lib.gsXmlAttr(oXmlNode, csXmlParamMMDefItem2), 0);
				poMediaCmdItem.sCommand2 = Lib.gsXmlAttr(oXmlNode, csXmlParamMMDefDirect2);
			}
			else
			{
				XmlNode oNode = oXmlNode[csXmlParamItem];
				if (oNode == null) return;

				poMediaCmdItem.iValue = Lib.giStrToIntDef(Lib.gsXmlAttr(oNode, csXmlValueSelected), 0);
				poMediaCmdItem.sCommand = Lib.gsXmlAttr(oNode, csXmlValueCmd);

				poMediaCmdItem.iValue2 = Lib.giStrToIntDef(Lib.gsXmlAttr(oNode, csXmlValueSelected2), 0);
				poMediaCmdItem.sCommand2 = Lib.gsXmlAttr(oNode, csXmlValueCmd2);

				poMediaCmdItem.sDeviceId = Lib.gsXmlAttr(oNode, csXmlParamMMDeviceId);
			}
		}

		/// <summary>
		/// Always writes the item element, even for an unset value, where the ids are -1.
		/// </summary>
		public override void gValueToXml(XmlNode oNode)
		{
			XmlNode oParamNode = Lib.goAppendNewElement(oNode, csXmlParamItem);
			Lib.gSetNodeAttr(oParamNode, csXmlParamMMDeviceId, poMediaCmdItem.sDeviceId);
			Lib.gSetNodeAttr(oParamNode, csXmlValueSelected, poMediaCmdItem.iValue);
			Lib.gSetNodeAttr(oParamNode, csXmlValueCmd, poMediaCmdItem.sCommand);

			Lib.gSetNodeAttr(oParamNode, csXmlValueSelected2, poMediaCmdItem.iValue2);
			Lib.gSetNodeAttr(oParamNode, csXmlValueCmd2, poMediaCmdItem.sCommand2);
		}
		#region GetSelectedCommand
		/// <summary>
		/// SortedList's indexer gives null for a missing key, so an unknown device or item gives
		/// "". An item with empty data uses the direct command; otherwise its data is the command.
		/// </summary>
		private string msGetSelectedCommand(string sDeviceId, int iValue, string sDirectCommand)
		{
			if (sDeviceId == null) return "";
			MediaCmdDeviceItem oDevice = (MediaCmdDeviceItem)foMMDevices[sDeviceId];
			if (oDevice == null) return "";

			ParamItem oItem = (ParamItem)oDevice.poItems[iValue];
			if (oItem == null) return "";

			if (oItem.sData == "")
				return sDirectCommand;
			else
				return oItem.sData;
		}

		public string gsGetSelectedCommand()
		{
			MediaCmdItem oItem = (MediaCmdItem)foValue;
			if (oItem == null) return "";

			return msGetSelectedCommand(oItem.sDeviceId, oItem.iValue, oItem.sCommand);
		}
		/// <summary>
		/// Same lookup for the second command, using the same device.
		/// </summary>
		public string gsGetSelectedCommandDouble()
		{
			MediaCmdItem oItem = (MediaCmdItem)foValue;
			if (oItem == null) return "";

			return msGetSelectedCommand(oItem.sDeviceId, oItem.iValue2, oItem.sCommand2);
		}
		#endregion



		/// <summary>
		/// Shows each command as "text [direct]" when the item's data is empty, or as the item text
		/// otherwise, joined by ", ". An item "Play" with empty data and command "X", plus no
		/// second item, gives "Play [X], ".
		/// </summary>
		public override string ToString()
		{
			MediaCmdItem oItem = (MediaCmdItem)foValue;
			if (oItem == null) return "";

			string sText = "";
			string sText2 = "";
			MediaCmdDeviceItem oDevice = null;
			if (oItem.sDeviceId != null)
				oDevice = (MediaCmdDeviceItem)foMMDevices[oItem.sDeviceId];

			if (oDevice != null)
			{
				ParamItem oParamItem = (ParamItem)oDevice.poItems[oItem.iValue];
				if (oParamItem != null)
					if (oParamItem.sData == "")
						sText = string.Format("{0} [{1}]", oParamItem.sText, oItem.sCommand);
					else
						sText = oParamItem.sText;

				oParamItem = (ParamItem)oDevice.poItems[oItem.iValue2];
				if (oParamItem != null)
					if (oParamItem.sData == "")
						sText2 = string.Format("{0} [{1}]", oParamItem.sText, oItem.sCommand2);
					else
						sText2 = oParamItem.sText;
			}
			return string.Format("{0}, {1}", sText, sText2);
		}
	}
	#endregion

	#region DeviceParamMediaCmds
	/// <summary>
	/// A group box holding the device combo and the two command editors, which gSetValue reads
	/// from.
	/// </summary>
	public class DeviceParamMediaCmds : GroupBox
	{
		public DeviceParamMediaCmdPanel oControl1;
		public DeviceParamMediaCmdPanel oControl2;

		public ComboBox cmbDevices;


		public EventHandler peChanged;

		public DeviceParamMediaCmds()
		{ }

		/// <summary>
		/// Devices are added in id order and the stored one is selected as it is added; if none
		/// match, SelectedIndex stays -1. The handler is attached after that, so the initial
		/// selection raises no change.
		/// </summary>
		public void gCreateMMDevicesComp(SortedList oMMDevices, string sDeviceId)
		{
			cmbDevices = new ComboBox();
			cmbDevices.Location = new System.Drawing.Point(6, 14);
			cmbDevices.Name = "cmbDevices";
			cmbDevices.Size = new System.Drawing.Size(Width - 20, 21);
			cmbDevices.TabIndex = 1;
			cmbDevices.DropDownStyle = ComboBoxStyle.DropDownList;

			foreach (MediaCmdDeviceItem oDevice in oMMDevices.Values)
			{
				cmbDevices.Items.Add(oDevice);

				if (oDevice.sId == sDeviceId)
					cmbDevices.SelectedIndex = cmbDevices.Items.Count - 1;
			}

			cmbDevices.SelectedIndexChanged += new EventHandler(cmbDevices_SelectedIndexChanged);
			this.Controls.Add(cmbDevices);
		}
		/// <summary>
		/// Forwards with the group box as sender.
		/// </summary>
		void cmbDevices_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			peChanged(this, e);
		}
	}
	#endregion
}
