/*
 * Declares five binding modes for a device parameter function.
 */
using Briritor.Data;
using Quabemex;

namespace Devices
{
	public enum DeviceParamFunctionBind
	{
		fbNormal,
		fbShow,
		fbRelocate,
		fbFix,
		fbMoved
	}
}
