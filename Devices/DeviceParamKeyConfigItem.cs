/*
 * DeviceParamKeyConfigItem is a record for one key binding: key, event and action, each with
 * display text, id and data, plus a value and an enabled flag. gAssign copies every field, but
 * gSaveToXml and ToString use only the action, event and key ids and the value.
 * DeviceParamKeyConfigValueItem pairs a type text with a value text.
 */
using System.Xml;
using System.Windows.Forms;
using Briritor.Data;
using Quabemex;

namespace Devices
{
  /// <summary>
  /// Prvek konfigurace klaves
  /// </summary>
  public class DeviceParamKeyConfigItem
  {
    /// <summary>
    /// Atribut pro akci
    /// </summary>
    public const string csAction = "action";
    /// <summary>
    /// Atribut pro udalost
    /// </summary>
    public const string csEvent = "event";
    /// <summary>
    /// Atribut pro klavesu
    /// </summary>
    public const string csKey = "key";
    /// <summary>
    /// Atribut hodnoty akce
    /// </summary>
    public const string csValue = "value";
    public const string csValueEnabled = "valueenabled";

    public string psKeyData;
    public string psKeyId;
    public string psKey;

    public string psEventData;
    public string psEventId;
    public string psEvent;

    public string psActionData;
    public string psAction;
    public string psActionId;

    public string psValue;
    public bool pbValueEnabled;

    /// <summary>
    /// Nastavi hodnoty z ciloveho objektu do tohoto
    /// </summary>
    public void gAssign(DeviceParamKeyConfigItem oItem)
    {
      // A null source leaves this item unchanged.
      if (oItem == null)
        return;

      psKey = oItem.psKey;
      psKeyId = oItem.psKeyId;

      psValue = oItem.psValue;

      psAction = oItem.psAction;
      psActionId = oItem.psActionId;

      psEvent = oItem.psEvent;
      psEventId = oItem.psEventId;

      psKeyData = oItem.psKeyData;
      psActionData = oItem.psActionData;
      psEventData = oItem.psEventData;

      pbValueEnabled = oItem.pbValueEnabled;
    }

    /// <summary>
    /// Ulozeni do Adom XML nodu
    /// </summary>
    public void gSaveToXml(XmlNode oNode)
    {
      // Only the three ids and the value are written. The display texts, the data fields and
      // pbValueEnabled are not saved.
      Lib.gSetNodeAttr(oNode, csAction, psActionId);
      Lib.gSetNodeAttr(oNode, csEvent, psEventId);
      Lib.gSetNodeAttr(oNode, csKey, psKeyId);
      Lib.gSetNodeAttr(oNode, csValue, psValue);
    }

    public override string ToString()
    {
      // Order is action id, event id, value, key id: for example "a,e,5,k".
      return string.Format("{0},{1},{2},{3}", psActionId, psEventId, psValue, psKeyId);
    }
  }

  /// <summary>
  /// A type and value pair of strings. Its gAssign copies both fields from another instance.
  /// </summary>
  public class DeviceParamKeyConfigValueItem
  {
    public string psType;
    public string psValue;

    public void gAssign(DeviceParamKeyConfigValueItem oItem)
    {
      psType = oItem.psType;
      psValue = oItem.psValue;
    }
  }
}
