/*
 * Marks the assembly as CLS-compliant and declares the enumeration of actions a device handler can
 * be asked to perform.
 */
using System;
using System.Windows.Forms;

[assembly: System.CLSCompliant(true)]   

namespace Devices
{
	#region Enumerations

	public enum CHandlerAction
	{
		hmNone,
		hmConnect,
		hmDisconnect,
		hmScan,
		hmUpdate,
		hmDelete,
		hmMeasure,
		hmSecurityLock,
		hmSecurityUnlock,
		hmRediscovery,
		hmRecreate
	}
	#endregion //Enumerations
}//namespace
