using Briritor.Data;

namespace Devices
{
	/// <summary>
	/// Description for CPreprocessorException.
	/// </summary>
	public class CPreprocessorException : ExceptionDevice
	{
		//****************************************************************
		public CPreprocessorException(string sMessage) : base(sMessage)
		{
		}
	}
}
