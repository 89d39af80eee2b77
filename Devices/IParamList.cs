namespace Devices
{
  /// <summary>
  /// Implemented by parameter editors that can report which parameters they use.
  /// </summary>
  public interface IParamList
  {
    /// <summary>
    /// List of used functions in this param editor.
    /// </summary>
    DeviceParamList poUsedParams
    {
      // Read only; callers get the editor's list instead of assigning one.
      get;
    }
  }
}
