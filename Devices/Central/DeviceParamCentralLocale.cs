/*
 * Offers a choice of central locales in an owner-drawn selection list where entries whose locale
 * file is missing are shown gray and cannot be picked. grGetLocalePacket parses each entry's data
 * string into a file name, code page and gateway, and gbFileExist checks for that file in the
 * CBaseCentral.psCentralCF folder. Loading marks entries by that check, loading a value drops one
 * whose file is missing, and gAssign makes the entry that matches the current UI language the
 * default.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Briritor.Data;
using Quabemex;

namespace Devices.Central {
  public class DeviceParamCentralLocale : DeviceParamSelection {

    protected const string csDVCParamExtraCentralLocale = "extracentrallocale";

    public struct TLocalePacket {
      public String psFile;
      public int piCodePage;
      public String psGateway;
    }
    public DeviceParamCentralLocale() {
    }

    /// <summary>
    /// Last index that pointed to an available entry; the selection handler jumps back to it.
    /// </summary>
    protected int fiLastSelectedIndex = 0;

    /// <summary>
    /// DrawBackground runs before the index check so an empty combo still gets painted. Unavailable
    /// entries use the shared gray brush, which is not disposed; only brushes created here for
    /// available entries are.
    /// </summary>
    private void mDrawItemEventHandler(object sender, DrawItemEventArgs e) {
      e.DrawBackground();
      ParamItemSel poItem = null;
      ComboBox poControl = (ComboBox)sender;
      if (e.Index == -1)
        return;
      poItem = (ParamItemSel)poControl.Items[e.Index];
      if (poItem == null)
        return;

      bool bDestroyBrush = false;
      Brush poBrush = null;
      if (!poItem.bSelected)
        poBrush = Brushes.Gray;
      else {
        bDestroyBrush = true;
        if ((e.State & DrawItemState.Selected) > 0)
          poBrush = new SolidBrush(SystemColors.HighlightText);
        else
          poBrush = new SolidBrush(SystemColors.WindowText);
      }
      e.Graphics.DrawString(poItem.sText, e.Font, poBrush, e.Bounds, StringFormat.GenericDefault);
      e.DrawFocusRectangle();
      if (bDestroyBrush)
        poBrush.Dispose();
    }

    /// <summary>
    /// Choosing an unavailable entry sets the selection back to fiLastSelectedIndex; that
    /// assignment raises this handler again, which then records the restored index.
    /// </summary>
    private void mComboSelectedIndexChanged(object sender, EventArgs e) {
      ParamItemSel poItem = null;
      ComboBox poComboBox = (ComboBox)sender;
      if (poComboBox.SelectedIndex == -1)
        return;
      poItem = (ParamItemSel)poComboBox.Items[poComboBox.SelectedIndex];
      if (!poItem.bSelected)
        poComboBox.SelectedIndex = fiLastSelectedIndex;
      else
        fiLastSelectedIndex = poComboBox.SelectedIndex;
    }

    /// <summary>
    /// Owner drawing is switched on only when the control is editable, so a read-only combo shows
    /// all entries in the default style.
    /// </summary>
    public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly) {
      SelectorPanel poControl = (SelectorPanel)base.goCreateControl(eChanged, bForceReadOnly);
      fiLastSelectedIndex = poControl.oCombo.SelectedIndex;
      poControl.oCombo.DrawItem += new DrawItemEventHandler(mDrawItemEventHandler);
      poControl.oCombo.SelectedIndexChanged += new EventHandler(mComboSelectedIndexChanged);
      if (!fbReadOnly && !bForceReadOnly)
        poControl.oCombo.DrawMode = DrawMode.OwnerDrawFixed;
      poControl.oCombo.Enabled = !bForceReadOnly;
      return poControl;
    }
    public override string msGetExtraSelection() {
      return csDVCParamExtraCentralLocale;
    }

    /// <summary>
    /// Only in a full load, bSelected on each entry with data is set to whether its locale file
    /// exists; entries without data keep their state.
    /// </summary>
    public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly) {
      base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
      if (bLocalizeOnly)
        return;
      foreach (ParamItemSel poSelectorItem in poItems) {
        if (poSelectorItem.sData == null)
          continue;
        poSelectorItem.bSelected = gbFileExist(poSelectorItem);
      }
    }

    public bool gbFileExist(ParamItemSel pi) {
      if (pi == null)
        return false;
      return System.IO.File.Exists(CBaseCentral.psCentralCF + grGetLocalePacket(pi.sData).psFile);
    }

    /// <summary>
    /// A loaded value whose locale file is missing becomes null; a value not found among the
    /// entries is left as it is.
    /// </summary>
    public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault) {
      base.gValueFromXml(oXmlNode, bLoadingDefault);
      if (foValue == null)
        return;
      ParamItemSel pi = moGetItemInternal((String)foValue);
      if (pi == null)
        return;
      if (!gbFileExist(pi))
        foValue = null;
    }

    /// <summary>
    /// The default becomes the first entry with an existing file whose name before the first dot
    /// equals the current language, ignoring case: a file "DE.clf" gives "de" and matches language
    /// "De". Without a current language the default is unchanged.
    /// </summary>
    public override void gAssign(DeviceParam oParam, bool bLocalizeOnly) {
      base.gAssign(oParam, bLocalizeOnly);
      if (oParam is DeviceParamCentralLocale) {
        //set "current language/locale" as new default
        String currentLanguage = Briritor.Data.Localizer.psActualLanguage;
        if (currentLanguage == null || currentLanguage == "")
          return;
        currentLanguage = currentLanguage.ToLower();

        DeviceParamCentralLocale dpcl = oParam as DeviceParamCentralLocale;

        foreach (ParamItemSel pi in dpcl.poItems) {
          if (pi.sData == null)
            continue;
          if (!gbFileExist(pi))
            continue;
          String fileName = grGetLocalePacket(pi.sData).psFile;
          fileName = fileName.ToLower().Substring(0, fileName.IndexOf('.'));
          if (fileName == currentLanguage) {
            poDefault = pi.sValue;
            break;
          }
        }
      }
    }
    
    /// <summary>
    /// Braces in the data stand for quotes, and the text becomes attributes of a data element:
    /// file={fr.clf} codepage={1252} turns into &lt;data file="fr.clf" codepage="1252" /&gt;.
    /// Missing attributes default to en.clf, code page 1252 and gateway en, and null data uses the
    /// data of prParamValue(0).
    /// </summary>
    public TLocalePacket grGetLocalePacket(String sData) {
      if (sData == null)
        sData = prParamValue(0).oData as String;
      sData = "<data " + sData.Replace("{", "\"").Replace("}", "\"") + " />";
      XmlDocument poXmlDocument = new XmlDocument();
      poXmlDocument.LoadXml(sData);
      TLocalePacket toPacket;
      toPacket.psFile = Lib.gsXmlAttrDef(poXmlDocument.DocumentElement, "file", "en.clf");
      toPacket.piCodePage = Lib.giStrToIntDef(Lib.gsXmlAttrDef(poXmlDocument.DocumentElement, "codepage", ""), 1252);
      toPacket.psGateway = Lib.gsXmlAttrDef(poXmlDocument.DocumentElement, "gateway", "en");
      return toPacket;
    }

  }
}
