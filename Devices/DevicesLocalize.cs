namespace Devices
{
	/// <summary>
	/// Items of the ModuleId catalogues.
	/// </summary>
	public enum DevicesLocalize
	{
		enFileNotFound = 101,
		enInvalidTemplate = 102,
		enTopologyTypeExcessMaxCount = 103,
		enUnknown = 104,
		enUnknownTopologyDefNode = 105
	}
}
