/*
 * Event data naming an array element by array name, ID and name, all fixed at construction, with a
 * value that any receiver can read or set.
 */
using System;

namespace Quabemex.Eval
{
	/// <summary>
	/// Description of ArrayEventArgs.
	/// </summary>
	public class CArrayEventArgs : EventArgs
	{
		private string fsArrayName;
		private string fsId;
		private string fsName;
		private object foValue;

		public CArrayEventArgs( string sArrayName , string sId , string sName )
		{
			fsName = sName;
			fsArrayName = sArrayName;
			fsId = sId;
		}

		public string psName
		{
			get
			{
				return fsName;
			}
		}

		public string psArrayName
		{
			get
			{
				return fsArrayName;
			}
		}

		public string psId
		{
			get
			{
				return fsId;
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
