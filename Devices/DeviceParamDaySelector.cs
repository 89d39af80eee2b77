/*
 * Keeps a device parameter whose value is a list of DaySelectorItem objects, stored as an
 * ArrayList in the base field foValue and read through foItems. Items come from the device XML
 * (the base load plus the default on the "extradayselector" node) and from value XML, where each
 * "item" element's day1 attribute is parsed. They are written back as "items"/"item" elements.
 * Editing goes through a DaySelectorControl seeded with the items, and gSetValue copies the
 * control's items back. gBackup and gRestore copy item dates into and out of foBackup or
 * foBackupRoot, so gRestore expects an earlier gBackup with the same bRoot.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Briritor.Data;
using Quabemex;
using System.Collections;

namespace Devices
{
  /// <summary>
  /// Parametr typu "vyber dne"
  /// </summary>
  public class DeviceParamDaySelector : Devices.DeviceParam
  {
    /// <summary>
    /// Node v dvc XML suboboru pro rozsireni UI parametru
    /// </summary>
    protected const string csDVCParamExtraDaySelector = @"extradayselector";
    /// <summary>
    /// Node pro polozky daysel controlu
    /// </summary>
    protected const string csXmlParamItems = @"items";
    /// <summary>
    /// Node pro 1 polozku daysel controlu
    /// </summary>
    protected const string csXmlParamItem = @"item";
    protected const string csXmlDay1 = @"day1";
    protected const string csXmlDay2 = @"day2";

    /// <summary>
    /// Inicializace instance
    /// </summary>
    public DeviceParamDaySelector()
      : base()
    {
      // The value starts as an empty list. Every member casts foValue to ArrayList, so foValue
      // must stay an ArrayList whenever it is replaced.
      foValue = new ArrayList();
    }

    /// <summary>
    /// List poloh
    /// </summary>
    protected ArrayList foItems
    {
      get
      {
        // The "as" cast yields null if foValue holds anything other than an ArrayList.
        return (foValue as ArrayList);
      }
    }

    /// <summary>
    /// redefinisany z objektu
    /// </summary>
    public override void gLoadFromDvcXml(System.Xml.XmlNode oPartNode, bool bLocalizeOnly)
    {
      // Base data is loaded first. If the extra node is missing, only that base data is set.
      base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
      XmlNode oExtra = oPartNode[DeviceParamDaySelector.csDVCParamExtraDaySelector];
      if (oExtra == null)
        return;

      XmlNode oItems = oExtra[DeviceParamDaySelector.csXmlParamItems];
      // The extra node, not the whole part node, is the source passed to mLoadDefault.
      mLoadDefault(oExtra, bLocalizeOnly);
    }

    /// <summary>
    /// Zpristupnuje seznam polozek
    /// </summary>
    public ArrayList poItems
    {
      get
      {
        return foItems;
      }
    }

    /// <summary>
    /// Prepis zalohovaci metody
    /// </summary>
    public override void gBackup(bool bRoot)
    {
      ArrayList oBack;

      // The root backup and the ordinary backup are separate slots, so taking one does not
      // overwrite the other.
      if (bRoot == true)
      {
        foBackupRoot = new ArrayList();
        oBack = (foBackupRoot as ArrayList);
      }
      else
      {
        foBackup = new ArrayList();
        oBack = (foBackup as ArrayList);
      }

      DaySelectorItem oItem;
      foreach (DaySelectorItem oVal in foItems)
      {
        // Each backup entry is a new DaySelectorItem carrying only poDate, not the live item
        // object.
        oItem = new DaySelectorItem();
        oItem.poDate = oVal.poDate;
        oBack.Add(oItem);
      }
    }

    /// <summary>
    /// Prepis do 'Neineicializovanho' stavu
    /// </summary>
    public override void gClear()
    {
      foItems.Clear();
    }

    /// <summary>
    /// Vrati hlavni zalohu
    /// </summary>
    public override void gRestore(bool bRoot)
    {
      // The list is cleared first, so restoring an empty backup leaves the parameter with no
      // items.
      foItems.Clear();
      ArrayList oRestore;

      if (bRoot == true)
        oRestore = (foBackupRoot as ArrayList);
      else
        oRestore = (foBackup as ArrayList);

      DaySelectorItem oItem;
      foreach (DaySelectorItem oVal in oRestore)
      {
        oItem = new DaySelectorItem();
        oItem.poDate = oVal.poDate;
        foItems.Add(oItem);
      }
    }

    protected override string msGetValue()
    {
      string sRet = "";
      // Each item is followed by a comma: two items give "a,b," and an empty list gives "".
      foreach (DaySelectorItem oItem in foItems)
        sRet += oItem.ToString() + ",";
      return sRet;
    }

    protected override string msGetBackupValue()
    {
      string sRet = "";
      // This always reads the root backup, never foBackup.
      ArrayList oRestore = (foBackupRoot as ArrayList);
      foreach (DaySelectorItem oItem in oRestore)
        sRet += oItem.ToString() + ",";
      return sRet;
    }

    public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
    {
      base.gAssign(oParam, bLocalizeOnly);

      // A localize-only assign leaves the items alone. Otherwise the items are copied into a new
      // list through the DaySelectorItem copy constructor, so the two parameters do not share a
      // list or item objects.
      if ((bLocalizeOnly == false) && (oParam is DeviceParamDaySelector))
      {
        foValue = new ArrayList();
        DaySelectorItem oNewItem;
        foreach (DaySelectorItem oItem in (oParam as DeviceParamDaySelector).foItems)
        {
          oNewItem = new DaySelectorItem(oItem);
          foItems.Add(oNewItem);
        }
      }
    }

    /// <summary>
    /// Vytvori prvek pro editaci
    /// </summary>
    /// <param name="eChanged">Metoda volana pro zmenu hodnoty</param>
    /// <returns>Vraci instanci Control vhodnou k editaci</returns>
    public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
    {
      DaySelectorControl oCtrl = new DaySelectorControl();
      oCtrl.gAddItems(foItems);
      // The control is enabled only when neither the parameter nor the caller forces read-only.
      oCtrl.Enabled = ((this.fbReadOnly == false) && (bForceReadOnly == false));
      oCtrl.peChanged = eChanged;
      return oCtrl;
    }

    /// <summary>
    /// Zjisti jestli je ve vyberu neco vybraneho
    /// </summary>
    /// <returns>Ve vyberu neni nic vybraneho</returns>
    public override bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
    {
      DaySelectorControl oCtrl = ((oControl as DaySelectorControl));
      // The control counts as empty when it reports zero items.
      if (oCtrl.giCount() == 0)
      {
        return true;
      }
      return false;
    }

    public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
    {
      XmlNode oItems = oXmlNode[DeviceParamDaySelector.csXmlParamItems];
      if (oItems == null)
        return;

      // The list is cleared only once an "items" node exists. A missing node keeps the current
      // values.
      foItems.Clear();

      foreach (XmlNode oItem in oItems)
      {
        if (oItem.Name != DeviceParamDaySelector.csXmlParamItem)
          continue;
        string sD1 = Lib.gsXmlAttr(oItem, DeviceParamDaySelector.csXmlDay1);
        string sD2 = Lib.gsXmlAttr(oItem, DeviceParamDaySelector.csXmlDay2);
        DaySelectorItem oVal = new DaySelectorItem();
        // Items whose day1 text fails gbFromString are dropped without notice.
        if (oVal.gbFromString(sD1))
          foItems.Add(oVal);
      }
    }

    public override void gValueToXml(XmlNode oNode)
    {
      XmlNode oItems = Lib.goAppendNewElement(oNode, DeviceParamDaySelector.csXmlParamItems);
      XmlNode n;
      foreach (DaySelectorItem oSel in foItems)
      {
        n = Lib.goAppendNewElement(oItems, DeviceParamDaySelector.csXmlParamItem);
        // Each item is written through its ToString into day1, the attribute gValueFromXml parses.
        Lib.gSetNodeAttr(n, DeviceParamDaySelector.csXmlDay1, oSel.ToString());
      }
    }

    public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
    {
      // Any set of days is accepted.
      return true;
    }

    public override void gSetValue(Control oControl)
    {
      DaySelectorControl oCtrl = (oControl as DaySelectorControl);
      foItems.Clear();
      foreach (DaySelectorItem oItem in oCtrl.poItems)
      {
        // The control's own item objects are added, not copies of them.
        foItems.Add(oItem);
      }
    }
  }
}
