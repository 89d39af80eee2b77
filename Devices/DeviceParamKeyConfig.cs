using System;
using System.Windows.Forms;
using System.Xml;
using System.Collections;

using Quabemex;

namespace Devices
{
	/// <summary>
	/// Parameter holding one item per key and event pair; each item can get an action and a value.
	/// Items are rebuilt from the key and event lists, so the row order is keys outer, events
	/// inner.
	/// </summary>
	public class DeviceParamKeyConfig : DeviceParam
	{
		// DVC XML format
		protected const string csDVCParamExtraKeyConfig = "extrakeyconfig";
        protected const string csDVCParamEvents = "events";
        protected const string csDVCParamKeys = "keys";
        protected const string csDVCParamActions = "actions";
        protected const string csDVCDataPoint = "datapoint";
        protected const string csDVCDataPointId = "id";
        protected const string csDVCDataPointName = "name";
		
		protected const string csXmlParamEvent = "event";
        protected const string csXmlParamKey = "key";
        protected const string csXmlParamAction = "action";
        protected const string csXmlParamKeyConfigs = "keyconfigs";
        protected const string csXmlParamKeyConfig = "keyconfig";

		private const string csEditorCaption = "Edit value";
		private const string csEditorActionLabel = "Action";
		private const string csEditorValueLabel = "Value";
		private const string csColumnKey = "Key";
		private const string csColumnEvent = "Event";
		private const string csColumnAction = "Action";
		private const string csColumnValue = "Value";

		private static string fsEditorCaption = "Edit value";
		private static string fsEditorActionLabel = "Action";
		private static string fsEditorValueLabel = "Value";
		private static string fsColumnKey = "Key";
		private static string fsColumnEvent = "Event";
		private static string fsColumnAction = "Action";
		private static string fsColumnValue = "Value";


        // The main Windows control
        protected ListView foView;
        // All existing keys
        private ArrayList foKeys;
        // All existing events
        private ArrayList foEvents;
        // All existing actions
        private ArrayList foActions;
        // All enabled actions
		private ArrayList foEnabledActions;
        // All existing variables
		private ArrayList foVariables;
        // Event which should be fired after value of this parameter has been changed.
        private EventHandler feChanged;
        // Values required for communication with media via DMI.
        public string psDataPointId;
        public string psDataPointName;


		/** Now create 'Windows' control in some way, it can also be an number of controls
		 * @param eChanged Event which should be fired after value of this parameter is changed.
		 * @param bForceReadOnly Allows disabling the control.
		 */
		public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
		{
            feChanged = eChanged;
            ListView oLV = new ListView();
            ColumnHeader oColumn = new ColumnHeader();
			oColumn.Text = fsColumnKey;
			oColumn.Width = 100;
			oLV.Columns.Add(oColumn);
            oColumn = new ColumnHeader();
            oColumn.Text = fsColumnEvent;
            oColumn.Width = 100;
            oLV.Columns.Add(oColumn);
            oColumn = new ColumnHeader();
            oColumn.Text = fsColumnAction;
            oColumn.Width = 100;
            oLV.Columns.Add(oColumn);
            oColumn = new ColumnHeader();
            oColumn.Text = fsColumnValue;
            oColumn.Width = 100;
            oLV.Columns.Add(oColumn);
			oLV.View = View.Details;
			oLV.HideSelection = false;
			oLV.FullRowSelect = true;
			oLV.MultiSelect = false;
			oLV.DoubleClick += new EventHandler(this.mListViewDblClick);
			// Setting dimensions of the control
			oLV.Width = 404;
			oLV.Height = 200;
			foreach (DeviceParamKeyConfigItem oItem in poItems)
			{
                ListViewItem oLVItem = new ListViewItem();
				oLVItem.Text = oItem.psKey;
                oLVItem.SubItems.Add(oItem.psEvent);
				oLVItem.SubItems.Add(oItem.psAction);
				oLVItem.SubItems.Add(oItem.psValue);
                oLVItem.Tag = oItem;
                oLV.Items.Add(oLVItem);
			}
            return oLV;
		}

        protected void mListViewDblClick(Object sender, EventArgs e)
        {
            ListView oLV = sender as ListView;
            if (oLV.SelectedItems.Count == 0)
                return;
            ListViewItem oLVItem = oLV.SelectedItems[0];
            using (frmEditKeyConfigItem oFrm = new frmEditKeyConfigItem())
            {
                DeviceParamKeyConfigItem oItem = oLVItem.Tag as DeviceParamKeyConfigItem;
				// The action list shown is foActions, narrowed by foEnabledActions; the item's
				// current action id preselects the entry.
				oFrm.gFillForm(fsEditorCaption, fsEditorActionLabel, foActions, foEnabledActions, oItem.psActionId, fsEditorValueLabel, oItem.psValue, oItem.pbValueEnabled);
                if (oFrm.ShowDialog() == DialogResult.OK)
				{
					// poCmbItem is cast directly, so the editor's combo box must hold ParamItemEx
					// entries.
					ParamItemEx oActionParamItem = (ParamItemEx)oFrm.poCmbItem;
					oItem.psActionId = oActionParamItem.sId;
					// An entry with a null id means no action, so the stored action text is
					// cleared while the cell still shows the entry text.
					oItem.psAction = oActionParamItem.sId == null ? null : oActionParamItem.sText;
					oItem.psValue = oFrm.psValue;
					// Subitem indexes follow the column order built in goCreateControl: 2 is
					// Action and 3 is Value.
					oLVItem.SubItems[2].Text = oActionParamItem.sText;
					oLVItem.SubItems[3].Text = oFrm.psValue;
                    // Raised with foControl as sender, not the list view, so listeners see the
                    // same sender as for other parameters.
                    feChanged(foControl, new EventArgs());
                }
            }
        }

        /// <summary>
        /// With bLocalizeOnly false, each matching child node is appended as a new item. With it
        /// true, only the text of an existing item with the same id is replaced.
        /// </summary>
        private void mLoadList(ArrayList oList, XmlNode oListRootNode, string sNodeName, bool bLocalizeOnly)
        {
            if (oListRootNode == null)
                return;
            foreach (XmlNode oNode in oListRootNode)
            {
                // Other child nodes are ignored, so comments or unrelated elements in the list
                // node are skipped.
                if (oNode.Name != sNodeName)
                    continue;
                string sId = Lib.gsXmlAttr(oNode, csDVCDataPointId);
                string sName = Lib.gsXmlAttr(oNode, csDVCDataPointName);
                if (!bLocalizeOnly)
                {
                    // Not for localization
                    ParamItemEx oItem = new ParamItemEx();
                    oItem.sText = sName;
                    oItem.sId = sId;
                    oItem.sData = Lib.gsXmlAttr(oNode, "data");
                    oList.Add(oItem);
                }
                else
                {
                    // For localization
                    if (sId == null || sName == null)
                        continue;
                    // moGetItem returns null for an id not loaded earlier; such entries are
                    // skipped.
                    ParamItemEx oItem = moGetItem(sId, oList);
                    if (oItem == null)
                        continue;
                    oItem.sText = sName;
                }
            }
        }

        private ParamItemEx moGetItem(string sId, ArrayList oList)
        {
            foreach (ParamItemEx oItem in oList)
                if (oItem.sId == sId)
                    return oItem;
            return null;
        }
		
		/** Load parameter from XML sheet 'dvc'
		 * @param oPartNode Original part node.
		 * @param bLocalizeOnly Pass true. Loads only data which can be localized.
		 */
        public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
		{
            base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
            XmlNode oNode = oPartNode[DeviceParamKeyConfig.csDVCParamExtraKeyConfig];
            if (oNode == null)
                return;
            // A localize-only pass keeps the existing lists and only renames their entries, so it
            // must follow a full load.
            if (!bLocalizeOnly)
            {
                // Not for localization
                foKeys = new ArrayList();
                foEvents = new ArrayList();
                foActions = new ArrayList();
            }
            mLoadList(foKeys, oNode[csDVCParamKeys], csXmlParamKey, bLocalizeOnly);
            mLoadList(foEvents, oNode[csDVCParamEvents], csXmlParamEvent, bLocalizeOnly);
            mLoadList(foActions, oNode[csDVCParamActions], csXmlParamAction, bLocalizeOnly);
            // A localize-only pass keeps the items with their settings and only renews their texts.
            if (bLocalizeOnly)
            {
                foreach (DeviceParamKeyConfigItem oItem in poItems)
                {
                    oItem.psKey = moGetItem(oItem.psKeyId, foKeys).sText;
                    oItem.psEvent = moGetItem(oItem.psEventId, foEvents).sText;
                    if (oItem.psActionId != null)
                        oItem.psAction = moGetItem(oItem.psActionId, foActions).sText;
                }
                return;
            }
            // Items are built after the lists, and then reset to the defaults just read.
            mCreateItems();
            mLoadDefault(oNode, bLocalizeOnly);
			gClear();
		}
		
		/** Array list with items. Simplifies transactions with items.
		 */
        public ArrayList poItems
        {
            get
            {
                return foValue as ArrayList;
            }
		}
		
		/** Checks if a given control is empty (e.g. there is no value inside) and ensures that correct field is focused.
		 * @oControl Control to check
		 * @return true if value of this control is empty.
		 */
		public override bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
		{
			// There is no control with string value
			return false;
		}

        /// <summary>
        /// Builds keys × events items with no action or value; for example 3 keys and 2 events give
        /// 6 rows. A missing key or event list yields no rows.
        /// </summary>
        private void mCreateItems()
        {
            foValue = new ArrayList();
            foreach (ParamItemEx oKey in foKeys)
                foreach (ParamItemEx oEvent in foEvents)
                {
                    DeviceParamKeyConfigItem oItem = new DeviceParamKeyConfigItem();
                    oItem.psKeyId = oKey.sId;
                    oItem.psKey = oKey.sText;
					oItem.psEventId = oEvent.sId;
                    oItem.psEvent = oEvent.sText;
					oItem.psAction = null;
					oItem.psActionId = null;
					oItem.psValue = null;
					oItem.pbValueEnabled = false;
                    (foValue as ArrayList).Add(oItem);
                }
        }

        /** Clears all entered data of this parameter (value, min, max, ...) 
		 */
		public override void gClear()
		{
			mCreateItems();
			// Without defaults the parameter stays as the empty pair grid.
			if (foDefault == null)
				return;
			mCopyCreate((ArrayList)foDefault, poItems);
		}
		
		/** Assigns passed parameter to this one.
		 * @oParam Parameter to be checked.
		 * @bLocalizeOnly If true only localizable texts are copied.
		 */
		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			// The default is saved before the base call so a localize-only assign keeps this
			// parameter's own defaults.
			object oDefault = foDefault;
			base.gAssign(oParam, bLocalizeOnly);
			if (bLocalizeOnly)
				foDefault = oDefault;
			if (!(oParam is DeviceParamKeyConfig))
				return;
            if (bLocalizeOnly)
				return;
            // Items are deep copied so later edits do not affect the source; the lookup lists
            // below are shared by reference.
            foValue = new ArrayList();
            mCopyCreate(((DeviceParamKeyConfig)oParam).poItems, poItems);
            DeviceParamKeyConfig oDeviceParam = oParam as DeviceParamKeyConfig;
            foActions = oDeviceParam.foActions;
            foEvents = oDeviceParam.foEvents;
            foKeys = oDeviceParam.foKeys;
            psDataPointId = oDeviceParam.psDataPointId;
            psDataPointName = oDeviceParam.psDataPointName;
            foEnabledActions = oDeviceParam.foEnabledActions;
            foVariables = oDeviceParam.foVariables;
		}

        public ArrayList poActions
        {
            get
            {
                return foActions;
            }
        }

        public ArrayList poVariables
        {
            get
            {
                return foVariables;
            }
        }

        public ArrayList poKeys
        {
            get
            {
                return foKeys;
            }
        }
        
        /// <summary>
        /// Fills in the data attribute of each item's action, event and key before returning the
        /// live item list. Every id must exist in its list, because a missing one makes moGetItem
        /// return null.
        /// </summary>
        public ArrayList goGetItems()
        {
            foreach (DeviceParamKeyConfigItem oItem in poItems)
            {
                if (oItem.psActionId != null)
                    oItem.psActionData = moGetItem(oItem.psActionId, foActions).sData;
                if (oItem.psEventId != null)
                    oItem.psEventData = moGetItem(oItem.psEventId, foEvents).sData;
                if (oItem.psKeyId != null)
                    oItem.psKeyData = moGetItem(oItem.psKeyId, foKeys).sData;
            }
            return poItems;
        }

		/** Sets value of this parameter according to the given control. 
		 * @oControl Control from which value (of this parameter) is loaded.
		 */
		public override void gSetValue(Control oControl)
		{
		}
		
		/** Checks whether existing value of this parameter is valid 
		 * @oControl Control with the value to check.
		 * @return True if value of this parameter (in the given control) is valid.
		 */
		public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
		{
			return true;
		}

        /** Texted representation of this parameter.
		 * @return Value according actual Value. */
		public override string ToString()
		{
			return "";
		}
		
		private void Changed(Object sender, EventArgs e)
		{
			if (feChanged == null)
				return;
			feChanged(foControl, e);
		}
		
        /// <summary>
        /// Replaces the contents of oDst with member copies of oSrc, so the two lists share no item
        /// objects.
        /// </summary>
        private void mCopyCreate(ArrayList oSrc, ArrayList oDst)
		{
            oDst.Clear();
            foreach (DeviceParamKeyConfigItem oItem in oSrc)
			{
                DeviceParamKeyConfigItem oNewItem = new DeviceParamKeyConfigItem();
                oNewItem.gAssign(oItem);
                oDst.Add(oNewItem);
			} 
		}
		
		/** Make copy of all data, value and properties are stored. */
		public override void gBackup(bool bRoot)
		{
			ArrayList oBackup;
			if (bRoot)
			{
				foBackupRoot = new ArrayList();
				oBackup = foBackupRoot as ArrayList;
			}
			else
			{
				foBackup = new ArrayList();
				oBackup = foBackup as ArrayList;
			}
			mCopyCreate(poItems, oBackup);
		}
		
		/** REstores content of the last copy. */
		public override void gRestore(bool bRoot)
		{
			ArrayList oBackup;
			if (bRoot)
				oBackup = foBackupRoot as ArrayList;
			else
				oBackup = foBackup as ArrayList;
			// A new list is built so the restored items do not share a list instance held by
			// anyone else.
			foValue = new ArrayList();
			mCopyCreate(oBackup, poItems);
		}


        /** Returns item according to given key and event IDs */
        private DeviceParamKeyConfigItem moFindItem(string sKeyId, string sEventId)
        {
            ArrayList oItems = poItems;
            if (oItems == null)
                return null;
            foreach (DeviceParamKeyConfigItem oItem in poItems)
                if (oItem.psKeyId == sKeyId && oItem.psEventId == sEventId)
                    return oItem;
            return null;
        }


		/** Check if action is avilable */
		private bool mbIsActionEnabled(string sActionId)
		{
			// No enabled-actions list means every action is allowed.
			if (foEnabledActions == null)
				return true;
			foreach(ParamItemEx oParam in foEnabledActions)
				if (oParam.sId == sActionId)
					return true;
			return false;
		}
		
		/** Load parameter from 'value' node of XML sheet 'dat'
		 * @param oXmlNode Node with initial parameter setting.
		 */
        public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
        {
            // Stored settings for a hidden parameter are ignored; defaults are always read.
            if (!bLoadingDefault && pbHidden)
                return;

			if (bLoadingDefault)
			{
                // Load information needed for the communication with media by DMI
                psDataPointId = Lib.gsXmlNodeAttr(oXmlNode, csDVCDataPoint, csDVCDataPointId);
                psDataPointName = Lib.gsXmlNodeAttr(oXmlNode, csDVCDataPoint, csDVCDataPointName);
				// Load varaible definitions
                XmlNode oVariablesNode = oXmlNode["variables"];
				if (oVariablesNode != null)
				{
                    foVariables = new ArrayList();
					foreach (XmlNode oNode in oVariablesNode.ChildNodes)
                    {
                        if (oNode.Name != "variable")
                            continue;
                        DeviceParamKeyConfigValueItem oVariable = new DeviceParamKeyConfigValueItem();
                        oVariable.psType = Lib.gsXmlAttr(oNode, "type");
						oVariable.psValue = Lib.gsXmlAttr(oNode, "value");
                        if (oVariable.psType == null && oVariable.psValue == null)
                            continue;
                        foVariables.Add(oVariable);
                    }
				}
			}
			
			// Find enabled actions
            XmlNode oActionsNode = oXmlNode[csDVCParamActions];
			if (oActionsNode != null)
			{
				foEnabledActions = new ArrayList();
				mLoadList(foEnabledActions, oActionsNode, csXmlParamAction, false);
			}
			
            XmlNode oItemsNode = oXmlNode[csXmlParamKeyConfigs];
            if (oItemsNode == null)
                return;
            // Each stored entry is matched to an existing item by key and event ids. Unknown pairs
            // are an error in defaults and are skipped in stored settings.
            foreach (XmlNode oNode in oItemsNode)
            {
                string sKeyId = Lib.gsXmlAttr(oNode, csXmlParamKey);
                string sEventId = Lib.gsXmlAttr(oNode, csXmlParamEvent);
                DeviceParamKeyConfigItem oItem = moFindItem(sKeyId, sEventId);
                if (oItem == null)
                {
                    if (bLoadingDefault)
                        throw new ExceptionParam(string.Format("Parameter [{0}]: Invalid combination of the key [{1}] and the event [{2}]!", psId, sKeyId, sEventId));
                    continue;
                }
                oItem.psActionId = Lib.gsXmlAttr(oNode, csXmlParamAction);;
                // A disabled action is an error in defaults; in stored settings it becomes "no
                // action".
                if (!mbIsActionEnabled(oItem.psActionId))
                {
					if (bLoadingDefault)
						throw new ExceptionParam(string.Format("Use of not enabled action [{0}], parameter [{1}]", oItem.psActionId, psId));
					oItem.psActionId = null;
                }
				
                ParamItemEx oActionParam = moGetItem(oItem.psActionId, foActions);
                if (oActionParam == null)
                {
                    // A null action id is valid here and means no action; only a non-null id
                    // unknown to foActions is an error.
                    if (bLoadingDefault  &&  oItem.psActionId != null)
                        throw new ExceptionParam(string.Format("Parameter [{0}]: Invalid action [{1}]!", psId, oItem.psActionId));
					oItem.psActionId = null;
					oItem.psAction = null;
				}
				else
					oItem.psAction = oActionParam.sText;
                oItem.psValue = Lib.gsXmlAttr(oNode, "value");
                // Whether the value may be edited comes only from the defaults; stored settings
                // cannot change it.
                if (bLoadingDefault)
                    oItem.pbValueEnabled = Lib.gbStringToBool(Lib.gsXmlAttr(oNode, "valueenabled"));
            }
		}
		
		/** Save parameter to 'value' node to XML sheet 'cfg'
		 * @param oNode Empty node to which specific information is saved.
		 */
        public override void gValueToXml(XmlNode oNode)
        {
            if (pbHidden)
                return;
            XmlNode oItemsNode = Lib.goAppendNewElement(oNode, csXmlParamKeyConfigs);
            foreach (DeviceParamKeyConfigItem oItem in poItems)
                oItem.gSaveToXml(Lib.goAppendNewElement(oItemsNode, csXmlParamKeyConfig));
		}

		/** Set all current strings to their current (maybe new) value according to
		 * selected language.
		 */
		public override void gRegisterLocalization()
		{
			Briritor.Data.Localizer.gRegister( new Briritor.Data.Localizer.EventLocalizerMethod(mLocalize), Briritor.Data.LocalizePriority.lpIndependent);
		}

		private void mLocalize()
		{
			System.Xml.XmlNode oNode = moGetLngNode(Briritor.Data.Localizer.psActualLanguage);
			if (oNode == null)
				return;
			
			// Texts fall back to the built-in English strings when the language node lacks an
			// entry.
			fsEditorCaption = Lib.gsXmlNodeAttrList(oNode, csDVCDataPointId, "KeyConfigEditorCaption", "value", csEditorCaption);
			fsEditorActionLabel = Lib.gsXmlNodeAttrList(oNode, csDVCDataPointId, "KeyConfigEditorActionLabel", "value", "Action");
			fsEditorValueLabel = Lib.gsXmlNodeAttrList(oNode, csDVCDataPointId, "KeyConfigEditorValueLabel", "value", "Value");
			
			fsColumnKey = Lib.gsXmlNodeAttrList(oNode, csDVCDataPointId, "KeyConfigColumnKey", "value", csColumnKey);
			fsColumnEvent = Lib.gsXmlNodeAttrList(oNode, csDVCDataPointId, "KeyConfigColumnEvent", "value", csColumnEvent);
			fsColumnAction = Lib.gsXmlNodeAttrList(oNode, csDVCDataPointId, "KeyConfigColumnAction", "value", "Action");
			fsColumnValue = Lib.gsXmlNodeAttrList(oNode, csDVCDataPointId, "KeyConfigColumnValue", "value", "Value");
		}
	}
} 
