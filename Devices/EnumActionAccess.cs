/*
 * Enumerates actions grouped by prefix into project, report, device, link, topology, user, option,
 * network, diagnose and redundancy actions.
 */
using Quabemex;
using Briritor.Data;


namespace Devices
{
	public enum EnumActionAccess
	{
		aacProjectNew,
		aacProjectOpen,
		aacProjectClose,
		aacProjectSave,
		aacProjectProperties,
		aacReportNew,
		aacReportOpen,
		aacDeviceUpdate,
		aacDevicePlace,
		aacDeviceOrder,
		aacDeviceSensorUpdate,
		aacDeviceSensorPlace,
		aacDeviceActuatorUpdate,
		aacDeviceActuatorPlace,
		aacDeviceModuleInsert,
		aacDeviceModuleDelete,
		aacDeviceModuleUpdate,
		aacDeviceModulePlace,
		aacLinkInsert,
		aacLinkUpdate,
		aacLinkDelete,
		aacLinkShift,
		aacLinkFilter,
		aacTopologyInsert,
		aacTopologyDelete,
		aacTopologyUpdate,
		aacTopologyPlace,
		aacTopologyTemplateNew,
		aacTopologyTemplateOpen,
		aacUserInsert,
		aacUserDelete,
		aacUserUpdate,
		aacUserPassword,
		aacResetLayout,
		aacOptionSave,
		aacOptionDefault,
		aacNetConnect,
		aacNetDisconnect,
		aacNetScan,
		aacNetProgram,
		aacNetDelete,
		aacNetLockUnlock,
		aacNetRouting,
		aacDiagnoseInsert,
		aacDiagnoseUpdate,
		aacDiagnoseDelete,
		aacDiagnoseRun,
		aacRedundancyPlace,
		/// <summary>
		/// Members are numbered from zero, so this one has the value 48, equal to the number of
		/// members declared before it.
		/// </summary>
		aacLast
	}	
}
