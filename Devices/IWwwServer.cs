namespace Devices
{
	/// <summary>
	/// Adapter the GUI uses to tell the web server side about parameter changes.
	/// </summary>
	public interface IWwwServer
	{
    	/// <summary>
    	/// Name size for parameter tables.
    	/// </summary>
    	int piNameSize{get;}

    	/// <summary>
    	/// Called after a parameter of a part has changed, so the server view can follow it.
    	/// </summary>
    	void gParameterChanged(DevicePart oPart, DeviceParam oParam);
	}

}
