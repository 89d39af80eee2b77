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
			// The tool thread may abort the command at any time, so it is read once.
			AppCmdData oAppCmdData = moAppCmdData;
			if (oAppCmdData == null) return;
			if (oAppCmdData.peAppCmd == TypeApplicationCommand.ZW_APPCMD_NETWORK_COMPARE) 
			{
				mAppCmdNetworkCompare();
			} 
			else 
			{
				Module.InstMgm_Start(oAppCmdData);
			}
		}
	}	// END class ZWrapper
}
