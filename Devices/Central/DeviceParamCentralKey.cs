
/*
 * Holds one central-key setting: a DeviceParamCentralKeyItem value plus the action groups, timer
 * bases and templates it may refer to, and integer limits for its value fields. gLoadFromDvcXml
 * fills those lists and limits from the device description, first in a full pass and then
 * optionally in localize-only passes that find existing entries by id and only update their texts.
 * gValueFromXml and gValueToXml move the chosen ids between the item and its saved XML, and
 * gRefreshData turns those ids into the data strings of the matching list entries. goCreateControl
 * hands the lists to an edit panel, gSetValue takes the panel's result back, and gbCheckValue
 * checks the entered numbers against the limits.
 */
#region usings

using System.Xml;
using System.Windows.Forms;
using Quabemex;
using System;
using Briritor.Data;

#endregion

namespace Devices.Central {
  public class DeviceParamCentralKey : DeviceParam {
    #region Constants
    /// <summary>
    /// Element names in the device description: plural names are list containers and singular names
    /// their entries, while csDvcMode and csDvcOwnTemplate are read as attributes when the default
    /// is loaded.
    /// </summary>
    protected const string csDvcTimeBases = "timebases";
    protected const string csDvcTimeBase = "timebase";
    protected const string csDvcActions = "actions";
    protected const string csDvcAction = "action";
    protected const string csDvcActionGroups = "actiongroups";
    protected const string csDvcActionGroup = "actiongroup";
    protected const string csDvcTemplates = "templates";
    protected const string csDvcTemplate = "template";
    protected const string csDvcOwnTemplate = "owntemplate";
    protected const string csDvcMode = "mode";
    /// <summary>
    /// Element names in the saved value: csXmlParent holds the item, and template and actiongroup
    /// are child elements of it that carry an id attribute.
    /// </summary>
    protected const string csXmlParent = "item";
    protected const string csXmlTemplate = "template";
    protected const string csXmlActionGroup = "actiongroup";
    #endregion

    public static string sOwnDefinition = "<own definition>";

    #region Declarations

    /// <summary>
    /// Change handler given to goCreateControl; kept for Changed, which forwards events with
    /// foControl as sender.
    /// </summary>
    protected EventHandler feChanged;
    /// <summary>
    /// Keyed by entry id; filled by gLoadFromDvcXml and handed to the edit panel in
    /// goCreateControl.
    /// </summary>
    protected CKeyList foTimeBases = new CKeyList();
    protected CKeyList foActionGroups = new CKeyList();
    protected CKeyList foTemplates = new CKeyList();

    /// <summary>
    /// Value limits start at the full int range and timer limits at 0..int.MaxValue, so a timer
    /// value below 0 fails unless the limits element lowers min; mLoadLimit overrides only the
    /// bounds present in the XML.
    /// </summary>
    private CDeviceParamLimit foValue1Limit = new CDeviceParamLimit(int.MinValue, int.MaxValue);
    private CDeviceParamLimit foValue2Limit = new CDeviceParamLimit(int.MinValue, int.MaxValue);
    private CDeviceParamLimit foTimerValueLimit = new CDeviceParamLimit(0, int.MaxValue);

    private CDeviceParamLimit foExtraValue1Limit = new CDeviceParamLimit(int.MinValue, int.MaxValue);
    private CDeviceParamLimit foExtraValue2Limit = new CDeviceParamLimit(int.MinValue, int.MaxValue);
    private CDeviceParamLimit foExtraTimerValueLimit = new CDeviceParamLimit(0, int.MaxValue);
    #endregion

    /// <summary>
    /// Starts with an empty item so moValue can be used before any value is loaded.
    /// </summary>
    public DeviceParamCentralKey() {
      foValue = new DeviceParamCentralKeyItem();
    }

    /// <summary>
    /// Name of the child element of the part node that holds the lists, limits and default;
    /// overridable so a derived parameter can read another element.
    /// </summary>
    protected virtual string msGetExtraNodeName() {
      return "extracentralkey";
    }

    /// <summary>
    /// Reads each child named sNodeName into a ParamItemEx, using its value attribute as key, name
    /// as text and data as data; children without a value attribute are skipped, and a null root
    /// does nothing.
    /// </summary>
    protected void mLoadParamItemExList(CKeyList oList, XmlNode oListRootNode, string sNodeName) {
      if (oListRootNode == null)
        return;
      ParamItemEx poI;
      foreach (XmlNode poNode in oListRootNode) {
        if (poNode.Name != sNodeName)
          continue;
        poI = new ParamItemEx();
        poI.sData = Lib.gsXmlAttr(poNode, "data");
        poI.sId = Lib.gsXmlAttr(poNode, "value");
        poI.sText = Lib.gsXmlAttr(poNode, "name");
        if (poI.sId == null) {
          continue;
        }
        oList.Add(poI.sId, poI);
      }
    }

    /// <summary>
    /// In a full load, builds one list item per child named sNodeName, skips those without an id
    /// and adds the rest by id; with bLoadSubList each item also gets its own action list from its
    /// sSubListRoot child, one level deep since the nested call passes false. In a localize-only
    /// load, it finds the existing entry by its id attribute and only updates its texts, so the
    /// full load must have run first.
    /// </summary>
    protected virtual void mLoadList(CKeyList oList, XmlNode oListRootNode, string sNodeName, bool bLocalizeOnly, bool bLoadSubList, string sSubListRoot, string sSubListItem) {
      if (oListRootNode == null)
        return;
      DeviceParamCentralKeyListItem poListItem;
      foreach (XmlNode poNode in oListRootNode) {
        if (poNode.Name != sNodeName)
          continue;
        if (!bLocalizeOnly) {
          poListItem = new DeviceParamCentralKeyListItem(poNode);
          if (poListItem.psId == null) {
            continue;
          }
          oList.Add(poListItem.psId, poListItem);
          if (bLoadSubList) {
            poListItem.oActions = new CKeyList();
            mLoadList(poListItem.oActions, poNode[sSubListRoot], sSubListItem, bLocalizeOnly, false, null, null);
          }
        }
        else {
          String sId = Lib.gsXmlAttr(poNode, "id");
          if (sId == null) {
            continue;
          }
          DeviceParamCentralKeyListItem poListItem2 = (DeviceParamCentralKeyListItem)oList[sId];
          poListItem2.gLocalizeFromNode(poNode);
          if (bLoadSubList)
            mLoadList(poListItem2.oActions, poNode[sSubListRoot], sSubListItem, bLocalizeOnly, false, null, null);
        }
      }
    }

    /// <summary>
    /// A missing extra element is ignored when only localizing but raises ExceptionParam in a full
    /// load. Action groups with their actions, time bases and templates are loaded before the
    /// default, and limits are read only in a full load.
    /// </summary>
    public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly) {
      base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
      XmlNode poCentralKeyNode = oPartNode[msGetExtraNodeName()];
      if (poCentralKeyNode == null) {
        if (bLocalizeOnly)
          return;
        else
          throw new ExceptionParam("Parameter [" + psId + "]: Node [" + msGetExtraNodeName() + "] not found!");
      }
      mLoadList(foActionGroups, poCentralKeyNode[csDvcActionGroups], csDvcActionGroup, bLocalizeOnly, true, csDvcActions, csDvcAction);
      mLoadList(foTimeBases, poCentralKeyNode[csDvcTimeBases], csDvcTimeBase, bLocalizeOnly, false, null, null);
      mLoadTemplates(poCentralKeyNode[csDvcTemplates], bLocalizeOnly);

      XmlNode poLimits = poCentralKeyNode["limits"];
      if ((poLimits != null) && (!bLocalizeOnly)) {
        mLoadLimit(poLimits["value1"], foValue1Limit);
        mLoadLimit(poLimits["value2"], foValue2Limit);
        mLoadLimit(poLimits["timervalue"], foTimerValueLimit);

        mLoadLimit(poLimits["extravalue1"], foExtraValue1Limit);
        mLoadLimit(poLimits["extravalue2"], foExtraValue2Limit);
        mLoadLimit(poLimits["extratimervalue"], foExtraTimerValueLimit);
      }

      mLoadDefault(poCentralKeyNode, bLocalizeOnly);
    }

    /// <summary>
    /// A bound that parses to the int.MinValue or int.MaxValue default is treated as absent and
    /// leaves the current bound unchanged; for example min="5" with no max sets piMin to 5 and
    /// keeps piMax.
    /// </summary>
    private void mLoadLimit(XmlNode oNode, CDeviceParamLimit oLimit) {
      if (oNode == null)
        return;
      int iMin = Lib.giStrToIntDef(Lib.gsXmlAttr(oNode, "min"), int.MinValue);
      if (iMin != int.MinValue)
        oLimit.piMin = iMin;
      int iMax = Lib.giStrToIntDef(Lib.gsXmlAttr(oNode, "max"), int.MaxValue);
      if (iMax != int.MaxValue)
        oLimit.piMax = iMax;

    }

    /// <summary>
    /// Works like mLoadList for templates, but a full load also reads each template node into its
    /// own DeviceParamCentralKeyItem, which gRefreshData later copies into the value. In a
    /// localize-only load, an id that was not loaded before raises ExceptionParam.
    /// </summary>
    private void mLoadTemplates(XmlNode oTemplateNode, bool bLocalizeOnly) {
      if (oTemplateNode == null)
        return;
      DeviceParamCentralKeyListItem poListItem;
      foreach (XmlNode poNode in oTemplateNode) {
        if (poNode.Name != csDvcTemplate)
          continue;
        if (!bLocalizeOnly) {
          poListItem = new DeviceParamCentralKeyListItem(poNode);
          if (poListItem.psId == null) {
            continue;
          }
          foTemplates.Add(poListItem.psId, poListItem);
          poListItem.oKeyItem = new DeviceParamCentralKeyItem();
          poListItem.oKeyItem.gLoadFromXml(poNode);
        }
        else {
          String sId = Lib.gsXmlAttr(poNode, "id");
          if (sId == null) {
            continue;
          }
          DeviceParamCentralKeyListItem poListItem2 = (DeviceParamCentralKeyListItem)foTemplates[sId];
          if (poListItem2 == null)
            throw new ExceptionParam("Parameter [" + psId + "]: Unknown template[" + sId + "] in localization!");
          poListItem2.gLocalizeFromNode(poNode);
        }
      }
    }

    /// <summary>
    /// Returns the value object itself, so changes made to it change this parameter's value.
    /// </summary>
    public DeviceParamCentralKeyItem goGetItem() {
      mValidateValue((DeviceParamCentralKeyItem)foValue);
      return (DeviceParamCentralKeyItem)foValue;
    }

    #region  >IDeviceParam Interface Members

    /// <summary>
    /// The central key panel is never treated as empty.
    /// </summary>
    public override bool gbEmptyControl(Control oControl, ref Control oFocusedControl) {
      return false;
    }

    /// <summary>
    /// Creates a value when none exists, then copies the default into it when a default is set;
    /// without a default the existing value is kept as is.
    /// </summary>
    public override void gClear() {
      if (foValue == null)
        foValue = new DeviceParamCentralKeyItem();
      DeviceParamCentralKeyItem poVal = (DeviceParamCentralKeyItem)foValue;
      if (foDefault != null)
        poVal.gAssign(foDefault as DeviceParamCentralKeyItem);
    }

    /// <summary>
    /// base.gAssign may replace foDefault, so in localize-only mode the previous default is put
    /// back. A full assign from another central key copies its value into a new item and takes over
    /// its lists and limits.
    /// </summary>
    public override void gAssign(DeviceParam oParam, bool bLocalizeOnly) {
      object poDefaultBackup = foDefault;
      base.gAssign(oParam, bLocalizeOnly);
      if (bLocalizeOnly)
        foDefault = poDefaultBackup;
      if (!(oParam is DeviceParamCentralKey))
        return;
      if (bLocalizeOnly)
        return;
      poValue = new DeviceParamCentralKeyItem();
      ((DeviceParamCentralKeyItem)poValue).gAssign((DeviceParamCentralKeyItem)oParam.poValue);
      DeviceParamCentralKey poKeyParam = (DeviceParamCentralKey)oParam;
      foActionGroups = poKeyParam.foActionGroups;
      foTemplates = poKeyParam.foTemplates;
      foTimeBases = poKeyParam.foTimeBases;

      foValue1Limit = poKeyParam.foValue1Limit;
      foValue2Limit = poKeyParam.foValue2Limit;
      foTimerValueLimit = poKeyParam.foTimerValueLimit;

      foExtraValue1Limit = poKeyParam.foExtraValue1Limit;
      foExtraValue2Limit = poKeyParam.foExtraValue2Limit;
      foExtraTimerValueLimit = poKeyParam.foExtraTimerValueLimit;
    }

    /// <summary>
    /// Looks up sKey in oList and returns that entry's data; a null key, an unknown key or an entry
    /// without data all give null.
    /// </summary>
    private string msGetDataInternal(CKeyList oList, string sKey) {
      if (sKey == null)
        return null;
      DeviceParamCentralKeyListItem poItem = (DeviceParamCentralKeyListItem)oList[sKey];
      if (poItem == null)
        return null;
      return poItem.psData;
    }

    /// <summary>
    /// A set template id is resolved first: the template's key item is copied into the value, and
    /// an unknown template id stops here, leaving the derived strings as they were. Each action id
    /// is then looked up in the action list of the value's action group, timer base ids in
    /// foTimeBases, and the group and template ids in their own lists; an id that is not found
    /// yields null.
    /// </summary>
    public virtual void gRefreshData() {
      DeviceParamCentralKeyItem poItem = moValue;

      string s=poItem.psTemplateId;
      if (s != null) {
        DeviceParamCentralKeyListItem poCentralKeyListItem = (DeviceParamCentralKeyListItem)foTemplates[s];
        if (poCentralKeyListItem == null)
          return;
        poItem.gCopyTemplate(poCentralKeyListItem.oKeyItem);
      }
      // Without a known action group id there is no action list, so the action data resolves to
      // nothing.
      DeviceParamCentralKeyListItem poActionGroupItem = poItem.psActionGroupId == null ? null : (DeviceParamCentralKeyListItem)foActionGroups[poItem.psActionGroupId];
      CKeyList oActions = poActionGroupItem == null ? new CKeyList() : poActionGroupItem.oActions;
      poItem.psExtraKeyShortPress = msGetDataInternal(oActions, poItem.psExtraKeyShortPressId);
      poItem.psExtraKeyLongPress = msGetDataInternal(oActions, poItem.psExtraKeyLongPressId);
      poItem.psExtraKeyShortRelease = msGetDataInternal(oActions, poItem.psExtraKeyShortReleaseId);
      poItem.psExtraKeyLongRelease = msGetDataInternal(oActions, poItem.psExtraKeyLongReleaseId);

      poItem.psKeyShortPress = msGetDataInternal(oActions, poItem.psKeyShortPressId);
      poItem.psKeyLongPress = msGetDataInternal(oActions, poItem.psKeyLongPressId);
      poItem.psKeyShortRelease = msGetDataInternal(oActions, poItem.psKeyShortReleaseId);
      poItem.psKeyLongRelease = msGetDataInternal(oActions, poItem.psKeyLongReleaseId);
      poItem.psExtraTimerBase = msGetDataInternal(foTimeBases, poItem.psExtraTimerBaseId);
      poItem.psTimerBase = msGetDataInternal(foTimeBases, poItem.psTimerBaseId);


      poItem.psActionGroup = msGetDataInternal(foActionGroups, poItem.psActionGroupId);
      poItem.psTemplate = msGetDataInternal(foTemplates, poItem.psTemplateId);
    }

    /// <summary>
    /// Store param value from control
    /// </summary>
    public override void gSetValue(Control oControl) {
      // The panel builds the item, and it replaces the value object rather than updating the old
      // one.
      DeviceParamCentralKeyPanelBase poControl = (DeviceParamCentralKeyPanelBase)oControl;
      foValue = poControl.goStoreParam();
    }

    /// <summary>
    /// Checks value of central key control
    /// </summary>
    protected virtual bool mbCheckValueOfValues(Control oControl, ref Control oFocusedControl) {
      // Checks value1 and value2 always and the extra values only in extra mode; at the first
      // failing field it sets oFocusedControl to that edit and returns false. The cast needs a
      // DeviceParamCentralKeyPanel, so a parameter with another panel type needs an override of
      // this method.
      DeviceParamCentralKeyPanel poControl = (DeviceParamCentralKeyPanel)oControl;
      //Basic:
      if (!CParamTools.gbCheckEdit(poControl.edtValue1, poControl.lblValue1.Text, foValue1Limit.piMin, foValue1Limit.piMax)) {
        oFocusedControl = poControl.edtValue1;
        return false;
      }
      if (!CParamTools.gbCheckEdit(poControl.edtValue2, poControl.lblValue2.Text, foValue2Limit.piMin, foValue2Limit.piMax)) {
        oFocusedControl = poControl.edtValue2;
        return false;
      }
      if (!moValue.pbExtraMode)
        return true;

      //Extra
      if (!CParamTools.gbCheckEdit(poControl.edtExtraValue1, poControl.lblExtraValue1.Text, foExtraValue1Limit.piMin, foExtraValue1Limit.piMax)) {
        oFocusedControl = poControl.edtExtraValue1;
        return false;
      }
      if (!CParamTools.gbCheckEdit(poControl.edtExtraValue2, poControl.lblExtraValue2.Text, foExtraValue2Limit.piMin, foExtraValue2Limit.piMax)) {
        oFocusedControl = poControl.edtExtraValue2;
        return false;
      }
      return true;
    }

    /// <summary>
    /// Checks value of central key control
    /// </summary>
    public override bool gbCheckValue(Control oControl, ref Control oFocusedControl) {
      if (mbCheckValueOfValues(oControl, ref oFocusedControl) == false)
        return (false);

      DeviceParamCentralKeyPanelBase poControl = (DeviceParamCentralKeyPanelBase)oControl;
      // The timer value is checked only when its edit is visible, and the extra timer only in
      // extra mode with a visible edit, so hidden edits are not validated.
      if (poControl.edtTimerValue.Visible && !CParamTools.gbCheckEdit(poControl.edtTimerValue, poControl.lblTimerValue.Text, foTimerValueLimit.piMin, foTimerValueLimit.piMax)) {
        oFocusedControl = poControl.edtTimerValue;
        return false;
      }

      if (!moValue.pbExtraMode)
        return true;

      if (poControl.edtExtraTimerValue.Visible && !CParamTools.gbCheckEdit(poControl.edtExtraTimerValue, poControl.lblExtraTimerValue.Text, foExtraTimerValueLimit.piMin, foExtraTimerValueLimit.piMax)) {
        oFocusedControl = poControl.edtExtraTimerValue;
        return false;
      }

      return true;
    }

    #endregion
    /// <summary>
    /// Gives an empty string when there is no value, otherwise the item's own text.
    /// </summary>
    public override string ToString() {
      DeviceParamCentralKeyItem poDeviceParamCentralKeyItem = (DeviceParamCentralKeyItem)foValue;
      if (poDeviceParamCentralKeyItem == null)
        return "";
      mValidateValue(poDeviceParamCentralKeyItem);
      return poDeviceParamCentralKeyItem.ToString();
    }

    private void mValidateValue(DeviceParamCentralKeyItem oItem) {
      if (oItem == null)
        return;
    }

    #region Create-Functions
    /// <summary>
    /// Typed views of the base class's value and default objects; they cast, so both must hold a
    /// DeviceParamCentralKeyItem or null.
    /// </summary>
    protected DeviceParamCentralKeyItem moValue {
      get { return (DeviceParamCentralKeyItem)foValue; }
    }
    protected DeviceParamCentralKeyItem moDefault {
      get { return (DeviceParamCentralKeyItem)foDefault; }
    }

    /// <summary>
    /// prepare overwrite by derived classes.
    /// </summary>
    protected virtual void mCreateControlInternal(ref DeviceParamCentralKeyPanelBase oControl) {
      // Default panel; derived parameters override this to supply their own panel type.
      oControl = new DeviceParamCentralKeyPanel();
    }

    /// <summary>
    /// Create user control representing current param
    /// </summary>
    public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly) {
      // The lists are assigned before gCreateControls so they are in place when the panel builds
      // itself from the value and default. A forced read-only call disables the whole panel, and
      // eChanged is both stored here and given to the panel.
      DeviceParamCentralKeyPanelBase poControl = null;
      mCreateControlInternal(ref poControl);
      poControl.oActionGroups = foActionGroups;
      poControl.oTemplates = foTemplates;
      poControl.oTimeBases = foTimeBases;
      poControl.gCreateControls(this, moValue, moDefault, eChanged);
      DeviceParamCentralKeyItem poItem = (DeviceParamCentralKeyItem)foValue;
      poControl.Enabled = !bForceReadOnly;
      poControl.Width = 404;
      feChanged = eChanged;
      poControl.peChanged = eChanged;
      return poControl;
    }

    /// <summary>
    /// Forwards a change with foControl as sender; does nothing when no handler was given.
    /// </summary>
    private void Changed(object sender, EventArgs e) {
      if (feChanged == null)
        return;
      feChanged(foControl, e);
    }

    #endregion

    #region Backup/Restore

    /// <summary>
    /// Make backup copy of value for undo purpose
    /// </summary>
    public override void gBackup(bool bRoot) {
      // bRoot picks the root backup slot instead of the normal one; either way a fresh item is
      // filled from the current value with gAssign, so later edits of the value do not touch the
      // backup object.
      DeviceParamCentralKeyItem poBackup;
      if (bRoot) {
        foBackupRoot = new DeviceParamCentralKeyItem();
        poBackup = (DeviceParamCentralKeyItem)foBackupRoot;
      }
      else {
        foBackup = new DeviceParamCentralKeyItem();
        poBackup = (DeviceParamCentralKeyItem)foBackup;
      }
      poBackup.gAssign((DeviceParamCentralKeyItem)foValue);
    }

    /// <summary>
    /// Restore value from backup copy
    /// </summary>
    public override void gRestore(bool bRoot) {
      // Copies the chosen backup into the existing value object instead of replacing it, so
      // holders of the value see the restored data; a backup of the same kind must have been made
      // first.
      DeviceParamCentralKeyItem poBackup;
      if (bRoot)
        poBackup = (DeviceParamCentralKeyItem)foBackupRoot;
      else
        poBackup = (DeviceParamCentralKeyItem)foBackup;
      ((DeviceParamCentralKeyItem)foValue).gAssign(poBackup);
    }
    #endregion

    #region Serizalize

    /// <summary>
    /// Deserialize xml into param
    /// </summary>
    public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault) {
      // Loading a saved value: the item is read from the item child, but the mode always comes
      // from the default. Template and action group ids come from child elements of the item, or
      // from the default when the item child is missing; empty ids become null, and a null
      // template id sets pbWasOwn. moDefault must already be loaded here.
      if (!bLoadingDefault) {
        XmlNode poItemNode = oXmlNode[csXmlParent];
        moValue.gLoadFromXml(poItemNode);

        moValue.peMode = moDefault.peMode;
        if (poItemNode != null) {
          moValue.psActionGroupId = Lib.gsXmlNodeAttr(poItemNode, csXmlActionGroup, "id");
          moValue.psTemplateId = Lib.gsXmlNodeAttr(poItemNode, csXmlTemplate, "id");
        }
        else {
          moValue.psTemplateId = moDefault.psTemplateId;
          moValue.psActionGroupId = moDefault.psActionGroupId;
        }
        if (moValue.psTemplateId == "")
          moValue.psTemplateId = null;
        if (moValue.psActionGroupId == "")
          moValue.psActionGroupId = null;
        if (moValue.psTemplateId == null)
          moValue.pbWasOwn = true;
        //Wenn die Actiongroup anders ist wird die default gewinnen!
        if ((moDefault.psActionGroupId != null) && (moValue.psActionGroupId != moDefault.psActionGroupId)) {
          moValue.psActionGroupId = null;

          moValue.psExtraKeyLongPressId = null;
          moValue.psExtraKeyLongReleaseId = null;
          moValue.psExtraKeyShortPressId = null;
          moValue.psExtraKeyShortReleaseId = null;
          moValue.psKeyLongPressId = null;
          moValue.psKeyLongReleaseId = null;
          moValue.psKeyShortPressId = null;
          moValue.psKeyShortReleaseId = null;
        }
      }
      else {
        // Loading the default from the device description: ids and mode come from attributes of
        // the node itself, and a mode that is missing or matches neither the extended nor the
        // extra constant gives Basic.
        moValue.psActionGroupId = Lib.gsXmlAttr(oXmlNode, "actiongroup");
        String sMode = Lib.gsXmlAttr(oXmlNode, csDvcMode);
        switch (sMode) {
          case DeviceParamCentralKeyItem.csExtendedMode:
            moValue.peMode = DeviceParamCentralKeyItem.eCentralKeyMode.Extended;
            break;
          case DeviceParamCentralKeyItem.csExtraMode:
            moValue.peMode = DeviceParamCentralKeyItem.eCentralKeyMode.Extra;
            break;
          default:
            moValue.peMode = DeviceParamCentralKeyItem.eCentralKeyMode.Basic;
            break;
        }
        moValue.psTemplateId = Lib.gsXmlAttr(oXmlNode, "template");
        moValue.psOwnTemplateId = Lib.gsXmlAttr(oXmlNode, csDvcOwnTemplate);
        // An owntemplate must name a template already loaded into foTemplates, otherwise
        // ExceptionParam is thrown, so the templates have to be read before the default.
        if (moValue.psOwnTemplateId != null) {
          object poCentralKeyListItem = foTemplates[moValue.psOwnTemplateId];
          if (poCentralKeyListItem == null)
            throw new ExceptionParam("Parameter [" + psId + "]: Unknown owntemplate [" + moValue.psOwnTemplateId + "]");
        }
      }
    }

    /// <summary>
    /// Serialize param into xmlnode
    /// </summary>
    public override void gValueToXml(XmlNode oNode) {
      // Writes the mirror of what gValueFromXml reads: the item element, then template and
      // actiongroup children whose id attributes hold the current ids.
      XmlNode poItem = moValue.goSaveToXml(oNode, csXmlParent);
      XmlNode poNodeTemplate = Lib.goAppendNewElement(poItem, csXmlTemplate);
      Lib.gSetNodeAttr(poNodeTemplate, "id", moValue.psTemplateId);
      XmlNode poNodeActionGroup = Lib.goAppendNewElement(poItem, csXmlActionGroup);
      Lib.gSetNodeAttr(poNodeActionGroup, "id", moValue.psActionGroupId);
    }
    #endregion

  }
}
