/*
 * Carries a named function call and its argument array through an event, letting a receiver hand
 * back a result through ReturnValue.
 */
using System;

namespace Quabemex.Eval
{
	// tato trida predavani obsah nove definovaneho parseru
	public class CAdditionalFunctionEventArgs : EventArgs
	{
		private object[] _parameters;
		private object _return;

		// Operator name
		private string _name = "";

		// Constructor
		public CAdditionalFunctionEventArgs ( string name, object[] parameters )
		{
			_name = name;
			_parameters = parameters;
		}

		public string Name
		{
			get { return _name; }
		}
	
		public object ReturnValue
		{
			get
			{
				return _return;
			}
			set
			{
				_return = value;
			}
		}

		/// <summary>
		/// Returns a new array on each call, so changing it leaves the stored arguments intact; the
		/// elements themselves are shared, not cloned. Null stays null.
		/// </summary>
		public object [] GetParameters()
		{
			if (_parameters==null)
				return null;
		
			object[] p = new object[_parameters.Length];
			System.Array.Copy(_parameters,p,p.Length);
			return p;
		}
	}
}
