/*
 * Holds a dimmer setting: a mode of binary, relative or absolute, together with the on/off flag
 * and the relative and absolute levels, with copying and conversion of the mode to and from its
 * lowercase name.
 */
using System;
using System.Windows.Forms;
using Briritor.Data;
using Quabemex;

namespace Devices
{
	#region CDimmerItem
	/// <summary>
	/// Summary description for DimmerItem.
	/// </summary>
	public class DimmerItem
	{
		#region fields
		public enum eSelectedValueMode { binary, relative, absolute };

		public eSelectedValueMode peValueMode = eSelectedValueMode.absolute;
		public bool pbOnOff = true;
		public int piRelative = 0;
		/// <summary>
		/// A new item starts in absolute mode at 50, switched on, with relative 0.
		/// </summary>
		public int piAbsolute = 50;

		private const string csBin = "binary";
		private const string csRel = "relative";
		private const string csAbs = "absolute";
		#endregion

		public void gAssign(DimmerItem oItem)
		{
			if( oItem != null )
			{
				peValueMode = oItem.peValueMode;
				pbOnOff = oItem.pbOnOff;
				piAbsolute = oItem.piAbsolute;
				piRelative = oItem.piRelative;
			}
		}

		public override string ToString()
		{
			return String.Format("{0}, {1}, {2}, {3}", peValueMode, pbOnOff, piRelative, piAbsolute);
		}

		public string gsModeToString()
		{
			switch( peValueMode )
			{
				case eSelectedValueMode.binary: return csBin;
				case eSelectedValueMode.absolute: return csAbs;
				case eSelectedValueMode.relative: return csRel;
				default: break;
			}
			return "";
		}

		/// <summary>
		/// Inverse of gsModeToString; any other string, null included, sets absolute mode.
		/// </summary>
		public void gModeFromString(string s)
		{
			switch( s )
			{
				case csBin: peValueMode = eSelectedValueMode.binary; return;
				case  csAbs: peValueMode = eSelectedValueMode.absolute; return;
				case  csRel: peValueMode = eSelectedValueMode.relative; return;
			}
			peValueMode = eSelectedValueMode.absolute;
		}
	}
	#endregion
}
