/*
 * Each mode has an explicit value from zero to eleven, so integer casts to and from modes stay the
 * same if the members are reordered.
 */
namespace Devices
{
  /// <summary>
  /// All possible modes for DeviceHandler.
  /// </summary>
  public enum HandlerMode
  {
    hmNone = 0,
    hmConnect = 1,
    hmDisconnect = 2,
    hmScan = 3,
    hmUpdate = 4,
    hmDelete = 5,
    hmMeasure = 6,
    hmSecurityLock = 7,
    hmSecurityUnlock = 8,
    hmImportGroupAddress = 9,
    hmReimportGroupAddress = 10,
    hmRediscovery = 11,
  }
}
