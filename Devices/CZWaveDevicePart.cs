using System.Windows.Forms;

namespace Devices
{
	/// <summary>
	/// A part of a Z-Wave device; it is edited, or inserted as a module, in frmZWVEditPart.
	/// </summary>
	public class CZWaveDevicePart : DevicePart
	{
		public CZWaveDevicePart(Device oOwner) : base(oOwner)
		{
		}

		public override bool gbEdit(CDevicePartEditorCfg oCfg)
		{
			using (frmZWVEditPart oFrm = new frmZWVEditPart())
			{
				oFrm.gPassData(this, oCfg);
				return oFrm.ShowDialog(CApplication.poApp.poDialogOwner) == DialogResult.OK;
			}
		}
	}
}
