using System.Windows.Forms;
using ZWV;

namespace Devices
{
	/// <summary>
	/// A Z-Wave device: the class that the DVC files and the Z-Wave handlers create. Its properties
	/// and parameters are edited in frmZWVEditDevice, its parts are CZWaveDevicePart, and its DVC
	/// menu item "defaults" puts its parameters back to their defaults.
	/// </summary>
	public class CZWaveDevice : Device
	{
		public const string csMenuDefaults = "defaults";

		public CZWaveDevice()
		{
			foDeviceInfo = new CDeviceInfo(this);
		}

		public override DevicePart goCreateDevicePart()
		{
			return new CZWaveDevicePart(this);
		}

		public override bool gbEdit(CDeviceEditorCfg oCfg)
		{
			using (frmZWVEditDevice oFrm = new frmZWVEditDevice())
			{
				oFrm.gPassData(this, oCfg);
				return oFrm.ShowDialog(CApplication.poApp.poDialogOwner) == DialogResult.OK;
			}
		}

		/// <summary>
		/// The device's own menu: the parameters of the device and of its parts get their
		/// defaults and are marked for programming.
		/// </summary>
		public override bool gbDoMenuDeviceItem(string sItem)
		{
			if (sItem != csMenuDefaults) return false;
			mSetDefaults();
			CApplication.poApp.gProjectChanged();
			CApplication.poApp.gRefreshDeviceList();
			return true;
		}

		/// <summary>
		/// The main menu's item of the device type: every device of this type in the project
		/// gets its defaults.
		/// </summary>
		public override bool gbDoMenuCommonItem(string sItem)
		{
			if (sItem != csMenuDefaults) return false;
			foreach (Device oDevice in CApplication.poApp.poDevices)
				if (oDevice.psDeviceType == psDeviceType && oDevice is CZWaveDevice)
					((CZWaveDevice)oDevice).mSetDefaults();
			CApplication.poApp.gProjectChanged();
			CApplication.poApp.gRefreshDeviceList();
			return true;
		}

		private void mSetDefaults()
		{
			poUsedParams.gClearValues();
			foreach (DevicePart oPart in poDeviceParts.poPartsList)
				oPart.poUsedParams.gClearValues();
			gParametersChanged();
		}
	}
}
