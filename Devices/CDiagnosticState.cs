/*
 * Declares a three-value enumeration of diagnostic states.
 */
using System.Windows.Forms;

namespace Devices
{
	#region CDiagnosticState
	public enum CDiagnosticState
	{
		dsOK,
		dsNeedSnapshot,
		sdNeedSave		
	}
	#endregion //CDiagnosticState
}//namespace
