/*
 * Picks one active device part from all known devices. Only parts whose generic type is in the DVC
 * "fixed" list qualify, or parts whose type is in the "mh" list with the home-automation parameter
 * enabled on the part. The value stores a device guid and a part id. moGetPartItem resolves these
 * against the application's device list on each use and clears the value when the device or part
 * is gone. The editor is a drop-down led by an empty entry, saving writes the ids only while the
 * part still qualifies, and backups keep references to value objects.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Collections;

using Quabemex;

namespace Devices
{
	/// <summary>
	/// Summary for DeviceParamMHPart.
	/// </summary>
	public class DeviceParamMHPart : DeviceParam
	{
        //*****************************
        // Constants
        //*****************************
        private const string csGeneratorSource = "source";
        private const string csGeneratorDest = "destination";

        //*****************************
        // Xml
        //*****************************
        private const string csDVCParamExtra = "extramhpart";

        private const string csXmlFixed = "fixed";
        private const string csXmlMH = "mh";

        private const string csXmlType = "type";

        private const string csXmlValueDevice = "device";
        private const string csXmlValuePartId = "part";

        //*****************************
        // Parameters
        //*****************************
        private ArrayList foFixedList; // list of generictypes that are supported unconditionally
        /// <summary>
        /// Both lists are filled by gLoadFromDvcXml; gAssign shares them by reference with the
        /// source parameter.
        /// </summary>
        private ArrayList foMHList; // list of generictypes that are supported if MH is enabled

        /// <summary>
        /// Format for the ExceptionParam thrown when a listed type is not a known generic type.
        /// </summary>
        private string fsMsgUnknownType = "Unknown type '{0}'!";

		public DeviceParamMHPart()
		{
		}

		// ************************************
		// Editor
		// ************************************

        // returns null if no device part found!
        public DeviceParamMHPartItem goGetItem()
        {
            // Non-null only when the stored guid and part id still resolve and the part still
            // qualifies.
            DeviceParamMHPartItem oItem = moGetPartItem();
            if (oItem != null)
            {
                if (oItem.oPart == null)
                    return null;
                if (mbIsPartReady(oItem.oPart))
                    return oItem;
            }
            return null;
        }

        private DeviceParamMHPartItem moGetPartItem()
        {
            if (foValue == null)
                return null;
            DeviceParamMHPartItem oValue = (DeviceParamMHPartItem)foValue;
            // Side effect: foValue becomes null when the device or part cannot be found. When only
            // the part is missing, the item is still returned with oPart null, so callers check
            // oPart.
            Device oDevice = CApplication.poApp.poDevices.goFindDeviceByGuid(oValue.sDeviceGuid);
            if (oDevice == null)
            {
                foValue = null;
                return null;
            }
            oValue.oPart = oDevice.poDeviceParts[oValue.sPartId];
            if (oValue.oPart == null)
                foValue = null;
            return oValue;
        }

        private bool mbIsPartReady(DevicePart oPart)
        {
            if (oPart == null)
                return false;
            // Requires the lists from gLoadFromDvcXml. A type in the fixed list qualifies
            // unconditionally; a type in the mh list qualifies only while MH is enabled on that
            // part.
            if (foFixedList.IndexOf(oPart.psGenericType) > -1)
                return true;
            if (foMHList.IndexOf(oPart.psGenericType) < 0)
                return false;
            return DeviceParamMH.gbGetMHEnabled(oPart);
        }

        private void mAddComboItem(DevicePart oPart, ComboBox oCombo)
        {
            // A null part yields the empty entry, which has no guid or part id.
            DeviceParamMHPartItem oItem = new DeviceParamMHPartItem();
            oItem.oPart = oPart;
            if (oPart != null)
            {
                oItem.sDeviceGuid = oPart.poOwner.pGuid.ToString();
                oItem.sPartId = oPart.psId;
            }
            oCombo.Items.Add(oItem);
        }


        // ************************************
        //  IValueContainer
        // ************************************
        public override Control goCreateControl(EventHandler eChanged, 
            bool bForceReadOnly)
        {
            ComboBox oCombo = new ComboBox();
            oCombo.Enabled = !fbReadOnly && !bForceReadOnly;

            DeviceList oDevices = CApplication.poApp.poDevices; // fill combo with all parts
            // Lets the user choose no part; gSetValue stores null for it, and gbEmptyControl
            // reports it as empty.
            mAddComboItem(null, oCombo); // empty item

            foreach (Device oDevice in oDevices)
            {
                foreach (DevicePart oPart in oDevice.poDeviceParts.poPartsList)
                {
                    // Inactive parts and module parts that are not alive are never offered.
                    if (!oPart.pbActive)
                        continue;
                    if (oPart.gbIsModule() && !oPart.gbIsAliveModule())
                        continue;
                    if (mbIsPartReady(oPart))
                        mAddComboItem(oPart, oCombo);
                }
            }
            oCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            // The handler is attached before the current value is selected below, so that
            // selection also raises eChanged.
            oCombo.SelectedIndexChanged += new EventHandler(eChanged);
            oCombo.Width = 200;
            oCombo.Height = 23;
            oCombo.DropDownWidth = oCombo.Width * 2;
            if (foValue != null)
            {
                DeviceParamMHPartItem oValue = moGetPartItem();
                if (oValue != null)
                {
                    if (mbIsPartReady(oValue.oPart))
                    {
                        // Entries match on the same owner device object and the same part id.
                        foreach (DeviceParamMHPartItem oItem in oCombo.Items)
                        {
                            if (oItem.oPart == null)
                                continue;
                            if (oItem.oPart.poOwner != oValue.oPart.poOwner)
                                continue;
                            if (oItem.oPart.psId == oValue.oPart.psId)
                            {
                                oCombo.SelectedIndex = oCombo.Items.IndexOf(oItem);
                                break;
                            }
                        }
                    }
                }
            }

            return oCombo;
        }
        
        public override bool gbCheckValue(Control oControl,
            ref Control oFocusedControl)
        {
            return true;
        }

        public override void gSetValue(Control oControl)
        {
            ComboBox oCombo = (ComboBox)oControl;
            // The value is cleared first. It ends up as a copy of the selected entry, or stays
            // null for no selection or the empty entry.
            foValue = null;
            if (oCombo.SelectedIndex == -1)
                return;
            DeviceParamMHPartItem oValue = new DeviceParamMHPartItem();
            DeviceParamMHPartItem oItem = (DeviceParamMHPartItem)oCombo.Items[oCombo.SelectedIndex];
            if (oItem.oPart == null)
                return;
            oValue.gAssign(oItem);
            foValue = oValue;
        }

        // ************************************
        //  XML
        // ************************************
        
        public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
		{
			base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
            if (!bLocalizeOnly)
            {
                // Full loads rebuild both lists. With no extra node they stay empty, so no part
                // qualifies; localize-only loads keep the lists.
                foFixedList = new ArrayList();
                foMHList = new ArrayList();

                XmlNode oExtraNode = oPartNode[csDVCParamExtra];
                if (oExtraNode == null)
                    return;
                XmlNode oFixedRoot = oExtraNode[csXmlFixed];
                XmlNode oMHRoot = oExtraNode[csXmlMH];

                mLoadGroupList(oFixedRoot, foFixedList);
                mLoadGroupList(oMHRoot, foMHList);
  
                mLoadDefault(oExtraNode, bLocalizeOnly);
            }
		}

        private void mLoadGroupList(XmlNode oRoot, ArrayList oList)
        {
            if (oRoot == null)
                return;
            foreach (XmlNode oItemNode in oRoot.ChildNodes)
            {
                // Only "type" children with a "value" attribute count. An unknown generic type
                // aborts the load with ExceptionParam.
                if (oItemNode.Name != csXmlType)
                    continue;
                string sGenericType = Lib.gsXmlAttr(oItemNode, "value");
                if (sGenericType == null)
                    continue;
                if (GenericPackDefs.poGenericTypes.goFindById(sGenericType) == null)
                    throw new ExceptionParam(String.Format(fsMsgUnknownType, sGenericType));
                oList.Add(sGenericType);
            }
        }

        public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
        {
            base.gAssign(oParam, bLocalizeOnly);
            if (oParam is DeviceParamMHPart)
            {
                DeviceParamMHPart oParamMHPart = (DeviceParamMHPart)oParam;
                // The value object and both lists are taken by reference, so this parameter and
                // the source share them.
                foValue = oParamMHPart.poValue;
                foFixedList = oParamMHPart.foFixedList;
                foMHList = oParamMHPart.foMHList;
            }
        }

        public override bool gbEmptyControl(Control oControl, 
            ref Control oFocusedControl)
        { return ((ComboBox)oControl).SelectedIndex == -1 ||
            ((DeviceParamMHPartItem)((ComboBox)oControl).SelectedItem).oPart == null; }
        
        // ************************************
        //  backup
        // ************************************
        public override void gBackup(bool bRoot)
        {
            // Stores a reference to the value. gSetValue replaces foValue with a new object
            // instead of editing it, so the backup keeps the earlier selection.
            if (bRoot)
                foBackupRoot = poValue;
            else
                foBackup = poValue;
        }

        public override void gRestore(bool bRoot)
        {
            if (bRoot)
                foValue = foBackupRoot;
            else
                foValue = foBackup;
        }

        public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
        {
            // Defaults are ignored. Guid and part id are read from attributes of the node itself,
            // and the part is resolved later by moGetPartItem.
            if (!bLoadingDefault)
            {
                DeviceParamMHPartItem oValue = new DeviceParamMHPartItem();
                foValue = oValue;
                oValue.sDeviceGuid = Lib.gsXmlAttr(oXmlNode, 
                    csXmlValueDevice);
                oValue.sPartId = Lib.gsXmlAttr(oXmlNode, 
                    csXmlValuePartId);
            }
        }

        public override void gValueToXml(XmlNode oNode)
        {
            if (foValue == null)
                return;

            // Nothing is written unless the part resolves and still qualifies, so an unresolved or
            // ineligible choice leaves both attributes absent.
            DeviceParamMHPartItem oValue = moGetPartItem();
            if (oValue == null)
                return;
            if (oValue.oPart == null)
                return;
            if (!mbIsPartReady(oValue.oPart))
                return;

            Lib.gSetNodeAttr(oNode, csXmlValueDevice, 
                oValue.oPart.poOwner.pGuid);
            Lib.gSetNodeAttr(oNode, csXmlValuePartId, oValue.oPart.psId);
        }

        // ************************************
        //  misc
        // ************************************
        
        protected override string msGetValue()
        {
            return ToString();
        }
        protected override string msGetBackupValue()
        {
            // Requires a root backup; a null foBackupRoot here throws.
            return foBackupRoot.ToString();
        }

        /// <summary>
        /// Clearing keeps the current selection.
        /// </summary>
        public override void gClear() {}

        public override string ToString()
        {
            if (foValue == null)
                return "";
            // Resolving may null foValue when the device or part no longer exists.
            DeviceParamMHPartItem oValue = moGetPartItem();
            if (oValue == null)
                return "";
            return(oValue.ToString());
        }

        #region Member classes
        // ************************************
        // MHPartItem
        // ************************************
        public class DeviceParamMHPartItem
        {
            public string sDeviceGuid;
            public string sPartId;
            public void gAssign(DeviceParamMHPartItem oItem)
            {
                oPart = oItem.oPart;
                sDeviceGuid = oItem.sDeviceGuid;
                sPartId = oItem.sPartId;
            }

            public override string ToString()
            {
                if (oPart == null)
                    return "";
                // Example: MH name "Hall", device "D1" and part text "P2" give "Hall (D1 - P2)".
                // The device name is left out when the owner is the WWW server device, and the MH
                // wrapper is left out when the part has no MH name.
                string s = oPart.ToString();
                if (!oPart.poOwner.pbWWWServer)
                    s = String.Format("{0} - {1}", oPart.poOwner.psName, s);

                string sName = DeviceParamMH.gsGetMHName(oPart);
                if (sName != null)
                    s = String.Format("{0} ({1})", sName, s);
                return s;
            }

            /// <summary>
            /// Resolved from the guid and part id; this reference is not written to XML.
            /// </summary>
            public DevicePart oPart = null;
        } // MHPartItem
        #endregion // Member classes
    } // DeviceParamMHPart
}
