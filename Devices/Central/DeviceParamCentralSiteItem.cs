/*
 * Holds a site choice as a mode number with a mode-dependent value and formats it as "mode:value".
 */
namespace Devices.Central {
  public class DeviceParamCentralSiteItem {
    public int iMode = 0;
    public object oValue = null;

    public void gAssign(DeviceParamCentralSiteItem oItem) {
      if (oItem == null)
        return;
      iMode = oItem.iMode;
      oValue = oItem.oValue;
    }

    /// <summary>
    /// Mode 0 or no value gives ""; floor and room modes print the TopologyItem's text and group
    /// and program modes the int, while any other mode gives "mode:".
    /// </summary>
    public override string ToString() {
      if (iMode == 0 || oValue == null)
        return "";
      string sValue = "";
      switch (iMode) {
        case DeviceParamCentralSite.ciModeFloor:
        case DeviceParamCentralSite.ciModeRooms:
          sValue = ((TopologyItem)oValue).psText;
          break;
        case DeviceParamCentralSite.ciModeGroups:
        case DeviceParamCentralSite.ciModePrograms:
          sValue = ((int)oValue).ToString();
          break;
      }
      return string.Format("{0}:{1}", iMode, sValue);
    }
  }
}
