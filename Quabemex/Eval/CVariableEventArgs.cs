/*
 * Event data for one variable: its name is fixed at construction, while its value starts null and
 * can be read or set.
 */
using System;

namespace Quabemex.Eval
{
	/// <summary>
	/// Description of VariableEventArgs.
	/// </summary>
	public class CVariableEventArgs : EventArgs
	{
		private object foValue;

		// Variable name
		private string fsName = "";

		public CVariableEventArgs ( string sName)
		{
			fsName = sName;
		}

		public string psName
		{
			get
			{
				return fsName;
			}
		}

		public object poValue
		{
			set
			{
				foValue = value;
			}
			get
			{
				return foValue;
			}
		}
	}
}
