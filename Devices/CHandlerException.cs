/*
 * Message-only exception; CHandlerList.gLoadFromXml catches it for each handler file, collects the
 * message and moves on.
 */
using System;

namespace Devices
{
	public class CHandlerException : Exception 
	{
		public CHandlerException( string sMsg ) : base( sMsg )
      {}
	}
}
