namespace Devices
{
  /// <summary>
  /// Tells how a parameter value is written to the device: as a whole, as one byte of a word, or as
  /// text.
  /// </summary>
  public enum HwSet
  {
    hwAssign = 0,
    hwHighByte = 1,
    hwLowByte = 2,
    hwString = 3,
  }
  /// <summary>
  /// Pairs the editor value with the converted hardware data and the rule used to store it.
  /// </summary>
  public struct TypeParamValue
  {
    public object oValue;
    /// <summary>
    /// Value to convert to hardware device, by parameter definition from the device (hw line).
    /// </summary>
    public object oData;
    public HwSet eHwSet;
    /// <summary>
    /// Source from hw line for speciall types recognition: HW=9999.
    /// </summary>
    public string sHwParameter;
  }
}
