/*
 * Exception type that carries only a message, passed straight to Exception.
 */
using System;
using Quabemex;

namespace ExConfig
{
	public class ExceptionDemoProjectInRealMode : Exception
		{
		public ExceptionDemoProjectInRealMode(string sMessage) : base(sMessage)
			{
			}
		}
}
