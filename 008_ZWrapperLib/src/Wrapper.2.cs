namespace ZWrapperLib
{
	/// <summary>
	/// ZWrapper class: starting a command.
	/// </summary>
	public partial class ZWrapper
	{
		/// <summary>
		/// Starts the current command. The network compare is answered here; every other command
		/// goes to the controller, which answers on a later RFSerial_Main through mDoAppCmdResult.
		/// </summary>
		internal void mDoAppCmd()
		{
			if (moAppCmdData.peAppCmd == TypeApplicationCommand.ZW_APPCMD_NETWORK_COMPARE) 
			{
				mAppCmdNetworkCompare();
			} 
			else 
			{
				Module.InstMgm_Start(moAppCmdData);
			}
		}
	}	// END class ZWrapper
}
