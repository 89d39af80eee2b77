/*
 * Declares project actions, paired before and after open, close and save, plus a user change.
 */
using System.Xml.Xsl;
using System.Windows.Forms;
using Quabemex;
using Briritor.Data;

namespace Devices
{
	public enum EnumProjectAction
	{
		apjProjectBeforeOpen,
		apjProjectAfterOpen,
		apjProjectBeforeClose,
		apjProjectAfterClose,
		apjProjectBeforeSave,
		apjProjectAfterSave,
		apjUserChange
	}
}
