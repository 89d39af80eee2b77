namespace Devices
{
	/// <summary>
	/// Device flag bits above Device.ciFlagUser that the host sets through Device.gSetFlags.
	/// </summary>
	public enum DeviceModeFlags
	{
		/// <summary>
		/// Pending rediscovery (the Z-Wave handler sets the same bit, 512).
		/// </summary>
		DiscoverDevice = 0x0200
	}
}
