/*
 * Three power kinds; ptUnknown is zero, so it is the default value.
 */
namespace Devices
{
  public enum PowerType
  {
    ptUnknown,
    ptAC,
    ptDC,
  }
}
