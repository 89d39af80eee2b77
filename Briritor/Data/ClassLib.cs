/*
 * Declares a three-value ordered enum and a plain struct pairing two objects with two integer
 * indices.
 */
using System.Windows.Forms;
using Quabemex;


namespace Briritor.Data
{
	public enum LocalizePriority
	{
		lpIndependent = 0,
		lpDependOnIndependent = 1,
		lpDependOnDependent = 2
	}

	public struct RightItem
	{
		public object oObject;
		public int    iCatalog;
		public int    iItem;
		public object oParent;
	}
}
