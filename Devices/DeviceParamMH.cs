/*
 * Edits one per-part item for the home-automation parameter: an enabled flag, text, group, control
 * icon, mode and favorite. It moves this item between DVC/XML, a DeviceParamMHPanel editor,
 * backups and a display string. The group, control and mode lists are static, so all instances
 * share them; ids stored in the item are resolved against them to ParamItem text and data. A
 * default item loaded from the extra "default" node carries disable flags and an optional control
 * whitelist; these restrict the editor and override values loaded from XML. goCreateControl fills
 * the panel, Changed forwards edits to the caller, and gSetValue copies the panel back into the
 * item.
 */
using System;
using System.Xml;
using System.Collections;
using System.Windows.Forms;

using Quabemex;
using Devices;
using Briritor.Data;

namespace Devices
{
    /// <summary>
    /// Summary for DeviceParamMH.
    /// </summary>
    public class DeviceParamMH : DeviceParam
    {
        //***************************
        // Xml
        //***************************
        protected const string csDVCParamExtraMH = "extramh";
        /// <summary>
        /// Element and attribute names read by gValueFromXml and written by gValueToXml; renaming
        /// one means XML that uses the old name is no longer read.
        /// </summary>
        protected const string csXmlParamItem = "item";
        protected const string csXmlParamGroups = "groups";
        protected const string csXmlParamControls = "controls";
        protected const string csXmlEnabled = "enabled";
        protected const string csXmlText = "text";
        protected const string csXmlFavorite = "favorite";

        protected const string csXmlParamMode = "mode";
        protected const string csXmlParamGroup = "group";
        protected const string csXmlParamControl = "control";
        /// <summary>
        /// Attribute of the default node whose letters are tested by mbIsSetDefaultDisable.
        /// </summary>
        protected const string csXmlParamDisable = "disable";

        protected const string csXmlParamModes = "modes";
        protected const string csXmlParamBitmap = "bitmap";

        /// <summary>
        /// Group data used by gSetValue when the selected group's sData does not parse as a number.
        /// </summary>
        protected const int ciDefGroup = 1;
        protected const int ciDefControl = 0;

        //***************************
        // IValueContainer
        //***************************
        protected EventHandler feChanged;

        //***************************
        // Parameters
        //***************************
        protected CKeyList foFavorites = null;

        /// <summary>
        /// Static, so every instance reads the same lists; entries are cast to ParamItem and
        /// matched by iValue.
        /// </summary>
        protected static ArrayList foGroups = new ArrayList();
        protected static ArrayList foControls = new ArrayList();
        protected static ArrayList foModes = new ArrayList();
        /// <summary>
        /// Created on first access through poImages.
        /// </summary>
        protected static ArrayList foImages = null;
        protected static ArrayList foPrograms = new ArrayList();
        /// <summary>
        /// Returned as psName by every instance.
        /// </summary>
        public static string psMHName = "briritor@home";
        
        /// <summary>
        /// Set by gChange and gSetValue when the enabled flag differs; cleared by gResetChanged.
        /// </summary>
        protected bool fbEnableChanged = false;
        // ******************************
        #region Properties
        // ******************************
        public DeviceParamMH() 
        {
            foValue = new DeviceParamMHItem();
        }

        public override string psName
        {
            get { return psMHName; }
            // Assignments are ignored, so psName always reports psMHName.
            set { ; } // empty
        }

        public bool pbEnableChanged
        {
            get { return fbEnableChanged; }
            set { fbEnableChanged = value; }
        }

        public static ArrayList poImages
        {
            get
            {
                if (foImages == null)
                    foImages = new ArrayList();
                return foImages;
            }
        }

        public static ArrayList poGroups
        {
            get { return foGroups; }
        }

        public static ArrayList poControls
        {
            get { return foControls; }
        }

        public static ArrayList poModes
        {
            get { return foModes; }
        }

        public static ArrayList poPrograms
        {
            get { return foPrograms; }
        }

        public CKeyList poFavorites
        {
            get { return foFavorites; }
            set { foFavorites = value; }
        }
        #endregion Properties
        // ******************************
        #region Param
        // ******************************
        public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
        {
            base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
            // Without the extra node, only the base parameter data is loaded.
            XmlNode oExtraNode = oPartNode[csDVCParamExtraMH];
            if (oExtraNode == null)
                return;
            // Defaults are loaded only on full loads; a localize-only load keeps the defaults
            // already present.
            if (!bLocalizeOnly)
                mLoadDefault(oExtraNode, bLocalizeOnly);
        }

        public override bool gbEmptyControl(Control oControl,
            ref Control oFocusedControl) { return false; }

        public override bool gbIsUnique() { return true; }

        public override void gChange()
        {
            base.gChange();

            // With no root backup to compare against, any change counts as an enable change.
            // Otherwise the flag is compared with the backup. goGetMhItem also refreshes the
            // item's data fields as a side effect.
            DeviceParamMHItem oBackupRoot = foBackupRoot as DeviceParamMHItem;
            if (oBackupRoot == null)
                fbEnableChanged = true;
            else if (oBackupRoot.bEnabled != goGetMhItem().bEnabled)
                fbEnableChanged = true;

            // The web server is told about the change only when one exists.
            if (CApplication.poApp.poWwwServer != null)
                CApplication.poApp.poWwwServer.gParameterChanged(null, this);
        }

        public override void gClear()
        {
            if (foValue == null)
                foValue = new DeviceParamMHItem();
            // A loaded default is copied into the value. Without a default, the item becomes
            // disabled with empty text, or with the part name when the owner is a module part.
            DeviceParamMHItem oDeviceParamMHItem = (DeviceParamMHItem)foValue;
            if (foDefault != null)
                oDeviceParamMHItem.gAssign(foDefault as DeviceParamMHItem);
            else
            {
                oDeviceParamMHItem.bEnabled = false;
                oDeviceParamMHItem.sText = "";
                if (poOwner is DevicePart && ((DevicePart)poOwner).gbIsModule())
                    oDeviceParamMHItem.sText = ((DevicePart)poOwner).psName;
            }
        }

        public override bool gbSharedOnTarget() { return true; }

        public override void gResetChanged()
        {
            base.gResetChanged();
            fbEnableChanged = false;
        }

        public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
        {
            // we need the default values for creation
            object oDefault = foDefault;
            // base.gAssign may replace foDefault; for localize-only calls the saved default is put
            // back so creation still has it.
            base.gAssign(oParam, bLocalizeOnly);
            if (bLocalizeOnly)
                foDefault = oDefault;

            if (!(oParam is DeviceParamMH))
                return;
            if (bLocalizeOnly)
                return;

            // The source's item fields are copied into a new item. The favorites list, by
            // contrast, is the same CKeyList object the source holds.
            base.poValue = new DeviceParamMHItem();
            this.foFavorites = ((DeviceParamMH)oParam).poFavorites;
            ((DeviceParamMHItem)foValue).gAssign((DeviceParamMHItem)oParam.poValue);
        }

        #endregion Param
        // ******************************
        // WWW
        // ******************************

        public override bool gbWww() { return true; }

        public override bool gbWwwEnabled()
        {
            // The parameter counts as web-enabled only when a value exists and its enabled flag is
            // set.
            if(foValue == null) return false;
            return ((DeviceParamMHItem)foValue).bEnabled;
        }

        // ******************************
        //  IValueContainer
        // ******************************

        public override void gSetValue(Control oControl)
        {
            DeviceParamMHPanel oPanel = (DeviceParamMHPanel)oControl;
            DeviceParamMHItem oItem = ((DeviceParamMHItem)foValue);
            bool bWasEnabled = oItem.bEnabled;
            oItem.bEnabled = oPanel.cbEnableMH.Checked;
            // Only a real change of the checkbox state marks fbEnableChanged; setting the same
            // state does not clear it.
            if (bWasEnabled != oItem.bEnabled)
                fbEnableChanged = true;
			oItem.sText = oPanel.edtMHText.Text;
            // The favorite is cleared first, so with no selection the item ends up with no
            // favorite.
            oItem.sFavorite = null;
            if (oPanel.cmbFavorites.SelectedIndex > -1)
                oItem.sFavorite = ((CMHDatapoint)oPanel.cmbFavorites.Items[oPanel.cmbFavorites.SelectedIndex]).psId;

            // Mode, group and control are left untouched when their combo has no selection.
            if (oPanel.cmbMHMode.SelectedIndex > -1)
            {
                ParamItem oParamItem = (ParamItem)oPanel.cmbMHMode.Items[oPanel.cmbMHMode.SelectedIndex];
                oItem.iMode = oParamItem.iValue;
                // sData is parsed and cast to ushort: "3" gives 3, text that does not parse gives
                // 0, and "-1" wraps to 65535.
                oItem.iModeData = (ushort)Lib.giStrToIntDef(oParamItem.sData, 0);
            }

            if (oPanel.cmbGroup.SelectedIndex > -1)
            {
                ParamItem oParamItem = (ParamItem)oPanel.cmbGroup.Items[oPanel.cmbGroup.SelectedIndex];
                oItem.iGroup = oParamItem.iValue;
                oItem.iGroupData = (ushort)Lib.giStrToIntDef(oParamItem.sData, ciDefGroup);
            }
            if (oPanel.cmbControlIcon.SelectedIndex > -1)
            {
                ParamItem oParamItem = (ParamItem)oPanel.cmbControlIcon.Items[oPanel.cmbControlIcon.SelectedIndex];
                oItem.iControl = oParamItem.iValue;
                oItem.iControlData = (ushort)Lib.giStrToIntDef(oParamItem.sData, 0);
            }
        }

        public override bool gbCheckValue(Control oControl,
            ref Control oFocusedControl)
        {
            DeviceParamMHPanel oPanel = (DeviceParamMHPanel)oControl;
            // Passes when the text box is disabled or holds non-blank text. Otherwise the label is
            // named in the message and the text box gets the focus.
            if (!oPanel.edtMHText.Enabled || oPanel.edtMHText.Text.Trim() != "")
                return true;
            Messages.MsgEmptyField(oPanel.lblText.Text);
            oFocusedControl = oPanel.edtMHText;
            return false;
        }

        public override string ToString()
        {
            DeviceParamMHItem oItem = (DeviceParamMHItem)foValue;
            if (oItem == null)
                return "";
            if (!oItem.bEnabled)
                return DeviceParamMHPanel.psMHDisabled;
            // Example: group text "G1", control "C2", mode "M", text "Hall" gives "(G1, C2, M,
            // Hall)". An id missing from its list contributes an empty string.
            string s = "({0}, {1}, {2}, {3})";
            object[] a = new object[]{
                msGetItem(foGroups, oItem.iGroup), 
                msGetItem(foControls, oItem.iControl), 
                msGetItem(foModes, oItem.iMode), 
                oItem.sText};
            return String.Format(s, a);
        }

        /// <summary>
        /// Returns the text of an ItemObject
        /// </summary>
        /// <param name="oList">List to be searched</param>
        /// <param name="iValue">Id of search item</param>
        /// <returns>Empty string if item not found</returns>
        private string msGetItem(ArrayList oList, int iValue)
        {
            ParamItem oParamItem = goGetItem(oList, iValue);
            if (oParamItem == null)
                return "";
            return oParamItem.sText;
        }

        //***************************
        // ValueContainer interface
        //***************************

        /// <summary>
        /// Special create for controlbar
        /// </summary>
        public override Control goCreateControl(EventHandler eChanged, 
            bool bForceReadOnly)
        {
            // feChanged stays null until the end, so SelectedIndex changes made while the combos
            // are filled reach Changed but are not forwarded to the caller.
            feChanged = null;
            DeviceParamMHPanel oPanel = new DeviceParamMHPanel();

            // The panel builds its icon controls from the static image and control lists.
            oPanel.gCreateControls(foImages, foControls);
            DeviceParamMHItem oItem = ((DeviceParamMHItem)foValue);

            oPanel.cbEnableMH.Checked = oItem.bEnabled;
            oPanel.edtMHText.Text = oItem.sText; 

            oPanel.Enabled = !bForceReadOnly;
            oPanel.cbEnableMH.CheckedChanged += new EventHandler(Changed);
            oPanel.cmbControlIcon.SelectedIndexChanged += new EventHandler(Changed);
            oPanel.cmbMHMode.SelectedIndexChanged += new EventHandler(Changed);
            oPanel.cmbGroup.SelectedIndexChanged += new EventHandler(Changed);
			oPanel.edtMHText.TextChanged += new EventHandler(Changed);
            oPanel.cmbFavorites.SelectedIndexChanged += new EventHandler(Changed);

            // Runs before the combos are filled and uses the checkbox state just set from the
            // item.
            mEnableSubControls(oPanel); // disable the selection combos

            oPanel.cmbMHMode.Items.Clear();
            int i;
            // Every mode is listed; the one whose iValue equals the item's mode is selected.
            foreach (ParamItem oParamItem in foModes)
            {
                i = oPanel.cmbMHMode.Items.Add(oParamItem);
                if (oItem.iMode == oParamItem.iValue)
                    oPanel.cmbMHMode.SelectedIndex = i;
            }

            oPanel.cmbGroup.Items.Clear();
            foreach (ParamItem oParamItem in foGroups)
            {
                // While the default does not lock groups ('G'), only groups with a non-null sMark
                // are offered. When groups are locked, all groups are listed so the fixed value
                // can still be shown.
                if (!mbIsSetDefaultDisable('G') && oParamItem.sMark == null)
                    continue;
                i = oPanel.cmbGroup.Items.Add(oParamItem);
                if (oItem.iGroup == oParamItem.iValue)
                    oPanel.cmbGroup.SelectedIndex = i;
            }

            oPanel.cmbFavorites.Items.Clear();
            // poFavorites must be set before this runs. The favorite whose psId equals the item's
            // sFavorite is selected.
            foreach (CMHDatapoint oMHFavorite in poFavorites.Values)
            {
                oPanel.cmbFavorites.Items.Add(oMHFavorite);
                if (oMHFavorite.psId == oItem.sFavorite)
                    oPanel.cmbFavorites.SelectedIndex = oPanel.cmbFavorites.Items.Count - 1;
            }

            oPanel.cmbControlIcon.Items.Clear();
            foreach (ParamItem oParamItem in foControls)
            {
                // When the item carries an oControlsEnabled list, taken from the default's
                // controls node, only control ids in that list are offered.
                if (oItem.oControlsEnabled != null)
                    if(oItem.oControlsEnabled.IndexOf(oParamItem.iValue) < 0)
                        continue;
                i = oPanel.cmbControlIcon.Items.Add(oParamItem);
                if (oItem.iControl == oParamItem.iValue)
                    oPanel.cmbControlIcon.SelectedIndex = i;
            }

            oPanel.Width = 404;
            // With more than one favorite the panel is made taller to show the favorites combo.
            // Otherwise that combo is disabled and the panel is 115 pixels high.
            if (poFavorites.Keys.Count > 1)
                oPanel.Height = 146;
            else
            {
                oPanel.cmbFavorites.Enabled = false;
                oPanel.cmbFavorites.Visible = true;
                oPanel.Height = 115;
            }
            // Installed last, so only user edits after creation are forwarded.
            feChanged = eChanged;
            return oPanel;
        }

        public static ParamItem goGetItem(ArrayList oList, int iValue)
        {
            // Linear search; the first entry with a matching iValue wins, and null means no match.
            foreach (ParamItem oParamItem in oList)
                if (oParamItem.iValue == iValue)
                    return oParamItem;
            return null;
        }

        //****************************
        // manage controls
        //****************************
        private bool mbIsSetDefaultDisable(char cFlag)
        {
            // No default or no disable string means nothing is locked. Example: sDisable "GT"
            // locks groups and text but not 'C'.
            if (foDefault == null)
                return false;
            string psDisable = ((DeviceParamMHItem)foDefault).sDisable;
            if (psDisable == null)
                return false;
            return psDisable.IndexOf(cFlag) > -1;
        }

        private void mEnableSubControls(DeviceParamMHPanel oPanel)
        {
            // The enable checkbox is locked only by 'E'. The other inputs also need the checkbox
            // checked and the panel enabled, and the two images follow only that combined state.
            oPanel.cbEnableMH.Enabled = !mbIsSetDefaultDisable('E');

            bool bEnabled = oPanel.cbEnableMH.Checked && oPanel.Enabled;
            oPanel.cmbControlIcon.Enabled = bEnabled && !mbIsSetDefaultDisable('C');
            oPanel.cmbMHMode.Enabled = bEnabled && !mbIsSetDefaultDisable('M');
            oPanel.cmbGroup.Enabled = bEnabled && !mbIsSetDefaultDisable('G');
            oPanel.edtMHText.Enabled = bEnabled && !mbIsSetDefaultDisable('T');
			oPanel.cmbFavorites.Enabled = bEnabled && !mbIsSetDefaultDisable('F');
            oPanel.imgGroup.Enabled = bEnabled;
            oPanel.imgControl.Enabled = bEnabled;

            // The label is bold while the text box is editable, which is exactly when gbCheckValue
            // demands non-blank text.
            if (oPanel.edtMHText.Enabled)
                oPanel.lblText.Font = new System.Drawing.Font(new System.Drawing.Font(
                        System.Drawing.FontFamily.GenericSansSerif, 8.25f), 
                    System.Drawing.FontStyle.Bold);
            else 
                oPanel.lblText.Font = new System.Drawing.Font(
                    System.Drawing.FontFamily.GenericSansSerif, 8.25f);
        }

        private void Changed(object sender, EventArgs e)
        {
            DeviceParamMHPanel oPanel = foControl as DeviceParamMHPanel;
            if (feChanged == null)
                return;
            // The caller receives foControl as sender. Only a checkbox change re-evaluates which
            // sub-controls are enabled.
            feChanged(foControl, e);
            if(sender == oPanel.cbEnableMH)
                mEnableSubControls(oPanel); // enable the selection combos
        }
        // ****************************
        // Backup
        // ****************************

        public override void gBackup(bool bRoot)
        {
            DeviceParamMHItem oNewItem;
            // Each backup is a new item holding a field copy, so later edits to foValue do not
            // alter it.
            if (bRoot)
            {
                foBackupRoot = new DeviceParamMHItem();
                oNewItem = (DeviceParamMHItem)foBackupRoot;
            }
            else
            {
                foBackup = new DeviceParamMHItem();
                oNewItem = (DeviceParamMHItem)foBackup;
            }
            oNewItem.gAssign((DeviceParamMHItem)foValue);
        }

        public override void gRestore(bool bRoot)
        {
            // Expects gBackup with the same bRoot to have run before. The backup is copied into
            // the existing foValue object, so references to the value stay valid.
            DeviceParamMHItem oOldItem;
            if (bRoot)
                oOldItem = (DeviceParamMHItem)foBackupRoot;
            else
                oOldItem = (DeviceParamMHItem)foBackup;
            ((DeviceParamMHItem)foValue).gAssign(oOldItem);
        }

        //****************************
        // MH
        //****************************

        public string gsGetText()
        {
            return ((DeviceParamMHItem)foValue).sText;
        }

        public DeviceParamMHItem goGetMhItem()
        {
            // Mutates foValue: each data field is recomputed from the static lists for the current
            // id. Example: iGroup 5 whose ParamItem has sData "12" gives iGroupData 12, and an id
            // not found gives 0.
            DeviceParamMHItem oItem = (DeviceParamMHItem)foValue;
            oItem.iGroupData = (ushort)giGetDataForId(foGroups, oItem.iGroup, 
                0);
            oItem.iControlData = (ushort)giGetDataForId(foControls, oItem.iControl, 
                0);
            oItem.iModeData = giGetDataForId(foModes, oItem.iMode, 
                0);
            return oItem;
        }
        public int giGetMhGroupCount()
        {
            return foGroups.Count;
        }

        public ParamItem goGetMhGroupItem(int iIndex)
        {
            // Indexes the shared static list; an index outside 0..Count-1 throws.
            return (ParamItem)foGroups[iIndex];
        }

        // ****************************
        // XML
        // ****************************

        /// <summary>
        /// Load parameters specific to this type
        /// </summary>
        protected override void mLoadDefault(XmlNode oExtraNode, bool bLocalizeOnly)
        {
            // Acts only on full loads that have a "default" child. That child is parsed in default
            // mode into foValue.
            if (oExtraNode == null)
                return;
            if (bLocalizeOnly)
                return;
            XmlNode oDefaultNode = oExtraNode["default"];
            if (oDefaultNode == null)
                return;
            if (!bLocalizeOnly)
            {
                gValueFromXml(oDefaultNode, true);
                // foDefault now refers to the very item held in foValue, not a copy.
                foDefault = foValue;
            }
            else
            {
                object oBackup = foDefault; // keep
                gValueFromXml(oDefaultNode, true);
                if (foDefault == null)
                    foDefault = oBackup;
            }
        }

        public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
        {
            // In normal mode the values sit on an "item" child; in default mode they sit on the
            // given node itself.
            XmlNode oItem = null;
            if (!bLoadingDefault)
                oItem = oXmlNode[csXmlParamItem];
            else
                oItem = oXmlNode;

            if (oItem == null)
                return;

            DeviceParamMHItem oParamItem = (DeviceParamMHItem)foValue;
            // A missing mode attribute gives 1; a missing group or control gives -1, which
            // gValueToXml treats as unset. Text and favorite are ignored while loading the
            // default.
            oParamItem.bEnabled = Lib.gbStringToBool(Lib.gsXmlAttr(oItem, 
                csXmlEnabled));
            string s = Lib.gsXmlAttr(oItem, csXmlText);
            if (s != null && !bLoadingDefault)
                oParamItem.sText = s;
            oParamItem.iMode = Lib.giStrToIntDef(Lib.gsXmlAttr(oItem, 
                csXmlParamMode), 1);
            oParamItem.iGroup = Lib.giStrToIntDef(Lib.gsXmlAttr(oItem, 
                csXmlParamGroup), -1);
            oParamItem.iControl = Lib.giStrToIntDef(Lib.gsXmlAttr(oItem, 
                csXmlParamControl), -1);
            s = Lib.gsXmlAttr(oItem, csXmlFavorite);
            if (s != null && !bLoadingDefault)
            {
                // poFavorites must be set. An unknown favorite id falls back to the default's
                // favorite, or to "" when no default exists.
                CMHDatapoint oMHDatapoint = (CMHDatapoint)poFavorites[s];
                if (oMHDatapoint == null)
                {
                    s = "";
                    if (foDefault != null)
                        s = (foDefault as DeviceParamMHItem).sFavorite;
                }
                oParamItem.sFavorite = s;
            }

            // The attribute "disable" in the extramh/default node lists
            // the disabled controls with the flags "GTCMEF" = (Groups, Text,
            // Controlicon, Mode, Enabled, Favorites). The "controls" node
            // limits the items available for selection in controlicon.
            oParamItem.sDisable = null;
            // The default keeps the disable flags and the control whitelist; a control item
            // without a parseable id adds -1. For normal values, fields locked by C, M, G or E are
            // forced back to the default, so saved XML cannot override them. Text and favorite are
            // not forced.
            if (bLoadingDefault)
            {
                oParamItem.sDisable = Lib.gsXmlAttr(oItem, csXmlParamDisable);
                XmlNode oControlsNode = oItem[csXmlParamControls];
                if (oControlsNode != null)
                {
                    oParamItem.oControlsEnabled = new ArrayList();
                    foreach (XmlNode oControl in oControlsNode)
                    {
                        if (oControl.Name != csXmlParamItem)
                            continue;
                        int iId = Lib.giStrToIntDef(Lib.gsXmlAttr(oControl, 
                            "id"), -1);
                        oParamItem.oControlsEnabled.Add(iId);
                    }
                }
            }
            else if (foDefault != null)
            {
                DeviceParamMHItem oParamDefault = (DeviceParamMHItem)foDefault;
                if(mbIsSetDefaultDisable('C'))
                    oParamItem.iControl = oParamDefault.iControl;
                if(mbIsSetDefaultDisable('M'))
                    oParamItem.iMode = oParamDefault.iMode;
                if(mbIsSetDefaultDisable('G'))
                    oParamItem.iGroup = oParamDefault.iGroup;
                if(mbIsSetDefaultDisable('E'))
                    oParamItem.bEnabled = oParamDefault.bEnabled;
            }
            // Group data is recomputed from the group list by goGetMhItem.
            oParamItem.iGroupData = 0;
        }

        /// <summary>
        /// Set to min if value decreases when DVC has changed.
        /// </summary>
        /// <param name="oList"></param>
        /// <param name="iValue"></param>
        private void mCorrectValue(ArrayList oList, ref int iValue)
        {
            // If iValue is in the list it stays. Otherwise it takes the iValue of the first entry;
            // entries are not compared. Example: values 3, 5, 7 with iValue 4 gives 3.
            int iMinValue = -1;
            foreach (ParamItem oParam in oList)
            {
                if (oParam.iValue == iValue)
                    return;
                if(iMinValue == -1)
                    iMinValue = oParam.iValue;
            }
            iValue = (ushort)iMinValue;
        }

        public static int giGetDataForId(ArrayList oList, int iId, 
            int iDefData)
        {
            foreach (ParamItem oParamItem in oList)
            {
                if(oParamItem.iValue == iId)
                    return (ushort)Lib.giStrToIntDef(oParamItem.sData, iDefData);
            }
            return (ushort)iDefData;
        }

        public override void gValueToXml(XmlNode oNode)
        {
            DeviceParamMHItem oParamItem = (DeviceParamMHItem)foValue;
            // Mode, enabled flag, text and favorite are written. Group and control are omitted at
            // -1, so a reload gets -1 again. Data fields and disable flags are not saved.
            XmlNode oItem = Lib.goAppendNewElement(oNode, csXmlParamItem);
            Lib.gSetNodeAttr(oItem, csXmlParamMode, oParamItem.iMode);
            Lib.gSetNodeAttr(oItem, csXmlEnabled, 
                Lib.gsBoolToString(oParamItem.bEnabled));
            Lib.gSetNodeAttr(oItem, csXmlText, oParamItem.sText);
            Lib.gSetNodeAttr(oItem, csXmlFavorite, oParamItem.sFavorite);
            if(oParamItem.iGroup != -1)
                Lib.gSetNodeAttr(oItem, csXmlParamGroup, oParamItem.iGroup);
            if(oParamItem.iControl != -1)
                Lib.gSetNodeAttr(oItem, csXmlParamControl, oParamItem.iControl);
        }

        // ****************************
        // static
        // ****************************
        public static bool gbGetMHEnabled(DevicePart oPart)
        {
            // Only the first DeviceParamMH among the part's used parameters decides. A part
            // without one, or one with a null item, gives false.
            foreach(DeviceParam oParam in oPart.poUsedParams)
            {
                if(oParam is DeviceParamMH)
                {
                    DeviceParamMHItem oOwnerItem = 
                        (oParam as DeviceParamMH).goGetMhItem();
                    if(oOwnerItem != null)
                        return oOwnerItem.bEnabled;
                    break;
                }
            }
            return false;
        }

       
        public static string gsGetMHName(DevicePart oPart)
        {
            foreach(DeviceParam oParam in oPart.poUsedParams)
            {
                if(oParam is DeviceParamMH)
                {
                    DeviceParamMHItem oOwnerItem = 
                        (oParam as DeviceParamMH).goGetMhItem();
                    if(oOwnerItem != null)
                    {
                        // Empty text is reported as null, so callers can treat "no name" in one
                        // way.
                        if (oOwnerItem.sText == "")
                            return null;
                        return oOwnerItem.sText;
                    }
                    break;
                }
            }
            return null;
        }
    
    
    }// class
}
