/*
 * Hit-test results; hpNotHit is zero and therefore the default value.
 */
namespace Devices
{
  public enum eHitPos
  {
    hpNotHit,
    hpLeft,
    hpRight,
    hpCheckBox,
  }
}
