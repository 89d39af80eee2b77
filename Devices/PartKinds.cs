using System;


namespace Devices
{
  /// <summary>
  /// Based device kind.
  /// </summary>
  public enum PartKinds
  {
	  /// <summary>
	  /// Sensor.
	  /// </summary>
	  pkSensor,
	  /// <summary>
	  /// Action device.
	  /// </summary>
	  pkAction,
    /// <summary>
    /// Module with nested devices.
    /// </summary>
    pkModule,
    /// <summary>
    /// Unknown device.
    /// </summary>
    pkUnknown,
    /// <summary>
    /// Redundancy part.
    /// </summary>
    pkRedundancy,
  }
}
