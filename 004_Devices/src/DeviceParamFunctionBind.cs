using Briritor.Data;
using Quabemex;
using Briritor.Eval;
using Devices.Visual;
using Devices.Setup;

namespace Devices
{
	/// <summary>
	/// How a device parameter function is bound.
	/// </summary>
	public enum DeviceParamFunctionBind
	{
		fbNormal,
		fbShow,
		fbRelocate,
		fbFix,
		fbMoved
	}
}
