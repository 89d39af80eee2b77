/*
 * Plain data holder for one menu entry, with public fields for its text, icon, tag, flags and an
 * untyped list of child entries. It has no logic, and its constructor sets nothing.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

namespace Devices
{
	//==============================================================================================
	//==============================================================================================

	public class DeviceMenuItem
	{
		public string		sId;
		public string		sName;
		public Icon			oIcon;
		public object   	oTag;
		public bool			bSave;
		public bool			bSeparator;
		public ArrayList	oSubItems;

		public DeviceMenuItem()
		{
		}

	} // class DeviceMenuItem
}
