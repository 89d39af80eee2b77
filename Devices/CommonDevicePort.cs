/*
 * Declares device event kinds and a flags enum whose before, after and during bits combine.
 */
using System;

namespace Devices
{
	[Flags]
	public enum DeviceEventType
	{
		detNone = 0,
		detBefore = 1,
		detAfter = 2,
		detDuring = 4
	}
	public enum DeviceEvent
	{
		deNone,
		dePrototypeNetProgram,
		dePrototypeNetProgramSelected,
		deDeviceUpdate,
		deDeviceDelete
	}
}
