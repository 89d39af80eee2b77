/*
 * Holds two flags for a device part editor, read-only and new-part; the parameterless constructor
 * leaves both false, and either can be changed later through its property.
 */
namespace Devices
{
	/// <summary>
	/// Description of CDevicePartEditorCfg.
	/// </summary>
	public class CDevicePartEditorCfg
	{
		private bool	fbReadOnly;
		private bool	fbNewPart;

		public CDevicePartEditorCfg()
		{
		}

		public CDevicePartEditorCfg( bool bReadOnly , bool bNewPart )
		{
			fbReadOnly	= bReadOnly;
			fbNewPart	= bNewPart;
		}
		
		public bool pbReadOnly
		{
			get
			{
				return fbReadOnly;
			}
			set
			{
				fbReadOnly = value;
			}
		}
		
		public bool pbNewPart
		{
			get
			{
				return fbNewPart;
			}
			set
			{
				fbNewPart = value;
			}
		}
	}
}
