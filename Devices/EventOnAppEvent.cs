/*
 * Callback signature that receives one CAppEventObject and returns nothing.
 */
namespace Devices
{
  public delegate void EventOnAppEvent(CAppEventObject oAppEventObject);
}
