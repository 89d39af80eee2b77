using System;
using System.Xml;

namespace Devices
{
  /// <summary>
  /// Interface for version convertor for devices.
  /// </summary>
  public interface IDeviceConvertor
  {
    /// <summary>
    /// Create new prototype from actual definitions.
    /// </summary>
    /// <param name="sType">Type.</param>
    /// <returns>New device type or null</returns>
    Device goGetNewPrototype(string sType);

    /// <summary>
    /// Create old prototype device provided from a convertor (not extisting in actual version).
    /// </summary>
    /// <param name="sType">Type</param>
    /// <returns>Device or null if not supported.</returns>
    Device goGetOldDevice(string sType);

    /// <summary>
    /// Create and apply convertion on devices parameters.
    /// </summary>
    /// <param name="oNewDevice">New device to be converter.</param>
    /// <param name="oOldDevice">Old device to be converter.</param>
    /// <param name="oDocument">The document the new device is sourced from (diagnostic).</param>
    /// <returns>Create state.</returns>
    bool gbApplyConvertion(Device oNewDevice, Device oOldDevice, XmlDocument oDocument);
  }
}
