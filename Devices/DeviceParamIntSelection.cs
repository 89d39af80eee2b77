/*
 * Defines two parameter types. DeviceParamIntSelection holds an int chosen from a drop-down list
 * built from a min/max/step range in the device XML, followed by extra "added items". Each list
 * entry is a ParamItemEx whose sData text is parsed back into the int. DeviceParamIpAddress keeps
 * dotted address text as a string and edits it in a TextBox. It checks four numeric parts against
 * fixed ranges, shows localized warnings, and selects the offending part. Its check reads foValue
 * rather than the control, so gSetValue has to run before gbCheckValue.
 */
using System;
using System.Collections.Generic;
using Briritor.Data;
using Quabemex;
using System.Windows.Forms;
using System.Xml;

namespace Devices
{
  /// <summary>
  /// Parametr typu celociseln selection
  /// </summary>
  public class DeviceParamIntSelection : Devices.DeviceParam
  {
    /// <summary>
    /// Atribute pro Min
    /// </summary>
    protected const string csMin = "min";
    /// <summary>
    /// Atribute pro Max
    /// </summary>
    protected const string csMax = "max";
    /// <summary>
    /// Atribute pro Step
    /// </summary>
    protected const string csStep = "step";
    /// <summary>
    /// Atribute pro Format
    /// </summary>
    protected const string csFormat = "format";
    /// <summary>
    /// Name of the extra node under the part node that holds min, max, step, format and the added
    /// items.
    /// </summary>
    protected const string csDVCParamExtraIntSelection = "extraintegerselection";
    protected const string csDVCParamAddedItems = "addeditems";

    /// <summary>
    /// Range bounds and step. A full load starts them at the whole Int32 range and step 1.
    /// </summary>
    protected int fiMin;
    protected int fiMax;
    protected int fiStep;
    /// <summary>
    /// Composite format that receives the number as text in {0}.
    /// </summary>
    protected string fsFormat;

    /// <summary>
    /// ParamItemEx entries appended to the combo box after the generated range entries.
    /// </summary>
    protected System.Collections.ArrayList foAddedItems;

    /// <summary>
    /// Tvorba instance
    /// </summary>
    public DeviceParamIntSelection()
      : base()
    {
      foValue = 0;
      foAddedItems = new System.Collections.ArrayList();
    }

    private ParamItemEx moGetAddedItemByID(string sID)
    {
      // Returns the first item whose sId matches. Duplicate ids resolve to the earliest one, and
      // null means not found.
      foreach (ParamItemEx oItem in foAddedItems)
        if (oItem.sId == sID)
          return oItem;
      return null;
    }

    private void mLoadAddedItems(XmlNode oExtraNode, bool bLocalize)
    {
      XmlNode oAddedItems = oExtraNode[csDVCParamAddedItems];
      if (oAddedItems == null)
        return;

      string sId;
      string sName;
      string sData;

      ParamItemEx oTmpParam;
      ParamItemEx oNewParam;
      foreach (XmlNode oNode in oAddedItems.ChildNodes)
      {
        // Only children named "item" are read.
        if (oNode.Name != @"item")
          continue;

        sId = Lib.gsXmlAttr(oNode, @"id");
        sName = Lib.gsXmlAttr(oNode, @"name");
        sData = Lib.gsXmlAttr(oNode, @"data");

        // A localize pass only renames items already loaded, matched by id. Ids that are not found
        // are ignored.
        if (bLocalize == true)
        {
          oTmpParam = moGetAddedItemByID(sId);
          if (oTmpParam != null)
          {
            oTmpParam.sText = sName;
          }
        }
        else
        {
          // A full load requires id, name and data all to be non-empty, otherwise the entry is
          // skipped. Entries are appended without checking for duplicates.
          if (Lib.gbNullOrEmpty(sId) || Lib.gbNullOrEmpty(sName) || Lib.gbNullOrEmpty(sData))
            continue;
          oNewParam = new ParamItemEx();
          oNewParam.sData = sData;
          oNewParam.sId = sId;
          oNewParam.sText = sName;
          foAddedItems.Add(oNewParam);
        }
      }
    }

    /// <summary>
    /// redefinisany z objektu
    /// </summary>
    public override void gLoadFromDvcXml(System.Xml.XmlNode oPartNode, bool bLocalizeOnly)
    {
      // Defaults are reset only on a full load, so a localize pass keeps the limits already read.
      if (bLocalizeOnly == false)
      {
        fiMax = System.Int32.MaxValue;
        fiMin = System.Int32.MinValue;
        fiStep = 1;
        fsFormat = "{0}";
      }

      base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
      XmlNode oExtraNode = oPartNode[DeviceParamIntSelection.csDVCParamExtraIntSelection];

      if (oExtraNode == null)
        return;
      mLoadDefault(oExtraNode, bLocalizeOnly);

      string sTmp = null;

      sTmp = Lib.gsXmlNodeAttr(oExtraNode, csMin, @"value");
      // Each limit passes its current value to giStrToIntDef as the fallback, so a missing
      // attribute keeps the default set above.
      fiMin = Lib.giStrToIntDef(sTmp, fiMin);
      sTmp = Lib.gsXmlNodeAttr(oExtraNode, csMax, @"value");
      fiMax = Lib.giStrToIntDef(sTmp, fiMax);
      sTmp = Lib.gsXmlNodeAttr(oExtraNode, csStep, @"value");
      fiStep = Lib.giStrToIntDef(sTmp, fiStep);
      sTmp = Lib.gsXmlNodeAttr(oExtraNode, csFormat, @"value");
      // The format changes only when the attribute is present.
      if (sTmp != null)
        fsFormat = sTmp;

      mLoadAddedItems(oExtraNode, bLocalizeOnly);
    }

    public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
    {
      base.gAssign(oParam, bLocalizeOnly);

      if (oParam is DeviceParamIntSelection)
      {
        DeviceParamIntSelection oTmpParam = (oParam as DeviceParamIntSelection);
        fiMax = oTmpParam.fiMax;
        fiMin = oTmpParam.fiMin;
        fiStep = oTmpParam.fiStep;
        fsFormat = oTmpParam.fsFormat;
        // Clearing first avoids duplicates. AddRange copies references, so both parameters share
        // the same ParamItemEx objects.
        foAddedItems.Clear();
        foAddedItems.AddRange(oTmpParam.foAddedItems);
      }
    }

    /// <summary>
    /// Nastavi parametru nevybranou hodnotu
    /// </summary>
    public override void gClear()
    {
      // Resets to the default value, or to 0 when there is no default.
      foValue = foDefault;
      if (foValue == null)
        foValue = 0;
    }

    /// <summary>
    /// Porovnani dvou parametru
    /// </summary>
    public override int giCompare(DeviceParam oParam)
    {
      object oVal = oParam.poValue;
      // A non-int value in the other parameter raises ExceptionParam with its type and id.
      if (!(oVal is int))
        throw new Devices.ExceptionParam(string.Format(@"Integer param: attempt of compare unsupported param type [{0}], param [{1}]", oVal.GetType().ToString(), oParam.psId));

      int iVal = (int)oVal;

      // The result takes the other parameter's view: this 3 and other 5 gives 1, this 5 and other
      // 3 gives -1.
      if (iVal == (int)base.poValue)
        return 0;
      else if (iVal > (int)base.poValue)
        return 1;
      else
        return -1;
    }

    /// <summary>
    /// Vytvori prvek pro editaci
    /// </summary>
    /// <param name="eChanged">Metoda volana pro zmenu hodnoty</param>
    /// <returns>Vraci instanci Control vhodnou k editaci</returns>
    public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
    {
      ComboBox oCtrl = new ComboBox();
      oCtrl.DropDownStyle = ComboBoxStyle.DropDownList;
      oCtrl.Width = 200;
      oCtrl.Height = 23;

      oCtrl.Enabled = ((this.fbReadOnly == false) && (bForceReadOnly == false));
      // Range entries are added before the added items. An added item whose data matches the value
      // takes over the selection.
      mGenerateData(oCtrl, (int)foValue);
      mGenerateAddedItems(oCtrl, (int)foValue);
      // The handler is attached after filling, so setting the initial selection does not raise
      // eChanged.
      oCtrl.SelectedIndexChanged += new EventHandler(eChanged);

      return oCtrl;
    }

    private void mGenerateAddedItems(ComboBox oControl, int iSelectedValue)
    {
      oControl.BeginUpdate();
      try
      {
        foreach (ParamItemEx oItem in foAddedItems)
        {
          oControl.Items.Add(oItem);
          // The comparison is text against the decimal form of the value. If several items match,
          // the last one stays selected.
          if (oItem.sData == iSelectedValue.ToString())
            oControl.SelectedItem = oItem;
        }
      }
      finally
      {
        oControl.EndUpdate();
      }
    }

    private void mGenerateData(ComboBox oControl, int iSelectedValue)
    {
      oControl.BeginUpdate();
      try
      {
        // Adds one entry per step from min to max, e.g. min 0, max 10, step 5 gives 0, 5, 10; the
        // item count grows with the range size. With the default range of the whole Int32 or a
        // step that is not positive no entries are generated.
        for (long iVal = fiMin; fiStep > 0 && fiMin != Int32.MinValue && fiMax != Int32.MaxValue && iVal <= fiMax; iVal += fiStep)
        {
          // With format "{0} s" and iVal 5, the entry shows "5 s" while sId and sData are both
          // "5".
          ParamItemEx oItem = new ParamItemEx();
          oItem.sId = iVal.ToString();
          oItem.sText = string.Format(fsFormat, oItem.sId);
          oItem.sData = oItem.sId;
          oControl.Items.Add(oItem);
          // The index of the entry just added is the last index in the list.
          if (iSelectedValue == iVal)
            oControl.SelectedIndex = oControl.Items.Count - 1;
        }
      }
      finally
      {
        oControl.EndUpdate();
      }
    }

    /// <summary>
    /// Zkontroluje spravnost dat zadanych do parametru
    /// </summary>
    /// <param name="oFocusedControl">Control ktery ma byt ZDROJ</param>
    /// <returns>Hodnota je v poradku</returns>
    public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
    {
      return true;
    }

    /// <summary>
    /// Nastavi hodnotu parametru na Control
    /// </summary>
    public override void gSetValue(Control oControl)
    {
      ComboBox oCtrl = (oControl as ComboBox);

      // With nothing selected, the stored value stays as it was.
      if (oCtrl.SelectedIndex == -1)
        return;
      ParamItemEx oItem = (ParamItemEx)oCtrl.Items[oCtrl.SelectedIndex];
      // The selected entry's sData is parsed, with 0 as the fallback.
      foValue = Lib.giStrToIntDef(oItem.sData, 0);
    }

    /// <summary>
    /// Zjisti zdali je parametr nastaven v ramci sveho controlu
    /// </summary>
    /// <param name="oFocusedControl">Control ktery ma dostat focus</param>
    /// <returns>Parametr neni nastaven</returns>
    public override bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
    {
      ComboBox oCont = (oControl as ComboBox);
      if (oCont.SelectedIndex == -1)
        return true;
      return false;
    }

    protected override void mStringToValue(string sValue)
    {
      foValue = Lib.giStrToIntDef(sValue, 0);
    }

    protected override string msValueToString(object o)
    {
      // Writes foValue as decimal text, the form mStringToValue reads back.
      return ((int)foValue).ToString();
    }
  }

  /// <summary>
  /// Parametr typu IP Addres
  /// </summary>
  public class DeviceParamIpAddress : DeviceParam
  {
    /// <summary>
    /// These static messages are shared by all instances and overwritten by mLocalize. The
    /// constants below keep the English fallback text.
    /// </summary>
    protected static string fsInvalidAddressFormat = "Invalid format of IP address.";
    protected static string fsInvalidAddress = "Part [{0}] of IP address is invalid. Value must be in range [{1}]";

    private const string csInvalidAddressFormat = @"Invalid format of IP address.";
    private const string csInvalidAddress = @"Part [{0}] of IP address is invalid. Value must be in range [{1}]";

    /// <summary>
    /// Constructor classes
    /// </summary>
    public DeviceParamIpAddress()
      : base()
    {
    }

    public override void gRegisterLocalization()
    {
      // Registers mLocalize with the Localizer at priority lpDependOnIndependent.
      Briritor.Data.Localizer.gRegister(new Briritor.Data.Localizer.EventLocalizerMethod(mLocalize), LocalizePriority.lpDependOnIndependent);
    }

    private void mLocalize()
    {
      XmlNode oNode = moGetLngNode(Localizer.psActualLanguage);
      if (oNode == null)
        return;

      // Each message falls back to its English constant when the language node has no entry with
      // that id.
      fsInvalidAddress = Lib.gsXmlNodeAttrList(oNode, @"id", @"MsgInvalidIpAddress", @"value", csInvalidAddress);
      fsInvalidAddressFormat = Lib.gsXmlNodeAttrList(oNode, @"id", @"MsgInvalidIpAddressFormat", @"value", csInvalidAddressFormat);
    }

    protected void mLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly, string sExtra)
    {
      base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
    }

    /// <summary>
    /// Create control to edit param
    /// </summary>
    /// <param name="eChanged">Metoda volana pro zmenu hodnoty</param>
    /// <returns>Instance of Control esspecially to edit this param</returns>
    public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
    {
      TextBox oCtrl = new TextBox();
      oCtrl.MaxLength = 15;
      oCtrl.Width = 200;
      oCtrl.Height = 23;
      oCtrl.ReadOnly = ((this.fbReadOnly == true) || (bForceReadOnly == true));

      if (foValue != null)
        oCtrl.Text = foValue.ToString();

      oCtrl.TextChanged += new EventHandler(eChanged);
      return oCtrl;
    }

    public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
    {
      base.gAssign(oParam, bLocalizeOnly);
    }

    public override void gValueFromXml(System.Xml.XmlNode oXmlNode, bool bLoadingDefault)
    {
      string sTmp = Lib.gsXmlAttr(oXmlNode, @"value");
      // The attribute text is stored untrimmed. The default is updated only while loading the
      // default.
      foValue = sTmp;

      if (bLoadingDefault == true)
        foDefault = sTmp;
    }

    private void mSelectAddressPart(int iPart, string[] asParts, Control oControl)
    {
      int iEnd = iPart;
      for (int i = 0; i <= iPart; i++)
        iEnd += asParts[i].Length;

      int iStart = iEnd - asParts[iPart].Length;
      (oControl as TextBox).Select(iStart, iEnd-iStart);
    }

    /// <summary>
    /// Zjisti jestli je Control prazdny
    /// </summary>
    /// <param name="oFocusedControl">Control, ktery ma dostat focus</param>
    /// <returns>Control je prazdny</returns>
    public override bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
    {
      // Text made only of whitespace counts as empty.
      String sVal = (oControl as TextBox).Text.Trim();
      if (sVal == "")
      {
        return true;
      }
      return false;
    }

    public override void gSetValue(Control oControl)
    {
      String sVal = (oControl as TextBox).Text.Trim();
      // The trimmed text becomes the value that mbCheckAddress later checks.
      foValue = sVal;
    }

    private bool mbCheckAddress(Control oControl)
    {
      // A null value becomes "" and passes, and blank text also passes. Requiring a value is
      // handled by gbEmptyControl.
      if (foValue == null)
      {
        foValue = "";
        return true;
      }
      else
      {
        string sVal = (foValue as string).Trim();
        if (sVal == "")
          return true;

        string[] aParts = sVal.Split('.');
        // Anything other than exactly four dot-separated parts warns and selects the whole text.
        if (aParts.Length != 4)
        {
          Briritor.Data.Messages.MsgWarning(fsInvalidAddressFormat);
          (oControl as TextBox).SelectAll();
          return false;
        }
        // check parts
        for (int i = 0; i < 4; i++)
        {
          string sPart = aParts[i];
          // A part that is not a number becomes -1 and fails the range test.
          int iPartVal = Lib.giStrToIntDef(sPart, -1);
          int min;

          switch (i)
          {
            case 0: min = 1; break;
            case 3: min = 1; break;
            default: min = 0; break;
          }

          int max = 254;
          if ((iPartVal < min) || (iPartVal > max))
          {
            // The message gets the raw part text and the range as "min - max".
            Briritor.Data.Messages.MsgWarning(string.Format(fsInvalidAddress, sPart, string.Format("{0} - {1}", min, max)));
            mSelectAddressPart(i, aParts, oControl);
            return false;
          }
        }
      }
      // all fine
      return true;
    }

    public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
    {
      return mbCheckAddress(oControl);
    }
  }
}
